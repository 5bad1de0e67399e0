namespace ELROREL
{
	// receives what a GKMatch sends (GameKit's GKMatchDelegate)
	public interface MatchDelegate
	{
	}
}
