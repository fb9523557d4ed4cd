/*
 * Maps a product-group record of table TMVOGRPROD to an object and offers static queries over the
 * same table. The constructor registers each column against a private field name, and every
 * property setter flags that field's mapping entry through IncField, so the base class can tell
 * which values were assigned. Supplier and family objects are built lazily from their stored
 * codes. The static methods build SQL text by concatenation, pass every caller-supplied value
 * through EscapaTexto first, and return rows or a found flag from the shared connection.
 */
using Persistencia;
using System;
using System.Landix;
using System.Linq;

namespace Modelo
{
    public class MD_GrupoProdutos : ModelBase
    {
        /// <summary>
        /// Stored supplier and family codes: the lazy getters build their objects from these, and
        /// the setters overwrite them from the object that is assigned.
        /// </summary>
        private string _codFornecedor = "0";
        private string _codFamilia = "0";
        private string _codigo = "0";        
        private string _descricao = "";
        private decimal _percBonificacao = 0;
        private string _nivel = "0";
        private int _qtdMinPed = 0;
        private MD_Fornecedor _fornecedor;
        private MD_Familia _familia;

        public MD_Fornecedor Fornecedor
        {
            get
            {
                // Built once from _codFornecedor on first read and then cached; later reads return
                // the same instance until the setter replaces it.
                if (_fornecedor == null)
                {
                    _fornecedor = new MD_Fornecedor(_codFornecedor);
                }

                return _fornecedor;
            }
            set
            {
                _fornecedor = value;
                // The value must be non-null, since its Codigo is read to keep the stored column
                // in step with the object.
                _codFornecedor = _fornecedor.Codigo;
                // The string must match the field name registered in the constructor; every setter
                // in this class follows the same pattern.
                base.MappingTable.Fields.Find(p => p.Atributo == "_codFornecedor").IncField = true;
            }
        }

        public MD_Familia Familia
        {
            get
            {
                if (_familia == null)
                {
                    // Passes the _fornecedor field as it stands, not the Fornecedor property, so
                    // the supplier handed over is whatever was set or already built, possibly
                    // null.
                    _familia = new MD_Familia(_fornecedor, _codFamilia);
                }

                return _familia;
            }
            set
            {
                _familia = value;
                _codFamilia = _familia.CodFamilia;
                base.MappingTable.Fields.Find(p => p.Atributo == "_codFamilia").IncField = true;
            }
        }
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }
        public decimal PercBonificacao
        {
            get { return _percBonificacao; }
            set
            {
                _percBonificacao = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_percBonificacao").IncField = true;
            }
        }

        public string Nivel
        {
            get { return _nivel; }
            set
            {
                _nivel = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_nivel").IncField = true;
            }
        }

        public int QtdMinPed
        {
            get { return _qtdMinPed; }
            set
            {
                _qtdMinPed = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_qtdMinPed").IncField = true;
            }
        }

        public MD_GrupoProdutos()
            : base(Conexao.Connection)
        {
            // MappingTable is created here before any setter runs; the setters dereference it,
            // which is why the key constructor chains to this one first. CDGRPR, CDFORN and CDFAM
            // are the columns flagged true in the third argument, the same three the key
            // constructor assigns.
            base.MappingTable = new MappingTable("TMVOGRPROD");
            base.MappingTable.AddField("CDGRPR", "_codigo", true, false);
            base.MappingTable.AddField("DSGRPR", "_descricao", false, false);
            base.MappingTable.AddField("PCBNGR", "_percBonificacao", false, false);
            base.MappingTable.AddField("NIVEL", "_nivel", false, false);
            base.MappingTable.AddField("CDFORN", "_codFornecedor", true, false);
            base.MappingTable.AddField("CDFAM", "_codFamilia", true, false);
            base.MappingTable.AddField("QTMIDP", "_qtdMinPed", false, true);            
        }

        // Construtor chave primária
        public MD_GrupoProdutos(MD_Fornecedor fornecedor, MD_Familia familia, string codigo)
            : this()
        {
            // The three key values go through the setters, so their columns are flagged before
            // Load is called.
            this.Fornecedor = fornecedor;
            this.Familia = familia;
            this.Codigo = codigo;
            this.Load();
        }

        private static string EscapaTexto(string valor)
        {
            // Doubles single quotes so a value like D'AGUA becomes D''AGUA inside a quoted SQL
            // literal; null is returned as null, and concatenating null yields the empty literal
            // ''.
            return (valor == null) ? valor : valor.Replace("'", "''");
        }

