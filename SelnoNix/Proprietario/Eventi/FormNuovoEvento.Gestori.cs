/*
 * Event handlers for the new-event form: picking a cover image, setting the minimum age, and the
 * switches for free entry, restrictions, presale, tables and payment at the venue. The handlers
 * share EventoCorrente and write the user's choices into it as each control changes. The
 * free-entry and restrictions handlers set SwitchPrevendita and SwitchTavoli in code. In
 * Xamarin.Forms that raises their Toggled handlers when the value actually changes. Those handlers
 * then rebuild EventoCorrente.Tipo from the two switches, so the final Tipo depends on the order
 * in which the switches are flipped.
 */
using System;

using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SelnoNix.Oggetti;

using System.IO;
using Xamarin.Auth;

using SelnoNix.Utility;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;

namespace SelnoNix.Proprietario.Eventi
{
    public partial class FormNuovoEvento : ContentPage
    {
        /// <summary>
        /// Camera and Libreria produce a MediaFile, which is handled in the region below. Copertina
        /// Locale reuses the venue's cover path directly and leaves ImmagineCopertina null, so the
        /// stream region is skipped. Indietro, or closing the sheet, matches no branch and changes
        /// nothing.
        /// </summary>
        async void BottoneImmagine_Clicked(object sender, EventArgs e)
        {
            //Creo la variabile action per la scelta dell'immagine
            string action = await DisplayActionSheet("Aggiungi un Immagine: Seleziona una fonte.", "Indietro", null, "Camera", "Libreria", "Copertina Locale");

            MediaFile ImmagineCopertina = null;

            //in base alla scelta effettuo le seguenti azioni:

            //se ho scelto di aprire la fotocamera:
            if (action == "Camera")
            {
               ImmagineCopertina = await Funzioni.apriFotocamera("copertina_evento");
            }

            //se ho scelto di aprire la galleria di immagini
            else if (action == "Libreria")
            {
                ImmagineCopertina = await Funzioni.apriGalleria();
            }

            else if (action == "Copertina Locale")
            {
                ImmagineCopertinaEvento.Source = LocaleCorrente.ImmagineCopertina;
                PathFoto = LocaleCorrente.ImmagineCopertina;
                EventoCorrente.ImmagineCopertina = PathFoto;
            }

            #region settaggio immagine

            // Runs only when a file was obtained and immagineDaStream can build an image from it.
            // The stream is kept in StreamImmagineCopertina and the preview is refreshed from the
            // same file.
            if (ImmagineCopertina != null && Funzioni.immagineDaStream(ImmagineCopertina) != null)
            {
                try
                {
                    //Setto StreamImmagineCopertina con lo stream dell'immagine scelta
                    StreamImmagineCopertina = ImmagineCopertina.GetStream();
                    
                }
                catch (Exception ex)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore File", "C'e' un problema con la foto che stai provando a caricare. Riprova con un altra foto.", "OK");
                }
                //Imposto l'immagine nel campo ImmagineCopertinaEvento
                ImmagineCopertinaEvento.Source = Funzioni.immagineDaStream(ImmagineCopertina).Source;
            }
            #endregion
        }
 
        /// <summary>
        /// The cast drops any fraction, so 18.0 becomes Eta 18. The label gets the same value as
        /// text, and SwitchRestrizioni_Toggled later parses it back with Convert.ToInt32.
        /// </summary>
        private void stepper_eta_changed(object sender, ValueChangedEventArgs e)
        {
            EtaMinima.Text = e.NewValue.ToString();
            EventoCorrente.Eta = (int)e.NewValue;

        }

        /// <summary>
        /// These enable/disable pairs only change whether the layouts are enabled and their text
        /// colours. They never touch the switches or the stored event values.
        /// </summary>
        void DisabilitaPrevendita()
        {
            LayoutPrevendite.IsEnabled = false;
            NumeroPrevendite.TextColor = Color.LightGray;
        }
        void AbilitaPrevendita()
        {
            LayoutPrevendite.IsEnabled = true;
            NumeroPrevendite.TextColor = Color.Black;
        }

        void DisabilitaTavoli()
        {
            LayoutTavoli.IsEnabled = false;
            NumeroTavoli.TextColor = Color.LightGray;
            DescrizioneTavoli.TextColor = Color.LightGray;
            PrezzoTavoli.TextColor = Color.LightGray;
        }
        void AbilitaTavoli()
        {
            LayoutTavoli.IsEnabled = true;
            NumeroTavoli.TextColor = Color.Black;
            DescrizioneTavoli.TextColor = Color.Black;
            PrezzoTavoli.TextColor = Color.Black;
        }

