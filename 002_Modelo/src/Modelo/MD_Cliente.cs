/*
 * Loads, edits and saves one customer row of TMVOCLI and answers the customer rules asked for by
 * the order and visit screens. The constructor maps each column to a private field. Setters mark
 * their field so persistence writes it, and related-record properties build their model lazily,
 * rebuilding it when the stored code changes. Insert, Update and Delete keep IDIAE at 'I', 'A' or
 * 'E', which ExisteDescarga, Descarregar and RemoveALL read to export and then clear device
 * changes. Most queries bind values to :p0, :p1... through ComandoSql in the open transaction and
 * compare dates as Unix seconds from DataUnix.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Cliente (TMVOCLI). IDIAE marca se o registro foi incluído, alterado ou excluído no aparelho,
    /// o que decide o que Descarregar exporta e o que RemoveALL limpa.
    /// </summary>
    public class MD_Cliente : ModelBase
    {
        // Nomes dos campos do cadastro (CHCAMP de TMVSCTCADCAMPOS para a tabela TMVOCLI).
        public const string DEFINE_CDCL = "CDCL";
        /// <summary>
        /// These constants are plain column-name strings; they are not used by the mapping below,
        /// which spells the names out again.
        /// </summary>
        public const string DEFINE_DSRAZ = "DSRAZ";
        public const string DEFINE_DSFAN = "DSFAN";
        public const string DEFINE_IDPFPJ = "IDPFPJ";
        public const string DEFINE_DSCGCP = "DSCGCP";
        public const string DEFINE_DSIERG = "DSIERG";
        public const string DEFINE_DSORGA = "DSORGA";
        public const string DEFINE_CDATIV = "CDATIV";
        public const string DEFINE_CDPRAC = "CDPRAC";
        public const string DEFINE_DSMAIL = "DSMAIL";
        public const string DEFINE_DSMAIN = "DSMAIN";
        public const string DEFINE_DSMAIF = "DSMAIF";
        public const string DEFINE_DSRESF = "DSRESF";
        public const string DEFINE_NUCGCR = "NUCGCR";
        public const string DEFINE_CDFRM = "CDFRM";
        public const string DEFINE_IDFRET = "IDFRET";
        public const string DEFINE_CDROT = "CDROT";
        public const string DEFINE_CDGRPR = "CDGRPR";
        public const string DEFINE_CDGRCL = "CDGRCL";
        public const string DEFINE_DSENDP = "DSENDP";
        public const string DEFINE_DSCIDP = "DSCIDP";
        public const string DEFINE_DSUFP = "DSUFP";
        public const string DEFINE_DSBAIP = "DSBAIP";
        public const string DEFINE_DSCEPP = "DSCEPP";
        public const string DEFINE_DSTLPR = "DSTLPR";
        public const string DEFINE_DSFAXP = "DSFAXP";
        public const string DEFINE_NUCEL = "NUCEL";
        public const string DEFINE_IDENDP = "IDENDP";
        public const string DEFINE_DSENDC = "DSENDC";
        public const string DEFINE_DSCIDC = "DSCIDC";
        public const string DEFINE_DSUFC = "DSUFC";
        public const string DEFINE_DSBAIC = "DSBAIC";
        public const string DEFINE_DSCEPC = "DSCEPC";
        public const string DEFINE_DSTLCB = "DSTLCB";
        public const string DEFINE_DSFAXC = "DSFAXC";
        public const string DEFINE_DSNCTT = "DSNCTT";
        public const string DEFINE_DSACTT = "DSACTT";
        public const string DEFINE_DSCRCT = "DSCRCT";
        public const string DEFINE_DSTCTT = "DSTCTT";
        public const string DEFINE_DSRML = "DSRML";
        public const string DEFINE_IDBLQ = "IDBLQ";
        public const string DEFINE_DSMTBL = "DSMTBL";
        public const string DEFINE_DSOBS = "DSOBS";
        public const string DEFINE_VLLAT = "VLLAT";
        public const string DEFINE_VLLONG = "VLLONG";

        /// <summary>
        /// "-1" is the code a customer built with the parameterless constructor carries until
        /// Codigo is set or a code is passed to the other constructor.
        /// </summary>
        private string _codigo = "-1";
        private string _razaoSocial = "";
        private string _nomeFantasia = "";
        private string _idfTipoPessoa = "";
        private string _numCGCCPF = "";
        private string _numIE = "";
        private string _desOrgaoExpedidorRG = "";
        private string _codRamoAtividade = "";
        private string _codPraca = "";
        private string _email = "";
        private string _emailNotaFiscalEletronica = "";
        private string _emailFinanceiro = "";
        private string _respFinanceiro = "";
        private string _numCGCCPFRespFinanceiro = "";
        private string _codFormaPagamento = "";
        private string _idfTipoFreteCli = "";
        private string _codRoteiro = "";
        private string _codigoGrupoProduto = "";
        private string _codGrupo = "";
        private string _desEnderecoPrincipal = "";
        private string _codCidadePrincipal = "";
        private string _desCidadePrincipal = "";
        private string _ufPrincipal = "";
        private string _codBairroPrincipal = "";
        private string _desBairroPrincipal = "";
        private string _cepPrincipal = "";
        private string _telefonePrincipal = "";
        private string _faxPrincipal = "";
        private string _celularPrincipal = "";
        /// <summary>
        /// The bool, decimal and int fields are mapped like the strings; the conversion from the
        /// stored column values is left to the persistence base class.
        /// </summary>
        private bool _idfEndPadrao;
        private string _desEnderecoCobranca = "";
        private string _codCidadeCobranca = "";
        private string _desCidadeCobranca = "";
        private string _ufCobranca = "";
        private string _codBairroCobranca = "";
        private string _desBairroCobranca = "";
        private string _cepCobranca = "";
        private string _telefoneCobranca = "";
        private string _faxCobranca = "";
        private string _nomeContatoPrincipal = "";
        private string _contatoApelido = "";
        private string _contatoCargo = "";
        private string _contatoTelefone = "";
        private string _contatoRamal = "";
        private bool _idfBloqueado;
        private string _codMotivoBloqueio = "";
        private string _desMotivoBloqueio = "";
        private string _observacao = "";
        private string _observacaoObrigatoria = "";
        private decimal _latitude;
        private decimal _longitude;
        private string _codCondicaoPagamento = "";
        private string _codCondicaoComercial = "";
        private string _codTabelaPreco = "";
        private string _codRegiao = "";
        private string _codRegiaoFrete = "";
        private string _codCanalVendas = "";
        private string _codGrupoTributst = "";
        private string _idfDesconto = "";
        private bool _idfAplicDespAcessoria;
        private bool _idfCalculaST;
        private string _idfTipoRegimeST = "";
        private string _idfTitulosVencidos = "";
        private string _idfLimiteCreditoEstourado = "";
        private decimal _vlrCredito;
        private int _numDiasInadimplencia;
        private bool _idfClienteVIP;
        private decimal _percDescontoVIP;
        private string _codigoCliProspeccao = "";
        private string _codigoUnico = "";
        private bool _idfInclusaoCadFinalizada;
        /// <summary>
        /// "" means no pending device change. Insert, Update and Delete move it to 'I', 'A' or 'E',
        /// and RemoveALL returns 'A' rows to "".
        /// </summary>
        private string _idfIAE = "";

        /// <summary>
        /// Cached related models. Each getter below rebuilds its model when the cached object's
        /// code no longer matches the stored code field.
        /// </summary>
        private MD_Praca _praca;
        private MD_CadRamoAtividade _ramoAtividade;
        private MD_CondicaoComercial _condicaoComercial;
        private MD_CondicaoPagamento _condicaoPagamento;
        private MD_FormaPagamento _formaPagamento;
        private MD_Roteiro _roteiro;
        private MD_CadMotivoBloqueio _motivoBloqueio;
        private MD_FreteRegiao _regiaoFrete;
        private MD_Cidade _cidadePrincipal;
        private MD_Cidade _cidadeCobranca;
        private MD_Bairro _bairroPrincipal;
        private MD_Bairro _bairroCobranca;

        /// <summary>
        /// The attribute strings given to AddField are the same ones MarcaCampo and the setters
        /// look up, so renaming a field means changing both places.
        /// </summary>
        public MD_Cliente() : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOCLI");
            // CDCL is the only column added with both flags true; the constructor that takes a
            // code sets it before Load.
            MappingTable.AddField("CDCL", "_codigo", true, true);
            MappingTable.AddField("DSRAZ", "_razaoSocial", false, false);
            MappingTable.AddField("DSFAN", "_nomeFantasia", false, false);
            MappingTable.AddField("IDPFPJ", "_idfTipoPessoa", false, false);
            MappingTable.AddField("DSCGCP", "_numCGCCPF", false, false);
            MappingTable.AddField("DSIERG", "_numIE", false, false);
            MappingTable.AddField("DSORGA", "_desOrgaoExpedidorRG", false, false);
            MappingTable.AddField("CDATIV", "_codRamoAtividade", false, false);
            MappingTable.AddField("CDPRAC", "_codPraca", false, false);
            MappingTable.AddField("DSMAIL", "_email", false, false);
            MappingTable.AddField("DSMAIN", "_emailNotaFiscalEletronica", false, false);
            MappingTable.AddField("DSMAIF", "_emailFinanceiro", false, false);
            MappingTable.AddField("DSRESF", "_respFinanceiro", false, false);
            MappingTable.AddField("NUCGCR", "_numCGCCPFRespFinanceiro", false, false);
            MappingTable.AddField("CDFRM", "_codFormaPagamento", false, false);
            MappingTable.AddField("IDFRET", "_idfTipoFreteCli", false, false);
            MappingTable.AddField("CDROT", "_codRoteiro", false, false);
            MappingTable.AddField("CDGRPR", "_codigoGrupoProduto", false, false);
            MappingTable.AddField("CDGRCL", "_codGrupo", false, false);
            MappingTable.AddField("DSENDP", "_desEnderecoPrincipal", false, false);
            MappingTable.AddField("CDCIDP", "_codCidadePrincipal", false, false);
            MappingTable.AddField("DSCIDP", "_desCidadePrincipal", false, false);
            MappingTable.AddField("DSUFP", "_ufPrincipal", false, false);
            MappingTable.AddField("CDBAIP", "_codBairroPrincipal", false, false);
            MappingTable.AddField("DSBAIP", "_desBairroPrincipal", false, false);
            MappingTable.AddField("DSCEPP", "_cepPrincipal", false, false);
            MappingTable.AddField("DSTLPR", "_telefonePrincipal", false, false);
            MappingTable.AddField("DSFAXP", "_faxPrincipal", false, false);
            MappingTable.AddField("NUCEL", "_celularPrincipal", false, false);
            MappingTable.AddField("IDENDP", "_idfEndPadrao", false, false);
            MappingTable.AddField("DSENDC", "_desEnderecoCobranca", false, false);
            MappingTable.AddField("CDCIDC", "_codCidadeCobranca", false, false);
            MappingTable.AddField("DSCIDC", "_desCidadeCobranca", false, false);
            MappingTable.AddField("DSUFC", "_ufCobranca", false, false);
            MappingTable.AddField("CDBAIC", "_codBairroCobranca", false, false);
            MappingTable.AddField("DSBAIC", "_desBairroCobranca", false, false);
            MappingTable.AddField("DSCEPC", "_cepCobranca", false, false);
            MappingTable.AddField("DSTLCB", "_telefoneCobranca", false, false);
            MappingTable.AddField("DSFAXC", "_faxCobranca", false, false);
            MappingTable.AddField("DSNCTT", "_nomeContatoPrincipal", false, false);
            MappingTable.AddField("DSACTT", "_contatoApelido", false, false);
            MappingTable.AddField("DSCRCT", "_contatoCargo", false, false);
            MappingTable.AddField("DSTCTT", "_contatoTelefone", false, false);
            MappingTable.AddField("DSRML", "_contatoRamal", false, false);
            MappingTable.AddField("IDBLQ", "_idfBloqueado", false, false);
            MappingTable.AddField("CDBLOQ", "_codMotivoBloqueio", false, false);
            MappingTable.AddField("DSMTBL", "_desMotivoBloqueio", false, false);
            MappingTable.AddField("DSOBS", "_observacao", false, false);
            MappingTable.AddField("DSOBSO", "_observacaoObrigatoria", false, false);
            MappingTable.AddField("VLLAT", "_latitude", false, false);
            MappingTable.AddField("VLLONG", "_longitude", false, false);
            MappingTable.AddField("CDCNPG", "_codCondicaoPagamento", false, false);
            MappingTable.AddField("CDCNCO", "_codCondicaoComercial", false, false);
            MappingTable.AddField("CDTAB", "_codTabelaPreco", false, false);
            MappingTable.AddField("CDREG", "_codRegiao", false, false);
            MappingTable.AddField("CDRGFR", "_codRegiaoFrete", false, false);
            MappingTable.AddField("CDCANV", "_codCanalVendas", false, false);
            MappingTable.AddField("CDGRST", "_codGrupoTributst", false, false);
            MappingTable.AddField("IDTPCL", "_idfDesconto", false, false);
            MappingTable.AddField("IDAPDA", "_idfAplicDespAcessoria", false, false);
            MappingTable.AddField("IDCAST", "_idfCalculaST", false, false);
            MappingTable.AddField("IDTRST", "_idfTipoRegimeST", false, false);
            MappingTable.AddField("IDTITV", "_idfTitulosVencidos", false, false);
            MappingTable.AddField("IDLCES", "_idfLimiteCreditoEstourado", false, false);
            MappingTable.AddField("VLCRED", "_vlrCredito", false, false);
            MappingTable.AddField("NUDINA", "_numDiasInadimplencia", false, false);
            MappingTable.AddField("IDVIP", "_idfClienteVIP", false, false);
            MappingTable.AddField("PCDVIP", "_percDescontoVIP", false, false);
            MappingTable.AddField("CDCLPR", "_codigoCliProspeccao", false, false);
            MappingTable.AddField("DSCDUN", "_codigoUnico", false, false);
            MappingTable.AddField("IDCADF", "_idfInclusaoCadFinalizada", false, false);
            MappingTable.AddField("IDIAE", "_idfIAE", false, false);
        }

        /// <summary>
        /// Define a chave antes do Load, que lê o registro pelos campos chave.
        /// </summary>
        public MD_Cliente(string codigo) : this()
        {
            _codigo = codigo;
            // Load's result is not checked, so a code with no row is not reported here; the fields
            // keep their start values.
            Load();
        }

        // Marca o campo para que entre no UPDATE/INSERT da persistência.
        private void MarcaCampo(string atributo)
        {
            // The lookup is by the exact attribute text given in the constructor; a name that was
            // never mapped finds no field to mark.
            MappingTable.Fields.Find(p => p.Atributo == atributo).IncField = true;
        }

        #region Propriedades

        public string Codigo { get { return _codigo; } set { _codigo = value; MarcaCampo("_codigo"); } }
        public string RazaoSocial { get { return _razaoSocial; } set { _razaoSocial = value; MarcaCampo("_razaoSocial"); } }
        public string NomeFantasia { get { return _nomeFantasia; } set { _nomeFantasia = value; MarcaCampo("_nomeFantasia"); } }
        public string IdfTipoPessoa { get { return _idfTipoPessoa; } set { _idfTipoPessoa = value; MarcaCampo("_idfTipoPessoa"); } }
        public string NumCGCCPF { get { return _numCGCCPF; } set { _numCGCCPF = value; MarcaCampo("_numCGCCPF"); } }
        public string NumIE { get { return _numIE; } set { _numIE = value; MarcaCampo("_numIE"); } }
        public string DesOrgaoExpedidorRG { get { return _desOrgaoExpedidorRG; } set { _desOrgaoExpedidorRG = value; MarcaCampo("_desOrgaoExpedidorRG"); } }
        public string Email { get { return _email; } set { _email = value; MarcaCampo("_email"); } }
        public string EmailNotaFiscalEletronica { get { return _emailNotaFiscalEletronica; } set { _emailNotaFiscalEletronica = value; MarcaCampo("_emailNotaFiscalEletronica"); } }
        public string EmailFinanceiro { get { return _emailFinanceiro; } set { _emailFinanceiro = value; MarcaCampo("_emailFinanceiro"); } }
        public string RespFinanceiro { get { return _respFinanceiro; } set { _respFinanceiro = value; MarcaCampo("_respFinanceiro"); } }
        public string NumCGCCPFRespFinanceiro { get { return _numCGCCPFRespFinanceiro; } set { _numCGCCPFRespFinanceiro = value; MarcaCampo("_numCGCCPFRespFinanceiro"); } }
        public string IdfTipoFreteCli { get { return _idfTipoFreteCli; } set { _idfTipoFreteCli = value; MarcaCampo("_idfTipoFreteCli"); } }
        public string CodigoGrupoProduto { get { return _codigoGrupoProduto; } set { _codigoGrupoProduto = value; MarcaCampo("_codigoGrupoProduto"); } }
        public string CodGrupo { get { return _codGrupo; } set { _codGrupo = value; MarcaCampo("_codGrupo"); } }
        public string DesEnderecoPrincipal { get { return _desEnderecoPrincipal; } set { _desEnderecoPrincipal = value; MarcaCampo("_desEnderecoPrincipal"); } }
        /// <summary>
        /// CodCidadePrincipal has no setter. The code changes only through CidadePrincipal, which
        /// keeps code, UF and city name together; CodCidadeCobranca works the same way.
        /// </summary>
        public string CodCidadePrincipal { get { return _codCidadePrincipal; } }
        public string DesCidadePrincipal { get { return _desCidadePrincipal; } set { _desCidadePrincipal = value; MarcaCampo("_desCidadePrincipal"); } }
        public string UfPrincipal { get { return _ufPrincipal; } set { _ufPrincipal = value; MarcaCampo("_ufPrincipal"); } }
        public string DesBairroPrincipal { get { return _desBairroPrincipal; } set { _desBairroPrincipal = value; MarcaCampo("_desBairroPrincipal"); } }
        public string CepPrincipal { get { return _cepPrincipal; } set { _cepPrincipal = value; MarcaCampo("_cepPrincipal"); } }
        public string TelefonePrincipal { get { return _telefonePrincipal; } set { _telefonePrincipal = value; MarcaCampo("_telefonePrincipal"); } }
        public string FaxPrincipal { get { return _faxPrincipal; } set { _faxPrincipal = value; MarcaCampo("_faxPrincipal"); } }
        public string CelularPrincipal { get { return _celularPrincipal; } set { _celularPrincipal = value; MarcaCampo("_celularPrincipal"); } }
        /// <summary>
        /// Bool and decimal setters mark their field just as the string setters do.
        /// </summary>
        public bool IdfEndPadrao { get { return _idfEndPadrao; } set { _idfEndPadrao = value; MarcaCampo("_idfEndPadrao"); } }
        public string DesEnderecoCobranca { get { return _desEnderecoCobranca; } set { _desEnderecoCobranca = value; MarcaCampo("_desEnderecoCobranca"); } }
        public string CodCidadeCobranca { get { return _codCidadeCobranca; } }
        public string DesCidadeCobranca { get { return _desCidadeCobranca; } set { _desCidadeCobranca = value; MarcaCampo("_desCidadeCobranca"); } }
        public string UfCobranca { get { return _ufCobranca; } set { _ufCobranca = value; MarcaCampo("_ufCobranca"); } }
        public string DesBairroCobranca { get { return _desBairroCobranca; } set { _desBairroCobranca = value; MarcaCampo("_desBairroCobranca"); } }
        public string CepCobranca { get { return _cepCobranca; } set { _cepCobranca = value; MarcaCampo("_cepCobranca"); } }
        public string TelefoneCobranca { get { return _telefoneCobranca; } set { _telefoneCobranca = value; MarcaCampo("_telefoneCobranca"); } }
        public string FaxCobranca { get { return _faxCobranca; } set { _faxCobranca = value; MarcaCampo("_faxCobranca"); } }
        public string NomeContatoPrincipal { get { return _nomeContatoPrincipal; } set { _nomeContatoPrincipal = value; MarcaCampo("_nomeContatoPrincipal"); } }
        public string ContatoApelido { get { return _contatoApelido; } set { _contatoApelido = value; MarcaCampo("_contatoApelido"); } }
        public string ContatoCargo { get { return _contatoCargo; } set { _contatoCargo = value; MarcaCampo("_contatoCargo"); } }
        public string ContatoTelefone { get { return _contatoTelefone; } set { _contatoTelefone = value; MarcaCampo("_contatoTelefone"); } }
        public string ContatoRamal { get { return _contatoRamal; } set { _contatoRamal = value; MarcaCampo("_contatoRamal"); } }
        public bool IdfBloqueado { get { return _idfBloqueado; } set { _idfBloqueado = value; MarcaCampo("_idfBloqueado"); } }
        public string DesMotivoBloqueio { get { return _desMotivoBloqueio; } set { _desMotivoBloqueio = value; MarcaCampo("_desMotivoBloqueio"); } }
        public string Observacao { get { return _observacao; } set { _observacao = value; MarcaCampo("_observacao"); } }
        /// <summary>
        /// ObservacaoObrigatoria and the read-only properties after it have no setter, so this
        /// class never marks them for writing. IncluiRegiaoPadrao changes CDREG with its own SQL
        /// instead.
        /// </summary>
        public string ObservacaoObrigatoria { get { return _observacaoObrigatoria; } }
        public decimal Latitude { get { return _latitude; } set { _latitude = value; MarcaCampo("_latitude"); } }
        public decimal Longitude { get { return _longitude; } set { _longitude = value; MarcaCampo("_longitude"); } }
        public string CodTabelaPreco { get { return _codTabelaPreco; } }
        public string CodRegiao { get { return _codRegiao; } }
        public string CodCanalVendas { get { return _codCanalVendas; } }
        public string CodGrupoTributst { get { return _codGrupoTributst; } }
        public string IdfDesconto { get { return _idfDesconto; } }
        public bool IdfAplicDespAcessoria { get { return _idfAplicDespAcessoria; } }
        public bool IdfCalculaST { get { return _idfCalculaST; } set { _idfCalculaST = value; MarcaCampo("_idfCalculaST"); } }
        public string IdfTipoRegimeST { get { return _idfTipoRegimeST; } set { _idfTipoRegimeST = value; MarcaCampo("_idfTipoRegimeST"); } }
        public string IdfTitulosVencidos { get { return _idfTitulosVencidos; } }
        public string IdfLimiteCreditoEstourado { get { return _idfLimiteCreditoEstourado; } }
        public decimal VlrCredito { get { return _vlrCredito; } }
        public string CodigoCliProspeccao { get { return _codigoCliProspeccao; } set { _codigoCliProspeccao = value; MarcaCampo("_codigoCliProspeccao"); } }
        public string CodigoUnico { get { return _codigoUnico; } set { _codigoUnico = value; MarcaCampo("_codigoUnico"); } }
        public bool IdfInclusaoCadFinalizada { get { return _idfInclusaoCadFinalizada; } set { _idfInclusaoCadFinalizada = value; MarcaCampo("_idfInclusaoCadFinalizada"); } }
        /// <summary>
        /// Setting IdfIAE marks IDIAE; Insert, Update and Delete go through this setter so the flag
        /// is written with the row.
        /// </summary>
        public string IdfIAE { get { return _idfIAE; } set { _idfIAE = value; MarcaCampo("_idfIAE"); } }

        public MD_Praca Praca
        {
            get
            {
                // Example: with _codPraca "10" and a cached praça whose code is "7", a new
                // MD_Praca("10") replaces it; with a matching code the cached object is returned.
                if (_praca == null || _praca.Codigo != _codPraca)
                    _praca = new MD_Praca(_codPraca);
                return _praca;
            }
            // The setter copies the code from the object and marks _codPraca, which has no
            // property of its own.
            set { _praca = value; _codPraca = value.Codigo; MarcaCampo("_codPraca"); }
        }

        public MD_CadRamoAtividade RamoAtividade
        {
            get
            {
                if (_ramoAtividade == null || _ramoAtividade.Codigo != _codRamoAtividade)
                    _ramoAtividade = new MD_CadRamoAtividade(_codRamoAtividade);
                return _ramoAtividade;
            }
            set { _ramoAtividade = value; _codRamoAtividade = value.Codigo; MarcaCampo("_codRamoAtividade"); }
        }

        public MD_FormaPagamento FormaPagamento
        {
            get
            {
                if (_formaPagamento == null || _formaPagamento.Codigo != _codFormaPagamento)
                    _formaPagamento = new MD_FormaPagamento(_codFormaPagamento);
                return _formaPagamento;
            }
            set { _formaPagamento = value; _codFormaPagamento = value.Codigo; MarcaCampo("_codFormaPagamento"); }
        }

        public MD_Roteiro Roteiro
        {
            get
            {
                if (_roteiro == null || _roteiro.Codigo != _codRoteiro)
                    _roteiro = new MD_Roteiro(_codRoteiro);
                return _roteiro;
            }
            set { _roteiro = value; _codRoteiro = value.Codigo; MarcaCampo("_codRoteiro"); }
        }

        public MD_CadMotivoBloqueio MotivoBloqueio
        {
            get
            {
                if (_motivoBloqueio == null || _motivoBloqueio.Codigo != _codMotivoBloqueio)
                    _motivoBloqueio = new MD_CadMotivoBloqueio(_codMotivoBloqueio);
                return _motivoBloqueio;
            }
            set { _motivoBloqueio = value; _codMotivoBloqueio = value.Codigo; MarcaCampo("_codMotivoBloqueio"); }
        }

        /// <summary>
        /// Condição de pagamento, condição comercial and região de frete are read-only here; their
        /// codes come only from the loaded row.
        /// </summary>
        public MD_CondicaoPagamento CondicaoPagamento
        {
            get
            {
                if (_condicaoPagamento == null || _condicaoPagamento.Codigo != _codCondicaoPagamento)
                    _condicaoPagamento = new MD_CondicaoPagamento(_codCondicaoPagamento);
                return _condicaoPagamento;
            }
        }

        public MD_CondicaoComercial CondicaoComercial
        {
            get
            {
                if (_condicaoComercial == null || _condicaoComercial.Codigo != _codCondicaoComercial)
                    _condicaoComercial = new MD_CondicaoComercial(_codCondicaoComercial);
                return _condicaoComercial;
            }
        }

        public MD_FreteRegiao RegiaoFrete
        {
            get
            {
                if (_regiaoFrete == null || _regiaoFrete.Codigo != _codRegiaoFrete)
                    _regiaoFrete = new MD_FreteRegiao(_codRegiaoFrete);
                return _regiaoFrete;
            }
        }

        public MD_Cidade CidadePrincipal
        {
            get
            {
                // The city is rebuilt when either the code or the UF differs, since MD_Cidade is
                // built from both. Example: code "100" kept while the UF changes from "SP" to "MG"
                // builds a new city.
                if (_cidadePrincipal == null || _cidadePrincipal.Codigo != _codCidadePrincipal || _cidadePrincipal.UF != _ufPrincipal)
                    _cidadePrincipal = new MD_Cidade(_codCidadePrincipal, _ufPrincipal);
                return _cidadePrincipal;
            }
            set
            {
                // Cidade e estado vêm juntos do cadastro de cidades.
                _cidadePrincipal = value;
                // Code, UF and name are copied together and all three are marked, so the written
                // row never pairs a city code with a stale UF or name.
                _codCidadePrincipal = value.Codigo;
                _ufPrincipal = value.UF;
                _desCidadePrincipal = value.Descricao;
                MarcaCampo("_codCidadePrincipal");
                MarcaCampo("_ufPrincipal");
                MarcaCampo("_desCidadePrincipal");
            }
        }

        public MD_Cidade CidadeCobranca
        {
            get
            {
                if (_cidadeCobranca == null || _cidadeCobranca.Codigo != _codCidadeCobranca || _cidadeCobranca.UF != _ufCobranca)
                    _cidadeCobranca = new MD_Cidade(_codCidadeCobranca, _ufCobranca);
                return _cidadeCobranca;
            }
            set
            {
                _cidadeCobranca = value;
                _codCidadeCobranca = value.Codigo;
                _ufCobranca = value.UF;
                _desCidadeCobranca = value.Descricao;
                MarcaCampo("_codCidadeCobranca");
                MarcaCampo("_ufCobranca");
                MarcaCampo("_desCidadeCobranca");
            }
        }

        public MD_Bairro BairroPrincipal
        {
            get
            {
                // Only the bairro code is compared, so a change of city or UF alone keeps the
                // cached bairro object.
                if (_bairroPrincipal == null || _bairroPrincipal.Codigo != _codBairroPrincipal)
                    _bairroPrincipal = new MD_Bairro(_codBairroPrincipal, _codCidadePrincipal, _ufPrincipal);
                return _bairroPrincipal;
            }
            set
            {
                // The setter changes only the bairro code and name; the city and UF fields stay as
                // they are.
                _bairroPrincipal = value;
                _codBairroPrincipal = value.Codigo;
                _desBairroPrincipal = value.Descricao;
                MarcaCampo("_codBairroPrincipal");
                MarcaCampo("_desBairroPrincipal");
            }
        }

        public MD_Bairro BairroCobranca
        {
            get
            {
                if (_bairroCobranca == null || _bairroCobranca.Codigo != _codBairroCobranca)
                    _bairroCobranca = new MD_Bairro(_codBairroCobranca, _codCidadeCobranca, _ufCobranca);
                return _bairroCobranca;
            }
            set
            {
                _bairroCobranca = value;
                _codBairroCobranca = value.Codigo;
                _desBairroCobranca = value.Descricao;
                MarcaCampo("_codBairroCobranca");
                MarcaCampo("_desBairroCobranca");
            }
        }

        #endregion

        #region Persistência

        /// <summary>
        /// The flag is set through the property, so IDIAE is marked before base.Insert writes the
        /// row.
        /// </summary>
        public override int Insert()
        {
            IdfIAE = "I";
            return base.Insert();
        }

        /// <summary>
        /// Example: a row loaded with 'I' stays 'I'; a row with "", 'A' or 'E' becomes 'A' before
        /// base.Update writes it.
        /// </summary>
        public override int Update()
        {
            // Um cliente novo continua INCLUIDO até ser descarregado.
            if (_idfIAE != "I")
                IdfIAE = "A";
            return base.Update();
        }

        /// <summary>
        /// A customer that never left the device is removed at once with a parameterized DELETE;
        /// any other customer stays in TMVOCLI with 'E' until RemoveALL runs after the descarga.
        /// </summary>
        public override int Delete()
        {
            // Cliente criado no aparelho é apagado; os demais ficam marcados para a descarga.
            if (_idfIAE == "I")
                return ExecutaSql("DELETE FROM TMVOCLI WHERE CDCL = :p0", _codigo);

            IdfIAE = "E";
            // base.Update is called directly, not this.Update, because the override would turn the
            // 'E' just set into 'A'.
            return base.Update();
        }

        public string GeraNovoCodigo()
        {
            // Example: with the INC_TMVOCLI counter in TMVSGEN at 41, NextVal stores 42 and the
            // new code is "INC42".
            return "INC" + new MDN_Generator(EN_Generator.INC_TMVOCLI.ToString()).NextVal().ToString();
        }

        // Monta um comando com os valores passados como parâmetros :p0, :p1... (também usado por
        // outros modelos para SQL novo)
        private static DbCommand ComandoSql(string sql, object[] valores)
        {
            // Values bind by position: valores[i] becomes parameter "p" + i, matched by :pi in the
            // SQL. A null value is sent as DBNull. The command takes the connection's open
            // transaction, or none when no transaction is open.
            DbCommand cmd = Persistencia.Conexao.Connection.Connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = Persistencia.Conexao.Connection.Transaction as DbTransaction;
            for (int i = 0; i < valores.Length; i++)
            {
                DbParameter par = cmd.CreateParameter();
                par.ParameterName = "p" + i;
                par.Value = valores[i] ?? DBNull.Value;
                cmd.Parameters.Add(par);
            }
            return cmd;
        }

        internal static int ExecutaSql(string sql, params object[] valores)
        {
            // The command is disposed after it runs; the result is the number of rows affected.
            using (DbCommand cmd = ComandoSql(sql, valores))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The reader is fully loaded into a DataTable before both the reader and the command are
        /// disposed. Unlike Ldx_DbConnection.SelectTable, no ResetFieldsObject or First call is
        /// made here.
        /// </summary>
        internal static Ldx_DbDataTable SelecionaSql(string sql, params object[] valores)
        {
            using (DbCommand cmd = ComandoSql(sql, valores))
            using (DbDataReader leitor = cmd.ExecuteReader())
            {
                DataTable tabela = new DataTable();
                tabela.Load(leitor);
                return new Ldx_DbDataTable(tabela);
            }
        }

        /// <summary>
        /// ExecuteScalar gives null when there is no row and DBNull when the first column is null,
        /// such as a SUM over no rows. Both come back as null, so callers test a single case.
        /// </summary>
        internal static object ValorSql(string sql, params object[] valores)
        {
            using (DbCommand cmd = ComandoSql(sql, valores))
            {
                object valor = cmd.ExecuteScalar();
                return valor == DBNull.Value ? null : valor;
            }
        }

        public static bool ExisteDescarga()
        {
            // True when any row still carries a device change to export.
            return Persistencia.Conexao.Connection.Select("SELECT 1 FROM TMVOCLI WHERE IDIAE IN ('I', 'A', 'E') ");
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Exports exactly the rows ExisteDescarga looks for, so both filters must stay alike.
            return descarga.Export_Attach_Table("TMVOCLI", "WHERE IDIAE IN ('I', 'A', 'E') ", "LDXED");
        }

        /// <summary>
        /// Depois da descarga, os incluídos e excluídos saem (a carga os traz de volta) e os
        /// alterados voltam a ficar sem marca.
        /// </summary>
        public static bool RemoveALL()
        {
            // The UPDATE runs only when the DELETE did not return a negative count; deleting zero
            // rows still proceeds to it.
            if (Persistencia.Conexao.Connection.Execute(" DELETE FROM TMVOCLI WHERE IDIAE IN ('I', 'E') ") >= 0)
                return Persistencia.Conexao.Connection.Execute(" UPDATE TMVOCLI SET IDIAE = '' WHERE IDIAE = 'A' ") >= 0;
            return false;
        }

        #endregion

        #region Regras

        /// <summary>
        /// E-mails cadastrados para o estado do cliente, separados por ";".
        /// </summary>
        public static string EmailsDoEstado(string codCliente)
        {
            // Joins on the customer's main UF (DSUFP), so e-mails registered for the billing UF
            // are not included.
            Ldx_DbDataTable dt = SelecionaSql(" SELECT EML.DSMAIL AS DSMAIL FROM TMVOEMAILUF EML " +
                                              " INNER JOIN TMVOCLI CLI ON (CLI.DSUFP = EML.DSUF) " +
                                              " WHERE CLI.CDCL = :p0 ", codCliente);
            string emails = "";
            if (!dt.IsEmpty)
            {
                // The loop reads the current row before Next, so it depends on the table already
                // being on its first row when it is not empty.
                do
                {
                    if (dt.FieldByName("DSMAIL").AsString.Trim() != "")
                        emails += (emails != "" ? ";" : "") + dt.FieldByName("DSMAIL").AsString.Trim();
                } while (dt.Next());
            }
            dt.Dispose();
            return emails;
        }

        public bool Bloqueado()
        {
            // A customer counts as blocked when either the flag is on or a block reason code is
            // filled in, even with the flag off.
            return _idfBloqueado || _codMotivoBloqueio.Trim() != "";
        }

        public string DescricaoMotivoBloqueio()
        {
            return _desMotivoBloqueio;
        }

        /// <summary>
        /// Soma dos títulos em aberto do cliente (TMVOTIT).
        /// </summary>
        public decimal ValorTitulosAbertos()
        {
            // Sums every TMVOTIT row of the customer; CAST to FLOAT makes text values add up as
            // numbers. No titles gives DBNull, which returns 0.
            object valor = ValorSql(" SELECT SUM(CAST(VLTIT AS FLOAT)) FROM TMVOTIT WHERE CDCL = :p0 ", _codigo);
            return valor == null ? 0 : Convert.ToDecimal(valor);
        }

        /// <summary>
        /// Soma dos pedidos de venda fechados no aparelho e ainda não faturados.
        /// </summary>
        public decimal ValorPedidosVenda()
        {
            // The two statuses are sent as the text of their enum numbers, matching how IDSTS is
            // compared in TMVSCAB.
            object valor = ValorSql(" SELECT SUM(CAST(VLPED AS FLOAT)) FROM TMVSCAB WHERE CDCL = :p0 AND IDSTS IN (:p1, :p2) ",
                                    _codigo, ((int)ENN_StatusPedido.FECHADO).ToString(), ((int)ENN_StatusPedido.TRANSMITIDO).ToString());
            return valor == null ? 0 : Convert.ToDecimal(valor);
        }

        /// <summary>
        /// Saldo de crédito: o crédito menos os títulos em aberto e os pedidos; negativo quando
        /// o limite foi estourado.
        /// </summary>
        public decimal LimiteCredito()
        {
            // Example: credit 1000, open titles 300 and orders 800 give -100, an exceeded limit.
            return _vlrCredito - ValorTitulosAbertos() - ValorPedidosVenda();
        }

        /// <summary>
        /// Títulos vencidos há mais dias que a tolerância do cliente, que volta em tolerancia.
        /// </summary>
        public int QtdeTitulosVencidos(out int tolerancia)
        {
            tolerancia = _numDiasInadimplencia;
            // The cutoff is midnight today minus the tolerance, in Unix seconds, and the test is
            // strict. Example: with tolerance 5 on the 10th, a title due on the 4th counts while
            // one due on the 5th does not.
            object valor = ValorSql(" SELECT COUNT(*) FROM TMVOTIT WHERE CDCL = :p0 AND DTVENC < :p1 ",
                                    _codigo, DataUnix(DateTime.Now.Date.AddDays(-tolerancia)));
            return valor == null ? 0 : Convert.ToInt32(valor);
        }

        /// <summary>
        /// Se o cliente tem visita marcada no dia da semana da data (IDDIA = dia da semana + 1).
        /// </summary>
        public bool PossuiVisita(DateTime data)
        {
            // DayOfWeek is 0 for Sunday, so IDDIA runs from 1 (Sunday) to 7 (Saturday). Visits
            // marked 'E' are ignored.
            return ValorSql(" SELECT 1 FROM TMVOVIS WHERE CDCL = :p0 AND IDDIA = :p1 AND IDIAE <> 'E' ",
                            _codigo, ((int)data.DayOfWeek + 1).ToString()) != null;
        }

        /// <summary>
        /// Desconto VIP do cliente; com parâmetro de desconto VIP desligado não há desconto.
        /// </summary>
        public void CalculaDescontoVip(string codFilial, ref decimal percDescontoVIP, ref bool idfClienteVIP)
        {
            // Example: a VIP customer with 5% and the profile flag "1" gets true and 5; with the
            // flag "0" it gets false and 0 whatever the customer has.
            idfClienteVIP = _idfClienteVIP && MDN_GlobalVars.ParametrosPerfil.IdfAplicaDescVIP != "0";
            percDescontoVIP = idfClienteVIP ? _percDescontoVIP : 0;
        }

        #endregion

        #region Pedido

        /// <summary>
        /// Tabela de preços do cliente: a da empresa do produto (TMVOTABEMP), a do cliente na
        /// filial (TMVOFILICLIEQP), a do tipo de frete, a do cadastro do cliente e, para o cliente
        /// sem tabela, a padrão de cliente novo, quando o parâmetro global a inclui.
        /// </summary>
        public string CodigoTabelaPreco(string codFilial, string idfTipoFrete, string codEmpresa)
        {
            // An empty company code skips the company lookup, leaving valor null for the next
            // step.
            object valor = string.IsNullOrEmpty(codEmpresa) ? null :
                           ValorSql(" SELECT CDTAB FROM TMVOTABEMP WHERE CDCL = :p0 AND CDEMPR = :p1 AND IFNULL(CDTAB, '') <> '' ", _codigo, codEmpresa);
            // The filial table is tried only when the company gave nothing; empty CDTAB values are
            // filtered out in both queries.
            if (valor == null && !string.IsNullOrEmpty(codFilial))
                valor = ValorSql(" SELECT CDTAB FROM TMVOFILICLIEQP WHERE CDCL = :p0 AND CDFILI = :p1 AND IFNULL(CDTAB, '') <> '' ", _codigo, codFilial);
            // The freight table is consulted only when neither the company nor the filial gave a
            // table. Example: no company row and a filial row with CDTAB "T2" returns "T2" without
            // reaching the freight lookup.
            string codTabela = valor == null ? TabelaPrecoFrete(idfTipoFrete) : valor.ToString();
            // With every lookup empty, the customer's own table is used. Only when that is blank
            // too and the global parameter is on does the default table for new customers apply;
            // otherwise the result can stay "".
            if (codTabela == "")
                codTabela = _codTabelaPreco.Trim() == "" && MDN_GlobalVars.ParametrosGlobais.IdfIncluiTabPrecosPadraoCliNovo ? MDN_GlobalVars.ParametrosGlobais.CodigoTabPrecosPadraoCliNovo : _codTabelaPreco;
            return codTabela;
        }

        /// <summary>
        /// Tabela de preços do cliente para o tipo de frete do pedido ("0" CIF, "1" FOB); vazio quando não há.
        /// </summary>
        public string TabelaPrecoFrete(string idfTipoFrete)
        {
            // A null freight type is sent as "", which matches only rows stored with an empty
            // IDFRET.
            object valor = ValorSql(" SELECT CDTAB FROM TMVOTABFRETE WHERE CDCL = :p0 AND IDFRET = :p1 ", _codigo, idfTipoFrete ?? "");
            return valor == null ? "" : valor.ToString();
        }

        // Condições ativas; as ligadas à tabela de preços em TMVOCNDPGTOTAB, quando a tabela tem ligação.
        private const string SQL_CONDICOES = " SELECT CND.CDCNPG AS CDCNPG, CND.DSCNPG AS DSCNPG, CND.IDTPCN AS IDTPCN, (CND.CDCNPG || ' - ' || CND.DSCNPG) AS CDDSCNPG " +
                                             "   FROM TMVOCNDPGTO CND WHERE IFNULL(CND.IDATIV, '1') <> '0' " +
                                             "    AND (NOT EXISTS (SELECT 1 FROM TMVOCNDPGTOTAB WHERE CDTAB = :p0) " +
                                             "         OR CND.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTOTAB WHERE CDTAB = :p0)) ORDER BY CND.DSCNPG ";

        public Ldx_DbDataTable SelecionaCondicaoPagamento(string codFilial, string codVendedor, string codTabPreco)
        {
            // Both :p0 marks in SQL_CONDICOES read this one parameter. A null table becomes "", so
            // unless TMVOCNDPGTOTAB has rows with an empty CDTAB, every active condition is
            // listed. A null IDATIV counts as active.
            return SelecionaSql(SQL_CONDICOES, codTabPreco ?? "");
        }

        /// <summary>
        /// A mesma consulta, em texto, para a busca genérica (que só recebe o SELECT).
        /// </summary>
        public string SelecionaCondicaoPagamento_MontaSelect(string codFilial, string codVendedor, string codTabPreco)
        {
            // The value is inlined as a quoted literal with single quotes doubled. Example: O'X
            // becomes 'O''X', and both :p0 marks are replaced.
            return SQL_CONDICOES.Replace(":p0", "'" + (codTabPreco ?? "").Replace("'", "''") + "'");
        }

        /// <summary>
        /// Formas de pagamento da condição (TMVOCNDPGTOFORMAS); todas, se a condição não tem nenhuma ligada.
        /// </summary>
        public Ldx_DbDataTable SelecionaFormasPagamento(string codFilial, string codCondPagamento)
        {
            // Same rule as the conditions: a condition with no rows in TMVOCNDPGTOFORMAS allows
            // every payment form.
            return SelecionaSql(" SELECT FRM.CDFRM AS CDFRM, FRM.DSFRM AS DSFRM FROM TMVOFORMASPGTO FRM " +
                                "  WHERE NOT EXISTS (SELECT 1 FROM TMVOCNDPGTOFORMAS WHERE CDCNPG = :p0) " +
                                "     OR FRM.CDFRM IN (SELECT CDFRM FROM TMVOCNDPGTOFORMAS WHERE CDCNPG = :p0) ORDER BY FRM.DSFRM ", codCondPagamento ?? "");
        }

        /// <summary>
        /// Condição de pagamento padrão do cliente na filial; vazio quando não há.
        /// </summary>
        public string CondicaoPagamentoPadraoFilial(string codFilial)
        {
            object valor = ValorSql(" SELECT CDCNPG FROM TMVOFILICLIEQP WHERE CDCL = :p0 AND CDFILI = :p1 AND IFNULL(CDCNPG, '') <> '' ", _codigo, codFilial ?? "");
            return valor == null ? "" : valor.ToString();
        }

        /// <summary>
        /// Forma de pagamento padrão do cliente na filial; vazio quando não há.
        /// </summary>
        public string FormaPagamentoPadraoFilial(string codFilial)
        {
            object valor = ValorSql(" SELECT CDFRM FROM TMVOFILICLIEQP WHERE CDCL = :p0 AND CDFILI = :p1 AND IFNULL(CDFRM, '') <> '' ", _codigo, codFilial ?? "");
            return valor == null ? "" : valor.ToString();
        }

        /// <summary>
        /// Prioridades de entrega do tipo da condição de pagamento (IDTPCN vazio: todos os tipos).
        /// </summary>
        public Ldx_DbDataTable SelecionaPrioridadesEntrega(string idfTipoCondicao)
        {
            // A null or empty IDTPCN row serves every condition type, so it is listed together
            // with the rows of the type asked for.
            return SelecionaSql(" SELECT CDPRIO, DESPRI FROM TMVOPRIOENTREGA WHERE IFNULL(IDTPCN, '') IN ('', :p0) ORDER BY CDPRIO ", idfTipoCondicao ?? "");
        }

        /// <summary>
        /// Pedidos do cliente ainda não descarregados; apenasVenda: só os de venda (categoria normal,
        /// condição 'N' ou 'G'); semOrcamento: sem orçamentos; semBonificacao: sem os que já têm
        /// bonificação amarrada.
        /// </summary>
        public Ldx_DbDataTable SelecionaPedidos(bool apenasVenda, bool semOrcamento, bool semBonificacao)
        {
            // Only DESCARREGADO orders are left out. VLCMVPED is the CMV as a percent of VLFINA,
            // and 0 when VLFINA is not positive, which avoids a division by zero. With
            // apenasVenda, the test on CND.IDTPCN also drops orders whose condition has no row in
            // TMVOCNDPGTO.
            return SelecionaSql(" SELECT CAB.CDPED AS CDPED, CAB.CDPED || (CASE WHEN CAB.IDORCA = '1' THEN ' (Orçamento)' ELSE '' END) AS CDPEDORCA, " +
                                "        IFNULL(CND.DSCNPG, '') AS DSCNPG, CAB.VLPED AS VLPED, CAB.VLFINA AS VLFINA, " + Data("CAB.DTPED") + " AS DTPED, " +
                                "        CAB.IDORCA AS IDORCA01, CAB.IDCTPE AS IDCTPE, (CASE WHEN CAB.IDCTPE = '1' THEN 'BRINDE' ELSE 'NORMAL' END) AS CATEG, " +
                                "        (CASE WHEN CAB.VLFINA > 0 THEN IFNULL(CAB.VLCMVP, 0) * 100 / CAB.VLFINA ELSE 0 END) AS VLCMVPED " +
                                "   FROM TMVSCAB CAB LEFT JOIN TMVOCNDPGTO CND ON (CND.CDCNPG = CAB.CDCNPG) " +
                                "  WHERE CAB.CDCL = :p0 AND CAB.IDSTS <> :p1 " +
                                (apenasVenda ? " AND CAB.IDCTPE = '0' AND CND.IDTPCN IN ('N', 'G') " : "") +
                                (semOrcamento ? " AND CAB.IDORCA = '0' " : "") +
                                (semBonificacao ? " AND NOT EXISTS (SELECT 1 FROM TMVSCAB BON WHERE BON.CDPDOR = CAB.CDPED) " : "") +
                                "  ORDER BY CAB.DTPED DESC, CAB.CDPED DESC ", _codigo, ((int)ENN_StatusPedido.DESCARREGADO).ToString());
        }

        /// <summary>
        /// CMV dos pedidos de venda do cliente ainda não descarregados, em percentual do valor final (4 casas).
        /// </summary>
        public string CalculaCMVPedidoTotal()
        {
            // Example: CMV 30 and 20 over final values 200 and 300 gives 50 * 100 / 500 = 10. With
            // no matching orders the SUM is null, the scalar becomes null, and the result is 0
            // formatted.
            object valor = ValorSql(" SELECT SUM(IFNULL(VLCMVP, 0)) * 100 / SUM(VLFINA) FROM TMVSCAB " +
                                    "  WHERE CDCL = :p0 AND IDSTS <> :p1 AND IDORCA = '0' AND IDCTPE = '0' AND VLFINA > 0 ",
                                    _codigo, ((int)ENN_StatusPedido.DESCARREGADO).ToString());
            return new Ldx_Object(valor == null ? 0M : Convert.ToDecimal(valor)).DecimalFormatMilhar(4).AsString;
        }

        /// <summary>
        /// Valor máximo do pedido de troca: a média das vendas ('N', 'G') das últimas N datas de
        /// negociação do cliente (N = QtdVendaCalcMediaPercTroca; 0: todas) vezes o percentual
        /// máximo de trocas do perfil.
        /// </summary>
        public decimal ValorMaximoPedidoTroca()
        {
            int qtdVendas = MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca;
            // In SQLite, LIMIT -1 means no limit, so a setting of 0 uses every negotiation date.
            // The last N dates are taken from all invoices of the customer, but only invoices with
            // an 'N' or 'G' condition add to TOTAL and VENDAS.
            Ldx_DbDataTable dt = SelecionaSql(" SELECT IFNULL(SUM(CAB.VLNF), 0) AS TOTAL, COUNT(DISTINCT CAB.DTNEG) AS VENDAS FROM TMVOCNFS CAB " +
                                              "  INNER JOIN TMVOCNDPGTO CON ON (CON.CDCNPG = CAB.CDCNPG AND CON.IDTPCN IN ('N', 'G')) " +
                                              "  WHERE CAB.CDCL = :p0 AND CAB.DTNEG IN (SELECT DTNEG FROM TMVOCNFS WHERE CDCL = :p0 GROUP BY DTNEG ORDER BY DTNEG DESC LIMIT :p1) ",
                                              _codigo, qtdVendas > 0 ? qtdVendas : -1);
            // The aggregate always returns one row, so the fields are read without checking
            // IsEmpty.
            decimal total = dt.FieldByName("TOTAL").AsDecimal;
            int vendas = dt.FieldByName("VENDAS").AsInteger;
            dt.Dispose();
            // Example: TOTAL 6000 over 3 dates with a 10% maximum gives 6000 / 3 * 10 / 100 = 200;
            // no dates gives 0.
            return vendas <= 0 ? 0 : total / vendas * MDN_GlobalVars.ParametrosPerfil.PercentualMaximoTrocas / 100;
        }

        /// <summary>
        /// Orçamento que passa a pedido segue a regra de fora da rota da abertura de pedido.
        /// </summary>
        public bool ValidaAlterarPedidoOrcamentoForaRota(ref string mensagem)
        {
            // Passing false makes the order count as a real order, so the route limit applies to
            // it.
            return ValidaAberturaPedidoForaRota(ref mensagem, false);
        }

        /// <summary>
        /// Exclui a pesquisa de preços do cliente (TMVSCLPESQ).
        /// </summary>
        public bool ExcluirPesquisaPreco()
        {
            // Any non-negative count is success, including a customer with no survey rows.
            return ExecutaSql(" DELETE FROM TMVSCLPESQ WHERE CDCL = :p0 ", _codigo) >= 0;
        }

        #endregion

        #region Consultas das telas

        /// <summary>
        /// Se o cliente tem pedido ainda não descarregado; com incluiOrcamento, os orçamentos
        /// também contam.
        /// </summary>
        public bool PossuiPedido(bool incluiOrcamento)
        {
            // DESCARREGADO orders never count. Without incluiOrcamento, only rows with IDORCA '0'
            // are considered.
            return ValorSql(" SELECT 1 FROM TMVSCAB WHERE CDCL = :p0 AND IDSTS <> :p1 " +
                            (incluiOrcamento ? "" : " AND IDORCA = '0' "),
                            _codigo, ((int)ENN_StatusPedido.DESCARREGADO).ToString()) != null;
        }

        /// <summary>
        /// Se o cliente tem pedido de um dos tipos (lista como "'B'" ou "'N', 'G'"), fora o pedido
        /// codPedido; com apenasNaoDescarregados, os já descarregados não contam.
        /// </summary>
        public bool PossuiTipoPedido(string tiposPedido, bool apenasNaoDescarregados, string codPedido)
        {
            // Example: "'N', 'G'" splits into "'N'" and " 'G'", which are trimmed of spaces and
            // quotes to N and G and bound as :p3 and :p4. The first three slots hold the customer,
            // the excluded order and the status.
            string[] tipos = tiposPedido.Split(',');
            object[] valores = new object[tipos.Length + 3];
            string lista = "";
            for (int i = 0; i < tipos.Length; i++)
            {
                lista += (i > 0 ? ", " : "") + ":p" + (i + 3);
                valores[i + 3] = tipos[i].Trim().Trim('\'');
            }
            valores[0] = _codigo;
            // A null order code becomes "", so every order of the customer is considered.
            valores[1] = codPedido ?? "";
            valores[2] = ((int)ENN_StatusPedido.DESCARREGADO).ToString();
            // :p2 is always bound but appears in the SQL only when apenasNaoDescarregados is set.
            return ValorSql(" SELECT 1 FROM TMVSCAB WHERE CDCL = :p0 AND CDPED <> :p1 AND IDTPPE IN (" + lista + ") " +
                            (apenasNaoDescarregados ? " AND IDSTS <> :p2 " : ""), valores) != null;
        }

        public int QtdePedidosManutencao()
        {
            object valor = ValorSql(" SELECT COUNT(*) FROM TMVSCAB WHERE CDCL = :p0 AND IDSTS <> :p1 ",
                                    _codigo, ((int)ENN_StatusPedido.DESCARREGADO).ToString());
            // Counts every order of the customer except those already DESCARREGADO, budgets
            // included.
            return valor == null ? 0 : Convert.ToInt32(valor);
        }

        /// <summary>
        /// Pedido que não seja codPedido com o mesmo número de ordem de compra invalida o número.
        /// </summary>
        public bool ValidaNumeroOrdemCompra(string numOrdemCompra, string codPedido)
        {
            // An empty number is always accepted. Otherwise any other order of the same customer
            // with that NRORCP rejects it, whatever its status.
            if (string.IsNullOrEmpty(numOrdemCompra))
                return true;
            return ValorSql(" SELECT 1 FROM TMVSCAB WHERE CDCL = :p0 AND NRORCP = :p1 AND CDPED <> :p2 ",
                            _codigo, numOrdemCompra, codPedido ?? "") == null;
        }

        public Ldx_DbDataTable SelecionaTitulos()
        {
            // VALOR e VENCTO (1 vencido, 0 a vencer) para os totais da situação do cliente; os demais para o detalhe do título
            return SelecionaSql(" SELECT NUTIT, DSCOMP, VLTIT, VLTIT AS VALOR, CASE WHEN DTVENC < :p1 THEN 1 ELSE 0 END AS VENCTO, DSTPDC, DSOBS, " +
                                Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTVENC") + " AS DTVENC, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTEMIS") + " AS DTEMIS " +
                                " FROM TMVOTIT WHERE CDCL = :p0 ORDER BY DTVENC ", _codigo, DataUnix(DateTime.Now.Date));
        }

        /// <summary>
        /// Títulos vencidos que ainda estão dentro dos dias de inadimplência do cliente.
        /// </summary>
        public Ldx_DbDataTable BuscaTitVencPeriodoInadimplencia()
        {
            // The window is [today - NUDINA days, today). Example: with 5 days on the 10th, titles
            // due on the 5th to the 9th are listed and one due on the 4th is not.
            return SelecionaSql(" SELECT NUTIT, DSCOMP, VLTIT, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTVENC") + " AS DTVENC " +
                                " FROM TMVOTIT WHERE CDCL = :p0 AND DTVENC < :p1 AND DTVENC >= :p2 ORDER BY DTVENC ",
                                _codigo, DataUnix(DateTime.Now.Date), DataUnix(DateTime.Now.Date.AddDays(-_numDiasInadimplencia)));
        }

        public Ldx_DbDataTable SelecionaTitulosVencidosGrupo()
        {
            // Covers every customer of the group, this one included, with titles due before today.
            return SelecionaSql(" SELECT TIT.NUTIT AS NUTIT, CLI.DSRAZ AS DSRAZ, TIT.VLTIT AS VLTIT, TIT.VLTIT AS VALOR, 1 AS VENCTO, TIT.DSCOMP AS DSCOMP, TIT.DSTPDC AS DSTPDC, TIT.DSOBS AS DSOBS, " +
                                Persistencia.Conexao.Connection.DateTimeUnixToDateTime("TIT.DTVENC") + " AS DTVENC, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("TIT.DTEMIS") + " AS DTEMIS " +
                                " FROM TMVOTIT TIT INNER JOIN TMVOCLI CLI ON (CLI.CDCL = TIT.CDCL) " +
                                " WHERE CLI.CDGRCL = :p0 AND TIT.DTVENC < :p1 ORDER BY CLI.DSRAZ, TIT.NUTIT ",
                                _codGrupo, DataUnix(DateTime.Now.Date));
        }

        public Ldx_DbDataTable SelecionaClientesBloqueadosGrupo()
        {
            // Uses the same two tests as Bloqueado: IDBLQ '1' or a non-blank CDBLOQ.
            return SelecionaSql(" SELECT CDCL, DSRAZ FROM TMVOCLI " +
                                " WHERE CDGRCL = :p0 AND (IDBLQ = '1' OR TRIM(IFNULL(CDBLOQ, '')) <> '') ORDER BY DSRAZ ", _codGrupo);
        }

        /// <summary>
        /// Pendências dos clientes do mesmo grupo: títulos vencidos primeiro, depois bloqueio.
        /// </summary>
        public EN_PendenciaGrupo VerificaPendenciasGrupo()
        {
            // A blank group returns NENHUMA without running any query; titles are tested before
            // blocks, so a group with both reports TITULO_VENCIDO.
            if (_codGrupo.Trim() == "")
                return EN_PendenciaGrupo.NENHUMA;
            if (!SelecionaTitulosVencidosGrupo().IsEmpty)
                return EN_PendenciaGrupo.TITULO_VENCIDO;
            if (!SelecionaClientesBloqueadosGrupo().IsEmpty)
                return EN_PendenciaGrupo.CLIENTE_BLOQUEADO;
            return EN_PendenciaGrupo.NENHUMA;
        }

        /// <summary>
        /// Código do motivo de não venda do cliente ainda não descarregado (IDSTS '0'); 0 quando não há.
        /// </summary>
        public int MotivoNaoVendaNaoDescarregado()
        {
            // MAX over no rows yields null, which ValorSql turns into null and this method into 0.
            object valor = ValorSql(" SELECT MAX(CDINC) FROM TMVSMNVCL WHERE CDCL = :p0 AND IDSTS = '0' ", _codigo);
            return valor == null ? 0 : Convert.ToInt32(valor);
        }

        public int UltimoMotivoNaoVenda()
        {
            // The newest motive by date, and by CDINC within the same date, whatever its status.
            object valor = ValorSql(" SELECT CDINC FROM TMVSMNVCL WHERE CDCL = :p0 ORDER BY DTMNV DESC, CDINC DESC LIMIT 1 ", _codigo);
            return valor == null ? 0 : Convert.ToInt32(valor);
        }

        public string NomeEstado(string uf)
        {
            // The lookup ignores case and treats null as "". Example: "sp" gives "São Paulo",
            // while "XX" is returned unchanged as passed.
            switch ((uf ?? "").ToUpper())
            {
                case "AC": return "Acre";
                case "AL": return "Alagoas";
                case "AP": return "Amapá";
                case "AM": return "Amazonas";
                case "BA": return "Bahia";
                case "CE": return "Ceará";
                case "DF": return "Distrito Federal";
                case "ES": return "Espírito Santo";
                case "GO": return "Goiás";
                case "MA": return "Maranhão";
                case "MT": return "Mato Grosso";
                case "MS": return "Mato Grosso do Sul";
                case "MG": return "Minas Gerais";
                case "PA": return "Pará";
                case "PB": return "Paraíba";
                case "PR": return "Paraná";
                case "PE": return "Pernambuco";
                case "PI": return "Piauí";
                case "RJ": return "Rio de Janeiro";
                case "RN": return "Rio Grande do Norte";
                case "RS": return "Rio Grande do Sul";
                case "RO": return "Rondônia";
                case "RR": return "Roraima";
                case "SC": return "Santa Catarina";
                case "SP": return "São Paulo";
                case "SE": return "Sergipe";
                case "TO": return "Tocantins";
            }
            return uf;
        }

        public bool ValidarEmail(string emails)
        {
            // Vários endereços podem vir separados por ";".
            foreach (string email in emails.Split(';'))
                if (!ValidacaoEmail(email.Trim()))
                    return false;
            return true;
        }

        public static bool ValidacaoEmail(string email)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(email ?? "", @"^[^@\s;]+@[^@\s;]+\.[^@\s;]+$");
        }

        /// <summary>
        /// Telefone só com dígitos (espaços, parênteses e hífen são ignorados) e não todo igual.
        /// </summary>
        public static bool ValidacaoTelefone(string telefone)
        {
            string digitos = System.Text.RegularExpressions.Regex.Replace(telefone ?? "", @"[\s()\-]", "");
            // Example: "(11) 1111-1111" becomes "1111111111", which trimming its first digit
            // empties, so it fails; "(11) 3456-7890" passes. Letters or other signs fail the digit
            // test.
            return digitos.Length > 0 && System.Text.RegularExpressions.Regex.IsMatch(digitos, @"^\d+$") && digitos.Trim(digitos[0]) != "";
        }

        public static Ldx_DbDataTable SelecionaGrupoClientes(bool linhaVazia, bool linhaTodos)
        {
            // The ORDEM column puts the empty row and the "all" row ahead of the real groups.
            // SelectTable leaves the result on its first row.
            return Persistencia.Conexao.Connection.SelectTable((linhaVazia ? " SELECT '' AS CDGRCL, '' AS DSGRCL, 0 AS ORDEM UNION " : "") +
                                                  (linhaTodos ? " SELECT '-1' AS CDGRCL, '<Todos os Grupos>' AS DSGRCL, 1 AS ORDEM UNION " : "") +
                                                  " SELECT CDGRCL, DSGRCL, 2 AS ORDEM FROM TMVOGRCLI ORDER BY ORDEM, DSGRCL ");
        }

        public Ldx_DbDataTable SelecionaTodosClientes(bool linhaVazia, bool linhaTodos)
        {
            // The "IDIAE <> 'E'" test also leaves out rows whose IDIAE is null, since SQL compares
            // null to nothing.
            return Persistencia.Conexao.Connection.SelectTable((linhaVazia ? " SELECT '' AS CDCL, '' AS DSRAZ, 0 AS ORDEM UNION " : "") +
                                                  (linhaTodos ? " SELECT '-1' AS CDCL, '<Todos os Clientes>' AS DSRAZ, 1 AS ORDEM UNION " : "") +
                                                  " SELECT CDCL, DSRAZ, 2 AS ORDEM FROM TMVOCLI WHERE IDIAE <> 'E' ORDER BY ORDEM, DSRAZ ");
        }

        /// <summary>
        /// Clientes incluídos no aparelho cujo cadastro não foi finalizado.
        /// </summary>
        public static Ldx_DbDataTable SelecionaClientesComCadastroNaoFinalizado()
        {
            // A null IDCADF is read as 0, so such customers count as not finished.
            return Persistencia.Conexao.Connection.SelectTable(" SELECT CDCL, DSRAZ FROM TMVOCLI WHERE IDIAE = 'I' AND IFNULL(IDCADF, 0) <> 1 ");
        }

        public static bool ApagaEnderecosCliente(string codCliente)
        {
            // Removes every address of the given code and returns true for any non-negative count.
            return ExecutaSql(" DELETE FROM TMVOENDCLI WHERE CDCL = :p0 ", codCliente) >= 0;
        }

        /// <summary>
        /// Passa os endereços do código provisório para o código definitivo do cliente.
        /// </summary>
        public static bool AtualizaEnderecosCliente(string codAnterior, string codNovo)
        {
            // :p0 is the old code and :p1 the new one. Example: addresses under "INC42" move to
            // "123".
            return ExecutaSql(" UPDATE TMVOENDCLI SET CDCL = :p1 WHERE CDCL = :p0 ", codAnterior, codNovo) >= 0;
        }

        #region Situação do cliente

        private static string Data(string campo)
        {
            // Wraps a Unix-seconds column in the engine's conversion, so the screens receive
            // readable dates.
            return Persistencia.Conexao.Connection.DateTimeUnixToDateTime(campo);
        }

        private static Ldx_DbDataTable Tabela(Ldx_DbDataTable tabela, string nome)
        {
            // A tela distingue as listas pelo nome da tabela
            tabela.TableName = nome;
            return tabela;
        }

        /// <summary>
        /// Pedidos do cliente ainda não faturados (histórico de pedidos enviados).
        /// </summary>
        public Ldx_DbDataTable SelecionaPedidosFaturar()
        {
            // Reads the order history sent by the carga (TMVOCBHISTPED), not the device's own
            // TMVSCAB orders. LEFT JOINs keep an order even when its customer, condition or
            // payment form is missing, and those columns then show "".
            return Tabela(SelecionaSql(" SELECT CAB.NUPED AS NUPED, " + Data("CAB.DTEMIS") + " AS DTEMIS, CAB.VLPED AS VLPED, " +
                                       "        IFNULL(CND.DSCNPG, '') AS DSCNPG, IFNULL(CAB.DSAPDO, '') AS DSAPDO, " + Data("CAB.DTREME") + " AS DTREME, " +
                                       "        IFNULL(CLI.DSRAZ, '') AS DSRAZ, IFNULL(CAB.IDSTS, '') AS IDSTS, IFNULL(FRM.DSFRM, '') AS DSFRM, " +
                                       "        IFNULL(CAB.DSTPPD, '') AS DSTPPD, IFNULL(CAB.DSSTPD, '') AS DSSTPD, IFNULL(CAB.DSTPVN, '') AS DSTPVN, " +
                                       "        IFNULL(CAB.DSSITU, '') AS DSSITU, IFNULL(CAB.VLPRMD, 0) AS VLPRMD " +
                                       " FROM TMVOCBHISTPED CAB " +
                                       "      LEFT JOIN TMVOCLI CLI ON (CLI.CDCL = CAB.CDCL) " +
                                       "      LEFT JOIN TMVOCNDPGTO CND ON (CND.CDCNPG = CAB.CDCNPG) " +
                                       "      LEFT JOIN TMVOFORMASPGTO FRM ON (FRM.CDFRM = CAB.CDFRM) " +
                                       " WHERE CAB.CDCL = :p0 ORDER BY CAB.DTEMIS DESC, CAB.NUPED DESC ", _codigo), "TMVOCBHISTPED");
        }

        public Ldx_DbDataTable SelecionaItensPedidoFaturar(string numPedido)
        {
            // Products missing from TMVOPROD show their code as the description; VLTOT is computed
            // as quantity times unit price.
            return Tabela(SelecionaSql(" SELECT ITE.CDPROD AS CDPROD, ITE.CDPROD AS CDPRODINT, ITE.CDDRV AS CDDRV, IFNULL(PRD.DSITEM, ITE.CDPROD) AS DSITEM, " +
                                       "        IFNULL(PRD.DSITEM, ITE.CDPROD) AS DSPRDR, IFNULL(PRD.DSDRV, '') AS DSDRV, IFNULL(PRD.DSEEMB, '') AS DSEEMB, " +
                                       "        IFNULL(PRD.CDSKU, '') AS CDSKU, IFNULL(ITE.NUSEQ, '') AS NUSEQ, IFNULL(ITE.IDSTS, '') AS IDSTS, ITE.QTPED AS QTPED, " +
                                       "        ITE.VLUNIT AS VLUNIT, (ITE.QTPED * ITE.VLUNIT) AS VLTOT, IFNULL(ITE.PCDSAC, 0) AS PCDSAC, IFNULL(ITE.DSOBIT, '') AS DSOBIT " +
                                       " FROM TMVOITHISTPED ITE " +
                                       "      LEFT JOIN TMVOPROD PRD ON (PRD.CDPROD = ITE.CDPROD AND PRD.CDDRV = ITE.CDDRV) " +
                                       " WHERE ITE.NUPED = :p0 ORDER BY ITE.NUSEQ, DSITEM ", numPedido), "TMVOITHISTPED");
        }

        /// <summary>
        /// Notas fiscais do cliente.
        /// </summary>
        public Ldx_DbDataTable SelecionaPedidosFaturados()
        {
            // Newest invoices first; absent optional values are shown as "" or 0 rather than null.
            return Tabela(SelecionaSql(" SELECT NF.CDNF AS CDNF, NF.NRNF AS NRNF, NF.NRSRIE AS NRSRIE, " + Data("NF.DTEMIS") + " AS DTEMIS, " + Data("NF.DTNEG") + " AS DTNEG, " +
                                       "        NF.VLNF AS VLNF, IFNULL(NF.VLDSAC, 0) AS VLDSAC, IFNULL(NF.CDPED, '') AS CDPED, IFNULL(CND.DSCNPG, '') AS DSCNPG, " +
                                       "        IFNULL(CLI.DSRAZ, '') AS DSRAZ, IFNULL(FRM.DSFRM, '') AS DSFRM, IFNULL(NF.DSOBS, '') AS DSOBS, " +
                                       "        IFNULL(NF.DSSITU, '') AS DSSITU, IFNULL(NF.VLPRMD, 0) AS VLPRMD, IFNULL(NF.DSMOTO, '') AS DSMOTO, IFNULL(NF.DSTLMT, '') AS DSTLMT " +
                                       " FROM TMVOCNFS NF " +
                                       "      LEFT JOIN TMVOCLI CLI ON (CLI.CDCL = NF.CDCL) " +
                                       "      LEFT JOIN TMVOCNDPGTO CND ON (CND.CDCNPG = NF.CDCNPG) " +
                                       "      LEFT JOIN TMVOFORMASPGTO FRM ON (FRM.CDFRM = NF.CDFRM) " +
                                       " WHERE NF.CDCL = :p0 ORDER BY NF.DTEMIS DESC, NF.CDNF DESC ", _codigo), "TMVOCNFS");
        }

        public Ldx_DbDataTable SelecionaItensPedidoFaturado(string codNota)
        {
            // Same item layout as the order history, plus delivered quantity and discount value,
            // ordered by the invoice item sequence.
            return Tabela(SelecionaSql(" SELECT ITE.CDPROD AS CDPROD, ITE.CDPROD AS CDPRODINT, ITE.CDDRV AS CDDRV, IFNULL(PRD.DSITEM, ITE.CDPROD) AS DSITEM, " +
                                       "        IFNULL(PRD.DSITEM, ITE.CDPROD) AS DSPRDR, IFNULL(PRD.DSDRV, '') AS DSDRV, IFNULL(PRD.DSEEMB, '') AS DSEEMB, " +
                                       "        IFNULL(PRD.CDSKU, '') AS CDSKU, IFNULL(ITE.NRSQIT, '') AS NRSQIT, ITE.QTPED AS QTPED, IFNULL(ITE.QTENTR, 0) AS QTENTR, " +
                                       "        ITE.VLUNIT AS VLUNIT, (ITE.QTPED * ITE.VLUNIT) AS VLTOT, IFNULL(ITE.PCDSAC, 0) AS PCDSAC, IFNULL(ITE.VLDSAC, 0) AS VLDSAC, " +
                                       "        IFNULL(ITE.DSOBIT, '') AS DSOBIT " +
                                       " FROM TMVOITNFS ITE " +
                                       "      LEFT JOIN TMVOPROD PRD ON (PRD.CDPROD = ITE.CDPROD AND PRD.CDDRV = ITE.CDDRV) " +
                                       " WHERE ITE.CDNF = :p0 ORDER BY ITE.NRSQIT, DSITEM ", codNota), "TMVOITNFS");
        }

        /// <summary>
        /// Devoluções do cliente.
        /// </summary>
        public Ldx_DbDataTable SelecionaPedidosDevolucao()
        {
            // Returns devolutions of the customer, newest first.
            return Tabela(SelecionaSql(" SELECT DEV.CDNF AS CDNF, IFNULL(DEV.DSMTDV, '') AS DSMTDV, " + Data("DEV.DTDEV") + " AS DTDEV, DEV.VLDEV AS VLDEV " +
                                       " FROM TMVODEV DEV WHERE DEV.CDCL = :p0 ORDER BY DEV.DTDEV DESC ", _codigo), "TMVODEV");
        }

        public Ldx_DbDataTable SelecionaItensPedidoDevolucao(string codNota)
        {
            // QTDEV is sent twice, once as QTUN, so the list reads the quantity under both names.
            return Tabela(SelecionaSql(" SELECT ITE.CDPROD AS CDPROD, ITE.CDPROD AS CDPRODINT, ITE.CDDRV AS CDDRV, IFNULL(PRD.DSITEM, ITE.CDPROD) AS DSITEM, " +
                                       "        IFNULL(PRD.DSITEM, ITE.CDPROD) AS DSPRDR, IFNULL(PRD.DSDRV, '') AS DSDRV, ITE.QTDEV AS QTDEV, ITE.QTDEV AS QTUN, " +
                                       "        IFNULL(PRD.DSEMB, '') AS DSEMBFORMAT, ITE.VLUNIT AS VLUNIT " +
                                       " FROM TMVOITDEV ITE " +
                                       "      LEFT JOIN TMVOPROD PRD ON (PRD.CDPROD = ITE.CDPROD AND PRD.CDDRV = ITE.CDDRV) " +
                                       " WHERE ITE.CDNF = :p0 ORDER BY DSITEM ", codNota), "TMVOITDEV");
        }

        #endregion

        #region Consultas das telas

        /// <summary>
        /// Clientes com visita na rota da equipe ("-1" ou vazio: todas as equipes).
        /// </summary>
        public static Ldx_DbDataTable SelecionaClientes(bool linhaVazia, bool linhaTodos, string codEquipe)
        {
            // Static, unlike SelecionaTodosClientes, and built through SelecionaSql, so the result
            // is not moved to its first row. A null, "" or "-1" team lists every customer not
            // marked 'E'.
            return SelecionaSql((linhaVazia ? " SELECT '' AS CDCL, '' AS DSRAZ, 0 AS ORDEM UNION " : "") +
                                (linhaTodos ? " SELECT '-1' AS CDCL, '<Todos os Clientes>' AS DSRAZ, 1 AS ORDEM UNION " : "") +
                                " SELECT CDCL, DSRAZ, 2 AS ORDEM FROM TMVOCLI WHERE IDIAE <> 'E' " +
                                "    AND (IFNULL(:p0, '') IN ('', '-1') OR CDCL IN (SELECT CDCL FROM TMVOVIS WHERE CDEQP = :p0)) " +
                                " ORDER BY ORDEM, DSRAZ ", codEquipe);
        }

        /// <summary>
        /// Se há nota fiscal de onde copiar um pedido.
        /// </summary>
        public static bool ExistePedidosParaCopiar()
        {
            // Checks TMVOCNFS as a whole, not one customer: true as soon as any invoice exists.
            return ValorSql(" SELECT 1 FROM TMVOCNFS LIMIT 1 ") != null;
        }

        /// <summary>
        /// Amostra de pesquisa ativa cujo código externo é o cliente; vazio quando não há.
        /// </summary>
        public string CodAmostraPesquisa()
        {
            // Only an active sample whose external code equals this customer's code is returned.
            object valor = ValorSql(" SELECT CDAMOS FROM TPAMOSTRA WHERE CDEXT = :p0 AND IDATIV = '1' ", _codigo);
            return valor == null ? "" : valor.ToString();
        }

        public Ldx_DbDataTable ListaCategoriaHistoricoEventoCliente()
        {
            // The "<Todas>" row with code "-1" comes first; only categories holding events of this
            // customer follow.
            return SelecionaSql(" SELECT '-1' AS CDCHRC, '<Todas>' AS DSCHRC, 0 AS ORDEM UNION " +
                                " SELECT CDCHRC, DSCHRC, 1 AS ORDEM FROM TMVOCTEHRC " +
                                "  WHERE CDCHRC IN (SELECT CDCHRC FROM TMVOHERC WHERE CDCL = :p0) ORDER BY ORDEM, DSCHRC ", _codigo);
        }

        /// <summary>
        /// Eventos do cliente da categoria ("-1": todas) entre as duas datas, os mais novos primeiro.
        /// </summary>
        public Ldx_DbDataTable ListaHistoricoEventosCliente(string codCategoria, DateTime dataInicial, DateTime dataFinal)
        {
            // The end day is included by comparing below midnight of the next day. Example: 1st to
            // 5th covers everything before the 6th at 00:00. A null category becomes "-1", meaning
            // all categories.
            return SelecionaSql(" SELECT EVE.CDEHRC AS CDEHRC, " + Data("EVE.DTEHRC") + " AS DTEHRC, IFNULL(CAT.DSCHRC, '') AS DSCHRC, " +
                                "        EVE.DSEHRC AS DSEHRC, EVE.DSEHRC AS DSEHRC_AND, EVE.IDEIS AS IDEIS " +
                                " FROM TMVOHERC EVE LEFT JOIN TMVOCTEHRC CAT ON (CAT.CDCHRC = EVE.CDCHRC) " +
                                " WHERE EVE.CDCL = :p0 AND (:p1 = '-1' OR EVE.CDCHRC = :p1) " +
                                "   AND EVE.DTEHRC >= :p2 AND EVE.DTEHRC < :p3 ORDER BY EVE.DTEHRC DESC ",
                                _codigo, codCategoria ?? "-1", DataUnix(dataInicial.Date), DataUnix(dataFinal.Date.AddDays(1)));
        }

        #endregion

        #region Abertura de pedido e motivo de não venda

        /// <summary>
        /// Pedido fora da rota: cliente sem visita hoje, com a checagem de rota ligada no perfil
        /// (como MD_PedidoMD1.Insert marca IDFORT '2'). Passa enquanto o limite de clientes fora
        /// da rota no dia não foi atingido; orçamentos não contam para o limite.
        /// </summary>
        public bool ValidaAberturaPedidoForaRota(ref string mensagem, bool orcamento)
        {
            // Each condition short-circuits, so the per-day count in MD_PedidoMD1 runs only when
            // the customer is outside the route and at least one profile check is on.
            if (orcamento || (!MDN_GlobalVars.ParametrosPerfil.IdfClienteForaDia && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro)
                || PossuiVisita(DateTime.Now) || MD_PedidoMD1.ValidaQuantidadeMaxPedCliForaVisita(this))
                return true;

            // The message quotes the profile limit, not the count already reached.
            mensagem = "Cliente fora da rota de visita!\n\nJá foram atendidos " + MDN_GlobalVars.ParametrosPerfil.QtdMaxCliAtenderForaRota.ToString()
                       + " cliente(s) fora da rota hoje, o máximo permitido.";
            return false;
        }

        /// <summary>
        /// Motivo de não venda: não para cliente com pedido, nem fora da sequência de visita quando
        /// o perfil a bloqueia, nem além do limite de clientes fora da rota (o motivo de um cliente
        /// sem visita conta nesse limite).
        /// </summary>
        public bool ValidaAberturaMotivoNaoVenda(ref string mensagem, string codRoteiro)
        {
            // Checks run in order: an order already placed, then the visit sequence, then the
            // route limit. The first failure sets the message.
            if (PossuiPedido(false))
            {
                mensagem = "Cliente já possui pedido!\n\nNão é permitido informar motivo de não venda.";
                return false;
            }

            int qtdeAnterior;
            if (MDN_GlobalVars.ParametrosPerfil.IdfBloqCliForaSeq != EN_BloqueiaAtendimentoSequencia.NAO_BLOQUEIA
                && ExistemCliAnterioresNaoAtendidos(out qtdeAnterior, codRoteiro))
            {
                mensagem = "Cliente não está na sequência de visita!\n\nExiste(m) " + qtdeAnterior.ToString()
                           + " cliente(s) que deve(m) ser atendido(s) antes do cliente '" + _razaoSocial + "'.";
                return false;
            }

            return ValidaAberturaPedidoForaRota(ref mensagem, false);
        }

        /// <summary>
        /// Clientes com visita hoje antes deste na sequência (SEQDIA) da equipe, sem pedido nem
        /// motivo de não venda hoje; no bloqueio por roteiro, só os do roteiro codRoteiro.
        /// </summary>
        public bool ExistemCliAnterioresNaoAtendidos(out int qtdeAnterior, string codRoteiro)
        {
            // The route filter applies only with BLOQUEIA_POR_ROTEIRO; an empty roteiro turns the
            // :p3 test off.
            string roteiro = MDN_GlobalVars.ParametrosPerfil.IdfBloqCliForaSeq == EN_BloqueiaAtendimentoSequencia.BLOQUEIA_POR_ROTEIRO ? (codRoteiro ?? "") : "";
            // The day comes from MD_GlobalVars.DataDiaVisita, while the order and motive window is
            // today by the clock. If this customer has no visit on that day, MIN returns null, the
            // comparison matches nothing, and the count is 0.
            object valor = ValorSql(" SELECT COUNT(DISTINCT VIS.CDCL) FROM TMVOVIS VIS " +
                                    "  WHERE VIS.CDEQP = :p1 AND VIS.IDDIA = :p2 AND IFNULL(VIS.IDIAE, '') <> 'E' AND VIS.CDCL <> :p0 " +
                                    "    AND (:p3 = '' OR VIS.CDROT = :p3) " +
                                    "    AND VIS.SEQDIA < (SELECT MIN(SEQDIA) FROM TMVOVIS WHERE CDCL = :p0 AND CDEQP = :p1 AND IDDIA = :p2 AND (:p3 = '' OR CDROT = :p3)) " +
                                    "    AND VIS.CDCL NOT IN (SELECT CDCL FROM TMVSCAB WHERE DTPED >= :p4 AND DTPED < :p5) " +
                                    "    AND VIS.CDCL NOT IN (SELECT CDCL FROM TMVSMNVCL WHERE DTMNV >= :p4 AND DTMNV < :p5) ",
                                    _codigo, MDN_GlobalVars.Usuario.Equipe.Codigo, ((int)MD_GlobalVars.DataDiaVisita.DayOfWeek + 1).ToString(), roteiro,
                                    DataUnix(DateTime.Now.Date), DataUnix(DateTime.Now.Date.AddDays(1)));
            // A null scalar becomes 0, so the result is true only when at least one earlier
            // customer is still pending.
            qtdeAnterior = valor == null ? 0 : Convert.ToInt32(valor);
            return qtdeAnterior > 0;
        }

        #endregion

        #region Cadastro

        /// <summary>
        /// Envelope dos anexos do cliente (os arquivos da pasta temporária de anexos), lido de volta
        /// pela aba de anexos; sem anexos, não fica envelope.
        /// </summary>
        public bool GerarEnvelope(ref string mensagemErro)
        {
            // The envelope is named after _codigoUnico, so a customer with an empty unique code
            // gets a file named only ".lme".
            string caminho = MDN_Diretorios.DirMidia_Envproc + _codigoUnico + ".lme";
            string[] arquivos = Ldx_Diretorio.GetFiles(MDN_Diretorios.DirMidia_AnexoTemp, "*.*");
            // With no attachments, any envelope left from an earlier save is deleted and the
            // result is still success.
            if (arquivos == null || arquivos.Length == 0)
            {
                Ldx_File.Deleta(caminho);
                return true;
            }

            MDN_Envelope envelope = new MDN_Envelope(caminho);
            envelope.Criacao = DateTime.Now;
            envelope.Remetente = MDN_GlobalVars.Usuario.Equipe.Codigo;
            // The recipient and the customer slot both carry the customer code, through which the
            // envelope is tied back to this customer.
            envelope.Para = _codigo;
            envelope.Assunto = "Anexos do cliente";
            envelope.AdicionarSlot(MDN_Mensagem.NomeSlotCliente, _codigo);
            foreach (string arquivo in arquivos)
                envelope.AdicionarObjeto(arquivo, new MDN_File(arquivo).TipoArquivo.Descricao);
            return envelope.SalvarArquivo(ref mensagemErro);
        }

        /// <summary>
        /// Cliente sem região fica com a região "0", a que as regras de preço e desconto tomam por
        /// qualquer região.
        /// </summary>
        public bool IncluiRegiaoPadrao()
        {
            // A customer that already has a region keeps it, and the result is false.
            if ((_codRegiao ?? "").Trim() != "")
                return false;
            // Writes CDREG directly, so IDIAE and the marked fields are not touched. A customer
            // code missing from TMVOCLI updates no row and returns false without changing
            // _codRegiao.
            if (ExecutaSql(" UPDATE TMVOCLI SET CDREG = '0' WHERE CDCL = :p0 ", _codigo) <= 0)
                return false;
            _codRegiao = "0";
            return true;
        }

        /// <summary>
        /// A base não guarda prioridade de entrega por cliente (o pedido leva a sua, CDPRIO), então
        /// não há prioridade padrão a incluir.
        /// </summary>
        public bool IncluiPrioridadePadrao()
        {
            // Always false, so callers never see a default priority added.
            return false;
        }

        /// <summary>
        /// Dados do CNPJ no serviço de consulta da Receita, cujo endereço é o ajuste RECEITA_CNPJ_URL
        /// (o CNPJ vai ao fim dele), de onde vêm os campos que o cadastro lê: nome, fantasia,
        /// logradouro...; ok só com status "OK", senão a mensagem do serviço. Sem o ajuste, o
        /// serviço está indisponível.
        /// </summary>
        public static Org.Json.JSONObject BuscaJsonCadastro(string cnpj, ref bool ok, ref string mensagem)
        {
            ok = false;
            // The service address is read from the environment at each call; when it is missing or
            // empty, no request is made.
            string endereco = System.Environment.GetEnvironmentVariable("RECEITA_CNPJ_URL");
            if (string.IsNullOrEmpty(endereco))
            {
                mensagem = "Não foi possível buscar os dados do CNPJ!\nServiço da Receita indisponível.";
                return null;
            }
            try
            {
                using (System.Net.Http.HttpClient cliente = new System.Net.Http.HttpClient())
                {
                    // The CNPJ is URL-escaped and appended to the address. .Result blocks until
                    // the answer arrives and wraps failures in an AggregateException.
                    Org.Json.JSONObject json = new Org.Json.JSONObject(cliente.GetStringAsync(endereco + Uri.EscapeDataString(cnpj)).Result);
                    ok = json.GetString("status") == "OK";
                    // The parsed JSON is returned even when the status is not "OK", with the
                    // service's message copied out.
                    if (!ok)
                        mensagem = json.GetString("message");
                    return json;
                }
            }
            catch (Exception ex)
            {
                // InnerException is used when present, so the caller sees the HTTP or parsing
                // error rather than the wrapping exception's text.
                mensagem = "Não foi possível buscar os dados do CNPJ!\n" + (ex.InnerException ?? ex).Message;
                return null;
            }
        }

        #endregion

        #region Relatórios

        private static Ldx_DbDataTable ClientesDe(bool linhaVazia, bool linhaTodos, string selectCodigos)
        {
            // selectCodigos is placed as raw SQL inside IN (...), so it must be a complete SELECT
            // returning one CDCL column. The ORDEM column puts the empty and "all" rows first.
            return SelecionaSql((linhaVazia ? " SELECT '' AS CDCL, '' AS DSRAZ, 0 AS ORDEM UNION " : "") +
                                (linhaTodos ? " SELECT '-1' AS CDCL, '<Todos os Clientes>' AS DSRAZ, 1 AS ORDEM UNION " : "") +
                                " SELECT CDCL, DSRAZ, 2 AS ORDEM FROM TMVOCLI WHERE CDCL IN (" + selectCodigos + ") ORDER BY ORDEM, DSRAZ ");
        }

        /// <summary>
        /// Clientes das notas e dos pedidos do histórico (crítica de pedidos e positivação).
        /// </summary>
        public Ldx_DbDataTable SelecionaClientesRelatorioCriticaPedidos(bool linhaVazia, bool linhaTodos)
        {
            // UNION removes duplicates, so a customer found in several of the three tables appears
            // once.
            return ClientesDe(linhaVazia, linhaTodos, " SELECT CDCL FROM TMVOCNFS UNION SELECT CDCL FROM TMVOCBHISTPED UNION SELECT CDCL FROM TMVOHISTCAB ");
        }

        /// <summary>
        /// Clientes dos pedidos a faturar (TMVOCBHISTPED) ou faturados (TMVOCNFS).
        /// </summary>
        public Ldx_DbDataTable SelecionaClientesTipoRelatorioPedidoFaturadoFaturar(bool linhaVazia, bool linhaTodos, EN_TipoRelatorio tipoRelatorio)
        {
            // Any report type other than REL_PEDIDOS_FATURADOS reads the to-invoice history.
            return ClientesDe(linhaVazia, linhaTodos, tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_FATURADOS ? " SELECT CDCL FROM TMVOCNFS " : " SELECT CDCL FROM TMVOCBHISTPED ");
        }

        public Ldx_DbDataTable SelecionaClientesRelatorioMotivosNaoVenda(bool linhaVazia, bool linhaTodos)
        {
            // Lists only customers present in the non-sale motive history.
            return ClientesDe(linhaVazia, linhaTodos, " SELECT CDCL FROM TMVOHISTMNV ");
        }

        /// <summary>
        /// Levantamentos de estoque do cliente por item e derivação, do mais novo ao mais antigo.
        /// </summary>
        public Ldx_DbDataTable ResumoLevantamentoEstoque()
        {
            // Items missing from TMVOPROD show their own code and derivation; within one item, the
            // newest count comes first.
            return SelecionaSql(" SELECT IFNULL(PRD.DSITEM, LEV.CDPR) AS DSITEM, IFNULL(PRD.DSDRV, LEV.CDDRV) AS DSDRV, " + Data("LEV.DTLEV") + " AS DTLEV, LEV.QTDEST AS QTDEST " +
                                " FROM TMVSLVCL LEV LEFT JOIN TMVOPROD PRD ON (PRD.CDPROD = LEV.CDPR AND PRD.CDDRV = LEV.CDDRV) " +
                                " WHERE LEV.CDCL = :p0 ORDER BY DSITEM, DSDRV, LEV.DTLEV DESC ", _codigo);
        }

        #endregion

        private static long DataUnix(DateTime data)
        {
            // Seconds since 1970-01-01 of the DateTime exactly as given, with no time-zone
            // conversion; fractions are dropped by Floor. Example: 1970-01-02 00:00 gives 86400.
            return Convert.ToInt64(Math.Floor((data - new DateTime(1970, 1, 1)).TotalSeconds));
        }

        #endregion
    }
}
