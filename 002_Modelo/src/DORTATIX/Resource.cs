#pragma warning disable 1591

namespace DORTATIX
{
	public partial class Resource
	{
		
		public partial class String
		{
			
			/// <summary>
			/// Its value, 2131034143, is one past common_signin_button_text_long (2131034142) and
			/// one below str_bairro (2131034144). Constants are listed by name, not by value. The
			/// list is in ordinal, character-code order, so this uppercase "A" name sorts before
			/// the lowercase "auth" and "common" names even though its value is higher.
			/// </summary>
			public const int ApplicationName = 2131034143;
			
			/// <summary>
			/// The auth_ and common_ names take the lowest values shown, 2131034112 to 2131034142.
			/// Alphabetical listing scrambles their numeric order. For example, this facebook entry
			/// is 2131034113, but the google entry below it is 2131034112.
			/// </summary>
			public const int auth_google_play_services_client_facebook_display_name = 2131034113;
			
			public const int auth_google_play_services_client_google_display_name = 2131034112;
			
			/// <summary>
			/// The common_google_play_services_ names fill gaps inside 2131034114 to 2131034140
			/// with no fixed step between neighbours. The spacing between neighbouring IDs carries
			/// no meaning, so code must refer to these by name.
			/// </summary>
			public const int common_google_play_services_api_unavailable_text = 2131034136;
			
			public const int common_google_play_services_enable_button = 2131034122;
			
			public const int common_google_play_services_enable_text = 2131034121;
			
			public const int common_google_play_services_enable_title = 2131034120;
			
			public const int common_google_play_services_install_button = 2131034119;
			
			public const int common_google_play_services_install_text_phone = 2131034117;
			
			public const int common_google_play_services_install_text_tablet = 2131034118;
			
			public const int common_google_play_services_install_title = 2131034116;
			
			public const int common_google_play_services_invalid_account_text = 2131034131;
			
			public const int common_google_play_services_invalid_account_title = 2131034130;
			
			public const int common_google_play_services_network_error_text = 2131034129;
			
			public const int common_google_play_services_network_error_title = 2131034128;
			
			public const int common_google_play_services_notification_ticker = 2131034115;
			
			public const int common_google_play_services_restricted_profile_text = 2131034140;
			
			public const int common_google_play_services_restricted_profile_title = 2131034139;
			
			public const int common_google_play_services_sign_in_failed_text = 2131034138;
			
			public const int common_google_play_services_sign_in_failed_title = 2131034137;
			
			/// <summary>
			/// At 2131034114, unknown_issue sits near the bottom of the range, although its name
			/// sorts it late in this block. This is another case where list position says nothing
			/// about the value.
			/// </summary>
			public const int common_google_play_services_unknown_issue = 2131034114;
			
			public const int common_google_play_services_unsupported_text = 2131034133;
			
			public const int common_google_play_services_unsupported_title = 2131034132;
			
			public const int common_google_play_services_update_button = 2131034134;
			
			public const int common_google_play_services_update_text = 2131034124;
			
			public const int common_google_play_services_update_title = 2131034123;
			
			public const int common_google_play_services_updating_text = 2131034127;
			
			public const int common_google_play_services_updating_title = 2131034126;
			
			public const int common_google_play_services_wear_update_text = 2131034125;
			
			/// <summary>
			/// The common_open_on_phone value, 2131034135, lies between update_button (2131034134)
			/// and api_unavailable_text (2131034136). Nearby values do not imply related names.
			/// </summary>
			public const int common_open_on_phone = 2131034135;
			
			public const int common_signin_button_text = 2131034141;
			
			public const int common_signin_button_text_long = 2131034142;
			
			/// <summary>
			/// The buscaClientes IDs run 2131034311 to 2131034314 in the same order as their names.
			/// That match is a coincidence of these values, not a rule to rely on.
			/// </summary>
			public const int str_ac_buscaClientes_buscaCompleta = 2131034311;
			
			public const int str_ac_buscaClientes_diaSemana = 2131034312;
			
			public const int str_ac_buscaClientes_roteiro = 2131034313;
			
			public const int str_ac_buscaClientes_tipoBusca = 2131034314;
			
			/// <summary>
			/// The buscaProdutos IDs span 2131034370 to 2131034384 out of name order. codBarras is
			/// the highest at 2131034384 although it sorts second, and tabPreco (2131034383) is
			/// above vendasAnteriores (2131034382).
			/// </summary>
			public const int str_ac_buscaProdutos_aplicacao = 2131034370;
			
			public const int str_ac_buscaProdutos_codBarras = 2131034384;
			
			public const int str_ac_buscaProdutos_completa = 2131034371;
			
			public const int str_ac_buscaProdutos_embalagem = 2131034374;
			
			public const int str_ac_buscaProdutos_empresa = 2131034377;
			
			public const int str_ac_buscaProdutos_fabricante = 2131034372;
			
			public const int str_ac_buscaProdutos_familia = 2131034375;
			
			public const int str_ac_buscaProdutos_fornecedor = 2131034376;
			
			public const int str_ac_buscaProdutos_grupo = 2131034373;
			
			public const int str_ac_buscaProdutos_itensNaoPositivados = 2131034379;
			
			public const int str_ac_buscaProdutos_itensNegociados = 2131034378;
			
			public const int str_ac_buscaProdutos_itensPromocao = 2131034380;
			
			public const int str_ac_buscaProdutos_novoNoEstoque = 2131034381;
			
			public const int str_ac_buscaProdutos_tabPreco = 2131034383;
			
			public const int str_ac_buscaProdutos_vendasAnteriores = 2131034382;
			
