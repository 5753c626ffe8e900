/*
 * Drives the barcode scanner page, where the torch and decoder switches are bound properties and
 * each decoded barcode is read as JSON describing an item and its job context. For a known item,
 * that context is copied into the shared session, the user's queue is cleared and given that one
 * item, and the app moves to the certify page. The busy flag is checked and set on the main
 * thread, so scans that arrive while one is being handled are ignored.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rb.Forms.Barcode.Pcl;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    public class RbScannerViewModel : BaseViewModel
    {
        public static readonly string InitializedPropertyName = nameof(Initialized);
        public static readonly string TorchPropertyName = nameof(Torch);
        public static readonly string DecoderPropertyName = nameof(Decoder);

        private bool initialized;
        private bool torch;
        private bool decoder = true;
        private readonly SessionViewModel sessionViewModel;
        private readonly IDataManager dataManager;

        public RbScannerViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;
            dataManager = DependencyService.Get<IDataManager>();
            initialized = true;
        }

        /// <summary>
        /// Each read of these properties builds a new Command; the barcode handler does not wait
        /// for CertifyAsync, which moves its own work onto the main thread.
        /// </summary>
        public System.Windows.Input.ICommand BarcodeDecodedCommand => new Command<Barcode>((b) => { CertifyAsync(b); });
        public System.Windows.Input.ICommand ToggleTorchCommand => new Command(() => { Torch = !Torch; });
        public System.Windows.Input.ICommand ToggleDecoderCommand => new Command(() => { Decoder = !Decoder; });

        public System.Windows.Input.ICommand CancelCommand => new Command(async () => await ExecuteCancelCommand());
        public bool Initialized
        {
            get { return initialized; }
            set { SetProperty(ref initialized, value, InitializedPropertyName); }
        }

        public bool Torch
        {
            get { return torch; }
            set { SetProperty(ref torch, value, TorchPropertyName); }
        }

        public bool Decoder
        {
            get { return decoder; }
            set { SetProperty(ref decoder, value, DecoderPropertyName); }
        }

        private async Task ExecuteCancelCommand()
        {
            await NavigationService.RemoveLastFromBackStackAsync();
        }

        private void CertifyAsync(Barcode scan)
        {
            // Because the IsBusy check and set run on the main thread, a second decode that
            // arrives during handling finds IsBusy true and is dropped rather than queued.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;
                try
                {
                    // Malformed text throws a JsonException, which is reported as a bad code,
                    // while text that parses to JSON null gives null and the invalid-data alert.
                    var scannedText = JsonConvert.DeserializeObject<ScannedText>(scan.Result);

                    if (scannedText == null)
                    {
                        await Dialog.AlertAsync("Invalid scanned data.", "Error");
                        return;
                    }

                    var item = dataManager.GetItem(scannedText.Id.Value, false);
                    if (item == null)
                    {
                        await Dialog.AlertAsync("Item not found.", "Error");
                        return;
                    }

                    // A missing division, customer, exam type or periodicity makes its cast throw
                    // into the general catch; location and sub-location are optional and keep the
                    // session's previous values when they are absent.
                    sessionViewModel.DivisionId = (int)scannedText.DivisionId;
                    sessionViewModel.CustomerId = (int)scannedText.CustomerId;
                    if (scannedText.LocationId != null) sessionViewModel.LocationId = (Guid)scannedText.LocationId;
                    if (scannedText.SubLocationId != null)
                        sessionViewModel.SubLocationId = (Guid)scannedText.SubLocationId;
                    sessionViewModel.JobNumber = scannedText.JobNo;
                    sessionViewModel.PoNumber = scannedText.PoNo;
                    sessionViewModel.InspectionTypeId = (int)scannedText.ExamTypeId;
                    sessionViewModel.PeriodicityId = (int)scannedText.PeriodicityId;

                    // Clearing before queueing leaves the scanned item as the only entry queued
                    // for this user.
                    dataManager.ClearQueue(SessionViewModel.User.ID);
                    dataManager.QueueItem((Guid)scannedText.Id, SessionViewModel.User.ID, sessionViewModel.CustomerId);

                    await NavigationService.NavigateToAsync<CertifyViewModel>();
                }
                catch (JsonException)
                {
                    ShowErrorMessage("Bad code.");
                }
                catch (Exception)
                {
                    ShowErrorMessage();
                }
                finally
                {
                    // The reset sits in finally so early returns and errors both let the next scan
                    // through.
                    IsBusy = false;
                }
            });
        }
    }
}
