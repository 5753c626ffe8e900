/*
 * Maps a row holding a QuestionID, a Rank and a TenantID under its own auto-incremented integer
 * key. Each setter stores its value between SQLiteOfflineEntity's OnPropertyChanging and
 * OnPropertyChanged calls.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class ExtField: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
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
				// Changing is raised before the store and changed after, so a listener on the
				// first still reads the old value.
				OnPropertyChanging("ID");
				_ID = value;
				OnPropertyChanged("ID");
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
