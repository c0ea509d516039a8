// Stand-in for Xamarin.Essentials.AppInfo (app version info): reads the version of the
// OBREREN.Mobile assembly (or the entry assembly when that is not loaded).
// VersionString = Major.Minor.Build, BuildString = Revision (the fourth part), so
// an assembly version 1.4.2.57 shows as "1.4.2 (57)".
using System;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => AppVersion.ToString(3);

        public static string BuildString => Math.Max(AppVersion.Revision, 0).ToString();

        static Version AppVersion
        {
            get
            {
                // Xamarin.Essentials reads the installed app package's version instead of any
                // assembly.
                var assembly = AppDomain.CurrentDomain.GetAssemblies()
                    .FirstOrDefault(a => a.GetName().Name == "OBREREN.Mobile")
                    ?? Assembly.GetEntryAssembly();
                var v = assembly?.GetName().Version ?? new Version(0, 0);
                // Normalise missing parts (-1) to 0 so ToString(3) and Revision always work.
                return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
            }
        }
    }
}
