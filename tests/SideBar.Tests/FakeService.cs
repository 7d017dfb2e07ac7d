/*
 * Runs a local HTTP server on a background thread that takes requests one at a time. Each request
 * is recorded in Requests before the answer function, given the path without its query and the
 * body, picks the status and JSON sent back. Because the record is added before the response is
 * closed, a test that has its reply can read the request's entry; Dispose closes the listener,
 * which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace SideBar.Tests
{
    /// <summary>
    /// A web service on 127.0.0.1 for the calendar tests: each request is recorded as
    /// "METHOD path?query Authorization body" and answered with the status and JSON that the test's function gives.
    /// </summary>
    public sealed class FakeService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public List<string> Requests { get; } = new List<string>();

        public FakeService(int port, Func<string, string, Tuple<int, string>> answer)
        {
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Start();
            // A background thread does not keep the test process alive if Dispose is never
            // reached.
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // Once Dispose closes the listener, GetContext throws, and the thread ends
                    // here instead of failing.
                    try { context = _listener.GetContext(); } catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string request = context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + " " + context.Request.Headers["Authorization"];
                    // The test thread reads Requests while this thread writes it, hence the lock.
                    lock (Requests) Requests.Add(request + " " + body);
                    Tuple<int, string> reply = answer(context.Request.Url.AbsolutePath, body);
                    byte[] json = Encoding.UTF8.GetBytes(reply.Item2);
                    context.Response.StatusCode = reply.Item1;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(json, 0, json.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
