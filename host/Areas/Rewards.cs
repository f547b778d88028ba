using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Scene data of the inventory, daily reward, daily quest and achievement pop-ups: their list
// row prefabs and the fixed slots the code indexes.
public static partial class Scenes
{
	const string RewardRows = "HostPrefabs/Rewards/";
	public const string DailyRewardButton = "Container/Quest-Daily-VideoGift-TopPlayer/DailyReward";

	static partial void RewardsRegister()
	{
		SceneBuilder.ArraySizes["PopUpDailyRewards.listDailyRewards"] = 28;
		SceneBuilder.ArraySizes["PopUpAchievements.questIconSprites"] = 4;
		// Row prefabs, as a scene's list widgets hold them: a category tab is a button.
		EngineLoop.RegisterAsset(RewardRows, path => {
			string name = path.Substring(RewardRows.Length);
			Type[] parts = name == "MenuTab" ? new[] { typeof(Image), typeof(Button), typeof(ListItem) }
				: name == "RewardIcon" ? new[] { typeof(ListItemIcon), typeof(AutoAudio) }
				: new[] { typeof(BaseGameObject).Assembly.GetType(name) };
			GameObject row = Prefabs.Build(name, new[] { typeof(RectTransform) }.Concat(parts).ToArray());
			foreach (TweenColor tween in row.GetComponentsInChildren<TweenColor>(true)) {
				// A color tween tints the graphic on its own object.
				if (tween.GetComponent<Graphic>() == null) {
					tween.gameObject.AddComponent<Image>();
				}
			}
			// A quest's rewards are a list of icons.
			foreach (ListBase rewards in row.GetComponentsInChildren<ListBase>(true)) {
				SetRow(rewards, "ListItemIcon");
			}
			return HideMarks(row);
		});
	}

	static partial void RewardsScene(GameObject root)
	{
		PopUpInventory inventory = root.GetComponentsInChildren<PopUpInventory>(true)[0];
		SetRow(inventory.listMenu, "MenuTab");
		SetRow(inventory.listContent, "ListItem_Inventory");
		PopUpAchievements quests = root.GetComponentsInChildren<PopUpAchievements>(true)[0];
		SetRow(quests.listDailyQuests, "ListDailyQuestItem");
		SetRow(quests.listAchievement, "ListAchievementItem");
		// The reward pop-up's icons each play a sound as they appear.
		ListBase congratulation = root.GetComponentsInChildren<PopUpCongratulation>(true)[0].listRewards;
		if (congratulation.itemPrefab.GetComponent<AutoAudio>() == null) {
			SetRow(congratulation, "RewardIcon");
		}
		// The main menu's daily reward button opens the pop-up, as the inspector wires it.
		Transform button = root.GetComponentsInChildren<FromMainMenu>(true)[0].transform;
		foreach (string part in DailyRewardButton.Split('/')) {
			Transform child = button.Find(part);
			if (child == null) {
				child = new GameObject(part, typeof(RectTransform)).transform;
				child.SetParent(button, false);
			}
			button = child;
		}
		button.gameObject.AddComponent<Image>();
		button.gameObject.AddComponent<Button>().onClick.AddListener(() => PopUpDailyRewards.instance.Open());
		// Each day's amount is drawn with an outline.
		foreach (ListItemIcon day in root.GetComponentsInChildren<PopUpDailyRewards>(true)[0].listDailyRewards) {
			day.txtValue.gameObject.AddComponent<Outline>();
			HideMarks(day.gameObject);
		}
	}

	// The marks a row shows only when the code switches them on (a selected tab's highlight, a
	// duplicate's badge, a day's claimed mark) are saved hidden in the prefab and the scene.
	static GameObject HideMarks(GameObject row)
	{
		foreach (ListItem item in row.GetComponentsInChildren<ListItem>(true)) {
			item.objSelected.SetActive(false);
			ListItemIcon icon = item as ListItemIcon;
			if (icon != null) {
				icon.duplicatedObj.SetActive(false);
				icon.imgClaimed.gameObject.SetActive(false);
			}
		}
		return row;
	}

	// The list's row prefab in place of the blank row the wiring pass made.
	static void SetRow(ListBase list, string row)
	{
		if (list.itemPrefab != null) {
			UnityEngine.Object.Destroy(list.itemPrefab.gameObject);
		}
		list.itemPrefab = Resources.Load<GameObject>(RewardRows + row).GetComponent<ListItem>();
	}
}
