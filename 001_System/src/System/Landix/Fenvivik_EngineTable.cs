/*
 * Callers register column definitions with AddField, which checks key and auto-increment
 * combinations, and then call OpenUpgradeTable. OpenUpgradeTable compares those definitions with
 * the dictionary kept by Ldx_PckOD and with the live table. Depending on which of the two know the
 * table, it creates the table, drops it, adds missing columns with ALTER TABLE, or rebuilds it
 * through a BACKUP_TEMP copy. CreateTable and ModifyTable build the same column list, and
 * CarregaFieldsTable writes one dictionary row per field after a table is created. The state
 * shared across calls is the field array, its count and the three key flags set during AddField.
 */
using System;
using System.Landix;
using System.Collections.Generic;

namespace System.Landix
{
    /// <summary>
    /// Builds and upgrades one table from the fields added through AddField, keeping the data
    /// dictionary of its columns in step through Ldx_PckOD.
    /// </summary>
    public class Ldx_EngineTable : IDisposable
    {
        /// <summary>
        /// Fixed capacity of 100. The count field is both the number of fields added and the next
        /// free slot, so a 101st AddField throws IndexOutOfRangeException.
        /// </summary>
        Ldx_Field[] Fields = new Ldx_Field[100];
        Ldx_DbConnection _cn;
        string TableName = "";
        int count = 0;
        Ldx_PckOD _pckod;
        /// <summary>
        /// AddField sets these flags. autoincrement is set once an auto-increment key field is
        /// added. primarykey is set on the first key field and primarykeyComp on the second, which
        /// switches the DDL from per-column key text to a PRIMARY KEY (...) clause.
        /// </summary>
        bool autoincrement;
        bool primarykey;
        bool primarykeyComp;

        bool AutoIncrement
        {
            get { return autoincrement; }
            set { autoincrement = value; }
        }
        bool PrimaryKey
        {
            get { return primarykey; }
            set { primarykey = value; }
        }
        bool PrimaryKeyComp
        {
            get { return primarykeyComp; }
            set { primarykeyComp = value; }
        }
        string Table
        {
            get { return TableName; }
            set { TableName = value; }
        }

        /// <summary>
        /// Keeps the connection for DDL and builds an Ldx_PckOD on the same connection, so
        /// dictionary reads and writes go through it too.
        /// </summary>
        public Ldx_EngineTable(Ldx_DbConnection _connex,string _TableName)
        {
            TableName = _TableName;
            _cn = _connex;
            _pckod = new Ldx_PckOD(_connex);
        }

        /// <summary>
        /// Stamps the field with the connection's database type before storing it, then applies the
        /// key rules in the order shown. Example: adding key field ID and then auto-increment key
        /// field SEQ sets AutoIncrement on SEQ. The code then finds PrimaryKey already set, so it
        /// throws the composite-with-auto-increment error.
        /// </summary>
        public void AddField(Ldx_Field Campo)
        {
            Campo._typeconex = _cn.DataBaseType;
            // An auto-increment field must also be a key field, and only one is allowed per table.
            if (Campo.AutoIncrementExists)
            {
                if (Campo.PrimaryKeyExists)
                {
                    if (!AutoIncrement)
                    {
                        AutoIncrement = true;
                    }
                    else
                    {
                        throw new Exception("Não é possível cadastrar mais de um campo auto incremento na tabela " + Table);
                    }
                }
                else
                {
                    throw new Exception("Não é possível criar campo auto incremento sem que haja chave primária na tabela " + Table);
                }
            }
            // A third or later key field changes nothing, because PrimaryKeyComp is already set.
            if (Campo.PrimaryKeyExists)
            {
                if (!PrimaryKey)
                {
                    PrimaryKey = true;
                }
                else
                {
                    if (!PrimaryKeyComp)
                    {
                        if (!AutoIncrement)
                        {
                            PrimaryKeyComp = true;
                        }
                        else
                        {
                            throw new Exception("Não é possível criar chave primária composta com campo auto incremento na tabela " + Table);
                        }
                    }
                }
            }
            Fields[count] = Campo;
            count++;
        }

        /// <summary>
        /// There is no check against count; callers loop from 0 to FieldCount().
        /// </summary>
        Ldx_Field GetField(Int32 Index)
        {
            return Fields[Index];
        }

