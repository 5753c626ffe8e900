/*
 * Period units as distinct bit values, from Day 1 to Year 32.
 */
namespace Selvenor.Smartscan.Models
{
    public enum PeriodicityUnitEnum
    {
        Day = 1,
        Week = 2,
        Month = 4,
        Quarter = 8,
        Semester = 16,
        Year = 32
    }
}
