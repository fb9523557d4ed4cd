/*
 * Reads and lists suppliers from TMVOFORNECEDOR. An instance maps CDFORN and DSFORN onto its
 * private fields and loads one row by code. The static selects return the suppliers that have
 * products, filtered for one client and sorted by description.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Fornecedor dos produtos (TMVOFORNECEDOR).
    /// </summary>
    public class MD_Fornecedor : ModelBase
    {
        private string _codigo = "";
        private string _descricao = "";

        public MD_Fornecedor() : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOFORNECEDOR");
            MappingTable.AddField("CDFORN", "_codigo", true, true);
            MappingTable.AddField("DSFORN", "_descricao", false, false);
        }

        /// <summary>
        /// this() runs first so the mapping exists, and the code is set before Load so the load
        /// looks up that supplier.
        /// </summary>
        public MD_Fornecedor(string codigo) : this()
        {
            _codigo = codigo;
            Load();
        }

        public string Codigo { get { return _codigo; } }

        public string Descricao { get { return _descricao; } }

        public static Ldx_DbDataTable SelecionaFornecedores(string codCliente)
        {
            // Same list without the leading 'all suppliers' row.
            return SelecionaFornecedores(codCliente, false);
        }

        /// <summary>
        /// Fornecedores com produtos, menos os excluídos para o cliente (TMVOEXCCLIFORN); com
        /// linhaTodos, a primeira linha é "todos" (código '-1').
        /// </summary>
        public static Ldx_DbDataTable SelecionaFornecedores(string codCliente, bool linhaTodos)
        {
            // ORDEM puts the optional '-1' row (ORDEM '0') ahead of every real supplier (ORDEM
            // '1'), whatever its description. DISTINCT collapses the one row per product that the
            // join to TMVOPROD yields, so a supplier with five products appears once.
            string sql = (linhaTodos ? " SELECT '-1' AS CDFORN, '<Todos os Fornecedores>' AS DSFORN, '0' AS ORDEM UNION " : "") +
                         " SELECT DISTINCT FORN.CDFORN AS CDFORN, FORN.DSFORN AS DSFORN, '1' AS ORDEM " +
                         "   FROM TMVOFORNECEDOR FORN " +
                         "        INNER JOIN TMVOPROD PRO ON (PRO.CDFORN = FORN.CDFORN) " +
                         "  WHERE NOT EXISTS (SELECT 1 FROM TMVOEXCCLIFORN EXC " +
                         "                     WHERE EXC.CDFORN = FORN.CDFORN AND EXC.CDCL = :p0) " +
                         "  ORDER BY ORDEM, DSFORN ";
            // codCliente fills :p0, the client whose exclusion rows are skipped.
            return MD_Cliente.SelecionaSql(sql, codCliente);
        }
    }
}
