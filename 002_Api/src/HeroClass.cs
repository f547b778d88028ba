/// <summary>
/// Hero classes; HellPortal takes its heroClass from ConfigManager.GetHeroClass by name.
/// </summary>
public enum HeroClass
{
	FIRE,
	DARK,
	TOXIC,
	ICE,
	BLOOD,
	ELECTRIC
}
