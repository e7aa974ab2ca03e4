using FFImageLoading.Forms;
using SelnoNix.Custom_Control;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using SelnoNix.API;
using SelnoNix;
using System.Globalization;

namespace SelnoNix.Proprietario.Eventi
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class FormNuovoEvento : ContentPage
	{
        List<string> GeneriList;
        DateTime SelectedStartTime;
        DateTime SelectedEndTime;
        byte[] ImageByteArray;
        int Genere;
        string postUrl = @"https://api.cloudinary.com/v1_1/CLOUD_NAME/image/upload";
        string StringSelezionatoRestrizioni, StringSelezionatoPrenotazioniAlLocale;
        string IntSelezionatoPrevendite, IntSelezionatoTavoli;

        Image sfondo;
        Grid CellaEvento;
        Image ImmagineCopertinaEvento;
        Button BottoneImmagine;
        Frame frame_nome;
        Entry NomeEvento;
        BoxView BoxViewPrimaria;
        BoxView BoxViewSecondaria;
        Grid cellaArtistaGenere;
        Label l6;
        Entry ArtistaEvento;
        Label l7;
        Picker PickerGenere;
        Label l1;
        Editor DescrizioneEvento;
        Label l2;
        Label l3;
        BoxView BV;
        DatePicker DataInizioEvento;
        TimePicker OrarioInizio;
        DatePicker DataFineEvento;
        TimePicker OrarioFine;
        StackLayout stack_prezzo;
        Label l4;
        Label l8;
        Switch SwitchGratuito;
        StackLayout LayoutPrezzo;
        Label l9;
        Entry PrezzoBiglietto;
        Label l10;
        StackLayout layout_restrizioni;
        StackLayout sl1;
        Switch SwitchRestrizioni;
        Editor DescrizioneRestrizioni;
        StackLayout LayoutRestrizioni;
        Label l11;
        Label EtaMinima;
        Stepper StepperEta;
        StackLayout LayoutPrevendite;
        StackLayout sl2;
        Switch SwitchPrevendita;
        Label l12;
        Entry NumeroPrevendite;
        StackLayout LayoutTavoli;
        StackLayout sl3;
        Switch SwitchTavoli;
        Label l13;
        Entry NumeroTavoli;
        Label l14;
        Entry PrezzoTavoli;
        Editor DescrizioneTavoli;
        Label l15;
        Switch SwitchPagamentoAlLocale;

        public FormNuovoEvento ()
		{
			InitializeComponent ();

            NomeEvento.BindingContext = this;

            DataInizioEvento.MinimumDate = DateTime.Now;
            DataInizioEvento.MaximumDate = DateTime.Now.AddMonths(12);
            DataInizioEvento.Format = "dddd dd MMMM";
            DataInizioEvento.Date = DateTime.Now;



            DataFineEvento.MaximumDate = DataInizioEvento.MaximumDate;
            // The end date has the same twelve-month window as the start date. Ordering between
            // them is only checked when saving.
            DataFineEvento.MinimumDate = DataInizioEvento.MinimumDate;
            DataFineEvento.Format = "dddd dd MMMM";
            DataFineEvento.Date = DateTime.Now.AddDays(1);
            // Runs off the UI thread and adds picker items from there. Validation relies on the
            // picker index, so a genre cannot be chosen until this has run.
            Task.Run(loadGeneri);
            var datacorrente = DataInizioEvento.Date;
            // Start time defaults to 22:00 and end time to 04:00 on the next day, which fits a
            // night that runs past midnight.
            var datainiziooretta = new DateTime(datacorrente.Year, datacorrente.Month, datacorrente.Day, 22, 0, 0);
            OrarioInizio.Time = datainiziooretta.TimeOfDay;

            var datainiziolavorativa = DataFineEvento.Date;
            var datafineoretta = new DateTime(datainiziolavorativa.Year, datainiziolavorativa.Month, datainiziolavorativa.Day, 04, 0, 0);
            OrarioFine.Time = datafineoretta.TimeOfDay;
        }

        #region LAYOUT

        void InitializeComponent()
        {
            Title = "Nuovo Evento";

            sfondo = new Image
            {
                Source = "sfondo_arancio",
                Aspect = Aspect.AspectFill
            };

            // Cover image, camera button and event name
            CellaEvento = new Grid
            {
                HeightRequest = 220,
                RowSpacing = 0,
                IsClippedToBounds = true,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 5 }
                }
            };

            ImmagineCopertinaEvento = new Image
            {
                HeightRequest = 195,
                Source = "placeholder.png",
                Aspect = Aspect.AspectFill
            };
            CellaEvento.Children.Add(ImmagineCopertinaEvento, 0, 2, 0, 2);

            BottoneImmagine = new Button
            {
                BackgroundColor = Color.Transparent,
                Image = "photo_camera.png"
            };
            BottoneImmagine.Clicked += BottoneImmagine_Clicked;

            var frameFoto = new Frame
            {
                BackgroundColor = Color.Black,
                CornerRadius = 10,
                HasShadow = false,
                Margin = 5,
                Padding = 2,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 40,
                WidthRequest = 50,
                Content = BottoneImmagine
            };
            CellaEvento.Children.Add(frameFoto, 0, 1);

            NomeEvento = new Entry
            {
                BackgroundColor = Color.Transparent,
                PlaceholderColor = Color.White,
                Placeholder = "Nome Evento",
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };
            NomeEvento.TextChanged += testoCambiato;

            frame_nome = new Frame
            {
                BackgroundColor = Color.Black,
                CornerRadius = 10,
                HasShadow = false,
                Padding = 2,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(5, 5, 5, 2),
                VerticalOptions = LayoutOptions.End,
                Content = NomeEvento
            };
            CellaEvento.Children.Add(frame_nome, 0, 2, 1, 2);

            BoxViewPrimaria = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            CellaEvento.Children.Add(BoxViewPrimaria, 0, 2, 2, 3);

            BoxViewSecondaria = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 10
            };
            CellaEvento.Children.Add(BoxViewSecondaria, 0, 2, 3, 4);

            // Artist and genre
            cellaArtistaGenere = new Grid
            {
                HeightRequest = 75,
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = 30 },
                    new RowDefinition { Height = 30 }
                }
            };

            l6 = new Label
            {
                Text = "Artista",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            cellaArtistaGenere.Children.Add(l6, 0, 0);

            ArtistaEvento = new Entry
            {
                Placeholder = "Artista",
                PlaceholderColor = Color.SlateGray,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, -10, 0, -10)
            };
            ArtistaEvento.TextChanged += testoCambiato;
            cellaArtistaGenere.Children.Add(ArtistaEvento, 0, 1);

            l7 = new Label
            {
                Text = "Genere",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            cellaArtistaGenere.Children.Add(l7, 1, 0);

            PickerGenere = new Picker
            {
                Title = "Genere",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, -5, 0, -10)
            };
            cellaArtistaGenere.Children.Add(PickerGenere, 1, 1);

            var stackArtistaGenere = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, -20),
                Children = { cellaArtistaGenere }
            };

            // Description
            l1 = new Label
            {
                Text = "Descrizione",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };

            DescrizioneEvento = new Editor
            {
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = Color.White,
                Text = "Inserisci una descrizione dell'evento...",
                TextColor = Color.Black,
                HeightRequest = 150,
                FontSize = 15
            };
            DescrizioneEvento.TextChanged += editorCambiato;
            DescrizioneEvento.Focused += DescrizioneEvento_Focused;
            DescrizioneEvento.Unfocused += DescrizioneEvento_Unfocused;

            var stackDescrizione = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { l1, DescrizioneEvento }
            };

            // Start and end date and time
            var gridDate = new Grid
            {
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 3 },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            l2 = new Label
            {
                Text = "Data e Ora Inizio",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            gridDate.Children.Add(l2, 0, 0);

            l3 = new Label
            {
                Text = "Data e Ora Fine",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White
            };
            gridDate.Children.Add(l3, 2, 0);

            BV = new BoxView();
            gridDate.Children.Add(BV, 1, 2, 0, 2);

            DataInizioEvento = new DatePicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(25, 0, 25, 0)
            };
            OrarioInizio = new TimePicker
            {
                HorizontalOptions = LayoutOptions.Center
            };
            var stackDataInizio = new StackLayout
            {
                Children = { DataInizioEvento, OrarioInizio }
            };
            gridDate.Children.Add(stackDataInizio, 0, 1);

            DataFineEvento = new DatePicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(25, 0, 25, 0)
            };
            OrarioFine = new TimePicker
            {
                HorizontalOptions = LayoutOptions.Center
            };
            var stackDataFine = new StackLayout
            {
                Children = { DataFineEvento, OrarioFine }
            };
            gridDate.Children.Add(stackDataFine, 2, 1);

            // Price
            l4 = new Label
            {
                Text = "Prezzo",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White
            };

            l8 = new Label
            {
                Text = "Evento Gratuito",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20
            };

            SwitchGratuito = new Switch
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsToggled = false
            };
            SwitchGratuito.Toggled += SwitchGratuito_Toggled;

            var stackGratuito = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                Children = { l8, SwitchGratuito }
            };

            l9 = new Label
            {
                Text = "Prezzo Biglietto:",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 20
            };

            PrezzoBiglietto = new Entry
            {
                Text = "0,00",
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Numeric
            };
            PrezzoBiglietto.TextChanged += testoCambiato;

            l10 = new Label
            {
                Text = "€",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 20
            };

            LayoutPrezzo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Margin = new Thickness(65, 0, 65, 0),
                Children = { l9, PrezzoBiglietto, l10 }
            };

            stack_prezzo = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { l4, stackGratuito, LayoutPrezzo }
            };

            // Restrictions
            var labelRestrizioni = new Label
            {
                Text = "Restrizioni",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White
            };

            SwitchRestrizioni = new Switch
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            SwitchRestrizioni.Toggled += SwitchRestrizioni_Toggled;
            SwitchRestrizioni.IsToggled = false;

            sl1 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Children = { labelRestrizioni, SwitchRestrizioni }
            };

            DescrizioneRestrizioni = new Editor
            {
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = Color.White,
                Text = "Inserisci una descrizione per le restrizioni (es: Dress Code)...",
                IsEnabled = false
            };
            DescrizioneRestrizioni.TextChanged += editorCambiato;
            DescrizioneRestrizioni.TextColor = Color.LightGray;
            DescrizioneRestrizioni.HeightRequest = 150;

            l11 = new Label
            {
                Text = "Eta'",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontSize = 20
            };

            EtaMinima = new Label
            {
                Text = "18",
                TextColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };

            StepperEta = new Stepper
            {
                Value = 18,
                Minimum = 16,
                Maximum = 30,
                Increment = 1,
                IsEnabled = false
            };
            StepperEta.ValueChanged += stepper_eta_changed;
            StepperEta.HorizontalOptions = LayoutOptions.EndAndExpand;

            LayoutRestrizioni = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Margin = new Thickness(20, 0, 20, 0),
                Children = { l11, EtaMinima, StepperEta }
            };

            layout_restrizioni = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { sl1, DescrizioneRestrizioni, LayoutRestrizioni }
            };

            // Presales
            var labelPrevendita = new Label
            {
                Text = "Prevendita",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White
            };

            SwitchPrevendita = new Switch
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                IsToggled = false
            };
            SwitchPrevendita.Toggled += SwitchPrevendita_Toggled;

            sl2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Children = { labelPrevendita, SwitchPrevendita }
            };

            l12 = new Label
            {
                Text = "Numero di Prevendite",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 20
            };

            NumeroPrevendite = new Entry
            {
                Text = "0",
                IsEnabled = false,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Numeric
            };
            NumeroPrevendite.TextChanged += testoCambiato;

            var stackNumeroPrevendite = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Margin = new Thickness(50, 0, 50, 0),
                Children = { l12, NumeroPrevendite }
            };

            LayoutPrevendite = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { sl2, stackNumeroPrevendite }
            };

            // Tables and payment at the venue
            var labelTavoli = new Label
            {
                Text = "Tavoli",
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White
            };

            SwitchTavoli = new Switch
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                IsToggled = false
            };
            SwitchTavoli.Toggled += SwitchTavoli_Toggled;

            sl3 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Children = { labelTavoli, SwitchTavoli }
            };

            l13 = new Label
            {
                Text = "N° Tavoli",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 20
            };

            NumeroTavoli = new Entry
            {
                Text = "0",
                TextColor = Color.Black,
                IsEnabled = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Numeric
            };
            NumeroTavoli.TextChanged += testoCambiato;

            var stackNumeroTavoli = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Margin = new Thickness(50, 0, 50, 0),
                Children = { l13, NumeroTavoli }
            };

            l14 = new Label
            {
                Text = "Prezzo",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 20
            };

            PrezzoTavoli = new Entry
            {
                Text = "0",
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Keyboard = Keyboard.Numeric
            };
            PrezzoTavoli.TextChanged += testoCambiato;

            var stackPrezzoTavoli = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Margin = new Thickness(50, 0, 50, 0),
                Children = { l14, PrezzoTavoli }
            };

            DescrizioneTavoli = new Editor
            {
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = Color.White,
                Text = "Inserisci una descrizione per i tavoli (Cosa Offre, Num di Persone, etc)...",
                TextColor = Color.Black,
                IsEnabled = false,
                HeightRequest = 150
            };
            DescrizioneTavoli.TextChanged += editorCambiato;

            l15 = new Label
            {
                Text = "Pagamento Al Locale",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 20
            };

            SwitchPagamentoAlLocale = new Switch
            {
                HorizontalOptions = LayoutOptions.Center,
                IsEnabled = false,
                VerticalOptions = LayoutOptions.Center,
                IsToggled = false
            };
            SwitchPagamentoAlLocale.Toggled += SwitchPagamentoAlLocale_Toggled;

            var stackPagamentoAlLocale = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                Children = { l15, SwitchPagamentoAlLocale }
            };

            LayoutTavoli = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { sl3, stackNumeroTavoli, stackPrezzoTavoli, DescrizioneTavoli, stackPagamentoAlLocale }
            };

            var stackContenuto = new StackLayout
            {
                IsClippedToBounds = true,
                Children =
                {
                    CellaEvento,
                    stackArtistaGenere,
                    stackDescrizione,
                    gridDate,
                    stack_prezzo,
                    layout_restrizioni,
                    LayoutPrevendite,
                    LayoutTavoli
                }
            };

            var scrollContenuto = new ScrollView
            {
                Content = stackContenuto
            };

            var gridPrincipale = new Grid
            {
                Children = { scrollContenuto }
            };

            var layoutRadice = new RelativeLayout();
            layoutRadice.Children.Add(sfondo,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));
            layoutRadice.Children.Add(gridPrincipale,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            Content = layoutRadice;
        }

        #endregion

        async private void BottoneImmagine_Clicked(object sender, EventArgs e)
        {
            // The photo is taken from the gallery, but the method still returns early when no
            // camera is available.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                return;
            }

            try
            {
                var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    RotateImage = true,
                });

                if (file == null)
                    return;

                string path = getImageText(file, null);
                await CrossMedia.Current.Initialize();



                // The file at the original path is uploaded here, before compression, in addition
                // to the later upload of the compressed bytes.
                await ImageCaching.uploadImageFromPath(new API.Resource { ImageTemp = file.Path }, "Evento");

                var bm = SKBitmap.Decode(path);
                var byteArrayOld = await ControllerValidazioni.convertSKBitmapToByteArray(bm);

                SKEncodedImageFormat format = SKEncodedImageFormat.Jpeg;

                // Images over 1,500,000 bytes are re-encoded as JPEG. The first try uses quality
                // 0, and only if that result is still over 1,600,000 bytes does the loop go on at
                // 90, 80 and so on down to 10.
                if (byteArrayOld.Length > 1500000)
                {
                    await Task.Factory.StartNew(() =>
                    {
                        //Write SKBitmap on SKData
                        SKData bmpData = bm.Encode(format, 0);

                        byte[] newbyte = bmpData.ToArray();

                        int newQuality = 90;
                        // The loop stops when the encoded size drops to 1,600,000 bytes or less,
                        // or when quality reaches 0, so the last encoding is kept even if it is
                        // still too large.
                        while (newbyte.Length > 1600000 && newQuality > 0)
                        {
                            bmpData = bm.Encode(format, newQuality);
                            newbyte = bmpData.ToArray();

                            newQuality = newQuality - 10;
                        }

                        ImageByteArray = newbyte;
                    });
                }
                else
                {
                    ImageByteArray = byteArrayOld;
                }

                // The preview is built from the decoded bitmap bytes before any compression, not
                // from the bytes that get uploaded.
                ImmagineCopertinaEvento.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(byteArrayOld.ToArray()));




            }
            catch (Exception ex)
            {
                await DisplayAlert("Errore", Costanti.ERRORE_GENERICO, "OK");
            }
        }

        #region EVENTS

        private void testoCambiato(object sender, TextChangedEventArgs e)
        {
            // Skips the first change, when the old text is null, and any text of 50 characters or
            // more.
            if (e.OldTextValue != null && e.NewTextValue.Length < 50)
            {
                if (LayoutPrezzo.IsVisible)
                    CheckPermessi();
                else
                    CheckNoPrezzo();
            }
        }

        private void stepper_eta_changed(object sender, ValueChangedEventArgs e)
        {
            EtaMinima.Text = e.NewValue.ToString();

        }

        private void editorCambiato(object sender, TextChangedEventArgs e)
        {
            // Editors only re-run the checks while their text is at most 200 characters.
            if (e.OldTextValue != e.NewTextValue && e.NewTextValue.Length <= 200)
            {
                if (LayoutPrezzo.IsVisible)
                    CheckPermessi();
                else
                    CheckNoPrezzo();
            }
        }

        void SwitchRestrizioni_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {


            // Turning restrictions on with an empty description switches the toggle back off. That
            // raises this handler again and runs the off branch.
            if (SwitchRestrizioni.IsToggled)
            {
                LayoutRestrizioni.IsVisible = true;
                LayoutRestrizioni.IsEnabled = true;

                if (string.IsNullOrEmpty(DescrizioneRestrizioni.Text))
                {
                    LayoutRestrizioni.IsEnabled = false;
                    SwitchRestrizioni.IsToggled = false;
                }
                else
                {
                    StringSelezionatoRestrizioni = "restrizioni";
                }
            }
            else
            {
                LayoutRestrizioni.IsVisible = false;
                LayoutRestrizioni.IsEnabled = false;
                // Clearing the text here feeds editorCambiato, which runs the checks once more.
                DescrizioneRestrizioni.Text = "";
                StringSelezionatoRestrizioni = "no_restrizioni";
            }

            if (LayoutPrezzo.IsVisible)
                CheckPermessi();
            else
                CheckNoPrezzo();
        }

        void SwitchGratuito_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {

            if (SwitchGratuito.IsToggled)
            {
                // This field is shared with the restrictions switch, so the free-entry state
                // replaces any restrictions state and the other way round.
                StringSelezionatoRestrizioni = "gratuito";
                LayoutPrezzo.IsVisible = false;
                LayoutPrezzo.IsEnabled = false;
                PrezzoBiglietto.Text = "0,00";
            }
            else
            {
                StringSelezionatoRestrizioni = "no_gratuito";
                LayoutPrezzo.IsVisible = true;
                LayoutPrezzo.IsEnabled = true;
            }


            if (LayoutPrezzo.IsVisible)
                CheckPermessi();
            else
                CheckNoPrezzo();
        }

        void SwitchPrevendita_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            if (SwitchPrevendita.IsToggled)
            {
                LayoutPrevendite.IsVisible = true;
                LayoutPrevendite.IsEnabled = true;

                // With an empty count the switch is turned back off, which runs this handler again
                // and resets the count to "0".
                if (string.IsNullOrEmpty(NumeroPrevendite.Text))
                {
                    LayoutPrevendite.IsEnabled = false;
                    SwitchPrevendita.IsToggled = false;
                }
                else
                {
                    IntSelezionatoPrevendite = NumeroPrevendite.Text;
                    StringSelezionatoPrenotazioniAlLocale = "no_pag_loc";
                }

            }
            else
            {
                LayoutPrevendite.IsVisible = false;
                LayoutPrevendite.IsEnabled = false;
                NumeroPrevendite.Text = "0";
            }


            if (LayoutPrezzo.IsVisible)
                CheckPermessi();
            else
                CheckNoPrezzo();
        }

        void SwitchPagamentoAlLocale_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            // This flips a flag kept apart from the switch, so it can get out of step with
            // IsToggled if the presale handler sets it first.
            if (StringSelezionatoPrenotazioniAlLocale == "pag_loc")
            {
                StringSelezionatoPrenotazioniAlLocale = "no_pag_loc";
            }
            else
            {
                StringSelezionatoPrenotazioniAlLocale = "pag_loc";
            }

            if (LayoutPrezzo.IsVisible)
                CheckPermessi();
            else
                CheckNoPrezzo();
        }

        void SwitchTavoli_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            if (SwitchTavoli.IsToggled)
            {
                LayoutTavoli.IsVisible = true;
                LayoutTavoli.IsEnabled = true;

                if (string.IsNullOrEmpty(NumeroTavoli.Text))
                {
                    LayoutTavoli.IsEnabled = false;
                    SwitchTavoli.IsToggled = false;
                }
                else
                {
                    IntSelezionatoTavoli = NumeroTavoli.Text;
                }

            }
            else
            {
                LayoutTavoli.IsVisible = false;
                LayoutTavoli.IsEnabled = false;
                NumeroTavoli.Text = "0";
            }


            if (LayoutPrezzo.IsVisible)
                CheckPermessi();
            else
                CheckNoPrezzo();
        }

        private void DescrizioneEvento_Focused(object sender, FocusEventArgs e)
        {
            // The placeholder is real Editor text, so it is cleared on focus. Otherwise it would
            // be saved as the description.
            if (DescrizioneEvento.Text == "Inserisci una descrizione dell'evento...")
            {
                DescrizioneEvento.TextColor = Color.White;
                DescrizioneEvento.Text = "";
            }
        }

        private void DescrizioneEvento_Unfocused(object sender, FocusEventArgs e)
        {
            if (DescrizioneEvento.Text == "Inserisci una descrizione dell'evento...")
                DescrizioneEvento.TextColor = Color.White;
            else
                DescrizioneEvento.TextColor = Color.Black;

        }


        #endregion

        #region METHODS
        void loadGeneri()
        {
            GeneriList = new List<string>() { Costanti.MUSICA_RAP_HIP_HOP,
            Costanti.MUSICA_ELETTRONICA,
            Costanti.ROCK_INDIE,
            Costanti.MUSICA_BRASILIANA,
            Costanti.MUSICA_REGGAE,
            Costanti.POP,
            Costanti.JAZZ,
            Costanti.FOLK,
            Costanti.DANCE_ELECTRO_HOUSE,
            Costanti.SOUL,
            Costanti.BLUE};
            // Every genre key is written into settings as false each time the page opens.
            for (int i = 0; i < GeneriList.Count; i++)
            {
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(GeneriList[i], false);
            }

            foreach (var i in GeneriList)
            {
                // Picker order follows GeneriList order, so an index in one matches the same genre
                // in the other.
                PickerGenere.Items.Add(Costanti.getTranslatedGenere(i));
            }
        }

        /// <summary>
        /// Runs the field checks in order and shows only the first missing field. The event is
        /// saved only when all of them pass.
        /// </summary>
        async Task CampiVuoti()
        {
            if (LayoutPrezzo.IsVisible)
                CheckPermessi();
            else
                CheckNoPrezzo();


            if (string.IsNullOrEmpty(NomeEvento.Text))
            {
                await DisplayAlert("Errore", Costanti.CAMPO_NOME_EVENTO_VUOTO, "OK");
            }
            else if (PickerGenere.SelectedIndex == -1)
            {
                await DisplayAlert("Errore", Costanti.CAMPO_GENERE_VUOTO, "OK");
            }
            else if (string.IsNullOrEmpty(ArtistaEvento.Text))
            {
                await DisplayAlert("Errore", Costanti.CAMPO_ARTISTA_VUOTO, "OK");
            }

            else if (string.IsNullOrEmpty(DescrizioneEvento.Text))
            {
                await DisplayAlert("Errore", Costanti.CAMPO_DESCRIZIONE_VUOTO, "OK");
            }

            else if (SwitchRestrizioni.IsToggled && string.IsNullOrEmpty(DescrizioneRestrizioni.Text))
            {
                await DisplayAlert("Errore", Costanti.CAMPO_RESTRIZIONI_VUOTO, "OK");
            }
            else if (!SwitchGratuito.IsToggled && string.IsNullOrEmpty(PrezzoBiglietto.Text))
            {
                await DisplayAlert("Errore", Costanti.CAMPO_PREZZO_VUOTO, "OK");
            }
            else if (SwitchPrevendita.IsToggled && (string.IsNullOrEmpty(NumeroPrevendite.Text) || NumeroPrevendite.Text == "0"))
            {
                await DisplayAlert("Errore", Costanti.CAMPO_PREVENDITE_VUOTO, "OK");
            }
            else
            {
                await salvaEvento();
            }

        }

        async Task salvaEvento()
        {
            try
            {



                DateTime datainizio = DataInizioEvento.Date;
                // The start keeps 10 seconds while the end keeps 0, so an event whose start and
                // end fall on the same minute still counts as starting after it ends and is
                // rejected below.
                DateTime dataora = new DateTime(datainizio.Year, datainizio.Month, datainizio.Day, OrarioInizio.Time.Hours, OrarioInizio.Time.Minutes, 10);

                DateTime dataInizioF = dataora;

                DateTime datafinefinal = DataFineEvento.Date;

                DateTime datafineevento = new DateTime(datafinefinal.Year, datafinefinal.Month, datafinefinal.Day, OrarioFine.Time.Hours, OrarioFine.Time.Minutes, 00);
                DateTime datafine = datafineevento;

                // The photo check comes before any upload, so no upload or insert is attempted
                // without an image.
                if (ImageByteArray == null || ImageByteArray.Length <= 0)
                {
                    await DisplayAlert("Errore", Costanti.EVENTO_NO_FOTO, "OK");
                    return;
                }



                File file = new File
                {
                    FormFile = ImageByteArray
                };

                Dictionary<string, object> EventoDaInserire;
                Result<Guid> esitoEvento;



                // This upload runs before the date check and the duplicate-name check, so the
                // photo is sent even when those checks later reject the event.
                var ret = await ControllerFoto.UploadFile(postUrl, file, "foto_" + App.LocaleCorrente.Nome);








                EventoDaInserire = new Dictionary<string, object>
                {
                    { "Nome", NomeEvento.Text.TrimEnd(' ') },
                    { "Artista", ArtistaEvento.Text.TrimEnd(' ') },
                    { "Image_path", ret.url },
                    { "DataInizio", dataInizioF },
                    { "DataFine", datafine },
                    { "Descrizione", DescrizioneEvento.Text.TrimEnd(' ') },
                    { "nomeLocale", App.LocaleCorrente.Nome },
                    { "IdLocale", App.LocaleCorrente.id_loc },
                    { "Prevendita", SwitchPrevendita.IsToggled.ToString() },
                    { "Tavoli", SwitchTavoli.IsToggled.ToString() },
                    { "Gratuito", SwitchGratuito.IsToggled.ToString() },
                    { "PagamentoAlLocale", SwitchPagamentoAlLocale.IsToggled.ToString() },
                    { "Restrizioni", SwitchRestrizioni.IsToggled.ToString() },
                };

                // Presale and table counts are added only while their sections are visible. The
                // keys are missing otherwise, which the summary below covers with ContainsKey.
                if (LayoutPrevendite.IsVisible)
                {
                    EventoDaInserire.Add("PrevenditeDisponibili", NumeroPrevendite.Text);

                    // Convert.ToInt32 throws on non-numeric text. The outer catch then reports a
                    // generic save failure.
                    if (Convert.ToInt32(NumeroPrevendite.Text) > 0)
                    {
                        EventoDaInserire.Add("PrezzoPrevendita", PrezzoBiglietto.Text);
                    }
                }

                if (LayoutTavoli.IsVisible)
                {
                    EventoDaInserire.Add("TavoliDisponibili", NumeroTavoli.Text);

                    if (Convert.ToInt32(NumeroTavoli.Text) > 0)
                    {
                        EventoDaInserire.Add("PrezzoTavoli", PrezzoTavoli.Text);
                        EventoDaInserire.Add("DescrizioneTavoli", DescrizioneTavoli.Text);
                    }

                }

                // A hidden price section means free entry, so a fixed "0,00" is stored instead of
                // the entry text.
                if (LayoutPrezzo.IsVisible)
                    EventoDaInserire.Add("PrezzoBiglietto", PrezzoBiglietto.Text);
                else
                    EventoDaInserire.Add("PrezzoBiglietto", "0,00");


                if (LayoutRestrizioni.IsVisible)
                {
                    EventoDaInserire.Add("DescrizioneRestrizioni", DescrizioneRestrizioni.Text.TrimEnd(' '));
                }

                // Rejects the event when the start is after the end. With defaults of today 22:00
                // and tomorrow 04:00 the difference is -6 hours, so it passes.
                if ((dataInizioF - datafine).TotalHours > 0 || (dataInizioF - datafine).Days < 0)
                {
                    await DisplayAlert("Errore", Costanti.EVENTO_FINE_MINORE_INIZIO, "OK");
                    return;
                }


                // The duplicate check looks up this venue's events by name and by the composed
                // start, so the same name at a different start is not caught here.
                var controllaEsistenzaEvento = await ControllerEventi.getEventiUtente(App.LocaleCorrente.id_loc, NomeEvento.Text, dataora);
                if (controllaEsistenzaEvento.result.Any())
                {
                    await DisplayAlert("Errore", Costanti.EVENTO_NOME_ESISTENTE, "OK");
                    return;
                }

                UtilityHelper.ShowHud();

                // Everything after this point depends on the insert result. The genre is saved
                // only if the insert succeeded, and tables only if the genre was saved.
                esitoEvento = await ControllerEventi.InserisciEvento(EventoDaInserire);

                // The notification is sent before the insert status is checked, so it goes out
                // with whatever result the call returned.
                NuovaNotifica.NotificaNuovoEvento(App.LocaleCorrente.Nome, esitoEvento.result);

                if (!esitoEvento.status)
                {
                    var testo = "";
                    foreach (var messaggio in esitoEvento.messages.message)
                    {
                        testo += messaggio + "\n";
                    }
                    await DisplayAlert(esitoEvento.messages._base, testo, "OK");
                }
                else
                {
                    //carica genere
                    var esitoGenere = await ControllerGeneri.InserisciGenere(Genere, esitoEvento.result);

                    if (!esitoGenere.status)
                    {
                        var testo = "";
                        foreach (var messaggio in esitoGenere.messages.message)
                        {
                            testo += messaggio + "\n";
                        }
                        await DisplayAlert(esitoGenere.messages._base, testo, "OK");
                    }
                    else
                    {
                        if (LayoutTavoli.IsVisible)
                        {
                            var esitoTavoli = await DBInterface.InsertTavoli(esitoEvento.result, Convert.ToInt32(NumeroTavoli.Text));
                        }

                        await Application.Current.MainPage.DisplayAlert("Evento Confermato", "Evento confermato e caricato su Hangover. \nRiceverai delle notifiche per ogni tua prenotazione o per messaggi dal gruppo 'Staff Hangover'", "OK");

                        var c = new RiepilogoEvento(new Lst_Evento_Ospite(
                            EventoDaInserire["Image_path"].ToString(),
                            "My2-035.png",
                            App.LocaleCorrente.Nome,
                            NomeEvento.Text,
                            dataInizioF.Date.ToString(),
                            ArtistaEvento.Text,
                            DescrizioneEvento.Text,
                            GeneriList[Genere],
                            dataInizioF.Date.AddDays(7),
                            datafine.Date,
                            EventoDaInserire.ContainsKey("PrevenditeDisponibili") ? Convert.ToInt32(EventoDaInserire["PrevenditeDisponibili"]) : 0,
                            EventoDaInserire.ContainsKey("TavoliDisponibili") ? Convert.ToInt32(EventoDaInserire["TavoliDisponibili"]) : 0,
                            SwitchGratuito.IsToggled,
                            SwitchPagamentoAlLocale.IsToggled,
                            "€ " + PrezzoBiglietto.Text,
                            SwitchRestrizioni.IsToggled,
                            "€ " + PrezzoTavoli.Text,
                            DescrizioneTavoli.Text,
                            SwitchPrevendita.IsToggled,
                            SwitchTavoli.IsToggled,
                            0, 0, 0, 0
                            ));

                        await Navigation.PushAsync(c);
                    }

                }
            }

            catch
            {
                UtilityHelper.HideHud();
                await DisplayAlert("Errore", "Non e' stato Possibile salvare l'evento. Riprova.", "OK");
            }
        }

        #endregion

        #region NO IMPLEMENTED
        string getImageText(MediaFile path, string immagineNegozio)
        {
            if (path != null)
                return path.Path;
            else
            {
                return "placeholder.png";
            }
        }

        /// <summary>
        /// Used while a price is shown. Any limit exceeded by a user not in ADMIN_EVENTI sets
        /// changed, and changed alone decides which colour pair is applied.
        /// </summary>
        void CheckPermessi()
        {
            bool changed = false;
            bool changeGratuito = false;
            bool changerestrizioni = false;

            double percentuale;
            // The invariant culture reads ',' as a thousands separator, so "0,00" parses as 0 and
            // "12,50" as 1250. A failed parse leaves 0.
            double.TryParse(PrezzoBiglietto.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out percentuale);

            int prevendite;
            int.TryParse(NumeroPrevendite.Text, out prevendite);

            if ((NomeEvento.Text ?? "").Length > 40 && !Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER))
            {
                changed = true;
            }

            if (StringSelezionatoRestrizioni == "gratuito")
            {
                changeGratuito = true;
            }

            // The length tested here is the event description's, not the restrictions
            // description's.
            if (StringSelezionatoRestrizioni == "restrizioni" && DescrizioneEvento.Text.Length > 100)
            {
                changerestrizioni = true;
            }

            // % di Sconto USER
            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) &&
                percentuale > (Costanti.PERCENTUALE_MINIMA_EVENTI))
            {
                changed = true;
            }

            // Resitrizioni USER
            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) && changerestrizioni)
            {
                changed = true;
            }

            // Gratis USER
            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) && changeGratuito)
            {
                changed = true;
            }

            // Descrizione USER
            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) &&
                DescrizioneEvento.Text.Length > (Costanti.CARATTERI_DESCRIZIONE_EVENTI))
            {
                changed = true;
            }



            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) &&
                prevendite > Costanti.PREVENDITE_MAX)
            {
                changed = true;
            }

            if (changed)
            {
                showConfirm();
            }
            else
            {
                ButtonsColor(Color.FromHex("#F58A55"), Color.FromHex("#4c4c4c"));
            }
        }

        /// <summary>
        /// Same checks as CheckPermessi except the price test, for when the event is free.
        /// </summary>
        void CheckNoPrezzo()
        {
            bool changed = false;
            bool changeGratuito = false;
            bool changerestrizioni = false;

            int prevendite;
            int.TryParse(NumeroPrevendite.Text, out prevendite);

            if ((NomeEvento.Text ?? "").Length > 40 && !Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER))
            {
                changed = true;
            }

            if (StringSelezionatoRestrizioni == "gratuito")
            {
                changeGratuito = true;
            }

            if (StringSelezionatoRestrizioni == "restrizioni" && DescrizioneEvento.Text.Length > 100)
            {
                changerestrizioni = true;
            }

            // Resitrizioni USER
            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) && changerestrizioni)
            {
                changed = true;
            }

            // Gratis USER
            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) && changeGratuito)
            {
                changed = true;
            }

            // Descrizione USER
            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) &&
                DescrizioneEvento.Text.Length > (Costanti.CARATTERI_DESCRIZIONE_EVENTI))
            {
                changed = true;
            }



            if (!Costanti.ADMIN_EVENTI.Contains(Costanti.ID_USER) &&
                prevendite > Costanti.PREVENDITE_MAX)
            {
                changed = true;
            }

            if (changed)
            {
                showConfirm();
            }
            else
            {
                ButtonsColor(Color.FromHex("#F58A55"), Color.FromHex("#4c4c4c"));
            }
        }

        void showConfirm()
        {

            ButtonsColor(Color.FromHex("#4c4c4c"), Color.FromHex("#F58A55"));
        }

        void ButtonsColor(Color one, Color two)
        {
        }
        #endregion
    }
}
