// Stand-in for Xamarin.Essentials.FileSystem: the app's private folders, under the phone's data
// folder of this machine ({data}/appdata and {data}/cache), created on first use.
namespace Xamarin.Essentials
{
    /// <summary>
    /// Folders the app keeps its files and its downloaded documents in.
    /// </summary>
    public static class FileSystem
    {
        public static string AppDataDirectory => StubData.SubFolder("appdata");

        public static string CacheDirectory => StubData.SubFolder("cache");
    }
}
