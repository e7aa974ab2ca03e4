/*
 * Shows a popup where the user picks an event and then opens the scanner page for it. The
 * constructor fills the picker with the given events and keeps the venue list. Choosing an event
 * looks up its venue, closes the popup and pushes the scanner page with both. Tapping the close
 * image only dismisses the popup.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Animations;
using SelnoNix.Oggetti;

namespace SelnoNix.Popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelezioneScanner : PopupPage
	{
        /// <summary>
        /// Venue list searched on selection; the constructor replaces this empty list with its
        /// argument.
        /// </summary>
        List<OggettoLocale> Locali = new List<OggettoLocale>();

        public SelezioneScanner (List<OggettoEvento> listaEventi, List<OggettoLocale> dicLocali)
		{
			InitializeComponent ();

            this.Locali = dicLocali;
            settaIos();

            pickerEvento.ItemsSource = listaEventi;

            close_img.GestureRecognizers.Add(new TapGestureRecognizer(chiudi_popup));
        }
        void chiudi_popup(View arg1, object arg2)
        {
            Navigation.PopPopupAsync();
        }

        async void evento_selezionato(object sender, EventArgs e) {

            // A cleared or non-event selection gives null and is ignored.
            OggettoEvento evento = pickerEvento.SelectedItem as OggettoEvento;

            if (evento == null)
                return;

            // The first venue whose IDlocale equals the event's Locale wins.
            OggettoLocale localeEV = Locali.Find(item => item.IDlocale.Equals(evento.Locale));

            // A missing venue raises the alert and the popup stays open, so no scanner page opens
            // with a null venue.
            if (localeEV == null)
            {
                await DisplayAlert("Attenzione", "Locale non trovato", "Indietro");
                return;
            }

            await Navigation.PopPopupAsync();

            // When the main page's type is named PaginaEvento, that page is popped first so the
            // scanner replaces it instead of stacking on it.
            if (Application.Current.MainPage.GetType().Name.Equals("PaginaEvento")) {
                await Navigation.PopAsync();
            }

            await Navigation.PushAsync(new Scanner.PaginaScanner(evento, localeEV));
        }


        /// <summary>
        /// Sizes are set only on iOS; other platforms keep their default sizes.
        /// </summary>
        void settaIos()
        {
            if (Device.RuntimePlatform == Device.iOS) {
                this.bottoneScanner.HeightRequest = 40;
                this.bottoneScanner.WidthRequest = 90;

                this.close_img.HeightRequest = 30;
                this.close_img.WidthRequest = 30;
            }
        }
    }
}
