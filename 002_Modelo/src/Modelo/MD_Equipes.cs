/*
 * Builds SQL filter fragments and HTML report text for teams, and checks a device's IMEI or MAC
 * against the logged-in user's team. CondicaoEstadoProduto maps a product-state enum to one WHERE
 * condition, gated by the global derivation flag. Each public report method creates a
 * StringBuilder and a zeroed handle and passes both by reference into private builders, and every
 * HTML line goes through MDN_GlobalVars.WriteLineHTML with that same pair. The transmission report
 * runs per-team queries inside a team query. The debit/credit report keeps running totals across
 * teams and ends with a grand-total block.
 */
using System.Text;
using System.Landix;
using static Persistencia.Conexao;

namespace Modelo
{
    public partial class MD_Equipe : Persistencia.ModelBase
    {
        /// <summary>
        /// Returns one SQL condition for the given product state, or an empty string when the state
        /// has no case here or its derivation gate skips it. When addAND is true the condition is
        /// prefixed with " AND " so it can follow other predicates. An empty result carries no AND
        /// either, so callers can concatenate the result without checking it. Example:
        /// PRODUTO_SEMESTOQUE with addAND true and derivation off yields " AND  SEMEST = '1' ".
        /// </summary>
        public string CondicaoEstadoProduto(EN_EstadoAplicacao estadoProduto, bool addAND)
        {
            // SQL starts empty and each case appends at most once, so the result holds either no
            // condition or exactly one.
            string SQL = "";
            string AND = "";

            if (addAND)
            {
                AND = " AND ";
            }

            // Cases up to PRODUTO_COM_SIMILAR apply only when IdfUtilizaDerivacao is false, except
            // PRODUTO_POSITIVADO_CLIENTE. The cases from PRODUTO_DERIVACAO_CAMPANHA_DESCONTO
            // onward apply only when it is true. PRODUTO_POSITIVADO_CLIENTE and PRODUTO_PRECO_FIXO
            // apply under either setting. A state with no case falls out of the switch and yields
            // an empty string.
            switch(estadoProduto)
            {
                case EN_EstadoAplicacao.PRODUTO_PROMOCAO_MD1:
                    // Breaking before the append leaves SQL empty, so with derivation on this
                    // state adds no filter at all rather than a condition that is always false.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDPRCLI = '2' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_PROMOCAO_CLIENTE_MD1:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDPRCLI = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_VENDIDO_MD1:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " QTDVND > 0 ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_DESC_QUANTIDADE_MD1:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " DESCQUANT = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_GERA_BRINDE:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDF_GBRINDE = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_RESTRITIVO_DA_POLITICA_COMERCIAL:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDF_RESTRICAO = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_TEM_POLITICA_COMERCIAL:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDPOCO = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_POSITIVADO:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDPOSI = '2' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDPOSI = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_SEMESTOQUE:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " SEMEST = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_EM_OFERTA:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDPROF = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_POSITIVADO_CLIENTE:
                    // This case has no derivation gate, so the condition is added whether or not
                    // derivation is in use.
                    SQL = SQL + AND + " IDPOSICL = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_COM_SIMILAR:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDSIMI = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_CAMPANHA_DESCONTO:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDF_PRODCAMP <> '0' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_ESTOQUE_BAIXO:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) { break; }
                    SQL = SQL + AND + " IDESTB = '1' ";
                    break;

                case EN_EstadoAplicacao.PRODUTO_PRECO_FIXO:
                    // This case is ungated like PRODUTO_POSITIVADO_CLIENTE and always contributes
                    // its condition.
                    SQL = SQL + AND + " IDPFIX = '1' ";
                    break;

                // Same condition as PRODUTO_CAMPANHA_DESCONTO, but emitted only when derivation is
                // on. For any setting of the flag, exactly one of the pair produces text.
                case EN_EstadoAplicacao.PRODUTO_DERIVACAO_CAMPANHA_DESCONTO:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao == false) { break; }
                    SQL = SQL + AND + " IDF_PRODCAMP <> '0' ";
                    break;

                // Pairs with PRODUTO_ESTOQUE_BAIXO in the same way: identical condition, opposite
                // derivation gate.
                case EN_EstadoAplicacao.PRODUTO_DERIVACAO_ESTOQUE_BAIXO:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao == false) { break; }
                    SQL = SQL + AND + " IDESTB = '1' ";
                    break;

                // Pairs with PRODUTO_COM_SIMILAR: the same IDSIMI condition, emitted only when
                // derivation is on.
                case EN_EstadoAplicacao.PRODUTO_COM_SIMILAR_MD1:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao == false) { break; }
                    SQL = SQL + AND + " IDSIMI = '1' ";
                    break;

