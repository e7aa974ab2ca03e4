/*
 * Builds and saves an event for the given venue object: one constructor starts a new event of type
 * "Lista", and the other loads an existing event into the form for editing. The Entry and Editor
 * text handlers copy user input into EventoCorrente as it changes. The toolbar command runs
 * CreaEvento, which checks the form through isEventoValido, asks for confirmation, uploads a newly
 * picked cover, writes a reduced OggettoEventoSuperClass to "Eventi/<ID>" in Firebase and then
 * refreshes the local memory copy. The back button asks for confirmation and then replaces the
 * whole main page with the menu.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Utility;
using Rg.Plugins.Popup.Extensions;

namespace SelnoNix.Proprietario.Eventi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormNuovoEvento : ContentPage
    {
        /// <summary>
        /// Supplies the colours, font and background image, and its IDlocale ties a new event to
        /// this venue.
        /// </summary>
        OggettoLocale LocaleCorrente;
        public Color colorePrimarioLocale { get; set; }
        public Color coloreSecondarioLocale { get; set; }
        /// <summary>
        /// The event being built or edited; the change handlers, isEventoValido and CreaEvento all
        /// read and write it.
        /// </summary>
        OggettoEvento EventoCorrente;
        /// <summary>
        /// The cover's path for this form only.
        /// </summary>
        string PathFoto = null;
        /// <summary>
        /// The cover stream picked on this form. CreaEvento uploads it whenever it is not null.
        /// </summary>
        Stream StreamImmagineCopertina = null;
        /// <summary>
        /// Black at 0.35 alpha, used as the translucent background of the name frame in
        /// impostaColoreUI.
        /// </summary>
        public Color alph = new Color(0, 0, 0, 0.35);
        /// <summary>
        /// True only in the editing constructor; it controls the genre default, which confirmation
        /// CreaEvento shows and whether the presale/table warning appears.
        /// </summary>
        bool modifica = false;

        /// <summary>
        /// Builds only the XAML: LocaleCorrente and EventoCorrente stay unset and no toolbar
        /// command is added.
        /// </summary>
        public FormNuovoEvento()
        {
            this.InitializeComponent();
        }

        public FormNuovoEvento(OggettoLocale Locale)
        {
            this.LocaleCorrente = Locale;
            // A new event gets its venue ID and the type "Lista" but no IDEvento yet; CreaEvento
            // generates one when saving.
            EventoCorrente = new OggettoEvento()
            {
                Locale = Locale.IDlocale,
                Tipo = "Lista",

            };
            // Controls exist only after InitializeComponent, so every UI setup call must come
            // after it.
            this.InitializeComponent();
            settaIos();
            this.Title = "Nuovo Evento";
            inizializzaInterfaccia();
            // Must follow inizializzaInterfaccia, which sets colorePrimarioLocale and
            // coloreSecondarioLocale that impostaColoreUI reads.
            impostaColoreUI();
            ToolbarItems.Add(new ToolbarItem()
            {
                Text = "Crea",
                Command = new Command(CreaEvento)
            });
            // Async void and not awaited, so the date limits are applied after the constructor
            // returns, once the server time arrives.
            popolaDataNewEvento();
        }

        public FormNuovoEvento(OggettoLocale locale, OggettoEvento da_modificare)
        {
            LocaleCorrente = locale;
            // The existing IDEvento is kept, so CreaEvento overwrites the same Firebase path
            // instead of creating a new event.
            EventoCorrente = da_modificare;
            modifica = true;
            this.InitializeComponent();
            this.Title = "Modifica Evento";
            settaIos();
            inizializzaInterfaccia();
            impostaColoreUI();
            ToolbarItems.Add(new ToolbarItem()
            {
                Text = "Salva",
                Command = new Command(CreaEvento)
            });
            // Runs before the fields are filled: price, presale and table sections are hidden and
            // disabled when editing, but mostraDatiEventoDaModificare still sets their values, and
            // isEventoValido still reads them.
            disabilitaInterfaccia();
            mostraDatiEventoDaModificare();
        }

        /// <summary>
        /// Returning true consumes the back press immediately; the confirmation runs later on the
        /// main thread, and on "Ok" a new NavigationPage rooted at the owner menu replaces the main
        /// page, discarding this page's navigation stack.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool risp = await DisplayAlert("Sei Sicuro di voler uscire?", "Tutte le modifiche andranno perse.", "Ok", "Indietro");
                if (risp == true)
                {
                    Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new Menu.MasterDetailMenu(Menu.MasterDetailMenu.Proprietario));
                }
            });
            return true;
        }

        private void inizializzaInterfaccia()
        {
            // Colours, background and font all derive from the venue through SetterColori.
            colorePrimarioLocale = SetterColori.ColorePrimario(LocaleCorrente);
            coloreSecondarioLocale = SetterColori.ColoreScuro(LocaleCorrente);
            sfondo.Source = SetterColori.ImmagineBackground(LocaleCorrente);
            NomeEvento.FontFamily = SetterColori.FontSetter(LocaleCorrente);
            NomeEvento.FontSize = SetterColori.GrandezzaFont(LocaleCorrente);
            PickerGenere.ItemsSource = Funzioni.LISTA_GENERI;
            // A new event defaults to the first genre, and the model is kept in step with the
            // picker's first item.
            PickerGenere.SelectedIndex = 0;
            // An edited event keeps its stored genre; mostraDatiEventoDaModificare selects it.
            if (!modifica) EventoCorrente.Genere = Funzioni.LISTA_GENERI[0];
        }

        private async void popolaDataNewEvento()
        {
            // The minimum start date comes from the timestamp returned by
            // FunzioniFirebase.getData, converted from Unix time, rather than from the device
            // clock.
            long l = await FunzioniFirebase.getData();
            DataInizioEvento.MinimumDate = DateTimeConverter.UnixTimeStampToDateTime(l);
            DataFineEvento.MinimumDate = DataInizioEvento.MinimumDate;
            // The latest end date is one year after whatever date the end picker shows when this
            // line runs.
            DataFineEvento.MaximumDate = DataFineEvento.Date.AddYears(1);
        }
        private void mostraDatiEventoDaModificare()
        {
            PrezzoBiglietto.Text = EventoCorrente.Prezzo.ToString();
            // A stored price of exactly 0 is shown as a free event.
            if (EventoCorrente.Prezzo == 0)
            {
                SwitchGratuito.IsToggled = true;
            }
            // The minimum is set before Date, so the picker cannot move the start earlier than the
            // event's stored start.
            DataInizioEvento.MinimumDate = DateTimeConverter.UnixTimeStampToDateTime(EventoCorrente.InizioEvento);
            DataFineEvento.MinimumDate = DataInizioEvento.MinimumDate;
            DataInizioEvento.Date = EventoCorrente.DataInizioEvento;
            DataFineEvento.Date = EventoCorrente.DataFineEvento;
            // Times of day are split from the stored start and end DateTimes into the separate
            // time pickers.
            OrarioInizio.Time = EventoCorrente.DataInizioEvento.TimeOfDay;
            OrarioFine.Time = EventoCorrente.DataFineEvento.TimeOfDay;
            NomeEvento.Text = EventoCorrente.NomeEvento;
            ArtistaEvento.Text = EventoCorrente.Artista;
            DescrizioneEvento.Text = EventoCorrente.Descrizione;
            PickerGenere.SelectedItem = EventoCorrente.Genere;
            // Age, restriction text and switch are filled only for restricted events; otherwise
            // they keep their XAML defaults.
            if (EventoCorrente.Restrizioni)
            {
                StepperEta.Value = EventoCorrente.Eta;
                DescrizioneRestrizioni.Text = EventoCorrente.Descrizione_restrizioni;
                SwitchRestrizioni.IsToggled = true;
            }
            ImmagineCopertinaEvento.Source = EventoCorrente.ImmagineCopertina;
            // The Tipo string lists which extras the event has; for example, "Lista+Prevendita"
            // fills the presale count and switches tables off, while "Lista" or any other value
            // switches both presales and tables off.
            if (EventoCorrente.Tipo.Equals("Lista+Prevendita+Tavolo"))
            {
                NumeroPrevendite.Text = EventoCorrente.NumeroPrevendite.ToString();
                NumeroTavoli.Text = EventoCorrente.NumeroTavoli.ToString();
                PrezzoTavoli.Text = EventoCorrente.PrezzoTavolo.ToString();
                SwitchPagamentoAlLocale.IsToggled = EventoCorrente.PagamentoLocale;
                DescrizioneTavoli.Text = EventoCorrente.DescrizioneTavolo;
            }
            else if (EventoCorrente.Tipo.Equals("Lista+Prevendita"))
            {
                NumeroPrevendite.Text = EventoCorrente.NumeroPrevendite.ToString();
                SwitchTavoli.IsToggled = false;
            }
            else if (EventoCorrente.Tipo.Equals("Lista+Tavolo"))
            {
                NumeroTavoli.Text = EventoCorrente.NumeroTavoli.ToString();
                PrezzoTavoli.Text = EventoCorrente.PrezzoTavolo.ToString();
                SwitchPagamentoAlLocale.IsToggled = EventoCorrente.PagamentoLocale;
                DescrizioneTavoli.Text = EventoCorrente.DescrizioneTavolo;
                SwitchPrevendita.IsToggled = false;
            }
            else
            {
                SwitchTavoli.IsToggled = false;
                SwitchPrevendita.IsToggled = false;
            }
        }

        /// <summary>
        /// Restrictions stay visible when the event already has them, so they remain editable; the
        /// other sections are both hidden and disabled.
        /// </summary>
        private void disabilitaInterfaccia()
        {
            LayoutPrezzo.IsVisible = false;
            stack_prezzo.IsVisible = false;
            LayoutPrevendite.IsVisible = false;
            LayoutTavoli.IsVisible = false;

            LayoutPrezzo.IsEnabled = false;
            stack_prezzo.IsEnabled = false;
            LayoutPrevendite.IsEnabled = false;
            LayoutTavoli.IsEnabled = false;
            if (!EventoCorrente.Restrizioni)
            {
                layout_restrizioni.IsVisible = false;
            }
        }

        private void impostaColoreUI()
        {
            // Only applies colours; it reads the two colour properties and alph and changes no
            // event data.
            frame_nome.BackgroundColor = alph;
            BoxViewPrimaria.Color = colorePrimarioLocale;
            BoxViewSecondaria.Color = coloreSecondarioLocale;
            SeparatoreDate.BackgroundColor = colorePrimarioLocale;
            LabelDescrizione.BackgroundColor = colorePrimarioLocale;
            LabelDataInizio.BackgroundColor = colorePrimarioLocale;
            LabelDataFine.BackgroundColor = colorePrimarioLocale;
            LabelPrezzo.BackgroundColor = colorePrimarioLocale;
            LabelArtista.BackgroundColor = colorePrimarioLocale;
            LabelGenere.BackgroundColor = colorePrimarioLocale;
            LabelGratuito.TextColor = colorePrimarioLocale;
            LabelPrezzoBiglietto.TextColor = colorePrimarioLocale;
            LabelEuro.TextColor = colorePrimarioLocale;
            LabelEta.TextColor = colorePrimarioLocale;
            LabelNumeroPrevendite.TextColor = colorePrimarioLocale;
            LabelNumeroTavoli.TextColor = colorePrimarioLocale;
            LabelPrezzoTavoli.TextColor = colorePrimarioLocale;
            LabelPagamentoAlLocale.TextColor = colorePrimarioLocale;
            IntestazioneRestrizioni.BackgroundColor = colorePrimarioLocale;
            IntestazionePrevendita.BackgroundColor = colorePrimarioLocale;
            IntestazioneTavoli.BackgroundColor = colorePrimarioLocale;
           


        }

        //Testo cambiato
        private void testoCambiato(object sender, TextChangedEventArgs e)
        {
            // The handler assumes it is attached only to Entry controls; another sender type would
            // fail this cast.
            Entry entry = (Entry)sender;
            // Empty text is ignored, so clearing a field other than the name leaves the last
            // non-empty value on EventoCorrente; a cleared name is stored empty.
            if (!entry.Text.Equals("") || entry.Equals(this.FindByName<Entry>("NomeEvento")))
            {
                if (entry.Equals(this.FindByName<Entry>("NomeEvento")))
                {
                    // Only the name is trimmed; a name of spaces becomes empty and fails the name
                    // check in isEventoValido.
                    EventoCorrente.NomeEvento = entry.Text.Trim();
                }
                if (entry.Equals(this.FindByName<Entry>("ArtistaEvento")))
                {
                    EventoCorrente.Artista = entry.Text;
                }
                // An unparsable price shows an alert, not awaited, and leaves the previous Prezzo
                // unchanged.
                if (entry.Equals(this.FindByName<Entry>("PrezzoBiglietto"))&&!string.IsNullOrWhiteSpace(entry.Text))
                {
                    try
                    {
                        EventoCorrente.Prezzo = Double.Parse(entry.Text);
                    }
                    catch (Exception)
                    {
                        DisplayAlert("Numero non valido", "Il numero ha un formato non valido", "Indietro");
                    }
                }
                if (entry.Equals(this.FindByName<Entry>("NumeroPrevendite")))
                {
                    try
                    {
                        // A failed parse is ignored silently; typing "12a" after "12" keeps
                        // NumeroPrevendite at 12.
                        EventoCorrente.NumeroPrevendite = int.Parse(entry.Text);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (entry.Equals(this.FindByName<Entry>("NumeroTavoli")))
                {
                    try
                    {
                        // Same silent rule as the presale count: the last valid integer stays on
                        // the event.
                        EventoCorrente.NumeroTavoli = int.Parse(entry.Text);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (entry.Equals(this.FindByName<Entry>("PrezzoTavoli")))
                {
                    try
                    {
                        // Unparsable table prices are ignored, keeping the previous PrezzoTavolo.
                        EventoCorrente.PrezzoTavolo = Double.Parse(entry.Text);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        //Editor cambiato
        private void editorCambiato(object sender, TextChangedEventArgs e)
        {
            // Unlike Entry fields, editor text is copied even when empty, so clearing the
            // description empties EventoCorrente.Descrizione.
            Editor editor = (Editor)sender;
            if (editor.Equals(this.FindByName<Editor>("DescrizioneEvento")))
            {
                EventoCorrente.Descrizione = editor.Text;
            }
            if (editor.Equals(this.FindByName<Editor>("DescrizioneRestrizioni")))
            {
                EventoCorrente.Descrizione_restrizioni = editor.Text;
            }
            if (editor.Equals(this.FindByName<Editor>("DescrizioneTavoli")))
            {
                EventoCorrente.DescrizioneTavolo = editor.Text;
            }
        }



        //Controlla se l'evento è valido
        private bool isEventoValido()
        {
            // Checks run in order and stop at the first failure, which shows one alert that is not
            // awaited; the genre, timestamps and price are written into EventoCorrente along the
            // way, so a failure late in the order leaves those earlier values already stored.
            bool esito = true;
            // The genre is taken from the picker here, which also covers edits where SelectedItem
            // was set programmatically.
            EventoCorrente.Genere = PickerGenere.SelectedItem.ToString();
            // A cover is required: either an already stored image or a newly picked stream.
            if (string.IsNullOrWhiteSpace(EventoCorrente.ImmagineCopertina) && StreamImmagineCopertina == null)
            {
                esito = false;
                DisplayAlert("Attenzione", "L'evento deve avere un immagine di copertina.", "Ok");
                return esito;
            }
            if (string.IsNullOrWhiteSpace(EventoCorrente.NomeEvento))
            {
                NomeEvento.PlaceholderColor = Color.Red;
                NomeEvento.Focus();
                DisplayAlert("Attenzione", "L'evento deve avere un nome.", "Ok");
                esito = false;
                return esito;
            }
            
            if (string.IsNullOrEmpty(EventoCorrente.Descrizione))
            {
                DescrizioneEvento.Focus();
                DisplayAlert("Attenzione", "L'evento deve avere una descrizione.", "Ok");
                esito = false;
                return esito;
            }
            
            DateTime dataInizio = DataInizioEvento.Date;
            TimeSpan orarioInizio = OrarioInizio.Time;
            DateTime dataFine = DataFineEvento.Date;
            TimeSpan orarioFine = OrarioFine.Time;

            // Date and time pickers are combined; for example, 10 June plus 22:30 gives 10 June
            // 22:30, and an end of 11 June plus 02:00 passes the order check.
            DateTime dtInizio = dataInizio.Add(orarioInizio);
            DateTime dtFine = dataFine.Add(orarioFine);

            // An end equal to the start is rejected too, since the comparison is >=.
            if (dtInizio >= dtFine)
            {
                DisplayAlert("Attenzione", "Inserisci una data/ora di fine evento maggiore di quella iniziale", "Ok");
                esito = false;
                return esito;
            }
            // The start is compared with the device's local time, not the server time used for the
            // picker minimum.
            if(dtInizio<DateTime.Now)
            {
                DisplayAlert("Attenzione", "Inserisci una data/ora di Inizio evento maggiore di quella corrente", "Ok");
                esito = false;
                return esito;
            }

            // Both instants are stored as Unix timestamps through DateTimeConverter, and only
            // after the date checks pass.
            EventoCorrente.InizioEvento = DateTimeConverter.DataTimeToUnixTimeStamp(dtInizio);
            EventoCorrente.FineEvento = DateTimeConverter.DataTimeToUnixTimeStamp(dtFine);
            try
            {
                // The price is parsed from the text whatever the free switch says; a parse failure
                // ends validation with false.
                EventoCorrente.Prezzo = Double.Parse(PrezzoBiglietto.Text);
            }
            catch (Exception)
            {
                DisplayAlert("Numero non valido", "Il numero ha un formato non valido", "Indietro");
                return false;
            }
            if (!(SwitchGratuito.IsToggled))
            {
                // A paid event needs at least 0.5: a price of 0.3 is rejected, while 0.5 is
                // accepted.
                if (string.IsNullOrWhiteSpace(PrezzoBiglietto.Text) || Convert.ToDouble(PrezzoBiglietto.Text) < 0.5)
                {
                    DisplayAlert("Attenzione", "Un evento non gratuito deve avere un prezzo!", "Ok");
                    PrezzoBiglietto.Focus();
                    esito = false;
                    return esito;
                }
            }
            if (SwitchPrevendita.IsToggled)
            {
                // The presale count must be a whole number of at least 1, so "0" or "abc" is
                // rejected.
                if (!int.TryParse(NumeroPrevendite.Text, out int prevendite) || prevendite < 1)
                {
                    DisplayAlert("Attenzione", "Devi specificare un numero di prevendite!", "Ok");
                    NumeroPrevendite.Focus();
                    esito = false;
                    return esito;
                }
            }
            if (SwitchTavoli.IsToggled)
            {
                if (!int.TryParse(NumeroTavoli.Text, out int tavoli) || tavoli < 1)
                {
                    DisplayAlert("Attenzione", "Inserisci un numero di tavoli valido.", "Ok");
                    NumeroTavoli.Focus();
                    esito = false;
                    return esito;
                }
            }
            if (SwitchTavoli.IsToggled)
            {
                // The table price must parse and be strictly positive; 0 is rejected.
                if (!Double.TryParse(PrezzoTavoli.Text, out double prezzoTavoli) || prezzoTavoli <= 0)
                {
                    DisplayAlert("Attenzione", "Inserisci un prezzo dei tavoli valido.", "Ok");
                    PrezzoTavoli.Focus();
                    esito = false;
                    return esito;
                }

            }

            return esito;
        }

        //Crea l'evento su firebase
        private async void CreaEvento()
        {
            // Runs from the toolbar Command as async void, so exceptions from the awaits below are
            // not returned to any caller.
            if (!isEventoValido())
            {
                return;
            }
            //Genero un key per il nuovo evento
            if (string.IsNullOrWhiteSpace(EventoCorrente.IDEvento))
            {
                // Only new events get an ID: an uppercase GUID string that keys both the storage
                // path of the cover and the database path.
                EventoCorrente.IDEvento = Guid.NewGuid().ToString().ToUpper();

            }
            // New events of type "Lista" are saved without a confirmation; new events of any other
            // type get the warning first.
            if (modifica==false&&!EventoCorrente.Tipo.Equals("Lista"))
            {
                bool risp = await DisplayAlert("Attenzione", "Se si crea un evento con prevendite o tavoli, questo non potra' essere cancellato ma solo positicipato, sei sicuro di voler continuare?.", "Si", "Annulla");
                if (!risp)
                {
                    return;
                }

            }
            else if (modifica==true)
            {
                // Edits always ask before saving, whatever their type.
                bool risp = await DisplayAlert("Attenzione", "Sei sicuro di voler salvare le modifiche?", "Si", "Annulla");
                if (!risp)
                {
                    return;
                }
            }
                //Carica l'immagine di copertina su storage
                await Navigation.PushPopupAsync(new Popup.Loading_indicator());
            // Without a newly picked stream, the existing ImmagineCopertina value is kept and
            // nothing is uploaded.
            if (StreamImmagineCopertina != null)
            {
                await CaricaImmagineCopertinaStorage(EventoCorrente, EventoCorrente.IDEvento);
                // A failed upload has shown its alert; the event is not saved without its cover.
                if (PathFoto == null)
                {
                    await Navigation.PopPopupAsync();
                    return;
                }
                // The uploaded cover's returned path replaces the event's image before the event
                // is written.
                EventoCorrente.ImmagineCopertina = PathFoto;
            }
            //Pulisce il redudante dalle tabelle-liste
            OggettoEventoSuperClass evento_da_caricare = new OggettoEventoSuperClass(EventoCorrente);
            //carica l'evento 
            if (await FunzioniFirebase.caricaOggettoFirebase("Eventi/" + EventoCorrente.IDEvento, evento_da_caricare) == null)
            {
                // A null result from caricaOggettoFirebase is treated as a failed write; the
                // loading popup is removed before returning, so it does not stay on screen.
                await DisplayAlert("Errore", "Si e' verificato un errore al momento di creare l'evento. Riprova piu' tardi.", "Ok");
                await Navigation.PopPopupAsync();
                return;
            }
            //inserisce gli eventi in memoria
            Memoria.aggiornaOggettoMemoria(EventoCorrente);
            // Local memory is updated only after the Firebase write succeeds; the loading popup is
            // then swapped for the success popup while this page stays underneath.
            await Navigation.PopPopupAsync();
            await Navigation.PushPopupAsync(new Popup.Success_EventoCreato());

        }

        /// <summary>
        /// Carica l'immagine di copertina dell' evento in storage
        /// </summary>
        /// <param name="evento">evento di riferimento</param>
        /// <param name="IDevento">id dell'evento come riferimento</param>
        private async System.Threading.Tasks.Task CaricaImmagineCopertinaStorage(OggettoEvento evento, string IDevento)
        {
            //Carica e ottiene l'url della foto
            PathFoto = await FunzioniFirebase.caricaImmagine("Eventi/" + IDevento + "/Copertina/ImmagineCopertina", StreamImmagineCopertina);
            // On failure PathFoto stays null, which CreaEvento checks to abort; the fixed path
            // "Eventi/<ID>/Copertina/ImmagineCopertina" means a new upload for the same event
            // targets the same storage location.
            if (PathFoto == null)
            {
                await DisplayAlert("Errore", "Si e' verificato un errore caricando la foto, riprova piu' tardi", "Ok");
            }
        }
    }
}
