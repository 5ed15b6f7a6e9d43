// Stand-in for UnityEngine.WWW (Unity is not on this machine): real HTTP through HttpClient, yieldable; done no sooner than the frame after it starts, as in Unity; each isDone check waits up to one frame (20 ms) of real time, so game-time timeouts track real latency.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false });
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        readonly ManualResetEventSlim done = new ManualResetEventSlim();
        readonly int frame = Time.frameCount;
        byte[] m_Bytes = new byte[0];
        string m_Error;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) req.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Task.Run(async () =>
            {
                try
                {
                    using (var resp = await client.SendAsync(req, cts.Token))
                    {
                        m_Bytes = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                        if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception e) { m_Error = e.Message; }
                finally { done.Set(); }
            });
        }

        public string url { get; }
        public bool isDone { get { return Time.frameCount > frame && (done.IsSet || done.Wait(20)); } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? m_Error : null; } }
        public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2, TextureFormat.BGRA32, false);
                // Only PNG data decodes here, while Unity also reads JPEG; other data leaves the 2
                // by 2 white texture.
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void Dispose() { cts.Cancel(); }
    }
}
