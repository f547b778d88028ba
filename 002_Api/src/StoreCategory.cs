/// <summary>
/// Order matters: PopUpSkipUpgrade uses (int)diamond as the store menu's row index.
/// </summary>
public enum StoreCategory
{
	promo,
	potions,
	boosters,
	elixirs,
	cubes,
	emblems,
	scrolls,
	chests,
	misc,
	gold,
	diamond
}
