// Stand-in replacement for Plugin.Badge: TabBadge.BadgeText, an attached property on a tab's page; the text screen
// shows it after the tab title, e.g. "Alerts (3)".
using Xamarin.Forms;

namespace Plugin.Badge.Abstractions
{
    public static class TabBadge
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.CreateAttached("BadgeText", typeof(string), typeof(TabBadge), null);

        public static string GetBadgeText(BindableObject view) => (string)view.GetValue(BadgeTextProperty);
        public static void SetBadgeText(BindableObject view, string value) => view.SetValue(BadgeTextProperty, value);
    }
}