			/// <summary>
			/// Here latitude is 2131034479, longitude 2131034480 and obrigatorios 2131034478. So
			/// the entry listed last has the lowest ID of the three.
			/// </summary>
			public const int str_ac_cadastroCliente_latitude = 2131034479;
			
			public const int str_ac_cadastroCliente_longitude = 2131034480;
			
			public const int str_ac_cadastroCliente_obrigatorios = 2131034478;
			
			/// <summary>
			/// At 2131034515, this is the only ID shown with the consultaPrecoEstoque prefix.
			/// </summary>
			public const int str_ac_consultaPrecoEstoque_sellerTables = 2131034515;
			
			/// <summary>
			/// descTotal is 2131034387, and desconto1 through desconto5 run 2131034388 to
			/// 2131034392 in suffix order. A maintainer could compute desconto1 + (n - 1) for n
			/// from 1 to 5, but that ties code to these particular values. Looking each one up by
			/// name holds even if the IDs change.
			/// </summary>
			public const int str_ac_descontoCascata_descTotal = 2131034387;
			
			public const int str_ac_descontoCascata_desconto1 = 2131034388;
			
			public const int str_ac_descontoCascata_desconto2 = 2131034389;
			
			public const int str_ac_descontoCascata_desconto3 = 2131034390;
			
			public const int str_ac_descontoCascata_desconto4 = 2131034391;
			
			public const int str_ac_descontoCascata_desconto5 = 2131034392;
			
			/// <summary>
			/// The descontoComissaoVendedor IDs cover 2131034495 to 2131034500. percDesconto sorts
			/// first but has the highest value, and vlrSemDesconto sorts last but has the lowest.
			/// </summary>
			public const int str_ac_descontoComissaoVendedor_percDesconto = 2131034500;
			
			public const int str_ac_descontoComissaoVendedor_vlrComDesconto = 2131034496;
			
			public const int str_ac_descontoComissaoVendedor_vlrComissao = 2131034497;
			
			public const int str_ac_descontoComissaoVendedor_vlrComissaoRestante = 2131034498;
			
			public const int str_ac_descontoComissaoVendedor_vlrDesconto = 2131034499;
			
			public const int str_ac_descontoComissaoVendedor_vlrSemDesconto = 2131034495;
			
			/// <summary>
			/// descontoGlobal uses 2131034507 to 2131034511. percDescGlobal (2131034508) and
			/// percDesconto (2131034511) have similar names but are separate IDs, so each must stay
			/// paired with its own string.
			/// </summary>
			public const int str_ac_descontoGlobal_percDescGlobal = 2131034508;
			
			public const int str_ac_descontoGlobal_percDesconto = 2131034511;
			
			public const int str_ac_descontoGlobal_vlrComDesconto = 2131034509;
			
			public const int str_ac_descontoGlobal_vlrDesconto = 2131034510;
			
			public const int str_ac_descontoGlobal_vlrSemDesconto = 2131034507;
			
			/// <summary>
			/// descontoPePedido uses 2131034427 to 2131034430. vlrSemDesconto (2131034427) is the
			/// lowest although it is listed last.
			/// </summary>
			public const int str_ac_descontoPePedido_percDesconto = 2131034430;
			
			public const int str_ac_descontoPePedido_vlrComDesconto = 2131034428;
			
			public const int str_ac_descontoPePedido_vlrDesconto = 2131034429;
			
			public const int str_ac_descontoPePedido_vlrSemDesconto = 2131034427;
			
			/// <summary>
			/// This MD1 entry sorts before the detalhesProduto_ names because ordinal comparison
			/// puts 'M' (77) ahead of '_' (95). Its value, 2131034426, is one above the largest
			/// detalhesProduto_ ID, 2131034425.
			/// </summary>
			public const int str_ac_detalhesProdutoMD1_vlrFrete = 2131034426;
			
			/// <summary>
			/// The detalhesProduto_ IDs span 2131034393 to 2131034425. codFabricante (2131034422),
			/// descricaoFabricante (2131034423), marcaProduto (2131034424) and produtoImportado
			/// (2131034425) hold the top values wherever they fall in the list.
			/// </summary>
			public const int str_ac_detalhesProduto_aplicacao = 2131034393;
			
			public const int str_ac_detalhesProduto_caractProduto = 2131034394;
			
			public const int str_ac_detalhesProduto_codDerivacao = 2131034397;
			
			public const int str_ac_detalhesProduto_codFabricante = 2131034422;
			
			public const int str_ac_detalhesProduto_codProduto = 2131034395;
			
			public const int str_ac_detalhesProduto_codSKU = 2131034396;
			
			public const int str_ac_detalhesProduto_codigoMaster = 2131034406;
			
			public const int str_ac_detalhesProduto_desDerivacao = 2131034398;
			
			public const int str_ac_detalhesProduto_desProduto = 2131034399;
			
			public const int str_ac_detalhesProduto_descricaoFabricante = 2131034423;
			
			public const int str_ac_detalhesProduto_embalagem = 2131034402;
			
			public const int str_ac_detalhesProduto_embalagemEmbarque = 2131034403;
			
			public const int str_ac_detalhesProduto_embalagemMaster = 2131034404;
			
			public const int str_ac_detalhesProduto_estoqueLevantado = 2131034405;
			
			public const int str_ac_detalhesProduto_marcaProduto = 2131034424;
			
			/// <summary>
			/// The vlrTabela through vlrVendaUnit entries further down run 2131034410 to 2131034415
			/// in name order, while mediaVenda (2131034408) and ultimaVenda (2131034409) sit just
			/// below them.
			/// </summary>
			public const int str_ac_detalhesProduto_mediaVenda = 2131034408;
			
