// Stand-in for the Parse SDK (Parse): analytics events are kept and logged; nothing is sent.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseAnalytics
	{
		// Every event tracked so far, in order: its name and its dimensions.
		public static List<KeyValuePair<string, IDictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, IDictionary<string, string>>>();

		public static Task TrackAppOpenedAsync()
		{
			return track("AppOpened", null);
		}

		public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions)
		{
			return track(name, dimensions);
		}

		private static Task track(string name, IDictionary<string, string> dimensions)
		{
			TrackedEvents.Add(new KeyValuePair<string, IDictionary<string, string>>(name, dimensions));

			string line = "Analytics event: " + name;
			if (dimensions != null)
			{
				foreach (KeyValuePair<string, string> dimension in dimensions)
				{
					line += " " + dimension.Key + "=" + dimension.Value;
				}
			}
			UnityEngine.Debug.Log(line);
			return Task.CompletedTask;
		}
	}
}
