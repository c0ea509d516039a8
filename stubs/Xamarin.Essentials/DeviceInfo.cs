// Stand-in for Xamarin.Essentials.DeviceInfo / DevicePlatform (device info): reports the
// machine this runs on honestly (machine name, OS version, OS family), not a phone.
using System;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        public static DevicePlatform Platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? new DevicePlatform("Linux")
            : RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? new DevicePlatform("Windows")
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? new DevicePlatform("macOS")
            : new DevicePlatform("Unknown");
    }

    /// <summary>
    /// Lacks the static Android, iOS and UWP values that Xamarin.Essentials defines.
    /// </summary>
    public readonly struct DevicePlatform
    {
        readonly string name;

        internal DevicePlatform(string name) => this.name = name;

        public override string ToString() => name ?? "Unknown";
    }
}
