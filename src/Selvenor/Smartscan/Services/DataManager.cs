using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using Selvenor.Smartscan.Models;
using Selvenor.Smartscan.ViewModels;

using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(Selvenor.Smartscan.Services.DataManager))]

namespace Selvenor.Smartscan.Services
{
    /// <summary>
    /// The SmartScan Data Manager. Encapsulates all SmartScan data operations.
    /// Uses the unlying <see cref="SQLiteConnection"/> to perform all queries, inserts, updates and deletes.
    /// This is a Singleton class. To access it use <see cref="Current"/>
    /// </summary>
    public class DataManager : IDataManager
    {
        static DataManager current;

        /// <summary>
        /// Returns the SmartScan Singleton Data Manager instance.
        /// </summary>
        public static DataManager Current
        {
            // The instance is created on first access and reused afterwards.
            get { return current ?? (current = new DataManager()); }
        }

        internal string DatabaseName { get; private set; }

        private readonly string databaseFullPath;

        /// <summary>
        /// Initializes an instance of the <see cref="Selvenor.Smartscan.Services.DataManager"/> class.
        /// It determines the full pathname for the SmartScan database file, and stores it in <c>databaseFullPath</c>.
        /// </summary>
        public DataManager()
        {
            // The database file sits in the app's personal folder and is resolved once per
            // instance.
            DatabaseName = SessionViewModel.DatabaseName;
            
            var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        databaseFullPath = Path.Combine(folderPath, DatabaseName);
    }

    /// <summary>
    /// Provision the SQLite database.
    /// Only needs to be called the first time but can be called more than once without harm.
    /// Called from the LoginPage after successful login and user is allowed to use this app.
    /// </summary>
    public Task ProvisionDbAsync()
    {
        // Runs on a thread-pool thread so table creation does not block the caller. Every
        // statement is CREATE ... IF NOT EXISTS, so repeat calls leave existing data alone.
        return Task.Run(() =>
        {
            using (var conn = GetConnection())
            {
                // Tables are created before views because the views select from Group, Location
                // and CurrentInspection.
                CreateTables(conn);
                CreateViews(conn);
            }
        });
    }

        private void CreateTables(SQLiteConnection conn)
        {
            // SQLite-net's CreateTable adds missing tables and missing columns, but it does not
            // drop columns.
            conn.CreateTable<Folder>();
            conn.CreateTable<Question>();
            conn.CreateTable<Periodicity>();
            conn.CreateTable<Manufacturer>();
            conn.CreateTable<Status>();
            conn.CreateTable<Role>();
            conn.CreateTable<Group>();
            conn.CreateTable<Country>();
            conn.CreateTable<InspectionType>();
            conn.CreateTable<GroupCustomField>();
            conn.CreateTable<ExtField>();
            conn.CreateTable<GroupManufacturer>();
            conn.CreateTable<QuestionString>();
            conn.CreateTable<QuestionHeader>();
            conn.CreateTable<Company>();
            conn.CreateTable<Division>();
            conn.CreateTable<Assignee>();
            conn.CreateTable<User>();
            conn.CreateTable<Location>();
            conn.CreateTable<QuestionAllocation>();
            conn.CreateTable<UserRole>();
            conn.CreateTable<UserDivision>();
            conn.CreateTable<Item>();
            conn.CreateTable<CurrentInspection>();
            conn.CreateTable<HistoricalInspection>();
            conn.CreateTable<ExtFieldAnswer>();
            conn.CreateTable<GroupCustomFieldAnswer>();
            conn.CreateTable<CurrentQuestionAnswer>();
            conn.CreateTable<HistoricalQuestionAnswer>();
            conn.CreateTable<Document>();
            conn.CreateTable<FolderDocument>();

            // Additional tables

            var SQL = @"CREATE TABLE IF NOT EXISTS QueueItem (
                                    ItemID VARCHAR(36) NOT NULL,
                                    UserID INTEGER NOT NULL,
                                    CustomerID INTEGER NOT NULL,
                                    TimeStamp DATETIME NOT NULL  DEFAULT CURRENT_TIMESTAMP,
                                    PRIMARY KEY (ItemID, UserID))";

            this.ExecuteNonQuery(SQL, conn);

            SQL = @"CREATE TABLE IF NOT EXISTS LocalDocument (
                                    DocumentID VARCHAR(36) NOT NULL,
                                    Path VARCHAR(255),
                                    AlbumPath VARCHAR(255),
                                    Uploaded INTEGER NOT NULL,
                                    PRIMARY KEY (DocumentID))";

