namespace Selvenor.Smartscan.Droid
{
    public partial class Resource
    {
        /// <summary>
        /// Ids of the layouts in Resources/layout.
        /// </summary>
        public partial class Layout
        {
            public const int Tabbar = 0x7f040001;
            public const int Toolbar = 0x7f040002;
        }
    }
}
