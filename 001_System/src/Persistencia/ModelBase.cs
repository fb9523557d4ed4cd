/*
 * Maps the fields of a subclass to one database table and runs single-record reads and writes
 * against it through reflection. A subclass assigns MappingTable, where each TableField ties a
 * column to a field by name, and the Key, IncField and NotNull flags decide which columns go into
 * each statement. Reads build literal SELECT text, run it through the connection's SelectTable,
 * and copy the columns back into the fields with SetValorAtributo. Writes build a parameterized
 * SqliteCommand inside the shared connection's transaction and run ExecuteNonQuery.
 * GetSQLValorAtributo and SetValorAtributo must agree on each type's encoding, such as Boolean as
 * "0"/"1" and DateTime as Unix seconds on SQLite.
 */
using System;
using System.Landix;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Reflection;
using Mono.Data.Sqlite;

namespace Persistencia
{
	/// <summary>
	/// MappingTable must be assigned before any other member is called, because every statement
	/// builder reads its Fields and NomeTabela.
	/// </summary>
	public abstract class ModelBase : IModel
	{
        private Ldx_DbConnection Conexao
        {
            get { return _conexao; }
        }
        /// <summary>
        /// Starts true, so a fresh model reports empty until a Load finds a row or a write affects
        /// one.
        /// </summary>
        private bool _isempty = true;
        private Ldx_DbConnection _conexao;
        private MappingTable _mappingfields;

        public MappingTable MappingTable
        {
            get { return _mappingfields; }
            set { _mappingfields = value; }
        }

        /// <summary>
        /// GetSQLCommand handles only INSERT, UPDATE and DELETE, so a SELECT there gets an empty
        /// statement; reads are built as text by GetSQLCommandSELECT and GetSQLCommand(fields,
        /// where, sort) instead.
        /// </summary>
        private enum EnCommand { SELECT, INSERT, UPDATE, DELETE };

        public bool IsEmpty
        {
            get
            {
                return _isempty;

            }
            set
            {
                _isempty = value;

            }
        }

        // construtor
		public ModelBase(Ldx_DbConnection conex)
		{
            // This connection serves SelectTable, the DateTime select expression and command
            // creation; the database kind and the transaction come from the static
            // Persistencia.Conexao.
            _conexao = conex;
		}

        // Insere dados na Instance, selecionando da Base de dados
        private Boolean BaseToInstance(Boolean com_chave)
        {
            Boolean ret = false;
            // When com_chave is true the filter uses the Key columns; when it is false it uses the
            // IncField columns (see GetSQLCommandSELECT).
            Ldx_DbDataTable cd = _conexao.SelectTable(GetSQLCommandSELECT(com_chave));
            if (!cd.IsEmpty)
			{
				// Every mapped column is copied, not only the filter columns, so all mapped fields
				// are overwritten; SetValorAtributo throws for a field type it does not handle.
				foreach (TableField field in this.MappingTable.Fields)
				{
					SetValorAtributo(field.Atributo, cd.FieldByName(field.Field).AsObject);
				}
                ret = true;
            }
            // The result table is disposed on both paths, after the values have been copied out.
            cd.Dispose();
            cd = null;
            return ret;
        }

        // Converte DateTime para Unix Timestamp
        private Double ConvertDateTimeToUnixTimestamp(DateTime date)
        {
            // The epoch has Unspecified kind and the subtraction ignores Kind, so the date's clock
            // value is counted as it is, with no time zone shift.
            DateTime sTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Floor drops the fraction: 1970-01-02 00:00:00.750 gives 86400.75 seconds and returns
            // 86400, so anything below a second is lost on write.
            return Math.Floor((date - sTime).TotalSeconds);
        }

        // Exclui um registro na Base de dados
        public virtual Int32 Delete()
        {
            Int32 result = InstanceToBase(EnCommand.DELETE);
            // A delete that removes at least one row marks the model empty; when no row matches,
            // IsEmpty is set to false.
            _isempty = result > 0 ? true : false;
            return result;
        }

