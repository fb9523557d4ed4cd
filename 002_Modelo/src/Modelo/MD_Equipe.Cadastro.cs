/*
 * Maps one row of the team table TMVSEQP onto private fields, exposes them as mostly read-only
 * properties, and runs the team-level counts, lists and flags used by the unload and report
 * screens. The default constructor builds the column-to-field mapping, and the keyed constructor
 * sets the code and then loads the row, so the mapping must exist before any setter or Load runs.
 * Queries pass through ExecutaEscalar, which binds @pN parameters, or through
 * MD_Cliente.SelecionaSql, which uses :pN names. Several counts share SqlClientesDiaVisita and the
 * same four-value parameter layout (team code, unused slot, visit day, week).
 */
using System;
using System.Data.Common;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// Cadastro da equipe (tabela TMVSEQP): campos, construtores, criação da tabela e as contagens
    /// que a descarga e os relatórios pedem à equipe.
    /// </summary>
    public partial class MD_Equipe : ModelBase
    {
        #region Atributos
        /// <summary>
        /// The defaults ("" for codes, "0" for the flag columns, 0 for numbers) are what the
        /// getters return until Load fills the fields, so IdfSupervisor reads false and
        /// TipoUsuarioAprovaPedido reads SUPERVISOR on a new instance.
        /// </summary>
        private string _codigo = "";
        private string _nome = "";
        private string _codPai = "";
        private string _idfSupervisor = "0";
        private string _idfPreposto = "0";
        private string _imei = "";
        private string _mac = "";
        private string _versao = "";
        private string _codTabPreco = "";
        private string _codFilialPadrao = "";
        private string _codTransportadoraPadrao = "";
        private string _codGrupoProduto = "";
        private string _codTipoPlataforma = "";
        private string _tipoUsuarioAprovaPedido = "0";
        private decimal _vlrSaldo = 0;
        private decimal _vlrPedMin = 0;
        private decimal _percEncargoFrete = 0;
        private decimal _percComissaoVendedorPedido = 0;
        private decimal _percAlcadaSupervisorPePed = 0;
        private decimal _percAlcadaSupervisorTotalPed = 0;
        private int _numGruposBonif = 0;
        private string _desMarcaAparelho = "";
        private string _desModeloAparelho = "";
        private int _qtdMemoriaAparelho = 0;
        private string _desSOAparelho = "";
        private string _versaoSOAparelho = "";
        #endregion

        #region Construtores
        public MD_Equipe()
            : base(Persistencia.Conexao.Connection)
        {
            // The mapping entries name private fields by string, and the setters below look them
            // up by the same string, so renaming a field without changing both places breaks the
            // mapping or the Find calls.
            this.MappingTable = new MappingTable("TMVSEQP");

            this.MappingTable.AddField("CDEQP", "_codigo", true, true);        // Chave
            this.MappingTable.AddField("DSNOME", "_nome", false, true);
            this.MappingTable.AddField("CDPAI", "_codPai", false, true);
            this.MappingTable.AddField("IDSUP", "_idfSupervisor", false, true);
            this.MappingTable.AddField("IDPREP", "_idfPreposto", false, true);
            this.MappingTable.AddField("DSIMEI", "_imei", false, true);
            this.MappingTable.AddField("DSMAC", "_mac", false, true);
            this.MappingTable.AddField("DSVSSM", "_versao", false, true);
            this.MappingTable.AddField("CDTAB", "_codTabPreco", false, true);
            this.MappingTable.AddField("CDFILI", "_codFilialPadrao", false, true);
            this.MappingTable.AddField("CDTRAN", "_codTransportadoraPadrao", false, true);
            this.MappingTable.AddField("CDGRPR", "_codGrupoProduto", false, true);
            this.MappingTable.AddField("CDTPPL", "_codTipoPlataforma", false, true);
            this.MappingTable.AddField("IDTPAP", "_tipoUsuarioAprovaPedido", false, true);
            this.MappingTable.AddField("VLSALD", "_vlrSaldo", false, true);
            this.MappingTable.AddField("VLPDMN", "_vlrPedMin", false, true);
            this.MappingTable.AddField("PCENFR", "_percEncargoFrete", false, true);
            this.MappingTable.AddField("PCCOMI", "_percComissaoVendedorPedido", false, true);
            this.MappingTable.AddField("PCALPP", "_percAlcadaSupervisorPePed", false, true);
            this.MappingTable.AddField("PCALTP", "_percAlcadaSupervisorTotalPed", false, true);
            this.MappingTable.AddField("NUGRBN", "_numGruposBonif", false, true);
            // The five device columns are registered with false as the last argument, unlike the
            // columns above; their setters set IncField on these entries.
            this.MappingTable.AddField("DSMAAP", "_desMarcaAparelho", false, false);
            this.MappingTable.AddField("DSMOAP", "_desModeloAparelho", false, false);
            this.MappingTable.AddField("QTMEAP", "_qtdMemoriaAparelho", false, false);
            this.MappingTable.AddField("DSSOAP", "_desSOAparelho", false, false);
            this.MappingTable.AddField("DSVSAP", "_versaoSOAparelho", false, false);
        }

        /// <summary>
        /// Constroi a equipe por chave
        /// </summary>
        public MD_Equipe(string codigo)
            : this()
        {
            // Codigo is set through the property so its mapping entry is flagged before Load reads
            // the row by this key.
            this.Codigo = codigo;
            this.Load();
        }
        #endregion

        #region Propriedades
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                // Find returns null when no entry has this attribute name, and the assignment
                // would then throw, so the string must match the AddField call exactly.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string Nome
        {
            get { return _nome; }
        }

        /// <summary>
        /// Only the stored value "1" counts as supervisor; "0", empty or any other value gives
        /// false.
        /// </summary>
        public bool IdfSupervisor
        {
            get { return _idfSupervisor == "1"; }
        }

        public string Imei
        {
            get { return _imei; }
        }

        public string Mac
        {
            get { return _mac; }
        }

        public string Versao
        {
            get { return _versao; }
        }

        public string CodTabPreco
        {
            get { return _codTabPreco; }
        }

        private MD_CadFilial _filialPadrao;
        /// <summary>
        /// The branch is built on first access from the loaded branch code and cached, so later
        /// reads return the same object even if _codFilialPadrao changes.
        /// </summary>
        public MD_CadFilial FilialPadrao
        {
            get
            {
                if (_filialPadrao == null)
                    _filialPadrao = new MD_CadFilial(_codFilialPadrao);
                return _filialPadrao;
            }
        }

        private MD_CadTransportadora _transportadoraPadrao;
        /// <summary>
        /// Same lazy, cached construction as FilialPadrao, keyed by the default carrier code.
        /// </summary>
        public MD_CadTransportadora TransportadoraPadrao
        {
            get
            {
                if (_transportadoraPadrao == null)
                    _transportadoraPadrao = new MD_CadTransportadora(_codTransportadoraPadrao);
                return _transportadoraPadrao;
            }
        }

        public string CodigoGrupoProduto
        {
            get { return _codGrupoProduto; }
        }

        public string CodigoTipoPlataforma
        {
            get { return _codTipoPlataforma; }
        }

        /// <summary>
        /// "1" aprovador supervisor, "2" aprovador comercial; os demais, supervisor
        /// </summary>
        public EN_TipoUsuarioAprovacao TipoUsuarioAprovaPedido
        {
            get
            {
                if (_tipoUsuarioAprovaPedido == "1")
                    return EN_TipoUsuarioAprovacao.APROVADOR_SUPERVISOR;
                if (_tipoUsuarioAprovaPedido == "2")
                    return EN_TipoUsuarioAprovacao.APROVADOR_COMERCIAL;
                return EN_TipoUsuarioAprovacao.SUPERVISOR;
            }
        }

        public decimal VlrSaldo
        {
            get { return _vlrSaldo; }
            // Setting the balance also flags its mapping entry, the same way the device-field
            // setters do.
            set
            {
                _vlrSaldo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrSaldo").IncField = true;
            }
        }

        public decimal VlrPedMin
        {
            get { return _vlrPedMin; }
        }

        public decimal PercEncargoFrete
        {
            get { return _percEncargoFrete; }
        }

        public decimal PercComissaoVendedorPedido
        {
            get { return _percComissaoVendedorPedido; }
        }

        public decimal PercAlcadaSupervisorPePed
        {
            get { return _percAlcadaSupervisorPePed; }
        }

        public decimal PercAlcadaSupervisorTotalPed
        {
            get { return _percAlcadaSupervisorTotalPed; }
        }

        public int NumGruposBonif
        {
            get { return _numGruposBonif; }
        }

        public string DesMarcaAparelho
        {
            get { return _desMarcaAparelho; }
            set
            {
                _desMarcaAparelho = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_desMarcaAparelho").IncField = true;
            }
        }

        public string DesModeloAparelho
        {
            get { return _desModeloAparelho; }
            set
            {
                _desModeloAparelho = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_desModeloAparelho").IncField = true;
            }
        }

        public long QtdMemoriaAparelho
        {
            get { return _qtdMemoriaAparelho; }
            set
            {
                // The long value is narrowed with an explicit cast into the int backing field, so
                // the stored amount keeps int range.
                _qtdMemoriaAparelho = (int)value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdMemoriaAparelho").IncField = true;
            }
        }

        public string DesSOAparelho
        {
            get { return _desSOAparelho; }
            set
            {
                _desSOAparelho = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_desSOAparelho").IncField = true;
            }
        }

        public string VersaoSOAparelho
        {
            get { return _versaoSOAparelho; }
            set
            {
                _versaoSOAparelho = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_versaoSOAparelho").IncField = true;
            }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Cria a tabela da equipe de carga (TMVSEQPCARGA), gravada na configuração inicial antes
        /// da primeira carga; a TMVSEQP vem com a carga.
        /// </summary>
        public static bool CriaTabela(out string nome_tabela)
        {
            // The out parameter is assigned inside the constructor call, so callers get the table
            // name even when the method returns false.
            Ldx_EngineTable engineTable = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSEQPCARGA");
            engineTable.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));

            // The engine table is disposed on both paths; the result only reports whether
            // OpenUpgradeTable succeeded.
            if (!engineTable.OpenUpgradeTable())
            { engineTable.Dispose(); return false; }
            engineTable.Dispose();
            return true;
        }

        /// <summary>
        /// Exporta o registro da equipe na descarga
        /// </summary>
        public static bool Descarregar(ref MDN_LdxZFX descarga, string codEquipe)
        {
            // The team code is passed through TrataAspasSimples because it is placed inside a
            // quoted SQL literal; a null code becomes an empty string and so matches no real team.
            return descarga.Export_Attach_Table("TMVSEQP", "WHERE CDEQP = '" + Ldx_Object.TrataAspasSimples(codEquipe ?? "") + "'", "LDXED");
        }

        public bool ConsolidaSaldoDebitoCredito()
        {
            // Builds the debit/credit balance for this team's code and returns whatever its
            // ConsolidaSaldo reports.
            return new MD_SaldoDebitoCredito(this.Codigo, true).ConsolidaSaldo();
        }

        public bool ConsolidaSaldoPedidosSpot()
        {
            return new MD_SaldoSpot(this.Codigo).ConsolidaSaldo();
        }

        /// <summary>
        /// Saldo spot da equipe: o saldo atualizado recebido menos os pedidos ainda não transmitidos,
        /// fora o pedido informado (vazio considera todos)
        /// </summary>
        public decimal SaldoPedidosSpot(string codPedidoDesconsiderar)
        {
            MD_SaldoSpot saldoSpot = new MD_SaldoSpot(this.Codigo);
            // Sums the value of non-budget orders (IDORCA '0') whose status is not TRANSMITIDO,
            // leaving out the given order; with an empty argument the CDPED filter only drops
            // orders with an empty code.
            object total = ExecutaEscalar("SELECT SUM(VLPED) FROM TMVSCAB WHERE CDEQP = @p0 AND IDORCA = '0' AND IDSTS <> @p1 AND CDPED <> @p2",
                                          this.Codigo, ((int)ENN_StatusPedido.TRANSMITIDO).ToString(), codPedidoDesconsiderar ?? "");
            // SUM returns NULL when no order matches, which is treated as 0. Example: updated
            // balance 1000 and two pending orders of 300 and 200 give 500; leaving out the 200
            // order gives 700.
            return saldoSpot.VlrSaldoAtualizado - (total == null || total is DBNull ? 0 : Convert.ToDecimal(total));
        }

        /// <summary>
        /// Saldo de débito/crédito da equipe abaixo de zero, no tipo de saldo consolidado do perfil
        /// </summary>
        public bool SaldoDebitoCreditoNegativo(string codEquipe)
        {
            // Works on the team code passed in, not on this instance's Codigo; a team with no
            // balance row is never reported as negative.
            MD_SaldoDebitoCredito saldo = new MD_SaldoDebitoCredito(codEquipe, true);
            if (saldo.IsEmpty)
                return false;
            // Profile flag "1" compares the official temporary balance, any other value the
            // forecast temporary balance; exactly zero is not negative.
            return (MDN_GlobalVars.ParametrosPerfil.IdfTipoSaldoConsolidade == "1" ? saldo.SaldoOficialTemp : saldo.SaldoPrevistoTemp) < 0;
        }

        /// <summary>
        /// Pedidos da equipe (sem orçamentos); idfDiaVisita só os dos clientes do dia de visita,
        /// idfDescarregados só os que aguardam transmissão
        /// </summary>
        public int QuantidadePedidoDescarga(bool idfDiaVisita, bool idfDescarregados)
        {
            string sql = "SELECT COUNT(*) FROM TMVSCAB WHERE CDEQP = @p0 AND IDORCA = '0'";
            if (idfDescarregados)
                sql += " AND IDSTS = @p1";
            if (idfDiaVisita)
                sql += " AND CDCL IN (" + SqlClientesDiaVisita() + ")";
            // All four values are always passed, but ExecutaEscalar binds only the names present,
            // so @p1 is used only with idfDescarregados and @p2/@p3 only with idfDiaVisita (and
            // @p3 only when the profile filters by week).
            return Convert.ToInt32(ExecutaEscalar(sql, this.Codigo, ((int)ENN_StatusPedido.DESCARREGADO).ToString(),
                                                  MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1, SemanaVisita()));
        }

        public int QuantidadeClientes(ENN_StatusRegistro status)
        {
            // Counts across the whole client table by change flag IDIAE; a status with no letter
            // maps to "" and counts clients with an empty flag.
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TMVOCLI WHERE IDIAE = @p0", SiglaStatus(status)));
        }

        public int QuantidadePedidosCliente(ENN_StatusRegistro status)
        {
            // Counts non-budget orders in DESCARREGADO status whose client carries the given
            // change flag, limited to this team.
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TMVSCAB CAB INNER JOIN TMVOCLI CLI ON (CLI.CDCL = CAB.CDCL) " +
                                                  " WHERE CLI.IDIAE = @p0 AND CAB.CDEQP = @p1 AND CAB.IDORCA = '0' AND CAB.IDSTS = @p2",
                                                  SiglaStatus(status), this.Codigo, ((int)ENN_StatusPedido.DESCARREGADO).ToString()));
        }

        public int QuantidadeMotivosNaoVenda()
        {
            // Counts no-sale reasons still in status '0' across the whole table, with no team
            // filter.
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TMVSMNVCL WHERE IDSTS = '0'"));
        }

        public int QuantidadePesquisaDescarga()
        {
            // Counts survey answers in status '0' that are also marked finished (IDFIN '1').
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TPRESPPERG WHERE IDSTS = '0' AND IDFIN = '1'"));
        }

        public int QuantidadeClientesDiaVisita()
        {
            // The empty string fills slot @p1, which the visit SQL does not use, so it is not
            // bound; this keeps @p2 and @p3 aligned with the shared subquery.
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM (" + SqlClientesDiaVisita() + ")", this.Codigo, "",
                                                  MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1, SemanaVisita()));
        }

        /// <summary>
        /// Clientes do dia de visita sem pedido fechado (o mesmo critério de MD_ClientesNaoCompraram)
        /// </summary>
        public int QuantidadeClientesDiaVisitaNaoCompraram()
        {
            // Clients of the day's route with no non-budget order in status '1' are counted;
            // orders in other statuses do not make a client count as a buyer.
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM (" + SqlClientesDiaVisita() + ") " +
                                                  " WHERE CDCL NOT IN (SELECT CDCL FROM TMVSCAB WHERE IDSTS = '1' AND IDORCA = '0')",
                                                  this.Codigo, "", MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1, SemanaVisita()));
        }

        /// <summary>
        /// Há cliente do dia de visita sem pedido e sem motivo de não venda
        /// </summary>
        public bool PossuiClienteNaoVisitado()
        {
            // Any non-budget order in any status, or any no-sale reason row, removes the client;
            // the result is true as soon as one route client remains.
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM (" + SqlClientesDiaVisita() + ") " +
                                                  " WHERE CDCL NOT IN (SELECT CDCL FROM TMVSCAB WHERE IDORCA = '0') " +
                                                  "   AND CDCL NOT IN (SELECT CDCL FROM TMVSMNVCL)",
                                                  this.Codigo, "", MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1, SemanaVisita())) > 0;
        }

        /// <summary>
        /// Clientes (não excluídos) da equipe @p0 no dia @p2, na semana @p3 quando o perfil filtra semana
        /// </summary>
        private static string SqlClientesDiaVisita()
        {
            // DISTINCT counts a client once even with several visit rows, and the join leaves out
            // clients flagged 'E'. @p0 is the team, @p2 the visit day.
            return "SELECT DISTINCT VIS.CDCL AS CDCL FROM TMVOVIS VIS INNER JOIN TMVOCLI CLI ON (CLI.CDCL = VIS.CDCL AND CLI.IDIAE <> 'E') " +
                   " WHERE VIS.CDEQP = @p0 AND VIS.IDDIA = @p2" +
                   (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana ? " AND VIS.SEMANA IN ('0', @p3)" : "");
        }

        private static string SemanaVisita()
        {
            // Odd week numbers give "1" and even ones "2"; for example week 7 gives "1" and week 8
            // gives "2".
            return (MD_GlobalVars.NumeroSemana(MD_GlobalVars.DataDiaVisita) % 2 > 0 ? 1 : 2).ToString();
        }

        private static string SiglaStatus(ENN_StatusRegistro status)
        {
            // Maps the record status to the one-letter IDIAE code used in TMVOCLI; any status
            // other than the three listed returns "".
            switch (status)
            {
                case ENN_StatusRegistro.INCLUIDO:
                    return "I";
                case ENN_StatusRegistro.ALTERADO:
                    return "A";
                case ENN_StatusRegistro.EXCLUIDO:
                    return "E";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Grava a equipe informada na configuração inicial como a equipe de carga (TMVSEQPCARGA)
        /// </summary>
        public static bool AtualizaEquipeInicial(string codEquipe)
        {
            try
            {
                // The delete runs before the insert so the table holds only the newly given team
                // after success; a failure in either step is logged and reported as false instead
                // of thrown.
                ExecutaEscalar("DELETE FROM TMVSEQPCARGA");
                ExecutaEscalar("INSERT INTO TMVSEQPCARGA (CDEQP) VALUES (@p0)", codEquipe ?? "");
                return true;
            }
            catch (Exception ex)
            {
                MDN_GlobalVars.EscreveLogGeral("Erro ao gravar a equipe inicial: " + ex.Message, Ldx_Log.EN_NiveisLog.ERRO);
                return false;
            }
        }

        /// <summary>
        /// Marca (ou desmarca) na equipe do usuário que a carga completa (IDSLCC) ou parcial (IDSLCP)
        /// já foi solicitada
        /// </summary>
        public static void AtualizaStatusSolicitacaoCargaEquipe(EN_TipoSolicitacaoCarga tipo, bool idfSolicitou)
        {
            // Acts on the logged-in user's team, not on this instance. The column name comes only
            // from ColunaSolicitacaoCarga, so just IDSLCC or IDSLCP can enter the SQL text.
            ExecutaEscalar("UPDATE TMVSEQP SET " + ColunaSolicitacaoCarga(tipo) + " = @p0 WHERE CDEQP = @p1",
                           idfSolicitou ? "1" : "0", MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        public static bool VerificaEquipeSolicitouCarga(EN_TipoSolicitacaoCarga tipo)
        {
            // True when the user's team row has '1' in the column for the requested load type; a
            // missing team row gives false.
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TMVSEQP WHERE CDEQP = @p0 AND " + ColunaSolicitacaoCarga(tipo) + " = '1'",
                                                  MDN_GlobalVars.Usuario.Equipe.Codigo)) > 0;
        }

        private static string ColunaSolicitacaoCarga(EN_TipoSolicitacaoCarga tipo)
        {
            // COMPLETA selects IDSLCC; every other load type selects IDSLCP.
            return tipo == EN_TipoSolicitacaoCarga.COMPLETA ? "IDSLCC" : "IDSLCP";
        }

        /// <summary>
        /// Roteiro de pesquisa (CDROTE) da equipe
        /// </summary>
        public string CodRoteiroPesquisa()
        {
            object codigo = ExecutaEscalar("SELECT CDROTE FROM TMVSEQP WHERE CDEQP = @p0", this.Codigo);
            // No matching row (null) and a NULL column (DBNull) both return "".
            return codigo == null || codigo is DBNull ? "" : codigo.ToString();
        }

        public Ldx_DbDataTable SelecionaEquipesSupervisionadas()
        {
            // Same list without the leading "all" row.
            return SelecionaEquipesSupervisionadas(false);
        }

        /// <summary>
        /// A própria equipe e, do supervisor, as equipes que supervisiona (TMVSEQPSUP); com
        /// linhaTodos, a primeira linha é "todos" (código '-1').
        /// </summary>
        public Ldx_DbDataTable SelecionaEquipesSupervisionadas(bool linhaTodos)
        {
            // :p1 is '1' only for a supervisor, which enables the TMVSEQPSUP branch; other teams
            // get only their own row. The constant ORDEM '0' keeps the "all" row above the teams,
            // which are then sorted by name.
            return MD_Cliente.SelecionaSql((linhaTodos ? " SELECT '-1' AS CDEQP, '<Todos os Vendedores>' AS DSNOME, '0' AS ORDEM UNION " : "") +
                                           " SELECT CDEQP, DSNOME, '1' AS ORDEM FROM TMVSEQP " +
                                           "  WHERE CDEQP = :p0 OR (:p1 = '1' AND CDEQP IN (SELECT CDSUP FROM TMVSEQPSUP WHERE CDEQP = :p0)) " +
                                           "  ORDER BY ORDEM, DSNOME ",
                                           this.Codigo, this.IdfSupervisor ? "1" : "0");
        }

        /// <summary>
        /// Pedidos ainda não transmitidos (fechados ou descarregados), fora os orçamentos
        /// </summary>
        public int NumaPedidosNaoTransmitidosTransmissaoAutomatica()
        {
            // Counts non-budget orders still waiting to go out, either FECHADO or DESCARREGADO.
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TMVSCAB WHERE CDEQP = @p0 AND IDORCA = '0' AND IDSTS IN (@p1, @p2)",
                                                  this.Codigo, ((int)ENN_StatusPedido.FECHADO).ToString(), ((int)ENN_StatusPedido.DESCARREGADO).ToString()));
        }

        /// <summary>
        /// Pedidos que ficaram abertos (não encerrados) da equipe
        /// </summary>
        public Ldx_DbDataTable SelecionaPedidosAbertos()
        {
            // The order code is cast to integer for sorting so "10" comes after "9" instead of
            // after "1".
            return MD_Cliente.SelecionaSql(" SELECT CDPED FROM TMVSCAB WHERE CDEQP = :p0 AND IDSTS = :p1 ORDER BY CAST(CDPED AS INTEGER) ",
                                           this.Codigo, ((int)ENN_StatusPedido.ABERTO).ToString());
        }

        /// <summary>
        /// Clientes do dia de visita atendidos (com pedido ou motivo de não venda) e não atendidos,
        /// e os clientes atendidos fora do roteiro do dia
        /// </summary>
        public void StatusClientesVisita(ref Int32 AComVisita, ref Int32 SemVisita, ref Int32 ForaDeRota)
        {
            // UNION removes duplicates, so a client with both an order and a no-sale reason counts
            // once as served.
            string atendidos = "SELECT CDCL FROM TMVSCAB WHERE IDORCA = '0' UNION SELECT CDCL FROM TMVSMNVCL";
            object[] valores = { this.Codigo, "", MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1, SemanaVisita() };
            AComVisita = Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM (" + SqlClientesDiaVisita() + ") WHERE CDCL IN (" + atendidos + ")", valores));
            // Not-served is the route total minus the served count, so both queries must use the
            // same visit day and week. Example: 10 route clients with 6 served gives SemVisita 4.
            SemVisita = QuantidadeClientesDiaVisita() - AComVisita;
            // Counts served clients that are not on the day's route, reusing the same four values
            // so the subquery binds identically.
            ForaDeRota = Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM (" + atendidos + ") WHERE CDCL NOT IN (" + SqlClientesDiaVisita() + ")", valores));
        }

        /// <summary>
        /// Pedidos da equipe para o status de pedidos: busca por código do cliente, razão ou fantasia
        /// e, com idfBuscaData, pelo período do pedido
        /// </summary>
        public Ldx_DbDataTable ListaCabPedStatus(ENN_TipoFiltroRetorno tipoBusca, string busca, bool idfBuscaData, DateTime dataInicial, DateTime dataFinal)
        {
            // The order date is stored as Unix time and converted in the SELECT; the CASE labels
            // use the status codes bound as :p4 to :p7, and any other status shows as 'Aberto'.
            string sql = " SELECT CAB.CDPED AS CDPED, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("CAB.DTPED") + " AS DTPED, " +
                         "        CAB.VLPED AS VLPED, CAB.VLFINA AS VLFINA, CLI.DSRAZ AS DSRAZ, CLI.DSFAN AS DSFAN, " +
                         "        IFNULL(CND.DSCNPG, CAB.CDCNPG) AS DSCNPG, IFNULL(FRM.DSFRM, CAB.CDFRM) AS DSFRM, " +
                         "        (CASE CAB.IDSTS WHEN :p4 THEN 'Fechado' WHEN :p5 THEN 'Transmitido' WHEN :p6 THEN 'Descarregado' " +
                         "                        WHEN :p7 THEN 'Transmitido parcialmente' ELSE 'Aberto' END) AS STATUS, " +
                         "        (SELECT COUNT(*) FROM TMVSITE ITE WHERE ITE.CDPED = CAB.CDPED AND IFNULL(ITE.CDPRBR, '') <> '') AS IT_BONIFICADOS " +
                         "   FROM TMVSCAB CAB " +
                         "        INNER JOIN TMVOCLI CLI ON (CLI.CDCL = CAB.CDCL) " +
                         "        LEFT JOIN TMVOCNDPGTO CND ON (CND.CDCNPG = CAB.CDCNPG) " +
                         "        LEFT JOIN TMVOFORMASPGTO FRM ON (FRM.CDFRM = CAB.CDFRM) " +
                         "  WHERE CAB.CDEQP = :p0 AND CAB.IDORCA = '0' ";
            // CODIGO matches the client code exactly, RAZAO and FANTASIA match any part of the
            // name; any other filter type adds no text condition.
            if (tipoBusca == ENN_TipoFiltroRetorno.CODIGO)
                sql += " AND CAB.CDCL = :p1 ";
            else if (tipoBusca == ENN_TipoFiltroRetorno.RAZAO)
                sql += " AND CLI.DSRAZ LIKE '%' || :p1 || '%' ";
            else if (tipoBusca == ENN_TipoFiltroRetorno.FANTASIA)
                sql += " AND CLI.DSFAN LIKE '%' || :p1 || '%' ";
            // The bounds are text date-times converted to Unix seconds by STRFTIME('%s'), matching
            // the stored DTPED.
            if (idfBuscaData)
                sql += " AND CAB.DTPED BETWEEN STRFTIME('%s', :p2) AND STRFTIME('%s', :p3) ";
            sql += " ORDER BY CAB.DTPED DESC ";

            // The start is cut to midnight of dataInicial and the end set to one second before the
            // next midnight, so a final date D includes all of D up to 23:59:59. :p1 is always
            // passed, as an empty string when busca is null.
            Ldx_DbDataTable dt = MD_Cliente.SelecionaSql(sql, this.Codigo, busca ?? "",
                                                         dataInicial.Date.ToString("yyyy-MM-dd HH:mm:ss"), dataFinal.Date.AddDays(1).AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss"),
                                                         ((int)ENN_StatusPedido.FECHADO).ToString(), ((int)ENN_StatusPedido.TRANSMITIDO).ToString(),
                                                         ((int)ENN_StatusPedido.DESCARREGADO).ToString(), ((int)ENN_StatusPedido.TRANSMITIDO_PARCIALMENTE).ToString());
            dt.TableName = "TMVSCAB";
            return dt;
        }

        /// <summary>
        /// Itens do pedido para o status de pedidos, com o desconto do pé do pedido rateado (DESCPE)
        /// </summary>
        public Ldx_DbDataTable ListaItensPedStatus(string codPedido)
        {
            // IFNULL falls back to the text stored on the item when the product is no longer in
            // TMVOPROD, and a missing payment term shows its code instead of a description.
            Ldx_DbDataTable dt = MD_Cliente.SelecionaSql(
                " SELECT ITE.CDPED AS CDPED, ITE.CDPROD AS CDPROD, ITE.CDDRV AS CDDRV, IFNULL(PRO.DSITEM, ITE.DSITEM) AS DSITEM, " +
                "        IFNULL(PRO.DSDRV, ITE.DSDRV) AS DSDRV, PRO.CDSKU AS CDSKU, ITE.DSUNID AS DSUNID, ITE.QTDVND AS QTDVND, " +
                "        ITE.PCDSAC AS PCDSAC, ITE.VLTAB AS VLTAB, ITE.VLVEND AS VLVEND, ITE.VLTOT AS VLTOT, ITE.CDPOCO AS CDPOCO, " +
                "        IFNULL(CND.DSCNPG, ITE.CDCNPG) AS DSCNPG, ITE.VLDPAC AS VLDPAC, " +
                "        (CASE WHEN CAB.VLPED > 0 THEN ITE.VLTOT * IFNULL(CAB.VLDSPP, 0) / CAB.VLPED ELSE 0 END) AS DESCPE, " +
                "        (CASE WHEN IFNULL(ITE.CDPRBR, '') <> '' THEN 1 ELSE 0 END) AS IT_BONIFICADO " +
                "   FROM TMVSITE ITE " +
                "        INNER JOIN TMVSCAB CAB ON (CAB.CDPED = ITE.CDPED) " +
                "        LEFT JOIN TMVOPROD PRO ON (PRO.CDPROD = ITE.CDPROD AND PRO.CDDRV = ITE.CDDRV) " +
                "        LEFT JOIN TMVOCNDPGTO CND ON (CND.CDCNPG = ITE.CDCNPG) " +
                "  WHERE ITE.CDPED = :p0 " +
                "  ORDER BY DSITEM, DSDRV ", codPedido ?? "");
            dt.TableName = "TMVSITE";
            return dt;
        }

        /// <summary>
        /// Notas fiscais (TMVOCNFS) do período, uma linha por nota, com os filtros de
        /// SelecionaPedidosFaturados: listas SQL já montadas pela tela, "-1" considera todos
        /// </summary>
        public Ldx_DbDataTable SelecionaPedidosFaturadosCompletos(DateTime dataInicio, DateTime dataFim, string equipe, string cidade, string cliente, string operacao, bool exibePedidos, string uf, bool exibeCidade, bool completos)
        {
            // Each value column is selected twice, once plain and once with the _AND suffix, and
            // VLNF a third time as VALOR.
            string comando = " SELECT CAB.CDNF AS CDNF, CAB.CDNF AS CDNF_AND, EQP.DSNOME AS DSNOME, EQP.DSNOME AS DSNOME_AND, CLI.DSRAZ AS DSRAZ, CLI.DSRAZ AS DSRAZ_AND, " +
                             "        CAB.DSSITU AS DSSITU, CAB.DSSITU AS DSSITU_AND, CAB.DSMOTO AS DSMOTO, CAB.DSMOTO AS DSMOTO_AND, CAB.VLNF AS VLNF, CAB.VLNF AS VLNF_AND, CAB.VLNF AS VALOR, " +
                             Persistencia.Conexao.Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DATA, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DATA_AND " +
                             " FROM TMVOCNFS CAB INNER JOIN TMVSEQP EQP ON (EQP.CDEQP = CAB.CDEQP) INNER JOIN TMVOCLI CLI ON (CLI.CDCL = CAB.CDCL) ";
            // With the city table in use, the city and state values are written straight into the
            // join; without it, cidade is used below as a list of city names. Either way "-1"
            // skips the city filter.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "-1")
                comando += " INNER JOIN TMVOCIDADE CID ON (CID.CDCID = CLI.CDCIDP AND CID.DSUF = CLI.DSUFP AND CID.CDCID = " + cidade + " AND CID.DSUF = " + uf + ") ";
            // "-1" for equipe expands to every team in TMVSEQP; otherwise the text is used as the
            // IN list.
            comando += " WHERE CAB.CDEQP IN (" + (equipe == "-1" ? " SELECT CDEQP FROM TMVSEQP " : equipe) + ") ";
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && cidade != "-1")
                comando += " AND CLI.DSCIDP IN (" + cidade + ") ";
            if (cliente != "" && cliente != "-1")
                comando += " AND CAB.CDCL IN (" + cliente + ") ";
            if (operacao != "")
                comando += " AND CAB.CDCNPG IN (SELECT CDCNPG FROM TMVOCNDPGTO WHERE IDTPCN IN (" + operacao + ")) ";
            // Both bounds are converted from the date part only, and the issue date is compared
            // inclusively against them.
            comando += " AND CAB.DTEMIS >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataInicio.Date) + " AND CAB.DTEMIS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(dataFim.Date) +
                       " ORDER BY EQP.DSNOME, CLI.DSRAZ, CAB.DTEMIS ";

            // AfterFillData_DATA is passed as the fill callback so the DATA column is declared as
            // date-time after the rows are read.
            return Persistencia.Conexao.Connection.SelectTable(comando, "TMVOCNFS", AfterFillData_DATA);
        }

        /// <summary>
        /// A coluna DATA vem do SQL já convertida de data Unix; é declarada de novo como data-hora
        /// </summary>
        private void AfterFillData_DATA(Ldx_DbDataTable DT)
        {
            DT.AddCollumn("DATA", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        private void AfterFillData_TMVODBCRED(Ldx_DbDataTable DT)
        {
            // Declares DTPED as a date-time column, in the same way as AfterFillData_DATA does for
            // DATA.
            DT.AddCollumn("DTPED", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Executa um SELECT de um valor, com os valores como parâmetros @p0, @p1...
        /// </summary>
        private static object ExecutaEscalar(string sql, params object[] valores)
        {
            // The command runs on the shared connection and joins its current transaction, so
            // calls made inside an open transaction see and share its uncommitted changes.
            using (DbCommand cmd = Persistencia.Conexao.Connection.Connection.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Transaction = Persistencia.Conexao.Connection.Transaction;
                for (int i = 0; i < valores.Length; i++)
                {
                    // Only values whose name occurs in the SQL are bound; this lets callers pass
                    // one fixed value list to queries that use just some of the names. Example:
                    // with the week filter off, "@p3" is absent and the week value is skipped.
                    if (sql.IndexOf("@p" + i) < 0)
                        continue;
                    DbParameter parametro = cmd.CreateParameter();
                    parametro.ParameterName = "@p" + i;
                    parametro.Value = valores[i];
                    cmd.Parameters.Add(parametro);
                }
                // Returns the first column of the first row, or null when there is none; for
                // UPDATE, INSERT and DELETE the result is ignored by the callers.
                return cmd.ExecuteScalar();
            }
        }
        #endregion
    }
}
