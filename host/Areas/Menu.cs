using UnityEngine;

// The main menu's scene data.
public static partial class Scenes
{
	static partial void MenuRegister()
	{
		SceneBuilder.ArraySizes["FromMainMenu.introTweens"] = 1;
		SceneBuilder.FieldTypes["FromMainMenu.introTweens"] = typeof(TweenPosition);
	}
}
