// A stand-in for Android.Runtime of Mono.Android, for running the app on Linux.
using System;

namespace Android.Runtime
{
    /// <summary>Marks an enum parameter that the binding generator typed from a Java int.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>
    /// Called by the generated Resource class. On Android it rewrites library resource ids; the
    /// stand-in has no packaged resources, so there is nothing to update.
    /// </summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
