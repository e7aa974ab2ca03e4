/*
 * Shows a card with the event, venue and participant count, and opens a ZXing camera page from its
 * button to check entry tickets. A scanned code is split into event id, user id and type. A ticket
 * for another event or an already admitted user is refused with an alert; otherwise the user is
 * looked up and a ConvalidaUtente popup is shown. After a refused or failed scan the camera page
 * is popped, and OnAppearing reloads the participants and event so the count and the next
 * duplicate check use current data.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Popup;
using SelnoNix.Utility;

namespace SelnoNix.Scanner
{
    class PaginaScanner : ContentPage
    {
        ZXingScannerPage scanPage;
        OggettoEvento EventoCorrente;
        Button buttonScanCustomOverlay;
        /// <summary>
        /// Ids of users already admitted. It starts empty and is filled from Firebase in
        /// OnAppearing, and the scan handler refuses any user id found here.
        /// </summary>
        List<string> IDUtentiPartecipanti;
		/// <summary>
		/// Users by id, as last returned by getUtenti2Id and reloaded on every scan.
		/// </summary>
		public Dictionary< string, OggettoUtente> ListaUtenti;
        OggettoLocale LocaleCorrente;
        Label labelPartecipanti;
        

        /// <summary>
        /// Static, so every instance shares it. The constructor clears it before the page can
        /// appear, so the refresh in OnAppearing runs each time any instance appears.
        /// </summary>
        static bool prima = true;

        protected override async void OnAppearing()
        {
            if (!prima)
            {
                // Both the participant ids and the event are reloaded by IDEvento, so the count
                // shown and the duplicate check follow changes made while a scan or popup was on
                // top.
                IDUtentiPartecipanti = await FunzioniFirebase.GetPartecipantiEvento(EventoCorrente.IDEvento);
                EventoCorrente = await FunzioniFirebase.GetOggettoEvento(EventoCorrente.IDEvento);
                if(labelPartecipanti!=null)
                labelPartecipanti.Text = "Partecipanti: "+IDUtentiPartecipanti.Count.ToString();
            }
        }

        public PaginaScanner(OggettoEvento eventoSelezionato, OggettoLocale localeSelezionato)
        {
            prima = false;
            IDUtentiPartecipanti = new List<string>();
            Title = "QR Scanner";
            EventoCorrente = eventoSelezionato;
            LocaleCorrente = localeSelezionato;
            // The interface must be built first: ApriScanner attaches its handler to
            // buttonScanCustomOverlay, which InizializzaInterfaccia creates. The venue label reads
            // LocaleCorrente, which is set just above.
            InizializzaInterfaccia(eventoSelezionato);
            ApriScanner();
        }

        void InizializzaInterfaccia(OggettoEvento eventoSelezionato)
        {
            BackgroundImage = "sfondo_arancio.png";

            Frame frame = new Frame
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HasShadow = true,
                Margin = new Thickness(10,0,10,0),
				CornerRadius = 5	
            };
			
			Label titolo = new Label
            {
                Text = "Informazioni",
                FontSize = 24,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Application.Current.Resources["ArancioHangover"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            Label nomeEventoText = new Label
            {
				Text = "Evento: " + eventoSelezionato.NomeEvento,
                FontSize = 21,
                TextColor = (Color)Application.Current.Resources["ArancioHangover"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0,10,0,0)
            };
			Label nomeLocaleText = new Label
            {
				Text = "Locale: " + LocaleCorrente.Nome,
                FontSize = 21,
                TextColor = (Color)Application.Current.Resources["ArancioHangover"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0,10,0,0)
            };
            // The first count comes from the event's nPartecipanti, and OnAppearing later replaces
            // it with the number of loaded participant ids.
            labelPartecipanti = new Label
            {
                Text = "Partecipanti: " + eventoSelezionato.nPartecipanti.ToString(),
                FontSize = 21,
                TextColor = (Color)Application.Current.Resources["ArancioHangover"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0,10,0,0) 
            };

			buttonScanCustomOverlay = new Button
            {
                Text = "Avvia Scanner",
                FontSize = 30,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = 15,
                AutomationId = "scanWithCustomOverlay",
                BorderColor = (Color)Application.Current.Resources["ArancioScuro"],
                BackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                TextColor = Color.White,
                CornerRadius = 20,
                BorderWidth = 1
            };
			
			StackLayout contenuto = new StackLayout();
            contenuto.Children.Add(titolo);
			contenuto.Children.Add(nomeEventoText);
			contenuto.Children.Add(nomeLocaleText);
			contenuto.Children.Add(labelPartecipanti);
			contenuto.Children.Add(buttonScanCustomOverlay);
			frame.Content = contenuto;
			
			Content = new StackLayout { Children = { frame} };
	    }

        void ApriScanner()
        {
            // Each press builds a fresh overlay and scanner page, so no scanner state carries over
            // between presses.
            buttonScanCustomOverlay.Clicked += async (sender, args) =>
            {
                var overlay = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,                    
                };

                var nomeEvento = new Label
                {
					Text = EventoCorrente.NomeEvento,
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = SetterColori.FontSetter(LocaleCorrente),
                    FontSize = SetterColori.GrandezzaFont(LocaleCorrente),
                    Margin = new Thickness(0,10,0,0),

                };

                overlay.Children.Add(nomeEvento);     
                this.scanPage = new ZXingScannerPage(
                    new ZXing.Mobile.MobileBarcodeScanningOptions
                    {
                        AutoRotate = true
                    }, overlay);

                this.scanPage.OnScanResult += (result) =>
                {
                    // Scanning stops as soon as a code is read. The alerts, popup and navigation
                    // below are then run on the main thread through
                    // Device.BeginInvokeOnMainThread.
                    this.scanPage.IsScanning = false;
                    Device.BeginInvokeOnMainThread(async () =>
                     {                         
                         // The code text is read as space-separated tokens: "E1 U7 T" gives idEv
                         // "E1", utente "U7" and tipo "T". Tokens after the third are ignored.
                         // Fewer than three makes the index read throw IndexOutOfRangeException,
                         // which the catch reports as a ticket outside the circuit.
                         string[] risultato = result.Text.Split(' ');
                         try
                         {
                             this.scanPage.PauseAnalysis();
                             string idEv = risultato[0];
                             string utente = risultato[1];
                             string tipo = risultato[2];
                             // Both refusals are raised as ArgumentException and are told apart in
                             // the catch only by their exact message text, so changing either
                             // string here means changing it there as well.
                             if (!idEv.Equals(EventoCorrente.IDEvento)) throw new ArgumentException("Biglietto di un altro evento");
                             if (IDUtentiPartecipanti.Contains(utente)) throw new ArgumentException("Utente partecipante");
							 ListaUtenti = await FunzioniFirebase.getUtenti2Id();
							 OggettoUtente utenteScansionato = null;
							 // The bulk map is tried first; a null map, a missing id or a null
							 // entry leads to a direct fetch of that one user.
							 if(ListaUtenti == null || !ListaUtenti.TryGetValue(utente, out utenteScansionato) || utenteScansionato == null)
							 {
								utenteScansionato = await FunzioniFirebase.GetOggettoUtente(utente);
							 }
							 // On success the camera page stays paused behind the popup, which
							 // receives the user, the event and the ticket type token.
							 await this.Navigation.PushPopupAsync(new ConvalidaUtente(utenteScansionato, EventoCorrente, tipo));
                         }
                         catch (Exception exc)
                         {
                             this.scanPage.PauseAnalysis();
                             // Alerts are chosen by exception kind. Index errors mean a malformed
                             // code. An ArgumentException gets the alert matching its message, or
                             // none if neither message matches. Any other failure, such as a
                             // failed fetch, gets a connection alert.
                             if (exc is IndexOutOfRangeException) await this.DisplayAlert("Biglietto non Valido", "Il biglietto non appartiene al circuito Hangover. Se è stato aperto direttamente dall'app contattare il servizio clienti", "Ok");
                             if (exc is ArgumentException)
                             {
                                 if (exc.Message.Equals("Biglietto di un altro evento"))
                                 {
                                     await this.DisplayAlert("Biglietto non valido", "L'evento del biglietto non coincide con l'evento in corso", "Ok");
                                 }
                                 else if (exc.Message.Equals("Utente partecipante"))
                                 {
                                     await this.DisplayAlert("Biglietto non valido", "Questo biglietto e' gia' stato obliterato", "Ok");
                                 }
                             }
                             else if (!(exc is IndexOutOfRangeException)) await this.DisplayAlert("Errore", "Non è stato possibile leggere l'utente del biglietto. Controlla la connessione e riprova.", "Ok");
                             // Every failure path ends by popping the camera page, which returns
                             // here and runs the OnAppearing refresh.
                             await this.Navigation.PopAsync();
                         }


                     });
                };
                await Navigation.PushAsync(this.scanPage);
            };
        }
    }
} 
