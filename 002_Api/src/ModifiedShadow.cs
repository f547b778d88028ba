using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// Simple component to add a shadow to a UI element. Filling a similar purpose as the depricated Outline, but appropriately named.
/// </summary>
public class ModifiedShadow : UnityEngine.UI.Shadow
{
	public ModifiedShadow()
	{}

	/// <summary>
	/// Each vertex in start..end gets an unchanged copy appended, while the original is shifted and
	/// recoloured in place. The shadow therefore draws beneath the copy.
	/// </summary>
	protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
	{
		UIVertex vt;

		var neededCapacity = verts.Count + end - start;
		if (verts.Capacity < neededCapacity)
			verts.Capacity = neededCapacity;

		for (int i = start; i < end; ++i)
		{
			vt = verts[i];
			verts.Add(vt);

			Vector3 v = vt.position;
			v.x += x;
			v.y += y;
			vt.position = v;
			var newColor = color;
			if (useGraphicAlpha)
				newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
			vt.color = newColor;
			verts[i] = vt;
		}
	}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
			return;

		// The triangle stream is pulled, modified and written back. The list returns to the pool
		// only after the mesh is rebuilt.
		var output = ListPool<UIVertex>.Get();
		vh.GetUIVertexStream(output);

		ModifyVertices(output);

		vh.Clear();
		vh.AddUIVertexTriangleStream(output);
		ListPool<UIVertex>.Release(output);
	}

	//This is expected to be overridden in child components
	public virtual void ModifyVertices(List<UIVertex> verts)
	{
	}
}
