using System;

[Serializable]
public struct AdmobConfig
{
	public bool bannerShow;
	public bool interShow;
	/// <summary>1: an interstitial is shown at startup, and the next one is loaded 10 s after each show.</summary>
	public int showType;
}
