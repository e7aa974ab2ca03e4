/*
 * Shows the owner's OggettoLocale items in LocaliList and decides what a tap opens. The list comes
 * from the caller, from the in-memory cache under LOCALI_PROPRIETARIO, or from Firebase. Each
 * download replaces listaLocali, updates the cache and rebinds the list. The static what_to_show
 * is set by the constructors, so the most recently built page decides taps: 0 starts a new event,
 * 1 opens the venue page and 2 opens statistics.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.Locali
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocaliView : ContentPage
    {
        List<Oggetti.OggettoLocale> listaLocali;
        Oggetti.OggettoProprietario proprietario;
        /// <summary>
        /// Static, so a value set by one constructor applies to every LocaliView until another
        /// constructor overwrites it.
        /// </summary>
        public static int what_to_show = 0;
        /// <summary>
        /// Both constructors set this to false before the page appears, so OnAppearing downloads
        /// again whenever the page becomes visible, unless other code sets it back to true.
        /// </summary>
        public static bool primaVisita = true;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!primaVisita)
            {
                scaricaLocaliProprietario();
            }
        }
        /// <summary>
        /// Uses the list passed in as it is, without reading the cache, and resets what_to_show to
        /// 0 so that taps start a new event.
        /// </summary>
        public LocaliView(Oggetti.OggettoProprietario input,List<Oggetti.OggettoLocale> listaLocaliInput)
        {
            InitializeComponent();
            primaVisita = false;
            what_to_show = 0;
            proprietario = input;
            listaLocali = listaLocaliInput;
            if(what_to_show != 0)
            {
                ToolbarItems.Add(new ToolbarItem() { Text = "Aggiungi", Icon = "add_icon.png", Command = new Command(CreaNuovoLocale) });
            }
            generaListaLocali();
        }
        /// <summary>
        /// Shows the cached list at once if one exists, then starts a download that replaces it.
        /// </summary>
        public LocaliView(Oggetti.OggettoProprietario input, int what_show)
        {
            InitializeComponent();
            what_to_show = what_show;
            primaVisita = false;
            proprietario = input;
            ToolbarItems.Add(new ToolbarItem() { Text = "Aggiungi",Icon = "add_icon.png", Command = new Command(CreaNuovoLocale) });
            controllaMemoria();
        }

        private void controllaMemoria()
        {
            if(Utility.Funzioni.isInMemoria(Utility.Funzioni.LOCALI_PROPRIETARIO))
            {
                // The as cast yields null if the stored object is not a List<OggettoLocale>, and
                // generaListaLocali then leaves the list unchanged.
                listaLocali = Utility.Funzioni.caricaOggettoMemoria(Utility.Funzioni.LOCALI_PROPRIETARIO) as List<Oggetti.OggettoLocale>;
                generaListaLocali();
            }
            scaricaLocaliProprietario();
        }

        private async System.Threading.Tasks.Task scaricaLocaliProprietario()
        {
            try
            {
                Dictionary<string, Oggetti.OggettoLocale> results = await Firebase.FunzioniFirebase.getLocaliProprietario(proprietario.ID);
                // Only the dictionary values are kept, and its keys are dropped.
                listaLocali = new List<Oggetti.OggettoLocale>(results.Values);
                Utility.Funzioni.salvaOggettoMemoria(Utility.Funzioni.LOCALI_PROPRIETARIO, listaLocali);
                generaListaLocali();
            }
            catch (Exception error)
            {
                // A failed download keeps the list shown and says so; RefreshList still ends.
                await DisplayAlert("Errore", "Si è verificato un errore: \n" + error.Message, "Ok");
            }
        }
        private async void CreaNuovoLocale()
        {
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(this.Navigation, new Popup.Loading_indicator() { });
            await Navigation.PushAsync(new Proprietario.Locali.NewModificaLocale());
        }
        private void generaListaLocali()
        {
            if (listaLocali != null)
            {
                LocaliList.ItemTemplate = new DataTemplate(typeof(Proprietario.celle.cella_Locale));
                // Assigning the new list object is what makes the ListView show replaced data; a
                // null list keeps whatever is already shown.
                LocaliList.ItemsSource = listaLocali;
            }
        }
        async void LocaleSelezionato(object sender, SelectedItemChangedEventArgs e)
        {
            var locale_selezionato = e.SelectedItem as Oggetti.OggettoLocale;
            // Clearing SelectedItem below raises this handler again with a null item, which this
            // check turns into a no-op.
            if (locale_selezionato != null)
            {
                switch(what_to_show)
                {    
                    case 0:
                        //nuovo evento
                        if (canLocaleCreateEvento(locale_selezionato) == false)
                        {
                            ((ListView)sender).SelectedItem = null;
                            // Deselecting first lets the same blocked venue be tapped again.
                            return;
                        }
                        NavigationPage page_evento = new NavigationPage(new Eventi.FormNuovoEvento(locale_selezionato))
                        {
                            BarBackgroundColor = Utility.SetterColori.ColorePrimario(locale_selezionato),
                            BarTextColor = Xamarin.Forms.Color.White,
                            Title = "Nuovo Evento"
                        };
                        await this.Navigation.PushAsync(page_evento);
                        NavigationPage.SetHasNavigationBar(page_evento, false);
                        break;
                    case 1:
                        NavigationPage page_pagina_locale = new NavigationPage(new PaginaLocale(locale_selezionato))
                        {
                            BarBackgroundColor = Utility.SetterColori.ColorePrimario(locale_selezionato),
                            BarTextColor = Xamarin.Forms.Color.White
                        };
                        NavigationPage.SetHasNavigationBar(page_pagina_locale, false);
                        await this.Navigation.PushAsync(page_pagina_locale);
                        break;
                    case 2:
                        await this.Navigation.PushAsync(new Statistiche.StatisticheLocali(locale_selezionato));
                        break;

                }
                }
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Each condition is checked on its own, so a venue with Abilitato false and Nascosto true
        /// shows two alerts and returns false; only Abilitato true with Nascosto false returns
        /// true.
        /// </summary>
        private bool canLocaleCreateEvento(Oggetti.OggettoLocale input)
        {
            bool output = true;
            if (input.Abilitato == false)
            {
                DisplayAlert("Attenzione", "Il Locale selezionato non è abilitato: controlla la sezione 'Ricevute' oppurecontattaci.", "Ok");
                output = false;
            }
            if (input.Nascosto == true)
            {
                DisplayAlert("Attenzione", "Il Locale selezionato è nascosto, rendilo visibile per poter creare nuovi Eventi. ", "Ok");
                output = false;
            }
            return output;
        }

        async void RefreshList(object sender, EventArgs e)
        {
            await scaricaLocaliProprietario();
            // Runs after the download whether it succeeded or showed an error, because
            // scaricaLocaliProprietario catches its own exceptions.
            LocaliList.EndRefresh();
        }
    }
}
