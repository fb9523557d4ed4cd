#pragma warning disable 1591

namespace DORTATIX {
	
	
	/// <summary>
	///  Classe auxiliar para encontrar recursos
	/// </summary>
	public partial class Resource {
		
		public partial class Id {
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			// aapt resource value: 0x7f050000
			public const int google_play_services_version = 2131099648;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int LA_AC_AdministracaoVendas = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int LA_AC_AprovacaoPedidos = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int LA_AC_BuscaClientes = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int LA_AC_BuscaProdutos = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int LA_AC_BuscaRelStatusPedidos = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int LA_AC_BuscarFabricanteProduto = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int LA_AC_BuscarSimilares = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int LA_AC_BuscarTabelaPreco = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int LA_AC_CadastroCliente = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int LA_AC_CadastroCliente_Anexos = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int LA_AC_CadastroCliente_Contato = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int LA_AC_CadastroCliente_EnderecoC = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int LA_AC_CadastroCliente_EnderecoP = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int LA_AC_CadastroCliente_Geral = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int LA_AC_CadastroCliente_Infos = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int LA_AC_CadastroClienteEndereco = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int LA_AC_CadastroClienteProspeccao = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int LA_AC_CadastroContatos = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int LA_AC_CadastroHistoricoEvento = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int LA_AC_CadClienteProspeccao_DadosGerais = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int LA_AC_CadClienteProspeccao_Endereco = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int LA_AC_CadContatos_DadosGerais = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int LA_AC_CadContatos_Endereco = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int LA_AC_CampanhaDesconto = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int LA_AC_Clientes = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int LA_AC_ConsultaPrecoEstoque = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int LA_AC_CopiarPedidos = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int LA_AC_DescontoCascata = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int LA_AC_DescontoComissaoVendedor = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int LA_AC_DescontoGlobal = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int LA_AC_DescontoPePedido = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int LA_AC_DetalhesProdutoMD1 = 2130903071;
			
			// aapt resource value: 0x7f030020
			public const int LA_AC_DetalhesProdutoMD1_Brinde = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int LA_AC_DetalhesProdutoMD1_Caracteristica = 2130903073;
			
			// aapt resource value: 0x7f030022
			public const int LA_AC_DetalhesProdutoMD1_EstoqueFili = 2130903074;
			
			// aapt resource value: 0x7f030023
			public const int LA_AC_DetalhesProdutoMD1_FabricanteProduto = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int LA_AC_DetalhesProdutoMD1_Produto = 2130903076;
			
			// aapt resource value: 0x7f030025
			public const int LA_AC_DetalhesProdutoMD1_Venda = 2130903077;
			
			// aapt resource value: 0x7f030026
			public const int LA_AC_DetalhesProdutoMD1_VendasAnt = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int LA_AC_DiasVisita = 2130903079;
			
			// aapt resource value: 0x7f030028
			public const int LA_AC_DivisaoQuantidadeNegociada = 2130903080;
			
			// aapt resource value: 0x7f030029
			public const int LA_AC_EmailPedido = 2130903081;
			
			// aapt resource value: 0x7f03002a
			public const int LA_AC_Home = 2130903082;
			
			// aapt resource value: 0x7f03002b
			public const int LA_AC_InfoAdicionaisProduto = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public const int LA_AC_InfoPedidoEmpresa = 2130903084;
			
			// aapt resource value: 0x7f03002d
			public const int LA_AC_ItensForaPrazoMedio = 2130903085;
			
			// aapt resource value: 0x7f03002e
			public const int LA_AC_ItensSemPoliticaComercial = 2130903086;
			
			// aapt resource value: 0x7f03002f
			public const int LA_AC_LegendaCores = 2130903087;
			
			// aapt resource value: 0x7f030030
			public const int LA_AC_LegendaCoresStatusPedido = 2130903088;
			
			// aapt resource value: 0x7f030031
			public const int LA_AC_LevantamentoEstoque = 2130903089;
			
			// aapt resource value: 0x7f030032
			public const int LA_AC_LevantamentoEstoqueItem = 2130903090;
			
			// aapt resource value: 0x7f030033
			public const int LA_AC_LevantamentoEstoqueResumo = 2130903091;
			
			// aapt resource value: 0x7f030034
			public const int LA_AC_ListaClienteEnderecos = 2130903092;
			
			// aapt resource value: 0x7f030035
			public const int LA_AC_ListaClienteProspeccao = 2130903093;
			
