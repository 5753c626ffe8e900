/*
 * Question targets as distinct bit values from 1 to 32, where the combined target
 * InspectionTypeAndGroups has its own value, 2.
 */
namespace Selvenor.Smartscan.Models
{
    public enum QuestionTargetEnum
    {
        ApplyToInspectionType = 1,
        ApplyToInspectionTypeAndGroups = 2,
        ApplyToGroups = 4,
        ApplyToInspectionDefect = 8,
        ApplyToItemExtField = 16,
        ApplyToGroupCustomField = 32
    }
}
