using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers to finish a running stat upgrade at once for diamonds (one diamond per
/// upgradeSkipSecsPerDiamond seconds left), or to shorten it by watching a video.
/// </summary>
public class PopUpSkipUpgrade : PopUpBase2
{
	public Text textName;
	public Text textTime;
	public Text textCost;
	public Image iconUpdate;

	private IndexUpdate indexUpdate;

	public void OpenPopUp(IndexUpdate index)
	{
		indexUpdate = index;
		textName.text = index.nameKey;
		iconUpdate.sprite = index.iconUpdate.sprite;
		Refresh();
		Open();
	}

	protected override void Update()
	{
		base.Update();
		if (isOpened) {
			Refresh();
		}
	}

	// The row counts the time and the cost down; this only shows them.
	void Refresh()
	{
		textTime.text = indexUpdate.textTimeUpdate.text;
		textCost.text = indexUpdate.skipCost.ToString();
	}

	public void OnClickSkip()
	{
		int cost = indexUpdate.skipCost;
		if (ConfigManager.DATA_GAMESAVE["diamond"].ToInt() >= cost) {
			ConfigManager.AddCurrency(CurrencyType.diamond, -cost);
			ConfigManager.SkipUpgrading(FormUpdate.idHeroActive, indexUpdate.nameKey);
			ConfigManager.SaveUpgrading();
			ConfigManager.SaveGame();
			TopBar.instance.RefreshResource();
			// The row rereads the finished upgrade and refreshes itself on its next Update.
			indexUpdate.UpdateTimes();
			Close();
		} else {
			PopUpYesNo.instance.Show("NOT ENOUGH DIAMOND", "Would you like to buy more diamond?", 0f, AnswerBuyDiamond);
		}
	}

	void AnswerBuyDiamond(bool ans)
	{
		if (ans) {
			PopUpStore.instance.Open();
			PopUpStore.instance.selectedCategoryIndex = (int)StoreCategory.diamond;
		}
	}

	public void OnClickVideo()
	{
		Adunion4Unity.Instance.ShowVideoAd("14");
		AdVedioCallBack.Instance.SetCallback(VideoCallBack);
	}

	public void VideoCallBack()
	{
		ConfigManager.ReduceUpgradingByVideo(FormUpdate.idHeroActive, indexUpdate.nameKey);
		ConfigManager.SaveUpgrading();
		ConfigManager.SaveGame();
		indexUpdate.UpdateTimes();
		Refresh();
	}
}
