using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        // O que a carga traria (equipe, usuário, cliente, produto e seu preço) e os comandos dados, com os valores dados
        // a partir de @p2; o usuário entra pelo logon e fica na Home
        private static Telefone Logon(string comandos = "", params object[] valores)
        {
            var telefone = new Telefone();
            telefone.Entra(
                "INSERT INTO TMVSEQP (CDEQP, DSNOME, DSVSSM) VALUES ('1', 'EQUIPE 1', @p0);" +
                "INSERT INTO TMVSPERFIL (CDPRFL, DSPRFL) VALUES ('P1', 'VENDEDOR');" +
                "INSERT INTO TMVSUSU (CDUSU, CDEQP, CDPRFL, DSNOME, DSLOGN, DSSENH) VALUES ('1', '1', 'P1', 'VENDEDOR', 'vend', @p1);" +
                "INSERT INTO TMVOCLI (CDCL, DSRAZ) VALUES ('1', 'CLIENTE 1');" +
                "INSERT INTO TMVOPROD (CDPROD, CDDRV, DSITEM, DSRESU, DSUNID) VALUES ('1', '0', 'PRODUTO 1', 'PRODUTO 1', 'UN');" +
                "INSERT INTO TMVOLIVRO (CDTAB, CDPROD, CDDRV, VLPR1) VALUES ('0', '1', '0', 10);" + comandos, valores);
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

        [Fact]
        public void MotivoDeNaoVendaGuardaAPosicaoDoGPS()
        {
            global::System.Environment.SetEnvironmentVariable("ANDROID_GPS_POSITION", "-23.5505,-46.6333");
            // Perfil que exige a coleta GPS (ColetaGPS 2) e vê o motivo de não venda no painel do cliente
            using (Telefone telefone = Logon(
                "INSERT INTO TMVSPARAM (CDPRFL, IDCGPS, NUTGPS, IDBCSV) VALUES ('P1', '2', 5, '0');" +
                "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW) VALUES ('1011', 'P1', 'X');" +
                "INSERT INTO TMVOMOTNVENDA (CDMOT, DSMOT) VALUES ('7', 'CLIENTE FECHADO');"))
            {
                telefone.Executa(delegate
                {
                    var intent = new Intent(telefone.Tela, typeof(AC_PAC));
                    intent.PutExtra(AC_PAC.INTENT_ES_COD_CLIENTE, "1");
                    intent.PutExtra(AC_PAC.INTENT_E_COD_ROTEIRO, "");
                    telefone.Tela.StartActivity(intent);
                });
                telefone.Escolhe("gdv_botoes", 0);
                Assert.Contains("Coordenadas coletadas com sucesso!", telefone.TextosDialogo);
                telefone.Aperta("OK");
                Assert.IsType<AC_MotivoNaoVenda>(telefone.Tela);
                telefone.Executa(delegate { telefone.View<Android.Widget.RadioGroup>("rdg_motivos").GetChildAt(0).PerformClick(); });
                telefone.Toca("f_droper_btnconfirmar");

                MD_MotivoNaoVenda motivo = new MD_MotivoNaoVenda(new MD_Cliente("1"));
                Assert.Equal("7", motivo.Motivo.Codigo);
                Assert.Equal((-23.5505).ToString(), motivo.Latitude);
                Assert.Equal((-46.6333).ToString(), motivo.Longitude);
            }
        }

        // Uma mensagem nova e, nela, os anexos (ACN_ManterAudioVideo)
        private static void AbreAnexosDeMensagemNova(Telefone telefone)
        {
            telefone.Executa(delegate
            {
                var intent = new Intent(telefone.Tela, typeof(ACN_MensagemVisualizar));
                intent.PutExtra(ACN_MensagemVisualizar.Extras.PARAMETRO_MENSAGEM_CODIGO, "");
                telefone.Tela.StartActivity(intent);
            });
            // A pasta das imagens é criada na primeira vez que o processo a pede (MDN_Diretorios a guarda), e o
            // armazenamento de cada teste é novo: ela fica no telefone como ficaria depois de criada
            Directory.CreateDirectory(MDN_Diretorios.DirArquivosImagens);
            telefone.Toca("btn_novoanexo");
            Assert.IsType<ACN_ManterAudioVideo>(telefone.Tela);
        }

        // Com um toque longo no arquivo da lista dos anexos (o único, de nome com o padrão dado), "Anexar": de volta à
        // mensagem, ela mostra o anexo, um botão com o nome do arquivo, habilitado
        private static void AnexaArquivoDaLista(Telefone telefone, string padraoNome)
        {
            // A gravação do arquivo roda em segundo plano; a lista aparece ao fim dela
            for (int i = 0; i < 30 && telefone.View<Android.Widget.ListView>("lstManterAudioVideo") == null; i++)
                telefone.Executa(delegate { });
            var lista = telefone.View<Android.Widget.ListView>("lstManterAudioVideo");
            Assert.Equal(1, lista.ChildCount);
            Assert.Matches(padraoNome, telefone.View<Android.Widget.TextView>("txtNome", lista.GetChildAt(0)).Text);
            telefone.Executa(delegate { lista.PerformItemLongClick(lista.GetChildAt(0), 0, 0); });
            telefone.Menu("Anexar");

            Assert.IsType<ACN_MensagemVisualizar>(telefone.Tela);
            // Nenhum alerta por cima (um anexo que a mensagem não acha dá "O arquivo <caminho> não foi encontrado.")
            Assert.True(telefone.Dialogo == null, telefone.Dialogo == null ? "" : string.Join(" / ", telefone.TextosDialogo));
            var anexos = telefone.View<Android.Widget.LinearLayout>("linearLayoutListaAnexos");
            Assert.Equal(1, anexos.ChildCount);
            Assert.Matches(padraoNome, ((Android.Widget.Button)anexos.GetChildAt(0)).Text);
            Assert.True(anexos.GetChildAt(0).Enabled);
        }

        [Fact]
        public void FotoTiradaNosAnexosFicaAnexadaAMensagem()
        {
            using (Telefone telefone = Logon())
            {
                // Mensagem nova, anexos, foto pela câmera do telefone e, com um toque longo na foto da lista, "Anexar"
                AbreAnexosDeMensagemNova(telefone);
                telefone.Toca("btn_ACN_ManterAudioVideo_Foto");
                AnexaArquivoDaLista(telefone, @"^\d{14}\.png$");
            }
        }

        [Fact]
        public void AudioGravadoNosAnexosFicaAnexadoAMensagem()
        {
            using (Telefone telefone = Logon())
            {
                // Mensagem nova, anexos, áudio pelo gravador do telefone, com o nome dado no diálogo e, com um toque
                // longo na gravação da lista, "Anexar" (a gravação é copiada para a pasta das imagens, de onde o anexo
                // é lido, como a importação)
                AbreAnexosDeMensagemNova(telefone);
                telefone.Toca("btn_ACN_ManterAudioVideo_Audio");
                telefone.Digita("edt_ACN_GerarArquivoAudioVideoImagem_NomeArquivo", "recado");
                telefone.Aperta("OK");
                AnexaArquivoDaLista(telefone, @"^recado\.mp3$");
            }
        }

        [Fact]
        public void ArquivoDeUmaPastaDoCartaoProcuradoNosAnexosFicaAnexadoAMensagem()
        {
            // O tipo png, como a carga o traz (sem ele, o Procurar dos anexos não lista a foto)
            using (Telefone telefone = Logon("INSERT INTO TMVSTIPFILE (CDTIPO, DSNOME, DSEXT) VALUES (@p2, @p3, @p4);", "1", "image/png", "png"))
            {
                string pasta = Path.Combine(MDN_Diretorios.DirCartaoSD, "Download");
                Directory.CreateDirectory(pasta);
                File.WriteAllBytes(Path.Combine(pasta, "foto2.png"), new byte[] { 1, 2, 3 });

                // Mensagem nova, anexos, Procurar, a pasta Download do cartão aberta, a foto tocada e confirmada
                AbreAnexosDeMensagemNova(telefone);
                telefone.Toca("btn_ACN_ManterAudioVideo_Procurar");
                Assert.IsType<ACN_SelecionarArquivo>(telefone.Tela);
                var diretorios = telefone.View<Android.Widget.ListView>("lsv_diretorios");
                var download = Enumerable.Range(0, diretorios.ChildCount).Select(diretorios.GetChildAt)
                    .First(l => telefone.View<Android.Widget.TextView>("ctv_diretorio", l).Text == "Download");
                telefone.Executa(delegate { telefone.View<Android.Views.View>("ibt_abrir", download).PerformClick(); });
                telefone.Toca("foto2.png");
                telefone.Toca("btn_confirmar");

                // A foto é copiada para a pasta das imagens e, na lista dos anexos, fica anexada com o "Anexar"
                AnexaArquivoDaLista(telefone, @"^foto2\.png$");
                Assert.True(File.Exists(MDN_Diretorios.DirArquivosImagens + "foto2.png"));
            }
        }

        // O cabeçalho do diálogo dos anexos (ACN_Dialogo) com título e ícone mostra os dois; sem ícone, só o título
        [Fact]
        public void CabecalhoDoDialogoMostraTituloEIcone()
        {
            using (var telefone = new Telefone())
            {
                telefone.Inicia();
                var icone = new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Black);
                ACN_Dialogo dialogo = null;
                telefone.Executa(delegate
                {
                    dialogo = new ACN_Dialogo(telefone.Tela);
                    dialogo.SetaCabecalho("Foto", icone);
                    dialogo.Show();
                });
                Assert.Contains("Foto", telefone.TextosDialogo);
                Assert.Same(icone, telefone.View<Android.Widget.ImageView>("imvIconeCabecalho_ACN_Dialogo").Drawable);

                telefone.Executa(delegate { dialogo.SetaCabecalho("Vídeo", null); });
                Assert.Contains("Vídeo", telefone.TextosDialogo);
                Assert.Null(telefone.View<Android.Widget.ImageView>("imvIconeCabecalho_ACN_Dialogo"));
            }
        }

        [Fact]
        public void ArquivoSoDaPastaDeMidiaEVisualizadoEAnexadoPeloSeuCaminho()
        {
            // O tipo mp3, como a carga o traz (sem ele, Visualizar dá "Tipo de arquivo desconhecido!")
            using (Telefone telefone = Logon("INSERT INTO TMVSTIPFILE (CDTIPO, DSNOME, DSEXT) VALUES (@p2, @p3, @p4);", "1", "audio/mpeg", "mp3"))
            {
                // Um arquivo guardado só na pasta de mídia, como a foto nomeada no diálogo
                File.WriteAllBytes(MDN_Diretorios.DirMidia_AudioVideo + "antigo.mp3", new byte[] { 1 });
                AbreAnexosDeMensagemNova(telefone);

                // Visualizar entrega o próprio arquivo ao visualizador, sem abrir a pasta à escrita de todos
                var lista = telefone.View<Android.Widget.ListView>("lstManterAudioVideo");
                telefone.Executa(delegate { lista.PerformItemLongClick(lista.GetChildAt(0), 0, 0); });
                telefone.Menu("Visualizar");
                Assert.Equal("visualizar file://" + MDN_Diretorios.DirMidia_AudioVideo + "antigo.mp3 (audio/mpeg)", AppsDoTelefone.Registro.Last());
                Assert.False(File.GetUnixFileMode(MDN_Diretorios.DirMidia_AudioVideo).HasFlag(UnixFileMode.OtherWrite));

                AnexaArquivoDaLista(telefone, @"^antigo\.mp3$");
            }
        }

        [Fact]
        public void VideoQueVoltaOkSemIntentAntesDeUmaFotoNaoDerrubaOsAnexos()
        {
            using (Telefone telefone = Logon())
            {
                // Um app de vídeo que volta Ok sem intent, sem foto tirada antes: nada a tratar, a tela segue
                AbreAnexosDeMensagemNova(telefone);
                telefone.Executa(delegate
                {
                    typeof(ACN_ManterAudioVideo).GetMethod("OnActivityResult", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(telefone.Tela, new object[] { (int)ACN_ManterAudioVideo.ENN_TipoAberturaActivity.Video, Result.Ok, null });
                });
                Assert.IsType<ACN_ManterAudioVideo>(telefone.Tela);
                Assert.Null(telefone.Dialogo);
            }
        }
    }
}
