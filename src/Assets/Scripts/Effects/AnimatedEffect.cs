// an effect that plays its frames over time
public class AnimatedEffect : Effect
{
	public AnimatedEffect(string name, EffectSheet sheet, NSDictionary dict)
		: base(name, sheet, dict)
	{
	}
}
