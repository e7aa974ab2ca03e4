/*
 * Runs the owner's side menu as a master-detail page, where picking an entry in the master list
 * decides which page fills Detail. Every page is wrapped in a NavigationPage with the bar colour
 * from the "ArancioHangover" resource. The constructor stores the owner in a static field that the
 * back handler and the menu choices read later. Pressing back on three of the pages returns to the
 * events page, and pressing it on the events page offers to exit. The Scanner entry gets the
 * owner's venues and events from memory or Firebase, keeps the events not yet ended, and opens a
 * selection popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SelnoNix.Utility;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Proprietario.Eventi;
using SelnoNix.Proprietario.Locali;
using SelnoNix.Ricevuta;
using SelnoNix.Messaggistica;
using SelnoNix.Login;
using SelnoNix.Popup;

namespace SelnoNix.Proprietario.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailMenu : MasterDetailPage
    {
        public MasterPage PageMaster;
        /// <summary>
        /// Static, so every instance shares it and the most recently built menu overwrites it; the
        /// menu and back handlers use this, not the constructor argument.
        /// </summary>
        public static OggettoProprietario Proprietario;
		
		public delegate void SelectedItemEventHandler(object source, EventArgs e);

        /// <summary>
        /// Raised only for the "Messaggi" entry, through OnSelectedItem; the constructor subscribes
        /// the master page's handler.
        /// </summary>
        public event SelectedItemEventHandler SelectedItem;
        public MasterDetailMenu(OggettoProprietario UtenteProprietario)
        {
            InitializeComponent();
            PageMaster = new MasterPage(UtenteProprietario);
            Master = PageMaster;

            NavigationPage.SetHasNavigationBar(this, false);
            #region Menu Item Clicked
            PageMaster.ListView.ItemSelected += elemento_selezionato;
            Proprietario = UtenteProprietario;
            this.SelectedItem += PageMaster.voce_menu_selezionata;
            #endregion
            // The events page is the first Detail shown.
            Detail = new NavigationPage(new EventView(UtenteProprietario))
            {
                BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                BarTextColor = Color.White
            };
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the master page's image opens the owner's profile and closes the menu; with
            // a null owner the tap does nothing.
            tapGestureRecognizer.Tapped += (s, e) => {
                if (UtenteProprietario != null)
                {
                    Detail = new NavigationPage(new Profilo(UtenteProprietario))
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                        BarTextColor = Color.White
                    };
                    IsPresented = false;
                }
            };
            PageMaster.img_from_xaml.GestureRecognizers.Add(tapGestureRecognizer);



        }

        protected override bool OnBackButtonPressed()
        {
            if (Detail is NavigationPage)
            {
                NavigationPage nav = (NavigationPage)Detail;
                // The match is on the type name of the top page only, so a page pushed further
                // into one of these stacks fails it and falls to the default handling. Rebuilding
                // Detail instead of popping drops that whole stack, and returning true consumes
                // the press.
                if (nav.CurrentPage.GetType().Name.Equals("LocaliView") || nav.CurrentPage.GetType().Name.Equals("ListaRicevuta") || nav.CurrentPage.GetType().Name.Equals("MessagesView"))
                {
                    Detail = new NavigationPage(new EventView(Proprietario))
                    {
                        BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                        BarTextColor = Color.White
                    };
                    return true;
                }
                else if (nav.CurrentPage.GetType().Name.Equals("EventView"))
                {
                    // The dialog is awaited on the main thread while true is returned at once, so
                    // the system never handles this back press itself; exiting happens only
                    // through the ExitApp service, and if no service is registered nothing happens.
                    Device.BeginInvokeOnMainThread(async () => {
                        if (await DisplayAlert("Sei sicuro di voler uscire da SelnoNix?", "", "Si", "Indietro"))
                        {
                            ExitApp service = DependencyService.Get<ExitApp>();
                            if (service != null)
                            {
                                service.ExitApp();
                            }
                        }
                    });
                    return true;
                }
            }

            // Any other page, or a Detail that is not a NavigationPage, gets the default
            // behaviour.
            return base.OnBackButtonPressed();
        }
        #region private methods

        private async void elemento_selezionato(object sender, SelectedItemChangedEventArgs e)
        {
            // Anything that is not a MasterPageItem is ignored, including a null selection like
            // the reset set at the end of this method.
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                // Entries are chosen by their Title text; a title that matches no case only clears
                // the selection and closes the menu.
                switch(item.Title)
                {
                    case "Ricevute":
                        Detail = new NavigationPage(new ListaRicevuta(Proprietario))
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                            BarTextColor = Color.White
                        };
                        break;
                    case "Eventi":
                        Detail = new NavigationPage(new EventView(Proprietario))
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                            BarTextColor = Color.White
                        };
                        break;
                    case "Locali":
                        // "Locali" and "Statistiche" both open LocaliView and differ only in the
                        // second argument.
                        Detail = new NavigationPage(new LocaliView(Proprietario, 1))
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                            BarTextColor = Color.White
                        };
                        break;
                    case "Statistiche":
                        Detail = new NavigationPage(new LocaliView(Proprietario, 2))
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                            BarTextColor = Color.White
                        };
                        break;
                    case "Messaggi":
                        // The event is raised before Detail is replaced, so the master page's
                        // handler runs first.
                        OnSelectedItem();
                        Detail = new NavigationPage(new MessagesView(Proprietario))
                        {
                            BarBackgroundColor = (Color)Application.Current.Resources["ArancioHangover"],
                            BarTextColor = Color.White
                        };
                        break;
                    case "Scanner":
                        try
                        {
                            // A scanner failure leaves the current Detail as it is.
                            await gestisciAperturaScanner();
                        }
                        catch (Exception error)
                        {
                            // A failed download closes the loading popups it opened.
                            await DisplayAlert("Errore", "Si è verificato un errore: \n" + error.Message, "Ok");
                            try
                            {
                                await Navigation.PopAllPopupAsync();
                            }
                            catch (Exception)
                            {

                            }
                        }
                        break;
                    case "Logout":
                        // A new MainPage is placed under the bottom page of the stack that hosts
                        // this menu, and popping to root then leaves MainPage alone on that stack.
                        Navigation.InsertPageBefore(new MainPage(), Navigation.NavigationStack[0]);
                        await Navigation.PopToRootAsync();
                        break;
                }

                // Clearing the selection lets the same entry be picked again next time.
                PageMaster.ListView.SelectedItem = null;
                IsPresented = false;

            }
        }

        /// <summary>
        /// Loads each list from the in-memory store under its Funzioni key, or else fetches it from
        /// Firebase and saves it under that key for later calls. Venues come first because the
        /// events are looked up from them.
        /// </summary>
        private async Task gestisciAperturaScanner()
        {
            List<OggettoEvento> eventi_in_programma = null;
            List<OggettoLocale> locali_proprietario = null;
            if (Funzioni.isInMemoria(Funzioni.LOCALI_PROPRIETARIO))
            {
                locali_proprietario = Funzioni.caricaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO) as List<OggettoLocale>;
            }
            else
            {
                // Each fetch pushes its own loading popup, so up to two can be stacked; the single
                // PopAllPopupAsync below closes them all.
                await Navigation.PushPopupAsync(new Loading_indicator());
                var result = await FunzioniFirebase.getLocaliProprietario(Proprietario.ID);
                locali_proprietario = result.Values.ToList();
                Funzioni.salvaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO, locali_proprietario);
            }
            if (Funzioni.isInMemoria(Funzioni.EVENTI_PROPRIETARIO))
            {
                eventi_in_programma = Funzioni.caricaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO) as List<OggettoEvento>;
            }
            else
            {
                await Navigation.PushPopupAsync(new Loading_indicator());
                eventi_in_programma = await FunzioniFirebase.eventidaLocali(locali_proprietario);
                Funzioni.salvaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO, eventi_in_programma);
            }
            long oggi = await FunzioniFirebase.getData();
            // An event is kept when its FineEvento is not earlier than the server value: with oggi
            // = 100, an event ending at 100 stays and one ending at 99 is dropped. ToList makes a
            // new list, so the filter and the Reverse below leave the list kept in memory
            // unchanged.
            eventi_in_programma = eventi_in_programma.Where(evento => evento.FineEvento >= oggi).ToList();
            eventi_in_programma.Reverse();
            try
            {
                // The empty catch lets the flow go on when both lists came from memory and no
                // popup was pushed.
                await Navigation.PopAllPopupAsync();
            }
            catch (Exception)
            {

            }
            // With no upcoming events the owner is warned and the scanner is not opened, also when
            // there was no loading popup to close.
            if (eventi_in_programma.Count == 0)
            {
                await DisplayAlert("Attenzione", "Non hai eventi in programma con nessun Locale.", "Ok");
                return;
            }
            await Navigation.PushPopupAsync(new SelezioneScanner(eventi_in_programma, locali_proprietario));
        }

        /// <summary>
        /// Raises SelectedItem only when something has subscribed to it.
        /// </summary>
        protected virtual void OnSelectedItem()
        {
            if (SelectedItem != null)
            {
                SelectedItem(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
