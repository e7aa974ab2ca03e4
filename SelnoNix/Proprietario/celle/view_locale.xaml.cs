using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.celle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class view_locale : ContentView
    {
        /// <summary>
        /// Layout and bindings come entirely from the compiled XAML, and this class adds no state
        /// or handlers of its own.
        /// </summary>
        public view_locale()
        {
            InitializeComponent();
        }
    }
}
