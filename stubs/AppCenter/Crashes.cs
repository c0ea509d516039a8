// Stand-in for Microsoft.AppCenter.Crashes.Crashes (crash/error reporting): TrackError writes
// the error and its properties to stderr instead of sending them to a service.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var text = new StringBuilder("[Crashes.TrackError]");
            if (properties != null)
                foreach (var pair in properties)
                    text.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            text.AppendLine().Append(exception);
            Console.Error.WriteLine(text.ToString());
        }
    }
}
