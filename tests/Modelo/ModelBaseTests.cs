/*
 * Tests the generic ModelBase paths: a client inserted through Insert and read back by code, and a
 * no-sale reason deleted by code without touching another row. CriaBanco points the static Conexao
 * at a new temp SQLite file and builds the tables from the app's schema.sql or, without it, from
 * the model's own mapping, so the tests run either way.
 */
using System;
using System.IO;
using System.Linq;
using System.Landix;
using Modelo;
using Persistencia;
using Xunit;

namespace Tests.Modelo
{
    [Collection("Conexao")]
    public class ModelBaseTests
    {
        // Banco novo num arquivo temporário: as tabelas do schema.sql do app ou, sem ele, a
        // tabela do modelo montada pelo seu mapeamento.
        private static void CriaBanco(ModelBase modelo)
        {
            Conexao.Connection = null;
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "g4_" + Guid.NewGuid().ToString("N") + ".db3");
            // The result of Open is not checked here; a failure would show up in the test's first
            // query.
            Conexao.Connection.Open();

            string schema = Path.Combine(AppContext.BaseDirectory, "Assets", "schema.sql");
            if (File.Exists(schema))
                Conexao.Connection.Execute(File.ReadAllText(schema));
            else
                Conexao.Connection.Execute("CREATE TABLE " + modelo.MappingTable.NomeTabela + " (" +
                                           string.Join(", ", modelo.MappingTable.Fields.Select(f => f.Field)) + ")");
        }

        [Fact]
        public void ClienteGravadoPeloModelBaseVoltaNaLeitura()
        {
            CriaBanco(new MD_Cliente());

            MD_Cliente novo = new MD_Cliente();
            novo.Codigo = "INC1";
            // The apostrophe must survive being written in SQL and read back unchanged.
            novo.RazaoSocial = "Mercado D'Oeste Ltda";
            novo.IdfBloqueado = true;
            novo.Latitude = -23.5505m;
            // Insert returns the number of rows written: one.
            Assert.Equal(1, novo.Insert());

            MD_Cliente lido = new MD_Cliente("INC1");
            Assert.False(lido.IsEmpty);
            Assert.Equal("Mercado D'Oeste Ltda", lido.RazaoSocial);
            Assert.True(lido.IdfBloqueado);
            // A negative decimal with four places must come back equal, not rounded.
            Assert.Equal(-23.5505m, lido.Latitude);
            // Incluído no aparelho: sai na próxima descarga.
            Assert.Equal("I", lido.IdfIAE);
            // After the insert there is something to send in the next unload.
            Assert.True(MD_Cliente.ExisteDescarga());
        }

        [Fact]
        public void MotivoNaoVendaExcluidoPelaTelaApagaSoOProprio()
        {
            CriaBanco(new MD_MotivoNaoVenda());
            // IF NOT EXISTS because schema.sql may already have created TMVSMNVCL; the columns are
            // given here for the fallback case.
            Conexao.Connection.Execute("CREATE TABLE IF NOT EXISTS TMVSMNVCL (CDINC INTEGER, CDCL TEXT, CDEQP TEXT, CDMOT TEXT, DTMNV INTEGER, IDSTS TEXT, VLLAT NUMERIC, VLLONG NUMERIC, DSOBS TEXT)");
            Conexao.Connection.Execute("INSERT INTO TMVSMNVCL (CDINC, CDCL, CDEQP, CDMOT, DTMNV, IDSTS) VALUES (1, 'C1', 'E1', 'M', 0, '0')");
            // A second reason with another CDINC and client, to show the delete keeps to its own
            // row.
            Conexao.Connection.Execute("INSERT INTO TMVSMNVCL (CDINC, CDCL, CDEQP, CDMOT, DTMNV, IDSTS) VALUES (2, 'C2', 'E1', 'M', 0, '0')");

            // Como na tela do motivo de não venda: carregado pelo código e excluído
            MD_MotivoNaoVenda motivo = new MD_MotivoNaoVenda(1);
            Assert.False(motivo.IsEmpty);
            // Delete returns one row removed, and reason 2 must still load afterwards.
            Assert.Equal(1, motivo.Delete());
            Assert.False(new MD_MotivoNaoVenda(2).IsEmpty);
        }
    }
}
