/*
 * Shows the owner's page for one venue. The constructor fills the header, colours and background
 * from the venue object and builds a six-row option list. It then starts an async load of the
 * venue's events; when that finishes, the option list is rebuilt and the current-event button is
 * set. Taps on the list open events, a map, staff, statistics or the email, or hide/show the
 * venue. Hiding or showing writes the flag to Firebase first, then updates the venue object, the
 * Memoria copy and the list. The fields for the venue, its events and the running event are shared
 * by all these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelnoNix.Utility;
using SelnoNix.Oggetti;
using SelnoNix.Firebase;
using SelnoNix.Proprietario.Gestione_Personale;
using SelnoNix.Proprietario.Statistiche;
using SelnoNix.Proprietario.Eventi;
using SelnoNix.Popup;

namespace SelnoNix.Proprietario.Locali
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaLocale : ContentPage
    {
        /// <summary>
        /// Venue shown by the page; aggiornaNascosto changes its Nascosto flag in place.
        /// </summary>
        private OggettoLocale locale;
        /// <summary>
        /// Stays null when no event is running or the event load failed; it gates both the event
        /// button and the "Nascondi" option.
        /// </summary>
        private OggettoEvento EventoInCorso;
        /// <summary>
        /// Starts empty so the first generaListaOpzioni call in the constructor can read Count (0)
        /// before any events are loaded.
        /// </summary>
        private List<OggettoEvento> EventiLocale = new List<OggettoEvento>();

        /// <summary>
        /// Black at 35% opacity, used as a translucent backing behind the venue name.
        /// </summary>
        public Color alph = new Color(0,0,0,0.35);

        /// <summary>
        /// Runs each time the page is shown, so name and city changes made to locale while another
        /// page was on top show up on return.
        /// </summary>
        protected override void OnAppearing()
        {
            nome_citta_lbl.Text = locale.Città;
            nome_locale_lbl.Text = locale.Nome;
            Title = locale.Nome;
        }
        public PaginaLocale(OggettoLocale localeInput)
        {
            InitializeComponent();
            locale = localeInput;
            Title = locale.Nome;
            copertina_locale.Source = localeInput.ImmagineCopertina;
            frame_nome.BackgroundColor = alph;
            ToolbarItems.Add(new ToolbarItem { Text = "modificaLocale", Icon = "Impostazioni_navbar.png",Command = new Command(modificaLocale)});
            nomeCitta();
            coloriLocale();
            // Async void and not awaited: the constructor carries on while events load in the
            // background.
            processaEventi(); 
            generaListaOpzioni();
            // The constructor cannot await, so the popups are fired without waiting; a venue that
            // is both blocked and hidden gets both popups.
            if (!localeInput.Abilitato) { Navigation.PushPopupAsync(new Notifica("Locale Bloccato",Funzioni.LOCALE_BLOCCATO_MESSAGE,Color.Red)); }
            if (localeInput.Nascosto) { Navigation.PushPopupAsync(new Notifica("Locale Nascosto", Funzioni.LOCALE_NASCOSTO_MESSAGE,Color.Gold)); }
        }
        private async void modificaLocale()
        {
            await Navigation.PushAsync(new NewModificaLocale(locale));
        }
        private void nomeCitta()
        {
            nome_citta_lbl.Text = locale.Città;
            nome_locale_lbl.Text = locale.Nome;
            nome_locale_lbl.FontFamily = SetterColori.FontSetter(locale);
            nome_locale_lbl.FontSize = SetterColori.GrandezzaFont(locale);
        }
        private void coloriLocale()
        {
            sfondo.Source = SetterColori.ImmagineBackground(locale);
            ButtonEvent.TextColor = SetterColori.ColorePrimario(locale);
            box_colore_locale.Color = SetterColori.ColorePrimario(locale);
            box_ombra_locale.Color = SetterColori.ColoreScuro(locale);
        }
        private async void processaEventi()
        {
            try
            {
                // Events are loaded here, but generaListaOpzioni runs in the constructor right
                // after this method yields, with the still-empty list (0), so the options are
                // rebuilt once the events are in.
                EventiLocale = await Memoria.ottieniEventiDaLocale(locale);
                generaListaOpzioni();
                // "Now" comes from Firebase rather than the device clock and is compared as a long
                // with the event bounds.
                long DataNow = await FunzioniFirebase.getData();
                // An event counts as running when start <= now < end; for example, with start 100
                // and end 200, now = 200 is no longer running.
                List<OggettoEvento> Eventi = EventiLocale.FindAll(delegate (OggettoEvento evento) {return (evento.InizioEvento <= DataNow && evento.FineEvento > DataNow); });

                if (Eventi.Count > 0)
                {
                    // Uses OggettoEvento's default ordering; the first event after sorting becomes
                    // the running event.
                    Eventi.Sort();
                    EventoInCorso = Eventi.First();
                }
                if (EventoInCorso != null)
                {
                    ButtonEvent.IsEnabled = true;
                    ButtonEvent.Text = EventoInCorso.NomeEvento + " - in corso";
                }
                else
                {
                    ButtonEvent.Text = "Nessun Evento in corso";
                    ButtonEvent.IsEnabled = false;
                }
            }
            catch (Exception)
            {
                // Any failure in loading, fetching the time or sorting leaves the button disabled
                // and EventoInCorso null, which also leaves hiding allowed.
                EventoInCorso = null;
                ButtonEvent.Text = "Nessun Evento in corso";
                ButtonEvent.IsEnabled = false;
            }
        }
        /// <summary>
        /// The two branches differ only in the last row, "Mostra" versus "Nascondi"; the Chiave
        /// strings must match the cases in listaParametri_ItemSelected.
        /// </summary>
        private void generaListaOpzioni()
        {
            List<InfoLista> opzioni = new List<InfoLista>();

            if (locale.Nascosto)
            {
                // The events row shows the event count, which is 0 until processaEventi has loaded
                // the list.
                opzioni.Add(new InfoLista { Chiave = "Eventi", Parametro = EventiLocale.Count.ToString(), ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Posizione", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Dipendenti", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Statistiche", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Email", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Mostra", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
            }
            else
            {
                opzioni.Add(new InfoLista { Chiave = "Eventi", Parametro = EventiLocale.Count.ToString(), ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Posizione", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Dipendenti", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Statistiche", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Email", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
                opzioni.Add(new InfoLista { Chiave = "Nascondi", Parametro = "", ColoreFont = SetterColori.ColorePrimario(locale) });
            }

            listaParametri.ItemsSource = opzioni;
            // Sizes the list to 40 units per row, for example 6 rows giving 240, so it does not
            // scroll on its own.
            listaParametri.HeightRequest = opzioni.Count * 40;
        }
        /// <summary>
        /// Reachable only while the button is enabled, which processaEventi allows only when
        /// EventoInCorso is set.
        /// </summary>
        async void Button_Clicked_EventoInCorso(object sender, EventArgs e)
        {
            // Wraps the event page in its own NavigationPage with the bar hidden and pushes it on
            // this page's stack.
            NavigationPage navigationPage = new NavigationPage(new PaginaEvento(EventoInCorso, locale)) { BarBackgroundColor = SetterColori.ColorePrimario(locale), BarTextColor = Color.White };
            NavigationPage.SetHasNavigationBar(navigationPage, false);
            await Navigation.PushAsync(navigationPage);
        }
        private async void listaParametri_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem to null raises this handler again with no item; returning
            // here ends that second call.
            InfoLista item = e.SelectedItem as InfoLista;
            if (item == null)
                return;

            switch (item.Chiave)
            {
                case "Eventi":
                    await Navigation.PushAsync(new EventView(EventiLocale,locale));
                    break;
                case "Posizione":
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // On Android the coordinates are turned to text with the current culture,
                        // so commas are swapped for dots (for example 45,07 becomes 45.07); the
                        // URL-encoded name goes in parentheses as a label, with zoom 15.
                        Device.OpenUri(new Uri("http://maps.google.com/maps?q=" + locale.Latitudine.ToString().Replace(",", ".") + "," + locale.Longitudine.ToString().Replace(",", ".") + "(" + WebUtility.UrlEncode(locale.Nome) + ")&z=15"));
                    }
                    else
                    {
                        // On other platforms the search uses the address text instead of the
                        // coordinates.
                        Device.OpenUri(new Uri(string.Format("http://maps.apple.com/?q={0}", WebUtility.UrlEncode(locale.Indirizzo))));
                    }
                    break;
                case "Dipendenti":
                    await Navigation.PushAsync(new ListaDipendenti(locale));
                    ((ListView)sender).SelectedItem = null;
                    break;
                case "Statistiche":
                    // Statistics open modally, with the bar colour taken from the
                    // "ArancioHangover" application resource.
                    var statPage = new NavigationPage(new StatisticheLocali(locale)) { BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"] };
                    await Navigation.PushModalAsync(statPage);
                    ((ListView)sender).SelectedItem = null;
                    break;
                case "Email":
                    await DisplayAlert("Email", locale.EmailLocale, "Indietro");
                    break;
                case "Nascondi":
                    // Hiding is refused while an event is running.
                    if(EventoInCorso == null)
                    {
                        var conferma = await DisplayAlert("Nascondi il Locale", "Sei sicuro di voler nascondere il Locale? Non sarai più visibile sull'applicazione.", "Si", "Indietro");
                        if (conferma)
                        {
                            // Not awaited, so the selection is cleared before the Firebase write
                            // finishes.
                            aggiornaNascosto(true);
                        }
                    }
                    else
                    {
                        await DisplayAlert("Attenzione", "Non puoi nascondere il Locale se un evento è in corso.", "Indietro");
                    }
                    break;
                case "Mostra":
                    var mostraConferma = await DisplayAlert("Mostra il Locale", "In questo modo il locale diventerà visibile sull'applicazione.",  "Si", "Indietro");
                    if (mostraConferma) { aggiornaNascosto(false); }
                    break;
            }
            ((ListView)sender).SelectedItem = null;
        }
        /// <summary>
        /// Writes the flag at Locali/{IDlocale}/Nascosto. Local state changes only after the write
        /// succeeds; on failure only an alert is shown and the list stays as it was.
        /// </summary>
        private async void aggiornaNascosto(Boolean stato)
        {
            String path = "Locali/" + locale.IDlocale + "/Nascosto";
            try
            {
                await FunzioniFirebase.caricaOggettoFirebase(path, stato);
                locale.Nascosto = stato;
                if (stato) { await Navigation.PushPopupAsync(new Notifica("Locale Nascosto", Funzioni.LOCALE_NASCOSTO_MESSAGE,Color.Gold)); }
                // Keeps the Memoria copy of the venue in step with the new flag.
                Memoria.aggiornaOggettoMemoria(locale);
                // The rebuild swaps the last row between "Nascondi" and "Mostra" to match the new
                // state.
                generaListaOpzioni();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Errore", "Si è verificato un errore: \n" + ex.Message, "ok");
            }
        }
    }
}
