// Stand-in for Microsoft.AppCenter.Analytics.Analytics (usage analytics): the app only names
// the type when starting AppCenter; nothing is tracked.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
