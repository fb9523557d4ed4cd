/*
 * Maps one TMVOPRPESQ row (an item with its derivation) to fields, and offers static queries that
 * return data tables of items, groups and derivations. Each property setter stores the value and
 * then sets IncField on the mapping entry whose Atributo equals the field name, so the strings in
 * the setters and in the constructor's AddField calls must stay identical. Supplier and family are
 * held as objects, but only their codes are mapped, and the objects are built lazily from those
 * codes. The public query methods pass every caller string through TrataAspas before concatenating
 * it into SQL run on Conexao.Connection.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_ProdutoPesquisaPrecos : ModelBase
    {
        /// <summary>
        /// Code fields start as the string "0" rather than null, so codes that are never set carry
        /// "0" into the mapping and into the lazy Fornecedor and Familia lookups.
        /// </summary>
        private string _codItem = "0";
        private string _codDerivacaoItem = "0";
        private string _desItem = "";
        private string _desDerivacaoItem = "";
        private MD_Fornecedor _fornecedor;
        private string _codFornecedor = "0";
        private MD_Familia _familia;
        private string _codFamilia = "0";
        private string _codGrupoProduto = "0";
        private string _idfConcorrencia = "0";
        private string _codProdEquivalente = "0";
        private string _codDerivEquivalente = "0";
        private int _ordemExibicao;

        public string CodItem
        {
            set
            {
                _codItem = value;
                // The lookup string has to equal the attribute name registered for this field in
                // the constructor, or the flag is not set on the intended entry.
                MappingTable.Fields.Find(p => p.Atributo == "_codItem").IncField = true;
            }
            get { return _codItem; }
        }

        public string CodDerivacaoItem
        {
            set
            {
                _codDerivacaoItem = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codDerivacaoItem").IncField = true;
            }
            get { return _codDerivacaoItem; }
        }

        public string DesItem
        {
            set
            {
                _desItem = value;
                MappingTable.Fields.Find(p => p.Atributo == "_desItem").IncField = true;
            }
            get { return _desItem; }
        }

        public string DesDerivacaoItem
        {
            set
            {
                _desDerivacaoItem = value;
                MappingTable.Fields.Find(p => p.Atributo == "_desDerivacaoItem").IncField = true;
            }
            get { return _desDerivacaoItem; }
        }

        /// <summary>
        /// Setting copies the supplier's Codigo into the mapped _codFornecedor, so assigning null
        /// throws. Reading builds an MD_Fornecedor from _codFornecedor on first access and caches
        /// it; the cache is not rebuilt if _codFornecedor changes afterwards.
        /// </summary>
        public MD_Fornecedor Fornecedor
        {
            set
            {
                _fornecedor = value;
                _codFornecedor = _fornecedor.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codFornecedor").IncField = true;
            }
            get
            {
                if (_fornecedor == null)
                {
                    _fornecedor = new MD_Fornecedor(_codFornecedor);
                }
                return _fornecedor;
            }
        }

        /// <summary>
        /// Same pattern as Fornecedor, keyed on _codFamilia. The lazy getter passes the _fornecedor
        /// field, not the Fornecedor property, so the family is built with a null supplier unless
        /// Fornecedor was set or read first.
        /// </summary>
        public MD_Familia Familia
        {
            set
            {
                _familia = value;
                _codFamilia = _familia.CodFamilia;
                MappingTable.Fields.Find(p => p.Atributo == "_codFamilia").IncField = true;
            }
            get
            {
                if (_familia == null)
                {
                    _familia = new MD_Familia(_fornecedor, _codFamilia);
                }
                return _familia;
            }
        }

        public string CodGrupoProduto
        {
            set
            {
                _codGrupoProduto = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codGrupoProduto").IncField = true;
            }
            get { return _codGrupoProduto; }
        }

        public string IdfConcorrencia
        {
            set
            {
                _idfConcorrencia = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfConcorrencia").IncField = true;
            }
            get { return _idfConcorrencia; }
        }

        public string CodProdEquivalente
        {
            set
            {
                _codProdEquivalente = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codProdEquivalente").IncField = true;
            }
            get { return _codProdEquivalente; }
        }

        public string CodDerivEquivalente
        {
            set
            {
                _codDerivEquivalente = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codDerivEquivalente").IncField = true;
            }
            get { return _codDerivEquivalente; }
        }

        public int OrdemExibicao
        {
            set
            {
                _ordemExibicao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_ordemExibicao").IncField = true;
            }
            get { return _ordemExibicao; }
        }

        /// <summary>
        /// CDITE and CDDRIT are the only entries with the first flag set. _fornecedor and _familia
        /// have no entries, so only their codes reach the table through CDFORN and CDFAM.
        /// </summary>
        public MD_ProdutoPesquisaPrecos() : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOPRPESQ");
            MappingTable.AddField("CDITE", "_codItem", true, true);
            MappingTable.AddField("CDDRIT", "_codDerivacaoItem", true, true);
            MappingTable.AddField("DSITE", "_desItem", false, false);
            MappingTable.AddField("DSDRIT", "_desDerivacaoItem", false, false);
            MappingTable.AddField("CDGRPR", "_codGrupoProduto", false, true);
            MappingTable.AddField("IDCONC", "_idfConcorrencia", false, true);
            MappingTable.AddField("CDPROD", "_codProdEquivalente", false, false);
            MappingTable.AddField("CDDRV", "_codDerivEquivalente", false, false);
            MappingTable.AddField("ORDEM", "_ordemExibicao", false, true);
            MappingTable.AddField("CDFORN", "_codFornecedor", false, true);
            MappingTable.AddField("CDFAM", "_codFamilia", false, true);
        }

        /// <summary>
        /// Doubles each single quote so the text stays inside the quoted SQL literal it is joined
        /// into, e.g. D'AGUA becomes D''AGUA. Null stays null, which concatenates as empty text.
        /// </summary>
        private static string TrataAspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Returns one row per item with the client's researched values, filtered by idfBusca, each
        /// mode comparing txtBusca against a different column. An idfBusca not handled below, or
        /// COD_SKU with IdfBuscaSKU off, adds no WHERE and returns every item.
        /// </summary>
        public static Ldx_DbDataTable SelecionaItensPesquisa(string codCliente, EN_TipoSelecaoProduto idfBusca, string txtBusca)
        {
            string     cmdSql;

            codCliente = TrataAspas(codCliente);
            txtBusca = TrataAspas(txtBusca);

            cmdSql = ""; 
            // With IdfRetiraZerosEsquerda on, the item code is cast to integer so leading zeros
            // drop: '000123' comes back as 123.
            if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                cmdSql = cmdSql + "SELECT (CAST(ITE.CDITE AS INTEGER)) AS CDITE, ";
            else
                cmdSql = cmdSql + "SELECT ITE.CDITE AS CDITE, ";
            // The group column comes from the association table when products may belong to
            // several groups, matching the INNER JOIN added below. VLITE is summed over the item's
            // joined research rows; items without research rows get 0.0 through the LEFT JOIN and
            // IFNULL.
            cmdSql = cmdSql + "        ITE.CDDRIT AS CDDRIT, " +
                "        ITE.DSITE  AS DSITEM, " +
                       (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? " ASSGRPRPROD.CDGRPR AS CDGRPR, "
                         : " ITE.CDGRPR AS CDGRPR, ") +
                "        ITE.CDPROD AS CDPROD, " +
                "        ITE.ORDEM  AS ORDEM,  " +
                "        (CASE WHEN (SELECT CDITE FROM TMVOPRPESQ WHERE CDITE = ITE.CDITE AND IDCONC = '1') THEN '?' " +
                "         ELSE ' ' " +
                "         END) AS IDCONC, " +
                "        SUM(IFNULL(CLP.VLITE, 0.0)) AS VLITE,  " +
                "        IFNULL(CLP.VLCOMP, 0.0) AS VLCOMP, " +
                "        MAR.DSMARC AS DSMARC, " +
                "        (SELECT PROD.CDSKU " +
                "            FROM TMVOPROD PROD " +
                "            WHERE PROD.CDPROD = ITE.CDPROD " +
                "             AND PROD.CDDRV = ITE.CDDRV " +
                "        ) AS CDSKU, " +
                "        ITE.CDFORN " +
                "   FROM TMVOPRPESQ ITE" +
                "        LEFT JOIN TMVSCLPESQ CLP " +
                "           ON (CLP.CDITE = ITE.CDITE AND " +
                "               CLP.CDCL = '" + codCliente + "') " +
                "        LEFT JOIN TMVOMARCA MAR " +
                "           ON (CLP.CDMARC = MAR.CDMARC)" +
                "        LEFT JOIN TMVOFORNECEDOR FORNECEDOR " +
                "           ON (FORNECEDOR.CDFORN = ITE.CDFORN) ";

            // This INNER JOIN drops items that have no group association. When searching by group,
            // the group code goes into the join condition, which is why the GRUPO_PRODUTO branch
            // adds no WHERE in this mode.
            if (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr)
            {
                cmdSql = cmdSql + " INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD" +
                    "    ON (ASSGRPRPROD.CDPROD = ITE.CDPROD" +
                    "          AND ASSGRPRPROD.CDDRV = ITE.CDDRV " + ((idfBusca == EN_TipoSelecaoProduto.GRUPO_PRODUTO) ?
                "        AND ASSGRPRPROD.CDGRPR = '" + txtBusca + "') "
                        : ") ");
            }
            
            if (idfBusca == EN_TipoSelecaoProduto.CODIGO)
            {
                // The code search compares the product code CDPROD, not the item code CDITE
                // selected above.
                if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                    cmdSql = cmdSql + " WHERE (CAST(ITE.CDPROD AS INTEGER)) = '" + txtBusca + "' ";
                else
                    cmdSql = cmdSql + " WHERE ITE.CDPROD = '" + txtBusca + "' ";
            }

            else if (idfBusca == EN_TipoSelecaoProduto.COD_SKU)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU)
                    cmdSql = cmdSql + " WHERE CDSKU = '" + txtBusca + "' ";
            }

            else if (idfBusca == EN_TipoSelecaoProduto.DESCRICAO_INICIAL)
            {
                // Prefix match: txtBusca 'CAF' gives LIKE 'CAF%', while the DESCRICAO branch below
                // gives '%CAF%' to match anywhere in the description.
                cmdSql = cmdSql + " WHERE ITE.DSITE LIKE '" + txtBusca + "%'";
            }

            else if (idfBusca == EN_TipoSelecaoProduto.DESCRICAO)
            {
                cmdSql = cmdSql + " WHERE ITE.DSITE LIKE '%" + txtBusca + "%'";
            }

            else if (idfBusca == EN_TipoSelecaoProduto.GRUPO_PRODUTO)
            {
                if (!MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr)
                    cmdSql = cmdSql + " WHERE ITE.CDGRPR = '" + txtBusca + "' ";
            }

            else if (idfBusca == EN_TipoSelecaoProduto.FORNECEDOR)
            {
                cmdSql = cmdSql + " WHERE FORNECEDOR.CDFORN = '" + txtBusca + "' ";
            }

            else if (idfBusca == EN_TipoSelecaoProduto.PESQUISADOS)
            {
                // Keeps only items researched with a value above zero for this client; items with
                // no research row have a null VLITE and are left out.
                cmdSql = cmdSql + " WHERE CLP.VLITE > 0";
            }

            // Grouping by item collapses its derivation and research rows into one, which the SUM
            // over VLITE depends on; results follow ORDEM.
            cmdSql = cmdSql + " GROUP BY ITE.CDITE " +
                "  ORDER BY ITE.ORDEM ";

            return Conexao.Connection.SelectTable(cmdSql, "TMVOPRPESQ");
        }

        public static Ldx_DbDataTable SelecionaGruposItens(bool addRegBranco, string codCliente)
        {
            string cmdSql;

            cmdSql = " SELECT GRPROD.DSGRPR AS DSGRPR, " +
                "        GRPROD.CDGRPR AS CDGRPR, " +
                "        UPPER(GRPROD.DSGRPR) AS ORDERNACAO " +
                "  FROM TMVOGRPROD GRPROD " +
                "  WHERE NOT EXISTS ( " +
                "                    SELECT 1 " +
                "                     FROM TMVOEXCCLIFORN EXCCLIFORN " +
                "                     WHERE GRPROD.CDFORN = EXCCLIFORN.CDFORN AND " +
                "                           EXCCLIFORN.CDCL  = '" + TrataAspas(codCliente) + "')" +
                " UNION " +
                " SELECT ' <Itens Pesquisados>' AS DSGRPR, " +
                "        '-1' AS CDGRPR,  " +
                "        ' <Itens Pesquisados>' AS ORDERNACAO " +
                "  FROM TMVSPARAMGL " +
                 (addRegBranco ? " UNION " +
                " SELECT ' <Todos os Produtos>' AS DSGRPR, " +
                "        '-2' AS CDGRPR, " +
                "        ' <Todos os Produtos>' AS ORDERNACAO " +
                "  FROM TMVSPARAMGL " : "" );

            cmdSql = cmdSql + " ORDER BY ORDERNACAO ";

            return Conexao.Connection.SelectTable(cmdSql, "TMVOGRPROD");
        }

        /// <summary>
        /// Lists one item's derivations with a label prefix: '[X]' when the client has a research
        /// row for that derivation, else '[  ]', then '[?] ' when IDCONC is '1', else '[ ] '. A
        /// researched derivation with IDCONC '1' and description AZUL shows as '[X][?] AZUL'.
        /// </summary>
        public static Ldx_DbDataTable SelecionaDerivacoes(string codProduto, string codCliente)
        {
            string     cmdSql;

            cmdSql = " SELECT PRO.CDDRIT AS CDDRIT, " +
                "        ((CASE WHEN ITE.CDITE IS NULL THEN '[  ]' " +
                "               ELSE '[X]' " +
                "         END) || " +
                "         (CASE WHEN PRO.IDCONC = '1' THEN '[?] ' " +
                "               ELSE '[ ] ' " +
                "          END) || " +
                "          PRO.DSDRIT) AS DSDRIT " +
                " FROM TMVOPRPESQ PRO" +
                "      LEFT JOIN TMVSCLPESQ ITE " +
                "        ON (ITE.CDITE  = PRO.CDITE  AND " +
                "            ITE.CDDRIT = PRO.CDDRIT AND " +
                "            ITE.CDCL   = '" + TrataAspas(codCliente) + "') " +
                " WHERE PRO.CDITE = '" + TrataAspas(codProduto) + "' " +
                " ORDER BY PRO.CDDRV ";

            return Conexao.Connection.SelectTable(cmdSql, "TMVOPRPESQ");
        }
    }
}
