/// <summary>
/// Named ListHelper of IUnitTalent, adding no members of its own.
/// </summary>
public class UnitTalentList : ListHelper<IUnitTalent> {
}
