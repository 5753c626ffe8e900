/*
 * Answer kinds, which Question compares against its int AnswerType.
 */
namespace Selvenor.Smartscan.Models
{
    public enum AnswerTypeEnum
    {
        Simple = 1,
        SingleChoice = 2,
        MultiChoice = 4
    }
}
