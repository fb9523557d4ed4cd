using Persistencia;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Modelo que representa uma Formas de Pagamento
    /// </summary>
    public class MD_FormaPagamento : ModelBase
    {
        #region Propriedades

        private string _codigo = "0";
        /// <summary>
        /// Código da Forma de Pagamento
        /// </summary>
        public string Codigo
        {
            get { return _codigo; }
            set 
            { 
                _codigo = value;
                // Every setter marks its mapped field through IncField, matched by the field's
                // name string; renaming a backing field without changing the string passed to
                // AddField makes Find return null and the setter throw.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        private string _descricao = "";
        /// <summary>
        /// Descrição da Forma de Pagamento
        /// </summary>
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        private int _nivelRestricao;
        /// <summary>
        /// Nível de Restrição da Forma de Pagamento
        /// </summary>
        public int NivelRestricao
        {
            get { return _nivelRestricao; }
            set
            {
                _nivelRestricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_nivelRestricao").IncField = true;
            }
        }

        private decimal _prazoMedioMax;
        /// <summary>
        /// Prazo Medio Max da Forma de Pagamento
        /// </summary>
        public decimal PrazoMedioMax
        {
            get { return _prazoMedioMax; }
            set
            {
                _prazoMedioMax = value;
                MappingTable.Fields.Find(p => p.Atributo == "_prazoMedioMax").IncField = true;
            }
        }

        private string _idfBoleto = "0";
        /// <summary>
        /// Indica se a Forma de Pagamento é boleto
        /// </summary>
        public bool IdfBoleto
        {
            // Flags are stored as "1"/"0" strings; any other stored value reads as false.
            get { return _idfBoleto == "1"; }
            set
            {
                _idfBoleto = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfBoleto").IncField = true;
            }
        }

        private decimal _vlrMinimoPedido;
        /// <summary>
        /// Valor minimo para pedido para a Forma de Pagamento
        /// </summary>
        public decimal VlrMinimoPedido
        {
            get { return _vlrMinimoPedido; }
            set
            {
                _vlrMinimoPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrMinimoPedido").IncField = true;
            }
        }

        private string _idfPermitePedidoAbaixoMinimo = "0";
        /// <summary>
        /// Indica se permite pedido abaixo do minimo na Forma de Pagamento
        /// </summary>
        public bool IdfPermitePedidoAbaixoMinimo
        {
            get { return _idfPermitePedidoAbaixoMinimo == "1"; }
            set
            {
                _idfPermitePedidoAbaixoMinimo = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfPermitePedidoAbaixoMinimo").IncField = true;
            }
        }

        private int _numDiasInadimplencia;
        /// <summary>
        /// Quantidade de dias de inadimplencia para a Forma de Pagamento
        /// </summary>
        public int NumDiasInadimplência
        {
            get { return _numDiasInadimplencia; }
            set
            {
                _numDiasInadimplencia = value;
                MappingTable.Fields.Find(p => p.Atributo == "_numDiasInadimplencia").IncField = true;
            }
        }

        /// <summary>
        /// Defaults to "1", so a new instance is shown to new customers unless set otherwise,
        /// unlike the other flags, which default to "0".
        /// </summary>
        private string _idfExibeFormaPagamentoNovoCliente = "1";
        /// <summary>
        /// Indica se exibe a Forma de Pagmento para Novo Cliente
        /// </summary>
        public bool IdfExibeFormaPagamentoNovoCliente
        {
            get { return _idfExibeFormaPagamentoNovoCliente == "1"; }
            set
            {
                _idfExibeFormaPagamentoNovoCliente = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfExibeFormaPagamentoNovoCliente").IncField = true;
            }
        }

        #endregion

        #region Construtor

        public MD_FormaPagamento()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOFORMASPGTO");
            // The first boolean marks CDFRM as the key used by Load. Column names must match the
            // table exactly, and the second argument must equal the backing field's name used in
            // the setters.
            MappingTable.AddField("CDFRM", "_codigo", true, true);
            MappingTable.AddField("DSFRM", "_descricao", false, false);
            MappingTable.AddField("NRNIV", "_nivelRestricao", false, true);
            MappingTable.AddField("NRPRZM", "_prazoMedioMax", false, true);
            MappingTable.AddField("IDBLT", "_idfBoleto", false, true);
            MappingTable.AddField("VLMIN", "_vlrMinimoPedido", false, true);
            MappingTable.AddField("IDPPAM", "_idfPermitePedidoAbaixoMinimo", false, true);
            MappingTable.AddField("NRDINA", "_numDiasInadimplencia", false, true);
            MappingTable.AddField("IDFDSC", "_idfExibeFormaPagamentoNovoCliente", false, true);
        }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="codigo">Código da Forma de Pagamento.</param>
        public MD_FormaPagamento(string codigo)
            : this()
        {
            // Assigns the backing field directly rather than through Codigo, so the key is set
            // without marking the field through IncField before Load.
            _codigo = codigo;
            // Load fills the remaining fields from the row whose CDFRM equals codigo.
            Load();
        }

        #endregion

        #region Métodos Estáticos

        /// <summary>
        /// Seleciona todas as Formas de Pagamento.
        /// </summary>
        public static Ldx_DbDataTable SelecionaFormaPagamento(ENN_AcaoDireito acaoCadastro)
        {
            // Defaults to a leading blank row, so callers get an empty first option in the
            // pick-list.
            return SelecionaFormaPagamento(true, acaoCadastro);
        }

        /// <summary>
        /// Seleciona todas as Formas de Pagamento.
        /// </summary>
        public static Ldx_DbDataTable SelecionaFormaPagamento(bool firstLineBlank, ENN_AcaoDireito acaoCadastro)
        {
            // With firstLineBlank, a row with empty code and description is unioned in; ORDER BY
            // DSFRM sorts it first because the empty string precedes any text. UNION also drops
            // duplicate (CDFRM, DSFRM) rows.
            string sql = (firstLineBlank ? " SELECT '' AS CDFRM, '' AS DSFRM  UNION " : " ") +
                        @"   SELECT CDFRM, 
                                 DSFRM 
                            FROM TMVOFORMASPGTO " +
                             (acaoCadastro == ENN_AcaoDireito.INCLUIR ? "    WHERE IDFDSC = '1' " : " ") +
                        @" ORDER BY DSFRM ";

            return Conexao.Connection.SelectTable(sql);
        }

        #endregion
    }
}
