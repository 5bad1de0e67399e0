using System.Collections.Generic;
using ELROREL;

/// <summary>
/// Renderable layer sets keyed by string; the indexer throws on missing keys.
/// </summary>
public class RenderableLayerSetMap : Dictionary<string, RenderableLayerSet> {
}
