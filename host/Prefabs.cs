using System;
using UnityEngine;

/// <summary>
/// The prefabs the game loads by path, each the plainest object the code needs.
/// </summary>
public static class Prefabs
{
	public static void Register()
	{
		EngineLoop.RegisterAsset("Prefabs/Characters/", Character);
		EngineLoop.RegisterAsset("Prefabs/GUI2/DialogBox", path => Build("DialogBox", typeof(DialogBox)));
	}

	// A fighter of the hero's own class, named after the hero id.
	static UnityEngine.Object Character(string path)
	{
		string heroId = path.Substring(path.LastIndexOf('/') + 1);
		Type type = typeof(BaseCharacter).Assembly.GetType(heroId);
		if (type == null || !typeof(BaseCharacter).IsAssignableFrom(type)) {
			type = typeof(BaseCharacter);
		}
		return Build(heroId, type, typeof(Animator), typeof(BoxCollider2D));
	}

	static GameObject Build(string name, params Type[] components)
	{
		GameObject go = SceneBuilder.Make(name, null, components);
		SceneBuilder.Wire(go);
		return go;
	}
}
