/*
 * Starts the app on a fresh Telefono with no seed and checks that the first page is the login
 * MainPage. Its screen text must list the email and password entries, a Login button, and the
 * new-account and forgotten-password buttons.
 */
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SelnoNix.Tests
{
    public class AvvioTests
    {
        [Fact]
        public void LaPartenzaMostraLaPaginaDiAccesso()
        {
            using (var telefono = new Telefono())
            {
                string schermo = telefono.Avvia();
                Assert.IsType<SelnoNix.Login.MainPage>(telefono.Pagina);
                Assert.Contains("email_field: Entry", schermo);
                Assert.Contains("password_field: Entry", schermo);
                Assert.Contains("btn_login: Button \"Login\"", schermo);
                Assert.Contains("new_account: Button", schermo);
                Assert.Contains("forgotten_password: Button", schermo);
            }
        }
    }
}
