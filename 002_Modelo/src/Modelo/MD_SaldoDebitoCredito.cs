/*
 * Keeps one debit/credit balance row per team in TMVSSALDO and derives working figures from open
 * order items. The constructor maps the backing fields to columns, and each property setter also
 * flags its mapping entry through IncField. The refresh methods sum positive and negative VLDBCD
 * item values in two queries and fill the three public Temp fields, starting from the loaded
 * Saldo. ConsolidaSaldo then copies one of those Temp values into the stored figures and the team,
 * so it depends on a prior refresh on the same instance. AtualizarTabelaSaldoDebitoCredito resets
 * each team's stored row from the team's VlrSaldo during a load, and CriaTabela builds the table.
 */
using System;
using System.Linq;
using Persistencia;
using Modelo;
using System.Landix;

namespace Modelo
{
    public class MD_SaldoDebitoCredito : ModelBase
    {
        /// <summary>
        /// Created from _codEquipe by the Equipe getter on first access, or replaced by the setter;
        /// ConsolidaSaldo and the load routine read and write VlrSaldo through it.
        /// </summary>
        private MD_Equipe _equipe;
        /// <summary>
        /// Team code mapped to CDEQP; it starts as "0", which is the code the Equipe getter uses if
        /// no team was assigned.
        /// </summary>
        private string _codEquipe = "0";
        private decimal _saldo;
        /// <summary>
        /// Set to the current time when the object is built; the load routine overwrites it with
        /// the load date before saving.
        /// </summary>
        private DateTime _dataAtualizacao = DateTime.Now;
        private decimal _saldoOficial;
        private decimal _saldoPrevisto;

        /// <summary>
        /// The getter builds an MD_Equipe for the current code once and reuses it. The setter keeps
        /// _codEquipe in step with the new team's Codigo, so assigning null throws when Codigo is
        /// read.
        /// </summary>
        public MD_Equipe Equipe
        {
            get
            {
                if (_equipe == null)
                {
                    _equipe = new MD_Equipe(_codEquipe);
                }
                return _equipe;
            }
            set
            {
                _equipe = value;
                _codEquipe = _equipe.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }

        /// <summary>
        /// Stored base balance that every Temp figure starts from. The string passed to Find must
        /// equal the attribute name registered by AddField in the constructor, otherwise no entry
        /// is found and setting IncField fails.
        /// </summary>
        public decimal Saldo
        {
            get { return _saldo; }
            set
            {
                _saldo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_saldo").IncField = true;
            }
        }

        public DateTime DataAtualizacao
        {
            get { return _dataAtualizacao; }
            set
            {
                _dataAtualizacao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataAtualizacao").IncField = true;
            }
        }

        /// <summary>
        /// Working results that are not mapped to any column. Each refresh zeroes and refills them,
        /// and they keep their values until the next refresh on the same instance.
        /// </summary>
        public decimal DebitoCreditoTemp;
        public decimal SaldoOficialTemp;
        public decimal SaldoPrevistoTemp;

        public decimal SaldoOficial
        {
            get { return _saldoOficial; }
            set
            {
                _saldoOficial = value;
                MappingTable.Fields.Find(p => p.Atributo == "_saldoOficial").IncField = true;
            }
        }

        public decimal SaldoPrevisto
        {
            get { return _saldoPrevisto; }
            set
            {
                _saldoPrevisto = value;
                MappingTable.Fields.Find(p => p.Atributo == "_saldoPrevisto").IncField = true;
            }
        }

        /// <summary>
        /// Binds the model to Conexao.Connection and registers each persisted backing field against
        /// its TMVSSALDO column; the setters later look these entries up by attribute name.
        /// </summary>
        public MD_SaldoDebitoCredito() : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSSALDO");

            MappingTable.AddField("CDEQP", "_codEquipe", true, true);
            MappingTable.AddField("SALDO", "_saldo", false, true);
            MappingTable.AddField("DATA", "_dataAtualizacao", false, true);
            MappingTable.AddField("OFICIAL", "_saldoOficial", false, false);
            MappingTable.AddField("PREVISTO", "_saldoPrevisto", false, false);
        }

