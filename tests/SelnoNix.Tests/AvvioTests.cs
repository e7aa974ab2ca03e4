using Android.Graphics;
using SelnoNix.Utility;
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

        [Fact]
        public void ICorniciSonoDisegnateDaiRendererRegistrati()
        {
            using (var telefono = new Telefono())
            {
                telefono.Avvia();
                var tela = new Canvas(300, 100);
                ((FrameRenderer)Platform.CreateRendererFor(new MyFrame())).Draw(tela);
                Assert.Equal(3, tela.Draws.Count);
                Assert.Equal("[0, 0, 300, 100]", tela.Draws[0].Rect.ToString());
                Assert.Equal(10, tela.Draws[0].Rx);
                float margine = MyFrame.myFrameWidth + 3;
                Assert.Equal($"[{margine}, {margine}, {300 - margine}, {100 - margine}]", tela.Draws[1].Rect.ToString());
                Assert.Equal(MyFrame.myCornerRadius, tela.Draws[1].Rx);
                Assert.Equal(MyFrame.myFrameWidth + 2f, tela.Draws[1].StrokeWidth);
                Assert.Equal(MyFrame.myFrameColor.ToAndroid().ToString(), tela.Draws[1].Color.ToString());
                Assert.Equal(MyFrame.myFrameWidth, tela.Draws[2].StrokeWidth);

                var giallo = new Canvas(300, 100);
                ((FrameRenderer)Platform.CreateRendererFor(new Frame_AvvertenzaGiallo())).Draw(giallo);
                Assert.Contains(giallo.Draws, d => d.Color.ToString() == "#FFCCCC00" && d.Rx == Frame_AvvertenzaGiallo.myCornerRadius);
            }
        }
    }
}
