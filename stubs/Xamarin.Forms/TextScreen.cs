// Stand-in replacement for the Xamarin.Forms renderer and the touch screen: the text screen. It shows the current page
// as text and acts on it like a user (tap, type, pick, toggle, switch tab, go back), each action on the app's main
// thread, returning once the app is idle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class TextScreen
    {
        static TimeSpan Timeout
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("TEXTSCREEN_TIMEOUT_SECONDS");
                return double.TryParse(env, out var s) && s > 0 ? TimeSpan.FromSeconds(s) : TimeSpan.FromSeconds(60);
            }
        }

        // On the main thread: create the app, run OnStart, show MainPage (Appearing); then wait until idle.
        public static void Start(Func<Application> createApp)
        {
            Forms.Init();
            MainThread.ClearUnhandled();
            ScreenLog.Clear();
            MainThread.Invoke(() =>
            {
                var app = createApp() ?? throw new InvalidOperationException("createApp returned no Application.");
                Application.Current = app;
                app.SendStart();
                app.MainPage?.SendAppearing();
                return 0;
            });
            WaitIdle();
        }

        public static void WaitIdle() => MainThread.WaitIdle(Timeout);

        public static string Render() => MainThread.Invoke(() =>
        {
            var sb = new StringBuilder();
            var (page, nav, tabs) = Current();
            if (tabs != null)
                sb.AppendLine("Tabs: " + string.Join(" | ", tabs.Children.Select(t => t == tabs.CurrentPage ? $"<{TabTitle(t)}>" : TabTitle(t))));
            if (page != null)
            {
                if (!string.IsNullOrEmpty(page.Title) && NavigationPage.GetHasNavigationBar(page))
                    sb.AppendLine((nav != null && nav.Stack.Count > 1 ? "<- " : "") + $"== {page.Title} ==");
                if (page.ToolbarItems.Count > 0)
                    sb.AppendLine("Toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => $"[{t.Text}]" + (t.CanRun ? "" : " [disabled]"))));
                foreach (var line in Lines(page).Where(l => l.Text != null))
                    sb.AppendLine(line.Text + (line.Enabled ? "" : " [disabled]"));
            }
            foreach (var l in ScreenLog.Lines()) sb.AppendLine(l);
            return sb.ToString();
        });

        public static void Tap(string target) => Act(target, "tapped", l => l.Tap, l => l.Tap());
        public static void Enter(string target, string text) => Act(target, "typed into", l => l.Enter, l => l.Enter(text));
        public static void Pick(string target, string item) => Act(target, "picked from", l => l.Pick, l => l.Pick(item));
        public static void SetDate(string target, DateTime date) => Act(target, "given a date", l => l.SetDate, l => l.SetDate(date));
        public static void SetTime(string target, TimeSpan time) => Act(target, "given a time", l => l.SetTime, l => l.SetTime(time));
        public static void Toggle(string target) => Act(target, "toggled", l => l.Toggle, l => l.Toggle());

        public static void Tab(string title) => Run(() =>
        {
            var (_, _, tabs) = Current();
            if (tabs == null) throw new InvalidOperationException("The screen shows no tabs.");
            var tab = tabs.Children.FirstOrDefault(t => t.Title == title || TabTitle(t) == title)
                      ?? throw new InvalidOperationException($"No tab '{title}'. Tabs: {string.Join(", ", tabs.Children.Select(TabTitle))}");
            tabs.CurrentPage = tab;
        });

        public static void Back() => Run(() =>
        {
            var (_, nav, _) = Current();
            if (nav == null || nav.Stack.Count <= 1) throw new InvalidOperationException("There is no page to go back to.");
            nav.Pop();
        });

        static void Run(Action action)
        {
            MainThread.ThrowUnhandled();
            ScreenLog.Clear();
            MainThread.Invoke(() => { action(); return 0; });
            WaitIdle();
        }

        static void Act(string target, string verb, Func<ScreenLine, Delegate> has, Action<ScreenLine> act) => Run(() =>
        {
            var (page, _, _) = Current();
            var lines = page == null ? new List<ScreenLine>() : Lines(page);
            var line = Find(lines, target, has);
            if (line == null)
                throw new InvalidOperationException($"Nothing named '{target}' that can be {verb} on the screen:\n"
                    + string.Join("\n", lines.Where(l => l.Text != null).Select(l => l.Text)));
            if (line.Enabled) act(line);
        });

        static ScreenLine Find(List<ScreenLine> lines, string target, Func<ScreenLine, Delegate> has)
        {
            var t = target.Trim();
            var tests = new Func<ScreenLine, bool>[]
            {
                l => l.Keys.Contains(target),
                l => l.Keys.Any(k => k.Trim() == t),
                l => l.Keys.Any(k => string.Equals(k.Trim(), t, StringComparison.OrdinalIgnoreCase)),
                l => l.Text != null && l.Text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0,
            };
            foreach (var test in tests)
                for (int i = 0; i < lines.Count; i++)
                {
                    if (!test(lines[i])) continue;
                    if (has(lines[i]) != null) return lines[i];
                    // a label names the control after it in the same container ("Select Date: " [date picker])
                    for (int j = i + 1; j < lines.Count && lines[j].Container == lines[i].Container && lines[i].Container != null; j++)
                        if (has(lines[j]) != null) return lines[j];
                }
            return null;
        }

        static (Page Page, NavigationPage Nav, TabbedPage Tabs) Current()
        {
            Page page = Application.Current?.MainPage;
            NavigationPage nav = null;
            TabbedPage tabs = null;
            while (true)
            {
                if (page is TabbedPage tp) { tabs = tabs ?? tp; page = tp.CurrentPage; }
                else if (page is NavigationPage np) { nav = np; page = np.CurrentPage; }
                else break;
            }
            return (page, nav, tabs);
        }

        static List<ScreenLine> Lines(Page page)
        {
            var w = new ScreenWriter();
            foreach (var t in page.ToolbarItems)
            {
                var item = t;
                w.AddLine(new ScreenLine { Element = t, Tap = t.SendClicked, Enabled = t.CanRun });
                w.Lines.Last().Keys.Add(t.Text ?? "");
            }
            w.Visit(page);
            return w.Lines;
        }

        // A tab's title, with the badge that an attached BadgeText property (Plugin.Badge) puts on it.
        static string TabTitle(Page tab)
        {
            var badge = Badge(tab);
            if (badge == null && tab is NavigationPage np) badge = Badge(np.Stack.FirstOrDefault()) ?? Badge(np.CurrentPage);
            return string.IsNullOrEmpty(badge) ? tab.Title : $"{tab.Title} ({badge})";
        }

        static string Badge(Page p)
            => p?.SetValues.FirstOrDefault(kv => kv.Key.PropertyName == "BadgeText").Value?.ToString();
    }
}
