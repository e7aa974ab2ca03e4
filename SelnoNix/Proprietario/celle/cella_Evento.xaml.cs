/*
 * List cell whose whole content is a new view_evento.
 */
using SelnoNix.Proprietario.celle;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SelnoNix.Proprietario.celle
{
    public partial class cella_Evento : ViewCell
    {
        public cella_Evento()
        {
            View = new view_evento();
        }
    }
}
