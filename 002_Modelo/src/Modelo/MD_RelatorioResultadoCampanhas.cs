/*
 * Reads one campaign result of TMVORESULTCAMP for a team and campaign code and exposes its figures
 * through read-only properties, and also offers a static query listing a team's campaigns for
 * display. The constructor registers the column mapping, sets the two codes and then calls Load
 * with those codes in place. The list query converts the stored dates inside the SQL and passes
 * AjustaDataType to SelectTable to type the date columns.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_RelatorioResultadoCampanhas : ModelBase
    {
        /// <summary>
        /// Built on demand from _codigoEquipe by the Equipe getter and not part of the mapping.
        /// </summary>
        private MD_Equipe _equipe;
        private string _codigoEquipe = "0";
        private string _codigo = "0";
        private string _descricao;
        private DateTime _dataInicio;
        private DateTime _dataFim;
        private string _tipoCampanha;
        private decimal _valorMeta;
        private decimal _valorRealizado;
        private decimal _valorDiario;
        private int _quantidadeDiasUteis;
        private decimal _percentualAtingido;
        private decimal _projecaoMeta;
        private decimal _tendenciaRealizacaoMeta;
        private int _numeroDiasTrabalhados;
        /// <summary>
        /// Has no AddField entry in the constructor, unlike every other figure of this class.
        /// </summary>
        private int _numeroDiasATrabalhar;
        private int _numeroClientesAtendidos;
        private decimal _percentualClientesAtendidos;
        private decimal _mediaDiaria;
        private string _metaCumprima = "0";
        private int _numeroTotalClientes;
        private decimal _objetivoPositivacao;

        public MD_Equipe Equipe
        {
            get 
            {
                // Rebuilds the team when none is cached and the code is not "0", or when the
                // cached team's Codigo differs from _codigoEquipe; with the default "0" and no
                // cache it returns null.
                if ((_equipe == null && _codigoEquipe != "0")
                        || (_equipe != null && _equipe.Codigo != _codigoEquipe))
                    _equipe = new MD_Equipe(_codigoEquipe);
                
                return _equipe; 
            }
        }
        public string Codigo { get { return _codigo; } }
        public string Descricao { get { return _descricao; } }
        public DateTime DataInicio { get { return _dataInicio; } }
        public DateTime DataFim { get { return _dataFim; } }
        public string TipoCampanha { get { return _tipoCampanha; } }
        public decimal ValorMeta { get { return _valorMeta; } }
        public decimal ValorRealizado { get { return _valorRealizado; } }
        public decimal ValorDiario { get { return _valorDiario; } }
        public int QuantidadeDiasUteis { get { return _quantidadeDiasUteis; } }
        public decimal PercentualAtingido { get { return _percentualAtingido; } }
        public decimal ProjecaoMeta { get { return _projecaoMeta; } }
        public decimal TendenciaRealizacaoMeta { get { return _tendenciaRealizacaoMeta; } }
        public int NumeroDiasTrabalhados { get { return _numeroDiasTrabalhados; } }
        public int NumeroDiasATrabalhar { get { return _numeroDiasATrabalhar; } }
        public int NumeroClientesAtendidos { get { return _numeroClientesAtendidos; } }
        public decimal PercentualClientesAtendidos { get { return _percentualClientesAtendidos; } }
        public decimal MediaDiaria { get { return _mediaDiaria; } }
        /// <summary>
        /// Only "1" counts as met, so the "0" default and any other IDCUMP value read as not met.
        /// </summary>
        public bool IdfMetaCumprida { get { return _metaCumprima == "1"; } }
        public int NumeroTotalClientes { get { return _numeroTotalClientes; } }
        public decimal ObjetivoPositivacao { get { return _objetivoPositivacao; } }
        public MD_RelatorioResultadoCampanhas(string codigoEquipe, string codigoCampanha) : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVORESULTCAMP");
            MappingTable.AddField("CDEQP", "_codigoEquipe", true, true);
            MappingTable.AddField("CDCAMP", "_codigo", true, true);
            MappingTable.AddField("DSCAMP", "_descricao", false, false);
            MappingTable.AddField("DTINIC", "_dataInicio", false, true);
            MappingTable.AddField("DTFIM", "_dataFim", false, true);
            MappingTable.AddField("DSTPMT", "_tipoCampanha", false, false);
            MappingTable.AddField("VLMETA", "_valorMeta", false, true);
            MappingTable.AddField("VLREAL", "_valorRealizado", false, true);
            MappingTable.AddField("VLDIAR", "_valorDiario", false, true);
            MappingTable.AddField("QTDUT", "_quantidadeDiasUteis", false, true);
            MappingTable.AddField("PCATNG", "_percentualAtingido", false, true);
            MappingTable.AddField("PCPRJR", "_projecaoMeta", false, true);
            MappingTable.AddField("VLTEND", "_tendenciaRealizacaoMeta", false, true);
            MappingTable.AddField("NUDTRA", "_numeroDiasTrabalhados", false, true);
            MappingTable.AddField("NUCLAT", "_numeroClientesAtendidos", false, true);
            MappingTable.AddField("PCCLAT", "_percentualClientesAtendidos", false, true);
            MappingTable.AddField("VLMDAD", "_mediaDiaria", false, true);
            MappingTable.AddField("IDCUMP", "_metaCumprima", false, true);
            MappingTable.AddField("NUTTCL", "_numeroTotalClientes", false, true);
            MappingTable.AddField("VLOBPS", "_objetivoPositivacao", false, true);

            // The codes are assigned after the mapping exists and before Load, so Load runs with
            // the requested keys instead of the "0" defaults.
            _codigoEquipe = codigoEquipe;
            _codigo = codigoCampanha;

            Load();
        }

        /// <summary>
        /// Same quote doubling as in the price research model: each ' becomes '' and null stays
        /// null.
        /// </summary>
        private static string TrataAspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Lists all campaigns of one team, turning DTINIC and DTFIM into date expressions through
        /// DateTimeUnixToDateTime and showing IDCUMP as 'Sim' when it is '1', otherwise 'Não'.
        /// AjustaDataType is passed to SelectTable as a callback for the resulting table.
        /// </summary>
        public static Ldx_DbDataTable  BuscaResultadosCampanhas(string codigoEquipe)
        {
            string cmdSql = " SELECT " +
            "       CDCAMP, " +
            "       CDEQP, " +
            "       DSCAMP, " +
            "       " + Conexao.Connection.DateTimeUnixToDateTime("DTINIC") + " AS DTINIC, " +
            "       " + Conexao.Connection.DateTimeUnixToDateTime("DTFIM") + " AS DTFIM, " +
            "       DSTPMT, " +
            "       CASE WHEN (IDCUMP = '1') THEN 'Sim' ELSE 'Não' END AS IDCUMP " +
            " FROM " +
            "       TMVORESULTCAMP " +
            " WHERE CDEQP = '" + TrataAspas(codigoEquipe) + "' ";

            Ldx_DbDataTable dbDataTable = Conexao.Connection.SelectTable(cmdSql, "TMVORESULTCAMP", AjustaDataType);

            return dbDataTable;
        }

        /// <summary>
        /// Declares DTINIC and DTFIM as DateTime columns, passing DateTime.Now as the third
        /// argument; the names must match the aliases produced by BuscaResultadosCampanhas.
        /// </summary>
        public static void AjustaDataType(Ldx_DbDataTable DT)
        {
            // Data início
            DT.AddCollumn("DTINIC", Ldx_Enum.DataTypes.DateTime, DateTime.Now);

            // Data fim
            DT.AddCollumn("DTFIM", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }
    }
}
