// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): SqliteDataReader, handed on to Microsoft.Data.Sqlite.
using System;
using System.Collections;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    public class SqliteDataReader : DbDataReader
    {
        private readonly Microsoft.Data.Sqlite.SqliteDataReader _leitor;
        /// <summary>
        /// The type of each column in the first row, kept for the whole result as Mono keeps it.
        /// </summary>
        private Type[] _tipos;

        internal SqliteDataReader(Microsoft.Data.Sqlite.SqliteDataReader leitor)
        {
            _leitor = leitor;
            LeTipos();
        }

        /// <summary>
        /// Before the first Read, Microsoft.Data.Sqlite gives the type of the first row. A column
        /// with no declared type and NULL in the first row is object in Mono, byte[] in
        /// Microsoft.Data.Sqlite, which would make the DataAdapter refuse the next rows.
        /// </summary>
        private void LeTipos()
        {
            _tipos = new Type[_leitor.FieldCount];
            for (int i = 0; i < _tipos.Length; i++)
                _tipos[i] = _leitor.GetFieldType(i) == typeof(byte[]) ? typeof(object) : _leitor.GetFieldType(i);
        }

        public override Type GetFieldType(int ordinal) => _tipos[ordinal];

        /// <summary>
        /// A value of another type than the column's first row (a column with no declared type
        /// whose rows hold different types) is read in the first row's type, as Mono reads it.
        /// </summary>
        public override object GetValue(int ordinal)
        {
            object valor = _leitor.GetValue(ordinal);
            Type tipo = _tipos[ordinal];
            if (valor is DBNull || tipo.IsInstanceOfType(valor))
                return valor;
            return tipo == typeof(long) ? _leitor.GetInt64(ordinal) : tipo == typeof(double) ? _leitor.GetDouble(ordinal) : (object)_leitor.GetString(ordinal);
        }

        /// <summary>
        /// Para DataTable.Load: nome, posição e o tipo de GetFieldType de cada coluna, sem chaves
        /// nem colunas somente leitura, como o Mono dá para um SELECT.
        /// </summary>
        public override System.Data.DataTable GetSchemaTable()
        {
            System.Data.DataTable esquema = _leitor.GetSchemaTable();
            foreach (System.Data.DataRow coluna in esquema.Rows)
            {
                coluna["DataType"] = GetFieldType((int)coluna["ColumnOrdinal"]);
                coluna["AllowDBNull"] = true;
                coluna["IsKey"] = coluna["IsUnique"] = coluna["IsAutoIncrement"] = false;
            }
            return esquema;
        }

        public override int Depth => _leitor.Depth;
        public override int FieldCount => _leitor.FieldCount;
        public override bool HasRows => _leitor.HasRows;
        public override bool IsClosed => _leitor.IsClosed;
        public override int RecordsAffected => _leitor.RecordsAffected;
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override bool GetBoolean(int ordinal) => _leitor.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => _leitor.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => _leitor.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => _leitor.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => _leitor.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => _leitor.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => _leitor.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => _leitor.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => _leitor.GetDouble(ordinal);
        public override IEnumerator GetEnumerator() => _leitor.GetEnumerator();
        public override float GetFloat(int ordinal) => _leitor.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => _leitor.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => _leitor.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => _leitor.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => _leitor.GetInt64(ordinal);
        public override string GetName(int ordinal) => _leitor.GetName(ordinal);
        public override int GetOrdinal(string name) => _leitor.GetOrdinal(name);
        public override string GetString(int ordinal) => _leitor.GetString(ordinal);

        public override int GetValues(object[] values)
        {
            int n = System.Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        public override bool IsDBNull(int ordinal) => _leitor.IsDBNull(ordinal);

        public override bool NextResult()
        {
            bool ha = _leitor.NextResult();
            LeTipos();
            return ha;
        }

        public override bool Read() => _leitor.Read();

        public override void Close()
        {
            _leitor.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _leitor.Dispose();
            base.Dispose(disposing);
        }
    }
}
