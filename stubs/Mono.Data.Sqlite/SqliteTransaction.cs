// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): SqliteTransaction, handed on to Microsoft.Data.Sqlite.
using System;
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    public class SqliteTransaction : DbTransaction
    {
        internal readonly Microsoft.Data.Sqlite.SqliteTransaction _tr;
        /// <summary>
        /// null after Commit or Rollback.
        /// </summary>
        private SqliteConnection _conexao;

        internal SqliteTransaction(SqliteConnection conexao, Microsoft.Data.Sqlite.SqliteTransaction tr)
        {
            _conexao = conexao;
            _tr = tr;
        }

        protected override DbConnection DbConnection => _conexao;
        public override IsolationLevel IsolationLevel => _tr.IsolationLevel;

        public override void Commit()
        {
            _tr.Commit();
            Encerra();
        }

        public override void Rollback()
        {
            _tr.Rollback();
            Encerra();
        }

        private void Encerra()
        {
            if (_conexao != null && _conexao._transacao == this)
                _conexao._transacao = null;
            _conexao = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _tr.Dispose();
                Encerra();
            }
            base.Dispose(disposing);
        }
    }
}