			// aapt resource value: 0x7f030036
			public const int LA_AC_ListaContatos = 2130903094;
			
			// aapt resource value: 0x7f030037
			public const int LA_AC_ListaHistoricoEventosCliente = 2130903095;
			
			// aapt resource value: 0x7f030038
			public const int LA_AC_ManutencaoPedidosMD1 = 2130903096;
			
			// aapt resource value: 0x7f030039
			public const int LA_AC_MotExclusaoCliente = 2130903097;
			
			// aapt resource value: 0x7f03003a
			public const int LA_AC_MotivoNaoVenda = 2130903098;
			
			// aapt resource value: 0x7f03003b
			public const int LA_AC_PAC = 2130903099;
			
			// aapt resource value: 0x7f03003c
			public const int LA_AC_PedidoCabecalhoMD1 = 2130903100;
			
			// aapt resource value: 0x7f03003d
			public const int LA_AC_PedidoCabecalhoMD1Cred = 2130903101;
			
			// aapt resource value: 0x7f03003e
			public const int LA_AC_PedidoCabecalhoMD1Geral = 2130903102;
			
			// aapt resource value: 0x7f03003f
			public const int LA_AC_PedidoCabecalhoMD1Obs = 2130903103;
			
			// aapt resource value: 0x7f030040
			public const int LA_AC_PedidoCabecalhoMD1Prazos = 2130903104;
			
			// aapt resource value: 0x7f030041
			public const int LA_AC_PedidoItemMD1 = 2130903105;
			
			// aapt resource value: 0x7f030042
			public const int LA_AC_PedidoMD1 = 2130903106;
			
			// aapt resource value: 0x7f030043
			public const int LA_AC_PedidosMinimizados = 2130903107;
			
			// aapt resource value: 0x7f030044
			public const int LA_AC_PedidosVendaCliente = 2130903108;
			
			// aapt resource value: 0x7f030045
			public const int LA_AC_PendenciasGrupoCliente = 2130903109;
			
			// aapt resource value: 0x7f030046
			public const int LA_AC_PesquisaPrecos = 2130903110;
			
			// aapt resource value: 0x7f030047
			public const int LA_AC_PesquisaPrecosItem = 2130903111;
			
			// aapt resource value: 0x7f030048
			public const int LA_AC_PoliticaComercial = 2130903112;
			
			// aapt resource value: 0x7f030049
			public const int LA_AC_RelAlteracoesProdutos = 2130903113;
			
			// aapt resource value: 0x7f03004a
			public const int LA_AC_Relatorios = 2130903114;
			
			// aapt resource value: 0x7f03004b
			public const int LA_AC_RelCampanhas = 2130903115;
			
			// aapt resource value: 0x7f03004c
			public const int LA_AC_RelCampanhasMensais = 2130903116;
			
			// aapt resource value: 0x7f03004d
			public const int LA_AC_RelCortes = 2130903117;
			
			// aapt resource value: 0x7f03004e
			public const int LA_AC_RelCortesFiltro = 2130903118;
			
			// aapt resource value: 0x7f03004f
			public const int LA_AC_RelCotaPesoFamilia = 2130903119;
			
			// aapt resource value: 0x7f030050
			public const int LA_AC_RelDebitoCredito = 2130903120;
			
			// aapt resource value: 0x7f030051
			public const int LA_AC_RelDemonstrativoPagamento = 2130903121;
			
			// aapt resource value: 0x7f030052
			public const int LA_AC_RelDesempenhoVisitas = 2130903122;
			
			// aapt resource value: 0x7f030053
			public const int LA_AC_RelDesempenhoVisitasGrafico = 2130903123;
			
			// aapt resource value: 0x7f030054
			public const int LA_AC_RelDevolucoes = 2130903124;
			
			// aapt resource value: 0x7f030055
			public const int LA_AC_RelMetasFaturamento = 2130903125;
			
			// aapt resource value: 0x7f030056
			public const int LA_AC_RelMetasGrupo = 2130903126;
			
			// aapt resource value: 0x7f030057
			public const int LA_AC_RelMetasProduto = 2130903127;
			
			// aapt resource value: 0x7f030058
			public const int LA_AC_RelMotivosNaoVenda = 2130903128;
			
			// aapt resource value: 0x7f030059
			public const int LA_AC_RelObjetivosVendedor = 2130903129;
			
			// aapt resource value: 0x7f03005a
			public const int LA_AC_RelPedFaturadoCompleto = 2130903130;
			
