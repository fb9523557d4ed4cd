/*
 * Represents one price-table row of TMVOTABPRECO and decides which price tables an order may use.
 * On the instance side, private string fields are mapped to columns through MappingTable, and the
 * two string setters mark their mapping entry with IncField. The static methods build SQL text,
 * escape each value with EscapaTexto, and run it on Conexao.Connection. SelecionaTabelas filters
 * tables by seller and client activity branch, while SelecionaTabelasPorRestricao,
 * ExisteCadastroTabelaPagamento and TabelaDisponivel apply the TMVOTABREST restriction rules. When
 * the profile selects tables per item, the listing queries also require a positive price for the
 * item's product in TMVOLIVRO.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_CadTabelaPrecos : ModelBase
    {
        #region Propriedades
        public String Codigo
        {
            set
            {
                // Assigning the code also sets IncField on its MappingTable entry. The lookup
                // matches the attribute name string "_codigo" registered in the constructor, so
                // renaming the field means changing both strings.
                _codigo = value; MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
            get { return _codigo; }
        }
        public String Descricao
        {
            set
            {
                // Same pattern as Codigo, keyed by the "_descricao" attribute name.
                _descricao = value; MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
            get { return _descricao; }
        }
        public bool IdfPromocional
        {
            // Read-only: true only when the stored flag is exactly "1". The value "0", an empty
            // string or any other value reads as false.
            get { return _idfPromocional == "1"; }
        }
        public bool IdfConsideraAgrupMin
        {
            // Reads true by default because the field starts as "1", until a value mapped from
            // IDAGRM replaces it.
            get { return _idfConsideraAgrupMin == "1"; }
        }
        #endregion

        #region Atributos
        /// <summary>
        /// Column values are held as strings. Flag fields use "1"/"0", and the public bool
        /// properties convert them on read.
        /// </summary>
        private String _codigo = "0";
        private String _descricao = "";
        private String _idfPromocional = "0";
        private String _idfConsideraAgrupMin = "1";
        #endregion

        #region Construtores
        public MD_CadTabelaPrecos()
            : base(Conexao.Connection)
        {
            // Each column is registered against the name of the private field it fills. The
            // setters later look entries up by these same attribute names.
            MappingTable = new MappingTable("TMVOTABPRECO");
            MappingTable.AddField("CDTAB", "_codigo", true, true);
            MappingTable.AddField("DSTAB", "_descricao", false, false);
            MappingTable.AddField("IDPROM", "_idfPromocional", false, false);
            MappingTable.AddField("IDAGRM", "_idfConsideraAgrupMin", false, true);
        }

        public MD_CadTabelaPrecos(String codigo)
            :this()
        {
            // The chained parameterless constructor has already built MappingTable, which the
            // Codigo setter searches. Load runs only after the code is assigned.
            Codigo = codigo;
            Load();
        }

        
        #endregion

        #region Metodos

        /// <summary>
        /// Doubles every single quote so a value can sit inside a quoted SQL literal; for example,
        /// AB'C becomes AB''C. Null is returned as null, and string concatenation then inserts
        /// nothing in its place.
        /// </summary>
        private static string EscapaTexto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Lists code, description and promotional flag for the price tables linked to the seller
        /// in TMVOTABEQP. It keeps the tables that have no row in TMVOTABRMATIV, plus those listed
        /// for the client's activity branch, sorted case-insensitively by description.
        /// </summary>
        public static Ldx_DbDataTable SelecionaTabelas(string codVendedor, string codCli, MD_PedidoItemMD1 _itemControle)
        {
            // The item filter applies only when the profile selects price tables per item.
            // Otherwise the item is discarded, and the TMVOLIVRO join below is left out of the
            // query.
            if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM)
            {
                _itemControle = null;
            }

            // The client is loaded only to read its activity branch code for the TMVOTABRMATIV
            // test.
            MD_Cliente cli = new MD_Cliente(codCli);
            // With an item, TMVOLIVRO must hold a row for that product and derivation in which a
            // particular price column is above zero. BuscaDesColunaPrecos supplies the name of
            // that column from the price column code of the item's payment condition.
            string sql = " SELECT TAB.CDTAB AS CDTAB, " +
                                 " TAB.DSTAB AS DSTAB, " +
                                 " TAB.IDPROM AS IDPROM " +
                         "   FROM TMVOTABPRECO TAB " +
                         "      INNER JOIN TMVOTABEQP EQP " +
                         "         ON (EQP.CDTAB = TAB.CDTAB AND " +
                         "             EQP.CDEQP = '" + EscapaTexto(codVendedor) + "') AND " +
                                    " (EQP.CDTAB NOT IN (SELECT CDTAB FROM TMVOTABRMATIV) OR " +
                                     "EQP.CDTAB IN (SELECT CDTAB FROM TMVOTABRMATIV WHERE CDATIV = '" + EscapaTexto(cli.RamoAtividade.Codigo) + "') )" +
                         (_itemControle == null ? " " :
                        "       INNER JOIN TMVOLIVRO LIV " +
                        "          ON (TAB.CDTAB = LIV.CDTAB AND " +
                        "              LIV.CDPROD = '" + EscapaTexto(_itemControle.Produto.Codigo) + "' AND " +
                        "              LIV.CDDRV = '" + EscapaTexto(_itemControle.Produto.CodDerivacao) + "' AND " +
                        "              LIV." + MD_PedidoItemMD1.BuscaDesColunaPrecos(_itemControle.CondicaoPagamento.CodColunaPreco) + " > 0 ) ") +
                        " ORDER BY UPPER(TAB.DSTAB) ";

            return Conexao.Connection.SelectTable(sql);
        }

        //Traz somente as tabelas disponíveis de acordo com as restrições e seleção por item
        public static Ldx_DbDataTable SelecionaTabelasPorRestricao(MD_Pedido pedido, string codVendedor, string codCondPgto,
                                                      string codFrmPgto, string codFilial, MD_PedidoItemMD1 _itemControle)
        {
            // Returns the tables an order may use under restriction rules. A table with no
            // TMVOTABREST row is offered subject only to the item filter. A restricted table is
            // offered only when its rows matching the order context are at least as many as the
            // restriction types it defines. The context is client, seller, payment condition,
            // payment form, branch, client group, activity branch and Praca. As in
            // SelecionaTabelas, the item is dropped unless the profile selects tables per item.
            if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM)
            {
                _itemControle = null;
            }

            // tabelasComRestricao collects, as a quoted list for the IN clause below, the codes of
            // tables with at least one restriction row matching the order context.
            string sql, tabelasComRestricao = string.Empty;
            //Verifica quais tabelas tem restricoes
            sql = "   SELECT TAB.CDTAB  AS CDTAB, " +
                  "          COUNT (RES.IDREST) AS NRO_RESTRICOES " +
                  "    FROM TMVOTABPRECO TAB INNER JOIN " +
                  "          TMVOTABREST  RES ON (RES.CDTAB = TAB.CDTAB) " +
                  "    WHERE ( " +
                  "             (RES.IDREST = '0' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.Codigo) + "') " +
                  "          OR (RES.IDREST = '1' AND RES.CDREST = '" + EscapaTexto(codVendedor) + "') " +
                  "          OR (RES.IDREST = '2' AND RES.CDREST = '" + EscapaTexto(codCondPgto) + "') " +
                  "          OR (RES.IDREST = '3' AND RES.CDREST = '" + EscapaTexto(codFrmPgto) + "') " +
                  "          OR (RES.IDREST = '4' AND RES.CDREST = '" + EscapaTexto(codFilial) + "') " +
                  "          OR (RES.IDREST = '5' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.CodGrupo) + "') " +
                  "          OR (RES.IDREST = '6' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.RamoAtividade.Codigo) + "') " +
                  "          OR (RES.IDREST = '7' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.Praca.Codigo) + "') " +
                  "          ) " +
                  "    GROUP BY TAB.CDTAB ";
            Ldx_DbDataTable dtbResTemp = Conexao.Connection.SelectTable(sql);

            if (dtbResTemp.RecordCount > 0)
            {
                dtbResTemp.First();
                do
                {
                    tabelasComRestricao += " '" + EscapaTexto(dtbResTemp.FieldByName("CDTAB").AsString) + "' , ";
                } while (dtbResTemp.Next());

                // Each code was appended as " 'X' , ", so trimming the last two characters removes
                // the final comma and its trailing space. For example, " 'A' ,  'B' , " becomes "
                // 'A' ,  'B' ".
                tabelasComRestricao = tabelasComRestricao.Substring(0, tabelasComRestricao.Length - 2);
            }

            //Selecionando todas as restrições
            sql = "   SELECT CDTAB  AS CDTAB, " +
                  "          COUNT (IDREST) AS NRO_RESTRICOES " +
                  "   FROM TMVOTABREST  RES " +
                  "    WHERE CDTAB IN (" + tabelasComRestricao + ") " +
                  "   GROUP BY CDTAB " +
                  "   ORDER BY CDTAB ASC ";

            // For each candidate table, NRO_RESTRICOES counts all of its restriction rows, whether
            // they match the order or not.
            dtbResTemp = Conexao.Connection.SelectTable(sql);

            // whereStr starts as the seven-character " WHERE ". Its length later shows whether any
            // table clause was appended.
            String whereStr = " WHERE ";

            if (dtbResTemp.RecordCount > 0)
            {
                dtbResTemp.First();
                do
                {
                    int nroRestricoes = dtbResTemp.FieldByName("NRO_RESTRICOES").AsInteger;
                    // sqlTemp opens a clause for this table. One OR term per restriction type the
                    // table defines is appended inside the loop below.
                    string sqlTemp = " (  RES.CDTAB = '" + EscapaTexto(dtbResTemp.FieldByName("CDTAB").AsString) + "' AND ( ";

                    sql = " SELECT IDREST, " +
                          "        COUNT (CDREST) AS QTD_CDREST " +
                          " FROM TMVOTABREST " +
                          " WHERE CDTAB = '" + EscapaTexto(dtbResTemp.FieldByName("CDTAB").AsString) + "' " +
                          " GROUP BY IDREST " +
                          " ORDER BY IDREST ASC ";

                    // Returns one row per restriction type of this table, with the number of
                    // values registered for that type, in ascending type order.
                    Ldx_DbDataTable dtbIdfRest = Conexao.Connection.SelectTable(sql);

                    dtbIdfRest.First();

                    do
                    {
                        string idRest = dtbIdfRest.FieldByName("IDREST").AsString;
                        // Subtracting each type's count and adding one turns the total row count
                        // into the number of distinct types. With 3 client rows and 2 seller rows:
                        // 5 - 3 + 1 = 3, then 3 - 2 + 1 = 2.
                        nroRestricoes -= dtbIdfRest.FieldByName("QTD_CDREST").AsInteger;
                        nroRestricoes += 1; //Precisa adicionar + 1 pois quando tem mais de uma ocorrência é feito um subtração a mais que deve ser corrigido.

                        // Each type compares the stored restriction value with the matching value
                        // from the order context. A type outside "0" to "7" adds no term.
                        if (idRest == "0") //Cliente
                        {
                            sqlTemp += " (RES.IDREST = '0' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.Codigo) + "') OR ";
                        }
                        else if (idRest == "1") // Vendedor
                        {
                            sqlTemp += " (RES.IDREST = '1' AND RES.CDREST = '" + EscapaTexto(codVendedor) + "') OR ";
                        }
                        else if (idRest == "2") //Condição pagamento
                        {
                            sqlTemp += " (RES.IDREST = '2' AND RES.CDREST = '" + EscapaTexto(codCondPgto) + "') OR ";
                        }
                        else if (idRest == "3") //Forma pagamento
                        {
                            sqlTemp += " (RES.IDREST = '3' AND RES.CDREST = '" + EscapaTexto(codFrmPgto) + "') OR ";
                        }
                        else if (idRest == "4") //Filial
                        {
                            sqlTemp += " (RES.IDREST = '4' AND RES.CDREST = '" + EscapaTexto(codFilial) + "') OR ";
                        }
                        else if (idRest == "5") //Grupo cliente
                        {
                            sqlTemp += " (RES.IDREST = '5' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.CodGrupo) + "') OR ";
                        }
                        else if (idRest == "6") //Ramo de atividade
                        {
                            sqlTemp += " (RES.IDREST = '6' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.RamoAtividade.Codigo) + "') OR ";
                        }
                        else if (idRest == "7") //Praça
                        {
                            sqlTemp += " (RES.IDREST = '7' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.Praca.Codigo) + "') OR ";
                        }

                    } while (dtbIdfRest.Next());

                    // Dropping the last three characters removes the trailing "OR " before both
                    // parentheses opened in sqlTemp are closed.
                    sqlTemp = sqlTemp.Substring(0, sqlTemp.Length - 3) + " ) ) ";

                    // Fetches this table's restriction rows that match the order context under the
                    // clause just built.
                    sql = " SELECT * " +
                          " FROM TMVOTABREST RES " +
                          " WHERE CDTAB = '" + EscapaTexto(dtbResTemp.FieldByName("CDTAB").AsString) + "' " +
                          "   AND " + sqlTemp;


                    //Verifica se retorna resultado
                    Ldx_DbDataTable dtbResTemp2 = Conexao.Connection.SelectTable(sql);

                    // The table qualifies when its matching rows number at least its restriction
                    // types; for example, 2 types need 2 matching rows. Otherwise its clause is
                    // discarded, and the table stays out of the first UNION branch.
                    if (dtbResTemp2.RecordCount < nroRestricoes)
                    {
                        sqlTemp = "";
                    }
                    else
                    {
                        whereStr += sqlTemp + " OR ";
                    }

                } while (dtbResTemp.Next());

                // A length above 7 means at least one table clause follows " WHERE ", so the
                // trailing "OR " is trimmed. Otherwise " 1 = 2 " makes the restricted branch
                // return nothing, which leaves only unrestricted tables.
                if (whereStr.Length > 7)
                {
                    whereStr = whereStr.Substring(0, whereStr.Length - 3);
                }
                else
                {
                    whereStr += " 1 = 2 ";
                }
            }
            else
            {
                // With no candidate table at all, the restricted branch is likewise forced empty.
                whereStr += " 1 = 2 ";
            }

            // The first branch returns the qualifying restricted tables, one row per matching
            // restriction row. UNION removes those duplicates and adds every table that has no
            // restriction row. Both branches pass through the same item filter when an item is
            // kept, and the result is sorted by description.
            sql = "   SELECT TAB.CDTAB  AS CDTAB, " +
                  "          TAB.DSTAB  AS DSTAB, " +
                  "          TAB.IDPROM AS IDPROM " +
                  "    FROM TMVOTABPRECO TAB INNER JOIN " +
                  "          TMVOTABREST  RES ON (RES.CDTAB = TAB.CDTAB) " +
                        (_itemControle == null ? " " :
                        "       INNER JOIN TMVOLIVRO LIV " +
                        "          ON (TAB.CDTAB = LIV.CDTAB AND " +
                        "              LIV.CDPROD = '" + EscapaTexto(_itemControle.Produto.Codigo) + "' AND " +
                        "              LIV.CDDRV = '" + EscapaTexto(_itemControle.Produto.CodDerivacao) + "' AND " +
                        "              LIV." + MD_PedidoItemMD1.BuscaDesColunaPrecos(_itemControle.CondicaoPagamento.CodColunaPreco) + " > 0 ) ") +
                        whereStr +
                  "    UNION " +
                  "    SELECT TAB.CDTAB  AS CDTAB, " +
                  "           TAB.DSTAB  AS DSTAB, " +
                  "           TAB.IDPROM AS IDPROM " +
                  "    FROM TMVOTABPRECO TAB " +
                        (_itemControle == null ? " " :
                        "       INNER JOIN TMVOLIVRO LIV " +
                        "          ON (TAB.CDTAB = LIV.CDTAB AND " +
                        "              LIV.CDPROD = '" + EscapaTexto(_itemControle.Produto.Codigo) + "' AND " +
                        "              LIV.CDDRV = '" + EscapaTexto(_itemControle.Produto.CodDerivacao) + "' AND " +
                        "              LIV." + MD_PedidoItemMD1.BuscaDesColunaPrecos(_itemControle.CondicaoPagamento.CodColunaPreco) + " > 0 ) ") +
                  "   WHERE TAB.CDTAB NOT IN(SELECT CDTAB FROM TMVOTABREST)" +
                    " ORDER BY DSTAB";

            return Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// Verifica se uma determinada tabela de preço existe de acordo com o cadastro de restrições,
        /// se não houver registros para a mesma retorna FALSE, caso encontre algum registro
        /// faz a validação se os critérios do cadastro de restrições
        /// </summary>
        public static bool ExisteCadastroTabelaPagamento(string codTabelaPreco, MD_Pedido pedido, string codVendedor, string codCondPgto, string codFrmPgto, string codFilial, MD_PedidoItemMD1 _itemControle)
        {
            // Same per-item rule as the listing methods: outside per-item selection, the TMVOLIVRO
            // join is omitted from the final query.
            if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM)
            {
                _itemControle = null;
            }

            bool retorno = false;
            string sql = " SELECT CDTAB " +
                         "   FROM TMVOTABPRECO " +
                         "  WHERE CDTAB = '" + EscapaTexto(codTabelaPreco) + "'";

            // The first step only checks that the code exists in TMVOTABPRECO. When the
            // price-table type parameter is not "6", this check is the whole answer.
            Ldx_DbDataReader reader = Conexao.Connection.SelectReader(sql);

            if (!reader.IsEmpty)
            {
                retorno = true;
            }

            // Type "6" repeats the restriction evaluation of SelecionaTabelasPorRestricao step by
            // step, so any change to those rules has to be made in both methods.
            if (retorno && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
            {
                string tabelasComRestricao = string.Empty;
                string whereStr = " WHERE ";
                //Busca as que possuem tabela de restrição
                //Verifica quais tabelas tem restricoes
                sql = "   SELECT TAB.CDTAB  AS CDTAB, " +
                      "          COUNT (RES.IDREST) AS NRO_RESTRICOES " +
                      "    FROM TMVOTABPRECO TAB INNER JOIN " +
                      "          TMVOTABREST  RES ON (RES.CDTAB = TAB.CDTAB) " +
                      "    WHERE ( " +
                      "             (RES.IDREST = '0' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.Codigo) + "') " +
                      "          OR (RES.IDREST = '1' AND RES.CDREST = '" + EscapaTexto(codVendedor) + "') " +
                      "          OR (RES.IDREST = '2' AND RES.CDREST = '" + EscapaTexto(codCondPgto) + "') " +
                      "          OR (RES.IDREST = '3' AND RES.CDREST = '" + EscapaTexto(codFrmPgto) + "') " +
                      "          OR (RES.IDREST = '4' AND RES.CDREST = '" + EscapaTexto(codFilial) + "') " +
                      "          OR (RES.IDREST = '5' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.CodGrupo) + "') " +
                      "          OR (RES.IDREST = '6' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.RamoAtividade.Codigo) + "') " +
                      "          OR (RES.IDREST = '7' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.Praca.Codigo) + "') " +
                      "          ) " +
                      "    GROUP BY TAB.CDTAB ";
                Ldx_DbDataTable dtbResTemp = Conexao.Connection.SelectTable(sql);

                if (dtbResTemp.RecordCount > 0)
                {
                    dtbResTemp.First();
                    do
                    {
                        tabelasComRestricao += " '" + EscapaTexto(dtbResTemp.FieldByName("CDTAB").AsString) + "' , ";
                    } while (dtbResTemp.Next());

                    tabelasComRestricao = tabelasComRestricao.Substring(0, tabelasComRestricao.Length - 2);
                }

                //Selecionando todas as restrições
                sql = "   SELECT CDTAB  AS CDTAB, " +
                      "          COUNT (IDREST) AS NRO_RESTRICOES " +
                      "   FROM TMVOTABREST  RES " +
                      "    WHERE CDTAB IN (" + tabelasComRestricao + ") " +
                      "   GROUP BY CDTAB " +
                      "   ORDER BY CDTAB ASC ";

                dtbResTemp = Conexao.Connection.SelectTable(sql);


                if (dtbResTemp.RecordCount > 0)
                {
                    dtbResTemp.First();
                    do
                    {
                        int nroRestricoes = dtbResTemp.FieldByName("NRO_RESTRICOES").AsInteger;
                        string sqlTemp = " (  RES.CDTAB = '" + EscapaTexto(dtbResTemp.FieldByName("CDTAB").AsString) + "' AND ( ";

                        sql = " SELECT IDREST, " +
                              "        COUNT (CDREST) AS QTD_CDREST " +
                              " FROM TMVOTABREST " +
                              " WHERE CDTAB = '" + EscapaTexto(dtbResTemp.FieldByName("CDTAB").AsString) + "' " +
                              " GROUP BY IDREST " +
                              " ORDER BY IDREST ASC ";

                        Ldx_DbDataTable dtbIdfRest = Conexao.Connection.SelectTable(sql);

                        dtbIdfRest.First();

                        do
                        {
                            string idRest = dtbIdfRest.FieldByName("IDREST").AsString;
                            nroRestricoes -= dtbIdfRest.FieldByName("QTD_CDREST").AsInteger;
                            nroRestricoes += 1; //Precisa adicionar + 1 pois quando tem mais de uma ocorrência é feito um subtração a mais que deve ser corrigido.

                            if (idRest == "0") //Cliente
                            {
                                sqlTemp += " (RES.IDREST = '0' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.Codigo) + "') OR ";
                            }
                            else if (idRest == "1") // Vendedor
                            {
                                sqlTemp += " (RES.IDREST = '1' AND RES.CDREST = '" + EscapaTexto(codVendedor) + "') OR ";
                            }
                            else if (idRest == "2") //Condição pagamento
                            {
                                sqlTemp += " (RES.IDREST = '2' AND RES.CDREST = '" + EscapaTexto(codCondPgto) + "') OR ";
                            }
                            else if (idRest == "3") //Forma pagamento
                            {
                                sqlTemp += " (RES.IDREST = '3' AND RES.CDREST = '" + EscapaTexto(codFrmPgto) + "') OR ";
                            }
                            else if (idRest == "4") //Filial
                            {
                                sqlTemp += " (RES.IDREST = '4' AND RES.CDREST = '" + EscapaTexto(codFilial) + "') OR ";
                            }
                            else if (idRest == "5") //Grupo cliente
                            {
                                sqlTemp += " (RES.IDREST = '5' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.CodGrupo) + "') OR ";
                            }
                            else if (idRest == "6") //Ramo de atividade
                            {
                                sqlTemp += " (RES.IDREST = '6' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.RamoAtividade.Codigo) + "') OR ";
                            }
                            else if (idRest == "7") //Praça
                            {
                                sqlTemp += " (RES.IDREST = '7' AND RES.CDREST = '" + EscapaTexto(pedido.Cliente.Praca.Codigo) + "') OR ";
                            }

                        } while (dtbIdfRest.Next());

                        sqlTemp = sqlTemp.Substring(0, sqlTemp.Length - 3) + " ) ) ";

                        sql = " SELECT * " +
                              " FROM TMVOTABREST RES " +
                              " WHERE CDTAB = '" + EscapaTexto(dtbResTemp.FieldByName("CDTAB").AsString) + "' " +
                              "   AND " + sqlTemp;

                        //Verifica se retorna resultado
                        Ldx_DbDataTable dtbResTemp2 = Conexao.Connection.SelectTable(sql);

                        if (dtbResTemp2.RecordCount < nroRestricoes)
                        {
                            sqlTemp = "";
                        }
                        else
                        {
                            whereStr += sqlTemp + " OR ";
                        }

                    } while (dtbResTemp.Next());

                    if (whereStr.Length > 7)
                    {
                        whereStr = whereStr.Substring(0, whereStr.Length - 3);
                    }
                    else
                    {
                        whereStr += " 1 = 2 ";
                    }
                }
                else
                {
                    whereStr += " 1 = 2 ";
                }

                // Substring(7) strips the leading " WHERE ", so the qualifying clauses become a
                // parenthesized condition joined with the requested code. For example, " WHERE  1
                // = 2 " yields " WHERE TAB.CDTAB = 'X' AND ( 1 = 2 ) ".
                whereStr = " WHERE TAB.CDTAB = '" + EscapaTexto(codTabelaPreco) + "' AND (" + whereStr.Substring(7) + ") ";

                // Both branches filter on codTabelaPreco, so with type "6" the result is true only
                // when that list is available.
                sql = "   SELECT TAB.CDTAB  AS CDTAB, " +
                      "          TAB.DSTAB  AS DSTAB, " +
                      "          TAB.IDPROM AS IDPROM " +
                      "    FROM TMVOTABPRECO TAB INNER JOIN " +
                      "          TMVOTABREST  RES ON (RES.CDTAB = TAB.CDTAB) " +
                        (_itemControle == null ? " " :
                        "       INNER JOIN TMVOLIVRO LIV " +
                        "          ON (TAB.CDTAB = LIV.CDTAB AND " +
                        "              LIV.CDPROD = '" + EscapaTexto(_itemControle.Produto.Codigo) + "' AND " +
                        "              LIV.CDDRV = '" + EscapaTexto(_itemControle.Produto.CodDerivacao) + "' AND " +
                        "              LIV." + MD_PedidoItemMD1.BuscaDesColunaPrecos(_itemControle.CondicaoPagamento.CodColunaPreco) + " > 0 ) ") +
                        whereStr +
                      "    UNION " +
                      "    SELECT TAB.CDTAB  AS CDTAB, " +
                      "           TAB.DSTAB  AS DSTAB, " +
                      "           TAB.IDPROM AS IDPROM " +
                      "    FROM TMVOTABPRECO TAB " +
                        (_itemControle == null ? " " :
                        "       INNER JOIN TMVOLIVRO LIV " +
                        "          ON (TAB.CDTAB = LIV.CDTAB AND " +
                        "              LIV.CDPROD = '" + EscapaTexto(_itemControle.Produto.Codigo) + "' AND " +
                        "              LIV.CDDRV = '" + EscapaTexto(_itemControle.Produto.CodDerivacao) + "' AND " +
                        "              LIV." + MD_PedidoItemMD1.BuscaDesColunaPrecos(_itemControle.CondicaoPagamento.CodColunaPreco) + " > 0 ) ") +
                      "   WHERE TAB.CDTAB NOT IN(SELECT CDTAB FROM TMVOTABREST)" +
                      "     AND TAB.CDTAB = '" + EscapaTexto(codTabelaPreco) + "'" +
                        " ORDER BY DSTAB";

                

                // For type "6", the result is whether this combined query returns any row,
                // replacing the earlier existence result.
                reader = Conexao.Connection.SelectReader(sql);

                if (!reader.IsEmpty)
                {
                    retorno = true;
                }
                else
                {
                    retorno = false;
                }
            }

            reader.Close();
            reader.Dispose();

            return retorno;
        }

        /// <summary>
        /// Answers whether one table code is available for the order context. Under type "6" it
        /// runs the full SelecionaTabelasPorRestricao listing, so the item filter applies as well,
        /// and then filters that result in memory by CDTAB.
        /// </summary>
        public static bool TabelaDisponivel(MD_Pedido pedido, string codVendedor, string codCondPgto,
                                                      string codFrmPgto, string codFilial, string codTabPreco,
                                                      MD_PedidoItemMD1 _itemControle)
        {
            //Retorna true se o tipo de tabela não for por restrição
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "6")
            {
                return true;
            }

            Ldx_DbDataTable dtbTabPreco = SelecionaTabelasPorRestricao(pedido, codVendedor, codCondPgto,
                                                      codFrmPgto, codFilial, _itemControle);

            // The filter keeps only rows whose CDTAB equals codTabPreco. Any remaining row means
            // the table is available.
            dtbTabPreco.Filter(" CDTAB = '" + codTabPreco + "'");

            if (dtbTabPreco.RecordCount > 0)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
