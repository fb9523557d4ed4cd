/*
 * Smoke-tests every concrete Activity type in AC_Home's assembly that carries ActivityAttribute:
 * each one is started from the home screen, then closed back to it, and any exception is recorded.
 * Telefone is first seeded by SQL with a team, user, client, product, price, commercial policy and
 * client state. The model classes then write an order with one item, a stock survey and a message,
 * so the client, product, order and message codes passed as extras exist in the data. A table
 * keyed by activity name supplies the intent extras for each screen. Roda runs every step through
 * Telefone.Executa and reduces the first exception to one line, and the test fails with a list of
 * every screen that produced one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Modelo;
using Visao;
using Xunit;

namespace Tests.Telas
{
    /// <summary>
    /// Being in the xUnit collection named Conexao makes xUnit run this class serially with the
    /// other test classes of that collection, not in parallel with them.
    /// </summary>
    [Collection("Conexao")]
    public class TodasTelasTests
    {
        /// <summary>
        /// One test covers all screens. Seeding, the order and message records and the extras table
        /// are built once, and the same Telefone and home activity are reused for every screen. A
        /// screen left open or a dialog left showing would therefore affect the screens after it,
        /// which is why each run ends by closing back to home.
        /// </summary>
        [Fact]
        public void CadaActivityAbreAteOnResumeSemExcecao()
        {
            // Telefone is disposed when the using block ends, including when a failed Assert
            // throws out of it.
            using (var telefone = new Telefone())
            {
                // O que a carga traria: equipe, usuário, cliente, produto e seu preço, política comercial e estados da lista de clientes
                telefone.Entra(
                    "INSERT INTO TMVSEQP (CDEQP, DSNOME, DSVSSM) VALUES ('1', 'EQUIPE 1', @p0);" +
                    "INSERT INTO TMVSUSU (CDUSU, CDEQP, DSNOME, DSLOGN, DSSENH) VALUES ('1', '1', 'VENDEDOR', 'vend', @p1);" +
                    "INSERT INTO TMVOCLI (CDCL, DSRAZ) VALUES ('1', 'CLIENTE 1');" +
                    "INSERT INTO TMVOPROD (CDPROD, CDDRV, DSITEM, DSUNID) VALUES ('1', '0', 'PRODUTO 1', 'UN');" +
                    "INSERT INTO TMVOLIVRO (CDTAB, CDPROD, CDDRV, VLPR1) VALUES ('0', '1', '0', 10);" +
                    "INSERT INTO TMVOPOCOMERCIAL (CDPOCO, DSPOCO) VALUES ('1', 'POLITICA 1');" +
                    "INSERT INTO TMVSESTAPL (CDEST, CDAPL, IDPRIO, DSEST) VALUES ('100', '1', 1, 'CLIENTE');");
                // Tela is read right after Entra and must already be AC_Home. This instance is
                // kept as the context of every Intent and as the point the activity stack is
                // unwound to.
                Activity home = telefone.Tela;
                Assert.IsType<AC_Home>(home);

                // Pedido com um item, levantamento de estoque e mensagem, como o app os grava (AC_PedidoCabecalhoMD1, AC_PedidoItemMD1, AC_LevantamentoEstoqueItem, ACN_MensagemVisualizar, sem os envelopes de saída)
                MD_PedidoMD1 pedido = new MD_PedidoMD1(new MD_Cliente("1"), true) { DataPedido = DateTime.Now, CodMW = Guid.NewGuid().ToString(), CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa, IdfStatus = ENN_StatusPedido.ABERTO };
                // Inserted before the item that receives this pedido in its constructor.
                // pedido.Codigo is read only after this point, as ped.
                pedido.Insert();
                // Item for product 1, variant 0, with quantity 1 at 10 each, giving a total of 10,
                // matching the VLPR1 of 10 seeded in TMVOLIVRO.
                new MD_PedidoItemMD1(pedido, "1", "0", false, "0") { QtdVenda = 1, VlrVenda = 10, VlrTotal = 10 }.Insert();
                // Runs after the item insert. pedido.VlrPedido is later cast to float and passed
                // as the base value for AC_DescontoCascata.
                pedido.AtualizaTotalizacoes();
                // Codigo comes from NextVal of the INC_TMVSLVCL generator, so each run takes the
                // generator's next value instead of a fixed code.
                new MD_LevantamentoEstoque(new MD_Cliente("1"), new MD_Produto("1")) { Quantidade = 1, DataLevantamento = DateTime.Now, Equipe = MDN_GlobalVars.Usuario.Equipe, Codigo = new MDN_Generator(EN_Generator.INC_TMVSLVCL.ToString()).NextVal() }.Insert();
                string erroMsg = "";
                MDN_Mensagem mensagem = new MDN_Mensagem { Assunto = "ASSUNTO", Descricao = "MENSAGEM", Usuario = MDN_GlobalVars.Usuario, IdfEnviada = false, DatCriMsg = DateTime.Now, DatVigencia = DateTime.Now };
                // Because of &&, Incluir runs only if adding recipient 1 returned true. Whatever
                // AdicionaUsuarioDestinatario wrote into erroMsg through ref becomes the assertion
                // message.
                Assert.True(mensagem.AdicionaUsuarioDestinatario("1", ref erroMsg) && mensagem.Incluir(false), erroMsg);
                // Shared values for the extras. Client and product code 1 and variant 0 match the
                // seeded rows, ped is the generated order code, and hoje is today's date in
                // dd/MM/yyyy form.
                string cli = "1", ped = pedido.Codigo, prod = "1", drv = "0", hoje = DateTime.Today.ToString("dd/MM/yyyy");
                // doc turns "Class.Field" into the value of a public static string field on type
                // Visao.Class in AC_Home's assembly. For example,
                // doc("AC_ValidarIE.INTENT_E_COD_CLIENTE") splits into AC_ValidarIE and
                // INTENT_E_COD_CLIENTE and returns that field's value. Only the first two
                // dot-separated parts are used. An unknown type or field makes GetType or GetField
                // return null, so the call throws NullReferenceException while the table is built,
                // before any screen is opened.
                Func<string, string> doc = c => (string)typeof(AC_Home).Assembly.GetType("Visao." + c.Split('.')[0]).GetField(c.Split('.')[1]).GetValue(null);

                // Os extras que os chamadores de cada activity põem no intent (chave: nome da activity; valores: chave, valor, ...)
                var extras = new Dictionary<string, object[]>
                {
                    { "ACN_AtualizarSistema", new object[] { ACN_AtualizarSistema.INTENT_E_FILE, MD_GlobalVars.NomeArqUpgAndroid } },
                    { "ACN_BuscaGenerica", new object[] { ACN_BuscaGenerica.INTENT_E_TITLE, "Marcas", ACN_BuscaGenerica.INTENT_E_SELECT, "SELECT CDMARC, (CDMARC || ' - ' || DSMARC) AS CDDSMA FROM TMVOMARCA ORDER BY CDDSMA", ACN_BuscaGenerica.INTENT_E_CAMPO_BUSCA, "CDDSMA", ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO, "CDMARC" } },
                    { "ACN_Carga", new object[] { "com.landix.flex.ACN_Carga.INTENT_E_MODULO", (int)EN_Modulos.CARGA_COMPLETA, "com.landix.flex.ACN_Carga.INTENT_E_COD_EQUIPE", "1", "com.landix.flex.ACN_Carga.INTENT_E_IDF_DELETA", true } },
                    { "ACN_Catalogo", new object[] { ACN_Catalogo.INTENT_E_COD_PEDIDO, ped } },
                    { "ACN_CatalogoUnidQtd", new object[] { ACN_CatalogoUnidQtd.INTENT_E_COD_PEDIDO, ped, ACN_CatalogoUnidQtd.INTENT_E_COD_PRODUTO, prod, ACN_CatalogoUnidQtd.INTENT_E_COD_DERIVACAO, drv, ACN_CatalogoUnidQtd.INTENT_E_DSPROD, "PRODUTO 1" } },
                    { "ACN_Html", new object[] { ACN_Html.INTENT_E_TITULO, "Síntese de Vendas", ACN_Html.INTENT_E_DATA, "<html></html>", ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_SINTESE_VENDAS } },
                    { "ACN_Imprimir", new object[] { "CODIGO_PEDIDO", ped, "EXTRA_TITULO_ACTIVITY", "Resumo do Pedido" } },
                    { "ACN_LocalizarClientes", new object[] { ACN_LocalizarClientes.INTENT_E_SQLCLIENTES, typeof(AC_Clientes).GetField("SELECT_CLIENTES", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) } },
                    { "ACN_Manutencao_EnviarArquivos", new object[] { "ACN_Manutencao_EnviarBanco.EXTRA_TIPO_ARQUIVO", 0 } },
                    { "ACN_Manutencao_ReceberArquivos", new object[] { "ACN_Manutencao_ReceberArquivos.EXTRA_TIPO_ARQUIVO", 0 } },
                    { "ACN_Mensagem", new object[] { "com.landix.nucleo.visao.ACN_Mensagem.PARAMETRO_MODULO_CODIGO", (int)EN_Modulos.CLIENTES, "com.landix.nucleo.visao.ACN_Mensagem.PARAMETRO_CLIENTE_CODIGO", cli } },
                    { "ACN_MensagemDetalhe", new object[] { ACN_MensagemVisualizar.Extras.PARAMETRO_MENSAGEM_CODIGO, mensagem.Codigo } },
                    { "ACN_MensagemVisualizar", new object[] { "com.landix.nucleo.visao.ACN_MensagemVisualizar.PARAMETRO_MENSAGEM_CODIGO", "" } },
                    { "ACN_MensagemPara", new object[] { ACN_MensagemPara.RETORNO_MENSAGEM_PARA, new string[0] } },
                    { "ACN_PosicionamentoMapa", new object[] { ACN_PosicionamentoMapa.INTENT_E_SQLEXECUTADO, MDN_GlobalVars.Usuario.Equipe.GeraConsultaMapaTitulosFaturarFaturados((EN_TipoRelatorio)3, DateTime.Today, DateTime.Today, "'1'", "", "", "", false, "", "") } },
                    { "ACN_Retorno", new object[] { ACN_Retorno.INTENT_E_IDF_STATUS, true } },
                    { "ACN_RetornoErro", new object[] { ACN_RetornoErro.INTENT_E_COD_RETORNO, MDN_Retorno.IdentificaRetorno(), ACN_RetornoErro.INTENT_E_MSG_RETORNO, MDN_Retorno.ObterMensagemRetorno() } },
                    { "ACN_SelecionarArquivo", new object[] { "com.landix.flex.ACN_SelecionarArquivo.INTENT_E_ACTIVITY", "AC_PedidoCabecalhoMD1" } },
                    { "ACN_VisualizarImagens", new object[] { ACN_VisualizarImagens.INTENT_E_TITLE, "PRODUTO 1", ACN_VisualizarImagens.INTENT_E_MASCARA, "pp" + prod } },
                    { "ACS_PesquisaLegenda", new object[] { "com.landix.flex.ACS_PesquisaLegenda.INTENT_S_IDF_ESTADO", (int)EN_TipoLegendaPesquisa.LEGENDA_PESQUISA } },
                    { "ACS_PesquisasAmostra", new object[] { ACS_PesquisasAmostra.INTENT_E_COD_AMOSTRA, new MD_Cliente(cli).CodAmostraPesquisa(), ACS_PesquisasAmostra.INTENT_E_COD_ROTEIRO, MDN_GlobalVars.Usuario.Equipe.CodRoteiroPesquisa() } },
                    { "AC_BuscaClientes", new object[] { AC_BuscaClientes.INTENT_ES_TIPO_BUSCA, (int)EN_TipoBuscaCliente.RAZAO, AC_BuscaClientes.INTENT_ES_IDF_COMPLETA, false } },
                    { "AC_BuscaProdutos", new object[] { AC_BuscaProdutos.INTENT_ES_FORNECEDOR, "", AC_BuscaProdutos.INTENT_ES_FAMILIA, "", AC_BuscaProdutos.INTENT_ES_EMBALAGEM, "", AC_BuscaProdutos.INTENT_ES_TABPRECO, "", AC_BuscaProdutos.INTENT_ES_FABRICANTE, "", AC_BuscaProdutos.INTENT_ES_APLICACAO, "", AC_BuscaProdutos.INTENT_E_COD_EQUIPE, "1", AC_BuscaProdutos.INTENT_E_COD_CLIENTE, cli, AC_BuscaProdutos.INTENT_E_COD_POCO, "0", AC_BuscaProdutos.INTENT_E_COD_CAMP, "", AC_BuscaProdutos.INTENT_E_COD_PEDIDO, ped } },
                    { "AC_BuscaRelStatusPedidos", new object[] { "com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_DATA_INICIAL", hoje, "com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_DATA_FINAL", hoje, "com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_IDF_BUSCA_DATA", true } },
                    { "AC_BuscarFabricanteProduto", new object[] { AC_BuscarFabricanteProduto.INTENT_E_COD_EQUIPE, "1" } },
                    { "AC_BuscarSimilares", new object[] { AC_BuscarSimilares.INTENT_E_COD_PEDIDO, ped, AC_BuscarSimilares.INTENT_E_COD_PRODUTO, "" } },
                    { "AC_BuscarTabelaPreco", new object[] { "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_EQUIPE", "1", "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_PEDIDO", ped, "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_CNDPGTO", pedido.CondicaoPagamento.Codigo, "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_FORMAPGTO", pedido.FormaPagamento.Codigo, "com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_FILIAL", pedido.Filial.Codigo } },
                    { "AC_CadastroCliente", new object[] { AC_CadastroCliente.INTENT_E_COD_CLIENTE, cli, AC_CadastroCliente.INTENT_E_IDF_ACAO, (int)ENN_AcaoDireito.EDITAR } },
                    { "AC_CadastroClienteEndereco", new object[] { AC_CadastroClienteEndereco.EXTRA_ACAO, (int)ENN_AcaoDireito.INCLUIR, AC_CadastroClienteEndereco.EXTRA_CODIGO_CLIENTE, cli } },
                    { "AC_CadastroClienteProspeccao", new object[] { "AC_CadastroClienteProspeccao_EXTRA_ACAO", 2 } },
                    { "AC_PendenciasGrupoCliente", new object[] { "com.landix.flex.AC_PendenciasGrupoCliente.INTENT_E_COD_CLIENTE", cli, "com.landix.flex.AC_PendenciasGrupoCliente.INTENT_E_IDF_PENDENCIA", 1 } },
                    { "AC_CadastroContatos", new object[] { "AC_CadastroContatos_EXTRA_ACAO", 2, "AC_CadastroContatos_EXTRA_CODIGO_CLIENTE", cli } },
                    { "AC_CadastroHistoricoEvento", new object[] { AC_CadastroHistoricoEvento.INTENT_E_COD_CLIENTE, cli, AC_CadastroHistoricoEvento.INTENT_E_COD_EVENTO, "-1", AC_CadastroHistoricoEvento.INTENT_E_IDF_ACAO, (int)ENN_AcaoDireito.INCLUIR } },
                    { "AC_CampanhaDesconto", new object[] { AC_CampanhaDesconto.INTENT_E_COD_PED, ped, AC_CampanhaDesconto.INTENT_E_COD_CLIENTE, cli } },
                    { "AC_ConsultaPrecoEstoque", new object[] { AC_ConsultaPrecoEstoque.INTENT_I_TYPE_CONSULT, 1 } },
                    { "AC_DescontoCascata", new object[] { AC_DescontoCascata.INTENT_E_DESCRICAO, "CLIENTE 1", AC_DescontoCascata.INTENT_E_IDF_TIPO, (int)EN_TipoDescCascata.PE_PEDIDO, AC_DescontoCascata.INTENT_ES_DESCONTO1, 0f, AC_DescontoCascata.INTENT_ES_DESCONTO2, 0f, AC_DescontoCascata.INTENT_ES_DESCONTO3, 0f, AC_DescontoCascata.INTENT_ES_DESCONTO4, 0f, AC_DescontoCascata.INTENT_ES_DESCONTO5, 0f, AC_DescontoCascata.INTENT_ES_VLR_BASE_FINAL, (float)pedido.VlrPedido } },
                    { "AC_DetalhesProdutoMD1", new object[] { AC_DetalhesProdutoMD1.INTENT_E_COD_PRODUTO, prod, AC_DetalhesProdutoMD1.INTENT_E_COD_DERIVACAO, drv, AC_DetalhesProdutoMD1.INTENT_E_COD_PEDIDO, ped, AC_DetalhesProdutoMD1.INTENT_E_VLR_VENDA, 0f, AC_DetalhesProdutoMD1.INTENT_E_ULT_VEND_CLIENTE, false, AC_DetalhesProdutoMD1.INTENT_E_COD_POCO, "0", AC_DetalhesProdutoMD1.INTENT_E_COD_CAMP, "" } },
                    { "AC_DivisaoQuantidadeNegociada", new object[] { AC_DivisaoQuantidadeNegociada.INTENT_E_CDPED, ped, AC_DivisaoQuantidadeNegociada.INTENT_E_CDPROD, prod, AC_DivisaoQuantidadeNegociada.INTENT_E_CDDRV, drv, AC_DivisaoQuantidadeNegociada.INTENT_E_CDCNPG, pedido.CondicaoPagamento.Codigo } },
                    { "AC_EmailPedido", new object[] { AC_EmailPedido.INTENT_E_COD_PEDIDO, ped, AC_EmailPedido.INTENT_E_TIPO_EMAIL, MDN_Constant.C_PEDIDO } },
                    { "AC_InfoAdicionaisProduto", new object[] { AC_InfoAdicionaisProduto.INTENT_E_PRODUTO, "PRODUTO 1", AC_InfoAdicionaisProduto.INTENT_ES_DATA_FABRICACAO, hoje, AC_InfoAdicionaisProduto.INTENT_ES_MOTIVO_TROCA, "" } },
                    { "AC_ItensForaPrazoMedio", new object[] { AC_ItensForaPrazoMedio.INTENT_E_SELECT_ITENS, pedido.SelecionaProdutosValidacaoPrazoMedioCondincao(0).SelectExecutado } },
                    { "AC_ItensSemPoliticaComercial", new object[] { AC_ItensSemPoliticaComercial.INTENT_E_COD_PEDIDO, ped, AC_ItensSemPoliticaComercial.INTENT_E_COD_POCO, "1" } },
                    { "AC_LegendaCores", new object[] { AC_LegendaCores.INTENT_E_IDF_LEGENDA, (int)EN_TipoAplicacaoCores.LISTA_CLIENTES_MD1 } },
                    { "AC_LevantamentoEstoqueItem", new object[] { AC_LevantamentoEstoqueItem.INTENT_E_COD_CLIENTE, cli, AC_LevantamentoEstoqueItem.INTENT_ES_COD_PRODUTO, prod } },
                    { "AC_ListaClienteEnderecos", new object[] { "AC_ListaClienteEnderecos_EXTRA_CODIGO_CLIENTE", cli } },
                    { "AC_ListaContatos", new object[] { "AC_ListaContatos_EXTRA_CODIGO_CLIENTE", cli } },
                    { "AC_MotExclusaoCliente", new object[] { "com.landix.flex.AC_MotExclusaoCliente.INTENT_E_RAZ_CLIENTE", "CLIENTE 1" } },
                    { "AC_PAC", new object[] { AC_PAC.INTENT_ES_COD_CLIENTE, cli, AC_PAC.INTENT_E_COD_ROTEIRO, "" } },
                    { "AC_PedidoCabecalhoMD1", new object[] { AC_PedidoCabecalhoMD1.INTENT_E_COD_CLIENTE, cli, AC_PedidoCabecalhoMD1.INTENT_ES_COD_PEDIDO, ped, AC_PedidoCabecalhoMD1.INTENT_E_IDF_NOVO, false, AC_PedidoCabecalhoMD1.INTENT_E_ROTEIRO, pedido.Roteiro.Codigo } },
                    { "AC_PedidoItemMD1", new object[] { AC_PedidoItemMD1.INTENT_ES_COD_PRODUTO, prod, AC_PedidoItemMD1.INTENT_E_COD_PEDIDO, ped, AC_PedidoItemMD1.INTENT_E_DESC_PRODUTO, "PRODUTO 1", AC_PedidoItemMD1.INTENT_E_ULTIMAS_VENDAS, false, AC_PedidoItemMD1.INTENT_ES_COD_POCO, "0", AC_PedidoItemMD1.INTENT_ES_COD_CAMP, "", AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_PREVISTO, "0", AC_PedidoItemMD1.INTENT_E_SAL_DEB_CRED_OFICIAL, "0" } },
                    { "AC_PedidoMD1", new object[] { AC_PedidoMD1.INTENT_E_COD_PEDIDO, ped } },
                    { "AC_PesquisaPrecosItem", new object[] { AC_PesquisaPrecosItem.INTENT_E_COD_CLIENTE, cli, AC_PesquisaPrecosItem.INTENT_ES_COD_PRODUTO, prod, AC_PesquisaPrecosItem.INTENT_E_DESC_PROD, "PRODUTO 1" } },
                    { "AC_PoliticaComercial", new object[] { AC_PoliticaComercial.INTENT_E_COD_PED, ped, AC_PoliticaComercial.INTENT_E_COD_CLIENTE, cli, AC_PoliticaComercial.INTENT_E_COD_CND_PGTO, pedido.CondicaoPagamento.Codigo } },
                    { "AC_RelCortes", new object[] { AC_RelCortes.INTENT_E_COD_VENDEDOR, "1", AC_RelCortes.INTENT_E_DATA_INICIAL, hoje, AC_RelCortes.INTENT_E_DATA_FINAL, hoje } },
                    { "AC_RelDesempenhoVisitasGrafico", new object[] { "com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES", 1, "com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES_VISITADOS", 0, "com.landix.AC_RelDesempenhoVisitasGrafico.INTENT_E_TOT_CLIENTES_NAO_VISITADOS", 1 } },
                    { "AC_RelPedFaturadoCompleto", new object[] { AC_RelPedFaturadoCompleto.INTENT_E_DATA_INICIO, hoje, AC_RelPedFaturadoCompleto.INTENT_E_DATA_FIM, hoje, AC_RelPedFaturadoCompleto.INTENT_E_EQUIPE, "'1'", AC_RelPedFaturadoCompleto.INTENT_E_CIDADE, "", AC_RelPedFaturadoCompleto.INTENT_E_CLIENTE, "", AC_RelPedFaturadoCompleto.INTENT_E_OPERACAO, "", AC_RelPedFaturadoCompleto.INTENT_E_EXIBE_PEDIDOS, true, AC_RelPedFaturadoCompleto.INTENT_E_UF, "", AC_RelPedFaturadoCompleto.INTENT_E_EXIBE_CIDADE, false } },
                    { "AC_RelPositivacao", new object[] { "com.landix.AC_RelPositivacao.TIPO_RELATORIO", 6 } },
                    { "AC_RelPositivacaoGrafico", new object[] { "com.landix.AC_RelPositivacaoGrafico.TIPO_RELATORIO", (int)EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS, "com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_CADASTRADOS", 1, "com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_POSITIVADOS", 0, "com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_NAO_POSITIVADOS", 1 } },
                    { "AC_RelTitulosFaturarFaturados", new object[] { "com.landix.AC_RelTitulosFaturarFaturados.TIPO_RELATORIO", 3 } },
                    { "AC_RelTop10", new object[] { AC_RelTop10.INTENT_E_TOP_10, "0", AC_RelTop10.INTENT_E_COD_VENDEDOR, "1", AC_RelTop10.INTENT_E_TOP_10_PROD_CLIENTE, "0", AC_RelTop10.INTENT_E_DATA_INICIAL, hoje, AC_RelTop10.INTENT_E_DATA_FINAL, hoje } },
                    { "AC_RelatoriosHtmlSemFiltros", new object[] { "com.landix.AC_RelatoriosHtmlSemFiltros.TIPO_RELATORIO", 0 } },
                    { "AC_SolicitarCarga", new object[] { AC_SolicitarCarga.INTENT_E_TIPO_SOLICITACAO_CARGA, (int)EN_TipoSolicitacaoCarga.PARCIAL } },
                };
                // Each of these screens exposes its own INTENT_E_COD_CLIENTE key, read through
                // doc, and all of them receive client 1. The indexer adds the entry, or replaces
                // one already in the table.
                foreach (string tela in new[] { "AC_CopiarPedidos", "AC_DiasVisita", "AC_LevantamentoEstoque", "AC_LevantamentoEstoqueResumo", "AC_ListaHistoricoEventosCliente", "AC_ManutencaoPedidosMD1", "AC_MotivoNaoVenda", "AC_PesquisaPrecos", "AC_ValidarIE", "AC_PedidosVendaCliente", "AC_SituacaoCliente" })
                    extras[tela] = new object[] { doc(tela + ".INTENT_E_COD_CLIENTE"), cli };
                // Screens that take the order code. The full Class.Field text is listed because
                // AC_InfoPedidoEmpresa names its key INTENT_E_COD_PED, and Split('.')[0] recovers
                // the class name used as the table key.
                foreach (string tela in new[] { "AC_DescontoComissaoVendedor.INTENT_E_COD_PEDIDO", "AC_DescontoGlobal.INTENT_E_COD_PEDIDO", "AC_DescontoPePedido.INTENT_E_COD_PEDIDO", "AC_ValorFreteFOB.INTENT_E_COD_PEDIDO", "AC_InfoPedidoEmpresa.INTENT_E_COD_PED" })
                    extras[tela.Split('.')[0]] = new object[] { doc(tela), ped };

                // Holds one line per failing screen, so every screen is tried before the single
                // assertion at the end.
                var falhas = new List<string>();
                // Selects concrete Activity subclasses in the app assembly that carry
                // ActivityAttribute. Ordering by name fixes the run order, which matters because
                // every screen starts from the same home instance, and it also lists failures
                // alphabetically.
                foreach (Type tipo in typeof(AC_Home).Assembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<ActivityAttribute>() != null).OrderBy(t => t.Name))
                {
                    // Abre a tela a partir da Home e volta a ela; conta toda exceção, também as das tarefas e ao fechar
                    string erro = Roda(telefone, delegate
                    {
                        // Built with home as the context and the activity's Type as the target.
                        var intent = new Intent(home, tipo);
                        // Declared outside the loop so TryGetValue has an out target. The loop
                        // condition repeats the lookup on each pass, and the loop body never runs
                        // for a screen with no entry.
                        object[] valores;
                        // Values are read as key/value pairs with i stepping by 2: for {key1, v1,
                        // key2, v2} the passes use i = 0 and i = 2. Both intent and value are
                        // dynamic, so the PutExtra overload is chosen at run time from the value's
                        // actual type: 0f goes to float, true to bool, new string[0] to a string
                        // array, and enum values are cast to int beforehand. An odd-length array
                        // would make valores[i + 1] throw inside the delegate, and Roda would
                        // report that as the screen's failure.
                        for (int i = 0; extras.TryGetValue(tipo.Name, out valores) && i < valores.Length; i += 2)
                            ((dynamic)intent).PutExtra((string)valores[i], (dynamic)valores[i + 1]);
                        // Started from home, so the new activity is pushed above home. Exceptions
                        // raised by the start, or by work Executa processes afterwards, are caught
                        // in Roda.
                        home.StartActivity(intent);
                    }) ?? Roda(telefone, delegate
                    {
                        // This cleanup runs in the second Roda call, which ?? evaluates only when
                        // opening returned null, and with a wait argument of 100 instead of the
                        // default 1000. Dialogs listed in Dialog.Abertos are dismissed before any
                        // activity is finished.
                        foreach (Dialog d in Dialog.Abertos) d.Dismiss();
                        // Pilha is walked in reverse, and TakeWhile stops at the first entry that
                        // is home. Only the entries met before home are finished, and home stays
                        // open for the next screen.
                        foreach (Activity a in Activity.Pilha.Reverse().TakeWhile(a => a != home)) a.Finish();
                    }, 100);
                    // A non-null erro comes from opening, or from closing when opening succeeded.
                    // It is prefixed with the activity's class name.
                    if (erro != null)
                        falhas.Add(tipo.Name + ": " + erro);
                }
                // The message gives the count and one line per failing screen, each of the form
                // Name: ExceptionType: message em frame.
                Assert.True(falhas.Count == 0, falhas.Count + " telas não abriram:\n" + string.Join("\n", falhas));
            }
        }

        // Roda a ação e a fila da interface; a primeira exceção, com onde foi lançada
        private static string Roda(Telefone telefone, Action acao, int espera = 1000)
        {
            // Keeps the first exception only; the ?? in the catch drops any later ones from the
            // same call.
            string erro = null;
            // Allows up to 20 passes. The first pass runs acao; after any exception, acao is
            // replaced by an empty delegate, so later passes call Executa again without repeating
            // the action.
            for (int i = 0; i < 20; i++)
            {
                // The first pass that completes without throwing returns the recorded error, or
                // null if nothing threw. For example, if passes 1 and 2 throw and pass 3
                // completes, the message from pass 1 is returned. The recorded frame is the first
                // trimmed stack line containing " Visao." or " Modelo."; if none matches, ?.
                // yields null and the text ends right after "em".
                try { telefone.Executa(acao, espera); return erro; }
                catch (Exception e) { erro = erro ?? e.GetType().Name + ": " + e.Message + " em " + e.StackTrace.Split('\n').FirstOrDefault(l => l.Contains(" Visao.") || l.Contains(" Modelo."))?.Trim(); acao = delegate { }; }
            }
            // Reached only when all 20 passes threw; the first exception's message is still the
            // one returned.
            return erro;
        }
    }
}
