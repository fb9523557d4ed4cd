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
        private long _qtdMemoriaAparelho = 0;
        private string _desSOAparelho = "";
        private string _versaoSOAparelho = "";
        #endregion

        #region Construtores
        public MD_Equipe()
            : base(Persistencia.Conexao.Connection)
        {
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
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string Nome
        {
            get { return _nome; }
        }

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
                _qtdMemoriaAparelho = value;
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
        public static bool CriaTabela(out string nome_tabela)
        {
            Ldx_EngineTable engineTable = new Ldx_EngineTable(Persistencia.Conexao.Connection, nome_tabela = "TMVSEQP");
            engineTable.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));
            engineTable.AddField(new Ldx_Field("DSNOME", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("CDPAI", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("IDSUP", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("IDPREP", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("DSIMEI", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("DSMAC", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("DSVSSM", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("CDTAB", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("CDFILI", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("CDTRAN", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("CDGRPR", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("CDTPPL", Ldx_Enum.DataTypes.String, 5, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("IDTPAP", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("VLSALD", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("VLPDMN", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("PCENFR", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("PCCOMI", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("PCALPP", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("PCALTP", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("NUGRBN", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("DSMAAP", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("DSMOAP", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("QTMEAP", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", false, false));
            engineTable.AddField(new Ldx_Field("DSSOAP", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            engineTable.AddField(new Ldx_Field("DSVSAP", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));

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
            return descarga.Export_Attach_Table("TMVSEQP", "WHERE CDEQP = '" + Ldx_Object.TrataAspasSimples(codEquipe ?? "") + "'", "LDXED");
        }

        public bool ConsolidaSaldoDebitoCredito()
        {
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
            object total = ExecutaEscalar("SELECT SUM(VLPED) FROM TMVSCAB WHERE CDEQP = @p0 AND IDORCA = '0' AND IDSTS <> @p1 AND CDPED <> @p2",
                                          this.Codigo, ((int)ENN_StatusPedido.TRANSMITIDO).ToString(), codPedidoDesconsiderar ?? "");
            return saldoSpot.VlrSaldoAtualizado - (total == null || total is DBNull ? 0 : Convert.ToDecimal(total));
        }

        /// <summary>
        /// Saldo de débito/crédito da equipe abaixo de zero, no tipo de saldo consolidado do perfil
        /// </summary>
        public bool SaldoDebitoCreditoNegativo(string codEquipe)
        {
            MD_SaldoDebitoCredito saldo = new MD_SaldoDebitoCredito(codEquipe, true);
            if (saldo.IsEmpty)
                return false;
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
            return Convert.ToInt32(ExecutaEscalar(sql, this.Codigo, ((int)ENN_StatusPedido.DESCARREGADO).ToString(),
                                                  MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1, SemanaVisita()));
        }

        public int QuantidadeClientes(ENN_StatusRegistro status)
        {
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TMVOCLI WHERE IDIAE = @p0", SiglaStatus(status)));
        }

        public int QuantidadePedidosCliente(ENN_StatusRegistro status)
        {
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TMVSCAB CAB INNER JOIN TMVOCLI CLI ON (CLI.CDCL = CAB.CDCL) " +
                                                  " WHERE CLI.IDIAE = @p0 AND CAB.CDEQP = @p1 AND CAB.IDORCA = '0' AND CAB.IDSTS = @p2",
                                                  SiglaStatus(status), this.Codigo, ((int)ENN_StatusPedido.DESCARREGADO).ToString()));
        }

        public int QuantidadeMotivosNaoVenda()
        {
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TMVSMNVCL WHERE IDSTS = '0'"));
        }

        public int QuantidadePesquisaDescarga()
        {
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM TPRESPPERG WHERE IDSTS = '0' AND IDFIN = '1'"));
        }

        public int QuantidadeClientesDiaVisita()
        {
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM (" + SqlClientesDiaVisita() + ")", this.Codigo, "",
                                                  MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1, SemanaVisita()));
        }

        /// <summary>
        /// Clientes do dia de visita sem pedido fechado (o mesmo critério de MD_ClientesNaoCompraram)
        /// </summary>
        public int QuantidadeClientesDiaVisitaNaoCompraram()
        {
            return Convert.ToInt32(ExecutaEscalar("SELECT COUNT(*) FROM (" + SqlClientesDiaVisita() + ") " +
                                                  " WHERE CDCL NOT IN (SELECT CDCL FROM TMVSCAB WHERE IDSTS = '1' AND IDORCA = '0')",
                                                  this.Codigo, "", MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1, SemanaVisita()));
        }

        /// <summary>
        /// Há cliente do dia de visita sem pedido e sem motivo de não venda
        /// </summary>
        public bool PossuiClienteNaoVisitado()
        {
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
            return "SELECT DISTINCT VIS.CDCL AS CDCL FROM TMVOVIS VIS INNER JOIN TMVOCLI CLI ON (CLI.CDCL = VIS.CDCL AND CLI.IDIAE <> 'E') " +
                   " WHERE VIS.CDEQP = @p0 AND VIS.IDDIA = @p2" +
                   (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana ? " AND VIS.SEMANA IN ('0', @p3)" : "");
        }

        private static string SemanaVisita()
        {
            return (MD_GlobalVars.NumeroSemana(MD_GlobalVars.DataDiaVisita) % 2 > 0 ? 1 : 2).ToString();
        }

        private static string SiglaStatus(ENN_StatusRegistro status)
        {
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
        /// A coluna DATA vem do SQL já convertida de data Unix; é declarada de novo como data-hora
        /// </summary>
        private void AfterFillData_DATA(Ldx_DbDataTable DT)
        {
            DT.AddCollumn("DATA", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        private void AfterFillData_TMVODBCRED(Ldx_DbDataTable DT)
        {
            DT.AddCollumn("DTPED", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Executa um SELECT de um valor, com os valores como parâmetros @p0, @p1...
        /// </summary>
        private static object ExecutaEscalar(string sql, params object[] valores)
        {
            using (DbCommand cmd = Persistencia.Conexao.Connection.Connection.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Transaction = Persistencia.Conexao.Connection.Transaction;
                for (int i = 0; i < valores.Length; i++)
                {
                    if (sql.IndexOf("@p" + i) < 0)
                        continue;
                    DbParameter parametro = cmd.CreateParameter();
                    parametro.ParameterName = "@p" + i;
                    parametro.Value = valores[i];
                    cmd.Parameters.Add(parametro);
                }
                return cmd.ExecuteScalar();
            }
        }
        #endregion
    }
}
