/*
 * Holds one user row of a tenant as a synced SQLite entity keyed by an int ID. Each setter calls
 * OnPropertyChanging, stores the field and calls OnPropertyChanged, so every assignment, even of
 * an equal value, raises both notices. The class only holds the stored password data and does no
 * hashing, encryption or checking itself.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
    /// <summary>
    /// A user of the tenant; the password is checked against Password, PasswordSalt and PasswordFormat.
    /// </summary>
    public class User : SQLiteOfflineEntity
    {
        private int _ID;
        private string _UserName;
        /// <summary>
        /// _Password and _PasswordSalt are strings declared up to 128 characters and stored as
        /// given; the number in _PasswordFormat is not interpreted here.
        /// </summary>
        private string _Password;
        private string _PasswordSalt;
        private int _PasswordFormat;
        private string _FirstName;
        private string _LastName;
        private string _EmailAddress;
        /// <summary>
        /// _IsActive starts false, so a User built in code reads as inactive until it is set.
        /// </summary>
        private bool _IsActive;
        /// <summary>
        /// Nullable, so a user can have no recorded login time.
        /// </summary>
        private DateTimeOffset? _LastLoginOn;
        /// <summary>
        /// TenantID is a plain int; nothing here ties it to a Company row.
        /// </summary>
        private int _TenantID;

        [PrimaryKey]
        public int ID
        {
            get { return _ID; }
            // The changing notice fires while the old value is still readable; both notices fire
            // even when the value is the same.
            set { OnPropertyChanging("ID"); _ID = value; OnPropertyChanged("ID"); }
        }

        [MaxLength(50)]
        public string UserName
        {
            get { return _UserName; }
            set { OnPropertyChanging("UserName"); _UserName = value; OnPropertyChanged("UserName"); }
        }

        [MaxLength(128)]
        public string Password
        {
            get { return _Password; }
            set { OnPropertyChanging("Password"); _Password = value; OnPropertyChanged("Password"); }
        }

        [MaxLength(128)]
        public string PasswordSalt
        {
            get { return _PasswordSalt; }
            set { OnPropertyChanging("PasswordSalt"); _PasswordSalt = value; OnPropertyChanged("PasswordSalt"); }
        }

        public int PasswordFormat
        {
            get { return _PasswordFormat; }
            set { OnPropertyChanging("PasswordFormat"); _PasswordFormat = value; OnPropertyChanged("PasswordFormat"); }
        }

        [MaxLength(50)]
        public string FirstName
        {
            get { return _FirstName; }
            set { OnPropertyChanging("FirstName"); _FirstName = value; OnPropertyChanged("FirstName"); }
        }

        [MaxLength(50)]
        public string LastName
        {
            get { return _LastName; }
            set { OnPropertyChanging("LastName"); _LastName = value; OnPropertyChanged("LastName"); }
        }

        [MaxLength(100)]
        public string EmailAddress
        {
            get { return _EmailAddress; }
            set { OnPropertyChanging("EmailAddress"); _EmailAddress = value; OnPropertyChanged("EmailAddress"); }
        }

        public bool IsActive
        {
            get { return _IsActive; }
            set { OnPropertyChanging("IsActive"); _IsActive = value; OnPropertyChanged("IsActive"); }
        }

        public DateTimeOffset? LastLoginOn
        {
            get { return _LastLoginOn; }
            set { OnPropertyChanging("LastLoginOn"); _LastLoginOn = value; OnPropertyChanged("LastLoginOn"); }
        }

        public int TenantID
        {
            get { return _TenantID; }
            set { OnPropertyChanging("TenantID"); _TenantID = value; OnPropertyChanged("TenantID"); }
        }
    }
}
