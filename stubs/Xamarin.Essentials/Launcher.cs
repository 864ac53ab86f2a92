// Stand-in for Xamarin.Essentials.Launcher (with OpenFileRequest) and Map (with
// Location and MapLaunchOptions): nothing is opened on this machine; each call prints one line saying what it
// would open and keeps that line in StubLog.Opened for tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// What the app asked the phone to open, one line each, oldest first.
    /// </summary>
    public static class StubLog
    {
        public static readonly List<string> Opened = new List<string>();

        internal static void Open(string line)
        {
            lock (Opened)
            {
                Opened.Add(line);
            }

            Console.WriteLine(line);
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            StubLog.Open("[launcher] open " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            StubLog.Open("[launcher] open file " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            StubLog.Open(string.Format(CultureInfo.InvariantCulture, "[map] {0},{1} {2}", location.Latitude, location.Longitude, options?.Name).TrimEnd());
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }
}
