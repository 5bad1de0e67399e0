// GameKit's answers to a match invitation
public enum GKInviteeResponse
{
	GKInviteeResponseAccepted = 0,
	GKInviteeResponseDeclined,
	GKInviteeResponseFailed,
	GKInviteeResponseIncompatible,
	GKInviteeResponseUnableToConnect,
	GKInviteeResponseNoAnswer
}
