/// <summary>
/// Portrait variants for a hero's image, from Portrait to CubeTopPrizePortrait.
/// </summary>
public enum HeroSprite
{
	Portrait,
	BigPortrait,
	ColumnPortrait,
	CubePortrait,
	CubeTopPrizePortrait
}
