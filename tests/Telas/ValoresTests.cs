/*
 * Checks that values the app stores and shows come back unchanged through its screens: decimal
 * totals, the chosen backup folder, filtered text fields, outbox messages, the sales-critique map
 * and a catalogue item sold by the box. Each test builds a fresh Telefone, which ends the previous
 * app process and clears storage. It then logs in through Entra, opens an activity with Executa
 * and StartActivity, and drives it with Toca, Digita, Escolhe, Aperta and Volta. The test checks
 * the result on Tela, Toast, the dialog texts or rows read back from the database. Disposing the
 * Telefone closes the connection before the next test builds its own.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Persistencia;
using Modelo;
using Visao;
using Xunit;

namespace Tests.Telas
{
    // Os valores como o telefone os guarda: decimais em pt-BR, o diretório de backup escolhido na lista, as mensagens
    // da caixa de saída com os destinatários (GROUP_CONCAT_SEP), colunas de tipos misturados, o texto dos filtros
    [Collection("Conexao")]
    public class ValoresTests
    {
        // O que a carga traria (equipe, usuário, cliente, produto e seu preço) e o usuário entra pelo logon
        private static Telefone Entra()
        {
            // The constructor first ends any app process left open and empties the storage, so the
            // data inserted next is all the database holds.
            var telefone = new Telefone();
            // Entra passes the app version as @p0 and the encrypted "123" as @p1, which the first
            // two INSERTs use; it then logs in as vend with 123. The two prices, 120 and 1249.5,
            // are the ones the cents test adds up.
            telefone.Entra(
                "INSERT INTO TMVSEQP (CDEQP, DSNOME, DSVSSM) VALUES ('1', 'EQUIPE 1', @p0);" +
                "INSERT INTO TMVSUSU (CDUSU, CDEQP, DSNOME, DSLOGN, DSSENH) VALUES ('1', '1', 'VENDEDOR', 'vend', @p1);" +
                "INSERT INTO TMVOCLI (CDCL, DSRAZ) VALUES ('1', 'CLIENTE 1');" +
                "INSERT INTO TMVOPROD (CDPROD, CDDRV, DSITEM, DSUNID) VALUES ('1', '0', 'PRODUTO 1', 'UN'), ('2', '0', 'PRODUTO 2', 'UN');" +
                "INSERT INTO TMVOLIVRO (CDTAB, CDPROD, CDDRV, VLPR1) VALUES ('0', '1', '0', 120), ('0', '2', '0', 1249.5);");
            // A failed logon stops the test here instead of at a later, less clear step.
            Assert.IsType<AC_Home>(telefone.Tela);
            // The caller owns the returned Telefone and must dispose it so Encerra closes the
            // database connection.
            return telefone;
        }

        [Fact]
        public void PedidoComItensDeCentavosSomaOsCentavos()
        {
            using (Telefone telefone = Entra())
            {
                // Como AC_PedidoCabecalhoMD1 e AC_PedidoItemMD1 os gravam, na cultura pt-BR das telas
                MD_PedidoMD1 pedido = new MD_PedidoMD1(new MD_Cliente("1"), true) { DataPedido = DateTime.Now, CodMW = Guid.NewGuid().ToString(), CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa, IdfStatus = ENN_StatusPedido.ABERTO };
                // The order must be inserted before its items, because each item is built from the
                // order object.
                pedido.Insert();
                new MD_PedidoItemMD1(pedido, "1", "0", false, "0") { QtdVenda = 1, VlrVenda = 120.00m, VlrTotal = 120.00m }.Insert();
                new MD_PedidoItemMD1(pedido, "2", "0", false, "0") { QtdVenda = 1, VlrVenda = 1249.50m, VlrTotal = 1249.50m }.Insert();

                // Worked sum: 120.00 + 1249.50 = 1369.50. A total that lost the cents while being
                // stored would fail the next line.
                Assert.True(pedido.AtualizaTotalizacoes());
                // A new object loaded by the order code reads the total back from the database,
                // not from the in-memory order.
                Assert.Equal(1369.50m, new MD_PedidoMD1(pedido.Codigo).VlrPedido);
            }
        }

        [Fact]
        public void DiretorioDeBackupEscolhidoNaListaAbreOPedido()
        {
            using (Telefone telefone = Entra())
            {
                // Without this BKP folder on external storage, the directory list would have no
                // row to pick.
                Directory.CreateDirectory(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "BKP"));
                // Executa runs the delegate and then drains the UI queue, so the next step sees
                // the activity already open.
                telefone.Executa(delegate { telefone.Tela.StartActivity(new Android.Content.Intent(telefone.Tela, typeof(AC_PAC)).PutExtra(AC_PAC.INTENT_ES_COD_CLIENTE, "1").PutExtra(AC_PAC.INTENT_E_COD_ROTEIRO, "")); });
                telefone.Toca("ln_btnPedido");
                // The exact text, including both line breaks, must be among the dialog's title and
                // visible texts.
                Assert.Contains("Não é possível abrir pedido sem diretório de backup configurado!\n\nDeseja configurar o diretório de backup agora?", telefone.TextosDialogo);
                telefone.Aperta("btn_sim");
                Assert.IsType<ACN_Backup>(telefone.Tela);
                // Toca clicks the first visible view with this id, which is the BKP row, the only
                // folder created.
                telefone.Toca("txv_LAB_nomeDiretorio");
                telefone.Toca("btn_ACL_configBackup_confirmar");

                // Confirming this one pick saves the folder and returns to opening the order
                // header.
                Assert.Equal("Diretório de backup configurado!", telefone.Toast);
                Assert.IsType<AC_PedidoCabecalhoMD1>(telefone.Tela);
            }
        }

        [Fact]
        public void DiretorioMarcadoNaSubpastaNaoValeDepoisDeVoltar()
        {
            using (Telefone telefone = Entra())
            {
                // BKP gets a subfolder SUB, so there is a level to open and then leave.
                Directory.CreateDirectory(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "BKP", "SUB"));
                telefone.Executa(delegate { telefone.Tela.StartActivity(new Intent(telefone.Tela, typeof(ACN_Backup))); });
                // Abre BKP, marca SUB e volta à lista do cartão sem marcar nada nela
                telefone.Executa(delegate
                {
                    ListView lista = telefone.View<ListView>("lsv_ACL_configBackup_diretorios");
                    // The row is found by its text rather than by its position, so other entries
                    // on the storage root do not matter.
                    View linha = Enumerable.Range(0, lista.ChildCount).Select(lista.GetChildAt).First(l => telefone.View<TextView>("txv_LAB_nomeDiretorio", l).Text == "BKP");
                    telefone.View<ImageView>("ibt_LAB_abrirDiretorio", linha).PerformClick();
                });
                // Inside BKP the first row is SUB, and this click marks it.
                telefone.Toca("txv_LAB_nomeDiretorio");
                // With no dialog open, Volta calls the activity's OnBackPressed, going back to the
                // root list.
                telefone.Volta();
                telefone.Toca("btn_ACL_configBackup_confirmar");

                // The mark made inside SUB must not survive going back, so confirming is refused.
                Assert.Equal("Selecione o diretório para armazenar o backup!", telefone.Toast);
                Assert.IsType<ACN_Backup>(telefone.Tela);
            }
        }

        [Fact]
        public void DescontoGlobalDePedidoSemValorAbreComZeroPorCento()
        {
            using (Telefone telefone = Entra())
            {
                MD_PedidoMD1 pedido = new MD_PedidoMD1(new MD_Cliente("1"), true) { DataPedido = DateTime.Now, CodMW = Guid.NewGuid().ToString(), CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa, IdfStatus = ENN_StatusPedido.ABERTO };
                pedido.Insert();
                telefone.Executa(delegate { telefone.Tela.StartActivity(new Intent(telefone.Tela, typeof(AC_DescontoGlobal)).PutExtra(AC_DescontoGlobal.INTENT_E_COD_PEDIDO, pedido.Codigo)); });

                Assert.IsType<AC_DescontoGlobal>(telefone.Tela);
                // The expected text is built with the same decimal formatter and configured number
                // of places, so the test does not rely on a fixed zero string.
                Assert.Equal(new global::System.Landix.Ldx_Object(0m).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, telefone.View<EditText>("edt_percDesconto").Text);
            }
        }

        [Fact]
        public void EmailColadoComDuasAspasFicaSemElas()
        {
            using (Telefone telefone = Entra())
            {
                MD_PedidoMD1 pedido = new MD_PedidoMD1(new MD_Cliente("1"), true) { DataPedido = DateTime.Now, CodMW = Guid.NewGuid().ToString(), CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa, IdfStatus = ENN_StatusPedido.ABERTO };
                pedido.Insert();
                telefone.Executa(delegate { telefone.Tela.StartActivity(new Intent(telefone.Tela, typeof(AC_EmailPedido)).PutExtra(AC_EmailPedido.INTENT_E_COD_PEDIDO, pedido.Codigo).PutExtra(AC_EmailPedido.INTENT_E_TIPO_EMAIL, MDN_Constant.C_PEDIDO)); });
                // Colado de uma vez
                telefone.Executa(delegate { telefone.View<EditText>("edt_emailPedido").Text = "o'brien'@cliente.com"; });
                // Setting the whole text at once still goes through the filter:
                // "o'brien'@cliente.com" loses both apostrophes.
                Assert.Equal("obrien@cliente.com", telefone.View<EditText>("edt_emailPedido").Text);
            }
        }

        [Fact]
        public void AssuntoColadoComDuasAspasFicaSemElas()
        {
            using (Telefone telefone = Entra())
            {
                // An empty message code opens the screen for a new message.
                telefone.Executa(delegate { telefone.Tela.StartActivity(new Intent(telefone.Tela, typeof(ACN_MensagemVisualizar)).PutExtra(ACN_MensagemVisualizar.Extras.PARAMETRO_MENSAGEM_CODIGO, "")); });
                // Colado de uma vez na nova mensagem
                telefone.Executa(delegate { telefone.View<EditText>("edt_assunto").Text = "Pedido 'urgente'"; });
                // "Pedido 'urgente'" becomes "Pedido urgente" once both apostrophes are removed.
                Assert.Equal("Pedido urgente", telefone.View<EditText>("edt_assunto").Text);
            }
        }

        [Fact]
        public void MensagemGravadaApareceNaCaixaDeSaida()
        {
            using (Telefone telefone = Entra())
            {
                // Como ACN_MensagemVisualizar grava a nova mensagem
                string erroMsg = "";
                MDN_Mensagem mensagem = new MDN_Mensagem { Assunto = "ASSUNTO", Descricao = "MENSAGEM", Usuario = MDN_GlobalVars.Usuario, IdfEnviada = false, DatCriMsg = DateTime.Now, DatVigencia = DateTime.Now };
                // The && short-circuits, so Incluir runs only after the recipient is added.
                // erroMsg then becomes the assertion message on failure.
                Assert.True(mensagem.AdicionaUsuarioDestinatario("1", ref erroMsg) && mensagem.Incluir(false), erroMsg);
                // The activity type is looked up by name in the app's assembly and started from
                // the home screen.
                telefone.Executa(delegate { telefone.Tela.StartActivity(typeof(AC_Home).Assembly.GetType("Visao.ACN_Mensagem")); });
                telefone.Toca("AtividadeMensagem_btnSaida");

                ListView lista = telefone.View<ListView>("AtividadeMensagem_ListView");
                // Exactly one row is expected, the message saved above.
                Assert.Equal(1, lista.ChildCount);
                Assert.Equal("ASSUNTO", telefone.View<TextView>("AtividadeMensagemListItem_Assunto", lista.GetChildAt(0)).Text);
            }
        }

        [Fact]
        public void MapaDaCriticaDePedidosComNotaEPedido()
        {
            using (Telefone telefone = Entra())
            {
                // Uma nota (NUTIT '1 1', texto) e um pedido (NUTIT 7, inteiro) de hoje, com posição
                Conexao.Connection.Execute("INSERT INTO TMVOCNFS (CDNF, NRNF, NRSRIE, VLNF, CDCNPG, CDCL, CDEQP, DTEMIS, VLLAT, VLLONG) VALUES ('N1', 1, 1, 100, '1', '1', '1', CAST(STRFTIME('%s', 'now', 'start of day') AS INTEGER), '-25.4', '-49.2')");
                // Both rows are dated at the start of today in Unix seconds, inside the window
                // given to the query below.
                Conexao.Connection.Execute("INSERT INTO TMVOCBHISTPED (NUPED, VLPED, CDCNPG, CDCL, CDEQP, DTEMIS, VLLAT, VLLONG) VALUES (7, 50, '1', '1', '1', CAST(STRFTIME('%s', 'now', 'start of day') AS INTEGER), '-25.5', '-49.3')");
                // The window runs from yesterday to tomorrow, so both the note and the order fall
                // inside it.
                string sql = MDN_GlobalVars.Usuario.Equipe.GeraConsultaMapaTitulosFaturarFaturados(EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG, DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), "'1'", "", "", "", false, "", "");
                telefone.Executa(delegate { telefone.Tela.StartActivity(new Intent(telefone.Tela, typeof(ACN_PosicionamentoMapa)).PutExtra(ACN_PosicionamentoMapa.INTENT_E_SQLEXECUTADO, sql)); });

                Assert.IsType<ACN_PosicionamentoMapa>(telefone.Tela);
                // No open dialog means the map opened with this query without showing an error.
                Assert.Null(telefone.Dialogo);
            }
        }

        [Fact]
        public void ContagemApagadaFicaZeroSelecionadoEGrava()
        {
            using (Telefone telefone = Entra())
            {
                telefone.Executa(delegate { telefone.Tela.StartActivity(new Intent(telefone.Tela, typeof(AC_LevantamentoEstoqueItem)).PutExtra(AC_LevantamentoEstoqueItem.INTENT_E_COD_CLIENTE, "1").PutExtra(AC_LevantamentoEstoqueItem.INTENT_ES_COD_PRODUTO, "1")); });
                // O filtro numérico põe "0" no campo apagado e o seleciona: o próximo dígito o substitui
                telefone.Digita("edt_estoque", "");
                EditText contagem = telefone.View<EditText>("edt_estoque");
                // Clearing the field leaves "0" rather than an empty text.
                Assert.Equal("0", contagem.Text);
                telefone.Toca("ibt_ok");
                // Saving with the zero count is accepted.
                Assert.Equal("Item incluído com sucesso!", telefone.Toast);
                // Emptying the field again puts back a selected "0", so the typed digits replace
                // it and no leading zero remains.
                telefone.Executa(delegate { contagem.Text = ""; contagem.Digita("15"); });
                Assert.Equal("15", contagem.Text);
            }
        }

        [Fact]
        public void ItemDesejadoEmCaixaNoCatalogoEntraNoPedidoComOPrecoDaCaixa()
        {
            // Entra is called directly because this test needs the profile, parameters and
            // alternative unit. @p2 is the current time in Unix seconds, used for DTCRG.
            using (var telefone = new Telefone())
            {
                // Unidades alternativas e catálogo ligados, o perfil vê o catálogo e dá unidade e quantidade ao item desejado;
                // o produto é vendido a 10,00 a UN e tem a unidade CX de 12 UN
                telefone.Entra(
                    "INSERT INTO TMVSEQP (CDEQP, DSNOME, DSVSSM) VALUES ('1', 'EQUIPE 1', @p0);" +
                    "INSERT INTO TMVSUSU (CDUSU, CDEQP, DSNOME, DSLOGN, DSSENH, CDPRFL) VALUES ('1', '1', 'VENDEDOR', 'vend', @p1, '1');" +
                    "INSERT INTO TMVSPERFIL (CDPRFL, DSPRFL) VALUES ('1', 'Vendedor');" +
                    PedidoClientePesquisaTests.Zerados("TMVSPARAMGL") + PedidoClientePesquisaTests.Zerados("TMVSPARAM") +
                    "UPDATE TMVSPARAMGL SET CDRGST = '1', CDUSU = '1', DSEMP = 'Empresa', QTCOTA = 10, DTCRG = @p2, NUARVP = 2, IDUNAL = '1', IDCATA = '1';" +
                    "UPDATE TMVSPARAM SET CDPRFL = '1', IDQTUC = '1';" +
                    "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW) VALUES ('1059', '1', 'X');" +
                    "INSERT INTO TMVOCLI (CDCL, DSRAZ) VALUES ('1', 'CLIENTE 1');" +
                    "INSERT INTO TMVOPROD (CDPROD, CDDRV, DSITEM, DSUNID, IDINTV, QTESTM, QTAGRM) VALUES ('1', '0', 'PRODUTO 1', 'UN', '0', 100, 1);" +
                    "INSERT INTO TMVOUNDALT (CDPROD, CDDRV, DSUNID, IDTPCV, VLFTCV, PCUNAL) VALUES ('1', '0', 'CX', '0', 12, 0);" +
                    "INSERT INTO TMVOLIVRO (CDTAB, CDPROD, CDDRV, VLPR1) VALUES ('0', '1', '0', 10);", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                MD_PedidoMD1 pedido = new MD_PedidoMD1(new MD_Cliente("1"), true) { DataPedido = DateTime.Now, CodMW = Guid.NewGuid().ToString(), CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa, IdfStatus = ENN_StatusPedido.ABERTO };
                pedido.Insert();
                telefone.Executa(delegate { telefone.Tela.StartActivity(new Intent(telefone.Tela, typeof(AC_PedidoMD1)).PutExtra(AC_PedidoMD1.INTENT_E_COD_PEDIDO, pedido.Codigo)); });

                // O pedido sem itens abre a busca de produtos; de volta ao pedido, no catálogo, o produto desejado em 6 CX;
                // de volta ao pedido com a senha, o item desejado é incluído
                telefone.Volta();
                // The catalogue is loaded from the order screen, and the next step answers yes to
                // the dialog it opens.
                telefone.Toca("ibt_carregarCatalogo_AC_PedidoMD1");
                telefone.Aperta("btn_sim");
                telefone.Toca("btn_catalogoBuscaTodos");
                telefone.Toca("ibt_catalogoItemDesejado");
                // Picks the first entry of that spinner before the quantity is typed.
                telefone.Escolhe("cob_tipocondpagto", 0);
                // Six boxes are asked for the desired item.
                telefone.Digita("edt_qtd", "6");
                telefone.Toca("btn_confirmar");
                telefone.Volta();
                // The password is the same "123" the logon used.
                telefone.Digita("edt_Input", "123");
                telefone.Toca("btn_OK");
                // Picks the first row of the order's item list, the desired item, before including
                // it.
                telefone.Escolhe("ltv_itens_AC_PedidoMD1", 0);
                telefone.Toca("ibt_incluir");

                // The query has no filter and reads the first item row, the only one this order
                // should have.
                var item = Conexao.Connection.SelectTable("SELECT DSUNID, VLTOT FROM TMVSITE");
                Assert.Equal("CX", item.FieldByName("DSUNID").AsString);
                // Worked total: 6 CX × 12 UN × 10,00 = 720. The box price must come from the unit
                // price times the conversion factor.
                Assert.Equal(720m, item.FieldByName("VLTOT").AsDecimal);
            }
        }
    }
}
