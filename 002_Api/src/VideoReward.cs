/// <summary>
/// Names the kind of reward a video gives; Random is its only value.
/// </summary>
public enum VideoReward
{
	Random
}
