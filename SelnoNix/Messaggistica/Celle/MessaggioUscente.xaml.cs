/*
 * Builds the on-screen cell for an outgoing message from an OggettoMessaggio. Text messages show
 * only their text. Image messages hide the text, show the picture, and let a tap push a black
 * full-screen page with the same image loaded through a cached image view.
 */
using System;
using SelnoNix.Oggetti;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Messaggistica.Celle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessaggioUscente : ContentView
    {
        public MessaggioUscente(OggettoMessaggio msg)
        {
            InitializeComponent();
            LabelTesto.Text = msg.Testo;
            if (msg.isImmagine)
            {
                LabelTesto.IsVisible = false;
                ImmagineInviata.IsVisible = true;
                string img;
                // The inline Immagine value is used only when indirizzo_contenuto is blank and
                // Immagine is not; in every other case indirizzo_contenuto is used, even if it is
                // blank too.
                if (String.IsNullOrWhiteSpace(msg.indirizzo_contenuto) && !String.IsNullOrWhiteSpace(msg.Immagine))
                {
                    ImmagineInviata.Source = msg.Immagine;
                    img = msg.Immagine;
                }
                else
                {
                    ImmagineInviata.Source = msg.indirizzo_contenuto;
                    img = msg.indirizzo_contenuto;
                }
                TapGestureRecognizer magnify = new TapGestureRecognizer();
                // The handler captures img, so the enlarged page shows the same source chosen
                // above.
                magnify.Tapped += async (s, e) =>
                {
                    await Navigation.PushAsync(new ContentPage()
                    {
                        Content = new FFImageLoading.Forms.CachedImage()
                        {
                            Source = img,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            LoadingPlaceholder = "placeholder.png",
                            ErrorPlaceholder = "ic_close_white.png"
                        },
                        Title = "Immagine",
                        BackgroundColor = Color.Black
                    });
                };
                ImmagineInviata.GestureRecognizers.Add(magnify);
            }
        }
    }
}
