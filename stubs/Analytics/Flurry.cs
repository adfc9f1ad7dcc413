// Stand-in for the Flurry analytics plugin (KHD.FlurryAnalytics): each event is one "[flurry]" console line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace KHD
{
	public class FlurryAnalytics
	{
		public static FlurryAnalytics Instance { get; } = new FlurryAnalytics();

		public void LogEvent(string eventName, bool isTimed = false)
		{
			Console.WriteLine("[flurry] " + eventName);
		}

		public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed = false)
		{
			Console.WriteLine("[flurry] " + eventName + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value)));
		}
	}
}
