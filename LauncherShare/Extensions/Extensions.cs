using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Wpf.Ui.Controls;

namespace Launcher.Share.Extensions
{
    public static class ExceptionExtension
    {
        /// <summary>Appends the time and the exception to the log file; never throws.</summary>
        public static void Write(this Exception exception)
        {
            try
            {
                File.AppendAllText(PathConstants.FileLog, $"{DateTime.Now:s} {exception}{Environment.NewLine}");
            }
            catch
            {
            }
        }
    }

    public static class EnumExtension
    {
        public static string GetEnumDescription(this Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }

    public static class FileInfoExtension
    {
        public static string CalculateMD5(this FileInfo file)
        {
            using (var md5 = MD5.Create())
            using (var stream = file.OpenRead())
            {
                return string.Concat(md5.ComputeHash(stream).Select(x => x.ToString("x2")));
            }
        }
    }

    public static class DoubleExtension
    {
        public enum SizeUnits { Byte, KB, MB, GB }

        /// <summary>Bytes per second in the given unit, e.g. "1.50 MB/s".</summary>
        public static string ToSizeBySecond(this double bytes, SizeUnits unit)
        {
            return $"{bytes / Math.Pow(1024, (int)unit):0.00} {unit}/s";
        }
    }

    public static class ProcessExtension
    {
        /// <summary>Processes of that name whose window title equals the title, or contains it when not exact.</summary>
        public static IEnumerable<Process> Find(this IEnumerable<Process> processes, string processName, string windowTitle, bool exact)
        {
            return processes.Where(x => x.ProcessName == processName &&
                                        (exact ? x.MainWindowTitle == windowTitle : x.MainWindowTitle.Contains(windowTitle)));
        }
    }

    public static class NavigationViewExtension
    {
        public static void CleanMenu(this NavigationView menu)
        {
            menu.ClearJournal();
        }

        public static void ToogleBlock(this NavigationView menu)
        {
            menu.IsEnabled = !menu.IsEnabled;
        }
    }
}
