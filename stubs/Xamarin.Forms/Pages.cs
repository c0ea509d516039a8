// Stand-in replacement for Xamarin.Forms: pages (Page, ContentPage, NavigationPage, TabbedPage), INavigation with the
// page's navigation proxy, and Application (Current, MainPage, Resources, lifecycle).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page));
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));

        public Page()
        {
            ToolbarItems = new ElementCollection<ToolbarItem>(this);
            Navigation = new NavigationProxy(this);
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        [Obsolete] public FileImageSource Icon { get => IconImageSource as FileImageSource; set => IconImageSource = value; }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public IList<ToolbarItem> ToolbarItems { get; }

        // Stable from construction on; acts on the nearest NavigationPage once the page is inside one.
        public INavigation Navigation { get; }

        public event EventHandler Appearing;
        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        internal bool IsShown { get; private set; }

        internal virtual void SendAppearing()
        {
            if (IsShown) return;
            IsShown = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void SendDisappearing()
        {
            if (!IsShown) return;
            IsShown = false;
            OnDisappearing();
        }

        /// <summary>
        /// In this stub the cancel text is ignored, the title and message only go to ScreenLog, and
        /// the returned task is already complete. Xamarin.Forms shows a dialog, and its task
        /// completes only when the user dismisses it.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Internals.ScreenLog.Alert(title, message);
            return Task.CompletedTask;
        }

        sealed class NavigationProxy : INavigation
        {
            readonly Page page;
            public NavigationProxy(Page page) { this.page = page; }

            NavigationPage Host()
            {
                for (Element e = page; e != null; e = e.Parent)
                    if (e is NavigationPage n) return n;
                return null;
            }

            public Task PushAsync(Page p) => (Host() ?? throw new InvalidOperationException(
                $"PushAsync needs a NavigationPage: {page.GetType().Name} is not inside one.")).Push(p);

            // as in Forms, a page that is no longer in a navigation stack (e.g. popped) has nothing to pop
            public Task<Page> PopAsync() => Host()?.Pop() ?? Task.FromResult<Page>(null);
        }
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null, BindingMode.OneWay, Adopt);
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationPage : Page
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);

        readonly List<Page> stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { Push(root); }

        public Page CurrentPage => stack.LastOrDefault();
        internal IReadOnlyList<Page> Stack => stack;

        internal Task Push(Page page)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            if (stack.Contains(page)) throw new InvalidOperationException("The page is already on this navigation stack.");
            var old = CurrentPage;
            stack.Add(page);
            page.Parent = this;
            OnPropertyChanged(nameof(CurrentPage));
            if (IsShown) { old?.SendDisappearing(); page.SendAppearing(); }
            return Task.CompletedTask;
        }

        internal Task<Page> Pop()
        {
            if (stack.Count <= 1) return Task.FromResult<Page>(null);
            var top = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            if (IsShown) { top.SendDisappearing(); CurrentPage.SendAppearing(); }
            top.Parent = null;
            return Task.FromResult(top);
        }

        internal override void SendAppearing() { base.SendAppearing(); CurrentPage?.SendAppearing(); }
        internal override void SendDisappearing() { CurrentPage?.SendDisappearing(); base.SendDisappearing(); }
    }

    [ContentProperty(nameof(Children))]
    public class TabbedPage : Page
    {
        Page current;
        public TabbedPage() { Children = new TabCollection(this); }
        public IList<Page> Children { get; }

        public Page CurrentPage
        {
            get => current;
            set
            {
                if (current == value) return;
                var old = current;
                current = value;
                if (IsShown) { old?.SendDisappearing(); value?.SendAppearing(); }
                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        internal override void SendAppearing() { base.SendAppearing(); CurrentPage?.SendAppearing(); }
        internal override void SendDisappearing() { CurrentPage?.SendDisappearing(); base.SendDisappearing(); }

        sealed class TabCollection : ElementCollection<Page>
        {
            readonly TabbedPage owner;
            public TabCollection(TabbedPage owner) : base(owner) { this.owner = owner; }
            protected override void InsertItem(int index, Page item)
            {
                base.InsertItem(index, item);
                if (owner.CurrentPage == null) owner.CurrentPage = item;
            }
        }
    }

    public class Application : Element
    {
        Page mainPage;
        ResourceDictionary resources;

        public Application() { Current = this; }

        public static Application Current { get; set; }

        public ResourceDictionary Resources { get => resources ?? (resources = new ResourceDictionary()); set => resources = value; }
        internal ResourceDictionary ResourcesIfAny => resources;

        internal bool Started { get; set; }

        public Page MainPage
        {
            get => mainPage;
            set
            {
                if (mainPage == value) return;
                var old = mainPage;
                mainPage = value;
                if (old != null) { old.SendDisappearing(); if (old.Parent == this) old.Parent = null; }
                if (value != null) { value.Parent = this; if (Started) value.SendAppearing(); }
                OnPropertyChanged(nameof(MainPage));
            }
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal void SendStart() { Started = true; OnStart(); }
    }
}
