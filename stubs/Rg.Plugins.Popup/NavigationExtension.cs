// Stand-in for Rg.Plugins.Popup.Extensions (NavigationExtension): INavigation calls over PopupNavigation.Instance.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        /// <summary>
        /// animate is ignored in all three calls, while the library passes it on to
        /// PopupNavigation.
        /// </summary>
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, navigation);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync();
        }

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAllAsync();
        }
    }
}
