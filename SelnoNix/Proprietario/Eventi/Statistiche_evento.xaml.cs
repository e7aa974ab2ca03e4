/*
 * Shows sales statistics for one event. A picker lists the ticket kinds that the event's Tipo
 * allows, and each choice fills in a count, a euro amount, a share of the event's total revenue
 * and a donut chart. The constructor stores the event and the venue, colors the page, builds the
 * picker options and renders the first option after sorting. Later picker changes go through the
 * same popolaInterfacciaConSelezione path. That method writes the labels and then calls
 * creaGrafico with the same string, so the option texts in all three switches must match exactly.
 */
using System;
using System.Collections.Generic;
using Microcharts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SelnoNix.Oggetti;
using static SelnoNix.Utility.SetterColori;
using static SelnoNix.Utility.Funzioni;
using Entry = Microcharts.Entry;

namespace SelnoNix.Proprietario.Eventi
{
    public partial class Statistiche_evento : ContentPage
    {
        /// <summary>
        /// Event whose counters and prices feed every figure and chart on the page; it is set once
        /// in the constructor.
        /// </summary>
        OggettoEvento corrente;
        OggettoLocale LocaleCorrente;
        /// <summary>
        /// Text color given to the amount label when Prevendita, Punti Hangover or Tavoli is
        /// chosen.
        /// </summary>
        Color colore_pagina = Color.Black;
        Color GIALLO_AVVISO = new Color((double)255 / 255, (double)191 / 255, (double)0 / 255);

        public Statistiche_evento(OggettoEvento input, OggettoLocale locale)
        {
            LocaleCorrente = locale;
            corrente = input;
            // InitializeComponent must run before the lines below, because sfondo and the other
            // named elements are created by it and would still be null earlier.
            InitializeComponent();

            sfondo.Source = ImmagineBackground(LocaleCorrente);

            UIColori();

            generaElementiPicker(input);

                       

            Title = "Statistiche";
        }

        /// <summary>
        /// Gives the count label, the percentage label and the info button's text and border the
        /// ColorePrimario of the current venue.
        /// </summary>
        void UIColori()
        {
            n_tipo_corrente.TextColor = ColorePrimario(LocaleCorrente);
            percentuale_corrente.TextColor = ColorePrimario(LocaleCorrente);
            info_btn.TextColor = ColorePrimario(LocaleCorrente);
            info_btn.BorderColor = ColorePrimario(LocaleCorrente);
        }
        void generaElementiPicker(OggettoEvento input)
        {
            // Lista and Totale are offered for every event; an unrecognized Tipo adds nothing
            // more, so only these two appear.
            List<string> tutte_opzioni = new List<string>();
            tutte_opzioni.Add("Totale");
            tutte_opzioni.Add("Lista");            

            switch (input.Tipo)
            {
                case "Lista+Prevendita":
                    tutte_opzioni.Add("Prevendita");
                    tutte_opzioni.Add("Punti Hangover");
                    break;
                case "Lista+Tavolo":
                    tutte_opzioni.Add("Tavoli");
                    // In both table-based types, Tavoli Prenotati is offered only when the event
                    // has PagamentoLocale set.
                    if (input.PagamentoLocale)
                    {
                        tutte_opzioni.Add("Tavoli Prenotati");
                    }
                    break;
                case "Lista+Prevendita+Tavolo":
                    tutte_opzioni.Add("Prevendita");
                    tutte_opzioni.Add("Punti Hangover");
                    tutte_opzioni.Add("Tavoli");
                    if (input.PagamentoLocale)
                    {
                        tutte_opzioni.Add("Tavoli Prenotati");
                    }
                    break;
            }
            // After sorting, Lista is the only option starting with L, so it always ends up first
            // and is the view shown when the page opens.
            tutte_opzioni.Sort();
            foreach (string s in tutte_opzioni)
            {
                picker_tipo_biglietto.Items.Add(s);
            }

            popolaInterfacciaConSelezione(tutte_opzioni[0]);
         }

