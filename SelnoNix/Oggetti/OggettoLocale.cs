/*
 * Venue record that adds an ID and display values to the base fields. The two colors start as red
 * and dark orange and are only replaced when generaColoriLocale runs. The status label and status
 * color are derived from Abilitato on every read. Font name and size are fetched from
 * Utility.SetterColori on each access. copia builds a field-by-field duplicate.
 */
using System;
namespace SelnoNix.Oggetti
{
    public class OggettoLocale : OggettoLocaleSuperClass
    {
        public String IDlocale { get; set; }
        public Xamarin.Forms.Color colore_primario { get; set; } = Xamarin.Forms.Color.Red;
        public Xamarin.Forms.Color colore_secondario { get; set; }= Xamarin.Forms.Color.DarkOrange;
        public OggettoLocale() : base()
        {
          
        }

        /// <summary>
        /// Passes this venue to SetterColori and stores the results, since the colors are kept in
        /// properties rather than recomputed on read. Call it again after changing the venue so the
        /// colors follow.
        /// </summary>
        public void generaColoriLocale()
        {
            colore_primario = Utility.SetterColori.ColorePrimario(this);
            colore_secondario = Utility.SetterColori.ColoreScuro(this);
        }

        /// <summary>
        /// Example: Nome "Bar Roma" with Abilitato false reads "Bar Roma (Bloccato)"; a null Nome
        /// leaves just " (Bloccato)".
        /// </summary>
        public string stringa_abilitato {
            get {
                string stato = "";
                if (Abilitato) {
                    stato = "Abilitato";
                } else {
                    stato = "Bloccato";
                }

                return String.Format("{0} ({1})", Nome, stato);
            }
        }

        /// <summary>
        /// Green when enabled, otherwise a red built from RGB 225, 0, 0.
        /// </summary>
        public Xamarin.Forms.Color colore_stato {
            get {
                if (Abilitato) {
                    return Xamarin.Forms.Color.Green;
                }
                return Xamarin.Forms.Color.FromRgb(225, 0, 0);
            }
        }

        public String GetFont {
            get {
                return Utility.SetterColori.FontSetter(this);
            }
        }

        public int GetFontSize {
            get {
                return Utility.SetterColori.GrandezzaFont(this);
            }
        }

        /// <summary>
        /// The base constructor first writes its placeholders, then the initializer overwrites
        /// every base property plus IDlocale. colore_primario and colore_secondario are not copied,
        /// so the copy shows red and dark orange until generaColoriLocale is called on it.
        /// </summary>
        public OggettoLocale copia()
        {
            return new OggettoLocale
            {
                Abilitato = Abilitato,
                Cap = Cap,
                Città = Città,
                ColoreFont = ColoreFont,
                ColorePagina = ColorePagina,
                Descrizione = Descrizione,
                EmailLocale = EmailLocale,
                Font = Font,
                IDlocale = IDlocale,
                ImmagineCopertina = ImmagineCopertina,
                Indirizzo = Indirizzo,
                Latitudine = Latitudine,
                Longitudine = Longitudine,
                Nascosto = Nascosto,
                Nome = Nome,
                PaginaFacebook = PaginaFacebook,
                Proprietario = Proprietario,
                Regione = Regione,
                SitoWeb = SitoWeb,
                Telefono = Telefono
            };
        }
    }
}
