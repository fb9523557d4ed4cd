/*
 * Drives the logon screen end to end. A helper seeds the database, records the initial team,
 * starts the app on ACN_Logon and types the user and password; each test then checks where the
 * user lands. A right password opens AC_Home with the profile's buttons, while a wrong or empty
 * one keeps ACN_Logon with an alert. Stored passwords go through Ldx_LandixUtil.PasswdCrypt, so
 * the seed passes the encrypted value rather than the plain text.
 */
using Android.Widget;
using Modelo;
using Visao;
using Xunit;

namespace Tests.Telas
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, which the static connection
    /// shared with the other screen tests needs.
    /// </summary>
    [Collection("Conexao")]
    public class LogonTests
    {
        // Banco carregado com uma equipe (da versão do app), um usuário de senha "1234" cujo perfil vê os botões
        // de clientes e de envio de dados na home, e a equipe de carga (TMVSEQPCARGA, tabela do app) gravada
        // como a configuração inicial a grava; o usuário digita a senha dada e confirma
        private static Telefone Logon(string senha)
        {
            var telefone = new Telefone();
            // The values after the SQL fill @p0 and @p1 in order: the app version and the
            // encrypted "1234".
            telefone.CriaBanco(
                "INSERT INTO TMVSEQP (CDEQP, DSNOME, IDPREP, DSVSSM) VALUES ('E1', 'EQUIPE UM', '0', @p0);" +
                "INSERT INTO TMVSPERFIL (CDPRFL, DSPRFL) VALUES ('P1', 'VENDEDOR');" +
                "INSERT INTO TMVSUSU (CDUSU, CDEQP, CDPRFL, DSNOME, DSLOGN, DSSENH) VALUES ('U1', 'E1', 'P1', 'JOAO', 'joao', @p1);" +
                "INSERT INTO TMVSBOTOES (DSCHVE, CDMODL) VALUES (1001, '1000'), (1003, '1000');" +
                "INSERT INTO TMVSBOTOESEXIB (CDMODL, DSCHVE, CDPRFL, NUOREX) VALUES ('1000', 1001, 'P1', 1), ('1000', 1003, 'P1', 2);" +
                "INSERT INTO TMVSDIR (CDMODL, CDPRFL, IDVIEW) VALUES ('1001', 'P1', 'X'), ('1003', 'P1', 'X');",
                MDN_AssemblyInformation.Version, new lmmcwrp.Ldx_LandixUtil().PasswdCrypt("1234"));
            string tabela;
            // The && chain stops at the first step that fails, and the assertion then fails; the
            // initial team has to be in place before Inicia opens the app.
            Assert.True(ACN_Base.VerificaConectaBanco() && MD_Equipe.CriaTabela(out tabela) && MD_Equipe.AtualizaEquipeInicial("E1"));
            telefone.Inicia();
            Assert.IsType<ACN_Logon>(telefone.Tela);
            telefone.Digita("edt_Usuario", "joao");
            telefone.Digita("edt_Senha", senha);
            telefone.Toca("btn_Confirmar");
            return telefone;
        }

        [Fact]
        public void UsuarioESenhaCertosAbremHome()
        {
            using (Telefone telefone = Logon("1234"))
            {
                Assert.IsType<AC_Home>(telefone.Tela);
                Assert.Null(telefone.Dialogo);
                var botoes = telefone.View<GridView>("gdv_botoes");
                // Two buttons in NUOREX order: key 1001 (order 1) comes first, then 1003 (order
                // 2).
                Assert.Equal(2, botoes.ChildCount);
                Assert.Equal("Clientes", telefone.View<TextView>("tv_grd_botao_home", botoes.GetChildAt(0)).Text);
                Assert.Equal("Enviar Dados", telefone.View<TextView>("tv_grd_botao_home", botoes.GetChildAt(1)).Text);
            }
        }

        // Preposto: a equipe E2 (IDPREP 1) é filha de E1; o preposto "maria" (usuário U2, código diferente do da
        // equipe) entra com a própria senha e chega à home
        [Fact]
        public void PrepostoComSenhaCertaAbreHome()
        {
            using (var telefone = new Telefone())
            {
                telefone.CriaBanco(
                    "INSERT INTO TMVSEQP (CDEQP, DSNOME, IDPREP, DSVSSM) VALUES ('E1', 'EQUIPE UM', '0', @p0);" +
                    "INSERT INTO TMVSEQP (CDEQP, DSNOME, CDPAI, IDPREP, DSVSSM) VALUES ('E2', 'EQUIPE DOIS', 'E1', '1', @p0);" +
                    "INSERT INTO TMVSPERFIL (CDPRFL, DSPRFL) VALUES ('P1', 'VENDEDOR');" +
                    "INSERT INTO TMVSUSU (CDUSU, CDEQP, CDPRFL, DSNOME, DSLOGN, DSSENH) VALUES ('U1', 'E1', 'P1', 'JOAO', 'joao', @p1);" +
                    "INSERT INTO TMVSUSU (CDUSU, CDEQP, CDPRFL, DSNOME, DSLOGN, DSSENH) VALUES ('U2', 'E2', 'P1', 'MARIA', 'maria', @p2);",
                    MDN_AssemblyInformation.Version, new lmmcwrp.Ldx_LandixUtil().PasswdCrypt("1234"), new lmmcwrp.Ldx_LandixUtil().PasswdCrypt("5678"));
                string tabela;
                // The initial team here is the child E2, not the E1 the helper records.
                Assert.True(ACN_Base.VerificaConectaBanco() && MD_Equipe.CriaTabela(out tabela) && MD_Equipe.AtualizaEquipeInicial("E2"));
                telefone.Inicia();
                telefone.Digita("edt_Usuario", "maria");
                telefone.Digita("edt_Senha", "5678");
                telefone.Toca("btn_Confirmar");
                Assert.IsType<AC_Home>(telefone.Tela);
            }
        }

        [Fact]
        public void SenhaErradaFicaNoLogon()
        {
            using (Telefone telefone = Logon("4321"))
            {
                Assert.IsType<ACN_Logon>(telefone.Tela);
                // The typed "4321" does not match the encrypted "1234", so an alert is raised and
                // the screen stays on logon.
                Assert.Contains("Senha não confere!", telefone.TextosDialogo);
            }
        }

        [Fact]
        public void SenhaVaziaPedeOCampo()
        {
            using (Telefone telefone = Logon(""))
            {
                Assert.IsType<ACN_Logon>(telefone.Tela);
                // An empty field gets its own alert, distinct from the wrong-password one.
                Assert.Contains("Campo em branco: Senha!", telefone.TextosDialogo);
            }
        }
    }
}
