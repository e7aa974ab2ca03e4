// Stand-in for Rg.Plugins.Popup.Services (PopupNavigation): the one popup stack; the platform shows its top.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> pila = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => pila;

        public Task PushAsync(PopupPage page, INavigation from)
        {
            page.Parent = Application.Current;
            // The popup navigates through the page it was pushed over, also once closed.
            if (page.Navigation is NavigationProxy proxy)
            {
                proxy.Inner = from;
            }
            page.IsPlatformEnabled = true;
            pila.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync()
        {
            if (pila.Count > 0)
            {
                var page = pila[pila.Count - 1];
                pila.RemoveAt(pila.Count - 1);
                page.SendDisappearing();
            }
            return Task.CompletedTask;
        }

        public Task PopAllAsync()
        {
            while (pila.Count > 0)
            {
                PopAsync();
            }
            return Task.CompletedTask;
        }

        // For a fresh start (tests): forgets the popups without Disappearing.
        public void Reset()
        {
            pila.Clear();
        }
    }
}
