// Stand-in for Microsoft.AppCenter.AppCenter (analytics service start-up): there is no
// service to connect to, so Start does nothing.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
