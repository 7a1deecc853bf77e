// Stand-in for UnityEngine.WWW (HTTP GET run in the background with System.Net.Http; yield it to wait until isDone).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly Task task;
		volatile bool bDone;

		public string url { get; }
		public string error { get; private set; }
		public string text { get; private set; } = "";
		public byte[] bytes { get; private set; } = new byte[0];
		public bool isDone => bDone;

		public WWW(string url)
		{
			this.url = url;
			task = Task.Run(async () =>
			{
				try
				{
					using HttpResponseMessage resp = await client.GetAsync(url);
					bytes = await resp.Content.ReadAsByteArrayAsync();
					text = System.Text.Encoding.UTF8.GetString(bytes);
					if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				bDone = true;
			});
		}

		/// <summary>
		/// Does nothing here; Unity's WWW aborts the request when disposed.
		/// </summary>
		public void Dispose() { }
	}
}
