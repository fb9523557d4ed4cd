/*
 * Represents one order line stored in the TMVSITE table and maps each field to a column, so the
 * persistence base can load and save it. Every setter except VlrTabelaSemOferta's updates its
 * backing field and then sets IncField on the mapping entry registered under the same attribute
 * name. The mapping list built in the constructor must therefore hold each name a setter looks up.
 * Related records (product, exchange reason, commercial policy, discount campaign and its element,
 * payment condition) are built lazily from their stored codes on first read. The constructors that
 * load set the order code, and the product when one is given, before loading; one of them also
 * computes a suggested discount from the order header.
 */
namespace Modelo
{
    using Persistencia;
    using System;
    using System.Landix;

    /// <summary>
    /// Builds on ModelBase, using its MappingTable, IsEmpty, Load and LoadSemChave. All
    /// constructors are protected, so instances come only from derived types.
    /// </summary>
    public class MD_PedidoItem : ModelBase
    {
        #region variáveis internas

        /// <summary>
        /// Code fields are kept as strings and mostly default to "0", the same default CriaTabela
        /// gives their columns.
        /// </summary>
        protected string _codPedido = "0";
        protected string _codProduto = "0";
        protected string _codDerivacao = "0";
        /// <summary>
        /// Cached product, null until Produto is first read or assigned. After that the same
        /// instance is returned, even if _codProduto or _codDerivacao change through other setters.
        /// </summary>
        private MD_Produto _produto;
        protected decimal _qtdVenda = 0;
        protected decimal _vlrTabela = 0;
        protected decimal _vlrVenda = 0;
        protected decimal _percDescAcres = 0;
        protected decimal _vlrTotal = 0;
        protected string _desUnidade = "";
        protected string _codGrupoProdutos = "0";
        protected string _codGrupoMateriais = "0";
        protected string _codMotivoTroca = "0";
        /// <summary>
        /// Cached exchange reason, built from _codMotivoTroca on the first read of MotivoTroca.
        /// </summary>
        private MD_CadMotivoTroca _motivoTroca;
        protected string _codEmpresa = "0";
        protected string _codFilial = "0";
        protected decimal _percDescontoMax = 0;
        protected decimal _percAcrescimoMax = 0;
        protected decimal _vlrTabelaCalcDebCred = 0;
        protected string _idfPromocao = "0";
        protected string _codInfERP = "0";
        /// <summary>
        /// Evaluated once when each instance is constructed, so a line that is never loaded carries
        /// its creation date with the time part cut off.
        /// </summary>
        protected DateTime _dataFabricacao = DateTime.Now.Date;
        protected decimal _vlrST = 0;
        protected decimal _vlrIPI = 0;
        protected decimal _qtdSugestao = 0;
        protected decimal _percCascata1 = 0;
        protected decimal _percCascata2 = 0;
        protected decimal _percCascata3 = 0;
        protected decimal _percCascata4 = 0;
        protected decimal _percCascata5 = 0;
        /// <summary>
        /// Has no initializer, so it starts at the decimal default of zero, the same as the
        /// explicitly zeroed fields around it.
        /// </summary>
        protected decimal _vlrDebitoCredito;
        protected string _codProdGerouBrinde = "0";
        protected string _codDerivGerouBrinde = "0";
        protected string _descricaoProduto = "";
        protected string _descricaoDerivacao = "";
        protected decimal _vlrTabelaFob = 0;
        protected decimal _vlrTabelaPadrao = 0;
        protected string _idfDescontoQuantidade = "0";
        protected decimal _nroInicioDescQuant = 0;
        protected decimal _nroFimDescQuant = 0;
        protected string _codTabelaPreco = "0";
        protected string _codPoliticaComercial = "0";
        private MD_PoliticaComercial _politicaComercial;
        protected string _idfStatusPoliticaComercial = "0";
        /// <summary>
        /// Unlike most codes this one defaults to an empty string, matching the empty default
        /// CriaTabela gives the CDCAMP column.
        /// </summary>
        protected string _codCampanhaDesconto = "";
        private MD_CampanhaDesconto _campanhaDesconto;
        protected string _idfStatusCampanhaDesconto = "0";
        protected decimal _qtdVendidaUnidadePadrao = 0;
        protected decimal _percDescontoMaxBase = 0;
        /// <summary>
        /// Starts at 0.1, but the constructor that takes a derivation overwrites it through
        /// RegraDescontoSugestivo with either the configured percentage or zero.
        /// </summary>
        protected decimal _percDescontoSugerido = 0.1M;
        protected decimal _percMargemBruta = 0;
        protected decimal _somaMargemSubTotal = 0;
        protected string _dsNota1 = "";
        protected string _dsNota2 = "";
        protected decimal _vlrTabelaSemOferta = 0;
        /// <summary>
        /// Defaults to "-1" rather than "0", so CondicaoPagamento built before any assignment is
        /// constructed from "-1".
        /// </summary>
        protected string _codCondicaoPagamento = "-1";
        private MD_CondicaoPagamento _condicaoPagamento;
        protected decimal _vlrDespAcessoria = 0;
        protected decimal _vlrFreteItem = 0;
        protected decimal _percEncUnidItem = 0;
        protected string _codElemento = "";
        /// <summary>
        /// Cached campaign element; building it also needs the campaign, see ElementoCampanha.
        /// </summary>
        private MD_CampanhaDescontoElemento _elementoCampanha;
        protected string _desDivisaoQtdeNegociada = "";
        /// <summary>
        /// Integer, unlike the other numeric fields, matching the Integer type of the NRSQIT column
        /// in CriaTabela.
        /// </summary>
        protected int _nroSequenciaInsercao = 0;
        protected decimal _vlrPrecoPadrao = 0;

