// Stand-in for the Google Mobile Ads plugin (not the real one): there is no ad network, so every load fails and no ad shows or rewards.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public static readonly AdSize MediumRectangle = new AdSize(300, 250);
		public static readonly AdSize IABBanner = new AdSize(468, 60);
		public static readonly AdSize Leaderboard = new AdSize(728, 90);
		public static readonly AdSize SmartBanner = new AdSize(0, 0);

		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";

		AdRequest() { }

		public List<string> TestDevices { get; private set; }
		public HashSet<string> Keywords { get; private set; }
		public bool? TagForChildDirectedTreatment { get; private set; }
		public Dictionary<string, string> Extras { get; private set; }

		public class Builder
		{
			readonly AdRequest m_Request = new AdRequest {
				TestDevices = new List<string>(), Keywords = new HashSet<string>(), Extras = new Dictionary<string, string>()
			};

			public Builder AddTestDevice(string deviceId) { m_Request.TestDevices.Add(deviceId); return this; }
			public Builder AddKeyword(string keyword) { m_Request.Keywords.Add(keyword); return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { m_Request.TagForChildDirectedTreatment = tag; return this; }
			public Builder AddExtra(string key, string value) { m_Request.Extras[key] = value; return this; }
			public AdRequest Build() { return m_Request; }
		}
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	// What every ad kind here shares: a load request reaches no network and fails at once.
	public abstract class StandInAd
	{
		protected string adUnitId;
		bool m_Loaded;

		protected StandInAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;

		protected void Load(string unitId)
		{
			adUnitId = unitId;
			m_Loaded = false;
			if (OnAdFailedToLoad != null) {
				// Raised before LoadAd returns, on the caller's thread, whereas the plugin raises
				// its load events later, once the network has answered.
				OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No ad network: ad unit '" + unitId + "' cannot load" });
			}
		}

		public bool IsLoaded()
		{
			return m_Loaded;
		}

		public void Show()
		{
			if (!m_Loaded) {
				UnityEngine.Debug.Log("Ads: nothing to show for ad unit '" + adUnitId + "' (not loaded)");
			}
		}
	}

	public class BannerView : StandInAd
	{
		/// <summary>
		/// Size and position are not kept and no view is made, unlike the plugin, whose banner
		/// appears at that position once loaded.
		/// </summary>
		public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId) { }

		public void LoadAd(AdRequest request) { Load(adUnitId); }
	}

	public class InterstitialAd : StandInAd
	{
		public InterstitialAd(string adUnitId) : base(adUnitId) { }

		public void LoadAd(AdRequest request) { Load(adUnitId); }
	}

	public class RewardBasedVideoAd : StandInAd
	{
		static RewardBasedVideoAd s_Instance;

		RewardBasedVideoAd() : base(string.Empty) { }

		public static RewardBasedVideoAd Instance { get { return s_Instance ?? (s_Instance = new RewardBasedVideoAd()); } }

		/// <summary>
		/// Never raised here, unlike the plugin, which raises it once a user has watched a rewarded
		/// video through.
		/// </summary>
		public event EventHandler<Reward> OnAdRewarded;

		public void LoadAd(AdRequest request, string adUnitId) { Load(adUnitId); }
	}
}