			public const int str_ac_detalhesProduto_percComissao = 2131034417;
			
			public const int str_ac_detalhesProduto_percDescMax = 2131034418;
			
			public const int str_ac_detalhesProduto_percDescVIP = 2131034416;
			
			public const int str_ac_detalhesProduto_percMargemBruta = 2131034421;
			
			public const int str_ac_detalhesProduto_prodRelacionadoPOCO = 2131034419;
			
			public const int str_ac_detalhesProduto_produtoImportado = 2131034425;
			
			public const int str_ac_detalhesProduto_qtdEmbalagem = 2131034401;
			
			public const int str_ac_detalhesProduto_qtdEstoque = 2131034407;
			
			public const int str_ac_detalhesProduto_qtdProdCx = 2131034420;
			
			public const int str_ac_detalhesProduto_ultimaVenda = 2131034409;
			
			public const int str_ac_detalhesProduto_unidade = 2131034400;
			
			public const int str_ac_detalhesProduto_vlrTabela = 2131034410;
			
			public const int str_ac_detalhesProduto_vlrTabelaUnit = 2131034411;
			
			public const int str_ac_detalhesProduto_vlrTabelaUnitMax = 2131034412;
			
			public const int str_ac_detalhesProduto_vlrTabelaUnitMin = 2131034413;
			
			public const int str_ac_detalhesProduto_vlrVenda = 2131034414;
			
			public const int str_ac_detalhesProduto_vlrVendaUnit = 2131034415;
			
			/// <summary>
			/// Here dia is 2131034477 and sequencia is 2131034476, so within this pair list order
			/// and numeric order are reversed.
			/// </summary>
			public const int str_ac_diasVisita_dia = 2131034477;
			
			public const int str_ac_diasVisita_sequencia = 2131034476;
			
			/// <summary>
			/// divQtd1 to divQtd5 are 2131034501 to 2131034505 and qtdNegociada is 2131034506,
			/// which is the same consecutive pattern as the descontoCascata entries.
			/// </summary>
			public const int str_ac_divisaoQuantidadeNegociada_divQtd1 = 2131034501;
			
			public const int str_ac_divisaoQuantidadeNegociada_divQtd2 = 2131034502;
			
			public const int str_ac_divisaoQuantidadeNegociada_divQtd3 = 2131034503;
			
			public const int str_ac_divisaoQuantidadeNegociada_divQtd4 = 2131034504;
			
			public const int str_ac_divisaoQuantidadeNegociada_divQtd5 = 2131034505;
			
			public const int str_ac_divisaoQuantidadeNegociada_qtdNegociada = 2131034506;
			
			/// <summary>
			/// This single emailPedido ID, 2131034494, falls between the itensSemPoliticaComercial
			/// pair (2131034492 to 2131034493) and descontoComissaoVendedor's lowest value
			/// (2131034495).
			/// </summary>
			public const int str_ac_emailPedido_confirmeEmail = 2131034494;
			
			/// <summary>
			/// These two IDs, 2131034385 and 2131034386, sit between buscaProdutos (up to
			/// 2131034384) and descontoCascata (from 2131034387). A value's neighbours need not
			/// share its prefix.
			/// </summary>
			public const int str_ac_infoAdicionaisProduto_dataFabricacao = 2131034385;
			
			public const int str_ac_infoAdicionaisProduto_motivoTroca = 2131034386;
			
			/// <summary>
			/// The pair uses 2131034492 and 2131034493, in name order.
			/// </summary>
			public const int str_ac_itensSemPoliticaComercial_atencao = 2131034492;
			
			public const int str_ac_itensSemPoliticaComercial_msg = 2131034493;
			
			/// <summary>
			/// motivoNaoVenda_observacao is 2131034512, one below the validarIE pair (2131034513 to
			/// 2131034514).
			/// </summary>
			public const int str_ac_motivoNaoVenda_observacao = 2131034512;
			
			/// <summary>
			/// The pedidoCabecalho IDs fill 2131034315 to 2131034338. They start right after
			/// buscaClientes ends at 2131034314 and end right before the pedido_ entries begin at
			/// 2131034339.
			/// </summary>
			public const int str_ac_pedidoCabecalho_codPedido = 2131034317;
			
			public const int str_ac_pedidoCabecalho_condComercial = 2131034315;
			
			public const int str_ac_pedidoCabecalho_condPreco = 2131034316;
			
			public const int str_ac_pedidoCabecalho_dataFat = 2131034318;
			
			public const int str_ac_pedidoCabecalho_dataPedido = 2131034319;
			
			public const int str_ac_pedidoCabecalho_endEntrega = 2131034329;
			
			public const int str_ac_pedidoCabecalho_filial = 2131034320;
			
			public const int str_ac_pedidoCabecalho_motivoTipoPedido = 2131034335;
			
			public const int str_ac_pedidoCabecalho_numOrdemCompra = 2131034321;
			
			public const int str_ac_pedidoCabecalho_obsInterna = 2131034322;
			
			/// <summary>
			/// obsInterna2 is 2131034323, one above obsInterna (2131034322). The digit suffix makes
			/// it a separate name with its own string, not a variant of the same one.
			/// </summary>
			public const int str_ac_pedidoCabecalho_obsInterna2 = 2131034323;
			
			public const int str_ac_pedidoCabecalho_obsNota = 2131034324;
			
			public const int str_ac_pedidoCabecalho_pedidoComplemento = 2131034326;
			
			public const int str_ac_pedidoCabecalho_pedidoOrcamento = 2131034325;
			
			public const int str_ac_pedidoCabecalho_pedidosVenda = 2131034327;
			
