/*
 * Shows a view_utente as a list cell and keeps its nome and cognome labels in public fields so
 * callers can set them directly.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.celle
{
    public class cella_Utente : ViewCell
    {
        public Label nome_lbl;
		public Label cognome_lbl;
		
        public cella_Utente()
        {
			View = new view_utente();
			nome_lbl = ((view_utente)View).nome;
			cognome_lbl = ((view_utente)View).cognome;
        }
    }
}
