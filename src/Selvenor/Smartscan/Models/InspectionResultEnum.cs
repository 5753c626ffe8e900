/*
 * Inspection results numbered 1 to 3 in sequence, not bit flags.
 */
namespace Selvenor.Smartscan.Models
{
    public enum InspectionResultEnum
    {
        Pass = 1,
        Fail = 2,
        Caution = 3
    }
}
