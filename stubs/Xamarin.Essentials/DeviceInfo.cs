// Stand-in for Xamarin.Essentials.DeviceInfo, DevicePlatform and DeviceIdiom: the phone is an
// Android phone whose version, model and name are those of this machine.
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The device the app runs on.
    /// </summary>
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static Version Version => Environment.OSVersion.Version;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static string Manufacturer => "Linux";

        public static string Model => RuntimeInformation.OSDescription;

        public static string Name => Environment.MachineName;
    }

    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public override string ToString() => Name;
    }

    public readonly record struct DeviceIdiom(string Name)
    {
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public override string ToString() => Name;
    }
}
