/*
 * Maps a country row onto SQLiteOfflineEntity: an auto-incremented integer key, a name of at most
 * 25 characters and a flag image held as raw bytes, with every setter raising change notifications
 * around its store.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class Country: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
		private String _Name;
		
		private Byte[] _Flag;
		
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
		
		[MaxLength(25)]		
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
		public Byte[] Flag
		{
			get
			{
				return _Flag;
			}			
			set
			{
				// No comparison with the old value is made, so notifications fire even when the
				// same array is assigned again.
				OnPropertyChanging("Flag");
				_Flag = value;
				OnPropertyChanged("Flag");
			}
		}
	}
}
