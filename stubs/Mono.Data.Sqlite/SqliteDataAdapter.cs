// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): SqliteDataAdapter, handed on to Microsoft.Data.Sqlite.
using System;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    public class SqliteDataAdapter : DbDataAdapter
    {
        public SqliteDataAdapter(SqliteCommand cmd)
        {
            SelectCommand = cmd;
        }
    }
}
