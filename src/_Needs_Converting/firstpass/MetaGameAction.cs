/// <summary>
/// Kinds of meta-game action; eMetaGameBasic is another name for value 0.
/// </summary>
public enum MetaGameAction
{
	eMetaGameActionBasic = 0,
	eMetaGameBasic = eMetaGameActionBasic,
}
