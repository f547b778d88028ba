using UnityEngine;

// The tutorials' scene data: the menu tutorial's overlay and the match tutorial's panel.
public static partial class Scenes
{
	static partial void TutorialRegister()
	{
	}

	static partial void TutorialScene(GameObject root)
	{
	}

	static partial void TutorialIngame(GameObject root)
	{
	}
}
