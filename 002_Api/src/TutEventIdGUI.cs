/// <summary>
/// Eight values, numbered 0 to 7 in declared order.
/// </summary>
public enum TutEventIdGUI
{
	E3,
	E3a,
	E4,
	E5,
	E6,
	E6a,
	E7,
	E8
}
