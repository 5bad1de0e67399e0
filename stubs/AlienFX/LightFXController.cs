// Stand-in for the Alienware AlienFX lighting SDK's managed wrapper (AlienFXManagedWrapper): no device.
namespace AlienFXManagedWrapper
{
	public class LightFXController
	{
	}
}
