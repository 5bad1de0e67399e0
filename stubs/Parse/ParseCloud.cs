// Stand-in for the Parse SDK (Parse): cloud functions fail as with no network.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			return Task.FromException<T>(new HttpRequestException("Cloud function " + name + " failed: the Parse server can't be reached."));
		}
	}
}
