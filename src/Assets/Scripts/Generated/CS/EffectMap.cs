/*
 * Dictionary from string keys to Effect, adding no members of its own.
 */
using System.Collections.Generic;

public class EffectMap : Dictionary<string, Effect> {
}
