// Stand-in for the page presentation of Xamarin.Forms.Platform.Android (Platform): shows the application's MainPage
// and its modal stack as Android does. Shown pages are platform-enabled, their visible views get their renderers
// (FrameRenderer.cs), and they get Appearing/Disappearing as MainPage, navigation stacks, a MasterDetailPage's Detail
// and IsPresented, and modal pages change. Popups show themselves (Rg.Plugins.Popup stand-in) over the visible page.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public static partial class Platform
    {
        static Application app;
        static readonly List<Page> modals = new List<Page>();
        static readonly List<Page> shown = new List<Page>();
        static bool refreshing;
        static bool dirty;

        public static IReadOnlyList<Page> ModalStack => modals;

        // The page on screen under any popup: the top modal page, else MainPage, descending through navigation and
        // tabbed pages to their current page and through a MasterDetailPage to its Master when presented, else Detail.
        public static Page VisiblePage
        {
            get
            {
                Page page = modals.Count > 0 ? modals[modals.Count - 1] : app?.MainPage;
                while (true)
                {
                    if (page is FlyoutPage flyout)
                    {
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                    }
                    else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                    {
                        page = container.CurrentPage;
                    }
                    else
                    {
                        return page;
                    }
                }
            }
        }

        // The pages shown now, outermost first (a presented Master and the Detail both count as shown).
        public static IReadOnlyList<Page> ShownPages => shown;

        internal static void Reset()
        {
            if (app != null)
            {
                app.PropertyChanged -= OnAppPropertyChanged;
            }
            app = null;
            modals.Clear();
            shown.Clear();
            refreshing = false;
            dirty = false;
        }

        internal static void Load(Application application)
        {
            Reset();
            app = application ?? throw new ArgumentNullException(nameof(application));
            app.NavigationProxy.Inner = new ModalNavigation();
            app.PropertyChanged += OnAppPropertyChanged;
            app.SendStart();
            Refresh();
        }

        static void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                // A new MainPage gets a new platform on Android: the old modal pages go with the old one.
                modals.Clear();
                Refresh();
            }
        }

        static void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentPage":
                case "Detail":
                case "Flyout":
                case "Master":
                case "IsPresented":
                    Refresh();
                    break;
            }
        }

        static void Refresh()
        {
            if (refreshing)
            {
                dirty = true;
                return;
            }
            refreshing = true;
            try
            {
                do
                {
                    dirty = false;
                    Step();
                }
                while (dirty);
            }
            finally
            {
                refreshing = false;
            }
        }

        // Brings the shown pages to what should be shown; stops early when the app's handlers change it again.
        static void Step()
        {
            var target = new List<Page>();
            AddShown(target, modals.Count > 0 ? modals[modals.Count - 1] : app?.MainPage);
            for (int i = shown.Count - 1; i >= 0; i--)
            {
                Page page = shown[i];
                if (!target.Contains(page))
                {
                    shown.RemoveAt(i);
                    page.SendDisappearing();
                    if (dirty)
                    {
                        return;
                    }
                }
            }
            foreach (Page page in target)
            {
                page.PropertyChanged -= OnPagePropertyChanged;
                page.PropertyChanged += OnPagePropertyChanged;
                if (!shown.Contains(page))
                {
                    shown.Add(page);
                    page.IsPlatformEnabled = true;
                    ShowCarousels(page);
                    GiveRenderers(page);
                    page.SendAppearing();
                    if (dirty)
                    {
                        return;
                    }
                }
            }
        }

        static void AddShown(List<Page> pages, Page page)
        {
            if (page == null)
            {
                return;
            }
            pages.Add(page);
            if (page is FlyoutPage flyout)
            {
                if (flyout.Flyout != null)
                {
                    flyout.Flyout.IsPlatformEnabled = true;
                }
                if (flyout.IsPresented)
                {
                    AddShown(pages, flyout.Flyout);
                }
                AddShown(pages, flyout.Detail);
            }
            else if (page is IPageContainer<Page> container)
            {
                AddShown(pages, container.CurrentPage);
            }
        }

        static Task<Page> PopModal()
        {
            Page page = modals[modals.Count - 1];
            modals.RemoveAt(modals.Count - 1);
            Refresh();
            return Task.FromResult(page);
        }

        // The application's navigation on Android: modal pages only; the rest needs a NavigationPage.
        class ModalNavigation : INavigation
        {
            const string NoNavigationPage = "{0} is not supported globally on Android, please use a NavigationPage.";

            public IReadOnlyList<Page> ModalStack => modals;

            public IReadOnlyList<Page> NavigationStack => new List<Page>();

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                modals.Add(page);
                Refresh();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated) => PopModal();

            public Task PushAsync(Page page) => throw new InvalidOperationException(string.Format(NoNavigationPage, "PushAsync"));

            public Task PushAsync(Page page, bool animated) => PushAsync(page);

            public Task<Page> PopAsync() => throw new InvalidOperationException(string.Format(NoNavigationPage, "PopAsync"));

            public Task<Page> PopAsync(bool animated) => PopAsync();

            public Task PopToRootAsync() => throw new InvalidOperationException(string.Format(NoNavigationPage, "PopToRootAsync"));

            public Task PopToRootAsync(bool animated) => PopToRootAsync();

            public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException(string.Format(NoNavigationPage, "InsertPageBefore"));

            public void RemovePage(Page page) => throw new InvalidOperationException(string.Format(NoNavigationPage, "RemovePage"));
        }
    }
}
