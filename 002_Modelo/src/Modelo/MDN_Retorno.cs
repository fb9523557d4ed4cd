/*
 * Keeps order-return data in the local database. It creates and upgrades the FIX return tables and
 * their indexes, checks whether the plain return tables (TMVSCBPEDRETORNO, TMVSITPEDRETORNO,
 * TMVSSTSRETORNO) and the FIX tables hold rows, and copies plain rows into the FIX tables. It also
 * answers the listing queries over the FIX tables and exports them into a descarga package. Every
 * method is static and works on the single shared Persistencia.Conexao.Connection. SQL is built by
 * string concatenation, with text values passed through EscaparTexto, and date columns are stored
 * as unix values that are converted with DateTimeToDateTimeUnix and DateTimeUnixToDateTime. The
 * update methods only move data that already sits in the plain tables, so those tables must be
 * filled before they are called.
 */
using System;
using System.Landix;
using System.Linq;

namespace Modelo
{
    /// <summary>
    /// Model over the shared connection; all the work below is done by static members, so an
    /// instance only carries the base ModelBase behaviour.
    /// </summary>
    public class MDN_Retorno : Persistencia.ModelBase
    {
        /// <summary>
        /// Name of the plain status table, the same text that the queries below write inline.
        /// </summary>
        public const string s_TABELA_RETORNO_STATUS = "TMVSSTSRETORNO";
        /// <summary>
        /// Name of the FIX status table, the same text that the queries below write inline.
        /// </summary>
        public const string s_TABELA_RETORNO_FIXO_STATUS = "TMVSSTSRETORNOFIX";

        /// <summary>
        /// Binds the base model to the process-wide connection that every static method here also
        /// uses.
        /// </summary>
        public MDN_Retorno()
            : base(Persistencia.Conexao.Connection)
        {
        }

