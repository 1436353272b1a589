// Unity エンジンの代役: WWW と WWWForm。HttpClient で本当に通信する。
// UNITY_SERVER (例 http://127.0.0.1:8808) があれば、パスはそのままで宛先だけそこへ向ける。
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

    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private volatile bool done;

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string error { get; private set; }
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = new byte[0];
        /// <summary>
        /// In this stub the texture is an empty 0x0 Texture2D named after the url, whatever the
        /// downloaded bytes hold, unlike Unity, which decodes the downloaded image data into the
        /// texture.
        /// </summary>
        public Texture2D textureNonReadable { get { return done && error == null ? new Texture2D(0, 0) { name = url } : null; } }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = Redirect(url);
            HttpRequestMessage request = form == null
                ? new HttpRequestMessage(HttpMethod.Get, this.url)
                : new HttpRequestMessage(HttpMethod.Post, this.url) { Content = new FormUrlEncodedContent(form.fields) };
            Task.Run(() => Send(request));
        }

        public static string Redirect(string url)
        {
            string server = Environment.GetEnvironmentVariable("UNITY_SERVER");
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return url;
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync();
                    text = System.Text.Encoding.UTF8.GetString(bytes);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }

        public void Dispose() { }
    }
}