        /// <summary>
        /// Sets the team before Load so the code is in place for the read. The refresh runs only
        /// when IsEmpty is false and atualizaSaldo is true, so callers passing false get the stored
        /// Saldo with every Temp field at zero.
        /// </summary>
        public MD_SaldoDebitoCredito(string codigoEquipe, bool atualizaSaldo) : this()
        {
            Equipe = new MD_Equipe(codigoEquipe);
            Load();
            if (!IsEmpty & atualizaSaldo)
                AtualizaSaldoDebitoCreditoTemporario(codigoEquipe);
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, for example
        /// O'X becomes O''X; null stays null.
        /// </summary>
        private static string TrataAspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// An empty order code drops the CDPED condition, so the refresh covers every open order of
        /// the team.
        /// </summary>
        public void AtualizaSaldoDebitoCreditoTemporario(string codEquipe)
        {
            AtualizaSaldoDebitoCreditoTemporario("", "", "", codEquipe);
        }

        /// <summary>
        /// Builds one base query and runs it twice: once summing items with VLDBCD above zero as
        /// debits, and once summing those below zero as credits, which come back negative. Only
        /// orders of the given team with IDORCA and IDCTPE equal to '0' and status MINIMIZADO or
        /// ABERTO count, and their items must have IDPROM and CDPOCO equal to '0'.
        /// </summary>
        private void AtualizaSaldoDebitoCreditoTemporario(string codPedido, string codProduto, string codDerivacao, string codEquipe)
        {
            string sqlDebitos =
                " SELECT SUM(ITE.VLDBCD) AS VLDBCD" +
                "    FROM TMVSITE ITE INNER JOIN TMVSCAB CAB " +
                "    ON (CAB.CDPED  = ITE.CDPED AND " +
                "    CAB.IDORCA = '0' AND " +
                "    CAB.IDCTPE = '0' AND " +
                (codPedido != "" ? " CAB.CDPED = '" + TrataAspas(codPedido) + "' AND " : "") +
                "    CAB.IDSTS IN ('" + (int)ENN_StatusPedido.MINIMIZADO + "', '" + (int)ENN_StatusPedido.ABERTO + "')) " +
                " WHERE CAB.CDEQP = '" + TrataAspas(codEquipe) + "'" +
                "   AND ITE.IDPROM = '0' " +
                "   AND ITE.CDPOCO = '0' ";

            // Items with VLDBCD exactly zero match neither query and never affect the figures.
            string query = sqlDebitos + " AND ITE.VLDBCD > 0 ";

            // Reset first so that an empty read leaves zeros instead of the results of an earlier
            // refresh.
            DebitoCreditoTemp = 0;
            SaldoOficialTemp = 0;
            SaldoPrevistoTemp = 0;

            decimal debito = 0;
            decimal credito = 0;

            // When the reader reports empty, the debit stays 0. The reader is closed and disposed
            // before the variable is reused for the second query.
            Ldx_DbDataReader dataReader = Conexao.Connection.SelectReader(query);
            if (!dataReader.IsEmpty)
                debito = dataReader.FieldByName("VLDBCD").AsDecimal;
            dataReader.Close(); 
            dataReader.Dispose();

            query = sqlDebitos + " AND ITE.VLDBCD < 0 ";
            dataReader = Conexao.Connection.SelectReader(query);
            if (!dataReader.IsEmpty)
                credito = dataReader.FieldByName("VLDBCD").AsDecimal;
            dataReader.Close(); 
            dataReader.Dispose();

            // Credits are negated to a positive amount. Example: Saldo 100, debits summing 30 and
            // credits summing -20 give SaldoPrevistoTemp 100 + 20 - 30 = 90 and SaldoOficialTemp
            // 100 - 30 = 70, so the official figure leaves credits out.
            SaldoPrevistoTemp = Saldo + (credito * -1) - debito;
            SaldoOficialTemp = Saldo - debito;

            // With the profile flag at "1" the net movement is kept (20 - 30 = -10 in the example
            // above); with any other value only the debit total, 30, is kept.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoManterSaldoDebitoCredito == "1")
            {
                DebitoCreditoTemp = (credito * -1) - debito;
            }
            else
            {
                DebitoCreditoTemp = debito;
            }
        }

        /// <summary>
        /// Same calculation as the private refresh, except that the order join has no IDORCA
        /// condition, so orders count whatever their IDORCA value.
        /// </summary>
        public void AtualizaSaldoDebitoCreditoTemporarioPedidoOrcamento(string codPedido, string codProduto, string codDerivacao, string codEquipe)
        {
            string sqlDebitos =
                " SELECT SUM(ITE.VLDBCD) AS VLDBCD" +
                "    FROM TMVSITE ITE INNER JOIN TMVSCAB CAB " +
                "    ON (CAB.CDPED  = ITE.CDPED AND " +
                "    CAB.IDCTPE = '0' AND " +
                (codPedido != "" ? " CAB.CDPED = '" + TrataAspas(codPedido) + "' AND " : "") +
                "    CAB.IDSTS IN ('" + (int)ENN_StatusPedido.MINIMIZADO + "', '" + (int)ENN_StatusPedido.ABERTO + "')) " +
                " WHERE CAB.CDEQP = '" + TrataAspas(codEquipe) + "'" +
                "   AND ITE.IDPROM = '0' " +
                "   AND ITE.CDPOCO = '0' ";

            string query = sqlDebitos + " AND ITE.VLDBCD > 0 ";

            DebitoCreditoTemp = 0;
            SaldoOficialTemp = 0;
            SaldoPrevistoTemp = 0;

            decimal debito = 0;
            decimal credito = 0;

            Ldx_DbDataReader dataReader = Conexao.Connection.SelectReader(query);
            if (!dataReader.IsEmpty)
                debito = dataReader.FieldByName("VLDBCD").AsDecimal;
            dataReader.Close(); 
            dataReader.Dispose();

            query = sqlDebitos + " AND ITE.VLDBCD < 0 ";
            dataReader = Conexao.Connection.SelectReader(query);
            if (!dataReader.IsEmpty)
                credito = dataReader.FieldByName("VLDBCD").AsDecimal;
            dataReader.Close();
            dataReader.Dispose();

            SaldoPrevistoTemp = Saldo + (credito * -1) - debito;
            SaldoOficialTemp = Saldo - debito;

            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoManterSaldoDebitoCredito == "1")
            {
                DebitoCreditoTemp = (credito * -1) - debito;
            }
            else
            {
                DebitoCreditoTemp = debito;
            }
        }

