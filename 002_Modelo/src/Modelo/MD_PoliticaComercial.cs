/*
 * Models one commercial policy row of TMVOPOCOMERCIAL and answers queries about the policies
 * linked to it. Scalar properties read and write private backing fields, and each setter sets
 * IncField on the mapping entry registered for that field in the constructor. The product, group,
 * supplier and family lists are loaded from TMVOPOCOMERCIALELEM on first read and then cached.
 * Static ListaPoliticasComerciais finds the policies in force today for a client, payment
 * condition, team and optional product. BuscaPercDescontoMaxPO returns the lowest matching
 * discount for one product, and switches to a restriction table for restrictive policies.
 */
using System;
using System.Collections.Generic;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_PoliticaComercial : ModelBase
    {
        /// <summary>
        /// Defaults to "0", so a new instance that never gets a code still passes "0" to the
        /// element queries below.
        /// </summary>
        private string _codigo = "0";
        private string _descricaoRes = "";
        private string _descricaoDet = "";
        private DateTime _dataInicial;
        private DateTime _dataFinal;
        /// <summary>
        /// Holds the policy type as the decimal digits of the enum's integer value, such as "2" for
        /// an underlying value of 2, because the getter parses it back with int.Parse.
        /// </summary>
        protected string _idfTpPoliticaComercial = "0";
        /// <summary>
        /// These flag fields use "1" for true and "0" for false, the same literals the SQL in
        /// ListaPoliticasComerciais compares against.
        /// </summary>
        private string _idfMultiplicidade = "0";
        private decimal _percMaxNRest;
        private string _idfTodosClientes = "0";
        private string _idfTodasCondPgto = "0";
        private string _idfTodasPastas = "0";
        /// <summary>
        /// The four list caches stay null until their property is first read, and nothing here
        /// resets them, so later changes to Codigo do not reload them.
        /// </summary>
        private List<MD_Produto> _produtosPolitica;
        private List<string> _gruposPolitica;
        private List<string> _fornecedoresPolitica;
        private List<MD_Familia> _familiasPolitica;
       

        public String Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                // The lookup uses the literal backing-field name given to AddField in the
                // constructor, so a renamed field must be renamed in both places.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public String DescricaoRes
        {
            get
            {
                return _descricaoRes;
            }
            set
            {
                _descricaoRes = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricaoRes").IncField = true;
            }
        }
        public String DescricaoDet
        {
            get
            {
                return _descricaoDet;
            }
            set
            {
                _descricaoDet = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricaoDet").IncField = true;
            }
        }
        public DateTime DataInicial
        {
            get
            {
                return _dataInicial;
            }
            set
            {
                _dataInicial = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataInicial").IncField = true;
            }
        }
        public DateTime DataFinal
        {
            get
            {
                return _dataFinal;
            }
            set
            {
                _dataFinal = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataFinal").IncField = true;
            }
        }
        public EN_IdfTipoPoliticaComercial IdfTpPoliticaComercial
        {
            get
            {
                // Any stored text that is not an integer makes int.Parse throw here; a numeric
                // value is cast to the enum even if no member has that number.
                return (EN_IdfTipoPoliticaComercial)int.Parse(_idfTpPoliticaComercial);
            }
            set
            {
                _idfTpPoliticaComercial = ((int)value).ToString();
                MappingTable.Fields.Find(p => p.Atributo == "_idfTpPoliticaComercial").IncField = true;
            }
        }
        public Boolean IdfMultiplicidade
        {
            get
            {
                // Only the exact string "1" reads as true; "0", an empty string or any other value
                // reads as false.
                return _idfMultiplicidade == "1";
            }
            set
            {
                _idfMultiplicidade = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfMultiplicidade").IncField = true;
            }
        }
        public decimal PercMaxNRest
        {
            get
            {
                return _percMaxNRest;
            }
            set
            {
                _percMaxNRest = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percMaxNRest").IncField = true;
            }
        }
        public Boolean IdfTodosClientes
        {
            get
            {
                return _idfTodosClientes == "1";
            }
            set
            {
                _idfTodosClientes = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfTodosClientes").IncField = true;
            }
        }
        public Boolean IdfTodasCondPgto
        {
            get
            {
                return _idfTodasCondPgto == "1";
            }
            set
            {
                _idfTodasCondPgto = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfTodasCondPgto").IncField = true;
            }
        }
        public Boolean IdfTodasPastas
        {
            get
            {
                return _idfTodasPastas == "1";
            }
            set
            {
                _idfTodasPastas = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfTodasPastas").IncField = true;
            }
        }
        public List<MD_Produto> ProdutosPolitica
        {
            get
            {
                // The first read runs SelecionaProdutosPolitica against the current _codigo, and
                // every later read returns the same cached list object.
                if (_produtosPolitica == null)
                {
                    _produtosPolitica = SelecionaProdutosPolitica();
                }
                return _produtosPolitica;
            }
        }
        public List<string> GruposPolitica
        {
            get
            {
                if (_gruposPolitica == null)
                {
                    _gruposPolitica = SelecionaGruposPolitica();
                }
                return _gruposPolitica;
            }
        }
        public List<string> FornecedoresPolitica
        {
            get
            {
                if (_fornecedoresPolitica == null)
                {
                    _fornecedoresPolitica = SelecionaFornecedoresPolitica();
                }
                return _fornecedoresPolitica;
            }
        }
        public List<MD_Familia> FamiliasPolitica
        {
            get
            {
                if (_familiasPolitica == null)
                {
                    _familiasPolitica = SelecionaFamiliasPolitica();
                }
                return _familiasPolitica;
            }
        }

        /// <summary>
        /// Registers each database column against its backing-field name, which is the same name
        /// the property setters pass to Fields.Find.
        /// </summary>
        public MD_PoliticaComercial() : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOPOCOMERCIAL");
            MappingTable.AddField("CDPOCO", "_codigo", true, true);
            MappingTable.AddField("DSPOCO", "_descricaoRes", false, false);
            MappingTable.AddField("DSPCDT", "_descricaoDet", false, false);
            MappingTable.AddField("DTINI", "_dataInicial", false, true);
            MappingTable.AddField("DTFIM", "_dataFinal", false, true);
            MappingTable.AddField("IDTPPC", "_idfTpPoliticaComercial", false, true);
            MappingTable.AddField("IDMULT", "_idfMultiplicidade", false, true);
            MappingTable.AddField("PCMXRS", "_percMaxNRest", false, true);
            MappingTable.AddField("IDTDCL", "_idfTodosClientes", false, true);
            MappingTable.AddField("IDTDCO", "_idfTodasCondPgto", false, true);
            MappingTable.AddField("IDTDPS", "_idfTodasPastas", false, true);
        }
        /// <summary>
        /// Codigo is assigned before Load, so _codigo already holds the requested code when Load
        /// runs.
        /// </summary>
        public MD_PoliticaComercial(string codigo) : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        /// <summary>
        /// Returns an empty string for null and doubles every single quote for anything else, so a
        /// value such as a'b becomes a''b inside the quoted SQL literals built below.
        /// </summary>
        private static string EscapaSql(object valor)
        {
            return valor == null ? "" : valor.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Returns the policies whose date range contains today and that apply to the given client
        /// and payment condition, either by an explicit link or by an "all" flag. The supervisor
        /// folder filter and the product filter are added when they apply.
        /// </summary>
        public static Ldx_DbDataTable ListaPoliticasComerciais(string codEqp, string codCliente, string codCondPgto, MD_Produto produto)
        {
            // Stays empty when no product is given, so the same concatenation below adds nothing
            // to each branch.
            string filtraProduto = "";  


            // A product counts only when it is non-null and not IsEmpty; otherwise the policies
            // are not filtered by product.
            if (produto != null && !produto.IsEmpty)
            {
                // Keeps only policies with an element that matches the product one of four ways:
                // IDTIPO '0' by product and derivation, '1' by the product's group, '2' by its
                // supplier, and '3' by supplier plus family. UNION merges the matching policy
                // codes.
                filtraProduto = " AND POCOMERCIAL.CDPOCO IN (  SELECT ELEM.CDPOCO " +
                                        "  FROM TMVOPOCOMERCIALELEM ELEM INNER JOIN TMVOPROD PROD ON (ELEM.CDTPEL = PROD.CDPROD AND " +
                                        "                                                             ELEM.CDDRV  = PROD.CDDRV AND " +
                                        "                                                             PROD.CDPROD = '" + EscapaSql(produto.Codigo) + "' AND PROD.CDDRV = '" + EscapaSql(produto.CodDerivacao) + "' )" +
                                        " WHERE ELEM.IDTIPO = '0' " +
                                        "  UNION " +
                                         "  SELECT ELEM.CDPOCO " +
                                                    "  FROM TMVOPOCOMERCIALELEM ELEM INNER JOIN TMVOPROD PROD ON (ELEM.CDTPEL = PROD.CDGRPR AND " +
                                                    "                                                             PROD.CDPROD = '" + EscapaSql(produto.Codigo) + "' AND PROD.CDDRV = '" + EscapaSql(produto.CodDerivacao) + "' )" +
                                                    " WHERE ELEM.IDTIPO = '1' " +
                                        "  UNION " +
                                        "  SELECT ELEM.CDPOCO " +
                                        "  FROM TMVOPOCOMERCIALELEM ELEM INNER JOIN TMVOPROD PROD ON (ELEM.CDTPEL = PROD.CDFORN AND " +
                                        "                                                             PROD.CDPROD = '" + EscapaSql(produto.Codigo) + "' AND PROD.CDDRV = '" + EscapaSql(produto.CodDerivacao) + "' )" +
                                        " WHERE ELEM.IDTIPO = '2' " +
                                        "  UNION " +
                                                    " SELECT ELEM.CDPOCO " +
                                                    "  FROM TMVOPOCOMERCIALELEM ELEM INNER JOIN TMVOPROD PROD ON (ELEM.CDTPEL = PROD.CDFORN AND " +
                                                    "                                                             ELEM.CDFAM  = PROD.CDFAM AND " +
                                                    "                                                             PROD.CDPROD = '" + EscapaSql(produto.Codigo) + "' AND PROD.CDDRV = '" + EscapaSql(produto.CodDerivacao) + "' )" +
                                                    " WHERE ELEM.IDTIPO = '3' )";
            }

            // Four UNION branches cover each combination of IDTDCL and IDTDCO. With both '0', the
            // branch needs a client link row and a condition link row; with both '1', it needs
            // neither. Each branch repeats the date, folder and product filters, because a WHERE
            // only applies to its own SELECT. The folder filter is added only when the global
            // IdfFiltraProdutoPasta flag and the team's IdfSupervisor flag are both true. It then
            // keeps policies with IDTDPS '1', or policies sharing a folder with team codEqp. The
            // final ORDER BY sorts the whole union by DSPOCO, and UNION also drops identical rows.
            string sql = " SELECT       POCOMERCIAL.CDPOCO  AS CDPOCO, " +
                         "       POCOMERCIAL.DSPOCO AS DSPOCO, " +
                         "       POCOMERCIAL.DSPCDT AS DSPCDT, " +   
                              Persistencia.Conexao.Connection.DateTimeUnixToDateTime("POCOMERCIAL.DTINI") + " AS DTINI, " +
                              Persistencia.Conexao.Connection.DateTimeUnixToDateTime("POCOMERCIAL.DTFIM") + " AS DTFIM, " +                 
                         "       CASE WHEN IDTPPC = '0' THEN 'Normal' " +
                         "            WHEN IDTPPC = '1' THEN 'Brinde' " +
                         "            WHEN IDTPPC = '2' THEN 'Restritiva' " +
                         "        ELSE 'SEM POLITICA' END AS IDTPPC " +
                         "  FROM TMVOPOCOMERCIAL POCOMERCIAL INNER JOIN TMVOPOCOMERCIALCLI POCOMERCIALCLI ON " +
                         "                (POCOMERCIAL.CDPOCO = POCOMERCIALCLI.CDPOCO) " +
                         " WHERE POCOMERCIAL.IDTDCL = '0'  AND " +
                         "       POCOMERCIALCLI.CDCL = '" + EscapaSql(codCliente) + "' AND " +
                         "       POCOMERCIAL.IDTDCO = '1'  AND " +
                         "        POCOMERCIAL.DTINI <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) + " AND " +
                         "        POCOMERCIAL.DTFIM >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
                           (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ?
                                " AND ( POCOMERCIAL.IDTDPS = '1' OR " +
                                "        (POCOMERCIAL.IDTDPS = '0' " +
                                "           AND EXISTS ( SELECT 1 " +
                                "                        FROM TMVOPOCOMERCIALPASTA POCOMERCIALPASTA, TMVOEQPPASTA EQPPASTA " +
                                "                        WHERE POCOMERCIALPASTA.CDPST = EQPPASTA.CDPST AND " +
                                "                        POCOMERCIAL.CDPOCO = POCOMERCIALPASTA.CDPOCO AND " +
                                "                        EQPPASTA.CDEQP = '" + EscapaSql(codEqp) + "'))) " : " ") + filtraProduto +
                         " UNION " +
                         "  SELECT       POCOMERCIAL.CDPOCO  AS CDPOCO, " +
                         "       POCOMERCIAL.DSPOCO AS DSPOCO, " +
                         "       POCOMERCIAL.DSPCDT AS DSPCDT, " +
                              Persistencia.Conexao.Connection.DateTimeUnixToDateTime("POCOMERCIAL.DTINI") + " AS DTINI, " +
                              Persistencia.Conexao.Connection.DateTimeUnixToDateTime("POCOMERCIAL.DTFIM") + " AS DTFIM, " +
                         "       CASE WHEN IDTPPC = '0' THEN 'Normal' " +
                         "            WHEN IDTPPC = '1' THEN 'Brinde' " +
                         "            WHEN IDTPPC = '2' THEN 'Restritiva' " +
                         "        ELSE 'SEM POLITICA' END AS IDTPPC " +
                         "  FROM TMVOPOCOMERCIAL POCOMERCIAL INNER JOIN TMVOPOCOMERCIALCLI POCOMERCIALCLI ON " +
                         "                (POCOMERCIAL.CDPOCO = POCOMERCIALCLI.CDPOCO) INNER JOIN " +
                         "                TMVOPOCOMERCIALCOND POCOMERCIALCOND ON " +
                         "                (POCOMERCIAL.CDPOCO = POCOMERCIALCOND.CDPOCO) " +
                         "WHERE POCOMERCIAL.IDTDCL = '0'  AND " +
                         "       POCOMERCIALCLI.CDCL = '" + EscapaSql(codCliente) + "' AND " +
                         "       POCOMERCIAL.IDTDCO = '0'  AND " +
                         "       POCOMERCIALCOND.CDCNPG  = '" + EscapaSql(codCondPgto) + "' AND " +
                         "       POCOMERCIAL.DTINI <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) + " AND " +
                         "        POCOMERCIAL.DTFIM >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
                             (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ?
                                    " AND ( POCOMERCIAL.IDTDPS = '1' OR " +
                                    "        (POCOMERCIAL.IDTDPS = '0' " +
                                    "           AND EXISTS ( SELECT 1 " +
                                    "                        FROM TMVOPOCOMERCIALPASTA POCOMERCIALPASTA, TMVOEQPPASTA EQPPASTA " +
                                    "                        WHERE POCOMERCIALPASTA.CDPST = EQPPASTA.CDPST AND " +
                                    "                        POCOMERCIAL.CDPOCO = POCOMERCIALPASTA.CDPOCO AND " +
                                    "                        EQPPASTA.CDEQP = '" + EscapaSql(codEqp) + "'))) " : " ") + filtraProduto +
                         " UNION " +
                         "  SELECT       POCOMERCIAL.CDPOCO  AS CDPOCO, " +
                         "       POCOMERCIAL.DSPOCO AS DSPOCO, " +
                         "       POCOMERCIAL.DSPCDT AS DSPCDT, " +
                              Persistencia.Conexao.Connection.DateTimeUnixToDateTime("POCOMERCIAL.DTINI") + " AS DTINI, " +
                              Persistencia.Conexao.Connection.DateTimeUnixToDateTime("POCOMERCIAL.DTFIM") + " AS DTFIM, " +
                         "       CASE WHEN IDTPPC = '0' THEN 'Normal' " +
                         "            WHEN IDTPPC = '1' THEN 'Brinde' " +
                         "            WHEN IDTPPC = '2' THEN 'Restritiva' " +
                         "        ELSE 'SEM POLITICA' END AS IDTPPC " +
                         "  FROM TMVOPOCOMERCIAL POCOMERCIAL " +
                         " WHERE POCOMERCIAL.IDTDCL = '1'  AND " +
                         "        POCOMERCIAL.IDTDCO = '1'  AND " +
                         "        POCOMERCIAL.DTINI <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) + " AND " +
                         "        POCOMERCIAL.DTFIM >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
                               (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ?
                                  " AND ( POCOMERCIAL.IDTDPS = '1' OR " +
                                  "        (POCOMERCIAL.IDTDPS = '0' " +
                                  "           AND EXISTS ( SELECT 1 " +
                                  "                        FROM TMVOPOCOMERCIALPASTA POCOMERCIALPASTA, TMVOEQPPASTA EQPPASTA " +
                                  "                        WHERE POCOMERCIALPASTA.CDPST = EQPPASTA.CDPST AND " +
                                  "                        POCOMERCIAL.CDPOCO = POCOMERCIALPASTA.CDPOCO AND " +
                                  "                        EQPPASTA.CDEQP = '" + EscapaSql(codEqp) + "'))) " : " ") + filtraProduto +
                         " UNION " +
                         "  SELECT       POCOMERCIAL.CDPOCO  AS CDPOCO, " +
                         "       POCOMERCIAL.DSPOCO AS DSPOCO, " +
                         "       POCOMERCIAL.DSPCDT AS DSPCDT, " +
                              Persistencia.Conexao.Connection.DateTimeUnixToDateTime("POCOMERCIAL.DTINI") + " AS DTINI, " +
                              Persistencia.Conexao.Connection.DateTimeUnixToDateTime("POCOMERCIAL.DTFIM") + " AS DTFIM, " +
                         "       CASE WHEN IDTPPC = '0' THEN 'Normal' " +
                         "            WHEN IDTPPC = '1' THEN 'Brinde' " +
                         "            WHEN IDTPPC = '2' THEN 'Restritiva' " +
                         "        ELSE 'SEM POLITICA' END AS IDTPPC " +
                         "  FROM TMVOPOCOMERCIAL POCOMERCIAL INNER JOIN TMVOPOCOMERCIALCOND POCOMERCIALCOND ON " +
                         "                (POCOMERCIAL.CDPOCO = POCOMERCIALCOND.CDPOCO) " +
                         " WHERE POCOMERCIAL.IDTDCO = '0'  AND " +
                         "       POCOMERCIALCOND.CDCNPG  = '" + EscapaSql(codCondPgto) + "' AND " +
                         "       POCOMERCIAL.IDTDCL = '1'  AND " +
                         "        POCOMERCIAL.DTINI <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) + " AND " +
                         "        POCOMERCIAL.DTFIM >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today) +
                               (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ?
                                  " AND ( POCOMERCIAL.IDTDPS = '1' OR " +
                                  "        (POCOMERCIAL.IDTDPS = '0' " +
                                  "           AND EXISTS ( SELECT 1 " +
                                  "                        FROM TMVOPOCOMERCIALPASTA POCOMERCIALPASTA, TMVOEQPPASTA EQPPASTA " +
                                  "                        WHERE POCOMERCIALPASTA.CDPST = EQPPASTA.CDPST AND " +
                                  "                        POCOMERCIAL.CDPOCO = POCOMERCIALPASTA.CDPOCO AND " +
                                  "                        EQPPASTA.CDEQP = '" + EscapaSql(codEqp) + "'))) " : " ") + filtraProduto +
                         "  ORDER BY DSPOCO ";

            // Passes ConfiguraColunaDatasPolitica as the AfterFillData callback, so the DTINI and
            // DTFIM columns are set up by that method.
            Ldx_DbDataTable DtPoliticas = Persistencia.Conexao.Connection.SelectTable(sql, "TMVOPOCOMERCIAL", new Ldx_DbConnection.AfterFillData(ConfiguraColunaDatasPolitica));
            return DtPoliticas;
        }
        /// <summary>
        /// Calls AddCollumn for DTINI and DTFIM with the DateTime data type and DateTime.Now,
        /// matching the two converted date columns the query returns.
        /// </summary>
        private static void ConfiguraColunaDatasPolitica(Ldx_DbDataTable DT)
        {
            DT.AddCollumn("DTINI", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
            DT.AddCollumn("DTFIM", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Builds one MD_Produto from each element row of type '0', pairing CDTPEL as the product
        /// code with CDDRV as the derivation, ordered by CDTPEL.
        /// </summary>
        public List<MD_Produto> SelecionaProdutosPolitica()
        {
            List<MD_Produto> listaMDProduto = new List<MD_Produto>();

            string sql = " SELECT " +
                         "          CDTPEL, " +
                         "     CDDRV " +
                         "  FROM TMVOPOCOMERCIALELEM  " +
                         "  WHERE CDPOCO = '" + EscapaSql(this._codigo) + "' " +
                         "      AND IDTIPO = '0' ORDER BY CDTPEL ";

            Ldx_DbDataTable DTElmLocal = Persistencia.Conexao.Connection.SelectTable(sql);
            // The IsEmpty check must come first because the do-while reads the current row before
            // it calls Next; an empty result gives an empty list, not null.
            if (!DTElmLocal.IsEmpty)
            {
                do
                {
                    listaMDProduto.Add(new MD_Produto(DTElmLocal.FieldByName("CDTPEL").AsString, DTElmLocal.FieldByName("CDDRV").AsString));
                } while (DTElmLocal.Next());
            }

            // The table is disposed only after every row has been copied into new objects, so the
            // returned list does not depend on it.
            DTElmLocal.Dispose();

            return listaMDProduto;
        }
        /// <summary>
        /// Collects the CDTPEL codes of the type '1' elements as plain strings, using the same
        /// empty-check and do-while pattern as the product query.
        /// </summary>
        public List<string> SelecionaGruposPolitica()
        {
            List<string> listaMDGrupoProduto = new List<string>();

            string sql = " SELECT " +
                         "          CDTPEL " +
                         "  FROM TMVOPOCOMERCIALELEM  " +
                         "  WHERE CDPOCO = '" + EscapaSql(_codigo) + "' " +
                         "      AND IDTIPO = '1' ORDER BY CDTPEL ";

            Ldx_DbDataTable DTElmLocal = Persistencia.Conexao.Connection.SelectTable(sql);
            if (!DTElmLocal.IsEmpty)
            {
                do
                {
                    listaMDGrupoProduto.Add(DTElmLocal.FieldByName("CDTPEL").AsString);
                } while (DTElmLocal.Next());
            }

            DTElmLocal.Dispose();

            return listaMDGrupoProduto;
        }
        /// <summary>
        /// Collects the CDTPEL codes of the type '2' elements as plain strings; an empty result
        /// gives an empty list.
        /// </summary>
        public List<string> SelecionaFornecedoresPolitica()
        {
            List<string> listaMDFornecedor = new List<string>();

            string sql = " SELECT " +
                         "          CDTPEL " +
                         "  FROM TMVOPOCOMERCIALELEM  " +
                         "  WHERE CDPOCO = '" + EscapaSql(_codigo) + "' " +
                         "      AND IDTIPO = '2' ORDER BY CDTPEL ";

            Ldx_DbDataTable DTElmLocal = Persistencia.Conexao.Connection.SelectTable(sql);
            if (!DTElmLocal.IsEmpty)
            {
                do
                {
                    listaMDFornecedor.Add(DTElmLocal.FieldByName("CDTPEL").AsString);
                } while (DTElmLocal.Next());
            }

            DTElmLocal.Dispose();

            return listaMDFornecedor;
        }
        /// <summary>
        /// Reads the type '3' elements, where CDTPEL holds a supplier code and CDFAM a family code.
        /// </summary>
        public List<MD_Familia> SelecionaFamiliasPolitica()
        {
            List<MD_Familia> listaMDFamilia = new List<MD_Familia>();

            string sql = " SELECT " +
                         "          CDTPEL, " +
                         "     CDFAM " +
                         "  FROM TMVOPOCOMERCIALELEM  " +
                         "  WHERE CDPOCO = '" + EscapaSql(this._codigo) + "' " +
                         "      AND IDTIPO = '3' ORDER BY CDTPEL ";

            Ldx_DbDataTable DTElmLocal = Persistencia.Conexao.Connection.SelectTable(sql);
            if (!DTElmLocal.IsEmpty)
            {
                do
                {
                    // Each row becomes an MD_Familia built from a new MD_Fornecedor for the CDTPEL
                    // code plus the CDFAM value.
                    listaMDFamilia.Add(new MD_Familia(new MD_Fornecedor(DTElmLocal.FieldByName("CDTPEL").AsString), DTElmLocal.FieldByName("CDFAM").AsString));
                } while (DTElmLocal.Next());
            }

            DTElmLocal.Dispose();

            return listaMDFamilia;
        }

        /// <summary>
        /// Runs four UPDATE statements in a fixed order and then calls LoadSemChave on the global
        /// parameters.
        /// </summary>
        public static void ExecutaAtualizacaoDireitosParametros()
        {
            string sql = "";
            // Clears IDVIEW only for rows with module code 1039 and the current profile's code.
            sql = " UPDATE TMVSDIR " +
                  "         SET IDVIEW = NULL " +
                  "  WHERE CDMODL = '" + 1039 + "' " +
                  "        AND CDPRFL = '" + EscapaSql(MDN_GlobalVars.ParametrosPerfil.Perfil.Codigo) + "' ";

            Persistencia.Conexao.Connection.Execute(sql);

            // This UPDATE has no WHERE clause, so it sets IDDPQT to '0' on every row of
            // TMVSPARAMGL; the next two statements do the same for IDUNAL and for IDSLCP in
            // TMVSPARAM.
            sql = " UPDATE TMVSPARAMGL " +
                   "        SET IDDPQT = '0' ";

            Persistencia.Conexao.Connection.Execute(sql);

            sql = " UPDATE TMVSPARAMGL " +
                   "        SET IDUNAL = '0' ";

            Persistencia.Conexao.Connection.Execute(sql);

            sql = " UPDATE TMVSPARAM " +
                  "        SET IDSLCP = '0' ";

            Persistencia.Conexao.Connection.Execute(sql);

            // Runs last, after all four updates have executed.
            MDN_GlobalVars.ParametrosGlobais.LoadSemChave();
        }
        /// <summary>
        /// Returns every element of this policy, of any type, as MD_PoliticaComercialElemento
        /// objects that keep a reference to this instance.
        /// </summary>
        public List<MD_PoliticaComercialElemento> SelecionaElementosPolitica()
        {
            List<MD_PoliticaComercialElemento> listaElementosPolitica = new List<MD_PoliticaComercialElemento>();

            string sql = " SELECT " +
                         "          CDPOCO , " +
                         "     IDTIPO, " +
                         "     CDTPEL " +
                         "  FROM TMVOPOCOMERCIALELEM " +
                         " WHERE CDPOCO  = '" + EscapaSql(this._codigo) + "'" +
                         " ORDER BY CDPOCO  ";

            Ldx_DbDataTable DTElmLocal = Persistencia.Conexao.Connection.SelectTable(sql);
            if (!DTElmLocal.IsEmpty)
            {
                do
                {
                    // IDTIPO is read as an integer and cast to EN_IdfElementoPoliticaComercial, so
                    // the numbers stored in the column must match that enum's values.
                    listaElementosPolitica.Add(new MD_PoliticaComercialElemento(this, (EN_IdfElementoPoliticaComercial)DTElmLocal.FieldByName("IDTIPO").AsInteger,
                                                                                DTElmLocal.FieldByName("CDTPEL").AsString));

                }
                while (DTElmLocal.Next());
            }

            DTElmLocal.Dispose();

            return listaElementosPolitica;
        }
        
        /// <summary>
        /// Writes the discount into percentual and returns true when a matching row exists.
        /// Otherwise it returns false and leaves percentual as the caller passed it.
        /// </summary>
        public bool BuscaPercDescontoMaxPO(MD_Produto produto, ref decimal percentual)
        {
            bool retorno = false;

            // Gathers PCDSPR from elements flagged IDBDPR '1' that match the product by code and
            // derivation, group, supplier, or supplier and family. Sorted ascending, the smallest
            // value comes first. For example, matching rows of 10 and 5 give 5.
            string sql = " SELECT PCDSPR AS RESULT " +
                         "  FROM TMVOPOCOMERCIALELEM  " +
                         "  WHERE CDPOCO = '" + EscapaSql(this.Codigo) + "' " +
                         "        AND IDTIPO = '0' " +
                         "        AND CDTPEL = '" + EscapaSql(produto.Codigo) + "' " +
                         "        AND CDDRV = '" + EscapaSql(produto.CodDerivacao) + "' " +
                         "        AND IDBDPR = '1'  " +
                         "  UNION " +
                         "  SELECT PCDSPR AS RESULT " +
                         "  FROM TMVOPOCOMERCIALELEM  " +
                         "  WHERE CDPOCO = '" + EscapaSql(this.Codigo) + "' " +
                         "        AND IDTIPO = '1' " +
                         "        AND CDTPEL = '" + EscapaSql(produto.Grupo.Codigo) + "' " +
                         "        AND IDBDPR = '1'  " +
                         "  UNION " +
                         "  SELECT PCDSPR AS RESULT " +
                         "  FROM TMVOPOCOMERCIALELEM  " +
                         "  WHERE CDPOCO = '" + EscapaSql(this.Codigo) + "' " +
                         "        AND IDTIPO = '2' " +
                         "        AND CDTPEL = '" + EscapaSql(produto.Fornecedor.Codigo) + "' " +
                         "        AND IDBDPR = '1'  " +
                         "  UNION " +
                         "  SELECT PCDSPR AS RESULT " +
                         "  FROM TMVOPOCOMERCIALELEM  " +
                         "  WHERE CDPOCO = '" + EscapaSql(this.Codigo) + "' " +
                         "        AND IDTIPO = '3' " +
                         "        AND CDTPEL = '" + EscapaSql(produto.Fornecedor.Codigo) + "' " +
                         "        AND CDFAM  = '" + EscapaSql(produto.Familia.CodFamilia) + "' " +
                         "        AND IDBDPR = '1'  " +
                         "  ORDER BY RESULT ";

            // Only restrictive policies look at TMVOPOCOMERCIALRESTRICAO, keyed by product,
            // derivation and this policy's code.
            if (this.IdfTpPoliticaComercial == EN_IdfTipoPoliticaComercial.RESTRITIVA)
            {
                string sqlRestritivo =    " SELECT PCDSRT AS RESULT " +
                                          "  FROM TMVOPOCOMERCIALRESTRICAO " +
                                          "  WHERE CDPROD = '" + EscapaSql(produto.Codigo) + "' " +
                                          "    AND CDDRV  = '" + EscapaSql(produto.CodDerivacao) + "' " +
                                          "    AND CDPOCO = '" + EscapaSql(this._codigo) + "' ";

                // The restriction query replaces the element query only when Select returns true
                // for it; otherwise the element query above is used unchanged.
                if (Persistencia.Conexao.Connection.Select(sqlRestritivo))
                {
                    sql = sqlRestritivo;
                }
            }

            // Only the first row is read, so with the ascending order of the element query the
            // lowest matching percentage wins.
            Ldx_DbDataReader DrElmLocal = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!DrElmLocal.IsEmpty)
            {
                percentual = DrElmLocal.FieldByName("RESULT").AsDecimal;
                retorno = true;
            }

            // The reader is closed and disposed on both paths, after the value has been copied
            // into percentual.
            DrElmLocal.Close();
            DrElmLocal.Dispose();

            return retorno;
        } 
    }
}