        #endregion

        #region Propriedades

        /// <summary>
        /// Setters follow one pattern: store the value, then find the mapping entry whose Atributo
        /// equals the backing field's name and set IncField on it. The text must match the second
        /// argument of the AddField call in the constructor exactly. Renaming a field in only one
        /// of the two places breaks the lookup.
        /// </summary>
        public string CodPedido
        {
            get { return _codPedido; }
            set 
            { 
                _codPedido = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codPedido").IncField = true;
            }
        }

        /// <summary>
        /// On first read an MD_Produto is built from the current product and derivation codes and
        /// cached. Later reads return that same instance.
        /// </summary>
        public MD_Produto Produto
        {
            get 
            {
                if (this._produto == null)
                {
                    this._produto = new MD_Produto(this._codProduto, this._codDerivacao);                   
                }
                return this._produto; 
            }
            // Assigning copies both codes out of the given product and flags both key fields. A
            // null value throws when Codigo is read, before anything is flagged.
            set 
            { 
                this._produto = value;
                this._codProduto = this._produto.Codigo;
                this._codDerivacao = this._produto.CodDerivacao;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codProduto").IncField = true;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codDerivacao").IncField = true;
            }
        }

        /// <summary>
        /// Changes only the stored derivation code. A Produto already cached is not rebuilt, so
        /// Produto.CodDerivacao can differ from this value until Produto is reassigned.
        /// </summary>
        public string CodDerivacao
        {
            get { return _codDerivacao; }
            set 
            { 
                _codDerivacao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codDerivacao").IncField = true;
            }
        }

        public decimal QtdVenda
        {
            get { return _qtdVenda; }
            set 
            { 
                _qtdVenda = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdVenda").IncField = true;
            }
        }

        public decimal VlrTabela
        {
            get { return _vlrTabela; }
            set 
            { 
                _vlrTabela = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrTabela").IncField = true;
            }
        }

        public decimal VlrVenda
        {
            get { return _vlrVenda; }
            set 
            { 
                _vlrVenda = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrVenda").IncField = true;
            }
        }

        public decimal PercDescAcres
        {
            get { return _percDescAcres; }
            set 
            { 
                _percDescAcres = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percDescAcres").IncField = true;
            }
        }

        /// <summary>
        /// Stored exactly as given; no code in this class derives it from quantity and price.
        /// </summary>
        public decimal VlrTotal
        {
            get { return _vlrTotal; }
            set 
            { 
                _vlrTotal = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrTotal").IncField = true;
            }
        }

        public string DesUnidade
        {
            get { return _desUnidade; }
            set 
            { 
                _desUnidade = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_desUnidade").IncField = true;
            }
        }

        public string CodGrupoProdutos
        {
            get { return _codGrupoProdutos; }
            set 
            { 
                _codGrupoProdutos = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codGrupoProdutos").IncField = true;
            }
        }

        public string CodGrupoMateriais
        {
            get { return _codGrupoMateriais; }
            set 
            { 
                _codGrupoMateriais = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codGrupoMateriais").IncField = true;
            }
        }

        /// <summary>
        /// Built lazily from _codMotivoTroca and cached, like Produto. The setter takes the code
        /// from the given object and flags only _codMotivoTroca.
        /// </summary>
        public MD_CadMotivoTroca MotivoTroca
        {
            get 
            {
                if (this._motivoTroca == null)
                {
                    this._motivoTroca = new MD_CadMotivoTroca(_codMotivoTroca);
                }
                return this._motivoTroca;
            }
            set 
            { 
                this._motivoTroca = value;
                this._codMotivoTroca = this._motivoTroca.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codMotivoTroca").IncField = true;
            }
        }