        async void info_btn_action(object sender, EventArgs e)
        {
            await Application.Current.MainPage.DisplayAlert("Informazione","Il Totale mostra previsioni contenenti dati approssimati(come Lista e Tavoli Prenotati) che potrebbero non riflettere il guadagno finale.","Ok");
        }
        void cambio_indice_picker(object sender, EventArgs e)
        {
            // The selected text comes straight from the picker items, so it is always one of the
            // strings added in generaElementiPicker.
            int i = (sender as Picker).SelectedIndex;
            popolaInterfacciaConSelezione((sender as Picker).Items[i]);
        }
        void popolaInterfacciaConSelezione(string valore)
        {
            double valore_corrente = 0;
            // Revenue of the whole event: prevendite and lista at Prezzo, tavoli and tavoli
            // prenotati at PrezzoTavolo. For example, 10 prevendite and 20 in lista at 15 give
            // 450, and 2 tavoli plus 1 prenotato at 100 give 300, for 750.
            double valore_totale = ((corrente.nPrevendita + corrente.nLista) * corrente.Prezzo) +
                                   ((corrente.nTavoli + corrente.nTavoliPrenotati) * corrente.PrezzoTavolo);
            // Each case sets the count text and the amount for that kind. Kinds that have a
            // capacity show sold/available, such as 30/100 for Prevendita against
            // NumeroPrevendite.
            switch (valore)
            {
                case "Lista":
                    n_tipo_corrente.Text = corrente.nLista.ToString();
                    valore_corrente = (corrente.nLista) * corrente.Prezzo;
                    break;
                case "Prevendita":
                    valore_corrente = corrente.nPrevendita * corrente.Prezzo;
                    n_tipo_corrente.Text = corrente.nPrevendita.ToString() + "/" + corrente.NumeroPrevendite;
                    totale.TextColor = colore_pagina;
                    break;
                case "Punti Hangover":
                    valore_corrente = corrente.nHangover * corrente.Prezzo;
                    n_tipo_corrente.Text = corrente.nHangover.ToString() + "/" + corrente.NumeroPrevendite;
                    totale.TextColor = colore_pagina;
                    break;
                case "Tavoli":
                    valore_corrente = corrente.nTavoli * corrente.PrezzoTavolo;
                    n_tipo_corrente.Text = corrente.nTavoli.ToString() + "/" + corrente.NumeroTavoli;
                    totale.TextColor = colore_pagina;
                    break;
                case "Tavoli Prenotati":
                    valore_corrente = corrente.nTavoliPrenotati * corrente.PrezzoTavolo;
                    n_tipo_corrente.Text = corrente.nTavoliPrenotati.ToString() + "/" + corrente.NumeroTavoli;
                    break;
                case "Totale":
                    // The count sums all five counters, including nHangover.
                    int numero_corrente = corrente.nPrevendita + corrente.nHangover + corrente.nLista + corrente.nTavoli + corrente.nTavoliPrenotati;
                    valore_corrente = valore_totale;
                    n_tipo_corrente.Text = numero_corrente.ToString();
                    percentuale_corrente.Text = "100%";
                    break;
            }

            // The amount uses the default double formatting followed by a euro sign, such as 300€.
            totale.Text = valore_corrente.ToString() + "€";

            creaGrafico(valore);

            // Totale has already set 100%. The other choices show their share of valore_totale:
            // Lista at 300 out of 750 gives 40.00 in N2 format, shown as 40.00%.
            if (valore != "Totale")
                percentuale_corrente.Text = percentualeTipo(valore_corrente, valore_totale).ToString("N2") + "%";
        }

        double percentualeTipo(double corr, double tot)
        {
            // An event with no revenue yields 0 instead of dividing by zero, which for doubles
            // would produce NaN or infinity.
            if (tot == 0)
                return 0;
            return (corr * 100 / tot);
        }

