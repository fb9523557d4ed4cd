/*
 * Holds process-wide database settings in static fields and lazily creates one shared connection
 * from them. On its first read, the Connection getter checks IdfBanco and, for SQLite, joins the
 * options set in SQLiteStringConnection into a "Key=value;" string and creates an
 * Ldx_SQLiteConnection with DiretorioBanco. Settings must be assigned before that first read,
 * because the result is cached in _connection and reused until the setter replaces it. The getter
 * reads only SQLiteStringConnection; the Firebird, Oracle, PostgreSQL, SQL Server and MySQL
 * classes hold option values that this getter does not read. For any other IdfBanco, including
 * null, the getter returns whatever was last assigned through the setter, which is null at start.
 */
using System;

using System.Landix;

using Persistencia;

namespace Persistencia
{
    public class Conexao
    {
        /// <summary>
        /// Selects which branch the Connection getter takes. It starts as null, and Equals on an
        /// empty nullable compared with an enum value returns false, so reading Connection before
        /// this is set returns the cached value instead of building one.
        /// </summary>
        public static Ldx_Enum.BANCO? IdfBanco = null;
        /// <summary>
        /// Passed unchanged as the second constructor argument of Ldx_SQLiteConnection; the getter
        /// does not read it anywhere else.
        /// </summary>
        public static string DiretorioBanco = "";
        /// <summary>
        /// Keeps the last string built by the getter. Nothing in this class reads it back after the
        /// connection is created.
        /// </summary>
        private static string _stringConnection = "";
        /// <summary>
        /// Cached shared instance. The getter builds it only while it is null, so assigning null
        /// through the setter makes the next read rebuild it from the current settings.
        /// </summary>
        private static Ldx_DbConnection _connection = null;
        public static Ldx_DbConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    // The connection is built only for SQLite; for every other IdfBanco value
                    // _connection stays as it is.
                    if (IdfBanco.Equals(Ldx_Enum.BANCO.SQLITE))
                    {
                        // Each option is included by the kind of its field. Strings are emitted
                        // only when non-blank after Trim, so they must not be null. Nullable ints
                        // are emitted when set and greater than -1, so 0 is kept and -1 is treated
                        // like unset. Nullable bools are written as true or false whenever set.
                        // Options come out in this fixed order, each followed by ';'. For example,
                        // DataSource "app.db" and Version 3, with everything else at its default,
                        // give "Data Source=app.db;Version=3;".
                        _stringConnection =
                            (!Conexao.SQLiteStringConnection.BinaryGUID.Trim().Equals("") ? "BinaryGUID=" + Conexao.SQLiteStringConnection.BinaryGUID + ";" : "") +
                            (Conexao.SQLiteStringConnection.CacheSize != null && Conexao.SQLiteStringConnection.CacheSize > -1 ? "Cache Size=" + Conexao.SQLiteStringConnection.CacheSize + ";" : "") +
                            (!Conexao.SQLiteStringConnection.DateTimeFormat.Trim().Equals("") ? "DateTimeFormat=" + Conexao.SQLiteStringConnection.DateTimeFormat + ";" : "") +
                            (!Conexao.SQLiteStringConnection.DataSource.Trim().Equals("") ? "Data Source=" + Conexao.SQLiteStringConnection.DataSource + ";" : "") +
                            (!Conexao.SQLiteStringConnection.DefaultIsolationLevel.Trim().Equals("") ? "Default IsolationLevel=" + Conexao.SQLiteStringConnection.DefaultIsolationLevel + ";" : "") +
                            (Conexao.SQLiteStringConnection.DefaultTimeout != null && Conexao.SQLiteStringConnection.DefaultTimeout > -1 ? "Default Timeout=" + Conexao.SQLiteStringConnection.DefaultTimeout + ";" : "") +
                            (!Conexao.SQLiteStringConnection.Enlist.Trim().Equals("") ? "Enlist=" + Conexao.SQLiteStringConnection.Enlist + ";" : "") +
                            (Conexao.SQLiteStringConnection.FailIfMissing != null ? Conexao.SQLiteStringConnection.FailIfMissing == true ? "FailIfMissing=true;" : "FailIfMissing=false;" : "") +
                            (!Conexao.SQLiteStringConnection.JournalMode.Trim().Equals("") ? "Journal Mode=" + Conexao.SQLiteStringConnection.JournalMode + ";" : "") +
                            (Conexao.SQLiteStringConnection.LegacyFormat != null ? Conexao.SQLiteStringConnection.LegacyFormat == true ? "Legacy Format=true;" : "Legacy Format=false;" : "") +
                            (Conexao.SQLiteStringConnection.MaxPageCount != null && Conexao.SQLiteStringConnection.MaxPageCount > -1 ? "Max Page Count=" + Conexao.SQLiteStringConnection.MaxPageCount + ";" : "") +
                            (Conexao.SQLiteStringConnection.MaxPoolSize != null && Conexao.SQLiteStringConnection.MaxPoolSize > -1 ? "Max Pool Size=" + Conexao.SQLiteStringConnection.MaxPoolSize + ";" : "") +
                            (Conexao.SQLiteStringConnection.PageSize != null && Conexao.SQLiteStringConnection.PageSize > -1 ? "Page Size=" + Conexao.SQLiteStringConnection.PageSize + ";" : "") +
                            (!Conexao.SQLiteStringConnection.Password.Trim().Equals("") ? "Password=" + Conexao.SQLiteStringConnection.Password + ";" : "") +
                            (Conexao.SQLiteStringConnection.Pooling != null ? Conexao.SQLiteStringConnection.Pooling == true ? "Pooling=true;" : "Pooling=false;" : "") +
                            (Conexao.SQLiteStringConnection.ReadOnly != null ? Conexao.SQLiteStringConnection.ReadOnly == true ? "Read Only=true;" : "Read Only=false;" : "") +
                            (!Conexao.SQLiteStringConnection.Synchronous.Trim().Equals("") ? "Synchronous=" + Conexao.SQLiteStringConnection.Synchronous + ";" : "") +
                            (Conexao.SQLiteStringConnection.UseUTF16Encoding != null ? Conexao.SQLiteStringConnection.UseUTF16Encoding == true ? "UseUTF16Encoding=true;" : "UseUTF16Encoding=false;" : "") +
                            (Conexao.SQLiteStringConnection.Version != null && Conexao.SQLiteStringConnection.Version > -1 ? "Version=" + Conexao.SQLiteStringConnection.Version + ";" : "");
                        // The string and the directory are both fixed at this point; later changes
                        // to SQLiteStringConnection or DiretorioBanco do not reach this instance.
                        _connection = new Ldx_SQLiteConnection(_stringConnection, Conexao.DiretorioBanco);
                    }
                }

