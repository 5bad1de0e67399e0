using System.Collections.Generic;
using ELROREL;

/// <summary>
/// Renderable layers keyed by string; the indexer throws on missing keys.
/// </summary>
public class RenderableLayerMap : Dictionary<string, RenderableLayer> {
}
