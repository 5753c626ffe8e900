// Stand-in for ZXing.Net.Mobile.Forms.ZXingScannerPage (2.x shape: OnScanResult, IsScanning),
// written from Smartscan's callers. The camera is the device: its `scan text` command sends the
// MessagingCenter message "Device.Scan" (sender type object, argument the text). While the page is
// on screen in front and IsScanning, it raises OnScanResult with a QR_CODE ZXing.Result of that text.
// Putting the page on screen (attaching it) starts scanning; taking it off stops it.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        const string ScanMessage = "Device.Scan";

        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerPage), false);

        public static readonly BindableProperty DefaultOverlayTopTextProperty =
            BindableProperty.Create(nameof(DefaultOverlayTopText), typeof(string), typeof(ZXingScannerPage), string.Empty);

        public static readonly BindableProperty DefaultOverlayBottomTextProperty =
            BindableProperty.Create(nameof(DefaultOverlayBottomText), typeof(string), typeof(ZXingScannerPage), string.Empty);

        public static readonly BindableProperty DefaultOverlayShowFlashButtonProperty =
            BindableProperty.Create(nameof(DefaultOverlayShowFlashButton), typeof(bool), typeof(ZXingScannerPage), false);

        readonly MobileBarcodeScanningOptions options;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            this.options = options ?? new MobileBarcodeScanningOptions();

            if (customOverlay == null)
            {
                var overlay = new ZXingDefaultOverlay();
                overlay.SetBinding(ZXingDefaultOverlay.TopTextProperty, new Binding(nameof(DefaultOverlayTopText), source: this));
                overlay.SetBinding(ZXingDefaultOverlay.BottomTextProperty, new Binding(nameof(DefaultOverlayBottomText), source: this));
                overlay.SetBinding(ZXingDefaultOverlay.ShowFlashButtonProperty, new Binding(nameof(DefaultOverlayShowFlashButton), source: this));
                customOverlay = overlay;
            }
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public string DefaultOverlayTopText
        {
            get => (string)GetValue(DefaultOverlayTopTextProperty);
            set => SetValue(DefaultOverlayTopTextProperty, value);
        }

        public string DefaultOverlayBottomText
        {
            get => (string)GetValue(DefaultOverlayBottomTextProperty);
            set => SetValue(DefaultOverlayBottomTextProperty, value);
        }

        public bool DefaultOverlayShowFlashButton
        {
            get => (bool)GetValue(DefaultOverlayShowFlashButtonProperty);
            set => SetValue(DefaultOverlayShowFlashButtonProperty, value);
        }

        /// <summary>The device's camera has nothing to focus: codes are given to it as text.</summary>
        public void AutoFocus()
        {
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            MessagingCenter.Unsubscribe<object, string>(this, ScanMessage);
            if (Parent != null)
            {
                MessagingCenter.Subscribe<object, string>(this, ScanMessage, (sender, text) => OnScanned(text));
                IsScanning = true;
            }
            else
            {
                IsScanning = false;
            }
        }

        void OnScanned(string text)
        {
            if (!IsScanning || !IsInFront())
            {
                return;
            }
            if (options.PossibleFormats != null && options.PossibleFormats.Count > 0
                && !options.PossibleFormats.Contains(BarcodeFormat.QR_CODE))
            {
                return;
            }
            OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
        }

        /// <summary>
        /// Whether this is the page shown (Plugins.Screen.CurrentPage). With no application, any
        /// attached page is.
        /// </summary>
        bool IsInFront() => Application.Current?.MainPage == null || Plugins.Screen.CurrentPage() == this;
    }
}
