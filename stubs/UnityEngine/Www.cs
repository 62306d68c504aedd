// Stand-in for the Unity engine: WWW. A real HTTP GET (HttpClient), waited on by `yield return www`.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public readonly string url;
		volatile bool done;
		byte[] data = new byte[0];
		string err;
		Texture2D tex;

		public WWW(string url)
		{
			this.url = url;
			Task.Run(Get);
		}

		async Task Get()
		{
			try
			{
				using (HttpResponseMessage r = await client.GetAsync(url))
				{
					data = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e) { err = e.Message; }
			done = true;
		}

		public bool isDone => done;
		public override bool keepWaiting => !done;
		public string error => done ? err : null;
		public byte[] bytes => done ? data : new byte[0];
		public string text => done ? Encoding.UTF8.GetString(data) : "";

		// Size read from a PNG header; anything else gives the engine's 8x8 placeholder.
		public Texture2D texture
		{
			get
			{
				if (tex != null) return tex;
				byte[] b = bytes;
				bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
				return tex = png ? new Texture2D(Texture2D.BigEndian(b, 16), Texture2D.BigEndian(b, 20)) : new Texture2D(8, 8);
			}
		}

		public void Dispose() { }
	}
}
