using System;
using System.Collections.Generic;

namespace Persistencia
{
    /// <summary>
    /// Maps one table name to its ordered column list; column order sets the order in SELECT,
    /// INSERT and SET lists.
    /// </summary>
    public class MappingTable
    {
        public String NomeTabela
        {
            get { return _tablename; }
            set { _tablename = value; }
        }
        private String _tablename = "";

		private List<TableField> fields = new List<TableField>();
        public MappingTable(String tablename)
        {
            _tablename = tablename;
        }

        public List<TableField> Fields
        {
            get { return fields; }
        }

		/// <summary>
		/// IncField starts false, so it must be set afterwards on the returned entry for the column
		/// to take part in DELETE, UPDATE SET or key-less loads.
		/// Sem key a coluna não é chave; sem notnull vale true, o padrão de TableField.
		/// </summary>
		public void AddField(String field, String atributo, Boolean key = false, Boolean notnull = true)
		{
			Fields.Add(new TableField(field, atributo, key, notnull));
		}
    }
}
