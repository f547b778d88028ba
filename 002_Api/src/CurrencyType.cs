/// <summary>
/// The currency kinds, one member for each currency, in declared order.
/// </summary>
public enum CurrencyType
{
	gold,
	diamond,
	rep,
	money,
	frag_destiny,
	glory
}
