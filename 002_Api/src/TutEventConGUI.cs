/// <summary>
/// Five values, numbered 0 to 4 in declared order.
/// </summary>
public enum TutEventConGUI
{
	Open_HomeScreen,
	Open_UpgradeScreen,
	Open_EmblemScreen,
	Open_PreLandScreen,
	Select_KOHero
}
