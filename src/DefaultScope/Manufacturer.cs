/*
 * Maps a manufacturer row with a Guid primary key that is not auto-incremented, a name of at most
 * 50 characters and a TenantID. Each setter raises SQLiteOfflineEntity change notifications around
 * its store.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class Manufacturer: SQLiteOfflineEntity
	{
		private Guid _ID;
		
		private String _Name;
		
		private Int32 _TenantID;
		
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
		
		[MaxLength(50)]		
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
