/// <summary>
/// Keys of finalStats; the first eight match the mystery-node buff names.
/// </summary>
public enum HeroStatId
{
	Health,
	Mana,
	Armor,
	Resist,
	Melee,
	Spell,
	CritRate,
	CritMult,
	BaseMeleeDamage,
	GenHPPerSec,
	GenMPPerSec,
	MoveSpeed,
	UltiChargeRate,
	DebuffDurRate,
	ExpRate
}
