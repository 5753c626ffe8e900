/*
 * Declares the row types of a local SQLite store used by the synchronization client library. Each
 * class derives from SQLiteOfflineEntity and keeps its values in private fields. Every setter
 * calls base.OnPropertyChanging with the property name, stores the value, then calls
 * base.OnPropertyChanged with the same name. Attributes from the library's SQLite namespace mark
 * primary keys, auto-increment keys and declared string lengths. No class holds logic beyond these
 * notified accessors, so each row type depends on the base class for whatever it does with those
 * notifications.
 */
namespace DefaultScope
{
    /// <summary>
    /// Division row keyed by an auto-increment int, holding contact and address text plus integer
    /// links to a country and a tenant.
    /// </summary>
    public class Division : Microsoft.Synchronization.ClientServices.SQLite.SQLiteOfflineEntity
    {
        /// <summary>
        /// Backing fields are read and written only through the notifying properties below; writing
        /// a field directly would skip both base notifications.
        /// </summary>
        private int _ID;
        private string _Name;
        private int _Type;
        private string _AddressLine1;
        private string _AddressLine2;
        private string _City;
        private string _Region;
        private string _PostCode;
        private string _Email;
        private string _WebSite;
        private string _Phone;
        private string _Fax;
        private int _CountryID;
        private int _TenantID;
        /// <summary>
        /// PrimaryKey and AutoIncrement together mark ID as an integer key whose value the store is
        /// expected to supply. The field holds the int default of 0 until something assigns it.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.PrimaryKey()]
        [Microsoft.Synchronization.ClientServices.SQLite.AutoIncrement()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Order matters: OnPropertyChanging runs while _ID still holds the old value and
                // OnPropertyChanged runs after the new one is stored. The string must match the
                // property name exactly, because the base class receives only that text. There is
                // no equality check, so setting ID to its current value still raises both calls.
                base.OnPropertyChanging("ID");
                _ID = value;
                base.OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// MaxLength(50) declares the column width only; the setter itself stores a longer string
        /// unchanged.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(50)]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                base.OnPropertyChanging("Name");
                _Name = value;
                base.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Type is a plain int here, while Location declares its Type as an enum, so the two
        /// classes do not share a type for it.
        /// </summary>
        public int Type
        {
            get
            {
                return _Type;
            }
            set
            {
                base.OnPropertyChanging("Type");
                _Type = value;
                base.OnPropertyChanged("Type");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(80)]
        public string AddressLine1
        {
            get
            {
                return _AddressLine1;
            }
            set
            {
                base.OnPropertyChanging("AddressLine1");
                _AddressLine1 = value;
                base.OnPropertyChanged("AddressLine1");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(80)]
        public string AddressLine2
        {
            get
            {
                return _AddressLine2;
            }
            set
            {
                base.OnPropertyChanging("AddressLine2");
                _AddressLine2 = value;
                base.OnPropertyChanged("AddressLine2");
            }
        }

        /// <summary>
        /// City is declared with 25 characters, shorter than the 80 allowed for each address line;
        /// the same limits appear again on Location.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(25)]
        public string City
        {
            get
            {
                return _City;
            }
            set
            {
                base.OnPropertyChanging("City");
                _City = value;
                base.OnPropertyChanged("City");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(50)]
        public string Region
        {
            get
            {
                return _Region;
            }
            set
            {
                base.OnPropertyChanging("Region");
                _Region = value;
                base.OnPropertyChanged("Region");
            }
        }

        /// <summary>
        /// PostCode allows 10 characters. An 11-character value such as "AB12 3CDEFG" still passes
        /// through this setter, because nothing here compares lengths.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(10)]
        public string PostCode
        {
            get
            {
                return _PostCode;
            }
            set
            {
                base.OnPropertyChanging("PostCode");
                _PostCode = value;
                base.OnPropertyChanged("PostCode");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(80)]
        public string Email
        {
            get
            {
                return _Email;
            }
            set
            {
                base.OnPropertyChanging("Email");
                _Email = value;
                base.OnPropertyChanged("Email");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(80)]
        public string WebSite
        {
            get
            {
                return _WebSite;
            }
            set
            {
                base.OnPropertyChanging("WebSite");
                _WebSite = value;
                base.OnPropertyChanged("WebSite");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(20)]
        public string Phone
        {
            get
            {
                return _Phone;
            }
            set
            {
                base.OnPropertyChanging("Phone");
                _Phone = value;
                base.OnPropertyChanged("Phone");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(20)]
        public string Fax
        {
            get
            {
                return _Fax;
            }
            set
            {
                base.OnPropertyChanging("Fax");
                _Fax = value;
                base.OnPropertyChanged("Fax");
            }
        }

        /// <summary>
        /// CountryID is a non-nullable int, so a Division with no country set reads 0; Location
        /// uses a nullable CountryID instead, where an unset value is null.
        /// </summary>
        public int CountryID
        {
            get
            {
                return _CountryID;
            }
            set
            {
                base.OnPropertyChanging("CountryID");
                _CountryID = value;
                base.OnPropertyChanged("CountryID");
            }
        }

        /// <summary>
        /// Every class here except UserRole carries a TenantID; being a plain int, it reads 0 until
        /// assigned.
        /// </summary>
        public int TenantID
        {
            get
            {
                return _TenantID;
            }
            set
            {
                base.OnPropertyChanging("TenantID");
                _TenantID = value;
                base.OnPropertyChanged("TenantID");
            }
        }
    }

    /// <summary>
    /// Assignee row keyed by a Guid, with a name, an optional customer link and a tenant.
    /// </summary>
    public class Assignee : Microsoft.Synchronization.ClientServices.SQLite.SQLiteOfflineEntity
    {
        private System.Guid _ID;
        private string _Name;
        private System.Nullable<int> _CustomerID;
        private int _TenantID;
        /// <summary>
        /// The Guid key carries PrimaryKey but not AutoIncrement, so the caller must assign the ID
        /// before the row is stored.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.PrimaryKey()]
        public System.Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                base.OnPropertyChanging("ID");
                _ID = value;
                base.OnPropertyChanged("ID");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(150)]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                base.OnPropertyChanging("Name");
                _Name = value;
                base.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// CustomerID is nullable, so null means no customer link and is a different state from the
        /// number 0.
        /// </summary>
        public System.Nullable<int> CustomerID
        {
            get
            {
                return _CustomerID;
            }
            set
            {
                base.OnPropertyChanging("CustomerID");
                _CustomerID = value;
                base.OnPropertyChanged("CustomerID");
            }
        }

        public int TenantID
        {
            get
            {
                return _TenantID;
            }
            set
            {
                base.OnPropertyChanging("TenantID");
                _TenantID = value;
                base.OnPropertyChanged("TenantID");
            }
        }
    }

    /// <summary>
    /// Location row keyed by a Guid, holding a typed address, optional coordinates and an optional
    /// parent location.
    /// </summary>
    public class Location : Microsoft.Synchronization.ClientServices.SQLite.SQLiteOfflineEntity
    {
        private System.Guid _ID;
        private string _Name;
        /// <summary>
        /// The type is an enum from the application's models namespace; any value of its underlying
        /// integer type can be assigned, as the setter does no range check.
        /// </summary>
        private Selvenor.Smartscan.Models.LocationTypeEnum _Type;
        private string _AddressLine1;
        private string _AddressLine2;
        private string _City;
        private string _Region;
        private string _PostCode;
        /// <summary>
        /// Latitude and Longitude are nullable independently, so a row may have one set and the
        /// other null; nothing here requires them to appear together.
        /// </summary>
        private System.Nullable<double> _Latitude;
        private System.Nullable<double> _Longitude;
        private System.Nullable<int> _CountryID;
        private int _CustomerID;
        /// <summary>
        /// ParentID is a nullable Guid, so a location with a null parent stands at the top of its
        /// chain. The setter does not check that the Guid matches an existing location or differs
        /// from this row's own ID.
        /// </summary>
        private System.Nullable<System.Guid> _ParentID;
        private int _TenantID;
        /// <summary>
        /// As in Assignee, the Guid key has no AutoIncrement and must be set by the caller.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.PrimaryKey()]
        public System.Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                base.OnPropertyChanging("ID");
                _ID = value;
                base.OnPropertyChanged("ID");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(150)]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                base.OnPropertyChanging("Name");
                _Name = value;
                base.OnPropertyChanged("Name");
            }
        }

        public Selvenor.Smartscan.Models.LocationTypeEnum Type
        {
            get
            {
                return _Type;
            }
            set
            {
                base.OnPropertyChanging("Type");
                _Type = value;
                base.OnPropertyChanged("Type");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(80)]
        public string AddressLine1
        {
            get
            {
                return _AddressLine1;
            }
            set
            {
                base.OnPropertyChanging("AddressLine1");
                _AddressLine1 = value;
                base.OnPropertyChanged("AddressLine1");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(80)]
        public string AddressLine2
        {
            get
            {
                return _AddressLine2;
            }
            set
            {
                base.OnPropertyChanging("AddressLine2");
                _AddressLine2 = value;
                base.OnPropertyChanged("AddressLine2");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(25)]
        public string City
        {
            get
            {
                return _City;
            }
            set
            {
                base.OnPropertyChanging("City");
                _City = value;
                base.OnPropertyChanged("City");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(50)]
        public string Region
        {
            get
            {
                return _Region;
            }
            set
            {
                base.OnPropertyChanging("Region");
                _Region = value;
                base.OnPropertyChanged("Region");
            }
        }

        [Microsoft.Synchronization.ClientServices.SQLite.MaxLength(10)]
        public string PostCode
        {
            get
            {
                return _PostCode;
            }
            set
            {
                base.OnPropertyChanging("PostCode");
                _PostCode = value;
                base.OnPropertyChanged("PostCode");
            }
        }

        public System.Nullable<double> Latitude
        {
            get
            {
                return _Latitude;
            }
            set
            {
                base.OnPropertyChanging("Latitude");
                _Latitude = value;
                base.OnPropertyChanged("Latitude");
            }
        }

        public System.Nullable<double> Longitude
        {
            get
            {
                return _Longitude;
            }
            set
            {
                base.OnPropertyChanging("Longitude");
                _Longitude = value;
                base.OnPropertyChanged("Longitude");
            }
        }

        public System.Nullable<int> CountryID
        {
            get
            {
                return _CountryID;
            }
            set
            {
                base.OnPropertyChanging("CountryID");
                _CountryID = value;
                base.OnPropertyChanged("CountryID");
            }
        }

        /// <summary>
        /// Unlike Assignee.CustomerID, this CustomerID is a non-nullable int, so every Location
        /// reads some customer number, 0 when unset.
        /// </summary>
        public int CustomerID
        {
            get
            {
                return _CustomerID;
            }
            set
            {
                base.OnPropertyChanging("CustomerID");
                _CustomerID = value;
                base.OnPropertyChanged("CustomerID");
            }
        }

        /// <summary>
        /// The setter stores the nullable Guid as given, null included, and raises both
        /// notifications around it like every other property.
        /// </summary>
        public System.Nullable<System.Guid> ParentID
        {
            get
            {
                return _ParentID;
            }
            set
            {
                base.OnPropertyChanging("ParentID");
                _ParentID = value;
                base.OnPropertyChanged("ParentID");
            }
        }

        public int TenantID
        {
            get
            {
                return _TenantID;
            }
            set
            {
                base.OnPropertyChanging("TenantID");
                _TenantID = value;
                base.OnPropertyChanged("TenantID");
            }
        }
    }

    /// <summary>
    /// QuestionAllocation row keyed by an auto-increment int, linking a question ID to optional
    /// inspection type, group and header IDs with integer Rank and Target values.
    /// </summary>
    public class QuestionAllocation : Microsoft.Synchronization.ClientServices.SQLite.SQLiteOfflineEntity
    {
        private int _ID;
        private int _QuestionID;
        private System.Nullable<int> _InspectionTypeID;
        private System.Nullable<System.Guid> _GroupID;
        /// <summary>
        /// Rank and Target are plain ints that default to 0; nothing in this class orders rows by
        /// Rank or checks Target against any bound.
        /// </summary>
        private int _Rank;
        private int _Target;
        /// <summary>
        /// QuestionHeaderID is nullable, like InspectionTypeID and GroupID above, so any of the
        /// three may be left null while QuestionID is always a number.
        /// </summary>
        private System.Nullable<int> _QuestionHeaderID;
        private int _TenantID;
        /// <summary>
        /// Same key pattern as Division: an auto-increment int ID that stays 0 until assigned.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.PrimaryKey()]
        [Microsoft.Synchronization.ClientServices.SQLite.AutoIncrement()]
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                base.OnPropertyChanging("ID");
                _ID = value;
                base.OnPropertyChanged("ID");
            }
        }

        public int QuestionID
        {
            get
            {
                return _QuestionID;
            }
            set
            {
                base.OnPropertyChanging("QuestionID");
                _QuestionID = value;
                base.OnPropertyChanged("QuestionID");
            }
        }

        public System.Nullable<int> InspectionTypeID
        {
            get
            {
                return _InspectionTypeID;
            }
            set
            {
                base.OnPropertyChanging("InspectionTypeID");
                _InspectionTypeID = value;
                base.OnPropertyChanged("InspectionTypeID");
            }
        }

        public System.Nullable<System.Guid> GroupID
        {
            get
            {
                return _GroupID;
            }
            set
            {
                base.OnPropertyChanging("GroupID");
                _GroupID = value;
                base.OnPropertyChanged("GroupID");
            }
        }

        public int Rank
        {
            get
            {
                return _Rank;
            }
            set
            {
                base.OnPropertyChanging("Rank");
                _Rank = value;
                base.OnPropertyChanged("Rank");
            }
        }

        public int Target
        {
            get
            {
                return _Target;
            }
            set
            {
                base.OnPropertyChanging("Target");
                _Target = value;
                base.OnPropertyChanged("Target");
            }
        }

        public System.Nullable<int> QuestionHeaderID
        {
            get
            {
                return _QuestionHeaderID;
            }
            set
            {
                base.OnPropertyChanging("QuestionHeaderID");
                _QuestionHeaderID = value;
                base.OnPropertyChanged("QuestionHeaderID");
            }
        }

        public int TenantID
        {
            get
            {
                return _TenantID;
            }
            set
            {
                base.OnPropertyChanging("TenantID");
                _TenantID = value;
                base.OnPropertyChanged("TenantID");
            }
        }
    }

    /// <summary>
    /// UserRole row pairing a user ID with a role ID, with no tenant column and no other data.
    /// </summary>
    public class UserRole : Microsoft.Synchronization.ClientServices.SQLite.SQLiteOfflineEntity
    {
        private int _UserID;
        private int _RoleID;
        /// <summary>
        /// Both UserID and RoleID carry PrimaryKey, so the key is the pair. For example, user 5
        /// with role 2 and user 5 with role 3 have different keys, while two rows of user 5 with
        /// role 2 share one.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.PrimaryKey()]
        public int UserID
        {
            get
            {
                return _UserID;
            }
            set
            {
                base.OnPropertyChanging("UserID");
                _UserID = value;
                base.OnPropertyChanged("UserID");
            }
        }

        /// <summary>
        /// Changing RoleID changes part of the row's key, and the base class is told of it through
        /// the same two notifications as any other property.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.PrimaryKey()]
        public int RoleID
        {
            get
            {
                return _RoleID;
            }
            set
            {
                base.OnPropertyChanging("RoleID");
                _RoleID = value;
                base.OnPropertyChanged("RoleID");
            }
        }
    }

    /// <summary>
    /// UserDivision row pairing a user ID with a division ID under a tenant.
    /// </summary>
    public class UserDivision : Microsoft.Synchronization.ClientServices.SQLite.SQLiteOfflineEntity
    {
        private int _UserID;
        private int _DivisionID;
        private int _TenantID;
        [Microsoft.Synchronization.ClientServices.SQLite.PrimaryKey()]
        public int UserID
        {
            get
            {
                return _UserID;
            }
            set
            {
                base.OnPropertyChanging("UserID");
                _UserID = value;
                base.OnPropertyChanged("UserID");
            }
        }

        /// <summary>
        /// DivisionID is the second half of the composite key with UserID; it is a plain int, not
        /// typed as the Division class, so no link to a Division row is checked here.
        /// </summary>
        [Microsoft.Synchronization.ClientServices.SQLite.PrimaryKey()]
        public int DivisionID
        {
            get
            {
                return _DivisionID;
            }
            set
            {
                base.OnPropertyChanging("DivisionID");
                _DivisionID = value;
                base.OnPropertyChanged("DivisionID");
            }
        }

        /// <summary>
        /// TenantID is not part of the key, so the same user and division pair cannot appear under
        /// two tenant values as separate rows.
        /// </summary>
        public int TenantID
        {
            get
            {
                return _TenantID;
            }
            set
            {
                base.OnPropertyChanging("TenantID");
                _TenantID = value;
                base.OnPropertyChanged("TenantID");
            }
        }
    }
}
