/*
 * Confirmation popup that shows a message; its button closes the popup, shows a loading popup,
 * replaces the app's main page with a MasterDetailMenu, and then removes the loading popup.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using SelnoNix.Proprietario.Menu;
using SelnoNix.Proprietario.Locali;

namespace SelnoNix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Success_EventoCreato : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// When true, the button also sets the menu's Detail to a LocaliView instead of leaving the
        /// menu's own default.
        /// </summary>
        bool ToLocali = false;
        public Success_EventoCreato()
        {
            InitializeComponent();
        }

        public Success_EventoCreato(string messaggio, bool toLoc)
        {
            InitializeComponent();
            msg_lbl.Text = messaggio;
            this.ToLocali = toLoc;
        }


        /// <summary>
        /// This popup is popped first so that the loading popup is on top, and the last
        /// PopPopupAsync removes it after MainPage has been replaced.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
            await Navigation.PushPopupAsync(new Loading_indicator());

            if(ToLocali) //creato locale
            {
                Application.Current.MainPage = new NavigationPage(new MasterDetailMenu(MasterDetailMenu.Proprietario)
                { Detail = new NavigationPage(new LocaliView(MasterDetailMenu.Proprietario, 1)) });
            }
            else //creato evento
            {
                Application.Current.MainPage = new NavigationPage(new MasterDetailMenu(MasterDetailMenu.Proprietario));
            }

            await Navigation.PopPopupAsync();
        }
    }
}
