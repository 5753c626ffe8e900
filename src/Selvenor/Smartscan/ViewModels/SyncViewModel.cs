/*
 * Drives a sync progress screen by subscribing to SyncService messages and rewriting Message and
 * Statistics from them. Every subscription uses the shared SessionViewModel instance as its
 * subscriber key. Progress messages are timed with a stopwatch that starts on the first one, so
 * each stage shows the time since the previous message. The first "endingsync" marks the end of
 * data sync, and a later one marks the end of file sync. Either that later message or the
 * completion message clears IsBusy, which enables CloseCommand. CloseCommand pops the page and,
 * during login, sends InitialSyncDone.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Selvenor.Smartscan.Services;
using Xamarin.Forms;

namespace Selvenor.Smartscan.ViewModels
{
    public class SyncViewModel : BaseViewModel
    {
        /// <summary>
        /// These count the uploadingchanges and downloadingchanges progress messages and are reset
        /// to zero only when the stopwatch is first started.
        /// </summary>
        private int uploadingCount;
        private int downloadingCount;
        /// <summary>
        /// These are the names passed to SetProperty for the change notifications of Message and
        /// Statistics.
        /// </summary>
        public const string MessagePropertyName = "Message";
        public const string StatisticsPropertyName = "Statistics";

        Command closeCommand;
        string statistics;
        string message;

        /// <summary>
        /// Because this shared instance is the subscriber key, unsubscribing with it also removes
        /// handlers registered by any earlier SyncViewModel.
        /// </summary>
        private readonly SessionViewModel sessionViewModel;

        public SyncViewModel()
        {
            sessionViewModel = SessionViewModel.Instance;

            Message = "Connecting...";

            // Unsubscribing first drops handlers left on the same key, so each message reaches
            // only one handler instead of one per view model created so far.
            UnsubscribeEvents();
            SubscribeEvents();

            // The view model starts busy, so CloseCommand stays disabled until the sync ends or
            // reports completion.
            IsBusy = true;
        }

        public string Message
        {
            get { return message; }
            set { SetProperty(ref message, value, MessagePropertyName); }
        }

        public string Statistics
        {
            get { return statistics; }
            set { SetProperty(ref statistics, value, StatisticsPropertyName); }
        }

        public Command CloseCommand
        {
            get
            {
                // The command is created on first read and then cached, and it can execute only
                // while IsBusy is false.
                return closeCommand ?? (closeCommand = new Command(async () => await ExecuteCloseCommand(),
                                                                   () => !IsBusy));
            }
        }

        protected async Task ExecuteCloseCommand()
        {
            try
            {
                await NavigationService.RemoveLastFromBackStackAsync();
                // InitialSyncDone is sent only after the page has been popped, and only while
                // SessionViewModel.IsLoggingIn is set.
                if (SessionViewModel.IsLoggingIn)
                {
                    MessagingCenter.Send(this, Messages.InitialSyncDone);
                }
            }
            catch (Exception e)
            {
                // Failures while popping the page or sending are logged and shown to the user
                // instead of escaping the async command.
                Log.Error(ex: e);
                ShowErrorMessage();
            }
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            // Without this, controls bound to CloseCommand would not re-read CanExecute when
            // IsBusy changes.
            CloseCommand.ChangeCanExecute();
        }

        private void SubscribeEvents()
        {
            MessagingCenter.Subscribe<SyncService, Exception>(sessionViewModel, Messages.SyncError, (sender, ex) =>
            {
                // A sync error replaces the progress text but leaves IsBusy set.
                Message = "Sync error" + Environment.NewLine + SessionViewModel.DataSyncErrorMsg;
                Log.Error(ex: ex);
            });
            
            MessagingCenter.Subscribe<SyncService, Tuple<string, TimeSpan>>(sessionViewModel, Messages.SyncProgress, (sender, progress) =>
            {
                // A null stopwatch marks the first progress message, which starts timing, resets
                // both counters and reports a zero-length stage.
                if (syncDuration == null)
                {
                    syncDuration = Stopwatch.StartNew();
                    previousPoint = TimeSpan.Zero;
                    currentPoint = TimeSpan.Zero;
                    uploadingCount = 0;
                    downloadingCount = 0;
                }
                else
                {
                    currentPoint = syncDuration.Elapsed;
                }

                // Stage time is the gap since the previous progress message, so messages at 2s and
                // 5s give the second one a stage time of 3s.
                phaseSpan = currentPoint.Subtract(previousPoint);

                previousPoint = currentPoint;

                string message;

                var phaseDurationString = SessionViewModel.DurationToString(phaseSpan);

                // Stage names are compared in lower case, and unknown names are shown as sent,
                // with the TimeSpan from the sender instead of the measured stage time.
                switch (progress.Item1.ToLower())
                {
                    case "startingsync":
                        message = "Sync starting ...(" + phaseDurationString + ")";
                        break;
                    case "readingconfiguration":
                        message = "Reading Configuration (" + phaseDurationString + ")";
                        break;
                    case "applyingconfiguration":
                        message = "Applying Configuration (" + phaseDurationString + ")";
                        break;
                    case "creatingscope":
                        message = "Creating Scope (" + phaseDurationString + ")";
                        break;
                    case "checkingtables":
                        message = "Checking Tables (" + phaseDurationString + ")";
                        break;
                    case "uploadingchanges":
                        uploadingCount++;
                        // Each repeated upload message raises the count, so the third one reads
                        // "Uploading Changes" with "(3 | stage time)" on the next line.
                        message = "Uploading Changes" + Environment.NewLine + "(" + uploadingCount + " | "
                                  + phaseDurationString + ")";
                        break;
                    case "downloadingchanges":
                        downloadingCount++;
                        message = "Downloading Changes" + Environment.NewLine + "(" + downloadingCount + " | "
                                  + phaseDurationString + ")";
                        break;
                    case "applyingchanges":
                        message = "Applying Changes (" + phaseDurationString + ")";
                        break;
                    case "getchanges":
                        message = "Getting Changes (" + phaseDurationString + ")";
                        break;
                    case "endingsync":
                        // The first endingsync records the data sync end point, and every later
                        // one records the file sync end, stops the clock and clears IsBusy.
                        if (!dataSyncEnded)
                        {
                            dataSyncPoint = currentPoint;
                            message = "Data sync terminating (" + phaseDurationString + ")";
                            dataSyncEnded = true;
                        }
                        else
                        {
                            fileSyncPoint = currentPoint;
                            message = "Files sync terminating (" + phaseDurationString + ")";
                            syncDuration.Stop();
                            IsBusy = false;
                        }
                        break;
                    default:
                        message = progress.Item1 + " (" + SessionViewModel.DurationToString(progress.Item2) + ")";
                        break;
                }
                Message = message;
            });
            
            // SyncEnded only changes the text and does not clear IsBusy.
            MessagingCenter.Subscribe<SyncService>(sessionViewModel, Messages.SyncEnded, sender => { Message = "Sync end."; });
            
            MessagingCenter.Subscribe<SyncService, Tuple<ICacheRefreshStatistics, ICacheRefreshStatistics>>(sessionViewModel, Messages.SyncCompleted, (sender, stats) =>
            {
                try
                {
                    OnSyncCompleted(stats);
                }
                catch (Exception)
                {
                    // An exception while building the statistics is replaced by a generic message
                    // instead of escaping the MessagingCenter callback.
                    Message = "Unexpected error.";
                }
            });
        }

        /// <summary>
        /// Each type argument here must match the one used in SubscribeEvents, or the matching
        /// subscription is not found.
        /// </summary>
        private void UnsubscribeEvents()
        {
            MessagingCenter.Unsubscribe<SyncService, Exception>(sessionViewModel, Messages.SyncError);
            MessagingCenter.Unsubscribe<SyncService, Tuple<ICacheRefreshStatistics, ICacheRefreshStatistics>>(sessionViewModel, Messages.SyncCompleted);
            MessagingCenter.Unsubscribe<SyncService>(sessionViewModel, Messages.SyncEnded);
            MessagingCenter.Unsubscribe<SyncService, Tuple<string, TimeSpan>>(sessionViewModel, Messages.SyncProgress);
        }

        /// <summary>
        /// The stopwatch stays null until the first progress message starts it, and OnSyncCompleted
        /// later reads its Elapsed value for both summaries.
        /// </summary>
        Stopwatch syncDuration = null;
        private TimeSpan previousPoint;
        private TimeSpan currentPoint;
        private TimeSpan phaseSpan;
        /// <summary>
        /// This holds the elapsed time at the first endingsync, and the file sync duration is
        /// measured from this point.
        /// </summary>
        private TimeSpan dataSyncPoint;
        private TimeSpan fileSyncPoint;
        /// <summary>
        /// This flag is set by the first endingsync and is never reset afterwards, so every later
        /// endingsync is treated as the end of file sync.
        /// </summary>
        private bool dataSyncEnded;

        /// <summary>
        /// Item1 holds the data sync statistics and Item2 the file sync statistics. A data sync
        /// failure ends early with only an error text, while a file sync failure is written inside
        /// the summary.
        /// </summary>
        private void OnSyncCompleted(Tuple<ICacheRefreshStatistics, ICacheRefreshStatistics> stats)
        {
            IsBusy = false;

            if (stats.Item1 == null)
            {
                Log.Error("Sync error", new Exception("Data sync stats null"));
                Statistics = SessionViewModel.DataSyncErrorMsg;
                return;
            }

            if (stats.Item1.Error != null)
            {
                // Network failures are shown without logging, while cancellations and other errors
                // are logged before their text is set.
                if (stats.Item1.Error is System.Net.WebException)
                {
                    Statistics = "Network or server connection problems.";
                    return;
                }
                else if (stats.Item1.Error is OperationCanceledException)
                {
                    Log.Error("Sync error", stats.Item1.Error);
                    if (stats.Item1.Error.InnerException != null)
                    {
                        Statistics = "Sync error inner ex" + Environment.NewLine + stats.Item1.Error.InnerException;
                    }
                    Statistics = "Sync complete with error" + Environment.NewLine + "Operation unexpectedly canceled.";
                    return;
                }
                Log.Error("Sync error", stats.Item1.Error);
                Statistics = SessionViewModel.DataSyncErrorMsg;
                return;
            }
            

            var sb = new System.Text.StringBuilder();
                sb.AppendLine("Sync session completed: ");
                sb.AppendLine("-----------Data sync------------");
                sb.AppendLine("Total downloads : " + stats.Item1.TotalDownloads);
                sb.AppendLine("Total uploads   : " + stats.Item1.TotalUploads);
                sb.AppendLine("Total conflicts : " + stats.Item1.TotalSyncConflicts);
                // The data sync time shown here is the whole stopwatch total at completion, not
                // dataSyncPoint.
                sb.AppendLine("Ellapsed Time   : " + SessionViewModel.DurationToString(syncDuration.Elapsed));
                sb.AppendLine("");
                sb.AppendLine("-----------Files sync------------");
                if (stats.Item2 == null)
                {
                    Log.Error("Sync error", new Exception("Files sync stats null"));
                    sb.AppendLine("An error occured during files sync. Please check your connection and try again.");
                }
                else if (stats.Item2.Error != null)
                {
                    if (stats.Item2.Error is System.Net.WebException)
                    {
                        sb.AppendLine("Network or server connection problems.");
                    }
                    else
                    {
                        Log.Error("Sync error", stats.Item2.Error);
                        sb.AppendLine("An error occured during files sync. Please check your connection and try again.");
                    }
                }
                else
                {
                    sb.AppendLine("Total downloads : " + stats.Item2.TotalDownloads);
                    // Uploads are shown as change sets uploaded over total uploads, for example
                    // "2/5".
                    sb.AppendFormat("Total uploads   : {0}/{1}", stats.Item2.TotalChangeSetsUploaded,
                                    stats.Item2.TotalUploads).AppendLine();
                    sb.AppendLine("Total conflicts : " + stats.Item2.TotalSyncConflicts);
                    // File sync time is the total elapsed minus the data sync end point, so 40s in
                    // total with data ending at 25s gives 15s.
                    sb.AppendLine("Ellapsed Time   : " + SessionViewModel.DurationToString(syncDuration.Elapsed.Subtract(dataSyncPoint)));
                }
            
            // The builder's contents are appended below a "Sync completed" header line.
            Statistics = "Sync completed" + Environment.NewLine + sb;
        }
    }
} 