        public string CodEmpresa
        {
            get { return _codEmpresa; }
            set 
            { 
                _codEmpresa = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codEmpresa").IncField = true;
            }
        }

        public string CodFilial
        {
            get { return _codFilial; }
            set 
            { 
                _codFilial = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codFilial").IncField = true;
            }
        }

        public decimal PercDescontoMax
        {
            get { return _percDescontoMax; }
            set 
            { 
                _percDescontoMax = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percDescontoMax").IncField = true;
            }
        }

        public decimal PercAcrescimoMax
        {
            get { return _percAcrescimoMax; }
            set 
            { 
                _percAcrescimoMax = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percAcrescimoMax").IncField = true;
            }
        }

        public decimal VlrTabelaCalcDebCred
        {
            get { return _vlrTabelaCalcDebCred; }
            set 
            { 
                _vlrTabelaCalcDebCred = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrTabelaCalcDebCred").IncField = true;
            }
        }

        /// <summary>
        /// Reads true only when the stored flag is "1", IdfRegraPromocaoCombo is not "2" and
        /// IdfAplicaPromocao is not "0". For example, a stored "1" with the combo rule "2" and
        /// apply flag "1" reads false. The profile parameters are read on every access, so the
        /// result can change without any write to this object.
        /// </summary>
        public bool IdfPromocao
        {
            get { return (this._idfPromocao == "1" && ((MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2") && (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0")));  }
            set 
            { 
                // The write is forced to "0" only when both profile conditions hold together:
                // combo rule "2" and apply flag "0". In every other case the boolean is stored as
                // "1" or "0", and the field is flagged either way.
                if((MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2") && (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "0"))
                {
                    this._idfPromocao = "0"; 
                }
                else
                {
                    this._idfPromocao = value ? "1" : "0";                   
                }

                this.MappingTable.Fields.Find(p => p.Atributo == "_idfPromocao").IncField = true;
            }
        }

        public string CodInfERP
        {
            get { return _codInfERP; }
            set 
            {   _codInfERP = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codInfERP").IncField = true;
            }
        }

        /// <summary>
        /// Defaults to the construction date (see _dataFabricacao) until a load or this setter
        /// replaces it.
        /// </summary>
        public DateTime DataFabricacao
        {
            get { return _dataFabricacao; }
            set 
            { 
                _dataFabricacao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dataFabricacao").IncField = true;
            }
        }

        public decimal VlrST
        {
            get { return _vlrST; }
            set 
            { 
                _vlrST = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrST").IncField = true;
            }
        }

        public decimal VlrIPI
        {
            get { return _vlrIPI; }
            set 
            { 
                _vlrIPI = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrIPI").IncField = true;
            }
        }

        public decimal QtdSugestao
        {
            get { return _qtdSugestao; }
            set 
            { 
                _qtdSugestao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdSugestao").IncField = true;
            }
        }

        /// <summary>
        /// The five PercCascata properties are independent: each maps to its own PCDCI column, and
        /// nothing here combines them.
        /// </summary>
        public decimal PercCascata1
        {
            get { return _percCascata1; }
            set { _percCascata1 = value;
            this.MappingTable.Fields.Find(p => p.Atributo == "_percCascata1").IncField = true;
            }
        }

        public decimal PercCascata2
        {
            get { return _percCascata2; }
            set { _percCascata2 = value;
            this.MappingTable.Fields.Find(p => p.Atributo == "_percCascata2").IncField = true;
            }
        }

        public decimal PercCascata3
        {
            get { return _percCascata3; }
            set { _percCascata3 = value;
            this.MappingTable.Fields.Find(p => p.Atributo == "_percCascata3").IncField = true;
            }
        }

        public decimal PercCascata4
        {
            get { return _percCascata4; }
            set { _percCascata4 = value;
            this.MappingTable.Fields.Find(p => p.Atributo == "_percCascata4").IncField = true;
            }
        }

        public decimal PercCascata5
        {
            get { return _percCascata5; }
            set { _percCascata5 = value;
            this.MappingTable.Fields.Find(p => p.Atributo == "_percCascata5").IncField = true;
            }
        }

        public decimal VlrDebitoCredito
        {
            get { return _vlrDebitoCredito; }
            set 
            { 
                _vlrDebitoCredito = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrDebitoCredito").IncField = true;
            }
        }

        public string CodProdGerouBrinde
        {
            get { return _codProdGerouBrinde; }
            set 
            { 
                _codProdGerouBrinde = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codProdGerouBrinde").IncField = true;
            }
        }

        public string CodDerivGerouBrinde
        {
            get { return _codDerivGerouBrinde; }
            set 
            { 
                _codDerivGerouBrinde = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codDerivGerouBrinde").IncField = true;
            }
        }

        public string DescricaoProduto
        {
            get { return _descricaoProduto; }
            set 
            { 
                _descricaoProduto = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricaoProduto").IncField = true;
            }
        }

        public string DescricaoDerivacao
        {
            get { return _descricaoDerivacao; }
            set 
            { 
                _descricaoDerivacao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricaoDerivacao").IncField = true;
            }
        }

        public decimal VlrTabelaFob
        {
            get { return _vlrTabelaFob; }
            set 
            { 
                _vlrTabelaFob = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrTabelaFob").IncField = true;
            }
        }

        public decimal VlrTabelaPadrao
        {
            get { return _vlrTabelaPadrao; }
            set 
            { 
                _vlrTabelaPadrao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrTabelaPadrao").IncField = true;
            }
        }

        /// <summary>
        /// Stored as "1" or "0" text. Reading is true only for "1", so any other stored text reads
        /// false.
        /// </summary>
        public bool IdfDescontoQuantidade
        {
            get { return _idfDescontoQuantidade == "1"; }
            set 
            { 
                _idfDescontoQuantidade = value ? "1" : "0";
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfDescontoQuantidade").IncField = true;
            }
        }

        /// <summary>
        /// NroInicioDescQuant and NroFimDescQuant are plain decimals. This class enforces no order
        /// between them.
        /// </summary>
        public decimal NroInicioDescQuant
        {
            get { return _nroInicioDescQuant; }
            set 
            { 
                _nroInicioDescQuant = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_nroInicioDescQuant").IncField = true;
            }
        }

        public decimal NroFimDescQuant
        {
            get { return _nroFimDescQuant; }
            set 
            { 
                _nroFimDescQuant = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_nroFimDescQuant").IncField = true;
            }
        }

        public string CodTabelaPreco
        {
            get { return _codTabelaPreco; }
            set 
            { 
                _codTabelaPreco = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codTabelaPreco").IncField = true;
            }
        }

        /// <summary>
        /// Built lazily from _codPoliticaComercial and cached. Assigning copies the object's Codigo
        /// into the code field and flags it.
        /// </summary>
        public MD_PoliticaComercial PoliticaComercial
        {
            get 
            {
                if (this._politicaComercial == null)
                {
                    this._politicaComercial = new MD_PoliticaComercial(this._codPoliticaComercial);
                }
                return this._politicaComercial;
            }
            set 
            { 
                this._politicaComercial = value;
                this._codPoliticaComercial = this._politicaComercial.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codPoliticaComercial").IncField = true;
            }
        }

        /// <summary>
        /// Kept as the enum's underlying integer in text; for example, a member whose integer value
        /// is 2 is written as "2". Reading parses it back with int.Parse, which throws
        /// FormatException if the stored text is not an integer.
        /// </summary>
        public EN_IdfStatusPoliticaComercial IdfStatusPoliticaComercial
        {
            get { return (EN_IdfStatusPoliticaComercial) int.Parse(_idfStatusPoliticaComercial); }
            set 
            {
                _idfStatusPoliticaComercial = ((int)value).ToString();
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfStatusPoliticaComercial").IncField = true;
            }
        }

        /// <summary>
        /// Built lazily from _codCampanhaDesconto, which is an empty string until set or loaded.
        /// Assigning copies the campaign's Codigo and flags the CDCAMP field.
        /// </summary>
        public MD_CampanhaDesconto CampanhaDesconto
        {
            get
            {
                if (this._campanhaDesconto == null)
                {
                    this._campanhaDesconto = new MD_CampanhaDesconto(this._codCampanhaDesconto);
                }
                return this._campanhaDesconto;
            }
            set
            {
                this._campanhaDesconto = value;
                this._codCampanhaDesconto = this._campanhaDesconto.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codCampanhaDesconto").IncField = true;
            }
        }

        /// <summary>
        /// Uses the same text-to-enum round trip as IdfStatusPoliticaComercial, parsed with
        /// int.Parse on every read.
        /// </summary>
        public EN_IdfStatusCampanhaDesconto IdfStatusCampanhaDesconto
        {
            get { return (EN_IdfStatusCampanhaDesconto)int.Parse(_idfStatusCampanhaDesconto); }
            set
            {
                _idfStatusCampanhaDesconto = ((int)value).ToString();
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfStatusCampanhaDesconto").IncField = true;
            }
        }

        public decimal QtdVendidaUnidadePadrao
        {
            get { return _qtdVendidaUnidadePadrao; }
            set
            {
                _qtdVendidaUnidadePadrao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdVendidaUnidadePadrao").IncField = true;
            }
        }

        public decimal PercDescontoMaxBase
        {
            get { return _percDescontoMaxBase; }
            set 
            { 
                _percDescontoMaxBase = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percDescontoMaxBase").IncField = true;
            }
        }

        public decimal PercDescontoSugerido
        {
            get { return _percDescontoSugerido; }
            set 
            { 
                _percDescontoSugerido = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percDescontoSugerido").IncField = true;
            }
        }

        public decimal PercMargemBruta
        {
            get { return _percMargemBruta; }
            set 
            { 
                _percMargemBruta = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percMargemBruta").IncField = true;
            }
        }

        public decimal SomaMargemSubTotal
        {
            get { return _somaMargemSubTotal; }
            set 
            { 
                _somaMargemSubTotal = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_somaMargemSubTotal").IncField = true;
            }
        }

        public string DsNota1
        {
            get { return _dsNota1; }
            set 
            { 
                _dsNota1 = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dsNota1").IncField = true;
            }
        }

        public string DsNota2
        {
            get { return _dsNota2; }
            set 
            { 
                _dsNota2 = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dsNota2").IncField = true;
            }
        }

        /// <summary>
        /// In memory only: the constructor maps no column for this field, and the setter flags
        /// nothing.
        /// </summary>
        public decimal VlrTabelaSemOferta
        {
            get { return _vlrTabelaSemOferta; }
            set { _vlrTabelaSemOferta = value; }
        }

        /// <summary>
        /// Built lazily from _codCondicaoPagamento, so reading it before any assignment or load
        /// builds the condition for code "-1".
        /// </summary>
        public MD_CondicaoPagamento CondicaoPagamento
        {
            get
            {
                if (this._condicaoPagamento == null)
                {
                    this._condicaoPagamento = new MD_CondicaoPagamento(this._codCondicaoPagamento);
                }
                return this._condicaoPagamento;
            }
            set
            {
                this._condicaoPagamento = value;
                this._codCondicaoPagamento = this._condicaoPagamento.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codCondicaoPagamento").IncField = true;
            }
        }

        public decimal VlrDespAcessoria
        {
            get { return _vlrDespAcessoria; }
            set 
            {
                _vlrDespAcessoria = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrDespAcessoria").IncField = true;
            }
        }

        public decimal VlrFreteItem
        {
            get { return _vlrFreteItem; }
            set 
            { 
                _vlrFreteItem = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrFreteItem").IncField = true;
            }
        }

        public decimal PercEncUnidItem
        {
            get { return _percEncUnidItem; }
            set 
            { 
                _percEncUnidItem = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_percEncUnidItem").IncField = true;
            }
        }

        /// <summary>
        /// Reading this first builds and caches CampanhaDesconto through its own getter, then
        /// creates the element from that campaign and _codElemento. Assigning stores only the
        /// element's Codigo; the campaign code is left unchanged.
        /// </summary>
        public MD_CampanhaDescontoElemento ElementoCampanha
        {
            get
            {
                if (this._elementoCampanha == null)
                {
                    this._elementoCampanha = new MD_CampanhaDescontoElemento(this.CampanhaDesconto, this._codElemento);
                }
                return this._elementoCampanha;
            }
            set
            {
                this._elementoCampanha = value;
                this._codElemento = this._elementoCampanha.Codigo;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codElemento").IncField = true;
            }
        }
        public string DesDivisaoQtdeNegociada
        {
            get { return _desDivisaoQtdeNegociada; }
            set
            {
                _desDivisaoQtdeNegociada = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_desDivisaoQtdeNegociada").IncField = true;
            }
        }

        public int NroSequenciaInsercao
        {
            get { return _nroSequenciaInsercao; }
            set 
            { 
                _nroSequenciaInsercao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_nroSequenciaInsercao").IncField = true;
            }
        }

        public decimal VlrPrecoPadrao
        {
            get { return _vlrPrecoPadrao; }
            set 
            { 
                _vlrPrecoPadrao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrPrecoPadrao").IncField = true;
            }
        }

        #endregion

        #region Métodos e funções

        #region Métodos construtores

        /// <summary>
        /// Registers every persisted field against its column in TMVSITE. Both loads and the
        /// IncField lookups in the setters depend on these registrations, and the other
        /// constructors chain here first so the mapping exists before any setter runs.
        /// </summary>
        protected MD_PedidoItem() : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVSITE");
            // Only these first three entries pass true as the third argument. They are the same
            // three columns DeleteChave uses in its WHERE clause and that CriaTabela creates with
            // its seventh argument true.
            this.MappingTable.AddField("CDPED", "_codPedido", true, true);
            this.MappingTable.AddField("CDPROD", "_codProduto", true, true);
            this.MappingTable.AddField("CDDRV", "_codDerivacao", true, true);
            this.MappingTable.AddField("QTDVND", "_qtdVenda", false, true);
            this.MappingTable.AddField("VLTAB", "_vlrTabela", false, true);
            this.MappingTable.AddField("VLVEND", "_vlrVenda", false, true);
            this.MappingTable.AddField("PCDSAC", "_percDescAcres", false, true);
            this.MappingTable.AddField("VLTOT", "_vlrTotal", false, false);
            this.MappingTable.AddField("DSUNID", "_desUnidade", false, false);
            this.MappingTable.AddField("CDGRPR", "_codGrupoProdutos", false, true);
            this.MappingTable.AddField("CDGRMA", "_codGrupoMateriais", false, true);
            this.MappingTable.AddField("CDMTTR", "_codMotivoTroca", false, false);
            this.MappingTable.AddField("CDEMP", "_codEmpresa", false, false);
            this.MappingTable.AddField("CDFILI", "_codFilial", false, false);
            this.MappingTable.AddField("PCDSMX", "_percDescontoMax", false, true);
            this.MappingTable.AddField("PCACMX", "_percAcrescimoMax", false, true);
            this.MappingTable.AddField("VLTBDC", "_vlrTabelaCalcDebCred", false, true);
            this.MappingTable.AddField("IDPROM", "_idfPromocao", false, false);
            this.MappingTable.AddField("CDDRPR", "_codInfERP", false, false);
            this.MappingTable.AddField("DTFABR", "_dataFabricacao", false, false);
            this.MappingTable.AddField("VLST", "_vlrST", false, false);
            this.MappingTable.AddField("VLIPI", "_vlrIPI", false, false);
            this.MappingTable.AddField("QTDSUG", "_qtdSugestao", false, false);
            this.MappingTable.AddField("PCDCI1", "_percCascata1", false, false);
            this.MappingTable.AddField("PCDCI2", "_percCascata2", false, false);
            this.MappingTable.AddField("PCDCI3", "_percCascata3", false, false);
            this.MappingTable.AddField("PCDCI4", "_percCascata4", false, false);
            this.MappingTable.AddField("PCDCI5", "_percCascata5", false, false);
            this.MappingTable.AddField("VLDBCD", "_vlrDebitoCredito", false, false);
            this.MappingTable.AddField("CDPRBR", "_codProdGerouBrinde", false, false);
            this.MappingTable.AddField("CDDRBR", "_codDerivGerouBrinde", false, false);
            this.MappingTable.AddField("DSITEM", "_descricaoProduto", false, false);
            this.MappingTable.AddField("DSDRV", "_descricaoDerivacao", false, false);
            this.MappingTable.AddField("VLTABF", "_vlrTabelaFob", false, true);
            this.MappingTable.AddField("VLTABP", "_vlrTabelaPadrao", false, true);
            this.MappingTable.AddField("IDDCQT", "_idfDescontoQuantidade", false, true);
            this.MappingTable.AddField("NRININ", "_nroInicioDescQuant", false, false);
            this.MappingTable.AddField("NRFIIN", "_nroFimDescQuant", false, false);
            this.MappingTable.AddField("CDTAB", "_codTabelaPreco", false, true);
            this.MappingTable.AddField("CDPOCO", "_codPoliticaComercial", false, true);
            this.MappingTable.AddField("IDSTPC", "_idfStatusPoliticaComercial", false, true);
            this.MappingTable.AddField("PCDSBA", "_percDescontoMaxBase", false, true); 
            this.MappingTable.AddField("PCDSSG", "_percDescontoSugerido", false, true); 
            this.MappingTable.AddField("PCMARG", "_percMargemBruta", false, true); 
            this.MappingTable.AddField("VLSBMG", "_somaMargemSubTotal", false, true); 
            this.MappingTable.AddField("CDCNPG", "_codCondicaoPagamento", false, false);
            this.MappingTable.AddField("VLDPAC", "_vlrDespAcessoria", false, false);
            this.MappingTable.AddField("CDCAMP", "_codCampanhaDesconto", false, false);
            this.MappingTable.AddField("IDSTCA", "_idfStatusCampanhaDesconto", false, true);
             this.MappingTable.AddField("QTDVUP", "_qtdVendidaUnidadePadrao", false, false);
              
            this.MappingTable.AddField("DSNOT1", "_dsNota1", false, false); 
             this.MappingTable.AddField("DSNOT2", "_dsNota2", false, false); 
            this.MappingTable.AddField("VRFRIT", "_vlrFreteItem", false, true);
            this.MappingTable.AddField("PCUNAL", "_percEncUnidItem", false, true);
            this.MappingTable.AddField("CDELEM", "_codElemento", false, false);
            this.MappingTable.AddField("DSDQTD", "_desDivisaoQtdeNegociada", false, true);
            this.MappingTable.AddField("NRSQIT", "_nroSequenciaInsercao", false, true);
            this.MappingTable.AddField("VLPRPD", "_vlrPrecoPadrao", false, true);
        }

        /// <summary>
        /// The order code is set first, then the product, so both are in place when LoadSemChave
        /// runs.
        /// </summary>
        protected MD_PedidoItem(string codPedido, string codProduto) : this()
        {
            this.CodPedido = codPedido;
            // The product is built from its code alone. The Produto setter then takes the
            // derivation code from that object, not from a parameter.
            this.Produto = new MD_Produto(codProduto);
            this.LoadSemChave();

        }

        /// <summary>
        /// The derivation code is set first, but the Produto setter right after overwrites
        /// _codDerivacao with the new product's CodDerivacao.
        /// </summary>
        protected MD_PedidoItem(string codPedido, string codProduto, string codDerivacao) : this()
        {
            this.CodPedido = codPedido;
            this.CodDerivacao = codDerivacao;
            this.Produto = new MD_Produto(codProduto, codDerivacao);
            // RegraDescontoSugestivo reads _codPedido and Produto.Grupo, so it must run after both
            // are set. It also runs before Load.
            this.RegraDescontoSugestivo();
            this.Load();
        }
        
        /// <summary>
        /// Only the order code is known, so the product codes stay at whatever LoadSemChave sets,
        /// or "0" if it sets nothing.
        /// </summary>
        protected MD_PedidoItem(string codPedido)
            : this()
        {
            this.CodPedido = codPedido;
            this.LoadSemChave();
        }

        #endregion

        /// <summary>
        /// Prepares a value for a quoted SQL literal: null becomes empty, and each single quote is
        /// doubled. For example, a'b becomes a''b.
        /// </summary>
        private static string ValorSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Deletes this line's row by its three key columns and, on success, marks the object
        /// empty.
        /// </summary>
        public bool DeleteChave()
        {
            // The product and derivation come from Produto, not from the code fields. If the
            // product is not cached yet, reading it here builds it from the current codes.
            string sql = " DELETE FROM TMVSITE " +
                         " WHERE CDPED  = '" + ValorSql(this.CodPedido) + "'" +
                         "   AND CDPROD = '" + ValorSql(this.Produto.Codigo) + "'" +
                         "   AND CDDRV  = '" + ValorSql(this.Produto.CodDerivacao) + "' ";

            // A result above zero counts as success. Zero or less returns false and leaves the
            // object unchanged.
            if (Persistencia.Conexao.Connection.Execute(sql) > 0)
            {
                // Setting QtdVenda through its property also flags the _qtdVenda field.
                this.QtdVenda = 0;
                this.IsEmpty = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes the gift lines generated by this line's product. It matches on the product and
        /// derivation that generated the gift (CDPRBR/CDDRBR), not on the gift line's own key, so
        /// every gift tied to this product in this line's order is removed.
        /// </summary>
        public bool DeleteBrinde()
        {
            // Reading Produto here may build and cache the product from the current codes, as in
            // DeleteChave.
            string sql = " DELETE FROM TMVSITE " +
                         " WHERE CDPRBR = '" + ValorSql(this.Produto.Codigo) + "'" +
                         " AND CDDRBR = '" + ValorSql(this.Produto.CodDerivacao) + "'" +
                         " AND CDPED = '" + ValorSql(this.CodPedido) + "'";

            return Persistencia.Conexao.Connection.Execute(sql) < 0;
        }

        /// <summary>
        /// Chooses PercDescontoSugerido from the order header, the product group and the user
        /// profile. Either branch writes the property, so the field default of 0.1 never survives a
        /// call.
        /// </summary>
        private void RegraDescontoSugestivo() {

            // Builds the order header from the same order code, passing "TMVSCAB" as the table
            // name. This needs CodPedido to be set beforehand.
            MD_PedidoMD1 Md1 = new MD_PedidoMD1(_codPedido,"TMVSCAB");
            // The suggested discount is looked up by three keys: the header's team code, the
            // product's group code and the client's group code.
            MD_DescontoSugestivo DescontoSugestivo = new MD_DescontoSugestivo(Md1.Equipe.Codigo, Produto.Grupo.Codigo, Md1.Cliente.CodGrupo);

            // Passes for any payment type other than "B". For "B" it passes only when
            // IdfTipoDescontoBonificacao is not "0". For example, type "B" with that parameter "0"
            // skips straight to the zero below.
            if (Md1.CondicaoPagamento.IdfTipo != "B" || (Md1.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "0"))
            {
                // Even with the payment check passed, the percentage is used only when the profile
                // enables suggested discounts, a matching record exists and the order is not a
                // discount-campaign order.
                if (MDN_GlobalVars.ParametrosPerfil.idfDescontoSugestivo && !DescontoSugestivo.IsEmpty && !Md1.IsCampanhaDesconto)
                {
                    PercDescontoSugerido = DescontoSugestivo.PercDescontoSugestivo;
                    return;
                }
            }

            // Fallback for every case that did not return above.
            PercDescontoSugerido = 0;

        }

        /// <summary>
        /// Describes every TMVSITE column with its type, size, decimal places and default, then
        /// opens or upgrades the table under the given name. The mapping and the SQL in this class
        /// always use TMVSITE, so only that name is read back here.
        /// </summary>
        public static bool CriaTabela(string nomeTabela)
        {
            System.Landix.Ldx_EngineTable Tabela = new System.Landix.Ldx_EngineTable(Persistencia.Conexao.Connection, nomeTabela);
            // Only the three key columns pass true as the seventh argument, matching the three key
            // entries in the constructor's mapping.
            Tabela.AddField(new Ldx_Field("CDPED", Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            Tabela.AddField(new Ldx_Field("CDPROD", Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            Tabela.AddField(new Ldx_Field("CDDRV", Ldx_Enum.DataTypes.String, 25, 0, true, "0", true, false));
            Tabela.AddField(new Ldx_Field("QTDVND", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLTAB", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLVEND", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDSAC", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDCI1", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDCI2", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDCI3", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDCI4", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDCI5", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLTOT", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("DSUNID", Ldx_Enum.DataTypes.String, 10, 0, false, "", false, false));
            Tabela.AddField(new Ldx_Field("CDGRPR", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDGRMA", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDMTTR", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDEMP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDFILI", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDSMX", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCACMX", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLTBDC", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("IDPROM", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDDRPR", Ldx_Enum.DataTypes.String, 25, 0, false, "0", false, false));
            Tabela.AddField(new Ldx_Field("DTFABR", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLST", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLIPI", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("QTDSUG", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLDBCD", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDPRBR", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDDRBR", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("DSITEM", Ldx_Enum.DataTypes.String, 100, 0, false, "", false, false));
            Tabela.AddField(new Ldx_Field("DSDRV", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            Tabela.AddField(new Ldx_Field("VLTABF", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLTABP", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("IDDCQT", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("NRININ", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("NRFIIN", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDTAB", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDPOCO", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("IDSTPC", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDSBA", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCDSSG", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCMARG", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLSBMG", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDCNPG", Ldx_Enum.DataTypes.String, 25, 0, false, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLDPAC", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDCAMP", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
             Tabela.AddField(new Ldx_Field("IDSTCA", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
              Tabela.AddField(new Ldx_Field("QTDVUP", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
             
             Tabela.AddField(new Ldx_Field("DSNOT1", Ldx_Enum.DataTypes.String, 20, 0, false, "", false, false));
             Tabela.AddField(new Ldx_Field("DSNOT2", Ldx_Enum.DataTypes.String, 20, 0, false, "", false, false));
            Tabela.AddField(new Ldx_Field("VRFRIT", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("PCUNAL", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            Tabela.AddField(new Ldx_Field("CDELEM", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            Tabela.AddField(new Ldx_Field("DSDQTD", Ldx_Enum.DataTypes.String, 40, 0, true, "", false, false));
            Tabela.AddField(new Ldx_Field("VLIMP", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            Tabela.AddField(new Ldx_Field("NRSQIT", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", false, false));
            Tabela.AddField(new Ldx_Field("VLPRPD", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            
            // The engine table is disposed on both paths; the method reports whether
            // OpenUpgradeTable succeeded.
            if (!Tabela.OpenUpgradeTable())
            {
                Tabela.Dispose();
                return false;
            }
            Tabela.Dispose();
            return true;
        }

        #endregion
    }
}
