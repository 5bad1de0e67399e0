// Stand-in for the Android Native plugin's event library (UnionAssets.FLE).
namespace UnionAssets.FLE
{
	public class CEvent
	{
	}
}
