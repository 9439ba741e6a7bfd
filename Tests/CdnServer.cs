/*
 * Serves test files over HTTP: the constructor finds stubs/cdn by walking up from the base
 * directory, copies its files into the given folder and starts a background thread that answers
 * every request from that folder until Dispose closes the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// The update server for the tests: serves a copy of stubs/cdn on 127.0.0.1:8000, where the
    /// client's settings and the cdn files point; a test changes its copy to make a download fail.
    /// </summary>
    public sealed class CdnServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public CdnServer(string folder)
        {
            Folder = folder;
            var source = AppContext.BaseDirectory;
            // With no stubs/cdn up to the root, GetDirectoryName returns null and Path.Combine
            // throws.
            while (!Directory.Exists(Path.Combine(source, "stubs", "cdn")))
            {
                source = Path.GetDirectoryName(source);
            }
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(Path.Combine(source, "stubs", "cdn")))
            {
                // Copy does not overwrite, so it throws when the folder already holds a file of
                // that name.
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            _listener.Prefixes.Add("http://127.0.0.1:8000/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Folder { get; private set; }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Blocks until a request arrives; closing the listener makes it throw, which
                    // ends the loop.
                    var context = _listener.GetContext();
                    // AbsolutePath starts with /, so "/a.zip" maps to Folder + "/a.zip".
                    var file = Folder + context.Request.Url.AbsolutePath;
                    if (File.Exists(file))
                    {
                        var bytes = File.ReadAllBytes(file);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
