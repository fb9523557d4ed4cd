/*
 * Reads discount campaigns from TMVOCAMPANHADS and their elements from TMVOCAMPANHADSEL, and
 * builds an HTML summary of how one order stands against a campaign's quantity tiers. The
 * parameterless constructor sets up a MappingTable that links each column to a private field. The
 * code-taking constructor sets Codigo and calls Load. The static helpers build SQL by string
 * concatenation and pass incoming values through EscapaSql. FiltroElementosCampanhaDesconto turns
 * a campaign's element rows into a product condition on the alias PRO, which
 * CampanhasQueOProdutoParticipa, SelecionaFornecedores and SelecionaFamilia add to their own
 * queries. The report path runs GeraResumoParticipacaoHTML → Rel_GeraResumoParticipacao → header,
 * then elements, and every step writes through MDN_GlobalVars.WriteLineHTML into one shared
 * StringBuilder.
 */
#region "Imports"

using System;
using System.Collections.Generic;
using System.Landix;
using System.Text;
using global::Android.Content;
using global::Android.OS;
using global::Android.Runtime;
using global::Android.Views;
using global::Android.Widget;
using Persistencia;
using Modelo;
#endregion

namespace Modelo
{
    /// <summary>
    /// Model over TMVOCAMPANHADS. AddField receives the private field names as strings, and the two
    /// setters look those same strings up with Find. Renaming a field therefore needs the matching
    /// string changed in the constructor and in the setter's lambda, otherwise Find matches
    /// nothing.
    /// </summary>
    public class MD_CampanhaDesconto : ModelBase
    {
        #region "Atributos"
        private string _codigo = "";
        private string _nome = "";
        private string _descricaoDet = "";
        /// <summary>
        /// Client code as loaded from column CDCL. The Cliente property reads it when it first
        /// builds _cliente.
        /// </summary>
        private string _cod_cliente = "";
        /// <summary>
        /// Cache for the Cliente property. It stays null until Cliente is first read.
        /// </summary>
        private MD_Cliente _cliente;
        private string _codGrupoClientes = "";
        /// <summary>
        /// Start of the campaign's validity. It is mapped to DTINI and printed as dd/MM/yyyy in the
        /// report header.
        /// </summary>
        private DateTime _dataInicial;
        private DateTime _dataFinal;
        private string _codCanalVendas = "";
        /// <summary>
        /// Evaluated once per instance at construction: "xx-small" on the WHANDHELD platform,
        /// otherwise "12". Every table in the HTML report uses it as its font-size.
        /// </summary>
        private string _fonteSizeHTML = MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD ? "xx-small" : "12";
        #endregion

