/*
 * Runs a collaborator's home screen: it greets them, shows the next event they work at and
 * controls access to the ticket scanner. On first appearance it shows venue and event lists cached
 * on the device, then reloads both from Firebase, saves them back to the cache and picks the next
 * unended event and its venue into shared fields. The scan button asks for a location fix, then
 * checks the distance to that venue and the server time against the event start before pushing
 * PaginaScanner.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using SelnoNix.Oggetti;
using SelnoNix.Scanner;
using SelnoNix.Firebase;
using SelnoNix.Popup;
using SelnoNix.Utility;
using Rg.Plugins.Popup.Extensions;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Geolocator.Abstractions;
using Plugin.FirebasePushNotification;

namespace SelnoNix.Collaboratore
{
    public partial class Main_page_collaboratore : ContentPage
    {
        /// <summary>
        /// Logged-in collaborator: its ID keys the push token path and the venue lookup, and its
        /// name and picture fill the header.
        /// </summary>
        private OggettoCollaboratore corrente;
        /// <summary>
        /// Cleared on the first OnAppearing so the load runs once, and not again when returning
        /// from the scanner or messages pages.
        /// </summary>
        private bool prima = true;
        List<OggettoLocale> tuoi_locali = new List<OggettoLocale>();
        List<OggettoEvento> tuoi_eventi = new List<OggettoEvento>();
        /// <summary>
        /// Shared by popolaInterfaccia and apri_scanner; both stay null until an unended event and
        /// its matching venue are found.
        /// </summary>
        private OggettoEvento prossimo;
        private OggettoLocale locale_del_prossimo;
        /// <summary>
        /// Written by ottieniCoordinate; it can stay null or keep an older fix when a location
        /// request fails.
        /// </summary>
        private Position posiz_utente;

        #region Costruttori e Inizializzazioni
        public Main_page_collaboratore(OggettoCollaboratore input)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            corrente = input;
            personalizzaInterfaccia();
            // Stores this device's push token each time the page is built; for ID 42 it writes to
            // Collaboratori/42/token.
            FunzioniFirebase.caricaOggettoFirebase("Collaboratori/" + corrente.ID + "/token", CrossFirebasePushNotification.Current.Token);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (prima)
            {
                prima = false;
                controllaMemoria();
            }
        }
        #endregion

        #region Ottenimento Posizione
        /// <summary>
        /// True means a location request was made, not that it succeeded, so callers must still
        /// check posiz_utente for null. When the geolocator reports availability it goes straight
        /// to the request; otherwise it checks the location permission and asks for it if needed.
        /// It returns false on refusal or on any exception.
        /// </summary>
        private async Task<bool> verificatoGeolocalizzazione()
        {
            bool esito = false;

            if (!CrossGeolocator.IsSupported)
            {
                await App.Current.MainPage.DisplayAlert("Attenzione", "La geolocalizzazione non è disponibile.", "Ok");
            }
            else if (CrossGeolocator.Current.IsGeolocationAvailable)
            {
                await ottieniCoordinate();
                esito = true;
            }
            else
            {
                try
                {

                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                    if (status != PermissionStatus.Granted)
                    {
                        // il permesso non è stato concesso, quindi va richiesto prima di ulteriori verifiche
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                        status = results[Permission.Location];
                        if (status == PermissionStatus.Granted)
                        {
                            // a questo punto il permesso è stato concesso, quindi proseguo con il mio lavoro
                            await ottieniCoordinate();
                            esito = true;
                        }
                    }
                    else
                    {
                        // ho i permessi, procedo con le operazioni
                        if (status == PermissionStatus.Granted)
                        {
                            await ottieniCoordinate();
                            esito = true;
                        }
                    }
                }
                catch (Exception ex)
                { }
            }


            return esito;
        }

        private async Task ottieniCoordinate()
        {

            var locator = CrossGeolocator.Current;
            // Desired accuracy is 100 meters.
            locator.DesiredAccuracy = 100;

            // The loading popup is closed in finally, so it goes away even when the fix fails.
            await Navigation.PushPopupAsync(new Loading_indicator());

            try
            {
                posiz_utente = await locator.GetLastKnownLocationAsync();

                // This replaces the last known position with a fresh fix that waits up to 10
                // seconds; if it throws, the last known position assigned above is kept.
                posiz_utente = await locator.GetPositionAsync(TimeSpan.FromSeconds(10), null, true);
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Attenzione", "Errore Posizione. Assicurati di aver attivato la geolocalizzazione.", "Ok");
            }
            finally
            {
                // This closes every open popup, not only the loading one.
                await Navigation.PopAllPopupAsync(true);
            }
        }
        #endregion

        #region Ottenimento Dati dal Cloud e Popolamento Interfaccia
        private void controllaMemoria()
        {
            // Both cached lists are needed; if either is missing, the labels show the no-event
            // text until the cloud load ends.
            if (Funzioni.isInMemoria(Funzioni.LOCALI_COLLABORATORE) && Funzioni.isInMemoria(Funzioni.EVENTI_COLLABORATORE))
            {
                tuoi_locali = Funzioni.caricaOggettoMemoria(Funzioni.LOCALI_COLLABORATORE) as List<OggettoLocale>;
                tuoi_eventi = Funzioni.caricaOggettoMemoria(Funzioni.EVENTI_COLLABORATORE) as List<OggettoEvento>;
                // The next one is picked from the cached list, which must keep its saved order.
                determinaStatoProssimoEvento(tuoi_eventi, tuoi_locali);
            }
            else
            {
                disabilitaInterfaccia();
            }
            // This runs in every case, so cached data shown above is replaced when the fresh cloud
            // data arrives.
            determinaInfoCollaboratore();
        }

        private async Task determinaInfoCollaboratore()
        {
            #region Ricerca Locali Presso cui Lavora il Collaboratore
            
            tuoi_locali = await FunzioniFirebase.GetLocaliCollaboratore(corrente.ID);

            // An empty result returns before saving, so the cache keeps the previous lists and the
            // labels keep their current text.
            if (tuoi_locali.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Attenzione", "Non collabori con nesun Locale.", "Ok");
                return;
            }
            else
            {
                Funzioni.salvaOggettoMemoria(Funzioni.LOCALI_COLLABORATORE, tuoi_locali);
            }

            #endregion

            #region Ricerco Eventi del Locale
            // Events for all of the collaborator's venues are looked up in one call.
            tuoi_eventi = await FunzioniFirebase.eventidaLocali(tuoi_locali);
            if (tuoi_eventi.Count == 0)
            {
                await Application.Current.MainPage.DisplayAlert("Attenzione", "Nessun Evento in programma dove operare.", "Ok");
                return;
            }
            else
            {
                Funzioni.salvaOggettoMemoria(Funzioni.EVENTI_COLLABORATORE, tuoi_eventi);
            }

            #endregion
            // The next event is picked from the list; the order comes from the cloud
            // query.
            await determinaStatoProssimoEvento(tuoi_eventi, tuoi_locali);
        }

        private async Task determinaStatoProssimoEvento(List<OggettoEvento> eventi, List<OggettoLocale> locali)
        {
            // Server time is used rather than the device clock, so FineEvento must be in the same
            // unit.
            long data = await FunzioniFirebase.getData();
            // The list is sorted by end time descending, so the last one not yet ended is the
            // soonest.
            OggettoEvento evento = eventi.FindLast(ev => ev.FineEvento > data);

            // With every event ended the previous next event and venue stay untouched, so a
            // stale one can still be shown.
            if (evento != null)
            {
                prossimo = evento;

                // If several venues share the event's venue ID, the last match wins.
                foreach (OggettoLocale locale in locali)
                {
                    if (locale.IDlocale.Equals(prossimo.Locale))
                    {
                        locale_del_prossimo = locale;
                    }
                }
            }

            // Both are needed because the label shows the venue name beside the event.
            if (prossimo != null && locale_del_prossimo != null)
            {
                popolaInterfaccia();
            }
            else
            {

                await Application.Current.MainPage.DisplayAlert("Attenzione", "Nessun Evento in programma dove operare.", "Ok");
            }
        }

        #endregion

        #region Funzioni INTERFACCIA
        private void personalizzaInterfaccia()
        {
            ImmagineProfilo.Source = corrente.ImmagineProfilo;
            name_label.Text = "Ciao " + corrente.Nome + "!";

            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android both buttons are fixed at 40 units high.
                btn_logout.HeightRequest = 40;
                btn_ricarica.HeightRequest = 40;
            }
        }

        private void popolaInterfaccia()
        {
            nome_evento.Text = prossimo.NomeEvento;
            // For an event starting on 5 March at 21:30 this shows "05/Mar 21:30", with the month
            // abbreviation from the current culture.
            nome_Locale.Text = locale_del_prossimo.Nome + " " + prossimo.DataInizioEvento.ToString("dd/MMM HH:mm");
        }

        private void disabilitaInterfaccia()
        {
            nome_evento.Text = "Nessun Evento in corso.";
            nome_Locale.Text = "";
        }
        #endregion

        #region EventiButtons
        private async void Logout(object sender, EventArgs e)
        {
            // The login page is inserted below the current root, so popping to root leaves it as
            // the only page on the stack.
            Navigation.InsertPageBefore(new SelnoNix.Login.MainPage(), Navigation.NavigationStack[0]);
            await Navigation.PopToRootAsync();
        }

        private async void apri_scanner(object sender, EventArgs e)
        {
            bool esit = await verificatoGeolocalizzazione();

            if (esit)
            {
                if (posiz_utente != null && locale_del_prossimo != null)
                {
                    // The distance is in kilometers ('K'), so Funzioni.DISTANZA_DA_LOCALE is read
                    // in kilometers too.
                    if (Funzioni.Distance(posiz_utente.Latitude, posiz_utente.Longitude, locale_del_prossimo.Latitudine, locale_del_prossimo.Longitudine, 'K') <= Funzioni.DISTANZA_DA_LOCALE)
                    {
                        TimeSpan time = new TimeSpan(12, 0, 0);
                        // The scanner opens 12 hours before the start: an event starting at 22:00
                        // becomes scannable after 10:00 the same day.
                        DateTime datemin12 = prossimo.DataInizioEvento - time;
                        long apertura_scanner = DateTimeConverter.DataTimeToUnixTimeStamp(datemin12);

                        long data = await FunzioniFirebase.getData();

                        // The server time must be strictly later than the opening moment and in
                        // the same Unix-seconds unit.
                        if (data > apertura_scanner)
                        {
                            await Navigation.PushAsync(new PaginaScanner(prossimo, locale_del_prossimo));

                        }
                        else
                        {
                            await DisplayAlert("Attenzione", "E' ancora troppo presto per scannerizzare biglietti per questo evento", "Ok");
                        }
                    }
                    else
                        await Application.Current.MainPage.DisplayAlert("Attenzione", "Sei troppo distante da " + locale_del_prossimo.Nome + " !", "Ok");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Attenzione", "Nessun Evento in corso dove operare.", "Ok");
                }
            }
        }

        private void apri_Messaggi(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SelnoNix.Messaggistica.MessagesView(corrente));
        }

        private async void ricarica_next_event(object sender, EventArgs e)
        {
            tuoi_locali.Clear();
            tuoi_eventi.Clear();

            // The popup stays up while the reload runs, whether it finishes or returns early on an
            // empty list.
            await Navigation.PushPopupAsync(new Loading_indicator());

            await determinaInfoCollaboratore();

            await Navigation.PopPopupAsync(true);
        }
        #endregion

    }
}
