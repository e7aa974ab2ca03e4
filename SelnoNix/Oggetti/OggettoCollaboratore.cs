/*
 * Holds a collaborator read from JSON. Equality and hashing depend only on ID, while sorting
 * orders by Nome and then by Cognome.
 */
using Newtonsoft.Json;
using System;

namespace SelnoNix.Oggetti
{
    public class OggettoCollaboratore: IComparable<OggettoCollaboratore>
    {
        [JsonProperty("Nome")]
        public string Nome { get; set; }
        [JsonProperty("Cognome")]
        public string Cognome { get; set; }
        [JsonProperty("ImmagineProfilo")]
        public string ImmagineProfilo { get; set; }

        /// <summary>
        /// Joins the two names with a single space, so an empty Cognome leaves a trailing space, as
        /// in "Anna ".
        /// </summary>
        public string NomeCompleto
        {
            get
            {
                return Nome + " " + Cognome;
            }
        }
        [JsonProperty("ID")]
        public string ID { get; set; } //id dell' utente
        /// <summary>
        /// The names start empty so that CompareTo and NomeCompleto work on a fresh instance. ID
        /// stays null until it is set, and Equals and GetHashCode need it.
        /// </summary>
        public OggettoCollaboratore()
        {
            Nome = "";
            Cognome = "";
        }
        public override bool Equals(object obj)
        {
            if (!(obj is OggettoCollaboratore))
            {
                return false;
            }
            OggettoCollaboratore collaboratore = obj as OggettoCollaboratore;
            return ID.Equals(collaboratore.ID);
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        /// <summary>
        /// A null other compares as equal (0). Because ordering uses names and equality uses ID,
        /// two different people both named "Anna Rossi" sort as equal. For "Anna Rossi" against
        /// "Anna Bianchi", Nome ties and Cognome decides, so Bianchi comes first.
        /// </summary>
        public int CompareTo(OggettoCollaboratore other)
        {
            int res = 0;
            if (other == null)
            {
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
