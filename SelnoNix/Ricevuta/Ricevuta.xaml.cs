/*
 * Shows the receipt for one event at one venue: it styles the page from the event and venue, fills
 * the event card, then fetches exchange rates from Firebase and lists the receipt lines built from
 * them. The constructor stores the event and venue before the styling helpers read them, and
 * starts the rate download without awaiting it. Pull-to-refresh repeats that download. The pay
 * button calls Firebase to settle the event behind a loading popup, or in BETA mode only shows a
 * notice.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Popup;
using SelnoNix.Utility;
using Microcharts.Forms;
using Rg.Plugins.Popup.Extensions;
using static SelnoNix.Utility.Funzioni;

namespace SelnoNix.Ricevuta
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Ricevuta : ContentPage
    {
        private OggettoEvento eventoCorrente; 
        private OggettoLocale localeCorrente;
        /// <summary>
        /// Semi-transparent black (35% alpha) used behind the date and name frames.
        /// </summary>
        public Color alph= new Color(0, 0, 0, 0.35);
        
        public Ricevuta (OggettoEvento evento, OggettoLocale locale)
		{
		    
			InitializeComponent ();
            // Runs after InitializeComponent because it changes named XAML controls, and needs
            // neither the event nor the venue.
            settaIos();
            this.eventoCorrente = evento;
            this.localeCorrente = locale;
            this.BackgroundImage = Utility.SetterColori.ImmagineBackground(localeCorrente);
            // An event already settled gets a disabled button labelled "Saldato", so it can't be
            // paid twice from this page.
            if (evento.Saldato)
            {
                Salda.Text = "Saldato";
                Salda.IsEnabled = false;
            }

            ImpostaColoriSchermata();
            UICellaEvento();
            // Not awaited, so the page shows before the rates arrive and the list fills in later.
            downloadTassi();
		    
		}


        /*
		 * Funzione che imposta i colori del layout in base all'evento e lo sfondo in base al locale
		 */
        private void ImpostaColoriSchermata()
        {
           
            this.frame_data.BackgroundColor = alph;
            this.frame_nome.BackgroundColor = alph;
            BoxViewPrimaria.Color = eventoCorrente.colorePrimario;
            BoxViewSecondaria.Color = eventoCorrente.coloreScuro;
            frame_salda.BackgroundColor = eventoCorrente.colorePrimario;
            this.sfondo.Source = Utility.SetterColori.ImmagineBackground(localeCorrente);


        }


        private void UICellaEvento()
        {
            NomeEvento.FontFamily = Utility.SetterColori.FontSetter(localeCorrente);
            NomeEvento.FontSize = Utility.SetterColori.GrandezzaFont(localeCorrente);
            ImmagineCopertinaLocale.Source = eventoCorrente.ImmagineCopertina;
            // With no top icon, the image is hidden so it takes no space on the card.
            if (eventoCorrente.iconaTop == null)
            {
                IconaTop.IsVisible=false;
            }
            else
            {
                IconaTop.Source = eventoCorrente.iconaTop;
            }
          
            GiornoInizioEvento.Text = eventoCorrente.DataInizioEvento.ToString("dd");
            // Uppercases the culture's short month name, turns dots into spaces and trims the end;
            // for example "feb." becomes "FEB".
            MeseInizioEvento.Text = eventoCorrente.DataInizioEvento.ToString("MMM").ToUpper().Replace('.', ' ').TrimEnd();
            OrarioInizioEvento.Text = eventoCorrente.DataInizioEvento.ToString("HH:mm");
            NomeEvento.Text = eventoCorrente.NomeEvento;
            NomeLocale.Text = localeCorrente.Nome;
            GenereEvento.Text = eventoCorrente.Genere;
            // Always formatted as Italian euros, so 12.5 shows as "12,50 €" whatever the device
            // culture.
            PrezzoEvento.Text = eventoCorrente.Prezzo.ToString("C2", new CultureInfo("it-IT"));

        }



        private async Task downloadTassi()
        {
            try
            {

                Dictionary<string, double> tassi = await FunzioniFirebase.GetTassiCambio();
                      
                // The rates dictionary is passed to the helper that builds the receipt lines.
                List<InfoRicevuta> infoRicevuta = UtilityRicevute.generaVociRicevuta(eventoCorrente,tassi);
                // Sizes the list to 40 units per line, so 5 lines ask for 200; the list doesn't
                // size itself.
                listaParametri.HeightRequest = (infoRicevuta.Count * 40);

                
                listaParametri.ItemsSource = infoRicevuta;
                    
              
            }
            catch (Exception)
            {
                // Any failure, from the download or from building the lines, shows an alert and
                // closes the page.
                await DisplayAlert("Errore", "Non è stato possibile caricare l'importo ", "Ok");
                await Navigation.PopAsync();
                return;
            }
        }



        private async void listaParametri_Refreshing(object sender, EventArgs e)
        {
            await downloadTassi();
            // Runs after the download finishes, also on the failure path where the page has
            // already been popped.
            listaParametri.EndRefresh();

        }

		private void settaIos(){
			if(Device.RuntimePlatform == Device.iOS)
			{
                listaParametri.RowHeight = 30;
                parametriRicevuta.Margin = 0;
                listaParametri.SeparatorVisibility = SeparatorVisibility.Default;
                Salda.Margin = new Thickness(140, 5, 140, 5);
				
			}
		}
        /// <summary>
        /// Clears the selection right away so rows stay display-only and don't remain highlighted.
        /// </summary>
        private void item_selected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }


        private async void button_salda(object sender, EventArgs e)
        {
            await saldaEvento();

        }



        private async Task saldaEvento()
        {
            await Navigation.PushPopupAsync(new Loading_indicator(), true);
            // BETA comes from the statically imported Funzioni.
            if (BETA)
            {
                await DisplayAlert("Attenzione", "Questa funzione non è ancora disponibile, contattaci per saldare l'evento.", "Ok");
            }
            else
            {
                await FunzioniFirebase.saldaEvento(eventoCorrente.IDEvento);
            }

            // Closes the loading popup opened before the branch, in both modes.
            await Navigation.PopPopupAsync(true);
        }
    }
}