			// aapt resource value: 0x7f03005b
			public const int LA_AC_RelPositivacao = 2130903131;
			
			// aapt resource value: 0x7f03005c
			public const int LA_AC_RelPositivacaoGrafico = 2130903132;
			
			// aapt resource value: 0x7f03005d
			public const int LA_AC_RelResultadoCampanha = 2130903133;
			
			// aapt resource value: 0x7f03005e
			public const int LA_AC_RelSinteseVendas = 2130903134;
			
			// aapt resource value: 0x7f03005f
			public const int LA_AC_RelStatusPedidos = 2130903135;
			
			// aapt resource value: 0x7f030060
			public const int LA_AC_RelTitulosFaturarFaturados = 2130903136;
			
			// aapt resource value: 0x7f030061
			public const int LA_AC_RelTop10 = 2130903137;
			
			// aapt resource value: 0x7f030062
			public const int LA_AC_RelTop10Filtro = 2130903138;
			
			// aapt resource value: 0x7f030063
			public const int LA_AC_RelTransmissoes = 2130903139;
			
			// aapt resource value: 0x7f030064
			public const int LA_AC_RelVendasDevolucoesFaturadas = 2130903140;
			
			// aapt resource value: 0x7f030065
			public const int LA_AC_SituacaoCliente = 2130903141;
			
			// aapt resource value: 0x7f030066
			public const int LA_AC_SituacaoCliente_Cliente = 2130903142;
			
			// aapt resource value: 0x7f030067
			public const int LA_AC_SituacaoCliente_Credito = 2130903143;
			
			// aapt resource value: 0x7f030068
			public const int LA_AC_SituacaoCliente_Devolucoes = 2130903144;
			
			// aapt resource value: 0x7f030069
			public const int LA_AC_SituacaoCliente_Faturados = 2130903145;
			
			// aapt resource value: 0x7f03006a
			public const int LA_AC_SituacaoCliente_Faturar = 2130903146;
			
			// aapt resource value: 0x7f03006b
			public const int LA_AC_SituacaoCliente_Titulos = 2130903147;
			
			// aapt resource value: 0x7f03006c
			public const int LA_AC_ValidarIE = 2130903148;
			
			// aapt resource value: 0x7f03006d
			public const int LA_AC_ValorFreteFOB = 2130903149;
			
			// aapt resource value: 0x7f03006e
			public const int LA_ActionBar = 2130903150;
			
			// aapt resource value: 0x7f03006f
			public const int LA_btn_Home = 2130903151;
			
			// aapt resource value: 0x7f030070
			public const int LA_btn_PAC = 2130903152;
			
			// aapt resource value: 0x7f030071
			public const int LA_DI_MensagemAprovador = 2130903153;
			
			// aapt resource value: 0x7f030072
			public const int LA_ltv_Anexos = 2130903154;
			
			// aapt resource value: 0x7f030073
			public const int LA_ltv_Aplicacoes = 2130903155;
			
			// aapt resource value: 0x7f030074
			public const int LA_ltv_AprovacaoPedidos = 2130903156;
			
			// aapt resource value: 0x7f030075
			public const int LA_ltv_CadastroHistoricoEvento = 2130903157;
			
			// aapt resource value: 0x7f030076
			public const int LA_ltv_CampanhaDesconto = 2130903158;
			
			// aapt resource value: 0x7f030077
			public const int LA_ltv_CarteiraTitulos = 2130903159;
			
			// aapt resource value: 0x7f030078
			public const int LA_ltv_Clientes = 2130903160;
			
			// aapt resource value: 0x7f030079
			public const int LA_ltv_CortesCab = 2130903161;
			
			// aapt resource value: 0x7f03007a
			public const int LA_ltv_CortesIte = 2130903162;
			
			// aapt resource value: 0x7f03007b
			public const int LA_ltv_DebitoCredito = 2130903163;
			
			// aapt resource value: 0x7f03007c
			public const int LA_ltv_Empresas = 2130903164;
			
			// aapt resource value: 0x7f03007d
			public const int LA_ltv_EstoqueFilial = 2130903165;
			
			// aapt resource value: 0x7f03007e
			public const int LA_ltv_FabricanteProduto = 2130903166;
			
			// aapt resource value: 0x7f03007f
			public const int LA_ltv_ItensForaPrazoMedio = 2130903167;
			
			// aapt resource value: 0x7f030080
			public const int LA_ltv_ItensSemPoliticaComercial = 2130903168;
			
