// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): SqliteConnection, handed on to Microsoft.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : DbConnection
    {
        internal readonly Microsoft.Data.Sqlite.SqliteConnection _cn;
        /// <summary>
        /// The open transaction, ended by its Commit or Rollback or by Close.
        /// </summary>
        internal SqliteTransaction _transacao;
        private string _stringconex;

        public SqliteConnection(string connectionString)
        {
            _stringconex = connectionString;
            _cn = new Microsoft.Data.Sqlite.SqliteConnection(Traduz(connectionString));
        }

        /// <summary>
        /// Turns Mono's connection string into Microsoft.Data.Sqlite keys; the others (Version,
        /// Journal Mode, Cache Size ...) are dropped, Password too, as the native library has no
        /// encryption.
        /// </summary>
        static string Traduz(string stringconex)
        {
            // No pooling unless asked, as in Mono: once closed, the file is free to be copied or
            // deleted.
            Microsoft.Data.Sqlite.SqliteConnectionStringBuilder ms = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { Pooling = false };
            DbConnectionStringBuilder mono = new DbConnectionStringBuilder { ConnectionString = stringconex };
            foreach (string chave in mono.Keys)
            {
                string valor = Convert.ToString(mono[chave]);
                switch (chave.ToLowerInvariant())
                {
                    case "data source":
                        ms.DataSource = valor;
                        break;
                    case "default timeout":
                        ms.DefaultTimeout = int.Parse(valor);
                        break;
                    case "pooling":
                        ms.Pooling = bool.Parse(valor);
                        break;
                    case "read only":
                        if (bool.Parse(valor))
                            ms.Mode = Microsoft.Data.Sqlite.SqliteOpenMode.ReadOnly;
                        break;
                    case "failifmissing":
                        if (bool.Parse(valor) && ms.Mode != Microsoft.Data.Sqlite.SqliteOpenMode.ReadOnly)
                            ms.Mode = Microsoft.Data.Sqlite.SqliteOpenMode.ReadWrite;
                        break;
                }
            }
            return ms.ToString();
        }

        public override string ConnectionString
        {
            get { return _stringconex; }
            set { _stringconex = value; _cn.ConnectionString = Traduz(value); }
        }

        public override string Database => _cn.Database;
        public override string DataSource => _cn.DataSource;
        public override string ServerVersion => _cn.ServerVersion;
        public override ConnectionState State => _cn.State;

        public override void ChangeDatabase(string databaseName)
        {
            _cn.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// Opens with the functions registered through SqliteFunction.RegisterFunction.
        /// </summary>
        public override void Open()
        {
            SqliteFunction.RegistraNaConexao(_cn);
            _cn.Open();
        }

        public override void Close()
        {
            _transacao = null;
            _cn.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            _transacao = new SqliteTransaction(this, isolationLevel);
            return _transacao;
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqliteCommand(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _cn.Dispose();
            base.Dispose(disposing);
        }
    }
}
