/*
 * Builds the incoming-message view for one message. It shows the text by default, or, for image
 * messages, an image in place of the text that opens on its own page when tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Oggetti;

namespace SelnoNix.Messaggistica.Celle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessaggioEntrante : ContentView
    {
        public MessaggioEntrante(OggettoMessaggio msg)
        {
            InitializeComponent();

            LabelTesto.Text = msg.Testo;

            if (msg.isImmagine)
            {
                LabelTesto.IsVisible = false;

                ImmagineInviata.IsVisible = true;

                string url;

                // The source is indirizzo_contenuto unless that is blank and Immagine is not. If
                // both are blank, the blank indirizzo_contenuto is used.
                if (string.IsNullOrWhiteSpace(msg.indirizzo_contenuto) && !string.IsNullOrWhiteSpace(msg.Immagine))
                {
                    ImmagineInviata.Source = msg.Immagine;
                    url = msg.Immagine;
                }
                else
                {
                    ImmagineInviata.Source = msg.indirizzo_contenuto;
                    url = msg.indirizzo_contenuto;
                }


                var tap = new TapGestureRecognizer();
                // The tap pushes a new page with a cached image loader, showing the same url
                // chosen above on a black background.
                tap.Tapped += async (s, e) => {
                    await Navigation.PushAsync(new ContentPage { Content = new FFImageLoading.Forms.CachedImage { Source = url, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, LoadingPlaceholder = "placeholder.png" }, Title = "Immagine", BackgroundColor = Color.Black });
                };

                ImmagineInviata.GestureRecognizers.Add(tap);
            }
        }
    }
}
