/// <summary>
/// Named ListHelper of EffectInstance, adding no members of its own.
/// </summary>
public class EffectInstanceList : ListHelper<EffectInstance> {
}
