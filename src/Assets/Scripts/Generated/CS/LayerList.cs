/*
 * Named List of ELROREL RenderableLayer, using only the standard List API.
 */
using System.Collections.Generic;
using ELROREL;

public class LayerList : List<RenderableLayer> {
}
