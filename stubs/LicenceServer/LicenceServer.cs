// Stand-in for the licence server that the licensing talks to: see README. It listens on this
// machine only and always refuses: no licence is ever found, none is ever created.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    public sealed class LicenceServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <param name="prefix">The base address, e.g. http://127.0.0.1:8765/api/</param>
        public LicenceServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8765/api/";
            using (new LicenceServer(prefix))
            {
                Console.WriteLine($"Licence server stand-in on {prefix}; press Enter to stop.");
                Console.ReadLine();
            }

            return 0;
        }

        public void Dispose() => _listener.Close();

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var route = context.Request.Url.AbsolutePath.TrimEnd('/');
            string body;
            if (route.EndsWith("/ping"))
            {
                body = "{\"alive\":true}";
            }
            else if (route.EndsWith("/checkLicense"))
            {
                body = "{\"valid\":false,\"state\":\"NotFound\"}";
            }
            else if (route.EndsWith("/createLicense"))
            {
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    reader.ReadToEnd();
                }

                body = "{\"success\":false,\"response\":\"No licence can be created.\"}";
            }
            else
            {
                context.Response.StatusCode = 404;
                body = "{\"error\":\"NotFound\"}";
            }

            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
