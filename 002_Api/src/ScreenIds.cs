/// <summary>
/// Upgrade is 0 and Emblem is 1, by declaration order.
/// </summary>
public enum ScreenIds
{
	Upgrade,
	Emblem
}