                // Null when nothing has been built or assigned, for example when IdfBanco is not
                // SQLite and the setter was never used.
                return _connection;
            }
            set
            {
                // Accepts any instance, or null. An assigned connection is returned as is, even
                // when IdfBanco is SQLite, until it is set back to null.
                _connection = value;
            }
        }

        /// <summary>
        /// Firebird connection options. Strings start empty and nullable values start null, except
        /// IsolationLevel, which starts as null. The Connection getter does not read this class.
        /// </summary>
        public static class FirebirdStringConnection
        {
            public static String Charset = "";
            public static int? ConnectionLifeTime = null;
            public static int? ConnectionTimeout = null;
            public static bool? ContextConnection = null;
            public static string Database = "";
            public static string DataSource = "";
            public static int? Dialect = null;
            public static int? FetchSize = null;
            public static string IsolationLevel = null;
            public static int? MaxPoolSize = null;
            public static int? MinPoolSize = null;
            public static int? PacketSize = null;
            public static string Password = "";
            public static bool? Pooling = null;
            public static int? Port = null;
            public static bool? RecordsAffected = null;
            public static string Role = "";
            public static String Server = "";
            public static int? ServerType = null;
            public static String User = "";
        }

        /// <summary>
        /// Oracle connection options, with empty strings and null nullable values as defaults. The
        /// Connection getter does not read them.
        /// </summary>
        public static class OracleStringConnection
        {
            public static int? ConnectionLifetime = null;
            public static string DataSource = "";
            public static bool? Enlist = null;
            public static bool? IntegratedSecurity = null;
            public static int? MaxPoolSize = null;
            public static int? MinPoolSize = null;
            public static string Password = "";
            public static bool? PersistSecurityInfo = null;
            public static bool? Pooling = null;
            public static String Server = "";
            public static bool? Unicode = null;
            public static string UserID = "";
        }

        /// <summary>
        /// PostgreSQL connection options, with empty strings and null nullable values as defaults.
        /// The Connection getter does not read them.
        /// </summary>
        public static class PostgreSQLStringConnection
        {
            public static int? CommandTimeout = null;
            public static int? ConnectionLifeTime = null;
            public static string Database = "";
            public static int? MaxPoolSize = null;
            public static int? MinPoolSize = null;
            public static string Password = "";
            public static bool? Pooling = null;
            public static int? Port = null;
            public static string Protocol = "";
            public static string SearchPath = "";
            public static String Server = "";
            public static bool? SSL = null;
            public static string Sslmode = "";
            public static string SyncNotification = "";
            public static int? Timeout = null;
            public static string UserId = "";
        }

        /// <summary>
        /// SQL Server connection options. Several fields carry alternative keyword spellings, such
        /// as Addr and Address, UID and UserID, PWD and Password, or WSID and WorkstationID. The
        /// Connection getter does not read this class.
        /// </summary>
        public static class SQLServerStringConnection
        {
            public static string Addr = "";
            public static string Address = "";
            public static string App = "";
            public static String ApplicationName = "";
            public static bool? Async = null;
            public static bool? AsynchronousProcessing = null;
            public static String AttachDBFilename = "";
            public static int? ConnectTimeout = null;
            public static String ConnectionLifetime = "";
            public static int? ConnectionTimeout = null;
            public static bool? ContextConnection = null;
            public static String CurrentLanguage = "";
            public static string Database = "";
            public static String DataSource = "";
            public static bool? Encrypt = null;
            public static bool? Enlist = null;
            public static String ExtendedProperties = "";
            public static String FailoverPartner = "";
            public static String InitialCatalog = "";
            public static String InitialFileName = "";
            public static bool? IntegratedSecurity = null;
            public static String Language = "";
            public static String LoadBalanceTimeout = "";
            public static int? MaxPoolSize = null;
            public static int? MinPoolSize = null;
            public static bool? MultipleActiveResultSets = null;
            public static string Net = "";
            public static string Network = "";
            public static string NetworkAddress = "";
            public static string NetworkLibrary = "";
            public static int? PacketSize = null;
            public static String Password = "";
            public static bool? PersistSecurityInfo = null;
            public static bool? Pooling = null;
            public static string PWD = "";
            public static bool? Replication = null;
            public static String Server = "";
            public static int? Timeout = null;
            public static string TransactionBinding = "";
            public static bool? Trusted_Connection = null;
            public static bool? TrustServerCertificate = null;
            public static string TypeSystemVersion = "";
            public static String UID = "";
            public static String UserID = "";
            public static bool? UserInstance = null;
            public static String WorkstationID = "";
            public static string WSID = "";
        }

        /// <summary>
        /// The only option set the Connection getter reads. Its string fields must stay non-null,
        /// because the getter calls Trim on each of them. An empty or whitespace string, a null
        /// nullable, or an int of -1 or less leaves that option out of the connection string.
        /// </summary>
        public static class SQLiteStringConnection
        {
            public static string BinaryGUID = "";
            public static int? CacheSize = null;
            public static String DateTimeFormat = "";
            public static string DataSource = "";
            public static String DefaultIsolationLevel = "";
            public static int? DefaultTimeout = null;
            public static String Enlist = "";
            public static bool? FailIfMissing = null;
            public static String JournalMode = "";
            public static bool? LegacyFormat = null;
            public static int? MaxPageCount = null;
            public static int? MaxPoolSize = null;
            public static int? PageSize = null;
            public static String Password = "";
            public static bool? Pooling = null;
            public static bool? ReadOnly = null;
            public static String Synchronous = "";
            public static bool? UseUTF16Encoding = null;
            public static int? Version = null;
        }

        /// <summary>
        /// MySQL connection options, grouped by region. Unlike the other option classes, every
        /// field here, including the strings, starts as null. The Connection getter does not read
        /// this class.
        /// </summary>
        public static class MySQLStringConnection
        {
            #region Connection Options 
            public static int? ConnectTimeout = null;
            public static string Server = null;
            public static bool? IgnorePrepare = null;
            public static int? Port = null;
            public static string  Protocol = null;
            #endregion

            #region Encrypt/Traffic Compression Options 
            public static bool? CharSet = null;
            public static bool? Logging = null;
            public static bool? AllowBatch = null;
            public static bool? Encrypt = null;
            #endregion

            #region Authentication Options 
            public static string Database = null;
            public static string Password = null;
            public static bool? PersistSecurityInfo = null;
            public static string Username = null;
            #endregion

            #region Replication Options 
            public static string SharedMemoryName = null;
            #endregion

            #region Other Options 
            public static bool? AllowZeroDatetime = null;
            public static bool? ConvertZeroDatetime = null;
            public static bool? OldSyntax = null;
            public static string Pipe = null;
            #endregion

            #region Pooling Options 
            public static int? ConnectionLifetime = null;
            public static int? MaxPoolSize = null;
            public static int? MinPoolSize = null;
            public static bool? Pooling = null;
            public static bool? ResetPooledConnections = null;
            #endregion
            #region Caching Options 
            public static bool? CacheServerConfig = null;
            #endregion
        }
    }
}
