/// <summary>
/// Named ListHelper of Blueprint, adding no members of its own.
/// </summary>
public class BlueprintList : ListHelper<Blueprint> {
}
