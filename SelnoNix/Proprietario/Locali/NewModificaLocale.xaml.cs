/*
 * Lets an owner create a new venue or edit an existing one, holding all edits in `corrente`: a new
 * `OggettoLocale`, or in edit mode the result of `input.copia()`. The picker, entry, editor and
 * segmented-control handlers write straight into `corrente` and refresh the on-page preview (name
 * label, font, colours, map pin). The locate button turns street and city into coordinates. On
 * save, the checks run, a newly picked cover stream is uploaded to Firebase storage, and the
 * object is written under "Locali/<IDlocale>" and passed to `Memoria`. In edit mode,
 * `aggiustaInterfaccia` must give the pickers their ItemsSource before `inizializzaInterfaccia`
 * sets their SelectedIndex, and `determinaColore` runs last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Firebase.Auth;
using Firebase.Storage;
using FFImageLoading.Forms;
using SelnoNix.Firebase;
using SelnoNix.Popup;
using SelnoNix.Utility;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using Xamarin.Forms;
using SelnoNix.Oggetti;
using SegmentedControl.FormsPlugin.Abstractions;
using Xamarin.Forms.Maps;
using SelnoNix.Proprietario.Menu;

namespace SelnoNix.Proprietario.Locali
{
    public partial class NewModificaLocale : ContentPage
    {



        //PER LA MAPPA!!
        double latlongdegrees = 360 / (Math.Pow(2, 18));
        /// <summary>
        /// Black at 0.35 alpha, used in `aggiustaInterfaccia` as the background of `frame_nome`.
        /// </summary>
        public Color alph = new Color(0, 0, 0,0.35);

        /// <summary>
        /// The venue being edited; every handler writes to it and `SalvaModifiche` uploads it.
        /// </summary>
        public OggettoLocale corrente;

        //regioni di italia
        List<OggettoRegione> regioni = Utility.Funzioni.caricaRegioni();
        //database di tutte le provincie divise per regione
        Dictionary<OggettoRegione, List<OggettoProvincia>> database_provincie = Utility.Funzioni.caricaDizionarioProvincie();

        //FONTS
        List<string> Fonts = new List<string>
        {
            "Default",
            "70's",
            "Break",
            "Future",
            "Hangover",
            "Heaven",
            "Hollywood",
            "Indiana"
        };


        /// <summary>
        /// Matches `Fonts` item by item: the picker shows a name from `Fonts`, and the font stored
        /// in `corrente.Font` is the entry at the same index here. The empty string stands for
        /// "Default", so the two lists must keep the same order and length.
        /// </summary>
        List<String> nomi_file_fonts = new List<String>
        {
            "",
            "Indiana State",
            "Master of break",
            "Deco Future Black",
            "Alba Super",
            "Queen of Heaven",
            "Indiana",
            "bits indian calligra"

        };

        /// <summary>
        /// The last photo picked. A non-null value also counts as having a cover in
        /// `islocalevalido`.
        /// </summary>
        MediaFile new_copertina_locale;
        /// <summary>
        /// Stream read from `new_copertina_locale`; `SalvaModifiche` uploads it only when it is
        /// non-null.
        /// </summary>
        Stream copertina_img_filestream;

        //COSTRUTTORI
        public NewModificaLocale()
        {
            InitializeComponent();
            corrente = new OggettoLocale();
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            aggiustaInterfaccia();




            // `IndexOf("")` is 0, so a new venue starts on the "Default" font.
            picker_font.SelectedIndex = nomi_file_fonts.IndexOf("");
        }

        //COSTRUTTORE MODIFICA UN LOCALE 
        public NewModificaLocale(OggettoLocale input)
        {
            // In edit mode `corrente` comes from `input.copia()`, and the title below still reads
            // `input.Nome`.
            corrente = input.copia();

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();

            ToolbarTitle.Text = "Modifica " + input.Nome;

            // This order matters: `aggiustaInterfaccia` fills the picker sources,
            // `inizializzaInterfaccia` then picks indexes in them, and `determinaColore` paints
            // with the loaded `ColorePagina`.
            aggiustaInterfaccia();
            inizializzaInterfaccia();
            determinaColore();

        }


        /// <summary>
        /// Setup shared by both constructors: picker sources, the name frame colour, the Android
        /// button size and the confirm-on-exit back button.
        /// </summary>
        void aggiustaInterfaccia()
        {
            picker_regioni.ItemsSource = regioni;
            picker_font.ItemsSource = Fonts;

            frame_nome.BackgroundColor = alph;

            if (Device.RuntimePlatform == Device.Android)
            {
                btn_localizza.HeightRequest = 45;
                btn_localizza.WidthRequest = 120;
            }


            // The page hides the navigation bar, so this tap handler on `back_button` leaves the
            // page, asking first; only "Ok" pops.
            TapGestureRecognizer back_button_pressed_recogn = new TapGestureRecognizer();//crea il gestore 
            back_button_pressed_recogn.Tapped += async (sender, e) =>
            {
                var result = await this.DisplayAlert("Sei Sicuro di voler uscire?", "Tutte le modifiche andranno perse.", "Ok", "Indietro");
                if (result)
                {
                    await Navigation.PopAsync();
                }
            };

            back_button.GestureRecognizers.Add(back_button_pressed_recogn);

            // Closes any open Rg popups with animation; the call is not awaited.
            Navigation.PopAllPopupAsync(true);
        }

        //OVERIDE
        protected override bool OnBackButtonPressed()
        {
            // Returning true below stops the default back navigation at once. The awaited alert
            // runs later on the main thread and pops the page only if "Ok" is chosen.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await this.DisplayAlert("Sei Sicuro di voler uscire?", "Tutte le modifiche andranno perse.", "Ok", "Indietro");
                if (result)
                {
                    await Navigation.PopAsync();
                }
            });
            return true;
        }



        //OPERAZIONI INIZIALI
        private void inizializzaInterfaccia()
        {
            //copertina
            copertina_img.Source = corrente.ImmagineCopertina;

            //Nome e colore
            nome_locale_lbl.Text = corrente.Nome;
            // The city label shows the province name, since `corrente.Città` holds a province name
            // (see `Citta_selezionata`).
            citta_lbl.Text = corrente.Città;
            nome_locale_entry.Text = nome_locale_lbl.Text;


            //informmazioni generali
            descrizione.Text = corrente.Descrizione;
            via_entry.Text = corrente.Indirizzo;
            cap_entry.Text = corrente.Cap;
            //informazioni contatto
            email_lbl.Text = corrente.EmailLocale;
            telefono_lbl.Text = corrente.Telefono;
            sito_web_lbl.Text = corrente.SitoWeb;
            pagina_facabook_lbl.Text = corrente.PaginaFacebook;
            // If the stored font is not in `nomi_file_fonts`, `IndexOf` gives -1 and the picker
            // shows no selection.
            picker_font.SelectedIndex = nomi_file_fonts.IndexOf(corrente.Font);
            //info regione/provincia
            OggettoRegione regione_corrente = regioni.Find(item => item.nome.Equals(corrente.Regione));
            // The region is matched by name against `corrente.Regione`.
            picker_regioni.SelectedIndex = regioni.IndexOf(regione_corrente);
            // The province index is taken from the list `database_provincie` keeps for this
            // region, the same list `Regione_selezionata` gives `picker_provincia` as its
            // ItemsSource.
            List<OggettoProvincia> lista_provincie = database_provincie[regione_corrente];
            OggettoProvincia provincia_corrente = lista_provincie.Find(item => item.nome.Equals(corrente.Città));
            picker_provincia.SelectedIndex = lista_provincie.IndexOf(provincia_corrente);
            //parte mappa
            Position mappa_position = new Position(corrente.Latitudine, corrente.Longitudine);
            mappa.Pins.Add(new Pin { Type = PinType.Place, Position = mappa_position, Label = corrente.Nome, Address = corrente.Indirizzo });
            // A span of 360/2^18 degrees, about 0.00137, each way gives a close, street-level zoom
            // around the pin.
            mappa.MoveToRegion(new MapSpan(mappa_position, latlongdegrees, latlongdegrees));
        }

        //determina il colore
        private void determinaColore()
        {
            // Maps the stored colour name to a segment, the reverse of `cambia_colore`. Any other
            // value, "Arancio" included, selects segment 0.
            switch (corrente.ColorePagina)
            {
                case ("Blu"):
                    segm_colore_locale.SelectedSegment = 1;
                    break;
                case ("Verde"):
                    segm_colore_locale.SelectedSegment = 2;
                    break;
                case ("Nero"):
                    segm_colore_locale.SelectedSegment = 3;
                    break;
                case ("Oro"):
                    segm_colore_locale.SelectedSegment = 4;
                    break;
                default:
                    segm_colore_locale.SelectedSegment = 0;
                    break;
            }
            // Every colour is derived from `corrente` by `SetterColori`, so `ColorePagina` must
            // already be set when this runs.
            sfondo.Source = SetterColori.ImmagineBackground(corrente);
            Finta_Toolbar.BackgroundColor = SetterColori.ColorePrimario(corrente);
            box_colore_locale.Color = SetterColori.ColorePrimario(corrente);
            box_ombra_locale.Color = SetterColori.ColoreScuro(corrente);
            descrizione.TextColor = SetterColori.ColorePrimario(corrente);
            lbl_colore_locale.TextColor = SetterColori.ColorePrimario(corrente);
            segm_colore_locale.TintColor = SetterColori.ColorePrimario(corrente);
            lbl_font.TextColor = SetterColori.ColorePrimario(corrente);
            select_region_lbl.TextColor = SetterColori.ColorePrimario(corrente);
            select_city_lbl.TextColor = SetterColori.ColorePrimario(corrente);
            altre_info_lbl.TextColor = SetterColori.ColorePrimario(corrente);
            btn_localizza.BackgroundColor = SetterColori.ColorePrimario(corrente);

        }


        //Picker functions
        private void Font_selezionato(object sender, EventArgs e)
        {
            // The picker index is used directly as an index into `nomi_file_fonts`.
            int index = (sender as Picker).SelectedIndex;
            corrente.Font = nomi_file_fonts[index];
            // `FontSetter` and `GrandezzaFont` read `corrente.Font`, so the field is set first.
            nome_locale_lbl.FontFamily = SetterColori.FontSetter(corrente);
            nome_locale_lbl.FontSize = SetterColori.GrandezzaFont(corrente);
        }      

        private void Regione_selezionata(object sender, EventArgs e)
        {
            var regione_selezionata = picker_regioni.SelectedItem as OggettoRegione;

            // A picker with no selection gives null, and then nothing changes.
            if (regione_selezionata != null)
            {

                corrente.Regione = regione_selezionata.nome;

                // `corrente.Città` is not reset here, so it keeps the earlier province until a new
                // one is chosen.
                if (database_provincie.ContainsKey(regione_selezionata))
                {
                    picker_provincia.ItemsSource = database_provincie[regione_selezionata];
                }

            }
        }

        private void Citta_selezionata(object sender, EventArgs e)
        {
            var citta_selezionata = picker_provincia.SelectedItem as OggettoProvincia;

            if (citta_selezionata != null)
            {


                // The province name becomes the city shown under the venue name.
                corrente.Città = citta_selezionata.nome;
                citta_lbl.Text = citta_selezionata.nome;

            }
        }

        //FOTOCAMERA PER IL PROFILO
        private async void aggiungi_foto(object sender, EventArgs e)
        {
            // The cancel button returns "Indietro", which matches neither branch.
            // `new_copertina_locale` then keeps any earlier pick, and the check below sees that
            // one again.
            String action = await this.DisplayActionSheet("Aggiungi un Immagine: Seleziona una fonte.", "Indietro", null, "Camera", "Libreria");

            if (action == "Camera")
            {
                // A camera photo is named after the venue, e.g. "img_locale_Bar Roma" for the name
                // "Bar Roma".
                new_copertina_locale = await Funzioni.apriFotocamera("img_locale_" + corrente.Nome);
            }

            if (action == "Libreria")
            {
                new_copertina_locale = await Funzioni.apriGalleria();
            }

            if (new_copertina_locale != null && Funzioni.immagineDaStream(new_copertina_locale) != null)
            {
                try
                {
                    // The stream of a photo picked before is closed when a new one replaces it.
                    copertina_img_filestream?.Dispose();
                    copertina_img_filestream = new_copertina_locale.GetStream();
                }
                catch (Exception exx)
                {
                    // After this alert the method goes on and still sets the preview from the
                    // picked file.
                    await Application.Current.MainPage.DisplayAlert("Errore File", "C'e' un problema con la foto che stai provando a caricare. Riprova con un altra foto.", "OK");
                }
                copertina_img.Source = Funzioni.immagineDaStream(new_copertina_locale).Source;
            }
        }



        //CAMBIA IL COLORE DEL LOCALE
        void cambia_colore(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            SegmentedControl.FormsPlugin.Abstractions.SegmentedControl segmento = (SegmentedControl.FormsPlugin.Abstractions.SegmentedControl)sender;
            // Segment 1 to 4 give Blu, Verde, Nero, Oro; 0 or any other index gives "Arancio".
            // `determinaColore` then repaints the page from the new value.
            switch (segmento.SelectedSegment)
            {
                case (1):
                    corrente.ColorePagina = "Blu";
                    break;
                case (2):
                    corrente.ColorePagina = "Verde";
                    break;
                case (3):
                    corrente.ColorePagina = "Nero";
                    break;
                case (4):
                    corrente.ColorePagina = "Oro";
                    break;
                default:
                    corrente.ColorePagina = "Arancio";
                    break;

            }
            determinaColore();
        }//CAMBIA COLORE


        //GEOLOCALIZZA
        async void geolocalizza_locale(object sender, EventArgs e)
        {
            // All three fields must be filled, but only the street and the city are sent to the
            // geocoder; the postcode is not.
            if (string.IsNullOrEmpty(via_entry.Text) || string.IsNullOrEmpty(cap_entry.Text) || string.IsNullOrEmpty(corrente.Città))
            {

                await Application.Current.MainPage.DisplayAlert("Attenzione", "Devi inserire una via ed una città per localizzare il Locale!", "OK");
            }
            else
            {
                Position position_of_address = await Funzioni.getPosizioneDaIndirizzo(via_entry.Text + " " + corrente.Città);
                // A zero latitude or longitude is read as a failed lookup, and `corrente` keeps
                // its old coordinates.
                if (position_of_address.Latitude == 0.0 || position_of_address.Longitude == 0.0)
                {
                    await Application.Current.MainPage.DisplayAlert("Errore", "Non è stato possibile localizzare il Locale.", "OK");
                }
                else
                {
                    corrente.Latitudine = position_of_address.Latitude;
                    corrente.Longitudine = position_of_address.Longitude;
                    Pin indirizzo_pin = new Pin { Type = PinType.Place, Position = position_of_address, Label = corrente.Nome, Address = corrente.Indirizzo };
                    // Old pins are cleared, so the map shows just the latest position.
                    mappa.Pins.Clear();
                    mappa.Pins.Add(indirizzo_pin);
                    mappa.MoveToRegion(new MapSpan(indirizzo_pin.Position, latlongdegrees, latlongdegrees));
                }
            }
        }//GEOLOCALIZZZA



        //DESCRIZIONE MODIFICATA
        void descrizione_modificata(object sender, TextChangedEventArgs e)
        {
            Editor editor = (Editor)sender;
            corrente.Descrizione = editor.Text;
        }
        //TESTO MODIFICATO

        void testo_modificato(object sender, TextChangedEventArgs e)
        {
            // One handler serves several entries; the sender is matched against each named entry
            // to pick the field of `corrente` to update.
            Entry entry = (Entry)sender;
            if (entry.Equals(this.FindByName<Entry>("nome_locale_entry")))
            {
                nome_locale_lbl.Text = entry.Text;
                // The label shows the text as typed, while the stored name is trimmed.
                corrente.Nome = entry.Text.Trim();
            }
            if (entry.Equals(this.FindByName<Entry>("via_entry")))
                corrente.Indirizzo = entry.Text;

            if (entry.Equals(this.FindByName<Entry>("cap_entry")))
                corrente.Cap = entry.Text;

            if (entry.Equals(this.FindByName<Entry>("email_lbl")))
                corrente.EmailLocale = entry.Text;

            if (entry.Equals(this.FindByName<Entry>("telefono_lbl")))
                corrente.Telefono = entry.Text;
            if (entry.Equals(this.FindByName<Entry>("sito_web_lbl")))
                corrente.SitoWeb = entry.Text;

            if (entry.Equals(this.FindByName<Entry>("pagina_facabook_lbl")))
                corrente.PaginaFacebook = entry.Text;

        }//TESTO MODIFICATO


        //SIA COMPILATO 
        bool islocalevalido()
        {
            // All checks run rather than stopping at the first, so each missing field shows its
            // own alert; the alerts are not awaited.
            bool valido = true;

            // A cover exists if one was picked now or `corrente` already has an image path.
            if ((new_copertina_locale == null) && (corrente.ImmagineCopertina == null))
            {
                Application.Current.MainPage.DisplayAlert("Attenzione", "Il Locale deve avere una copertina!", "OK");
                valido = false;
            }
            if (string.IsNullOrWhiteSpace(corrente.Nome))
            {
                Application.Current.MainPage.DisplayAlert("Attenzione", "Il Locale deve avere un nome.", "OK");
                valido = false;
            }
            if (string.IsNullOrWhiteSpace(corrente.Descrizione))
            {
                Application.Current.MainPage.DisplayAlert("Attenzione", "Il Locale deve avere una descrizione.", "OK");
                valido = false;
            }
            if (string.IsNullOrWhiteSpace(corrente.Indirizzo))
            {
                Application.Current.MainPage.DisplayAlert("Attenzione", "Il Locale deve avere un indirizzo.", "OK");
                valido = false;
            }
            // A position is missing only when both coordinates are 0, while `geolocalizza_locale`
            // rejects a result when either one is 0.
            if (corrente.Latitudine == 0 && corrente.Longitudine == 0)
            {
                Application.Current.MainPage.DisplayAlert("Attenzione", "Il Locale deve avere una posizione(localizzalo con l'apposito pulsante).", "OK");
                valido = false;
            }


            return valido;
        }

        //SALVA LE MODIFICHE
        async void SalvaModifiche(object sender, EventArgs e)
        {
            var result = await this.DisplayAlert("Salva Locale", "Sei sicuro di voler salvare le modifiche di questo locale?", "Si", "Annulla");
            // `&` does not short-circuit, so `islocalevalido` runs, and shows its alerts, even
            // when the user picked "Annulla".
            if (islocalevalido() & (result == true))
            {
                await Navigation.PushPopupAsync(new Loading_indicator());

                String old_id_locale = corrente.IDlocale;

                if (copertina_img != null)
                {
                    // A new venue gets an upper-case GUID, which becomes both its storage folder
                    // and its database key.
                    if (string.IsNullOrEmpty(old_id_locale))
                    {
                        corrente.IDlocale = Guid.NewGuid().ToString().ToUpper();
                    }

                    if (string.IsNullOrEmpty(corrente.Proprietario))
                    {
                        // A venue without an owner is given the logged-in owner's ID from
                        // `MasterDetailMenu`.
                        corrente.Proprietario = MasterDetailMenu.Proprietario.ID;
                    }

                    //percorso nel database per copertina
                    string percorso_copertina = "Locali/" + corrente.IDlocale + "/Copertina/" + Guid.NewGuid().ToString().ToUpper();

                    //Carica l'immagine copertina su Firease e salva fuori un path
                    String path_image_copertina = null;

                    // With no new photo there is no stream, and `ImmagineCopertina` keeps its
                    // stored path.
                    if (copertina_img_filestream != null)
                    {
                        path_image_copertina = await FunzioniFirebase.caricaImmagine(percorso_copertina, copertina_img_filestream);
                    }
                    
                    // If the upload returns null, the earlier cover path is kept.
                    if (path_image_copertina != null)
                    {
                        corrente.ImmagineCopertina = path_image_copertina;
                    }
                }

                //traforma in superclass il locale
                OggettoLocaleSuperClass new_locale_inserito = new OggettoLocaleSuperClass(corrente);

                //inserisci locale nel database
                await FunzioniFirebase.caricaOggettoFirebase("Locali/" + corrente.IDlocale, new_locale_inserito);



                if (corrente != null)
                {
                    // The local copy is updated only after the database write has been awaited.
                    Memoria.aggiornaOggettoMemoria(corrente);
                    await Navigation.PushPopupAsync(new Success_EventoCreato("Locale creato con successo.", true));
                }
                else
                {
                    await DisplayAlert("Errore", "Si è verificato un errore con la tua richiesta.", "Ok");
                }
            }



        }



        //PER TESTO FINTO DI DESCRIZIONE
        private void descrizione_Focused(object sender, FocusEventArgs e)
        {
            // The placeholder is cleared on focus only when the text still equals it exactly, so a
            // real description is never cleared.
            if (descrizione.Text.Equals("Inserisci una descrizione del Locale."))
                descrizione.Text = string.Empty;
        }//descrizione_Focused

        private void descrizione_Unfocused(object sender, FocusEventArgs e)
        {
            // An empty or blank description gets the placeholder again. The placeholder is not a
            // description, so corrente.Descrizione, which descrizione_modificata has just set to
            // it, is emptied again.
            if (string.IsNullOrWhiteSpace(descrizione.Text))
            {
                descrizione.Text = "Inserisci una descrizione del Locale.";
                corrente.Descrizione = string.Empty;
            }
        }//descrizione_Unfocused

    }
}
