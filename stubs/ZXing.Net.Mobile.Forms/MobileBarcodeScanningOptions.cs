// Stand-in for ZXing.Mobile.MobileBarcodeScanningOptions (ZXing.Net.Mobile), written from
// Smartscan's callers. The scanner page honours PossibleFormats; the rest is camera tuning.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? AutoRotate { get; set; }
        /// <summary>The formats decoded; empty means all.</summary>
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        public bool UseNativeScanning { get; set; }
    }
}