			// aapt resource value: 0x7f030081
			public const int LA_ltv_LegendaCores = 2130903169;
			
			// aapt resource value: 0x7f030082
			public const int LA_ltv_ListaClienteProspeccao = 2130903170;
			
			// aapt resource value: 0x7f030083
			public const int LA_ltv_ListaContatos = 2130903171;
			
			// aapt resource value: 0x7f030084
			public const int LA_ltv_ListaEnderecos = 2130903172;
			
			// aapt resource value: 0x7f030085
			public const int LA_ltv_ManutencaoPedidosMD1 = 2130903173;
			
			// aapt resource value: 0x7f030086
			public const int LA_ltv_MetasFaturamento = 2130903174;
			
			// aapt resource value: 0x7f030087
			public const int LA_ltv_MetasGrupo = 2130903175;
			
			// aapt resource value: 0x7f030088
			public const int LA_ltv_PedCompletoCab = 2130903176;
			
			// aapt resource value: 0x7f030089
			public const int LA_ltv_PedCompletoIte = 2130903177;
			
			// aapt resource value: 0x7f03008a
			public const int LA_ltv_PedidosDevolucao = 2130903178;
			
			// aapt resource value: 0x7f03008b
			public const int LA_ltv_PedidosDevolucaoItens = 2130903179;
			
			// aapt resource value: 0x7f03008c
			public const int LA_ltv_PedidosFaturar = 2130903180;
			
			// aapt resource value: 0x7f03008d
			public const int LA_ltv_PedidosFaturarItens = 2130903181;
			
			// aapt resource value: 0x7f03008e
			public const int LA_ltv_PedidosMinimizados = 2130903182;
			
			// aapt resource value: 0x7f03008f
			public const int LA_ltv_PedidosVendaCliente = 2130903183;
			
			// aapt resource value: 0x7f030090
			public const int LA_ltv_PendenciasGrupoCliente = 2130903184;
			
			// aapt resource value: 0x7f030091
			public const int LA_ltv_PoliticaComercial = 2130903185;
			
			// aapt resource value: 0x7f030092
			public const int LA_ltv_PrazosPedido = 2130903186;
			
			// aapt resource value: 0x7f030093
			public const int LA_ltv_Produtos = 2130903187;
			
			// aapt resource value: 0x7f030094
			public const int LA_ltv_ProdutosConsultaPrecoEstoque = 2130903188;
			
			// aapt resource value: 0x7f030095
			public const int LA_ltv_ProdutosLevEstoque = 2130903189;
			
			// aapt resource value: 0x7f030096
			public const int LA_ltv_ProdutosPesquisaPrecos = 2130903190;
			
			// aapt resource value: 0x7f030097
			public const int LA_ltv_RelAlteracoesProdutos = 2130903191;
			
			// aapt resource value: 0x7f030098
			public const int LA_ltv_RelatorioResultadoCampanha = 2130903192;
			
			// aapt resource value: 0x7f030099
			public const int LA_ltv_RelStatusPedidos = 2130903193;
			
			// aapt resource value: 0x7f03009a
			public const int LA_ltv_RelStatusPedidosItens = 2130903194;
			
			// aapt resource value: 0x7f03009b
			public const int LA_ltv_RelTop10 = 2130903195;
			
			// aapt resource value: 0x7f03009c
			public const int LA_ltv_Similares = 2130903196;
			
			// aapt resource value: 0x7f03009d
			public const int LA_ltv_TabelaPreco = 2130903197;
			
			// aapt resource value: 0x7f03009e
			public const int LA_ltv_VendasAntProduto = 2130903198;
			
			// aapt resource value: 0x7f03009f
			public const int LA_REL_LevantamentoEstoqueResumo = 2130903199;
			
			// aapt resource value: 0x7f0300a0
			public const int LA_spn_DropDownView = 2130903200;
			
			// aapt resource value: 0x7f0300a1
			public const int LA_spn_Simples = 2130903201;
			
			// aapt resource value: 0x7f0300a2
			public const int LA_tab_Indicator = 2130903202;
			
			// aapt resource value: 0x7f0300a3
			public const int LAB_COB_TreeNodeCheck = 2130903203;
			
			// aapt resource value: 0x7f0300a4
			public const int LAN_ACN_Backup = 2130903204;
			
			// aapt resource value: 0x7f0300a5
			public const int LAN_ACN_BuscaGenerica = 2130903205;
			
