// GameKit's delivery modes for match data
public enum GKMatchSendData
{
	GKMatchSendDataReliable = 0,
	GKMatchSendDataUnreliable
}
