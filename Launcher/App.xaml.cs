/*
 * Handles launcher startup. It first looks for another process with the same name, also matching a
 * ".vshost" variant of that name. If one is found, this instance shuts down. Otherwise it starts a
 * delayed update check without waiting for it, runs the DEP commands, and only then continues the
 * normal WPF startup. Any exception is passed to the Write extension.
 */
using AutoUpdaterDotNET;
using Launcher.Share;
using Launcher.Share.Helper;
using Launcher.Share.Extensions;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Launcher
{    
    public partial class App : Application
    {
        public App()
        {
            // Tells the updater to run the downloaded update with elevated rights.
            AutoUpdater.RunUpdateAsAdmin = true;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // A null result means no other copy is running.
                var existingAppProcess = GetExistingAppProcess();
                if (existingAppProcess == null)
                {
                    VerificarUpdate();

                    DesativarDEP();

                    base.OnStartup(e);
                    return;
                }

                // Another copy is running, so this one exits without calling base.OnStartup, and
                // no window is created.
                Shutdown();
            }
            catch (Exception ex)
            {
                ex.Write();
            }
        }

        private Process GetExistingAppProcess()
        {
            var proc = Process.GetCurrentProcess();
            // Removing ".vshost" makes "Launcher.vshost" match "Launcher". The filter accepts the
            // base name, the current name, or the current name plus ".vshost", and skips this
            // process by Id.
            var processName = proc.ProcessName.Replace(".vshost", "");
            return Process.GetProcesses().FirstOrDefault(x => (x.ProcessName == processName ||
                                                               x.ProcessName == proc.ProcessName ||
                                                               x.ProcessName == proc.ProcessName + ".vshost") &&
                                                              x.Id != proc.Id);
        }

        /// <summary>
        /// Because this is async void, OnStartup does not wait for it: the 3-second delay runs
        /// while startup continues. Exceptions raised here are only caught by this try block.
        /// </summary>
        private async void VerificarUpdate()
        {
            try
            {
                await Task.Delay(3000);

                // The current time as a file time is added to the query string, so each request
                // URL is different.
                AutoUpdater.Start($"{LinkConstants.UrlUpdateLauncher}?v={DateTime.Now.ToFileTime()}");
            }
            catch (Exception ex)
            {
                ex.Write();
            }
        }

        private void DesativarDEP()
        {
            CmdHelper.RunCMD("/c bcdedit /set nx OptIn", true);

            var depPath = $"{PathConstants.DirectoryBase}\\DEP.bat";

            // The batch file runs only if it exists in the base directory. WaitForExit blocks the
            // startup thread until it ends, so base.OnStartup waits for it.
            if (File.Exists(depPath))
            {
                using var p = new Process();
                var pi = p.StartInfo;
                pi.CreateNoWindow = true;
                pi.WindowStyle = ProcessWindowStyle.Hidden;
                pi.FileName = depPath;
                pi.Verb = "runas";
                p.Start();
                p.WaitForExit();
            }
        }
    }
}
