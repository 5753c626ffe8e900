/*
 * Shows a ZXing scanner page modally with a custom overlay and returns the text of the first
 * barcode read. It returns null if the page is closed without a scan or if anything throws. Once
 * the modal push completes, a handler records the scan result. A thread-pool loop then polls every
 * 500 ms for either that result or the page losing its Parent, and pops the page on the UI thread
 * after a scan.
 */
using System;
using System.Threading.Tasks;
using Selvenor.Smartscan.Ui;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.Droid.Services.BarcodeService))]

namespace Selvenor.Smartscan.Droid.Services
{
    public class BarcodeService : IBarcodeService
    {
       public async Task<string> Scan(INavigationService navigationService)
        {
            try
            {
                var overlayView = new ZXing.Net.Mobile.Forms.ZXingDefaultOverlay
                {
                    TopText = "Hold your phone up to the barcode",
                    BottomText = " ",
                    ShowFlashButton = true
                };

                // The same page instance is pushed and later given the OnScanResult handler, so
                // the handler and the polling loop both watch the page the user sees.
                var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage(customOverlay: overlayView);

                // Modal navigation runs on the UI thread, as callers may scan from a worker thread.
                return await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => App.Current.MainPage.Navigation.PushModalAsync(scanPage)).ContinueWith(async (t) =>
                {
                    ZXing.Result scanResult = default(ZXing.Result);

                    var completeEvent = new System.Threading.ManualResetEvent(false);
                    // Later reads overwrite scanResult, but the loop returns as soon as it sees
                    // any non-default result.
                    scanPage.OnScanResult += async (result) =>
                    {
                        scanResult = result;
                        // The assignment comes before Set, so once the event is signalled the loop
                        // is sure to read a complete result.
                        completeEvent.Set();
                    };

                    // Polling runs on the default scheduler so the UI thread is not blocked;
                    // Unwrap flattens the nested task so the caller awaits the string itself.
                    return await Task.Factory.StartNew(() =>
                    {
                        while (true)
                        {
                            System.Threading.Thread.Sleep(500);
                            // The result is checked before the Parent test, so a scan that lands
                            // in the same 500 ms window as the page closing is still returned.
                            if (scanResult != default(ZXing.Result))
                            {
                                // The loop can see scanResult before the handler calls Set, so it
                                // waits for the signal, which at most costs a brief pause.
                                completeEvent.WaitOne();

                                // Pop the page (on the UI thread) and show the result
                                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => App.Current.MainPage.Navigation.PopModalAsync(false));
                                return scanResult.Text;
                            }

                            // The page was closed (Back) without a scan: no barcode.
                            if (scanPage.Parent == null)
                                return null;
                        }
                    },
                     System.Threading.CancellationToken.None,
                     TaskCreationOptions.None,
                     TaskScheduler.Default);
                }).Unwrap();
            }
            catch(Exception ex)
            {
                // A failure while building or pushing the page returns null, the same answer as a
                // cancelled scan.
                return null;
            }
        }
    }
}