		// Método que converte o tipo Type para o tipo DbType
		private Object GetDbTypeValorAtributo(Type _type)
		{
			// Types are mapped only for SQLite; any other database gets null, and every caller
			// casts the result to DbType only inside a SQLite branch.
			if (Persistencia.Conexao.IdfBanco.Equals(System.Landix.Ldx_Enum.BANCO.SQLITE))
			{
				if (_type.Equals(typeof(string)))
				{
					return DbType.String;
				}
				else if (_type.Equals(typeof(int)))
				{
					return DbType.Int32;
				}
				else if (_type.Equals(typeof(DateTime)))
				{
					return DbType.DateTime;
				}
				else if (_type.Equals(typeof(Decimal)))
				{
					return DbType.Decimal;
				}
				else if (_type.Equals(typeof(byte[])))
				{
					return DbType.Binary;
				}
				// Any other field type, Boolean included, falls back to Int32, which fits the
				// "0"/"1" values that GetSQLValorAtributo produces for Boolean.
				return DbType.Int32;
			}
			return null;
		}

		// Cria o comando SQL para gerenciar o CRUD do Model
		private DbCommand GetSQLCommand(EnCommand _command)
        {
            // Inicializa o objeto StringBuilder
            StringBuilder _sql = new StringBuilder();
            StringBuilder _fields = new StringBuilder();
            StringBuilder _where = new StringBuilder();
            StringBuilder _values = new StringBuilder();

			// _cmd and _para are typed Object and cast at each use, so one variable serves both
			// database branches.
			Object _cmd = null;
            Object _para = null;

            if (Persistencia.Conexao.IdfBanco.Equals(System.Landix.Ldx_Enum.BANCO.SQLITE))
            {
                _cmd = this.Conexao.Connection.CreateCommand() as SqliteCommand;
            }
            else
            {
                _cmd = this.Conexao.Connection.CreateCommand();
            }

            // Each case collects conditions and values with a leading separator, and the separator
            // is cut off when the statement is assembled.
            switch (_command)
            {
                // DELETE matches only on Key columns; with no Key column the
                // WHERE is dropped and every row of the table is deleted.
                case EnCommand.DELETE:
                    // Percorre os campos da tabela apenas para preencher os parâmetro
                    // para a exclusão
                    foreach (TableField field in this.MappingTable.Fields)
                    {
                        // Only Key columns become DELETE conditions; all other columns are skipped
                        // whatever their flags are.
                        if (field.Key)
                        {
                            FieldInfo fld_obj = this.GetType().GetField(field.Atributo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                            Object value = GetSQLValorAtributo(field.Atributo);
                            if (Persistencia.Conexao.IdfBanco.Equals(System.Landix.Ldx_Enum.BANCO.SQLITE))
                            {
                                // The placeholder in the text is ':' plus the column name, and the
                                // parameter is named with the bare column name, which ties the two
                                // together.
                                _where.Append(" AND " + field.Field + " = :" + field.Field + "");
                                _para = (_cmd as SqliteCommand).CreateParameter();
                                (_para as DbParameter).DbType = (DbType)GetDbTypeValorAtributo(fld_obj.FieldType);
                                (_para as DbParameter).Direction = ParameterDirection.Input;
                                (_para as DbParameter).ParameterName = field.Field;
                                (_para as DbParameter).Value = value;
                                (_cmd as SqliteCommand).Parameters.Add(_para as DbParameter);
                            }
                        }
                    }
                    // Cria o sql para a exclusão
                    _sql.Append("DELETE FROM ");
                    _sql.Append(this.MappingTable.NomeTabela);
                    if (_where.Length > 0)
                    {
                        _sql.Append(" WHERE ");
                        // Substring(4) drops " AND" and leaves the space: with Key columns A and
                        // B, " AND A = :A AND B = :B" becomes "WHERE  A = :A AND B = :B".
                        _sql.Append(_where.ToString().Substring(4));
                    }
                    break;
                case EnCommand.UPDATE:
                    foreach (TableField field in this.MappingTable.Fields)
                    {
                        FieldInfo fld_obj = this.GetType().GetField(field.Atributo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                        Object value = GetSQLValorAtributo(field.Atributo);
                        // A column enters UPDATE if it is a Key, which goes into WHERE, or if it
                        // is IncField, which goes into SET; a column with neither flag is left
                        // untouched.
                        if (field.IncField || field.Key)
                        {
                            if (Persistencia.Conexao.IdfBanco.Equals(System.Landix.Ldx_Enum.BANCO.SQLITE))
                            {
                                // The null check runs before anything is appended, and Key columns
                                // are also NotNull unless they were added with notnull false.
                                if (field.NotNull && value == null)
                                {
                                    throw new Exception("Atributo [" + field.Atributo + "] inválido para a classe [" + this.GetType().FullName + "] não pode ser nulo!");
                                }
                                if (!field.Key)
                                {
                                    _values.Append(", ");
                                    _values.Append(field.Field + " = :" + field.Field);
                                }
                                else
                                {
                                    _where.Append(" AND " + field.Field + " = :" + field.Field);
                                }
                                _para = (_cmd as SqliteCommand).CreateParameter();
                                (_para as DbParameter).DbType = (DbType)GetDbTypeValorAtributo(fld_obj.FieldType);
                                (_para as DbParameter).Direction = ParameterDirection.Input;
                                (_para as DbParameter).ParameterName = field.Field;
                                (_para as DbParameter).Value = value;
                                (_cmd as SqliteCommand).Parameters.Add(_para as DbParameter);
                            }
                        }
                    }
                    _sql.Append("UPDATE ");
                    _sql.Append(this.MappingTable.NomeTabela);
                    _sql.Append(" SET ");
                    // At least one IncField column that is not a key is required: otherwise
                    // _values is empty and Substring(1) throws ArgumentOutOfRangeException. With
                    // no Key column the WHERE is dropped and every row is updated.
                    _sql.Append(_values.ToString().Substring(1));
                    if (_where.Length > 0)
                    {
                        _sql.Append(" WHERE ");
                        _sql.Append(_where.ToString().Substring(4));
                    }
                    break;
                case EnCommand.INSERT:
                    foreach (TableField field in this.MappingTable.Fields)
                    {
                        FieldInfo fld_obj = this.GetType().GetField(field.Atributo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                        // INSERT takes IncField or NotNull columns, and NotNull defaults to true,
                        // so every column added without notnull false goes in. Unlike UPDATE, no
                        // null check is made here.
                        if (field.IncField || field.NotNull)
                        {
                            Object value = GetSQLValorAtributo(field.Atributo);
                            _fields.Append(", ");
                            _fields.Append(field.Field);
                            _values.Append(", ");
                            if (Persistencia.Conexao.IdfBanco.Equals(System.Landix.Ldx_Enum.BANCO.SQLITE))
                            {
                                _values.Append(":" + field.Field + "");
                                _para = (_cmd as SqliteCommand).CreateParameter();
                                (_para as DbParameter).DbType = (DbType)GetDbTypeValorAtributo(fld_obj.FieldType);
                                (_para as DbParameter).Direction = ParameterDirection.Input;
                                (_para as DbParameter).ParameterName = field.Field;
                                (_para as DbParameter).Value = value;
                                (_cmd as SqliteCommand).Parameters.Add(_para as DbParameter);
                            }
                        }
                    }
                    _sql.Append("INSERT INTO ");
                    _sql.Append(this.MappingTable.NomeTabela);
                    _sql.Append("( ");
                    // With no included column, _fields is empty and Substring(1) throws; otherwise
                    // ", A, B" becomes " A, B".
                    _sql.Append(_fields.ToString().Substring(1));
                    _sql.Append(") ");
                    _sql.Append(" VALUES ");
                    _sql.Append("( ");
                    _sql.Append(_values.ToString().Substring(1));
                    _sql.Append(") ");
                    break;
            }
            // Only the SQLite path finishes and returns a command, and the command joins whatever
            // transaction the shared connection has open; for other databases null is returned and
            // InstanceToBase calls ExecuteNonQuery on it.
            if (Persistencia.Conexao.IdfBanco.Equals(System.Landix.Ldx_Enum.BANCO.SQLITE))
            {
				(_cmd as SqliteCommand).CommandType = CommandType.Text;
				(_cmd as SqliteCommand).CommandText = _sql.ToString();
				(_cmd as SqliteCommand).Transaction = Persistencia.Conexao.Connection.Transaction as SqliteTransaction;
				return _cmd as SqliteCommand;
			}
			return null;
		}

		// Cria um SQL a partir da tabela
		private String GetSQLCommand(String fields, String where, String sort)
		{
			// Inicializa o objeto StringBuilder
			StringBuilder _sql = new StringBuilder();
			// The default column list is always built, even when the caller's fields replaces it,
			// and DateTime fields are wrapped by GetSQLFieldAtributo.
			StringBuilder _field = new StringBuilder();
			foreach (TableField field in this.MappingTable.Fields)
			{
				_field.Append(", ");
				_field.Append(GetSQLFieldAtributo(field.Atributo, field.Field));
			}
			_sql.Append("SELECT ");
			// A blank fields selects every mapped column; any other text is used as given. None of
			// the three arguments may be null, because Trim is called on each.
			if (fields.Trim().Length <= 0)
			{
				_sql.Append(_field.ToString().Substring(1));
			}
			else
			{
				_sql.Append(fields);
			}
			_sql.Append(" FROM ");
			_sql.Append(this.MappingTable.NomeTabela);
			// where and sort are appended word for word after one space, so they must carry their
			// own keywords: "WHERE Ativo = 1" and "ORDER BY Nome" give "SELECT ... FROM T WHERE
			// Ativo = 1 ORDER BY Nome".
			if (where.Trim().Length > 0)
			{
				_sql.Append(" " + where);
			}
			if (sort.Trim().Length > 0)
			{
				_sql.Append(" " + sort);
			}
			return _sql.ToString();
		}

		// Cria o comando SQL para o SELECT por chave primária
		private String GetSQLCommandSELECT(Boolean idf_chave_prim)
        {
            // Inicializa o objeto StringBuilder
            StringBuilder _sql = new StringBuilder();
            StringBuilder _fields = new StringBuilder();
            StringBuilder _where = new StringBuilder();
            StringBuilder _values = new StringBuilder();
            foreach (TableField field in this.MappingTable.Fields)
            {
                FieldInfo fld_obj = this.GetType().GetField(field.Atributo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                _fields.Append(", ");
                _fields.Append(GetSQLFieldAtributo(field.Atributo, field.Field));
                // && binds tighter than ||, so the test reads (key mode and Key) or (key-less mode
                // and IncField).
                if (idf_chave_prim && field.Key || !idf_chave_prim && field.IncField)
                {
                    Type _type = fld_obj.FieldType;
                    Object _valor = GetSQLValorAtributo(field.Atributo);
                    if (_valor is String)
                    {
                        _valor = ((String)_valor).Replace("'", "''");
                    }
                    // Values are written into the text as literals. Strings are quoted with inner
                    // quotes doubled, so "d'água" gives "Codigo = 'd''água'", and a null string
                    // gives ''. Other types go in unquoted, with DateTime as Unix seconds and
                    // Boolean as 0 or 1.
                    _where.Append(" AND " + field.Field + " = " + (_type.Equals(typeof(string)) ? "'" : "") + _valor + (_type.Equals(typeof(string)) ? "'" : ""));
                }
            }
            _sql.Append("SELECT ");
            _sql.Append(_fields.ToString().Substring(1));
            _sql.Append(" FROM ");
            _sql.Append(this.MappingTable.NomeTabela);
            // With no filter column there is no WHERE, and the whole table is selected.
            if (_where.Length > 0)
            {
                _sql.Append(" WHERE ");
                _sql.Append(_where.ToString().Substring(4));
            }
            return _sql.ToString();
        }

        /// <summary>
        /// Retorna o nome do campo dependendo do banco que está utilizando
        /// </summary>
        private String GetSQLFieldAtributo(String atributo, String field)
		{
			// GetField with NonPublic finds private fields only when the runtime class itself
			// declares them, not private fields declared in a base class; a name it cannot find
			// throws.
			FieldInfo fld_obj = this.GetType().GetField(atributo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (fld_obj == null)
				throw new Exception("Atributo [" + atributo + "] inválido para a classe [" + this.GetType().FullName + "]!");

			Type _type = fld_obj.FieldType;
			// DateTime columns are read through the connection's conversion expression and aliased
			// back to the column name, so FieldByName still finds them.
			if (_type.Equals(typeof(DateTime)))
			{
				return _conexao.DateTimeUnixToDateTime(field) + " AS " + field;
			}
			return field;
		}

		// Retorna o valor do atributo já formatado para o SQL
		private Object GetSQLValorAtributo(String atributo)
		{
			FieldInfo fld_obj = this.GetType().GetField(atributo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (fld_obj == null)
				throw new Exception("Atributo [" + atributo + "] inválido para a classe [" + this.GetType().FullName + "]!");

			Object _value = fld_obj.GetValue(this);
			Type _type    = fld_obj.FieldType;
			// Strings and ints are returned as strings and Decimal through ToString; the database
			// parameter or the SQL text does the conversion.
			if (_type.Equals(typeof(String)))
			{
				if (_value != null)
				{
					return Convert.ToString(_value);
				}
				return null;
			}
			else if (_type.Equals(typeof(int)))
			{
				if (_value != null)
				{
					return Convert.ToString(_value);
				}
				return null;
			}
			else if (_type.Equals(typeof(Decimal)))
			{
				if (_value != null)
				{
					Decimal d = Convert.ToDecimal(_value);
					return d.ToString();
				}
				return null;
			}
			else if (_type.Equals(typeof(DateTime)))
			{
                // On SQLite a DateTime becomes a Double of whole seconds since 1970; other
                // databases receive the DateTime unchanged.
                if (Persistencia.Conexao.IdfBanco.Equals(System.Landix.Ldx_Enum.BANCO.SQLITE))
                {
                    return ConvertDateTimeToUnixTimestamp(Convert.ToDateTime(_value));
                }
				return _value;
            }
			else if (_type.Equals(typeof(Boolean)))
			{
				// Booleans are encoded as "0"/"1", which SetValorAtributo decodes by comparing
				// with "1".
				if (Convert.ToBoolean(_value) == false)
				{
					return "0";
				}
				return "1";
			}
			else if (_type.Equals(typeof(Byte[])))
			{
				return _value;
			}
			else
			{
				// Any other field type, such as long or double, throws, so mapped fields must use
				// one of the six handled types.
				throw new Exception("Atributo [" + atributo + "] tem um tipo não especificado para a classe [" + this.GetType().FullName + "]!");
			}
		}

		// Retorna o valor do atributo
		private Object GetValorAtributo(String atributo)
		{
			// Unlike GetSQLValorAtributo, this returns the raw field value with no conversion.
			FieldInfo fld_obj = this.GetType().GetField(atributo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (fld_obj == null)
				throw new Exception("Atributo [" + atributo + "] inválido para a classe [" + this.GetType().FullName + "]!");
			return fld_obj.GetValue(this);
		}

		// Insere um novo registro na base de dados
		public virtual Int32 Insert()
        {
            Int32 result =  InstanceToBase(EnCommand.INSERT);
            // A successful insert of at least one row marks the model not empty.
            _isempty = result <= 0 ? true : false;
            return result;
        }

        // Insere dados na base, atualizando ou excluindo de acordo com o comando passado
        private Int32 InstanceToBase(EnCommand _command)
        {
            DbCommand cmd = GetSQLCommand(_command);

            return cmd.ExecuteNonQuery();
        }

        // Carrega os dados do Model, setando o _isempty para true ou false
        public virtual Boolean Load()
        {
            // Load filters on the Key columns; IsEmpty becomes true when no row is found.
            _isempty = !this.BaseToInstance(true);
            return !_isempty;
        }

        // Carrega os dados do Model, setando o _isempty para true ou false
        public virtual Boolean LoadSemChave()
        {
            // This filters on IncField columns, which start false and must be flagged first; with
            // none flagged there is no WHERE and the whole table is read.
            _isempty = !this.BaseToInstance(false);
            return !_isempty;
        }

        // Retorna os registros do Model com base na chave primária
        public virtual Ldx_DbDataTable Retrieve()
        {
            // Returns the matching rows as a table instead of copying them into the fields, and
            // passes the table name to SelectTable.
            return _conexao.SelectTable(GetSQLCommandSELECT(true),this.MappingTable.NomeTabela);
        }

        // Retorna os registros do Model sem base na chave primária
        public virtual Ldx_DbDataTable RetrieveALL()
        {
            return _conexao.SelectTable(GetSQLCommand("", "", ""),this.MappingTable.NomeTabela);
        }

        // Retorna os registros do Model sem base na chave primária
        public virtual Ldx_DbDataTable RetrieveALL(String fields)
        {
            return _conexao.SelectTable(GetSQLCommand(fields, "", ""), this.MappingTable.NomeTabela);
        }

        // Retorna os registros do Model sem base na chave primária  
        public virtual Ldx_DbDataTable RetrieveALL(String fields, String where)
        {
            return _conexao.SelectTable(GetSQLCommand(fields, where, ""), this.MappingTable.NomeTabela);
        }

        // Retorna os registros do Model sem base na chave primária
        public virtual Ldx_DbDataTable RetrieveALL(String fields, String where, String sort)
        {
            return _conexao.SelectTable(GetSQLCommand(fields, where, sort), this.MappingTable.NomeTabela);
        }

        // Método que seta um atributo
        private void SetValorAtributo(String atributo, Object value)
        {
            FieldInfo fld_obj = this.GetType().GetField(atributo, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (fld_obj == null)
                throw new Exception("Atributo [" + atributo + "] inválido para a classe [" + this.GetType().FullName + "]!");

            Type _type = fld_obj.FieldType;
            // Values are converted with Convert, so a null becomes "" for String, 0 for int and
            // Decimal, and DateTime.MinValue for DateTime.
            if (_type.Equals(typeof(String)))
            {
                fld_obj.SetValue(this, Convert.ToString(value));
            }
            else if (_type.Equals(typeof(int)))
            {
                fld_obj.SetValue(this, Convert.ToInt32(value));
            }
            else if (_type.Equals(typeof(Decimal)))
            {
                fld_obj.SetValue(this, Convert.ToDecimal(value));
            }
            else if (_type.Equals(typeof(DateTime)))
            {
                fld_obj.SetValue(this, Convert.ToDateTime(value));
            }
            else if (_type.Equals(typeof(Boolean)))
            {
                // Only a value whose text is "1" reads as true; "true", "2" or null read as false.
                fld_obj.SetValue(this, (Convert.ToString(value) == "1" ? true : false));
            }
            else if (_type.Equals(typeof(Byte[])))
            {
                // byte[] is cast directly, so a value of any other type throws
                // InvalidCastException.
                fld_obj.SetValue(this, (Byte[])value);
            }
            else
            {
                throw new Exception("Atributo [" + atributo + "] tem um tipo não especificado para a classe [" + this.GetType().FullName + "]!");
            }
        }

        // Altera um registro na Base de dados
        public virtual Int32 Update()
        {
            Int32 result = InstanceToBase(EnCommand.UPDATE);
            // An update that affects at least one row marks the model not empty; an update that
            // matches nothing marks it empty.
            _isempty = result <= 0 ? true : false;
            return result;
        }
    }
}
