// Stand-in for Rb.Forms.Barcode (the Pcl view and the Droid renderer set-up), written from
// Smartscan's callers. The camera is the device: its `scan text` command sends the MessagingCenter
// message "Device.Scan" (sender type object, argument the text). A BarcodeScanner on the page in
// front, while Decoder is true, raises BarcodeDecoded with a QR code holding that text.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Rb.Forms.Barcode.Pcl
{
    public class Barcode
    {
        public enum BarcodeFormat
        {
            Aztec,
            Codabar,
            Code39,
            Code93,
            Code128,
            DataMatrix,
            Ean8,
            Ean13,
            Itf,
            Pdf417,
            QrCode,
            UpcA,
            UpcE
        }

        public Barcode(string result, BarcodeFormat format)
        {
            Result = result;
            Format = format;
        }

        public string Result { get; }
        internal BarcodeFormat Format { get; }
    }

    public class BarcodeEventArgs : EventArgs
    {
        public BarcodeEventArgs(Barcode barcode)
        {
            Barcode = barcode;
        }

        public Barcode Barcode { get; }
    }

    public class BarcodeScanner : View
    {
        internal const string ScanMessage = "Device.Scan";

        public static readonly BindableProperty TorchProperty = BindableProperty.Create(
            nameof(Torch), typeof(bool), typeof(BarcodeScanner), false,
            propertyChanged: (b, o, n) => Console.Out.WriteLine((bool)n ? "[torch on]" : "[torch off]"));

        public static readonly BindableProperty DecoderProperty = BindableProperty.Create(
            nameof(Decoder), typeof(bool), typeof(BarcodeScanner), true);

        public event EventHandler<BarcodeEventArgs> BarcodeDecoded;

        /// <summary>The camera's light.</summary>
        public bool Torch
        {
            get => (bool)GetValue(TorchProperty);
            set => SetValue(TorchProperty, value);
        }

        /// <summary>Whether codes the camera sees are decoded and reported.</summary>
        public bool Decoder
        {
            get => (bool)GetValue(DecoderProperty);
            set => SetValue(DecoderProperty, value);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            MessagingCenter.Unsubscribe<object, string>(this, ScanMessage);
            if (Parent != null)
            {
                MessagingCenter.Subscribe<object, string>(this, ScanMessage, (sender, text) => OnScanned(text));
            }
        }

        void OnScanned(string text)
        {
            if (!Decoder || !IsEnabled || !IsOnPageInFront())
            {
                return;
            }

            var barcode = new Barcode(text, Barcode.BarcodeFormat.QrCode);
            var wanted = Droid.BarcodeScannerRenderer.Current?.Barcodes;
            if (wanted != null && wanted.Count > 0 && !wanted.Contains(barcode.Format))
            {
                return;
            }
            BarcodeDecoded?.Invoke(this, new BarcodeEventArgs(barcode));
        }

        /// <summary>The camera sees for the page shown only; with no application, any page.</summary>
        bool IsOnPageInFront()
        {
            if (Application.Current == null)
            {
                return true;
            }
            Element element = this;
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }
            return element != null && element == Plugins.Screen.CurrentPage();
        }
    }
}

namespace Rb.Forms.Barcode.Droid
{
    using Rb.Forms.Barcode.Pcl;

    public class Configuration
    {
        /// <summary>The formats decoded; empty means all.</summary>
        public IList<Barcode.BarcodeFormat> Barcodes { get; } = new List<Barcode.BarcodeFormat>();
        public bool CompatibilityMode { get; set; }
        public uint Zoom { get; set; }
    }

    public static class BarcodeScannerRenderer
    {
        /// <summary>The configuration given to Init, or null before it.</summary>
        internal static Configuration Current { get; private set; }

        public static void Init(Configuration configuration)
        {
            Current = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }
    }
}
