/*
 * Maps a periodicity row with a name, integer Duration and Unit, a TenantID and an
 * auto-incremented key. It also offers a static helper that moves a start date forward by a unit
 * and a count. The helper reads no instance state, so callers pass a row's Unit and Duration in
 * themselves.
 */
using System;
using Microsoft.Synchronization.ClientServices.SQLite;

namespace DefaultScope
{
	public class Periodicity: SQLiteOfflineEntity
	{
		private Int32 _ID;
		
		private String _Name;
		
		private Int32 _Duration;
		
		private Int32 _Unit;
		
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
		
		public Int32 Duration
		{
			get
			{
				return _Duration;
			}			
			set
			{
				OnPropertyChanging("Duration");
				_Duration = value;
				OnPropertyChanged("Duration");
			}
		}
		
		public Int32 Unit
		{
			get
			{
				return _Unit;
			}			
			set
			{
				OnPropertyChanging("Unit");
				_Unit = value;
				OnPropertyChanged("Unit");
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

		/// <summary>
		/// The date one period of Duration units after the given date.
		/// </summary>
		public static DateTimeOffset CalculateNextExamDate(DateTimeOffset from, Int32 unit, Int32 duration)
		{
			// Unit is cast to PeriodicityUnitEnum without a range check, so any value matching
			// none of the listed cases falls through to the default and adds whole years.
			switch ((Selvenor.Smartscan.Models.PeriodicityUnitEnum)unit)
			{
				case Selvenor.Smartscan.Models.PeriodicityUnitEnum.Day: return from.AddDays(duration);
				// Example: a duration of 3 adds 21 days; a negative duration moves the date
				// backwards.
				case Selvenor.Smartscan.Models.PeriodicityUnitEnum.Week: return from.AddDays(7 * duration);
				// AddMonths clamps to the last valid day, so starting from 31 January with a
				// duration of 1 gives 28 or 29 February; Quarter with a duration of 2 adds 6
				// months.
				case Selvenor.Smartscan.Models.PeriodicityUnitEnum.Month: return from.AddMonths(duration);
				case Selvenor.Smartscan.Models.PeriodicityUnitEnum.Quarter: return from.AddMonths(3 * duration);
				case Selvenor.Smartscan.Models.PeriodicityUnitEnum.Semester: return from.AddMonths(6 * duration);
				default: return from.AddYears(duration);
			}
		}
	}
}