        /// <summary>
        /// Fill callback for the STN_BuscaRetorno overload of SelecionaPedidos. It declares DTPED
        /// as a DateTime column, so the value converted by DateTimeUnixToDateTime in the query is
        /// typed as a date.
        /// </summary>
        static void AfterFillDataSetPedidosRet(Ldx_DbDataTable _DT)
        {
            // DateTime.Now is passed as the third AddCollumn argument; its use is up to
            // Ldx_DbDataTable.
            _DT.AddCollumn("DTPED", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Doubles every single quote so a value can sit inside a SQL string literal; for example
        /// ab'c becomes ab''c. A null stays null, and string concatenation turns it into empty
        /// text, so a null filter becomes ''.
        /// </summary>
        static string EscaparTexto(object valor)
        {
            return valor == null ? null : valor.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Creates or upgrades the FIX order-header table and then adds its three lookup indexes.
        /// It returns false only when OpenUpgradeTable fails. The table name goes out through
        /// nome_tabela before any work runs, so the caller has it even on failure.
        /// </summary>
        public static bool CriaTabelaCabRetorno(out string nome_tabela)
        {
            // The assignment inside the argument sets the out parameter and names the table in a
            // single step.
            Ldx_EngineTable tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSCBPEDRETORNOFIX");

            // Ldx_Field takes name, type, size, decimals, a flag, a default text and two more
            // flags. Header CDPED is 25 wide, while the item table's CDPED is 51.
            tabela.AddField(new Ldx_Field("CDPED", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("CDCL", Ldx_Enum.DataTypes.String, 25, 0, true, "", false, false));
            tabela.AddField(new Ldx_Field("CDRET", Ldx_Enum.DataTypes.String, 25, 0, true, "", false, false));
            tabela.AddField(new Ldx_Field("CDMW", Ldx_Enum.DataTypes.String, 39, 0, true, "", false, false));
            tabela.AddField(new Ldx_Field("DTPED", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "", false, false));
            // The order value is decimal 15,4 with default "0".
            tabela.AddField(new Ldx_Field("VLPED", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            tabela.AddField(new Ldx_Field("DTPROC", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "", false, false));
            tabela.AddField(new Ldx_Field("DSMSG", Ldx_Enum.DataTypes.String, 300, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("DSRAZ", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("IDREAT", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            tabela.AddField(new Ldx_Field("IDEDIT", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            // NUNOTA is the only field here given a null default instead of "".
            tabela.AddField(new Ldx_Field("NUNOTA", Ldx_Enum.DataTypes.String, 25, 0, false, null, false, false));

            // On either result the engine table is disposed before the method returns. Indexes are
            // only attempted once the table structure is in place.
            if (!tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return false;
            }
            else
            {
                tabela.Dispose();

                string inddest = "CREATE INDEX TMVSCBPEDRETORNOFIXCDCL ON TMVSCBPEDRETORNOFIX (CDCL)";

                // Checking ExistIndex first lets this method run on every start without failing on
                // an index that is already there. The Execute result is not checked, so a failed
                // CREATE INDEX still ends in true.
                if (!Persistencia.Conexao.Connection.ExistIndex("TMVSCBPEDRETORNOFIXCDCL"))
                {
                    Persistencia.Conexao.Connection.Execute(inddest);
                }

                // DSRAZ is indexed for the LIKE name searches in SelecionaPedidos.
                inddest = "CREATE INDEX TMVSCBPEDRETORNOFIXDSRAZ ON TMVSCBPEDRETORNOFIX (DSRAZ)";

                if (!Persistencia.Conexao.Connection.ExistIndex("TMVSCBPEDRETORNOFIXDSRAZ"))
                {
                    Persistencia.Conexao.Connection.Execute(inddest);
                }

                // DTPED is indexed for the BETWEEN date filters and the ORDER BY DTPED in the
                // listings.
                inddest = "CREATE INDEX TMVSCBPEDRETORNOFIXDTPED ON TMVSCBPEDRETORNOFIX (DTPED)";

                if (!Persistencia.Conexao.Connection.ExistIndex("TMVSCBPEDRETORNOFIXDTPED"))
                {
                    Persistencia.Conexao.Connection.Execute(inddest);
                }

                return true;
            }

        }

        /// <summary>
        /// Same create-or-upgrade pattern as the header, for the FIX order-item table, with a
        /// single index on CDPED. That index serves the per-order item queries and the deletes by
        /// CDPED in AtualizarTabelasRetorno and ExcluirRetornosRepetidos.
        /// </summary>
        public static bool CriaTabelaIteRetorno(out string nome_tabela)
        {
            Ldx_EngineTable tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSITPEDRETORNOFIX");

            // CDPED, CDPROD, CDPR and IDTPPD are the fields whose seventh argument is true.
            tabela.AddField(new Ldx_Field("CDPED", Ldx_Enum.DataTypes.String, 51, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("CDPROD", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("CDPR", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("DSITEM", Ldx_Enum.DataTypes.String, 150, 0, false, "", false, false));
            // Quantities are decimal 15,4. QTFALT > 0 is what ExistemProdutosSemEstoque and
            // PedidoPossuiItemEmFalta test.
            tabela.AddField(new Ldx_Field("QTDVND", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            tabela.AddField(new Ldx_Field("QTDATE", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTFALT", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            tabela.AddField(new Ldx_Field("DSMSG", Ldx_Enum.DataTypes.String, 300, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("DSINF", Ldx_Enum.DataTypes.String, 300, 0, false, "", false, false));
            // IDTPPD defaults to "0", which SelecionaItemPedidos shows as REVENDA; any other value
            // shows as CONSUMO.
            tabela.AddField(new Ldx_Field("IDTPPD", Ldx_Enum.DataTypes.String, 1, 0, false, "0", true, false));

            if (!tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return false;
            }
            else
            {
                tabela.Dispose();

                // The index is only created when ExistIndex reports it missing, so repeated calls
                // leave it as is.
                string inddest = "CREATE INDEX TMVSITPEDRETORNOFIXCDPED ON TMVSITPEDRETORNOFIX (CDPED)";

                if (!Persistencia.Conexao.Connection.ExistIndex("TMVSITPEDRETORNOFIXCDPED"))
                {
                    Persistencia.Conexao.Connection.Execute(inddest);
                }

                return true;
            }

        }

        /// <summary>
        /// Creates or upgrades the plain status table with an index on CDRET. It has the same
        /// counters and message columns as the FIX status table, but no CDINC.
        /// </summary>
        public static bool CriaTabelaStsRetorno(out string nome_tabela)
        {
            Ldx_EngineTable tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSSTSRETORNO");
            
            // CDRET here is a 25-character string, with the seventh argument true.
            tabela.AddField(new Ldx_Field("CDRET", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));                        
            tabela.AddField(new Ldx_Field("DSMSG", Ldx_Enum.DataTypes.String, 300, 0, false, "", false, false));            
            // NUHASH is the value AtualizarTabelaStatusRetorno compares to decide whether a status
            // row was already copied into the FIX table.
            tabela.AddField(new Ldx_Field("NUHASH", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("QTPED", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLNV", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLAL", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLEX", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTPECN", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTMNV", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("DTPROC", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("QTPESQ", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            
            if (!tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return false;
            }
            else
            {
                tabela.Dispose();

                // The index is created only when absent; its Execute result is not checked.
                string inddest = "CREATE INDEX TMVSSTSRETORNOCDRET ON TMVSSTSRETORNO (CDRET)";

                if (!Persistencia.Conexao.Connection.ExistIndex("TMVSSTSRETORNOCDRET"))
                {
                    Persistencia.Conexao.Connection.Execute(inddest);
                }

                return true;
            }
        }

        

        /// <summary>
        /// Creates or upgrades TMVSSTSRETORNOFIX with CDRET as a 25-character string and CDINC as
        /// an integer, and indexes CDRET only.
        /// </summary>
        public static bool CriaTabelaStsRetornoFix(out string nome_tabela)
        {
            // CreateTableStsRetornoFix builds the same table name with CDRET as an integer and a
            // different default for IDSTS and DTPROC. The table shape therefore depends on which
            // of the two methods runs.
            Ldx_EngineTable tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSSTSRETORNOFIX");

            // CDINC receives the generator value in AtualizarTabelaStatusRetorno and sets the
            // newest-first order in ListarRetornos and ObterUltimaMensagemRetornoFixa.
            tabela.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 10, 0, false, "", true, false));
            tabela.AddField(new Ldx_Field("CDRET", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("DSMSG", Ldx_Enum.DataTypes.String, 300, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("NUHASH", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("QTPED", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLNV", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLAL", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLEX", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTPECN", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTMNV", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("DTPROC", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("QTPESQ", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));

            // Disposes the engine table on both branches, then adds the CDRET index only when it
            // is absent.
            if (!tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return false;
            }
            else
            {
                tabela.Dispose();

                string inddest = "CREATE INDEX TMVSSTSRETORNOFIXCDRET ON TMVSSTSRETORNOFIX (CDRET)";

                if (!Persistencia.Conexao.Connection.ExistIndex("TMVSSTSRETORNOFIXCDRET"))
                {
                    Persistencia.Conexao.Connection.Execute(inddest);
                }

                return true;
            }

        }

        /// <summary>
        /// Returns false without querying when the plain header table is missing, which avoids an
        /// error on a database that never received a return. Otherwise it returns the boolean that
        /// Connection.Select gives for a query over all of its CDRET values.
        /// </summary>
        public static bool ExisteCabRetorno()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSCBPEDRETORNO"))
            {
                return false;
            }
            
            string strsql = "SELECT CDRET FROM TMVSCBPEDRETORNO";

            return Persistencia.Conexao.Connection.Select(strsql);
        }
        
        /// <summary>
        /// Same check as ExisteCabRetorno, against the FIX header table.
        /// </summary>
        public static bool ExisteCabRetornoFix()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSCBPEDRETORNOFIX"))
            {
                return false;
            }

            string strsql = "SELECT CDRET FROM TMVSCBPEDRETORNOFIX";

            return Persistencia.Conexao.Connection.Select(strsql);
        }
        
        /// <summary>
        /// Same check against the FIX item table, selecting CDPED because the item table has no
        /// CDRET column.
        /// </summary>
        public static bool ExisteItensRetornoFix()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSITPEDRETORNOFIX"))
            {
                return false;
            }

            string strsql = "SELECT CDPED FROM TMVSITPEDRETORNOFIX";

            
            return Persistencia.Conexao.Connection.Select(strsql);
        }
        
        /// <summary>
        /// Checks the plain status table for any row whatever its IDSTS. Validacao uses it as one
        /// of its three emptiness tests.
        /// </summary>
        public static bool ExisteStatusRetorno()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNO"))
            {
                return false;
            }

            string strsql = "SELECT CDRET FROM TMVSSTSRETORNO";

            return Persistencia.Conexao.Connection.Select(strsql);
        }
        
        /// <summary>
        /// Like ExisteStatusRetorno but limited to rows whose IDSTS is '1'.
        /// </summary>
        public static bool ExisteStatusRetornoSucesso()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNO"))
            {
                return false;
            }

            string strsql = "SELECT CDRET FROM TMVSSTSRETORNO WHERE IDSTS = '1'";

            return Persistencia.Conexao.Connection.Select(strsql);
        }
        
        /// <summary>
        /// Looks at the FIX status table but, like ExisteStatusRetornoSucesso, counts only rows
        /// with IDSTS '1'. A FIX table holding only failures gives false.
        /// </summary>
        public static bool ExisteStatusRetornoFix()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNOFIX"))
            {
                return false;
            }

            string strsql = "SELECT CDRET FROM TMVSSTSRETORNOFIX WHERE IDSTS = '1'";

            return Persistencia.Conexao.Connection.Select(strsql);
        }
        

        /// <summary>
        /// Second builder for TMVSSTSRETORNOFIX, indexing CDRET and DTPROC. DTPROC carries the
        /// BETWEEN filter in ListarRetornos.
        /// </summary>
        public static bool CreateTableStsRetornoFix(out string nomeTabela)
        {
            // nomeTabela is set before any work, so it is filled even when the upgrade fails.
            Ldx_EngineTable tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, nomeTabela = "TMVSSTSRETORNOFIX");

            tabela.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 10, 0, false, "", true, false));
            // CDRET is an integer of size 10 here, not the 25-character string used by
            // CriaTabelaStsRetornoFix.
            tabela.AddField(new Ldx_Field("CDRET", Ldx_Enum.DataTypes.Integer, 10, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("DSMSG", Ldx_Enum.DataTypes.String, 300, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("NUHASH", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("QTPED", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLNV", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLAL", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTCLEX", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTPECN", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTMNV", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));
            // DTPROC gets default "0" here, whereas CriaTabelaStsRetornoFix gives it "".
            tabela.AddField(new Ldx_Field("DTPROC", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "0", false, false));
            tabela.AddField(new Ldx_Field("QTPESQ", Ldx_Enum.DataTypes.Integer, 10, 0, false, "0", false, false));

            if (!tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return false;
            }
            else
            {
                tabela.Dispose();

                // Both index statements are run only when ExistIndex reports them missing, so the
                // method can be repeated.
                string inddest = "CREATE INDEX TMVSSTSRETORNOFIXCDRET ON TMVSSTSRETORNOFIX (CDRET)";

                if (!Persistencia.Conexao.Connection.ExistIndex("TMVSSTSRETORNOFIXCDRET"))
                {
                    Persistencia.Conexao.Connection.Execute(inddest);
                }

                // Supports the BETWEEN range on DTPROC in ListarRetornos.
                inddest = "CREATE INDEX TMVSSTSRETORNOFIXDTPROC ON TMVSSTSRETORNOFIX (DTPROC)";

                if (!Persistencia.Conexao.Connection.ExistIndex("TMVSSTSRETORNOFIXDTPROC"))
                {
                    Persistencia.Conexao.Connection.Execute(inddest);
                }

                return true;
            }
        }

        /// <summary>
        /// Reports whether the plain status table's IDSTS is '1'. A missing table or an empty table
        /// both give false.
        /// </summary>
        public static bool IsSucesso()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNO"))
            {
                return false;
            }

            // There is no WHERE or ORDER BY, so with several rows the result depends on whichever
            // row the reader returns first.
            string strsql = "SELECT IDSTS FROM TMVSSTSRETORNO";

            // The "0" default keeps an empty result from reading as success.
            string idSts = "0";
            
            using (var dr = Persistencia.Conexao.Connection.SelectReader(strsql))
            {
                if (!dr.IsEmpty)
                {
                    // Trimming makes a padded value such as " 1 " compare equal to "1".
                    idSts = dr.FieldByName("IDSTS").AsString.Trim();
                }

                dr.Close();
            }

            return idSts == "1";
        }

        /// <summary>
        /// Reads the same first IDSTS as IsSucesso but treats the codes "4" and "5" as success. A
        /// missing table, an empty table or any other code gives false.
        /// </summary>
        public static bool IsSucessoSolicitacaoCarga()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNO"))
            {
                return false;
            }

            string strsql = "SELECT IDSTS   FROM TMVSSTSRETORNO";

            string strstatus = "0";
            
            using (var dr = Persistencia.Conexao.Connection.SelectReader(strsql))
            {
                if (!dr.IsEmpty)
                {
                    strstatus = dr.FieldByName("IDSTS").AsString.Trim();
                }

                dr.Close();
            }

            // Worked case: IDSTS "5 " trims to "5" and returns true, while "1" returns false here
            // even though IsSucesso takes it as success.
            return strstatus == "4" || strstatus == "5";
        }

        /// <summary>
        /// Empties the plain header and item tables when they exist. The plain status table and
        /// every FIX table are left untouched.
        /// </summary>
        public static void RemoverRetornos()
        {
            string strsql = "";

            // Each table is checked separately, so a database with only one of the two tables
            // still has that one emptied.
            if (Persistencia.Conexao.Connection.ExistTable("TMVSCBPEDRETORNO"))
            {
                strsql = " DELETE FROM TMVSCBPEDRETORNO ";
                Persistencia.Conexao.Connection.Execute(strsql);
            }

            if (Persistencia.Conexao.Connection.ExistTable("TMVSITPEDRETORNO"))
            {
                strsql = " DELETE FROM TMVSITPEDRETORNO ";
                Persistencia.Conexao.Connection.Execute(strsql);
            }
        }

        /// <summary>
        /// Lists the FIX items of one order sorted by description, with IDTPPD turned into the
        /// label REVENDA ('0') or CONSUMO (anything else).
        /// </summary>
        public static Ldx_DbDataTable SelecionaItemPedidos(string cod_pedido)
        {
            // CDPED is returned under the alias CDEQP, so readers of this table must use that
            // column name.
            string strsql = "SELECT ITE.CDPED   AS CDEQP, " +
                                    "ITE.CDPROD  AS CDPROD, " +
                                    "ITE.CDPR    AS CDPR  , " +
                                    "(CASE WHEN ITE.IDTPPD = '0' THEN 'REVENDA' ELSE 'CONSUMO' END) AS IDTPPD,  " +
                                    "ITE.QTDVND  AS QTDVND,  " +
                                    "ITE.QTDATE  AS QTDATE,  " +
                                    "ITE.QTFALT  AS QTFALT,  " +
                                    "ITE.DSMSG   AS DSMSG,  " +
                                    "ITE.DSITEM  AS DSITEM,  " +
                                    "ITE.DSINF   AS DSINF " +
                                    "FROM TMVSITPEDRETORNOFIX ITE " +
                                    "WHERE ITE.CDPED = " + "'" + EscaparTexto(cod_pedido) + "'" +
                                    "ORDER BY ITE.DSITEM";

            // The table is named after TMVSITPEDRETORNOFIX and no fill callback is passed, so no
            // column types are adjusted.
            return Persistencia.Conexao.Connection.SelectTable(strsql, "TMVSITPEDRETORNOFIX");
        }

        /// <summary>
        /// Lists FIX order headers for a search screen, newest order date first. Filters come from
        /// the STN_BuscaRetorno fields that are not null, and the result is typed through
        /// AfterFillDataSetPedidosRet.
        /// </summary>
        public static Ldx_DbDataTable SelecionaPedidos(STN_BuscaRetorno busca)
        {
            // The LEFT JOIN keeps orders whose CDRET has no row in TMVSRET; for those, DSRET shows
            // 'Sem Descrição'.
            string strsql = "SELECT PED.CDPED AS CDPED," +
                                    Persistencia.Conexao.Connection.DateTimeUnixToDateTime("PED.DTPED") + " AS DTPED, " +
                                    "PED.VLPED, " +
                                    "PED.CDCL, " +
                                    "PED.DSRAZ AS DSRAZ, " +
                                    "IFNULL(RET.DSRET, 'Sem Descrição') AS DSRET, " +
                                    "PED.DSMSG, " +
                                    "PED.CDMW,  " +
                                    "PED.IDREAT FROM TMVSCBPEDRETORNOFIX PED " +
                                    "LEFT JOIN TMVSRET RET ON(PED.CDRET = RET.CDRET) ";

            // The first filter set opens the WHERE and each later one joins it with AND, so any
            // of Codigo, Descricao and the date range can be set alone or together.
            if (busca.Codigo != null)
            {
                strsql = strsql + " WHERE PED.CDCL = " + "'" + EscaparTexto(busca.Codigo.ToString()) + "'";
            }

            if (busca.Descricao != null)
            {
                // The name filter uses LIKE with % on both sides, so any part of DSRAZ matches.
                strsql = strsql + (busca.Codigo == null ? " WHERE" : " AND") + " PED.DSRAZ LIKE " + "'%" + EscaparTexto(busca.Descricao.ToString()) + "%'";
            }

            // The date range applies only when both ends are set; one end on its own adds no date
            // condition.
            if (busca.DataInicial != null && busca.DataFinal != null)
            {
                // The end date is moved to 23:59:59 of the same day so orders during the final day
                // are included. A final day at midnight would otherwise match only orders from
                // that exact moment.
                strsql = strsql +
                            (busca.Codigo == null && busca.Descricao == null ? " WHERE" : " AND") + " PED.DTPED BETWEEN " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(Convert.ToDateTime(busca.DataInicial)) +
                            " AND " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(Convert.ToDateTime(busca.DataFinal).AddHours(23).AddMinutes(59).AddSeconds(59)) +
                            "";
            }
            
            // Sorting on the stored unix DTPED puts the most recent orders first.
            strsql = strsql + " ORDER BY PED.DTPED DESC ";

            return Persistencia.Conexao.Connection.SelectTable(strsql, "TMVSCBPEDRETORNOFIX", AfterFillDataSetPedidosRet);
        }

        /// <summary>
        /// Gives the state of the return data as a code: 0 when the plain status table, the FIX
        /// item table and the FIX header table all report no rows; 2 when IsSucesso holds; 1
        /// otherwise.
        /// </summary>
        public static int Validacao()
        {
            // Worked case: status table empty but FIX header has rows means not 0; IsSucesso then
            // reads an empty table as false, so the result is 1.
            if (!ExisteStatusRetorno() && !ExisteItensRetornoFix() && !ExisteCabRetornoFix())
            {
                return 0;
            }
            else if (IsSucesso()) {
                return 2;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Lists FIX status rows whose DTPROC falls between the start day and the end of the final
        /// day. Each row is labelled SUCESSO for IDSTS '1' and FALHA for anything else.
        /// </summary>
        public static Ldx_DbDataTable ListarRetornos(DateTime datainicial, DateTime datafinal)
        {
            // DTPROC is converted back from unix for display, and AfterFillDataSetRetorno then
            // declares it as a DateTime column.
            string strsql = " SELECT  CDRET, " +
                                    "  IDSTS, " +
                                    "  DSMSG, " +
                                    "  NUHASH, " +
                                    " QTPED, " +
                                    "  QTPESQ, " +
                                    " QTCLNV, " +
                                    " QTCLAL, " +
                                    " QTCLEX, " +
                                    " QTPECN, " +
                                    " QTMNV, " +
                                    "  (CASE WHEN IDSTS = '1' THEN 'SUCESSO' ELSE 'FALHA' END) AS STATUS, " +
                                    Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTPROC") + " AS DTPROC " +
                                    " FROM TMVSSTSRETORNOFIX " +
                                    " WHERE DTPROC BETWEEN " +
                                    Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(datainicial) +
                                    " AND " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(datafinal.AddHours(23).AddMinutes(59).AddSeconds(59)) +
                                    " ORDER BY CAST(CDINC AS INTEGER) DESC ";
            

            return Persistencia.Conexao.Connection.SelectTable(strsql, "TMVSSTSRETORNOFIX", AfterFillDataSetRetorno);
        }

        /// <summary>
        /// Returns the trimmed IDSTS of the first row the reader gives from the plain status table,
        /// or "" when the table is empty.
        /// </summary>
        public static string IdentificaRetorno()
        {
            // Here the empty default is "", unlike the "0" used by IsSucesso.
            string idSts = "";

            string strsql = " SELECT IDSTS  FROM TMVSSTSRETORNO ";

            using (var dr = Persistencia.Conexao.Connection.SelectReader(strsql))
            {
                if (!dr.IsEmpty)
                {
                    idSts = dr.FieldByName("IDSTS").AsString.Trim();
                }

                dr.Close();
            }

            return idSts;
        }

        /// <summary>
        /// Fill callback for ListarRetornos that declares DTPROC as a DateTime column.
        /// </summary>
        static void AfterFillDataSetRetorno(Ldx_DbDataTable _DT)
        {
            _DT.AddCollumn("DTPROC", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Lists every FIX order header with client, payment condition and payment form
        /// descriptions, ordered by order code.
        /// </summary>
        public static Ldx_DbDataTable SelecionaPedidos()
        {
            // IDIMP and IDRET are turned from codes 1, 2 and 3 into fixed messages; any other
            // value, null included, becomes 'SEM DESCRICAO'.
            string strsql = " SELECT " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("PED.DTPED") + " AS DTPED, " +
                                " PED.CDPED, " +
                                "PED.VLPED, " +
                                "DSMSG, " +
                                " IFNULL(CL.DSRAZ, PED.CDCL) AS DSRAZ, " +
                                " IFNULL(COND.DSCNPG, PED.CDCNPG) AS DSCNPG, " +
                                " IFNULL(FRM.DSFRM, PED.CDFRM) AS DSFRM, " +
                                " (CASE WHEN PED.IDIMP = 1 THEN 'PEDIDO PODE SER PROCESSADO MAS AINDA NÃO FOI IMPORTADO PELO SISTEMA WINTHOR'" +
                                "        WHEN PED.IDIMP = 2 THEN 'PEDIDO FOI PROCESSADO PELO SISTEMA WINTHOR'" +
                                "        WHEN PED.IDIMP = 3 THEN 'PEDIDO LIBERADO PARA LEITURA NOVAMENTE (REJEITADO ANTERIORMENTE)'" +
                                "        ELSE 'SEM DESCRICAO' " +
                                " END) AS IDIMP, " +
                                " (CASE WHEN PED.IDRET = 1 THEN 'PEDIDO AINDA NAO IMPORTADO PELO WINTHOR'" +
                                "        WHEN PED.IDRET = 2 THEN 'PEDIDO JA IMPORTADO COM SUCESSO PELO WINTHOR'" +
                                "        WHEN PED.IDRET = 3 THEN 'PEDIDO JA PROCESSADO, MAS AINDA NAO FOI GRAVADO POIS FOI REJEITADO'" +
                                "        ELSE 'SEM DESCRICAO' " +
                                " END) AS IDRET, " +
                                " PED.IDREAT " +
                                " FROM TMVSCBPEDRETORNOFIX PED" +
                                " INNER JOIN TMVOCLI CL " +
                                " ON(PED.CDCL = CL.CDCL) " +
                                " LEFT JOIN TMVOCNDPGTO COND " +
                                " ON(PED.CDCNPG = COND.CDCNPG) " +
                                " LEFT JOIN TMVOFORMASPGTO FRM " +
                                " ON(PED.CDFRM = FRM.CDFRM) " +
                                " ORDER BY PED.CDPED ";

            // AjustaDataType types DTPED as DateTime after the fill.
            return Persistencia.Conexao.Connection.SelectTable(strsql, "TMVSCBPEDRETORNOFIX", AjustaDataType);
        }

        /// <summary>
        /// Public fill callback shared by both parameterless and enum SelecionaPedidos overloads to
        /// type DTPED as a DateTime column.
        /// </summary>
        public static void AjustaDataType(Ldx_DbDataTable _dt)
        {
            _dt.AddCollumn("DTPED", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Enum-driven version of the order search. CODIGO matches CDCL exactly, RAZAO matches
        /// DSRAZ anywhere in the text, and any other value applies no text filter. The date range
        /// is used only when filtrardata is true.
        /// </summary>
        public static Ldx_DbDataTable SelecionaPedidos(ENN_TipoFiltroRetorno busca, string texto, DateTime datainicial, DateTime datafinal, bool filtrardata)
        {

            // Selects the same columns as the STN_BuscaRetorno overload, with the same LEFT JOIN
            // to TMVSRET.
            string strsql = " SELECT  PED.CDPED AS CDPED, " +
                                     Persistencia.Conexao.Connection.DateTimeUnixToDateTime("PED.DTPED") + " AS DTPED, " +
                               " PED.VLPED, " +
                               " PED.DSRAZ AS DSRAZ, " +
                               " IFNULL(RET.DSRET, 'Sem Descrição') AS DSRET, " +
                               " PED.DSMSG, " +
                               " PED.CDCL AS CDCL, " +
                               " PED.CDMW, " +
                               " PED.IDREAT " +
                               " FROM TMVSCBPEDRETORNOFIX PED " +
                               " LEFT JOIN TMVSRET RET " +
                               " ON(PED.CDRET = RET.CDRET) ";

            // As in the overload above, the date condition joins the WHERE that CODIGO or RAZAO
            // opened with AND, and opens it itself when neither did.
            if (busca == ENN_TipoFiltroRetorno.CODIGO)
            {
                // texto is escaped but not trimmed, so surrounding spaces must also match the
                // stored CDCL.
                strsql = strsql + " WHERE PED.CDCL = '" + EscaparTexto(texto) + "' ";
            }
            else if (busca == ENN_TipoFiltroRetorno.RAZAO)
            {
                strsql = strsql + " WHERE PED.DSRAZ LIKE '%" + EscaparTexto(texto) + "%' ";
            }

            if (filtrardata)
            {
                // The string before "AND" carries a leading space, so the unix value and the
                // keyword stay apart in the SQL text.
                strsql = strsql + (busca == ENN_TipoFiltroRetorno.CODIGO || busca == ENN_TipoFiltroRetorno.RAZAO ? " AND" : " WHERE") + " PED.DTPED BETWEEN " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(datainicial) +
                " AND " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(datafinal.AddHours(23).AddMinutes(59).AddSeconds(59));
            }
            
            // Sorting on the stored unix date puts the newest orders first.
            strsql = strsql + " ORDER BY PED.DTPED DESC ";

            return Persistencia.Conexao.Connection.SelectTable(strsql, "TMVSCBPEDRETORNOFIX", AjustaDataType);
        }

        #region ..:: tratamento para recuperação de carga ::..

        /// <summary>
        /// Copies the plain status rows into the FIX status history under a new CDINC. It returns
        /// true when a row was written and false when the FIX table is missing, the plain status
        /// table has no rows, or both inserts write nothing.
        /// </summary>
        public static bool AtualizarTabelaStatusRetorno()
        {
            MDN_GlobalVars.EscreveLogGeral("MDN_Retorno.AtualizarTabelaStatusRetorno()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            if (!Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNOFIX"))
            {
                MDN_GlobalVars.EscreveLogGeral("Atualização das tabelas de retorno cancelada pois a tabela \"TMVSSTSRETORNOFIX\" não existe", Ldx_Log.EN_NiveisLog.ERRO);
                
                return false;
            }

            // Guarding on the plain status table avoids taking a generator value when there is
            // nothing to copy.
            string strsql = " SELECT NUHASH FROM TMVSSTSRETORNO ";

            if (!Persistencia.Conexao.Connection.Select(strsql))
            {
                MDN_GlobalVars.EscreveLogGeral("Atualização das tabelas de retorno cancelada pois não existem dados na tabela \"TMVSSTSRETORNO\"", Ldx_Log.EN_NiveisLog.ERRO);

                return false;
            }


            // One value is taken per call, so every row copied by this call gets the same CDINC.
            string genNextVal = new MDN_Generator("TMVSSTSRETORNOFIX").NextVal().ToString();

            MDN_GlobalVars.EscreveLogGeral("Incremental obtido para a tabela \"TMVSSTSRETORNOFIX\": " + genNextVal, Ldx_Log.EN_NiveisLog.ERRO);

            // First try: copy only status rows whose NUHASH is not yet in the FIX table. If any
            // FIX NUHASH is NULL, NOT IN matches nothing under SQL null rules, and control falls
            // through to the second insert.
            strsql = " INSERT INTO TMVSSTSRETORNOFIX " +
                                " ( " +
                                " CDINC, " +
                                " CDRET, " +
                                " IDSTS, " +
                                " DSMSG, " +
                                " NUHASH, " +
                                " QTPED, " +
                                " QTCLNV, " +
                                " QTCLAL, " +
                                " QTCLEX, " +
                                " QTPECN, " +
                                " QTMNV, " +
                                " DTPROC, " +
                                " QTPESQ " +
                                " ) " +
                        " SELECT " +
                                " '" + genNextVal + "', " +
                                " CDRET, " +
                                " IDSTS, " +
                                " DSMSG, " +
                                " NUHASH, " +
                                " QTPED, " +
                                " QTCLNV, " +
                                " QTCLAL, " +
                                " QTCLEX, " +
                                " QTPECN, " +
                                " QTMNV, " +
                                " DTPROC, " +
                                " QTPESQ " +
                        " FROM TMVSSTSRETORNO " +
                        " WHERE NUHASH NOT IN ( " +
                                    "SELECT NUHASH FROM TMVSSTSRETORNOFIX " +
                                    ") ";

            MDN_GlobalVars.EscreveLogGeral("Executa o comando: " + strsql, Ldx_Log.EN_NiveisLog.ERRO);

            int rowsAffects = Persistencia.Conexao.Connection.Execute(strsql);

            // Any copied row ends the method here with true, and the second insert is skipped.
            if (rowsAffects > 0)
            {
                MDN_GlobalVars.EscreveLogGeral("O comando foi executado com sucesso e mais de uma linha foi afetada.", Ldx_Log.EN_NiveisLog.ERRO);
                return true;
            }

            MDN_GlobalVars.EscreveLogGeral("O comando foi executado, porém não afetou nenhum registro. Isso indica que o hash já exista na tabela \"TMVSSTSRETORNOFIX\"", Ldx_Log.EN_NiveisLog.ERRO);

            // Second try: copy every plain status row again with all counters set to 0, keeping
            // CDRET, IDSTS, DSMSG, NUHASH and DTPROC. A repeated hash therefore still leaves a
            // history entry, but one without counts.
            strsql = " INSERT INTO TMVSSTSRETORNOFIX " +
                                " ( " +
                                " CDINC, " +
                                " CDRET, " +
                                " IDSTS, " +
                                " DSMSG, " +
                                " NUHASH, " +
                                " QTPED, " +
                                " QTCLNV, " +
                                " QTCLAL, " +
                                " QTCLEX, " +
                                " QTPECN, " +
                                " QTMNV, " +
                                " DTPROC, " +
                                " QTPESQ " +
                                " ) " +
                        " SELECT " +
                                " '" + genNextVal + "', " +
                                " CDRET, " +
                                " IDSTS, " +
                                " DSMSG, " +
                                " NUHASH, " +
                                " 0 AS QTPED, " +
                                " 0 AS QTCLNV, " +
                                " 0 AS QTCLAL, " +
                                " 0 AS QTCLEX, " +
                                " 0 AS QTPECN, " +
                                " 0 AS QTMNV, " +
                                " DTPROC, " +
                                " 0 AS QTPESQ " +
                        " FROM TMVSSTSRETORNO ";

            MDN_GlobalVars.EscreveLogGeral("Executa o seguinte comando: " + strsql, Ldx_Log.EN_NiveisLog.ERRO);

            rowsAffects = Persistencia.Conexao.Connection.Execute(strsql);

            MDN_GlobalVars.EscreveLogGeral("Quantidade de registros afetados: " + rowsAffects, Ldx_Log.EN_NiveisLog.ERRO);

            // False here means even the unconditional copy wrote nothing.
            return rowsAffects > 0;

        }

        /// <summary>
        /// Replaces TMVSVERSOES with the contents of TMVSVERSOESTMP, but only when the temporary
        /// table contains the current team's version. It returns false when either table is missing
        /// or the temporary table is empty, and true otherwise, whether or not the replacement ran.
        /// </summary>
        public static bool AtualizarTabelaVersoes()
        {
            MDN_GlobalVars.EscreveLogGeral("MDN_Retorno.AtualizarTabelaVersoes()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            if (!Persistencia.Conexao.Connection.ExistTable("TMVSVERSOES"))
            {
                MDN_GlobalVars.EscreveLogGeral("Atualização da tabela de versões cancelada pois a tabela \"TMVSVERSOES\" não existe", Ldx_Log.EN_NiveisLog.ERRO);
  
                return false;
            }

            if (!Persistencia.Conexao.Connection.ExistTable("TMVSVERSOESTMP"))
            {
                MDN_GlobalVars.EscreveLogGeral("Atualização da tabela de versões cancelada pois a tabela tempóraria \"TMVSVERSOESTMP\" não existe", Ldx_Log.EN_NiveisLog.ERRO);

                return false;
            }

            // Emptiness of the temporary table is checked first, so the version lookup below runs
            // only on a filled table.
            string strSql = " SELECT DSVSSM FROM TMVSVERSOESTMP ";

            if (!Persistencia.Conexao.Connection.Select(strSql))
            {
                MDN_GlobalVars.EscreveLogGeral("Atualização das tabelas de versões cancelada pois não existem dados na tabela tempóraria \"TMVSVERSOESTMP\"", Ldx_Log.EN_NiveisLog.ERRO);
               
                return false;
            }

            // The team version comes from MDN_GlobalVars.Usuario.Equipe.Versao and is escaped, so
            // a quote inside it cannot end the literal.
            strSql = " SELECT DSVSSM " +
                         "   FROM TMVSVERSOESTMP " +
                         "  WHERE DSVSSM = '" + EscaparTexto(MDN_GlobalVars.Usuario.Equipe.Versao) + "'";

            using (var dr = Persistencia.Conexao.Connection.SelectReader(strSql))
            {
                MDN_GlobalVars.EscreveLogGeral("Executa o select para verificar se existem versões correspondentes à versão da equipe: " + strSql, Ldx_Log.EN_NiveisLog.ERRO);

                // The delete runs before the insert so TMVSVERSOES ends up holding exactly the
                // temporary rows, with no leftovers. Both statements run while the reader is still
                // open.
                if (!dr.IsEmpty)
                {
                    // apagando as versões
                    strSql = "DELETE FROM TMVSVERSOES";

                    MDN_GlobalVars.EscreveLogGeral("Executa o comando para apagar as versões: " + strSql, Ldx_Log.EN_NiveisLog.ERRO);

                    Persistencia.Conexao.Connection.Execute(strSql);

                    MDN_GlobalVars.EscreveLogGeral("Comando para apagar as versões executado com sucesso.", Ldx_Log.EN_NiveisLog.ERRO);

                    // inserindo as novas versões
                    strSql = " INSERT INTO TMVSVERSOES " +
	                                " ( " +
		                                "    DSTPVD, " +
		                                "    DSVSSM, " +
		                                "    DSCDSG " +
	                                " ) " +
	                                " SELECT DSTPVD, " +
		                                        "        DSVSSM, " +
		                                        "        DSCDSG " +
	                                    "    FROM TMVSVERSOESTMP ";

                    MDN_GlobalVars.EscreveLogGeral("Executa o comando para inserir as novas versões: " + strSql, Ldx_Log.EN_NiveisLog.ERRO);

                    Persistencia.Conexao.Connection.Execute(strSql);

                    MDN_GlobalVars.EscreveLogGeral("Comando para inserir as novas versões executado com sucesso.", Ldx_Log.EN_NiveisLog.ERRO);
                }

                dr.Close();
            }

            // A version mismatch also reaches here, so true means only that the preconditions
            // held.
            return true;
        }

        /// <summary>
        /// Changes every IDSTS '3' row in the plain status table to '1'. It returns true only when
        /// at least one row changed, and false when the table is missing or has no '3' rows.
        /// </summary>
        public static bool AtualizarTabelaRetornoAposRetornoErro3()
        {
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNO"))
            {
                return false;
            }

            string strSql = " UPDATE TMVSSTSRETORNO SET IDSTS = '1' WHERE IDSTS = '3' ";
            
            return (Persistencia.Conexao.Connection.Execute(strSql) > 0);
            
        }

        /// <summary>
        /// Moves the plain return header and item rows into the FIX tables. It first removes FIX
        /// orders that the plain header repeats, matched by CDMW or CDPED. Then it marks every FIX
        /// header as not from this load and inserts the plain headers flagged '1', followed by the
        /// plain items.
        /// </summary>
        public static bool AtualizarTabelasRetorno()
        {
            MDN_GlobalVars.EscreveLogGeral("MDN_Retorno.AtualizarTabelasRetorno()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // Both plain tables must exist; no FIX table is changed when either is missing.
            if (!Persistencia.Conexao.Connection.ExistTable("TMVSCBPEDRETORNO"))
            {
                MDN_GlobalVars.EscreveLogGeral("Atualização de retorno abortada pois a tabela \"TMVSCBPEDRETORNO\" não existe", Ldx_Log.EN_NiveisLog.ERRO);

                return false;
            }

            if (!Persistencia.Conexao.Connection.ExistTable("TMVSITPEDRETORNO"))
            {
                MDN_GlobalVars.EscreveLogGeral("Atualização de retorno abortada pois a tabela \"TMVSITPEDRETORNO\" não existe", Ldx_Log.EN_NiveisLog.ERRO);

                return false;                
            }

            // removendo itens de retorno que possuem o pedido já presente na tabela de cabeçalho dos pedidos de retorno

            string strsql = " DELETE FROM TMVSITPEDRETORNOFIX " +
                                " WHERE CDPED IN (SELECT CDPED " +
                                                  "  FROM TMVSCBPEDRETORNOFIX " +
                                                 " WHERE (CDMW " +
                                                 " IN(SELECT CDMW FROM TMVSCBPEDRETORNO) " +
                                                  " OR  CDPED " +
                                                  " IN(SELECT CDPED FROM TMVSCBPEDRETORNO)) )";

            MDN_GlobalVars.EscreveLogGeral("Executa o comando: " + strsql , Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // Items go first because this delete finds its orders through the FIX header rows.
            // Deleting the headers first would leave those items with nothing to match.
            int rowsaffects = Persistencia.Conexao.Connection.Execute(strsql);

            MDN_GlobalVars.EscreveLogGeral("Comando executado com sucesso. Quantidade de linhas afetadas: " + rowsaffects.ToString(), Ldx_Log.EN_NiveisLog.ERRO);

            // removendo os cabeçalhos de pedidos de retorno caso eles já estejam presentes na tabela de cabeçalho de retorno

            if (rowsaffects >= 0)
            {
                // Runs only when the item delete reported zero or more rows. It removes FIX
                // headers repeated by the plain header through CDMW or CDPED, so the insert below
                // cannot duplicate them.
                strsql = " DELETE FROM TMVSCBPEDRETORNOFIX " +
                                    " WHERE (CDMW " +
                                    " IN(SELECT CDMW FROM TMVSCBPEDRETORNO) " +
                                    "  OR  CDPED " +
                                    "  IN(SELECT CDPED FROM TMVSCBPEDRETORNO))";

                MDN_GlobalVars.EscreveLogGeral("Executa o comando: " + strsql, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                rowsaffects = Persistencia.Conexao.Connection.Execute(strsql);

                MDN_GlobalVars.EscreveLogGeral("Quantidade de linhas afetadas: " + rowsaffects.ToString(), Ldx_Log.EN_NiveisLog.ERRO);

            }

            // zerando a flag dos pedidos que ainda não foram enviados para o mobile
            strsql = "UPDATE TMVSCBPEDRETORNOFIX " +
                            "SET     IDREAT = '0' ";

            MDN_GlobalVars.EscreveLogGeral("Executa o comando: " + strsql, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // Resets IDREAT to '0' on all remaining FIX headers, so that after the insert below
            // '1' marks only the headers from this load.
            rowsaffects = Persistencia.Conexao.Connection.Execute(strsql);

            MDN_GlobalVars.EscreveLogGeral("Quantidade de linhas afetadas: " + rowsaffects.ToString(), Ldx_Log.EN_NiveisLog.ERRO);

            // inserindo os pedidos de retorno que ainda não estejam presentes na tabela de cabeçalho de retorno

            strsql = " INSERT INTO TMVSCBPEDRETORNOFIX " +
                                    " ( CDPED, " +
                                    " CDCL, " +
                                    " DSRAZ, " +
                                    " CDMW, " +
                                    " CDRET, " +
                                    " DTPED, " +
                                    " VLPED, " +
                                    " DTPROC, " +
                                    " DSMSG, " +
                                    " IDREAT, " +
                                    " NUNOTA " +
                                " ) " +
                                " SELECT    " +
                                    " CDPED, " +
                                    " CDCL, " +
                                    " DSRAZ, " +
                                    " CDMW, " +
                                    " CDRET, " +
                                    " DTPED, " +
                                    " VLPED, " +
                                    " DTPROC, " +
                                    " DSMSG, " +
                                    " '1', " +
                                    " NUNOTA " +
                                " FROM TMVSCBPEDRETORNO ";

            MDN_GlobalVars.EscreveLogGeral("Executa o comando: " + strsql, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // The insert writes '1' into IDREAT for every copied header and copies every plain
            // header row, with no filter.
            rowsaffects = Persistencia.Conexao.Connection.Execute(strsql);

            MDN_GlobalVars.EscreveLogGeral("Quantidade de linhas afetadas: " + rowsaffects.ToString(), Ldx_Log.EN_NiveisLog.ERRO);

            // Items are copied only when headers were inserted. With no new headers, the plain
            // items are not touched and the method returns false.
            if (rowsaffects > 0)
            {
                // inserindo os itens de retorno
                strsql = " INSERT INTO TMVSITPEDRETORNOFIX " +
                                        " ( CDPED, " +
                                        " CDPROD, " +
                                        " CDPR, " +
                                        " DSITEM, " +
                                        " QTDVND, " +
                                        " QTDATE, " +
                                        " QTFALT, " +
                                        " DSMSG, " +
                                        " DSINF, " +
                                        " IDTPPD " +
                                    " ) " +
                                    " SELECT    " +
                                        " CDPED, " +
                                        " CDPROD, " +
                                        " CDPR, " +
                                        " DSITEM, " +
                                        " QTDVND, " +
                                        " QTDATE, " +
                                        " QTFALT, " +
                                        " DSMSG, " +
                                        " DSINF, " +
                                        " IDTPPD " +
                                    " FROM TMVSITPEDRETORNO ";

                MDN_GlobalVars.EscreveLogGeral("Executa o comando: " + strsql, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                rowsaffects = Persistencia.Conexao.Connection.Execute(strsql);

                MDN_GlobalVars.EscreveLogGeral("Quantidade de linhas afetadas: " + rowsaffects.ToString(), Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                // True needs both inserts to write rows; headers copied with no items still give
                // false.
                return rowsaffects > 0;
            }

            // Reached only when no header row was inserted.
            MDN_GlobalVars.EscreveLogGeral("Não foi possível atualizar nenhuma das tabelas de retorno", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            return false;

        }

        /// <summary>
        /// Reports whether the plain item table exists and any of its items has QTFALT greater than
        /// 0.
        /// </summary>
        public static bool ExistemProdutosSemEstoque()
        {
            if (Persistencia.Conexao.Connection.ExistTable("TMVSITPEDRETORNO"))
            {
                string strsql = " SELECT CDPED " +
                                    " FROM TMVSITPEDRETORNO " +
                                    " WHERE QTFALT > 0 ";

                return Persistencia.Conexao.Connection.Select(strsql);
            }

            return false;
        }

        /// <summary>
        /// Returns DSMSG of the first row the reader gives from the plain status table, untrimmed,
        /// or "" when the table is missing or empty.
        /// </summary>
        public static string ObterMensagemRetorno()
        {
            string msg = "";

            if (Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNO"))
            {
                string strsql = " SELECT DSMSG FROM TMVSSTSRETORNO ";

                using (var dr = Persistencia.Conexao.Connection.SelectReader(strsql))
                {
                    if (!dr.IsEmpty)
                    {
                        msg = dr.FieldByName("DSMSG").AsString;
                    }

                    dr.Close();
                }
            }

            return msg;
        }

        /// <summary>
        /// Returns DSMSG of the FIX status row with the given IDSTS and the highest CDINC, or ""
        /// when no such row or no table exists.
        /// </summary>
        public static string ObterUltimaMensagemRetornoFixa(string idSts)
        {
            string msg = "";

            if (Persistencia.Conexao.Connection.ExistTable("TMVSSTSRETORNOFIX"))
            {
                // LIMIT 1 after ORDER BY CDINC DESC keeps only the latest entry for that status.
                string strsql = "   SELECT DSMSG " +
                                "     FROM TMVSSTSRETORNOFIX " +
                                "    WHERE IDSTS = '" + EscaparTexto(idSts) + "'" +
                                " ORDER BY CDINC DESC " +
                                "   LIMIT 1";

                using (var dr = Persistencia.Conexao.Connection.SelectReader(strsql))
                {
                    if (!dr.IsEmpty)
                    {
                        msg = dr.FieldByName("DSMSG").AsString;
                    }

                    dr.Close();
                }
            }

            return msg;
        }

        /// <summary>
        /// Removes FIX orders whose CDMW appears in the plain header table. Unlike
        /// AtualizarTabelasRetorno it does not also match on CDPED.
        /// </summary>
        public static void ExcluirRetornosRepetidos()
        {
            string strsql = " DELETE FROM TMVSITPEDRETORNOFIX " +
                        " WHERE CDPED IN ( SELECT CDPED FROM TMVSCBPEDRETORNOFIX " +
                        " WHERE CDMW IN ( SELECT CDMW FROM TMVSCBPEDRETORNO ) ) ";

            // The header delete runs only when the item delete removed rows, so a matching FIX
            // header that has no FIX items is left in place.
            if (Persistencia.Conexao.Connection.Execute(strsql) > 0)
            {
                strsql = " DELETE FROM TMVSCBPEDRETORNOFIX " +
                            " WHERE CDMW IN ( SELECT CDMW FROM TMVSCBPEDRETORNO ) ";

                Persistencia.Conexao.Connection.Execute(strsql);
            }

        }

        /// <summary>
        /// Counts the items of the given order that have QTFALT above 0, and needs the order's FIX
        /// header to exist, because items are joined to it by CDPED.
        /// </summary>
        public static bool PedidoPossuiItemEmFalta(string codPed)
        {
            string strsql = " SELECT COUNT(1) AS NROITEMEMFALTA " +
               " FROM TMVSCBPEDRETORNOFIX CB, TMVSITPEDRETORNOFIX IT " +
               " WHERE CB.CDPED = '" + EscaparTexto(codPed) + "' " +
               " AND CB.CDPED=IT.CDPED AND IT.QTFALT > 0 ";

            bool itemEmFalta;

            using (var dr = Persistencia.Conexao.Connection.SelectReader(strsql))
            {
                // COUNT always yields one row, so the field is read without an IsEmpty check; 0
                // gives false and 3 gives true.
                itemEmFalta = dr.FieldByName("NROITEMEMFALTA").AsInteger > 0;

                dr.Close();
            } 

            return itemEmFalta;
        }

        /// <summary>
        /// Attaches the FIX status, header and item tables, in that order, to the descarga export.
        /// It stops at the first failure and returns false, without undoing attachments already
        /// made.
        /// </summary>
        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // "" and "LDXED" are passed through unchanged to Export_Attach_Table for each table.
            if (!descarga.Export_Attach_Table("TMVSSTSRETORNOFIX", "", "LDXED"))
            {
                return false;
            }

            if (!descarga.Export_Attach_Table("TMVSCBPEDRETORNOFIX", "", "LDXED"))
            {
                return false;
            }
            
            if (!descarga.Export_Attach_Table("TMVSITPEDRETORNOFIX", "", "LDXED"))
            {
                return false;
            }

            // True means all three tables were attached.
            return true;
        }

        #endregion
    }
}
