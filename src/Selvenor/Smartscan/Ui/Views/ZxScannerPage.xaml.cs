/*
 * Shows a ZXing camera page that looks only for QR codes, with native scanning and auto-rotate
 * off, and raises TextScanned with each decoded text. The same top and bottom overlay text is set
 * both on a custom overlay and on the page's default overlay properties.
 */
namespace Selvenor.Smartscan.Ui.Views {
    using System;
    using System.Collections.Generic;
    using Selvenor.Smartscan.Ui.Converters;
    using Xamarin.Forms;
    using ZXing;
    using ZXing.Mobile;
    using ZXing.Net.Mobile.Forms;
    
    
    public partial class ZxScannerPage : ZXingScannerPage {
        
        private const string OverlayTopText = "Hold camera up to barcode";
        
        private const string OverlayBottomText = "Camera will automatically scan barcode\r\n\r\nPress the 'Back' button to Cancel";
        
        public event EventHandler<TextScannedEventArgs> TextScanned;
        
        /// <summary>
        /// Static helpers build the base arguments because a constructor initializer cannot use
        /// instance members.
        /// </summary>
        public ZxScannerPage() : base(ScannerOptions(), CustomOverlay()) {
            this.DefaultOverlayTopText = OverlayTopText;
            this.DefaultOverlayBottomText = OverlayBottomText;
            this.DefaultOverlayShowFlashButton = false;
            this.InitializeComponent();
            this.AutoFocus();
        }
        
        public ZxScannerPage(object viewModel) : this() {
            this.BindingContext = viewModel;
        }
        
        private static MobileBarcodeScanningOptions ScannerOptions() {
            return new MobileBarcodeScanningOptions {
                AutoRotate = false,
                PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE },
                UseNativeScanning = false
            };
        }
        
        private static View CustomOverlay() {
            return new ZXingDefaultOverlay {
                TopText = OverlayTopText,
                BottomText = OverlayBottomText,
                ShowFlashButton = false
            };
        }
        
        private void OnScanPageScanResult(Result result) {
            // Drops results that arrive while scanning is paused for an earlier result still being
            // dispatched.
            if (!this.IsScanning) {
                return;
            }
            this.IsScanning = false;
            // Subscribers run on the UI thread, and scanning resumes only after all of them have
            // returned.
            Device.BeginInvokeOnMainThread(() => {
                // Copying the delegate to a local keeps an unsubscribe between the null check and
                // the call from nulling it.
                var handler = this.TextScanned;
                if (handler != null) {
                    handler(this, new TextScannedEventArgs(result.Text));
                }
                this.IsScanning = true;
            });
        }
    }
}
