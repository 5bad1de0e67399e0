/// <summary>
/// Named ListHelper of ItemInstance, adding no members of its own.
/// </summary>
public class ItemInstanceList : ListHelper<ItemInstance> {
}