			public const int str_ac_pedidoCabecalho_priorEntrega = 2131034328;
			
			public const int str_ac_pedidoCabecalho_saldo = 2131034330;
			
			public const int str_ac_pedidoCabecalho_tabelaPrecos = 2131034331;
			
			public const int str_ac_pedidoCabecalho_tipoFrete = 2131034332;
			
			public const int str_ac_pedidoCabecalho_tipoFreteMod = 2131034333;
			
			public const int str_ac_pedidoCabecalho_tipoPedido = 2131034334;
			
			public const int str_ac_pedidoCabecalho_titulosAbertos = 2131034336;
			
			public const int str_ac_pedidoCabecalho_vendPreposto = 2131034338;
			
			public const int str_ac_pedidoCabecalho_vlrCredito = 2131034337;
			
			/// <summary>
			/// The pedidoItem IDs cover 2131034352 to 2131034369. percMargemBruta is the highest at
			/// 2131034369 although it sorts ninth. The ordinal sort places this block before
			/// pedido_ because 'I' (73) precedes '_' (95).
			/// </summary>
			public const int str_ac_pedidoItem_codigo = 2131034352;
			
			public const int str_ac_pedidoItem_codigoBarras = 2131034353;
			
			public const int str_ac_pedidoItem_derivacao = 2131034359;
			
			public const int str_ac_pedidoItem_descMaximo = 2131034358;
			
			public const int str_ac_pedidoItem_desconto = 2131034361;
			
			public const int str_ac_pedidoItem_despAcessoria = 2131034362;
			
			public const int str_ac_pedidoItem_embalagem = 2131034354;
			
			public const int str_ac_pedidoItem_estoque = 2131034355;
			
			public const int str_ac_pedidoItem_percMargemBruta = 2131034369;
			
			public const int str_ac_pedidoItem_percTroca = 2131034357;
			
			public const int str_ac_pedidoItem_quantidade = 2131034364;
			
			public const int str_ac_pedidoItem_subtotal = 2131034367;
			
			public const int str_ac_pedidoItem_unidade = 2131034360;
			
			public const int str_ac_pedidoItem_vlrFrete = 2131034363;
			
			public const int str_ac_pedidoItem_vlrIPI = 2131034365;
			
			public const int str_ac_pedidoItem_vlrST = 2131034366;
			
			public const int str_ac_pedidoItem_vlrTabSemST = 2131034368;
			
			public const int str_ac_pedidoItem_vlrUnitario = 2131034356;
			
			/// <summary>
			/// The pedido_ IDs run 2131034339 to 2131034351. debCredOficial (2131034340) is listed
			/// before debCredPrevisto (2131034339) even though its value is higher.
			/// </summary>
			public const int str_ac_pedido_debCredOficial = 2131034340;
			
			public const int str_ac_pedido_debCredPrevisto = 2131034339;
			
			public const int str_ac_pedido_listaVazia = 2131034341;
			
			public const int str_ac_pedido_maxBonificacao = 2131034342;
			
			public const int str_ac_pedido_percTotDesconto = 2131034343;
			
			public const int str_ac_pedido_percentMedioDescont = 2131034345;
			
			public const int str_ac_pedido_precoMedio = 2131034344;
			
			public const int str_ac_pedido_vlrFinal = 2131034347;
			
			public const int str_ac_pedido_vlrIPI = 2131034349;
			
			public const int str_ac_pedido_vlrImposto = 2131034346;
			
			public const int str_ac_pedido_vlrPedido = 2131034348;
			
			public const int str_ac_pedido_vlrST = 2131034350;
			
			public const int str_ac_pedido_vlrTotDesconto = 2131034351;
			
			/// <summary>
			/// relObjetivosVendedor uses 2131034482 to 2131034491. valorObjetivo is the lowest and
			/// valorContaCorrente the highest.
			/// </summary>
			public const int str_ac_relObjetivosVendedor_bonus = 2131034488;
			
			public const int str_ac_relObjetivosVendedor_cobertura = 2131034485;
			
			public const int str_ac_relObjetivosVendedor_pesoAFaturar = 2131034487;
			
			public const int str_ac_relObjetivosVendedor_pesoFaturado = 2131034486;
			
			public const int str_ac_relObjetivosVendedor_valorAFaturar = 2131034484;
			
			public const int str_ac_relObjetivosVendedor_valorContaCorrente = 2131034491;
			
			public const int str_ac_relObjetivosVendedor_valorDevolucoes = 2131034489;
			
			public const int str_ac_relObjetivosVendedor_valorObjetivo = 2131034482;
			
			public const int str_ac_relObjetivosVendedor_valorPrecoMedio = 2131034490;
			
			public const int str_ac_relObjetivosVendedor_valorRealizado = 2131034483;
			
			/// <summary>
			/// The situacaoCliente IDs span 2131034435 to 2131034475, the widest block under the
			/// str_ac_ prefix. gpDadosGerais holds the lowest value and numItensDevolucoes the
			/// highest.
			/// </summary>
			public const int str_ac_situacaoCliente_apelidoContato = 2131034444;
			
			public const int str_ac_situacaoCliente_bloqueado = 2131034448;
			
			public const int str_ac_situacaoCliente_cargoContato = 2131034445;
			
			public const int str_ac_situacaoCliente_cep = 2131034440;
			
			public const int str_ac_situacaoCliente_cpfCnpj = 2131034436;
			
			public const int str_ac_situacaoCliente_email = 2131034453;
			
			public const int str_ac_situacaoCliente_emailFinanceiro = 2131034455;
			
