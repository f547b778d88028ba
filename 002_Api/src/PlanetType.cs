/// <summary>
/// Planet elements; the names are four of the six HeroClass names.
/// </summary>
public enum PlanetType
{
	FIRE,
	DARK,
	TOXIC,
	BLOOD
}
