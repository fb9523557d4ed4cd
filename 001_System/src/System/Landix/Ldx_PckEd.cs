/*
 * Maintains a dictionary table, named LDXED unless another name is passed in, that records a
 * one-letter type code, size, precision and a flag for each table and field. Constructing the
 * object creates or upgrades that table through Ldx_EngineTable. Callers queue tables with
 * AddTable. ProcessaDicionario then clears the dictionary and, inside one transaction, copies the
 * field rows of each queued table from LDXPCKOD or LDXOD through AddField, committing only if
 * every insert succeeds. AddField and GetTypeChar are the writing and reading halves of the
 * type-code mapping.
 */
using System;
using System.Collections.Generic;
using System.Landix;

namespace System.Landix
{
    /// <summary>
    /// Classe para processar os dicionarios de TMV
    /// </summary>
    public class Ldx_PckEd
    {

        /// <summary>
        /// Column names of the dictionary table. ProcessaDicionario reads the source tables by
        /// these same names, so the SELECT aliases there must match them.
        /// </summary>
        const string LDXED_TAB = "TAB";
        const string LDXED_FIELD = "FIELD";
        const string LDXED_TYPE = "TYPE";
        const string LDXED_SIZE = "SIZE";
        const string LDXED_PREC = "PREC";
        const string LDXED_FLAG = "FLAGS";

        /// <summary>
        /// Connection supplied by the caller and used for every statement; this class never opens
        /// or closes it.
        /// </summary>
        Ldx_DbConnection Cn;

        /// <summary>
        /// Get o nome do dicionario padrão, ony default name is 'LDXED'
        /// </summary>
        public string DicionarioName
        {
            // Returns the current LDXED value, which the second constructor may have replaced.
            get { return LDXED; }
        }

        /// <summary>
        /// Dicionario processado.
        /// </summary>
        public string LDXED = "LDXED";

