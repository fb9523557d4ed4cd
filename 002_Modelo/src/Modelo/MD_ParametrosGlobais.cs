/*
 * Holds the single row of global parameters read from table TMVSPARAMGL and exposes it as
 * read-only typed properties. The constructor registers each column against a field of this class,
 * then calls LoadSemChave to fill those fields. If loading throws, the error is logged; it is only
 * swallowed when MDN_GlobalVars.VersaoCargaDiferente is set, and otherwise it is rethrown. Most
 * settings are stored as text: getters turn them into bool by comparing with "1", parse them into
 * enums with Int32.Parse, or return them unchanged. Two getters depend on other state: Usuario
 * builds an MDN_Usuario lazily from the stored user code, and IdfUtilizaUnidAlternativas is
 * overridden by a profile parameter in MDN_GlobalVars.
 */
using System;
using System.Landix;
using Persistencia;
using System.Net.Mail;
using System.Security.Cryptography;
using System.IO.Compression;

namespace Modelo
{
    /// <summary>
    /// Serializable, so every piece of state an instance carries lives in its fields, including the
    /// lazily created _usuario cache further down.
    /// </summary>
    [Serializable()]
    public class MD_ParametrosGlobais:ModelBase
    {
        #region [ Atributos Internos ]
        /// <summary>
        /// Filled from column CDRGST. It is the only mapping below whose third and fourth AddField
        /// arguments are both true.
        /// </summary>
        protected string _codigo = "";
        /// <summary>
        /// User code read from CDUSU. Usuario passes it to MDN_Usuario the first time that property
        /// is read.
        /// </summary>
        protected string _codUsuario = "0";

        /// <summary>
        /// These dates default to the moment the object was constructed. They keep that value when
        /// the load fails and the version-mismatch branch lets construction continue.
        /// </summary>
        protected DateTime _dataCarga = DateTime.Now;
        protected DateTime _dataCargaValidade = DateTime.Now;
        protected DateTime _dataRuptura = DateTime.Now;

        /// <summary>
        /// Flags are kept as the raw text of their column. Boolean getters test for exactly "1", so
        /// "0", an empty string, null or any other text all read as false.
        /// </summary>
        protected string _idfCaixaPostal = "0";
        protected string _idfCalculaIPI = "0";
        protected string _idfCalculaST = "0";
        protected string _idfDiaVisita = "0";
        protected string _idfModuloPedido = "0";
        protected string _idfMotivoExclusao = "0";
        protected string _idfMuralEntrada = "0";
        protected string _idfRotValCarga = "0";
        /// <summary>
        /// Starts at "1", unlike most flags, and IdfSemana returns the text as it is.
        /// </summary>
        protected string _idfSemana = "1";
        protected string _nomeEmpresa = "";
        protected string _idfUtilizaTabBloqueio = "0";
        protected string _idfUtilizaTabCidade = "0";
        
        protected string _idfRetiraZerosEsquerda = "0";
        protected string _idfExibeTipoPedido = "0";
        protected string _idfUtilizaDerivacao = "0";
        protected string _idfFreteFOB = "0";
        protected string _idfExibeVendasAnterioresCli = "0";
        protected string _idfUtilizaUnidAlternativas = "0";
        protected string _idfUtilizaMarcVlCompPesqPrec = "0";
        protected string _idfDesabilitaPrioridadeDeEntrega = "0";
        protected string _idfColunaPrecoPrazoMedio = "0";
        protected string _idfExibeObsInterna2 = "0";
        protected string _idfIncDecPedido = "0";
        protected string _idfFiltroProdutosVendedorGrupos = "0";
        protected string _idfExibeFiliaisCliente = "0";
        protected string _idfRatearDescPePedido = "0";
        protected string _idfExibeVolumeTotal = "0";
        protected string _idfFiltroDataDemonstrativoPgto = "0";

        protected string _idfRegraDescontoQuantidade = "0";
        protected string _idfEmbalagemListaProdutos = "0";
        protected string _idfFiltraProdutoPasta = "0";

        protected string _idfExibeProdutosFilialAberturaPedido = "0";
        protected string _idfUtilizaTabBairros = "0";

        protected string _idfIncluiTabPrecosPadraoCliNovo = "0";
        /// <summary>
        /// Table code paired with _idfIncluiTabPrecosPadraoCliNovo. It is returned as plain text,
        /// so an empty string is what callers see when the column is blank or the load did not run.
        /// </summary>
        protected string _codigoTabPrecosPadraoCliNovo = "";

        protected string _idfInibeValidacaoQtdMultiplaTroca = "0";
        protected string _idfConsideraDescQuantDescMaxFinal = "0";
        protected string _idfUtilizaVisaoCatalogo = "0";

        /// <summary>
        /// Returned unchanged by IdfTipoBusca. Callers interpret the text themselves.
        /// </summary>
        protected string _idfTipoBusca = "0";


        protected string _idfPercDescCabecalho = "0";
 
        protected string _idfArredondaTrucaIpiSt = "0";

        protected string _idfImpostoPessoaFisica = "0";


        protected string _idfExibeCondComercialCabPed = "0";
        protected string _idfExibeCondPrecoCabPed = "0";

        protected string _idfFormaPgtoCabPed = "0";
        protected string _idfExibeBLProdEmOferta = "0";

        protected string _idfRegraVlrTabLivroPreco = "0";


        protected string _idfCndPgtoRelacionadaVend = "0";
        protected string _idfUtilizaTabEndereco = "0";

