/*
 * Checks, through the app's screens, that sending the database from the maintenance screen asks
 * for confirmation and then for a password. It also checks that a rejected password only shows an
 * error dialog and leaves the maintenance screen open.
 */
using Visao;
using Xunit;

namespace Tests.Telas
{
    // A manutenção (ACN_Manutencao), aberta pelo seu próprio ícone no launcher
    [Collection("Conexao")]
    public class ManutencaoTests
    {
        [Fact]
        public void SenhaErradaNaoEnviaOBanco()
        {
            using (var telefone = new Telefone())
            {
                telefone.IniciaPeloLauncher(typeof(ACN_Manutencao));
                Assert.IsType<ACN_Manutencao>(telefone.Tela);
                telefone.Toca("btnEnviarBanco");
                Assert.Contains("Deseja realmente enviar o banco de dados para o LMMS?", telefone.TextosDialogo);
                telefone.Aperta("btn_sim");
                // The test depends on this password being rejected by the app.
                telefone.Digita("edt_Input", "1234");
                telefone.Aperta("btn_OK");
                Assert.Contains("A senha informada é inválida!\nFavor entrar em contato com o responsável pelo sistema.", telefone.TextosDialogo);
                Assert.IsType<ACN_Manutencao>(telefone.Tela);
            }
        }
    }
}
