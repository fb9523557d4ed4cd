using System.IO;
using Android.Widget;
using Persistencia;
using Visao;
using Xunit;

namespace Tests.Telas
{
    [Collection("Conexao")]
    public class InicioTests
    {
        [Fact]
        public void PrimeiroInicioCriaTabelasEAbreRotaInicial()
        {
            // No CriaBanco here: the first start has to create the database file and the app's
            // tables itself.
            using (var telefone = new Telefone())
            {
                telefone.Inicia();

                Assert.IsType<ACN_RotaInicial>(telefone.Tela);
                Assert.True(File.Exists(telefone.Banco));
                Assert.True(Conexao.Connection.ExistTable("TMVSEQPCARGA") && Conexao.Connection.ExistTable("TMVSLMMC"));
                // The fields the initial route screen must offer.
                foreach (string campo in new[] { "edt_rota", "edt_usuario", "edt_senha", "edt_servidor", "edt_porta" })
                    Assert.NotNull(telefone.View<EditText>(campo));
            }
        }
    }
}
