using UnityEngine;
using UnityEngine.UI;

// Scene data of the cube screens, the store and the buy dialog: their row and card prefabs,
// the reel's cards and the badge containers the code shows and hides.
public static partial class Scenes
{
	const string StoreRows = "HostPrefabs/Store/";

	static partial void StoreRegister()
	{
		// The cube screen shows up to three top prizes; the reel holds eight cards 370 apart.
		SceneBuilder.ArraySizes["FormCube.componentCube"] = 3;
		SceneBuilder.ArraySizes["FormCubeSpin.cubeComponentSpin"] = 8;
		EngineLoop.RegisterAsset(StoreRows, path => {
			string name = path.Substring(StoreRows.Length);
			switch (name) {
			case "CardCube":
				return Prefabs.Build(name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(CardCube));
			case "MenuTab":
				return HideMarks(Prefabs.Build(name, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ListItem)));
			case "ListItemIcon":
				return HideMarks(Prefabs.Build(name, typeof(RectTransform), typeof(ListItemIcon)));
			case "ListItem_Store":
				GameObject row = Prefabs.Build(name, typeof(RectTransform), typeof(ListItem_Store));
				ListItem_Store store = row.GetComponent<ListItem_Store>();
				StoreBox(store.txtBonus, store.txtTimeLeft, store.txtDiscount, store.txtDesc);
				store.quantityContainer.AddComponent<Image>();
				StoreSetRow(store.listContent, "ListItemIcon");
				return row;
			}
			return null;
		});
	}

	static partial void StoreScene(GameObject root)
	{
		FormCube cube = StoreFind<FormCube>(root);
		UnityEngine.Object.Destroy(cube.factoryTypeCube.componentBase);
		cube.factoryTypeCube.componentBase = Resources.Load<GameObject>(StoreRows + "CardCube");

		// The reel's cards turn under the spinning part, which hides them when the spin ends.
		FormCubeSpin spin = StoreFind<FormCubeSpin>(root);
		foreach (CubeComponentSpin card in spin.cubeComponentSpin) {
			card.transform.SetParent(spin.spinCube.transform, false);
		}
		// The flash when the reel stops is a full-screen image.
		spin.twnAlpha_Flash.gameObject.AddComponent<Image>();

		PopUpStore store = StoreFind<PopUpStore>(root);
		StoreSetRow(store.listMenu, "MenuTab");
		StoreSetRow(store.listContent, "ListItem_Store");

		PopUpBuy buy = StoreFind<PopUpBuy>(root);
		StoreSetRow(buy.listContent, "ListItemIcon");
		StoreBox(buy.txtBonus, buy.txtBundleQuantity, buy.txtItemDesc);
		// Typing a quantity (or the +/- buttons writing it) updates the price, as the inspector wires it.
		buy.ifQuantity.onValueChanged.AddListener(buy.OnValueChangedQuantity);
		// The "not enough" warning is a text whose colour flashes.
		buy.twnColorWarning.gameObject.AddComponent<Text>();
	}

	// Each text sits in a badge or panel of its own, which the code shows and hides.
	static void StoreBox(params Component[] texts)
	{
		foreach (Component text in texts) {
			Transform owner = text.transform.parent;
			var box = new GameObject(text.name + "Box", typeof(RectTransform));
			box.transform.SetParent(owner, false);
			text.transform.SetParent(box.transform, false);
		}
	}

	static T StoreFind<T>(GameObject root) where T : Component
	{
		return root.GetComponentsInChildren<T>(true)[0];
	}

	static void StoreSetRow(ListBase list, string row)
	{
		if (list.itemPrefab != null) {
			UnityEngine.Object.Destroy(list.itemPrefab.gameObject);
		}
		list.itemPrefab = Resources.Load<GameObject>(StoreRows + row).GetComponent<ListItem>();
	}
}
