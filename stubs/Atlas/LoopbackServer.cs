// Stand-in for the publisher's game server, on loopback (127.0.0.1, a free port): it answers the
// federation probe (any address) and serves the assets that atlas.Gaia.GetAssetURL hands out
// (/assets/<name>, e.g. NVS.JSON, from AtlasStandIn.json). Point the setting GARTANIX_FEDERATION_URL
// at Url so that the wrapper and the SDK stand-in use it:
//     var server = new atlas.LoopbackServer();
//     Environment.SetEnvironmentVariable(atlas.LoopbackServer.UrlSetting, server.Url);
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace atlas
{
    public sealed class LoopbackServer : IDisposable
    {
        public const string UrlSetting = AtlasStandIn.ServerUrlSetting;

        readonly HttpListener m_listener = new HttpListener();

        public string Url { get; private set; }

        public LoopbackServer()
        {
            TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();

            Url = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body = "OK";
            if (path.StartsWith("/assets/"))
            {
                var asset = AtlasStandIn.Settings["assets"][path.Substring("/assets/".Length)];
                body = asset != null ? asset.ToJsonString() : null;
            }

            context.Response.StatusCode = body != null ? 200 : 404;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
