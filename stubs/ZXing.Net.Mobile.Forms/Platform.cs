// Stand-in for ZXing.Net.Mobile.Forms.Android.Platform, written from Smartscan's callers.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        /// <summary>
        /// On a phone this registers the camera renderer. The stand-in page needs no renderer (the
        /// device's `scan text` command is its camera), so there is nothing to register.
        /// </summary>
        public static void Init()
        {
        }
    }
}
