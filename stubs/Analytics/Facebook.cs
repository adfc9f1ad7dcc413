// Stand-in for the Facebook SDK for Unity (Facebook.Unity FB): app events as "[facebook]" console lines, and a login that always succeeds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Facebook.Unity
{
	public class AccessToken
	{
		public string TokenString { get; internal set; }
	}

	public interface ILoginResult
	{
		AccessToken AccessToken { get; }
		string Error { get; }
	}

	class LoginResult : ILoginResult
	{
		public AccessToken AccessToken { get; set; }
		public string Error { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
			Console.WriteLine("[facebook] ActivateApp");
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Console.WriteLine("[facebook] " + logEvent + (valueToSum == null ? "" : " valueToSum=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture))
				+ string.Concat((parameters ?? new Dictionary<string, object>()).Select(p => " " + p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}

		/// The account is always granted; its token stands for the account of the setting ACCOUNT_EMAIL.
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			callback(new LoginResult { AccessToken = new AccessToken { TokenString = "facebook-token" } });
		}
	}
}
