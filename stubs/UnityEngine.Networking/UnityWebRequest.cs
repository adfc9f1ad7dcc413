// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and UnityEngine.WWWForm: a real HTTP POST made with HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; internal set; } = new byte[0];
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly Task task;
		internal UnityWebRequestAsyncOperation(Task task) { this.task = task; }
		public override bool isDone { get { return task.IsCompleted; } }
		/// <summary>
		/// Only 0 or 1 here; Unity's operation reports fractional progress while the request runs.
		/// </summary>
		public override float progress { get { return isDone ? 1 : 0; } }
	}

	public class UnityWebRequest
	{
		/// When set (default: env WEB_BASE_ADDRESS), replaces the scheme, host and port of every request URL.
		public static string BaseAddress = Environment.GetEnvironmentVariable("WEB_BASE_ADDRESS");
		static readonly HttpClient client = new HttpClient();

		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public string error { get; private set; }
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();
		string url;
		WWWForm form;

		public static UnityWebRequest Post(string url, WWWForm form)
		{
			return new UnityWebRequest { url = url, form = form };
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			return new UnityWebRequestAsyncOperation(Send());
		}

		async Task Send()
		{
			try
			{
				string address = string.IsNullOrEmpty(BaseAddress) ? url : BaseAddress.TrimEnd('/') + new Uri(url).PathAndQuery;
				using var response = await client.PostAsync(address, new FormUrlEncodedContent(form.fields));
				downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
				isHttpError = (int)response.StatusCode >= 400;
				if (isHttpError) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e.Message;
			}
		}
	}
}