        /// <summary>
        /// Runs the chosen refresh on a fresh instance for the team, loaded without the automatic
        /// refresh, so this object's own Temp fields are not touched. It returns that instance's
        /// DebitoCreditoTemp, whose meaning follows the profile flag; an empty codPedido covers
        /// every open order of the team.
        /// </summary>
        public decimal DebitoPedido(String codPedido, String codEquipe, bool calculaPedidoOrcamento)
        {
            MD_SaldoDebitoCredito saldoDebitoCredito = new MD_SaldoDebitoCredito(codEquipe, false);
            if (calculaPedidoOrcamento)
            {
                saldoDebitoCredito.AtualizaSaldoDebitoCreditoTemporarioPedidoOrcamento(codPedido, "", "", codEquipe);
            }
            else
            {
                saldoDebitoCredito.AtualizaSaldoDebitoCreditoTemporario(codPedido, "", "", codEquipe);
            }
            return saldoDebitoCredito.DebitoCreditoTemp;
        }

        /// <summary>
        /// Unlike the refresh methods, this query has no team filter. A non-empty code sums only
        /// that order, while an empty code sums across every matching order. This instance's Temp
        /// fields are zeroed as a side effect and are not refilled.
        /// </summary>
        public decimal CalculaDebitoCreditoPedido(string codPedido)
        {
            string sqlDebitos =
                " SELECT SUM(ITE.VLDBCD) AS VLDBCD" +
                "  FROM TMVSITE ITE " +
                "       INNER JOIN TMVSCAB CAB " +
                "         ON (CAB.CDPED  = ITE.CDPED AND " +
                "              CAB.IDORCA = '0' AND " +
                "              CAB.IDCTPE = '0' AND " +
                (codPedido != "" ? " CAB.CDPED = '" + TrataAspas(codPedido) + "' AND " : "") +
                "             CAB.IDSTS IN ('" + (int)ENN_StatusPedido.MINIMIZADO + "', '" + (int)ENN_StatusPedido.ABERTO + "')) " +
                " WHERE ITE.IDPROM = '0' " +
                "       AND ITE.CDPOCO = '0' ";

            string query = sqlDebitos + " AND ITE.VLDBCD > 0 ";

            DebitoCreditoTemp = 0;
            SaldoOficialTemp = 0;
            SaldoPrevistoTemp = 0;

            decimal debito = 0;
            decimal credito = 0;

            Ldx_DbDataReader dataReader = Conexao.Connection.SelectReader(query);
            if (!dataReader.IsEmpty)
                debito = dataReader.FieldByName("VLDBCD").AsDecimal;
            dataReader.Close(); dataReader.Dispose();

            query = sqlDebitos + " AND ITE.VLDBCD < 0 ";
            dataReader = Conexao.Connection.SelectReader(query);
            if (!dataReader.IsEmpty)
                credito = dataReader.FieldByName("VLDBCD").AsDecimal;

            // With the incentive option on, the order's incentive is added as a further credit,
            // and because credits are negative it is subtracted here. Example: debits 30, credits
            // -20 and incentive 5 give credito -25 and a result of 25 - 30 = -5.
            if(MDN_GlobalVars.ParametrosPerfil.IdfUtilizaIncentivoDC)
                credito += MD_Incentivo.CalculaIncentivoPedido(codPedido) * -1;

            dataReader.Close(); dataReader.Dispose();

            // Returns net movement, credits minus debits, whatever the value of
            // IdfTipoManterSaldoDebitoCredito.
            return (credito * -1) - debito;
        }

