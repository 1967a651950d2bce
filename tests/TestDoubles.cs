/*
 * Test doubles: an HTTP server on a free loopback port that answers request paths from an
 * in-memory dictionary and publishes its address in the LAUNCHER_URL environment variable, and a
 * fake main window that records each dialog page and returns a preset answer. The server starts
 * listening in its constructor and serves on a background task until Dispose closes the listener.
 * When a dialog page is a CodeBox, the fake sets its DataContext to TypedCode before answering.
 */
using Launcher.Share.Interfaces;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Wpf.Ui.Controls;

namespace Launcher.Tests
{
    /// <summary>The game's server: serves the files a test puts in Files, on 127.0.0.1, and points LAUNCHER_URL at itself.</summary>
    public sealed class GameServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public GameServer()
        {
            // Port 0 makes the OS pick a free port; the probe is stopped so HttpListener can take
            // that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Environment.SetEnvironmentVariable("LAUNCHER_URL", Url);
            Task.Run(Serve);
        }

        public string Url { get; }

        public Dictionary<string, string> Files { get; } = new Dictionary<string, string>();

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                // Keys omit the leading slash, so a request for "/a/b.txt" looks up "a/b.txt"; the
                // query string is not part of AbsolutePath.
                if (Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out var text))
                {
                    var data = Encoding.UTF8.GetBytes(text);
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    // Unknown paths get a 404 with an empty body.
                    context.Response.StatusCode = 404;
                }

                // Closing the response sends it to the client.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // LAUNCHER_URL stays set after the listener closes.
            listener.Close();
        }
    }

    /// <summary>The window's dialogs, answered as the test says; the code dialog gets TypedCode.</summary>
    public class FakeMainWindow : IMainWindow
    {
        public List<object> Dialogs { get; } = new List<object>();

        public ContentDialogResult Answer { get; set; }

        public string TypedCode { get; set; }

        public void NavigateMenu(string page, object viewModel)
        {
        }

        public void ToogleBlock()
        {
        }

        public Task<ContentDialogResult> ShowDialogAsync(string title, object page, string closeButton, string secondButton = null)
        {
            Dialogs.Add(page);
            if (page is CodeBox box)
            {
                box.DataContext = TypedCode;
            }

            // Every dialog gets the same Answer.
            return Task.FromResult(Answer);
        }
    }

    /// <summary>Holds the typed beta code as its DataContext, as the Bloqueio control does.</summary>
    public class CodeBox
    {
        public object DataContext { get; set; }
    }
}
