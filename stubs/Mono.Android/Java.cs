// A stand-in for the Java.Lang and Java.IO types of Mono.Android, for running the app on Linux.
namespace Java.Lang
{
    /// <summary>The base of the Java-side objects the app receives (system services).</summary>
    public class Object
    {
    }
}

namespace Java.IO
{
    /// <summary>A file system path, as Android hands it out.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path ?? throw new System.ArgumentNullException(nameof(path));
        }

        public string Path { get; }

        public override string ToString() => Path;
    }
}