        /// <summary>
        /// Free entry forces the price to "0.00" and locks it. If restrictions are off, it also
        /// turns presale, tables and venue payment off and zeroes their fields. With restrictions
        /// on, the restrictions handler has already done that.
        /// </summary>
        private void SwitchGratuito_Toggled(object sender, ToggledEventArgs e)
        {
            if (SwitchGratuito.IsToggled)
            {
                LayoutPrezzo.IsEnabled = false;
                PrezzoBiglietto.Text = "0.00";
                PrezzoBiglietto.TextColor = Color.LightGray;


                if (!SwitchRestrizioni.IsToggled)
                {
                    SwitchPrevendita.IsToggled = false;
                    SwitchTavoli.IsToggled = false;
                    SwitchPagamentoAlLocale.IsToggled = false;
                    NumeroPrevendite.Text = "0";
                    NumeroTavoli.Text = "0";
                    PrezzoTavoli.Text = "0.00";
                    EventoCorrente.Tipo = "Lista";

                    DisabilitaPrevendita();
                    DisabilitaTavoli();

                }
            }
            else
            {
                // The ticket price keeps the "0.00" written while the event was free.
                LayoutPrezzo.IsEnabled = true;
                PrezzoBiglietto.TextColor = Color.Black;

                if (!SwitchRestrizioni.IsToggled)
                {
                    AbilitaPrevendita();
                    AbilitaTavoli();
                    // Presale is turned on first, while tables are still off, so Tipo passes
                    // through "Lista+Prevendita". It then becomes "Lista+Prevendita+Tavolo" once
                    // SwitchTavoli fires.
                    SwitchPrevendita.IsToggled = true;
                    SwitchTavoli.IsToggled = true;
                }
            }
        }

        private void SwitchRestrizioni_Toggled(object sender, ToggledEventArgs e)
        {
            // Tipo is reset before any switch changes, so the presale and tables handlers
            // triggered below rebuild it from "Lista".
            EventoCorrente.Tipo = "Lista";
            if (SwitchRestrizioni.IsToggled)
            {
                DescrizioneRestrizioni.IsEnabled = true;
                StepperEta.IsEnabled = true;

                DescrizioneRestrizioni.TextColor = Color.Black;
                EtaMinima.TextColor = Color.Black;

                EventoCorrente.Restrizioni = true;
                // The description and age are read once, at the moment of toggling. Later edits to
                // DescrizioneRestrizioni are not copied here.
                EventoCorrente.Descrizione_restrizioni = DescrizioneRestrizioni.Text;
                EventoCorrente.Eta = Convert.ToInt32(EtaMinima.Text);

                if (!SwitchGratuito.IsToggled)
                {
                    SwitchPrevendita.IsToggled = false;
                    SwitchTavoli.IsToggled = false;
                    SwitchPagamentoAlLocale.IsToggled = false;
                    NumeroPrevendite.Text = "0";
                    NumeroTavoli.Text = "0";
                    PrezzoTavoli.Text = "0.00";
                    DisabilitaPrevendita();
                    DisabilitaTavoli();
                }
            }
            else
            {
                DescrizioneRestrizioni.IsEnabled = false;
                StepperEta.IsEnabled = false;

                DescrizioneRestrizioni.TextColor = Color.LightGray;
                EtaMinima.TextColor = Color.LightGray;

                EventoCorrente.Restrizioni = false;
                EventoCorrente.Descrizione_restrizioni = "";
                // Eta is still read from the label when restrictions are turned off, so it keeps
                // the last stepper value.
                EventoCorrente.Eta = Convert.ToInt32(EtaMinima.Text);

                if (!SwitchGratuito.IsToggled)
                {
                    AbilitaPrevendita();
                    AbilitaTavoli();
                    SwitchPrevendita.IsToggled = true;
                    SwitchTavoli.IsToggled = true;

                }
            }
        }

