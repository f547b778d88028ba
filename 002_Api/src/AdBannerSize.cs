/// <summary>
/// Five ad banner size choices, numbered from 0 in declared order.
/// </summary>
public enum AdBannerSize
{
	Banner,
	MediumRectangle,
	IABBanner,
	Leaderboard,
	SmartBanner
}
