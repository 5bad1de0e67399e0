// ids of rows in the asset tables; JournalContents.parent_id names its folder by these
public enum ASSETID
{
	FOLDER_3_JOURNAL_MAIN = 3
}
