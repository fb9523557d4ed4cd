/*
 * Models one row of TMVOCAMPANHADSEL, an element of a discount campaign, and answers questions
 * about which campaign elements a product falls under and how much of an element an order has
 * already sold. Property setters store the value and flag the matching MappingTable entry, and the
 * constructor that takes a campaign and code sets both key fields before calling Load. In every
 * query here, a '0' in the dimension, supplier, family, group, subgroup, product or derivation
 * columns matches any product value. All SQL is built by string concatenation, with TextoSql
 * doubling single quotes in each value.
 */
using System.Collections.Generic;
using Persistencia;
using System.Landix;


namespace Modelo
{
    public class MD_CampanhaDescontoElemento: ModelBase
    {
        /// <summary>
        /// Cached campaign object. It is kept in step with _codCampanhaDesconto only through the
        /// CampanhaDesconto setter.
        /// </summary>
        private MD_CampanhaDesconto _campanhaDesconto;
        public MD_CampanhaDesconto CampanhaDesconto
        {
            get
            {
                // Built once, on first read, from the code stored at that moment. After that the
                // cached object is returned even if _codCampanhaDesconto is later changed without
                // the setter, for example by Load.
                if (_campanhaDesconto == null)
                {
                    _campanhaDesconto = new MD_CampanhaDesconto(_codCampanhaDesconto);
                }
                return _campanhaDesconto;
            }
            set
            {
                _campanhaDesconto = value;
                // The value must not be null, because reading Codigo from null throws
                // NullReferenceException.
                _codCampanhaDesconto = _campanhaDesconto.Codigo;
                // Every setter in this class follows this pattern. The string must match the
                // attribute name given to AddField exactly, or Find returns null and setting
                // IncField throws.
                MappingTable.Fields.Find(p => p.Atributo == "_codCampanhaDesconto").IncField = true;
            }
        }

        public string Dimensao
        {
            get { return _dimensao; }
            set
            {
                _dimensao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dimensao").IncField = true;
            }
        }

        public string Fornecedor
        {
            get { return _fornecedor; }
            set
            {
                _fornecedor = value;
                MappingTable.Fields.Find(p => p.Atributo == "_fornecedor").IncField = true;
            }
        }

        public string Familia
        {
            get { return _familia; }
            set
            {
                _familia = value;
                MappingTable.Fields.Find(p => p.Atributo == "_familia").IncField = true;
            }
        }

        public string GrupoProd
        {
            get { return _grupoProd; }
            set
            {
                _grupoProd = value;
                MappingTable.Fields.Find(p => p.Atributo == "_grupoProd").IncField = true;
            }
        }

        public string SubGrupoProd
        {
            get { return _subGrupoProd; }
            set
            {
                _subGrupoProd = value;
                MappingTable.Fields.Find(p => p.Atributo == "_subGrupoProd").IncField = true;
            }
        }

        public string Produto
        {
            get { return _produto; }
            set
            {
                _produto = value;
                MappingTable.Fields.Find(p => p.Atributo == "_produto").IncField = true;
            }
        }

        public string Derivacao
        {
            get { return _derivacao; }
            set
            {
                _derivacao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_derivacao").IncField = true;
            }
        }
        
        /// <summary>
        /// There is no setter, so the value comes only from Load through IDPRIO, or stays at the
        /// default of 1. ObtemCodigoElementoPrioritarioProdutoParticipa keeps the lowest values.
        /// </summary>
        public int Prioridade
        {
            get { return _prioridade; }
        }

        /// <summary>
        /// Maps to CDELEM, the element's own code within the campaign.
        /// </summary>
        public string Codigo
        {
            get { return _elementoCampanha; }
            set
            {
                _elementoCampanha = value;
                MappingTable.Fields.Find(p => p.Atributo == "_elementoCampanha").IncField = true;
            }
        }

