// Stand-in for the Android host (Mono.Android): Android.Database.Sqlite.SQLiteOpenHelper; the app's helper
// never asks it for a database, so none is opened here.
using Android.Content;

namespace Android.Database.Sqlite
{
    public abstract class SQLiteOpenHelper : Java.Lang.Object
    {
        protected SQLiteOpenHelper(Context context, string name, SQLiteDatabase.ICursorFactory factory, int version)
        {
        }

        public abstract void OnCreate(SQLiteDatabase db);

        public abstract void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion);

        public virtual void Close()
        {
        }
    }
}
