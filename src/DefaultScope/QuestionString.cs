/*
 * Maps a row holding a Condition string for one combination of inspection type, current question
 * setup and skipped question setup IDs, plus a TenantID. All three IDs carry PrimaryKey, and none
 * of them is auto-incremented.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class QuestionString: SQLiteOfflineEntity
	{
		private Int32 _InspectionTypeID;
		
		private Int32 _CurrentQuestionSetupID;
		
		private Int32 _SkippedQuestionSetupID;
		
		private String _Condition;
		
		private Int32 _TenantID;
		
		/// <summary>
		/// Because the key spans three columns, the same InspectionTypeID may appear in many rows
		/// as long as the pair of setup IDs differs.
		/// </summary>
		[PrimaryKey]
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
		
		[PrimaryKey]
		public Int32 CurrentQuestionSetupID
		{
			get
			{
				return _CurrentQuestionSetupID;
			}			
			set
			{
				OnPropertyChanging("CurrentQuestionSetupID");
				_CurrentQuestionSetupID = value;
				OnPropertyChanged("CurrentQuestionSetupID");
			}
		}
		
		[PrimaryKey]
		public Int32 SkippedQuestionSetupID
		{
			get
			{
				return _SkippedQuestionSetupID;
			}			
			set
			{
				OnPropertyChanging("SkippedQuestionSetupID");
				_SkippedQuestionSetupID = value;
				OnPropertyChanged("SkippedQuestionSetupID");
			}
		}
		
		/// <summary>
		/// Condition is free text of up to 8000 characters; this class stores it without parsing
		/// it.
		/// </summary>
		[MaxLength(8000)]		
		public String Condition
		{
			get
			{
				return _Condition;
			}			
			set
			{
				OnPropertyChanging("Condition");
				_Condition = value;
				OnPropertyChanged("Condition");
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
