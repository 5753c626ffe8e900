/*
 * Maps a question row: an auto-incremented integer key, the question text, help text and default
 * answer, a required flag, and integer codes for answer type, answer widget and data type. It also
 * holds a string of answer choices, shared and active flags, and a TenantID. Every setter raises
 * SQLiteOfflineEntity's changing notification, stores the value unchanged and raises the changed
 * notification.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class Question: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
		private String _Text;
		
		private String _Help;
		
		private String _DefaultAnswer;
		
		/// <summary>
		/// IsRequired, IsShared and IsActive are false on a new object until set.
		/// </summary>
		private Boolean _IsRequired;
		
		/// <summary>
		/// AnswerType, AnswerWidget and DataType are stored as raw integers; unlike Group.Type,
		/// this class maps none of them to an enum.
		/// </summary>
		private Int32 _AnswerType;
		
		private Int32 _AnswerWidget;
		
		private String _AnswerChoices;
		
		private Int32 _DataType;
		
		private Boolean _IsShared;
		
		private Boolean _IsActive;
		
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
		/// Text is capped at 350 characters, while Help and DefaultAnswer allow up to 8000.
		/// </summary>
		[MaxLength(350)]		
		public String Text
		{
			get
			{
				return _Text;
			}			
			set
			{
				OnPropertyChanging("Text");
				_Text = value;
				OnPropertyChanged("Text");
			}
		}
		
		[MaxLength(8000)]		
		public String Help
		{
			get
			{
				return _Help;
			}			
			set
			{
				OnPropertyChanging("Help");
				_Help = value;
				OnPropertyChanged("Help");
			}
		}
		
		[MaxLength(8000)]		
		public String DefaultAnswer
		{
			get
			{
				return _DefaultAnswer;
			}			
			set
			{
				OnPropertyChanging("DefaultAnswer");
				_DefaultAnswer = value;
				OnPropertyChanged("DefaultAnswer");
			}
		}
		
		public Boolean IsRequired
		{
			get
			{
				return _IsRequired;
			}			
			set
			{
				OnPropertyChanging("IsRequired");
				_IsRequired = value;
				OnPropertyChanged("IsRequired");
			}
		}
		
		public Int32 AnswerType
		{
			get
			{
				return _AnswerType;
			}			
			set
			{
				OnPropertyChanging("AnswerType");
				_AnswerType = value;
				OnPropertyChanged("AnswerType");
			}
		}
		
		public Int32 AnswerWidget
		{
			get
			{
				return _AnswerWidget;
			}			
			set
			{
				OnPropertyChanging("AnswerWidget");
				_AnswerWidget = value;
				OnPropertyChanged("AnswerWidget");
			}
		}
		
		/// <summary>
		/// Unlike the other strings here, AnswerChoices carries no MaxLength attribute, so no
		/// length limit is declared for it.
		/// </summary>
		public String AnswerChoices
		{
			get
			{
				return _AnswerChoices;
			}			
			set
			{
				OnPropertyChanging("AnswerChoices");
				_AnswerChoices = value;
				OnPropertyChanged("AnswerChoices");
			}
		}
		
		public Int32 DataType
		{
			get
			{
				return _DataType;
			}			
			set
			{
				OnPropertyChanging("DataType");
				_DataType = value;
				OnPropertyChanged("DataType");
			}
		}
		
		public Boolean IsShared
		{
			get
			{
				return _IsShared;
			}			
			set
			{
				OnPropertyChanging("IsShared");
				_IsShared = value;
				OnPropertyChanged("IsShared");
			}
		}
		
		public Boolean IsActive
		{
			get
			{
				return _IsActive;
			}			
			set
			{
				OnPropertyChanging("IsActive");
				_IsActive = value;
				OnPropertyChanged("IsActive");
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
