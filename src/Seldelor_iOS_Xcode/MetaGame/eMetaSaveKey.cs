// indexes into GlobalMembersMetaGameEnums.c_metaSaveKey (0-7 are the adventure's own sections)
public enum eMetaSaveKey
{
	eMetaSaveKeyAchievements = 3,
	eMetaSaveKeySettlementsVisited = 8,
	eMetaSaveKeyCrittersKilled,
	eMetaSaveKeyGreenskinsKilled,
	eMetaSaveKeySkavensKilled,
	eMetaSaveKeyRunesInscribed
}
