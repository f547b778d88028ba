/// <summary>
/// Kinds of match; planet-map enemy stats are fetched with Galaxy.
/// </summary>
public enum GameType
{
	None,
	Training,
	Story,
	Galaxy,
	Versus
}
