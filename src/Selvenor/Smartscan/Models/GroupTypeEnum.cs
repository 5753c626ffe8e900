/*
 * Group levels as distinct bit values 1, 2 and 4.
 */
namespace Selvenor.Smartscan.Models
{
    public enum GroupTypeEnum
    {
        Group = 1,
        SubGroup = 2,
        Description = 4
    }
}
