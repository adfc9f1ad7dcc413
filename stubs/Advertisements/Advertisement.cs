// Stand-in for Unity Ads (UnityEngine.Advertisements): known placements are always ready; Show answers on the next frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// The result the next shows report (a host or test may change it).
		public static ShowResult NextResult = ShowResult.Finished;

		public static bool IsReady(string placementId)
		{
			return placementId == "rewardedVideo" || placementId == "video";
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = IsReady(placementId) ? NextResult : ShowResult.Failed;
			Host.Later(() => showOptions?.resultCallback?.Invoke(result));
		}
	}
}