        protected string _idfSolicitaConfirmacaoEmail = "0";
        protected string _idfUtilizaModuloImpressao = "0";
        protected string _idfExibeEndEntregaCabPed = "0";


        /// <summary>
        /// Boolean flag for IdfNegociaVlrUnit; only "1" enables it.
        /// </summary>
        protected string _idfNegociaVlrUnit = "0";

        /// <summary>
        /// An int, not a string, with a default of 2 that applies when the load leaves it
        /// untouched. It is mapped to column NUARVP.
        /// </summary>
        protected int _numCasasDecimais = 2;
        protected string _idfBuscaSKU = "0";
        protected string _idfBuscaFornecedor = "0";
        protected string _idfProdPertenceVariosGr = "0";
        protected string _idfExibeLegendaCorProdutoSemEstoque = "0";
        protected string _idfExibeProdPositivadoCli = "0";
        protected string _idfEnvTabItBonificados = "0";
        protected string _idfExibeVlrSemST = "0";
        protected string _idfCadEndEntrega = "0";

        protected string _idfExibeProdPositivadoMesCorrente = "0";

        protected string _tituloNota1 = "";
        protected string _tituloNota2 = "";

        protected string _idfSelecionaProdutoFabricante = "0";
        protected string _idfSelecionaProdutoCaracteristica = "0";
        protected string _idfFiltraProdutoComSimilar = "0";
        protected string _idfMantemPedidoMinimizado = "0";
        protected string _idfTamanhoNumeroOrdemCompra = "0";
        protected string _idfBuscaAplicacao = "0";

        /// <summary>
        /// Passed through as text by IdfBuscaCargaAposDescarga, so values other than "0" and "1"
        /// reach callers unchanged.
        /// </summary>
        protected string _idfBuscaCargaAposDescarga = "0";
        /// <summary>
        /// This flag and the next default to "1", so they read as true when the load is tolerated
        /// after a failure.
        /// </summary>
        protected string _idfDescQuantProdPromocao = "1";
        protected string _idfHabilitaModuloAdminVenda = "1";
        /// <summary>
        /// Parsed into EN_BuscaCodBarras by IdfDinBuscaCodBarras. The default "0" gives the enum's
        /// zero value.
        /// </summary>
        protected string _idfDinBuscaCodBarras = "0";
        protected string _idfExibeBuscaCodBarras = "0";
        /// <summary>
        /// License tag read from DSTAG and returned unchanged by TagLicenca.
        /// </summary>
        protected string _tagLicenca= "0";
        protected string _idfContadorIrrestrito = "0";
        protected string _idfProdutosSemEstoque = "0";
        protected string _idfTamanhoObservacaoCli = "0";
        protected string _idfPesquisa = "0";
        protected string _idfExibeLegendaEstoqueBaixo = "0";
        /// <summary>
        /// Like the other enum-backed fields, this must hold an integer string, because its getter
        /// calls Int32.Parse without a fallback.
        /// </summary>
        protected string _idfTipoValidacaoDescMaximoPedido = "0";
        protected string _idfExibeItensNaSequenciaInsercao = "0";
        protected string _idfExibeBuscaProdutoPorFamilia = "0";
        protected string _idfAplicaPercentualFrete = "0";
        protected string _idfOcultaImpostoEmail = "0";
        protected string _idfValCest = "0";
        protected string _idfDinamicaBuscaCodProd = "0";
        /// <summary>
        /// Defaults to "1", so IdfValidaPlataforma is true until the loaded row sets something
        /// else.
        /// </summary>
        protected string _idfValidaPlataforma = "1";
        protected string _idfPermiteImpArquivo = "0";
        protected string _idfExibicaoProdutosCatalogo = "0";
        protected string _idExiObserPedOrc = "0";
        /// <summary>
        /// Parsed into EN_ModoArredondamento by IdfModoArredondamento. It is separate from the int
        /// _numCasasDecimais above.
        /// </summary>
        protected string _idfModoArredondamento = "0";
        protected string _idfExibeLegendaProdFix = "0";
        /// <summary>
        /// Not registered in the mapping table below, so loading does not change it; as far as this
        /// class goes it stays "1" and GeraLog returns true.
        /// </summary>
        protected string _idfGeraLog = "1";
        #endregion

