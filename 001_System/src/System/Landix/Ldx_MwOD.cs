/*
 * Manages the tables recorded in the catalog table LDXOD through one Ldx_DbConnection, where the
 * TAB column names a table and FIELD names a column. The existence checks query LDXOD. DropTable
 * removes the physical table when it exists and then deletes the table's LDXOD rows. The bulk drop
 * methods list names from LDXOD, or take them from the caller, and send each one through
 * DropTable. Every LDXOD query runs only after ExistTable confirms that the catalog is present.
 */
using System;

using Persistencia;

namespace System.Landix
{
    public class Ldx_MwOD
    {
        /// <summary>
        /// Catalog table name and its column names; TAB is also used to read the table names back
        /// from query results.
        /// </summary>
        internal const string LDXOD = "LDXOD";
        internal const string LDXOD_TAB = "TAB";
        internal const string LDXOD_FIELD = "FIELD";
        internal const string LDXOD_TYPE = "TYPE";
        internal const string LDXOD_SIZE = "SIZE";
        internal const string LDXOD_PREC = "PREC";
        private const string LDXOD_FLAGS = "FLAGS";
        private Ldx_DbConnection Cn;
        public Ldx_MwOD(Ldx_DbConnection cn)
        {
            this.Cn = cn;
        }
        private static string Literal(string value)
        {
            // Doubles single quotes so a value can sit inside a '...' SQL literal, for example
            // "a'b" becomes "a''b". A null input returns null, which string concatenation turns
            // into an empty literal ''.
            return value == null ? null : value.Replace("'", "''");
        }
        //@ipub
        public bool ExistsTable(string tableName)
        {
            if (this.Cn.ExistTable(Ldx_MwOD.LDXOD))
            {
                string sSQL = " SELECT TAB FROM LDXOD WHERE TAB = '" + Literal(tableName) + "'";
                return this.Cn.Select(sSQL);
            }
            return false;
        }
        //@ipub
        public bool ExistsTableField(string tableName, string field)
        {
            if (this.Cn.ExistTable(Ldx_MwOD.LDXOD))
            {
                string sSQL = " SELECT TAB FROM LDXOD WHERE TAB = '" + Literal(tableName) + "'" +
                "    AND FIELD = '" + Literal(field) + "' ";
                return this.Cn.Select(sSQL);
            }
            return false;
        }
        //@ipub
        public bool DropTable(string tableName)
        {
            //Drop Table Name
            string sSQL;
            sSQL = "DROP TABLE " + tableName;
            if (this.Cn.ExistTable(tableName))
            {
                this.Cn.Execute(sSQL);
            }
            //Clear LDXOD
            if (this.Cn.ExistTable(Ldx_MwOD.LDXOD))
            {
                sSQL = " DELETE FROM LDXOD WHERE TAB = '" + Literal(tableName) + "'";
                this.Cn.Execute(sSQL);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Drop e Exclui todas as tabelas contidas no schema MwAf
        /// </summary>
        //@ipub
        public bool DropAllTables()
        {
            string[] ls = this.Tables();
            if (ls == null) { return true; }
            if (ls.Length <= 0) { return true; }
            foreach (string tb in ls)
            {
                this.DropTable(tb);
            }
            return true;
        }
        /// <summary>
        /// Deleta (Drop) as tabelas em uma lista
        /// </summary>
        /// <returns>bool</returns>
        //@ipub
        public bool DropTables(string[] tables)
        {
            foreach (string table in tables)
            {
                this.DropTable(table);
            }
            return true;
        }
        //@ipub
        public bool DropRestrictTables(string[] tables)
        {
            string tabs = "";
            if (tables.Length > 0)
            {
                foreach (string tabl in tables)
                {
                    tabs = tabs + ",'" + Literal(tabl) + "'";
                }
                tabs = tabs.Substring(1);
            }
            else
            {
                tabs = "''";
            }
            if (this.Cn.ExistTable(Ldx_MwOD.LDXOD))
            {
                //Lista de tabelas do schema
                string sqlStr = " SELECT DISTINCT TAB FROM LDXOD WHERE TAB NOT IN (" + tabs + ")";
                Ldx_DbDataTable td = this.Cn.SelectTable(sqlStr);
                if (!td.IsEmpty)
                {
                    // The do-while reads the current row first, relying on a non-empty result
                    // table being positioned on its first row; Next returns false after the last
                    // row.
                    do
                    {
                        this.DropTable(td.FieldByName(LDXOD_TAB).AsString);
                    } while (td.Next());
                }
                td.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Returns distinct table names from LDXOD, or an empty array when the catalog is missing
        /// or empty. The array is sized from RecordCount before the rows are read.
        /// </summary>
        private string[] Tables()
        {
            string[] ls = new string[0];
            //Lista de tabelas do schema
            if (this.Cn.ExistTable(Ldx_MwOD.LDXOD))
            {
                string sqlStr = " SELECT DISTINCT TAB FROM LDXOD";
                Ldx_DbDataTable td = this.Cn.SelectTable(sqlStr);
                if (!td.IsEmpty)
                {
                    ls = new string[td.RecordCount];
                    int i = 0;
                    do
                    {
                        ls[i] = td.FieldByName(LDXOD_TAB).AsString;
                        i++;
                    } while (td.Next());
                }
                td.Dispose();
            }
            return ls;
        }
    }
}