        /// <summary>
        /// Same as CalculaDebitoCreditoPedido, but without the IDORCA condition on the order join.
        /// </summary>
        public decimal CalculaDebitoCreditoPedidoOrcamento(string codPedido)
        {
            string sqlDebitos =
                " SELECT SUM(ITE.VLDBCD) AS VLDBCD" +
                "  FROM TMVSITE ITE " +
                "       INNER JOIN TMVSCAB CAB " +
                "         ON (CAB.CDPED  = ITE.CDPED AND " +
                "              CAB.IDCTPE = '0' AND " +
                (codPedido != "" ? " CAB.CDPED = '" + TrataAspas(codPedido) + "' AND " : "") +
                "             CAB.IDSTS IN ('" + (int)ENN_StatusPedido.MINIMIZADO + "', '" + (int)ENN_StatusPedido.ABERTO + "')) " +
                " WHERE ITE.IDPROM = '0' " +
                "       AND ITE.CDPOCO = '0' ";

            string query = sqlDebitos + " AND ITE.VLDBCD > 0 ";

            DebitoCreditoTemp = 0;
            SaldoOficialTemp = 0;
            SaldoPrevistoTemp = 0;

            decimal debito = 0;
            decimal credito = 0;

            Ldx_DbDataReader dataReader = Conexao.Connection.SelectReader(query);
            if (!dataReader.IsEmpty)
                debito = dataReader.FieldByName("VLDBCD").AsDecimal;
            dataReader.Close(); dataReader.Dispose();

            query = sqlDebitos + " AND ITE.VLDBCD < 0 ";
            dataReader = Conexao.Connection.SelectReader(query);
            if (!dataReader.IsEmpty)
                credito = dataReader.FieldByName("VLDBCD").AsDecimal;

            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaIncentivoDC)
                credito += MD_Incentivo.CalculaIncentivoPedido(codPedido) * -1;

            dataReader.Close(); dataReader.Dispose();

            return (credito * -1) - debito;
        }

        /// <summary>
        /// Works on a fresh instance over every open order of the team (empty order code). It
        /// returns the projected balance when the profile flag is "1" and the official one
        /// otherwise, which is 90 or 70 with the example figures.
        /// </summary>
        public decimal SaldoTotalSemProduto(string codProduto, string codDerivacao, string codEquipe, bool calculaPedidoOrcamento)
        {
            MD_SaldoDebitoCredito saldoDebitoCredito = new MD_SaldoDebitoCredito(codEquipe, false);
            if (!calculaPedidoOrcamento)
            {
                saldoDebitoCredito.AtualizaSaldoDebitoCreditoTemporario("", codProduto, codDerivacao, codEquipe);
            }
            else
            {
                saldoDebitoCredito.AtualizaSaldoDebitoCreditoTemporarioPedidoOrcamento("", codProduto, codDerivacao, codEquipe);
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoManterSaldoDebitoCredito == "1")
            {
                return saldoDebitoCredito.SaldoPrevistoTemp;
            }
            else
            {
                return saldoDebitoCredito.SaldoOficialTemp;
            }
        }

