/// <summary>
/// Named ListHelper of VertexType, adding no members of its own.
/// </summary>
public class VertexTypeList : ListHelper<VertexType> {
}
