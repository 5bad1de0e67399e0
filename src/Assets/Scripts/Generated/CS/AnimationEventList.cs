/// <summary>
/// Named ListHelper of AnimationEvent, adding no members of its own.
/// </summary>
public class AnimationEventList : ListHelper<AnimationEvent> {
}
