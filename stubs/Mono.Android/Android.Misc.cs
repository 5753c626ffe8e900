// A stand-in for namespaces of Mono.Android that the app imports but uses no type of
// (Android.Views, Android.Widget, Android.Provider, Android.Telephony), for running the app on
// Linux. A C# using directive needs the namespace to exist, so each holds one small type.
// Android.Provider deliberately has no Settings class: the app's AuthService imports
// Android.Provider and means its own Helpers.Settings.
namespace Android.Views
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public class ViewGroup : Java.Lang.Object
    {
    }
}

namespace Android.Widget
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public class Toast : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public class MediaStore : Java.Lang.Object
    {
    }
}

namespace Android.Telephony
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public class TelephonyManager : Java.Lang.Object
    {
    }
}