			// aapt resource value: 0x7f0300a6
			public const int LAN_ACN_Carga = 2130903206;
			
			// aapt resource value: 0x7f0300a7
			public const int LAN_ACN_Catalogo = 2130903207;
			
			// aapt resource value: 0x7f0300a8
			public const int LAN_ACN_CatalogoAjuda = 2130903208;
			
			// aapt resource value: 0x7f0300a9
			public const int LAN_ACN_CatalogoUnidQtd = 2130903209;
			
			// aapt resource value: 0x7f0300aa
			public const int LAN_ACN_Conexao = 2130903210;
			
			// aapt resource value: 0x7f0300ab
			public const int LAN_ACN_Descarregar = 2130903211;
			
			// aapt resource value: 0x7f0300ac
			public const int LAN_ACN_Dialogo = 2130903212;
			
			// aapt resource value: 0x7f0300ad
			public const int LAN_ACN_Html = 2130903213;
			
			// aapt resource value: 0x7f0300ae
			public const int LAN_ACN_Imprimir = 2130903214;
			
			// aapt resource value: 0x7f0300af
			public const int LAN_ACN_Inicializacao = 2130903215;
			
			// aapt resource value: 0x7f0300b0
			public const int LAN_ACN_LegendaCoresRetorno = 2130903216;
			
			// aapt resource value: 0x7f0300b1
			public const int LAN_ACN_LocalizacaoGPS = 2130903217;
			
			// aapt resource value: 0x7f0300b2
			public const int LAN_ACN_LocalizarClientes = 2130903218;
			
			// aapt resource value: 0x7f0300b3
			public const int LAN_ACN_Logon = 2130903219;
			
			// aapt resource value: 0x7f0300b4
			public const int LAN_ACN_ManterAudioVideo = 2130903220;
			
			// aapt resource value: 0x7f0300b5
			public const int LAN_ACN_ManterAudioVideo_Arquivo = 2130903221;
			
			// aapt resource value: 0x7f0300b6
			public const int LAN_ACN_ManterAudioVideo_NomearArquivo = 2130903222;
			
			// aapt resource value: 0x7f0300b7
			public const int LAN_Acn_Manutenca = 2130903223;
			
			// aapt resource value: 0x7f0300b8
			public const int LAN_ACN_Manutencao_EnviarArquivos = 2130903224;
			
			// aapt resource value: 0x7f0300b9
			public const int LAN_ACN_Manutencao_ReceberArquivos = 2130903225;
			
			// aapt resource value: 0x7f0300ba
			public const int LAN_ACN_MarkerPopup = 2130903226;
			
			// aapt resource value: 0x7f0300bb
			public const int LAN_ACN_Mensagem = 2130903227;
			
			// aapt resource value: 0x7f0300bc
			public const int LAN_ACN_MensagemDetalhe = 2130903228;
			
			// aapt resource value: 0x7f0300bd
			public const int LAN_ACN_MensagemItem = 2130903229;
			
			// aapt resource value: 0x7f0300be
			public const int LAN_ACN_MensagemPara = 2130903230;
			
			// aapt resource value: 0x7f0300bf
			public const int LAN_ACN_MensagemSobre = 2130903231;
			
			// aapt resource value: 0x7f0300c0
			public const int LAN_ACN_MensagemVisualizar = 2130903232;
			
			// aapt resource value: 0x7f0300c1
			public const int LAN_ACN_PosicionamentoMapa = 2130903233;
			
			// aapt resource value: 0x7f0300c2
			public const int LAN_ACN_ReenviarDescarga = 2130903234;
			
			// aapt resource value: 0x7f0300c3
			public const int LAN_ACN_Retorno = 2130903235;
			
			// aapt resource value: 0x7f0300c4
			public const int LAN_ACN_RetornoErro = 2130903236;
			
			// aapt resource value: 0x7f0300c5
			public const int LAN_ACN_RetornoTotalizacoes = 2130903237;
			
			// aapt resource value: 0x7f0300c6
			public const int LAN_ACN_RotaInicial = 2130903238;
			
			// aapt resource value: 0x7f0300c7
			public const int LAN_ACN_SelecionarArquivo = 2130903239;
			
			// aapt resource value: 0x7f0300c8
			public const int LAN_ACN_Sobre = 2130903240;
			
			// aapt resource value: 0x7f0300c9
			public const int LAN_ACN_VisualizarAnexos = 2130903241;
			
			// aapt resource value: 0x7f0300ca
			public const int LAN_ACN_VisualizarImagens = 2130903242;
			