        Int32 FieldCount()
        {
            return count;
        }

        /// <summary>
        /// Nothing to release; the connection given to the constructor is not closed or disposed
        /// here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Rebuilds the table with the current definitions while keeping its rows. It copies the
        /// columns that still exist into BACKUP_TEMP, drops and recreates the table, rewrites its
        /// dictionary rows, copies the rows back, then drops BACKUP_TEMP. Any failed step throws
        /// instead of returning false. Once the original table is dropped, its rows stay in
        /// BACKUP_TEMP until the final drop.
        /// </summary>
        bool ModifyTable()
        {
            Ldx_MwOD _mwod = new Ldx_MwOD(_cn);
            String Campos = "";
            String sql = "CREATE TABLE BACKUP_TEMP (";

            // Campos collects only names known to the dictionary or present in the live table, so
            // new columns are left out of the copy and get their defaults or nulls.
            for (int i = 0; i < FieldCount(); i++)
            {
                if (_pckod.ExistsField(TableName, GetField(i).NameValue) || _mwod.ExistsTableField(TableName, GetField(i).NameValue))
                {
                    Campos = Campos + ", " + GetField(i).NameValue;
                }
                sql = sql + GetField(i).NameValue + " ";
                sql = sql + GetField(i).TypeValue + " ";
                sql = sql + GetField(i).NotNullValue + " ";
                // Per-column key text is written only for a single-field key; with a composite
                // key, the PRIMARY KEY clause after the loop carries it.
                if (PrimaryKey && !PrimaryKeyComp)
                {
                    sql = sql + GetField(i).PrimaryKeyValue + " ";
                }
                // AutoIncrementValue is appended for every field once the table has an
                // auto-increment field, not only for that field.
                if (AutoIncrement)
                {
                    sql = sql + GetField(i).AutoIncrementValue + " ";
                }
                // Defaults are skipped for auto-increment fields; type code C is quoted, and every
                // other code is written bare.
                if (GetField(i).DefaultValueExists && !GetField(i).AutoIncrementExists)
                {
                    if (GetField(i).TypeDefValue == "C")
                    {
                        sql = sql + "DEFAULT '" + GetField(i).DefaultValue + "' ";
                    }
                    else
                    {
                        sql = sql + "DEFAULT " + GetField(i).DefaultValue + " ";
                    }
                }
                // Each column ends with a comma, which the LastIndexOf cut below removes from the
                // last one.
                sql = sql + ",";
            }
            // Example: key fields A and B give "..., PRIMARY KEY (A, B, ". The cut at the last
            // comma leaves "(A, B", then ")" closes the key list and the line after the if closes
            // the column list.
            if (PrimaryKeyComp)
            {
                sql = sql + " PRIMARY KEY (";
                for (int j = 0; j < FieldCount(); j++)
                {
                    if (GetField(j).PrimaryKeyExists)
                    {
                        sql = sql + GetField(j).NameValue + ", ";
                    }
                }
                sql = sql.Substring(0, sql.LastIndexOf(","));
                sql = sql + ")";
            }
            else
            {
                sql = sql.Substring(0, sql.LastIndexOf(","));
            }
            sql = sql + ")";

            // Any leftover BACKUP_TEMP is dropped first so the CREATE below does not meet an
            // existing table.
            if (!_pckod.DropTable("BACKUP_TEMP"))
            {
                throw new Exception("Não foi possível excluir tabela de backup para atualização da tabela = " + TableName);
            }
            if (_cn.Execute(sql) < 0)
            {
                throw new Exception("Não foi possível criar tabela de backup para atualização da tabela = " + TableName);
            }

            // Campos starts with ", ", so Substring(1) drops the first comma and leaves " A, B".
            // It needs at least one carried-over column, since Substring(1) of an empty string
            // throws.
            sql = " INSERT INTO BACKUP_TEMP (" + Campos.Substring(1) + ") SELECT " + Campos.Substring(1) + " FROM " + TableName;
            if (_cn.Execute(sql) < 0)
            {
                throw new Exception("Não foi possível carregar registros para tabela de backup para atualização da tabela = " + TableName);
            }
            // The original is dropped only after the copy succeeded, so its rows are already in
            // BACKUP_TEMP.
            if (!_pckod.DropTable(TableName))
            {
                throw new Exception("Não foi possível excluir tabela " + TableName + " para atualização");
            }

            if (!CreateTable())
            {
                throw new Exception("Não foi possível criar nova tabela " + TableName);
            }

            // The new table's dictionary rows are written before the rows are copied back.
            if (!CarregaFieldsTable())
            {
                throw new Exception("Não foi possível carregar todos fields da nova tabela " + TableName);
            }
            sql = " INSERT INTO " + TableName + "(" + Campos.Substring(1) + ") SELECT " + Campos.Substring(1) + " FROM BACKUP_TEMP";

            if (_cn.Execute(sql) < 0)
            {
                throw new Exception("Não foi possível popular nova tabela " + TableName + " a partir da tabela de backup!");
            }
            // The method's result is whether BACKUP_TEMP could be dropped at the end.
            return _pckod.DropTable("BACKUP_TEMP");
        }

