/*
 * Tests item discount rounding, the maximum discount of a commercial policy, and the campaign
 * element chosen for a product, all against a temporary SQLite database. CriaBanco is called twice
 * in each test. The call with no arguments comes first and opens a new file. The call with models
 * then runs schema.sql and creates the mapped tables on that open connection. Each test inserts
 * the product, policy or campaign rows it needs and checks the computed values, percentages or
 * quantities.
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
    public class PedidoTests
    {
        // Sem modelos, abre um banco novo num arquivo temporário; com eles, cria o schema.sql do
        // app, quando houver, e as tabelas dos modelos que faltarem, pelo seu mapeamento.
        private static void CriaBanco(params ModelBase[] modelos)
        {
            // An empty argument list selects the open-a-new-database path, which returns before
            // any table is made.
            if (modelos.Length == 0)
            {
                Conexao.Connection = null;
                Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
                Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "pedido_" + Guid.NewGuid().ToString("N") + ".db3");
                Conexao.Connection.Open();
                return;
            }
            string schema = Path.Combine(AppContext.BaseDirectory, "Assets", "schema.sql");
            if (File.Exists(schema))
                Conexao.Connection.Execute(File.ReadAllText(schema));
            foreach (ModelBase modelo in modelos)
                Conexao.Connection.Execute("CREATE TABLE IF NOT EXISTS " + modelo.MappingTable.NomeTabela + " (" +
                                           string.Join(", ", modelo.MappingTable.Fields.Select(f => f.Field)) + ")");
        }

        [Fact]
        public void DescontoNoItem_ArredondaVendaETotalSoNoModoTodosCalculos()
        {
            CriaBanco();
            // Sem a tabela, a carga de outra versão deixa os parâmetros padrão: modo "0",
            // arredondar em todos os cálculos, a 2 casas.
            MDN_GlobalVars.VersaoCargaDiferente = true;
            MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();
            MDN_GlobalVars.VersaoCargaDiferente = false;
            // Creates TMVSPARAMGL from the parameters' mapping so the mode-1 row can be inserted
            // later.
            CriaBanco(MDN_GlobalVars.ParametrosGlobais);
            MD_PedidoItemMD1 item = new MD_PedidoItemMD1();
            // 10% of 3.335 is 0.3335, which mode "0" rounds to 0.33 before subtracting.
            item.VlrTabela = 3.335m;
            item.QtdVenda = 3;
            item.AtualizaDesconto(10);
            // 3,335 - 0,33 (desconto já arredondado) = 3,005 -> 3,01; 3 x 3,01 = 9,03
            Assert.Equal(3.01m, item.VlrVenda);
            Assert.Equal(9.03m, item.VlrTotal);

            // Modo "1", arredondar só na exibição: os valores seguem inteiros.
            Conexao.Connection.Execute("INSERT INTO TMVSPARAMGL (CDRGST, IDARVP, NUARVP, IDIPI, IDST) VALUES ('1', '1', 2, '0', '0')");
            // Reloaded so the same item, recalculated, sees mode "1".
            MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();
            item.AtualizaDesconto(10);
            // 3.335 x 0.9 = 3.0015 and 3 x 3.0015 = 9.0045, with no rounding at any step.
            Assert.Equal(3.0015m, item.VlrVenda);
            Assert.Equal(9.0045m, item.VlrTotal);
        }

        [Fact]
        public void PoliticaComercial_DescontoMaximoDoMenorElementoOuDaRestricao()
        {
            CriaBanco();
            // Product, supplier, family and group models are included so their tables exist beside
            // the policy tables.
            CriaBanco(new MD_PoliticaComercial(), new MD_PoliticaComercialElemento(), new MD_PoliticaComercialRestricao(),
                      new MD_Produto(), new MD_Fornecedor(), new MD_Familia(), new MD_GrupoProdutos());
            Conexao.Connection.Execute("INSERT INTO TMVOPROD (CDPROD, CDDRV, CDGRPR, CDFORN, CDFAM) VALUES ('P1', 'D1', 'G1', 'F1', 'FA1')");
            // Policy N has IDTPPC "0" and R has "2"; the second assert shows that R uses the
            // restriction row.
            Conexao.Connection.Execute("INSERT INTO TMVOPOCOMERCIAL (CDPOCO, IDTPPC) VALUES ('N', '0'), ('R', '2')");
            // Produto 12%, grupo 7%, fornecedor 4% mas sem desconto máximo próprio (IDBDPR 0).
            Conexao.Connection.Execute("INSERT INTO TMVOPOCOMERCIALELEM (CDPOCO, IDTIPO, CDTPEL, CDDRV, IDBDPR, PCDSPR) VALUES " +
                                       "('N', '0', 'P1', 'D1', '1', 12), ('N', '1', 'G1', '0', '1', 7), ('N', '2', 'F1', '0', '0', 4), " +
                                       "('R', '1', 'G1', '0', '1', 7)");
            Conexao.Connection.Execute("INSERT INTO TMVOPOCOMERCIALRESTRICAO (CDPOCO, CDPROD, CDDRV, PCDSRT) VALUES ('R', 'P1', 'D1', 3)");
            MD_Produto produto = new MD_Produto("P1", "D1");

            decimal percentual = 0;
            // For N, product 12 and group 7 have their own maximum while supplier 4 is left out by
            // IDBDPR 0, so the smaller of 12 and 7 gives 7.
            Assert.True(new MD_PoliticaComercial("N").BuscaPercDescontoMaxPO(produto, ref percentual));
            Assert.Equal(7m, percentual);
            // Na restritiva a linha de restrição do produto vale no lugar dos elementos.
            Assert.True(new MD_PoliticaComercial("R").BuscaPercDescontoMaxPO(produto, ref percentual));
            Assert.Equal(3m, percentual);
        }

        [Fact]
        public void CampanhaDesconto_ElementoDeMaiorPrioridadeEMenorDesconto()
        {
            CriaBanco();
            CriaBanco(new MD_CampanhaDesconto(), new MD_CampanhaDescontoElemento(),
                      new MD_Produto(), new MD_Fornecedor(), new MD_Familia(), new MD_GrupoProdutos());
            // The quantity-band table is not among the models passed, so it is created by hand
            // with just the inserted columns.
            Conexao.Connection.Execute("CREATE TABLE IF NOT EXISTS TMVOCAMPANHADSQTD (CDDQTD, CDCAMP, CDELEM, QTDMFD, PCDESC)");
            Conexao.Connection.Execute("INSERT INTO TMVOPROD (CDPROD, CDDRV, CDGRPR, CDFORN, CDFAM, CDSBGR, CDDIME) VALUES ('P1', 'D1', 'G1', 'F1', 'FA1', 'S1', 'X1')");
            Conexao.Connection.Execute("INSERT INTO TMVOCAMPANHADS (CDCAMP, NMCAMP) VALUES ('C1', 'CAMPANHA')");
            // E1 (grupo) tem prioridade 2; entre E2 (produto) e E3 (fornecedor), de prioridade 1,
            // fica o de menor desconto.
            Conexao.Connection.Execute("INSERT INTO TMVOCAMPANHADSEL (CDCAMP, CDELEM, CDELEP, IDPRIO, IDTIPO, CDDIME, CDFORN, CDFAM, CDGRPR, CDSBGR, CDPROD, CDDRV) VALUES " +
                                       "('C1', 'E1', '', 2, '0', '0', '0', '0', 'G1', '0', '0', '0'), " +
                                       "('C1', 'E2', '', 1, '0', '0', '0', '0', '0', '0', 'P1', '0'), " +
                                       "('C1', 'E3', '', 1, '0', '0', 'F1', '0', '0', '0', '0', '0')");
            // Each element gets one band from quantity 1: E1 2%, E2 10%, E3 5%.
            Conexao.Connection.Execute("INSERT INTO TMVOCAMPANHADSQTD (CDDQTD, CDCAMP, CDELEM, QTDMFD, PCDESC) VALUES " +
                                       "('1', 'C1', 'E1', 1, 2), ('2', 'C1', 'E2', 1, 10), ('3', 'C1', 'E3', 1, 5)");

            // E1 loses despite its 2% because of its IDPRIO 2, so the lower IDPRIO number wins;
            // between E2 and E3, 5% beats 10%.
            Assert.Equal("E3", MD_CampanhaDescontoElemento.ObtemCodigoElementoPrioritarioProdutoParticipa(new MD_CampanhaDesconto("C1"), new MD_Produto("P1", "D1")));

            // A quantidade vendida de E2 no pedido soma as frações: 1,5 + 1,25
            Conexao.Connection.Execute("CREATE TABLE IF NOT EXISTS TMVSITE (CDPED, CDPROD, CDDRV, CDCAMP, CDELEM, QTDVUP)");
            // Both rows are order 1, product P1 and element E2, so the expected sum is 1.5 + 1.25.
            Conexao.Connection.Execute("INSERT INTO TMVSITE (CDPED, CDPROD, CDDRV, CDCAMP, CDELEM, QTDVUP) VALUES ('1', 'P1', 'D1', 'C1', 'E2', 1.5), ('1', 'P1', 'D1', 'C1', 'E2', 1.25)");
            MD_PedidoItemMD1 item = new MD_PedidoItemMD1();
            // The item only needs its order code, which selects the TMVSITE rows of order 1.
            item.Pedido = new MD_PedidoMD1() { Codigo = "1" };
            Assert.Equal(2.75m, new MD_CampanhaDescontoElemento(new MD_CampanhaDesconto("C1"), "E2").QtdVendidaDoElemento(item, true, null));
        }
    }
}
