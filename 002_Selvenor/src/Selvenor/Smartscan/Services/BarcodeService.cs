using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Selvenor.Smartscan.Services
{
    class BarcodeService : IBarcodeService
    {
        /// <summary>
        /// Opens the scanner page and returns a task that completes with the text of the first
        /// barcode scanned.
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

            scanPage.OnScanResult += (result) =>
            {
                // Scanning stops at the first result, so later reads do not try to complete the
                // task a second time.
                scanPage.IsScanning = false;

                // Navigation must run on the UI thread, and the scanner page is removed before the
                // caller resumes.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await navigationService.RemoveLastFromBackStackAsync();
                    tcs.SetResult(result.Text);
                });
            };

            Device.BeginInvokeOnMainThread(async () => { await navigationService.NavigateToAsync(scanPage); });
            scanPage.IsScanning = true;

            // The task only completes on a scan; leaving with Back never completes it.
            return tcs.Task;
        }
    }
}
