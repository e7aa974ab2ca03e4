/*
 * Holds one receipt row as display strings: a label, a count, an amount and a rate.
 */
using Xamarin.Forms;
namespace SelnoNix.Ricevuta
{
    public class InfoRicevuta
	{
	    public InfoRicevuta(){}
        public string Chiave { get; set; }
		public string Numero { get; set; }
        public string Valore { get; set; }
		public string Tasso { get; set; }
	}
}
