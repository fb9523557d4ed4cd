// Stand-in for the Android host (Mono.Android): Android.Database.Sqlite.SQLiteException and SQLiteDiskIOException.
namespace Android.Database.Sqlite
{
    public class SQLiteException : Java.Lang.RuntimeException
    {
        public SQLiteException(string message) : base(message) { }
    }

    public class SQLiteDiskIOException : SQLiteException
    {
        public SQLiteDiskIOException(string message) : base(message) { }
    }
}
