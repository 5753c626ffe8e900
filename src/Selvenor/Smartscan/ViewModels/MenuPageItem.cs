using System;

namespace Selvenor.Smartscan.ViewModels
{
    /// <summary>
    /// One entry of the side menu; TargetType is the view model it opens.
    /// </summary>
    public class MenuPageItem
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }
    }
}
