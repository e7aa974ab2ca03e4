/*
 * Reusable Xamarin.Forms view that loads its XAML layout, then gives two of its frames the same
 * translucent black background.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.celle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class view_evento : ContentView
    {
        public Color alph = new Color(0, 0, 0, 0.35);

        public view_evento()
        {
            InitializeComponent();
            // This runs after InitializeComponent, because that call creates frame_data and
            // frame_nome; before it they are null.
            frame_data.BackgroundColor = alph;
            frame_nome.BackgroundColor = alph;
        }
    }
}
