/*
 * Shows a popup notification with a title, text and background colour. Tapping the background
 * closes all open popups.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notifica : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Notifica(string Titolo, string Testo, Color Sfondo, Image img = null)
        {
            InitializeComponent();
            // Without an image, the optional image area is hidden so that it takes no space.
            if (img == null)
            {
                immagine_opzionale.IsVisible = false;
            }
            title_lbl.Text = Titolo;
            description_lbl.Text = Testo;
            sfondo_notifica.BackgroundColor = Sfondo;
            sfondo_notifica.GestureRecognizers.Add(new TapGestureRecognizer(azione_popup));
        }

        private void azione_popup(View arg1, object arg2)
        {
            // Closes every open popup, not only this one. The call is not awaited, so the handler
            // returns before the close animation ends.
            Navigation.PopAllPopupAsync(true);
        }
    }
}
