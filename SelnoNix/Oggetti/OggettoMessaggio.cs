/*
 * Chat messages and conversations read from JSON. A message's identity is its timestamp, sender
 * and text: both Equals overloads and GetHashCode use these three fields. CompareTo orders by Data
 * alone, so sorting a list puts messages in time order. OggettoConversazione groups messages under
 * one sender, and two conversations are equal when their Mittente matches.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Newtonsoft.Json;

namespace SelnoNix.Oggetti
{
    public class OggettoMessaggio : IComparable, IEquatable<OggettoMessaggio>
    {
        public String IDMessaggio { get; set; }

        [JsonProperty("Testo")]
        public String Testo { get; set; }

        [JsonProperty("Mittente")]
        public String Mittente { get; set; }

        [JsonProperty("Data")]
        public long Data { get; set; }

        [JsonProperty("Tipo")]
        public String Tipo { get; set; }

        [JsonProperty("IDEvento")]
        public String IDEvento { get; set; }

        [JsonProperty("IDLocale")]
        public String IDLocale { get; set; }

        [JsonProperty("indirizzo_contenuto")]
        public String indirizzo_contenuto { get; set; }

        [JsonProperty("Immagine")]
        public String Immagine { get; set; }

        [JsonProperty("venduto")]
        public Boolean venduto { get; set; }

        /// <summary>
        /// Read-only and true only when Tipo is exactly "Immagine", case-sensitive; a null Tipo
        /// throws NullReferenceException.
        /// </summary>
        [JsonProperty("isImmagine")]
        public Boolean isImmagine {
            get {
                if (Tipo.Equals("Immagine"))
                {
                    return true;
                }
                return false;
            }
        }



        public override string ToString()
        {
            return Mittente + " " + Tipo + " " + Testo;
        }

        public override bool Equals(object obj)
        {
            // A null argument passes the cast and returns false, but an argument of another type
            // throws InvalidCastException. A null Mittente or Testo on this instance throws.
            OggettoMessaggio messaggio = (OggettoMessaggio)obj;
            if (messaggio != null)
            {
                return this.Data.Equals(messaggio.Data) && this.Mittente.Equals(messaggio.Mittente) && this.Testo.Equals(messaggio.Testo);
            }else
            return false;
        }

        public override int GetHashCode()
        {
            return this.Data.GetHashCode() + Mittente.GetHashCode() + Testo.GetHashCode();
        }

        /// <summary>
        /// Example: Data 100 against 200 returns -1. Two messages with equal Data return 0 even
        /// when sender or text differ, so this order is coarser than Equals. A null argument throws
        /// when its Data is read.
        /// </summary>
        public int CompareTo(Object obj)
        {
            OggettoMessaggio messaggio = (OggettoMessaggio)obj;
            if (Data > messaggio.Data)
            {
                return 1;
            }
            else if (Data < messaggio.Data)
            {

                return -1;
            }
            else
            {

                return 0;
            }
        }

        /// <summary>
        /// Same three-field test as the object overload; generic collections such as List.Contains
        /// call this one.
        /// </summary>
        public Boolean Equals(OggettoMessaggio other)
        {
            if (other == null)
            {
                return false;
            }
            else
            {
                return this.Data.Equals(other.Data) && this.Mittente.Equals(other.Mittente) && this.Testo.Equals(other.Testo);
            }
        }
    }

    public class OggettoConversazione {
        [JsonProperty("Mittente")]
        public String Mittente { get; set; }

        [JsonProperty("conversazione")]
        public List<OggettoMessaggio> conversazione { get; set; }

        public String ImmagineProfilo { get; set; }
        public String NomeCompleto { get; set; }

        

        /// <summary>
        /// Starts with an empty list so messages can be appended without a null check.
        /// </summary>
        public OggettoConversazione()
        {
            conversazione = new List<OggettoMessaggio>();
        }
        /// <summary>
        /// A null argument throws at the Mittente read, and one of another type throws at the cast,
        /// instead of returning false.
        /// </summary>
        public override bool Equals(object obj)
        {
            OggettoConversazione conversazionePiena = (OggettoConversazione)obj;
            return Mittente.Equals(conversazionePiena.Mittente);
        }

        public override int GetHashCode()
        {
            return Mittente.GetHashCode();
        }
    }
    
}
