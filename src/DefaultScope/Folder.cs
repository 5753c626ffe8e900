/*
 * Maps a folder row onto SQLiteOfflineEntity: an auto-incremented integer ID, a name of at most 50
 * characters, an integer Target and a TenantID. Setters store values as given and raise change
 * notifications around each store.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class Folder: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
		private String _Name;
		
		private Int32 _Target;
		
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
		
		/// <summary>
		/// Target is a plain integer with no attribute, so no range or length rule applies to it
		/// here.
		/// </summary>
		public Int32 Target
		{
			get
			{
				return _Target;
			}			
			set
			{
				OnPropertyChanging("Target");
				_Target = value;
				OnPropertyChanged("Target");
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
