// Stand-in for the Google Sign-In plugin for Unity (Google.GoogleSignIn): sign-in always succeeds with an already completed task.
using System.Threading.Tasks;

namespace Google
{
	public class GoogleSignInUser
	{
		public string IdToken { get; internal set; }
	}

	public class GoogleSignIn
	{
		public static GoogleSignIn DefaultInstance { get; } = new GoogleSignIn();

		public Task<GoogleSignInUser> SignIn() { return Task.FromResult(new GoogleSignInUser { IdToken = "google-id-token" }); }
	}
}