                // The value '2' matches PRODUTO_POSITIVADO, and the next case's '1' matches
                // PRODUTO_NAOPOSITIVADO. Only the column name changes with the profile's branch
                // setting.
                case EN_EstadoAplicacao.PRODUTO_POSITIVADO_MD1:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao == false) { break; }
                    // Se utiliza Filial entao, pegar as posi derivacao dentro da tabela de posição de derivacao POME, caso contrario pegue a posicao da derivacao dentro da tabela POSI
                    if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                    {
                        SQL = SQL + AND + " IDPOME = '2' ";
                    }
                    else
                    {
                        SQL = SQL + AND + " IDPOSI = '2' ";
                    }
                    break;

                // Mirror of the positivised derivation case, with value '1' in whichever column
                // the branch setting selects.
                case EN_EstadoAplicacao.PRODUTO_NAOPOSITIVADO_MD1:
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao == false) { break; }
                    // Se utiliza Filial entao, pegar as posi derivacao dentro da tabela de posição de derivacao POME, caso contrario pegue a posicao da derivacao dentro da tabela POSI
                    if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                    {
                        SQL = SQL + AND + " IDPOME = '1' ";
                    }
                    else
                    {
                        SQL = SQL + AND + " IDPOSI = '1' ";
                    }
                    break;
            }
            return SQL;
        }

        public bool RemoverPedidosTransmitidos()
        {
            return true;
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the device IMEI with the IMEI stored on the current
        /// user's team.
        /// </summary>
        private bool ValidaImei(string imeiDispositivo)
        {
            return ((imeiDispositivo == MDN_GlobalVars.Usuario.Equipe.Imei));
        }

        /// <summary>
        /// Upper-cases only the team's MAC before comparing, so the caller must pass the device MAC
        /// already in upper case. Otherwise any MAC containing lower-case hex letters will not
        /// match.
        /// </summary>
        private bool ValidaMAC(string macDispositivo)
        {
            // Two blank MACs are treated as no match, so an empty device MAC never passes just
            // because the team has none registered.
            if (macDispositivo == "" && MDN_GlobalVars.Usuario.Equipe.Mac == "")
            {
                return false;
            }
            else
            {
                return ((macDispositivo == MDN_GlobalVars.Usuario.Equipe.Mac.ToUpper()));
            }
        }

        /// <summary>
        /// Accepts any device when the team has neither MAC nor IMEI registered; otherwise a match
        /// on either identifier is enough. Example: the team has only an IMEI and the device
        /// reports a blank MAC. ValidaMAC returns false for the two blanks, so the IMEI alone
        /// decides.
        /// </summary>
        public bool ValidaImeiMac(string imeiDispositivo, string macDispositivo)
        {
            if (MDN_GlobalVars.Usuario.Equipe.Mac == "" && MDN_GlobalVars.Usuario.Equipe.Imei == "")
            {
                return true;
            }
            else
            {
                // The || short-circuits, so ValidaMAC is not called when the IMEI already matches.
                return ((ValidaImei(imeiDispositivo) || ValidaMAC(macDispositivo)));
            }
        }

        /// <summary>
        /// Returns the transmission report as HTML text for the range dtini to dtfim, with both
        /// days included. A cdeqp of "-1" selects every team. Teams without loads or unloads write
        /// nothing, so the result is an empty string when no team has activity in the range.
        /// </summary>
        public string GeraConsultaRelTranmissoes(System.DateTime dtini, System.DateTime dtfim, string cdeqp)
        {
            StringBuilder builder = new StringBuilder();
            // The handle starts at zero and is passed by reference with the builder to every
            // WriteLineHTML call, so whatever the writer stores in it carries from one line to the
            // next.
            nint handle = new nint();

            Rel_TrasmissoesMontaEquipes(ref builder, ref handle, dtini, dtfim, cdeqp);

            return builder.ToString();
        }

        /// <summary>
        /// Lists teams with correlated subqueries that count each team's load and unload history
        /// rows in the range. It then writes, for each active team, a header followed by its load
        /// and unload sections.
        /// </summary>
        private void Rel_TrasmissoesMontaEquipes(ref StringBuilder builderResumo, ref nint handle, System.DateTime dtini, System.DateTime dtfim, string cdeqp)
        {
            // The range runs from midnight of dtini up to but excluding midnight after dtfim, so
            // the whole last day is included; passing the same day twice covers that single day.
            // Both bounds go through Connection.DateTimeToDateTimeUnix before being compared with
            // DTCRG and DTDSG.
            string SQLEQ = " SELECT EQP.CDEQP  AS CDEQP,"
                         + "          EQP.DSNOME AS DSNOME,"
                         + "         (SELECT COUNT(CDEQP) FROM TMVOHISTCARGA    WHERE CDEQP = EQP.CDEQP AND DTCRG >= " + Connection.DateTimeToDateTimeUnix(dtini.Date) + " AND DTCRG < " + Connection.DateTimeToDateTimeUnix(dtfim.Date.AddDays(1)) + ") AS QTDCRG,"
                         + "         (SELECT COUNT(CDEQP) FROM TMVOHISTDESCARGA WHERE CDEQP = EQP.CDEQP AND DTDSG >= " + Connection.DateTimeToDateTimeUnix(dtini.Date) + " AND DTDSG < " + Connection.DateTimeToDateTimeUnix(dtfim.Date.AddDays(1)) + ") AS QTDDSG "
                         + "     FROM TMVSEQP EQP ";

            // "-1" means no team filter. Any other value, including null (turned into an empty
            // code), restricts the query to one team. Single quotes are doubled so the code stays
            // inside the SQL string literal.
            if (cdeqp != "-1")
            {
                SQLEQ = SQLEQ + " WHERE EQP.CDEQP = '" + (cdeqp ?? "").Replace("'", "''") + "' ";
            }

            // Ordering by name sets the order of the team blocks in the resulting HTML.
            SQLEQ = SQLEQ + " ORDER BY EQP.DSNOME ";

            Ldx_DbDataTable TBEQP = Connection.SelectTable(SQLEQ);

            // The do/while reads the current row before calling Next. It relies on SelectTable
            // leaving the table on its first row, and on this IsEmpty guard to skip an empty
            // result.
            if (TBEQP.IsEmpty == false)
            {
                do
                {
                    // The counts are compared in their string form. A team with both counts "0" is
                    // skipped entirely, so no header appears without a body.
                    if (TBEQP.FieldByName("QTDCRG").AsString != "0" || TBEQP.FieldByName("QTDDSG").AsString != "0")
                    {
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #00577C; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width:100%;font-weight:bold;\">" + TBEQP.FieldByName("DSNOME").AsString + "</td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td style=\"font-weight:bold;\"> <div style=\"float:left\">Qtde Cargas:  " + TBEQP.FieldByName("QTDCRG").AsString + "</div><div style=\"float:right\">  Qtde Descargas:  " + TBEQP.FieldByName("QTDDSG").AsString + "</div></td>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                        //Monta Cargas
                        if (TBEQP.FieldByName("QTDCRG").AsString != "0")
                        {
                            // Passes the current row's team code on. The nested query reuses the
                            // same date range, so its rows agree with the QTDCRG count shown in
                            // the header.
                            Rel_TransmissoesMontaCorpoCarga(ref builderResumo, ref handle, dtini, dtfim, TBEQP.FieldByName("CDEQP").AsString);
                        }

                        //Monta Descargas
                        if (TBEQP.FieldByName("QTDDSG").AsString != "0")
                        {
                            // Same hand-off for unloads, gated on QTDDSG, so a team with only
                            // loads gets no empty unload section.
                            Rel_TransmissoesMontaCorpoDescarga(ref builderResumo, ref handle, dtini, dtfim, TBEQP.FieldByName("CDEQP").AsString);
                        }
                        // The blank line separates one team's block from the next.
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
                    }
                } while (TBEQP.Next());
            }
            // The table is disposed only after all rows, including the nested sections that read
            // CDEQP from them, have been processed.
            TBEQP.Dispose();
        }

        /// <summary>
        /// Writes a "Carga" heading and then one row per load of the team in the range, oldest
        /// first, each showing the load's date and time in the standard format.
        /// </summary>
        private void Rel_TransmissoesMontaCorpoCarga(ref StringBuilder builderResumo, ref nint handle, System.DateTime dtini, System.DateTime dtfim, string cdeqp)
        {
            // Pegando as Cargas
            string SQLCRG = "   SELECT " + Connection.DateTimeUnixToDateTime("CRG.DTCRG") + " AS DATA"
                          + "      FROM TMVOHISTCARGA CRG"
                          + "     WHERE CRG.CDEQP = '" + (cdeqp ?? "").Replace("'", "''") + "'"
                          + "       AND CRG.DTCRG >= " + Connection.DateTimeToDateTimeUnix(dtini.Date)
                          + "      AND CRG.DTCRG <  " + Connection.DateTimeToDateTimeUnix(dtfim.Date.AddDays(1))
                          + " ORDER BY CRG.DTCRG ";

            // The table name and the AfterFillData_DATA callback are passed with the query. The
            // unload query uses the same callback for its DATA column.
            Ldx_DbDataTable TBCRG = Connection.SelectTable(SQLCRG, "TMVOHISTCARGA", AfterFillData_DATA);
            // The caller only gets here when QTDCRG is non-zero. This check still keeps the
            // heading from being written if the query returns no rows.
            if (TBCRG.IsEmpty == false)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #B3E5FC; color: #000000; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 100%;\"> Carga </td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                do
                {
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 100%;\">" + TBCRG.FieldByName("DATA").DateTimeToDataHoraPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                } while (TBCRG.Next());
            }
            // Disposed whether or not rows were found, since the table is created before the
            // IsEmpty check.
            TBCRG.Dispose();
        }

        /// <summary>
        /// Writes a "Descarga" heading, then for each unload in the range a date/time bar followed
        /// by a table of seven counts. The counts are orders, no-sale reasons, clients added,
        /// changed and removed, orders for added clients, and surveys.
        /// </summary>
        private void Rel_TransmissoesMontaCorpoDescarga(ref StringBuilder builderResumo, ref nint handle, System.DateTime dtini, System.DateTime dtfim, string cdeqp)
        {
            // Pegando as Descargas

            string SQLDSG = "   SELECT " + Connection.DateTimeUnixToDateTime("DSG.DTDSG") + " AS DATA,"
                          + "           DSG.QTPED  AS QTPED,"
                          + "           DSG.QTMNV  AS QTMNV,"
                          + "           DSG.QTCLNV AS QTCLNV,"
                          + "           DSG.QTCLAL AS QTCLAL,"
                          + "           DSG.QTCLEX AS QTCLEX,"
                          + "           DSG.QTPECN AS QTPECN,"
                          + "           DSG.QTPESQ AS QTPESQ"
                          + "      FROM TMVOHISTDESCARGA DSG"
                          + "     WHERE DSG.CDEQP = '" + (cdeqp ?? "").Replace("'", "''") + "'"
                          + "       AND DSG.DTDSG >= " + Connection.DateTimeToDateTimeUnix(dtini.Date)
                          + "      AND DSG.DTDSG <  " + Connection.DateTimeToDateTimeUnix(dtfim.Date.AddDays(1))
                          + " ORDER BY DSG.DTDSG ";

            // Same callback and date-range rule as the load query, so both sections list the
            // events counted in the team header.
            Ldx_DbDataTable TBDSG = Connection.SelectTable(SQLDSG, "TMVOHISTDESCARGA", AfterFillData_DATA);

            // Guards the heading so it only appears when at least one unload row exists.
            if (TBDSG.IsEmpty == false)
            {

                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\"> Descarga</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                do
                {
                    // Each unload gets its own date bar in the heading colour, so consecutive
                    // unloads stay visually separate in the list.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #03A9F4; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 50%;\"> Data/Hora</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 50%;\">" + TBDSG.FieldByName("DATA").DateTimeToDataHoraPadrao().AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    // The counts are written with AsString as returned, with no number formatting,
                    // unlike the money values in the debit/credit report.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 66%;\"> Qtde de Pedidos: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + TBDSG.FieldByName("QTPED").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 66%;\"> Qtde de Motivos de Não Venda: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + TBDSG.FieldByName("QTMNV").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 66%;\"> Qtde de Clientes Incluídos: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + TBDSG.FieldByName("QTCLNV").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 66%;\"> Qtde de Clientes Alterados: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + TBDSG.FieldByName("QTCLAL").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 66%;\"> Qtde de Clientes Excluídos: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + TBDSG.FieldByName("QTCLEX").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 66%;\"> Qtde de Pedidos para Clientes Incluídos: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + TBDSG.FieldByName("QTPECN").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 66%;\"> Qtde de Pesquisas: </td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + TBDSG.FieldByName("QTPESQ").AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                } while (TBDSG.Next());

            }
            TBDSG.Dispose();
        }

        /// <summary>
        /// Returns the debit/credit report as HTML for the range, with "-1" again meaning all
        /// teams. Unlike the transmission report, the grand-total block is written even when no
        /// team matches.
        /// </summary>
        public string GeraConsultaDebitoCredito(System.DateTime dtini, System.DateTime dtfim, string cdeqp)
        {
            StringBuilder builder = new StringBuilder();
            nint handle = new nint();

            Rel_DebitoCreditoMontaEquipes(ref builder, ref handle, dtini, dtfim, cdeqp);

            return builder.ToString();
        }

        /// <summary>
        /// Selects one row per team that has debit/credit entries dated in the range and writes a
        /// name and balance header for each. It hands the body to Rel_DebitoCreditoMontaCorpo and
        /// ends with a grand-total block built from the running totals.
        /// </summary>
        private void Rel_DebitoCreditoMontaEquipes(ref StringBuilder builderResumo, ref nint handle, System.DateTime dtini, System.DateTime dtfim, string cdeqp)
        {
            // These are running totals shared across all teams: table value, sale value,
            // difference, and the difference percentage derived from the first two. They start at
            // zero, so the totals block shows zeros when no team matches.
            decimal TVLTBL = 0;
            decimal TVLVND = 0;
            decimal TVLDFR = 0;
            decimal TPRDFR = 0;

            // The inner joins keep only entries whose team and client both exist. The date filter
            // applies the same whole-day rule as the transmission report to DTPED.
            string SQLEQ = " SELECT EQUIPE.CDEQP  AS CDEQP,"
                         + "          EQUIPE.DSNOME AS DSNOME,"
                         + "         EQUIPE.VLSLD  AS VLSLD"
                         + "      FROM TMVODBCRED DBCRED INNER JOIN"
                         + "         TMVSEQP    EQUIPE ON (EQUIPE.CDEQP = DBCRED.CDEQP) INNER JOIN"
                         + "         TMVOCLI    CLIENT ON (DBCRED.CDCL  = CLIENT.CDCL)"
                         + "   WHERE DBCRED.DTPED >= " + Connection.DateTimeToDateTimeUnix(dtini.Date)
                         + "    AND DBCRED.DTPED <  " + Connection.DateTimeToDateTimeUnix(dtfim.Date.AddDays(1));

            // The team filter is applied to the entry table's CDEQP, so only that team's entries
            // are grouped.
            if (cdeqp != "-1")
            {
                SQLEQ = SQLEQ + " AND DBCRED.CDEQP = '" + (cdeqp ?? "").Replace("'", "''") + "' ";
            }

            // Grouping by team code collapses the many joined entry rows into one row per team, so
            // each team header appears once.
            SQLEQ = SQLEQ + " GROUP BY EQUIPE.CDEQP " +
                            " ORDER BY EQUIPE.DSNOME ";

            Ldx_DbDataTable TBEQP = Connection.SelectTable(SQLEQ);

            if (TBEQP.IsEmpty == false)
            {
                do
                {
                    // After each team's header, Rel_DebitoCreditoMontaCorpo receives TVLTBL,
                    // TVLVND and TVLDFR by reference, so any amount it adds carries over to later
                    // teams and to the totals block. TPRDFR is then recomputed from the cumulative
                    // values, so its last value is the overall percentage. Example: cumulative
                    // table 200 and sale 230 give ((230 - 200) / 200) * 100 = 15. A zero table
                    // total yields 0 instead of dividing by zero.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\">" + TBEQP.FieldByName("DSNOME").AsString + "</td>");
                    // The balance is the team's VLSLD, formatted with thousands grouping and a
                    // fixed two decimals, independent of the NumCasasDecimais used for the totals.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"font-weight:bold;\"> Saldo: " + new Ldx_Object(TBEQP.FieldByName("VLSLD").AsDecimal).DecimalFormatMilhar(2).AsString + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                    //Monta Vendas
                    Rel_DebitoCreditoMontaCorpo(ref builderResumo, ref handle, ref TVLTBL, ref TVLVND, ref TVLDFR, dtini, dtfim, TBEQP.FieldByName("CDEQP").AsString);

                    // Soma Pra saber o % Total
                    TPRDFR = TVLTBL != 0 ? ((TVLVND - TVLTBL) / TVLTBL) * 100 : 0;

                    // The blank line separates consecutive team blocks.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
                } while (TBEQP.Next());
            }
            // The team table is released before the totals are written. The totals block reads
            // only the accumulated variables, not the table.
            TBEQP.Dispose();

            //Totaliza
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <br>");
            // The grand-total heading reuses the team header colour so it reads as a section of
            // the same level.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0288D1; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"font-weight:bold;\"> TOTALIZAÇÃO GERAL</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            // Money totals use DecimalFormatCurrency with the global NumCasasDecimais. The
            // percentage row uses DecimalFormat with the same precision, followed by a literal %
            // sign.
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #F8F8F8; color: #303030; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.SizeFonteHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Tabela Total: </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(TVLTBL).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Venda Total: </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(TVLVND).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> Valor Diferença Total: </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(TVLDFR).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + " </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"left\" style=\"width: 33%;\"> % Diferença Total: </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "           <td align=\"right\" style=\"width: 33%;\"> " + new Ldx_Object(TPRDFR).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "% </td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            //Fim Totaliza
        }
    }
}
