// Stand-in for the AutoUpdater.NET package, which the package registry does not serve: reads the
// update feed and, for a newer version, downloads and starts the installer and ends the program.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static bool RunUpdateAsAdmin { get; set; }

        /// <summary>The feed holds &lt;item&gt;&lt;version/&gt;&lt;url/&gt;&lt;/item&gt;.</summary>
        public static async void Start(string url)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var item = XDocument.Parse(await client.GetStringAsync(url)).Root;
                    var version = new Version((string)item.Element("version"));
                    if (version <= Assembly.GetEntryAssembly().GetName().Version)
                    {
                        return;
                    }

                    var installerUrl = (string)item.Element("url");
                    var installer = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(installerUrl).LocalPath));
                    File.WriteAllBytes(installer, await client.GetByteArrayAsync(installerUrl));

                    Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true, Verb = RunUpdateAsAdmin ? "runas" : string.Empty });
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }
    }
}
