/// <summary>
/// Seven kinds of attack box, numbered from 0 in declared order.
/// </summary>
public enum AttackBoxType
{
	Throw,
	Kame,
	Disc,
	Bomb,
	Shield,
	Break,
	Ulti
}