        /// <summary>
        /// Passes the shared Persistencia.Conexao.Connection to ModelBase, so the mapping and load
        /// below run against that connection.
        /// </summary>
        public MD_ParametrosGlobais():base(Persistencia.Conexao.Connection)
		{
            
			// Each AddField links a column of TMVSPARAMGL (first argument) to the field named in
			// the second argument. The name string must match the declaration exactly, so renaming
			// a field means updating it here too.
			MappingTable = new MappingTable("TMVSPARAMGL");
			MappingTable.AddField("CDRGST", "_codigo", true, true);
            MappingTable.AddField("CDUSU", "_codUsuario", false, false);
            // _cotaMidia, like several targets below, is declared as a private field next to its
            // property rather than in the Atributos Internos region; the string refers to that
            // field.
            MappingTable.AddField("QTCOTA", "_cotaMidia", false, false);
            MappingTable.AddField("DTCRG", "_dataCarga", false, false);
            MappingTable.AddField("DTHRVC", "_dataCargaValidade", false, false);
            MappingTable.AddField("DTRUPT", "_dataRuptura", false, false);
            MappingTable.AddField("IDMSG", "_idfCaixaPostal", false, true);
            MappingTable.AddField("IDIPI", "_idfCalculaIPI", false, false);
            MappingTable.AddField("IDST", "_idfCalculaST", false, false);
            MappingTable.AddField("IDDIVI", "_idfDiaVisita", false, false);
            MappingTable.AddField("IDMOPE", "_idfModuloPedido", false, false);
            MappingTable.AddField("IDMOEX", "_idfMotivoExclusao", false, false);
            MappingTable.AddField("IDMUR", "_idfMuralEntrada", false, false);
            MappingTable.AddField("IDVLCA", "_idfRotValCarga", false, false);
            MappingTable.AddField("IDSEM", "_idfSemana", false, true);
            MappingTable.AddField("DSEMP", "_nomeEmpresa", false, false);
            // Integer columns such as this one map to int fields, which default to 0 unless
            // initialised otherwise. _numDiasManutencao is set to 0 explicitly and _numQtdBackup
            // to 1.
            MappingTable.AddField("NUDRPD", "_numDiasManutencao", false, true);
            MappingTable.AddField("NUBCK", "_numQtdBackup", false, false);
            MappingTable.AddField("NUVERS", "_versao", false, false);
            MappingTable.AddField("IDMTBL", "_idfUtilizaTabBloqueio", false, false);
            MappingTable.AddField("IDCID", "_idfUtilizaTabCidade", false, false);
            MappingTable.AddField("IDREZE", "_idfRetiraZerosEsquerda", false, false);
            MappingTable.AddField("IDSLTP", "_idfExibeTipoPedido", false, true);
            MappingTable.AddField("IDDRV", "_idfUtilizaDerivacao", false, true);
            MappingTable.AddField("IDPCFR", "_idfFreteFOB", false, false);
            // Decimal column; _percMaxFreteFOB starts at 0 and PercMaxFreteFOB returns it as
            // loaded.
            MappingTable.AddField("PCMXFF", "_percMaxFreteFOB", false, false);
            MappingTable.AddField("NUDTDE", "_numDiasDataDesejada", false, true);
            MappingTable.AddField("NUDIOR", "_numDiasManutencaoOrcamentos", false, false);
            MappingTable.AddField("IDEHVC", "_idfExibeVendasAnterioresCli", false, true);
            MappingTable.AddField("IDUNAL", "_idfUtilizaUnidAlternativas", false, false);
            MappingTable.AddField("IDCPPP", "_idfUtilizaMarcVlCompPesqPrec", false, false);
            MappingTable.AddField("IDPENT", "_idfDesabilitaPrioridadeDeEntrega", false, false);
            MappingTable.AddField("QTMXPD", "_qtdMaxItensPedido", false, true);
            MappingTable.AddField("IDCLPC", "_idfColunaPrecoPrazoMedio", false, true);
            MappingTable.AddField("IDEOI2", "_idfExibeObsInterna2", false, false);
            MappingTable.AddField("IDEBID", "_idfIncDecPedido", false, true);
            MappingTable.AddField("VLIDVV", "_vlrIncDecPedido", false, true);
            // Unlike the other Idf columns, IDCOND fills an int field (_idfPrazoMedio), so
            // IdfPrazoMedio returns a number rather than a flag string.
            MappingTable.AddField("IDCOND", "_idfPrazoMedio", false, true);
            MappingTable.AddField("IDPRVE", "_idfFiltroProdutosVendedorGrupos", false, true);
            MappingTable.AddField("IDFLCL", "_idfExibeFiliaisCliente", false, true);
            MappingTable.AddField("IDDESP", "_idfRatearDescPePedido", false, true);
            MappingTable.AddField("IDVOLT", "_idfExibeVolumeTotal", false, true);
            MappingTable.AddField("IDDTDP", "_idfFiltroDataDemonstrativoPgto", false, true);

            MappingTable.AddField("NUDIEN", "_numDiasNovaEntrada", false, false);

            MappingTable.AddField("IDDPQT", "_idfRegraDescontoQuantidade", false, true);
            MappingTable.AddField("IDCEMB", "_idfEmbalagemListaProdutos", false, true);

            MappingTable.AddField("IDABPE", "_idfExibeProdutosFilialAberturaPedido", false, true);
            MappingTable.AddField("IDPDFI", "_idfConsideraDescQuantDescMaxFinal", false, true);
            MappingTable.AddField("IDPRPS", "_idfFiltraProdutoPasta", false, true);
            MappingTable.AddField("IDBAI", "_idfUtilizaTabBairros", false, true);

            MappingTable.AddField("IDTBCL", "_idfIncluiTabPrecosPadraoCliNovo", false, true);
            // Table code column paired with the IDTBCL flag on the line before.
            MappingTable.AddField("CDTAB", "_codigoTabPrecosPadraoCliNovo", false, true);
            MappingTable.AddField("IDVLQM", "_idfInibeValidacaoQtdMultiplaTroca", false, true);
            MappingTable.AddField("IDCATA", "_idfUtilizaVisaoCatalogo", false, true);

            MappingTable.AddField("IDBUCP", "_idfTipoBusca", false, true);
            MappingTable.AddField("IDPCCA", "_idfPercDescCabecalho", false, true);
            MappingTable.AddField("PCDCMX", "_percDescMaxCabecalho", false, true);

            MappingTable.AddField("IDARTR", "_idfArredondaTrucaIpiSt", false, true);
            MappingTable.AddField("IDIMPF", "_idfImpostoPessoaFisica", false, true);

            MappingTable.AddField("IDEXCC", "_idfExibeCondComercialCabPed", false, true);
            MappingTable.AddField("IDECPC", "_idfExibeCondPrecoCabPed", false, true);

            MappingTable.AddField("IDFORM", "_idfFormaPgtoCabPed", false, true);
            MappingTable.AddField("IDEBPO", "_idfExibeBLProdEmOferta", false, true);
            MappingTable.AddField("IDRVTL", "_idfRegraVlrTabLivroPreco", false, true);

            MappingTable.AddField("IDFCPV", "_idfCndPgtoRelacionadaVend", false, true);
            MappingTable.AddField("IDEND", "_idfUtilizaTabEndereco", false, true);

            MappingTable.AddField("IDEMPD", "_idfSolicitaConfirmacaoEmail", false, true);
            MappingTable.AddField("IDMIMP", "_idfUtilizaModuloImpressao", false, true);
            MappingTable.AddField("IDEENT", "_idfExibeEndEntregaCabPed", false, true);

            MappingTable.AddField("IDPVUN", "_idfNegociaVlrUnit", false, true);
            // NUARVP fills the int _numCasasDecimais, while IDARVP further down fills the string
            // _idfModoArredondamento.
            MappingTable.AddField("NUARVP", "_numCasasDecimais", false, true);

            MappingTable.AddField("IDCSKU", "_idfBuscaSKU", false, true);
            MappingTable.AddField("IDFORN", "_idfBuscaFornecedor", false, true);
            MappingTable.AddField("IDPPGR", "_idfProdPertenceVariosGr", false, true);
            MappingTable.AddField("IDEPSE", "_idfExibeLegendaCorProdutoSemEstoque", false, true);
            MappingTable.AddField("IDPPOC", "_idfExibeProdPositivadoCli", false, true);
            MappingTable.AddField("IDEBNF", "_idfEnvTabItBonificados", false, true);
            MappingTable.AddField("IDPSST", "_idfExibeVlrSemST", false, true);
            MappingTable.AddField("IDENEP", "_idfCadEndEntrega", false, true);

            MappingTable.AddField("IDEPOS", "_idfExibeProdPositivadoMesCorrente", false, true);

            // The maximum lengths are ints and the titles on the next lines are strings; all four
            // are exposed separately and not combined here.
            MappingTable.AddField("NUTMN1", "_tamanhoMaxNota1", false, true);
            MappingTable.AddField("NUTMN2", "_tamanhoMaxNota2", false, true);
            MappingTable.AddField("DSTTN1", "_tituloNota1", false, true);
            MappingTable.AddField("DSTTN2", "_tituloNota2", false, true);

            MappingTable.AddField("IDFAB", "_idfSelecionaProdutoFabricante", false, true);
            MappingTable.AddField("IDCRPR", "_idfSelecionaProdutoCaracteristica", false, true);
            MappingTable.AddField("IDSIMI", "_idfFiltraProdutoComSimilar", false, true);

            MappingTable.AddField("IDMINP", "_idfMantemPedidoMinimizado", false, true);
            MappingTable.AddField("IDENOC", "_idfTamanhoNumeroOrdemCompra", false, true);

            MappingTable.AddField("IDAPLI", "_idfBuscaAplicacao", false, true);
            MappingTable.AddField("IDBCAD", "_idfBuscaCargaAposDescarga", false, true);

            MappingTable.AddField("IDDQPP", "_idfDescQuantProdPromocao", false, true);
            MappingTable.AddField("IDMSUP", "_idfHabilitaModuloAdminVenda", false, true);
            MappingTable.AddField("IDDBCB", "_idfDinBuscaCodBarras", false, true);
            MappingTable.AddField("IDEBCB", "_idfExibeBuscaCodBarras", false, true);
            // DSTAG fills the license tag, which is exposed as plain text.
            MappingTable.AddField("DSTAG", "_tagLicenca", false, true);
            MappingTable.AddField("IDCLPD", "_idfContadorIrrestrito", false, true);
            MappingTable.AddField("IDPRES", "_idfProdutosSemEstoque", false, true);
            MappingTable.AddField("IDOBS", "_idfTamanhoObservacaoCli", false, true);
            MappingTable.AddField("IDCHPQ", "_idfPesquisa", false, true);
            MappingTable.AddField("IDDSPD", "_idfTipoValidacaoDescMaximoPedido", false, true);
            MappingTable.AddField("IDELEB", "_idfExibeLegendaEstoqueBaixo", false, true);
            MappingTable.AddField("IDEXSQ", "_idfExibeItensNaSequenciaInsercao", false, true);
            MappingTable.AddField("IDFAM", "_idfExibeBuscaProdutoPorFamilia", false, true);
            MappingTable.AddField("IDAPF", "_idfAplicaPercentualFrete", false, true);
            MappingTable.AddField("IDEIME", "_idfOcultaImpostoEmail", false, true);
            MappingTable.AddField("IDVCC", "_idfValCest", false, true);
            MappingTable.AddField("IDBQCD", "_idfDinamicaBuscaCodProd", false, true);
            MappingTable.AddField("IDPLAT", "_idfValidaPlataforma", false, true);
            MappingTable.AddField("IDPIIA", "_idfPermiteImpArquivo", false, true);
            MappingTable.AddField("IDFPCA", "_idfExibicaoProdutosCatalogo", false, true);
            MappingTable.AddField("IDEXOP", "_idExiObserPedOrc", false, true);
            MappingTable.AddField("IDARVP", "_idfModoArredondamento", false, true);
            // Last registration; every column must be added before LoadSemChave runs below,
            // because that call reads the row into the fields listed so far.
            MappingTable.AddField("IDEPFX", "_idfExibeLegendaProdFix", false, true);

            try
            {
                // Reads the parameter row into the mapped fields. It runs inside the constructor,
                // so simply creating an instance queries the database.
                LoadSemChave();
            }
            catch (Exception e)
            {
                // The message is logged at DINAMICA_DE_USO level before deciding whether to
                // continue; the decision is then logged at ERRO level.
                MDN_GlobalVars.EscreveLogGeral("Erro ao carregar os parâmetros globais: "+e.Message, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                // When the load version differs from the system version, the exception is
                // swallowed and the object is kept. Every field then holds whatever it had when
                // the failure occurred, which may be only its initializer.
                if (MDN_GlobalVars.VersaoCargaDiferente)
                {
                    MDN_GlobalVars.EscreveLogGeral("A versão da carga é diferente da versão do sistema. O sistema continuará a execução", Ldx_Log.EN_NiveisLog.ERRO);                    
                }
                else
                {
                    MDN_GlobalVars.EscreveLogGeral("A versão da carga é igual à versão do sistema. Será lançada uma exceção", Ldx_Log.EN_NiveisLog.ERRO);
                    // Bare throw rethrows the original exception with its stack trace, so the
                    // constructor fails and the caller receives no instance.
                    throw;
                }
            }
        }

        #region [ Propriedades ]
        /// <summary>
        /// Key value read from CDRGST; it has no setter and only the load changes it.
        /// </summary>
        public string Codigo
        {
            get
            {
                return _codigo;
            }
        }

       private MDN_Usuario _usuario;
        /// <summary>
        /// Builds the user from _codUsuario on first read and caches it. Later reads return the
        /// same object even if _codUsuario changes afterwards.
        /// </summary>
        public MDN_Usuario Usuario
        {
            get
            {
                // The null check is what makes creation lazy; there is no locking, so two threads
                // reading at once could each create an MDN_Usuario.
                if (_usuario == null)
                {
                    _usuario = new MDN_Usuario(_codUsuario);
                }

                return _usuario;
            }

        }
        /// <summary>
        /// Filled by the QTCOTA mapping; stays 0 when the column is not loaded.
        /// </summary>
        private decimal _cotaMidia;
        public decimal CotaMidia
        {
            get
            {
                return _cotaMidia;
            }
        }
        public DateTime DataCarga
        {
            get { return _dataCarga; }
        }
        public DateTime DataCargaValidade
        {
            get { return _dataCargaValidade; }
        }
        public DateTime DataRuptura
        {
            get { return _dataRuptura; }
        }
        /// <summary>
        /// Example: "1" gives true; "0", "" or "S" give false.
        /// </summary>
        public bool IdfCaixaPostal
        {
            get { return (_idfCaixaPostal == "1"); }
        }
        public bool IdfCalculaIPI
        {
            get { return (_idfCalculaIPI == "1"); }
        }
        /// <summary>
        /// Int32.Parse throws on empty or non-numeric text, and that exception reaches the caller.
        /// A numeric value with no matching enum member is still cast without error.
        /// </summary>
        public EN_Calculo_Sub_Tribu IdfCalculaST
        {
            get { return (EN_Calculo_Sub_Tribu)(Int32.Parse(_idfCalculaST)); }
        }
        public string IdfDiaVisita
        {
            get { return _idfDiaVisita; }
        }
        public EN_ModuloPedido IdfModuloPedido
        {
            // Unlike the other enum getters, any parse failure here is caught and mapped to
            // EN_ModuloPedido.INDEFINIDO; for example "" or "X" gives INDEFINIDO instead of
            // throwing.
            get { try { return (EN_ModuloPedido)(Int32.Parse(_idfModuloPedido)); } catch { return EN_ModuloPedido.INDEFINIDO; } }
        }
        public bool IdfMotivoExclusao
        {
            get { return (_idfMotivoExclusao == "1"); }
        }
        public bool IdfMuralEntrada
        {
            get { return (_idfMuralEntrada == "1"); }
        }
        /// <summary>
        /// Returned as raw text; no conversion is applied.
        /// </summary>
        public string IdfRotValCarga
        {
            get { return _idfRotValCarga; }
        }
        public string IdfSemana
        {
            get { return _idfSemana; }
        }
        public string NomeEmpresa
        {
            get { return _nomeEmpresa; }
        }
        /// <summary>
        /// Filled from NUDRPD; 0 when not loaded.
        /// </summary>
        private int _numDiasManutencao =0;
        public int NumDiasManutencao
        {
            get { return _numDiasManutencao; }
        }
        /// <summary>
        /// Defaults to 1 rather than 0, so NumQtdBackup reports one backup when NUBCK is not
        /// loaded.
        /// </summary>
        private int _numQtdBackup = 1;
        public int NumQtdBackup
        {
            get { return _numQtdBackup; }
        }
        /// <summary>
        /// Version text from NUVERS; an empty string when not loaded.
        /// </summary>
        private string _versao = "";
        public string Versao
        {
            get { return _versao; }
        }
        public bool IdfUtilizaTabBloqueio
        {
            get { return (_idfUtilizaTabBloqueio == "1"); }
        }
        public bool IdfUtilizaTabCidade
        {
            get { return (_idfUtilizaTabCidade == "1"); }
        }
        public bool IdfRetiraZerosEsquerda
        {
            get { return (_idfRetiraZerosEsquerda == "1"); }
        }

        public bool IdfExibeTipoPedido
        {
            get { return (_idfExibeTipoPedido == "1"); }
        }
        public bool IdfUtilizaDerivacao
        {
            get { return (_idfUtilizaDerivacao == "1"); }
        }
        /// <summary>
        /// This property and the next return the same MDN_Diretorios.DirMidia_Layout path; neither
        /// reads anything from the parameter row.
        /// </summary>
        public string DirImgWindows
        {
            get { return MDN_Diretorios.DirMidia_Layout; }
        }
        public string DirImgWindowsHandheld
        {
            get { return MDN_Diretorios.DirMidia_Layout; }
        }

        /// <summary>
        /// Returns the text of _idfFreteFOB (column IDPCFR) unchanged, so callers see "0", "1" or
        /// any other stored value.
        /// </summary>
        public string IdfFrete
        {
            get { return _idfFreteFOB; }
        }
        private decimal _percMaxFreteFOB;
        public  decimal PercMaxFreteFOB
        {
            get { return _percMaxFreteFOB; }
        }
        private int _numDiasDataDesejada;
        public  int NumDiasDataDesejada
        {
            get { return _numDiasDataDesejada; }
        }
        private int _numDiasManutencaoOrcamentos;
        public  int NumDiasManutencaoOrcamentos
        {
            get { return _numDiasManutencaoOrcamentos; }
        }
        public string IdfExibeVendasAnterioresCli
        {
            get { return _idfExibeVendasAnterioresCli; }
        }
        /// <summary>
        /// The profile parameter takes priority: when
        /// MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo is "1" this returns false whatever
        /// IDUNAL holds. Otherwise it is true only for "1". It reads the profile on every call, so
        /// the profile must already be set.
        /// </summary>
        public bool IdfUtilizaUnidAlternativas
        {
            get
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "1")
                {
                    return false;
                }
                else
                {
                    return (_idfUtilizaUnidAlternativas == "1");
                }
            }
        }
        public bool IdfUtilizaMarcVlCompPesqPrec
        {
            get { return (_idfUtilizaMarcVlCompPesqPrec == "1"); }
        }
        public bool IdfDesabilitaPrioridadeDeEntrega
        {
            get { return (_idfDesabilitaPrioridadeDeEntrega == "1"); }
        }
        /// <summary>
        /// Filled from QTMXPD; 0 when not loaded.
        /// </summary>
        private int _qtdMaxItensPedido;
        public  int QtdMaxItensPedido
        {
            get { return _qtdMaxItensPedido; }
        }
        public bool IdfColunaPrecoPrazoMedio
        {
            get { return (_idfColunaPrecoPrazoMedio == "1"); }
        }
        public bool IdfExibeObsInterna2
        {
            get { return (_idfExibeObsInterna2 == "1"); }
        }
        public bool IdfIncDecPedido
        {
            get { return (_idfIncDecPedido == "1"); }
        }
        /// <summary>
        /// Decimal amount from VLIDVV that goes with the IdfIncDecPedido flag above.
        /// </summary>
        private decimal _vlrIncDecPedido;
        public  decimal VlrIncDecPedido
        {
            get { return _vlrIncDecPedido; }
        }
        /// <summary>
        /// Int filled from IDCOND; its getter returns the number directly, with no "1" comparison.
        /// </summary>
        private int _idfPrazoMedio;
        public  int IdfPrazoMedio
        {
            get { return _idfPrazoMedio; }
        }
        public bool IdfFiltroProdutosVendedorGrupos
        {
            get { return (_idfFiltroProdutosVendedorGrupos == "1"); }
        }
        /// <summary>
        /// Raw text from IDFLCL, not converted to bool.
        /// </summary>
        public string IdfExibeFiliaisCliente
        {
            get { return _idfExibeFiliaisCliente; }
        }
        public bool IdfRatearDescPePedido
        {
            get { return (_idfRatearDescPePedido == "1"); }
        }
        public bool IdfExibeVolumeTotal
        {
            get { return (_idfExibeVolumeTotal == "1"); }
        }
        public string IdfFiltroDataDemonstrativoPgto
        {
            get { return _idfFiltroDataDemonstrativoPgto; }
        }
        public string IdfRegraDescontoQuantidade
        {
            get { return _idfRegraDescontoQuantidade; }
        }
        public string IdfEmbalagemListaProdutos
        {
            get { return _idfEmbalagemListaProdutos; }
        }
        public bool IdfFiltraProdutoPasta
        {
            get { return (_idfFiltraProdutoPasta == "1"); }
        }
        /// <summary>
        /// Filled from NUDIEN; 0 when not loaded.
        /// </summary>
        private int _numDiasNovaEntrada;
        public  int NumDiasNovaEntrada
        {
            get { return _numDiasNovaEntrada; }
        }
        public bool IdfExibeProdutosFilialAberturaPedido
        {
            get { return (_idfExibeProdutosFilialAberturaPedido == "1"); }
        }

