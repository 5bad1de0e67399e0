/*
 * Named List of Effect, using only the standard List API.
 */
using System.Collections.Generic;

public class EffectList : List<Effect> {
}