        /// <summary>
        /// Tipo is built from both switches. Presale on with tables on gives
        /// "Lista+Prevendita+Tavolo". Presale off with tables on gives "Lista+Tavolo".
        /// </summary>
        private void SwitchPrevendita_Toggled(object sender, ToggledEventArgs e)
        {
            if (SwitchPrevendita.IsToggled)
            {
                EventoCorrente.Tipo = "Lista+Prevendita";

                NumeroPrevendite.IsEnabled = true;
                NumeroPrevendite.TextColor = Color.Black;
                if (SwitchTavoli.IsToggled)
                {
                    EventoCorrente.Tipo = "Lista+Prevendita+Tavolo";
                }
            }

            else
            {
                EventoCorrente.Tipo = "Lista";
                if (SwitchTavoli.IsToggled)
                {
                    EventoCorrente.Tipo = "Lista+Tavolo";
                }
                NumeroPrevendite.IsEnabled = false;
                NumeroPrevendite.TextColor = Color.LightGray;
            }
        }

        /// <summary>
        /// This mirrors the presale handler: tables on with presale off gives "Lista+Tavolo", and
        /// tables off with presale on gives "Lista+Prevendita".
        /// </summary>
        private void SwitchTavoli_Toggled(object sender, ToggledEventArgs e)
        {
            if (SwitchTavoli.IsToggled)
            {
                EventoCorrente.Tipo = "Lista+Tavolo";

                if (SwitchPrevendita.IsToggled)
                {
                    EventoCorrente.Tipo = "Lista+Prevendita+Tavolo";
                }

                NumeroTavoli.TextColor = Color.Black;
                NumeroTavoli.IsEnabled = true;
                
                PrezzoTavoli.TextColor = Color.Black;
                PrezzoTavoli.IsEnabled = true;
                
                DescrizioneTavoli.TextColor = Color.Black;
                DescrizioneTavoli.IsEnabled = true;
                
                SwitchPagamentoAlLocale.IsEnabled = true;
            }
            else
            {
                EventoCorrente.Tipo = "Lista";

                if (SwitchPrevendita.IsToggled)
                {
                    EventoCorrente.Tipo = "Lista+Prevendita";
                }

                NumeroTavoli.TextColor = Color.LightGray;
                NumeroTavoli.IsEnabled = false;
                
                PrezzoTavoli.TextColor = Color.LightGray;
                PrezzoTavoli.IsEnabled = false;
                
                DescrizioneTavoli.TextColor = Color.LightGray;
                DescrizioneTavoli.IsEnabled = false;
                
                // Turning tables off also forces venue payment off. That fires
                // SwitchPagamentoAlLocale_Toggled and clears EventoCorrente.PagamentoLocale. The
                // switch is turned off before it is disabled.
                SwitchPagamentoAlLocale.IsToggled = false;
                SwitchPagamentoAlLocale.IsEnabled = false;
            }
        }
        /// <summary>
        /// Only iOS gets these margins; other platforms keep the layout's own values.
        /// </summary>
        void settaIos()
        {
            //Controllo sul dispositivo per aggiustare il margine in iOS
            if (Device.RuntimePlatform == Device.iOS)
            {
                ArtistaEvento.Margin = new Thickness(10, 5, 10, 0);
                PickerGenere.Margin = new Thickness(10, 5, 10, 0);
            }
        }

        /// <summary>
        /// EventoCorrente.PagamentoLocale always matches the switch. The switch can change here or
        /// through SwitchTavoli_Toggled.
        /// </summary>
        private void SwitchPagamentoAlLocale_Toggled(object sender, ToggledEventArgs e)
        {
            if(SwitchPagamentoAlLocale.IsToggled)
            {
                EventoCorrente.PagamentoLocale = true;
            }
            else
            {
                EventoCorrente.PagamentoLocale = false;
            }

        }
        /// <summary>
        /// Together with the handler below, this makes the fixed hint text behave like a
        /// placeholder. Focusing clears the text only if it equals the hint exactly, so any user
        /// text is kept.
        /// </summary>
        private void DescrizioneEvento_Focused(object sender, FocusEventArgs e)
        {
            if (DescrizioneEvento.Text.Equals("Inserisci una descrizione dell'evento..."))
                DescrizioneEvento.Text = string.Empty;
        }

        /// <summary>
        /// Empty or whitespace-only text is replaced by the hint again. A description made only of
        /// spaces therefore ends up as the hint text.
        /// </summary>
        private void DescrizioneEvento_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(DescrizioneEvento.Text))
                DescrizioneEvento.Text = "Inserisci una descrizione dell'evento...";
        }

    }
}
