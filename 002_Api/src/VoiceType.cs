/// <summary>
/// Names a kind of voice; Human is its only value here.
/// </summary>
public enum VoiceType
{
	Human
}
