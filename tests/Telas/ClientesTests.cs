using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Modelo;
using Visao;
using Xunit;

namespace Tests.Telas
{
    // A lista de clientes aberta da Home (menu, inclusão de cliente, busca por dia de visita) e o levantamento de
    // estoque aberto do painel do cliente (a Home, o painel e o levantamento como o app os abre)
    [Collection("Conexao")]
    public class ClientesTests
    {
        // Banco carregado: equipe 1 (carga de hoje), perfil com o botão Clientes e os direitos de clientes, cadastro
        // de cliente (inclusão), relatórios e levantamento de estoque; filtro por dia de visita; os campos do
        // cadastro de clientes; o Mercado visitado no domingo (IDDIA 1) e a Padaria na terça (IDDIA 3), com o que
        // mais o banco tiver. O usuário entra pelo logon e toca Clientes
        private static Telefone AbreClientes(string mais = "")
        {
            var telefone = new Telefone();
            telefone.Entra(
                "INSERT INTO TMVSEQP (CDEQP, DSNOME, IDPREP, DSVSSM) VALUES ('1', 'EQUIPE 1', '0', @p0);" +
                "INSERT INTO TMVSPERFIL (CDPRFL, DSPRFL) VALUES ('1', 'VENDEDOR');" +
                "INSERT INTO TMVSPARAM (CDPRFL, IDCNDV, NRDVCR, IDCGPS) VALUES ('1', '1', 30, '0');" +
                "INSERT INTO TMVSPARAMGL (CDRGST, CDUSU, DSEMP, QTCOTA, IDMOPE, DTCRG) VALUES ('1', '1', 'Empresa', 10, '0', CAST(strftime('%s', 'now') AS INTEGER));" +
                "INSERT INTO TMVSUSU (CDUSU, CDEQP, CDPRFL, DSNOME, DSLOGN, DSSENH) VALUES ('1', '1', '1', 'VENDEDOR', 'vend', @p1);" +
                "INSERT INTO TMVSBOTOES (DSCHVE, CDMODL) VALUES (1001, '1000');" +
                "INSERT INTO TMVSBOTOESEXIB (CDMODL, DSCHVE, CDPRFL, NUOREX) VALUES ('1000', 1001, '1', 1);" +
                "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW, IDNEW) VALUES ('1001', '1', 'X', ''), ('1021', '1', 'X', 'X'), ('1014', '1', 'X', ''), ('1046', '1', 'X', ''), ('1073', '1', 'X', '');" +
                "INSERT INTO TMVSCTCADCAMPOS (CHCAMP, DSCAMP, IDVIS, IDEDII, IDEDIA, IDOBRI, CHTAB) VALUES ('CDCL', 'Código', '1', '0', '0', '0', 'TMVOCLI'), " +
                "  ('DSRAZ', 'Razão Social', '1', '1', '1', '1', 'TMVOCLI'), ('DSFAN', 'Fantasia', '1', '1', '1', '0', 'TMVOCLI'), ('IDFRET', 'Tipo de Frete', '0', '0', '0', '0', 'TMVOCLI');" +
                "INSERT INTO TMVOCLI (CDCL, DSRAZ, DSFAN, IDIAE) VALUES ('1', 'MERCADO DOMINGO LTDA', 'MERCADO', ''), ('2', 'PADARIA TERCA LTDA', 'PADARIA', '');" +
                "INSERT INTO TMVOPROD (CDPROD, CDDRV, DSITEM, DSUNID) VALUES ('1', '0', 'ARROZ 5KG', 'UN');" +
                "INSERT INTO TMVOVDCL (CDEQP, CDCL, IDIAE) VALUES ('1', '1', ''), ('1', '2', '');" +
                "INSERT INTO TMVOVIS (CDCL, CDEQP, IDDIA, CDROT, SEMANA, SEQDIA) VALUES ('1', '1', 1, '', '0', 1), ('2', '1', 3, '', '0', 1);" + mais);
            telefone.Escolhe("gdv_botoes", 0);
            Assert.True(telefone.Tela is AC_Clientes, telefone.Dialogo == null ? "" : string.Join("|", telefone.TextosDialogo));
            return telefone;
        }

        // Os itens visíveis do menu da tela do topo; com título, escolhe o item
        private static List<string> Menu(Telefone telefone, string titulo = null)
        {
            Activity tela = telefone.Tela;
            IMenu menu = tela.AbreMenu();
            var itens = Enumerable.Range(0, menu.Size()).Select(i => menu.GetItem(i)).Where(i => i.IsVisible).ToList();
            if (titulo != null)
                telefone.Executa(delegate { tela.OnOptionsItemSelected(itens.First(i => i.Title == titulo)); });
            return itens.Select(i => i.Title).ToList();
        }

        private static List<string> Clientes(Telefone telefone)
        {
            ListView lista = telefone.View<ListView>("ac_clientes_ltv_clientes");
            return Enumerable.Range(0, lista.ChildCount).Select(i => telefone.View<TextView>("ltv_clientes_txv_descricao", lista.GetChildAt(i)).Text).ToList();
        }

