// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): SqliteTransaction, run as SQL (BEGIN IMMEDIATE, COMMIT,
// ROLLBACK) on the Microsoft.Data.Sqlite connection, as Mono runs it: commands need not carry it, so a command that
// another thread started on the same connection before the transaction began still runs.
using System;
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    public class SqliteTransaction : DbTransaction
    {
        private readonly IsolationLevel _nivel;
        /// <summary>
        /// null after Commit or Rollback.
        /// </summary>
        private SqliteConnection _conexao;

        internal SqliteTransaction(SqliteConnection conexao, IsolationLevel nivel)
        {
            _conexao = conexao;
            _nivel = nivel == IsolationLevel.Unspecified ? IsolationLevel.Serializable : nivel;
            Executa("BEGIN IMMEDIATE");
        }

        protected override DbConnection DbConnection => _conexao;
        public override IsolationLevel IsolationLevel => _nivel;

        public override void Commit()
        {
            Executa("COMMIT");
            Encerra();
        }

        public override void Rollback()
        {
            Executa("ROLLBACK");
            Encerra();
        }

        private void Executa(string sql)
        {
            if (_conexao == null)
                throw new InvalidOperationException("The transaction has completed.");
            using (var comando = _conexao._cn.CreateCommand())
            {
                comando.CommandText = sql;
                comando.ExecuteNonQuery();
            }
        }

        private void Encerra()
        {
            if (_conexao != null && _conexao._transacao == this)
                _conexao._transacao = null;
            _conexao = null;
        }

        protected override void Dispose(bool disposing)
        {
            // Still open at Dispose (the connection not closed): rolled back, as Mono does.
            if (disposing && _conexao != null && _conexao._transacao == this)
                Rollback();
            base.Dispose(disposing);
        }
    }
}
