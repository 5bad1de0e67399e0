// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
using System.Runtime.InteropServices;

namespace Steamworks
{
	public static class Packsize
	{
		public const int value = 8;

		// Checks that structures are packed as the Steam client expects.
		public static bool Test()
		{
			return Marshal.SizeOf(typeof(ValvePackingSentinel_t)) == 32;
		}

		[StructLayout(LayoutKind.Sequential, Pack = Packsize.value)]
		private struct ValvePackingSentinel_t
		{
			uint m_u32;
			ulong m_u64;
			ushort m_u16;
			double m_d;
		}
	}
}
