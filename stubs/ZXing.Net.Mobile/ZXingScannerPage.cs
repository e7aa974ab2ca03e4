// Stand-in for ZXing.Net.Mobile.Forms (ZXingScannerPage): the camera is the device's, which hands the page the text it sees through CodeSeen.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        bool analisiSospesa;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public void PauseAnalysis()
        {
            analisiSospesa = true;
        }

        // Called by the device stand-in with the text of the code in front of the camera.
        public void CodeSeen(string text)
        {
            if (IsScanning && !analisiSospesa)
            {
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            analisiSospesa = false;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