        public bool IdfUtilizaTabBairros
        {
            get { return (_idfUtilizaTabBairros == "1"); }
        }

        /// <summary>
        /// Boolean flag from IDTBCL; CodigoTabPrecosPadraoCliNovo below holds the matching table
        /// code as text.
        /// </summary>
        public bool IdfIncluiTabPrecosPadraoCliNovo
        {
            get { return (_idfIncluiTabPrecosPadraoCliNovo == "1"); }
        }

        public string CodigoTabPrecosPadraoCliNovo
        {
            get { return _codigoTabPrecosPadraoCliNovo; }
        }
        public bool IdfInibeValidacaoQtdMultiplaTroca
        {
            get { return (_idfInibeValidacaoQtdMultiplaTroca == "1"); }
        }

        public bool IdfConsideraDescQuantDescMaxFinal
        {
            get { return (_idfConsideraDescQuantDescMaxFinal == "1"); }
        }

        public bool IdfUtilizaVisaoCatalogo
        {
            get { return (_idfUtilizaVisaoCatalogo == "1"); }
        }

        public string IdfTipoBusca
        {
            get { return _idfTipoBusca; }
        }

        public bool IdfPercDescCabecalho
        {
            get { return (_idfPercDescCabecalho == "1"); }
        }

        /// <summary>
        /// Decimal from PCDCMX, paired with the IdfPercDescCabecalho flag above.
        /// </summary>
        private decimal _percDescMaxCabecalho;
        public  decimal PercDescMaxCabecalho
        {
            get { return _percDescMaxCabecalho; }
        }
        /// <summary>
        /// Raw text from IDARTR, returned unchanged.
        /// </summary>
        public string IdfArredondaTrucaIpiSt
        {
            get { return _idfArredondaTrucaIpiSt; }
        }

