/*
 * Shows the profile picture, full name and city of either a registered user or a collaborator,
 * depending on which constructor is called; both constructors fill the same XAML elements after
 * InitializeComponent.
 */
using SelnoNix.Oggetti;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.Eventi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaUtente : ContentPage
    {
        ///Classe per la visualizzazione delle informazioni di un utente registrato
        OggettoUtente UtenteCorrente;
        /// <summary>
        /// Only one of UtenteCorrente and CollaboratoreCorrente is set, depending on the
        /// constructor used, and the other stays null.
        /// </summary>
        OggettoCollaboratore CollaboratoreCorrente;
        public PaginaUtente(OggettoUtente utente)
        {
            UtenteCorrente = utente;
            Title = utente.NomeCompleto;
            InitializeComponent();
            ImmagineProfilo.Source = UtenteCorrente.ImmagineProfilo;
            NomeUtente.Text = UtenteCorrente.NomeCompleto;
            CittaUtente.Text = UtenteCorrente.Citta;
        }
        public PaginaUtente(OggettoCollaboratore input)
        {
            CollaboratoreCorrente = input;
            Title = CollaboratoreCorrente.NomeCompleto;
            InitializeComponent();
            ImmagineProfilo.Source = CollaboratoreCorrente.ImmagineProfilo;
            NomeUtente.Text = CollaboratoreCorrente.NomeCompleto;
            CittaUtente.Text = "";
        }
    }
}