        #region "Propriedades"
        public string Codigo 
        { 
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                // Each assignment flags the mapped _codigo entry through IncField. The Find
                // predicate must use the same string that the constructor registered.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public string Nome { get { return _nome; } }
        public string DescricaoDet { get { return _descricaoDet; } }
        /// <summary>
        /// Creates MD_Cliente from _cod_cliente on the first read and returns that same instance on
        /// every later read, even if _cod_cliente changes afterwards.
        /// </summary>
        public MD_Cliente Cliente {get{ if(_cliente == null) { _cliente = new MD_Cliente(_cod_cliente); } return _cliente; } }
        public string CodGrupoClientes { get { return _codGrupoClientes; } }
        public DateTime DataInicial { get { return _dataInicial; } }
        public DateTime DataFinal { get { return _dataFinal; } }
        public string CodCanalVendas 
        {
            get
            {
                return _codCanalVendas;
            }
            set
            {
                _codCanalVendas = value;
                // Flags the mapped _codCanalVendas entry on every assignment, in the same way as
                // Codigo.
                MappingTable.Fields.Find(p => p.Atributo == "_codCanalVendas").IncField = true;
            }
        }
        /// <summary>
        /// Rel_GeraElementosResumo overwrites this with the sold quantity of each restrictive
        /// element in turn. After a report it holds the value of the last restrictive element that
        /// was processed.
        /// </summary>
        public decimal qtdVendidaDoElementoRestritivo { get; set; }
        #endregion

        #region "Construtores"
        /// <summary>
        /// Registers each TMVOCAMPANHADS column against the field that stores it. This must happen
        /// before either setter runs, because both setters search MappingTable.Fields for their
        /// entry.
        /// </summary>
        public MD_CampanhaDesconto() : base(Persistencia.Conexao.Connection)
        {
            // Names the table this model is read from.
            MappingTable = new MappingTable("TMVOCAMPANHADS");
            MappingTable.AddField("CDCAMP", "_codigo", true, true);
            MappingTable.AddField("NMCAMP", "_nome", false, false);
            MappingTable.AddField("DSDTCA", "_descricaoDet", false, false);
            MappingTable.AddField("CDCL", "_cod_cliente", false, false);
            MappingTable.AddField("CDGRCL", "_codGrupoClientes", false, false);
            MappingTable.AddField("DTINI", "_dataInicial", false, true);
            MappingTable.AddField("DTFIM", "_dataFinal", false, true);
            MappingTable.AddField("CDCANV", "_codCanalVendas", false, true);
        }
        /// <summary>
        /// Chains to the parameterless constructor first so that MappingTable exists. Only then
        /// does it set Codigo, which flags the key field, and call Load for that code.
        /// </summary>
        public MD_CampanhaDesconto(string codigo) : this() { Codigo = codigo; Load(); }
        #endregion

        #region "Métodos"
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; for example,
        /// O'Brien becomes O''Brien. Null returns null, and string concatenation turns that into an
        /// empty literal ''.
        /// </summary>
        static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Keeps, in the caller's campaign table, only the campaigns that the given order's TMVSITE
        /// rows carry with IDSTCA = '1'. The table is passed by ref and changed in place: a STATUS
        /// column defaulting to "A" is added, each matched row is set to "F", and then the filter
        /// STATUS = 'F' is applied. The table needs a CDCAMP column for Locate to search.
        /// </summary>
        public static void ListaCampanhasDescontoFechadasQueOProdutoParticipa(ref Ldx_DbDataTable DTCAMPANHADESC, string codPedido, MD_Produto produto) 
        {
            // DISTINCT returns each campaign code of the order once, so each table row is marked
            // at most once.
            string sqlSelect = @" SELECT      DISTINCT CDCAMP " +
                                @"  FROM TMVSITE " +
                                @"  WHERE CDPED = '" + EscapaSql(codPedido) + "' " +
                                @"  AND        IDSTCA = '1' ";
            // Every existing row starts as "A". If the order has no matching rows, the loop marks
            // nothing and no row carries "F" when the filter is applied.
            DTCAMPANHADESC.AddCollumn("STATUS", Ldx_Enum.DataTypes.String, "A");
            Ldx_DbDataReader DRCAMPANHADESC = Persistencia.Conexao.Connection.SelectReader(sqlSelect);
            // The IsEmpty check lets the do/while read the current row before calling Next,
            // without a separate read of the first row.
            if (!DRCAMPANHADESC.IsEmpty)
            {
                do
                {
                    // Searches the caller's table for the order's campaign code. Codes that are in
                    // the order but not in the table are skipped.
                    if (DTCAMPANHADESC.Locate(" CDCAMP = '" + DRCAMPANHADESC.FieldByName("CDCAMP").AsString + "'"))
                    {
                        DTCAMPANHADESC.Edit();
                        DTCAMPANHADESC.FieldByName("STATUS").AsString = "F";
                        DTCAMPANHADESC.Post();
                    }
                } while (DRCAMPANHADESC.Next());
            }
            // Runs after every match has been posted, so the filter sees the final STATUS values.
            DTCAMPANHADESC.Filter("STATUS = 'F'");
        }

        /// <summary>
        /// Returns the campaigns valid today that apply to the client, ordered by name, optionally
        /// only those the product takes part in. A blank or null client, group or channel column on
        /// a campaign acts as a wildcard. For example, a campaign with CDCL blank, CDGRCL equal to
        /// the client's group and CDCANV blank is returned for every client of that group on any
        /// channel. cliente must not be null, because its Codigo, CodGrupo and CodCanalVendas are
        /// read.
        /// </summary>
        public static Ldx_DbDataTable ListaCampanhasDesconto(MD_Cliente cliente, MD_Produto produto)
        {
            string condicaoFiltro = "";
            // With no product, or an empty one, no product restriction is added and every
            // applicable campaign is returned.
            if (produto != null && !produto.IsEmpty)
            {
                // CampanhasQueOProdutoParticipa returns quoted campaign codes separated by commas,
                // which become the contents of the IN list.
                condicaoFiltro = " AND CAMPANHADS.CDCAMP IN ( " + CampanhasQueOProdutoParticipa(produto) + " )";
            }
            // The WHERE clause compares the raw DTINI and DTFIM columns against today passed
            // through DateTimeToDateTimeUnix. The SELECT list converts the same columns back with
            // DateTimeUnixToDateTime for the returned table. A campaign running from yesterday to
            // today is therefore still included today.
            string sqlSelect = @" SELECT      CAMPANHADS.CDCAMP AS CDCAMP, " +
                               @"                       CAMPANHADS.NMCAMP AS NMCAMP, " +
                               @"                       CAMPANHADS.DSDTCA AS DSDTCA, " +
                               @"                       CAMPANHADS.CDCL   AS CDCL, " +
                               @"                       CAMPANHADS.CDGRCL AS CDGRCL, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("CAMPANHADS.DTINI") + @" AS DTINI, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("CAMPANHADS.DTFIM") + @" AS DTFIM " +
                               @"  FROM TMVOCAMPANHADS CAMPANHADS " +
                               @"  WHERE CAMPANHADS.DTINI <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) + " AND " +
                               @"        CAMPANHADS.DTFIM >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) + " AND " +
                               @"        ( (CAMPANHADS.CDCL = '" + EscapaSql(cliente.Codigo) + "' OR ((TRIM(CAMPANHADS.CDCL) = '' OR TRIM(CAMPANHADS.CDCL) IS NULL)) ) AND " +
                               @"          (CAMPANHADS.CDGRCL = '" + EscapaSql(cliente.CodGrupo) + "' OR ((TRIM(CAMPANHADS.CDGRCL) = '' OR TRIM(CAMPANHADS.CDGRCL) IS NULL))) AND " +
                               @"          (CAMPANHADS.CDCANV = '" + EscapaSql(cliente.CodCanalVendas) + "' OR ((TRIM(CAMPANHADS.CDCANV) = '' OR TRIM(CAMPANHADS.CDCANV) IS NULL))) ) " + condicaoFiltro +
                               @"  ORDER BY NMCAMP ";
            // Passing ConfiguraColunaDatasCampanha as the AfterFillData callback gives the
            // returned table DateTime-typed DTINI and DTFIM columns.
            return Persistencia.Conexao.Connection.SelectTable(sqlSelect, "TMVOCAMPANHADS", new Ldx_DbConnection.AfterFillData(ConfiguraColunaDatasCampanha));
        }
        /// <summary>
        /// Declares DTINI and DTFIM as DateTime columns with DateTime.Now as their default. It is
        /// called only as the after-fill callback of ListaCampanhasDesconto.
        /// </summary>
        static void ConfiguraColunaDatasCampanha(Ldx_DbDataTable DT)
        {
            DT.AddCollumn("DTINI", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
            DT.AddCollumn("DTFIM", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Builds a SQL fragment that limits products, under the alias PRO, to those matching any
        /// element of the campaign, or only the given element. Each element row adds one
        /// parenthesised group that ANDs its non-"0" columns, and the groups are ORed together. For
        /// rows (CDFORN 10) and (CDFAM 5, CDGRPR 2) the result is " AND (  ( PRO.CDFORN = '10' )
        /// OR ( PRO.CDFAM = '5' AND PRO.CDGRPR = '2' )  ) ". When no row adds anything it returns
        /// an empty string, so callers can append it without checking.
        /// </summary>
        public static string FiltroElementosCampanhaDesconto(string codCampanha, string codElemento = "")
        {
            string FiltroElementosCampanha = "";
            // An empty codElemento leaves the CDELEM condition out, so every element row of the
            // campaign is read.
            string sqlSelect = @" SELECT   CDFORN, " +
                               @"     CDFAM, " +
                               @"     CDGRPR, " +
                               @"     CDSBGR, " +
                               @"     CDPROD, " +
                               @"     CDDRV, " +
                               @"     CDDIME " +
                               @"   FROM   TMVOCAMPANHADSEL " +
                               @"  WHERE CDCAMP = '" + EscapaSql(codCampanha) + "'" + (codElemento == "" ? " " : " AND CDELEM = '" + EscapaSql(codElemento) + "' ");
            Ldx_DbDataReader DRELEMENTOS = Persistencia.Conexao.Connection.SelectReader(sqlSelect);
            // primeiraVez is true at the start of each row's group. The first non-zero column
            // opens the group with " OR (", later columns join with " AND", and primeiraVez is set
            // back to true once the group is closed.
            bool primeiraVez = true;
            if (!DRELEMENTOS.IsEmpty)
            {
                do
                {
                    // A row whose seven columns are all "0" sets no criterion and is skipped
                    // entirely, so it never produces an empty "( )".
                    if (DRELEMENTOS.FieldByName("CDFORN").AsString != "0" ||
                        DRELEMENTOS.FieldByName("CDFAM").AsString != "0" ||
                        DRELEMENTOS.FieldByName("CDGRPR").AsString != "0" ||
                        DRELEMENTOS.FieldByName("CDSBGR").AsString != "0" ||
                        DRELEMENTOS.FieldByName("CDPROD").AsString != "0" ||
                        DRELEMENTOS.FieldByName("CDDRV").AsString != "0" ||
                        DRELEMENTOS.FieldByName("CDDIME").AsString != "0")
                    {
                        // CDFORN is checked first, so primeiraVez is always true here and this
                        // column can only open the group. That is why this branch has no AND case,
                        // unlike the columns below.
                        if (DRELEMENTOS.FieldByName("CDFORN").AsString != "0")
                        {
                            if (primeiraVez)
                            {
                                FiltroElementosCampanha += " OR (";
                                FiltroElementosCampanha += " PRO.CDFORN = '" + DRELEMENTOS.FieldByName("CDFORN").AsString + "'";
                                primeiraVez = false;
                            }
                        }
                        // From here on, a column joins the group with AND if an earlier column of
                        // the same row already opened it. For example, CDFAM after CDFORN gives "
                        // OR ( PRO.CDFORN = '10' AND PRO.CDFAM = '5'".
                        if (DRELEMENTOS.FieldByName("CDFAM").AsString != "0")
                        {
                            if (primeiraVez)
                            {
                                FiltroElementosCampanha += " OR (";
                                FiltroElementosCampanha += " PRO.CDFAM = '" + DRELEMENTOS.FieldByName("CDFAM").AsString + "'";
                                primeiraVez = false;
                            }
                            else
                            {
                                FiltroElementosCampanha += " AND PRO.CDFAM = '" + DRELEMENTOS.FieldByName("CDFAM").AsString + "'";
                            }
                        }
                        if (DRELEMENTOS.FieldByName("CDGRPR").AsString != "0")
                        {
                            if (primeiraVez)
                            {
                                FiltroElementosCampanha += " OR (";
                                FiltroElementosCampanha += " PRO.CDGRPR = '" + DRELEMENTOS.FieldByName("CDGRPR").AsString + "'";
                                primeiraVez = false;
                            }
                            else
                            {
                                FiltroElementosCampanha += " AND PRO.CDGRPR = '" + DRELEMENTOS.FieldByName("CDGRPR").AsString + "'";
                            }
                        }
                        if (DRELEMENTOS.FieldByName("CDSBGR").AsString != "0")
                        {
                            if (primeiraVez)
                            {
                                FiltroElementosCampanha += " OR (";
                                FiltroElementosCampanha += " PRO.CDSBGR = '" + DRELEMENTOS.FieldByName("CDSBGR").AsString + "'";
                                primeiraVez = false;
                            }
                            else
                            {
                                FiltroElementosCampanha += " AND PRO.CDSBGR = '" + DRELEMENTOS.FieldByName("CDSBGR").AsString + "'";
                            }
                        }
                        if (DRELEMENTOS.FieldByName("CDPROD").AsString != "0")
                        {
                            if (primeiraVez)
                            {
                                FiltroElementosCampanha += " OR (";
                                FiltroElementosCampanha += " PRO.CDPROD = '" + DRELEMENTOS.FieldByName("CDPROD").AsString + "'";
                                primeiraVez = false;
                            }
                            else
                            {
                                FiltroElementosCampanha += " AND PRO.CDPROD = '" + DRELEMENTOS.FieldByName("CDPROD").AsString + "'";
                            }
                        }
                        if (DRELEMENTOS.FieldByName("CDDRV").AsString != "0")
                        {
                            if (primeiraVez)
                            {
                                FiltroElementosCampanha += " OR (";
                                FiltroElementosCampanha += " PRO.CDDRV = '" + DRELEMENTOS.FieldByName("CDDRV").AsString + "'";
                                primeiraVez = false;
                            }
                            else
                            {
                                FiltroElementosCampanha += " AND PRO.CDDRV = '" + DRELEMENTOS.FieldByName("CDDRV").AsString + "'";
                            }
                        }
                        if (DRELEMENTOS.FieldByName("CDDIME").AsString != "0")
                        {
                            if (primeiraVez)
                            {
                                FiltroElementosCampanha += " OR (";
                                FiltroElementosCampanha += " PRO.CDDIME = '" + DRELEMENTOS.FieldByName("CDDIME").AsString + "'";
                                primeiraVez = false;
                            }
                            else
                            {
                                FiltroElementosCampanha += " AND PRO.CDDIME = '" + DRELEMENTOS.FieldByName("CDDIME").AsString + "'";
                            }
                        }
                        // Closes the group that the first non-zero column opened; the guard above
                        // guarantees one was opened.
                        FiltroElementosCampanha += " ) ";
                        // Resets the flag so that the next row starts its own OR group.
                        primeiraVez = true;
                    }
                } while (DRELEMENTOS.Next());
            }
            DRELEMENTOS.Dispose();
            // An empty string means no element set any criterion. It is returned as is, so callers
            // add no condition at all.
            if (FiltroElementosCampanha != string.Empty)
            {
                // Drops the first three characters, the leading " OR" of the first group, so the
                // groups read A OR B OR C.
                FiltroElementosCampanha = FiltroElementosCampanha.Substring(3);
                // The leading AND lets the fragment follow an existing WHERE condition. The outer
                // parentheses keep its ORs from mixing with that condition.
                FiltroElementosCampanha = " AND ( " + FiltroElementosCampanha + " ) ";
            }
            return FiltroElementosCampanha;
        }

        /// <summary>
        /// Returns the campaigns whose element criteria match the given product code and
        /// derivation, in the form " 'A',  'B'" ready for an IN list, or an empty string when none
        /// match. It reads every campaign code in TMVOCAMPANHADS, then builds each campaign's
        /// element filter and runs one EXISTS query per campaign. The number of queries therefore
        /// grows with the number of campaigns. produto must not be null, because its Codigo and
        /// CodDerivacao are read.
        /// </summary>
        static string CampanhasQueOProdutoParticipa(MD_Produto produto)
        {
            string sqlSelect = @"SELECT DISTINCT CDCAMP " +
                               @" FROM TMVOCAMPANHADS ";
            Ldx_DbDataReader DRCAMPANHAS = Persistencia.Conexao.Connection.SelectReader(sqlSelect);
            string Existe = string.Empty;
            string Filtro = string.Empty;
            // Accumulates the matching codes across the loop; it is trimmed after the loop ends.
            string CampanhasQueProdutoParticipa = string.Empty;
            if (!DRCAMPANHAS.IsEmpty)
            {
                do
                {
                    Filtro = FiltroElementosCampanhaDesconto(DRCAMPANHAS.FieldByName("CDCAMP").AsString);
                    // An empty filter means no element of this campaign sets a non-zero criterion,
                    // so such a campaign is never listed here.
                    if (Filtro != string.Empty)
                    {
                        // The EXISTS holds when TMVOPROD has a row with exactly this product code
                        // and derivation that also passes the element filter. The outer SELECT
                        // returns the campaign code once per element row, and only the first
                        // returned row is read.
                        Existe = " SELECT '" + DRCAMPANHAS.FieldByName("CDCAMP").AsString + @"' AS CDCAMP " +
                           @"  FROM TMVOCAMPANHADSEL EL " +
                           @"  WHERE EL.CDCAMP = '" + DRCAMPANHAS.FieldByName("CDCAMP").AsString + @"' " +
                           @"        AND EXISTS ( SELECT 1 " +
                           @"                     FROM TMVOPROD PRO " +
                           @"                     WHERE PRO.CDPROD = '" + EscapaSql(produto.Codigo) + "' AND PRO.CDDRV = '" + EscapaSql(produto.CodDerivacao) + "' " + Filtro + @"
                   ) ";
                        Ldx_DbDataReader DREXISTE;
                        DREXISTE = DREXISTE = Persistencia.Conexao.Connection.SelectReader(Existe);
                        // Any returned row means the product matches at least one element group of
                        // this campaign.
                        if (!DREXISTE.IsEmpty)
                        {
                            // Each match is appended as a quoted code followed by ", ". For
                            // matches A and B the text becomes " 'A',  'B', ".
                            CampanhasQueProdutoParticipa += @" '" + DREXISTE.FieldByName("CDCAMP").AsString + @"', ";
                        }
                        DREXISTE.Dispose();
                    }
                } while (DRCAMPANHAS.Next());
            }
            DRCAMPANHAS.Dispose();
            if (CampanhasQueProdutoParticipa != string.Empty)
            {
                // Removes the final ", " (two characters), which turns the example into " 'A',
                // 'B'". The guard keeps Substring from receiving a negative length when nothing
                // matched.
                CampanhasQueProdutoParticipa = CampanhasQueProdutoParticipa.Substring(0, CampanhasQueProdutoParticipa.Length - 2);
            }
            return CampanhasQueProdutoParticipa;
        }
        
        /// <summary>
        /// Lists this campaign's elements that were negotiated in the given order, creating one
        /// MD_CampanhaDescontoElemento per matching TMVSITE row. There is no DISTINCT, so an
        /// element found in several rows of the order appears that many times. It filters on
        /// _codigo, so the campaign code must already be set.
        /// </summary>
        public List<MD_CampanhaDescontoElemento> SelecionaElementosCampanhaNegociadosNoPed(string codPedido)
        {
            List<MD_CampanhaDescontoElemento> ListaElementos = new List<MD_CampanhaDescontoElemento>();
            string sqlSelect = @" SELECT            CDCAMP, " +
                               @"     CDELEM " +
                               @"  FROM TMVSITE " +
                               @"  WHERE CDPED = '" + EscapaSql(codPedido) + "'" +
                               @"       AND CDCAMP  = '" + EscapaSql(_codigo) + "'";
            Ldx_DbDataTable DTPEDELE = Persistencia.Conexao.Connection.SelectTable(sqlSelect);
            // An order with no rows for this campaign returns an empty list, not null.
            if (!DTPEDELE.IsEmpty)
            {
                do
                {
                    ListaElementos.Add(new MD_CampanhaDescontoElemento(this, DTPEDELE.FieldByName("CDELEM").AsString));
                } while (DTPEDELE.Next());
            }
            DTPEDELE.Dispose();
            return ListaElementos;
        }
        /// <summary>
        /// Main elements are those with no parent, meaning CDELEP is null or empty. Together with
        /// SelecionaElementosRestritivosDoPrincipal this gives a two-level tree, which
        /// Rel_GeraElementosResumo walks.
        /// </summary>
        public List<MD_CampanhaDescontoElemento> SelecionaElementosPrincipaisDaCampanha()
        {
            List<MD_CampanhaDescontoElemento> ListaElementos = new List<MD_CampanhaDescontoElemento>();
            string sqlSelect = @" SELECT           CDCAMP, " +
                               @"     CDELEM " +
                               @"  FROM TMVOCAMPANHADSEL " +
                               @"  WHERE CDCAMP  = '" + EscapaSql(_codigo) + "'" +
                               @"     AND (CDELEP IS NULL OR CDELEP = '' )";
            Ldx_DbDataTable DTCAMPELE = Persistencia.Conexao.Connection.SelectTable(sqlSelect);
            if (!DTCAMPELE.IsEmpty)
            {
                do
                {
                    ListaElementos.Add(new MD_CampanhaDescontoElemento(this, DTCAMPELE.FieldByName("CDELEM").AsString));
                } while (DTCAMPELE.Next());
            }
            DTCAMPELE.Dispose();
            return ListaElementos;
        }
        /// <summary>
        /// Returns the elements whose CDELEP names the given main element, as children of that
        /// element. It returns an empty list when there are none.
        /// </summary>
        public List<MD_CampanhaDescontoElemento> SelecionaElementosRestritivosDoPrincipal(string codigoElementoPrincipal)
        {
            List<MD_CampanhaDescontoElemento> ListaElementos = new List<MD_CampanhaDescontoElemento>();
            string sqlSelect = @" SELECT           CDCAMP, " +
                                @"     CDELEM " +
                                @"  FROM TMVOCAMPANHADSEL " +
                                @"  WHERE CDCAMP  = '" + EscapaSql(_codigo) + "'" +
                                @"     AND CDELEP = '" + EscapaSql(codigoElementoPrincipal) + "' ";
            Ldx_DbDataTable DTCAMPELE = Persistencia.Conexao.Connection.SelectTable(sqlSelect);
            if (!DTCAMPELE.IsEmpty)
            {
                do
                {
                    ListaElementos.Add(new MD_CampanhaDescontoElemento(this, DTCAMPELE.FieldByName("CDELEM").AsString));
                } while (DTCAMPELE.Next());
            }
            DTCAMPELE.Dispose();
            return ListaElementos;
        }
        /// <summary>
        /// Collects the campaign elements that a product belongs to, once for each derivation of
        /// that product in TMVOPROD. For each derivation, it passes an MD_Produto with the code and
        /// that derivation to MD_CampanhaDescontoElemento.ElementosProdutoPertence, along with this
        /// campaign. The result is used as an IN list. An element matched by two derivations is
        /// added twice, and a product with no TMVOPROD rows yields an empty list.
        /// </summary>
        public List<MD_CampanhaDescontoElemento> SelecionaElementosCampanha(string codProduto)
        {
            List<MD_CampanhaDescontoElemento> ListaElementos = new List<MD_CampanhaDescontoElemento>();
            string sqlSelect = @" SELECT           CDDRV " +
                                @"  FROM TMVOPROD " +
                                @"  WHERE CDPROD  = '" + EscapaSql(codProduto) + "'";
            Ldx_DbDataTable DTELE = Persistencia.Conexao.Connection.SelectTable(sqlSelect);
            if (!DTELE.IsEmpty)
            {
                do
                {
                    // sqlSelect is reused here. DTELE was already filled from the earlier text, so
                    // overwriting the string does not affect the outer loop.
                    sqlSelect = @" SELECT           CDCAMP, " +
                                @"     CDELEM " +
                                @"  FROM TMVOCAMPANHADSEL " +
                                @"  WHERE CDCAMP  = '" + EscapaSql(_codigo) + "'" +
                                @"       AND CDELEM IN ( " + MD_CampanhaDescontoElemento.ElementosProdutoPertence(new MD_Produto(codProduto, DTELE.FieldByName("CDDRV").AsString), this) + ")";
                    Ldx_DbDataTable DTCAMPELE = Persistencia.Conexao.Connection.SelectTable(sqlSelect);
                    if (!DTCAMPELE.IsEmpty)
                    {
                        do
                        {
                            ListaElementos.Add(new MD_CampanhaDescontoElemento(this, DTCAMPELE.FieldByName("CDELEM").AsString));
                        } while (DTCAMPELE.Next());
                    }
                    // Disposed once per derivation, after its elements have been copied into the
                    // list.
                    DTCAMPELE.Dispose();
                } while (DTELE.Next());
            }
            DTELE.Dispose();
            return ListaElementos;
        }

        /// <summary>
        /// Sets IDVIEW to NULL in TMVSDIR for rows with CDMODL '1039' and the current profile's
        /// code. It then reloads the global parameters. The integer 1039 is concatenated between
        /// quotes, which gives the literal '1039'. The reload comes after Execute, so the
        /// parameters are read after the update has run.
        /// </summary>
        public static void ExecutaAtualizacaoDireitosParametros()
        {
            string sqlSelect = "";
            sqlSelect = @" UPDATE TMVSDIR " +
                        @"         SET IDVIEW = NULL " +
                        @"  WHERE CDMODL = '" + 1039 + @"' " +
                        @"        AND CDPRFL = '" + EscapaSql(MDN_GlobalVars.ParametrosPerfil.Perfil.Codigo) + @"' ";
            Persistencia.Conexao.Connection.Execute(sqlSelect);
            MDN_GlobalVars.ParametrosGlobais.LoadSemChave();
        }
        /// <summary>
        /// Returns the suppliers that have at least one product, limited by the campaign's element
        /// filter on PRO, plus a '9999' row labelled as all suppliers. The extra row has ORDEM '0'
        /// and real rows have '1', so ORDER BY ORDEM puts it first and then sorts the rest by
        /// DSFORN. If the campaign's elements set no criteria, the filter is empty and every
        /// supplier with products is listed. UNION also removes duplicate rows.
        /// </summary>
        public Ldx_DbDataTable SelecionaFornecedores()
        {
            string sqlSelect = @" SELECT DISTINCT FORN.CDFORN AS CDFORN, FORN.DSFORN AS DSFORN, '1' AS ORDEM " +
                               @"  FROM TMVOFORNECEDOR FORN " +
                               @"        INNER JOIN TMVOPROD PRO ON ( PRO.CDFORN = FORN.CDFORN ) " +
                               @"  WHERE FORN.CDFORN IS NOT NULL " +
                               FiltroElementosCampanhaDesconto(Codigo) +
                               @" UNION " +
                               @"  SELECT '9999' AS CDFORN, '<Todos os Fornecedores>' AS DSFORN, '0' AS ORDEM " +
                               @"  ORDER BY ORDEM, DSFORN ";
            return Persistencia.Conexao.Connection.SelectTable(sqlSelect);
        }
        /// <summary>
        /// Returns the families that have products, optionally for one supplier, limited by the
        /// campaign's element filter. It adds a '-1' all-families row that ORDEM sorts first.
        /// </summary>
        public Ldx_DbDataTable SelecionaFamilia(string codForn)
        {
            string sqlSelect = @" SELECT DISTINCT FAM.CDFAM AS CDFAM, FAM.DSFAM AS DSFAM, '1' AS ORDEM " +
                               @"  FROM TMVOFAMILIA FAM " +
                               @"        INNER JOIN TMVOPROD PRO ON (PRO.CDFAM = FAM.CDFAM ) " +
                               @"  WHERE FAM.CDFAM IS NOT NULL ";
                // "9999" is the code of the all-suppliers row from SelecionaFornecedores. Choosing
                // that row adds no supplier condition, so families of every supplier are listed.
                if (codForn != "9999")
                {
                    sqlSelect += @" AND FAM.CDFORN = '" + EscapaSql(codForn) + @"'";
                }
            // The element filter follows the optional supplier condition. Both begin with AND, so
            // either one can be absent without breaking the WHERE clause.
            sqlSelect += FiltroElementosCampanhaDesconto(Codigo) +
                         @" UNION " +
                         @"  SELECT '-1' AS CDFAM, '<Todos as Famílias>' AS DSFAM, '0' AS ORDEM " +
                         @"  ORDER BY ORDEM, DSFAM ";
            return Persistencia.Conexao.Connection.SelectTable(sqlSelect);
        }
        /// <summary>
        /// Returns the HTML summary of this campaign for the given order. A new StringBuilder and a
        /// zero IntPtr are passed by ref through every writer. The returned text is whatever
        /// MDN_GlobalVars.WriteLineHTML has left in the builder.
        /// </summary>
        public string GeraResumoParticipacaoHTML(string codPedido)
        {
            StringBuilder builderResumo = new StringBuilder();
            System.IntPtr handle = new System.IntPtr();
            Rel_GeraResumoParticipacao(ref builderResumo, ref handle, codPedido);
            return builderResumo.ToString();
        }
        /// <summary>
        /// Writes the document in nesting order: the XML declaration with opening HTML and BODY,
        /// then the header, then the element tables, then the closing tags. Reordering these calls
        /// would break the nesting.
        /// </summary>
        void Rel_GeraResumoParticipacao(ref StringBuilder builderResumo, ref System.IntPtr handle, string codPedido)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?> <HTML>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <BODY>");
            Rel_GeraCabecalhoResumo(ref builderResumo, ref handle);
            Rel_GeraElementosResumo(ref builderResumo, ref handle, codPedido);
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  </BODY>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</HTML>");
        }
        /// <summary>
        /// Writes three tables: the client's name; one row with the code, name and start and end
        /// dates; and the detailed description.
        /// </summary>
        void Rel_GeraCabecalhoResumo(ref StringBuilder builderResumo, ref System.IntPtr handle)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td style=\"font-weight:bold;\">Cliente</td></tr>");
            // Reading Cliente on an instance for the first time creates the MD_Cliente here from
            // _cod_cliente.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td>" + Cliente.RazaoSocial + "</td></tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #def3fa; color: #000000; width:100%; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:25%;\">Código</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:25%;\">Nome</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:25%;\">Data Inicial</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:25%;\">Data Final</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:25%;\">" + Codigo + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:25%;\">" + Nome + "</td>");
            // Dates are printed with the fixed pattern dd/MM/yyyy, so 5 March 2024 appears as
            // 05/03/2024.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:25%;\">" + DataInicial.ToString("dd/MM/yyyy") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:25%;\">" + DataFinal.ToString("dd/MM/yyyy") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family:Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr><td>" + DescricaoDet + "</td></tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }
        /// <summary>
        /// Writes the element section inside one outer table, which the legend rows open here and
        /// which is closed at the end. For each main element that has quantity tiers, it prints a
        /// title, the product criteria and one row per tier. Under each tier row it prints every
        /// restrictive child that has tiers, with the child's own criteria and tier rows. Main or
        /// restrictive elements without tiers are left out entirely.
        /// </summary>
        void Rel_GeraElementosResumo(ref StringBuilder builderResumo, ref System.IntPtr handle, string codPedido)
        {
            List<MD_CampanhaDescontoElemento> ElementosPrincipais = SelecionaElementosPrincipaisDaCampanha();
            string Produto = "";
            string Derivacao = "";
            string Fornecedor = "";
            string Familia = "";
            string Grupo = "";
            // Faltante is shared by both tier loops and reset at the start of every tier row. This
            // keeps a value left by a restrictive row from carrying into the next main tier row.
            decimal QtdVendidaDoElemento = 0.0000M;
            decimal Faltante = 0.0000M;
            // DTResultado is reassigned by every description lookup below.
            Ldx_DbDataTable DTResultado = new Ldx_DbDataTable();
            Ldx_DbDataTable DTFaixasElemento = new Ldx_DbDataTable();
            Ldx_DbDataTable DTFaixasRestritivo = new Ldx_DbDataTable();
            #region Imprime Elemento 
            // The legend rows show the layout that each element block repeats below, from the
            // product line down to the tier columns, followed by a blank spacer row.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; background-color: #0f5468; color: #FFFFFF;\"> Elementos </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #03A9F4; \">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"left\" style=\"background-color: #03A9F4; color: #105c73; width: 75%;\">Produto</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #03A9F4; color: #105c73; width: 25%;\">Derivação</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #def3fa; \">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">Dimensão</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">Fornecedor</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">Família</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">Grupo</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">SubGrupo</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #FFFFFF; \">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"font-weight:bold; background-color: #FFFFFF; color: #105c73; width: 20%;\">%Desc Máx</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: 20%;\">Qtde Mínima</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: 20%;\">Qtde Vendida</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"font-weight:bold; background-color: #FFFFFF; color: #105c73; width: 20%;\">Qtde Faltante</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td> <br> </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            #endregion
            #region Varrer elementos principais da campanha
            // Walks only the main elements. Their children are fetched per element inside the tier
            // loop.
            foreach (MD_CampanhaDescontoElemento ELEMENTO in ElementosPrincipais)
            {
                #region "Imprime Elementos"
                // Sold quantity of the main element in this order. The element computes it from an
                // order item built from the order code, "TMVSCAB" and the element's product and
                // derivation. It is read once and reused for every tier row.
                QtdVendidaDoElemento = ELEMENTO.QtdVendidaDoElemento(new MD_PedidoItemMD1(new MD_PedidoMD1(codPedido, "TMVSCAB"), ELEMENTO.Produto, ELEMENTO.Derivacao, false, ""), true, null);
                // Tiers of this element. The whole block is written only when at least one tier
                // exists.
                DTFaixasElemento = MD_CampanhaDescontoQuantidade.SelecionaFaixas(ELEMENTO);
                if (!DTFaixasElemento.IsEmpty)
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #0f5468; \">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                    // Title bar naming the element by its code.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<td align=\"center\" style=\"background-color: #0f5468; color: #FFFFFF; width: 25%;\"><b> Elemento " + ELEMENTO.Codigo + ":</b></td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #03A9F4; \">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                    //PRODUTO
                    DTResultado = new MD_Produto().RetrieveALL("DSITEM", " WHERE CDPROD  = '" + ELEMENTO.Produto + "'");
                    // A missing row gives "-". The cell then shows "-" when the code is "0", the
                    // code itself when the description is blank, and otherwise the description.
                    // For code 123, a blank DSITEM shows 123 and a missing row shows -.
                    if (DTResultado.IsEmpty) { Produto = "-"; } else { Produto = DTResultado.FieldByName("DSITEM").AsString.Trim(); }
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"left\" style=\"background-color: #03A9F4; color: #105c73; width: 75%;\">" +
                                                                                (ELEMENTO.Produto == "0" ? "-" : (Produto == "" ? ELEMENTO.Produto : Produto)) + "</td>");
                    DTResultado = new MD_Produto().RetrieveALL("DSDRV", " WHERE CDDRV  = '" + ELEMENTO.Derivacao + "'");
                    // Same display rule as for the product, applied to the derivation code and
                    // DSDRV.
                    if (DTResultado.IsEmpty) { Derivacao = "-"; } else { Derivacao = DTResultado.FieldByName("DSDRV").AsString.Trim(); }
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #03A9F4; color: #105c73; width: 25%;\">" +
                                                                                (ELEMENTO.Derivacao == "0" ? "-" : (Derivacao == "" ? ELEMENTO.Derivacao : Derivacao)) + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #def3fa; \">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                    //DIMENSAO
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                (ELEMENTO.Dimensao == "0" ? "-" : ELEMENTO.Dimensao) + "</td>");
                    //FORNECEDOR
                    DTResultado = new MD_Fornecedor().RetrieveALL("DSFORN", " WHERE CDFORN  = '" + ELEMENTO.Fornecedor + "'");
                    // Same display rule, applied to the supplier code and DSFORN. The dimension
                    // cell above prints the code as is, with "-" for "0".
                    if (DTResultado.IsEmpty) { Fornecedor = "-"; } else { Fornecedor = DTResultado.FieldByName("DSFORN").AsString.Trim(); }
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                (ELEMENTO.Fornecedor == "0" ? "-" : (Fornecedor == "" ? ELEMENTO.Fornecedor : Fornecedor)) + "</td>");
                    //FAMILIA
                    DTResultado = new MD_Familia().RetrieveALL("DSFAM", " WHERE CDFAM   = '" + ELEMENTO.Familia + "'");
                    // Same display rule, applied to the family code and DSFAM.
                    if (DTResultado.IsEmpty) { Familia = "-"; } else { Familia = DTResultado.FieldByName("DSFAM").AsString.Trim(); }
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                (ELEMENTO.Familia == "0" ? "-" : (Familia == "" ? ELEMENTO.Familia : Familia)) + "</td>");
                    //GRUPO
                    DTResultado = new MD_GrupoProdutos().RetrieveALL("DSGRPR", " WHERE CDGRPR  = '" + ELEMENTO.GrupoProd + "'");
                    // Same display rule, applied to the product group code and DSGRPR. The
                    // subgroup cell after it prints the raw code, with "-" for "0".
                    if (DTResultado.IsEmpty) { Grupo = "-"; } else { Grupo = DTResultado.FieldByName("DSGRPR").AsString.Trim(); }
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                (ELEMENTO.GrupoProd == "0" ? "-" : (Grupo == "" ? ELEMENTO.GrupoProd : Grupo)) + "</td>");
                    //SUBGRUPO
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                (ELEMENTO.SubGrupoProd == "0" ? "-" : ELEMENTO.SubGrupoProd) + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    // One row per tier. The IsEmpty check above means the current row is valid on
                    // the first pass, and Next ends the loop after the last tier.
                    do
                    {
                        // Resets the remainder, because the restrictive loop of the previous tier
                        // row may have changed it.
                        Faltante = 0.0000M;
                        // Remainder is the tier's minimum quantity minus the sold quantity,
                        // computed only when something was sold. With QTDMFD 10, sold 4 gives 6
                        // and sold 12 gives -2. Sold 0 leaves it at 0.
                        if (QtdVendidaDoElemento > 0.0000M)
                        {
                            Faltante = DTFaixasElemento.FieldByName("QTDMFD").AsDecimal - QtdVendidaDoElemento;
                        }
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #FFFFFF; \">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                        // The four columns are discount percentage, minimum quantity, sold
                        // quantity and remaining quantity. Each is formatted by
                        // DecimalFormatMilhar with NumCasasDecimais decimal places.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"font-weight:bold; background-color: #FFFFFF; color: #105c73; width: 20%;\">" + new Ldx_Object(DTFaixasElemento.FieldByName("PCDESC").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: 20%;\">" + new Ldx_Object(DTFaixasElemento.FieldByName("QTDMFD").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: 20%;\">" + new Ldx_Object(QtdVendidaDoElemento).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                        // A negative remainder is printed as zero, so the sold-12 case above shows
                        // 0.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"font-weight:bold; background-color: #FFFFFF; color: #105c73; width: 20%;\">" + (Faltante >= 0.0000M ? new Ldx_Object(Faltante).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString : new Ldx_Object(0.0000M).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString) + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        #region "Varrer restritivos"
                        // The children are written inside the tier loop, so their whole block
                        // repeats once per tier row of the main element. With two tiers, each
                        // child appears twice.
                        foreach (MD_CampanhaDescontoElemento RESTRITIVO in SelecionaElementosRestritivosDoPrincipal(ELEMENTO.Codigo))
                        {
                            #region "Imprime Restritivos Referentes"
                            // Stored in the instance property instead of a local variable, so each
                            // child overwrites the value left by the previous one.
                            qtdVendidaDoElementoRestritivo = RESTRITIVO.QtdVendidaDoElemento(new MD_PedidoItemMD1(new MD_PedidoMD1(codPedido, "TMVSCAB"), RESTRITIVO.Produto, RESTRITIVO.Derivacao, false, ""), true, null);
                            DTFaixasRestritivo = MD_CampanhaDescontoQuantidade.SelecionaFaixas(RESTRITIVO);
                            // A child with no tiers writes nothing, not even its title.
                            if (!DTFaixasRestritivo.IsEmpty)
                            {
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #03A9F4; \">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                                // TipoElemento "0" labels the child as a mix of the main element;
                                // any other value labels it as an exception. For example, child 3
                                // of element 1 with type "0" reads "Elemento 3 (Restritivo do Tipo
                                // Mix do Elemento 1):".
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #03A9F4; color: #105c73; width: 25%;\"><b> Elemento " + RESTRITIVO.Codigo + " (Restritivo do Tipo " + (RESTRITIVO.TipoElemento == "0" ? "Mix do Elemento " + ELEMENTO.Codigo + ")" : "Exceção do Elemento " + ELEMENTO.Codigo + ")") + ":</b></td>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");

                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #03A9F4; \">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                                //PRODUTO
                                DTResultado = new MD_Produto().RetrieveALL("DSITEM", " WHERE CDPROD  = '" + RESTRITIVO.Produto + "'");
                                // Same description rule as for the main element: "-" for code "0",
                                // the code for a blank description, otherwise the description.
                                if (DTResultado.IsEmpty) { Produto = "-"; } else { Produto = DTResultado.FieldByName("DSITEM").AsString.Trim(); }
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"left\" style=\"background-color: #03A9F4; color: #105c73; width: 75%;\">" +
                                                                                            (RESTRITIVO.Produto == "0" ? "-" : (Produto == "" ? RESTRITIVO.Produto : Produto)) + "</td>");
                                DTResultado = new MD_Produto().RetrieveALL("DSDRV", " WHERE CDDRV  = '" + RESTRITIVO.Derivacao + "'");
                                // Same display rule, applied to the child's derivation code.
                                if (DTResultado.IsEmpty) { Derivacao = "-"; } else { Derivacao = DTResultado.FieldByName("DSDRV").AsString.Trim(); }
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #03A9F4; color: #105c73; width: 25%;\">" +
                                                                                            (RESTRITIVO.Derivacao == "0" ? "-" : (Derivacao == "" ? RESTRITIVO.Derivacao : Derivacao)) + "</td>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #def3fa; \">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                                //DIMENSAO
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                            (RESTRITIVO.Dimensao == "0" ? "-" : RESTRITIVO.Dimensao) + "</td>");
                                //FORNECEDOR
                                DTResultado = new MD_Fornecedor().RetrieveALL("DSFORN", " WHERE CDFORN  = '" + RESTRITIVO.Fornecedor + "'");
                                // Same display rule, applied to the child's supplier.
                                if (DTResultado.IsEmpty) { Fornecedor = "-"; } else { Fornecedor = DTResultado.FieldByName("DSFORN").AsString.Trim(); }
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                            (RESTRITIVO.Fornecedor == "0" ? "-" : (Fornecedor == "" ? RESTRITIVO.Fornecedor : Fornecedor)) + "</td>");
                                //FAMILIA
                                DTResultado = new MD_Familia().RetrieveALL("DSFAM", " WHERE CDFAM   = '" + RESTRITIVO.Familia + "'");
                                // Same display rule, applied to the child's family.
                                if (DTResultado.IsEmpty) { Familia = "-"; } else { Familia = DTResultado.FieldByName("DSFAM").AsString.Trim(); }
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                            (RESTRITIVO.Familia == "0" ? "-" : (Familia == "" ? RESTRITIVO.Familia : Familia)) + "</td>");
                                //GRUPO
                                DTResultado = new MD_GrupoProdutos().RetrieveALL("DSGRPR", " WHERE CDGRPR  = '" + RESTRITIVO.GrupoProd + "'");
                                // Same display rule, applied to the child's product group.
                                if (DTResultado.IsEmpty) { Grupo = "-"; } else { Grupo = DTResultado.FieldByName("DSGRPR").AsString.Trim(); }
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                            (RESTRITIVO.GrupoProd == "0" ? "-" : (Grupo == "" ? RESTRITIVO.GrupoProd : Grupo)) + "</td>");
                                //SUBGRUPO
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #def3fa; color: #105c73; width: 20%;\">" +
                                                                                            (RESTRITIVO.SubGrupoProd == "0" ? "-" : RESTRITIVO.SubGrupoProd) + "</td>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                                // One row per tier of the child. It reads the current row first
                                // and then advances with Next.
                                do
                                {
                                    Faltante = 0.0000M;
                                    // Same remainder rule as the main tiers, but using the child's
                                    // own sold quantity, so a child that sold nothing shows 0
                                    // remaining.
                                    if (qtdVendidaDoElementoRestritivo > 0.0000M)
                                    {
                                        Faltante = DTFaixasRestritivo.FieldByName("QTDMFD").AsDecimal - qtdVendidaDoElementoRestritivo;
                                    }
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr style=\"background-color: #FFFFFF; \">");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td width=\"100%\">");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              <table style=\"width:100%; font-family: Tahoma; font-size:" + _fonteSizeHTML + ";\">");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  <tr>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"font-weight:bold; background-color: #FFFFFF; color: #105c73; width: 20%;\">" + new Ldx_Object(DTFaixasRestritivo.FieldByName("PCDESC").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: 20%;\">" + new Ldx_Object(DTFaixasRestritivo.FieldByName("QTDMFD").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"background-color: #FFFFFF; color: #105c73; width: 20%;\">" + new Ldx_Object(qtdVendidaDoElementoRestritivo).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
                                    // As for main tiers, a negative remainder prints as zero.
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                      <td align=\"center\" style=\"font-weight:bold; background-color: #FFFFFF; color: #105c73; width: 20%;\">" + (Faltante >= 0.0000M ? new Ldx_Object(Faltante).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString : new Ldx_Object(0.0000M).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString) + "</td>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "                  </tr>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "              </table>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          </td>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                                } while (DTFaixasRestritivo.Next());
                            }
                            // Disposed after each child, whether or not it had tiers. The next
                            // iteration assigns a fresh table from SelecionaFaixas.
                            DTFaixasRestritivo.Dispose();
                            #endregion
                        }
                        #endregion
                    } while (DTFaixasElemento.Next());
                }
                // Disposed for each main element, including those skipped for having no tiers.
                DTFaixasElemento.Dispose();
                #endregion
            }
            #endregion
            // Closes the outer table that the legend rows opened.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            // Disposes the table from the last description lookup.
            DTResultado.Dispose();
        }
        #endregion
    }
}
