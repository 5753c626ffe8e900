/*
 * Holds one company row as a synced SQLite entity keyed by an int ID. Each property reads a
 * private field, and each setter calls OnPropertyChanging, stores the value, then calls
 * OnPropertyChanged, with no check for an unchanged value, so every assignment raises both
 * notices.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
    /// <summary>
    /// The tenant and its customers; Role tells which a row is.
    /// </summary>
    public class Company : SQLiteOfflineEntity
    {
        private int _ID;
        private string _Name;
        private string _Acronym;
        /// <summary>
        /// An unset _Role holds the enum's value 0.
        /// </summary>
        private Selvenor.Smartscan.Models.CompanyRoleEnum _Role;
        private int _CountryID;
        private int _TenantID;

        [PrimaryKey]
        public int ID
        {
            get { return _ID; }
            // While OnPropertyChanging runs, the getter still returns the old value; the new one
            // is readable only by the time OnPropertyChanged is called.
            set { OnPropertyChanging("ID"); _ID = value; OnPropertyChanged("ID"); }
        }

        [MaxLength(100)]
        public string Name
        {
            get { return _Name; }
            set { OnPropertyChanging("Name"); _Name = value; OnPropertyChanged("Name"); }
        }

        [MaxLength(10)]
        public string Acronym
        {
            get { return _Acronym; }
            set { OnPropertyChanging("Acronym"); _Acronym = value; OnPropertyChanged("Acronym"); }
        }

        public Selvenor.Smartscan.Models.CompanyRoleEnum Role
        {
            get { return _Role; }
            set { OnPropertyChanging("Role"); _Role = value; OnPropertyChanged("Role"); }
        }

        public int CountryID
        {
            get { return _CountryID; }
            set { OnPropertyChanging("CountryID"); _CountryID = value; OnPropertyChanged("CountryID"); }
        }


        public int TenantID
        {
            get { return _TenantID; }
            set { OnPropertyChanging("TenantID"); _TenantID = value; OnPropertyChanged("TenantID"); }
        }
    }
}
