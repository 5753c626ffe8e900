/*
 * Maps a link row between a group and a manufacturer, both referenced by Guid, plus a TenantID;
 * there is no separate ID column.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class GroupManufacturer: SQLiteOfflineEntity
	{
		private Guid _GroupID;
		
		private Guid _ManufacturerID;
		
		private Int32 _TenantID;
		
		/// <summary>
		/// Both GroupID and ManufacturerID carry PrimaryKey, so a row is identified by the pair and
		/// neither part is generated by the store.
		/// </summary>
		[PrimaryKey]
		public Guid GroupID
		{
			get
			{
				return _GroupID;
			}			
			set
			{
				OnPropertyChanging("GroupID");
				_GroupID = value;
				OnPropertyChanged("GroupID");
			}
		}
		
		[PrimaryKey]
		public Guid ManufacturerID
		{
			get
			{
				return _ManufacturerID;
			}			
			set
			{
				OnPropertyChanging("ManufacturerID");
				_ManufacturerID = value;
				OnPropertyChanged("ManufacturerID");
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
