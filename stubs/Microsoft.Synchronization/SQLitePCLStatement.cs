// A stand-in for the Sync Framework toolkit client, written for running the app here.
// The statement types of the old SQLitePCL binding that the app's SQLitePCLExtensions names;
// only the members that file calls. Nothing here implements them.
namespace SQLitePCL
{
    public enum SQLiteType
    {
        Null = 5
    }

    public interface ISQLiteStatement
    {
        SQLiteType DataType(int index);
        SQLiteType DataType(string name);
        string GetText(int index);
        string GetText(string name);
        long GetInteger(int index);
        long GetInteger(string name);
        double GetFloat(int index);
        double GetFloat(string name);
        byte[] GetBlob(int index);
        byte[] GetBlob(string name);
        void Bind(int index, object value);
    }
}
