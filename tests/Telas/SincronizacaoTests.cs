/*
 * Runs the sync flows end to end through the app's screens against a server directory on local
 * disk: initial load, sending data, fetching returns and messages, resending a backed-up send, and
 * outgoing messages. Servidor creates that directory and exports its path through the process
 * environment, so each test calls it before any transfer. PoeCarga builds the load package that
 * CarregaEEntra extracts and logs in with. PoeRetorno and Exporta stage the package the server
 * hands back. Descarrega triggers a send and imports what reached UPLOAD into a fresh SQLite file,
 * so assertions can query it with Consulta. The environment variable is process-wide, so the
 * latest Servidor call redirects every later transfer.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Data.Sqlite;
using Modelo;
using Persistencia;
using Visao;
using Xunit;

namespace Tests.Telas
{
    // Carga, descarga, retornos e mensagens com o servidor LMMS, que o stand-in de lmmcwrp.so faz numa pasta
    // (LMMCWRP_SERVER_DIR, lida pelo código nativo: daí o setenv da libc) e só em endereço local
    [Collection("Conexao")]
    public class SincronizacaoTests
    {
        /// <summary>
        /// A nonzero third argument overwrites an existing value, so each Servidor call replaces
        /// the directory set by the one before; the call returns 0 on success.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string nome, string valor, int sobrescreve);

        // O que o servidor tem da equipe 123: usuário e senha cifrada do aparelho, versão do app (a do manifesto)
        // com o comando ldxproc que processa a descarga, perfil com os botões de enviar e de atualizar retornos
        private const string Carga =
            "INSERT INTO TMVSEQP (CDEQP, DSNOME, DSVSSM) VALUES ('123', 'Equipe 123', @p0);" +
            "INSERT INTO TMVSVERSOES (DSTPVD, DSVSSM, DSCDSG) VALUES ('A', @p0, 'ldxproc');" +
            "INSERT INTO TMVOCLI (CDCL, DSRAZ, DSFAN) VALUES ('1', 'Mercado Um Ltda', 'Mercado Um');" +
            "INSERT INTO TMVSUSU (CDUSU, CDEQP, DSNOME, DSLOGN, DSSENH, CDPRFL) VALUES ('1', '123', 'Vendedor', 'VEND', @p1, '1');" +
            "INSERT INTO TMVSPARAMGL (CDRGST, CDUSU, DSEMP, QTCOTA, IDAPF, IDST, IDDBCB, IDBQCD, IDFPCA, IDARVP, IDMOPE, IDDSPD) VALUES ('1', '1', 'Empresa', 10, '0', '0', '0', '0', '0', '0', '0', '0');" +
            "INSERT INTO TMVSPERFIL (CDPRFL, DSPRFL) VALUES ('1', 'Vendedor');" +
            "INSERT INTO TMVSBOTOES (DSCHVE, CDMODL) VALUES (1003, '1000'), (1078, '1000');" +
            "INSERT INTO TMVSBOTOESEXIB (CDMODL, DSCHVE, CDPRFL, NUOREX) VALUES ('1000', 1003, '1', 1), ('1000', 1078, '1', 2);" +
            "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW, IDEXEC) VALUES ('1003', '1', 'X', 'X'), ('1078', '1', 'X', 'X');";

        internal static string Servidor()
        {
            // The Guid in "N" format (32 hex digits, no dashes) gives every call its own
            // directory, so files left by one test never reach another.
            string pasta = Path.Combine(Path.GetTempPath(), "lmms_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(pasta, "DOWNLOAD"));
            // One login:code entry per line; VEND is user code 1, and the message test appends ANA
            // and BETO in the same form, matching their CDUSU values.
            File.WriteAllText(Path.Combine(pasta, "users"), "VEND:1\n");
            File.WriteAllText(Path.Combine(pasta, "commands"), "ldxproc\n");
            setenv("LMMCWRP_SERVER_DIR", pasta, 1);
            return pasta;
        }

        // Pacote das tabelas dadas (todas, sem nenhuma) de um banco, pela exportação do app
        internal static void Exporta(string banco, string pacote, params string[] tabelas)
        {
            // With no table names given, every table listed in sqlite_master is exported:
            // group_concat joins the names with commas and Split turns them back into the array.
            if (tabelas.Length == 0)
                using (var conexao = new SqliteConnection("Data Source=" + banco + ";Pooling=false"))
                {
                    conexao.Open();
                    var comando = conexao.CreateCommand();
                    comando.CommandText = "SELECT group_concat(name) FROM sqlite_master WHERE type = 'table'";
                    tabelas = ((string)comando.ExecuteScalar()).Split(',');
                }
            // Building a package needs three calls in order: Export_Open with the target package
            // and source database, one Export_Attach_Table per table (two empty string arguments),
            // then Export_Close. Each assertion carries the table name, so a failure reports which
            // table was refused.
            MDN_LdxZFX zfx = new MDN_LdxZFX();
            Assert.True(zfx.Export_Open(pacote, banco));
            foreach (string tabela in tabelas)
                Assert.True(zfx.Export_Attach_Table(tabela, "", ""), tabela);
            zfx.Export_Close();
        }

        /// <summary>
        /// Runs one SQL text on a database file over its own unpooled connection and returns the
        /// first column of the first row, or null when no row comes back. Callers use it for both
        /// reads and writes, sometimes with several semicolon-separated statements. Values come
        /// back as SQLite's .NET types, with REAL as double, which is why the order value is
        /// compared to 150.5 and not to a decimal.
        /// </summary>
        internal static object Consulta(string banco, string sql)
        {
            using (var conexao = new SqliteConnection("Data Source=" + banco + ";Pooling=false"))
            {
                conexao.Open();
                var comando = conexao.CreateCommand();
                comando.CommandText = sql;
                return comando.ExecuteScalar();
            }
        }

        // O retorno que o servidor dá ao processar a descarga (VEND/RUN/ldxproc.zfx): as tabelas dadas de uma cópia do
        // banco do app, com os comandos dados
        internal static void PoeRetorno(Telefone telefone, string servidor, string comandos, params string[] tabelas)
        {
            string retorno = Path.Combine(servidor, "VEND", "RUN", "ldxproc.zfx");
            Directory.CreateDirectory(Path.GetDirectoryName(retorno));
            // The return starts as a file copy of the app's current database, so it has the app's
            // schema and rows, and only the listed tables go into the package. File.Copy throws if
            // retorno.db3 already exists, so PoeRetorno can run only once per server directory.
            string bancoRetorno = Path.Combine(servidor, "retorno.db3");
            File.Copy(telefone.Banco, bancoRetorno);
            // The commands change only the copy; the app's own database is untouched.
            Consulta(bancoRetorno, comandos);
            Exporta(bancoRetorno, retorno, tabelas);
        }

        // Configuração inicial da rota 123 no servidor local
        private static void ConfiguraRota(Telefone telefone, string senha)
        {
            telefone.Digita("edt_rota", "123");
            telefone.Digita("edt_usuario", "VEND");
            telefone.Digita("edt_senha", senha);
            telefone.Digita("edt_servidor", "127.0.0.1");
            telefone.Digita("edt_porta", "5000");
            telefone.Digita("edt_secret", "chave");
            // The outcome depends on senha: the password the users file accepts leads to the load
            // screen, while any other shows a denied dialog and keeps the route screen.
            telefone.Toca("btn_confirmar");
        }

        // O pacote de carga da equipe no servidor (p123.zfx em DOWNLOAD), feito de um banco do schema.sql, com o
        // que mais a carga trouxer
        private static void PoeCarga(Telefone telefone, string servidor, string mais = "")
        {
            // The two values after the SQL fill @p0 and @p1 in Carga in that order: the running
            // app version and the password "1" encrypted the way the device compares it.
            telefone.CriaBanco(Carga + mais, MDN_AssemblyInformation.Version, new lmmcwrp.Ldx_LandixUtil().PasswdCrypt("1"));
            // No table names, so every table of the new database goes into DOWNLOAD/p123.zfx.
            Exporta(telefone.Banco, Path.Combine(servidor, "DOWNLOAD", "p123.zfx"));
            // The database is deleted so that the app starts without one and opens the initial
            // route setup.
            File.Delete(telefone.Banco);
        }

        // Carga inicial e login: o app na Home
        private static void CarregaEEntra(Telefone telefone, string servidor, string mais = "")
        {
            PoeCarga(telefone, servidor, mais);
            telefone.Inicia();
            ConfiguraRota(telefone, "1");
            // Extracting applies the downloaded package. OK closes the success dialog, and the
            // login then uses VEND with password 1, the value encrypted into the load.
            telefone.Toca("ACN_Carga_ButtonExtrair");
            telefone.Aperta("OK");
            telefone.Digita("edt_Usuario", "VEND");
            telefone.Digita("edt_Senha", "1");
            telefone.Toca("btn_Confirmar");
            Assert.IsType<AC_Home>(telefone.Tela);
        }

        // "Enviar Dados" da Home, com o backup configurado e o retorno de sucesso que o servidor dá ao processar a
        // descarga; o banco do pacote enviado ao servidor
        private static string Descarrega(Telefone telefone, string servidor)
        {
            string backup = Path.Combine(Telefone.Armazenamento, "sdcard", "backup");
            Directory.CreateDirectory(backup);
            // The backup directory is set directly on MDN_Diretorios instead of through a screen.
            MDN_Diretorios.DirBackupBD = backup;
            // The success return (IDSTS '1') is staged before the send, so it is already in RUN
            // when the upload is processed.
            PoeRetorno(telefone, servidor, "INSERT INTO TMVSSTSRETORNO (CDRET, IDSTS, DSMSG, NUHASH, QTPED) VALUES ('77', '1', 'Processada', 'h77', 1)",
                "TMVSSTSRETORNO");

            // The Home buttons follow NUOREX, so index 0 is button 1003 and index 1 is button
            // 1078.
            telefone.Escolhe("gdv_botoes", 0);
            telefone.Aperta("btn_sim");

            Assert.IsType<ACN_Descarregar>(telefone.Tela);
            Assert.Contains("A transmissão e o processamento da descarga foram realizados com sucesso!", telefone.TextosDialogo);
            // The upload is read back by importing the UPLOAD package into a new file with the
            // same ZFX class. Import_Open, Import and Import_Close must run in that order.
            string enviado = Path.Combine(servidor, "enviado.db3");
            MDN_LdxZFX zfx = new MDN_LdxZFX();
            Assert.True(zfx.Import_Open(enviado, ""));
            Assert.True(zfx.Import(Path.Combine(servidor, "UPLOAD", "VEND_ldxproc_1_87654321.zfx")));
            zfx.Import_Close();
            return enviado;
        }

        [Fact]
        public void CargaInicialDoServidorEntraNoBancoDoApp()
        {
            string servidor = Servidor();
            using (var telefone = new Telefone())
            {
                PoeCarga(telefone, servidor);
                telefone.Inicia();
                Assert.IsType<ACN_RotaInicial>(telefone.Tela);

                ConfiguraRota(telefone, "errada");
                Assert.Contains("Usuário 'VEND' negado!", telefone.TextosDialogo);
                telefone.Aperta("OK");
                Assert.IsType<ACN_RotaInicial>(telefone.Tela);

                ConfiguraRota(telefone, "1");
                Assert.Equal("ACN_Carga", telefone.Tela.GetType().Name);
                // The package is already gone from DOWNLOAD when the load screen opens, before
                // Extrair is tapped, so route setup is what fetches it.
                Assert.False(File.Exists(Path.Combine(servidor, "DOWNLOAD", "p123.zfx")));
                telefone.Toca("ACN_Carga_ButtonExtrair");

                Assert.IsType<ACN_Inicializacao>(telefone.Tela);
                Assert.Contains(telefone.TextosDialogo, t => t.StartsWith("Carga inicial realizada com sucesso!"));
                // Both values come from the server's Carga, which shows that the extracted rows
                // landed in the app's own database.
                Assert.Equal("Mercado Um Ltda", Consulta(telefone.Banco, "SELECT DSRAZ FROM TMVOCLI WHERE CDCL = '1'"));
                Assert.Equal("Equipe 123", Consulta(telefone.Banco, "SELECT DSNOME FROM TMVSEQP WHERE CDEQP = '123'"));
            }
        }

        // Endereços na tabela deles (IDEND 1), direito de incluir cliente e endereço, e a configuração dos campos
        // do cadastro do cliente: código e razão social (obrigatória) à vista, tipo de frete oculto
        private const string CadastroCliente =
            "UPDATE TMVSPARAMGL SET IDEND = '1';" +
            "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW, IDEXEC, IDNEW, IDEDIT) VALUES ('1021', '1', 'X', 'X', 'X', 'X'), ('1060', '1', 'X', 'X', 'X', 'X');" +
            "INSERT INTO TMVSCTCADCAMPOS (CHTAB, CHCAMP, DSCAMP, IDVIS, IDEDII, IDEDIA, IDOBRI) VALUES ('TMVOCLI', 'CDCL', 'Código', '1', '0', '0', '0'), ('TMVOCLI', 'DSRAZ', 'Razão Social', '1', '1', '1', '1'), ('TMVOCLI', 'IDFRET', 'Tipo de Frete', '0', '0', '0', '0');";

        [Fact]
        public void ClienteIncluidoNoAparelhoESalvoEEnviadoNaDescarga()
        {
            string servidor = Servidor();
            using (var telefone = new Telefone())
            {
                CarregaEEntra(telefone, servidor, CadastroCliente);
                // A inclusão do cliente, como a prospecção a abre
                Android.App.Activity home = telefone.Tela;
                telefone.Executa(delegate
                {
                    var inclusao = new Android.Content.Intent(home, typeof(AC_CadastroCliente));
                    inclusao.PutExtra(AC_CadastroCliente.INTENT_E_COD_CLIENTE, "-1");
                    // A code of -1 together with INCLUIR opens an empty form for a new customer.
                    inclusao.PutExtra(AC_CadastroCliente.INTENT_E_IDF_ACAO, (int)ENN_AcaoDireito.INCLUIR);
                    home.StartActivityForResult(inclusao, 12);
                });
                telefone.Digita("aclg_erazs_edt_value", "PADARIA NOVA LTDA");
                // Saving the customer leads straight to its address list, where one address is
                // added before leaving.
                telefone.Toca("acmp_footer_ibt_confirm");
                Assert.IsType<AC_ListaClienteEnderecos>(telefone.Tela);
                telefone.Toca("ibt_listaclienteenderecos_novoendereco");
                telefone.Digita("edt_descricao", "RUA DAS FLORES");
                telefone.Digita("edt_numero", "100");
                telefone.Escolhe("cob_spn_uf", 24);
                telefone.Digita("edt_cep", "01001000");
                telefone.Digita("edt_cidade", "SAO PAULO");
                telefone.Digita("edt_bairro", "CENTRO");
                telefone.Toca("ibt_confirmarCadClienteEndereco");
                Assert.Contains("Endereço cadastrado com sucesso!", telefone.TextosDialogo);
                telefone.Aperta("OK");
                Assert.IsType<AC_ListaClienteEnderecos>(telefone.Tela);
                telefone.Volta();
                Assert.IsType<AC_Home>(telefone.Tela);
                // The new row must carry IDIAE 'I' and IDCADF 1. A null result means the row is
                // missing or carries other flags.
                string codigo = (string)Consulta(telefone.Banco, "SELECT CDCL FROM TMVOCLI WHERE DSRAZ = 'PADARIA NOVA LTDA' AND IDIAE = 'I' AND IDCADF = 1");
                Assert.NotNull(codigo);

                // Finalizado, o cliente não reabre o cadastro: vai na descarga, com seu endereço
                string enviado = Descarrega(telefone, servidor);
                // The package sent to the server keeps the 'I' mark and the address row of the
                // customer created on the device.
                Assert.Equal("I", Consulta(enviado, "SELECT IDIAE FROM TMVOCLI WHERE CDCL = '" + codigo + "'"));
                Assert.Equal("RUA DAS FLORES", Consulta(enviado, "SELECT DSEND FROM TMVOENDCLI WHERE CDCL = '" + codigo + "'"));
            }
        }

        [Fact]
        public void DescargaLevaOPedidoAoServidor()
        {
            string servidor = Servidor();
            using (var telefone = new Telefone())
            {
                CarregaEEntra(telefone, servidor);
                // The order goes straight into the app database with IDSTS '4'. The last assertion
                // expects the send to change it to '2'.
                Conexao.Connection.Execute("INSERT INTO TMVSCAB (CDPED, CDCL, CDEQP, IDSTS, IDORCA, VLPED) VALUES ('900001', '1', '123', '4', '0', 150.5)");
                Conexao.Connection.Execute("INSERT INTO TMVSITE (CDPED, CDPROD, QTDVND, VLVEND, VLTOT) VALUES ('900001', 'P1', 3, 50.1, 150.3)");
                string enviado = Descarrega(telefone, servidor);
                Assert.Equal(150.5, Consulta(enviado, "SELECT VLPED FROM TMVSCAB WHERE CDPED = '900001'"));
                Assert.Equal("P1", Consulta(enviado, "SELECT CDPROD FROM TMVSITE WHERE CDPED = '900001'"));
                Assert.Equal("2", Consulta(telefone.Banco, "SELECT IDSTS FROM TMVSCAB WHERE CDPED = '900001'"));
            }
        }

        [Fact]
        public void RetornoEMensagemDoServidorChegamAoApp()
        {
            string servidor = Servidor();
            using (var telefone = new Telefone())
            {
                CarregaEEntra(telefone, servidor);
                // Three return tables are staged: status, order headers and order items. The app
                // is expected to copy the header into TMVSCBPEDRETORNOFIX.
                PoeRetorno(telefone, servidor, "INSERT INTO TMVSSTSRETORNO (CDRET, IDSTS, DSMSG, NUHASH, QTPED) VALUES ('78', '1', 'Atualizado', 'h78', 1);"
                    + "INSERT INTO TMVSCBPEDRETORNO (CDRET, CDPED, CDCL, DSRAZ, CDMW, DTPED, VLPED, DTPROC, DSMSG, NUNOTA) VALUES ('78', '900001', '1', 'Mercado Um Ltda', 'MW1', 1765000000, 150.5, 1765100000, 'Faturado', '5544');"
                    + "INSERT INTO TMVSITPEDRETORNO (CDPED, CDPROD, CDPR, DSITEM, QTDVND, QTDATE, QTFALT, IDTPPD) VALUES ('900001', 'P1', 'P1', 'Produto 1', 3, 3, 0, '0')",
                    "TMVSSTSRETORNO", "TMVSCBPEDRETORNO", "TMVSITPEDRETORNO");
                // Uma mensagem da central para o vendedor, na caixa postal dele
                string corpo = Path.Combine(servidor, "$2$corpo.txt");
                // The body file uses code page 1252, not UTF-8, and the accented text must still
                // read back unchanged from TMVSMSG.
                File.WriteAllText(corpo, "Reunião amanhã", global::System.Text.Encoding.GetEncoding(1252));
                Directory.CreateDirectory(Path.Combine(servidor, "VEND", "POBOX"));
                MDN_Envelope envelope = new MDN_Envelope(Path.Combine(servidor, "VEND", "POBOX", "00001.LME"));
                envelope.Remetente = "central";
                envelope.Para = "VEND";
                envelope.Assunto = "Aviso";
                envelope.AdicionarSlot("TYPE", ((int)ENN_TipoEnvelope.MENSAGEM).ToString());
                envelope.AdicionarSlot("FROM", "2");
                envelope.AdicionarSlot("TO", "1");
                envelope.AdicionarObjeto(corpo, "txt/plain");
                string erro = "";
                // SalvarArquivo reports failure through the ref string, which the assertion
                // prints.
                Assert.True(envelope.SalvarArquivo(ref erro), erro);

                // Index 1 is button 1078. A single run brings both the order returns and the POBOX
                // message.
                telefone.Escolhe("gdv_botoes", 1);
                telefone.Aperta("btn_sim");

                Assert.IsType<ACN_Retorno>(telefone.Tela);
                Assert.Equal("Faturado", Consulta(telefone.Banco, "SELECT DSMSG FROM TMVSCBPEDRETORNOFIX WHERE CDPED = '900001'"));
                Assert.Equal("Reunião amanhã", Consulta(telefone.Banco, "SELECT DSMSG FROM TMVSMSG WHERE DSASST = 'Aviso'"));
                // The POBOX is empty afterwards, so taking the message also removes its envelope
                // from the server.
                Assert.Empty(Directory.GetFiles(Path.Combine(servidor, "VEND", "POBOX")));
            }
        }

        [Fact]
        public void RetornoComOPeriodoDeHojeSoListaOsPedidosDeHoje()
        {
            string servidor = Servidor();
            using (var telefone = new Telefone())
            {
                CarregaEEntra(telefone, servidor);
                // Um pedido de ontem e um de hoje no retorno (DTPED em segundos da hora local, como o app grava)
                PoeRetorno(telefone, servidor, "INSERT INTO TMVSSTSRETORNO (CDRET, IDSTS, DSMSG, NUHASH, QTPED) VALUES ('80', '1', 'Atualizado', 'h80', 2);"
                    + "INSERT INTO TMVSCBPEDRETORNO (CDRET, CDPED, CDCL, DSRAZ, CDMW, DTPED, VLPED, DTPROC, DSMSG) VALUES"
                    + " ('80', '900001', '1', 'Mercado Ontem Ltda', 'MW1', STRFTIME('%s', 'now', 'localtime', 'start of day', '-12 hours'), 10, 0, ''),"
                    + " ('80', '900002', '1', 'Mercado Hoje Ltda', 'MW2', STRFTIME('%s', 'now', 'localtime', 'start of day', '+12 hours'), 20, 0, '');"
                    + "INSERT INTO TMVSITPEDRETORNO (CDPED, CDPROD, CDPR, DSITEM, QTDVND, QTDATE, QTFALT, IDTPPD) VALUES ('900001', 'P1', 'P1', 'Produto 1', 1, 1, 0, '0'), ('900002', 'P1', 'P1', 'Produto 1', 2, 2, 0, '0')",
                    "TMVSSTSRETORNO", "TMVSCBPEDRETORNO", "TMVSITPEDRETORNO");
                telefone.Escolhe("gdv_botoes", 1);
                telefone.Aperta("btn_sim");
                Assert.IsType<ACN_Retorno>(telefone.Tela);

                // As datas (hoje a hoje) marcadas, sem nome, e a busca
                telefone.Toca("acn_retorno_ibt_showDatas");
                // Checking the date filter with the default period, today to today, limits the
                // search to that period.
                telefone.Toca("acn_retorno_ckb_filtraData");
                telefone.Toca("acn_retorno_ibt_busca");
                // Only visible TextViews with the customer-name id are collected, so each shown
                // row adds one name. Only today's order may remain.
                Assert.Equal(new[] { "Mercado Hoje Ltda" }, Android.Views.View.Visiveis(telefone.View<Android.Widget.ListView>("acn_retorno_ltv_cabecalhos"))
                    .OfType<Android.Widget.TextView>().Where(t => Telefone.NomeId(t) == "ltv_retornoCab_txv_cliente").Select(t => t.Text));
            }
        }

        [Fact]
        public void ReenvioLevaAoServidorADescargaEscolhida()
        {
            string servidor = Servidor();
            using (var telefone = new Telefone())
            {
                // O perfil vê também o botão de reenviar descarga (o terceiro da home)
                CarregaEEntra(telefone, servidor, "INSERT INTO TMVSBOTOES (DSCHVE, CDMODL) VALUES (1007, '1000');" +
                    "INSERT INTO TMVSBOTOESEXIB (CDMODL, DSCHVE, CDPRFL, NUOREX) VALUES ('1000', 1007, '1', 3);" +
                    "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW, IDEXEC) VALUES ('1007', '1', 'X', 'X');");
                // Duas descargas enviadas antes, guardadas no backup como o envio as guarda (AAAAMMDDHHMMSS.zfx)
                string banco = Path.Combine(servidor, "descarga.db3");
                // A copy of the app database is the source of both backup packages, and each
                // package holds only TMVSCAB.
                File.Copy(telefone.Banco, banco);
                Consulta(banco, "INSERT INTO TMVSCAB (CDPED, CDCL, CDEQP, IDSTS, IDORCA, VLPED) VALUES ('900001', '1', '123', '2', '0', 150.5)");
                Exporta(banco, Path.Combine(MDN_Diretorios.DirBackup, "20261201100000.zfx"), "TMVSCAB");
                // The UPDATE rewrites the single row, so the second package holds only order
                // 900002 and the first only 900001.
                Consulta(banco, "UPDATE TMVSCAB SET CDPED = '900002', VLPED = 80");
                Exporta(banco, Path.Combine(MDN_Diretorios.DirBackup, "20261202110000.zfx"), "TMVSCAB");
                // The same RUN path that PoeRetorno uses, but exported from descarga.db3 with only
                // TMVSSTSRETORNO in the package.
                string retorno = Path.Combine(servidor, "VEND", "RUN", "ldxproc.zfx");
                Directory.CreateDirectory(Path.GetDirectoryName(retorno));
                Consulta(banco, "INSERT INTO TMVSSTSRETORNO (CDRET, IDSTS, DSMSG, NUHASH, QTPED) VALUES ('79', '1', 'Processada', 'h79', 1)");
                Exporta(banco, retorno, "TMVSSTSRETORNO");

                // Index 2 is button 1007, added to the profile with NUOREX 3.
                telefone.Escolhe("gdv_botoes", 2);
                telefone.Aperta("btn_sim");
                Assert.IsType<ACN_ReenviarDescarga>(telefone.Tela);
                telefone.Toca("btn_confirmarReenvio");
                // Confirming before choosing a backup only warns and keeps the screen.
                Assert.Contains("Selecione uma descarga!", telefone.TextosDialogo);
                telefone.Aperta("OK");
                telefone.Toca("02/12/2026 11:00:00");
                // Tapping the later backup and then the earlier one leaves the earlier one chosen.
                // The confirmation text and the uploaded package both name it, so only one entry
                // stays selected.
                telefone.Toca("01/12/2026 10:00:00");
                telefone.Toca("btn_confirmarReenvio");
                Assert.Contains("Deseja realmente reenviar a descarga '01/12/2026 10:00:00'?", telefone.TextosDialogo);
                telefone.Aperta("btn_sim");

                Assert.Equal("A descarga foi reenviada com sucesso!", telefone.Toast);
                string enviado = Path.Combine(servidor, "enviado.db3");
                MDN_LdxZFX zfx = new MDN_LdxZFX();
                Assert.True(zfx.Import_Open(enviado, ""));
                Assert.True(zfx.Import(Path.Combine(servidor, "UPLOAD", "VEND_ldxproc_1_87654321.zfx")));
                zfx.Import_Close();
                // group_concat over every row gives only 900001, so only the chosen backup was
                // sent.
                Assert.Equal("900001", Consulta(enviado, "SELECT group_concat(CDPED) FROM TMVSCAB"));
            }
        }

        [Fact]
        public void MensagemParaDoisDestinatariosChegaAsDuasCaixasPostais()
        {
            string servidor = Servidor();
            // ANA and BETO must be in the server's users file before the app sends them mail.
            File.AppendAllText(Path.Combine(servidor, "users"), "ANA:2\nBETO:3\n");
            using (var telefone = new Telefone())
            {
                // Mais dois usuários; o perfil vê as mensagens, e seus parâmetros dizem a caixa postal de cada usuário
                CarregaEEntra(telefone, servidor, "INSERT INTO TMVSUSU (CDUSU, CDEQP, DSNOME, DSLOGN, CDPRFL) VALUES ('2', '123', 'Ana Souza', 'ANA', '1'), ('3', '123', 'Beto Lima', 'BETO', '1');" +
                    "INSERT INTO TMVSPARAM (CDPRFL, IDPERF, NRDVCR) VALUES ('1', '1', 30);" +
                    "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW, IDEXEC) VALUES ('1012', '1', 'X', 'X');");
                telefone.Toca("imgb_mensagem");
                Assert.Equal("ACN_Mensagem", telefone.Tela.GetType().Name);
                telefone.Menu("Nova Mensagem");
                telefone.Toca("btn_para");
                Assert.IsType<ACN_MensagemPara>(telefone.Tela);
                telefone.Toca("Ana Souza");
                // Recipients are picked by tapping their names, and the To field joins them with
                // "; ".
                telefone.Toca("Beto Lima");
                telefone.Toca("btn_confirmar");
                Assert.Equal("Ana Souza; Beto Lima", telefone.View<Android.Widget.EditText>("edt_para").Text);
                telefone.Digita("edt_assunto", "Reunião");
                telefone.Digita("edt_mensagem", "Sexta às 8h");
                telefone.Toca("btn_incluirmsg");
                Assert.Equal("ACN_Mensagem", telefone.Tela.GetType().Name);

                telefone.Menu("Sincronizar");
                // The two menu items are chosen one after the other from the message screen.
                telefone.Menu("Enviar mensagens");

                foreach (string usuario in new[] { "ANA", "BETO" })
                {
                    // Each recipient's POBOX holds exactly one envelope, so the message is written
                    // once per recipient.
                    string[] envelopes = Directory.GetFiles(Path.Combine(servidor, usuario, "POBOX"));
                    Assert.Single(envelopes);
                    // The second argument opens an existing envelope, unlike the one-argument form
                    // used to build one. FechaEnvelope releases it before the next recipient.
                    MDN_Envelope envelope = new MDN_Envelope(envelopes[0], true);
                    // The subject comes back as Base64 of UTF-8 text, and Para holds the
                    // recipient's login in lowercase.
                    Assert.Equal("Reunião", global::System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(envelope.Assunto)));
                    Assert.Equal(usuario.ToLower(), envelope.Para);
                    envelope.FechaEnvelope();
                }
            }
        }
    }
}