        public static Ldx_DbDataTable SelecionaFamilias()
        {
            // Level '1' rows are what this query lists as families, ordered by description.
            string sql = " SELECT CDGRPR, " +
                         "        DSGRPR " +
                         " FROM TMVOGRPROD " +
                         " WHERE NIVEL = '1' " +
                         " ORDER BY DSGRPR ";


            return Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// Under MODULO_2, codFamilia selects level-2 groups whose code starts with it plus the
        /// level-1 row matching it (LIKE with no wildcard added); for example, "01" gives the
        /// groups "01…" and family "01", and codCliente is not used. Otherwise codFamilia is
        /// ignored, and a group is dropped when its supplier is listed for codCliente in
        /// TMVOEXCCLIFORN.
        /// </summary>
        public static Ldx_DbDataTable SelecionaGruposFamilia(string codFamilia, bool addUltimosItens, bool addItensVendidos, bool addRegBranco, string codCliente)
        {
            // ORDENACAO is the upper-cased description, so the final sort ignores case. The '-1'
            // pseudo row is always added and '-2', '-3' and '-4' only when their flags are true.
            // Each is selected from TMVSPARAMGL, so it appears only if that table has a row, and
            // UNION collapses the repeats. Their labels start with a space, which in byte order
            // places them ahead of descriptions starting with a letter or digit.
            string sql = " SELECT GRPROD.CDGRPR AS CDGRPR, " +
                         "        GRPROD.DSGRPR AS DSGRPR, " +
                         "        UPPER(GRPROD.DSGRPR) AS ORDENACAO " +
                         " FROM TMVOGRPROD GRPROD " +
                       ((MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_2) ?
                         " WHERE (GRPROD.NIVEL = '2' AND GRPROD.CDGRPR LIKE '" + EscapaTexto(codFamilia) + "%') " +
                         "    OR (GRPROD.NIVEL = '1' AND GRPROD.CDGRPR LIKE '" + EscapaTexto(codFamilia) + "') " :
                         "  WHERE NOT EXISTS ( SELECT 1 " +
                         "                     FROM TMVOEXCCLIFORN EXCCLIFORN " +
                         "                     WHERE GRPROD.CDFORN = EXCCLIFORN.CDFORN AND " +
                         "                           EXCCLIFORN.CDCL  = '" + EscapaTexto(codCliente) + "') ") +

                         " UNION " +
                         " SELECT '-1' AS CDGRPR, " +
                         "        ' <Itens Levantados>' AS DSGRPR, " +
                         "          ' <Itens Levantados>' AS ORDENACAO " +
                         " FROM TMVSPARAMGL " +
                       ((addUltimosItens) ?
                         " UNION " +
                         " SELECT '-2' AS CDGRPR, " +
                         "        ' <Últimos Itens Vendidos>' AS DSGRPR, " +
                         "          ' <Últimos Itens Vendidos>' AS ORDENACAO " +
                         " FROM TMVSPARAMGL " :
                         "") +

                       ((addItensVendidos) ?
                        " UNION " +
                        " SELECT '-3' AS CDGRPR, " +
                        "        ' <Itens Vendidos>' AS DSGRPR, " +
                        "          ' <Itens Vendidos>' AS ORDENACAO " +
                        " FROM TMVSPARAMGL " :
                         "") +

                       ((addRegBranco) ?
                         " UNION " +
                         " SELECT '-4' AS CDGRPR, " +
                         "        ' <Todos os Produtos>' AS DSGRPR, " +
                         "          ' <Todos os Produtos>' AS ORDENACAO " +
                         " FROM TMVSPARAMGL " :
                         "") +

                         " ORDER BY ORDENACAO ";

            return Conexao.Connection.SelectTable(sql);
        }

        public static bool VerificaGrupoExiste(string codGrupo)
        {
            String select = "SELECT CDGRPR FROM TMVOGRPROD WHERE CDGRPR = '" + EscapaTexto(codGrupo) + "'";

            // Returns whatever Connection.Select reports for the lookup by exact code.
            return Conexao.Connection.Select(select);
        }

        public static Ldx_DbDataTable SelecionaGruposProdutos()
        {
            string select = "";
            select = "SELECT GRU.CDGRPR AS CDGRPR, GRU.DSGRPR AS DSGRPR FROM TMVOGRPROD GRU ORDER BY GRU.DSGRPR ASC";
            return Conexao.Connection.SelectTable(select);
        }

        // Seleciona Grupo Produto
        public static bool SelecionaGrupoProduto(string codGrupo, ref string descricao)
        {
            string select = "";
            select = "SELECT GRU.DSGRPR AS DSGRPR FROM TMVOGRPROD GRU WHERE GRU.CDGRPR = '" + EscapaTexto(codGrupo) + "'";

            Ldx_DbDataTable dtgrupo = new Ldx_DbDataTable();
            dtgrupo = Conexao.Connection.SelectTable(select);

            // descricao is written only when a row is found; when the method returns false, the
            // caller's value is left unchanged.
            if (!dtgrupo.IsEmpty)
            {
                descricao = dtgrupo.FieldByName("DSGRPR").AsString;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
