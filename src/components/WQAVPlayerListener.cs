/// <summary>
/// Told when playback has finished.
/// </summary>
public interface WQAVPlayerListener
{
	void onPlayerFinished();
}