        /// <summary>
        /// Builds the same column text as ModifyTable, but under the real table name; it returns
        /// false when Execute reports a failure.
        /// </summary>
        bool CreateTable()
        {
            String sql = "";

            sql = "CREATE TABLE " + Table + " (";

            for (int i = 0; i < FieldCount(); i++)
            {
                sql = sql + GetField(i).NameValue + " ";
                sql = sql + GetField(i).TypeValue + " ";
                sql = sql + GetField(i).NotNullValue + " ";
                if (PrimaryKey && !PrimaryKeyComp)
                {
                    sql = sql + GetField(i).PrimaryKeyValue + " ";
                }
                if (AutoIncrement)
                {
                    sql = sql + GetField(i).AutoIncrementValue + " ";
                }
                if (GetField(i).DefaultValueExists && !GetField(i).AutoIncrementExists)
                {
                    if (GetField(i).TypeDefValue == "C")
                    {
                        sql = sql + "DEFAULT '" + GetField(i).DefaultValue + "' ";
                    }
                    else
                    {
                        sql = sql + "DEFAULT " + GetField(i).DefaultValue + " ";
                    }
                }
                sql = sql + ",";
            }
            if (PrimaryKeyComp)
            {
                sql = sql + " PRIMARY KEY (";
                for (int i = 0; i < FieldCount(); i++)
                {
                    if (GetField(i).PrimaryKeyExists)
                    {
                        sql = sql + GetField(i).NameValue + ", ";
                    }
                }
                sql = sql.Substring(0, sql.LastIndexOf(","));
                sql = sql + ")";
            }
            else
            {
                sql = sql.Substring(0, sql.LastIndexOf(","));
            }
            sql = sql + ")";

            // A negative Execute result counts as failure, as in ModifyTable.
            if (_cn.Execute(sql) < 0)
            {
                return false;
            }
            return true;
        }

        public bool DropTable()
        {
            if (!_pckod.DropTable(Table))
                return false;
            return true;
        }

        /// <summary>
        /// Adds one column with ALTER TABLE. When a default is set, it runs an UPDATE without WHERE
        /// so every existing row takes the default. Here type codes I, F and B are written bare and
        /// all others quoted, unlike ModifyTable and CreateTable, which quote only C. Neither
        /// Execute result is checked, and the method returns true in every case.
        /// </summary>
        bool AlterTable(Ldx_Field Field)
        {
            String s = "ALTER TABLE " + Table + " ADD ";
            s = s + Field.NameValue + " ";
            s = s + Field.TypeValue + " ";

            if (Field.DefaultValueExists)
            {
                if ((Field.TypeDefValue == "I") || (Field.TypeDefValue == "F") || (Field.TypeDefValue == "B"))
                {
                    s = s + " DEFAULT " + Field.DefaultValue + " ";
                }
                else
                {
                    s = s + " DEFAULT '" + Field.DefaultValue + "' ";
                }
            }

            _cn.Execute(s);
            if (Field.DefaultValueExists)
            {
                s = "UPDATE " + Table + " SET " + Field.NameValue;
                if ((Field.TypeDefValue == "I") || (Field.TypeDefValue == "F") || (Field.TypeDefValue == "B"))
                {
                    s = s + " = " + Field.DefaultValue;
                }
                else
                {
                    s = s + " = '" + Field.DefaultValue + "'";
                }
                _cn.Execute(s);
            }
            return true;
        }

