/*
 * Tests for the customer visit, address, off-route order, city and route rules, each run against
 * its own new SQLite file. CriaBanco points the static Conexao at a fresh database, creates the
 * app tables and schema.sql, seeds team E1, profile P1 and customers C1 to C3, and sets the global
 * profile and user that the model classes read. Each test then adds its own rows, calls the model
 * and checks the result, and at the end closes the connection and clears it.
 */
using System;
using System.IO;
using System.Landix;
using Modelo;
using Persistencia;
using Xunit;

namespace Tests.Modelo
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, which these tests need because each
    /// one replaces the static Conexao.Connection and MDN_GlobalVars.
    /// </summary>
    [Collection("Conexao")]
    public class ClienteVisitaTests
    {
        // Banco com as tabelas do app e do schema.sql, a equipe E1 e o perfil P1 com as colunas dadas.
        private static void CriaBanco(string colunasPerfil, string valoresPerfil)
        {
            // The previous connection is dropped before the provider and file are set, so the
            // Connection opened below is built for this database.
            Conexao.Connection = null;
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            // A new file name on every call (a GUID without dashes), so no test sees another
            // test's rows.
            Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "cliente_" + Guid.NewGuid().ToString("N") + ".db3");
            Assert.True(Conexao.Connection.Open());
            string tabela;
            // The out value names the table that failed and is shown as the assertion message.
            Assert.True(MD_Inicializacao.CriaTabelasIniciais(out tabela), tabela);
            Conexao.Connection.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "schema.sql")));
            Assert.True(MD_Inicializacao.CriaTabelasFixas(out tabela), tabela);
            Conexao.Connection.Execute("INSERT INTO TMVSEQP (CDEQP, DSNOME) VALUES ('E1', 'EQUIPE 1')");
            // The column list and values go into the SQL as given: "IDATFV, QTMXFR" with "'1', 1"
            // gives profile P1 with IDATFV '1' and QTMXFR 1.
            Conexao.Connection.Execute("INSERT INTO TMVSPARAM (CDPRFL, " + colunasPerfil + ") VALUES ('P1', " + valoresPerfil + ")");
            Conexao.Connection.Execute("INSERT INTO TMVOCLI (CDCL, DSRAZ, IDIAE) VALUES ('C1', 'UM', ''), ('C2', 'DOIS', ''), ('C3', 'TRES', '')");
            MDN_GlobalVars.ParametrosPerfil = new MD_Parametros("P1");
            MDN_GlobalVars.Usuario = new MDN_Usuario();
            MDN_GlobalVars.Usuario.Equipe = new MD_Equipe("E1");
        }

        private static string Hoje()
        {
            // Today in the connection's Unix date text, so the rows inserted with it count as
            // today's.
            return Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now);
        }

        [Fact]
        public void SequenciaDeVisita_ContaOsAnterioresSemPedidoNemMotivoHoje()
        {
            CriaBanco("IDBCSV", "'1'");
            // DayOfWeek runs from 0 for Sunday, so the +1 gives 1 to 7; Monday gives 2.
            int dia = (int)DateTime.Today.DayOfWeek + 1;
            Conexao.Connection.Execute("INSERT INTO TMVOVIS (CDCL, CDEQP, IDDIA, CDROT, SEQDIA, IDIAE) VALUES " +
                                       "('C1', 'E1', " + dia + ", 'R1', 1, ''), ('C2', 'E1', " + dia + ", 'R1', 2, ''), ('C3', 'E1', " + dia + ", 'R1', 3, '')");
            MD_Cliente terceiro = new MD_Cliente("C3");
            int anteriores;
            // C3 is third on route R1 today, and C1 and C2 come before it with nothing recorded,
            // so the count is 2.
            Assert.True(terceiro.ExistemCliAnterioresNaoAtendidos(out anteriores, "R1"));
            Assert.Equal(2, anteriores);

            // Motivo de não venda para o primeiro e pedido para o segundo: atendidos.
            Conexao.Connection.Execute("INSERT INTO TMVSMNVCL (CDINC, CDCL, CDMOT, CDEQP, DTMNV, IDSTS) VALUES (1, 'C1', 'M', 'E1', " + Hoje() + ", '0')");
            Conexao.Connection.Execute("INSERT INTO TMVSCAB (CDPED, CDCL, DTPED, IDSTS, IDORCA) VALUES ('1', 'C2', " + Hoje() + ", '0', '0')");
            // After a no-sale reason for C1 and an order for C2, both count as served, so none are
            // left.
            Assert.False(terceiro.ExistemCliAnterioresNaoAtendidos(out anteriores, "R1"));
            Assert.Equal(0, anteriores);

            string mensagem = "";
            // C2 already has an order today, so opening a no-sale reason for it is refused.
            Assert.False(new MD_Cliente("C2").ValidaAberturaMotivoNaoVenda(ref mensagem, "R1"));
            Assert.Contains("já possui pedido", mensagem);
            Conexao.Connection.Close();
            Conexao.Connection = null;
        }

        [Fact]
        public void EnderecosDoCliente_MostramACidadeEOBairroDoCodigoGravado()
        {
            CriaBanco("IDBCSV", "'1'");
            Conexao.Connection.Execute("INSERT INTO TMVOCIDADE (CDCID, DSCID, DSUF) VALUES ('1', 'CAMPINAS', 'SP'), ('2', 'SANTOS', 'SP')");
            Conexao.Connection.Execute("INSERT INTO TMVOBAIRRO (CDBAIR, CDCID, DSUF, DSBAIR) VALUES ('1', '1', 'SP', 'CAMBUI'), ('1', '2', 'SP', 'GONZAGA')");
            // The address stores city 2 and district 1. District 1 exists in both cities, so
            // getting GONZAGA rather than CAMBUI shows that the district is matched together with
            // the city.
            Conexao.Connection.Execute("INSERT INTO TMVOENDCLI (CDEND, CDCL, DSEND, CDCID, CDBAIR, DSUF, IDTPEN, IDIAE) VALUES ('E1', 'C1', 'RUA A', '2', '1', 'SP', 'P', '')");

            Ldx_DbDataTable enderecos = MD_ClienteEnderecos.BuscarEnderecos("C1");
            Assert.Equal("SANTOS", enderecos.FieldByName("DSCID").AsString);
            Assert.Equal("GONZAGA", enderecos.FieldByName("DSBAIR").AsString);
            Conexao.Connection.Close();
            Conexao.Connection = null;
        }

        [Fact]
        public void PedidoForaDaRota_RecusadoQuandoOLimiteDoDiaFoiAtingido()
        {
            // Atende fora do dia, no máximo 1 cliente fora da rota por dia.
            CriaBanco("IDATFV, QTMXFR", "'1', 1");
            // One order today for C1 with IDFORT '2' uses up the limit of one off-route customer
            // per day set by QTMXFR.
            Conexao.Connection.Execute("INSERT INTO TMVSCAB (CDPED, CDCL, DTPED, IDSTS, IDORCA, IDFORT) VALUES ('1', 'C1', " + Hoje() + ", '0', '0', '2')");
            string mensagem = "";
            Assert.False(new MD_Cliente("C2").ValidaAberturaPedidoForaRota(ref mensagem, false));
            Assert.Contains("fora da rota", mensagem);
            // O próprio cliente já atendido fora da rota não conta contra ele.
            Assert.True(new MD_Cliente("C1").ValidaAberturaPedidoForaRota(ref mensagem, false));
            Conexao.Connection.Close();
            Conexao.Connection = null;
        }

        // Sem a tabela de cidades, a busca de clientes lista as cidades dos clientes: "SAO JOSE" de SC e de SP são duas
        [Fact]
        public void CidadesDosClientes_MesmoNomeEmDoisEstadosSaoDuasLinhas()
        {
            CriaBanco("IDBCSV", "'0'");
            // C1 gets SC, and C2 and C3 get SP, so the three customers yield two city-and-state
            // pairs.
            Conexao.Connection.Execute("UPDATE TMVOCLI SET DSCIDP = 'SAO JOSE', DSUFP = CASE CDCL WHEN 'C1' THEN 'SC' ELSE 'SP' END");
            MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();
            Ldx_DbDataTable cidades = MD_Cidade.SelecionaCidades(false, false, true, "-1");
            Assert.Equal(2, cidades.RecordCount);
            Conexao.Connection.Close();
            Conexao.Connection = null;
        }

        // A rota do cliente é achada pelo código e traz a sua descrição
        [Fact]
        public void RoteiroDoCliente_CarregaPeloCodigoComADescricao()
        {
            CriaBanco("IDBCSV", "'1'");
            Conexao.Connection.Execute("INSERT INTO TMVOROTEIRO (CDROT, DSROT) VALUES ('R1', 'ROTA UM')");
            Conexao.Connection.Execute("UPDATE TMVOCLI SET CDROT = 'R1' WHERE CDCL = 'C1'");
            // The route is looked up from the CDROT set on C1 above.
            MD_Roteiro roteiro = new MD_Cliente("C1").Roteiro;
            Assert.False(roteiro.IsEmpty);
            Assert.Equal("ROTA UM", roteiro.Descricao);
            Conexao.Connection.Close();
            Conexao.Connection = null;
        }
    }
}
