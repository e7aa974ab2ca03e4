/*
 * List cell that shows a fresh view_locale as its entire content.
 */
using SelnoNix.Proprietario.celle;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SelnoNix.Proprietario.celle
{
    public partial class cella_Locale : ViewCell
    {
        public cella_Locale()
        {
            View = new view_locale();
        }            
  
    }
}
