// Stand-in for the devtodev analytics SDK (DevToDev): each event is one "[devtodev]" console line.
using System;
using System.Globalization;
using System.Text;

namespace DevToDev
{
	public class CustomEventParams
	{
		internal readonly StringBuilder text = new StringBuilder();
		public void AddParam(string key, int value) { text.Append(" " + key + "=" + value); }
		public void AddParam(string key, double value) { text.Append(" " + key + "=" + value.ToString(CultureInfo.InvariantCulture)); }
		public void AddParam(string key, string value) { text.Append(" " + key + "=" + value); }
	}

	public static class Analytics
	{
		public static void CustomEvent(string eventName, CustomEventParams eventParams = null)
		{
			// Only prints here; the devtodev SDK sends events to its service.
			Console.WriteLine("[devtodev] " + eventName + eventParams?.text);
		}
	}
}
