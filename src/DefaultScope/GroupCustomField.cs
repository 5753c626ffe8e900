/*
 * Maps a row tying a group, by its Guid GroupID, to a QuestionID with a Rank and a TenantID, under
 * its own auto-incremented integer key. Setters raise SQLiteOfflineEntity change notifications
 * around each store.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class GroupCustomField: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
		private Guid _GroupID;
		
		private Int32 _Rank;
		
		private Int32 _QuestionID;
		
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
		
		/// <summary>
		/// Only ID is marked as key, so as far as this class declares, the same GroupID and
		/// QuestionID pair can appear in more than one row.
		/// </summary>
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
		
		public Int32 Rank
		{
			get
			{
				return _Rank;
			}			
			set
			{
				OnPropertyChanging("Rank");
				_Rank = value;
				OnPropertyChanged("Rank");
			}
		}
		
		public Int32 QuestionID
		{
			get
			{
				return _QuestionID;
			}			
			set
			{
				OnPropertyChanging("QuestionID");
				_QuestionID = value;
				OnPropertyChanged("QuestionID");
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
