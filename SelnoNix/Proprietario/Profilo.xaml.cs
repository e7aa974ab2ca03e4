/*
 * Shows an owner's profile: full name, profile photo, and the list of venues they own with a
 * count. Tapping the photo opens a camera-or-library sheet. The picked file is streamed to
 * Firebase storage, and the returned URL is written to the owner's node, saved in the local cache
 * under PROPRIETARIO_CORRENTE and displayed. The venue list is read from the local cache when
 * present; otherwise it is downloaded from Firebase and then cached. Tapping a venue opens its
 * page inside a new navigation page coloured for that venue.
 */
using System;
using System.Collections.Generic;


using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.IO;
using Plugin.Media.Abstractions;


using FFImageLoading.Forms;

using SelnoNix.Firebase;
using SelnoNix.Popup;
using SelnoNix.Proprietario.Locali;

using SelnoNix.Utility;
using SelnoNix.Oggetti;

namespace SelnoNix.Proprietario
{
    public partial class Profilo : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every Profilo instance; the constructor clears it, and
        /// OnAppearing reloads the counters only while it is still set.
        /// </summary>
        private static bool prima = true;

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            if(prima)
            {
                prima = false;
                await popolaContatori();
            }
        }

        /// <summary>
        /// Owner whose profile is shown; assigned in the constructor, and its photo URL is replaced
        /// after a successful upload.
        /// </summary>
        OggettoProprietario proprietario;

        /// <summary>
        /// The picked photo and its open stream are kept in fields between picking and upload,
        /// because uploadImmagine reads the stream from here rather than from a parameter.
        /// </summary>
        MediaFile profile_img;
        Stream profile_img_filestream;

        /// <summary>
        /// Venues bound to the list; popolaContatori may replace this instance with the cached
        /// list.
        /// </summary>
        List<OggettoLocale> lista_locali = new List<OggettoLocale>();

        public Profilo(OggettoProprietario input)
        {
            prima = false;
            proprietario = input;
            // The named controls exist only after this call, so the interface is filled
            // afterwards.
            InitializeComponent();
            personalizzaInterfaccia();
        }
         
        private void personalizzaInterfaccia()
        {
            name_label.Text = proprietario.Nome + " " + proprietario.Cognome;
            // The stored photo is an absolute URL string, turned into a Uri image source.
            ImmagineProfilo.Source = new Uri(proprietario.ImmagineProfilo);

            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => {
                mostraCambiamentoProfilo();
            };
            ImmagineProfilo.GestureRecognizers.Add(tap);


            // Started without awaiting; the counter label and list fill in once the venue list is
            // loaded.
            popolaContatori();
        }

        private async void mostraCambiamentoProfilo()
        {
            var action = await DisplayActionSheet("Aggiungi un Immagine: Seleziona una fonte.", "Indietro", null, "Camera", "Libreria");
            profile_img = null;
            if (action == "Camera")
                profile_img = await Funzioni.apriFotocamera("img_profilo");
            if (action == "Libreria")
                profile_img = await Funzioni.apriGalleria();

            // The photo is kept only when the picker returned a file and it converts to an image;
            // a cancelled sheet leaves profile_img null, so nothing is uploaded.
            if (profile_img != null && Funzioni.immagineDaStream(profile_img) != null)
            {
                try
                {
                    profile_img_filestream = profile_img.GetStream();

                    // A loading popup covers the page and the navigation bar is hidden during the
                    // upload; both are restored after the try block whether the upload succeeded
                    // or the error alert was shown.
                    await Navigation.PushPopupAsync(new Loading_indicator());
                    Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
                    await uploadImmagine(proprietario.ID);
                    profile_img_filestream.Dispose();
                }
                catch (Exception _)
                {
                    await Application.Current.MainPage.DisplayAlert("Errore File", "C'e' un problema con la foto che stai provando a caricare. Riprova con un altra foto.", "OK");
                }
                await Navigation.PopPopupAsync();
                Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
            }
        }

        async Task uploadImmagine(string IDUtente)
        {
            // Each owner's photo always goes to the same storage path under their ID; a null URL
            // means the upload failed, and the owner node is then left untouched.
            string url = await FunzioniFirebase.caricaImmagine("Proprietari/" + IDUtente + "/ImmagineProfilo/ImmagineProfilo", profile_img_filestream);
            if (url != null)
                await aggiornaNodoProprietario(url);
            else
                await Application.Current.MainPage.DisplayAlert("Errore", "Si è verificato un errore con la tua registrazione, riprova più tardi.", "Ok");
        }

        async Task aggiornaNodoProprietario(string img)
        {
            // The remote photo child, the cached copy and the shown image are updated in this
            // order, all from the same returned URL. Only the child is written, so the node's
            // push token stays.
            proprietario.ImmagineProfilo = img;
            await FunzioniFirebase.caricaOggettoFirebase("Proprietari/" + proprietario.ID + "/ImmagineProfilo", img);
            Funzioni.salvaOggettoMemoria(Funzioni.PROPRIETARIO_CORRENTE, proprietario);
            ImmagineProfilo.Source = proprietario.ImmagineProfilo;
        }


        async Task popolaContatori()
        {
            // The list comes from the LOCALI_PROPRIETARIO cache entry when present. Otherwise the
            // owner's venues are downloaded as a dictionary, only its values are kept, and the
            // list is cached for later calls.
            lista_locali.Clear();
            if (Funzioni.isInMemoria(Funzioni.LOCALI_PROPRIETARIO))
            {
                lista_locali = Funzioni.caricaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO) as List<OggettoLocale>;
            }
            else
            {
               foreach(OggettoLocale locale in (await FunzioniFirebase.getLocaliProprietario(proprietario.ID)).Values)
                {
                    lista_locali.Add(locale);
                }
                Funzioni.salvaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO, lista_locali);
            }
            
            // With no venues, a text replaces the list, which is hidden.
            if (lista_locali.Count == 0)
            {
                label_contatori.Text = "Nessun Locale.";
                list_locali.IsVisible = false;
            }
            else
            {
                label_contatori.Text = lista_locali.Count + " Locali";
                // Each row gets 45 units of height, e.g. 3 venues make the list 135 tall.
                list_locali.HeightRequest = 45 * lista_locali.Count;
                popolaLista();
            }
        }

        void popolaLista()
        {
            list_locali.ItemsSource = lista_locali;
        }

        async void locale_selezionato(object sender, ItemTappedEventArgs e)
        {
            OggettoLocale locale_corrente = (OggettoLocale)e.Item;
            // The venue page is wrapped in its own navigation page whose bar takes the venue's
            // primary colour. This stack's bar is then hidden for that pushed page.
            NavigationPage pagina = new NavigationPage(new PaginaLocale(locale_corrente)) { BarBackgroundColor = SetterColori.ColorePrimario(locale_corrente), BarTextColor = Color.White };
            NavigationPage.SetHasNavigationBar(pagina, false);
            // Clearing the selection removes the row highlight before navigating away.
            list_locali.SelectedItem = null;
            await Navigation.PushAsync(pagina);
        }



        //SEGNALA UN PROBLEMA-------
        async void Segnala_Problema(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SegnalaUnProblema(proprietario));
        }
    }
}
