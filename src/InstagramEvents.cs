/// <summary>
/// String constants naming the post succeeded and post failed events.
/// </summary>
public class InstagramEvents {
	public const string POST_SUCCEEDED = "post_succeeded";
	public const string POST_FAILED = "post_failed";
}
