/*
 * Tests the MD_Cliente rules that order screens call, each against its own new SQLite file.
 * NovoBanco points the static Conexao at a temp database named by a new GUID, builds the tables,
 * inserts client C1 and returns it loaded. Each test then inserts only the rows its case needs and
 * checks the result. The class is in the "Conexao" collection because every test replaces the
 * shared static connection, and xUnit does not run tests of one collection in parallel.
 */
using System;
using System.IO;
using System.Landix;
using Modelo;
using Persistencia;
using Xunit;

namespace Tests.Modelo
{
    // Regras do cliente que as telas de pedido chamam.
    [Collection("Conexao")]
    public class ClientePedidoTests
    {
        private static MD_Cliente NovoBanco()
        {
            // The connection is cleared before the bank type and data source change, then opened
            // at 380, so the client is read from the new empty file and not from one a previous
            // test left open.
            Conexao.Connection = null;
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "s4b_" + Guid.NewGuid().ToString("N") + ".db3");
            Assert.True(Conexao.Connection.Open());
            string tabela;
            // The out name is passed as the assert message, so a failed creation reports which
            // table it stopped on.
            Assert.True(MD_Inicializacao.CriaTabelasIniciais(out tabela), tabela);
            // Order kept: the initial tables, then the tables of the Assets schema.sql, then the
            // fixed tables.
            Conexao.Connection.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "schema.sql")));
            Assert.True(MD_Inicializacao.CriaTabelasFixas(out tabela), tabela);
            // C1 has TCLI as its own price table, the result expected once no other rule matches.
            Conexao.Connection.Execute("INSERT INTO TMVOCLI (CDCL, CDTAB) VALUES ('C1', 'TCLI')");
            return new MD_Cliente("C1");
        }

        [Fact]
        public void CodigoTabelaPreco_EmpresaFilialFreteECadastro()
        {
            MD_Cliente cliente = NovoBanco();
            // One row per rule, each with a different table code, so the returned code shows which
            // rule won.
            Conexao.Connection.Execute("INSERT INTO TMVOTABEMP (CDTAB, CDCL, CDEMPR) VALUES ('TEMP', 'C1', 'E1')");
            Conexao.Connection.Execute("INSERT INTO TMVOFILICLIEQP (CDFILI, CDEQP, CDCL, CDTAB) VALUES ('F1', '1', 'C1', 'TFIL')");
            Conexao.Connection.Execute("INSERT INTO TMVOTABFRETE (CDCL, IDFRET, CDTAB) VALUES ('C1', '1', 'TFOB')");

            // Both the company row and the branch row match this call; TEMP shows the company
            // table wins.
            Assert.Equal("TEMP", cliente.CodigoTabelaPreco("F1", "1", "E1"));
            // No company row for E2, so the branch row for F1 gives TFIL.
            Assert.Equal("TFIL", cliente.CodigoTabelaPreco("F1", "1", "E2"));
            // No branch row for F2; the freight row with IDFRET '1' gives TFOB.
            Assert.Equal("TFOB", cliente.CodigoTabelaPreco("F2", "1", ""));
            // With "0" the freight row does not match either, leaving the client's own TCLI.
            Assert.Equal("TCLI", cliente.CodigoTabelaPreco("F2", "0", ""));
        }

        [Fact]
        public void SelecionaPedidos_VendaSemOrcamentoSemBonificacaoAmarrada()
        {
            MD_Cliente cliente = NovoBanco();
            // N is a normal condition and B a bonus one; order 3 uses B1, which makes it a bonus
            // order.
            Conexao.Connection.Execute("INSERT INTO TMVOCNDPGTO (CDCNPG, IDTPCN) VALUES ('N1', 'N'), ('B1', 'B')");
            string descarregado = ((int)ENN_StatusPedido.DESCARREGADO).ToString();
            // 1: venda; 2: orçamento; 3: bonificação amarrada ao 4; 5: descarregado; 6: outro cliente.
            Conexao.Connection.Execute("INSERT INTO TMVSCAB (CDPED, CDCL, CDCNPG, IDORCA, IDCTPE, IDSTS, CDPDOR, VLFINA, VLCMVP) VALUES " +
                                       "('1', 'C1', 'N1', '0', '0', '1', '0', 100, 20), ('2', 'C1', 'N1', '1', '0', '1', '0', 50, 0), " +
                                       "('3', 'C1', 'B1', '0', '0', '1', '4', 10, 0), ('4', 'C1', 'N1', '0', '0', '1', '0', 100, 40), " +
                                       "('5', 'C1', 'N1', '0', '0', '" + descarregado + "', '0', 70, 0), ('6', 'C2', 'N1', '0', '0', '1', '0', 80, 0)");

            // With the three filters set, order 2 (quote), 3 (bonus), 4 (tied to that bonus
            // through CDPDOR of order 3), 5 (status DESCARREGADO) and 6 (client C2) are all left
            // out, leaving only order 1.
            Ldx_DbDataTable vendas = cliente.SelecionaPedidos(true, true, true);
            Assert.Equal(1, vendas.RecordCount);
            Assert.Equal("1", vendas.FieldByName("CDPED").AsString);
            // With no filter, four of C1's five orders come back.
            Assert.Equal(4, cliente.SelecionaPedidos(false, false, false).RecordCount);
            // CMV dos pedidos de venda: (20 + 0 + 40) / (100 + 10 + 100).
            Assert.Equal(new Ldx_Object(60m * 100 / 210).DecimalFormatMilhar(4).AsString, cliente.CalculaCMVPedidoTotal());
        }

        [Fact]
        public void ValorMaximoPedidoTroca_MediaDasUltimasVendasVezesPercentual()
        {
            MD_Cliente cliente = NovoBanco();
            Conexao.Connection.Execute("INSERT INTO TMVOCNDPGTO (CDCNPG, IDTPCN) VALUES ('N1', 'N'), ('T1', 'T')");
            // As duas últimas datas de negociação: 300 + 100 em 3, 200 em 2 (a troca não conta); a data 1 fica de fora.
            Conexao.Connection.Execute("INSERT INTO TMVOCNFS (CDNF, CDCL, CDCNPG, DTNEG, VLNF) VALUES " +
                                       "('A', 'C1', 'N1', 3, 300), ('B', 'C1', 'N1', 3, 100), ('C', 'C1', 'N1', 2, 200), " +
                                       "('D', 'C1', 'T1', 2, 900), ('E', 'C1', 'N1', 1, 5000)");
            // Profile P takes the last 2 negotiation dates and 10 percent, the numbers the
            // expected 30 is built from: dates 3 and 2 give 300 + 100 + 200 = 600 over the 2
            // normal sales, 300, times 10% is 30.
            Conexao.Connection.Execute("INSERT INTO TMVSPARAM (CDPRFL, QTPDMD, PCTRVE) VALUES ('P', 2, 10)");
            MD_Parametros perfil = MDN_GlobalVars.ParametrosPerfil;
            // The profile is a static global, so it is swapped for P only inside this test.
            MDN_GlobalVars.ParametrosPerfil = new MD_Parametros("P");
            try
            {
                // (600 / 2 vendas) * 10%.
                Assert.Equal(30m, cliente.ValorMaximoPedidoTroca());
            }
            finally
            {
                // Restored even when the assert fails, so later tests in the collection see the
                // original profile.
                MDN_GlobalVars.ParametrosPerfil = perfil;
            }
        }
    }
}