			// aapt resource value: 0x7f0300cb
			public const int LAN_DIN_GaugeTransmissao = 2130903243;
			
			// aapt resource value: 0x7f0300cc
			public const int LAN_DIN_MuralInformacoes = 2130903244;
			
			// aapt resource value: 0x7f0300cd
			public const int LAN_gdv_Catalogo = 2130903245;
			
			// aapt resource value: 0x7f0300ce
			public const int LAN_Fenvivik_AlertDialog = 2130903246;
			
			// aapt resource value: 0x7f0300cf
			public const int LAN_Fenvivik_InputDialog = 2130903247;
			
			// aapt resource value: 0x7f0300d0
			public const int LAN_ListItem_ListaLocais = 2130903248;
			
			// aapt resource value: 0x7f0300d1
			public const int LAN_lnl_PropriedadeValor = 2130903249;
			
			// aapt resource value: 0x7f0300d2
			public const int LAN_ltv_Backup = 2130903250;
			
			// aapt resource value: 0x7f0300d3
			public const int LAN_ltv_DispositivosImprimir = 2130903251;
			
			// aapt resource value: 0x7f0300d4
			public const int LAN_ltv_LocalizarClientes = 2130903252;
			
			// aapt resource value: 0x7f0300d5
			public const int LAN_ltv_ProdutosDesejados = 2130903253;
			
			// aapt resource value: 0x7f0300d6
			public const int LAN_ltv_ResumoRetornos = 2130903254;
			
			// aapt resource value: 0x7f0300d7
			public const int LAN_ltv_RetornoCab = 2130903255;
			
			// aapt resource value: 0x7f0300d8
			public const int LAN_ltv_RetornoIte = 2130903256;
			
			// aapt resource value: 0x7f0300d9
			public const int LAN_ltv_SelecionarArquivo = 2130903257;
			
			// aapt resource value: 0x7f0300da
			public const int LAN_ltv_Simples = 2130903258;
			
			// aapt resource value: 0x7f0300db
			public const int LAS_AC_PerguntasPesquisa = 2130903259;
			
			// aapt resource value: 0x7f0300dc
			public const int LAS_AC_PesquisaExecucao = 2130903260;
			
			// aapt resource value: 0x7f0300dd
			public const int LAS_AC_PesquisaLegenda = 2130903261;
			
			// aapt resource value: 0x7f0300de
			public const int LAS_AC_PesquisaMotivoNaoPesquisa = 2130903262;
			
			// aapt resource value: 0x7f0300df
			public const int LAS_AC_PesquisasAmostra = 2130903263;
			
			// aapt resource value: 0x7f0300e0
			public const int LAS_DI_PesquisaDialog = 2130903264;
			
			// aapt resource value: 0x7f0300e1
			public const int LAS_ltv_ListaRespostasPergunta = 2130903265;
			
			// aapt resource value: 0x7f0300e2
			public const int LAS_ltv_Perguntas = 2130903266;
			
			// aapt resource value: 0x7f0300e3
			public const int LAS_ltv_PesquisaLegenda = 2130903267;
			
			// aapt resource value: 0x7f0300e4
			public const int LAS_ltv_Pesquisas = 2130903268;
			
			// aapt resource value: 0x7f0300e5
			public const int zxingscanneractivitylayout = 2130903269;
			
			// aapt resource value: 0x7f0300e6
			public const int zxingscannerfragmentlayout = 2130903270;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			// aapt resource value: 0x7f0c0000
			public const int MN_AC_AprovacaoPedidos = 2131427328;
			
			// aapt resource value: 0x7f0c0001
			public const int MN_AC_Clientes = 2131427329;
			
			// aapt resource value: 0x7f0c0002
			public const int MN_AC_LevantamentoEstoque = 2131427330;
			
			// aapt resource value: 0x7f0c0003
			public const int MN_AC_PedidoMD1 = 2131427331;
			
			// aapt resource value: 0x7f0c0004
			public const int MN_AC_PesquisaPrecos = 2131427332;
			
			// aapt resource value: 0x7f0c0005
			public const int MN_AC_RelStatusPedidos = 2131427333;
			
			// aapt resource value: 0x7f0c0006
			public const int MNN_ACN_Retorno = 2131427334;
			
			// aapt resource value: 0x7f0c0007
			public const int MNS_ACS_PerguntasPesquisa = 2131427335;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
	}
}
#pragma warning restore 1591
