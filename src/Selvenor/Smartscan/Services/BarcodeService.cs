using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Services
{
    class BarcodeService : IBarcodeService
    {
        /// <summary>
        /// Opens the scanner page and returns a task that completes with the text of the first
        /// barcode scanned, or with null when the page is left with Back.
        /// </summary>
        public Task<string> Scan(INavigationService navigationService)
        {
            var tcs = new TaskCompletionSource<string>();

            var scanPage = new ZXing.Net.Mobile.Forms.ZXingScannerPage
                               {
                                   DefaultOverlayTopText = "Hold camera up to barcode",
                                   DefaultOverlayBottomText = "Camera will automatically scan barcode\r\n\r\nPress the 'Back' button to Cancel",
                                   DefaultOverlayShowFlashButton = false,
                                   Title = "Barcode scanning..."
                               };

            var scanned = false;
            scanPage.OnScanResult += (result) =>
            {
                // Scanning stops at the first result, and reads that arrive before the stop takes
                // effect are ignored, so the task is completed once.
                if (scanned) return;
                scanned = true;
                scanPage.IsScanning = false;

                // Navigation must run on the UI thread, and the scanner page is removed before the
                // caller resumes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await navigationService.RemoveLastFromBackStackAsync();
                    tcs.SetResult(result.Text);
                });
            };

            // Leaving with Back before a scan completes the task with no barcode.
            scanPage.Disappearing += (sender, e) => { if (!scanned) tcs.TrySetResult(null); };

            Device.BeginInvokeOnMainThread(async () => { await navigationService.NavigateToAsync(scanPage); });
            scanPage.IsScanning = true;

            return tcs.Task;
        }
    }
}
