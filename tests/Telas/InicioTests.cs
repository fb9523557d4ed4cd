/*
 * Tests startup on a new Telefone. A first start must create the database file and tables and show
 * ACN_RotaInicial with its connection fields. A sales start after the maintenance launcher must be
 * refused.
 */
using System.IO;
using Android.Widget;
using Modelo;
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
            using (var telefone = new Telefone())
            {
                telefone.Inicia();

                Assert.IsType<ACN_RotaInicial>(telefone.Tela);
                Assert.True(File.Exists(telefone.Banco));
                // Two tables are checked as a sample that the schema was created on first start.
                Assert.True(Conexao.Connection.ExistTable("TMVSEQPCARGA") && Conexao.Connection.ExistTable("TMVSLMMC"));
                foreach (string campo in new[] { "edt_rota", "edt_usuario", "edt_senha", "edt_servidor", "edt_porta" })
                    Assert.NotNull(telefone.View<EditText>(campo));
            }
        }

        // Com a manutenção aberta pelo seu ícone, o ícone das vendas só avisa e fecha: a manutenção segue marcada e na tela
        [Fact]
        public void VendasNaoAbremComAManutencaoAberta()
        {
            using (var telefone = new Telefone())
            {
                telefone.IniciaPeloLauncher(typeof(ACN_Manutencao));
                // Order matters: maintenance must already be running when the sales start comes.
                telefone.Inicia();

                Assert.Equal("Você deve finalizar o sistema de manutenção antes de abrir o sistema de vendas!", telefone.Toast);
                // The refused start must leave the global system marker unchanged.
                Assert.Equal(ENN_Sistema.Manutencao, MDN_GlobalVars.sistemaIniciado);
                Assert.IsType<ACN_Manutencao>(telefone.Tela);
            }
        }
    }
}
