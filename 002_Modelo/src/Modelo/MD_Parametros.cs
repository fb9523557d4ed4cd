/*
 * Holds one row of profile parameters from the TMVSPARAM table and exposes each column as a typed
 * property. The parameterless constructor only builds the column-to-field map. The constructor
 * that takes a profile code first runs that map, then stores the code in _codigoPerfil and calls
 * the inherited Load. For any column a load does not set, or when a failed load is tolerated, each
 * field keeps its initializer, mostly "0". Getters turn the stored text into bools by comparing it
 * with AppUtils.Generico.LIGADO or "1", into enums by a cast or parse, or return it as is; Perfil
 * and FilialPadrao build related model objects on first use and cache them. IdfAplicaPromocao is
 * the one getter that also reads the shared MDN_GlobalVars.ParametrosPerfil instance.
 */
using System;

namespace Modelo {
    /// <summary>
    /// Fields in the Propriedades region hold the raw column values, the Dados region converts them
    /// on each read, and the Construtores region ties each field to a column by its name as a
    /// string.
    /// </summary>
    public class MD_Parametros : Persistencia.ModelBase {
        #region Propriedades
        /// <summary>
        /// Profile code, the only field mapped with true as the third AddField argument. The second
        /// constructor assigns it before calling Load, and Perfil reads it the first time it is
        /// requested.
        /// </summary>
        private string _codigoPerfil = "0";
        private string _codEmpresa = "0";
        /// <summary>
        /// Default branch code. FilialPadrao passes it to MD_CadFilial only on first access, so a
        /// value assigned after that first call is not reflected in the cached object.
        /// </summary>
        private string _codFilialPadrao = "0";
        /// <summary>
        /// Most idf fields below are text flags. Their bool getters are true only on an exact,
        /// case-sensitive string match with AppUtils.Generico.LIGADO or with "1", so any other
        /// stored text, or null, reads as false.
        /// </summary>
        private string _idfAplicaDesconto = "0";
        private string _idfAplicaDescVIP = "0";
        private string _idfAplicaEncargoCondPag = "0";
        private string _idfAplicaPromocao = "0";
        private string _idfAplicarAcrescimo = "0";
        private string _idfApresentaInfAdicPredTroca = "0";
        private string _idfApresentaMediaVendaQtd = "0";
        private string _idfApresentaPercComissao = "0";
        private string _idfApresentaPesoTotalResumo = "0";
        private string _idfApresentaVlrTotalPorPeso = "0";
        private string _idfAtualizaSaldoCarregamento = "0";
        private string _idfBloqDescMaxExcedido = "0";
        private string _idfBloqPendenciaGrupoCliente = "0";
        private string _idfBloqProdConsumoInterno = "0";
        private string _idfBonificacaoAmarradaVenda = "0";
        private string _idfClienteForaDia = "0";
        private string _idfConsidBonificacaoDebito = "0";
        private string _idfDescargaClienteNaoVisitado = "0";
        private string _idfEstourarAcrescMaxItem = "0";
        /// <summary>
        /// Stored as an int, not text. IdfEstourarDescMaxItem casts it straight to
        /// AppUtils.EN_RegraEstouroDesconto, so a stored number with no matching enum member passes
        /// through unchecked.
        /// </summary>
        private int _idfEstourarDescMaxItem = 0;
        private string _idfExecPesquisaAberturaPed = "0";
        private string _idfFechaPedAbaixoPesoMin = "0";
        private string _idfFiltroCidades = "0";
        private string _idfFiltroDiaVisita = "0";
        private string _idfFiltroTipoSemana = "0";
        private string _idfImprimePedido = "0";
        /// <summary>
        /// Also an int. IdfMantemSaldoDebitoCredito casts it to AppUtils.EN_TipoDebitoCredito
        /// without any range check.
        /// </summary>
        private int _idfMantemSaldoDebitoCredito = 0;
        private string _idfOcultaEstoquePedido = "0";
        private string _idfPedAbaixoVlrMin = "0";
        private string _idfPedBonifSemVenda = "0";
        private string _idfPermiteEscolherCentroDist = "0";
        private string _idfPermiteInformarCliRecebedor = "0";
        private string _idfPedExcedLimCredito = "0";
        private string _idfPedExcedVlrMaxDebito = "0";
        private string _idfPedExcedVlrMaxERP = "0";
        private string _idfPedidoClienteBloqueado = "0";
        private string _idfPedidoClienteNovo = "0";
        private string _idfPedInadimplenciaVencida = "0";
        private string _idfPedItensAbaixoMinCondPag = "0";
        private string _idfPerfil = "0";
        private string _idfPermiteAcrescPromocao = "0";
        private string _idfPermiteDescAdicional = "0";
        private string _idfPermiteDescargaSaldoNeg = "0";
        private string _idfPermiteDesconto = "0";
        private string _idfPermiteDescontoCascata = "0";
        private string _idfPermiteDescontoPedTroca = "0";
        private string _idfPermiteDescPromocao = "0";
        private string _idfPermiteDescTituloVencido = "0";
        private string _idfPermiteFretePedido = "0";
        private string _idfPermiteSaldoNegativoItem = "0";
        private string _idfPrioridadeDescontoMax = "0";
        private string _idfProgDataFaturamento = "0";
        /// <summary>
        /// The IdfTipoTabelaPrecos getter returns this field. IdfAplicaPromocao compares that
        /// property, read from the global parameters object, with "3".
        /// </summary>
        private string _idfTabPrecoCabecalhoPedido = "0";
        private string _idfTipoCalculoDebitoCredito = "0";
        private string _idfTipoDescontoBonificacao = "0";
        private string _idfTipoManterSaldoDebitoCredito = "0";
        private string _idfTipoRestricaoBonifGrupoProd = "0";
        private string _idfTipoSaldoConsolidade = "0";
        private string _idfTipoTransmissaoAutomatica = "0";
        private string _idfTipoTroca = "0";
        private string _idfUtilizaFiliais = "0";
        private string _idfValidaDescFaixaPeso = "0";
        private string _idfValidaEstoqueMedio = "0";
        private string _idfVerifCondPagInicioPed = "0";
        private string _idfVerificaGrupoProdMaxBonifc = "0";
        private string _idfVerificaResticaoProdBonifc = "0";
        private int _numDiasInadimplencia = 0;
        private int _numDiasTolerBloqDesc = 0;
        private int _numMaxDiasProgDataFatu = 0;
        private int _numPedTransmissaoAutomatica = 0;
        /// <summary>
        /// Starts at 1, not 0, so NumValCarga reports 1 when no value was loaded.
        /// </summary>
        private int _numValCarga = 1;
        private decimal _percAdicionalProdCB = 0;
        private decimal _percAdicionalProdNormal = 0;
        private decimal _percDescMaxPedido = 0;
        private decimal _percMaxBonificacao = 0;
        private int _qtdVendaCalcMediaPercTroca = 0;
        /// <summary>
        /// The 0.0000M literal equals zero. Its four decimal places only set the scale of the
        /// stored decimal, which shows if the value is formatted before a load replaces it.
        /// </summary>
        private decimal _vlrMaxBonificacao = 0.0000M;
        private decimal _vlrMaxDebitoPedido = 0;
        private decimal _vlrMinimoPedido = 0;
        private string _idfPermiteDescCascataPePedido = "0";
        private decimal _percMaxDescontoPePedido = 0;
        private string _idfPermitePedidoOrcamento = "0";
        private string _idfQtdeSup32767 = "0";
        private string _idfUtilizaEstoqueFilial = "0";
        private string _idfFechaPedidoDebito = "0";
        private string _idfOcultaDescontoMaximo = "0";
        private string _idfOrdenacaoSeqVis = "0";
        private int _numMaxParcelasPedido = 0;
        private string _idfValidaDescontoTeto = "0";
        private decimal _percDescontoTeto = 0;
        /// <summary>
        /// Built with the decimal(lo, mid, hi, isNegative, scale) constructor: lo 10000 with scale
        /// 2 gives 100.00. PercAcresSaldoDebCred reports that value when nothing was loaded.
        /// </summary>
        private decimal _percAcresSaldoDebCred = new decimal(10000, 0, 0, false, 2);
        private string _idfSelecCFPgto = "0";
        /// <summary>
        /// Integer backing for IdfValorVendaInicial, which casts it to
        /// AppUtils.EN_ValorVendaInicial. The default 0 gives the enum value 0.
        /// </summary>
        private int _idfValorVendaInicial = 0;
        private string _idfExibeTransportadoraPedido = "0";
        private string _idfExibeConsumoInternoPedido = "0";
        /// <summary>
        /// Kept as text, but IdfSelecaoTabelaPrecos parses it with int.Parse, so it must hold an
        /// integer. Null makes that getter throw ArgumentNullException, and non-numeric text makes
        /// it throw FormatException.
        /// </summary>
        private string _idfSelecaoTabelaPrecos = "0";
        private string _idfVerificaPrazoMedioProduto = "0";
        private decimal _percAdicionalProdMedio = 0;
        private string _idfExibeDadosUltCompraItem = "0";
        private string _idfOcultaResumoPedidoFechamento = "0";
        private string _idfExibeQtdItensIncluidosPedido = "0";
        private string _idfPermiteTransmAutoObrigatoria = "0";
        private string _idfImpressaoModeloResumido = "0";
        private string _idfExibeImagensListaProdutos = "0";
        private string _codCndPgtoPedidoBrinde = "0";
        private string _idfPermitePedidoCliAlterado = "0";
        private string _idfPermiteAlterarExcluirContatos = "0";
        private string _idfExibeImagensPedidosFaturar = "0";
        private string _idfExibeImagensResumoPedido = "0";
        private string _idfExibeImagensAlteracaoProduto = "0";
        private string _idfExibeImagensRelatorioCorte = "0";
        private string _idfExibeImagensStatusPedido = "0";
        private string _idfExibeImagensCodigoSku = "0";
        /// <summary>
        /// Defaults to 100. PercentualMaximoTrocas returns this as an int, unlike the other
        /// percentage fields, which are decimals.
        /// </summary>
        private int _percentualMaximoTrocas = 100;
        private int _qtdMaxCliAtenderForaRota = 0;
        private string _idfDescontoSugestivo = "0";
        private string _idfExibeFiltroPorEmbalagem = "0";
        private string _idfUtilizaIncentivoDC = "0";
        private string _idfMontaRelatorioGrupoProduto = "0";
        private string _idfBuscaProdutoPelaDescricao = "0";
        private string _idfExibeInformacaoProduto = "0";
        private string _idfExibeCorProdutoSemEstoqueTodasFiliais = "0";
        private string _idfObrigObsCab = "0";
        private string _idfPreencheEmailEmBranco = "0";
        /// <summary>
        /// One of two text fields that start at "1" (the other is _idfFiltroTipoPedido), so
        /// IdfExibeTecAut is true unless a loaded value replaces it.
        /// </summary>
        private string _idfExibeTecAut = "1";
        private string _idfExibeLstProdPosNeg = "0";
        private string _idfUtiTabPrecoEquipe = "0";
        private string _idfUtiTabPrecoClienteSemST = "0";
        private string _idfSincMsgAbPed = "0";
        private string _idfValidaQtdMaxProdCli = "0";
        private string _coletaGPS = "0";
        /// <summary>
        /// Defaults to 60. Besides a load, the public TempoAguardadoPColeta setter can change it.
        /// </summary>
        private int _tempoAguardadoPColeta = 60;
        private string _idfCota = "0";
        private string _idfExibeCMV = "0";
        private string _idfPermiteFechPedSemQtdMin = "0";
        private string _idfExibeMsgAlertaProd = "0";
        private string _idfUtilizaBuscaPorVoz = "0";
        private string _idfExibeSaldoDebitoCreditoTelaItemPedido = "0";
        private string _idfHabltSaldoDebitoCretitoPedOrc = "0";
        private string _idfFiltroRelPedidosAnteriores = "0";
        private string _idfPermiteEnviarEmailOrcamento = "0";
        /// <summary>
        /// Read through Convert.ToInt32 by IdfTipoNF, so "0" yields the enum value 0.
        /// </summary>
        private string _idfTipoNF = "0";
        private string _idfExibeMsgTitDiasInadimplencia = "0";
        private string _idfCalculoMargemBruta = "0";
        private string _idfExibeMsgAtualizaCliente = "0";
        private string _idfConfirmaEmailOrcamento = "0";
        private string _idfExibeQtdadeUnidItemDesejado = "0";
        private string _idfLocalSelCondPgto = "0";
        private string _idfCalcExibePrMedioPed = "0";
        private string _idfValidaMargemMinimaPrecificacao = "0";
        private string _idfValidaAgrupamentoComplementar = "0";
        private string _senhaLiberaDesconto = "";
        private string _idfRegraPromocaoCombo = "0";
        /// <summary>
        /// Starts at "1", so IdfFiltroTipoPedido yields the enum value 1 until a load replaces it.
        /// </summary>
        private string _idfFiltroTipoPedido = "1";
        private string _idfExibeObsResumo = "0";
        private string _idfExibeUltDevolucaoProduto = "0";
        private string _idfValidaRestricoesTabCli = "0";
        private string _idfExibeBuscaProdAberturaPedido = "0";
        private string _idfSenhaTrocarRota = "0";
        private string _idfExibeCodBarraProdutoPedido = "0";
        private string _idfFormaObtencaoMargemMinima = "0";
        private string _idfIncItensCampanha = "0";
        private string _idfBloqCliForaSeq = "0";
        private string _idfPermiteVariosCombosPedido = "0";
        private string _idfAplicaComboAutomaticamente = "0";
        private string _idfBloqueiaInclusaoItemCaixaAberta = "0";
        private string _idfOcultaImpostoTelaItensPedido = "0";
        private string _idfExibeTotalImpostoTelaItensPedido = "0";
        private string _idfExibeVlrPedidoSemImpostoTelaItensPedido = "0";
        private string _idfPermiteAplicarDescontoGlobalItensPedido = "0";
        private decimal _percMaximoDescontoGlobalItensPedido = 0;
        private string _idfPermiteConsultaValidaRoteiro = "0";
        /// <summary>
        /// Starts at 1. Both a load and the NumDiasConsideraClienteRoteiro setter can overwrite it.
        /// </summary>
        private int _numDiasConsideraClienteRoteiro = 1;
        private string _idfExibeVlrPercDesconto = "0";
        private string _desObservacaoEmailOrcamento = "";
        private string _idfPreencheQtdPedidoCopiado = "0";
        private string _idfBloqPedGPSDesativado = "0";
        private string _idfMinutoColetaGPS = "0";
        private string _idfPermitePedidoComplemento = "0";
        private string _idfAplicaPercAcresSeVlrVendaMaiorVlrBaseDC = "0";
        /// <summary>
        /// The only field in this region without an initializer, so CodigoGrupoProduto returns null
        /// until a load assigns it.
        /// </summary>
        private string _codGrupoProduto;
        private string _idExiDescMedPed = "0";
        private string _idfExibeImagensGaleria = "0";
        private string _idfExibeCodigoFabricante = "0";
        private string _idfExibeStatusImportado = "0";
        private string _idfExibeMarca = "0";
        private string _idfExibePedidoCompletoRelPedFat = "0";
        private string _idfOcultaSimilaresNaoNegociaveis = "0";
        private string _idfPermiteEstourarDescPePedido = "0";
        /// <summary>
        /// Public, unlike the other backing fields, so callers can read or replace it directly.
        /// This field and the two after it are the only public fields. Their getters still report
        /// true only for "1".
        /// </summary>
        public string _exibeRegiaCidadeUF = "0";
        public string _exibeNomeFantasiaCNPJ = "0";
        public string _idfExibeMsgResumoDescQuantFechamento = "0";
        private string _idfHideTablePriceAndDiscountPercentage = "0";
        private string _idfDisplaysTotalWeightByProductGroup = "0";

