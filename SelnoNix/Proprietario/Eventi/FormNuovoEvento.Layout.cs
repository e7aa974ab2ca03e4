/*
 * Builds the new-event page in code: a cover grid with a camera button and a name entry, then the
 * artist, description, dates, price, restrictions, presales and tables sections, stacked in a
 * scroll view over a full-size background. Text controls share the handlers testoCambiato and
 * editorCambiato, and each switch has its own handler. Nine entries and editors are registered by
 * name in the page's name scope.
 */
using FFImageLoading.Forms;
using Plugin.Geolocator;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SelnoNix;

namespace SelnoNix.Proprietario.Eventi
{
	public partial class FormNuovoEvento : ContentPage
	{
        Image sfondo;
        Grid CellaEvento;
        Image ImmagineCopertinaEvento;
        Button BottoneImmagine;
        Frame frame_nome;
        Entry NomeEvento;
        BoxView BoxViewPrimaria;
        BoxView BoxViewSecondaria;
        Grid cellaArtistaGenere;
        Label LabelArtista;
        Entry ArtistaEvento;
        Label LabelGenere;
        Picker PickerGenere;
        Label LabelDescrizione;
        Editor DescrizioneEvento;
        Label LabelDataInizio;
        Label LabelDataFine;
        BoxView SeparatoreDate;
        DatePicker DataInizioEvento;
        TimePicker OrarioInizio;
        DatePicker DataFineEvento;
        TimePicker OrarioFine;
        StackLayout stack_prezzo;
        Label LabelPrezzo;
        Label LabelGratuito;
        Switch SwitchGratuito;
        StackLayout LayoutPrezzo;
        Label LabelPrezzoBiglietto;
        Entry PrezzoBiglietto;
        Label LabelEuro;
        StackLayout layout_restrizioni;
        StackLayout IntestazioneRestrizioni;
        Switch SwitchRestrizioni;
        Editor DescrizioneRestrizioni;
        StackLayout LayoutRestrizioni;
        Label LabelEta;
        /// <summary>
        /// Shows the age as text and starts at "18", matching StepperEta's initial value within its
        /// 16–30 range.
        /// </summary>
        Label EtaMinima;
        Stepper StepperEta;
        StackLayout LayoutPrevendite;
        StackLayout IntestazionePrevendita;
        Switch SwitchPrevendita;
        Label LabelNumeroPrevendite;
        Entry NumeroPrevendite;
        StackLayout LayoutTavoli;
        StackLayout IntestazioneTavoli;
        Switch SwitchTavoli;
        Label LabelNumeroTavoli;
        Entry NumeroTavoli;
        Label LabelPrezzoTavoli;
        Entry PrezzoTavoli;
        Editor DescrizioneTavoli;
        Label LabelPagamentoAlLocale;
        Switch SwitchPagamentoAlLocale;

        #region LAYOUT

        /// <summary>
        /// The fields stay null until this runs, so it must come before any handler or name lookup
        /// that reads them.
        /// </summary>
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

            LabelArtista = new Label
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
            cellaArtistaGenere.Children.Add(LabelArtista, 0, 0);

            ArtistaEvento = new Entry
            {
                Placeholder = "Artista",
                PlaceholderColor = Color.SlateGray,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, -10, 0, -10)
            };
            ArtistaEvento.TextChanged += testoCambiato;
            cellaArtistaGenere.Children.Add(ArtistaEvento, 0, 1);

            LabelGenere = new Label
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
            cellaArtistaGenere.Children.Add(LabelGenere, 1, 0);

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
            LabelDescrizione = new Label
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
                Children = { LabelDescrizione, DescrizioneEvento }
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

            LabelDataInizio = new Label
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
            gridDate.Children.Add(LabelDataInizio, 0, 0);

            LabelDataFine = new Label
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
            gridDate.Children.Add(LabelDataFine, 2, 0);

            SeparatoreDate = new BoxView();
            gridDate.Children.Add(SeparatoreDate, 1, 2, 0, 2);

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
            LabelPrezzo = new Label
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

            LabelGratuito = new Label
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
                Children = { LabelGratuito, SwitchGratuito }
            };

            LabelPrezzoBiglietto = new Label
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

            LabelEuro = new Label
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
                Children = { LabelPrezzoBiglietto, PrezzoBiglietto, LabelEuro }
            };

            stack_prezzo = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { LabelPrezzo, stackGratuito, LayoutPrezzo }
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

            IntestazioneRestrizioni = new StackLayout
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

            LabelEta = new Label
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
                Children = { LabelEta, EtaMinima, StepperEta }
            };

            layout_restrizioni = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { IntestazioneRestrizioni, DescrizioneRestrizioni, LayoutRestrizioni }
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

            IntestazionePrevendita = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Children = { labelPrevendita, SwitchPrevendita }
            };

            LabelNumeroPrevendite = new Label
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
                Children = { LabelNumeroPrevendite, NumeroPrevendite }
            };

            LayoutPrevendite = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { IntestazionePrevendita, stackNumeroPrevendite }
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

            IntestazioneTavoli = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 40,
                Children = { labelTavoli, SwitchTavoli }
            };

            LabelNumeroTavoli = new Label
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
                Children = { LabelNumeroTavoli, NumeroTavoli }
            };

            LabelPrezzoTavoli = new Label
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
                Children = { LabelPrezzoTavoli, PrezzoTavoli }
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

            LabelPagamentoAlLocale = new Label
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
                Children = { LabelPagamentoAlLocale, SwitchPagamentoAlLocale }
            };

            LayoutTavoli = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { IntestazioneTavoli, stackNumeroTavoli, stackPrezzoTavoli, DescrizioneTavoli, stackPagamentoAlLocale }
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

            // The pair looks its entries and editors up with FindByName, which needs a name scope
            // holding them (XAML would make one).
            INameScope nomi = new NameScope();
            NameScope.SetNameScope(this, nomi);
            foreach (var campo in new (string, object)[] { (nameof(NomeEvento), NomeEvento), (nameof(ArtistaEvento), ArtistaEvento),
                (nameof(PrezzoBiglietto), PrezzoBiglietto), (nameof(NumeroPrevendite), NumeroPrevendite), (nameof(NumeroTavoli), NumeroTavoli),
                (nameof(PrezzoTavoli), PrezzoTavoli), (nameof(DescrizioneEvento), DescrizioneEvento),
                (nameof(DescrizioneRestrizioni), DescrizioneRestrizioni), (nameof(DescrizioneTavoli), DescrizioneTavoli) })
                nomi.RegisterName(campo.Item1, campo.Item2);

            Content = layoutRadice;
        }

        #endregion
    }
}
