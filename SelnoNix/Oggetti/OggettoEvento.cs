/*
 * Adds display data to the JSON event fields: colours, font, distance and venue name. It also
 * derives values from the base fields: a participant total, DateTime views of the Unix start and
 * end times, and a "top" icon. Sorting puts events that have the icon before those without it, and
 * orders each group by start time. copia builds a fresh instance from the current values.
 */
using SelnoNix.Utility;
using System;
using Xamarin.Forms;

namespace SelnoNix.Oggetti
{
    public class OggettoEvento : OggettoEventoSuperClass, IComparable
    {

        /// <summary>
        /// The base constructor sets EventoTop to "No", so a new event has no top icon. The
        /// counters are zeroed so that PartecipantiTot starts at 0.
        /// </summary>
        public OggettoEvento() : base()
        {
            IDEvento = "";
            Genere = "";
            nLista = 0;
            nPrevendita = 0;
            nTavoliPrenotati = 0;
            nTavoli = 0;
            nPartecipanti = 0;
        }
        public string Distanza { get; set; }
        public string IDEvento { get; set; }
        public Color colorePrimario { get; set; }
        public Color coloreScuro { get; set; }
        public string Font { get; set; }
        public string FontSize { get; set; }
        /// <summary>
        /// Adds hangover, presale, guest-list and booked-table counts, leaving out nPartecipanti
        /// and nTavoli. For example, 3 + 5 + 10 + 2 gives 20.
        /// </summary>
        public int PartecipantiTot
        {
            get
            {
                return nHangover + nPrevendita + nLista + nTavoliPrenotati;
            }
        }         
        /// <summary>
        /// Converts again on every read, so changing InizioEvento is reflected at once.
        /// </summary>
        public DateTime DataInizioEvento
        {
            get
            {
                return DateTimeConverter.UnixTimeStampToDateTime(InizioEvento);
            }

        }
        public DateTime DataFineEvento
        {
            get
            {
                return DateTimeConverter.UnixTimeStampToDateTime(FineEvento);
            }

        }

        public string iconaTop
        {
            get
            {
                return calcolaIconaTop(EventoTop);
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive values "Nazionale" or "Regionale" yield the icon file
        /// name. Any other value, including the default "No", yields null. A null EventoTop throws.
        /// </summary>
        public static string calcolaIconaTop(string EventoTop) {
            if (EventoTop.Equals("Nazionale") || EventoTop.Equals("Regionale"))
            {
                return "TOP_white.png";
            }
            return null;
        }
        public string NomeLocale { get; set; }

        /// <summary>
        /// The cast throws if obj is not an OggettoEvento. Events with a top icon come first. For
        /// example, a top event on Saturday sorts before a non-top event on Friday. When both
        /// events have the icon or neither does, the earlier start comes first.
        /// </summary>
        public int CompareTo(object obj)
        {
            OggettoEvento ev = (OggettoEvento)obj;
            if (iconaTop != null && ev.iconaTop == null) return -1;
            else if (iconaTop == null && ev.iconaTop != null) return 1;
            else if (iconaTop != null && ev.iconaTop != null)
            {
                return DataInizioEvento.CompareTo(ev.DataInizioEvento);
            }
            else
            {
                return DataInizioEvento.CompareTo(ev.DataInizioEvento);
            }
        }
        /// <summary>
        /// Field-by-field copy of every field but Distanza, which the copy leaves null.
        /// </summary>
        public OggettoEvento copia()
        {
            return new OggettoEvento()
            {
                Artista = Artista,
                colorePrimario = colorePrimario,
                coloreScuro = coloreScuro,
                Descrizione = Descrizione,
                DescrizioneTavolo = DescrizioneTavolo,
                Descrizione_restrizioni = Descrizione_restrizioni,
                Eta = Eta,
                EventoTop = EventoTop,
                FineEvento = FineEvento,
                Font = Font,
                FontSize = FontSize,
                Genere = Genere,
                IDEvento = IDEvento,
                ImmagineCopertina = ImmagineCopertina,
                InizioEvento = InizioEvento,
                Locale = Locale,
                nHangover = nHangover,
                nLista = nLista,
                NomeEvento = NomeEvento,
                NomeLocale = NomeLocale,
                nPartecipanti = nPartecipanti,
                nPrevendita = nPrevendita,
                nTavoli = nTavoli,
                nTavoliPrenotati = nTavoliPrenotati,
                NumeroPrevendite = NumeroPrevendite,
                NumeroTavoli = NumeroTavoli,
                PagamentoLocale = PagamentoLocale,
                Prezzo = Prezzo,
                PrezzoTavolo = PrezzoTavolo,
                Restrizioni = Restrizioni,
                Saldato = Saldato,
                Tipo = Tipo
            };
        }
    }
}
