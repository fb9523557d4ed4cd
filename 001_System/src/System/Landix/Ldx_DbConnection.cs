using System;
using System.Data;
using System.Data.Common;

namespace System.Landix
{
    /// <summary>
    /// Conexão com o banco de dados, comum a todas as engines (Ex: Ldx_SQLiteConnection).
    /// </summary>
    public abstract class Ldx_DbConnection : IDisposable
    {
        /// <summary>
        /// Tipos de banco de dados.
        /// </summary>
        public enum TDataBaseType { SQLITE, SQLSERVER }

        /// <summary>
        /// Chamado com a tabela ainda vazia, antes do preenchimento, para configurar as colunas.
        /// </summary>
        public delegate void AfterFillData(Ldx_DbDataTable DT);

        protected DbConnection _cn;
        protected DbTransaction _transaction;
        protected string _stringconex = "";
        protected string _localdb = "";
        protected TDataBaseType _databasetype;
        /// <summary>
        /// Troca as marcas %CHAVE% do SQL pelo texto da engine (Ex: $CONCAT).
        /// </summary>
        protected Ldx_Parser _parser = new Ldx_Parser();

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="stringconex">String de conexão</param>
        /// <param name="dbname">Nome Banco de Dados</param>
        public Ldx_DbConnection(string stringconex, string dbname)
        {
            _stringconex = stringconex;
            _localdb = dbname;
        }

        public DbConnection Connection
        {
            get { return _cn; }
        }

        public TDataBaseType DataBaseType
        {
            get { return _databasetype; }
        }

        public bool IsOpen
        {
            get { return _cn.State == ConnectionState.Open; }
        }

        /// <summary>
        /// Transação aberta; a transação concluída pelo próprio objeto (Commit/Rollback) perde a conexão.
        /// </summary>
        public bool InTransaction
        {
            get { return _transaction != null && _transaction.Connection != null; }
        }

        public DbTransaction Transaction
        {
            get { return InTransaction ? _transaction : null; }
        }

        /// <summary>
        /// Abrir a conexão.
        /// </summary>
        public bool Open()
        {
            if (!IsOpen)
            {
                if (!CreateDataBaseFile())
                {
                    return false;
                }
                _cn.Open();
            }
            return IsOpen;
        }

        /// <summary>
        /// Fechar a conexão; a transação aberta é desfeita pelo banco.
        /// </summary>
        public bool Close()
        {
            _transaction = null;
            _cn.Close();
            return !IsOpen;
        }

        public void Dispose()
        {
            Close();
            _cn.Dispose();
        }

        #region Transações
        /// <summary>
        /// Iniciar transação, retornando o objeto da transação.
        /// </summary>
        public DbTransaction StartTransaction()
        {
            _transaction = _cn.BeginTransaction();
            return _transaction;
        }

        /// <summary>
        /// Iniciar transação da conexão, concluída por Commit ou Rollback.
        /// </summary>
        public void StartInicaTransaction()
        {
            StartTransaction();
        }

        public void Commit()
        {
            if (InTransaction)
            {
                _transaction.Commit();
            }
            _transaction = null;
        }

        public void Rollback()
        {
            if (InTransaction)
            {
                _transaction.Rollback();
            }
            _transaction = null;
        }
        #endregion

        #region Comandos
        /// <summary>
        /// Comando com o SQL já traduzido pelo parser, na transação aberta.
        /// </summary>
        protected DbCommand NewCommand(string sql)
        {
            DbCommand cmd = _cn.CreateCommand();
            cmd.CommandText = _parser.Parser(sql);
            cmd.Transaction = Transaction;
            return cmd;
        }

        /// <summary>
        /// Executar comando SQL (INSERT, UPDATE, DELETE, CREATE ...).
        /// </summary>
        /// <returns>Quantidade de registros afetados.</returns>
        public int Execute(string sql)
        {
            using (DbCommand cmd = NewCommand(sql))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Verifica se a consulta retorna algum registro.
        /// </summary>
        public bool Select(string sql)
        {
            using (DbCommand cmd = NewCommand(sql))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                return reader.Read();
            }
        }

        /// <summary>
        /// Consulta em cursor; quando IsEmpty é false o cursor já está no primeiro registro.
        /// </summary>
        public Ldx_DbDataReader SelectReader(string sql)
        {
            Ldx_DbDataReader reader = new Ldx_DbDataReader(NewCommand(sql).ExecuteReader());
            reader._isempty = !reader.Next();
            return reader;
        }

        public Ldx_DbDataTable SelectTable(string sql)
        {
            return SelectTable(sql, "", null);
        }

        public Ldx_DbDataTable SelectTable(string sql, string tableName)
        {
            return SelectTable(sql, tableName, null);
        }

        /// <summary>
        /// Consulta carregada em memória, posicionada no primeiro registro.
        /// </summary>
        /// <param name="afterFillData">Configura as colunas antes do preenchimento (Ex: coluna DateTime).</param>
        public Ldx_DbDataTable SelectTable(string sql, string tableName, AfterFillData afterFillData)
        {
            DataTable dt = new DataTable(tableName);
            Ldx_DbDataTable tabela = new Ldx_DbDataTable(dt);
            if (afterFillData != null)
            {
                afterFillData(tabela);
            }
            using (DbCommand cmd = NewCommand(sql))
            using (DbDataAdapter adapter = NewDataAdapter(cmd))
            {
                adapter.Fill(dt);
                tabela.SelectExecutado = cmd.CommandText;
            }
            tabela.ResetFieldsObject();
            tabela.First();
            return tabela;
        }
        #endregion

        #region Métodos de cada engine
        public abstract void RegistraSQLiteFunction(Type type);
        protected abstract DbDataAdapter NewDataAdapter(DbCommand cmd);
        /// <summary>
        /// Criar o arquivo do banco, antes de abrir a conexão.
        /// </summary>
        protected abstract bool CreateDataBaseFile();
        public abstract bool ExistTable(string tableName);
        public abstract bool ExistView(string viewName);
        public abstract bool ExistIndex(string IndexName);
        public abstract bool ExisteField(string table, string field);
        public abstract Ldx_DbDataTable ListaTodasTabelas();
        public abstract string DateTimeUnixToDateTime(string field);
        public abstract string DateTimeUnixToDateTimePadrao(string field);
        public abstract string DateTimeUnixToDate(string field);
        public abstract string DateTimeUnixToDatePadrao(string field);
        public abstract string DateTimeToDateTimeUnix(DateTime dateTime);
        public abstract string DateTimeUnixToDateTimeAddDias(string field, string sendias);
        public abstract string DateTimeUnixToDateTimeAddDias(string field, int nDias);
        public abstract string DateTimeNowDataBase();
        public abstract string DateTimeNowDataBase(int addDias);
        public abstract string DateNowDataBase();
        public abstract string DateNowDataBase(int addDias);
        public abstract DateTime GetDateTimeNow();
        public abstract string DecimalToPadrao(Decimal valor);
        public abstract string DecimalToPadrao(String valor);
        #endregion
    }
}
