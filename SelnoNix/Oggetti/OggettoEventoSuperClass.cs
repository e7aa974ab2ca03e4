/*
 * Carries the event fields mapped from JSON keys: text, prices, ticket and table counts,
 * restriction flags, and start and end times as Unix timestamps. It also defines event identity.
 * Two events are equal when Locale, NomeEvento and InizioEvento match, and the hash is built from
 * the same three fields. The second constructor copies an OggettoEvento's serialized fields into a
 * new instance and drops its display-only properties. ToString gives the name and artist.
 */
using SelnoNix.Utility;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace SelnoNix.Oggetti
{
    public class OggettoEventoSuperClass
    {
        [JsonProperty("Artista")]
        public string Artista { get; set; }
        [JsonProperty("Descrizione")]
        public string Descrizione { get; set; }
        [JsonProperty("EventoTop")]
        public string EventoTop { get; set; }
        /// <summary>
        /// Unix timestamp. The subclass turns this and InizioEvento into DateTime through
        /// DateTimeConverter.
        /// </summary>
        [JsonProperty("FineEvento")]
        public long FineEvento { get; set; }
        [JsonProperty("Genere")]
        public string Genere { get; set; }
        [JsonProperty("ImmagineCopertina")]
        public string ImmagineCopertina { get; set; }
        [JsonProperty("InizioEvento")]
        public long InizioEvento { get; set; }
        [JsonProperty("Locale")]
        public string Locale { get; set; }
        [JsonProperty("NomeEvento")]
        public string NomeEvento { get; set; }
        [JsonProperty("NumeroPrevendite")]
        public int NumeroPrevendite { get; set; }
        [JsonProperty("NumeroTavoli")]
        public int NumeroTavoli { get; set; }
        [JsonProperty("PagamentoLocale")]
        public bool PagamentoLocale { get; set; }
        [JsonProperty("DescrizioneTavolo")]
        public string DescrizioneTavolo { get; set; }
        [JsonProperty("Prezzo")]
        public double Prezzo { get; set; }
        [JsonProperty("PrezzoTavolo")]
        public double PrezzoTavolo { get; set; }
        [JsonProperty("Saldato")]
        public bool Saldato { get; set; }
        [JsonProperty("Tipo")]
        public string Tipo { get; set; }
        [JsonProperty("Restrizioni")]
        public bool Restrizioni { get; set; }
        [JsonProperty("Eta")]
        public int Eta { get; set; }
        /// <summary>
        /// The JSON key "DescrizioneRestrizioni" maps onto this differently spelled property.
        /// </summary>
        [JsonProperty("DescrizioneRestrizioni")]
        public string Descrizione_restrizioni { get; set; }
        [JsonProperty("nPartecipanti")]
        public int nPartecipanti { get; set; }
        [JsonProperty("nLista")]
        public int nLista { get; set; }
        [JsonProperty("nPrevendita")]
        public int nPrevendita { get; set; }
        [JsonProperty("nHangover")]
        public int nHangover { get; set; }
        [JsonProperty("nTavoli")]
        public int nTavoli { get; set; }
        [JsonProperty("nTavoliPrenotati")]
        public int nTavoliPrenotati { get; set; }
        /// <summary>
        /// NomeEvento starts empty so that Equals and GetHashCode do not throw on a fresh instance.
        /// EventoTop starts at "No", which calcolaIconaTop maps to no icon. Locale, Genere, Tipo
        /// and the other fields keep their type defaults.
        /// </summary>
        public OggettoEventoSuperClass()
        {
            NomeEvento = "";
            Saldato = false;
            Artista = "";
            Descrizione = "";
            EventoTop = "No";
        }
        /// <summary>
        /// Copies each of the JSON-mapped fields from evento, one by one. Display-only subclass
        /// properties such as colours and distance are not carried over. A null evento throws.
        /// </summary>
        public OggettoEventoSuperClass(OggettoEvento evento)
        {
            Artista = evento.Artista;
            Descrizione = evento.Descrizione;
            DescrizioneTavolo = evento.DescrizioneTavolo;
            Descrizione_restrizioni = evento.Descrizione_restrizioni;
            Eta = evento.Eta;
            EventoTop = evento.EventoTop;
            FineEvento = evento.FineEvento;
            Genere = evento.Genere;
            ImmagineCopertina = evento.ImmagineCopertina;
            InizioEvento = evento.InizioEvento;
            Locale = evento.Locale;
            NomeEvento = evento.NomeEvento;
            NumeroPrevendite = evento.NumeroPrevendite;
            NumeroTavoli = evento.NumeroTavoli;
            nLista = evento.nLista;
            nPartecipanti = evento.nPartecipanti;
            nTavoli = evento.nTavoli;
            nHangover = evento.nHangover;
            nPrevendita = evento.nPrevendita;
            nTavoliPrenotati = evento.nTavoliPrenotati;
            PagamentoLocale = evento.PagamentoLocale;
            Prezzo = evento.Prezzo;
            PrezzoTavolo = evento.PrezzoTavolo;
            Restrizioni = evento.Restrizioni;
            Saldato = evento.Saldato;
            Tipo = evento.Tipo;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // An OggettoEvento passes this check too. A subclass instance can therefore equal a
            // base instance with the same key.
            if (obj is OggettoEventoSuperClass)
            {
                OggettoEventoSuperClass evento = obj as OggettoEventoSuperClass;
                // Locale has no default, so an instance whose Locale was never set matches only
                // another without one.
                if (String.Equals(Locale, evento.Locale))
                {
                    // The string comparison is ordinal and case-sensitive, and it throws if this
                    // instance's NomeEvento is null.
                    if (NomeEvento.Equals(evento.NomeEvento) && InizioEvento == evento.InizioEvento)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Built from the same three fields as Equals, so equal events hash alike. The sum can
            // wrap on overflow, which is harmless for a hash. Throws if NomeEvento is null; a null
            // Locale counts as 0.
            return (Locale?.GetHashCode() ?? 0) + NomeEvento.GetHashCode() + (InizioEvento.GetHashCode());
        }

        /// <summary>
        /// For example, NomeEvento "Festa" and Artista "DJ" give "Festa - DJ".
        /// </summary>
        public override string ToString()
        {
            return NomeEvento + " - " + Artista;

        }

    }
}