        [Fact]
        public void MenuDaListaIncluiClienteQueEntraNaLista()
        {
            using (Telefone telefone = AbreClientes())
            {
                // Só os itens dos direitos do perfil (e os sem direito: legenda e sobre)
                Assert.Equal(new[] { "Novo Cliente", "Legenda de Cores", "Relatórios", "Sobre" }, Menu(telefone));

                Menu(telefone, "Novo Cliente");
                Assert.IsType<AC_CadastroCliente>(telefone.Tela);
                Assert.Equal("Novo Cliente", telefone.View<TextView>("acmp_header_tv_subtitle").Text);
                telefone.Digita("aclg_erazs_edt_value", "CLIENTE NOVO DO CAMPO");
                telefone.Digita("aclg_enomf_edt_value", "NOVO");
                telefone.Toca("acmp_footer_ibt_confirm");

                Assert.IsType<AC_Clientes>(telefone.Tela);
                Assert.Equal(new[] { "CLIENTE NOVO DO CAMPO", "MERCADO DOMINGO LTDA", "PADARIA TERCA LTDA" }, Clientes(telefone));
            }
        }

        [Fact]
        public void ClienteIncluidoEDescarregadoPeloMenuSaiDaLista()
        {
            // O perfil descarrega mesmo com clientes do dia não visitados e consolida o saldo no previsto; o modo de
            // arredondamento e a versão da equipe com o comando ldxproc que processa a descarga, como a carga os traz
            using (Telefone telefone = AbreClientes("INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW, IDEXEC) VALUES ('1003', '1', 'X', 'X');" +
                                                    "UPDATE TMVSPARAM SET IDGDSG = '1', IDCODC = '0';" +
                                                    "UPDATE TMVSPARAMGL SET IDARVP = '0';" +
                                                    "INSERT INTO TMVSVERSOES (DSTPVD, DSVSSM, DSCDSG) VALUES ('A', @p0, 'ldxproc');"))
            {
                Menu(telefone, "Novo Cliente");
                telefone.Digita("aclg_erazs_edt_value", "CLIENTE NOVO DO CAMPO");
                telefone.Toca("acmp_footer_ibt_confirm");
                Assert.Equal(new[] { "CLIENTE NOVO DO CAMPO", "MERCADO DOMINGO LTDA", "PADARIA TERCA LTDA" }, Clientes(telefone));

                // O saldo da equipe como a carga o grava; o servidor local com o retorno de sucesso da descarga, a
                // conexão do aparelho com ele e o backup
                MD_SaldoDebitoCredito.AtualizarTabelaSaldoDebitoCredito(true);
                string servidor = SincronizacaoTests.Servidor();
                Persistencia.Conexao.Connection.Execute("UPDATE TMVSLMMC SET SERVER = '127.0.0.1', PORTA = '5000', SECRET = 'chave', USER = 'VEND', PASS = '1'");
                MDN_Diretorios.DirBackupBD = Directory.CreateDirectory(Path.Combine(Telefone.Armazenamento, "sdcard", "backup")).FullName;
                SincronizacaoTests.PoeRetorno(telefone, servidor, "INSERT INTO TMVSSTSRETORNO (CDRET, IDSTS, DSMSG, NUHASH, QTPED) VALUES ('77', '1', 'Processada', 'h77', 0)",
                    "TMVSSTSRETORNO");

                // Enviado, o cliente incluído no aparelho sai do banco e da lista
                Menu(telefone, "Descarregar");
                Assert.Contains("A transmissão e o processamento da descarga foram realizados com sucesso!", telefone.TextosDialogo);
                telefone.Aperta("OK");
                telefone.Aperta("OK");
                Assert.IsType<ACN_RetornoTotalizacoes>(telefone.Tela);
                telefone.Volta();
                Assert.IsType<AC_Clientes>(telefone.Tela);
                Assert.Equal(new[] { "MERCADO DOMINGO LTDA", "PADARIA TERCA LTDA" }, Clientes(telefone));
            }
        }

        [Fact]
        public void BuscaPorDiaDeVisitaListaSoOsClientesDoDia()
        {
            using (Telefone telefone = AbreClientes())
            {
                foreach (var dia in new[] { Tuple.Create(0, "MERCADO DOMINGO LTDA"), Tuple.Create(2, "PADARIA TERCA LTDA") })
                {
                    telefone.Toca("ac_clientes_ibt_filtros");
                    Assert.IsType<AC_BuscaClientes>(telefone.Tela);
                    telefone.Escolhe("COB_spn_dias", dia.Item1);
                    telefone.Toca("FMGen_ImgBuscaCliente");
                    Assert.IsType<AC_Clientes>(telefone.Tela);
                    Assert.Equal(new[] { dia.Item2 }, Clientes(telefone));
                }
            }
        }

        [Fact]
        public void MenuDoLevantamentoDeEstoqueAbreOResumo()
        {
            using (Telefone telefone = AbreClientes())
            {
                // Um item já levantado no Mercado, como AC_LevantamentoEstoqueItem o grava
                new MD_LevantamentoEstoque(new MD_Cliente("1"), new MD_Produto("1")) { Quantidade = 3, DataLevantamento = DateTime.Now, Equipe = MDN_GlobalVars.Usuario.Equipe, Codigo = new MDN_Generator(EN_Generator.INC_TMVSLVCL.ToString()).NextVal() }.Insert();
                telefone.Escolhe("ac_clientes_ltv_clientes", 0);
                Assert.IsType<AC_PAC>(telefone.Tela);
                GridView botoes = telefone.View<GridView>("gdv_botoes");
                int levantar = Enumerable.Range(0, botoes.ChildCount).First(i => telefone.View<TextView>("ln_linha_botao", botoes.GetChildAt(i)).Text == "Levantar Estoque");
                telefone.Escolhe("gdv_botoes", levantar);
                Assert.IsType<AC_LevantamentoEstoque>(telefone.Tela);

                Assert.Equal(new[] { "Resumo do Levantamento", "Excluir Levantamento" }, Menu(telefone, "Resumo do Levantamento"));
                Assert.IsType<AC_LevantamentoEstoqueResumo>(telefone.Tela);
            }
        }
    }
}
