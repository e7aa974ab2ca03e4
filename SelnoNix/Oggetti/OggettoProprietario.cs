/*
 * Owner profile read from JSON by Newtonsoft.Json, with the lowercase cellulare bound to the
 * "Cellulare" key. New instances hold "Nome" and "Cognome" placeholders, so NomeCompleto reads
 * "Nome Cognome" until both are set.
 */
using System;
using Newtonsoft.Json;

namespace SelnoNix.Oggetti
{
    public class OggettoProprietario
    {
        [JsonProperty("Nome")]
        public String Nome { get; set; }

        [JsonProperty("Cognome")]
        public String Cognome { get; set; }

        public String NomeCompleto {
            get {
                return Nome + " " + Cognome;
            }
        }

        [JsonProperty("ImmagineProfilo")]
        public String ImmagineProfilo { get; set; }

        [JsonProperty("Cellulare")]
        public String cellulare { get; set; }

        public string ID { get; set; }

        public OggettoProprietario()
        {
            Nome = "Nome";
            Cognome = "Cognome";

        }

      
    }
}
