/// <summary>
/// Named ListHelper of IChoreographedAction, adding no members of its own.
/// </summary>
public class ChoreographedActionList : ListHelper<IChoreographedAction> {
}
