// Stand-in for the Android host (Mono.Android): Android.Database.Sqlite.SQLiteDatabase, handed on to Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

namespace Android.Database.Sqlite
{
    public class SQLiteDatabase : Java.Lang.Object
    {
        public interface ICursorFactory
        {
        }

        private readonly SqliteConnection _cn;

        private SQLiteDatabase(SqliteConnection cn)
        {
            _cn = cn;
        }

        /// <summary>
        /// Opens the file and reads its schema, as Android does, so a missing file or one that is
        /// not a database throws SQLiteException.
        /// </summary>
        public static SQLiteDatabase OpenDatabase(string path, ICursorFactory factory, DatabaseOpenFlags flags)
        {
            SqliteConnection cn = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = path,
                Pooling = false,
                Mode = (flags & DatabaseOpenFlags.OpenReadonly) != 0 ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWrite
            }.ToString());
            try
            {
                cn.Open();
                using (SqliteCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master";
                    cmd.ExecuteScalar();
                }
            }
            catch (SqliteException e)
            {
                cn.Dispose();
                throw new SQLiteException(e.Message);
            }
            return new SQLiteDatabase(cn);
        }

        public void Close()
        {
            _cn.Close();
        }
    }
}
