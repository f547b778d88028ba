/// <summary>
/// Pick-up on a map node; NONE without a heroId makes a mystery buff node.
/// </summary>
public enum NodeItem
{
	NONE,
	gold,
	rp
}
