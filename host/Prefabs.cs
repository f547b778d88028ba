using System;
using System.Collections.Generic;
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
		EngineLoop.RegisterAsset("Prefabs/GUI2/ItemIcons/", ItemIcon);
	}

	// Item art exists for items and currencies; a hero prize ("<heroId>_gacha") has none.
	static UnityEngine.Object ItemIcon(string path)
	{
		string key = path.Substring(path.LastIndexOf('/') + 1);
		if (key.EndsWith("_gacha") && ConfigManager.CONFIG_CHARACTERS.ContainsKey(key.Replace("_gacha", ""))) {
			return null;
		}
		Sprite icon = Sprite.Create(new Texture2D(0, 0), new Rect(0, 0, 0, 0), new Vector2(0.5f, 0.5f));
		icon.name = key;
		return icon;
	}

	// The class a hero's fighter carries where it is not named after the hero id.
	static readonly Dictionary<string, string> HeroClasses = new Dictionary<string, string> {
		{ "Frieza", "Vegeta" }, { "Dark1", "Nappa" }, { "Krobelus", "Reaper" }, { "Ice1", "Ice0" } };

	// A fighter of the hero's own class, named after the hero id; a pet ("<hero>Pet") of its
	// pet class, moved by a pet AI.
	static UnityEngine.Object Character(string path)
	{
		string heroId = path.Substring(path.LastIndexOf('/') + 1);
		string className;
		Type type = typeof(BaseCharacter).Assembly.GetType(HeroClasses.TryGetValue(heroId, out className) ? className : heroId);
		if (type == null || !typeof(BaseCharacter).IsAssignableFrom(type)) {
			type = typeof(BaseCharacter);
		}
		GameObject go = Build(heroId, type, typeof(Animator), typeof(BoxCollider2D));
		if (typeof(BasePet).IsAssignableFrom(type)) {
			go.AddComponent<PetAI>();
		}
		if (CharacterParts != null) {
			CharacterParts(go);
		}
		return go;
	}

	// What the match adds to a fighter (its animator states and effects): host/Areas/Match.cs.
	public static Action<GameObject> CharacterParts;

	/// A prefab template: the components, then the wiring pass. Not SceneBuilder.Make: a prefab's
	/// parts are not the scene's instances of their types.
	public static GameObject Build(string name, params Type[] components)
	{
		var go = new GameObject(name);
		foreach (Type t in components) {
			go.AddComponent(t);
		}
		SceneBuilder.Wire(go);
		return go;
	}
}