        public bool IdfImpostoPessoaFisica
        {
            get { return (_idfImpostoPessoaFisica == "1"); }
        }
        public bool IdfExibeCondComercialCabPed
        {
            get { return (_idfExibeCondComercialCabPed == "1"); }
        }
        public bool IdfExibeCondPrecoCabPed
        {
            get { return (_idfExibeCondPrecoCabPed == "1"); }
        }

        public string IdfFormaPgtoCabPed
        {
            get { return _idfFormaPgtoCabPed; }
        }
        public bool IdfExibeBLProdEmOferta
        {
            get { return (_idfExibeBLProdEmOferta == "1"); }
        }

        public string IdfRegraVlrTabLivroPreco
        {
            get { return _idfRegraVlrTabLivroPreco; }
        }

        public bool IdfCndPgtoRelacionadaVend
        {
            get { return (_idfCndPgtoRelacionadaVend == "1"); }
        }
        public bool IdfUtilizaTabEndereco
        {
            get { return (_idfUtilizaTabEndereco == "1"); }
        }

        /// <summary>
        /// Returned as text, not bool, although most neighbouring flags are converted.
        /// </summary>
        public string IdfSolicitaConfirmacaoEmail
        {
            get { return _idfSolicitaConfirmacaoEmail; }
        }
        public bool IdfUtilizaModuloImpressao
        {
            get { return (_idfUtilizaModuloImpressao == "1"); }
        }
        public bool IdfExibeEndEntregaCabPed
        {
            get { return (_idfExibeEndEntregaCabPed == "1"); }
        }

