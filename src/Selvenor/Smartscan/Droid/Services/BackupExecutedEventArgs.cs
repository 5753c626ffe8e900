/*
 * Event data that carries one media path, set in the constructor and read-only afterwards.
 */
using System;
using Android.OS;
using static Selvenor.Smartscan.ViewModels.SessionViewModel;

namespace Selvenor.Smartscan.Droid.Services
{
    class BackupExecutedEventArgs : EventArgs
    {
        public string MediaPath { get; }

        public BackupExecutedEventArgs(string mediaPath)
        {
            MediaPath = mediaPath;
        }
    }
}
