/*
 * Maps a role row whose integer key, unlike most integer keys in these classes, is not
 * auto-incremented. The row also holds a name, a description and an integer CompanyRole, and has
 * no TenantID.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class Role: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
		private String _Name;
		
		private String _Description;
		
		private Int32 _CompanyRole;
		
		[PrimaryKey]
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
		
		[MaxLength(400)]		
		public String Description
		{
			get
			{
				return _Description;
			}			
			set
			{
				OnPropertyChanging("Description");
				_Description = value;
				OnPropertyChanged("Description");
			}
		}
		
		/// <summary>
		/// CompanyRole is a raw integer with no enum mapping or range check here.
		/// </summary>
		public Int32 CompanyRole
		{
			get
			{
				return _CompanyRole;
			}			
			set
			{
				OnPropertyChanging("CompanyRole");
				_CompanyRole = value;
				OnPropertyChanged("CompanyRole");
			}
		}
	}
}
