using System;
using System.IO;
using System.Text;
using Android.App;
using Android.Content;
using Modelo;
using Visao;
using Xunit;

namespace Tests.Telas
{
    // Os aparelhos do telefone (impressora Bluetooth, GPS, apps de captura) e o serviço de consulta de CNPJ
    [Collection("Conexao")]
    public class DispositivosTests
    {
        // O que a carga traria (equipe, usuário, cliente, produto e seu preço) e os comandos dados; o usuário entra pelo
        // logon e fica na Home
        private static Telefone Logon(string comandos = "")
        {
            var telefone = new Telefone();
            telefone.CriaBanco(
                "INSERT INTO TMVSEQP (CDEQP, DSNOME, DSVSSM) VALUES ('1', 'EQUIPE 1', @p0);" +
                "INSERT INTO TMVSUSU (CDUSU, CDEQP, DSNOME, DSLOGN, DSSENH) VALUES ('1', '1', 'VENDEDOR', 'vend', @p1);" +
                "INSERT INTO TMVOCLI (CDCL, DSRAZ) VALUES ('1', 'CLIENTE 1');" +
                "INSERT INTO TMVOPROD (CDPROD, CDDRV, DSITEM, DSRESU, DSUNID) VALUES ('1', '0', 'PRODUTO 1', 'PRODUTO 1', 'UN');" +
                "INSERT INTO TMVOLIVRO (CDTAB, CDPROD, CDDRV, VLPR1) VALUES ('0', '1', '0', 10);" + comandos,
                MDN_AssemblyInformation.Version, new lmmcwrp.Ldx_LandixUtil().PasswdCrypt("123"));
            string tabela;
            Assert.True(ACN_Base.VerificaConectaBanco() && MD_Equipe.CriaTabela(out tabela) && MD_Equipe.AtualizaEquipeInicial("1"));
            telefone.Inicia();
            telefone.Digita("edt_Usuario", "vend");
            telefone.Digita("edt_Senha", "123");
            telefone.Toca("btn_Confirmar");
            Assert.IsType<AC_Home>(telefone.Tela);
            return telefone;
        }

        [Fact]
        public void PedidoImpressoChegaAoArquivoDaImpressoraPareada()
        {
            global::System.Environment.SetEnvironmentVariable("ANDROID_BLUETOOTH_PAIRED", "IMPRESSORA 1=00:11:22:33:44:55");
            using (Telefone telefone = Logon())
            {
                // Pedido com um item, como AC_PedidoMD1 o grava, impresso como o "Imprimir" do pedido abre a impressão
                MD_PedidoMD1 pedido = new MD_PedidoMD1(new MD_Cliente("1"), true) { DataPedido = DateTime.Now, CodMW = Guid.NewGuid().ToString(), CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa, IdfStatus = ENN_StatusPedido.ABERTO };
                pedido.Insert();
                new MD_PedidoItemMD1(pedido, "1", "0", false, "0") { QtdVenda = 3, VlrVenda = 10, VlrTotal = 30 }.Insert();
                pedido.AtualizaTotalizacoes();
                telefone.Executa(delegate
                {
                    var intent = new Intent(telefone.Tela, typeof(ACN_Imprimir));
                    intent.PutExtra(ACN_Imprimir.CODIGO_PEDIDO, pedido.Codigo);
                    intent.PutExtra(ACN_Imprimir.EXTRA_TITULO_ACTIVITY, "Resumo do Pedido");
                    telefone.Tela.StartActivity(intent);
                });
                telefone.Escolhe("ltv_dispositivosPareados", 0);
                Assert.Contains("Deseja realmente realizar a impressão na impressora IMPRESSORA 1?", telefone.TextosDialogo);
                telefone.Aperta("btn_sim");

                Assert.Equal("Impressão realizada com sucesso!", telefone.Toast);
                Assert.IsType<AC_Home>(telefone.Tela);
                string impresso = Encoding.GetEncoding(1252).GetString(File.ReadAllBytes(Path.Combine(Telefone.Armazenamento, "sdcard", "bluetooth", "00-11-22-33-44-55.prn")));
                Assert.Contains("PRODUTO 1", impresso);
                Assert.Contains("NUM. PEDIDO.: " + pedido.Codigo, impresso);
                Assert.Contains("         10,00          3,00         30,00", impresso);
            }
        }
    }
}
