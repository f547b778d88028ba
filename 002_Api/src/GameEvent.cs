/// <summary>
/// An enumeration of game events with a single member.
/// </summary>
public enum GameEvent
{
	ftx2
}
