using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds multiple outline components in a circle around the graphic.
/// </summary>
public class CircleOutline : ModifiedShadow
{
    [SerializeField]
    int m_circleCount = 2;
    [SerializeField]
    int m_firstSample = 4;      // The sample count of the first circle.
    [SerializeField]
    int m_sampleIncrement = 2;  // The added sample count of each circle.

    public CircleOutline() { }

    /// <summary>
    /// Setters clamp to at least 1, 2 and 1 and mark the mesh dirty. Inspector edits to the fields
    /// bypass these clamps.
    /// </summary>
    public int circleCount
    { get { return m_circleCount; } set { m_circleCount = Mathf.Max(value, 1); if (graphic != null) graphic.SetVerticesDirty(); } }
    public int firstSample
    { get { return m_firstSample; } set { m_firstSample = Mathf.Max(value, 2); if (graphic != null) graphic.SetVerticesDirty(); } }
    public int sampleIncrement
    { get { return m_sampleIncrement; } set { m_sampleIncrement = Mathf.Max(value, 1); if (graphic != null) graphic.SetVerticesDirty(); } }

    public override void ModifyVertices(List<UIVertex> verts)
    {
        if (!IsActive())
            return;

        // Total sample count = arithmetic series.
        int totalSamples = (m_firstSample * 2 + m_sampleIncrement * (m_circleCount - 1)) * m_circleCount / 2;
        // Defaults 4, 2 and 2 give (8 + 2) * 2 / 2 = 10 samples. Every sample appends one copy of
        // the original vertices, so 6 vertices grow to 66.
        int quadCount = verts.Count * (totalSamples + 1);

        if (verts.Capacity < quadCount)
            verts.Capacity = quadCount;

        int start = 0;
        int end = verts.Count;
        int sample = m_firstSample;
        // effectDistance is split evenly across circles. A distance of 4 with 2 circles gives
        // radii 2 and 4.
        float xInc = effectDistance.x / circleCount;
        float yInc = effectDistance.y / circleCount;

        for (int circle = 1; circle <= m_circleCount; ++circle)
        {
            var xValue = xInc * circle;
            var yValue = yInc * circle;
            
            float step = Mathf.PI * 2.0f / sample;
			float offset = (circle % 2) * step * 0.5f;    // Offset every circle to distribute the sample.
			
            for (int i = 0; i < sample; ++i)    // Effect the previous added vertices.
            {
                // Each pass turns the previous block into a shadow and appends a fresh copy. The
                // unshifted graphic therefore ends in the last block and draws on top.
                var newStart = start + end;
                ApplyShadow(verts, effectColor, start, newStart, xValue * Mathf.Cos(offset), yValue * Mathf.Sin(offset));
                start = newStart;
				offset += step;
            }

            sample += m_sampleIncrement;
        }
    }
}