			public const int str_ac_situacaoCliente_emailNotaFiscalEletronica = 2131034454;
			
			public const int str_ac_situacaoCliente_fax = 2131034441;
			
			public const int str_ac_situacaoCliente_gpContato = 2131034442;
			
			public const int str_ac_situacaoCliente_gpDadosGerais = 2131034435;
			
			public const int str_ac_situacaoCliente_gpOutrasInfos = 2131034447;
			
			public const int str_ac_situacaoCliente_grprcli = 2131034451;
			
			public const int str_ac_situacaoCliente_ieRg = 2131034437;
			
			public const int str_ac_situacaoCliente_listaVaziaDevolucao = 2131034472;
			
			public const int str_ac_situacaoCliente_listaVaziaFaturar = 2131034464;
			
			public const int str_ac_situacaoCliente_motBloquio = 2131034449;
			
			/// <summary>
			/// The trailing underscore is part of the name. A lookup must use naoVencidos_ exactly,
			/// as with total_ (2131034461) and vencidos_ (2131034462).
			/// </summary>
			public const int str_ac_situacaoCliente_naoVencidos_ = 2131034463;
			
			public const int str_ac_situacaoCliente_nomeContato = 2131034443;
			
			public const int str_ac_situacaoCliente_numDevolucoes = 2131034473;
			
			public const int str_ac_situacaoCliente_numItens = 2131034467;
			
			public const int str_ac_situacaoCliente_numItensDevolucoes = 2131034475;
			
			public const int str_ac_situacaoCliente_numPedidosFaturados = 2131034469;
			
			public const int str_ac_situacaoCliente_numPedidosFaturar = 2131034465;
			
			public const int str_ac_situacaoCliente_obs = 2131034450;
			
			public const int str_ac_situacaoCliente_orgExpIeRg = 2131034452;
			
			public const int str_ac_situacaoCliente_praca = 2131034456;
			
			public const int str_ac_situacaoCliente_ramalContato = 2131034446;
			
			public const int str_ac_situacaoCliente_ramoAtividade = 2131034439;
			
			public const int str_ac_situacaoCliente_total_ = 2131034461;
			
			public const int str_ac_situacaoCliente_tpPessoa = 2131034438;
			
			public const int str_ac_situacaoCliente_vencidos_ = 2131034462;
			
			public const int str_ac_situacaoCliente_vlrCredito = 2131034457;
			
			public const int str_ac_situacaoCliente_vlrDevolucoes = 2131034474;
			
			public const int str_ac_situacaoCliente_vlrPedidoFaturados = 2131034470;
			
			public const int str_ac_situacaoCliente_vlrPedidoFaturar = 2131034468;
			
			/// <summary>
			/// vlrPedidosFaturados (2131034471) and vlrPedidoFaturados (2131034470) differ by one
			/// letter but are distinct IDs. vlrPedidosFaturar (2131034466) and vlrPedidoFaturar
			/// (2131034468) differ the same way, so swapping one for the other would show a
			/// different string.
			/// </summary>
			public const int str_ac_situacaoCliente_vlrPedidosFaturados = 2131034471;
			
			public const int str_ac_situacaoCliente_vlrPedidosFaturar = 2131034466;
			
			public const int str_ac_situacaoCliente_vlrPedidosRealizados = 2131034459;
			
			public const int str_ac_situacaoCliente_vlrSaldo = 2131034460;
			
			public const int str_ac_situacaoCliente_vlrTitulosAbertos = 2131034458;
			
			/// <summary>
			/// The validarIE pair holds 2131034513 and 2131034514, which precede
			/// consultaPrecoEstoque's 2131034515.
			/// </summary>
			public const int str_ac_validarIE_numIE = 2131034513;
			
			public const int str_ac_validarIE_uf = 2131034514;
			
			/// <summary>
			/// valorFreteFOB uses 2131034431 to 2131034434. vlrSemFrete is the lowest although it
			/// is listed last.
			/// </summary>
			public const int str_ac_valorFreteFOB_percFrete = 2131034434;
			
			public const int str_ac_valorFreteFOB_vlrComFrete = 2131034432;
			
			public const int str_ac_valorFreteFOB_vlrFrete = 2131034433;
			
			public const int str_ac_valorFreteFOB_vlrSemFrete = 2131034431;
			
			/// <summary>
			/// With the str_ac_ block finished, ordinal order continues at "str_ap". This ID,
			/// 2131034300, is one below str_hint_edt_filtro (2131034301).
			/// </summary>
			public const int str_aprovacaoPedidos = 2131034300;
			
			/// <summary>
			/// Most short str_ names take values between 2131034144 and 2131034238. The block
			/// starts right after ApplicationName's 2131034143.
			/// </summary>
			public const int str_bairro = 2131034144;
			
			public const int str_btn_copiarPedido = 2131034148;
			
			public const int str_btn_desmarcar = 2131034146;
			
			public const int str_btn_localizar = 2131034147;
			
			public const int str_btn_marcar = 2131034145;
			
			public const int str_celular = 2131034157;
			
			public const int str_cidade = 2131034149;
			
			public const int str_cliente = 2131034150;
			
			public const int str_codigo = 2131034151;
			
			public const int str_combos = 2131034152;
			
			public const int str_condicaoDePagamento = 2131034153;
			
			/// <summary>
			/// str_condicaoDePagamento_ (2131034154) and str_condicaoDePagamento (2131034153) are
			/// separate resources that differ only by the trailing underscore. The same holds for
			/// str_metaAtingida (2131034177) and str_metaAtingida_ (2131034178).
			/// </summary>
			public const int str_condicaoDePagamento_ = 2131034154;
			
