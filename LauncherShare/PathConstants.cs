using System;

namespace Launcher.Share
{
    public static class PathConstants
    {
        /// <summary>The launcher's folder, with no trailing separator.</summary>
        public static readonly string DirectoryBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        public static readonly string DirectoryUpdate = DirectoryBase + "\\Update\\";

        public static readonly string DirectoryNews = DirectoryBase + "\\News\\";

        public static readonly string DirectorySettings = DirectoryBase + "\\Settings\\";

        public static readonly string FileLog = DirectoryBase + "\\Launcher.log";

        public const string FileNameNews = "{0}.json";

        public static string GetDirectoryGame(Games game) => DirectoryBase + "\\" + game + "\\";
    }
}