        public bool IdfNegociaVlrUnit
        {
            get { return (_idfNegociaVlrUnit == "1"); }
        }
        /// <summary>
        /// Int from NUARVP; 2 when the column was not loaded.
        /// </summary>
        public int NumCasasDecimais
        {
            get { return _numCasasDecimais; }
        }
        public bool IdfBuscaSKU
        {
            get { return (_idfBuscaSKU == "1"); }
        }
        public bool IdfBuscaFornecedor
        {
            get { return (_idfBuscaFornecedor == "1"); }
        }
        public bool IdfProdPertenceVariosGr
        {
            get { return (_idfProdPertenceVariosGr == "1"); }
        }
        public bool IdfExibeLegendaCorProdutoSemEstoque
        {
            get { return (_idfExibeLegendaCorProdutoSemEstoque == "1"); }
        }
        public bool IdfExibeProdPositivadoCli
        {
            get { return (_idfExibeProdPositivadoCli == "1"); }
        }
        /// <summary>
        /// Public name differs from its field: it reads _idfEnvTabItBonificados (column IDEBNF).
        /// </summary>
        public bool IdfEnviaTabelaItensBonificados
        {
            get { return (_idfEnvTabItBonificados == "1"); }
        }
        public bool IdfExibeVlrSemST
        {
            get { return (_idfExibeVlrSemST == "1"); }
        }
        public bool IdfCadEndEntrega
        {
            get { return (_idfCadEndEntrega == "1"); }
        }

