/*
 * Venue fields mapped to JSON through Newtonsoft.Json, using the keys named in the JsonProperty
 * attributes. The parameterless constructor fills placeholder text and zero coordinates. The
 * second constructor copies the base fields out of an OggettoLocale, leaving its ID and colors
 * behind. Equality and hashing look only at owner, name and address, so records that differ
 * elsewhere still count as one venue in sets and dictionaries. ToString joins name and owner for
 * display.
 */
using System;
using Newtonsoft.Json;

namespace SelnoNix.Oggetti
{
    public class OggettoLocaleSuperClass
    {
        [JsonProperty("Nome")]
        public String Nome { get; set; }

        [JsonProperty("Abilitato")]
        public Boolean Abilitato { get; set; }

        [JsonProperty("Cap")]
        public String Cap { get; set; }

        [JsonProperty("Città")]
        public String Città { get; set; }

        [JsonProperty("Latitudine")]
        public Double Latitudine { get; set; }

        [JsonProperty("Longitudine")]
        public Double Longitudine { get; set; }

        [JsonProperty("ColoreFont")]
        public String ColoreFont { get; set; }

        [JsonProperty("ColorePagina")]
        public String ColorePagina { get; set; }

        [JsonProperty("Descrizione")]
        public String Descrizione { get; set; }

        [JsonProperty("EmailLocale")]
        public String EmailLocale { get; set; }

        [JsonProperty("Font")]
        public String Font { get; set; }

        [JsonProperty("ImmagineCopertina")]
        public String ImmagineCopertina { get; set; }

        [JsonProperty("Nascosto")]
        public Boolean Nascosto { get; set; }

        [JsonProperty("Proprietario")]
        public String Proprietario { get; set; }

        [JsonProperty("Regione")]
        public String Regione { get; set; }

        [JsonProperty("SitoWeb")]
        public String SitoWeb { get; set; }

        [JsonProperty("Telefono")]
        public String Telefono { get; set; }

        [JsonProperty("Indirizzo")]
        public String Indirizzo { get; set; }

        [JsonProperty("PaginaFacebook")]
        public String PaginaFacebook { get; set; }

        /// <summary>
        /// Cap, Font, Regione and Indirizzo stay null and Nascosto stays false. Proprietario is "",
        /// Nome is "Nuovo Locale" and Indirizzo is null for every fresh instance, so any two
        /// freshly built records compare equal under Equals.
        /// </summary>
        public OggettoLocaleSuperClass()
        {
            Nome = "Nuovo Locale";
            Descrizione = "Inserisci una descrizione del Locale";
            Abilitato = false;
            Città = "Citta";
            Latitudine = 0;
            Longitudine = 0;
            ColoreFont = "Bianco";
            ColorePagina = "Arancio";
            ImmagineCopertina = null;
            Proprietario = "";
            SitoWeb = "";
            Telefono = "";
            PaginaFacebook = "";
            EmailLocale = "";
        }

        //crea da
        public OggettoLocaleSuperClass(OggettoLocale locale)
        {
            
            // This constructor does not chain to the parameterless one, so no placeholder is
            // applied; every field comes from locale, and a null locale throws
            // NullReferenceException at this first read.
            Abilitato = locale.Abilitato;
            Cap = locale.Cap;
            Città = locale.Città;
            ColoreFont = locale.ColoreFont;
            ColorePagina = locale.ColorePagina;
            Descrizione = locale.Descrizione;
            EmailLocale = locale.EmailLocale;
            Font = locale.Font;
            ImmagineCopertina = locale.ImmagineCopertina;
            Indirizzo = locale.Indirizzo;
            Latitudine = locale.Latitudine;
            Longitudine = locale.Longitudine;
            Nascosto = locale.Nascosto;
            Nome = locale.Nome;
            PaginaFacebook = locale.PaginaFacebook;
            Proprietario = locale.Proprietario;
            Regione = locale.Regione;
            SitoWeb = locale.SitoWeb;
            Telefono = locale.Telefono;
        }

        /// <summary>
        /// Two venues are equal when owner, name and address all match, null fields included; a
        /// non-venue argument is never equal.
        /// </summary>
        public override bool  Equals(Object obj)
        {
            // The is test also rejects null, so the as cast below cannot yield null. An
            // OggettoLocale passes and is compared on base fields only, so two venues with
            // different IDlocale but the same three fields are equal.
            if (!(obj is OggettoLocaleSuperClass)) return false;
            OggettoLocaleSuperClass oggettoLocale = obj as OggettoLocaleSuperClass;
            // The static String.Equals compares ordinally and tolerates nulls: two nulls match,
            // while null against "" does not.
            if (String.Equals(Proprietario, oggettoLocale.Proprietario))
            {
                if (String.Equals(Nome, oggettoLocale.Nome ) && String.Equals(Indirizzo, oggettoLocale.Indirizzo))
                {
                    return true;
                    
                }else
                return false;
            }
            else

                return false;
        }

        /// <summary>
        /// Addition is order-free, so swapping the values of Nome and Proprietario gives the same
        /// hash; such records still differ under Equals, which is allowed. Overflow wraps silently
        /// in C#'s default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            // Combines exactly the fields that Equals compares, so equal venues hash alike; a null
            // field counts as 0.
            return (Proprietario?.GetHashCode() ?? 0) + (Nome?.GetHashCode() ?? 0) + (Indirizzo?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// Null parts concatenate as empty, so Nome "Bar" with a null Proprietario gives "Bar di ".
        /// </summary>
        public override string ToString()
        {
            return Nome + " di "+Proprietario;
        }

    }
}
