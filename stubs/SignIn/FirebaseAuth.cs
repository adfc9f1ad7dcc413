// Stand-in for Firebase Auth (Firebase.Auth, Firebase.Extensions): sign-in always succeeds with an already completed task.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
	public class FirebaseUser
	{
		public bool IsAnonymous { get; internal set; }
		public string Email { get; internal set; }
		public string UserId { get; internal set; }
	}

	public class Credential
	{
		public string Provider { get; internal set; }
	}

	public static class GoogleAuthProvider
	{
		public static Credential GetCredential(string idToken, string accessToken) { return new Credential { Provider = "google.com" }; }
	}

	public static class FacebookAuthProvider
	{
		public static Credential GetCredential(string accessToken) { return new Credential { Provider = "facebook.com" }; }
	}

	public class FirebaseAuth
	{
		/// The e-mail of the account that provider sign-in gives (env ACCOUNT_EMAIL, else player@example.com).
		public static string AccountEmail = Environment.GetEnvironmentVariable("ACCOUNT_EMAIL") ?? "player@example.com";
		public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();
		static int users;

		public FirebaseUser CurrentUser { get; private set; }

		public Task<FirebaseUser> SignInAnonymouslyAsync()
		{
			return SignIn(new FirebaseUser { IsAnonymous = true, Email = "", UserId = "anonymous-" + ++users });
		}

		public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
		{
			return SignIn(new FirebaseUser { Email = AccountEmail, UserId = credential.Provider + ":" + AccountEmail });
		}

		Task<FirebaseUser> SignIn(FirebaseUser user)
		{
			CurrentUser = user;
			return Task.FromResult(user);
		}

		public void SignOut() { CurrentUser = null; }
	}
}

namespace Firebase.Extensions
{
	public static class TaskExtension
	{
		/// Runs the continuation at the start of the first frame after the task completes.
		public static void ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
		{
			Host.Later(() => { if (task.IsCompleted) continuation(task); else task.ContinueWithOnMainThread(continuation); });
		}
	}
}