        public bool IdfExibeProdPositivadoMesCorrente
        {
            get { return (_idfExibeProdPositivadoMesCorrente == "1"); }
        }

        /// <summary>
        /// Int from NUTMN1; 0 when not loaded. The same applies to _tamanhoMaxNota2 from NUTMN2.
        /// </summary>
        private int _tamanhoMaxNota1;
        public  int TamanhoMaxNota1
        {
            get { return _tamanhoMaxNota1; }
        }
        private int _tamanhoMaxNota2;
        public  int TamanhoMaxNota2
        {
            get { return _tamanhoMaxNota2; }
        }
        public string TituloNota1
        {
            get { return _tituloNota1; }
        }
        public string TituloNota2
        {
            get { return _tituloNota2; }
        }
        public bool IdfSelecionaProdutoFabricante
        {
            get { return (_idfSelecionaProdutoFabricante == "1"); }
        }
        public bool IdfSelecionaProdutoCaracteristica
        {
            get { return (_idfSelecionaProdutoCaracteristica == "1"); }
        }
        public bool IdfFiltraProdutoComSimilar
        {
            get { return (_idfFiltraProdutoComSimilar == "1"); }
        }
        public bool IdfMantemPedidoMinimizado
        {
            get { return (_idfMantemPedidoMinimizado == "1"); }
        }
        /// <summary>
        /// Raw text from IDENOC, although the name reads like a size; callers interpret it.
        /// </summary>
        public string IdfTamanhoNumeroOrdemCompra
        {
            get { return _idfTamanhoNumeroOrdemCompra; }
        }
        public bool IdfBuscaAplicacao
        {
            get { return (_idfBuscaAplicacao == "1"); }
        }