        /// <summary>
        /// Maps to CDELEP, the code of a parent element. When it is blank, QtdVendidaDoElemento
        /// also counts child elements, and the priority search treats the element as top-level.
        /// </summary>
        public string ElementoPrincipal
        {
            get { return _elementoPrincipal; }
            set
            {
                _elementoPrincipal = value;
                MappingTable.Fields.Find(p => p.Atributo == "_elementoPrincipal").IncField = true;
            }
        }

        /// <summary>
        /// Maps to IDTIPO. QtdVendidaDoElemento counts child elements only when this is '1'.
        /// </summary>
        public string TipoElemento
        {
            get { return _tipoElemento; }
            set
            {
                _tipoElemento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_tipoElemento").IncField = true;
            }
        }
        
        /// <summary>
        /// Stays empty until the CampanhaDesconto setter runs or Load fills it.
        /// </summary>
        private string _codCampanhaDesconto = "";
        /// <summary>
        /// "0" here and in the filter fields below means no restriction, matching the '0' test the
        /// queries apply to each column.
        /// </summary>
        private string _dimensao = "0";
        private string _fornecedor = "0";
        private string _familia = "0";
        private string _grupoProd = "0";
        private string _subGrupoProd = "0";
        private string _produto = "0";
        private string _derivacao = "0";
        private int _prioridade = 1;
        private string _elementoCampanha = "";
        private string _elementoPrincipal = "";
        private string _tipoElemento = "0";



        /// <summary>
        /// Only CDCAMP and CDELEM are passed true as the third AddField argument, and only CDELEP
        /// is passed false as the fourth. The other constructor sets exactly these two key fields
        /// before loading.
        /// </summary>
        public MD_CampanhaDescontoElemento()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOCAMPANHADSEL");
            MappingTable.AddField("CDCAMP", "_codCampanhaDesconto", true, true);
            MappingTable.AddField("CDDIME", "_dimensao", false, true);
            MappingTable.AddField("CDFORN", "_fornecedor", false, true);
            MappingTable.AddField("CDFAM", "_familia", false, true);
            MappingTable.AddField("CDGRPR", "_grupoProd", false, true);
            MappingTable.AddField("CDSBGR", "_subGrupoProd", false, true);
            MappingTable.AddField("CDPROD", "_produto", false, true);
            MappingTable.AddField("CDDRV", "_derivacao", false, true);
            MappingTable.AddField("IDPRIO", "_prioridade", false, true);
            MappingTable.AddField("CDELEM", "_elementoCampanha", true, true);
            MappingTable.AddField("CDELEP", "_elementoPrincipal", false, false);
            MappingTable.AddField("IDTIPO", "_tipoElemento", false, true);
        }

        /// <summary>
        /// Builds the element identified by campaign and element code, then fills the remaining
        /// fields from the database.
        /// </summary>
        public MD_CampanhaDescontoElemento(MD_CampanhaDesconto campanha, string codElementoCampanha)
            : this()
        {
            CampanhaDesconto = campanha;
            Codigo = codElementoCampanha;
            // Must run after both setters, because Load needs the campaign code and element code
            // already stored.
            Load();
        }

