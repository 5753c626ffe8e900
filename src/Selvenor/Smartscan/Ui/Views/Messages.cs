/*
 * Shared string keys naming page events such as tab selection, a page appearing or the back
 * button, so the code that raises and handles them agrees.
 */
namespace Selvenor.Smartscan.Ui.Views
{
    /// <summary>
    /// Internal by default, so only this assembly sees these keys.
    /// </summary>
    class Messages
    {
        public const string ExamsTabPageSelected = "ExamsTabPageSelected";
        public const string ItemsLookupPageSelected = "ItemsLookupPageSelected";
        public const string ItemsPageAppearing = "ItemsPageAppearing";
        public const string ItemsTabPageSelected = "ItemsTabPageSelected";
        public const string OverdueTabPageSelected = "OverdueTabPageSelected";
        public const string SoondueTabPageSelected = "SoondueTabPageSelected";
        public const string TodaydueTabPageSelected = "TodaydueTabPageSelected";

        public const string BackButtonPressed = "BackButtonPressed";
    }
}