            this.ExecuteNonQuery(SQL, conn);
        }

        private void CreateViews(SQLiteConnection conn)
        {
            // FlatGroup flattens the group tree into one row per node, keyed by that node's own
            // ID, with its ancestors spread into g, sg and d columns. A Type 1 row fills only g. A
            // Type 2 row fills g and sg. A Type 4 row fills all three. An item's GroupID can
            // therefore point at any level and still join to a single row.
            var SQL = @"CREATE VIEW IF NOT EXISTS FlatGroup AS SELECT ID as ID, [Type], ID as gID, Name as gName, Photo as gPhoto,
                       null as sgID, null as sgName, null as sgPhoto,
                       null as dID, null as dName, null as dPhoto, 
                       ParentID, TenantID
                    FROM [Group]
                    WHERE (Type = 1)
                    UNION ALL
                    SELECT   SubGroup.ID as ID, SubGroup.[Type], [Group].ID AS gID, [Group].Name AS gName, [Group].Photo AS gPhoto,
                                 SubGroup.ID as sgID, SubGroup.Name as sgName, SubGroup.Photo as sgPhoto,
                                 null as dID, null as dName, null as dPhoto,
                                 SubGroup.ParentID, SubGroup.TenantID
                    FROM [Group] AS SubGroup
                          INNER JOIN [Group] AS [Group] ON SubGroup.ParentID = [Group].ID
                    WHERE (SubGroup.Type = 2)
                    UNION ALL
                    SELECT Descr.ID as ID, Descr.[Type], [Group].ID AS gID, [Group].Name AS gName, [Group].Photo AS gPhoto,
                                 SubGroup.ID as sgID, SubGroup.Name as sgName, SubGroup.Photo as sgPhoto,
                                 Descr.ID as dID, Descr.Name as dName, Descr.Photo as dPhoto,
                                 Descr.ParentID, Descr.TenantID
                    FROM [Group] AS SubGroup
                          INNER JOIN [Group] AS [Group] ON SubGroup.ParentID = [Group].ID
                          INNER JOIN [Group] AS Descr ON Descr.ParentID = SubGroup.ID
                    WHERE (Descr.[Type] = 4)";

            this.ExecuteNonQuery(SQL, conn);

            // FlatLocation does the same for two levels. A Type 1 location fills the l columns,
            // and a Type 2 sub-location fills both l (its parent) and sl.
            SQL = @"CREATE VIEW IF NOT EXISTS FlatLocation AS SELECT ID as ID, [Type], ID as lID, Name as lName, Latitude as lLatitude, Longitude as lLongitude,
                       CountryID as lCountryID, CustomerID as lCustomerID, null as slID, null as slName, null as slLatitude,
                       null as slLongitude, null as slCountryID, null as slCustomerID, ParentID, TenantID
                    FROM [Location]
                    WHERE ([Type] = 1)
                    UNION ALL
                    SELECT SubLoc.ID as ID, SubLoc.[Type], Loc.ID as lID, Loc.Name as lName, Loc.Latitude as lLatitude, Loc.Longitude as lLongitude,
                       Loc.CountryID as lCountryID, Loc.CustomerID as lCustomerID, SubLoc.ID as slID, SubLoc.Name as slName, SubLoc.Latitude as slLatitude,
                       SubLoc.Longitude as slLongitude, SubLoc.CountryID as slCountryID, SubLoc.CustomerID as slCustomerID, SubLoc.ParentID, SubLoc.TenantID
                    FROM [Location] AS SubLoc
                          INNER JOIN [Location] AS [Loc] ON SubLoc.ParentID = [Loc].ID
                    WHERE (SubLoc.[Type] = 2)";

            this.ExecuteNonQuery(SQL, conn);

            // LastCert exposes only rows flagged as the item's overall current certificate.
            // ApproveExam keeps that flag on at most one row per item.
            SQL = @"CREATE VIEW IF NOT EXISTS LastCert AS SELECT ID, JobNumber, PONumber, LastTestedOn, TestedOn, ValidPeriodStartOn,
                                         ValidPeriodEndOn, NextTestOn, ApprovedOn, IsApproved, CertNumber, Notes,
                                         LocationID, PeriodicityID, TypeID, StatusID, ExaminerID, ApproverID,
                                         ItemID, Result, CreatedOn, ModifiedOn, CreatedBy, TenantID
                                      FROM CurrentInspection
                                      WHERE IsCurrentCert = 1";

            this.ExecuteNonQuery(SQL, conn);

        }

        //
        // Databasse Helpers
        //

        internal bool TableExists(string tableName)
        {
            // ExecuteScalar returns null when no row matches, so a missing table yields false.
            var name = this.ExecuteScalar<string>("SELECT name FROM sqlite_master WHERE type='table' and name= ?", tableName);
            return name == tableName;
        }

        /// <summary>
        /// Checks whether the database file exists.
        /// </summary>
        /// <returns><c>true</c>, if the database file exists, <c>false</c> otherwise.</returns>
        public Task<bool> DatabaseExistsAsync()
        {
            return Task.Run(() => File.Exists(this.databaseFullPath));
        }

        /// <summary>
        /// Gets the user by username and active state.
        /// </summary>
        /// <returns>The user by username.</returns>
        /// <param name="username">Username.</param>
        public User GetUserByUsername(string username, bool active)
        {
            // The role filter means a user with none of these roles is never returned, even if the
            // username matches. LIMIT 1 stops a user with several matching roles from producing
            // duplicate rows.
            var sql = @"SELECT u.*
                            FROM User u, UserRole r
                            WHERE u.ID = r.UserID
                                AND r.RoleID IN ({0},{1},{2},{3},{4},{5})
                                AND u.UserName = ?
                                AND u.IsActive = ?
                            LIMIT 1";

            // The role IDs are formatted into the SQL. The username and active flag
            // stay bound parameters.
            sql = string.Format(sql, Convert.ToInt32(UserRoleEnum.ThirdPartyTenantManager), Convert.ToInt32(UserRoleEnum.ThirdPartyTenantSupervisor), Convert.ToInt32(UserRoleEnum.ThirdPartyTenantFieldOperator),
                Convert.ToInt32(UserRoleEnum.InHouseTenantManager), Convert.ToInt32(UserRoleEnum.InHouseTenantSupervisor), Convert.ToInt32(UserRoleEnum.InHouseTenantFieldOperator));
            
            var items = ExecuteQuery<User>(sql, username, active);
            return items.FirstOrDefault();
        }

        /// <summary>
        /// Gets the user by username.
        /// </summary>
        /// <returns>The user by username.</returns>
        /// <param name="username">Username.</param>
        public User GetUserByUsername(string username)
        {
            var sql = @"SELECT u.*
                            FROM User u, UserRole r
                            WHERE u.ID = r.UserID
                                AND r.RoleID IN ({0},{1},{2},{3},{4},{5})
                                AND u.UserName = ?
                            LIMIT 1";

            sql = string.Format(sql, Convert.ToInt32(UserRoleEnum.ThirdPartyTenantManager), Convert.ToInt32(UserRoleEnum.ThirdPartyTenantSupervisor), Convert.ToInt32(UserRoleEnum.ThirdPartyTenantFieldOperator),
                Convert.ToInt32(UserRoleEnum.InHouseTenantManager), Convert.ToInt32(UserRoleEnum.InHouseTenantSupervisor), Convert.ToInt32(UserRoleEnum.InHouseTenantFieldOperator));

            var items = ExecuteQuery<User>(sql, username);
            return items.FirstOrDefault();
        }

        /// <summary>
        /// Gets the list of divisions sorted by name. This list is used to populate a
        /// select element on the mobile screens.
        /// </summary>
        /// <returns>The divisions list.</returns>
        public IList<SelectOption<int>> GetDivisionsList()
        {
            var items = ExecuteQuery<SelectOption<int>>(@"SELECT ID as Value, Name as Text FROM Division ORDER BY Name");
            return items.ToList();
        }

        /// <summary>
        /// Gets the customers list sorted by name. This list is used to populate a
        /// select element on the mobile screens.
        /// </summary>
        /// <returns>The customers list.</returns>
        public IList<SelectOption<int>> GetCustomersList()
        {
            var SQL = "SELECT ID as Value, Name as Text FROM Company WHERE Role = " +
                      Convert.ToInt32(CompanyRoleEnum.Customer) + " ORDER BY Name";
            var items = ExecuteQuery<SelectOption<int>>(SQL);
            return items.ToList();
        }

        /// <summary>
        /// Gets the locations list for the specified customer. This list is sorted by name.
        /// </summary>
        /// <param name="customerId">Customer Id.</param>
        /// <returns>The locations list.</returns>
        public IList<SelectOption<Guid>> GetLocationsList(int customerId)
        {
            var SQL = @"SELECT ID as Value, Name as Text FROM Location WHERE CustomerID = ? AND Type = " +
                      Convert.ToInt32(LocationTypeEnum.Location) + " ORDER BY Name";
            var items = ExecuteQuery<SelectOption<Guid>>(SQL, customerId);
            return items.ToList();
        }

        public IList<SelectOption<Guid>> GetAssigneesList(int customerId)
        {
            var items = ExecuteQuery<SelectOption<Guid>>(@"SELECT ID as Value, Name as Text FROM Assignee 
                                                            WHERE CustomerID = ? ORDER BY Name", customerId);
            return items.ToList();
        }

        public IList<SelectOption<Guid>> GetAssigneesByName(int customerId, string name)
        {
            var items = ExecuteQuery<SelectOption<Guid>>(@"SELECT ID as Value, Name as Text FROM Assignee 
                                                            WHERE CustomerID = ? AND Name = ? ORDER BY Name", customerId, name);
            return items.ToList();
        }

        /// <summary>
        /// Gets the sub locations list for the specified location Id. This list is sorted by name.
        /// </summary>
        /// <param name="locationId">Location Id.</param>
        /// <param name="customerId">Id of the Customer that owns these locations.</param>
        /// <returns>The sub locations list.</returns>
        public IList<SelectOption<Guid>> GetSubLocationsList(Guid locationId, int customerId)
        {
            // The sub-location type, matching the view definition above.
            var SQL = @"SELECT ID as Value, Name as Text FROM Location WHERE ParentID = ? AND CustomerID = ? AND Type = {0}";
            SQL = string.Format(SQL, Convert.ToInt32(LocationTypeEnum.SubLocation));
            var items = ExecuteQuery<SelectOption<Guid>>(SQL, locationId, customerId);
            return items.ToList();
        }

        /// <summary>
        /// Lists exam types sorted by name.
        /// </summary>
        /// <returns>List of exam types.</returns>
        public IList<InspectionType> GetExamTypes()
        {
            var SQL = @"SELECT * FROM InspectionType ORDER BY Name";
            var items = ExecuteQuery<InspectionType>(SQL);
            return items.ToList();
        }

        /// <summary>
        /// Lists exam periodicities sorted by name.
        /// </summary> 
        /// <returns>List of periodicities.</returns>
        public IList<Periodicity> GetPeriodicities()
        {
            var SQL = @"SELECT * FROM Periodicity ORDER BY Name";
            var items = ExecuteQuery<Periodicity>(SQL);
            return items.ToList();
        }

        /// <summary>
        /// Finds active items by serial number. This is an exact match.
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="serialNo">The serial number.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> FindItemsBySerialNo(int divisionId, int customerId, string serialNo,
                                                         int pageOffset = 0, int pageSize = 0)
        {
            return FindItemsBySerialOrScanPattern(divisionId, customerId, serialNo, "=", "SerialID", pageOffset, pageSize);
        }

        /// <summary>
        /// Finds active items by serial number pattern. This searches for items using the specified
        /// serial number pattern. e.g. ABC will find serial numbers that start with ABC. As a wild card
        /// you can use an underscore character (_) to denote zero or more single characters. You can also
        /// use a percent character (%) to denote zero or more characters. For example, ABC% will find serial
        /// numbers that start with ABC, and ABC_ will find serial numbers that are four characters and start with ABC .
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="serialNoPattern">The serial number pattern.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> FindItemsBySerialNoPattern(int divisionId, int customerId, string serialNoPattern,
                                                                int pageOffset = 0, int pageSize = 0)
        {
            return FindItemsBySerialOrScanPattern(divisionId, customerId, serialNoPattern, "LIKE", "SerialID", pageOffset, pageSize);
        }

        /// <summary>
        /// Finds active items by their scan Id. This is an exact match.
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="scanId">The scan Id.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> FindItemsByScanId(int divisionId, int customerId, string scanId, int pageOffset = 0, int pageSize = 0)
        {
            return FindItemsBySerialOrScanPattern(divisionId, customerId, scanId, "=", "ScanID", pageOffset, pageSize);
        }

        /// <summary>
        /// Finds active items by scan Id pattern. This searches for items using the specified
        /// scan Id pattern. e.g. ABC will find scan Ids that start with ABC. As a wild card
        /// you can use an underscore character (_) to denote zero or more single characters. You can also
        /// use a percent character (%) to denote zero or more characters. For example, ABC% will find scan
        /// Ids that start with ABC, and ABC_ will find scan Ids that are four characters and start with ABC .
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="scanIdPattern">The scan Id pattern.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> FindItemsByScanIdPattern(int divisionId, int customerId, string scanIdPattern,
                                                              int pageOffset = 0, int pageSize = 0)
        {
            return FindItemsBySerialOrScanPattern(divisionId, customerId, scanIdPattern, "LIKE", "ScanID", pageOffset, pageSize);
        }

        private IList<ItemSummaryDto> FindItemsBySerialOrScanPattern(int divisionId, int customerId, string pattern, string op,
                                                                     string field, int pageOffset = 0, int pageSize = 0)
        {
            // The column and operator are formatted into the SQL text. Only the public wrappers
            // supply them, and always as fixed literals. The search value itself stays a bound
            // parameter.
            var        SQL = @"SELECT i.ID as ID, i.SerialID as SerialID,
                                g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as GroupsName,
                                i.CustomerID as CustomerID
                            FROM Item i INNER JOIN FlatGroup g ON i.GroupID = g.ID
                            WHERE i.IsActive = 1 AND i.DivisionID = ? AND i.CustomerID = ? AND i.{0} {1} ?";

            SQL = string.Format(SQL, field, op);
            // With LIKE, a backslash in the pattern escapes a literal % or _. Without the escape,
            // those characters are wildcards: % matches any run of characters and _ matches
            // exactly one.
            if (op == "LIKE")
                SQL += " ESCAPE '\\'";
            SQL += " ORDER BY i.SerialID";

            // A pageSize of 0 or less returns every row. For example, pageSize 20 with pageOffset
            // 40 returns rows 41 to 60 in SerialID order.
            if (pageSize > 0)
                SQL += " LIMIT " + pageSize + " OFFSET " + pageOffset;

            var items = ExecuteQuery<ItemSummaryDto>(SQL, divisionId, customerId, pattern);
            return items.ToList();
        }

        /// <summary>
        /// Finds active items by division and customer id.
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> FindItems(int divisionId, int customerId, int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT i.ID as ID, i.SerialID as SerialID,
                                    g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as GroupsName,
                                    i.CustomerID as CustomerID
                                FROM Item i INNER JOIN FlatGroup g ON i.GroupID = g.ID
                                WHERE i.IsActive = 1 AND i.DivisionID = ? AND i.CustomerID = ?
                                ORDER BY i.SerialID";

            if (pageSize > 0)
                SQL += " LIMIT " + pageSize + " OFFSET " + pageOffset;

            var items = ExecuteQuery<ItemSummaryDto>(SQL, divisionId, customerId);
            return items.ToList();
        }

        /// <summary>
        /// Finds active items by group id.
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="groupId">The group Id that these items must belong.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> FindItemsByGroupId(int divisionId, int customerId, Guid groupId,
                                                        int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT i.ID as ID, i.SerialID as SerialID,
                                    g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as GroupsName,
                                    i.CustomerID as CustomerID
                                FROM Item i INNER JOIN FlatGroup g ON i.GroupID = g.ID
                                WHERE i.IsActive = 1 AND i.DivisionID = ? AND i.CustomerID = ?
                                    AND (g.gID = ? OR g.sgID = ? OR g.dID = ?)
                                ORDER BY i.SerialID";

            if (pageSize > 0)
                SQL += " LIMIT " + pageSize + " OFFSET " + pageOffset;

            // The same group ID is bound against all three levels, so picking a group also finds
            // items filed under its sub-groups and descriptions.
            var items = ExecuteQuery<ItemSummaryDto>(SQL, divisionId, customerId, groupId, groupId, groupId);
            return items.ToList();
        }

        /// <summary>
        /// Finds active items by location id.
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="locationId">The location Id that these items could be in.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> FindItemsByLocationId(int divisionId, int customerId, Guid locationId,
                                                           int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT i.ID as ID, i.SerialID as SerialID,
                                g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as GroupsName,
                                i.CustomerID as CustomerID
                            FROM Item i INNER JOIN FlatGroup g ON i.GroupID = g.ID
                                INNER JOIN FlatLocation l ON i.LocationID = l.ID
                            WHERE i.IsActive = 1 AND i.DivisionID = ? AND i.CustomerID = ?
                                AND (l.lID = ? OR l.slID = ?)
                            ORDER BY i.SerialID";

            if (pageSize > 0)
                SQL += " LIMIT " + pageSize + " OFFSET " + pageOffset;

            // Picking a location also finds items placed in its sub-locations.
            var items = ExecuteQuery<ItemSummaryDto>(SQL, divisionId, customerId, locationId, locationId);
            return items.ToList();
        }

        /// <summary>
        /// Finds active items by both group id and location id.
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="groupId">The group Id that these items must belong.</param>
        /// <param name="locationId">The location Id that these items could be in.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> FindItemsByGroupIdAndLocationId(int divisionId, int customerId, Guid groupId,
                                                                     Guid locationId, int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT i.ID as ID, i.SerialID as SerialID,
                                g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as GroupsName,
                                i.CustomerID as CustomerID
                            FROM Item i INNER JOIN FlatGroup g ON i.GroupID = g.ID
                                INNER JOIN FlatLocation l ON i.LocationID = l.ID
                            WHERE i.IsActive = 1 AND i.DivisionID = ? AND i.CustomerID = ?
                                AND (g.gID = ? OR g.sgID = ? OR g.dID = ?)
                                AND (l.lID = ? OR l.slID = ?)
                            ORDER BY i.SerialID";

            if (pageSize > 0)
                SQL += " LIMIT " + pageSize + " OFFSET " + pageOffset;

            var items = ExecuteQuery<ItemSummaryDto>(SQL, divisionId, customerId, groupId, groupId, groupId, locationId, locationId);
            return items.ToList();
        }

        /// <summary>
        /// Check if a serial number is available in the specified customer.
        /// </summary>
        /// <param name="customerId">Id of the Customer that owns this asset/item.</param>
        /// <param name="serialNo">The new serial number.</param>
        /// <returns><c>true</c> if the serial number is available to use, <c>false</c> otherwise.</returns>
        public bool SerialNoAvailable(int customerId, string serialNo)
        {
            // The check covers one customer only, so the same serial number may be used by
            // different customers.
            var SQL = @"SELECT EXISTS(SELECT 1
                                        FROM Item
                                        WHERE CustomerID = ? AND SerialID = ?
                                    LIMIT 1)";
            var exists = ExecuteScalar<int>(SQL, customerId, serialNo);
            // EXISTS yields 1 or 0, so the serial number is free only when no item of this
            // customer has it, whether that item is active or not.
            return exists == 0;
        }

        /// <summary>
        /// Lists groups of equipment with Type = 1; sorted by name.
        /// </summary> 
        /// <returns>List of groups.</returns>
        public IList<SelectOption<Guid>> GetGroupsList()
        {
            var SQL = @"SELECT ID as Value, Name as Text FROM [Group] WHERE Type = " +
                      Convert.ToInt32(GroupTypeEnum.Group) + " ORDER BY Name";
            var items = ExecuteQuery<SelectOption<Guid>>(SQL);
            return items.ToList();
        }

        /// <summary>
        /// Lists subgroups of equipment with Type = 2 and with the specified parent; sorted by name.
        /// </summary> 
        /// <param name="groupId">Id of the group.</param>
        /// <returns>List of subgroups.</returns>
        public IList<SelectOption<Guid>> GetSubGroupsList(Guid groupId)
        {
            var SQL = @"SELECT ID as Value, Name as Text FROM [Group] WHERE ParentID = ? AND Type = " +
                      Convert.ToInt32(GroupTypeEnum.SubGroup) + " ORDER BY Name";
            var items = ExecuteQuery<SelectOption<Guid>>(SQL, groupId);
            return items.ToList();
        }

        /// <summary>
        /// Lists descriptions of equipment with Type = 4 with the specified parent (subgroup) ; sorted by name.
        /// </summary> 
        /// <param name="subGroupId">Id of the subgroup.</param>
        /// <returns>List of descriptions.</returns>
        public IList<SelectOption<Guid>> GetDescriptionsList(Guid subGroupId)
        {
            var SQL = @"SELECT ID as Value, Name as Text FROM [Group] WHERE ParentID = ? AND Type = " +
                      Convert.ToInt32(GroupTypeEnum.Description) + " ORDER BY Name";
            var items = ExecuteQuery<SelectOption<Guid>>(SQL, subGroupId);
            return items.ToList();
        }

        /// <summary>
        /// Lists all manufacturers; sorted by name.
        /// </summary> 
        /// <returns>List of manufacturers.</returns>
        public IList<SelectOption<Guid>> GetManufacturersList()
        {
            var items = ExecuteQuery<SelectOption<Guid>>(@"SELECT ID as Value, Name as Text FROM Manufacturer ORDER BY Name");
            return items.ToList();
        }

        /// <summary>
        /// Lists folders (documents) filtered by target; sorted by name.
        /// </summary> 
        /// <param name="folderTarget">One of the FolderTargetEnum views.</param>
        /// <returns>List of folders.</returns>
        public IList<SelectOption<int>> GetFoldersList(FolderTargetEnum folderTarget)
        {
            var SQL = @"SELECT ID as Value, Name as Text FROM Folder WHERE Target = ? ORDER BY Name";
            // The enum is bound as its integer value.
            var items = ExecuteQuery<SelectOption<int>>(SQL, folderTarget);
            return items.ToList();
        }

        /// <summary>
        /// Gets all item extended fields.
        /// </summary>
        /// <returns>The item extended fields.</returns>
        public IList<ExtFieldDto> GetExtFields()
        {
            var SQL = @"SELECT x.ID as ExtFieldID, x.QuestionID as QuestionID, x.Rank as Rank,
                                           q.Text as Text, q.Help as Help, q.DefaultAnswer as DefaultAnswer,
                                           q.IsRequired as IsRequired, q.AnswerType as AnswerType,
                                           q.AnswerWidget as AnswerWidget, q.AnswerChoices as AnswerChoices,
                                           q.DefaultAnswer as Answer
                                       FROM ExtField x INNER JOIN Question q ON x.QuestionID = q.ID
                                       WHERE (q.IsActive = 1)
                                       ORDER BY x.Rank";

            var items = ExecuteQuery<ExtFieldDto>(SQL);
            return items.ToList();
        }

        /// <summary>
        /// Given a group Id it returns the group extended fields applicable for this group Id.
        /// This includes the exended fields of its sub-groups and descriptions. Additionally, it
        /// also returns the answer given to these extended fields; in other words, it returns an
        /// item's group extended fields with current values for each of these fields.
        /// </summary>
        /// <param name="groupId">The group id.</param>
        /// <returns>The group extended fields with answers.</returns>
        public IList<GroupExtFieldDto> GetGroupExtFields(Guid groupId)
        {
            using (var conn = this.GetConnection())
            {
                // get any sub-group and or description for this group
                var SQL = @"SELECT gID as Item1, sgID as Item2, dID as Item3 FROM FlatGroup WHERE ID = ?";
                // First throws if the group ID has no FlatGroup row. The string triplet holds NULL
                // for levels the group does not have.
                var dto = ExecuteQuery<Triplet<string, string, string>>(SQL, conn, groupId).First();

                var gID = dto.Item1;
                var sgID = dto.Item2;
                var dID = dto.Item3;

                SQL = @"SELECT x.ID as GroupExtFieldID, x.QuestionID as QuestionID, x.Rank as Rank,
                                  q.Text as Text, q.Help as Help, q.DefaultAnswer as DefaultAnswer,
                                  q.IsRequired as IsRequired, q.AnswerType as AnswerType,
                                  q.AnswerWidget as AnswerWidget, q.AnswerChoices as AnswerChoices,
                                  q.DefaultAnswer as Answer
                              FROM GroupCustomField x INNER JOIN Question q ON x.QuestionID = q.ID
                              WHERE (q.IsActive = 1)
                              AND ({0})
                              ORDER BY x.Rank";

                IEnumerable<GroupExtFieldDto> items;
                // The WHERE clause gets one placeholder per level actually present, starting from
                // the deepest. NULL levels are left out rather than bound, so the number of
                // placeholders always matches the arguments.
                if (dID != null)
				{
                  SQL = string.Format(SQL, "x.GroupID = ? OR x.GroupID = ? OR x.GroupID = ?");
                  items = ExecuteQuery<GroupExtFieldDto>(SQL, conn, gID, sgID, dID);  
				}
				else if (sgID != null)
				{
					SQL = string.Format(SQL, "x.GroupID = ? OR x.GroupID = ?");
					items = ExecuteQuery<GroupExtFieldDto>(SQL, conn, gID, sgID);
				}
				else
				{
					SQL = string.Format(SQL, "x.GroupID = ?");
					items = ExecuteQuery<GroupExtFieldDto>(SQL, conn, gID);
				}

                return items.ToList();
            }
        }

        /// <summary>
        /// Given an exam type id and group Id it returns a complete exam with all applicable questions.
        /// </summary>
        /// <param name="examTypeId">The exam type id.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns>Exam question list.</returns>
        public IList<ExamQuestionDto> GetExamQuestions(int examTypeId, Guid groupId)
        {
            using (var conn = this.GetConnection())
            {
                // get any sub-group and or description for this group
                var SQL = @"SELECT gID as Item1, sgID as Item2, dID as Item3 FROM FlatGroup WHERE ID = ?";
                // This lookup resolves the group's ancestors, so questions allocated to any of
                // them also apply.
                var dto = ExecuteQuery<Triplet<string, string, string>>(SQL, conn, groupId).First();

                SQL = @"SELECT q.ID AS QuestionID, q.Text AS Text, q.Help AS Help, q.DefaultAnswer AS DefaultAnswer, q.DefaultAnswer AS Answer,
                                            q.IsRequired AS IsRequired, q.AnswerType AS AnswerType, q.AnswerWidget AS AnswerWidget,
                                            q.AnswerChoices AS AnswerChoices, q.IsActive AS IsActive, qa.Rank AS Rank, null AS DocumentID,
                                            qh.ID as HeaderID, qh.Name as HeaderName, qh.Rank AS HeaderRank, qa.Target AS Target,
                                            null AS Notes, null AS InspectionID, q.TenantID AS TenantID
                                    FROM Question q INNER JOIN QuestionAllocation qa ON q.ID = qa.QuestionID
                                        LEFT JOIN (SELECT * FROM QuestionHeader WHERE InspectionTypeID = ?) qh ON qa.QuestionHeaderID = qh.ID
                                    WHERE (q.IsActive = 1) AND (qa.InspectionTypeID = ?) AND (qa.GroupID IS NULL OR {0})
                                    ORDER BY qh.Rank, qa.Rank";

                IEnumerable<ExamQuestionDto> items;
                if (dto.Item3 != null)
				{
					SQL = string.Format(SQL, "qa.GroupID = ? OR qa.GroupID = ? OR qa.GroupID = ?");
					items = ExecuteQuery<ExamQuestionDto>(SQL, conn, examTypeId, examTypeId, dto.Item1, dto.Item2, dto.Item3);
				}
				else if (dto.Item2 != null)
				{
					SQL = string.Format(SQL, "qa.GroupID = ? OR qa.GroupID = ?");
					items = ExecuteQuery<ExamQuestionDto>(SQL, conn, examTypeId, examTypeId, dto.Item1, dto.Item2);
				}
				else
				{
					SQL = string.Format(SQL, "qa.GroupID = ?");
					items = ExecuteQuery<ExamQuestionDto>(SQL, conn, examTypeId, examTypeId, dto.Item1);
				}

                return items.ToList();
            }
        }

        /// <summary>
        /// Lists exam statuses; sorted by rank.
        /// </summary> 
        /// <returns>List of statuses.</returns>
        public IList<SelectOption<int>> GetStatusesList()
        {
            var items = ExecuteQuery<SelectOption<int>>(@"SELECT ID as Value, Name as Text FROM Status ORDER BY Rank");
            return items.ToList();
        }


        public IList<SelectOption<Guid>> GetLocationsByName(int customerId, string name, Guid? parentId = null)
        {
            // With no parent, IS NULL is used because ParentID = NULL never matches. This
            // restricts the search to top-level locations.
            var SQL = string.Format("SELECT ID as Value, Name as Text FROM Location WHERE CustomerID = ? AND Name = ? AND ParentID {0} ORDER BY Name",
                parentId.HasValue ? "= ?" : "IS NULL");
            var items = parentId.HasValue ? 
                ExecuteQuery<SelectOption<Guid>>(SQL, customerId, name, parentId) : 
                ExecuteQuery<SelectOption<Guid>>(SQL, customerId, name);
            return items.ToList();
        }


        /// <summary>
        /// Insert a group into the groups table.
        /// </summary>
        /// <param name="grp">A group object.</param>
        public void InsertGroup(Group grp)
        {
            var SQL = @"INSERT INTO [Group](ID, Name, Photo, Notes, Type, ParentID, TenantID)
                                        VALUES(?, ?, ?, ?, ?, ?, ?)";
            this.ExecuteNonQuery(SQL, grp.ID, grp.Name, grp.Photo, grp.Notes, grp.Type, grp.ParentID, grp.TenantID);
        }

        /// <summary>
        /// Get all groups and subgroups by name and parent.
        /// </summary>
        /// <param name="name">Group name.</param>
        /// <param name="parentId">Parent Id or null for groups.</param>
        /// <returns></returns>
        public IList<SelectOption<Guid>> GetGroupsByName(string name, Guid? parentId = null)
        {
            var SQL = string.Format("SELECT ID as Value, Name as Text FROM [Group] WHERE Name = ? AND ParentID {0} ORDER BY Name",
                parentId.HasValue ? "= ?" : "IS NULL");
            // Without a parent, only top-level groups are matched, and a sub-group with the same
            // name is not returned.
            var items = parentId.HasValue ? ExecuteQuery<SelectOption<Guid>>(SQL, name, parentId) : ExecuteQuery<SelectOption<Guid>>(SQL, name);

            return items.ToList();
        }

        /// <summary>
        /// Insert a manufacturer into the manufacturers table. 
        /// </summary>
        /// <param name="manufacturer">A manufacturer object.</param>
        public void InsertManufacturer(Manufacturer manufacturer)
        {
            var SQL = @"INSERT INTO Manufacturer(ID, Name, TenantID)
                                        VALUES(?, ?, ?)";
            this.ExecuteNonQuery(SQL, manufacturer.ID, manufacturer.Name, manufacturer.TenantID);
        }

        /// <summary>
        /// Get all manufacturers by name.
        /// </summary>
        /// <param name="name">Manufacturer name.</param>
        /// <returns></returns>
        public IList<SelectOption<Guid>> GetManufacturersByName(string name)
        {
            var items = ExecuteQuery<SelectOption<Guid>>(@"SELECT ID as Value, Name as Text FROM Manufacturer
                                                            WHERE Name = ? ORDER BY Name", name);
            return items.ToList();
        }

        /// <summary>
        /// Finds active items that must be synchronised.
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="lastSyncDate">Last sync time.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> GetAwaitingSyncItems(int divisionId, int customerId, DateTime lastSyncDate,
                                                          int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT i.ID as ID, i.SerialID as SerialID,
                                        g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as GroupsName,
                                        i.CustomerID as CustomerID
                                    FROM Item_tracking t
                                        LEFT JOIN Item i on t.ID = i.ID
                                        LEFT JOIN FlatGroup g ON i.GroupID = g.ID
                                    WHERE (t.Oem_IsTombStone = 1 OR t.Oem_IsDirty = 1 )
                                        AND t.Oem_LastModifiedDate > ? AND i.DivisionID = ? AND i.CustomerID = ?
                                    ORDER BY i.SerialID";
            if (pageSize > 0)
                SQL += $" LIMIT {pageSize} OFFSET {pageOffset}";

            var items = ExecuteQuery<ItemSummaryDto>(SQL, lastSyncDate, divisionId, customerId);
            return items.ToList();
        }

        /// <summary>
        /// Finds exams that must be synchronised.
        /// </summary>
        /// <param name="lastSyncDate">The last date this user has synchronised.</param>
        /// <param name="pageOffset">The page offset.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>The exams awaiting synchronisation.</returns>
        public IList<InspectionSummaryDto> GetAwaitingSyncExams(DateTime lastSyncDate, int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT  x.ID as ID, i.ID as ItemID, i.SerialID as ItemSerialID,
                                        g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as ItemGroupsName,
                                        i.CustomerID as CustomerID, x.TestedOn as TestedOn, x.NextTestOn as NextTestOn
                                    FROM CurrentInspection_tracking t
                                        LEFT JOIN CurrentInspection x on t.ID = x.ID
                                        LEFT JOIN Item i on x.ItemID = i.ID
                                        LEFT JOIN FlatGroup g on i.GroupID = g.ID
                                    WHERE (t.Oem_IsTombStone = 1 OR t.Oem_IsDirty = 1 )
                                        AND t.Oem_LastModifiedDate > ?
                                    ORDER BY i.SerialID";
            if (pageSize > 0)
                SQL += $" LIMIT {pageSize} OFFSET {pageOffset}";

            var items = ExecuteQuery<InspectionSummaryDto>(SQL, lastSyncDate);
            return items.ToList();
        }

        /// <summary>
        /// Finds exams that must be synchronised. 
        /// </summary>
        /// <param name="divisionId">Division Id that owns the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="lastSyncDate">The last date this user has synchronised.</param>
        /// <param name="pageOffset">The page offset.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>The exams awaiting synchronisation.</returns>
        public IList<InspectionSummaryDto> GetAwaitingSyncExams(int divisionId, int customerId, DateTime lastSyncDate,
                                                                int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT  x.ID as ID, i.ID as ItemID, i.SerialID as ItemSerialID,
                                        g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as ItemGroupsName,
                                        i.CustomerID as CustomerID, x.TestedOn as TestedOn, x.NextTestOn as NextTestOn
                                    FROM CurrentInspection_tracking t
                                        LEFT JOIN CurrentInspection x on t.ID = x.ID
                                        LEFT JOIN Item i on x.ItemID = i.ID
                                        LEFT JOIN FlatGroup g on i.GroupID = g.ID
                                    WHERE (t.Oem_IsTombStone = 1 OR t.Oem_IsDirty = 1 )
                                        AND t.Oem_LastModifiedDate > ? AND i.DivisionID = ? AND i.CustomerID = ?
                                    ORDER BY i.SerialID";
            if (pageSize > 0)
                SQL += $" LIMIT {pageSize} OFFSET {pageOffset}";

            var items = ExecuteQuery<InspectionSummaryDto>(SQL, lastSyncDate, divisionId, customerId);
            return items.ToList();
        }

        /// <summary>
        /// Gets the exams overdue.
        /// </summary>
        /// <param name="divisionId">The division identifier.</param>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="overdueDays">The overdue days.</param>
        /// <param name="pageOffset">The page offset.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public IEnumerable<InspectionSummaryDto> GetExamsOverdue(int divisionId, int customerId, int overdueDays,
                                                                 int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT  x.ID as ID, i.ID as ItemID, i.SerialID as ItemSerialID,
                                        g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as ItemGroupsName,
                                        i.CustomerID as CustomerID, x.TestedOn as TestedOn, x.NextTestOn as NextTestOn
                                    FROM CurrentInspection x
                                        INNER JOIN Item i on x.ItemID = i.ID
                                        INNER JOIN FlatGroup g on i.GroupID = g.ID
                                    WHERE i.IsActive = 1 AND x.IsCurrentCert = 1 AND i.DivisionID = ? AND i.CustomerID = ?
                                         AND date('now', '-{0} days') <= date(x.ValidPeriodEndOn) AND date(x.ValidPeriodEndOn) < date('now')
                                    ORDER BY x.ValidPeriodEndOn DESC, i.SerialID";

            // overdueDays is formatted into the date modifier, so a negative value reverses the
            // window's meaning.
            SQL = string.Format(SQL, overdueDays);

            if (pageSize > 0)
                SQL += $" LIMIT {pageSize} OFFSET {pageOffset}";

            var items = ExecuteQuery<InspectionSummaryDto>(SQL, divisionId, customerId);
            return items.ToList();
        }

        /// <summary>
        /// Gets the exams todaydue.
        /// </summary>
        /// <param name="divisionId">The division identifier.</param>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="pageOffset">The page offset.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public IEnumerable<InspectionSummaryDto> GetExamsTodaydue(int divisionId, int customerId,
                                                                  int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT  x.ID as ID, i.ID as ItemID, i.SerialID as ItemSerialID,
                                        g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as ItemGroupsName,
                                        i.CustomerID as CustomerID, x.TestedOn as TestedOn, x.NextTestOn as NextTestOn
                                    FROM CurrentInspection x
                                        INNER JOIN Item i on x.ItemID = i.ID
                                        INNER JOIN FlatGroup g on i.GroupID = g.ID
                                    WHERE i.IsActive = 1 AND x.IsCurrentCert = 1 AND i.DivisionID = ? AND i.CustomerID = ?
                                         AND date(x.ValidPeriodEndOn) = date('now')
                                    ORDER BY i.SerialID";

            if (pageSize > 0)
                SQL += $" LIMIT {pageSize} OFFSET {pageOffset}";

            var items = ExecuteQuery<InspectionSummaryDto>(SQL, divisionId, customerId);
            return items.ToList();
        }

        /// <summary>
        /// Gets the exams soondue.
        /// </summary>
        /// <param name="divisionId">The division identifier.</param>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="soondueDays">The soondue days.</param>
        /// <param name="pageOffset">The page offset.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns></returns>
        public IEnumerable<InspectionSummaryDto> GetExamsSoondue(int divisionId, int customerId, int soondueDays,
                                                                 int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT  x.ID as ID, i.ID as ItemID, i.SerialID as ItemSerialID,
                                        g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as ItemGroupsName,
                                        i.CustomerID as CustomerID, x.TestedOn as TestedOn, x.NextTestOn as NextTestOn
                                    FROM CurrentInspection x
                                        INNER JOIN Item i on x.ItemID = i.ID
                                        INNER JOIN FlatGroup g on i.GroupID = g.ID
                                    WHERE i.IsActive = 1 AND x.IsCurrentCert = 1 AND i.DivisionID = ? AND i.CustomerID = ?
                                         AND date('now') < date(x.ValidPeriodEndOn) AND date(x.ValidPeriodEndOn) <= date('now', '+{0} days')
                                    ORDER BY x.ValidPeriodEndOn ASC, i.SerialID";

            SQL = string.Format(SQL, soondueDays);

            if (pageSize > 0)
                SQL += $" LIMIT {pageSize} OFFSET {pageOffset}";

            var items = ExecuteQuery<InspectionSummaryDto>(SQL, divisionId, customerId);
            return items.ToList();
        }

        /// <summary>
        /// Fetch all the fields of an item including all its extended fields.
        /// </summary>
        /// <param name="id">The item Id.</param>
        /// <returns>All the fields of an item and its extended fields.</returns>
        public ItemShowDto GetItemDetails(Guid id)
        {
            using (var conn = this.GetConnection())
            {
                // query the item 
                var SQL = @" SELECT i.ID as ID, i.SerialID as SerialID, i.ScanID as ScanID, i.ORCertNo as ORCertNo,
                                      i.Notes as Notes, i.IsFixed as IsFixed, c.Name as CustomerName,
                                      g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as GroupName,
                                      m.Name as ManufacturerName, d.Name as DivisionName,
                                      l.lName || coalesce(', ' || l.slName, '') as LocationName, a.Name as AssigneeName
                                FROM Item i INNER JOIN Company c ON i.CustomerID = c.ID
                                  INNER JOIN FlatGroup g ON i.GroupID = g.ID
                                  INNER JOIN FlatLocation l ON i.LocationID = l.ID
                                  INNER JOIN Division d ON i.DivisionID = d.ID
                                  LEFT JOIN Assignee a ON i.AssigneeID = a.ID
                                  LEFT JOIN Manufacturer m ON i.ManufacturerID = m.ID
                                WHERE i.ID = ?";

                // First throws when the item is missing, or when any inner join fails: the
                // company, group, location and division must all exist. Assignee and manufacturer
                // may be absent.
                var dto = ExecuteQuery<ItemShowDto>(SQL, conn, id).First();

                // is there an exam (if so get last status, nextteston and testedon
                SQL = @"SELECT li.ID as ID, date(li.TestedOn) as TestedOn, date(li.NextTestOn) as NextTestOn,
                                li.TypeID as TypeID, it.Name as ExamTypeName, li.Result as Result, s.Name as StatusName,
                                li.Notes as ExamNotes
                            FROM LastCert li
                                INNER JOIN Status s ON li.StatusID = s.ID
                                INNER JOIN InspectionType it ON li.TypeID = it.ID                                
                            WHERE li.ItemID = ?";

                // Without a current certificate the exam fields are left at their defaults. date()
                // trims the timestamps to their date part.
                var examDto = ExecuteQuery<ItemShowDto>(SQL, conn, id).FirstOrDefault();

                if (examDto != null)
                {
                    dto.TestedOn = examDto.TestedOn;
                    dto.NextTestOn = examDto.NextTestOn;
                    dto.StatusName = examDto.StatusName;
                    dto.ExamNotes = examDto.ExamNotes;
                    dto.ExamTypeName = examDto.ExamTypeName;
                }

                // UNION drops identical rows, so the same text, answer and rank coming from both
                // field kinds appears once. The result is sorted by rank across both sets.
                SQL = @"SELECT q.Text AS Text, xa.Value AS Answer, x.Rank as Rank
                            FROM Question q INNER JOIN ExtField x ON q.ID = x.QuestionID
                                  INNER JOIN ExtFieldAnswer xa ON q.ID = xa.QuestionID
                            WHERE (xa.ItemID = ?)
                            UNION
                            SELECT q.Text AS Text, xa.Value AS Answer, x.Rank as Rank
                            FROM Question q INNER JOIN GroupCustomField x ON q.ID = x.QuestionID
                                  INNER JOIN GroupCustomFieldAnswer xa ON q.ID = xa.QuestionID
                            WHERE (xa.ItemID = ?)
                            ORDER BY x.Rank";

                dto.ExtFieldDtos = ExecuteQuery<ExtFieldDto>(SQL, conn, id, id).ToList();

                return dto;
            }
        }

        /// <summary>
        /// Fetch all the fields of an item including all its extended fields.
        /// </summary>
        /// <param name="id">The item Id.</param>
        /// <returns>The item with all its extended fields.</returns>
        public ItemEditDto GetItemForEdit(Guid id)
        {
            using (var conn = this.GetConnection())
            {
                // query the item 
                var SQL = @"SELECT i.ID as ID, i.SerialID as SerialID, i.ScanID as ScanID,
                                    i.ORCertNo as ORCertNo, i.Notes as Notes, i.IsFixed as IsFixed, i.IsActive as IsActive,
                                    i.AssigneeID as AssigneeID, i.ManufacturerID as ManufacturerID, i.CustomerID as CustomerID,
                                    i.DivisionID as DivisionID, l.lID as LocationID, l.slID as SubLocationID, i.FromMobile as FromMobile,
                                    i.CreatedOn as CreatedOn, i.ModifiedOn as ModifiedOn, i.CreatedBy as CreatedBy,
                                    g.gID as GroupID, g.sgID as SubGroupID, g.dID as DescriptionID, d.Name as DivisionName, c.Name as CustomerName
                                FROM Item i INNER JOIN FlatGroup g ON i.GroupID = g.ID
                                    INNER JOIN FlatLocation l ON i.LocationID = l.ID
                                    INNER JOIN Division d ON i.DivisionID = d.ID
                                    INNER JOIN Company c ON i.CustomerID = c.ID
                                WHERE i.ID = ? AND i.IsActive = 1";

                // First throws for an inactive or missing item.
                var dto = ExecuteQuery<ItemEditDto>(SQL, conn, id).First();

                dto.ExtFieldDtos = GetItemExtFieldsWithAnswers(id, conn);
                // The item's own group levels come from FlatGroup, so its group fields are listed
                // together with any answers.
                dto.GroupExtFieldDtos = GetItemGroupExtFieldsWithAnswers(id, conn, dto.GroupID, dto.SubGroupID, dto.DescriptionID);

                return dto;
            }
        }

        /// <summary>
        /// Insert item into the items table.
        /// </summary>
        /// <param name="item">An item object.</param>
        public void InsertItem(Item item)
        {
            using (var conn = this.GetConnection())
            {
                try
                {
                    // The item and all its answers commit together. Any failure rolls back and
                    // rethrows.
                    this.BeginTransaction(conn);

                    var SQL = @"INSERT INTO Item(ID, SerialID, ScanID, ORCertNo, Notes, IsActive, IsFixed, GroupID,
                                                   LocationID, AssigneeID, ManufacturerID, CustomerID, DivisionID, FromMobile, CreatedOn,
                                                   ModifiedOn, CreatedBy, TenantID)
                                        VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                    this.ExecuteNonQuery(SQL, conn, item.ID, item.SerialID, item.ScanID, item.ORCertNo, item.Notes,
                        item.IsActive, item.IsFixed, item.GroupID, item.LocationID, item.AssigneeID, item.ManufacturerID,
                        item.CustomerID, item.DivisionID, item.FromMobile, item.CreatedOn, item.ModifiedOn, item.CreatedBy, item.TenantID);

                    SQL = @"INSERT INTO ExtFieldAnswer(QuestionID, ItemID, Value, DocumentID, TenantID)
                                    VALUES(?, ?, ?, ?, ?)";

                    // Each answer uses its own ItemID value, which must equal item.ID for the
                    // answer to belong to this item.
                    foreach (var x in item.ExtFieldAnswers)
                    {
                        this.ExecuteNonQuery(SQL, conn, x.QuestionID, x.ItemID, x.Value, x.DocumentID, x.TenantID);
                    }

                    SQL = @"INSERT INTO GroupCustomFieldAnswer(QuestionID, ItemID, Value, DocumentID, TenantID)
                                    VALUES(?, ?, ?, ?, ?)";

                    foreach (var x in item.GroupCustomFieldAnswers)
                    {
                        this.ExecuteNonQuery(SQL, conn, x.QuestionID, x.ItemID, x.Value, x.DocumentID, x.TenantID);
                    }

                    this.CommitTransaction(conn);
                }
                catch (Exception)
                {
                    this.RollbackTransaction(conn);
                    throw;
                }
            }
        }

        /// <summary>
        /// Update item with all its extended fields.
        /// </summary>
        /// <param name="item">The item to update.</param>
        public void UpdateItem(Item item)
        {
            using (var conn = this.GetConnection())
            {
                try
                {
                    this.BeginTransaction(conn);

                    // Every column is overwritten from the item, including CreatedOn and
                    // CreatedBy. The caller must pass the full existing values.
                    var SQL = @"UPDATE Item SET SerialID = ?, ScanID = ?, ORCertNo = ?, Notes = ?, IsActive = ?, IsFixed = ?, GroupID = ?,
                                                   LocationID = ?, AssigneeID = ?, ManufacturerID = ?, CustomerID = ?, DivisionID = ?, FromMobile = ?, CreatedOn = ?,
                                                   ModifiedOn = ?, CreatedBy = ?, TenantID = ?
                                    WHERE ID = ?";
                    this.ExecuteNonQuery(SQL, conn, item.SerialID, item.ScanID, item.ORCertNo, item.Notes, item.IsActive, item.IsFixed,
                        item.GroupID, item.LocationID, item.AssigneeID, item.ManufacturerID, item.CustomerID, item.DivisionID, item.FromMobile,
                        item.CreatedOn, item.ModifiedOn, item.CreatedBy, item.TenantID, item.ID);

                    // All answers are deleted and then rewritten from the item. An answer missing
                    // from item.ExtFieldAnswers is gone once the transaction commits.
                    SQL = @"DELETE FROM ExtFieldAnswer WHERE ItemID = ?";
                    this.ExecuteNonQuery(SQL, conn, item.ID);

                    SQL = @"DELETE FROM GroupCustomFieldAnswer WHERE ItemID = ?";
                    this.ExecuteNonQuery(SQL, conn, item.ID);

                    var efaDtos = GetItemExtFieldAnswers(item.ID, conn);
                    // INSERT OR REPLACE lets a duplicate QuestionID in the list replace the
                    // earlier row instead of failing, assuming the table has a key that covers it.
                    SQL = @"INSERT OR REPLACE INTO ExtFieldAnswer(QuestionID, ItemID, Value, DocumentID, TenantID)
                                    VALUES(?, ?, ?, ?, ?)";

                    foreach (var x in item.ExtFieldAnswers)
                    {
                        this.ExecuteNonQuery(SQL, conn, x.QuestionID, x.ItemID,  x.Value, x.DocumentID, x.TenantID);
                    }

                    SQL = @"INSERT INTO GroupCustomFieldAnswer(QuestionID, ItemID, Value, DocumentID, TenantID)
                                    VALUES(?, ?, ?, ?, ?)";

                    foreach (var x in item.GroupCustomFieldAnswers)
                    {
                        this.ExecuteNonQuery(SQL, conn, x.QuestionID, x.ItemID, x.Value, x.DocumentID, x.TenantID);
                    }

                    this.CommitTransaction(conn);
                }
                catch (Exception)
                {
                    this.RollbackTransaction(conn);
                    throw;
                }
            }
        }

        public void SetLastLoginOn(int userId)
        {
            var SQL = @"UPDATE User SET LastLoginOn = ? WHERE ID = ?";
            // The login time is stored with the local offset, while approval times below use UTC.
            this.ExecuteNonQuery(SQL, DateTimeOffset.Now, userId);
        }

        /// <summary>
        /// Insert an assignee. 
        /// </summary>
        /// <param name="assignee">An assignee object.</param>
        public void InsertAssignee(Assignee assignee)
        {
            this.ExecuteNonQuery(@"INSERT INTO Assignee(ID, Name, customerID, TenantID) VALUES(?, ?, ?, ?)",
                assignee.ID, assignee.Name, assignee.CustomerID, assignee.TenantID);
        }

        /// <summary>
        /// Insert a location. 
        /// </summary>
        /// <param name="location">A location object.</param>
        public void InsertLocation(Location location)
        {
            var SQL = @"INSERT INTO Location(ID, Name, AddressLine1, AddressLine2, City, Region, PostCode,
                                                CountryID, Type, CustomerID, ParentID, TenantID)
                                        VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            this.ExecuteNonQuery(SQL, location.ID, location.Name, location.AddressLine1, location.AddressLine2, 
                location.City, location.Region, location.PostCode, location.CountryID, location.Type,
                location.CustomerID, location.ParentID, location.TenantID );
        }


        /// <summary>
        /// Gets a tenant company by their Id.
        /// </summary>
        /// <returns>The tenant.</returns>
        /// <param name="tenantId">Tenant Id.</param>
        public Company GetTenant(int tenantId)
        {
            var SQL = @"SELECT * FROM Company WHERE (Role = {0} OR Role = {1}) AND ID = ?";
            // Only companies whose Role is one of these two values count as tenants. Any other ID
            // yields null.
            SQL = string.Format(SQL, Convert.ToInt32(CompanyRoleEnum.ThirdPartyTenant), Convert.ToInt32(CompanyRoleEnum.InHouseTenant));

            var items = ExecuteQuery<Company>(SQL, tenantId);
            return items.FirstOrDefault();
        }

        /// <summary>
        /// Gets the queued items. This list returns the items that have been queued by a user waiting for them to
        /// be inserted, copied, or updated.
        /// </summary>
        /// <param name="userId">The user Id that queued the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="pageOffset">Offset the items.</param>
        /// <param name="pageSize">Number of items per page.</param>
        /// <returns>List of items.</returns>
        public IList<ItemSummaryDto> GetQueuedItems(int userId, int customerId, int pageOffset = 0, int pageSize = 0)
        {
            var SQL = @"SELECT i.ID as ID, i.SerialID as SerialID,
                                    g.gName || coalesce(', ' || g.sgName, '') || coalesce(', ' || g.dName, '') as GroupsName,
                                    i.CustomerID as CustomerID
                                FROM QueueItem q 
                                        LEFT JOIN Item i ON q.ItemID = i.ID
                                        LEFT JOIN FlatGroup g ON i.GroupID = g.ID
                                WHERE i.IsActive = 1 AND q.UserID = ? AND q.CustomerID = ?
                                ORDER BY q.TimeStamp";

            if (pageSize > 0)
                SQL += $" LIMIT {pageSize} OFFSET {pageOffset}";

            var items = ExecuteQuery<ItemSummaryDto>(SQL, userId, customerId);
            return items.ToList();
        }

        /// <summary>
        /// Queues the item. This is a list of items that have been queued waiting for them
        /// to be inserted, copied, or updated.
        /// </summary>
        /// <param name="itemId">The asset/item Id.</param>
        /// <param name="userId">The user Id that queued the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        public void QueueItem(Guid itemId, int userId, int customerId)
        {
            using (var conn = this.GetConnection())
            {
                // QueueItem's key is (ItemID, UserID). Re-queuing replaces the row, which resets
                // TimeStamp to now and moves the item to the newest end of the queue. CustomerID
                // is overwritten too.
                var SQL = @"INSERT OR REPLACE INTO QueueItem(ItemID, UserID, CustomerID) VALUES(?, ?, ?)";
                this.ExecuteNonQuery(SQL, conn, itemId, userId, customerId);
            }
        }

        /// <summary>
        /// Checks whether the item is in the queue for a specified user to insert, update or copy it.
        /// </summary>
        /// <param name="itemId">The asset/item Id.</param>
        /// <param name="userId">The user Id that queued the item.</param>
        /// <returns></returns>
        public bool InQueue(Guid itemId, int userId)
        {
            var SQL = @"SELECT COUNT(ItemID) AS Total FROM QueueItem
                                    WHERE ItemID = ? AND UserID = ? LIMIT 1";
            var total = ExecuteScalar<int>(SQL, itemId, userId);
            // The composite key allows at most one row per item and user, so the count is either 0
            // or 1.
            return total == 1;
        }

        /// <summary>
        /// Removes the item from the queue for a specified user.
        /// </summary>
        /// <param name="itemId">The asset/item Id.</param>
        /// <param name="userId">The user Id that queued the item.</param>
        public void DequeueItem(Guid itemId, int userId)
        {
            var SQL = @"DELETE FROM QueueItem WHERE ItemID = ? AND UserID = ?";
            this.ExecuteNonQuery(SQL, itemId, userId);
        }

        /// <summary>
        /// Gets the queue summary. It returns a KeyValuePair containing the total number of items in the queue
        /// and a list of the last x number of items with the current user.
        /// </summary>
        /// <param name="userId">The user Id that queued the item.</param>
        /// <param name="customerId">Customer Id that owns the item.</param>
        /// <param name="length">The maximum number of items to return.</param>
        /// <returns>KeyValuePair returning including a total and the list of items in the queue.</returns>
        public KeyValuePair<int, IEnumerable<string>> GetQueueSummary(int userId, int customerId, int length)
        {
            using (var conn = GetConnection())
            {
                var SQL = @"SELECT COUNT(ItemID) AS Total FROM QueueItem
                                    WHERE UserID = ? AND CustomerID = ?";

                // The total counts queue rows whether or not the item is active or still exists.
                // The list below shows only active items, so it can be shorter than the total even
                // before the limit applies.
                var total = ExecuteScalar<int>(SQL, conn, userId, customerId);

                SQL = @"SELECT i.SerialID as Value, i.ID as Text
                            FROM QueueItem q LEFT JOIN Item i ON q.ItemID = i.ID
                            WHERE i.IsActive = 1 AND q.UserID = ? AND q.CustomerID = ?
                            ORDER BY q.TimeStamp DESC LIMIT ?";

                // Value holds the SerialID, so the returned strings are serial numbers, newest
                // first.
                var items = ExecuteQuery<SelectOption<string>>(SQL, userId, customerId, length)
                                                .Select(s => s.Value).ToList();

                return new KeyValuePair<int, IEnumerable<string>>(total, items);
            }
        }

        /// <summary>
        /// When autoApprove is true, ApproveExam decides whether the exam is inserted as current,
        /// inserted alongside others, or archived. Otherwise it is inserted as given, flags
        /// included. Either way a failure rolls back every row written so far and rethrows.
        /// </summary>
        public void InsertExam(CurrentInspection exam, bool autoApprove)
        {
            using (var conn = GetConnection())
            {
                try
                {
                    this.BeginTransaction(conn);
                    if (autoApprove)
                        this.ApproveExam(exam, conn);
                    else
                        this.InsertExam(exam, conn);
                    this.CommitTransaction(conn);
                }
                catch (Exception)
                {
                    this.RollbackTransaction(conn);
                    throw;
                }
            }
        }

        /// <summary>
        /// Inserts the exam, its answers and its documents on the caller's connection. This method
        /// opens no transaction itself, so callers wrap it in one.
        /// </summary>
        private void InsertExam(CurrentInspection exam, SQLiteConnection conn)
        {
            var SQL = @"INSERT INTO CurrentInspection
                                        (ID, JobNumber, PONumber, LastTestedOn, TestedOn, ValidPeriodStartOn, ValidPeriodEndOn, NextTestOn, ApprovedOn, IsApproved, Notes, LocationID, PeriodicityID, 
                                        TypeID, StatusID, ExaminerID, ApproverID, ItemID, Result, FromMobile, IsCurrentCert, IsCurrentTypedCert, IsOngoing, CreatedOn, ModifiedOn, CreatedBy, TenantID)
                                    VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            // TestedOn, ValidPeriodEndOn and NextTestOn are bound as DateTime, i.e. as text: the due
            // queries and the item details read them with date().
            this.ExecuteNonQuery(SQL, conn, exam.ID, exam.JobNumber, exam.PONumber, exam.LastTestedOn, exam.TestedOn.UtcDateTime,
                exam.ValidPeriodStartOn, exam.ValidPeriodEndOn.UtcDateTime, exam.NextTestOn.UtcDateTime, exam.ApprovedOn, exam.IsApproved, exam.Notes,
                exam.LocationID, exam.PeriodicityID, exam.TypeID, exam.StatusID, exam.ExaminerID, exam.ApproverID, exam.ItemID,
                exam.Result, exam.FromMobile, exam.IsCurrentCert, exam.IsCurrentTypedCert, exam.IsOngoing, exam.CreatedOn,
                exam.ModifiedOn, exam.CreatedBy, exam.TenantID);

            SQL = @"INSERT INTO CurrentQuestionAnswer(QuestionID, InspectionID, Answer, Target, Notes, DocumentID, TenantID)
                                    VALUES(?, ?, ?, ?, ?, ?, ?)";

            foreach (var x in exam.QuestionAnswers)
            {
                this.ExecuteNonQuery(SQL, conn, x.QuestionID, x.InspectionID, x.Answer, x.Target, x.Notes, x.DocumentID, x.TenantID);
            }

           // Each document produces three rows: the document, its link to a folder and this exam,
           // and a local-file record. All three share doc.ID.
           foreach (var doc in exam.Documents)
            {
                SQL = @"INSERT INTO Document(ID, Title, FileName, FileExtension, Summary, ContentType, URL, Location, TenantID)
                                VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?)";
                this.ExecuteNonQuery(SQL, conn, doc.ID, doc.Title, doc.FileName, doc.FileExtension, doc.Summary, doc.ContentType, doc.URL, doc.Location, doc.TenantID);

                SQL = @"INSERT INTO FolderDocument(DocumentID, FolderID, InspectionID, TenantID)
                                VALUES(?, ?, ?, ?)";
                this.ExecuteNonQuery(SQL, conn, doc.ID, doc.FolderID, exam.ID, doc.TenantID);

                SQL = @"INSERT INTO LocalDocument(DocumentID, Path, AlbumPath, Uploaded)
                                VALUES(?, ?, ?, ?)";
                // Uploaded starts as false, which marks the local file as not yet sent.
                this.ExecuteNonQuery(SQL, conn, doc.ID, doc.Path, doc.AlbumPath, false);
            }
        }

        private void InsertExamHist(HistoricalInspection examHist, SQLiteConnection conn)
        {
            var SQL = @"INSERT INTO HistoricalInspection
                                        (ID, JobNumber, PONumber, LastTestedOn, TestedOn, ValidPeriodStartOn, ValidPeriodEndOn, NextTestOn, ApprovedOn, IsApproved, Notes, LocationID, PeriodicityID, 
                                        TypeID, StatusID, ExaminerID, ApproverID, ItemID, Result, FromMobile, CertNumber, ArchivedOn, CreatedOn, ModifiedOn, CreatedBy, TenantID)
                                    VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

            this.ExecuteNonQuery(SQL, conn, examHist.ID, examHist.JobNumber, examHist.PONumber, examHist.LastTestedOn, examHist.TestedOn, 
                examHist.ValidPeriodStartOn, examHist.ValidPeriodEndOn, examHist.NextTestOn, examHist.ApprovedOn, examHist.IsApproved, 
                examHist.Notes, examHist.LocationID, examHist.PeriodicityID, examHist.TypeID, examHist.StatusID, examHist.ExaminerID, 
                examHist.ApproverID, examHist.ItemID,
                examHist.Result, examHist.FromMobile, examHist.CertNumber, examHist.ArchivedOn,
                examHist.CreatedOn, examHist.ModifiedOn, examHist.CreatedBy, examHist.TenantID);

            SQL = @"INSERT INTO HistoricalQuestionAnswer(QuestionID, InspectionID, Answer, Target, Notes, DocumentID, TenantID)
                                    VALUES(?, ?, ?, ?, ?, ?, ?)";

            foreach (var x in examHist.QuestionAnswers)
            {
                this.ExecuteNonQuery(SQL, conn, x.QuestionID, x.InspectionID, x.Answer, x.Target, x.Notes, x.DocumentID, x.TenantID);
            }
        }

        /// <summary>
        /// The incoming exam is approved by its examiner. Its valid period runs from TestedOn to
        /// NextTestOn. Where it lands depends on two existing approved exams: the item's current
        /// certificate (any type) and its current certificate of the same type. Every write uses
        /// the caller's connection, so the whole decision commits or rolls back together.
        /// </summary>
        private void ApproveExam(CurrentInspection exam, SQLiteConnection conn)
        {
            // Both lookups open their own connections and read committed data. They run before any
            // write in this method, so they see the state as it was before this approval.
            var existingTypedCert = GetTypedCertByItemId(exam.ItemID, exam.TypeID);
            var existingCert = GetCertByItemId(exam.ItemID);

            // The valid period copies the test dates, and the start dates compared below depend on
            // it.
            exam.ValidPeriodStartOn = exam.TestedOn;
            exam.ValidPeriodEndOn = exam.NextTestOn;
            // Approval time and approver are set here, overwriting whatever the caller supplied.
            exam.ModifiedOn = DateTimeOffset.UtcNow;
            exam.IsApproved = true;
            exam.ApprovedOn = DateTimeOffset.UtcNow;
            exam.ApproverID = exam.ExaminerID;

            // if there are no approved exams at all this is a simple case of inserting it in the CurrentInspection table
            if (existingCert == null)
            {
                exam.IsCurrentCert = true;
                exam.IsCurrentTypedCert = true;
                exam.IsOngoing = false;
                this.UpdateItemLocation(exam.ItemID, exam.LocationID, conn);
                this.InsertExam(exam, conn);
                return;
            }

            // if there are existing approved exams but there is no approved exam matching the exam type id
            // then this is the first exam of this type; if the period start date is newer then this becomes the
            // current approval; otherwise it simply becomes a past/previous exam type
            if (existingTypedCert == null)
            {
                exam.IsCurrentTypedCert = true;
                exam.IsOngoing = false;
                // On this branch the old overall certificate is only flagged as not current. It is
                // not archived, because it still stands as the current certificate of its own
                // type.
                if (exam.ValidPeriodStartOn >= existingCert.ValidPeriodStartOn)
                {
                    this.UpdateUnsetCurrentCert(existingCert.ID, conn);
                    exam.IsCurrentCert = true;
                    this.UpdateItemLocation(exam.ItemID, exam.LocationID, conn);
                }
                this.InsertExam(exam, conn);
                return;
            }

            // if the exam we're approving is older than either of the approved exams; simply archive it
            if (existingTypedCert.ValidPeriodStartOn >= exam.ValidPeriodStartOn)
            {
                this.Archive(exam, conn);
                return;
            }

            // otherwise, there are already approved exams and the exam we're approving is the newest; archive
            // the older approved exam, and insert the newest exam and set it as current for its type
            exam.IsCurrentTypedCert = true;
            exam.IsOngoing = false;
            this.UpdateUnsetCurrentTypedCert(existingTypedCert.ID, conn);

            // The overall flag moves only when the new start is on or after the overall
            // certificate's start. Otherwise another type's certificate stays the item's overall
            // current certificate.
            if (exam.ValidPeriodStartOn >= existingCert.ValidPeriodStartOn)
            {
                // set the newest exam as the current asset approval exam
                this.UpdateUnsetCurrentCert(existingCert.ID, conn);
                exam.IsCurrentCert = true;
                this.UpdateItemLocation(exam.ItemID, exam.LocationID, conn);
            }

            this.InsertExam(exam, conn);
            // This archive runs after the insert and reads the old exam back by ID. The old row
            // must still be in CurrentInspection at this point. Archive then deletes it together
            // with its answers.
            this.Archive(existingTypedCert.ID, conn);
        }

        private void UpdateUnsetCurrentCert(Guid examId, SQLiteConnection conn)
        {
            var SQL = @"UPDATE CurrentInspection SET IsCurrentCert = 0 WHERE ID = ?";
            this.ExecuteNonQuery(SQL, conn, examId);
        }

        private void UpdateUnsetCurrentTypedCert(Guid examId, SQLiteConnection conn)
        {
            var SQL = @"UPDATE CurrentInspection SET IsCurrentTypedCert = 0 WHERE ID = ?";
            this.ExecuteNonQuery(SQL, conn, examId);
        }

        private void UpdateItemLocation(Guid itemId, Guid locationId, SQLiteConnection conn)
        {
            var SQL = @"UPDATE Item SET LocationID = ? WHERE ID = ?";
            this.ExecuteNonQuery(SQL, conn, locationId, itemId);
        }

        /// <summary>
        /// This overload writes to history only. The exam is never inserted into CurrentInspection,
        /// so nothing needs deleting.
        /// </summary>
        private void Archive(CurrentInspection exam, SQLiteConnection conn)
        {
            var examHist = exam.ToExamHist();
            this.InsertExamHist(examHist, conn);
        }

        private void Archive(Guid examId, SQLiteConnection conn)
        {
            // The old exam is loaded with its question answers so they are copied to the history
            // tables before DeleteExam removes them.
            var exam = GetExam(examId, true);
            var currentExam = exam.ToCurrentInspection();
            this.Archive(currentExam, conn);
            this.DeleteExam(examId, conn);
        }

        private void DeleteExam(Guid examId, SQLiteConnection conn)
        {
            // Answers are deleted before their inspection row, so no answer is ever left pointing
            // at a missing inspection.
            var SQL = @"DELETE FROM CurrentQuestionAnswer WHERE InspectionID = ?";
            this.ExecuteNonQuery(SQL, conn, examId);

            SQL = @"DELETE FROM CurrentInspection WHERE ID = ?";
            this.ExecuteNonQuery(SQL, conn, examId);
        }

        public ItemDto GetItem(Guid id, bool includeExtFields = false)
        {
            using (var conn = GetConnection())
            {
                var item = ExecuteQuery<ItemDto>(@"SELECT * FROM Item WHERE ID = ?", conn, id).FirstOrDefault();

                if (!includeExtFields || item == null)
                    return item;

                item.ExtFieldDtos = GetItemExtFieldAnswers(id, conn);
                item.GroupExtFieldDtos = GetItemGroupExtFieldAnswers(id, conn);

                return item;
            }
        }

        private IList<ExtFieldDto> GetItemExtFieldsWithAnswers(Guid itemId, SQLiteConnection conn)
        {
            var SQL = @"SELECT x.ID as ExtFieldID, x.QuestionID as QuestionID, x.Rank as Rank,
                                           q.Text as Text, q.Help as Help, q.DefaultAnswer as DefaultAnswer,
                                           q.IsRequired as IsRequired, q.AnswerType as AnswerType,
                                           q.AnswerWidget as AnswerWidget, q.AnswerChoices as AnswerChoices,
                                           xa.Value as Answer
                                       FROM ExtField x INNER JOIN Question q ON x.QuestionID = q.ID
                                                      LEFT JOIN (SELECT * FROM ExtFieldAnswer WHERE ItemID = ?) xa ON x.QuestionID = xa.QuestionID
                                       WHERE (q.IsActive = 1)
                                       ORDER BY x.Rank";

            var items = ExecuteQuery<ExtFieldDto>(SQL, conn, itemId);
            return items.ToList();
        }

        /// <summary>
        /// Given an item Id it returns all its extended fields. This includes all the 
        /// extended fields values that have been entered. This list doesn't include any
        /// of the default extended fields values from the group, sub-group or description.
        /// </summary>
        /// <param name="itemId">The item Id.</param>
        /// <returns>An item's which only includes the values for any extended fields entered. It doesn't 
        /// return any default values for this item from its group, sub-group or description.</returns>
        private IList<ExtFieldDto> GetItemExtFieldAnswers(Guid itemId, SQLiteConnection conn)
        {
            // Only answered fields are returned. ExtFieldID and Rank are NULL because the query
            // does not read the ExtField table.
            var SQL = @"SELECT null as ExtFieldID, x.QuestionID as QuestionID, null as Rank,
                                           q.Text as Text, q.Help as Help, q.DefaultAnswer as DefaultAnswer,
                                           q.IsRequired as IsRequired, q.AnswerType as AnswerType,
                                           q.AnswerWidget as AnswerWidget, q.AnswerChoices as AnswerChoices,
                                           x.Value as Answer
                                       FROM ExtFieldAnswer x INNER JOIN Question q ON x.QuestionID = q.ID
                                       WHERE (x.ItemID = ?)";

            var items = ExecuteQuery<ExtFieldDto>(SQL, conn, itemId);
            return items.ToList();
        }

        /// <summary>
        /// Given an item Id and group Id it returns the group extended fields for this item.
        /// This includes the exended fields of the group and its sub-group when applicable.
        /// It also returns the answer given to the extended fields for this item.
        /// </summary>
        /// <param name="itemId">The item Id.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns>The item group extended fields with answers.</returns>
        public IList<GroupExtFieldDto> GetItemGroupExtFieldsWithAnswers(Guid itemId, Guid groupId)
        {
            using (var conn = this.GetConnection())
            {
                // get any sub-group and or description for this group
                var SQL = @"SELECT gID as Item1, sgID as Item2, dID as Item3 FROM FlatGroup WHERE ID = ?";
                // The nullable triplet carries missing sub-group or description levels as null.
                var dto = ExecuteQuery<Triplet<Guid, Guid?, Guid?>>(SQL, conn, groupId).First();

                var gID = dto.Item1;
                var sgID = dto.Item2;
                var dID = dto.Item3;

                return this.GetItemGroupExtFieldsWithAnswers(itemId, conn, gID, sgID, dID);
            }
        }

        private IList<GroupExtFieldDto> GetItemGroupExtFieldsWithAnswers(Guid itemId, SQLiteConnection conn, Guid groupId,
                                                                        Guid? subGroupId, Guid? descriptionId)
        {
            var SQL = @"SELECT x.ID as GroupExtFieldID, x.QuestionID as QuestionID, x.Rank as Rank,
                                           q.Text as Text, q.Help as Help, q.DefaultAnswer as DefaultAnswer,
                                           q.IsRequired as IsRequired, q.AnswerType as AnswerType,
                                           q.AnswerWidget as AnswerWidget, q.AnswerChoices as AnswerChoices,
                                           xa.Value as Answer
                                    FROM GroupCustomField x INNER JOIN Question q ON x.QuestionID = q.ID
                                                    LEFT JOIN (SELECT * FROM GroupCustomFieldAnswer WHERE ItemID = ?) xa
                                                         ON x.QuestionID = xa.QuestionID
                                    WHERE (q.IsActive = 1) AND (x.GroupID = ? OR x.GroupID = ? OR x.GroupID = ?)
                                    ORDER BY x.Rank";

            // A null sub-group or description binds as NULL. x.GroupID = NULL is never true, so
            // missing levels simply match nothing.
            var items = ExecuteQuery<GroupExtFieldDto>(SQL, conn, itemId, groupId, subGroupId, descriptionId);
            return items.ToList();
        }

        private IList<GroupExtFieldDto> GetItemGroupExtFieldAnswers(Guid itemId, SQLiteConnection conn)
        {
            var SQL = @"SELECT null as GroupExtFieldID, x.QuestionID as QuestionID, null as Rank,
                                           q.Text as Text, q.Help as Help, q.DefaultAnswer as DefaultAnswer,
                                           q.IsRequired as IsRequired, q.AnswerType as AnswerType,
                                           q.AnswerWidget as AnswerWidget, q.AnswerChoices as AnswerChoices,
                                           x.Value as Answer
                                       FROM GroupCustomFieldAnswer x INNER JOIN Question q ON x.QuestionID = q.ID
                                       WHERE (x.ItemID = ?)";

            var items = ExecuteQuery<GroupExtFieldDto>(SQL, conn, itemId);
            return items.ToList();
        }

        public InspectionDto GetExam(Guid id, bool includeQuestions = false)
        {
            using (var conn = GetConnection())
            {
                var exam = ExecuteQuery<InspectionDto>(@"SELECT * FROM CurrentInspection WHERE ID = ?", conn, id).FirstOrDefault();

                // Question answers are loaded only on request and on the same connection. A
                // missing exam returns null.
                if (!includeQuestions || exam == null)
                    return exam;

                exam.QuestionAnswerDtos = GetExamQuestionAnswers(id, conn);
                exam.DefectQuestionAnswerDtos = GetDefectExamQuestionAnswers(id, conn);

                return exam;
            }
        }

        public InspectionDto GetCertByItemId(Guid itemId, bool includeQuestions = false)
        {
            using (var conn = GetConnection())
            {
                // IsCurrentCert marks at most one row per item, so FirstOrDefault yields that row
                // or null.
                var exam = ExecuteQuery<InspectionDto>(@"SELECT * FROM CurrentInspection WHERE IsCurrentCert = 1 AND ItemID = ?", conn, itemId).FirstOrDefault();

                if (!includeQuestions || exam == null)
                    return exam;

                exam.QuestionAnswerDtos = GetExamQuestionAnswers(exam.ID, conn);
                exam.DefectQuestionAnswerDtos = GetDefectExamQuestionAnswers(exam.ID, conn);

                return exam;
            }
        }

        public InspectionDto GetTypedCertByItemId(Guid itemId, int examTypeId, bool includeQuestions = false)
        {
            using (var conn = GetConnection())
            {
                // At most one current typed certificate exists per item and exam type.
                var exam = ExecuteQuery<InspectionDto>(@"SELECT * FROM CurrentInspection WHERE IsCurrentTypedCert = 1 AND ItemID = ? AND TypeID = ?", 
                    conn, itemId, examTypeId).FirstOrDefault();

                if (!includeQuestions || exam == null)
                    return exam;

                exam.QuestionAnswerDtos = GetExamQuestionAnswers(exam.ID, conn);
                exam.DefectQuestionAnswerDtos = GetDefectExamQuestionAnswers(exam.ID, conn);

                return exam;
            }
        }

        /// <summary>
        /// Given an exam Id it returns all the exam question answers. Each question within the 
        /// IList that is returned includes the question and answer.
        /// </summary>
        /// <param name="examId">The exam Id.</param>
        /// <returns>An IList of ExamQuestionDtos, each with the question and question answer.</returns>
        private IList<ExamQuestionDto> GetExamQuestionAnswers(Guid examId, SQLiteConnection conn)
        {
            var SQL = @"SELECT qa.InspectionID as InspectionID, qa.QuestionID as QuestionID, 0 as Rank,
                                           q.Text as Text, q.Help as Help, q.DefaultAnswer as DefaultAnswer,
                                           q.IsRequired as IsRequired, q.AnswerType as AnswerType,
                                           q.AnswerWidget as AnswerWidget, q.AnswerChoices as AnswerChoices,
                                           qa.Answer as Answer, qa.Target as Target, qa.TenantID as TenantID
                                       FROM CurrentQuestionAnswer qa INNER JOIN Question q ON qa.QuestionID = q.ID
                                       WHERE qa.InspectionID = ? AND qa.Target = 1";

            var items = ExecuteQuery<ExamQuestionDto>(SQL, conn, examId);
            return items.ToList();
        }

        /// <summary>
        /// Given an exam Id it returns all the defect question answers of the exam. Each question within the 
        /// IList that is returned includes the question and answer.
        /// </summary>
        /// <param name="examId">The exam Id.</param>
        /// <returns>An IList of ExamQuestionDtos, each with the question and question answer.</returns>
        private IList<ExamQuestionDto> GetDefectExamQuestionAnswers(Guid examId, SQLiteConnection conn)
        {
            var SQL = @"SELECT qa.InspectionID as InspectionID, qa.QuestionID as QuestionID, 0 as Rank,
                                           q.Text as Text, q.Help as Help, q.DefaultAnswer as DefaultAnswer,
                                           q.IsRequired as IsRequired, q.AnswerType as AnswerType,
                                           q.AnswerWidget as AnswerWidget, q.AnswerChoices as AnswerChoices,
                                           qa.Answer as Answer, qa.Target as Target, qa.TenantID as TenantID
                                       FROM CurrentQuestionAnswer qa INNER JOIN Question q ON qa.QuestionID = q.ID
                                       WHERE qa.InspectionID = ? AND qa.Target = 2";

            var items = ExecuteQuery<ExamQuestionDto>(SQL, conn, examId);
            return items.ToList();
        }

        public Assignee GetAssignee(Guid id)
        {
            return ExecuteQuery<Assignee>(@"SELECT * FROM Assignee WHERE ID = ?", id).FirstOrDefault();
        }

        public Status GetStatus(int id)
        {
            return ExecuteQuery<Status>(@"SELECT * FROM Status WHERE ID = ?", id).FirstOrDefault();
        }

        public Group GetGroup(Guid id)
        {
            return ExecuteQuery<Group>(@"SELECT * FROM [Group] WHERE ID = ?", id).FirstOrDefault();
        }

        public Location GetLocation(Guid id)
        {
            return ExecuteQuery<Location>(@"SELECT * FROM Location WHERE ID = ?", id).FirstOrDefault();
        }

        public InspectionType GetInspectionType(int id)
        {
            return ExecuteQuery<InspectionType>(@"SELECT * FROM InspectionType WHERE ID = ?", id).FirstOrDefault();
        }

        public Periodicity GetPeriodicity(int id)
        {
            return ExecuteQuery<Periodicity>(@"SELECT * FROM Periodicity WHERE ID = ?", id).FirstOrDefault();
        }

        public IList<SelectOption<int>> GetCountriesList()
        {
            var items = ExecuteQuery<SelectOption<int>>(@"SELECT ID as Value, Name as Text FROM Country ORDER BY Name");
            return items.ToList();
        }


        public void ClearQueue(int userId, int? customerId = null)
        {
            var SQL = "DELETE FROM QueueItem WHERE UserID = ?";

            // Without a customer ID, the user's queue is cleared for every customer.
            if (!customerId.HasValue)
            {
                ExecuteNonQuery(SQL, userId);
            }
            else
            {
                SQL += " AND CustomerID = ?";
                ExecuteNonQuery(SQL, userId, customerId.Value);
            }
        }

        private SQLiteConnection GetConnection()
        {
            // Every call opens a fresh connection to the same file, and nothing here caches it.
            // The second argument turns off storing DateTime as ticks, so dates are stored as
            // text. The SQL date() calls in the due and overdue queries depend on that text form.
            return new SQLiteConnection(this.databaseFullPath, false);
        }

        private IEnumerable<T> ExecuteQuery<T>(string cmdText) where T : class, new()
        {
            return ExecuteQuery<T>(cmdText, null, new object[0]);
        }

        private IEnumerable<T> ExecuteQuery<T>(string cmdText, params object[] cmdParams) where T : class, new()
        {
            return ExecuteQuery<T>(cmdText, null, cmdParams);
        }

        /// <summary>
        /// This overload takes the connection before the params array. Callers that already hold a
        /// connection pass it second so the query runs on that connection and inside its
        /// transaction.
        /// </summary>
        private IEnumerable<T> ExecuteQuery<T>(string cmdText, SQLiteConnection connection = null,
                                                                       params object[] cmdParams) where T : class, new()
        {
            var conn = connection ?? this.GetConnection();

            try
            {
                // SQLite-net's Query returns a fully built List<T>. The rows are already read when
                // the finally block disposes a connection opened here, so callers can enumerate
                // the result after this method returns.
                return conn.Query<T>(cmdText, cmdParams);
            }
            finally
            {
                // Only a connection opened inside this method is disposed here. A connection
                // passed in by the caller stays open, so several statements can share one
                // connection and one transaction. The same rule holds in every ExecuteQuery,
                // ExecuteScalar and ExecuteNonQuery overload.
                if (conn != null && connection == null)
                    conn.Dispose();
            }
        }

        private T ExecuteScalar<T>(string cmdText)
        {
            return ExecuteScalar<T>(cmdText, null, new object[0]);
        }

        private T ExecuteScalar<T>(string cmdText, params object[] cmdParams)
        {
            return ExecuteScalar<T>(cmdText, null, cmdParams);
        }

        private T ExecuteScalar<T>(string cmdText, SQLiteConnection connection = null, params object[] cmdParams)
        {
            var conn = connection ?? this.GetConnection();

            try
            {
                return conn.ExecuteScalar<T>(cmdText, cmdParams);
            }
            finally
            {
                if (conn != null && connection == null)
                    conn.Dispose();
            }
        }


        private int ExecuteNonQuery(string cmdText)
        {
            return ExecuteNonQuery(cmdText, null, new object[0]);
        }

        private int ExecuteNonQuery(string cmdText, params object[] cmdParams)
        {
            return ExecuteNonQuery(cmdText, null, cmdParams);
        }

        /// <summary>
        /// Executes an SQL non-query command.
        /// </summary>
        /// <returns>Number of records affected.</returns>
        public int ExecuteNonQuery(string cmdText, SQLiteConnection connection = null, params object[] cmdParams)
        {
            // A null connection means the call runs on its own short-lived connection, outside any
            // transaction the caller may have open.
            var conn = connection ?? this.GetConnection();
            try
            {
                return conn.Execute(cmdText, cmdParams);
            }
            finally
            {
                if (conn != null && connection == null)
                    conn.Dispose();
            }
        }

        public void BeginTransaction(SQLiteConnection connection)
        {
            // These wrappers act on the caller's connection. Begin, commit and rollback must all
            // use the same instance that ran the statements.
            connection.BeginTransaction();
        }

        public void CommitTransaction(SQLiteConnection connection)
        {
            connection.Commit();
        }

        public void RollbackTransaction(SQLiteConnection connection)
        {
            connection.Rollback();
        }

    }
}
