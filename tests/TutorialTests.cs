using LitJson;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	[Fact]
	public void Scratch()
	{
		World.BootToMenu();
		World.Run(30);
		var t = TutorialManagerGUI.instance;
		System.Console.WriteLine("TUT cur=" + t.currentTutId + " listen=" + t.listeningTutAction + " isOn=" + t.isOn + " dialogActive=" + t.dialogBox.gameObject.activeSelf);
		System.Console.WriteLine("TUT form=" + GUIManager2.formCurrent + " save=" + ConfigManager.DATA_GAMESAVE["tutorialGUI"].ToJson());
	}
}
