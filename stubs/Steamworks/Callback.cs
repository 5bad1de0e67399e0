// Stand-in for Steamworks.NET (Steamworks): Steam is not running.
namespace Steamworks
{
	// Steam never calls back: with the client not running, no callback is dispatched.
	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private DispatchDelegate m_Func;

		public Callback(DispatchDelegate func)
		{
			m_Func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}
	}
}
