// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): SqliteCommand, handed on to Microsoft.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Mono.Data.Sqlite
{
    public class SqliteCommand : DbCommand
    {
        private readonly Microsoft.Data.Sqlite.SqliteCommand _cmd = new Microsoft.Data.Sqlite.SqliteCommand();
        private SqliteConnection _conexao;
        private SqliteTransaction _transacao;

        /// <summary>
        /// The only constructor here is internal and needs a connection, so commands come from
        /// SqliteConnection.CreateCommand. Mono's class also has public constructors, including one
        /// with no arguments and one taking text and a connection.
        /// </summary>
        internal SqliteCommand(SqliteConnection conexao)
        {
            _conexao = conexao;
        }

        public override string CommandText
        {
            get { return _cmd.CommandText; }
            set { _cmd.CommandText = value; }
        }

        public override int CommandTimeout
        {
            get { return _cmd.CommandTimeout; }
            set { _cmd.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _cmd.CommandType; }
            set { _cmd.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return _conexao; }
            set { _conexao = (SqliteConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection => _cmd.Parameters;

        protected override DbTransaction DbTransaction
        {
            get { return _transacao; }
            set { _transacao = (SqliteTransaction)value; }
        }

        public override void Cancel()
        {
            _cmd.Cancel();
        }

        protected override DbParameter CreateDbParameter()
        {
            return _cmd.CreateParameter();
        }

        /// <summary>
        /// Binds the command to the connection, whose open transaction it runs in; a null parameter value
        /// goes as NULL, which Microsoft.Data.Sqlite also refuses; a string in a Decimal, Double,
        /// Single or Currency parameter goes as the number it reads in the current culture, as Mono binds it.
        /// </summary>
        private Microsoft.Data.Sqlite.SqliteCommand Prepara()
        {
            // With no connection set, this line throws NullReferenceException, where Mono throws
            // InvalidOperationException.
            _cmd.Connection = _conexao._cn;
            foreach (DbParameter p in _cmd.Parameters)
            {
                if (p.Value == null)
                    p.Value = DBNull.Value;
                else if (p.Value is string && (p.DbType == DbType.Decimal || p.DbType == DbType.Double || p.DbType == DbType.Single || p.DbType == DbType.Currency))
                    p.Value = Convert.ToDouble(p.Value, CultureInfo.CurrentCulture);
            }
            return _cmd;
        }

        public override void Prepare()
        {
            Prepara().Prepare();
        }

        public override int ExecuteNonQuery()
        {
            return Prepara().ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return Prepara().ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new SqliteDataReader(Prepara().ExecuteReader(behavior));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _cmd.Dispose();
            base.Dispose(disposing);
        }
    }
}