			public const int str_consumoInterno = 2131034155;
			
			public const int str_cpfCnpjRespFinanceiro = 2131034156;
			
			public const int str_data = 2131034158;
			
			public const int str_descontoPorQuantidade = 2131034159;
			
			public const int str_endereco = 2131034160;
			
			public const int str_enderecoDeCobranca = 2131034161;
			
			public const int str_enderecoPadrao = 2131034163;
			
			public const int str_enderecoPrincipal = 2131034162;
			
			public const int str_estado = 2131034164;
			
			public const int str_familia = 2131034165;
			
			public const int str_filial = 2131034166;
			
			public const int str_formaDePagamento = 2131034167;
			
			public const int str_fornecedor = 2131034168;
			
			public const int str_grupo = 2131034169;
			
			public const int str_grupoClientes = 2131034170;
			
			public const int str_grupoProdutosCliente = 2131034171;
			
			/// <summary>
			/// str_hint_edt_filtro is 2131034301, between str_aprovacaoPedidos (2131034300) and the
			/// listaVazia names that start at 2131034302.
			/// </summary>
			public const int str_hint_edt_filtro = 2131034301;
			
			public const int str_imprimir_resumo_pedido = 2131034481;
			
			public const int str_itens = 2131034172;
			
			public const int str_legenda = 2131034173;
			
			/// <summary>
			/// The listaVazia IDs run 2131034302 to 2131034310. meta (2131034309) and
			/// pedidoMinimizado (2131034310) hold the top two values.
			/// </summary>
			public const int str_listaVazia_aplicacao = 2131034302;
			
			public const int str_listaVazia_cliente = 2131034303;
			
			public const int str_listaVazia_fabricante = 2131034304;
			
			public const int str_listaVazia_filial = 2131034305;
			
			public const int str_listaVazia_meta = 2131034309;
			
			public const int str_listaVazia_pedidoFaturado = 2131034306;
			
			public const int str_listaVazia_pedidoMinimizado = 2131034310;
			
			public const int str_listaVazia_titulo = 2131034307;
			
			public const int str_listaVazia_vendaAnterior = 2131034308;
			
			public const int str_marca_ = 2131034174;
			
			public const int str_mes = 2131034175;
			
			public const int str_meta = 2131034176;
			
			public const int str_metaAtingida = 2131034177;
			
			public const int str_metaAtingida_ = 2131034178;
			
			public const int str_metaDia = 2131034179;
			
			public const int str_metaTotal_ = 2131034180;
			
			/// <summary>
			/// The str_mn names occupy 2131034239 to 2131034268. The block begins one above
			/// str_vazio (2131034238), and mnAtualizarRetornos holds its lowest value.
			/// </summary>
			public const int str_mnAtualizarImagens = 2131034261;
			
			public const int str_mnAtualizarPrecos = 2131034262;
			
			public const int str_mnAtualizarProdutos = 2131034263;
			
			public const int str_mnAtualizarRetornos = 2131034239;
			
			public const int str_mnAtualizarSitFinCliente = 2131034264;
			
			public const int str_mnCabecalhoDoPedido = 2131034240;
			
			public const int str_mnCampanhaDesconto = 2131034241;
			
			public const int str_mnClienteProspeccao = 2131034265;
			
			public const int str_mnDescarregar = 2131034242;
			
			public const int str_mnDescontoGlobal = 2131034267;
			
			public const int str_mnExcluirLevantamento = 2131034243;
			
			public const int str_mnExcluirPedido = 2131034244;
			
			public const int str_mnExcluirPesquisa = 2131034246;
			
			public const int str_mnFecharPedido = 2131034245;
			
			public const int str_mnIncentivoDC = 2131034255;
			
			public const int str_mnInfEmpresa = 2131034256;
			
			public const int str_mnLegendaDeCores = 2131034247;
			
			public const int str_mnLocalizarClientes = 2131034258;
			
			public const int str_mnMinimizarPedido = 2131034248;
			
			public const int str_mnModuloMensagens = 2131034259;
			
			public const int str_mnMuralDeInformacoes = 2131034249;
			
			public const int str_mnNovoCliente = 2131034250;
			
			public const int str_mnPedidosMinimizados = 2131034266;
			
			public const int str_mnPoliticaComercial = 2131034251;
			
			public const int str_mnRelatorios = 2131034252;
			
			public const int str_mnResumoDaParticipacao = 2131034254;
			
			public const int str_mnResumoDoPedido = 2131034253;
			
			public const int str_mnResumoLevantamento = 2131034257;
			
			public const int str_mnSincronizar = 2131034268;
			
			public const int str_mnSobre = 2131034260;
			
			/// <summary>
			/// The str_modulo names occupy 2131034269 to 2131034299, directly after the str_mn
			/// block. moduloAtualizarSistema (2131034269) is lower than moduloAdminVenda
			/// (2131034298) although it sorts after it.
			/// </summary>
			public const int str_moduloAdminVenda = 2131034298;
			
			public const int str_moduloAtualizarRetornos = 2131034270;
			
			public const int str_moduloAtualizarSistema = 2131034269;
			
			public const int str_moduloCabecalho = 2131034271;
			
			public const int str_moduloCadastroCliente = 2131034272;
			
			public const int str_moduloCadastroContatos = 2131034294;
			
			public const int str_moduloCadastroEnderecos = 2131034295;
			
			public const int str_moduloCargaCompleta = 2131034273;
			
			public const int str_moduloCargaParcial = 2131034274;
			
			public const int str_moduloClientes = 2131034275;
			
			public const int str_moduloCondigurarBackup = 2131034276;
			
			public const int str_moduloConfigurarConexao = 2131034277;
			
