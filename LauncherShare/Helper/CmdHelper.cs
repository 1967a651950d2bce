using System.Diagnostics;

namespace Launcher.Share.Helper
{
    public static class CmdHelper
    {
        /// <summary>Runs cmd.exe hidden with the arguments, elevated when admin.</summary>
        public static void RunCMD(string arguments, bool admin)
        {
            var startInfo = new ProcessStartInfo("cmd.exe", arguments)
            {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            if (admin)
            {
                startInfo.Verb = "runas";
            }

            Process.Start(startInfo);
        }
    }
}
