using System;
using Mono.Data.Sqlite;

namespace System.Landix
{
    public class Ldx_SQLiteConnection : Ldx_DbConnection
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="stringconex">String de conexão Ex: "Data Source=" + host + ";Initial Catalog=" + database + ";User ID=" + user + ";Password=" + pass</param>
        /// <param name="dbname">Nome Banco de Dados</param>
        public Ldx_SQLiteConnection(string stringconex, string dbname)
            : base(stringconex, dbname)
        {
            _localdb = dbname;
            _stringconex = stringconex;
            _databasetype = Ldx_DbConnection.TDataBaseType.SQLITE;
            _cn = new SqliteConnection(_stringconex);
            // SQLite concatenates strings with "||", so the "$CONCAT" token used in shared SQL is
            // mapped to that operator for this engine.
            _parser.Add("$CONCAT", "||");
        }

        /// <summary>
        /// Registrar função SQLite
        /// </summary>
        public override void RegistraSQLiteFunction(Type type)
        {
            // Registration is process-wide in Mono.Data.Sqlite, so the function is available on
            // every connection opened afterwards, not just this one.
            Mono.Data.Sqlite.SqliteFunction.RegisterFunction(type);
        }

        protected override System.Data.Common.DbDataAdapter NewDataAdapter(System.Data.Common.DbCommand cmd)
        {
            return new SqliteDataAdapter((SqliteCommand)cmd);
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' SQL literal; null is returned
        /// as null.
        /// </summary>
        static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Verifica se uma tabela existe no banco.
        /// </summary>
        /// <param name="tableName">Nome da Tabela. </param>
        /// <returns>Boolean</returns>
        public override bool ExistTable(string tableName)
        {
            // The name is compared with '=', so the match is case-sensitive even though SQLite
            // table names are not.
            return Select("SELECT tbl_name FROM sqlite_master WHERE type = 'table' AND tbl_name = '" + EscapeSql(tableName) + "'");
        }

        /// <summary>
        /// Verifica se uma view existe no banco.
        /// </summary>
        /// <param name="viewName">Nome View. </param>
        /// <returns>Boolean</returns>
        public override bool ExistView(string viewName)
        {
            return Select("SELECT tbl_name FROM sqlite_master WHERE type = 'view' AND tbl_name = '" + EscapeSql(viewName) + "'");
        }

        /// <summary>
        /// Converter campo Datetime no formato Unix para o formato DataTime.
        /// </summary>
        /// <param name="field">campo DateTime Unix</param>
        /// <returns>string</returns>
        public override string DateTimeUnixToDateTime(string field)
        {
            return "DATETIME(" + field + ", 'unixepoch')";
        }

        /// <summary>
        /// Converter campo Datetime no formato Unix para o formato DataTime padrão do framework
        /// </summary>
        /// <param name="field">campo DateTime Unix</param>
        /// <returns>string</returns>
        public override string DateTimeUnixToDateTimePadrao(string field)
        {
            // Result is text in day/month/year form, e.g. 0 becomes '01/01/1970 00:00:00'; it
            // sorts as text, not by date.
            return " STRFTIME('%d/%m/%Y %H:%M:%S',DATETIME(" + field + ", 'unixepoch'))";
        }

        /// <summary>
        /// Converter campo Datetime no formato Unix para o formato Date.
        /// </summary>
        /// <param name="field">campo DateTime Unix</param>
        /// <returns>string</returns>
        public override string DateTimeUnixToDate(string field)
        {
            return "DATE(" + field + ", 'unixepoch')";
        }

        /// <summary>
        /// Converter campo Datetime no formato Unix para o formato Date padrão do framework.
        /// </summary>
        /// <param name="field">campo DateTime Unix</param>
        /// <returns>string</returns>
        public override string DateTimeUnixToDatePadrao(string field)
        {
            return " STRFTIME('%d/%m/%Y',DATETIME(" + field + ", 'unixepoch'))";
        }

        /// <summary>
        ///  Converter DateTime para Datetime Unix
        /// </summary>
        /// <param name="dateTime">DateTime</param>
        public override string DateTimeToDateTimeUnix(DateTime dateTime)
        {
            // STRFTIME('%s') reads the literal as UTC, so the DateTime is written as-is with no
            // time zone conversion; e.g. 2020-01-01 00:00:00 gives 1577836800.
            return "STRFTIME('%s', '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "')";
        }

        /// <summary>
        /// Converter decimal para persistir.
        /// </summary>
        /// <param name="valor">decimal</param>
        /// <returns>String formatado.</returns>
        public override string DecimalToPadrao(Decimal valor)
        {
            // The decimal separator is turned into a point because SQLite only accepts '.' in
            // numeric literals.
            return new Ldx_Object(valor).DecimalFormat().Coma2Point().AsString;
        }

        /// <summary>
        /// Converter decimal em formato string para persistir.
        /// </summary>
        /// <param name="valor">string format decimal</param>
        /// <returns>String formatado.</returns>
        public override string DecimalToPadrao(String valor)
        {
            return new Ldx_Object(valor).Coma2Point().AsString;
        }

        /// <summary>
        /// SQLite creates the file itself when the connection opens, so there is nothing to do here
        /// and success is always reported.
        /// </summary>
        protected override bool CreateDataBaseFile()
        {
            return true;
        }


        /// <summary>
        /// Verifica se uma index existe no banco.
        /// </summary>
        /// <param name="IndexName">Nome Index. </param>
        /// <returns>Boolean</returns>		
        public override bool ExistIndex(string IndexName)
        {
            String strCMD = "SELECT name FROM sqlite_master WHERE type = 'index' AND name = '" + EscapeSql(IndexName) + "'";

            return Select(strCMD);
        }

        /// <summary>
        /// Converter o campo Datetime em um acrescentando dias.
        /// </summary>
        /// <param name="field">campo Datetime</param>
        /// <param name="sendias">dias em uma string</param>
        public override String DateTimeUnixToDateTimeAddDias(string field, string sendias)
        {
            // sendias is put into the SQL without escaping and must be a SQL expression that gives
            // a number; e.g. "5" gives the modifier '5 DAY'.
            return "DATETIME(" + DateTimeUnixToDateTime(field) + ", (" + sendias + ") || ' DAY')";
        }

        /// <summary>
        /// Converter o campo Datetime em um acrescentando dias.
        /// </summary>
        /// <param name="field">campo Datetime</param>
        /// <param name="nDias">dias inteiro</param>
        public override String DateTimeUnixToDateTimeAddDias(string field, int nDias)
        {
            return DateTimeUnixToDateTimeAddDias(field, nDias.ToString());
        }

        /// <summary>
        /// Campo para obter a data e hora do banco de dados.
        /// </summary>
        public override String DateTimeNowDataBase()
        {
            // 'LOCALTIME' shifts to device local time before '%s', so the number is local
            // wall-clock seconds, not true UTC epoch seconds.
            return " CAST(STRFTIME('%s', 'NOW', 'LOCALTIME') AS INTEGER) ";
        }

        /// <summary>
        /// Campo para obter a data e hora do banco de dados.
        /// </summary>
        public override string DateTimeNowDataBase(int addDias)
        {
            // A negative addDias gives e.g. '-3 day', which SQLite accepts as a move backwards.
            return " CAST(STRFTIME('%s', DATETIME('NOW', 'LOCALTIME','" + addDias.ToString() + " day')) AS INTEGER) ";
        }

        /// <summary>
        /// Campo para obter a data do banco de dados.
        /// </summary>
        public override String DateNowDataBase()
        {
            // Midnight of the current local day, as seconds.
            return " CAST(STRFTIME('%s', DATE('NOW', 'LOCALTIME')) AS INTEGER) ";
        }

        /// <summary>
        /// Campo para obter a data do banco de dados.
        /// </summary>
        public override string DateNowDataBase(int addDias)
        {
            return " CAST(STRFTIME('%s', DATE('NOW','LOCALTIME','" + addDias.ToString() + " day')) AS INTEGER) ";
        }

        /// <summary>
        /// Consultar Método para obter data/hora do banco de dados no formato DateTime
        /// </summary>
        /// <returns>DateTime</returns>
        public override DateTime GetDateTimeNow()
        {
            // Used as the result if the query returns no row.
            DateTime result = DateTime.Now;

            String q = " SELECT DATETIME('NOW', 'LOCALTIME') AS DATAHORA ";
            Ldx_DbDataReader dataReader = this.SelectReader(q);
            if (!dataReader.IsEmpty)
            {
                result = dataReader.FieldByName("DATAHORA").AsDateTime;
            }

            // The reader is closed and disposed only when no exception is thrown above.
            dataReader.Close();
            dataReader.Dispose();

            return result;
        }




        /// <summary>
        /// Verificar se uma coluna existe na tabela.
        /// </summary>
        /// <param name="table">Nome da tabela</param>
        /// <param name="field">Filed ser verificado se existe na tabela</param>
        public override bool ExisteField(string table, string field)
        {
            Ldx_DbDataTable dt = SelectTable("PRAGMA TABLE_INFO('" + EscapeSql(table) + "')");

            bool result = dt.Search("NAME = '" + EscapeSql(field) + "'");
            dt.Dispose();
            return result;
        }

        /// <summary>
        /// Consultar as tabelas do banco de dados.
        /// </summary>
        /// <returns>Ldx_DbDataTable - Lista todas tabelas do banco.</returns>
        public override Ldx_DbDataTable ListaTodasTabelas()
        {
            string strLTODAS = "SELECT name AS NOME FROM sqlite_master WHERE type='table' ORDER BY name";

            return SelectTable(strLTODAS, "TMVSTABELAS", null);
        }

        /// <summary>
        /// Obter a versão da engine do banco de dados.
        /// </summary>
        public static string VersaoSQLite()
        {
            // Returned when the query gives no row.
            string versao = "-";

            // Uses the global connection, not an instance, so this method works only after that
            // connection is set up.
            Ldx_DbDataReader dtable = Persistencia.Conexao.Connection.SelectReader("SELECT sqlite_version() AS VERSAO");
            if (!dtable.IsEmpty)
            {
                versao = dtable.FieldByName("VERSAO").AsString;
            }

            dtable.Close();
            dtable.Dispose();

            return versao;
        }
    }
}
