// Stand-in for the Unity engine: WWW, a real HTTP request run in the background. The url's host is mapped through
// StubHost.HostMap to a plain HTTP address on this machine; an unmapped host other than localhost fails without touching the network.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient sClient = new HttpClient();
		volatile bool mDone;
		string mError;
		byte[] mBytes = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			Task.Run(() => Fetch(url));
		}

		void Fetch(string address)
		{
			try
			{
				var uri = new Uri(address);
				if (StubHost.HostMap.TryGetValue(uri.Host, out string local)) uri = new Uri("http://" + local + uri.PathAndQuery);
				else if (!uri.IsLoopback) throw new HttpRequestException(uri.Host + " is not in UNITY_HOST_MAP");
				using (HttpResponseMessage response = sClient.Send(new HttpRequestMessage(HttpMethod.Get, uri)))
				{
					mBytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { mError = e.Message; }
			finally { mDone = true; }
		}

		public string url { get; }
		public bool isDone { get { return mDone; } }
		public string error { get { return mDone ? mError : null; } }
		public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
		public string text { get { return mDone ? Encoding.UTF8.GetString(mBytes) : ""; } }
	}
}
