// Stand-in for ZXing.Mobile (MobileBarcodeScanningOptions): the scanner settings the app gives.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
    }
}
