/*
 * Builds the root navigation: a NavigationPage around MainPage, with its bar colored from the
 * ArancioHangover resource and white text. InfoLista pairs a key and a parameter text with a font
 * color.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Login;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace SelnoNix
{
    public partial class App : Application
    {
		public App ()
		{
			// This loads the XAML resources, so it must run before the Resources lookup below,
			// which throws if the key is missing.
			InitializeComponent();

            MainPage = new NavigationPage (new MainPage())
            {
                BarBackgroundColor = (Color)Resources["ArancioHangover"],
                BarTextColor = Color.White
            }; 


        }

		protected override void OnStart ()
		{
		}

		protected override void OnSleep ()
		{
		}

		protected override void OnResume ()
		{
		}
	}

    public class InfoLista
    {
        public string Chiave { get; set; }
        public string Parametro { get; set; }
        public Color ColoreFont { get; set; }
    }
}
