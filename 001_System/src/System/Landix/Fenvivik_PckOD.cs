/*
 * Keeps a metadata table, LDXPCKOD, that records for each table and field its type, size,
 * precision, nullability, default, primary-key flag and autoincrement flag, working through the
 * shared Ldx_DbConnection. The constructor creates the table and its two indexes when they are
 * missing, so the other methods can assume they exist. The read methods answer whether a table, a
 * field or an identical field definition is recorded. The maintenance methods insert or delete
 * single rows, and the drop methods remove a physical table together with its metadata rows. Text
 * values go into SQL literals after EscapaAspas doubles their single quotes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Database;
using System.Linq;
using Mono.Data.Sqlite;


namespace System.Landix
{

    /// <summary>
    /// Class de dicionario de dados que administra as tabelas, views e indices.
    /// </summary>
    public class Ldx_PckOD
    {

        //Nomes das tabelas e views.
        internal const string LDXPCKD = "LDXPCKOD";

        //Nomes dos fields de LDXPCKD.
        internal const string LDXPCKD_TAB = "TAB";
        internal const string LDXPCKD_FIELD = "FIELD";
        internal const string LDXPCKD_TYPE = "TYPE";
        internal const string LDXPCKD_SIZE = "SIZE";
        internal const string LDXPCKD_PREC = "PREC";
        private const string LDXPCKD_NULL = "NULLVL";
        private const string LDXPCKD_DEF = "DEF";
        private const string LDXPCKD_PRK = "PRK";
        private const string LDXPCKD_AUTINC = "AUTINC";

        /// <summary>
        /// The connection passed to the constructor is used by every query and is not replaced
        /// afterwards.
        /// </summary>
        private Ldx_DbConnection Cn;

        public Ldx_PckOD(Ldx_DbConnection cn)
        {
            Cn = cn;
            // This runs in the constructor so that LDXPCKOD exists before any read or write.
            // Against a database that already has the table and both indexes, it executes nothing.
            Create_Table_LDXPCKOD();
        }

        #region Criação

        /// <summary>
        /// Cria uma tabela do Diccionário de Dados, LDXPCKOD.
        /// Esta tabela armazena informações sobre os objetos do Banco de Dados.
        /// </summary>
        /// <returns></returns>
        private bool Create_Table_LDXPCKOD()
        {
            string sql;
            sql = @" CREATE TABLE LDXPCKOD " +
                           "(TAB VARCHAR(32) NOT NULL, " +  //Nome da tabela
                            "FIELD VARCHAR(6) NOT NULL, " + //Nome do campo.
                            "TYPE VARCHAR(1) NOT NULL, " + //Tipo do campo (N - numeric, C - Char D - date_time R Real).
                            "SIZE INTEGER DEFAULT 0, " + //Tamanho.
                            "PREC INTEGER DEFAULT 0, " + //Precisão.
                            "NULLVL INTEGER DEFAULT 1, " + //Nulo.
                            "DEF VARCHAR(100), " +            //Valor Default
                            "PRK INTEGER DEFAULT 0, " + //Chave primária.
                            "AUTINC INTEGER DEFAULT 0, " + //Campo Autoincremento.
                            " PRIMARY KEY (TAB, FIELD))";

            // SQL Server gets the same columns declared as NVARCHAR; every other database type
            // keeps the VARCHAR script built above.
            if (Cn.DataBaseType == Ldx_DbConnection.TDataBaseType.SQLSERVER)
                sql = @" CREATE TABLE LDXPCKOD " +
                               "(TAB NVARCHAR(32) NOT NULL, " +  //Nome da tabela
                                "FIELD NVARCHAR(6) NOT NULL, " + //Nome do campo.
                                "TYPE NVARCHAR(1) NOT NULL, " + //Tipo do campo (N - numeric, C - Char D - date_time R Real).
                                "SIZE INTEGER DEFAULT 0, " + //Tamanho.
                                "PREC INTEGER DEFAULT 0, " + //Precisão.
                                "NULLVL INTEGER DEFAULT 1, " + //Nulo.
                                "DEF NVARCHAR(100), " +            //Valor Default
                                "PRK INTEGER DEFAULT 0, " + //Chave primária.
                                "AUTINC INTEGER DEFAULT 0, " + //Campo Autoincremento.
                                " PRIMARY KEY (TAB, FIELD))";

            // Creation is skipped whenever a table named LDXPCKOD already exists, even if its
            // columns differ from this script.
            if (!Cn.ExistTable(LDXPCKD))
                Cn.Execute(sql);

            sql = @" CREATE INDEX LDXPCKD_TAB" +
                           " ON LDXPCKOD(TAB)";

            // Each index is checked by its own name, so a missing index is still added to an
            // existing table.
            if (!Cn.ExistIndex("LDXPCKD_TAB"))
                Cn.Execute(sql);

            sql = @" CREATE INDEX LDXPCKD_TABFILED" +
                            " ON LDXPCKOD(TAB, FIELD)";

            if (!Cn.ExistIndex("LDXPCKD_TABFILED"))
                Cn.Execute(sql);

            // Returns true whatever Cn.Execute reported for the statements above.
            return true;
        }

        #endregion

        #region Leitura

        /// <summary>
        /// Verifica se a tabela existe no dicionário de dados.
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public bool ExistsTable(string TableName)
        {
            // The table name appears only inside a quoted literal, and EscapaAspas turns a name
            // such as A'B into A''B so the literal stays closed.
            string sql = " SELECT TAB FROM   LDXPCKOD WHERE  TAB = '" + EscapaAspas(TableName) + "'";
            return Cn.Select(sql);            
        }

        /// <summary>
        /// Verifica se um campo de uma tabela.
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public bool ExistsField(string TableName, string FieldName)
        { 
           string sql = " SELECT FIELD FROM   LDXPCKOD WHERE  TAB = '" + EscapaAspas(TableName) + "' AND FIELD = '" + EscapaAspas(FieldName) + "'";
           bool exists_field = Cn.Select(sql);
            
            // A field counts as present only when its metadata row exists and Cn.ExisteField also
            // finds it on the real table. The second check runs only when the first one is true.
            return exists_field && Cn.ExisteField(TableName, FieldName);
        }

        public bool FieldModificado(string nomeTabela, Ldx_Field field)
        {
            // Matches a row only when every recorded attribute equals the field's current value.
            // The three flags become 1 or 0, TYPE, SIZE and DEF are compared as quoted text, and
            // PREC is compared as a number.
            string sqlPesquisa = " SELECT FIELD FROM   LDXPCKOD WHERE  TAB = '" + EscapaAspas(nomeTabela) + "' AND FIELD = '" + EscapaAspas(field.NameValue) + "'" +
                                    " AND NULLVL =  " + (field.NotNullExists ? "1" : "0") +
                                    "  AND AUTINC =  " + (field.AutoIncrementExists ? "1" : "0")  +
                                    "  AND TYPE = '" + EscapaAspas(field.TypeDefValue) + "'" +
                                    " AND SIZE = '" + EscapaAspas(field.SizeValue) + "'" +
                                    " AND PRK =  " + (field.PrimaryKeyExists ? "1" : "0")  +
                                    "  AND DEF = '" + EscapaAspas(field.DefaultValue) + "'" +
                                    " AND PREC =  " + field.PrecisaoValue.ToString();
                                     
            return Cn.Select(sqlPesquisa);            
        }

        #endregion

        # region Manutenção

        public bool InsertField(string TableName, string FieldName, string Type, int Size, int Prec, int Null, string DefValue, int PrimaryKey, int AutoInc)
        { 
            string sql = "INSERT INTO LDXPCKOD" +
                        "(TAB, FIELD, TYPE, SIZE, PREC, NULLVL, DEF, PRK, AUTINC) " +
                        " VALUES ('" + EscapaAspas(TableName) + "', '" + EscapaAspas(FieldName) + "', '" + EscapaAspas(Type) + "', " +
                                Size + ",  " + Prec + ",  " + Null + ", '" + EscapaAspas(DefValue) + "', " +
                                PrimaryKey + ",  " + AutoInc + ")";

            // Numbers are written unquoted while text is escaped, and success means Cn.Execute
            // reported more than zero affected rows. Inserting the same TAB and FIELD twice
            // conflicts with the primary key.
            return Cn.Execute(sql) > 0;
        }

        public bool DeleteField(string TableName, string FieldName)
        {
            string sql = " DELETE FROM LDXPCKOD " +
                        "WHERE TAB = '" + EscapaAspas(TableName) + "' AND " +
                        "       FIELD = '" + EscapaAspas(FieldName) + "'";
            // The comparison is >= 0, so deleting a row that does not exist (0 affected rows)
            // still returns true.
            return Cn.Execute(sql) >= 0;
        }

        #endregion

        #region Excluir

        public bool DropTable(string TableName)
        {
            // The physical table is dropped only if it exists.
            if (Cn.ExistTable(TableName))
                Cn.Execute("DROP TABLE " + TableName);

            // The metadata rows are removed whether or not the physical table existed, and the
            // method returns true in both cases.
            string sql = "DELETE FROM LDXPCKOD " + 
                        "WHERE TAB = '" + EscapaAspas(TableName) + "'";
            Cn.Execute(sql);

            return true;
        }

        public bool DropAllTables()
        {
            string[] Tables = this.Tables();

            // Tables returns null rather than an empty array when LDXPCKOD has no rows, which is
            // why both checks are needed.
            if (Tables == null || Tables.Length == 0)
                return true;

            foreach (string tableName in Tables)
                DropTable(tableName);

            return true;
        }

        public bool DropTables(string[] tables)
        {
            // Each name goes through DropTable; a null array throws here.
            foreach (string tableName in tables)
                DropTable(tableName);

            return true;
        }

        #endregion

        #region Funções genéricas

        private string[] Tables()
        {
            string sql = " SELECT DISTINCT TAB FROM LDXPCKOD";

            Ldx_DbDataTable dt = Cn.SelectTable(sql);

            string[] Result = null;

            // The do-while reads the current row before advancing, so it relies on dt being
            // positioned on its first record whenever it is not empty. The array is sized from
            // RecordCount to hold one name per distinct TAB.
            if (!dt.IsEmpty) //Preenche o vetor de tabelas.
            {
                Result = new string[dt.RecordCount];
                int Cont = 0;
                do
                {
                    Result[Cont] = dt.FieldByName(LDXPCKD_TAB).AsString;
                    Cont++;
                }
                while (dt.Next());
            }

            // The data table is disposed after reading, on both the empty and the filled path.
            dt.Dispose();

            return Result;
        }

        /// <summary>
        /// Duplica as aspas simples de um valor para uso dentro de um literal SQL.
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        private static string EscapaAspas(object valor)
        {
            // A null value becomes an empty string, so the SQL receives '' rather than NULL.
            if (valor == null)
                return "";

            // For example, It's becomes It''s, which SQL reads back as It's inside single quotes.
            return valor.ToString().Replace("'", "''");
        }

        #endregion

        #region Assessores

        /// <summary>
        /// Devolve a lista de nomes de campos (ordenada) de uma tabela ou view; semelhante ao SELECT * FROM tabela.
        /// </summary>
        /// <param name="nomeTabela"></param>
        /// <returns></returns>
        public List<string> Fields(string nomeTabela)
        {
            string sql = " SELECT FIELD FROM LDXPCKOD WHERE TAB = '" + EscapaAspas(nomeTabela) + "'";

            Ldx_DbDataTable dt = Cn.SelectTable(sql);

            List<string> Fields = new List<string>();

            // Unlike Tables, an empty result gives an empty list instead of null.
            if (!dt.IsEmpty)
            {
                do
                {
                    Fields.Add(dt.FieldByName(LDXPCKD_FIELD).AsString);
                }
                while (dt.Next());
            }
                   
            dt.Dispose();

            return Fields;
        }

        #endregion
    }
}
