/// <summary>
/// Parsed by member name from a skill's trackType key; None is the default.
/// </summary>
public enum TrackType
{
	None,
	Vertical
}