        public string IdfBuscaCargaAposDescarga
        {
            get { return _idfBuscaCargaAposDescarga; }
        }
        public bool IdfDescQuantProdPromocao
        {
            get { return (_idfDescQuantProdPromocao == "1"); }
        }
        public bool IdfHabilitaModuloAdminVenda
        {
            get { return (_idfHabilitaModuloAdminVenda == "1"); }
        }
        /// <summary>
        /// Int32.Parse without a fallback, so empty or non-numeric text in IDDBCB throws when this
        /// is read.
        /// </summary>
        public EN_BuscaCodBarras IdfDinBuscaCodBarras
        {
            get { return (EN_BuscaCodBarras)(Int32.Parse(_idfDinBuscaCodBarras)); }
        }
        /// <summary>
        /// Text from IDEBCB, returned unchanged; IdfDinBuscaCodBarras above parses a different
        /// column.
        /// </summary>
        public string IdfExibeBuscaCodBarras
        {
            get { return _idfExibeBuscaCodBarras; }
        }
        public string TagLicenca
        {
            get { return _tagLicenca; }
        }
        public bool IdfContadorIrrestrito
        {
            get { return (_idfContadorIrrestrito=="1"); }
        }
        /// <summary>
        /// Raw text from IDPRES, so callers can tell apart values beyond "0" and "1".
        /// </summary>
        public string IdfProdutosSemEstoque
        {
            get { return _idfProdutosSemEstoque; }
        }
        public string IdfTamanhoObservacaoCli
        {
            get { return _idfTamanhoObservacaoCli; }
        }
        public bool IdfPesquisa
        {
            get { return (_idfPesquisa == "1"); }
        }
        public bool IdfExibeLegendaEstoqueBaixo
        {
            get { return (_idfExibeLegendaEstoqueBaixo == "1"); }
        }
        /// <summary>
        /// Parses IDDSPD into EN_TipoValidacaoDescontoMaximoPedido; non-numeric text throws.
        /// </summary>
        public EN_TipoValidacaoDescontoMaximoPedido IdfTipoValidacaoDescMaximoPedido
        {
            get { return (EN_TipoValidacaoDescontoMaximoPedido)(Int32.Parse(_idfTipoValidacaoDescMaximoPedido)); }
        }
        public bool IdfExibeItensNaSequenciaInsercao
        {
            get { return (_idfExibeItensNaSequenciaInsercao == "1"); }
        }
        public bool IdfExibeBuscaProdutoPorFamilia
        {
            get { return (_idfExibeBuscaProdutoPorFamilia == "1"); }
        }

        /// <summary>
        /// Parses IDAPF into EN_TipoAplicacaoPercentualFrente; the default "0" gives the enum's
        /// zero value.
        /// </summary>
        public EN_TipoAplicacaoPercentualFrente IdfAplicaPercentualFrete
        {
            get { return (EN_TipoAplicacaoPercentualFrente)(Int32.Parse(_idfAplicaPercentualFrete)); }
        }
        public bool IdfOcultaImpostoEmail
        {
            get { return (_idfOcultaImpostoEmail == "1"); }
        }
        public bool IdfValCest
        {
            get { return (_idfValCest == "1"); }
        }

        /// <summary>
        /// Parses IDBQCD; empty or non-numeric text throws FormatException.
        /// </summary>
        public EN_DinamicaBuscaCodProd IdfDinamicaBuscaCodProd
        {
            get { return (EN_DinamicaBuscaCodProd)(Int32.Parse(_idfDinamicaBuscaCodProd)); }
        }
        public bool IdfValidaPlataforma
        {
            get { return (_idfValidaPlataforma == "1"); }
        }

        public bool IdfPermiteImpArquivo
        {
            get { return (_idfPermiteImpArquivo == "1"); }
        }
        /// <summary>
        /// Parses IDFPCA into EN_ListaProdutosCatalogo with the same Int32.Parse rule as the other
        /// enum getters.
        /// </summary>
        public EN_ListaProdutosCatalogo IdfExibicaoProdutosCatalogo
        {
            get { return (EN_ListaProdutosCatalogo)(Int32.Parse(_idfExibicaoProdutosCatalogo)); }
        }
        /// <summary>
        /// Reads _idExiObserPedOrc (column IDEXOP); only "1" gives true.
        /// </summary>
        public bool IdExiObserPedOrc
        {
            get { return (_idExiObserPedOrc == "1"); }
        }
        /// <summary>
        /// Parses the IDARVP text into EN_ModoArredondamento; an invalid value throws here, not at
        /// load time.
        /// </summary>
        public EN_ModoArredondamento IdfModoArredondamento 
        {
            get { return (EN_ModoArredondamento)(Int32.Parse(_idfModoArredondamento)); }
        }
        public bool IdfExibeLegendaProdFix
        {
            get { return (_idfExibeLegendaProdFix == "1"); }
        }
        /// <summary>
        /// Backed by _idfGeraLog, which has no column in the mapping table, so loading never
        /// changes what this returns.
        /// </summary>
        public Boolean GeraLog
        {
            get { return (_idfGeraLog == "1"); }
        }
        #endregion
    }
}
