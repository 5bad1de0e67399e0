/*
 * Named List of AnimatedEffect, using only the standard List API.
 */
using System.Collections.Generic;

public class AnimatedEffectList : List<AnimatedEffect> {
}
