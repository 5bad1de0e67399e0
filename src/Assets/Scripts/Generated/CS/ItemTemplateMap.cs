using System.Collections.Generic;

/// <summary>
/// Dictionary from int keys to ItemTemplate, adding no members of its own.
/// </summary>
public class ItemTemplateMap : Dictionary<int, ItemTemplate> {
}
