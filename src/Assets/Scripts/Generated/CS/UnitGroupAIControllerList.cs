/// <summary>
/// Named ListHelper of UnitGroupAIController, adding no members of its own.
/// </summary>
public class UnitGroupAIControllerList : ListHelper<UnitGroupAIController> {
}
