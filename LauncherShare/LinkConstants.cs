using System;

namespace Launcher.Share
{
    public static class LinkConstants
    {
        /// <summary>Read on each use, so the variable LAUNCHER_URL can point the launcher at another server.</summary>
        private static string UrlBase => Environment.GetEnvironmentVariable("LAUNCHER_URL") ?? "https://gameportal.example/launcher/";

        public static string UrlUpdateLauncher => UrlBase + "Launcher/update.xml";

        public static string FileNameUpdate(Games game) => UrlBase + game + "/update.json";

        public static string FileNameNoticias(Games game) => UrlBase + game + "/noticias.json";

        public static string FileNameBeta(Games game) => UrlBase + game + "/beta.json";
    }
}
