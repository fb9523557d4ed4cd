/*
 * Maps one stock-survey record of TMVSLVCL to an object and groups the static SQL helpers for that
 * table. Each property setter stores its value and sets IncField on the MappingTable entry
 * registered under the same attribute name in the constructor. The keyed constructors set
 * properties first and then call Load or LoadSemChave. SelecionaProdutos builds the product list
 * for a client by joining survey rows, last items and suppliers, and QuantidadeLevantadaProduto
 * totals the surveyed quantity. Rows with IDSTS '0' are pending: ExisteDescarga tests for them and
 * both Descarregar overloads export them.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_LevantamentoEstoque : ModelBase
    {
        #region ATRIBUTOS

        /// <summary>
        /// Key mapped to CDINC, the only field registered with the key flag (third AddField
        /// argument true).
        /// </summary>
        private int _codigo;
        /// <summary>
        /// Code fields start as "0" rather than null and are changed only by the Cliente, Produto
        /// and Equipe setters, which copy the code from the object they receive.
        /// </summary>
        private string _codCliente = "0";
        private string _codProduto = "0";
        private string _codDerivacao = "0";
        private string _codEquipe = "0";
        /// <summary>
        /// These objects are not in the MappingTable, only their codes are. Unlike in
        /// MD_MotivoNaoVenda, the getters here return null until a setter has run.
        /// </summary>
        private MD_Cliente _cliente;
        private MD_Produto _produto;
        private MD_Equipe _equipe;
        /// <summary>
        /// Defaults to the moment the object is constructed.
        /// </summary>
        private DateTime _dataLevantamento = DateTime.Now;
        private int _quantidade;
        /// <summary>
        /// IDSTS value; "0" marks a row still pending export, the filter used by ExisteDescarga and
        /// Descarregar.
        /// </summary>
        private string _idfDescarregado = "0";
        private string _latitude = "";
        private string _longitude = "";
        #endregion

        #region PROPRIEDADES

        public int Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                // The attribute string must match exactly the name passed to AddField in the
                // constructor, and this holds for every setter below.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public MD_Cliente Cliente
        {
            get { return _cliente; }
            set
            {
                // value is dereferenced at once, so passing null throws NullReferenceException.
                // The code is read only here, so _codCliente keeps it even if the client object
                // changes later.
                _cliente = value;
                _codCliente = _cliente.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
        }
        public MD_Produto Produto
        {
            get { return _produto; }
            set
            {
                _produto = value;
                // Code and derivation both come from the product, so CDPR and CDDRV always change
                // together through this setter.
                _codProduto = _produto.Codigo;
                _codDerivacao = _produto.CodDerivacao;
                MappingTable.Fields.Find(p => p.Atributo == "_codProduto").IncField = true;
                MappingTable.Fields.Find(p => p.Atributo == "_codDerivacao").IncField = true;
            }
        }
        public MD_Equipe Equipe
        {
            get { return _equipe; }
            set
            {
                _equipe = value;
                _codEquipe = _equipe.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }
        public DateTime DataLevantamento
        {
            get { return _dataLevantamento; }
            set
            {
                _dataLevantamento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataLevantamento").IncField = true;
            }
        }
        public int Quantidade
        {
            get { return _quantidade; }
            set
            {
                _quantidade = value;
                MappingTable.Fields.Find(p => p.Atributo == "_quantidade").IncField = true;
            }
        }
        public string IdfDescarregado
        {
            get { return _idfDescarregado; }
            set
            {
                _idfDescarregado = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfDescarregado").IncField = true;
            }
        }

        public string Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
                MappingTable.Fields.Find(p => p.Atributo == "_latitude").IncField = true;
            }
        }

        public string Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
                MappingTable.Fields.Find(p => p.Atributo == "_longitude").IncField = true;
            }
        }
        #endregion

        #region CONSTRUTORES

        /// <summary>
        /// Registers every mapped column with its attribute name. The setters look fields up by
        /// these names, so the other constructors chain here before touching any property. VLLAT
        /// and VLLONG are the only entries with the fourth argument false.
        /// </summary>
        public MD_LevantamentoEstoque()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSLVCL");
            MappingTable.AddField("CDINC", "_codigo", true, true);
            MappingTable.AddField("CDCL", "_codCliente", false, true);
            MappingTable.AddField("CDPR", "_codProduto", false, true);
            MappingTable.AddField("CDEQP", "_codEquipe", false, true);
            MappingTable.AddField("DTLEV", "_dataLevantamento", false, true);
            MappingTable.AddField("QTDEST", "_quantidade", false, true);
            MappingTable.AddField("IDSTS", "_idfDescarregado", false, true);
            MappingTable.AddField("CDDRV", "_codDerivacao", false, true);
            MappingTable.AddField("VLLAT", "_latitude", false, false);
            MappingTable.AddField("VLLONG", "_longitude", false, false);
        }

        /// <summary>
        /// Construtor que carrega o objeto pelo codigo
        /// </summary>
        /// <param name="codigo">Chave primária</param>
        public MD_LevantamentoEstoque(int codigo)
            : this()
        {
            // Goes through the property rather than the field, so CDINC is flagged before Load
            // runs.
            Codigo = codigo;
            Load();
        }
        public MD_LevantamentoEstoque(MD_Cliente cliente)
            : this()
        {
            // Flags only CDCL before LoadSemChave runs; a null client throws in the setter.
            Cliente = cliente;
            LoadSemChave();
        }
        public MD_LevantamentoEstoque(MD_Cliente cliente, MD_Produto produto)
            : this()
        {
            // Flags CDCL, CDPR and CDDRV before LoadSemChave runs.
            Cliente = cliente;
            Produto = produto;
            LoadSemChave();
        }
        #endregion

        /// <summary>
        /// Deletes by the current Codigo and returns true only when at least one row was removed.
        /// With Codigo still 0 it targets CDINC '0'.
        /// </summary>
        public bool DeleteChave()
        {
            string sql = ""
                       + " DELETE FROM TMVSLVCL "
                       + " WHERE CDINC  = '" + Codigo + "' ";

            return (Conexao.Connection.Execute(sql) > 0);
        }

        /// <summary>
        /// tipoSelecao decides which joins are INNER. LEVANTADOS keeps only products with survey
        /// rows for codCliente, ULTIMOS only those in TMVOULTITENS for that client, and FORNECEDOR
        /// only those whose CDFORN exists in TMVOFORNECEDOR. Every other join stays LEFT.
        /// tipoSelecao also chooses the WHERE filter in the switch below.
        /// </summary>
        public static Ldx_DbDataTable SelecionaProdutos(string codCliente, string codGrupo, string codFornecedor, string txtBusca, EN_TipoSelecaoProduto tipoSelecao)
        {
            // IDLEVANTADO and IDULTIMOS are '1' when at least one joined row exists. Under a LEFT
            // join, a product with no survey row gets '0' and a null QTDEST. With
            // IdfRetiraZerosEsquerda, CDPRODINT goes through INTEGER, so a stored 00123 comes back
            // as 123.
            string sql = " SELECT PRO.CDPROD AS CDPROD,         "
                       + "        PRO.DSITEM AS DSITEM, "
                       + (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr ? " ASSGRPRPROD.CDGRPR AS CDGRPR, " : " PRO.CDGRPR AS CDGRPR, ")
                       + (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda ? " CAST(CAST(PRO.CDPROD AS INTEGER) AS VARCHAR) " : " PRO.CDPROD ")
                       + " AS CDPRODINT, "
                       + " CAST(SUM(EST.QTDEST) AS VARCHAR) AS QTDEST, "
                       + " (CASE WHEN COUNT(EST.CDPR)   > 0 THEN '1' ELSE '0' END) AS IDLEVANTADO, "
                       + " (CASE WHEN COUNT(ULT.CDPROD) > 0 THEN '1' ELSE '0' END) AS IDULTIMOS, "
                       + " PRO.CDSKU AS CDSKU,  " //Incluído esse campo na consulta para que, quando o cliente optar por buscar o produto por codigo do SKU 
                                                  //o mesmo seja levantado corretamente, a chave composta será formada com o código do SKU e a derivação, não mais com 
                                                  //código do produto no lugar do código do SKU.
                       + " PRO.CDFORN AS CDFORN  "
                       + "FROM TMVOPROD PRO "
                       + (tipoSelecao == EN_TipoSelecaoProduto.LEVANTADOS ?
                               " INNER "
                               : " LEFT ")
                       + "      JOIN TMVSLVCL EST "
                       + "         ON (EST.CDPR  = PRO.CDPROD AND "
                       + "             EST.CDDRV = PRO.CDDRV AND "
                       + "             EST.CDCL = '" + MD_GlobalVars.TrataAspasSimples(codCliente) + "') "
                       + (tipoSelecao == EN_TipoSelecaoProduto.ULTIMOS ?
                               " INNER "
                               : " LEFT ")
                       + "      JOIN TMVOULTITENS ULT "
                       + "         ON (ULT.CDPROD = PRO.CDPROD AND "
                       + "             ULT.CDDRV  = PRO.CDDRV  AND "
                       + "             ULT.CDCL = '" + MD_GlobalVars.TrataAspasSimples(codCliente) + "') "
                       + (tipoSelecao == EN_TipoSelecaoProduto.FORNECEDOR ?
                               " INNER "
                               : " LEFT ")
                       + "      JOIN TMVOFORNECEDOR FORNECEDOR "
                       + "         ON (FORNECEDOR.CDFORN = PRO.CDFORN ) ";

            //Incluído esse cruzamento para que o cliente possa informar qual grupo de produto o produto pertence, 
            //pois um mesmo produto pode estar atrelado a vários grupos de produtos.
            if (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr)
            {
                // In multi-group mode this INNER join drops products with no group association,
                // and a non-empty codGrupo is applied inside the ON clause. That is why the switch
                // filters on PRO.CDGRPR only when this mode is off.
                sql += " INNER JOIN TMVOASSGRPRPROD ASSGRPRPROD "
                    + "    ON (ASSGRPRPROD.CDPROD = PRO.CDPROD "
                    + "          AND ASSGRPRPROD.CDDRV = PRO.CDDRV "
                    + (codGrupo != "" ? "        AND ASSGRPRPROD.CDGRPR = '" + MD_GlobalVars.TrataAspasSimples(codGrupo) + "') " : ") ");
            }


            // Each case opens at most one WHERE and chains any further conditions with AND.
            switch (tipoSelecao)
            {
                case EN_TipoSelecaoProduto.CODIGO:

                    if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                    {
                        // Comparing the integer cast lets a search for 123 find a stored 00123.
                        sql += " WHERE CAST(PRO.CDPROD AS INTEGER) = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
                    }
                    else
                    {
                        sql += " WHERE PRO.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
                    }

                    break;
                case EN_TipoSelecaoProduto.DESCRICAO:

                    // Substring match: a search for CAFE finds any description containing CAFE.
                    sql += " WHERE PRO.DSITEM LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%' ";

                    if ((codGrupo != "") && (!MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr))
                    {
                        sql += " AND PRO.CDGRPR = '" + MD_GlobalVars.TrataAspasSimples(codGrupo) + "' ";
                    }
                    if (codFornecedor != "")
                    {
                        sql += " AND FORNECEDOR.CDFORN = '" + MD_GlobalVars.TrataAspasSimples(codFornecedor) + "' ";
                    }

                    break;
                case EN_TipoSelecaoProduto.COD_SKU:
                    // Matches CDSKU exactly and ignores the group, supplier and leading-zero
                    // settings.
                    sql += $@" WHERE PRO.CDSKU = '{ MD_GlobalVars.TrataAspasSimples(txtBusca) }'";
                    break;
                default:

                    // Reached by LEVANTADOS, ULTIMOS, FORNECEDOR and any other value. The group
                    // filter wins, so passing both codes in single-group mode filters by group
                    // alone.
                    if ((codGrupo != "") && (!MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr))
                    {
                        sql += " WHERE PRO.CDGRPR = '" + MD_GlobalVars.TrataAspasSimples(codGrupo) + "' ";
                    }
                    else if (codFornecedor != "")
                    {
                        sql += " WHERE FORNECEDOR.CDFORN = '" + MD_GlobalVars.TrataAspasSimples(codFornecedor) + "' ";
                    }
                    break;
            }

            // Grouping by group code as well returns a product linked to groups A and B as two
            // rows, one per CDGRPR.
            if (MDN_GlobalVars.ParametrosGlobais.IdfProdPertenceVariosGr)
            {
                sql += " GROUP BY PRO.CDPROD, ASSGRPRPROD.CDGRPR ";
            }
            else
            {
                sql += " GROUP BY PRO.CDPROD ";
            }

            sql += " ORDER BY PRO.DSITEM ";

            return Conexao.Connection.SelectTable(sql, "TMVOPROD");
        }

        /// <summary>
        /// For callers that don't need to know whether any survey row exists; the flag is
        /// discarded.
        /// </summary>
        public decimal QuantidadeLevantadaProduto()
        {
            bool tempVar = false;
            return QuantidadeLevantadaProduto(ref tempVar);
        }

        /// <summary>
        /// Busca a soma de todas as quantidades levantadas do cliente para o produto/derivacao
        /// </summary>
        public decimal QuantidadeLevantadaProduto(ref bool possuiLevantamento)
        {
            // Both outputs are reset first, so an empty result gives 0 and false.
            decimal totalLevantado = 0;
            possuiLevantamento = false;

            //Quantidades por produtos podem duplicar na seleção, por isso preferimos, mesmo com menor velocidade, 
            //trazer o total atraves do SELECT do que da classe

            //verifica se a empresa utiliza derivação de produto
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                // Filters only by client and product code, not CDDRV, so all derivations of the
                // product add into one total. Cliente and Produto must both be set, or reading
                // Codigo throws.
                string sql = ""
                           + " SELECT SUM(QTDEST) AS TOTAL "
                           + " FROM TMVSLVCL "
                           + " WHERE CDCL  = '" + MD_GlobalVars.TrataAspasSimples(Cliente.Codigo) + "'   "
                           + "   AND CDPR  = '" + MD_GlobalVars.TrataAspasSimples(Produto.Codigo) + "' ";

                Ldx_DbDataReader reader = Conexao.Connection.SelectReader(sql);
                // possuiLevantamento comes from a separate existence query, not from the total, so
                // rows summing to 0 still report true.
                if (!reader.IsEmpty)
                {
                    totalLevantado = reader.FieldByName("TOTAL").AsDecimal;

                    //verifica se o select possui algum levantamento, utilizado na seleção de produto, para
                    //ignorar a coluna vazia da consulta
                    possuiLevantamento = Conexao.Connection.Select("SELECT CDPR FROM TMVSLVCL WHERE CDCL = '" + MD_GlobalVars.TrataAspasSimples(Cliente.Codigo) + "' AND CDPR = '" + MD_GlobalVars.TrataAspasSimples(Produto.Codigo) + "'");
                }

                // Released after the reads on both the empty and non-empty branches.
                reader.Close();
                reader.Dispose();
            }
            else
            {
                //utiliza a classe e traz os dados do produto e a quantidade
                totalLevantado = Quantidade;
            }

            // Without derivations, the total is this instance's Quantidade alone and
            // possuiLevantamento stays false.
            return totalLevantado;
        }

        /// <summary>
        /// Se tiver registros pendentes de descarga, retorna true
        /// </summary>
        public static bool ExisteDescarga()
        {
            // Any row with IDSTS '0' makes this true; the selected column does not matter.
            return Conexao.Connection.Select("SELECT CDINC FROM TMVSLVCL WHERE IDSTS = '0'");
        }

        /// <summary>
        /// Envia para PDA somente os registros não exportados
        /// </summary>
        public static bool Descarregar()
        {
            // Hands Ldx_PckEd only the rows the IDSTS '0' filter selects.
            Ldx_PckEd pck = new Ldx_PckEd(Conexao.Connection);
            return pck.ExpAnexarTabela("TMVSLVCL", "WHERE IDSTS = '0'");
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Same filter as the parameterless overload, attached through the caller's MDN_LdxZFX
            // with the "LDXED" argument.
            return descarga.Export_Attach_Table("TMVSLVCL", "WHERE IDSTS = '0'", "LDXED");
        }

        public static bool RemoveALL()
        {
            // The test is >= 0, so an empty table still counts as success.
            return Conexao.Connection.Execute("DELETE FROM TMVSLVCL") >= 0;
        }

        /// <summary>
        /// nomeTabela is assigned inside the constructor call, so the caller receives "TMVSLVCL"
        /// whether or not the upgrade succeeds.
        /// </summary>
        public static bool CriaTabela(out string nomeTabela)
        {
            Ldx_EngineTable et = new Ldx_EngineTable(Conexao.Connection, nomeTabela =  "TMVSLVCL");

            // Columns mirror the constructor's mapping. CDINC alone has the seventh argument true,
            // matching its key flag there. VLLAT and VLLONG alone have the fifth argument false
            // and default "", matching their fourth mapping argument false.
            et.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", true, false));
            et.AddField(new Ldx_Field("CDCL", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("CDPR", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("CDDRV", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("DTLEV", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("QTDEST", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("VLLAT", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            et.AddField(new Ldx_Field("VLLONG", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));

            // The engine table is disposed on both outcomes, and false means only that
            // OpenUpgradeTable failed.
            if (!et.OpenUpgradeTable())
            {
                et.Dispose();
                return false;
            }
            et.Dispose();

            return true;
        }
    }
}
