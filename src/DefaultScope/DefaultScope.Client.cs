/*
 * Defines a SQLite offline entity that links a document to a folder, with optional links to a
 * user, group, item, inspection and company, and the context that registers it alongside the other
 * collections of one sync schema. Each property setter raises a changing notification before it
 * stores the new value and a changed notification after. The context builds its schema through a
 * static method and passes it, together with the scope name, cache path and service URI, to the
 * SQLite base context.
 */
using Microsoft.Synchronization.ClientServices.Common;
using Microsoft.Synchronization.ClientServices.SQLite;
using System;

namespace DefaultScope
{
	/// <summary>
	/// DocumentID is the only key, so FolderID alone does not identify a row. FolderID and TenantID
	/// are plain ints, so they read as 0 until set.
	/// </summary>
	public class FolderDocument : SQLiteOfflineEntity
	{
		private Guid _DocumentID;
		private int _FolderID;
		/// <summary>
		/// The nullable links stay null until assigned, which tells "no link" apart from an ID of
		/// 0.
		/// </summary>
		private Nullable<int> _UserID;
		private Nullable<Guid> _GroupID;
		private Nullable<Guid> _ItemID;
		private Nullable<Guid> _InspectionID;
		private Nullable<int> _CompanyID;
		private int _TenantID;

		/// <summary>
		/// Marked as the primary key; a Guid that is never assigned stays Guid.Empty.
		/// </summary>
		[PrimaryKey]
		public Guid DocumentID
		{
			get { return _DocumentID; }
			// The property name is passed as a literal string, so renaming the property without
			// changing the string leaves the notifications carrying the old name.
			set { this.OnPropertyChanging("DocumentID"); _DocumentID = value; this.OnPropertyChanged("DocumentID"); }
		}

		public int FolderID
		{
			get { return _FolderID; }
			set { this.OnPropertyChanging("FolderID"); _FolderID = value; this.OnPropertyChanged("FolderID"); }
		}

		public Nullable<int> UserID
		{
			get { return _UserID; }
			set { this.OnPropertyChanging("UserID"); _UserID = value; this.OnPropertyChanged("UserID"); }
		}

		public Nullable<Guid> GroupID
		{
			get { return _GroupID; }
			set { this.OnPropertyChanging("GroupID"); _GroupID = value; this.OnPropertyChanged("GroupID"); }
		}

		public Nullable<Guid> ItemID
		{
			get { return _ItemID; }
			set { this.OnPropertyChanging("ItemID"); _ItemID = value; this.OnPropertyChanged("ItemID"); }
		}

		public Nullable<Guid> InspectionID
		{
			get { return _InspectionID; }
			set { this.OnPropertyChanging("InspectionID"); _InspectionID = value; this.OnPropertyChanged("InspectionID"); }
		}

		public Nullable<int> CompanyID
		{
			get { return _CompanyID; }
			set { this.OnPropertyChanging("CompanyID"); _CompanyID = value; this.OnPropertyChanged("CompanyID"); }
		}

		public int TenantID
		{
			get { return _TenantID; }
			set { this.OnPropertyChanging("TenantID"); _TenantID = value; this.OnPropertyChanged("TenantID"); }
		}

	}

	/// <summary>
	/// Represents the 'DefaultScope' sync scope
	/// </summary>
	public class DefaultScopeOfflineContext : SQLiteContext
	{
		/// <summary>
		/// Passed to the base constructor as the name of the scope this context syncs.
		/// </summary>
		private const string SyncScopeName = "DefaultScope";

		#region Constructors

		/// <summary>
		/// Constructs a new SQLite context based on the 'DefaultScope' scope
		/// </summary>
		/// <param name="cachePath">The SQLite file path.</param>
		/// <param name="serviceUri">The sync service URI.</param>
		public DefaultScopeOfflineContext(string cachePath, Uri serviceUri)
			: base(GetSchema(), SyncScopeName, cachePath, serviceUri, null, -1)
		{		
		}

		/// <summary>
		/// Constructs the schema based on the sync scope
		/// </summary>
		private static OfflineSchema GetSchema()
		{
			// Static because it runs inside the constructor's base call, before any instance
			// exists.
			OfflineSchema schema = new OfflineSchema();
			schema.AddCollection<Folder>();
			schema.AddCollection<Question>();
			schema.AddCollection<Periodicity>();
			schema.AddCollection<Manufacturer>();
			schema.AddCollection<Status>();
			schema.AddCollection<Role>();
			schema.AddCollection<Group>();
			schema.AddCollection<Country>();
			schema.AddCollection<InspectionType>();
			schema.AddCollection<GroupCustomField>();
			schema.AddCollection<ExtField>();
			schema.AddCollection<GroupManufacturer>();
			schema.AddCollection<QuestionString>();
			schema.AddCollection<QuestionHeader>();
			schema.AddCollection<Company>();
			schema.AddCollection<Division>();
			schema.AddCollection<Assignee>();
			schema.AddCollection<User>();
			schema.AddCollection<Location>();
			schema.AddCollection<QuestionAllocation>();
			schema.AddCollection<UserRole>();
			schema.AddCollection<UserDivision>();
			schema.AddCollection<Item>();
			schema.AddCollection<CurrentInspection>();
			schema.AddCollection<HistoricalInspection>();
			schema.AddCollection<ExtFieldAnswer>();
			schema.AddCollection<GroupCustomFieldAnswer>();
			schema.AddCollection<CurrentQuestionAnswer>();
			schema.AddCollection<HistoricalQuestionAnswer>();
			schema.AddCollection<Document>();
			// The schema ends up with 31 collections, and FolderDocument is added last.
			schema.AddCollection<FolderDocument>();

			return schema;
		}
		#endregion Constructors

	}

}
