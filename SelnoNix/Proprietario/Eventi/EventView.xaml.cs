/*
 * Shows a venue owner's events in a list split into upcoming and past, switched by a segmented
 * control. In owner mode the venues and events come from local storage when both are cached, or
 * else from Firebase, after which they are saved again. In single-venue mode the events are passed
 * in, styled with that venue's colours, and never reloaded. Each load runs through generaLista,
 * which fills display fields from each event's venue, splits the events at the server's current
 * time and binds the half matching the selected segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Utility;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.Eventi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventView : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance; both constructors set it to false before the
        /// page can appear.
        /// </summary>
        public static bool primaVisita = true;
        /// <summary>
        /// Stays null in single-venue mode, which is what the null checks in leggiMemoria and
        /// OnAppearing rely on.
        /// </summary>
        OggettoProprietario Proprietario;
        /// <summary>
        /// Used to resolve each event's Locale ID to its venue for styling and for opening the
        /// event page.
        /// </summary>
        List<OggettoLocale> locali_proprietario = new List<OggettoLocale>();
        List<OggettoEvento> lista_eventi_tutti = new List<OggettoEvento>();
        List<OggettoEvento> eventi_in_programma = new List<OggettoEvento>();
        List<OggettoEvento> eventi_passati = new List<OggettoEvento>();

        /// <summary>
        /// Owner mode: stores the push token, then loads from the cache or from the server.
        /// </summary>
        public EventView(OggettoProprietario proprietario_input)
        {
            InitializeComponent();

            primaVisita = false;

            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                SegmentControl.HeightRequest = 40;
            }
            // ricevo l'intent col proprietario
            Title = "I Tuoi Eventi";
            this.Proprietario = proprietario_input;

            ToolbarItems.Add(new ToolbarItem()
            {
                Text = "CREA",
                Icon = "add_icon.png",
                Command = new Command(async () => {
                    // Passes the venue list held at the time of the tap, which a reload may since
                    // have replaced.
                    await Navigation.PushAsync(new Locali.LocaliView(this.Proprietario, locali_proprietario));
                })
            });
      
            //Applicare DataTemplate statico alla ListView (datatemplate specifico per gli eventi)
            lista_eventi.ItemTemplate = new DataTemplate(typeof(celle.cella_Evento));
            
            //prendiamo il token di notifica di firebase:
            refreshToken();
            //recupero i dati dalla memoria:
            leggiMemoria();

            // Closes any open popups without awaiting the result.
            Navigation.PopAllPopupAsync();
        }

        /// <summary>
        /// Single-venue mode: no owner, so the token and cache steps are skipped and the venue list
        /// holds only the creating venue.
        /// </summary>
        public EventView(List<OggettoEvento> input, OggettoLocale locale_creante)
        {
            InitializeComponent();

            primaVisita = false;

            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                SegmentControl.HeightRequest = 40;
            }

            lista_eventi_tutti = input;
            locali_proprietario.Add(locale_creante);
            Title = "Eventi di " + locale_creante.Nome;
            sfondo.Source = SetterColori.ImmagineBackground(locale_creante);
            gridseg.BackgroundColor = SetterColori.ColorePrimario(locale_creante);
            SegmentControl.SelectedTextColor = SetterColori.ColorePrimario(locale_creante);
            SegmentControl.BackgroundColor = SetterColori.ColorePrimario(locale_creante);
            // The refresh handler reloads by owner ID, which this mode does not have.
            lista_eventi.IsPullToRefreshEnabled = false;
            //Applicare DataTemplate statico alla ListView (datatemplate specifico per gli eventi)
            lista_eventi.ItemTemplate = new DataTemplate(typeof(celle.cella_Evento));
            generaLista();


        }

        private void refreshToken()
        {
            // Writes the device's push token under the owner's node at Proprietari/{ID}/token.
            FunzioniFirebase.caricaOggettoFirebase("Proprietari/" + Proprietario.ID + "/token", CrossFirebasePushNotification.Current.Token);
        }

        /// <summary>
        /// Goes to the server if the cached venues are missing, and also if the venues are cached
        /// but the events are not, so both are saved again together.
        /// </summary>
        private void leggiMemoria()
        {
            if (Proprietario != null)
            {
                if (Funzioni.isInMemoria(Funzioni.LOCALI_PROPRIETARIO))
                {
                    // The as cast gives null if the stored object is not a list of venues.
                    locali_proprietario = Funzioni.caricaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO) as List<OggettoLocale>;
                }
                else
                {
                    GetEventiLocaliProprietario();
                    return;
                }
                if (Funzioni.isInMemoria(Funzioni.EVENTI_PROPRIETARIO))
                {
                    lista_eventi_tutti = Funzioni.caricaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO) as List<OggettoEvento>;
                    generaLista();
                }
                else
                {
                    GetEventiLocaliProprietario();
                }

            }
        }

       
        private async void generaLista()
        {
            // The server time is used as "now" so that the split does not depend on the device
            // clock.
            long DataNow = await FunzioniFirebase.getData();

            //per ogni evento, prendo le info del locale corrispondente:
            foreach (OggettoEvento item in lista_eventi_tutti)
            {
                OggettoLocale loc=Funzioni.localeDaID(item.Locale, locali_proprietario);
                // A blank venue stands in for an unresolved one, so the styling calls below still
                // get an object.
                if (loc == null) loc = new OggettoLocale();
                item.NomeLocale = loc.Nome;
                item.colorePrimario = SetterColori.ColorePrimario(loc);
                item.coloreScuro = SetterColori.ColoreScuro(loc);
                item.Font = SetterColori.FontSetter(loc);
                item.FontSize = SetterColori.GrandezzaFontString(loc);
                
            }

            //divido in lista degli eventi passati e in quella degli eventi di programma:
            eventi_in_programma =lista_eventi_tutti.Where(item => item.FineEvento >= DataNow).ToList();
            // An event ending exactly at DataNow counts as upcoming: with DataNow 1000, FineEvento
            // 1000 goes to eventi_in_programma and 999 goes to eventi_passati.
            eventi_passati = lista_eventi_tutti.Where(item => item.FineEvento < DataNow).ToList();

            //riordino la lista in base a "il più vicino" (ord cresc. per gli eventi in programma)
            eventi_in_programma.Sort();
            //riordino la lista in base a "ord decres." per gli eventi passati
            eventi_passati.Sort();            
            // Sorting and then reversing gives the past events in the opposite of the element
            // type's own order.
            eventi_passati.Reverse();

            //Applicare DataTemplate statico alla ListView (datatemplate specifico per gli eventi)
            lista_eventi.ItemTemplate = new DataTemplate(typeof(celle.cella_Evento));
            //creiamo la lista attuale in "eventi in programma"
            if (SegmentControl.SelectedSegment == 0)
            { 
                // Binding follows the current segment, so a reload keeps the tab the user is on.
                lista_eventi.ItemsSource = eventi_in_programma;
            }
            else
            { 
                lista_eventi.ItemsSource = eventi_passati;
            }
        }

        /// <summary>
        /// Replaces the venues and then the events from Firebase, caching each, then rebuilds the
        /// list. If the event fetch throws, the new venues are already saved but the events are
        /// not.
        /// </summary>
        private async Task GetEventiLocaliProprietario()
        {
            try
            {
                Dictionary<string, OggettoLocale> dizionario_locali = await FunzioniFirebase.getLocaliProprietario(Proprietario.ID);
                locali_proprietario = dizionario_locali.Values.ToList();
                //salviamoli in memoria:
                Funzioni.salvaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO, locali_proprietario);
                //cerchiamo gli eventi relativi ai locali:
                lista_eventi_tutti = await FunzioniFirebase.eventidaLocali(locali_proprietario);
                Funzioni.salvaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO, lista_eventi_tutti);

                generaLista();
            }
            catch (Exception error)
            {
                // Errors only raise an alert; the lists shown before stay in place.
                await DisplayAlert("Errore", "Si è verificato un errore: \n" + error.Message, "Ok");
            }
        }


        //cambi di segmento (eventi in programma e passati):
        void EventList_ValueChanged(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            // Segment 0 shows upcoming events and 1 shows past ones; any other value leaves the
            // list unchanged.
            switch (e.NewValue)
            {
                case 0:
                    lista_eventi.ItemsSource = eventi_in_programma;
                    break;
                case 1:
                    lista_eventi.ItemsSource = eventi_passati;
                    break;
            }
        }

        async void Evento_selezionato(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this handler again with a null item, which this
            // check skips.
            OggettoEvento myitem = e.SelectedItem as OggettoEvento;
            if (myitem != null)
            {
                OggettoLocale locale = Funzioni.localeDaID(myitem.Locale, locali_proprietario);

                // Events whose venue cannot be resolved cannot be opened. The row is deselected
                // before the return, so tapping it again shows the alert again.
                if (locale != null)
                {
                    // The event page gets its own navigation stack with the venue's primary
                    // colour, but its bar is then hidden.
                    NavigationPage Np = new NavigationPage(new PaginaEvento(myitem, locale))
                    {
                        BarBackgroundColor = SetterColori.ColorePrimario(locale),
                        BarTextColor = Color.White,
                    };
                    NavigationPage.SetHasNavigationBar(Np, false);

                    await Navigation.PushAsync(Np);
                }
                else {
                    await DisplayAlert("Errore", "Il locale che ha creato questo evento non è stato trovato.", "Ok");
                    ((ListView)sender).SelectedItem = null;
                    return;
                }
                
                ((ListView)sender).SelectedItem = null; //rimuoviamo l'evidenziazione
            }
        }


        
        /// <summary>
        /// Each time the page reappears in owner mode it reloads, so changes saved by pages opened
        /// from here are shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!primaVisita)
            {
                if (Proprietario != null)
                {
                    leggiMemoria();
                }
            }
        }

        //REFRESH LISTA
        protected async void refresh_lista(object sender, EventArgs e)
        {
            // Awaited before EndRefresh, so the spinner stops after the reload; errors are caught
            // inside and do not skip this step.
            await GetEventiLocaliProprietario();
            lista_eventi.EndRefresh();
        }
                

    }

   
}