        /// <summary>
        /// Brings an existing table in line with the definitions in three passes. First comes a
        /// full rebuild at the first field for which FieldModificado returns false. Then columns
        /// and dictionary rows are added for fields missing from the dictionary. Last comes a
        /// rebuild if the dictionary still lists columns that are no longer defined.
        /// </summary>
        bool AnalizaAlterTable()
        {
            Ldx_MwOD MwOD = new Ldx_MwOD(_cn);
            Boolean FlagMod = false;
            Int32 i;

            for (i = 0; i < FieldCount(); i++)
            {
                // One rebuild covers every field, so the loop stops after it.
                if (!_pckod.FieldModificado(Table, GetField(i)))
                {
                    if (!ModifyTable())
                    {
                        return false;
                    }
                    FlagMod = true;
                    break;
                }
            }

            // LstCampos starts as the dictionary's column names and loses each defined name, so
            // what remains are columns no longer defined. Example: dictionary A, B, C and fields
            // A, B leave [C], which triggers the rebuild at the end.
            List<string> LstCampos = _pckod.Fields(TableName);
            for (int j = 0; j < FieldCount(); j++)
            {
                LstCampos.Remove(GetField(j).NameValue);
                if (!_pckod.ExistsField(Table, GetField(j).NameValue))
                {
                    // A column can already be in the live table without a dictionary row; then
                    // only the dictionary row is written.
                    if (!MwOD.ExistsTableField(Table, GetField(j).NameValue))
                    {
                        if (!AlterTable(GetField(j)))
                        {
                            return false;
                        }
                    }
                    // The dictionary row is inserted only when DeleteField returns true.
                    if (DeleteTableFields(GetField(j)))
                    {
                        if (!InsertTableFields(GetField(j)))
                        {
                            return false;
                        }
                    }
                }
            }
            // Skipped when the first pass already rebuilt the table; the result of this
            // ModifyTable is not checked.
            if ((!FlagMod) && (LstCampos.Count > 0))
            {
                ModifyTable();
            }
            return true;
        }

        /// <summary>
        /// Works from the fields added so far, so call it after every AddField. It chooses by
        /// whether the dictionary and the live table know the table. When both do, the table is
        /// analysed and altered. When only the dictionary does, the table is dropped and not
        /// recreated in this call. Otherwise any live table is dropped, and the table and its
        /// dictionary rows are created fresh.
        /// </summary>
        public bool OpenUpgradeTable()
        {
            if (_pckod.ExistsTable(Table))
            {
                if (_cn.ExistTable(Table))
                {
                    if (!AnalizaAlterTable())
                    {
                        return false;
                    }
                }
                else
                {
                    if (!DropTable())
                        return false;
                }
            }
            else
            {
                if (_cn.ExistTable(Table) && !DropTable())
                {
                    return false;
                }
                if (!CreateTable())
                {
                    return false;
                }
                if (!CarregaFieldsTable())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes one dictionary row per field inside a transaction from the connection; the first
        /// failure rolls back and returns false, and otherwise it commits.
        /// </summary>
        bool CarregaFieldsTable()
        {
            Data.Common.DbTransaction trans = _cn.StartTransaction();
            for (int i = 0; i < FieldCount(); i++)
            {
                if (!InsertTableFields(GetField(i)))
                {
                    trans.Rollback();
                    return false;
                }
            }
            trans.Commit();
            return true;
        }

        bool DeleteTableFields(Ldx_Field Field)
        {
            return _pckod.DeleteField(Table, Field.NameValue);
        }

        /// <summary>
        /// Turns the not-null, key and auto-increment flags into 0 or 1 and passes them with the
        /// name, type code, size, precision and default to Ldx_PckOD.InsertField.
        /// </summary>
        bool InsertTableFields(Ldx_Field Field)
        {
            Int32 NotNull = 0;
            if (Field.NotNullExists)
            {
                NotNull = 1;
            }
            Int32 PK = 0;
            if (Field.PrimaryKeyExists)
            {
                PK = 1;
            }
            Int32 AI = 0;
            if (Field.AutoIncrementExists)
            {
                AI = 1;
            }
            return _pckod.InsertField(Table, Field.NameValue, Field.TypeDefValue, Field.SizeValue, Field.PrecisaoValue, NotNull, Field.DefaultValue, PK, AI);
        }
    }
}