        /// <summary>
        /// Builds a two-slice donut that sets the chosen kind against a second slice. For Lista the
        /// second slice is the overall count; for the other kinds it is the unsold remainder of
        /// capacity.
        /// </summary>
        void creaGrafico(string cosa)
        {
            Entry[] listEntries = null;
            switch (cosa)
            {
                case "Lista":
                    listEntries = new Entry[] {
                        new Entry(corrente.nLista) {
                            Label="Lista",ValueLabel=corrente.nLista.ToString(),
                            Color=SKColor.Parse("#0066FF") },
                        new Entry(corrente.nPrevendita + corrente.nHangover + corrente.nLista + corrente.nTavoli + corrente.nTavoliPrenotati)
                        {
                            Label="Totale",
                            Color=SKColor.Parse("#9A9A9A"),ValueLabel=(corrente.nPrevendita + corrente.nHangover + corrente.nLista + corrente.nTavoli + corrente.nTavoliPrenotati).ToString()
                        }};
                    break;
                case "Prevendita":
                    listEntries = new Entry[] {
                        new Entry(corrente.nPrevendita) {
                            Label="Prevendita",ValueLabel=corrente.nPrevendita.ToString(),
                        Color = SKColor.Parse("#92A969") },
                        new Entry(corrente.NumeroPrevendite-(corrente.nPrevendita+corrente.nHangover))
                        {
                            Label="Non venduti",
                            Color=SKColor.Parse("#9A9A9A"),ValueLabel=(corrente.NumeroPrevendite-(corrente.nPrevendita+corrente.nHangover)).ToString()
                        }};
                    break;
                case "Punti Hangover":
                    listEntries = new Entry[] {
                        new Entry(corrente.nHangover) {
                            Label="Punti Hangover",ValueLabel=corrente.nHangover.ToString(),
                            Color = SKColor.Parse("#FF7F00") },
                        new Entry(corrente.NumeroPrevendite-(corrente.nPrevendita+corrente.nHangover))
                        {
                            Label="Non venduti",
                            Color=SKColor.Parse("#9A9A9A"),ValueLabel=(corrente.NumeroPrevendite-(corrente.nPrevendita+corrente.nHangover)).ToString()
                        }};
                    break;
                case "Tavoli":
                    listEntries = new Entry[] {
                        new Entry(corrente.nTavoli) {
                            Label="Tavoli",ValueLabel=corrente.nTavoli.ToString(),
                            Color = SKColor.Parse("#D1B843")},
                        new Entry(corrente.NumeroTavoli-(corrente.nTavoli+corrente.nTavoliPrenotati))
                        {
                            Label="Non venduti",
                            Color=SKColor.Parse("#9A9A9A"),ValueLabel=(corrente.NumeroTavoli-(corrente.nTavoli+corrente.nTavoliPrenotati)).ToString()
                        }};
                    break;
                case "Tavoli Prenotati":
                    listEntries = new Entry[] {
                        new Entry(corrente.nTavoliPrenotati) {
                            Label="Tavoli Prenotati",ValueLabel=corrente.nTavoliPrenotati.ToString(),
                        Color = SKColor.Parse("#A89333") },
                        new Entry(corrente.NumeroTavoli-(corrente.nTavoli+corrente.nTavoliPrenotati))
                        {
                            Label="Non venduti",
                            Color=SKColor.Parse("#9A9A9A"),ValueLabel=(corrente.NumeroTavoli-(corrente.nTavoli+corrente.nTavoliPrenotati)).ToString()
                        }};
                    break;
                case "Totale":
                    // The Totale chart entries come from the event's own graficoTotale method.
                    listEntries=corrente.graficoTotale();                                        
                    break;
            }

            // When cosa matches no case, listEntries stays null and the chart keeps whatever it
            // showed before.
            if(listEntries!=null)
            chartView.Chart = new DonutChart
            { Entries = listEntries};
        }


    }
}