        #endregion Propriedades

        #region DADOS

        /// <summary>
        /// Built lazily: the first call creates MDN_Perfil from the current _codigoPerfil and
        /// caches it in _perfil. Later calls return that same object even if _codigoPerfil has
        /// changed since. Called before any load, it is built from the default "0".
        /// </summary>
        public MDN_Perfil Perfil {
            get {
                if(_perfil == null) {
                    _perfil = new MDN_Perfil(_codigoPerfil);
                }
                return _perfil;
            }
        }
        /// <summary>
        /// Cache behind Perfil. It has no entry in the constructor's map, so it is filled only by
        /// the getter above.
        /// </summary>
        private MDN_Perfil _perfil;

        /// <summary>
        /// Company code as text, returned unchanged. It defaults to "0" and is mapped from CDEMP.
        /// </summary>
        public string CodEmpresa {
            get {
                return _codEmpresa;
            }
        }
        /// <summary>
        /// Same lazy pattern as Perfil: one MD_CadFilial is created from _codFilialPadrao on first
        /// access and reused after that. Like Perfil, it takes whatever code the field holds at
        /// that moment.
        /// </summary>
        public MD_CadFilial FilialPadrao {
            get {
                if(_filialPadrao == null) {
                    _filialPadrao = new MD_CadFilial(_codFilialPadrao);
                }
                return _filialPadrao;
            }
        }
        /// <summary>
        /// Cache behind FilialPadrao. It has no column mapping, so only the getter above sets it.
        /// </summary>
        private MD_CadFilial _filialPadrao;
        /// <summary>
        /// Returned as raw text rather than a bool, so callers interpret each value themselves.
        /// </summary>
        public string IdfAplicaDesconto {
            get {
                return _idfAplicaDesconto;
            }
        }
        /// <summary>
        /// Raw text from IDDVIP, not converted.
        /// </summary>
        public string IdfAplicaDescVIP {
            get {
                return _idfAplicaDescVIP;
            }
        }
        /// <summary>
        /// Raw text from IDENCP. Its mapping passes false as the last AddField argument, unlike
        /// most entries.
        /// </summary>
        public string IdfAplicaEncargoCondPag {
            get {
                return _idfAplicaEncargoCondPag;
            }
        }
        /// <summary>
        /// Returns the stored text only when three checks pass, and AppUtils.Generico.DESLIGADO
        /// otherwise. The stored value must differ from DESLIGADO, this instance's
        /// IdfRegraPromocaoCombo must not be "2", and the global parameters must not combine table
        /// type "3" with selection ITEM. Example: stored "1", combo rule "0", global type "3" with
        /// ITEM gives DESLIGADO; the same values with global type "1" give "1".
        /// </summary>
        public string IdfAplicaPromocao {
            get {
                // The combo rule is read from this instance. A value of "2" turns promotions off
                // whatever the global parameters hold.
                if(_idfAplicaPromocao != AppUtils.Generico.DESLIGADO &&
                    IdfRegraPromocaoCombo != "2") {
                    // This test reads MDN_GlobalVars.ParametrosPerfil, which may be a different
                    // object from this one. Because of the &&, the int.Parse inside
                    // IdfSelecaoTabelaPrecos runs only when the global table type is "3", so bad
                    // selection text throws only in that case.
                    if(MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" &&
                        MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == AppUtils.EN_IdfSelecaoTabelaPreco.ITEM) {
                        return AppUtils.Generico.DESLIGADO;
                    }
                    // When all checks pass, the stored text is returned unchanged, not normalised
                    // to LIGADO.
                    return _idfAplicaPromocao;
                }
                return AppUtils.Generico.DESLIGADO;
            }
        }
        /// <summary>
        /// Reads _idfAplicarAcrescimo, mapped from IDDCAC. The property name and the field name
        /// differ, so trace the column by the field.
        /// </summary>
        public bool IdfPermiteAcrescimo {
            get {
                return _idfAplicarAcrescimo == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// True only when the IDINTR field equals LIGADO.
        /// </summary>
        public bool IdfApresentaInfAdicPredTroca {
            get {
                return _idfApresentaInfAdicPredTroca == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of the IDMDQT column.
        /// </summary>
        public bool IdfApresentaMediaVendaQtd {
            get {
                return _idfApresentaMediaVendaQtd == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of the IDCMTP column.
        /// </summary>
        public bool IdfApresentaPercComissao {
            get {
                return _idfApresentaPercComissao == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDPSTT. Like IDVLPS below, its mapping passes false as the last AddField
        /// argument.
        /// </summary>
        public bool IdfApresentaPesoTotalResumo {
            get {
                return _idfApresentaPesoTotalResumo == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDVLPS.
        /// </summary>
        public bool IdfApresentaVlrTotalPorPeso {
            get {
                return _idfApresentaVlrTotalPorPeso == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDALSL.
        /// </summary>
        public bool IdfAtualizaSaldoCarregamento {
            get {
                return _idfAtualizaSaldoCarregamento == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Returned as raw text, not converted to bool like its neighbours, so it can carry more
        /// than two states.
        /// </summary>
        public string IdfBloqDescMaxExcedido {
            get {
                return _idfBloqDescMaxExcedido;
            }
        }
        /// <summary>
        /// Raw text from IDBQGR.
        /// </summary>
        public string IdfBloqPendenciaGrupoCliente {
            get {
                return _idfBloqPendenciaGrupoCliente;
            }
        }
        /// <summary>
        /// Bool view of IDPRCI.
        /// </summary>
        public bool IdfBloqProdConsumoInterno {
            get {
                return _idfBloqProdConsumoInterno == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Raw text from IDBNVD.
        /// </summary>
        public string IdfBonificacaoAmarradaVenda {
            get {
                return _idfBonificacaoAmarradaVenda;
            }
        }
        /// <summary>
        /// Bool view of IDATFV.
        /// </summary>
        public bool IdfClienteForaDia {
            get {
                return _idfClienteForaDia == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDDBBN.
        /// </summary>
        public bool IdfConsidBonificacaoDebito {
            get {
                return _idfConsidBonificacaoDebito == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDGDSG.
        /// </summary>
        public bool IdfDescargaClienteNaoVisitado {
            get {
                return _idfDescargaClienteNaoVisitado == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDACMX. Its counterpart for discounts, IdfEstourarDescMaxItem, is an enum
        /// rather than a bool.
        /// </summary>
        public bool IdfEstourarAcrescMaxItem {
            get {
                return _idfEstourarAcrescMaxItem == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// A direct int-to-enum cast. A stored number outside the enum's defined members comes back
        /// as an unnamed enum value instead of being rejected.
        /// </summary>
        public AppUtils.EN_RegraEstouroDesconto IdfEstourarDescMaxItem {
            get {
                return (AppUtils.EN_RegraEstouroDesconto)_idfEstourarDescMaxItem;
            }
        }
        /// <summary>
        /// Bool view of IDPESQ.
        /// </summary>
        public bool IdfExecPesquisaAberturaPed {
            get {
                return _idfExecPesquisaAberturaPed == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDPSMN.
        /// </summary>
        public bool IdfFechaPedAbaixoPesoMin {
            get {
                return _idfFechaPedAbaixoPesoMin == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDCIDA.
        /// </summary>
        public bool IdfFiltroCidades {
            get {
                return _idfFiltroCidades == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDCNDV.
        /// </summary>
        public bool IdfFiltroDiaVisita {
            get {
                return _idfFiltroDiaVisita == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDCNSE.
        /// </summary>
        public bool IdfFiltroTipoSemana {
            get {
                return _idfFiltroTipoSemana == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDIMPR.
        /// </summary>
        public bool IdfImprimePedido {
            get {
                return _idfImprimePedido == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Int-to-enum cast of the IDDBCR value, with no range check. Compare
        /// IdfTipoManterSaldoDebitoCredito, which returns text.
        /// </summary>
        public AppUtils.EN_TipoDebitoCredito IdfMantemSaldoDebitoCredito {
            get {
                return (AppUtils.EN_TipoDebitoCredito)_idfMantemSaldoDebitoCredito;
            }
        }
        /// <summary>
        /// Bool view of IDEST.
        /// </summary>
        public bool IdfOcultaEstoquePedido {
            get {
                return _idfOcultaEstoquePedido == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDPDMN.
        /// </summary>
        public bool IdfPedAbaixoVlrMin {
            get {
                return _idfPedAbaixoVlrMin == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDBNVC.
        /// </summary>
        public bool IdfPedBonifSemVenda {
            get {
                return _idfPedBonifSemVenda == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDPDLC.
        /// </summary>
        public bool IdfPedExcedLimCredito {
            get {
                return _idfPedExcedLimCredito == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDMXDB.
        /// </summary>
        public bool IdfPedExcedVlrMaxDebito {
            get {
                return _idfPedExcedVlrMaxDebito == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDPDMB.
        /// </summary>
        public bool IdfPedExcedVlrMaxERP {
            get {
                return _idfPedExcedVlrMaxERP == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDPDBL.
        /// </summary>
        public bool IdfPedidoClienteBloqueado {
            get {
                return _idfPedidoClienteBloqueado == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDPENV.
        /// </summary>
        public bool IdfPedidoClienteNovo {
            get {
                return _idfPedidoClienteNovo == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDPDIN.
        /// </summary>
        public bool IdfPedInadimplenciaVencida {
            get {
                return _idfPedInadimplenciaVencida == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDNRMI.
        /// </summary>
        public bool IdfPedItensAbaixoMinCondPag {
            get {
                return _idfPedItensAbaixoMinCondPag == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Raw text mapped from IDPERF. It is separate from _codigoPerfil, the profile code that
        /// comes from CDPRFL.
        /// </summary>
        public string IdfPerfil {
            get {
                return _idfPerfil;
            }
        }
        public bool IdfPermiteAcrescPromocao {
            get {
                return _idfPermiteAcrescPromocao == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Returned as raw text, although most IdfPermite getters return bools.
        /// </summary>
        public string IdfPermiteDescAdicional {
            get {
                return _idfPermiteDescAdicional;
            }
        }
        /// <summary>
        /// Bool view of IDDSGN.
        /// </summary>
        public bool IdfPermiteDescargaSaldoNeg {
            get {
                return _idfPermiteDescargaSaldoNeg == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDDESC.
        /// </summary>
        public bool IdfPermiteDesconto {
            get {
                return _idfPermiteDesconto == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDDSCA.
        /// </summary>
        public bool IdfPermiteDescontoCascata {
            get {
                return _idfPermiteDescontoCascata == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Reads _idfPermiteDescontoPedTroca, the field mapped to IDDSTR, and returns the text
        /// unchanged.
        /// </summary>
        public string IdfTipoDescontoTroca {
            get {
                return _idfPermiteDescontoPedTroca;
            }
        }
        /// <summary>
        /// Bool view of IDDCPM.
        /// </summary>
        public bool IdfPermiteDescPromocao {
            get {
                return _idfPermiteDescPromocao == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Raw text from IDDCIN, not converted to bool.
        /// </summary>
        public string IdfPermiteDescTituloVencido {
            get {
                return _idfPermiteDescTituloVencido;
            }
        }
        /// <summary>
        /// Bool view of IDCEN.
        /// </summary>
        public bool IdfPermiteEscolherCentroDist {
            get {
                return _idfPermiteEscolherCentroDist == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDRECE.
        /// </summary>
        public bool IdfPermiteInformarCliRecebedor {
            get {
                return _idfPermiteInformarCliRecebedor == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDSEFR.
        /// </summary>
        public bool IdfPermiteFretePedido {
            get {
                return _idfPermiteFretePedido == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDSLNG.
        /// </summary>
        public bool IdfPermiteSaldoNegativoItem {
            get {
                return _idfPermiteSaldoNegativoItem == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Raw text from IDPRDS.
        /// </summary>
        public string IdfPrioridadeDescontoMax {
            get {
                return _idfPrioridadeDescontoMax;
            }
        }
        /// <summary>
        /// Bool view of IDPRDF. NumMaxDiasProgDataFatu holds the related day count.
        /// </summary>
        public bool IdfProgDataFaturamento {
            get {
                return _idfProgDataFaturamento == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Returns _idfTabPrecoCabecalhoPedido (column IDTBCB). IdfAplicaPromocao tests this
        /// property, read from the global parameters, against "3".
        /// </summary>
        public string IdfTipoTabelaPrecos {
            get {
                return _idfTabPrecoCabecalhoPedido;
            }
        }
        /// <summary>
        /// Raw text from IDMCDB.
        /// </summary>
        public string IdfTipoCalculoDebitoCredito {
            get {
                return _idfTipoCalculoDebitoCredito;
            }
        }
        /// <summary>
        /// Raw text from IDDSBN.
        /// </summary>
        public string IdfTipoDescontoBonificacao {
            get {
                return _idfTipoDescontoBonificacao;
            }
        }
        /// <summary>
        /// Raw text from IDSLPO.
        /// </summary>
        public string IdfTipoManterSaldoDebitoCredito {
            get {
                return _idfTipoManterSaldoDebitoCredito;
            }
        }
        /// <summary>
        /// Raw text from IDBNGR.
        /// </summary>
        public string IdfTipoRestricaoBonifGrupoProd {
            get {
                return _idfTipoRestricaoBonifGrupoProd;
            }
        }
        /// <summary>
        /// Raw text from IDCODC.
        /// </summary>
        public string IdfTipoSaldoConsolidade {
            get {
                return _idfTipoSaldoConsolidade;
            }
        }
        /// <summary>
        /// Raw text from IDTCTA. NumPedTransmissaoAutomatica holds the related count.
        /// </summary>
        public string IdfTipoTransmissaoAutomatica {
            get {
                return _idfTipoTransmissaoAutomatica;
            }
        }
        /// <summary>
        /// Raw text from IDTPTR.
        /// </summary>
        public string IdfTipoTroca {
            get {
                return _idfTipoTroca;
            }
        }
        /// <summary>
        /// Bool view of IDFILI.
        /// </summary>
        public bool IdfUtilizaFiliais {
            get {
                return _idfUtilizaFiliais == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDDSPS.
        /// </summary>
        public bool IdfValidaDescFaixaPeso {
            get {
                return _idfValidaDescFaixaPeso == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDVEST.
        /// </summary>
        public bool IdfValidaEstoqueMedio {
            get {
                return _idfValidaEstoqueMedio == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Raw text from IDCPNG.
        /// </summary>
        public string IdfVerifCondPagInicioPed {
            get {
                return _idfVerifCondPagInicioPed;
            }
        }
        /// <summary>
        /// Bool view of IDNGRE.
        /// </summary>
        public bool IdfVerificaGrupoProdMaxBonifc {
            get {
                return _idfVerificaGrupoProdMaxBonifc == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDRPRB.
        /// </summary>
        public bool IdfVerificaResticaoProdBonifc {
            get {
                return _idfVerificaResticaoProdBonifc == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Integer from NRDINA, defaulting to 0.
        /// </summary>
        public int NumDiasInadimplencia {
            get {
                return _numDiasInadimplencia;
            }
        }
        public int NumDiasTolerBloqDesc {
            get {
                return _numDiasTolerBloqDesc;
            }
        }
        public int NumMaxDiasProgDataFatu {
            get {
                return _numMaxDiasProgDataFatu;
            }
        }
        public int NumPedTransmissaoAutomatica {
            get {
                return _numPedTransmissaoAutomatica;
            }
        }
        /// <summary>
        /// Returns 1 when nothing was loaded, because of the field initializer.
        /// </summary>
        public int NumValCarga {
            get {
                return _numValCarga;
            }
        }
        public decimal PercAdicionalProdCB {
            get {
                return _percAdicionalProdCB;
            }
        }
        public decimal PercAdicionalProdNormal {
            get {
                return _percAdicionalProdNormal;
            }
        }
        public decimal PercDescMaxPedido {
            get {
                return _percDescMaxPedido;
            }
        }
        public decimal PercMaxBonificacao {
            get {
                return _percMaxBonificacao;
            }
        }
        public int QtdVendaCalcMediaPercTroca {
            get {
                return _qtdVendaCalcMediaPercTroca;
            }
        }
        /// <summary>
        /// Decimal from VLMXBN. Its default 0.0000M compares equal to 0.
        /// </summary>
        public decimal VlrMaxBonificacao {
            get {
                return _vlrMaxBonificacao;
            }
        }
        public decimal VlrMaxDebitoPedido {
            get {
                return _vlrMaxDebitoPedido;
            }
        }
        /// <summary>
        /// Decimal from VLPEDM. It reads as 0 when not loaded.
        /// </summary>
        public decimal VlrMinimoPedido {
            get {
                return _vlrMinimoPedido;
            }
        }
        /// <summary>
        /// Bool view of IDDCPP.
        /// </summary>
        public bool IdfPermiteDescCascataPePedido {
            get {
                return _idfPermiteDescCascataPePedido == AppUtils.Generico.LIGADO;
            }
        }
        public decimal PercMaxDescontoPePedido {
            get {
                return _percMaxDescontoPePedido;
            }
        }
        /// <summary>
        /// Bool view of IDPORC.
        /// </summary>
        public bool IdfPermitePedidoOrcamento {
            get {
                return _idfPermitePedidoOrcamento == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfQtdeSup32767 {
            get {
                return _idfQtdeSup32767 == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDESFI.
        /// </summary>
        public bool IdfUtilizaEstoqueFilial {
            get {
                return _idfUtilizaEstoqueFilial == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Raw text from IDFPSN, not converted to bool.
        /// </summary>
        public string IdfFechaPedidoDebito {
            get {
                return _idfFechaPedidoDebito;
            }
        }
        /// <summary>
        /// Bool view of IDOCDS.
        /// </summary>
        public bool IdfOcultaDescontoMaximo {
            get {
                return _idfOcultaDescontoMaximo == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDRPSQ.
        /// </summary>
        public bool IdfOrdenacaoSeqVis {
            get {
                return _idfOrdenacaoSeqVis == AppUtils.Generico.LIGADO;
            }
        }
        public int NumMaxParcelasPedido {
            get {
                return _numMaxParcelasPedido;
            }
        }
        /// <summary>
        /// Bool view of IDVPDT. PercDescontoTeto holds the related percentage.
        /// </summary>
        public bool IdfValidaDescontoTeto {
            get {
                return _idfValidaDescontoTeto == AppUtils.Generico.LIGADO;
            }
        }
        public decimal PercDescontoTeto {
            get {
                return _percDescontoTeto;
            }
        }
        /// <summary>
        /// Reports 100.00 from the field initializer when PCASDC was not loaded.
        /// </summary>
        public decimal PercAcresSaldoDebCred {
            get {
                return _percAcresSaldoDebCred;
            }
        }
        /// <summary>
        /// Raw text from IDCOFO.
        /// </summary>
        public string IdfSelecCFPgto {
            get {
                return _idfSelecCFPgto;
            }
        }
        /// <summary>
        /// Int-to-enum cast with no validation. The default 0 gives the enum value 0.
        /// </summary>
        public AppUtils.EN_ValorVendaInicial IdfValorVendaInicial {
            get {
                return (AppUtils.EN_ValorVendaInicial)_idfValorVendaInicial;
            }
        }
        public bool IdfExibeTransportadoraPedido {
            get {
                return _idfExibeTransportadoraPedido == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfExibeConsumoInternoPedido {
            get {
                return _idfExibeConsumoInternoPedido == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Parses the stored text on every call, with no caching. Repeated calls repeat the parse
        /// and throw the same exceptions on text that is not an integer.
        /// </summary>
        public AppUtils.EN_IdfSelecaoTabelaPreco IdfSelecaoTabelaPrecos {
            get {
                return (AppUtils.EN_IdfSelecaoTabelaPreco)int.Parse(_idfSelecaoTabelaPrecos);
            }
        }
        public bool IdfVerificaPrazoMedioProduto {
            get {
                return _idfVerificaPrazoMedioProduto == AppUtils.Generico.LIGADO;
            }
        }
        public decimal PercAdicionalProdMedio {
            get {
                return _percAdicionalProdMedio;
            }
        }
        public bool IdfExibeDadosUltCompraItem {
            get {
                return _idfExibeDadosUltCompraItem == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfOcultaResumoPedidoFechamento {
            get {
                return _idfOcultaResumoPedidoFechamento == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfExibeQtdItensIncluidosPedido {
            get {
                return _idfExibeQtdItensIncluidosPedido == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfPermiteTransmAutoObrigatoria {
            get {
                return _idfPermiteTransmAutoObrigatoria == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfImpressaoModeloResumido {
            get {
                return _idfImpressaoModeloResumido == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Compares with the literal "1" rather than AppUtils.Generico.LIGADO, as many getters
        /// below also do. The two tests agree only if LIGADO is "1".
        /// </summary>
        public bool IdfExibeImagensListaProdutos {
            get {
                return _idfExibeImagensListaProdutos == "1";
            }
        }
        /// <summary>
        /// Raw code text from CDCPBR, returned unchanged.
        /// </summary>
        public string CodCndPgtoPedidoBrinde {
            get {
                return _codCndPgtoPedidoBrinde;
            }
        }
        /// <summary>
        /// Bool view of IDVDCA.
        /// </summary>
        public bool IdfPermitePedidoCliAlterado {
            get {
                return _idfPermitePedidoCliAlterado == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Bool view of IDAECO.
        /// </summary>
        public bool IdfPermiteAlterarExcluirContatos {
            get {
                return _idfPermiteAlterarExcluirContatos == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// This and the five image getters after it begin with a lower-case letter. Renaming any of
        /// them would break every caller.
        /// </summary>
        public bool idfExibeImagensPedidosFaturar {
            get {
                return _idfExibeImagensPedidosFaturar == AppUtils.Generico.LIGADO;
            }
        }
        public bool idfExibeImagensResumoPedido {
            get {
                return _idfExibeImagensResumoPedido == AppUtils.Generico.LIGADO;
            }
        }
        public bool idfExibeImagensAlteracaoProduto {
            get {
                return _idfExibeImagensAlteracaoProduto == AppUtils.Generico.LIGADO;
            }
        }
        public bool idfExibeImagensRelatorioCorte {
            get {
                return _idfExibeImagensRelatorioCorte == AppUtils.Generico.LIGADO;
            }
        }
        public bool idfExibeImagensStatusPedido {
            get {
                return _idfExibeImagensStatusPedido == AppUtils.Generico.LIGADO;
            }
        }
        public bool idfExibeImagensCodigoSku {
            get {
                return _idfExibeImagensCodigoSku == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Defaults to 100 through the field initializer.
        /// </summary>
        public int PercentualMaximoTrocas {
            get {
                return _percentualMaximoTrocas;
            }
        }
        /// <summary>
        /// Count from QTMXFR, defaulting to 0.
        /// </summary>
        public int QtdMaxCliAtenderForaRota {
            get {
                return _qtdMaxCliAtenderForaRota;
            }
        }
        /// <summary>
        /// Lower-case name, tested against LIGADO like its upper-case neighbours.
        /// </summary>
        public bool idfDescontoSugestivo {
            get {
                return _idfDescontoSugestivo == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfExibeFiltroPorEmbalagem {
            get {
                return _idfExibeFiltroPorEmbalagem == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfUtilizaIncentivoDC {
            get {
                return _idfUtilizaIncentivoDC == AppUtils.Generico.LIGADO;
            }
        }
        public bool IdfMontaRelatorioGrupoProduto {
            get {
                return _idfMontaRelatorioGrupoProduto == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Compares with "1", not LIGADO.
        /// </summary>
        public bool IdfBuscaProdutoPelaDescricao {
            get {
                return _idfBuscaProdutoPelaDescricao == "1";
            }
        }
        public bool IdfExibeInformacaoProduto {
            get {
                return _idfExibeInformacaoProduto == "1";
            }
        }
        public bool IdfExibeCorProdutoSemEstoqueTodasFiliais {
            get {
                return _idfExibeCorProdutoSemEstoqueTodasFiliais == "1";
            }
        }
        public bool IdfObrigObsCab {
            get {
                return _idfObrigObsCab == "1";
            }
        }
        /// <summary>
        /// Lower-case name, and it returns the raw text from IDEMBR rather than a bool.
        /// </summary>
        public string idfPreencheEmailEmBranco {
            get {
                return _idfPreencheEmailEmBranco;
            }
        }
        /// <summary>
        /// True by default, because its field starts at "1".
        /// </summary>
        public bool IdfExibeTecAut {
            get {
                return _idfExibeTecAut == "1";
            }
        }
        public bool IdfExibeLstProdPosNeg {
            get {
                return _idfExibeLstProdPosNeg == "1";
            }
        }
        /// <summary>
        /// Lower-case name, compared with "1". The next getter follows the same pattern.
        /// </summary>
        public bool idfUtiTabPrecoEquipe {
            get {
                return _idfUtiTabPrecoEquipe == "1";
            }
        }
        public bool idfUtiTabPrecoClienteSemST {
            get {
                return _idfUtiTabPrecoClienteSemST == "1";
            }
        }
        public bool IdfSincMsgAbPed {
            get {
                return _idfSincMsgAbPed == "1";
            }
        }
        public bool IdfValidaQtdMaxProdCli {
            get {
                return _idfValidaQtdMaxProdCli == "1";
            }
        }
        /// <summary>
        /// One of four properties with a public setter. The setter writes only the field, and
        /// nothing in this class saves the value back.
        /// </summary>
        public string ColetaGPS {
            get {
                return _coletaGPS;
            }
            set {
                _coletaGPS = value;
            }
        }
        /// <summary>
        /// Settable like ColetaGPS. It starts at 60 when neither a load nor a caller has set it.
        /// </summary>
        public int TempoAguardadoPColeta {
            get {
                return _tempoAguardadoPColeta;
            }
            set {
                _tempoAguardadoPColeta = value;
            }
        }
        public bool IdfCota {
            get {
                return _idfCota == "1";
            }
        }
        public bool IdfExibeCMV {
            get {
                return _idfExibeCMV == "1";
            }
        }
        public bool IdfPermiteFechPedSemQtdMin {
            get {
                return _idfPermiteFechPedSemQtdMin == "1";
            }
        }
        public bool IdfExibeMsgAlertaProd {
            get {
                return _idfExibeMsgAlertaProd == "1";
            }
        }
        public bool IdfUtilizaBuscaPorVoz {
            get {
                return _idfUtilizaBuscaPorVoz == "1";
            }
        }
        /// <summary>
        /// Tested against LIGADO, while most nearby getters use "1".
        /// </summary>
        public bool IdfExibeSaldoDebitoCreditoTelaItemPedido {
            get {
                return _idfExibeSaldoDebitoCreditoTelaItemPedido == AppUtils.Generico.LIGADO;
            }
        }

        public bool IdfHabltSaldoDebitoCretitoPedOrc {
            get {
                return _idfHabltSaldoDebitoCretitoPedOrc == AppUtils.Generico.LIGADO;
            }
        }

        /// <summary>
        /// Raw text from IDPDAN.
        /// </summary>
        public string IdfFiltroRelPedidosAnteriores {
            get {
                return _idfFiltroRelPedidosAnteriores;
            }
        }
        /// <summary>
        /// Returned as text even though the name reads like a permission flag; compare
        /// IdfConfirmaEmailOrcamento, which returns a bool.
        /// </summary>
        public string IdfPermiteEnviarEmailOrcamento {
            get {
                return _idfPermiteEnviarEmailOrcamento;
            }
        }
        /// <summary>
        /// Convert.ToInt32 turns a null field into 0 rather than throwing, but throws
        /// FormatException on non-numeric text. The result is cast to the enum without a range
        /// check.
        /// </summary>
        public AppUtils.EN_TipoNota IdfTipoNF {
            get {
                return (AppUtils.EN_TipoNota)Convert.ToInt32(_idfTipoNF);
            }
        }
        public bool IdfExibeMsgTitDiasInadimplencia {
            get {
                return _idfExibeMsgTitDiasInadimplencia == "1";
            }
        }
        public bool IdfCalculoMargemBruta {
            get {
                return _idfCalculoMargemBruta == "1";
            }
        }
        public bool IdfExibeMsgAtualizaCliente {
            get {
                return _idfExibeMsgAtualizaCliente == "1";
            }
        }
        public bool IdfConfirmaEmailOrcamento {
            get {
                return _idfConfirmaEmailOrcamento == "1";
            }
        }
        public bool IdfExibeQtdadeUnidItemDesejado {
            get {
                return _idfExibeQtdadeUnidItemDesejado == AppUtils.Generico.LIGADO;
            }
        }
        /// <summary>
        /// Raw text from IDSLCP.
        /// </summary>
        public string IdfLocalSelCondPgto {
            get {
                return _idfLocalSelCondPgto;
            }
        }
        public bool IdfCalcExibePrMedioPed {
            get {
                return _idfCalcExibePrMedioPed == "1";
            }
        }
        /// <summary>
        /// Raw text from IDVMMP. IdfFormaObtencaoMargemMinima is the related enum.
        /// </summary>
        public string IdfValidaMargemMinimaPrecificacao {
            get {
                return _idfValidaMargemMinimaPrecificacao;
            }
        }
        public bool IdfValidaAgrupamentoComplementar {
            get {
                return _idfValidaAgrupamentoComplementar == "1";
            }
        }
        /// <summary>
        /// Text from DSSEDM, returned unchanged. Its mapping passes false as the last AddField
        /// argument.
        /// </summary>
        public string SenhaLiberaDesconto {
            get {
                return _senhaLiberaDesconto;
            }
        }
        /// <summary>
        /// Raw text. IdfAplicaPromocao compares this value with "2" on the same instance.
        /// </summary>
        public string IdfRegraPromocaoCombo {
            get {
                return _idfRegraPromocaoCombo;
            }
        }
        /// <summary>
        /// Convert.ToInt32 of the field, which starts at "1", so the default result is the enum
        /// value 1.
        /// </summary>
        public AppUtils.EN_FiltroTipoPed IdfFiltroTipoPedido {
            get {
                return (AppUtils.EN_FiltroTipoPed)Convert.ToInt32(_idfFiltroTipoPedido);
            }
        }
        public bool IdfExibeObsResumo {
            get {
                return _idfExibeObsResumo == "1";
            }
        }
        public bool IdfExibeUltDevolucaoProduto {
            get {
                return _idfExibeUltDevolucaoProduto == "1";
            }
        }
        public bool IdfValidaRestricoesTabCli {
            get {
                return _idfValidaRestricoesTabCli == "1";
            }
        }
        public bool IdfExibeBuscaProdAberturaPedido {
            get {
                return _idfExibeBuscaProdAberturaPedido == "1";
            }
        }
        public bool IdfSenhaTrocarRota {
            get {
                return _idfSenhaTrocarRota == "1";
            }
        }
        public bool IdfExibeCodBarraProdutoPedido {
            get {
                return _idfExibeCodBarraProdutoPedido == "1";
            }
        }
        /// <summary>
        /// Convert.ToInt32 then an unchecked enum cast. A null field maps to the enum value 0.
        /// </summary>
        public AppUtils.EN_MargemMinima IdfFormaObtencaoMargemMinima {
            get {
                return (AppUtils.EN_MargemMinima)Convert.ToInt32(_idfFormaObtencaoMargemMinima);
            }
        }
        /// <summary>
        /// Raw text from IDIIAC.
        /// </summary>
        public string IdfIncItensCampanha {
            get {
                return _idfIncItensCampanha;
            }
        }
        /// <summary>
        /// Same Convert.ToInt32 and cast pattern. A stored "0" yields the enum value 0.
        /// </summary>
        public AppUtils.EN_BloqueiaAtendimentoSequencia IdfBloqCliForaSeq {
            get {
                return (AppUtils.EN_BloqueiaAtendimentoSequencia)Convert.ToInt32(_idfBloqCliForaSeq);
            }
        }
        public bool IdfPermiteVariosCombosPedido {
            get {
                return _idfPermiteVariosCombosPedido == "1";
            }
        }
        public bool IdfAplicaComboAutomaticamente {
            get {
                return _idfAplicaComboAutomaticamente == "1";
            }
        }
        /// <summary>
        /// Uses int.Parse, so unlike the Convert.ToInt32 getters, a null field throws
        /// ArgumentNullException instead of mapping to 0.
        /// </summary>
        public AppUtils.EN_BloqueiaInclusaoItemCaixaAberta IdfBloqueiaInclusaoItemCaixaAberta {
            get {
                return (AppUtils.EN_BloqueiaInclusaoItemCaixaAberta)int.Parse(_idfBloqueiaInclusaoItemCaixaAberta);
            }
        }
        public bool IdfOcultaImpostoTelaItensPedido {
            get {
                return _idfOcultaImpostoTelaItensPedido == "1";
            }
        }
        public bool IdfExibeTotalImpostoTelaItensPedido {
            get {
                return _idfExibeTotalImpostoTelaItensPedido == "1";
            }
        }
        public bool IdfExibeVlrPedidoSemImpostoTelaItensPedido {
            get {
                return _idfExibeVlrPedidoSemImpostoTelaItensPedido == "1";
            }
        }
        public bool IdfPermiteAplicarDescontoGlobalItensPedido {
            get {
                return _idfPermiteAplicarDescontoGlobalItensPedido == "1";
            }
        }
        /// <summary>
        /// Decimal from PCDSGL. IdfPermiteAplicarDescontoGlobalItensPedido is the related flag.
        /// </summary>
        public decimal PercMaximoDescontoGlobalItensPedido {
            get {
                return _percMaximoDescontoGlobalItensPedido;
            }
        }
        public bool IdfPermiteConsultaValidaRoteiro {
            get {
                return _idfPermiteConsultaValidaRoteiro == "1";
            }
        }
        /// <summary>
        /// Settable. Both a load and a caller can change the default of 1.
        /// </summary>
        public int NumDiasConsideraClienteRoteiro {
            get {
                return _numDiasConsideraClienteRoteiro;
            }
            set {
                _numDiasConsideraClienteRoteiro = value;
            }
        }
        public bool IdfExibeVlrPercDesconto {
            get {
                return _idfExibeVlrPercDesconto == "1";
            }
        }
        /// <summary>
        /// Text from DSOEOR, returned unchanged.
        /// </summary>
        public string DesObservacaoEmailOrcamento {
            get {
                return _desObservacaoEmailOrcamento;
            }
        }
        /// <summary>
        /// int.Parse of the stored text. Null or non-numeric text throws on every read.
        /// </summary>
        public AppUtils.EN_PreencheQtdePedidoCopiao IdfPreencheQtdPedidoCopiado {
            get {
                return (AppUtils.EN_PreencheQtdePedidoCopiao)int.Parse(_idfPreencheQtdPedidoCopiado);
            }
        }
        public bool IdfBloqPedGPSDesativado {
            get {
                return _idfBloqPedGPSDesativado == "1";
            }
        }
        /// <summary>
        /// Returned as text, not parsed.
        /// </summary>
        public string IdfMinutoColetaGPS {
            get {
                return _idfMinutoColetaGPS;
            }
        }
        public bool IdfPermitePedidoComplemento {
            get {
                return _idfPermitePedidoComplemento == "1";
            }
        }
        public bool IdfAplicaPercAcresSeVlrVendaMaiorVlrBaseDC {
            get {
                return _idfAplicaPercAcresSeVlrVendaMaiorVlrBaseDC == "1";
            }
        }
        /// <summary>
        /// Null when CDGRPR was not loaded, because its field has no initializer.
        /// </summary>
        public string CodigoGrupoProduto {
            get {
                return _codGrupoProduto;
            }
        }
        /// <summary>
        /// The name begins with Id, not Idf. It reads _idExiDescMedPed, compared with "1".
        /// </summary>
        public bool IdExiDescMedPed {
            get {
                return _idExiDescMedPed == "1";
            }
        }
        public bool IdfExibeImagensGaleria {
            get {
                return _idfExibeImagensGaleria == "1";
            }
        }
        public bool IdfExibeCodigoFabricante {
            get {
                return _idfExibeCodigoFabricante == "1";
            }
        }
        public bool IdfExibeStatusImportado {
            get {
                return _idfExibeStatusImportado == "1";
            }
        }
        public bool IdfExibeMarca {
            get {
                return _idfExibeMarca == "1";
            }
        }
        public bool IdfExibePedidoCompletoRelPedFat {
            get {
                return _idfExibePedidoCompletoRelPedFat == "1";
            }
        }
        /// <summary>
        /// The property name has an extra s compared with its field,
        /// _idfOcultaSimilaresNaoNegociaveis.
        /// </summary>
        public bool IdfOcultasSimilaresNaoNegociaveis {
            get {
                return _idfOcultaSimilaresNaoNegociaveis == "1";
            }
        }
        /// <summary>
        /// Bool view of IDVDPP, compared with "1".
        /// </summary>
        public bool IdfPermiteEstourarDescPePedido {
            get {
                return _idfPermiteEstourarDescPePedido == "1";
            }
        }

        /// <summary>
        /// Declared here rather than with the other fields. With no access modifier it is private.
        /// The constructor maps it to NULGPT, and the property below can set it.
        /// </summary>
        int _numDiasLegendaClientesPedTransmitido = 0;
        public int NumDiasLegendaClientesPedTransmitido {
            get {
                return _numDiasLegendaClientesPedTransmitido;
            }
            set {
                _numDiasLegendaClientesPedTransmitido = value;
            }
        }
        /// <summary>
        /// Reads the public field _exibeRegiaCidadeUF, so a caller that writes that field directly
        /// changes what this returns.
        /// </summary>
        public bool ExibeRegiaCidadeUF {
            get {
                return _exibeRegiaCidadeUF == "1";
            }
        }
        /// <summary>
        /// Same pattern over the public field _exibeNomeFantasiaCNPJ.
        /// </summary>
        public bool ExibeNomeFantasiaCNPJ {
            get {
                return _exibeNomeFantasiaCNPJ == "1";
            }
        }
        /// <summary>
        /// Same pattern over the public field _idfExibeMsgResumoDescQuantFechamento.
        /// </summary>
        public bool IdfExibeMsgResumoDescQuantFechamento {
            get {
                return _idfExibeMsgResumoDescQuantFechamento == "1";
            }
        }

        public bool IdfHideTablePriceAndDiscountPercentage {
            get {
                return _idfHideTablePriceAndDiscountPercentage == "1";
            }
        }

        public bool IdfDisplaysTotalWeightByProductGroup {
            get {
                return _idfDisplaysTotalWeightByProductGroup == "1";
            }
        }
        #endregion Dados



        #region Construtores

        /// <summary>
        /// Construtor a partir da inicialização dos atributos
        /// que faltam
        /// </summary>
        public MD_Parametros()
            : base(Persistencia.Conexao.Connection) {
            // Creates the map before any AddField call. Each entry pairs a column name with the
            // exact name of a field, written as a string, so renaming a field without updating its
            // string here breaks that link.
            MappingTable = new Persistencia.MappingTable("TMVSPARAM");
            // The only entry with true as the third argument. Its field is the one the second
            // constructor sets before Load.
            this.MappingTable.AddField("CDPRFL", "_codigoPerfil", true, true);
            this.MappingTable.AddField("CDEMP", "_codEmpresa", false, true);
            this.MappingTable.AddField("CDFILI", "_codFilialPadrao", false, true);
            this.MappingTable.AddField("IDPLDS", "_idfAplicaDesconto", false, true);
            this.MappingTable.AddField("IDDVIP", "_idfAplicaDescVIP", false, true);
            // Entries differ in their last argument: this one passes false where its neighbours
            // pass true. Keep that value when editing or copying an entry.
            this.MappingTable.AddField("IDENCP", "_idfAplicaEncargoCondPag", false, false);
            this.MappingTable.AddField("IDRPRM", "_idfAplicaPromocao", false, true);
            this.MappingTable.AddField("IDDCAC", "_idfAplicarAcrescimo", false, true);
            this.MappingTable.AddField("IDINTR", "_idfApresentaInfAdicPredTroca", false, false);
            this.MappingTable.AddField("IDMDQT", "_idfApresentaMediaVendaQtd", false, true);
            this.MappingTable.AddField("IDCMTP", "_idfApresentaPercComissao", false, true);
            this.MappingTable.AddField("IDPSTT", "_idfApresentaPesoTotalResumo", false, false);
            this.MappingTable.AddField("IDVLPS", "_idfApresentaVlrTotalPorPeso", false, false);
            this.MappingTable.AddField("IDALSL", "_idfAtualizaSaldoCarregamento", false, true);
            this.MappingTable.AddField("IDBQPD", "_idfBloqDescMaxExcedido", false, true);
            this.MappingTable.AddField("IDBQGR", "_idfBloqPendenciaGrupoCliente", false, false);
            this.MappingTable.AddField("IDPRCI", "_idfBloqProdConsumoInterno", false, false);
            this.MappingTable.AddField("IDBNVD", "_idfBonificacaoAmarradaVenda", false, false);
            this.MappingTable.AddField("IDATFV", "_idfClienteForaDia", false, true);
            this.MappingTable.AddField("IDDBBN", "_idfConsidBonificacaoDebito", false, true);
            this.MappingTable.AddField("IDGDSG", "_idfDescargaClienteNaoVisitado", false, true);
            this.MappingTable.AddField("IDACMX", "_idfEstourarAcrescMaxItem", false, true);
            // Its target is the int field _idfEstourarDescMaxItem, while most idf columns map to
            // string fields. The enum cast happens later, in the getter.
            this.MappingTable.AddField("IDDCMX", "_idfEstourarDescMaxItem", false, true);
            this.MappingTable.AddField("IDPESQ", "_idfExecPesquisaAberturaPed", false, true);
            this.MappingTable.AddField("IDPSMN", "_idfFechaPedAbaixoPesoMin", false, true);
            this.MappingTable.AddField("IDCIDA", "_idfFiltroCidades", false, true);
            this.MappingTable.AddField("IDCNDV", "_idfFiltroDiaVisita", false, true);
            this.MappingTable.AddField("IDCNSE", "_idfFiltroTipoSemana", false, true);
            this.MappingTable.AddField("IDIMPR", "_idfImprimePedido", false, true);
            // Also targets an int field, _idfMantemSaldoDebitoCredito.
            this.MappingTable.AddField("IDDBCR", "_idfMantemSaldoDebitoCredito", false, true);
            this.MappingTable.AddField("IDEST", "_idfOcultaEstoquePedido", false, true);
            this.MappingTable.AddField("IDPDMN", "_idfPedAbaixoVlrMin", false, true);
            this.MappingTable.AddField("IDBNVC", "_idfPedBonifSemVenda", false, true);
            this.MappingTable.AddField("IDCEN", "_idfPermiteEscolherCentroDist", false, false);
            this.MappingTable.AddField("IDRECE", "_idfPermiteInformarCliRecebedor", false, false);
            this.MappingTable.AddField("IDPDLC", "_idfPedExcedLimCredito", false, true);
            this.MappingTable.AddField("IDMXDB", "_idfPedExcedVlrMaxDebito", false, true);
            this.MappingTable.AddField("IDPDMB", "_idfPedExcedVlrMaxERP", false, true);
            this.MappingTable.AddField("IDPDBL", "_idfPedidoClienteBloqueado", false, true);
            this.MappingTable.AddField("IDPENV", "_idfPedidoClienteNovo", false, false);
            this.MappingTable.AddField("IDPDIN", "_idfPedInadimplenciaVencida", false, true);
            this.MappingTable.AddField("IDNRMI", "_idfPedItensAbaixoMinCondPag", false, true);
            this.MappingTable.AddField("IDPERF", "_idfPerfil", false, true);
            this.MappingTable.AddField("IDACPM", "_idfPermiteAcrescPromocao", false, true);
            this.MappingTable.AddField("IDPCAD", "_idfPermiteDescAdicional", false, true);
            this.MappingTable.AddField("IDDSGN", "_idfPermiteDescargaSaldoNeg", false, true);
            this.MappingTable.AddField("IDDESC", "_idfPermiteDesconto", false, true);
            this.MappingTable.AddField("IDDSCA", "_idfPermiteDescontoCascata", false, false);
            this.MappingTable.AddField("IDDSTR", "_idfPermiteDescontoPedTroca", false, false);
            this.MappingTable.AddField("IDDCPM", "_idfPermiteDescPromocao", false, true);
            this.MappingTable.AddField("IDDCIN", "_idfPermiteDescTituloVencido", false, true);
            this.MappingTable.AddField("IDSEFR", "_idfPermiteFretePedido", false, false);
            this.MappingTable.AddField("IDSLNG", "_idfPermiteSaldoNegativoItem", false, true);
            this.MappingTable.AddField("IDPRDS", "_idfPrioridadeDescontoMax", false, true);
            this.MappingTable.AddField("IDPRDF", "_idfProgDataFaturamento", false, true);
            // IDTBCB maps to _idfTabPrecoCabecalhoPedido, which IdfTipoTabelaPrecos returns.
            this.MappingTable.AddField("IDTBCB", "_idfTabPrecoCabecalhoPedido", false, false);
            this.MappingTable.AddField("IDMCDB", "_idfTipoCalculoDebitoCredito", false, true);
            this.MappingTable.AddField("IDDSBN", "_idfTipoDescontoBonificacao", false, false);
            this.MappingTable.AddField("IDSLPO", "_idfTipoManterSaldoDebitoCredito", false, true);
            this.MappingTable.AddField("IDBNGR", "_idfTipoRestricaoBonifGrupoProd", false, false);
            this.MappingTable.AddField("IDCODC", "_idfTipoSaldoConsolidade", false, true);
            this.MappingTable.AddField("IDTCTA", "_idfTipoTransmissaoAutomatica", false, false);
            this.MappingTable.AddField("IDTPTR", "_idfTipoTroca", false, true);
            this.MappingTable.AddField("IDFILI", "_idfUtilizaFiliais", false, true);
            this.MappingTable.AddField("IDDSPS", "_idfValidaDescFaixaPeso", false, true);
            this.MappingTable.AddField("IDVEST", "_idfValidaEstoqueMedio", false, true);
            this.MappingTable.AddField("IDCPNG", "_idfVerifCondPagInicioPed", false, true);
            this.MappingTable.AddField("IDNGRE", "_idfVerificaGrupoProdMaxBonifc", false, false);
            this.MappingTable.AddField("IDRPRB", "_idfVerificaResticaoProdBonifc", false, false);
            this.MappingTable.AddField("NRDINA", "_numDiasInadimplencia", false, true);
            this.MappingTable.AddField("NRDTL", "_numDiasTolerBloqDesc", false, true);
            this.MappingTable.AddField("NRDMXF", "_numMaxDiasProgDataFatu", false, true);
            this.MappingTable.AddField("NUPCTA", "_numPedTransmissaoAutomatica", false, false);
            this.MappingTable.AddField("NRDVCR", "_numValCarga", false, true);
            this.MappingTable.AddField("PCADCB", "_percAdicionalProdCB", false, true);
            this.MappingTable.AddField("PCADPN", "_percAdicionalProdNormal", false, true);
            this.MappingTable.AddField("PCDMXP", "_percDescMaxPedido", false, true);
            this.MappingTable.AddField("PCBNMX", "_percMaxBonificacao", false, true);
            this.MappingTable.AddField("QTPDMD", "_qtdVendaCalcMediaPercTroca", false, true);
            this.MappingTable.AddField("VLMXBN", "_vlrMaxBonificacao", false, true);
            this.MappingTable.AddField("VLMXDB", "_vlrMaxDebitoPedido", false, true);
            this.MappingTable.AddField("VLPEDM", "_vlrMinimoPedido", false, false);
            this.MappingTable.AddField("IDDCPP", "_idfPermiteDescCascataPePedido", false, false);
            this.MappingTable.AddField("PCMXDP", "_percMaxDescontoPePedido", false, false);
            this.MappingTable.AddField("IDPORC", "_idfPermitePedidoOrcamento", false, true);
            this.MappingTable.AddField("IDNUIT", "_idfQtdeSup32767", false, true);
            this.MappingTable.AddField("IDESFI", "_idfUtilizaEstoqueFilial", false, true);
            this.MappingTable.AddField("IDFPSN", "_idfFechaPedidoDebito", false, true);
            this.MappingTable.AddField("IDOCDS", "_idfOcultaDescontoMaximo", false, true);
            this.MappingTable.AddField("IDRPSQ", "_idfOrdenacaoSeqVis", false, true);
            this.MappingTable.AddField("NUMXPC", "_numMaxParcelasPedido", false, true);
            this.MappingTable.AddField("IDVPDT", "_idfValidaDescontoTeto", false, true);
            this.MappingTable.AddField("PCDSTT", "_percDescontoTeto", false, true);
            // Targets the decimal field that defaults to 100.00.
            this.MappingTable.AddField("PCASDC", "_percAcresSaldoDebCred", false, true);
            this.MappingTable.AddField("IDCOFO", "_idfSelecCFPgto", false, true);
            // Another int target, _idfValorVendaInicial.
            this.MappingTable.AddField("IDVLVD", "_idfValorVendaInicial", false, true);
            this.MappingTable.AddField("IDTRAN", "_idfExibeTransportadoraPedido", false, true);
            this.MappingTable.AddField("IDCOIN", "_idfExibeConsumoInternoPedido", false, true);
            // The text stored here is later parsed with int.Parse by IdfSelecaoTabelaPrecos.
            this.MappingTable.AddField("IDTBPR", "_idfSelecaoTabelaPrecos", false, true);
            this.MappingTable.AddField("IDPZMD", "_idfVerificaPrazoMedioProduto", false, true);
            this.MappingTable.AddField("PCADPM", "_percAdicionalProdMedio", false, true);
            this.MappingTable.AddField("IDEXUC", "_idfExibeDadosUltCompraItem", false, true);
            this.MappingTable.AddField("IDRSFC", "_idfOcultaResumoPedidoFechamento", false, true);
            this.MappingTable.AddField("IDITPD", "_idfExibeQtdItensIncluidosPedido", false, true);
            this.MappingTable.AddField("IDRTAO", "_idfPermiteTransmAutoObrigatoria", false, true);
            this.MappingTable.AddField("IDRTPE", "_idfImpressaoModeloResumido", false, true);
            this.MappingTable.AddField("IDIMGL", "_idfExibeImagensListaProdutos", false, true);
            this.MappingTable.AddField("CDCPBR", "_codCndPgtoPedidoBrinde", false, true);
            this.MappingTable.AddField("IDVDCA", "_idfPermitePedidoCliAlterado", false, true);
            this.MappingTable.AddField("IDAECO", "_idfPermiteAlterarExcluirContatos", false, true);
            this.MappingTable.AddField("IDIMGC", "_idfExibeImagensPedidosFaturar", false, true);
            this.MappingTable.AddField("IDIMGR", "_idfExibeImagensResumoPedido", false, true);
            this.MappingTable.AddField("IDIMGA", "_idfExibeImagensAlteracaoProduto", false, true);
            this.MappingTable.AddField("IDIMGT", "_idfExibeImagensRelatorioCorte", false, true);
            this.MappingTable.AddField("IDIMGS", "_idfExibeImagensStatusPedido", false, true);
            this.MappingTable.AddField("IDESKU", "_idfExibeImagensCodigoSku", false, true);
            // Targets the int field with default 100.
            this.MappingTable.AddField("PCTRVE", "_percentualMaximoTrocas", false, true);
            this.MappingTable.AddField("QTMXFR", "_qtdMaxCliAtenderForaRota", false, true);
            this.MappingTable.AddField("IDDSSG", "_idfDescontoSugestivo", false, true);
            this.MappingTable.AddField("IDCNEM", "_idfExibeFiltroPorEmbalagem", false, true);
            this.MappingTable.AddField("IDINDC", "_idfUtilizaIncentivoDC", false, true);
            this.MappingTable.AddField("IDGRRP", "_idfMontaRelatorioGrupoProduto", false, true);
            this.MappingTable.AddField("IDBUSC", "_idfBuscaProdutoPelaDescricao", false, true);
            this.MappingTable.AddField("IDINFO", "_idfExibeInformacaoProduto", false, true);
            this.MappingTable.AddField("IDLPFL", "_idfExibeCorProdutoSemEstoqueTodasFiliais", false, true);
            this.MappingTable.AddField("IDOBOB", "_idfObrigObsCab", false, true);
            this.MappingTable.AddField("IDEMBR", "_idfPreencheEmailEmBranco", false, true);
            this.MappingTable.AddField("IDTECL", "_idfExibeTecAut", false, true);
            this.MappingTable.AddField("IDCONF", "_idfExibeLstProdPosNeg", false, true);
            this.MappingTable.AddField("IDTPVD", "_idfUtiTabPrecoEquipe", false, true);
            this.MappingTable.AddField("IDCLLV", "_idfUtiTabPrecoClienteSemST", false, true);
            this.MappingTable.AddField("IDSMSG", "_idfSincMsgAbPed", false, true);
            this.MappingTable.AddField("IDVQMP", "_idfValidaQtdMaxProdCli", false, true);
            this.MappingTable.AddField("IDCGPS", "_coletaGPS", false, true);
            // Targets the int field with default 60, which the TempoAguardadoPColeta setter can
            // also change.
            this.MappingTable.AddField("NUTGPS", "_tempoAguardadoPColeta", false, true);
            this.MappingTable.AddField("IDCOTA", "_idfCota", false, true);
            this.MappingTable.AddField("IDCMV", "_idfExibeCMV", false, true);
            this.MappingTable.AddField("IDMIDP", "_idfPermiteFechPedSemQtdMin", false, true);
            this.MappingTable.AddField("IDEMAP", "_idfExibeMsgAlertaProd", false, true);
            this.MappingTable.AddField("IDBVOZ", "_idfUtilizaBuscaPorVoz", false, true);
            this.MappingTable.AddField("IDEDCI", "_idfExibeSaldoDebitoCreditoTelaItemPedido", false, true);
            this.MappingTable.AddField("IDORDC", "_idfHabltSaldoDebitoCretitoPedOrc", false, true);
            this.MappingTable.AddField("IDPDAN", "_idfFiltroRelPedidosAnteriores", false, true);
            this.MappingTable.AddField("IDEORC", "_idfPermiteEnviarEmailOrcamento", false, true);
            this.MappingTable.AddField("IDMSIN", "_idfExibeMsgTitDiasInadimplencia", false, true);
            this.MappingTable.AddField("IDCMAP", "_idfCalculoMargemBruta", false, true);
            this.MappingTable.AddField("IDMSCL", "_idfExibeMsgAtualizaCliente", false, true);
            this.MappingTable.AddField("IDEMCO", "_idfConfirmaEmailOrcamento", false, true);
            this.MappingTable.AddField("IDQTUC", "_idfExibeQtdadeUnidItemDesejado", false, true);
            this.MappingTable.AddField("IDSLCP", "_idfLocalSelCondPgto", false, true);
            this.MappingTable.AddField("IDCLPM", "_idfCalcExibePrMedioPed", false, true);
            this.MappingTable.AddField("IDVMMP", "_idfValidaMargemMinimaPrecificacao", false, true);
            this.MappingTable.AddField("IDAGRC", "_idfValidaAgrupamentoComplementar", false, true);
            this.MappingTable.AddField("DSSEDM", "_senhaLiberaDesconto", false, false);
            this.MappingTable.AddField("IDCBPR", "_idfRegraPromocaoCombo", false, true);
            this.MappingTable.AddField("IDTPPD", "_idfFiltroTipoPedido", false, true);
            this.MappingTable.AddField("IDEOBR", "_idfExibeObsResumo", false, true);
            this.MappingTable.AddField("IDEXUD", "_idfExibeUltDevolucaoProduto", false, true);
            this.MappingTable.AddField("IDVRTC", "_idfValidaRestricoesTabCli", false, true);
            this.MappingTable.AddField("IDBPAP", "_idfExibeBuscaProdAberturaPedido", false, true);
            this.MappingTable.AddField("IDUSTR", "_idfSenhaTrocarRota", false, true);
            this.MappingTable.AddField("IDEXCB", "_idfExibeCodBarraProdutoPedido", false, true);
            this.MappingTable.AddField("IDFOMM", "_idfFormaObtencaoMargemMinima", false, true);
            this.MappingTable.AddField("IDIIAC", "_idfIncItensCampanha", false, true);
            this.MappingTable.AddField("IDBCSV", "_idfBloqCliForaSeq", false, true);
            this.MappingTable.AddField("IDNCOM", "_idfPermiteVariosCombosPedido", false, true);
            this.MappingTable.AddField("IDCOMA", "_idfAplicaComboAutomaticamente", false, true);
            this.MappingTable.AddField("IDBQCA", "_idfBloqueiaInclusaoItemCaixaAberta", false, true);
            this.MappingTable.AddField("IDOCIP", "_idfOcultaImpostoTelaItensPedido", false, true);
            this.MappingTable.AddField("IDEXTI", "_idfExibeTotalImpostoTelaItensPedido", false, true);
            this.MappingTable.AddField("IDEXVP", "_idfExibeVlrPedidoSemImpostoTelaItensPedido", false, true);
            this.MappingTable.AddField("IDDSGL", "_idfPermiteAplicarDescontoGlobalItensPedido", false, true);
            this.MappingTable.AddField("PCDSGL", "_percMaximoDescontoGlobalItensPedido", false, true);
            this.MappingTable.AddField("IDCLRO", "_idfPermiteConsultaValidaRoteiro", false, true);
            // Targets the int field with default 1, which has a setter as well.
            this.MappingTable.AddField("NUCLRO", "_numDiasConsideraClienteRoteiro", false, true);
            this.MappingTable.AddField("IDEVDR", "_idfExibeVlrPercDesconto", false, true);
            this.MappingTable.AddField("DSOEOR", "_desObservacaoEmailOrcamento", false, false);
            this.MappingTable.AddField("IDQTPC", "_idfPreencheQtdPedidoCopiado", false, true);
            this.MappingTable.AddField("IDGPS", "_idfBloqPedGPSDesativado", false, true);
            this.MappingTable.AddField("IDCGVE", "_idfMinutoColetaGPS", false, true);
            this.MappingTable.AddField("IDCPMT", "_idfPermitePedidoComplemento", false, true);
            this.MappingTable.AddField("IDAPAV", "_idfAplicaPercAcresSeVlrVendaMaiorVlrBaseDC", false, true);
            this.MappingTable.AddField("CDGRPR", "_codGrupoProduto", false, true);
            this.MappingTable.AddField("IDDCMD", "_idExiDescMedPed", false, true);
            this.MappingTable.AddField("IDEIGA", "_idfExibeImagensGaleria", false, true);
            this.MappingTable.AddField("IDCFAB", "_idfExibeCodigoFabricante", false, true);
            this.MappingTable.AddField("IDEIMP", "_idfExibeStatusImportado", false, true);
            this.MappingTable.AddField("IDEMRC", "_idfExibeMarca", false, true);
            this.MappingTable.AddField("IDPCPF", "_idfExibePedidoCompletoRelPedFat", false, true);
            this.MappingTable.AddField("IDOSPN", "_idfOcultaSimilaresNaoNegociaveis", false, true);
            this.MappingTable.AddField("IDVDPP", "_idfPermiteEstourarDescPePedido", false, true);
            // Maps the field declared next to its property, away from the other fields.
            this.MappingTable.AddField("NULGPT", "_numDiasLegendaClientesPedTransmitido", false, true);
            // Targets one of the three public fields. Callers can change it after a load by
            // writing to the field.
            this.MappingTable.AddField("IDERCE", "_exibeRegiaCidadeUF", false, true);
            this.MappingTable.AddField("IDENFC", "_exibeNomeFantasiaCNPJ", false, true);
            this.MappingTable.AddField("IDEDQF", "_idfExibeMsgResumoDescQuantFechamento", false, true);
            this.MappingTable.AddField("IDVTPD", "_idfHideTablePriceAndDiscountPercentage", false, true);
            this.MappingTable.AddField("IDRGPT", "_idfDisplaysTotalWeightByProductGroup", false, true);
        }

        /// <summary>
        /// Construtor a partir dos atributos
        /// </summary>
        public MD_Parametros(string codPerfil)
            : this() {
            // Runs after this(), so the map already exists when Load is called. The profile code
            // is stored first so the field mapped with true holds the requested profile.
            this._codigoPerfil = codPerfil;
            try {
                // Inherited from Persistencia.ModelBase. Any exception it throws is handled just
                // below.
                Load();
            } catch (Exception e) {
                // Only the message is logged, at ERRO level. Whether construction fails depends on
                // the version check that follows.
                MDN_GlobalVars.EscreveLogGeral("Erro ao carregar os parâmetros de perfil: " + e.Message, System.Landix.Ldx_Log.EN_NiveisLog.ERRO);
                // When MDN_GlobalVars.VersaoCargaDiferente is true, the exception is not rethrown.
                // Construction finishes and the fields keep their current values, which can be
                // initializer defaults.
                if (MDN_GlobalVars.VersaoCargaDiferente) {
                    MDN_GlobalVars.EscreveLogGeral("A versão da carga é diferente da versão do sistema. O sistema continuará a execução", System.Landix.Ldx_Log.EN_NiveisLog.DETALHADO);
                } else {
                    MDN_GlobalVars.EscreveLogGeral("A versão da carga é igual à versão do sistema. Será lançada uma excessão", System.Landix.Ldx_Log.EN_NiveisLog.DETALHADO);
                    // throw; rethrows the same exception with its stack trace intact, so the
                    // caller sees the failure from Load rather than a new exception.
                    throw;
                }
            }
        }
        #endregion Construtores

    }
}
