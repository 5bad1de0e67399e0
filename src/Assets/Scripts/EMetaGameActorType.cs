/// <summary>
/// Gives MetaGameActor_Base the value of the basic meta game action.
/// </summary>
public static class EMetaGameActorType
{
	public const MetaGameAction MetaGameActor_Base = MetaGameAction.eMetaGameActionBasic;
}
