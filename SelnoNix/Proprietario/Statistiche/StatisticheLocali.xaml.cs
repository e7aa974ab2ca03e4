/*
 * Builds a statistics page for one venue. Its events come from the owner's cached event list
 * filtered by venue ID, or from Firebase, and are grouped by year and month into storico_eventi.
 * That grouping feeds the year picker, a bar chart of monthly revenue, the month picker, and an
 * event picker that shows one event's revenue and donut chart. After the events load, the venue's
 * PRs are loaded from the "Pr"+venue ID cache entry or downloaded. Each PR's sold tickets are
 * summed from the sale records, and the PRs are sorted by that total to fill a carousel. Selecting
 * a PR shows their total and their count for the current month, using the server's date.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Oggetti;

using SelnoNix.Utility;
using SelnoNix.Firebase;
using SelnoNix.Proprietario.Eventi;

using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using System.Threading.Tasks;

using Entry = Microcharts.Entry;


namespace SelnoNix.Proprietario.Statistiche
{
    public partial class StatisticheLocali : ContentPage
    {
        List<OggettoEvento> eventi_del_locale = new List<OggettoEvento>();
        List<OggettoUtente> lista_pr;
        OggettoLocale corrente;
        /// <summary>
        /// Year whose months the month picker and bar chart currently show, as a year string key of
        /// storico_eventi.
        /// </summary>
        string anno_corrente = "";
        //anno      mese     eventi
        Dictionary<string, Dictionary<string, List<OggettoEvento>>> storico_eventi;
        /// <summary>
        /// One record per PR and event, downloaded for all the venue's PRs; shared by the total
        /// count and the per-month count.
        /// </summary>
        List<OggettoVenditePrEvento> dati_biglietti_venduti;

        /// <summary>
        /// Server date, set by generaData; used to pick the current year and month.
        /// </summary>
        DateTime oggi;

        public StatisticheLocali(OggettoLocale input)
        {
            // Custom back button: it closes a modal if any modal is open, else pops the navigation
            // stack. The default back button is hidden below so only this one shows.
            this.ToolbarItems.Add(new ToolbarItem()
            {
                Icon = "ic_back.png",
                Command = new Command(async () => //Utilizzo di Lambda expression
                {
                    if (Navigation.ModalStack.Count != 0)
                    {
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        await Navigation.PopAsync();
                    }
                })
            });
            NavigationPage.SetHasBackButton(this, false);
            corrente = input;
            storico_eventi = new Dictionary<string, Dictionary<string, List<OggettoEvento>>>();
            dati_biglietti_venduti = new List<OggettoVenditePrEvento>();
            Title = "Statistiche " + input.Nome;

            InitializeComponent();
            toccoCarousel();
            // Neither task is awaited, so mostraBigliettiVenduti awaits generaData itself before it
            // reads oggi.
            determinaEventi();
            // determinaEventi loads events, then PRs, then builds the maps and chart, in that
            // order.
            generaData();
        }

        /// <summary>
        /// Reads the server's Unix timestamp and converts it with the UnixTimeStampToDateTime
        /// extension.
        /// </summary>
        async Task generaData()
        {
            long l = await FunzioniFirebase.getData();
            oggi = l.UnixTimeStampToDateTime();
        }

        async Task determinaEventi()
        {
            if (Funzioni.isInMemoria(Funzioni.EVENTI_PROPRIETARIO))
            {
                List<OggettoEvento> list = Funzioni.caricaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO) as List<OggettoEvento>;
                // The cached entry holds every event of the owner, so only those whose Locale
                // equals this venue's ID are kept; the Firebase branch already queries by venue.
                eventi_del_locale = list.FindAll(evento => evento.Locale.Equals(corrente.IDlocale));
            }
            else
            {
                eventi_del_locale = await FunzioniFirebase.eventidaLocale(corrente.IDlocale);

            }
            // Awaited before preparaMappe, so the revenue chart and pickers are filled only after
            // the PR data has loaded.
            await determinaPr();
            preparaMappe();
        }

        async Task determinaPr()
        {
            // A cached non-empty list returns early. A cached empty list shows the empty texts and
            // then falls through to download and re-cache the PRs.
            if (Funzioni.isInMemoria("Pr" + corrente.IDlocale))
            {
                lista_pr = Funzioni.caricaOggettoMemoria("Pr" + corrente.IDlocale) as List<OggettoUtente>;
                if (lista_pr.Count != 0)
                {
                    carousel_pr.IsEnabled = true;
                    await bigliettiVendutiPr();
                    return;
                }
                else
                {
                    venduti_mese.Text = "Nulla da visualizzare.";
                    venduti_totali.Text = "Nulla da visualizzare.";
                }
            }
            lista_pr = await FunzioniFirebase.scaricaPrLocale(corrente.IDlocale);
            Funzioni.salvaOggettoMemoria("Pr" + corrente.IDlocale, lista_pr);
            if (lista_pr.Count != 0)
            {
                carousel_pr.IsEnabled = true;
                await bigliettiVendutiPr();
            }
            else
            {
                venduti_mese.Text = "Nulla da visualizzare.";
                venduti_totali.Text = "Nulla da visualizzare.";
            }
        }

        /// <summary>
        /// Metodo che calcola il numero totale di biglietti venduti da ciascun pr del locale e ordina i pr in base ad esso.
        /// </summary>
        async Task bigliettiVendutiPr()
        {
            dati_biglietti_venduti = await FunzioniFirebase.scaricaBigliettiVenduti(lista_pr);
            foreach (OggettoUtente utente in lista_pr)
            {
                // Reset before summing so a repeated call does not add to an old total; e.g. one
                // record with type counts {A: 3, B: 2} gives the PR 5.
                utente.venduti = 0;
                foreach (OggettoVenditePrEvento dato in dati_biglietti_venduti)
                {
                    if (dato.IDpr.Equals(utente.IDutente))
                    {
                        foreach (String IDTipo in dato.venduti_tipo.Keys)
                        {
                            utente.venduti += dato.venduti_tipo[IDTipo];
                        }
                    }
                }
            }
            // Sorts by tickets sold, highest first; ties are broken by name in reverse order, see
            // OrdinatoreBigliettiVenduti.
            lista_pr.Sort(new OrdinatoreBigliettiVenduti());
            if (lista_pr == null || lista_pr.Count == 0)
            {
                carousel_pr.IsEnabled = false;
            }
            else
            {
                carousel_pr.ItemsSource = lista_pr;
            }

            // After sorting, the first PR is the top seller, so their monthly count is shown
            // first; callers only reach here with a non-empty list.
            mostraBigliettiVenduti(lista_pr[0]);

        }

        void preparaMappe()
        {
            //Logica per decidere che cosa visualizzare nel grafico e nel Picker
            foreach (OggettoEvento evento in eventi_del_locale)
            {
                DateTime data = evento.InizioEvento.UnixTimeStampToDateTime();
                string anno = data.Year.ToString();
                // Month key: the abbreviated month name in the current culture, upper-cased, with
                // a dot turned into a space and trimmed, so "gen." becomes "GEN".
                // mostraBigliettiVenduti formats months the same way so the keys match.
                string mese = data.ToString("MMM").ToUpper().Replace('.', ' ').TrimEnd();

                

                // Builds year, then month, then events, creating the inner dictionary or list on
                // the first event of a year or month.
                if (storico_eventi.ContainsKey(anno))
                {
                    Dictionary<string, List<OggettoEvento>> mesi = storico_eventi[anno];
                    if (mesi.ContainsKey(mese))
                    {
                        mesi[mese].Add(evento);
                    }
                    else
                    {
                        mesi[mese] = new List<OggettoEvento> { evento };
                    } 
                }
                else
                {
                    Dictionary<string, List<OggettoEvento>> new_mesi = new Dictionary<string, List<OggettoEvento>>();
                    new_mesi[mese] = new List<OggettoEvento> { evento };
                    storico_eventi[anno] = new_mesi;
                }
                //Fine logica.
            }
            preparaPicker();
        }

        void preparaPicker()
        {
            // Year keys are copied into a list because the picker needs an indexable source.
            var anni = storico_eventi.Keys;
            List<string> anni_impaginato = new List<string>();
            foreach (string anno in anni)
            {
                anni_impaginato.Add(anno);
            }

            // The first key in dictionary enumeration order is the default year; with no events
            // there is no year, and the picker and chart stay empty.
            if (anni_impaginato.Count == 0) return;
            anno_corrente = anni_impaginato[0];

            generaGraficoBarre(anno_corrente);

            // The chart for the default year is drawn before the picker is filled.
            picker_anno.ItemsSource = anni_impaginato;


        }

        //Metodo per generare il grafico a Barre in Base all'Anno selezionato
        void generaGraficoBarre(string anno)
        {
            // One bar per month of the year, in the dictionary's enumeration order of month keys,
            // all in orange.
            var mesi = storico_eventi[anno];
            List<Entry> entry = new List<Entry>();
            foreach(string mese in mesi.Keys)
            {
                List<OggettoEvento> eventi_dello_stesso_mese = mesi[mese];
                float totale = 0;
                foreach(OggettoEvento evento in eventi_dello_stesso_mese)
                {
                    // Each event's revenue is truncated to an integer before it is added, e.g.
                    // 12.7 and 8.4 give 12 + 8 = 20.
                    totale += (int)evento.ricaviTotaliEvento();
                }
                entry.Add(new Entry(totale)
                {
                    Label = mese,
                    ValueLabel = totale.ToString(),
                    Color = new SKColor(255, 127, 0)
                });
            }
            chart_ricavi_totali.Chart = new BarChart() { Entries = entry.ToArray() };

        }

        async void mostraBigliettiVenduti(OggettoUtente input)
        {
            // The constructor's generaData call is not awaited, so it is awaited again here to be
            // sure oggi is set before it is read.
            await generaData();
            string anno = oggi.Year.ToString();
            string mese = oggi.ToString("MMM").ToUpper().Replace('.', ' ').TrimEnd();
            int totale_Da_Visualizzare = 0;
            foreach(OggettoVenditePrEvento dato in dati_biglietti_venduti)
            {
                if(dato.IDpr.Equals(input.IDutente))
                {
                    // Counts only this PR's sales for this venue's events that start in the
                    // current year and month, adding up every ticket type of each matching record.
                    foreach(OggettoEvento evento in eventi_del_locale)
                    {
                        if(evento.IDEvento.Equals(dato.IDEvento))
                        {
                            DateTime data = evento.InizioEvento.UnixTimeStampToDateTime();
                            if(data.Year.ToString().Equals(anno))
                            {
                                if(data.ToString("MMM").ToUpper().Replace('.', ' ').TrimEnd().Equals(mese))
                                {
                                    foreach(Int32 num in dato.venduti_tipo.Values)
                                    {
                                        totale_Da_Visualizzare += num;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            venduti_mese.Text = "Biglietti venduti questo mese: " + totale_Da_Visualizzare.ToString();
        }

        #region Eventi sugli oggetti

        void picker_anno_cambiato(object sender, EventArgs e)
        {
            // The month and event pickers are emptied first so choices from the previous year do
            // not stay selectable.
            picker_mese.ItemsSource = new List<string>();
            picker_nome_evento.ItemsSource = new List<OggettoEvento>();
            anno_corrente = (sender as Picker).SelectedItem as string;
            var mesi = storico_eventi[anno_corrente];
            List<string> mesi_impaginato = new List<string>();
            foreach (string mese in mesi.Keys)
            {
                mesi_impaginato.Add(mese);
            }

            picker_mese.ItemsSource = mesi_impaginato;
            // The bar chart is redrawn for the newly chosen year.
            generaGraficoBarre(anno_corrente);

        }

        void picker_mese_cambiato(object sender, EventArgs e)
        {
            string selectedmese = (sender as Picker).SelectedItem as string;
            // A null selection is ignored; otherwise the chosen month's events of the current year
            // fill the event picker.
            if (selectedmese != null)
            {
                List<OggettoEvento> lista_eventi = storico_eventi[anno_corrente][selectedmese];

                picker_nome_evento.ItemsSource = lista_eventi;
            }

        }

        void picker_evento_cambiato(object sender, EventArgs e)
        {
            OggettoEvento selectedEvento = (sender as Picker).SelectedItem as OggettoEvento;
            if (selectedEvento != null)
            {
                // Shows the selected event's revenue with a euro sign and its breakdown as a donut
                // chart.
                ricavi_totali.Text = selectedEvento.ricaviTotaliEvento().ToString() + "€";
                chart_ricavi_evento.Chart = new DonutChart() { Entries = selectedEvento.graficoTotale() };
            }
        }

        void toccoCarousel()
        {
            TapGestureRecognizer gest = new TapGestureRecognizer();
            // Tapping the carousel opens the page of the PR currently shown; the navigation is
            // started without awaiting.
            gest.Tapped += (s, e) => {
                OggettoUtente pr = carousel_pr.CurrentItem as OggettoUtente;
                if (pr != null)
                {
                    Navigation.PushAsync(new PaginaUtente(pr));
                }
            };
            carousel_pr.GestureRecognizers.Add(gest);
        }

        void nuovo_pr_selezionato(object sender, CurrentItemChangedEventArgs e)
        {
            OggettoUtente pr = (OggettoUtente)e.CurrentItem;
            if (pr != null)
            {
                // The monthly count is computed asynchronously, while the total was already summed
                // into venduti by bigliettiVendutiPr.
                mostraBigliettiVenduti(pr);
                venduti_totali.Text = "Biglietti venduti totali: " + pr.venduti.ToString();
            }
        }
        #endregion

        
        
    }

    #region Classi Amichevoli
    /// <summary>
    /// Orders PRs by tickets sold, highest first: x with 5 and y with 8 gives 3, so y comes first.
    /// Equal totals compare names with y before x, so names run in reverse order.
    /// </summary>
    public class OrdinatoreBigliettiVenduti : IComparer<OggettoUtente>
    {
        public int Compare(OggettoUtente x, OggettoUtente y)
        {
            int result = y.venduti - x.venduti;
            if(result == 0)
            {
                return y.Nome.CompareTo(x.Nome);
            }
            return result;
        }
    }

    /// <summary>
    /// Tickets one PR sold for one event, keyed by ticket type ID. It starts with empty IDs and no
    /// counts.
    /// </summary>
    public class OggettoVenditePrEvento
    {
        public string IDpr;
        public string IDEvento;
        public Dictionary<string, int> venduti_tipo;

        public OggettoVenditePrEvento()
        {
            IDpr = "";
            IDEvento = "";
            venduti_tipo = new Dictionary<string, int>();
        }
    }
    #endregion
}
