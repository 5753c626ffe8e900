/*
 * Maps an inspection type row: an auto-incremented integer key, a name, a certificate title and
 * template name, two flags, a PeriodicityID, creation and modification timestamps, the creator's
 * name and a TenantID. Every setter raises SQLiteOfflineEntity's changing notification, stores the
 * value and raises the changed notification, without validating it or comparing it with the old
 * value.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class InspectionType: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
		private String _Name;
		
		private String _CertTitle;
		
		private String _CertTemplateName;
		
		/// <summary>
		/// CanEditPeriod and IsModel are false on a new object until set.
		/// </summary>
		private Boolean _CanEditPeriod;
		
		private Boolean _IsModel;
		
		/// <summary>
		/// A plain integer; nothing in this class checks that a Periodicity row with this ID
		/// exists.
		/// </summary>
		private Int32 _PeriodicityID;
		
		/// <summary>
		/// DateTimeOffset keeps the UTC offset together with the time; this class sets neither
		/// timestamp itself.
		/// </summary>
		private DateTimeOffset _CreatedOn;
		
		private DateTimeOffset _ModifiedOn;
		
		private String _CreatedBy;
		
		private Int32 _TenantID;
		
		[PrimaryKey]
		[AutoIncrement]
		public Int32 ID
		{
			get
			{
				return _ID;
			}			
			set
			{
				OnPropertyChanging("ID");
				_ID = value;
				OnPropertyChanged("ID");
			}
		}
		
		[MaxLength(80)]		
		public String Name
		{
			get
			{
				return _Name;
			}			
			set
			{
				OnPropertyChanging("Name");
				_Name = value;
				OnPropertyChanged("Name");
			}
		}
		
		[MaxLength(80)]		
		public String CertTitle
		{
			get
			{
				return _CertTitle;
			}			
			set
			{
				OnPropertyChanging("CertTitle");
				_CertTitle = value;
				OnPropertyChanged("CertTitle");
			}
		}
		
		/// <summary>
		/// The 25-character limit is tighter than the 80 allowed for Name and CertTitle.
		/// </summary>
		[MaxLength(25)]		
		public String CertTemplateName
		{
			get
			{
				return _CertTemplateName;
			}			
			set
			{
				OnPropertyChanging("CertTemplateName");
				_CertTemplateName = value;
				OnPropertyChanged("CertTemplateName");
			}
		}
		
		public Boolean CanEditPeriod
		{
			get
			{
				return _CanEditPeriod;
			}			
			set
			{
				OnPropertyChanging("CanEditPeriod");
				_CanEditPeriod = value;
				OnPropertyChanged("CanEditPeriod");
			}
		}
		
		public Boolean IsModel
		{
			get
			{
				return _IsModel;
			}			
			set
			{
				OnPropertyChanging("IsModel");
				_IsModel = value;
				OnPropertyChanged("IsModel");
			}
		}
		
		public Int32 PeriodicityID
		{
			get
			{
				return _PeriodicityID;
			}			
			set
			{
				OnPropertyChanging("PeriodicityID");
				_PeriodicityID = value;
				OnPropertyChanged("PeriodicityID");
			}
		}
		
		public DateTimeOffset CreatedOn
		{
			get
			{
				return _CreatedOn;
			}			
			set
			{
				OnPropertyChanging("CreatedOn");
				_CreatedOn = value;
				OnPropertyChanged("CreatedOn");
			}
		}
		
		public DateTimeOffset ModifiedOn
		{
			get
			{
				return _ModifiedOn;
			}			
			set
			{
				OnPropertyChanging("ModifiedOn");
				_ModifiedOn = value;
				OnPropertyChanged("ModifiedOn");
			}
		}
		
		/// <summary>
		/// Stored as text of up to 50 characters, not as a reference to another row.
		/// </summary>
		[MaxLength(50)]		
		public String CreatedBy
		{
			get
			{
				return _CreatedBy;
			}			
			set
			{
				OnPropertyChanging("CreatedBy");
				_CreatedBy = value;
				OnPropertyChanged("CreatedBy");
			}
		}
		
		public Int32 TenantID
		{
			get
			{
				return _TenantID;
			}			
			set
			{
				OnPropertyChanging("TenantID");
				_TenantID = value;
				OnPropertyChanged("TenantID");
			}
		}
	}
}