        /// <summary>
        /// Tables queued by AddTable, in insertion order. ProcessaDicionario reads this list but
        /// never clears it, so a second run processes the same tables again.
        /// </summary>
        List<TableProcess> _listProcess = new List<TableProcess>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="conex">Conexao</param>
        public Ldx_PckEd(Ldx_DbConnection conex)
        {
            Cn = conex;
            // The dictionary table must exist before AddField or DeleteAllTables run against it;
            // the boolean result is not kept.
            Create_Table_LDXPCKED();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="conex">Conexao</param>
        /// <param name="dicName">Dicionario name</param>
        public Ldx_PckEd(Ldx_DbConnection conex, string dicName)
        {
            Cn = conex;
            // The name is set before Create_Table_LDXPCKED, so the table is created under it and
            // every later statement uses it too.
            LDXED = dicName;
            Create_Table_LDXPCKED();
        }

        static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. a'b
            // becomes a''b; null is returned unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        bool Create_Table_LDXPCKED()
        {
            // Declares the expected schema: TAB up to 32 characters, FIELD up to 6, TYPE a single
            // character, and SIZE, PREC and FLAGS as integers.
            Ldx_EngineTable eng = new Ldx_EngineTable(Cn, LDXED);
            eng.AddField(new Ldx_Field(LDXED_TAB, Ldx_Enum.DataTypes.String, 32, 0, false, "", false, false));
            eng.AddField(new Ldx_Field(LDXED_FIELD, Ldx_Enum.DataTypes.String, 6, 0, false, "", false, false));
            eng.AddField(new Ldx_Field(LDXED_TYPE, Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));
            eng.AddField(new Ldx_Field(LDXED_SIZE, Ldx_Enum.DataTypes.Integer, 10, 0, false, "", false, false));
            eng.AddField(new Ldx_Field(LDXED_PREC, Ldx_Enum.DataTypes.Integer, 10, 0, false, "", false, false));
            eng.AddField(new Ldx_Field(LDXED_FLAG, Ldx_Enum.DataTypes.Integer, 10, 0, false, "", false, false));

            // OpenUpgradeTable brings the physical table in line with the declared fields; the
            // engine is disposed on both the failure and the success path.
            if (!eng.OpenUpgradeTable())
            {
                eng.Dispose();
                return false;
            }

            eng.Dispose();
            return true;
        }



        /// <summary>
        /// Add um field no dicionario
        /// </summary>
        /// <param name="tableName">nome da tabela</param>
        /// <param name="fieldName">nome da campo</param>
        /// <param name="type">tipo do campo</param>
        /// <param name="size">tamanho do campo</param>
        /// <param name="prec">precisão do campo caso decimal</param>
        /// <param name="flag">Campo Calculado</param>
        public bool AddField(string tableName, string fieldName, Ldx_Enum.DataTypes type, int size, int prec, Ldx_Enum.Flags flag)
        {
            // Inside this method these locals hide the class constants of the same names, so here
            // they hold the values to insert, not column names.
            string LDXED_TYPE = "";
            string LDXED_FLAG = "";

            // Boolean maps to B, String to C, DateTime to T, Decimal to F, and every other type,
            // Integer included, to I. GetTypeChar reverses this mapping.
            if (type == Ldx_Enum.DataTypes.Boolean)
            {
                LDXED_TYPE = "B";
            }
            else if (type == Ldx_Enum.DataTypes.String)
            {
                LDXED_TYPE = "C";
            }
            else if (type == Ldx_Enum.DataTypes.DateTime)
            {
                LDXED_TYPE = "T";
            }
            else if (type == Ldx_Enum.DataTypes.Decimal)
            {
                LDXED_TYPE = "F";
            }
            else
            {
                LDXED_TYPE = "I";
            }

            // Any flag other than None is stored as 1, so different non-None flags cannot be told
            // apart afterwards.
            if (flag == Ldx_Enum.Flags.None)
            {
                LDXED_FLAG = "0";
            }
            else
            {
                LDXED_FLAG = "1";
            }

            // Text values are quote-escaped and size and prec are written as bare integers; e.g.
            // AddField("CLI", "NOME", String, 40, 0, None) inserts the values 'CLI', 'NOME', 'C',
            // 40, 0, 0.
            string cmd = " INSERT INTO " + LDXED +
                        " ( TAB, FIELD, TYPE, SIZE, PREC, FLAGS ) " +
                        " VALUES " +
                        " ( '" + EscapeSql(tableName) + "', " +
                        "'" + EscapeSql(fieldName) + "', " +
                        "'" + LDXED_TYPE + "', " +
                        " " + size.ToString() + ", " +
                        "  " + prec.ToString() + ", " +
                        "  " + LDXED_FLAG + " ) ";
            // Success means Execute reported at least one inserted row.
            return Cn.Execute(cmd) > 0;
        }

        /// <summary>
        /// The comparison ignores case. "C" and any unrecognised code fall through to String, e.g.
        /// "f" gives Decimal and "X" gives String.
        /// </summary>
        Ldx_Enum.DataTypes GetTypeChar(string key)
        {
            if (key.ToUpper() == "B")
            {
                return Ldx_Enum.DataTypes.Boolean;
            }
            else if (key.ToUpper() == "I")
            {
                return Ldx_Enum.DataTypes.Integer;
            }
            else if (key.ToUpper() == "T")
            {
                return Ldx_Enum.DataTypes.DateTime;
            }
            else if (key.ToUpper() == "F")
            {
                return Ldx_Enum.DataTypes.Decimal;
            }

            return Ldx_Enum.DataTypes.String;
        }

        /// <summary>
        /// Add uma tbale na lista de processament
        /// </summary>
        /// <param name="tableName">nome da tabela</param>
        /// <param name="idfDic">indicador de origem do dicionario.</param>
        public void AddTable(string tableName, TPDIC idfDic)
        {
            // Only queues the table; nothing is read until ProcessaDicionario. Queuing the same
            // table twice copies its fields twice.
            _listProcess.Add(new TableProcess(tableName, idfDic));
        }



        /// <summary>
        /// Processar o dicionario.
        /// </summary>
        public bool ProcessaDicionario()
        {
            // The delete and all the inserts run in one transaction, so a Rollback on failure also
            // undoes the delete.
            Cn.StartInicaTransaction();
            if (DeleteAllTables())
            {
                // With an empty queue the delete is still committed, which leaves the dictionary
                // empty.
                if (_listProcess.Count > 0)
                {

                    // The existence of each source table is checked once, before the loop.
                    bool existLDXOD = Cn.ExistTable("LDXOD");
                    bool existLDXPCKOD = Cn.ExistTable("LDXPCKOD");

                    foreach (TableProcess info in _listProcess)
                    {
                        string cmd = "";

                        // PCK entries read LDXPCKOD and MW entries read LDXOD. When the needed
                        // source table is missing, cmd stays empty and the entry is skipped
                        // without error.
                        if (info._dic == TPDIC.PCK && existLDXPCKOD == true)
                        {
                            cmd = " SELECT FIELD AS FIELD, PREC AS PREC,  SIZE AS SIZE,  TAB AS TAB,   TYPE AS TYPE    FROM  LDXPCKOD WHERE TAB = '" + EscapeSql(info._tabela) + "'";
                        }
                        else if (info._dic == TPDIC.MW)
                        {
                            if (existLDXOD)
                            {
                                cmd = " SELECT FIELD AS FIELD, PREC AS PREC,  SIZE AS SIZE,  TAB AS TAB,   TYPE AS TYPE    FROM  LDXOD WHERE TAB = '" + EscapeSql(info._tabela) + "'";
                            }
                        }

                        if (cmd.Trim().Length > 0)
                        {
                            Ldx_DbDataReader dRead = Cn.SelectReader(cmd);
                            // The do/while handles the current row before calling Next, so the
                            // first row is processed whenever the reader is not empty.
                            if (!dRead.IsEmpty)
                            {
                                do
                                {
                                    // Copied fields always get Flags.None, so FLAGS is stored as
                                    // 0. The TYPE letter is decoded by GetTypeChar and encoded
                                    // again by AddField, which turns unknown letters into C.
                                    if (!AddField(dRead.FieldByName(LDXED_TAB).AsString,
                                                  dRead.FieldByName(LDXED_FIELD).AsString,
                                                  GetTypeChar(dRead.FieldByName(LDXED_TYPE).AsString),
                                                  dRead.FieldByName(LDXED_SIZE).AsInteger,
                                                  dRead.FieldByName(LDXED_PREC).AsInteger, Ldx_Enum.Flags.None))
                                    {
                                        // One failed insert aborts the whole run and undoes the
                                        // delete.
                                        Cn.Rollback();
                                        return false;
                                    }
                                }
                                while (dRead.Next());
                            }

                            dRead.Close();
                            dRead.Dispose();
                        }
                    }
                }
                Cn.Commit();
                return true;
            }
            else
            {
                Cn.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Queue entry that pairs a table name with the dictionary its fields are read from.
        /// </summary>
        internal class TableProcess
        {
            internal TPDIC _dic;
            internal string _tabela = "";

            public TableProcess(string tabela, TPDIC dic)
            {
                _tabela = tabela;
                _dic = dic;
            }
        }

        /// <summary>
        /// Deletar todas tabelas do dicionario.
        /// </summary>
        public bool DeleteAllTables()
        {
            // Deleting zero rows still counts as success; only a negative result from Execute is
            // treated as failure.
            return Cn.Execute("DELETE FROM " + LDXED) >= 0;
        }

        /// <summary>
        /// Delete apenas uma tabela do dicionario
        /// </summary>
        /// <param name="table">nome da tabela</param>
        public bool DeleteTable(string table)
        {
            // Removes the rows of one table only. As with DeleteAllTables, deleting nothing
            // returns true.
            return Cn.Execute("DELETE FROM " + LDXED + " WHERE TAB = '" + EscapeSql(table) + "'") >= 0;
        }

        public bool ExpAnexarTabela(string tableName, string whereSQL)
        {
            return true;
        }

        public bool ExpAnexarTabela(string tableName)
        {
            return true;
        }
    }

    /// <summary>
    /// Options to start dictionary process
    /// </summary>
    public enum TPDIC
    {
        /// <summary>
        /// Standard dictionary pattern
        /// </summary>
        MW = 1,
        /// <summary>
        /// Dic2PCK dictionary
        /// </summary>
        PCK = 0
    }
}