        /// <summary>
        /// Copies a Temp field, which is zero unless a refresh ran on this instance. Setting "0"
        /// writes the projected figure and "1" the official figure into Saldo, SaldoOficial,
        /// SaldoPrevisto and the team's VlrSaldo; any other setting changes no value but still
        /// saves.
        /// </summary>
        public bool ConsolidaSaldo()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoSaldoConsolidade == "0")
            {
                Saldo = SaldoPrevistoTemp;
                SaldoOficial = SaldoPrevistoTemp;
                SaldoPrevisto = SaldoPrevistoTemp;
                Equipe.VlrSaldo = SaldoPrevistoTemp;
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfTipoSaldoConsolidade == "1")
            {
                Saldo = SaldoOficialTemp;
                SaldoPrevisto = SaldoOficialTemp;
                SaldoOficial = SaldoOficialTemp;
                Equipe.VlrSaldo = SaldoOficialTemp;
            }


            // The team is saved first. If that save reports no affected rows, the short-circuit
            // skips saving this row. Either failure writes a log entry and returns false.
            if (Equipe.Update() <= 0 || Update() <= 0)
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.DESCARREGAR, ENN_AcaoDireito.EDITAR, "SALDO DÉBITO/CRÉDITO");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reconciles each team's stored row with the team's VlrSaldo at load time. With
        /// cargaCompleta true, a team is reset when it has no row or the load date is later than
        /// the stored date, and on the same day only if IdfAtualizaSaldoCarregamento is on; a
        /// stored date after the load date leaves the row alone. With cargaCompleta false, a team
        /// is reset only when that profile flag is on.
        /// </summary>
        public static void AtualizarTabelaSaldoDebitoCredito(bool cargaCompleta)
        {
            MDN_GlobalVars.EscreveLogGeral("Inicia atualização do saldo debito/credito", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            MD_Equipe equipe = new MD_Equipe();

            MDN_GlobalVars.EscreveLogGeral("Seleciona todas as equipes para atualizar o saldo debito/credito", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // RecordCount is checked before the do/while because the loop body reads the current
            // row before the first Next call.
            Ldx_DbDataTable dataTable = equipe.RetrieveALL();

            if (dataTable.RecordCount > 0)
            {
                MDN_GlobalVars.EscreveLogGeral("Encontrou equipes para atualizar o saldo debito/credito", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                dataTable.First();
                do
                {
                    MDN_GlobalVars.EscreveLogGeral("Equipe para atualizar o saldo debito/credito: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                    // Built with the refresh enabled, so Load runs for each team and the Temp
                    // fields are computed whenever a row already exists.
                    MD_SaldoDebitoCredito mD_SaldoDebitoCredito = new MD_SaldoDebitoCredito(dataTable.FieldByName("CDEQP").AsString, true);

                    MDN_GlobalVars.EscreveLogGeral("Verifica se é carga completa. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                    if (cargaCompleta)
                    {
                        MDN_GlobalVars.EscreveLogGeral("Carga completa. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        if (mD_SaldoDebitoCredito.IsEmpty)
                        {
                            MDN_GlobalVars.EscreveLogGeral("Não existe saldo debito/credito, primeira carga do dia. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        }
                        else
                        {
                            MDN_GlobalVars.EscreveLogGeral("Existe saldo, verifica se a data da carga é maior que a data de atualização do saldo. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            MDN_GlobalVars.EscreveLogGeral("Data da carga: " + MDN_GlobalVars.ParametrosGlobais.DataCarga.Date + ", data de atualização do saldo: " + mD_SaldoDebitoCredito.DataAtualizacao.Date + ". Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                            if (MDN_GlobalVars.ParametrosGlobais.DataCarga.Date > mD_SaldoDebitoCredito.DataAtualizacao.Date)
                            {
                                MDN_GlobalVars.EscreveLogGeral("Data da carga é maior que a data de atualização do saldo, então é a primeira carga do dia. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            }
                            else
                            {
                                MDN_GlobalVars.EscreveLogGeral("Data da carga é menor ou igual que a data de atualização do saldo, então não é a primeira carga do dia. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            }
                        }

                        // Dates are compared without their time part. Example: a stored date of
                        // day D and a load date of day D+1 make this the first load of the day,
                        // while both on day D fall to the next branch.
                        if (mD_SaldoDebitoCredito.IsEmpty || MDN_GlobalVars.ParametrosGlobais.DataCarga.Date > mD_SaldoDebitoCredito.DataAtualizacao.Date)
                        {
                            MDN_GlobalVars.EscreveLogGeral("Primeira carga do dia. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            MDN_GlobalVars.EscreveLogGeral("Valor do saldo: " + mD_SaldoDebitoCredito.Equipe.VlrSaldo + ", data de atualização do saldo: " + MDN_GlobalVars.ParametrosGlobais.DataCarga + ". Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                            // All three stored figures restart from the team's VlrSaldo and the
                            // date becomes the load date, which makes later loads on the same day
                            // skip this branch.
                            mD_SaldoDebitoCredito.Saldo = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.SaldoOficial = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.SaldoPrevisto = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.DataAtualizacao = MDN_GlobalVars.ParametrosGlobais.DataCarga;

                            // Inserts when no row was loaded and updates the existing row
                            // otherwise.
                            if (mD_SaldoDebitoCredito.IsEmpty)
                            {
                                MDN_GlobalVars.EscreveLogGeral("(INSERT) Insere os valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                                mD_SaldoDebitoCredito.Insert();
                                MDN_GlobalVars.EscreveLogGeral("(INSERT) Sucesso ao inserir os valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            }
                            else
                            {
                                MDN_GlobalVars.EscreveLogGeral("(UPDATE) Atualiza os valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                                mD_SaldoDebitoCredito.Update();
                                MDN_GlobalVars.EscreveLogGeral("(UPDATE) Sucesso ao atualizar os valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            }
                        }
                        else if (MDN_GlobalVars.ParametrosGlobais.DataCarga.Date == mD_SaldoDebitoCredito.DataAtualizacao.Date && MDN_GlobalVars.ParametrosPerfil.IdfAtualizaSaldoCarregamento)
                        {
                            MDN_GlobalVars.EscreveLogGeral("Data da carga é igual a data de atualização do saldo e, atualiza o saldo no carregamento. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            MDN_GlobalVars.EscreveLogGeral("Valor do saldo: " + mD_SaldoDebitoCredito.Equipe.VlrSaldo + ", data de atualização do saldo: " + MDN_GlobalVars.ParametrosGlobais.DataCarga + ". Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                            mD_SaldoDebitoCredito.Saldo = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.SaldoOficial = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.SaldoPrevisto = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.DataAtualizacao = MDN_GlobalVars.ParametrosGlobais.DataCarga;
                            MDN_GlobalVars.EscreveLogGeral("(UPDATE) Atualiza os valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            mD_SaldoDebitoCredito.Update();
                            MDN_GlobalVars.EscreveLogGeral("(UPDATE) Sucesso ao atualizar os valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        }
                    }
                    else
                    {
                        MDN_GlobalVars.EscreveLogGeral("Carga parcial. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        MDN_GlobalVars.EscreveLogGeral("Verifica se atualiza o saldo no carregamento. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        // Partial loads check no dates; with the flag off, the team's row is not
                        // written.
                        if (MDN_GlobalVars.ParametrosPerfil.IdfAtualizaSaldoCarregamento)
                        {
                            MDN_GlobalVars.EscreveLogGeral("Valor do saldo: " + mD_SaldoDebitoCredito.Equipe.VlrSaldo + ", data de atualização do saldo: " + MDN_GlobalVars.ParametrosGlobais.DataCarga + ". Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                            mD_SaldoDebitoCredito.Saldo = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.SaldoOficial = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.SaldoPrevisto = mD_SaldoDebitoCredito.Equipe.VlrSaldo;
                            mD_SaldoDebitoCredito.DataAtualizacao = MDN_GlobalVars.ParametrosGlobais.DataCarga;
                            MDN_GlobalVars.EscreveLogGeral("(UPDATE) Atualiza os valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                            mD_SaldoDebitoCredito.Update();
                            MDN_GlobalVars.EscreveLogGeral("(UPDATE) Sucesso ao atualizar os valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        }
                    }

                    MDN_GlobalVars.EscreveLogGeral("Finalizou atualização dos valores do saldo debito/credito. Equipe: " + dataTable.FieldByName("CDEQP").AsString, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                    MDN_GlobalVars.EscreveLogGeral("------ PROXIMA EQUIPE ------", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                } while (dataTable.Next());

                dataTable.Dispose();
            }
        }

        /// <summary>
        /// nome_tabela is assigned inside the constructor call, so the caller receives TMVSSALDO
        /// even when OpenUpgradeTable fails; the engine is disposed on both paths.
        /// </summary>
        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable engineTable = new Ldx_EngineTable(Conexao.Connection, nome_tabela = "TMVSSALDO");
            // Column names here must stay equal to those in the constructor's AddField calls,
            // because the model maps its fields to them by name.
            engineTable.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            engineTable.AddField(new Ldx_Field("SALDO", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            engineTable.AddField(new Ldx_Field("DATA", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "0", false, false));

            engineTable.AddField(new Ldx_Field("OFICIAL", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            engineTable.AddField(new Ldx_Field("PREVISTO", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));

            if (!engineTable.OpenUpgradeTable())
            { engineTable.Dispose(); return false; }
            engineTable.Dispose();
            return true;
        }
    }
}
