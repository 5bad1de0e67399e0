// map location ids the adventure starts from
public enum eMetaLocation
{
	eMetaLocation_Village = 37
}
