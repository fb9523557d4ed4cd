using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Widget;
using Modelo;
using Persistencia;
using Visao;
using Xunit;

namespace Tests.Telas
{
    // Pedido com frete FOB, títulos vencidos do grupo, cliente incluído no aparelho, pesquisa de fluxo
    // condicional e pesquisa de preços, pelas telas do app, num banco como a carga o traz
    [Collection("Conexao")]
    public class PedidoClientePesquisaTests
    {
        // Equipe, vendedor com perfil que vê clientes e envio de dados e abre pedidos, frete no pedido ligado
        // (IDSEFR do perfil, IDPCFR global: FOB pede o valor), prioridade de entrega desligada, cliente de frete
        // FOB (IDFRET 1), condição e forma de pagamento, produto com preço
        private const string Carga =
            "INSERT INTO TMVSEQP (CDEQP, DSNOME, DSVSSM) VALUES ('1', 'EQUIPE 1', @p0);" +
            "INSERT INTO TMVSUSU (CDUSU, CDEQP, DSNOME, DSLOGN, DSSENH, CDPRFL) VALUES ('1', '1', 'VENDEDOR', 'vend', @p1, '1');" +
            "INSERT INTO TMVSPERFIL (CDPRFL, DSPRFL) VALUES ('1', 'Vendedor');" +
            "UPDATE TMVSPARAMGL SET CDRGST = '1', CDUSU = '1', DSEMP = 'Empresa', QTCOTA = 10, DTCRG = @p2, NUARVP = 2, IDPCFR = '1', IDPENT = '1', IDEND = '1', PCMXFF = 20;" +
            "UPDATE TMVSPARAM SET CDPRFL = '1', IDSEFR = '1', NRDVCR = 30;" +
            "INSERT INTO TMVSBOTOES (DSCHVE, CDMODL) VALUES (1001, '1000'), (1003, '1000');" +
            "INSERT INTO TMVSBOTOESEXIB (CDMODL, DSCHVE, CDPRFL, NUOREX) VALUES ('1000', 1001, '1', 1), ('1000', 1003, '1', 2);" +
            "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW, IDEXEC, IDNEW, IDEDIT, IDDEL) VALUES ('1001', '1', 'X', 'X', 'X', 'X', 'X'), ('1003', '1', 'X', 'X', 'X', 'X', 'X'), ('1010', '1', 'X', 'X', 'X', 'X', 'X');" +
            "INSERT INTO TMVOCLI (CDCL, DSRAZ, DSFAN, IDFRET, IDIAE, CDCNPG, CDTAB, CDGRCL) VALUES ('1', 'MERCADO UM LTDA', 'MERCADO UM', '1', '', 'N1', '0', 'G1');" +
            "INSERT INTO TMVOCNDPGTO (CDCNPG, DSCNPG, IDTPCN) VALUES ('N1', 'A VISTA', 'N');" +
            "INSERT INTO TMVOFORMASPGTO (CDFRM, DSFRM) VALUES ('D', 'DINHEIRO');" +
            "INSERT INTO TMVOPROD (CDPROD, CDDRV, DSITEM, DSUNID, IDINTV, QTESTM, QTAGRM) VALUES ('1', '0', 'PRODUTO 1', 'UN', '0', 100, 1);" +
            "INSERT INTO TMVOLIVRO (CDTAB, CDPROD, CDDRV, VLPR1) VALUES ('0', '1', '0', 10);" +
            "INSERT INTO TMVSESTAPL (CDEST, CDAPL, IDPRIO, DSEST) VALUES ('100', '1', 1, 'CLIENTE');";

