// A stand-in for the Sync Framework toolkit client, written for running the app here.
using System;
using System.ComponentModel;

namespace Microsoft.Synchronization.ClientServices.SQLite
{
    /// <summary>
    /// Base of the generated scope entities. It has no public properties of its own, so tables
    /// made from the entities hold only the entity's columns.
    /// </summary>
    public abstract class SQLiteOfflineEntity : IOfflineEntity, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanging(string propertyName)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The property is (part of) the table's primary key.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>The integer key is assigned by SQLite.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AutoIncrementAttribute : Attribute
    {
    }

    /// <summary>Declared length of a text (or blob) column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MaxLengthAttribute : Attribute
    {
        public MaxLengthAttribute(int length)
        {
            Length = length;
        }

        public int Length { get; }
    }

    /// <summary>The scope's row in the scope-info table.</summary>
    public class SQLiteConfiguration
    {
        public string ScopeName { get; internal set; }
        public Uri ServiceUri { get; internal set; }
        /// <summary>The server's anchor from the last download; null before the first sync.</summary>
        public string Anchor { get; internal set; }
        /// <summary>UTC time of the last successful sync; DateTime.MinValue before the first.</summary>
        public DateTime LastSyncDate { get; internal set; }
    }

    /// <summary>One progress stage of a sync (names in Microsoft.Synchronization.SyncProgressStage).</summary>
    public class SyncProgressEventArgs : EventArgs
    {
        public SyncProgressEventArgs(string stage, TimeSpan elapsed)
        {
            Stage = stage;
            Elapsed = elapsed;
        }

        public string Stage { get; }
        /// <summary>Time since the sync started.</summary>
        public TimeSpan Elapsed { get; }
    }
}