			public const int str_moduloConsultaPrecoEstoque = 2131034278;
			
			public const int str_moduloDescarregar = 2131034279;
			
			public const int str_moduloDiasVisita = 2131034280;
			
			public const int str_moduloHistoricoEventosCliente = 2131034299;
			
			public const int str_moduloHistoricoVendasCliente = 2131034281;
			
			public const int str_moduloLegendaCores = 2131034282;
			
			public const int str_moduloLevantamentoEstoque = 2131034283;
			
			public const int str_moduloMNV = 2131034284;
			
			public const int str_moduloMuralDeInformacoes = 2131034285;
			
			public const int str_moduloPedido = 2131034286;
			
			public const int str_moduloPesquisaPrecos = 2131034287;
			
			public const int str_moduloReenviarDescarga = 2131034288;
			
			public const int str_moduloResumoPedido = 2131034289;
			
			public const int str_moduloRetorno = 2131034290;
			
			public const int str_moduloSituacaoCliente = 2131034291;
			
			public const int str_moduloSolicitaCargaCompleta = 2131034296;
			
			public const int str_moduloSolicitaCargaParcial = 2131034297;
			
			public const int str_moduloStatusPedidos = 2131034292;
			
			public const int str_moduloTrocarRota = 2131034293;
			
			/// <summary>
			/// At 2131034580, this is the highest ID in the class. The maximum int is 2147483647,
			/// so every value shown fits in a positive int with about sixteen million to spare.
			/// </summary>
			public const int str_motivoDeNaoPesquisa = 2131034580;
			
			public const int str_naoPositivado = 2131034181;
			
			public const int str_naoVisitados = 2131034182;
			
			public const int str_nenhumProduto = 2131034183;
			
			/// <summary>
			/// The nenhuma names use 2131034577 to 2131034579, just below str_motivoDeNaoPesquisa,
			/// while the pergunta and pesquisa names nearby hold values in the 2131034193 to
			/// 2131034201 range.
			/// </summary>
			public const int str_nenhumaPergunta = 2131034578;
			
			public const int str_nenhumaPesquisa = 2131034577;
			
			public const int str_nenhumaResposta = 2131034579;
			
			public const int str_nomeFantasia = 2131034184;
			
			public const int str_numero = 2131034185;
			
			public const int str_observacaoSupervisao = 2131034186;
			
			public const int str_pedidosMinimizados = 2131034202;
			
			public const int str_percentualDescontoCabecalho = 2131034187;
			
			public const int str_perguntaNaoRespondida = 2131034200;
			
			public const int str_perguntaObrigatoria = 2131034201;
			
			public const int str_perguntaRespondida = 2131034199;
			
			public const int str_pesquisaFinalizada = 2131034193;
			
			public const int str_pesquisaIniciada = 2131034194;
			
			public const int str_pesquisaObrigatoria = 2131034195;
			
			public const int str_pesquisaPendente = 2131034196;
			
			public const int str_pesquisar = 2131034197;
			
			public const int str_pesquisas = 2131034198;
			
			public const int str_positivado = 2131034203;
			
			public const int str_prazo = 2131034188;
			
			public const int str_produtosDaCondicao = 2131034189;
			
			public const int str_produtosDesejados = 2131034190;
			
			public const int str_produtosEmOferta = 2131034191;
			
			public const int str_produtosSemEstoque = 2131034192;
			
			public const int str_qtdFaturada = 2131034205;
			
			public const int str_qtdeDeItens_ = 2131034204;
			
			public const int str_razao = 2131034206;
			
			public const int str_razaoSocial = 2131034207;
			
			public const int str_respFinanceiro = 2131034208;
			
			public const int str_roteiro = 2131034209;
			
			public const int str_saldoDebCred = 2131034210;
			
			public const int str_saldoDebCredOficial = 2131034212;
			
			public const int str_saldoDebCredPedido = 2131034213;
			
			public const int str_saldoDebCredPrevisto = 2131034211;
			
			public const int str_semana = 2131034214;
			
			public const int str_similar = 2131034215;
			
			public const int str_tabelaPrecos_ = 2131034216;
			
			public const int str_telefone = 2131034217;
			
			public const int str_tendencia_ = 2131034218;
			
			public const int str_tipoCampanha = 2131034219;
			
			public const int str_tipoFreteCli = 2131034220;
			
			public const int str_tipoOperacao = 2131034221;
			
			public const int str_tipoRelatorio = 2131034222;
			
			public const int str_top10 = 2131034224;
			
			public const int str_totalDiferenca = 2131034231;
			
			public const int str_totalPedidos = 2131034225;
			
			public const int str_totalTabela = 2131034232;
			
			public const int str_totalVenda = 2131034233;
			
			public const int str_transportadora = 2131034223;
			
			public const int str_ultimaCompra = 2131034226;
			
			public const int str_ultimaDevolucao = 2131034227;
			
			public const int str_valorDeCompra_ = 2131034228;
			
			public const int str_valorDeTabela_ = 2131034229;
			
			public const int str_valorDeVenda_ = 2131034230;
			
			public const int str_valorUnitario_ = 2131034234;
			
			public const int str_vazio = 2131034238;
			
			public const int str_vendedor = 2131034235;
			
			public const int str_vigencia_ = 2131034236;
			
			public const int str_visitados = 2131034237;
			
			/// <summary>
			/// The strn_ prefix sorts after every str_ name because '_' (95) is below 'n' (110).
			/// Its ACN_Inicializacao entries cover 2131034516 to 2131034533, with iniciandoSSM as
			/// the lowest.
			/// </summary>
			public const int strn_ACN_Inicializacao_bancoDemons = 2131034520;
			