        // Os parâmetros como a carga os traz, com todo indicador preenchido ('0', desligado)
        internal static string Zerados(string tabela)
        {
            string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "schema.sql"));
            string colunas = Regex.Match(schema, "CREATE TABLE " + tabela + @" \((.*?), PRIMARY KEY").Groups[1].Value;
            string[] nomes = colunas.Split(',').Select(c => c.Trim().Split(' ')[0]).ToArray();
            return "INSERT INTO " + tabela + " (" + string.Join(", ", nomes) + ") VALUES (" + string.Join(", ", nomes.Select(n => "'0'")) + ");";
        }

        // O banco da carga mais os comandos dados, a equipe de carga como a configuração inicial a grava, o logon;
        // o diretório de backup já escolhido
        private static Telefone Entra(string comandos = "")
        {
            var telefone = new Telefone();
            string backup = Path.Combine(Telefone.Armazenamento, "sdcard", "backup");
            Directory.CreateDirectory(backup);
            File.WriteAllText(Path.Combine(Telefone.Armazenamento, "data", "Documents", "dirBackup.dat"), backup);
            telefone.Entra(Zerados("TMVSPARAMGL") + Zerados("TMVSPARAM") + Carga + comandos, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Assert.IsType<AC_Home>(telefone.Tela);
            return telefone;
        }

        // Da Home ao pedido do cliente 1: clientes, o cliente, o botão de pedido do painel
        private static void AbrePedido(Telefone telefone)
        {
            telefone.Escolhe("gdv_botoes", 0);
            Assert.True(telefone.Tela is AC_Clientes, telefone.Tela + " " + (telefone.Dialogo == null ? "" : string.Join("|", telefone.TextosDialogo)) + telefone.Toast);
            telefone.Escolhe("ac_clientes_ltv_clientes", 0);
            telefone.Toca("ln_btnPedido");
        }

        // Da Home à pesquisa do cliente 1: clientes, o cliente, o primeiro botão do painel, responder
        private static void AbrePesquisa(Telefone telefone)
        {
            telefone.Escolhe("gdv_botoes", 0);
            telefone.Escolhe("ac_clientes_ltv_clientes", 0);
            telefone.Escolhe("gdv_botoes", 0);
            telefone.Toca("btn_responderPesquisa");
        }

        [Fact]
        public void TitulosVencidosDoGrupoAbremComSeuTotal()
        {
            long ontem = DateTimeOffset.UtcNow.AddDays(-3).ToUnixTimeSeconds();
            using (Telefone telefone = Entra(
                "UPDATE TMVSPARAM SET IDBQGR = '1';" +
                "INSERT INTO TMVOCLI (CDCL, DSRAZ, IDIAE, CDGRCL) VALUES ('2', 'FILIAL DOIS', '', 'G1');" +
                "INSERT INTO TMVOTIT (CDCL, NUTIT, VLTIT, DTVENC, DTEMIS, DSCOMP, DSTPDC) VALUES ('2', 77, 150.5, " + ontem + ", " + ontem + ", 'A', 'BOLETO'), ('2', 78, 49.5, " + ontem + ", " + ontem + ", 'B', 'BOLETO');"))
            {
                AbrePedido(telefone);
                Assert.Contains(telefone.TextosDialogo, t => t.Contains("título(s) vencido(s)"));
                telefone.Aperta("btn_sim");

                Assert.IsType<AC_PendenciasGrupoCliente>(telefone.Tela);
                Assert.Equal("R$ 200,00", telefone.View<TextView>("txv_valorTotal").Text);
            }
        }
        [Fact]
        public void SituacaoDoClienteSomaTitulosVencidosEAVencer()
        {
            long vencido = DateTimeOffset.UtcNow.AddDays(-3).ToUnixTimeSeconds(), aVencer = DateTimeOffset.UtcNow.AddDays(10).ToUnixTimeSeconds();
            using (Telefone telefone = Entra(
                "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW) VALUES ('1020', '1', 'X'), ('1041', '1', 'X');" +
                "INSERT INTO TMVOTIT (CDCL, NUTIT, VLTIT, DTVENC, DTEMIS, DSCOMP, DSTPDC) VALUES ('1', 77, 100.25, " + vencido + ", " + vencido + ", 'A', 'BOLETO'), ('1', 78, 50, " + aVencer + ", " + vencido + ", 'B', 'BOLETO');"))
            {
                telefone.Escolhe("gdv_botoes", 0);
                telefone.Escolhe("ac_clientes_ltv_clientes", 0);
                GridView botoes = telefone.View<GridView>("gdv_botoes");
                telefone.Escolhe("gdv_botoes", Enumerable.Range(0, botoes.ChildCount).First(i => Android.Views.View.Visiveis(botoes.GetChildAt(i)).OfType<TextView>().Any(t => t.Text == "Situação do Cliente")));
                Assert.IsType<AC_SituacaoCliente>(telefone.Tela);
                telefone.Executa(delegate { telefone.Tela.FindViewById<TabHost>(Android.Resource.Id.TabHost).SetCurrentTabByTag(AC_SituacaoCliente.TITULO_TAB_TITULOS); });

                Assert.Equal("R$ 100,25", telefone.View<TextView>("lbl_SomaValoresVencidos").Text);
                Assert.Equal("R$ 50,00", telefone.View<TextView>("lbl_SomaValoresAVencer").Text);
                Assert.Equal("R$ 150,25", telefone.View<TextView>("lbl_SomaValoresTotal").Text);
            }
        }

        [Fact]
        public void PedidoComFreteFOBComecaNoCabecalhoEFechaComResumo()
        {
            using (Telefone telefone = Entra())
            {
                AbrePedido(telefone);
                // O tipo de frete tem CIF e FOB, e o do cliente (1, FOB) vem escolhido
                Spinner frete = telefone.View<Spinner>("cbo_tipoFrete");
                Assert.Equal(new[] { "CIF", "FOB" }, Enumerable.Range(0, frete.Adapter.Count).Select(i => frete.Adapter.GetItem(i).ToString()));
                Assert.Equal(1, frete.SelectedItemPosition);
                telefone.Escolhe("cbo_formaPagamento", 0);
                telefone.Toca("imb_saveChanges");
                Assert.IsType<AC_PedidoMD1>(telefone.Tela);
                telefone.Escolhe("ltv_itens_AC_PedidoMD1", 0);
                telefone.Digita("edt_quantidade", "3");
                telefone.Toca("ibt_incluir");

                // O item "Fechar Pedido" do menu do pedido (o título que AC_PedidoMD1 dá ao Menu_PedidoFechar)
                telefone.Executa(delegate
                {
                    Android.Views.IMenu menu = telefone.Tela.AbreMenu();
                    telefone.Tela.OnOptionsItemSelected(Enumerable.Range(0, menu.Size()).Select(i => menu.GetItem(i)).Single(m => m.IsVisible && m.Title == "Fechar Pedido"));
                });
                Assert.IsType<AC_ValorFreteFOB>(telefone.Tela);
                telefone.Digita("edt_vlrFrete", "5,00");
                telefone.Toca("imb_botao_confirmar");
                Assert.IsType<ACN_Html>(telefone.Tela);
                Assert.Equal("Resumo do Pedido", telefone.View<TextView>("txvTituloActionBar").Text);
                telefone.Volta();
                Assert.Contains("Deseja realmente fechar o pedido?", telefone.TextosDialogo);
                telefone.Aperta("btn_sim");

                Assert.Equal("Pedido fechado com sucesso!", telefone.Toast);
                var pedido = Conexao.Connection.SelectTable("SELECT IDFRET, VLFRPD, IDSTS FROM TMVSCAB");
                Assert.Equal("1", pedido.FieldByName("IDFRET").AsString);
                Assert.Equal(5m, pedido.FieldByName("VLFRPD").AsDecimal);
            }
        }
        [Fact]
        public void ResumoComCMVDePedidoDeValorZeroSaiComCMVZero()
        {
            // O perfil mostra o CMV no resumo; o único item do pedido foi negociado a 0,00
            using (Telefone telefone = Entra("UPDATE TMVSPARAM SET IDCMV = '1';"))
            {
                MD_PedidoMD1 pedido = new MD_PedidoMD1(new MD_Cliente("1"), true) { DataPedido = DateTime.Now, CodMW = Guid.NewGuid().ToString(), CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa, IdfStatus = ENN_StatusPedido.ABERTO };
                pedido.Insert();
                new MD_PedidoItemMD1(pedido, "1", "0", false, "0") { QtdVenda = 1, VlrVenda = 0m, VlrTotal = 0m }.Insert();
                Assert.True(pedido.AtualizaTotalizacoes());

                string resumo = pedido.GeraResumoHTML(Path.Combine(Telefone.Armazenamento, "png_sem_imagem.png"));
                Assert.Contains("CMV(CustodaMercadoriaVendida)</td></tr><tr><td>0,0000</td>", Regex.Replace(resumo, @"\s+", ""));
            }
        }

        // Excluir da manutenção a venda de um cliente com pedido de troca (IDTPTR 1) é recusado, e o pedido de
        // brinde ligado à venda (CDPEBR) fica
        [Fact]
        public void ExclusaoRecusadaNaManutencaoGuardaOBrinde()
        {
            using (Telefone telefone = Entra("UPDATE TMVSPARAM SET IDTPTR = '1';"))
            {
                Func<string, MD_PedidoMD1> novo = tipo =>
                {
                    MD_PedidoMD1 p = new MD_PedidoMD1(new MD_Cliente("1"), true) { DataPedido = DateTime.Now, CodMW = Guid.NewGuid().ToString(), CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa, IdfStatus = ENN_StatusPedido.ABERTO, IdfTipoPedido = tipo };
                    p.Insert();
                    return p;
                };
                MD_PedidoMD1 brinde = novo("N"), venda = novo("N");
                novo("T");
                venda.CodPedidoBrinde = brinde.Codigo;
                venda.Update();

                telefone.Executa(delegate { telefone.Tela.StartActivity(new Android.Content.Intent(telefone.Tela, typeof(AC_ManutencaoPedidosMD1)).PutExtra(AC_ManutencaoPedidosMD1.INTENT_E_COD_CLIENTE, "1")); });
                Assert.IsType<AC_ManutencaoPedidosMD1>(telefone.Tela);
                ListView lista = telefone.View<ListView>("ltv_Pedidos");
                ImageButton excluir = Enumerable.Range(0, lista.ChildCount).Select(i => telefone.View<ImageButton>("btn_Excluir", lista.GetChildAt(i))).Single(b => venda.Codigo.Equals(b.Tag.ToString()));
                telefone.Executa(delegate { excluir.PerformClick(); });
                telefone.Aperta("btn_sim");

                Assert.Contains("Este cliente possui um pedido de troca!\n\nNão é permitido excluir o pedido de venda.", telefone.TextosDialogo);
                Assert.False(Conexao.Connection.SelectTable("SELECT CDPED FROM TMVSCAB WHERE CDPED = '" + brinde.Codigo + "'").IsEmpty);
            }
        }

        // Na exclusão de um item pela avaliação, saem só os brindes que ele gerou no mesmo pedido; o brinde que
        // o mesmo produto gerou noutro pedido fica
        [Fact]
        public void ExclusaoDosBrindesDoItemFicaNoPedidoDoItem()
        {
            using (Telefone telefone = Entra())
            {
                Conexao.Connection.Execute("INSERT INTO TMVSITE (CDPED, CDPROD, CDDRV, CDPRBR, CDDRBR) VALUES ('1', '2', '0', '1', '0'), ('2', '2', '0', '1', '0')");
                MD_PedidoItemMD1 item = new MD_PedidoItemMD1() { CodPedido = "1", Produto = new MD_Produto("1", "0") };

                Assert.False(item.DeleteBrinde());
                Assert.Equal("2", Conexao.Connection.SelectTable("SELECT GROUP_CONCAT(CDPED) AS PEDIDOS FROM TMVSITE WHERE CDPRBR = '1'").FieldByName("PEDIDOS").AsString);
            }
        }

        // Resumo da aprovação com os itens na sequência de inclusão: o produto 2 foi incluído antes do 1, e cada
        // item sai uma vez, nessa ordem
        [Fact]
        public void ResumoDaAprovacaoNaSequenciaDeInclusaoMostraCadaItemUmaVez()
        {
            using (Telefone telefone = Entra("UPDATE TMVSPARAMGL SET IDEXSQ = '1';"))
            {
                Conexao.Connection.Execute("INSERT INTO TMVSCABAPRPED (CDPED, CDCL) VALUES ('A1', '1')");
                Conexao.Connection.Execute("INSERT INTO TMVSITEAPRPED (CDPED, CDPROD, CDDRV, NRSQIT, QTDVND) VALUES ('A1', '1', '0', 2, 1), ('A1', '2', '0', 1, 1)");
                Conexao.Connection.Execute("INSERT INTO TMVSRESUMOITE (CDPED, CDPROD, CDDRV, DSITEM) VALUES ('A1', '1', '0', 'PRODUTO 1'), ('A1', '2', '0', 'PRODUTO 2')");

                string resumo = new MD_PedidoMD1("A1", "TMVSCABAPRPED").GeraResumoHTMLPedidoAprovacao(Path.Combine(Telefone.Armazenamento, "png_sem_imagem.png"));
                Assert.Equal(new[] { "2 - PRODUTO 2", "1 - PRODUTO 1" }, Regex.Matches(resumo, @"\d - PRODUTO \d").Select(m => m.Value));
            }
        }

        // A busca de pedidos do retorno só pelo período (hoje) lista o pedido de hoje e não o de dez dias atrás
        [Fact]
        public void BuscaDoRetornoSoPeloPeriodoListaSoOsPedidosDele()
        {
            using (Telefone telefone = Entra())
            {
                Conexao.Connection.Execute("INSERT INTO TMVSCBPEDRETORNOFIX (CDPED, CDCL, DSRAZ, DTPED, DTPROC, VLPED) VALUES " +
                    "('900001', '1', 'MERCADO UM LTDA', " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today.AddHours(12)) + ", 0, 10), " +
                    "('900002', '1', 'MERCADO UM LTDA', " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today.AddDays(-10)) + ", 0, 20)");

                var pedidos = MDN_Retorno.SelecionaPedidos(new STN_BuscaRetorno { DataInicial = DateTime.Today, DataFinal = DateTime.Today });
                Assert.Equal(1, pedidos.RecordCount);
                Assert.Equal("900001", pedidos.FieldByName("CDPED").AsString);
            }
        }

        // Pesquisa de fluxo condicional (IDTPMP 0) da amostra do cliente no roteiro da equipe, cinco perguntas
        // inteiras; o fluxo "pergunta 3 = 1" pula para a 5
        private const string Pesquisa =
            "UPDATE TMVSPARAMGL SET IDCHPQ = '1';" +
            "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW, IDEXEC, IDNEW, IDEDIT, IDDEL) VALUES ('1091', '1', 'X', 'X', 'X', 'X', 'X');" +
            "UPDATE TMVSEQP SET CDROTE = 'R1';" +
            "INSERT INTO TSROTEIRO (CDROTE, DSROTE, IDATIV) VALUES ('R1', 'ROTEIRO 1', '1');" +
            "INSERT INTO TPAMOSTRA (CDAMOS, DSAMOS, IDATIV, CDEXT) VALUES ('A1', 'MERCADO UM', '1', '1');" +
            "INSERT INTO TPPESQUISA (CDPESQ, DSPESQ, DSOBJ, DTINIC, DTFIM, IDATIV, IDOBR, IDTPMP, IDCGPS) VALUES ('P1', 'SATISFACAO', 'ATENDIMENTO', @p2 - 864000, @p2 + 864000, '1', '0', 0, '0');" +
            "INSERT INTO TPASSPESQROTAMOS (CDROTE, CDPESQ, CDAMOS) VALUES ('R1', 'P1', 'A1');" +
            "INSERT INTO TPPERGPESQ (CDPER, CDPESQ, CDTPDD, DSPER, NUORD, NUMAXR, NUTAM, NUPREC, IDOBG) VALUES " +
            "('Q1', 'P1', 1, 'Visitas no mes', 1, 1, 5, 0, '1'), ('Q2', 'P1', 1, 'Compras no mes', 2, 1, 5, 0, '1'), ('Q3', 'P1', 1, 'Tem reclamacao', 3, 1, 5, 0, '1'), " +
            "('Q4', 'P1', 1, 'Nota do atendimento', 4, 1, 5, 0, '1'), ('Q5', 'P1', 1, 'Numero da reclamacao', 5, 1, 5, 0, '1');" +
            "INSERT INTO TPFLUXOCOND (CDFLUX, CDPER, CDPERS, DSOPER, VLCNDD, IDFIPQ) VALUES ('F1', 'Q3', 'Q5', '=', 1, '0');";

        [Fact]
        public void PesquisaDeFluxoCondicionalPulaComoOFluxoDiz()
        {
            using (Telefone telefone = Entra(Pesquisa))
            {
                AbrePesquisa(telefone);
                Assert.IsType<ACS_PesquisaExecucao>(telefone.Tela);
                foreach (string resposta in new[] { "2", "1", "1" })
                {
                    telefone.Digita("edt_pesquisaCampoDecimal", resposta);
                    telefone.Toca("ibt_pesquisaAvancar");
                }
                Assert.Equal("4 - Numero da reclamacao", telefone.View<TextView>("txv_campoPergunta").Text);
                // Voltar leva à pergunta respondida antes, com sua resposta
                telefone.Toca("ibt_pesquisaVoltar");
                Assert.Equal("3 - Tem reclamacao", telefone.View<TextView>("txv_campoPergunta").Text);
                Assert.Equal("1", telefone.View<EditText>("edt_pesquisaCampoDecimal").Text);
                telefone.Toca("ibt_pesquisaAvancar");
                telefone.Digita("edt_pesquisaCampoDecimal", "42");
                telefone.Toca("ibt_pesquisaAvancar");
                Assert.Contains("Pesquisa realizada com sucesso!", telefone.TextosDialogo);
                telefone.Aperta("OK");

                // O resumo numera as respostas na ordem em que foram dadas
                telefone.Toca("btn_resumo");
                string resumo = File.ReadAllText(telefone.View<Android.Webkit.WebView>("wbv_ACN_Html").Url.Substring("file://".Length));
                Assert.Contains("3 - Tem reclamacao", resumo);
                Assert.Contains("4 - Numero da reclamacao", resumo);
                Assert.DoesNotContain("Nota do atendimento", resumo);
            }
        }

        // Outra amostra do roteiro já respondeu a pesquisa (3 = 1, pulou para a 5); nesta, sem pulo, voltar da
        // pergunta 5 leva à 4 respondida antes nesta amostra
        [Fact]
        public void PesquisaDeFluxoCondicionalVoltaPelasRespostasDaAmostra()
        {
            using (Telefone telefone = Entra(Pesquisa))
            {
                Conexao.Connection.Execute("INSERT INTO TPRESPPERG (CDRESP, CDPESQ, CDPER, CDROTE, CDAMOS, VLRESP, NUSQRS, IDFIN) VALUES " +
                                           "('X1', 'P1', 'Q1', 'R1', 'A2', 3, 1, '1'), ('X2', 'P1', 'Q2', 'R1', 'A2', 1, 2, '1'), " +
                                           "('X3', 'P1', 'Q3', 'R1', 'A2', 1, 3, '1'), ('X4', 'P1', 'Q5', 'R1', 'A2', 7, 4, '1')");
                AbrePesquisa(telefone);
                foreach (string resposta in new[] { "2", "1", "2", "8" })
                {
                    telefone.Digita("edt_pesquisaCampoDecimal", resposta);
                    telefone.Toca("ibt_pesquisaAvancar");
                }
                Assert.Equal("5 - Numero da reclamacao", telefone.View<TextView>("txv_campoPergunta").Text);
                telefone.Toca("ibt_pesquisaVoltar");
                Assert.Equal("4 - Nota do atendimento", telefone.View<TextView>("txv_campoPergunta").Text);
                Assert.Equal("8", telefone.View<EditText>("edt_pesquisaCampoDecimal").Text);
            }
        }

        // A mesma amostra com uma pesquisa de lista de perguntas (IDTPMP 1), as cinco perguntas obrigatórias sem resposta;
        // com a legenda filtrando as respondidas (nenhuma), "Executado" ainda avisa das obrigatórias e fica na tela
        [Fact]
        public void ListaDePerguntasFiltradaNaoFinalizaComObrigatoriaSemResposta()
        {
            using (Telefone telefone = Entra(Pesquisa.Replace("'1', '0', 0, '0')", "'1', '0', 1, '0')")))
            {
                AbrePesquisa(telefone);
                Assert.IsType<DORTATIX.Visao.ACS_PerguntasPesquisa>(telefone.Tela);
                telefone.Toca("imb_legenda");
                ListView legenda = telefone.View<ListView>("ltv_legenda");
                telefone.Executa(delegate
                {
                    Enumerable.Range(0, legenda.ChildCount).Select(i => legenda.GetChildAt(i)).First(v => (int)v.Tag == (int)EN_EstadoPerguntas.PERGUNTA_RESPONDIDA).PerformClick();
                });
                Assert.IsType<DORTATIX.Visao.ACS_PerguntasPesquisa>(telefone.Tela);
                telefone.Menu("Executado");

                Assert.IsType<DORTATIX.Visao.ACS_PerguntasPesquisa>(telefone.Tela);
                Assert.Contains("Existem perguntas obrigatórias não respondidas!", telefone.TextosDialogo);
            }
        }

        // A Pesquisa de Preços aberta pelo painel do cliente lista os itens da pesquisa na primeira abertura, sem
        // exceção (o ItemSelected dos grupos, ligado depois do SetSelectedValue, não pode filtrar a lista antes do
        // adapter dela: a exceção de um handler da fila sai do Executa do telefone e derruba o teste)
        [Fact]
        public void PesquisaDePrecosDoPainelListaOsItensDaPesquisa()
        {
            using (Telefone telefone = Entra(
                "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW) VALUES ('1055', '1', 'X');" +
                "INSERT INTO TMVOGRPROD (CDGRPR, DSGRPR, CDFORN, CDFAM) VALUES ('G1', 'MERCEARIA', 'F1', 'A');" +
                "INSERT INTO TMVOPRPESQ (CDITE, CDDRIT, DSITE, CDGRPR, IDCONC, CDPROD, CDDRV, ORDEM, CDFORN, CDFAM) VALUES " +
                "('1', '0', 'ARROZ 5KG', 'G1', '0', '1', '0', 1, 'F1', 'A'), ('2', '0', 'FEIJAO 1KG', 'G1', '0', '2', '0', 2, 'F1', 'A');"))
            {
                telefone.Escolhe("gdv_botoes", 0);
                telefone.Escolhe("ac_clientes_ltv_clientes", 0);
                GridView botoes = telefone.View<GridView>("gdv_botoes");
                telefone.Escolhe("gdv_botoes", Enumerable.Range(0, botoes.ChildCount).First(i => telefone.View<TextView>("ln_linha_botao", botoes.GetChildAt(i)).Text == "Tabela de Preço"));
                Assert.IsType<AC_PesquisaPrecos>(telefone.Tela);

                ListView lista = telefone.View<ListView>("listItens");
                Assert.Equal(new[] { "ARROZ 5KG", "FEIJAO 1KG" }, Enumerable.Range(0, lista.ChildCount).Select(i => telefone.View<TextView>("txv_despro", lista.GetChildAt(i)).Text));
            }
        }
    }
}
