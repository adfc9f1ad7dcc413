// Stand-in for Firebase Analytics (Firebase.Analytics): each event is one "[firebase]" console line.
using System;
using System.Globalization;

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal readonly string text;
		public Parameter(string name, long value) { text = name + "=" + value; }
		public Parameter(string name, double value) { text = name + "=" + value.ToString(CultureInfo.InvariantCulture); }
		public Parameter(string name, string value) { text = name + "=" + value; }
	}

	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name, params Parameter[] parameters)
		{
			// Only prints here; Firebase Analytics sends events to its service.
			Console.WriteLine("[firebase] " + name + string.Concat(Array.ConvertAll(parameters, p => " " + p.text)));
		}
	}
}
