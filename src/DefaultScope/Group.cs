/*
 * Maps a group row keyed by a Guid, with a name, photo bytes, notes, a GroupTypeEnum type, a
 * nullable ParentID of the same Guid type as ID, and a TenantID. Each setter raises
 * SQLiteOfflineEntity change notifications before and after storing its value.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class Group: SQLiteOfflineEntity
	{
		private Guid _ID;
		
		private String _Name;
		
		private Byte[] _Photo;
		
		private String _Notes;
		
		private Selvenor.Smartscan.Models.GroupTypeEnum _Type;
		
		private Nullable<Guid> _ParentID;
		
		private Int32 _TenantID;
		
		/// <summary>
		/// Carries PrimaryKey but not AutoIncrement, so the Guid comes from the code that creates
		/// the object rather than from the store.
		/// </summary>
		[PrimaryKey]
		public Guid ID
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
		
		[MaxLength(150)]		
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
		
		[MaxLength(8000)]		
		public Byte[] Photo
		{
			get
			{
				return _Photo;
			}			
			set
			{
				OnPropertyChanging("Photo");
				_Photo = value;
				OnPropertyChanged("Photo");
			}
		}
		
		[MaxLength(8000)]		
		public String Notes
		{
			get
			{
				return _Notes;
			}			
			set
			{
				OnPropertyChanging("Notes");
				_Notes = value;
				OnPropertyChanged("Notes");
			}
		}
		
		public Selvenor.Smartscan.Models.GroupTypeEnum Type
		{
			get
			{
				return _Type;
			}			
			set
			{
				OnPropertyChanging("Type");
				_Type = value;
				OnPropertyChanged("Type");
			}
		}
		
		/// <summary>
		/// Null means no parent is set; Nullable lets the column hold no value where a plain Guid
		/// would always hold one.
		/// </summary>
		public Nullable<Guid> ParentID
		{
			get
			{
				return _ParentID;
			}			
			set
			{
				OnPropertyChanging("ParentID");
				_ParentID = value;
				OnPropertyChanged("ParentID");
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
