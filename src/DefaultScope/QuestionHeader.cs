/*
 * Maps a header row under an auto-incremented integer key, holding a name of up to 250 characters,
 * a Rank, an InspectionTypeID and a TenantID. Setters raise SQLiteOfflineEntity change
 * notifications around each store.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class QuestionHeader: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
		private String _Name;
		
		private Int32 _Rank;
		
		private Int32 _InspectionTypeID;
		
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
		
		[MaxLength(250)]		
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
		/// Rank is a plain integer; nothing here keeps it unique or contiguous among headers that
		/// share an InspectionTypeID.
		/// </summary>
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
		
		public Int32 InspectionTypeID
		{
			get
			{
				return _InspectionTypeID;
			}			
			set
			{
				OnPropertyChanging("InspectionTypeID");
				_InspectionTypeID = value;
				OnPropertyChanged("InspectionTypeID");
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
