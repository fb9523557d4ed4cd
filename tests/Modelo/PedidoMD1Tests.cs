/*
 * Exercises MD_PedidoMD1 and the internal quantity-discount class, each test on its own new SQLite
 * file. AbreBanco points Conexao at a new temporary database. CriaTabelas adds schema.sql and any
 * tables the given models map. Each test then inserts only the rows and columns its case needs.
 * Global parameters are first built with VersaoCargaDiferente set, so the constructor keeps
 * defaults while TMVSPARAMGL is missing, and are rebuilt after rows go in, so the order of these
 * steps matters. The shared static Conexao is why the class sits in the "Conexao" collection,
 * whose tests xUnit runs one at a time.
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
    public class PedidoMD1Tests
    {
        // Banco novo e vazio num arquivo temporário, já aberto
        private static void AbreBanco()
        {
            Conexao.Connection = null;
            Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
            // A fresh GUID in the file name gives every test an empty database, so rows left by an
            // earlier test never reach the next.
            Conexao.SQLiteStringConnection.DataSource = Path.Combine(Path.GetTempPath(), "pedidomd1_" + Guid.NewGuid().ToString("N") + ".db3");
            Conexao.Connection.Open();
        }

        // No banco aberto, o schema.sql do app, quando houver, e as tabelas
        // dos modelos que faltarem, pelo seu mapeamento.
        private static void CriaTabelas(params ModelBase[] modelos)
        {
            string schema = Path.Combine(AppContext.BaseDirectory, "Assets", "schema.sql");
            if (File.Exists(schema))
                Conexao.Connection.Execute(File.ReadAllText(schema));
            // CREATE TABLE IF NOT EXISTS keeps any table schema.sql already made; otherwise the
            // table gets only the mapped column names, with no types.
            foreach (ModelBase modelo in modelos)
                Conexao.Connection.Execute("CREATE TABLE IF NOT EXISTS " + modelo.MappingTable.NomeTabela + " (" +
                                           string.Join(", ", modelo.MappingTable.Fields.Select(f => f.Field)) + ")");
        }

        [Fact]
        public void AtualizaTotalizacoes_SomaItensDoPedidoMargemEValorFinal()
        {
            AbreBanco();
            // With the flag set, the constructor keeps the default parameters although TMVSPARAMGL
            // does not exist yet; clearing it right after lets later constructions read the table.
            MDN_GlobalVars.VersaoCargaDiferente = true;
            MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();
            MDN_GlobalVars.VersaoCargaDiferente = false;
            // The parameters instance is passed only for its mapping, so that TMVSPARAMGL exists
            // for the insert below.
            CriaTabelas(MDN_GlobalVars.ParametrosGlobais, new MD_PedidoMD1());
            // Only the item columns the totals need are created.
            Conexao.Connection.Execute("CREATE TABLE IF NOT EXISTS TMVSITE (CDPED, CDPROD, VLTOT, VLDPAC, VLST, VLIPI, VLSBMG)");
            // 2 casas decimais; frete "1": somado ao valor final.
            Conexao.Connection.Execute("INSERT INTO TMVSPARAMGL (CDRGST, IDARVP, NUARVP, IDPCFR, IDIPI, IDST) VALUES ('1', '0', 2, '1', '0', '0')");
            // Rebuilt after the insert so the order sees 2 decimals and freight mode "1" instead
            // of the defaults.
            MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();

            // The header row must exist so the final value can be stored and read back on the last
            // assert.
            Conexao.Connection.Execute("INSERT INTO TMVSCAB (CDPED) VALUES ('1')");
            MD_PedidoMD1 pedido = new MD_PedidoMD1();
            pedido.Codigo = "1";
            pedido.VlrFrete = 10m;
            // O item do pedido 2 fica de fora.
            Conexao.Connection.Execute("INSERT INTO TMVSITE (CDPED, CDPROD, VLTOT, VLDPAC, VLST, VLIPI, VLSBMG) VALUES " +
                                       "('1', 'A', 100, 0, 5, 2, 30), ('1', 'B', 50, 0, NULL, NULL, 10), ('2', 'C', 999, 0, 0, 0, 0)");

            Assert.True(pedido.AtualizaTotalizacoes());
            Assert.Equal(150m, pedido.VlrPedido);
            // Margem 40 / 150 = 26,666...% -> 26,67; final 150 + ST 5 + IPI 2 + frete 10.
            Assert.Equal(26.67m, pedido.PerMargemPedido);
            // Item B's NULL ST and IPI add nothing: only A's 5 and 2 enter the 167.
            Assert.Equal(167m, pedido.VlrFinal);
            // Checks the stored VLFINA as well, not just the in-memory property.
            Assert.Equal(167m, Conexao.Connection.SelectTable("SELECT VLFINA FROM TMVSCAB WHERE CDPED = '1'").FieldByName("VLFINA").AsDecimal);
        }

        [Fact]
        public void DescontoQuantidade_AchaAFaixaDoSubgrupoComAgrupamentoFracionadoEmPtBR()
        {
            AbreBanco();
            // With no models only schema.sql runs, so TMVODESCQUANT has to come from it.
            CriaTabelas();
            // Band of 5% for quantities 1 to 10, group G1 and grouping 2.5, ending tomorrow
            // through the connection's Unix-date helper, so it is still valid today.
            Conexao.Connection.Execute("INSERT INTO TMVODESCQUANT (PCDESC, TPDESC, NRININ, NRFIIN, CDPROD, CDDRV, CDGRPR, QTAGRM, CDREG, CDPRAC, DTININ, DTFIM) VALUES " +
                                       "(5, 'A', 1, 10, '0', '0', 'G1', 2.5, '', '', 0, " + Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Today.AddDays(1)) + ")");
            // As telas do app rodam em pt-BR (AC_Base): o agrupamento 2,5 do produto vai ao SQL como 2.5
            var cultura = global::System.Threading.Thread.CurrentThread.CurrentCulture;
            // Swapped after the inserts and restored in finally, so a failing assert does not
            // leave pt-BR for later tests.
            global::System.Threading.Thread.CurrentThread.CurrentCulture = global::System.Globalization.CultureInfo.GetCultureInfo("pt-BR");
            try
            {
                // A classe é interna ao app (MD_PedidoItemMD1 a carrega com o agrupamento mínimo do produto)
                Type classe = typeof(MD_PedidoMD1).Assembly.GetType("Modelo.MD_DescontoQuantidade");
                // Built with "P1", group "G1" and grouping 2.5 to match the inserted band;
                // PercDesconto 5 shows the band was found.
                object desconto = Activator.CreateInstance(classe, "P1", "0", 1m, 10m, "", "", "G1", 2.5m);
                Assert.Equal(5m, classe.GetProperty("PercDesconto").GetValue(desconto));
            }
            finally
            {
                global::System.Threading.Thread.CurrentThread.CurrentCulture = cultura;
                Conexao.Connection.Close();
                Conexao.Connection = null;
            }
        }

        [Fact]
        public void RemoveCampanhaAberta_MantemItensSemCampanha()
        {
            AbreBanco();
            MDN_GlobalVars.VersaoCargaDiferente = true;
            MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();
            MDN_GlobalVars.VersaoCargaDiferente = false;
            CriaTabelas(MDN_GlobalVars.ParametrosGlobais, new MD_PedidoMD1());
            // Item C has an empty CDCAMP, so it belongs to no campaign.
            Conexao.Connection.Execute("CREATE TABLE IF NOT EXISTS TMVSITE (CDPED, CDPROD, CDCAMP, IDSTCA)");
            // A e B na campanha aberta; C sem campanha, com o IDSTCA "0" padrão do item.
            Conexao.Connection.Execute("INSERT INTO TMVSITE (CDPED, CDPROD, CDCAMP, IDSTCA) VALUES ('1', 'A', 'C1', '0'), ('1', 'B', 'C1', '0'), ('1', 'C', '', '0')");
            MD_PedidoMD1 pedido = new MD_PedidoMD1();
            pedido.Codigo = "1";

            Assert.True(pedido.RemoveCampanhaAberta());
            Ldx_DbDataTable itens = Conexao.Connection.SelectTable("SELECT CDPROD FROM TMVSITE WHERE CDPED = '1'");
            // A and B, the two C1 items, are gone; only C is left in order 1.
            Assert.Equal(1, itens.RecordCount);
            Assert.Equal("C", itens.FieldByName("CDPROD").AsString);
        }

        // O pedido da aprovação é lido da tabela dada (TMVSCABAPRPED), não da TMVSCAB
        [Fact]
        public void PedidoDaAprovacao_CarregaDaTabelaDadaAoConstrutor()
        {
            AbreBanco();
            MDN_GlobalVars.VersaoCargaDiferente = true;
            MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();
            MDN_GlobalVars.VersaoCargaDiferente = false;
            // Profile parameters are also set here, before the order is loaded.
            MDN_GlobalVars.ParametrosPerfil = new MD_Parametros();
            CriaTabelas(MDN_GlobalVars.ParametrosGlobais, new MD_PedidoMD1());
            // The approval table is created by MD_Pedido.CriaTabela under the given name, since it
            // is not one of the mapped models passed above.
            Assert.True(MD_Pedido.CriaTabela("TMVSCABAPRPED"));
            Conexao.Connection.Execute("CREATE TABLE IF NOT EXISTS TMVSITE (CDPED, VLST, VLIPI)");
            Conexao.Connection.Execute("INSERT INTO TMVSCABAPRPED (CDPED, IDFRET, VLPED) VALUES ('A9', '1', 100)");

            // The second argument names the table to read; only TMVSCABAPRPED has order A9, so a
            // read from TMVSCAB would leave the order empty.
            MD_PedidoMD1 pedido = new MD_PedidoMD1("A9", "TMVSCABAPRPED");
            Assert.False(pedido.IsEmpty);
            Assert.Equal("1", pedido.IdfTipoFrete);
            Assert.Equal(100m, pedido.VlrPedido);
        }
    }
}
