/*
 * User profile read from JSON whose identity rests on IDutente alone. Equals and GetHashCode
 * ignore every other field, so a reloaded profile with new counters still matches the old one in
 * sets. CompareTo orders users by first name, then surname. Token maps to the lowercase "token"
 * key and DataDiNascita to "Compleanno". venduti starts at 0.
 */
using System;
using Newtonsoft.Json;

namespace SelnoNix.Oggetti
{
    public class OggettoUtente : IComparable<OggettoUtente>
    {
        public string IDutente { get; set; }

        [JsonProperty("Nome")]
        public String Nome { get; set; }

        [JsonProperty("Cognome")]
        public String Cognome { get; set; }

        public String NomeCompleto {
            get {
                return Nome + " " + Cognome;
            }
        }

        [JsonProperty("Email")]
        public String Email { get; set; }

        [JsonProperty("ImmagineProfilo")]
        public String ImmagineProfilo { get; set; }

        [JsonProperty("Regione")]
        public String Regione { get; set; }

        [JsonProperty("Citta")]
        public String Citta { get; set; }

        [JsonProperty("Cellulare")]
        public String Cellulare { get; set; }

        [JsonProperty("token")]
        public String Token { get; set; }

        [JsonProperty("Sesso")]
        public String Sesso { get; set; }

        [JsonProperty("Compleanno")]
        public long DataDiNascita { get; set; }

        [JsonProperty("LikeTotali")]
        public int LikeTotali { get; set; }

        [JsonProperty("NuoviLike")]
        public int NuoviLike { get; set; }
  
        [JsonProperty("PuntiHangover")]
        public int PuntiHangover { get; set; }

        [JsonProperty("ConversioniRimaste")]
        public int ConversioniRimaste { get; set; }

        [JsonProperty("nAmici")]
        public int nAmici { get; set; }

        [JsonProperty("Privacy")]
        public Boolean Privacy { get; set; }

        [JsonProperty("isPR")]
        public Boolean isPR { get; set; }

        [JsonProperty("FBLiked")]
        public Boolean FBLiked { get; set; }

        [JsonProperty("FBShared")]
        public Boolean FBShared { get; set; }

        public int venduti { get; set; }

        public OggettoUtente()
        {
            venduti = 0;
        }

        public override string ToString()
        {
            return IDutente + " " + Nome;
        }
        public override Boolean Equals(Object obj) {
            // The type test also rejects null; a null IDutente on this instance throws at the
            // comparison below.
            if (!(obj is OggettoUtente))
            {
                return false;
            }
            OggettoUtente utente = obj as OggettoUtente;
            return IDutente.Equals(utente.IDutente);
        }

        public override int GetHashCode()
        {
            return IDutente.GetHashCode();
        }

        /// <summary>
        /// Example: "Anna Rossi" against "Anna Bianchi" ties on Nome, so Cognome decides and
        /// returns a positive value. A null other returns 0, ranking it equal rather than first.
        /// String.CompareTo is culture-sensitive, and a null Nome or Cognome on this instance
        /// throws.
        /// </summary>
        public int CompareTo(OggettoUtente other)
        {
           
            int res = 0;
            if (other == null) {
                return res;
            }
            res = Nome.CompareTo(other.Nome);
            if (res == 0)
            {
                res = Cognome.CompareTo(other.Cognome);
            }
            return res;
        }
    }
}