			public const int strn_ACN_Inicializacao_conexaoDB = 2131034519;
			
			public const int strn_ACN_Inicializacao_configInic = 2131034522;
			
			public const int strn_ACN_Inicializacao_controleAbort = 2131034532;
			
			public const int strn_ACN_Inicializacao_dicDescarga = 2131034525;
			
			public const int strn_ACN_Inicializacao_downLoadFatia = 2131034528;
			
			public const int strn_ACN_Inicializacao_erroArqLogcat = 2131034533;
			
			public const int strn_ACN_Inicializacao_iniciandoSSM = 2131034516;
			
			public const int strn_ACN_Inicializacao_initLogon = 2131034526;
			
			public const int strn_ACN_Inicializacao_manutLogcat = 2131034529;
			
			public const int strn_ACN_Inicializacao_paramGl = 2131034527;
			
			public const int strn_ACN_Inicializacao_saveLogcat = 2131034531;
			
			public const int strn_ACN_Inicializacao_validandoDat = 2131034518;
			
			public const int strn_ACN_Inicializacao_validandoDir = 2131034517;
			
			public const int strn_ACN_Inicializacao_verifAbortou = 2131034530;
			
			public const int strn_ACN_Inicializacao_verifTabFix = 2131034523;
			
			public const int strn_ACN_Inicializacao_verifTabInic = 2131034521;
			
			public const int strn_ACN_Inicializacao_verifTabTempDsg = 2131034524;
			
			/// <summary>
			/// The BuscarDispositivos, DispositivosPareados and DispositivosNaoPareados names hold
			/// 2131034561 to 2131034563. Their uppercase first letters sort them ahead of
			/// strn_btn_.
			/// </summary>
			public const int strn_BuscarDispositivos = 2131034561;
			
			public const int strn_DispositivosNaoPareados = 2131034563;
			
			public const int strn_DispositivosPareados = 2131034562;
			
			/// <summary>
			/// strn_btn_ uses 2131034550 to 2131034560. voltar (2131034558) is listed last but sits
			/// below teste (2131034559) and verNoMapa (2131034560).
			/// </summary>
			public const int strn_btn_buscar = 2131034550;
			
			public const int strn_btn_cancelar = 2131034551;
			
			public const int strn_btn_confirmar = 2131034552;
			
			public const int strn_btn_editar = 2131034553;
			
			public const int strn_btn_excluir = 2131034554;
			
			public const int strn_btn_gerar = 2131034555;
			
			public const int strn_btn_grafico = 2131034556;
			
			public const int strn_btn_relatorio = 2131034557;
			
			public const int strn_btn_teste = 2131034559;
			
			public const int strn_btn_verNoMapa = 2131034560;
			
			public const int strn_btn_voltar = 2131034558;
			
			public const int strn_chaveSecreta = 2131034534;
			
			/// <summary>
			/// dataFinal is 2131034536 and dataInicial is 2131034535, so list order is the reverse
			/// of numeric order for this pair.
			/// </summary>
			public const int strn_dataFinal = 2131034536;
			
			public const int strn_dataInicial = 2131034535;
			
			public const int strn_diretorioAtual = 2131034537;
			
			public const int strn_diretorioConfigurado = 2131034538;
			
			public const int strn_downloadFatia = 2131034549;
			
			public const int strn_enderecoDeConexao = 2131034539;
			
			public const int strn_legendaDeCores = 2131034540;
			
			/// <summary>
			/// The strn_mensagem names span 2131034564 to 2131034576. entrada is the lowest and
			/// incluir_msg the highest.
			/// </summary>
			public const int strn_mensagem_anexos = 2131034573;
			
			public const int strn_mensagem_assunto = 2131034571;
			
			public const int strn_mensagem_confirmar = 2131034568;
			
			public const int strn_mensagem_detalhar = 2131034575;
			
			public const int strn_mensagem_entrada = 2131034564;
			
			public const int strn_mensagem_incluir_anexo = 2131034574;
			
			public const int strn_mensagem_incluir_msg = 2131034576;
			
			public const int strn_mensagem_mensagem = 2131034572;
			
			public const int strn_mensagem_nao_ha_anexos = 2131034567;
			
			public const int strn_mensagem_para = 2131034569;
			
			public const int strn_mensagem_saida = 2131034565;
			
			public const int strn_mensagem_sobre = 2131034570;
			
			public const int strn_mensagem_vazia = 2131034566;
			
			/// <summary>
			/// The remaining strn_ names from muralDeInformacoes to usuario hold 2131034541 to
			/// 2131034548, after the single-word strn_ entries that start at 2131034534.
			/// </summary>
			public const int strn_muralDeInformacoes = 2131034541;
			
			public const int strn_portaDeAcesso = 2131034542;
			
			public const int strn_rota = 2131034543;
			
			public const int strn_selecionar = 2131034544;
			
			public const int strn_senha = 2131034545;
			
			public const int strn_senhaConfirma = 2131034546;
			
			public const int strn_tipoDeConexao = 2131034547;
			
			public const int strn_usuario = 2131034548;
			
			/// <summary>
			/// A static constructor runs before the type's first use. The C# compiler builds a read
			/// of a const field into the calling code as a literal, so reading these constants does
			/// not cause this constructor to run.
			/// </summary>
			static String()
			{
				// Xamarin.Android's resource ID manager is asked to refresh resource ID values at
				// runtime. Because the fields above are compile-time constants, this call cannot
				// change their values.
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// This private constructor stops code outside the class from creating instances, so
			/// String is used only through its static members.
			/// </summary>
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
