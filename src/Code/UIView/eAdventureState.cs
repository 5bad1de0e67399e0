// the state of a saved adventure, named by the section of the save that holds it (GlobalMembersMetaGameEnums.c_metaSaveKey)
public enum eAdventureState
{
	eAS_Adventuring = 0
}
