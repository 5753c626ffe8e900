/*
 * Turns a scanned JSON payload into a certification session. It deserialises a ScannedText, looks
 * up the item, and copies division, customer, location, job, order and exam settings into the
 * shared SessionViewModel. It then replaces the user's queue with the scanned item and opens the
 * certify page. Any exception, including malformed JSON or a missing required ID, ends in the
 * catch with a generic error.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    internal class ZxScannerViewModel : BaseViewModel
    {
        private readonly SessionViewModel sessionViewModel;
        private readonly IDataManager dataManager;

        /// <summary>
        /// Each scan is handed to the main thread, where CertifyAsync shows its dialogs and
        /// navigates; a new Command is built on every read.
        /// </summary>
        public ICommand TextScannedCommand => new Command<string>((scan) => Device.BeginInvokeOnMainThread(async () => await CertifyAsync(scan)));
        public ZxScannerViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;
            dataManager = DependencyService.Get<IDataManager>();
        }

        private async Task CertifyAsync(string scan)
        {
            try
            {
                var scannedText = JsonConvert.DeserializeObject<ScannedText>(scan);
                if (scannedText == null)
                {
                    await Dialog.AlertAsync("Invalid scanned data.", "Error");
                    return;
                }

                // A missing Id makes this cast throw, so the catch runs before any session field
                // changes.
                var item = dataManager.GetItem((Guid) scannedText.Id, false);

                if (item == null)
                {
                    await Dialog.AlertAsync("Item not found.", "Error");
                    return;
                }

                // The ids below are read before any session field is set, so a missing one leaves
                // the session as it was.
                var customerId = (int) scannedText.CustomerId;
                var examTypeId = (int) scannedText.ExamTypeId;
                var periodicityId = (int) scannedText.PeriodicityId;

                // set division first
                sessionViewModel.DivisionId = (int) scannedText.DivisionId;

                // then customer
                sessionViewModel.CustomerId = customerId;

                // set then location
                if (scannedText.LocationId != null)
                {
                    sessionViewModel.LocationId = (Guid) scannedText.LocationId;
                }

                // set sublocation
                if (scannedText.SubLocationId != null)
                {
                    sessionViewModel.SubLocationId = (Guid) scannedText.SubLocationId;
                }

                // job
                sessionViewModel.JobNumber = scannedText.JobNo;

                // po
                sessionViewModel.PoNumber = scannedText.PoNo;
                // set inspection type
                sessionViewModel.InspectionTypeId = examTypeId;

                // Set periodicity
                sessionViewModel.PeriodicityId = periodicityId;

                // The user's queue is cleared before the scanned item is added, and the item is
                // queued under the customer ID just copied into the session.
                dataManager.ClearQueue(SessionViewModel.User.ID);
                dataManager.QueueItem((Guid) scannedText.Id, SessionViewModel.User.ID, sessionViewModel.CustomerId);
                await NavigationService.NavigateToAsync<CertifyViewModel>();
            }
            catch (Exception)
            {
                // The error is shown without logging.
                ShowErrorMessage();
            }
        }
    }
}