        /// <summary>
        /// Sums QTDVUP over the lines of item's order that belong to this campaign and element.
        /// When contabilizaItem is false, item's own product is excluded. When itemNaoContabiliza
        /// is not null, that item's product is excluded too.
        /// </summary>
        public decimal QtdVendidaDoElemento(MD_PedidoItemMD1 item, bool contabilizaItem, MD_PedidoItemMD1 itemNaoContabiliza) 
        {

            // When the derivation parameter is on, the exclusion reads CDPROD <> product OR CDDRV
            // <> derivation, so only the exact pair is dropped. For example, excluding P1/D2 still
            // counts P1/D1. With the parameter off, every derivation of the product is dropped. A
            // blank ElementoPrincipal widens the match to this element plus its type-'1' children
            // that pass the campaign filter.
            string sql = " SELECT SUM(ITE.QTDVUP) AS QTD " +
                         " FROM TMVSITE ITE INNER JOIN TMVOPROD PRO ON " +
                         "                 (PRO.CDPROD = ITE.CDPROD AND PRO.CDDRV = ITE.CDDRV) " +
                         " WHERE ITE.CDPED = '" + TextoSql(item.Pedido.Codigo) + "'" +
                         "       AND ITE.CDCAMP = '" + TextoSql(CampanhaDesconto.Codigo) + "' " +
                                (contabilizaItem ? " " : " AND ( ITE.CDPROD <> '" + TextoSql(item.Produto.Codigo) + "'   " + 
                                                                  (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " OR ITE.CDDRV <> '" + TextoSql(item.Produto.CodDerivacao) + "') " : ") ")) +
                                (itemNaoContabiliza == null?" ":" AND ( ITE.CDPROD <> '" + TextoSql(itemNaoContabiliza.Produto.Codigo) + "'   " + 
                                                                        (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " OR ITE.CDDRV <> '" + TextoSql(itemNaoContabiliza.Produto.CodDerivacao) + "') " : ") ")) +
                                (ElementoPrincipal == "" || ElementoPrincipal == null ? 
                            
                          "       AND ITE.CDELEM IN (" +
                          "                           SELECT EL.CDELEM" +
                          "                           FROM TMVOCAMPANHADSEL EL " +
                          "                           WHERE EL.CDCAMP = ITE.CDCAMP" +
                          "                                       AND (" +
                          "                                             EL.CDELEM = '" + TextoSql(Codigo) + "' " +
                          "                                             OR " +
                          "                                             ( EL.CDELEP = '" + TextoSql(Codigo) + "' AND EL.IDTIPO = '1' " + 
                                                                          MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(CampanhaDesconto.Codigo, Codigo) +
                          "                                             ) " +
                          "                                    ) " +
                          "                         ) " : "    AND (ITE.CDELEM = '" + TextoSql(Codigo) + "' )");

            // The SUM is read with AsDecimal, so fractional quantities are kept. SUM over no rows
            // yields NULL, and its conversion depends on the reader.
            decimal qtd = (decimal)0.0000;
            // The reader is closed and disposed whether or not it returns a row.
            var reader = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!reader.IsEmpty)
            {
                // Reads only the first row, which is all an aggregate without GROUP BY returns.
                qtd = reader.FieldByName("QTD").AsDecimal;
            }
            reader.Close();
            reader.Dispose();
            return qtd;
        }
        
        /// <summary>
        /// Returns the code of the single campaign element chosen for the product, or an empty
        /// string when no element with a quantity row matches. Parents stand in for their children
        /// first. Only the lowest-priority parents are kept. Each kept parent is then replaced by
        /// its best matching children. The lowest PCDESC among the survivors wins.
        /// </summary>
        public static string ObtemCodigoElementoPrioritarioProdutoParticipa(MD_CampanhaDesconto campanhaDesconto, MD_Produto produto)
        {
            string sql = "";
            string codEleEscolhido = "";
            var neutro = "";
            var filtroElementos = "";
            // An empty element code is passed, so the clause is built for the whole campaign.
            filtroElementos = MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(campanhaDesconto.Codigo, "");
            var elementosEncontrados = new List<MD_CampanhaDescontoElemento>();
            var elementosEncontradosRestritivos = new List<MD_CampanhaDescontoElemento>();

            Ldx_DbDataReader readerElementosRestritivos;
            Ldx_DbDataReader readerElementos;
            Ldx_DbDataTable tableRestritivo;
            Ldx_DbDataTable tableElementos;

            // The inner join keeps only elements that have a row in TMVOCAMPANHADSQTD. Ordering by
            // CDELEP, IDPRIO, CDELEM makes the walk below and the single-row case deterministic.
            sql = " SELECT EL.CDELEM, CDELEP, IDPRIO, QTD.QTDMFD " +
                  "   FROM TMVOCAMPANHADSEL EL " +
                  "   INNER JOIN TMVOCAMPANHADSQTD QTD " +
                  "       ON ( QTD.CDCAMP = EL.CDCAMP AND QTD.CDELEM = EL.CDELEM)" +
                  " WHERE EL.CDCAMP = '" + TextoSql(campanhaDesconto.Codigo) + "'" +
                  "       AND EXISTS ( SELECT PRO.CDPROD" +
                  "                     FROM TMVOPROD PRO" +
                  "                     WHERE PRO.CDPROD = '" + TextoSql(produto.Codigo) + "' AND PRO.CDDRV = '" + TextoSql(produto.CodDerivacao) + "' " +
                                        filtroElementos +
                  "                   )" +
                  "       AND (EL.CDDIME = '0' OR EL.CDDIME = '" + TextoSql(produto.CodDimensao) + "')" +
                  "       AND (EL.CDFORN = '0' OR EL.CDFORN = '" + TextoSql(produto.Fornecedor.Codigo) + "')" +
                  "       AND (EL.CDFAM  = '0' OR EL.CDFAM  = '" + TextoSql(produto.Familia.CodFamilia) + "')" +
                  "       AND (EL.CDGRPR = '0' OR EL.CDGRPR = '" + TextoSql(produto.Grupo.Codigo) + "')" +
                  "       AND (EL.CDSBGR = '0' OR EL.CDSBGR = '" + TextoSql(produto.CodSubGrupo) + "')" +
                  "       AND (EL.CDPROD = '0' OR EL.CDPROD = '" + TextoSql(produto.Codigo) + "')" +
                  "       AND (EL.CDDRV  = '0' OR EL.CDDRV  = '" + TextoSql(produto.CodDerivacao) + "') " +
                  "  ORDER BY CDELEP, IDPRIO, EL.CDELEM  ";

            tableElementos = Persistencia.Conexao.Connection.SelectTable(sql);
            if (!tableElementos.IsEmpty)
            {
                // With exactly one row, that element is returned directly without any priority or
                // PCDESC comparison.
                if (tableElementos.RecordCount > 1)
                {
                    do
                    {
                        // For a child element, its parent is collected instead, loaded by code, so
                        // children are considered only later through their parent.
                        if (tableElementos.FieldByName("CDELEP").AsString.Trim() != "")
                        {
                            sql = "    SELECT CDCAMP, CDELEM "+
                                  "        FROM TMVOCAMPANHADSEL "+
                                  "        WHERE CDELEM = '" + TextoSql(tableElementos.FieldByName("CDELEP").AsString.Trim()) + "' "+
                                  "        AND CDCAMP = '" + TextoSql(campanhaDesconto.Codigo) + "' ";
                            readerElementosRestritivos = Persistencia.Conexao.Connection.SelectReader(sql);
                            // The Exists check on the trimmed code keeps each parent in the list
                            // once, even when several of its children match.
                            if (!elementosEncontrados.Exists(x=> x.Codigo == readerElementosRestritivos.FieldByName("CDELEM").AsString.Trim()))
                            {
                                elementosEncontrados.Add(new MD_CampanhaDescontoElemento(campanhaDesconto, readerElementosRestritivos.FieldByName("CDELEM").AsString));
                            }
                            readerElementosRestritivos.Close();
                            readerElementosRestritivos.Dispose();
                        }
                        else
                        {
                            // A top-level element is added under its own code, with the same
                            // duplicate check.
                            if (!elementosEncontrados.Exists(x=> x.Codigo == tableElementos.FieldByName("CDELEM").AsString.Trim()))
                            {
                                elementosEncontrados.Add(new MD_CampanhaDescontoElemento(campanhaDesconto, tableElementos.FieldByName("CDELEM").AsString));
                            }
                        }
                    }
                    while (tableElementos.Next());

                    // Keeps only the elements with the smallest Prioridade. For example,
                    // priorities 2, 1, 1 keep the two with 1, and all ties survive.
                    if (elementosEncontrados.Count > 0)
                    {
                        int prio = elementosEncontrados[0].Prioridade;
                        foreach (var elementoEnc in elementosEncontrados)
                        {
                            if (elementoEnc.Prioridade < prio)
                            {
                                prio = elementoEnc.Prioridade;
                            }
                        }

                        // Each pass removes the first element still above the minimum, until none
                        // is left.
                        while (elementosEncontrados.Exists(x => x.Prioridade > prio))
                        {
                            elementosEncontrados.Remove(elementosEncontrados.Find(x => x.Prioridade > prio));
                        }

                        // For each surviving parent, looks up its children that also match the
                        // product under the same wildcard rules.
                        for (int r = 0; r < elementosEncontrados.Count; r++)
                        {
                            sql = "   SELECT CDELEM, CDELEP, IDPRIO " +
                                  "     FROM TMVOCAMPANHADSEL EL " +
                                  "    WHERE EL.CDELEP = '" + TextoSql(elementosEncontrados[r].Codigo) + "' " + 
                                  "       AND EL.CDCAMP = '" + TextoSql(campanhaDesconto.Codigo) + "'" +
                                  "       AND EXISTS ( SELECT PRO.CDPROD" +
                                  "                     FROM TMVOPROD PRO" +
                                  "                     WHERE PRO.CDPROD = '" + TextoSql(produto.Codigo) + "' AND PRO.CDDRV = '" + TextoSql(produto.CodDerivacao) + "' " +
                                        filtroElementos +
                                  "                   )" +
                                  "       AND (EL.CDDIME = '0' OR EL.CDDIME = '" + TextoSql(produto.CodDimensao) + "')" +
                                  "       AND (EL.CDFORN = '0' OR EL.CDFORN = '" + TextoSql(produto.Fornecedor.Codigo) + "')" +
                                  "       AND (EL.CDFAM  = '0' OR EL.CDFAM  = '" + TextoSql(produto.Familia.CodFamilia) + "')" +
                                  "       AND (EL.CDGRPR = '0' OR EL.CDGRPR = '" + TextoSql(produto.Grupo.Codigo) + "')" +
                                  "       AND (EL.CDSBGR = '0' OR EL.CDSBGR = '" + TextoSql(produto.CodSubGrupo) + "')" +
                                  "       AND (EL.CDPROD = '0' OR EL.CDPROD = '" + TextoSql(produto.Codigo) + "')" +
                                  "       AND (EL.CDDRV  = '0' OR EL.CDDRV  = '" + TextoSql(produto.CodDerivacao) + "') ";

                            // The children found for every parent accumulate in one list, so later
                            // filters limit themselves to entries whose ElementoPrincipal equals
                            // this parent's CDELEP.
                            tableRestritivo = Persistencia.Conexao.Connection.SelectTable(sql);
                            if (!tableRestritivo.IsEmpty)
                            {
                                // Seeded from the first child row, then lowered to the minimum
                                // among this parent's children.
                                prio = tableRestritivo.FieldByName("IDPRIO").AsInteger;
                                do
                                {
                                    elementosEncontradosRestritivos.Add(new MD_CampanhaDescontoElemento(campanhaDesconto, tableRestritivo.FieldByName("CDELEM").AsString));
                                }
                                while (tableRestritivo.Next());

                                foreach (var elementoRest in elementosEncontradosRestritivos.FindAll(x => x.ElementoPrincipal == tableRestritivo.FieldByName("CDELEP").AsString))
                                {
                                    if (elementoRest.Prioridade < prio)
                                    {
                                        prio = elementoRest.Prioridade;
                                    }
                                }

                                // Drops this parent's children whose priority is above that
                                // minimum, leaving children of other parents untouched.
                                while (elementosEncontradosRestritivos.Exists(x=> x.Prioridade > prio && x.ElementoPrincipal == tableRestritivo.FieldByName("CDELEP").AsString))
                                {
                                    elementosEncontradosRestritivos.Remove(elementosEncontradosRestritivos.Find( x => x.Prioridade > prio && x.ElementoPrincipal == tableRestritivo.FieldByName("CDELEP").AsString));
                                }

                                // When several children tie on priority, only one is kept: the one
                                // returned first when ordered by PCDESC.
                                if (elementosEncontradosRestritivos.FindAll(x => x.ElementoPrincipal == tableRestritivo.FieldByName("CDELEP").AsString).Count > 1)
                                {
                                    var elementosContidos = "";
                                    foreach (var elementoContido in elementosEncontradosRestritivos.FindAll(x=> x.ElementoPrincipal == tableRestritivo.FieldByName("CDELEP").AsString))
                                    {
                                        elementosContidos = elementosContidos + ", '" + TextoSql(elementoContido.Codigo) + "' ";
                                    }
                                    
                                    // Drops the leading comma. For example, ", 'A' , 'B' " becomes
                                    // " 'A' , 'B' ", which is valid inside IN (...).
                                    elementosContidos = elementosContidos.Substring(1);
                                    // ORDER BY is ascending, so LIMIT 1 returns the element with
                                    // the smallest PCDESC.
                                    sql = "   SELECT CDELEM " +
                                          "    FROM TMVOCAMPANHADSQTD " +
                                          "    WHERE CDELEM IN (" + elementosContidos + ")" +
                                          "        AND CDCAMP = '" + TextoSql(campanhaDesconto.Codigo) + "'" +
                                          "      ORDER BY PCDESC LIMIT 1 ";

                                    Ldx_DbDataReader readerElRestritivosPrio = Persistencia.Conexao.Connection.SelectReader(sql);
                                    while (elementosEncontradosRestritivos.FindAll(x => x.ElementoPrincipal == tableRestritivo.FieldByName("CDELEP").AsString && x.Codigo != readerElRestritivosPrio.FieldByName("CDELEM").AsString).Count > 0)
                                    {
                                        elementosEncontradosRestritivos.Remove(elementosEncontradosRestritivos.Find(x => x.ElementoPrincipal == tableRestritivo.FieldByName("CDELEP").AsString && x.Codigo != readerElRestritivosPrio.FieldByName("CDELEM").AsString));
                                    }

                                    readerElRestritivosPrio.Close();
                                    readerElRestritivosPrio.Dispose();
                                }
                                tableRestritivo.Dispose();
                            }
                        }

                        // A parent with surviving children is removed, so its children compete in
                        // its place.
                        if (elementosEncontradosRestritivos.Count > 0)
                        {
                            foreach (var el in elementosEncontradosRestritivos)
                            {
                                elementosEncontrados.Remove(elementosEncontrados.Find(x => x.Codigo == el.ElementoPrincipal));
                            }
                        }
                    }

                    // Joins the surviving children and the remaining elements into one IN list.
                    neutro = "";
                    for (int i = 0; i < elementosEncontradosRestritivos.Count; i++)
                    {
                        neutro = neutro + ", '" + TextoSql(elementosEncontradosRestritivos[i].Codigo) + "' ";
                    }

                    for (int i = 0; i < elementosEncontrados.Count; i++)
                    {
                        neutro = neutro + ", '" + TextoSql(elementosEncontrados[i].Codigo) + "' ";
                    }

                    neutro = neutro.Substring(1);
                    // The final choice is again the lowest PCDESC among all candidates. If none
                    // has a row, the reader is empty and the result stays "".
                    sql = "   SELECT CDCAMP, CDELEM " +
                          "    FROM TMVOCAMPANHADSQTD " +
                          "    WHERE CDELEM IN (" + neutro + ")" +
                          "        AND CDCAMP = '" + TextoSql(campanhaDesconto.Codigo) + "'" +
                          "      ORDER BY PCDESC LIMIT 1";

                    readerElementos = Persistencia.Conexao.Connection.SelectReader(sql);
                    if (!readerElementos.IsEmpty)
                    {
                        codEleEscolhido = readerElementos.FieldByName("CDELEM").AsString;
                    }

                    readerElementos.Close();
                    readerElementos.Dispose();

                }
                else
                {
                    // Trimmed, like the codes compared elsewhere in this method.
                    codEleEscolhido = tableElementos.FieldByName("CDELEM").AsString.Trim();
                }
            }
            // Runs on every path, including when the first query returned no rows.
            elementosEncontrados.Clear();
            elementosEncontradosRestritivos.Clear();
            elementosEncontrados = null;
            elementosEncontradosRestritivos = null;
            tableElementos.Dispose();
            return codEleEscolhido;
        }

        /// <summary>
        /// Returns a quoted, comma-separated list of every element in the campaign whose filters
        /// match the product, or "" when none match. Unlike the priority search, it does not
        /// require a quantity row.
        /// </summary>
        public static string ElementosProdutoPertence(MD_Produto produto, MD_CampanhaDesconto campanhaDesconto)
        {
            var neutro = "";
            var sql = " SELECT EL.CDELEM " +
                      "   FROM TMVOCAMPANHADSEL EL " +
                      "    WHERE EL.CDCAMP = '" + TextoSql(campanhaDesconto.Codigo) + "'" +
                      "       AND EXISTS ( SELECT PRO.CDPROD" +
                      "                     FROM TMVOPROD PRO" +
                      "                     WHERE PRO.CDPROD = '" + TextoSql(produto.Codigo) + "' AND PRO.CDDRV = '" + TextoSql(produto.CodDerivacao) + "' " +
                                            MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(campanhaDesconto.Codigo, "") +
                      "                   )" +
                      "       AND (EL.CDDIME = '0' OR EL.CDDIME = '" + TextoSql(produto.CodDimensao) + "')" +
                      "       AND (EL.CDFORN = '0' OR EL.CDFORN = '" + TextoSql(produto.Fornecedor.Codigo) + "')" +
                      "       AND (EL.CDFAM  = '0' OR EL.CDFAM  = '" + TextoSql(produto.Familia.CodFamilia) + "')" +
                      "       AND (EL.CDGRPR = '0' OR EL.CDGRPR = '" + TextoSql(produto.Grupo.Codigo) + "')" +
                      "       AND (EL.CDSBGR = '0' OR EL.CDSBGR = '" + TextoSql(produto.CodSubGrupo) + "')" +
                      "       AND (EL.CDPROD = '0' OR EL.CDPROD = '" + TextoSql(produto.Codigo) + "')" +
                      "       AND (EL.CDDRV  = '0' OR EL.CDDRV  = '" + TextoSql(produto.CodDerivacao) + "') ";
            
            var reader = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!reader.IsEmpty)
            {
                do
                {

                    // The codes are added as read, without trimming or TextoSql.
                    neutro = neutro + ", '" + reader.FieldByName("CDELEM").AsString + "'";
                }
                while (reader.Next());

                // For example, codes A and B build ", 'A', 'B'", which becomes " 'A', 'B'", ready
                // for an IN clause.
                neutro = neutro.Substring(1);
            }
            reader.Close();
            reader.Dispose();
            return neutro;
        }

        /// <summary>
        /// Returns "" for null. Otherwise it doubles each single quote, so O'Neil becomes O''Neil
        /// and stays inside a quoted SQL literal.
        /// </summary>
        private static string TextoSql(object valor)
        {
            return valor == null ? "" : valor.ToString().Replace("'", "''");
        }

    }
    
}
