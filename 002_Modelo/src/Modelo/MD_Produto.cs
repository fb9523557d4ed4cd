/*
 * Maps one product row of TMVOPROD, keyed by product code plus derivation, onto an MD_Produto
 * object, and gathers the product-related catalog queries used around orders. The parameterless
 * constructor registers each column-to-field pair in MappingTable. Each property setter then looks
 * up its field's entry there by attribute name and sets IncField, so the two lists must stay in
 * step. The code-plus-derivation constructor loads the row through the base class, and the
 * reference properties build supplier, family, group, company and master-product objects from the
 * stored codes on first read. The other methods build SQL text from the loaded codes, global and
 * profile parameters and their arguments, run it on Conexao.Connection, and return a data table, a
 * scalar read from a reader, or a flag; every reader is closed and disposed before its method
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Landix;
using System.Linq;
using Persistencia;

namespace Modelo
{
    #region MD_Produto

    /// <summary>
    /// Persisted product entity. The field defaults below apply until a load replaces them.
    /// Instance queries use Codigo and CodDerivacao exactly as they stand, so a product built with
    /// the parameterless constructor queries with code "0" and derivation "0".
    /// </summary>
    public class MD_Produto : ModelBase
    {
        /// <summary>
        /// Every mapped setter follows this pattern: store the value, then find the TableField
        /// whose Atributo equals the backing field's name and set its IncField. The string must
        /// exactly match the attribute name passed to AddField in the constructor, so renaming a
        /// backing field means updating the setter string and the AddField call together.
        /// </summary>
        public string Codigo { get { return _codigo; } set { _codigo = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codigo"; }).IncField = true; } }
        /// <summary>
        /// Second half of the product key. Together with Codigo it filters most instance queries
        /// below, and it is the pair that the two-argument constructor loads by.
        /// </summary>
        public string CodDerivacao { get { return _codDerivacao; } set { _codDerivacao = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codDerivacao"; }).IncField = true; } }
        /// <summary>
        /// Cached supplier reference. The getter builds an MD_Fornecedor from _codFornecedor on the
        /// first read and returns that same object afterwards. The setter replaces both the cached
        /// object and the stored code and flags _codFornecedor; assigning null throws when Codigo
        /// is read from it.
        /// </summary>
        public MD_Fornecedor Fornecedor 
        {
            get 
            { 
                if (_fornecedor == null)
                {
                    _fornecedor = new MD_Fornecedor(_codFornecedor);
                }
                return _fornecedor;
            }
            set 
            { 
                _fornecedor = value; 
                _codFornecedor = _fornecedor.Codigo; 
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codFornecedor"; }).IncField = true; 
            }
        }        
        /// <summary>
        /// The family is built from the Fornecedor property and _codFamilia, so a first read of
        /// Familia also creates the supplier if it is not cached yet. The setter copies CodFamilia
        /// into _codFamilia and flags only that field; the supplier code is left unchanged.
        /// </summary>
        public MD_Familia Familia 
        {
            get 
            {
                if (_familia == null)
                {
                    _familia = new MD_Familia(Fornecedor, _codFamilia);
                }
                return _familia;
            }
            set 
            { 
                _familia = value; 
                _codFamilia = _familia.CodFamilia; 
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codFamilia"; }).IncField = true; 
            }
        }
        /// <summary>
        /// Building the group needs both Fornecedor and Familia, so a first read of Grupo can
        /// create up to three objects, in the order supplier, family, group. Setting it stores the
        /// group's Codigo in _codGrupo and flags that field alone.
        /// </summary>
        public MD_GrupoProdutos Grupo 
        {
            get 
            { 
                if ( _grupo == null )
                {
                    _grupo = new MD_GrupoProdutos(Fornecedor, Familia, _codGrupo);
                }
                return _grupo;
            }
            set 
            { 
                _grupo = value; 
                _codGrupo = _grupo.Codigo; 
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codGrupo"; }).IncField = true; 
            }
        }
        public string CodTributacaoFiscal { get { return _codTributacaoFiscal; } set { _codTributacaoFiscal = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codTributacaoFiscal"; }).IncField = true; } }
        public string Descricao { get { return _descricao; } set { _descricao = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_descricao"; }).IncField = true; } }
        public string DescricaoDerivacao { get { return _descricaoDerivacao; } set { _descricaoDerivacao = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_descricaoDerivacao"; }).IncField = true; } }
        public string DescricaoResumida { get { return _descricaoResumida; } set { _descricaoResumida = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_descricaoResumida"; }).IncField = true; } }
        public string DesUnidade { get { return _desUnidade; } set { _desUnidade = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_desUnidade"; }).IncField = true; } }
        public decimal QtdEstoque { get { return _qtdEstoque; } set { _qtdEstoque = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_qtdEstoque"; }).IncField = true; } }

        /// <summary>
        /// The master product link is stored as two codes. The getter uses the two-argument
        /// constructor, so the first read runs a Load for the pair
        /// _codProdutoMaster/_codDerivProdutoMaster, which are both "0" by default. The setter
        /// copies both halves of the key from the assigned product and flags both mapped fields, so
        /// the pair stays consistent.
        /// </summary>
        public MD_Produto ProdutoMaster 
        {
            get
            {
                if (_produtoMaster == null)
                {
                    _produtoMaster = new MD_Produto(_codProdutoMaster, _codDerivProdutoMaster);
                }
                return _produtoMaster;
            }
            set
            {
                _produtoMaster = value;
                _codProdutoMaster = _produtoMaster.Codigo;
                _codDerivProdutoMaster = _produtoMaster.CodDerivacao;
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codProdutoMaster"; }).IncField = true;
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codDerivProdutoMaster"; }).IncField = true;
            }
        }

        public string DesEmbalagem { get { return _desEmbalagem; } set { _desEmbalagem = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_desEmbalagem"; }).IncField = true; } }
        public string DesEmbalagemEnbarque { get { return _desEmbalagemEnbarque; } set { _desEmbalagemEnbarque = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_desEmbalagemEnbarque"; }).IncField = true; } }
        public string DesEmbalagemMaster { get { return _desEmbalagemMaster; } set { _desEmbalagemMaster = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_desEmbalagemMaster"; }).IncField = true; } }
        /// <summary>
        /// Stored values below 0.01 read as 1, so a product whose quantity was never filled still
        /// gives a usable multiplier. Stored 0 or 0.005 returns 1, stored 2.5 returns 2.5, and any
        /// negative value returns 1. The setter keeps the raw value, so the field can hold 0 while
        /// reads report 1.
        /// </summary>
        public decimal QtdUnitaria 
        {
            get
            {
                if (_qtdUnitaria < 0.01M)
                {
                    return 1;
                }

                return _qtdUnitaria;
            }
            set 
            { 
                _qtdUnitaria = value; 
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_qtdUnitaria"; }).IncField = true; 
            }
        }
        public decimal QtdEstoqueMedio { get { return _qtdEstoqueMedio; } set { _qtdEstoqueMedio = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_qtdEstoqueMedio"; }).IncField = true; } }
        public decimal PrazoMedio { get { return _prazoMedio; } set { _prazoMedio = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_prazoMedio"; }).IncField = true; } }
        public decimal MultiEmbagemMaster { get { return _multiEmbagemMaster; } set { _multiEmbagemMaster = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_multiEmbagemMaster"; }).IncField = true; } }
        public string TipoMercadoriaCB { get { return _tipoMercadoriaCB; } set { _tipoMercadoriaCB = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_tipoMercadoriaCB"; }).IncField = true; } }
        public string CodSubGrupo { get { return _codSubGrupo; } set { _codSubGrupo = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codSubGrupo"; }).IncField = true; } }
        public decimal AgrupMinimo { get { return _agrupMinimo; } set { _agrupMinimo = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_agrupMinimo"; }).IncField = true; } }
        public decimal PercComissao { get { return _percComissao; } set { _percComissao = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_percComissao"; }).IncField = true; } }
        public string DescricaoComEmbalagem { get { return _descricaoComEmbalagem; } set { _descricaoComEmbalagem = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_descricaoComEmbalagem"; }).IncField = true; } }
        public string IdfSugestao { get { return _idfSugestao; } set { _idfSugestao = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfSugestao"; }).IncField = true; } }
        public string TipoMercadoria { get { return _tipoMercadoria; } set { _tipoMercadoria = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_tipoMercadoria"; }).IncField = true; } }
        public string IdfTrocado { get { return _idfTrocado; } set { _idfTrocado = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfTrocado"; }).IncField = true; } }
        public string CodInfERP { get { return _codInfERP; } set { _codInfERP = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codInfERP"; }).IncField = true; } }
        public string IdfPositivado { get { return _idfPositivado; } set { _idfPositivado = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfPositivado"; }).IncField = true; } }
        public int NumOrdenacao { get { return _numOrdenacao; } set { _numOrdenacao = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_numOrdenacao"; }).IncField = true; } }
        public decimal PesoUnidade { get { return _pesoUnidade; } set { _pesoUnidade = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_pesoUnidade"; }).IncField = true; } }
        public decimal PercIPI { get { return _percIPI; } set { _percIPI = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_percIPI"; }).IncField = true; } }
        public string IdfBonificado { get { return _idfBonificado; } set { _idfBonificado = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfBonificado"; }).IncField = true; } }
        public decimal PesoLiquido { get { return _pesoLiquido; } set { _pesoLiquido = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_pesoLiquido"; }).IncField = true; } }
        public decimal PesoBruto { get { return _pesoBruto; } set { _pesoBruto = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_pesoBruto"; }).IncField = true; } }
        public string IdfInativo { get { return _idfInativo; } set { _idfInativo = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfInativo"; }).IncField = true; } }
        public string CodBarrasProduto { get { return _codBarrasProduto; } set { _codBarrasProduto = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codBarrasProduto"; }).IncField = true; } }
        public string CodBarrasCaixa { get { return _codBarrasCaixa; } set { _codBarrasCaixa = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codBarrasCaixa"; }).IncField = true; } }
        
        /// <summary>
        /// Boolean view over a "1"/"0" string column. Only the exact string "1" reads as true, so
        /// "0", empty text or any other stored value reads as false. The setter always writes "1"
        /// or "0" and flags the mapped field.
        /// </summary>
        public bool IdfRelacionadoPoliticaComercial 
        {
            get { return _idfRelacionadoPoliticaComercial == "1"; }
            set
            {
                _idfRelacionadoPoliticaComercial = (value ? "1" : "0");
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfRelacionadoPoliticaComercial"; }).IncField = true; 
            }
        }

        /// <summary>
        /// Unlike QtdUnitaria, this value is returned as stored with no floor, so 0 stays 0. It
        /// maps to column QTPRCX through _qtdProdPorCx.
        /// </summary>
        public decimal QuantidadeProdutoPorCaixaFechada 
        {
            get
            {
                return _qtdProdPorCx;
            }
            set 
            { 
                _qtdProdPorCx = value; 
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_qtdProdPorCx"; }).IncField = true; 
            }
        }

        /// <summary>
        /// Read-only. _origemProduto gets its value only through the IDTPPR mapping. Because there
        /// is no setter, this class never raises an IncField flag for it.
        /// </summary>
        public string OrigemProduto { get { return _origemProduto; } }

        /// <summary>
        /// Same "1"/"0" encoding as IdfRelacionadoPoliticaComercial, backed by column IDPROF.
        /// </summary>
        public bool IdfEmOferta 
        {
            get { return _idfEmOferta == "1"; }
            set
            {
                _idfEmOferta = (value ? "1" : "0");
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfEmOferta"; }).IncField = true; 
            }
        }

        public string InformacaoProduto { get { return _informacaoProduto; } set { _informacaoProduto = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_informacaoProduto"; }).IncField = true; } }
        public string CodSKU { get { return _codSKU; } set { _codSKU = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codSKU"; }).IncField = true; } }
        
        /// <summary>
        /// Company reference built from _codEmpresa on the first read and cached after that. The
        /// setter keeps _codEmpresa in step with the assigned company's Codigo and flags it; a null
        /// value throws when Codigo is read.
        /// </summary>
        public MD_Empresa Empresa 
        {
            get
            {
                if (_empresa == null)
                {
                    _empresa = new MD_Empresa(_codEmpresa);
                }
                return _empresa;
            }
            set
            {
                _empresa = value;
                _codEmpresa = _empresa.Codigo;
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codEmpresa"; }).IncField = true;
            }
        }
        
        public decimal PrecoUnitarioItem { get { return _precoUnitarioItem; } set { _precoUnitarioItem = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_precoUnitarioItem"; }).IncField = true; } }
        
        public decimal AgrupComplementar { get { return _agrupComplementar; } set { _agrupComplementar = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_agrupComplementar"; }).IncField = true; } }
        public string CodDimensao { get { return _codDimensao; } set { _codDimensao = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codDimensao"; }).IncField = true; } }
        public string DesCaracteristicaProduto { get { return _desCaracteristicaProduto; } set { _desCaracteristicaProduto = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_desCaracteristicaProduto"; }).IncField = true; } }
        public string CodProdutoSimilar { get { return _codProdutoSimilar; } set { _codProdutoSimilar = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codProdutoSimilar"; }).IncField = true; } }
        
        /// <summary>
        /// Same "1"/"0" boolean encoding, backed by column IDDQTD.
        /// </summary>
        public bool IdfDivideQtadeNegociadaItem
        {
            get { return _idfDivideQtadeNegociadaItem == "1"; }
            set
            {
                _idfDivideQtadeNegociadaItem = (value ? "1" : "0");
                this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfDivideQtadeNegociadaItem"; }).IncField = true;
            }
        }

        public string IdfEstoqueBaixo { get { return _idfEstoqueBaixo; } set { _idfEstoqueBaixo = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_idfEstoqueBaixo"; }).IncField = true; } }
        public string CodCest { get { return _codCest; } set { _codCest = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_codCest"; }).IncField = true; } }       

        /// <summary>
        /// Read-only boolean over column IDPFIX. It is true only when the loaded value is exactly
        /// "1", and the default "0" reads as false.
        /// </summary>
        public bool IdfPossuiPrecoFix { get { return _idfPossuiPrecoFix == "1"; }}

        public decimal VlrMultiplicadorFrete { get { return _vlrMultiplicadorFrete; } set { _vlrMultiplicadorFrete = value; this.MappingTable.Fields.Find(delegate(TableField p) { return p.Atributo == "_vlrMultiplicadorFrete"; }).IncField = true; } }

        #region Métodos de Acesso
        /// <summary>
        /// Retorna se a quantidade agrupamento mínimo do produto é fracionária
        /// </summary>
        public bool IdfQtdeFracionaria { get {return (AgrupMinimo - Decimal.Truncate(AgrupMinimo)) > 0.0000M; } }
        /// <summary>
        /// Applies the same test as IdfQtdeFracionaria to AgrupComplementar. The fractional part is
        /// the value minus its truncation toward zero: 2.5 gives 0.5 and returns true, 3 gives 0
        /// and returns false, and -1.5 gives -0.5, which is not above zero, so it returns false.
        /// </summary>
        public bool IdfQtdeFracionariaComp { get { return (AgrupComplementar - Decimal.Truncate(AgrupComplementar)) > 0.0000M; } }
        #endregion

        #region Atributos
        /// <summary>
        /// Code-like fields default to the string "0" and descriptions to "". An unloaded instance
        /// therefore carries code "0" into its queries and into the objects that the reference
        /// getters build from these codes.
        /// </summary>
        private string _codigo  = "0";
        private string _codDerivacao = "0";
        private string _codFornecedor = "0";
        private string _codFamilia = "0";
        private string _codGrupo = "0";
        private string _codTributacaoFiscal = "0";
        private string _descricao = "";
        private string _descricaoDerivacao = "";
        private string _descricaoResumida = "";
        /// <summary>
        /// "UN" is the unit until a load supplies DSUNID. SelecionaUnidadesAlternativas also passes
        /// "UN" to SubstituiVazio for its base-unit row.
        /// </summary>
        private string _desUnidade = "UN";
        /// <summary>
        /// Cached related objects stay null until their getter or setter runs. They are not mapped
        /// to columns; only their codes are.
        /// </summary>
        private MD_Fornecedor _fornecedor;
        private MD_Familia _familia;
        private MD_GrupoProdutos _grupo;
        private decimal _qtdEstoque;
        private string _codProdutoMaster = "0";
        private string _codDerivProdutoMaster = "0";
        private MD_Produto _produtoMaster;
        private string _desEmbalagem = "";
        private string _desEmbalagemEnbarque = "";
        private string _desEmbalagemMaster = "";
        /// <summary>
        /// Starts at 0, which the QtdUnitaria getter reports as 1 until a value of at least 0.01 is
        /// stored.
        /// </summary>
        private decimal _qtdUnitaria;
        private decimal _qtdEstoqueMedio;
        private decimal _prazoMedio;
        private decimal _multiEmbagemMaster;
        private string _tipoMercadoriaCB = "";
        private string _codSubGrupo = "0";
        private decimal _agrupMinimo;
        private decimal _percComissao;
        private string _descricaoComEmbalagem = "";
        private string _idfSugestao = "0";
        private string _tipoMercadoria = "";
        private string _idfTrocado = "0";
        private string _codInfERP = "0";
        private string _idfPositivado = "0";
        private int _numOrdenacao;
        private decimal _pesoUnidade;
        private decimal _percIPI;
        private string _idfBonificado = "0";
        private decimal _pesoLiquido;
        private decimal _pesoBruto;
        private string _idfInativo = "0";
        private string _codBarrasProduto = "0";
        private string _codBarrasCaixa = "0";
        /// <summary>
        /// The flag columns behind the boolean properties keep their raw "0"/"1" strings here, so
        /// they map straight onto the table's text columns.
        /// </summary>
        private string _idfRelacionadoPoliticaComercial = "0";
        private decimal _qtdProdPorCx;
        private string _origemProduto = "0";
        private string _idfEmOferta = "0";
        private string _informacaoProduto = "";
        private string _codSKU = "0";
        private string _codEmpresa = "0";
        private MD_Empresa _empresa;
        private decimal _precoUnitarioItem;
        private decimal _agrupComplementar;
        private string _codDimensao = "";
        private string _desCaracteristicaProduto = "";
        private string _codProdutoSimilar = "0";
        private string _idfDivideQtadeNegociadaItem = "0";
        private string _idfEstoqueBaixo = "";
        private string _codCest = "";
        private string _idfPossuiPrecoFix = "0";
        private decimal _vlrMultiplicadorFrete;

        #endregion

        #region Construtores

        /// <summary>
        /// Binds the entity to Conexao.Connection and registers table TMVOPROD, with one AddField
        /// call per persisted backing field giving column name, attribute name and two flags. Every
        /// setter searches these entries by attribute name, so the other constructors chain here
        /// before they assign anything.
        /// </summary>
        public MD_Produto()
            : base(Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVOPROD");
            // Only CDPROD and CDDRV pass true as the first flag. These are the same two fields
            // that the two-argument constructor fills before it calls Load.
            this.MappingTable.AddField("CDPROD", "_codigo", true, true);
            this.MappingTable.AddField("CDDRV", "_codDerivacao", true, true);
            this.MappingTable.AddField("CDTFPR", "_codTributacaoFiscal", false, false);
            this.MappingTable.AddField("CDGRPR", "_codGrupo", false, true);
            this.MappingTable.AddField("DSITEM", "_descricao", false, false);
            this.MappingTable.AddField("DSDRV", "_descricaoDerivacao", false, true);
            this.MappingTable.AddField("DSRESU", "_descricaoResumida", false, false);
            this.MappingTable.AddField("DSUNID", "_desUnidade", false, false);
            this.MappingTable.AddField("QTEST", "_qtdEstoque", false, true);
            this.MappingTable.AddField("CDFORN", "_codFornecedor", false, true);
            // CDPRMS here and CDDRMS below hold the two halves of the master-product key.
            // ProdutoMaster reads and writes them as a pair.
            this.MappingTable.AddField("CDPRMS", "_codProdutoMaster", false, true);
            this.MappingTable.AddField("DSEMB", "_desEmbalagem", false, false);
            this.MappingTable.AddField("DSEEMB", "_desEmbalagemEnbarque", false, false);
            this.MappingTable.AddField("DSEMBM", "_desEmbalagemMaster", false, false);
            this.MappingTable.AddField("QTUNIT", "_qtdUnitaria", false, true);
            this.MappingTable.AddField("QTESTM", "_qtdEstoqueMedio", false, true);
            this.MappingTable.AddField("NUPRZM", "_prazoMedio", false, true);
            this.MappingTable.AddField("QTEMBM", "_multiEmbagemMaster", false, true);
            this.MappingTable.AddField("DSTIPM", "_tipoMercadoriaCB", false, false);
            this.MappingTable.AddField("CDSBGR", "_codSubGrupo", false, true);
            this.MappingTable.AddField("QTAGRM", "_agrupMinimo", false, true);
            this.MappingTable.AddField("PCCOMI", "_percComissao", false, true);
            this.MappingTable.AddField("DSITEB", "_descricaoComEmbalagem", false, false);
            this.MappingTable.AddField("IDSUG", "_idfSugestao", false, true);
            this.MappingTable.AddField("DSTPMR", "_tipoMercadoria", false, false);
            this.MappingTable.AddField("IDPRTR", "_idfTrocado", false, true);
            this.MappingTable.AddField("CDDRPR", "_codInfERP", false, false);
            this.MappingTable.AddField("IDPOSI", "_idfPositivado", false, false);
            this.MappingTable.AddField("NUORDE", "_numOrdenacao", false, false);
            this.MappingTable.AddField("QTPESO", "_pesoUnidade", false, false);
            this.MappingTable.AddField("VLIPI", "_percIPI", false, false);
            this.MappingTable.AddField("IDBONI", "_idfBonificado", false, false);
            this.MappingTable.AddField("VLPELI", "_pesoLiquido", false, false);
            this.MappingTable.AddField("VLPEBR", "_pesoBruto", false, false);
            this.MappingTable.AddField("IDINTV", "_idfInativo", false, true);
            this.MappingTable.AddField("CDDRMS", "_codDerivProdutoMaster", false, true);
            this.MappingTable.AddField("CDBARP", "_codBarrasProduto", false, true);
            this.MappingTable.AddField("CDBARC", "_codBarrasCaixa", false, true);
            this.MappingTable.AddField("CDFAM", "_codFamilia", false, true);
            this.MappingTable.AddField("IDPOCO", "_idfRelacionadoPoliticaComercial", false, true);
            this.MappingTable.AddField("QTPRCX", "_qtdProdPorCx", false, true);
            this.MappingTable.AddField("IDTPPR", "_origemProduto", false, true);
            this.MappingTable.AddField("IDPROF", "_idfEmOferta", false, true);
            this.MappingTable.AddField("DSINFO", "_informacaoProduto", false, true);
            this.MappingTable.AddField("CDSKU", "_codSKU", false, true);
            this.MappingTable.AddField("CDEMPR", "_codEmpresa", false, false);
            this.MappingTable.AddField("VLPRCU", "_precoUnitarioItem", false, false);
            this.MappingTable.AddField("QTAGRC", "_agrupComplementar", false, true);
            this.MappingTable.AddField("CDDIME", "_codDimensao", false, false);
            this.MappingTable.AddField("DSCRPR", "_desCaracteristicaProduto", false, false);
            this.MappingTable.AddField("CDSIMI", "_codProdutoSimilar", false, true);
            this.MappingTable.AddField("IDDQTD", "_idfDivideQtadeNegociadaItem", false, true);
            this.MappingTable.AddField("IDESTB", "_idfEstoqueBaixo", false, true);
            this.MappingTable.AddField("CDCEST", "_codCest", false, false);
            this.MappingTable.AddField("IDPFIX", "_idfPossuiPrecoFix", false, true);
            this.MappingTable.AddField("VLMUFR", "_vlrMultiplicadorFrete", false, true);

        }

        /// <summary>
        /// Sets only Codigo, leaving CodDerivacao at "0", and then calls LoadSemChave instead of
        /// Load. Setting Codigo through the property flags its field before that call runs.
        /// </summary>
        public MD_Produto(string codigo)
            : this()
        {
            this.Codigo = codigo;
            LoadSemChave();
        }

        /// <summary>
        /// Both key setters run after the chained constructor has built MappingTable, so their
        /// lookups find entries and the key fields are filled before Load executes.
        /// </summary>
        public MD_Produto(string codigo, string codDerivacao)
            : this()
        {
            this.Codigo = codigo;
            this.CodDerivacao = codDerivacao;
            Load();
        }

        #endregion

        /// <summary>
        /// Lists this product's past order lines for one client from the order history tables,
        /// newest issue date first. Each row gives the ordered quantity and a line total computed
        /// in SQL as quantity times unit price (3 units at 4.50 give 13.50). It also gives DTEMIS,
        /// converted from the stored value by the connection's DateTimeUnixToDateTime.
        /// ConfiguraColunaDataUC is passed to SelectTable as the table set-up callback.
        /// </summary>
        public Ldx_DbDataTable SelecionaUltimasCompras(string codCliente)
        {
            string strSql = " SELECT ITE.QTPED AS QTPED, "
                          + "        (ITE.QTPED * ITE.VLUNIT) AS VLRTOT, "
                          + Conexao.Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DTEMIS "
                          + " FROM TMVOITHISTPED ITE "
                          + "      INNER JOIN TMVOCBHISTPED CAB "
                          + "         ON (CAB.NUPED = ITE.NUPED AND "
                          + "             CAB.CDCL = '" + codCliente + "') "
                          + " WHERE ITE.CDPROD = '" + Codigo + "' "
                          + "   AND ITE.CDDRV = '" + CodDerivacao + "' "
                          + " ORDER BY CAB.DTEMIS DESC ";

            return Conexao.Connection.SelectTable(strSql, "TMVOITHISTPED", ConfiguraColunaDataUC);
        }

        /// <summary>
        /// Returns this product's invoice lines for one client, newest first. The product and
        /// derivation filter sits in the item join and the client filter on the header. The
        /// payment-condition join is a left join, so invoices without a matching condition still
        /// appear, and DSCNPG falls back to the header's condition code when the description is
        /// null or blank after TRIM.
        /// </summary>
        public Ldx_DbDataTable SelecionaHistoricoVendas(string codCliente)
        {
            string strSql = " SELECT " + Conexao.Connection.DateTimeUnixToDateTime("CAB.DTEMIS") + " AS DTEMIS, "
                          + "             ITE.QTENTR AS QTENTR, "
                          + "             ITE.VLUNIT AS VLUNIT, "
                          + "             ITE.VLDSAC AS VLDSAC, "
                          + "             ITE.PCDSAC AS PCDSAC, "
                          + "             ITE.QTPED  AS QTPED, "
                          + "             (CASE WHEN TRIM(CND.DSCNPG) = '' OR CND.DSCNPG IS NULL THEN CAB.CDCNPG ELSE CND.DSCNPG END) AS DSCNPG "
                          + " FROM TMVOCNFS CAB "
                          + "      INNER JOIN TMVOITNFS ITE "
                          + "         ON (ITE.CDNF   = CAB.CDNF AND "
                          + "             ITE.CDPROD = '" + Codigo + "' AND "
                          + "             ITE.CDDRV  = '" + CodDerivacao + "') "
                          + "      LEFT JOIN TMVOCNDPGTO CND "
                          + "        ON (CND.CDCNPG = CAB.CDCNPG) "
                          + " WHERE CAB.CDCL = '" + codCliente + "' "
                          + " ORDER BY CAB.DTEMIS DESC ";

            return Conexao.Connection.SelectTable(strSql, "TMVOCNFS", ConfiguraColunaDataUC);
        }

        /// <summary>
        /// Callback used by both history queries. It adds a DTEMIS column of type DateTime to the
        /// result table and passes DateTime.Now as the third argument of AddCollumn.
        /// </summary>
        private void ConfiguraColunaDataUC(Ldx_DbDataTable DT)
        {
            DT.AddCollumn("DTEMIS", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Suggested quantity for one client: the latest survey quantity plus the total historical
        /// ordered quantity, minus the quantity read from TMVSLVCL, floored at zero. Three readers
        /// run one after another, and each is closed and disposed before the next opens.
        /// </summary>
        public int QtdSugestao(string codCliente)
        {
            int qtdRetorno = 0;
            int qtdLevantamento = 0;
            int qtdPedidos = 0;
            int qtdEstoque = 0;

            string strSql = " SELECT QTDEST "
                          + " FROM TMVSLVCL "
                          + " WHERE CDCL  = '" + codCliente + "' "
                          + "   AND CDPR  = '" + Codigo + "' "
                          + "   AND CDDRV = '" + CodDerivacao + "' ";

            // This first query decides whether a suggestion exists at all. Only a matching
            // TMVSLVCL row lets the method go on to the survey and history queries.
            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(strSql);

            if (!DR.IsEmpty)
            {
                qtdEstoque = DR.FieldByName("QTDEST").AsInteger;
            }
            else
            {
                // The reader is also closed and disposed on this early return, which yields 0
                // without running the other two queries.
                DR.Close();
                DR.Dispose();
                return 0;
            }
            DR.Close();
            DR.Dispose();

            // The survey rows are ordered by DTLEV descending and only the first row is read, so
            // the most recent survey is used. If there is no row, qtdLevantamento stays 0.
            strSql = " SELECT QTDEST "
                   + " FROM TMVOLVCL "
                   + " WHERE CDCL   = '" + codCliente + "' "
                   + "   AND CDPROD = '" + Codigo + "' "
                   + "   AND CDDRV  = '" + CodDerivacao + "' "
                   + " ORDER BY DTLEV DESC ";

            DR = Conexao.Connection.SelectReader(strSql);

            if (!DR.IsEmpty)
            {
                qtdLevantamento = DR.FieldByName("QTDEST").AsInteger;
            }
            DR.Close();
            DR.Dispose();

            // Totals the ordered quantity over all history orders of this client for the product
            // and derivation, read through AsInteger.
            strSql = " SELECT SUM(ITE.QTPED) AS TOTAL "
                   + " FROM TMVOITHISTPED ITE "
                   + "      INNER JOIN TMVOCBHISTPED CAB "
                   + "         ON (CAB.NUPED = ITE.NUPED AND "
                   + "             CAB.CDCL = '" + codCliente + "') "
                   + " WHERE ITE.CDPROD = '" + Codigo + "' "
                   + "   AND ITE.CDDRV  = '" + CodDerivacao + "' ";

            DR = Conexao.Connection.SelectReader(strSql);

            if (!DR.IsEmpty)
            {
                qtdPedidos = DR.FieldByName("TOTAL").AsInteger;
            }
            DR.Close();
            DR.Dispose();

            // Example: survey 10, ordered 25 and stock 8 give 10 + 25 - 8 = 27. With stock 40 the
            // result is -5, which the branch below turns into 0.
            qtdRetorno = qtdLevantamento + qtdPedidos - qtdEstoque;

            if (qtdRetorno >= 0)
            {
                return qtdRetorno;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Looks up this product's unit description in TMVOPRV for one organization and channel. If
        /// no row matches, the initial empty string is returned.
        /// </summary>
        public string DescricaoUnidade(string codOrganizacao, string codCanal)
        {
            string descricaoUnidade = "";
            string strSql = " SELECT DSUNID "
                          + " FROM TMVOPRV "
                          + " WHERE CDPROD = '" + Codigo + "' "
                          + "   AND CDDRV  = '" + CodDerivacao + "' "
                          + "   AND CDORVE = '" + codOrganizacao + "' "
                          + "   AND CDCANA = '" + codCanal + "' ";

            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(strSql);

            if (!DR.IsEmpty)
            {
                descricaoUnidade = DR.FieldByName("DSUNID").AsString;
            }
            DR.Close();
            DR.Dispose();

            return descricaoUnidade;
        }

        /// <summary>
        /// Builds the group list for a product filter. Real groups from TMVOGRPROD come with code,
        /// name, a "code - name" label and an uppercase sort key, and pseudo-group rows with
        /// negative codes are added through UNION. A commercial policy restricts groups to the
        /// policy's products, groups, suppliers and families. Without one, the vendor, campaign and
        /// supplier-exclusion filters apply and the -2 to -6 rows become available. The -7, -8, -1,
        /// -9 and -10 rows can be added in either case.
        /// </summary>
        public static Ldx_DbDataTable SelecionaGruposProdutos(bool addItensNegociados, bool addItensNaoPositivados, bool addItensPromocao, bool addVendasAnteriores, string codEquipe, bool addDescQuant, bool addNovoNoEstoque, string codPoliticaComercial, bool addDesejados, bool addEmOferta, string codCliente, string codCampanhaDesconto, string codFam)
        {
            // This probe only tells whether the client has a supplier exclusion whose supplier
            // also owns groups. Its boolean result, BExisteExc, decides whether the NOT EXISTS
            // exclusion clause is written in the non-policy branch.
            string strSql = " SELECT EXCCLIFORN.CDCL " 
                          + "   FROM TMVOEXCCLIFORN EXCCLIFORN "
                          + "        INNER JOIN " 
                          + "        TMVOGRPROD GRP " 
                          + "        ON (GRP.CDFORN = EXCCLIFORN.CDFORN) "
                          + "  WHERE EXCCLIFORN.CDCL = '" + codCliente + "' ";

            bool BExisteExc = Conexao.Connection.Select(strSql);

            // DISTINCT collapses the duplicates that the later TMVOPROD joins produce, since one
            // group can match many product rows.
            strSql = " SELECT DISTINCT GRP.DSGRPR AS DSGRPR, "
                   + "        GRP.CDGRPR AS CDGRPR, "
                   + "        GRP.CDGRPR || ' - ' || GRP.DSGRPR AS CDDSGRPR, " 
                   + "        UPPER(GRP.DSGRPR) AS ORDENACAO " 
                   + " FROM TMVOGRPROD GRP ";

            //-- Adição do filtro de família das campanhas de desconto (CU6_FILTRO_FAM_CAMP_DESC)
            if (!String.IsNullOrEmpty(codFam) && codFam != "-1")
            {
                // The family filter is added only for a non-empty codFam other than "-1". It is an
                // inner join, so groups outside that family drop out in both the policy and the
                // non-policy branches.
                strSql += " INNER JOIN " +
                          " TMVOFAMILIA FAM" +
                          " ON (FAM.CDFAM = GRP.CDFAM AND" +
                          " FAM.CDFAM = '" + codFam + "')";
            }
            //-- Fim - Adição do filtro de família das campanhas de desconto (CU6_FILTRO_FAM_CAMP_DESC)

            if (codPoliticaComercial != "0")
            {
                // A policy code other than "0" turns on policy filtering. The four lists are
                // combined with OR, so a group qualifies if it matches any of them. The first
                // non-empty list opens the WHERE and each later one continues with OR. If all four
                // lists are empty, no WHERE is added and every group within the family filter is
                // listed.
                MD_PoliticaComercial PC = new MD_PoliticaComercial(codPoliticaComercial);
                List<MD_Produto>     listaProdPolitica  = PC.ProdutosPolitica;
                List<string>         listaGrupoPolitica = PC.GruposPolitica;
                List<string>         listaFornPolitica  = PC.FornecedoresPolitica;
                List<MD_Familia>     listaFamPolitica   = PC.FamiliasPolitica;

                if (listaProdPolitica.Count > 0)
                {
                    // Product entries need the TMVOPROD join. Each product adds a code-pair clause
                    // that ends in " OR ", and the derivation side of each pair is compared with
                    // the product's CodInfERP.
                    strSql += " INNER JOIN TMVOPROD PROD "
                            + "    ON (PROD.CDGRPR = GRP.CDGRPR AND " 
                            + "        PROD.CDFORN = GRP.CDFORN AND " 
                            + "        PROD.CDFAM  = GRP.CDFAM ) " 
                            + " WHERE (";

                    foreach (MD_Produto produto in listaProdPolitica)
                    {
                        strSql += "    ( PROD.CDPROD = '" + produto.Codigo + "' AND " 
                                + "      PROD.CDDRV = '" + produto.CodInfERP + "' ) OR ";
                    }
                    // Cutting three characters removes the final "OR ". For one product, "(
                    // PROD.CDPROD = 'A' AND PROD.CDDRV = 'B' ) OR " becomes "... ) ", and the
                    // closing parenthesis of the WHERE group is then appended.
                    strSql = strSql.Substring(0, strSql.Length - 3);
                    strSql += ") ";

                }
                // Group codes become an IN list. Each item is written as "  'x' , " and the last
                // two characters are cut afterwards, so groups A and B give IN (  'A' ,   'B' )),
                // where the second parenthesis closes the clause. The clause opens with OR only
                // when product clauses came first.
                if (listaGrupoPolitica.Count > 0)
                {
                    if (listaProdPolitica.Count > 0)
                    {
                        strSql += " OR ( GRP.CDGRPR IN (" ;
                    }
                    else
                    {
                        strSql += " WHERE ( GRP.CDGRPR IN (" ;
                    }

                    foreach (string grupo in listaGrupoPolitica)
                    {
                        strSql += "  '" + grupo + "' , ";
                    }
                    strSql = strSql.Substring(0, strSql.Length - 2);
                    strSql += "))";
                }

                // Supplier codes use the same IN-list construction. The clause opens with OR when
                // product or group clauses were already written, and with WHERE otherwise.
                if (listaFornPolitica.Count > 0)
                {
                    if (listaProdPolitica.Count > 0 || listaGrupoPolitica.Count > 0)
                    {
                        strSql += " OR ( GRP.CDFORN IN (" ;
                    }
                    else
                    {
                        strSql += " WHERE ( GRP.CDFORN IN (" ;
                    }

                    foreach (string fornecedor in listaFornPolitica)
                    {
                        strSql += "  '" + fornecedor + "' , ";
                    }
                    strSql = strSql.Substring(0, strSql.Length - 2);
                    strSql += "))";
                }

                // Each family adds a supplier-and-family pair, because a family code is matched
                // together with its supplier's code. familia.Fornecedor can be built inside the
                // loop on first read. The trailing " OR " is trimmed as in the product list.
                if (listaFamPolitica.Count > 0)
                {
                    if (listaProdPolitica.Count > 0 || listaGrupoPolitica.Count > 0 || listaFornPolitica.Count > 0)
                    {
                        strSql += " OR ( ";
                    }
                    else
                    {
                        strSql += " WHERE ( ";
                    }

                    foreach (MD_Familia familia in listaFamPolitica)
                    {
                        strSql += "    ( GRP.CDFORN = '" + familia.Fornecedor.Codigo + "' AND " 
                                + "      GRP.CDFAM = '" + familia.CodFamilia + "' ) OR ";
                    }
                    strSql = strSql.Substring(0, strSql.Length - 3);
                    strSql += ") ";
                }
                
            }
            else
            {
                // Outside a policy, the vendor-group join keeps only groups linked to codEquipe.
                // It applies when IdfFiltroProdutosVendedorGrupos is set and the current user's
                // team has IdfSupervisor.
                if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    strSql += " INNER JOIN TMVOGRPRODVEND GVN "
                            + "    ON (GVN.CDGRPR = GRP.CDGRPR AND " 
                            + "        GVN.CDFORN = GRP.CDFORN AND " 
                            + "        GVN.CDFAM  = GRP.CDFAM AND " 
                            + "        GVN.CDEQP = '" + codEquipe + "')";
                }

                // With a discount campaign, groups are joined to their products as alias PRO. The
                // join text has to come before any WHERE text, so it is appended here; the
                // campaign filter itself is appended after the exclusion clause.
                if (codCampanhaDesconto != "")
                {
                    strSql += " INNER JOIN TMVOPROD PRO " +
                              "    ON (PRO.CDGRPR = GRP.CDGRPR AND " +
                              "        PRO.CDFORN = GRP.CDFORN AND " +
                              "        PRO.CDFAM  = GRP.CDFAM ) ";
                }

                // A supplier exclusion for this client hides every group of that supplier. The
                // clause is written only when the probe above reported such an exclusion.
                if (BExisteExc)
                {
                    strSql += " WHERE NOT EXISTS(SELECT 1 " 
                            + "                   FROM TMVOEXCCLIFORN EXCCLIFORN " 
                            + "                  WHERE GRP.CDFORN = EXCCLIFORN.CDFORN AND " 
                            + "                        EXCCLIFORN.CDCL  = '" + codCliente + "') ";
                }

                if (codCampanhaDesconto != "")
                {
                    // Appends whatever filter text MD_CampanhaDesconto builds for the campaign
                    // code, with an empty second argument, directly after the joins and the
                    // optional exclusion clause.
                    strSql += MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(codCampanhaDesconto, "");
                }

                // Each pseudo-group arm selects one constant row from TMVSPARAMGL: a negative
                // code, a null label column, and a description that begins with a space, so in
                // byte order it sorts ahead of ordinary uppercase group names. UNION merges
                // identical rows, so several TMVSPARAMGL rows still give one entry.
                if (addItensNaoPositivados)
                {
                    strSql += " UNION " 
                            + " SELECT ' <Itens não Positivados>' AS DSGRPR, " 
                            + "        '-2' AS CDGRPR, " 
                            + "        null AS CDDSGRPR, " 
                            + "        ' <Itens não Positivados>' AS ORDENACAO " 
                            + " FROM TMVSPARAMGL ";
                }


                // The promotion row needs addItensPromocao and a combo rule other than "2". On top
                // of that, either IdfAplicaPromocao is not "0", or it is "0" while the price-table
                // type is "3" with item-level table selection.
                if (addItensPromocao && MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0" ||
                        (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "0" && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM))
                    {
                        strSql += " UNION " 
                                + " SELECT ' <Itens em Promoção>' AS DSGRPR, "
                                + "        '-3' AS CDGRPR, " 
                                + "        null AS CDDSGRPR, " 
                                + "        ' <Itens em Promoção>' AS ORDENACAO " 
                                + " FROM TMVSPARAMGL ";
                    }
                }
                if (addVendasAnteriores)
                {
                    strSql += " UNION " 
                            + " SELECT ' <Vendas Anteriores Cliente>' AS DSGRPR, "
                            + "        '-4' AS CDGRPR, " 
                            + "        null AS CDDSGRPR, " 
                            + "        ' <Vendas Anteriores Cliente>' AS ORDENACAO " 
                            + " FROM TMVSPARAMGL ";
                }

                if (addDescQuant)
                {
                    strSql += " UNION " 
                            + " SELECT ' <Desconto por Quantidade>' AS DSGRPR, "
                            + "        '-5' AS CDGRPR, " 
                            + "        null AS CDDSGRPR, " 
                            + "        ' <Desconto por Quantidade>' AS ORDENACAO " 
                            + " FROM TMVSPARAMGL ";
                }

                if (addNovoNoEstoque)
                {
                    strSql += " UNION " 
                            + " SELECT ' <Novas entradas no estoque>' AS DSGRPR, "
                            + "        '-6' AS CDGRPR, " 
                            + "        null AS CDDSGRPR, " 
                            + "        ' <Novas entradas no estoque>' AS ORDENACAO " 
                            + " FROM TMVSPARAMGL ";
                }
            }

            // This and the following pseudo-rows sit outside the policy branch, so desired, offer
            // and negotiated rows can appear alongside policy-filtered groups.
            if (addDesejados)
            {
                strSql += " UNION " 
                        + " SELECT ' <Produtos Desejados>' AS DSGRPR, "
                        + "        '-7' AS CDGRPR, " 
                        + "        null AS CDDSGRPR, " 
                        + "        ' <Produtos Desejados>' AS ORDENACAO " 
                        + " FROM TMVSPARAMGL ";
            }
            
            if (addEmOferta)
            {
                strSql += " UNION " 
                        + " SELECT ' <Produtos em Oferta>' AS DSGRPR, "
                        + "        '-8' AS CDGRPR, " 
                        + "        null AS CDDSGRPR, " 
                        + "        ' <Produtos em Oferta>' AS ORDENACAO " 
                        + " FROM TMVSPARAMGL ";
            }
            
            if (addItensNegociados)
            {
                strSql += " UNION " 
                        + " SELECT ' <Itens Negociados>' AS DSGRPR, "
                        + "        '-1' AS CDGRPR, " 
                        + "        null AS CDDSGRPR, " 
                        + "        ' <Itens Negociados>' AS ORDENACAO " 
                        + " FROM TMVSPARAMGL ";
            }
            
            // The -9 row depends only on whether TMVOCNDPGTOPROD holds any row at all. That check
            // runs one extra query on every call.
            if (ExisteRegTMVOCNDPGTOPROD())
            {
                strSql += " UNION " 
                        + " SELECT ' <Produtos da Condição>' AS DSGRPR, "
                        + "        '-9' AS CDGRPR, " 
                        + "        null AS CDDSGRPR, " 
                        + "        ' <Produtos da Condição>' AS ORDENACAO " 
                        + " FROM TMVSPARAMGL ";
            }

            // The -10 row appears only when the global IdfProdutosSemEstoque parameter is exactly
            // "2".
            if (MDN_GlobalVars.ParametrosGlobais.IdfProdutosSemEstoque == "2")
            {
                strSql += " UNION " 
                        + " SELECT ' <Produtos sem Estoque>' AS DSGRPR, "
                        + "        '-10' AS CDGRPR, " 
                        + "        null AS CDDSGRPR, " 
                        + "        ' <Produtos sem Estoque>' AS ORDENACAO " 
                        + " FROM TMVSPARAMGL ";
            }
            
            // The ORDER BY applies to the whole UNION, so real groups and pseudo-rows are sorted
            // together by ORDENACAO.
            strSql += " ORDER BY ORDENACAO ";

            return Conexao.Connection.SelectTable(strSql, "TMVOGRPROD");
        }

        /// <summary>
        /// Shorter overload with the same probe, base query, family filter, policy clauses and
        /// non-policy joins and exclusions, but no flag arguments. The only pseudo-row it can add
        /// is -9.
        /// </summary>
        public static Ldx_DbDataTable SelecionaGruposProdutos(string codEquipe, string codPoliticaComercial, string codCliente, string codCampanhaDesconto, string codFam)
        {
            string strSql = " SELECT EXCCLIFORN.CDCL "
                          + "   FROM TMVOEXCCLIFORN EXCCLIFORN "
                          + "        INNER JOIN "
                          + "        TMVOGRPROD GRP "
                          + "        ON (GRP.CDFORN = EXCCLIFORN.CDFORN) "
                          + "  WHERE EXCCLIFORN.CDCL = '" + codCliente + "'";

            // Same supplier-exclusion probe as the longer overload; its result is used only in the
            // non-policy branch.
            bool BExisteExc = Conexao.Connection.Select(strSql);

            strSql = " SELECT DISTINCT GRP.DSGRPR AS DSGRPR, "
                   + "        GRP.CDGRPR AS CDGRPR, "
                   + "        GRP.CDGRPR || ' - ' || GRP.DSGRPR AS CDDSGRPR, "
                   + "        UPPER(GRP.DSGRPR) AS ORDENACAO "
                   + "   FROM TMVOGRPROD GRP ";

            //-- Adição do filtro de família das campanhas de desconto (CU6_FILTRO_FAM_CAMP_DESC)
            if (!String.IsNullOrEmpty(codFam) && codFam != "-1")
            {
                strSql += " INNER JOIN " +
                          " TMVOFAMILIA FAM" +
                          " ON (FAM.CDFAM = GRP.CDFAM AND" +
                          " FAM.CDFAM = '" + codFam + "')";
            }
            //-- Fim - Adição do filtro de família das campanhas de desconto (CU6_FILTRO_FAM_CAMP_DESC)

            if (codPoliticaComercial != "0")
            {
                MD_PoliticaComercial PC = new MD_PoliticaComercial(codPoliticaComercial);
                List<MD_Produto> listaProdPolitica = PC.ProdutosPolitica;
                List<string> listaGrupoPolitica = PC.GruposPolitica;
                List<string> listaFornPolitica = PC.FornecedoresPolitica;
                List<MD_Familia> listaFamPolitica = PC.FamiliasPolitica;

                if (listaProdPolitica.Count > 0)
                {
                    strSql += " INNER JOIN TMVOPROD PROD "
                            + "    ON (PROD.CDGRPR = GRP.CDGRPR AND "
                            + "        PROD.CDFORN = GRP.CDFORN AND "
                            + "        PROD.CDFAM  = GRP.CDFAM ) "
                            + " WHERE (";

                    // Same OR-joined pair construction and three-character trim as in the longer
                    // overload. The derivation is again taken from CodInfERP.
                    foreach (MD_Produto produto in listaProdPolitica)
                    {
                        strSql += "    ( PROD.CDPROD = '" + produto.Codigo + "' AND "
                                + "      PROD.CDDRV = '" + produto.CodInfERP + "' ) OR ";
                    }
                    strSql = strSql.Substring(0, strSql.Length - 3);
                    strSql += ") ";

                }

                if (listaGrupoPolitica.Count > 0)
                {
                    if (listaProdPolitica.Count > 0)
                    {
                        strSql += " OR ( GRP.CDGRPR IN (";
                    }
                    else
                    {
                        strSql += " WHERE ( GRP.CDGRPR IN (";
                    }

                    // Same IN-list construction as above: each item is written with a trailing " ,
                    // " and the final ", " is cut.
                    foreach (string grupo in listaGrupoPolitica)
                    {
                        strSql += "  '" + grupo + "' , ";
                    }
                    strSql = strSql.Substring(0, strSql.Length - 2);
                    strSql += "))";
                }

                if (listaFornPolitica.Count > 0)
                {
                    if (listaProdPolitica.Count > 0 || listaGrupoPolitica.Count > 0)
                    {
                        strSql += " OR ( GRP.CDFORN IN (";
                    }
                    else
                    {
                        strSql += " WHERE ( GRP.CDFORN IN (";
                    }

                    foreach (string fornecedor in listaFornPolitica)
                    {
                        strSql += "  '" + fornecedor + "' , ";
                    }
                    strSql = strSql.Substring(0, strSql.Length - 2);
                    strSql += "))";
                }

                if (listaFamPolitica.Count > 0)
                {
                    if (listaProdPolitica.Count > 0 || listaGrupoPolitica.Count > 0 || listaFornPolitica.Count > 0)
                    {
                        strSql += " OR ( ";
                    }
                    else
                    {
                        strSql += " WHERE ( ";
                    }

                    foreach (MD_Familia familia in listaFamPolitica)
                    {
                        strSql += "    ( GRP.CDFORN = '" + familia.Fornecedor.Codigo + "' AND "
                                + "      GRP.CDFAM = '" + familia.CodFamilia + "' ) OR ";
                    }
                    strSql = strSql.Substring(0, strSql.Length - 3);
                    strSql += ") ";
                }

            }
            else
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    strSql += " INNER JOIN TMVOGRPRODVEND GVN "
                            + "    ON (GVN.CDGRPR = GRP.CDGRPR AND "
                            + "        GVN.CDFORN = GRP.CDFORN AND "
                            + "        GVN.CDFAM  = GRP.CDFAM AND "
                            + "        GVN.CDEQP = '" + codEquipe + "')";
                }

                if (codCampanhaDesconto != "")
                {
                    strSql += " INNER JOIN TMVOPROD PRO " +
                              "    ON (PRO.CDGRPR = GRP.CDGRPR AND " +
                              "        PRO.CDFORN = GRP.CDFORN AND " +
                              "        PRO.CDFAM  = GRP.CDFAM ) ";
                }

                // Same conditional exclusion clause, written only when the probe found an
                // exclusion for this client.
                if (BExisteExc)
                {
                    strSql += "  WHERE NOT EXISTS(SELECT 1 "
                            + "                    FROM TMVOEXCCLIFORN EXCCLIFORN "
                            + "                   WHERE GRP.CDFORN = EXCCLIFORN.CDFORN AND "
                            + "                         EXCCLIFORN.CDCL  = '" + codCliente + "') ";
                }

                if (codCampanhaDesconto != "")
                {
                    strSql += MD_CampanhaDesconto.FiltroElementosCampanhaDesconto(codCampanhaDesconto, "");
                }
            }

            // The condition-products row is added here exactly as in the longer overload.
            if (ExisteRegTMVOCNDPGTOPROD())
            {
                strSql += " UNION "
                        + " SELECT ' <Produtos da Condição>' AS DSGRPR, "
                        + "        '-9' AS CDGRPR, "
                        + "        null AS CDDSGRPR, "
                        + "        ' <Produtos da Condição>' AS ORDENACAO "
                        + " FROM TMVSPARAMGL ";
            }

            strSql += " ORDER BY ORDENACAO ";

            return Conexao.Connection.SelectTable(strSql, "TMVOGRPROD");
        }
        
        /// <summary>
        /// Checks for any TMVOPROD row with this Codigo and ignores CodDerivacao, so the product
        /// counts as registered if any of its derivations exists.
        /// </summary>
        public bool ExisteCadastroProduto()
        {
            bool BRetorno = false;

            string strSql = " SELECT CDPROD " +
                            "   FROM TMVOPROD " +
                            "  WHERE CDPROD = '" + Codigo + "'";

            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(strSql);

            if (!DR.IsEmpty)
            {
                BRetorno = true;
            }
            DR.Close();
            DR.Dispose();

            return BRetorno;
        }

        /// <summary>
        /// True when TMVOCNDPGTOPROD has at least one row for any condition.
        /// SelecionaGruposProdutos uses it to decide on the -9 pseudo-row.
        /// </summary>
        public static bool ExisteRegTMVOCNDPGTOPROD()
        {
            bool BRetorno = false;

            string strSql = " SELECT CNDPGTOPROD.CDCNPG " +
                            "   FROM TMVOCNDPGTOPROD CNDPGTOPROD ";

            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(strSql);

            if (!DR.IsEmpty)
            {
                BRetorno = true;
            }
            DR.Close();
            DR.Dispose();

            return BRetorno;
        }

        /// <summary>
        /// Same existence test against TMVOPRODCNDPGTO, limited to one payment-condition code.
        /// </summary>
        public static bool ExisteRegTMVOPRODCNDPGTO(string cdCond)
        {
            bool BRetorno = false;

            string strSql = " SELECT PRODCNDPGTO.CDCNPG " +
                            "   FROM TMVOPRODCNDPGTO PRODCNDPGTO " +
                            "  WHERE CDCNPG = '" + cdCond + "' ";

            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(strSql);

            if (!DR.IsEmpty)
            {
                BRetorno = true;
            }
            DR.Close();
            DR.Dispose();

            return BRetorno;
        }

    
        /// <summary>
        /// Returns VLPSST from TMVOLIVRO for the item's product, the item's own derivation and the
        /// order's price table. All keys come from pedidoItem, not from this instance. It returns 0
        /// without querying when IdfExibeVlrSemST is off, and 0 when no row matches.
        /// </summary>
        public decimal SelecionaVlrSemST(MD_PedidoItemMD1 pedidoItem)
        {
            if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeVlrSemST)
            {
                return 0.0M;
            }
            
            string strSql = "SELECT VLPSST FROM TMVOLIVRO WHERE CDPROD = '" + pedidoItem.Produto.Codigo + "' " +
                            "   AND CDDRV = '" + pedidoItem.CodDerivacao + "' AND CDTAB = '" + pedidoItem.Pedido.CodTabelaPreco + "'";

            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(strSql);
            decimal vlrPrecoSemST = 0.0M;

            if (!DR.IsEmpty)
            {
                vlrPrecoSemST = DR.FieldByName("VLPSST").AsDecimal;
            }

            DR.Close();
            DR.Dispose();
            return vlrPrecoSemST;
        }

        /// <summary>
        /// Retorna o valor do produto no preço da tabela do pedido( sem desconto e sem acrescimo, a menos que seja o de fechamento )
        /// </summary>
        /// <param name="pedidoItem">item do pedido</param>
        /// <returns> Preco </returns>
        public decimal SelecionaVlrTabela(MD_PedidoItemMD1 pedidoItem)
        {
            // The price column name comes from the order's payment condition through
            // BuscaDesColunaPrecos, which limits it to the names VLPR1 to VLPR8 before it is
            // placed in the SQL text.
            string strDesColunaPreco = BuscaDesColunaPrecos(pedidoItem.Pedido.CondicaoPagamento.CodColunaPreco);

            // The price-table filter is left out when the order's table code is "0", so any
            // price-book row for the product and derivation can match. LIMIT 1 keeps a single row
            // either way.
            string strSql = " SELECT " + strDesColunaPreco + " AS VLTAB, " +
                            "        IDDSAU        AS IDDSAU, " +
                            "        PCDSMX        AS PCDSMX " +
                            " FROM TMVOLIVRO " +
                            " WHERE  CDPROD = '" + pedidoItem.Produto.Codigo + "' " +
                            "  AND CDDRV = '" + pedidoItem.CodDerivacao + "' " +
                            ((pedidoItem.Pedido.CodTabelaPreco.Equals("0")) ? " " : " AND CDTAB = '" + pedidoItem.Pedido.CodTabelaPreco + "' ") +
                            " LIMIT 1 ";

            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(strSql);
            decimal vlrPreco = 0.0M;
            bool idfDescAutomatico = false;
            decimal pcDescAutomatico = 0.0M;

            if (!DR.IsEmpty)
            {
                vlrPreco = DR.FieldByName("VLTAB").AsDecimal;
                idfDescAutomatico = DR.FieldByName("IDDSAU").AsString == "1";
                pcDescAutomatico = DR.FieldByName("PCDSMX").AsDecimal;
            }

            // Automatic discount: when IDDSAU is "1", PCDSMX is applied as a percentage, so price
            // 100 with 12.5 gives 100 - 12.5 = 87.5. If no row matched, the price, flag and
            // percentage keep their zero defaults and the result is 0.
            if (idfDescAutomatico)
            {
                vlrPreco = vlrPreco - ((vlrPreco * pcDescAutomatico) / 100);
            }


            DR.Close();
            DR.Dispose();

            // Only in APENAS_EXIBICAO mode is the price passed through DecimalFormat with
            // NumCasasDecimais. Any other mode returns the unrounded value.
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.APENAS_EXIBICAO)
            {
                return new Ldx_Object(vlrPreco).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
            else
            {
                return vlrPreco;
            }
        }
     
        /// <summary>
        /// Maps a price-column code to a column name that is inserted into SQL text. Codes 1 to 8
        /// give VLPR1 to VLPR8, while 0, negatives and anything above 8 fall back to VLPR1.
        /// </summary>
        public string BuscaDesColunaPrecos(int codColunaPreco)
        {
            switch (codColunaPreco)
            {
                case 1: return "VLPR1";
                case 2: return "VLPR2";
                case 3: return "VLPR3";
                case 4: return "VLPR4";
                case 5: return "VLPR5";
                case 6: return "VLPR6";
                case 7: return "VLPR7";
                case 8: return "VLPR8";
                default: return "VLPR1";
            }
        }

     
        /// <summary>
        /// Lists the derivations of one product that can go on the given order. Each label starts
        /// with "[X]" when the derivation is already an item of this order, or "[  ]" otherwise,
        /// then a promotion marker, then the description. Price book, branch, team and vendor
        /// assignment, folder, client and supplier exclusions, consumption type, commercial policy
        /// and discount campaign narrow the list according to parameters.
        /// </summary>
        public static Ldx_DbDataTable SelecionaDerivacoes(string codProduto, MD_PedidoMD1 pedido)
        {
            // With price-table type "3" and item selection, "[D] " marks a derivation priced in
            // any table whose IDPROM is "1". In other setups, "[C] " marks a TMVOPROM promotion
            // for this client and "[D] " one registered for client "0". The CASE tests them in
            // that order, so a client promotion wins, giving for example "[X][C] " followed by
            // DSDRV.
            string strSql = " SELECT PRO.CDDRV AS CDDRV, "
            + "        ((CASE WHEN ITE.CDPROD IS NULL THEN '[  ]' "
            + "              ELSE '[X]'"
            + "          END) || "
            + "         (CASE " + ((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                                   ? "               WHEN (SELECT COUNT(LIVRO.CDTAB) FROM TMVOLIVRO LIVRO WHERE LIVRO.CDTAB IN (SELECT TABPRECO.CDTAB FROM TMVOTABPRECO TABPRECO WHERE TABPRECO.IDPROM = '1' ) AND LIVRO.CDPROD = PRO.CDPROD AND LIVRO.CDDRV = PRO.CDDRV ) > 0 THEN '[D] ' " 
                                   : "               WHEN ((SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '" + pedido.Cliente.Codigo + "' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0) THEN '[C] ' " +
                                     "               WHEN ((SELECT COUNT(PRM.CDPROD) FROM TMVOPROM PRM WHERE PRM.CDCL = '0' AND PRM.CDPROD = PRO.CDPROD AND PRM.CDDRV = PRO.CDDRV) > 0) THEN '[D] ' ") +
            "               ELSE '[  ] ' "
            + "          END) || "
            + "          PRO.DSDRV) AS DSDRV, "
            + "          (CASE WHEN EXC.CDPROD IS NULL THEN '0' ELSE '1' END) AS IDFEXC "
            + "  FROM TMVOPROD PRO ";

            // && binds before ||, so the price-book join is skipped only when the table type is
            // "3" or "6" and selection is ITEM. Type "3" with ITEM gives false || false, so no
            // join; type "1" gives true and joins. The join keeps only derivations priced above
            // zero in the order's price column, and type "5" accepts any table linked to the
            // client in TMVOTABEMP.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "3" && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "6" || MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos != EN_IdfSelecaoTabelaPreco.ITEM)
            {
                strSql += " INNER JOIN TMVOLIVRO LIV "
                        + "    ON (LIV.CDPROD = PRO.CDPROD AND "
                        + "        LIV.CDDRV  = PRO.CDDRV AND "
                        + "        LIV.CDPROD = '" + codProduto + "' AND"
                        + ((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5") ?
                            " LIV.CDTAB IN (SELECT CDTAB FROM TMVOTABEMP WHERE CDCL = '" + pedido.Cliente.Codigo + "') AND " :
                            " LIV.CDTAB = '" + pedido.CodTabelaPreco + "' AND ") + pedido.DesColunaPrecos + " > 0) ";
            }


            // With branches enabled, a derivation must be registered for the order's branch,
            // either for the order's team or for team "0"; otherwise the inner join drops it.
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                strSql += " INNER JOIN TMVOFILIPROD FIL "
                        + "    ON (FIL.CDPROD  = PRO.CDPROD AND "
                        + "        FIL.CDDRV   = PRO.CDDRV AND "
                        + "        FIL.CDPROD = '" + codProduto + "' AND "
                        + "        FIL.CDFILI  = '" + pedido.Filial.Codigo + "' AND "
                        + "        (FIL.CDEQP  = '" + pedido.Equipe.Codigo + "' OR FIL.CDEQP = '0'))";
            }

            // Both left joins keep every derivation: EXC feeds IDFEXC for team exclusions, and ITE
            // feeds the "[X]" marker for items already on this order. The vendor join that may
            // follow is an inner join, so under that setup derivations not assigned to the team
            // disappear.
            strSql += "      LEFT JOIN TMVOEXCPROD EXC "
                    + "         ON (EXC.CDPROD = PRO.CDPROD AND "
                    + "             EXC.CDDRV  = PRO.CDDRV AND "
                    + "             EXC.CDPROD = '" + codProduto + "' AND "
                    + "             EXC.CDEQP = '" + pedido.Equipe.Codigo + "')"
                    + "       LEFT JOIN TMVSITE ITE "
                    + "         ON (ITE.CDPROD = PRO.CDPROD AND "
                    + "             ITE.CDDRV  = PRO.CDDRV AND "
                    + "             ITE.CDPROD = '" + codProduto + "' AND "
                    + "             ITE.CDPED = '" + pedido.Codigo + "') "
                    + ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ?
                    " INNER JOIN TMVOPRODVEND PVN " +
                    "    ON (PVN.CDPROD = PRO.CDPROD AND " +
                    "        PVN.CDDRV  = PRO.CDDRV AND " +
                    "        PVN.CDPROD = '" + codProduto + "' AND " +
                    "        PVN.CDEQP  = '" + pedido.Equipe.Codigo + "') " : "");

            // Filters on the IDFEXC result column, which drops derivations excluded for the
            // order's team, and drops inactive ones whose IDINTV is "1".
            strSql += " WHERE PRO.CDPROD = '" + codProduto + "' " +
                    "   AND PRO.IDINTV <> '1' " +
                    "   AND IDFEXC = '0' ";

            // Payment-condition types "N" and "G" combined with IdfBloqProdConsumoInterno remove
            // products whose DSTPMR is 'CI'.
            if (pedido.CondicaoPagamento.IdfTipo == "N" || pedido.CondicaoPagamento.IdfTipo == "G")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfBloqProdConsumoInterno)
                {
                    strSql += " AND PRO.DSTPMR <> 'CI' ";
                }
            }

            // When IdfFiltraProdutoPasta is set and the user's team has IdfSupervisor, the
            // derivation must belong to a folder linked to the order's team.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                strSql += " AND EXISTS (" +
                          "     SELECT 1 " +
                          "       FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA " +
                          "      WHERE PRODPASTA.CDPST  = EQPPASTA.CDPST AND " +
                          "            PRODPASTA.CDPROD = PRO.CDPROD AND " +
                          "            PRODPASTA.CDDRV  = PRO.CDDRV AND " +
                          "            PRODPASTA.CDPROD = '" + codProduto + "' AND " +
                          "            EQPPASTA.CDEQP   = '" + pedido.Equipe.Codigo + "') ";
            }

            // Client-specific product exclusions and supplier exclusions for the order's client
            // are applied on every call, whatever the parameters.
            strSql += "  AND NOT EXISTS (" +
                      "     SELECT 1 " +
                      "       FROM TMVOEXCCLIPROD EXCCLIPROD " +
                      "      WHERE EXCCLIPROD.CDPROD = PRO.CDPROD AND " +
                      "            EXCCLIPROD.CDDRV  = PRO.CDDRV AND " +
                      "            EXCCLIPROD.CDPROD = '" + codProduto + "' AND " +
                      "            EXCCLIPROD.CDCL   = '" + pedido.Cliente.Codigo + "') ";

            strSql += "  AND NOT EXISTS (" +
                      "     SELECT 1 " +
                      "       FROM TMVOEXCCLIFORN EXCCLIFORN " +
                      "      WHERE PRO.CDFORN = EXCCLIFORN.CDFORN AND " +
                      "            EXCCLIFORN.CDCL  = '" + pedido.Cliente.Codigo + "') ";

            // On a policy order, a policy element for this product pins the list to that element's
            // DerivacaoProd. When the element is empty, no derivation filter is added.
            if (pedido.IsPoliticaComercial)
            {
                MD_PoliticaComercialElemento PCE = new MD_PoliticaComercialElemento(pedido.PoliticaComercial, EN_IdfElementoPoliticaComercial.PRODUTO, codProduto);

                if (!PCE.IsEmpty)
                {
                    strSql += " AND PRO.CDDRV = '" + PCE.DerivacaoProd + "' ";
                }
            }

            if (pedido.IsCampanhaDesconto)
            {
                string codCampanha = pedido.CampanhaDesconto.Codigo;
                List<MD_CampanhaDescontoElemento> listaElem = pedido.CampanhaDesconto.SelecionaElementosCampanha(codProduto);

                if (listaElem.Count > 0)
                {
                    // Campaign elements with derivation "0" add no restriction. The others are
                    // collected as ", 'x' " pieces, and Substring(1) drops the leading comma, so
                    // "01", "0" and "03" give IN ( '01' , '03' ). If every element has "0", all
                    // derivations remain.
                    string listaDerivCampanha = "";

                    foreach (MD_CampanhaDescontoElemento elemCampanha in listaElem)
                    {
                        if (elemCampanha.Derivacao != "0")
                        {
                            listaDerivCampanha += ", " +
                                                  "'" + elemCampanha.Derivacao + "' ";
                        }
                    }

                    if (listaDerivCampanha != "")
                    {
                        listaDerivCampanha = listaDerivCampanha.Substring(1);
                        strSql += " AND PRO.CDDRV IN (" + listaDerivCampanha + ")";
                    }
                }

                // Excludes derivations that already appear among this order's items for this
                // product with a campaign code different from the order's current campaign.
                strSql += " AND PRO.CDDRV NOT IN (SELECT CDDRV " +
                          "                       FROM TMVSITE " +
                          "                       WHERE CDPED = '" + pedido.Codigo + "' AND " +
                          "                             CDPROD = '" + codProduto + "'   AND " +
                          "                             CDCAMP <> '" + codCampanha + "'   AND " +
                          "                             (CDCAMP <> NULL OR CDCAMP <> '')" +
                          "                       )";
            }
            // The result is ordered by derivation code.
            strSql += " ORDER BY PRO.CDDRV ";
            return Conexao.Connection.SelectTable(strSql, "TMVOPROD"); 
        }

        /// <summary>
        /// Lists every derivation of the product, with no availability filters. The label starts
        /// with "[X] " when TMVSLVCL has a row for that derivation and this client, and "[  ] "
        /// otherwise.
        /// </summary>
        public static Ldx_DbDataTable SelecionaDerivacoes(string codProduto, string codCliente)
        {
            string strSql = " SELECT PRO.CDDRV AS CDDRV, "
                          + "        (CASE WHEN ITE.CDPR IS NULL THEN '[  ] ' ELSE '[X] ' END) || PRO.DSDRV AS DSDRV "
                          + " FROM TMVOPROD PRO "
                          + "      LEFT JOIN TMVSLVCL ITE "
                          + "        ON (ITE.CDPR  = PRO.CDPROD AND "
                          + "            ITE.CDDRV = PRO.CDDRV  AND "
                          + "            ITE.CDCL  = '" + codCliente + "') "
                          + " WHERE PRO.CDPROD = '" + codProduto + "' "
                          + " ORDER BY PRO.CDDRV ";

            return Conexao.Connection.SelectTable(strSql, "TMVOPROD");
        }

        /// <summary>
        /// Image descriptions for this product and derivation, in NUSEQ order.
        /// </summary>
        public Ldx_DbDataTable SelecionaImagens()
        {
            string strSql = " SELECT DSIMG, NUSEQ "
                          + " FROM TMVOASSPRDIMG "
                          + " WHERE CDPROD = '" + Codigo + "' "
                          + "   AND CDDRV  = '" + CodDerivacao + "' "
                          + " ORDER BY NUSEQ ";

            return Conexao.Connection.SelectTable(strSql, "TMVOASSPRDIMG");
        }

        /// <summary>
        /// Lists companies that own at least one product, plus a constant '9999' row with ORDEM
        /// '0'. Because the sort is by ORDEM first, that row comes first, followed by the companies
        /// in name order.
        /// </summary>
        public static Ldx_DbDataTable SelecionaEmpresas()
        {
            string strSql = " SELECT DISTINCT EMPRESA.CDEMPR AS CDEMPR, "
                          + "                 EMPRESA.DSEMPR AS DSEMPR, "
                          + "                 '1' AS ORDEM "
                          + " FROM " 
                          + " TMVOPROD PRO INNER JOIN TMVOEMP EMPRESA "
                          + "    ON (EMPRESA.CDEMPR = PRO.CDEMPR)"
                          + " UNION " 
                          + " SELECT '9999' AS CDEMPR, "
                          + "        '<Todas as Empresas>' AS DSEMPR, "
                          + "        '0' AS ORDEM "
                          + " ORDER BY ORDEM, DSEMPR ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Same list, but counting only products not excluded for team cdeqp. A company whose
        /// products are all excluded for that team drops out, while the '9999' row always stays.
        /// </summary>
        public static Ldx_DbDataTable SelecionaEmpresasDisponiveis(string cdeqp)
        {
            string strSql = " SELECT DISTINCT EMPRESA.CDEMPR AS CDEMPR, "
                          + "                 EMPRESA.DSEMPR AS DSEMPR, "
                          + "                 '1' AS ORDEM "
                          + " FROM " 
                          + " TMVOPROD PRO INNER JOIN TMVOEMP EMPRESA "
                          + "    ON (EMPRESA.CDEMPR = PRO.CDEMPR)"
                          + " WHERE " 
                          + " NOT EXISTS ( SELECT 1 " 
                          + "                FROM TMVOEXCPROD EXCPROD "
                          + "               WHERE EXCPROD.CDPROD = PRO.CDPROD "
                          + "                     AND EXCPROD.CDDRV = PRO.CDDRV "
                          + "                     AND EXCPROD.CDEQP = '" + cdeqp + "'"
                          + "              ) "
                          + " UNION " 
                          + " SELECT '9999' AS CDEMPR, "
                          + "        '<Todas as Empresas>' AS DSEMPR, "
                          + "        '0' AS ORDEM "
                          + " ORDER BY ORDEM, DSEMPR ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Branch stock for this product and derivation. The team filter is added only under the
        /// vendor-group setting with a supervisor team; otherwise rows of any team in that branch
        /// can match and the first one read is returned. No row gives 0.
        /// </summary>
        public decimal QtdEstoqueFilial(string codFilial, string codEquipe)
        {
            decimal operacao = 0;
            string strSql = " SELECT QTEST "
                          + " FROM TMVOFILIPROD "
                          + " WHERE CDPROD = '" + Codigo + "' "
                          + "   AND CDDRV  = '" + CodDerivacao + "' "
                          + ((MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ?
                          "   AND CDEQP  = '" + codEquipe + "' " : "")
                          + "   AND CDFILI = '" + codFilial + "' ";

            Ldx_DbDataReader DR = Conexao.Connection.SelectReader(strSql);

            if (!DR.IsEmpty)
            {
                operacao = DR.FieldByName("QTEST").AsDecimal;
            }
            DR.Close();
            DR.Dispose();

            return operacao;
        }

        /// <summary>
        /// Lists the visible branches, with this product's stock in each as text, ordered by branch
        /// name.
        /// </summary>
        public Ldx_DbDataTable SelecionaEstoqueFiliais(string codEquipe, string codCliente)
        {
            string strSql = " SELECT FIL.DSFILI AS DSFILI, "
                          + "        (CASE WHEN EST.QTEST IS NULL THEN 'N/A' ELSE CAST(EST.QTEST AS VARCHAR) END) AS QTEST "
                          + " FROM TMVOFILIAL FIL ";

            // With IdfExibeFiliaisCliente "0" the branches are those linked to the team; any other
            // value uses the branches linked to both the team and this client.
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeFiliaisCliente == "0")
            {
                strSql += " INNER JOIN TMVOFILIEQP EQP "
                        + "    ON (EQP.CDFILI = FIL.CDFILI AND "
                        + "        EQP.CDEQP  = '" + codEquipe + "') ";
            }
            else
            {
                strSql += " INNER JOIN TMVOFILICLIEQP CLI "
                        + "    ON (CLI.CDFILI = FIL.CDFILI AND "
                        + "        CLI.CDEQP  = '" + codEquipe + "' AND "
                        + "        CLI.CDCL   = '" + codCliente + "') ";
            }

            // The stock join is a left join, so a branch with no stock row still appears, with
            // 'N/A'. QTEST is cast to VARCHAR so numbers and 'N/A' share one text column. A branch
            // with both a team row and a team "0" row yields two lines.
            strSql += " LEFT JOIN TMVOFILIPROD EST "
                    + "    ON (EST.CDFILI  = FIL.CDFILI AND "
                    + "       EST.CDPROD  = '" + Codigo + "' AND " 
                    + "       EST.CDDRV   = '" + CodDerivacao + "' AND "
                    + "       (EST.CDEQP  = '" + codEquipe + "' OR EST.CDEQP = '0')" 
                    + "      ) ";
            
            strSql += " ORDER BY DSFILI ";

            return Conexao.Connection.SelectTable(strSql, "TMVOFILIAL");
        }

        /// <summary>
        /// Alternative units from TMVOUNDALT, each with a conversion type and factor, sorted by
        /// unit name.
        /// </summary>
        public Ldx_DbDataTable SelecionaUnidadesAlternativas()
        {
            string strSql = " SELECT DSUNID, "
                          + "        IDTPCV, "
                          + "        VLFTCV "
                          + "  FROM TMVOUNDALT"
                          + " WHERE CDPROD = '" + Codigo + "' "
                          + "   AND CDDRV  = '" + CodDerivacao + "' ";

            // When IsEmpty is false, the base unit is added as a row with IDTPCV "0" and factor 1,
            // named through SubstituiVazio with "UN" as the second argument. UNION also merges an
            // alternative row identical to it.
            if (!this.IsEmpty)
            {
                strSql += " UNION "
                        + " SELECT '" + MD_GlobalVars.SubstituiVazio(this.DesUnidade,"UN") + "' AS DSUNID, "
                        + "        '0' AS IDTPCV, "
                        + "        1   AS VLFTCV ";
            }

            strSql += " ORDER BY DSUNID ";

            return Conexao.Connection.SelectTable(strSql, "TMVOUNDALT"); 
        }

        /// <summary>
        /// Distinct non-empty packaging descriptions from all products, plus a 'Selecione' row with
        /// ORDEM '0'. Because ORDER BY uses ORDEM before DSEMB, that row is placed first.
        /// </summary>
        public static Ldx_DbDataTable SelecionaEmbalagens()
        {
            string strSql = "SELECT DISTINCT PRO.DSEMB AS DSEMB, '1' AS ORDEM ";
            strSql += " FROM TMVOPROD PRO ";
            strSql += " WHERE PRO.DSEMB <> '' ";
            strSql += " UNION ";
            strSql += " SELECT 'Selecione' AS DSEMB, '0' AS ORDEM ";
            strSql += " ORDER BY ORDEM, DSEMB ";
            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Makers that have at least one product not excluded for team codEqp, as code, name and
        /// "code - name" label, sorted by name.
        /// </summary>
        public static Ldx_DbDataTable SelecionaFabricantesDisponiveis(string codEqp, string codFab, string desFab)
        {
            string strSql = " SELECT DISTINCT FBRC.CDFAB AS CDFAB, "
                          + "                 FBRC.DSFAB AS DSFAB, "
                          + "                 FBRC.CDFAB || ' - ' || FBRC.DSFAB AS CDDSFAB "
                          + "   FROM "
                          + "          TMVOPROD           PROD INNER JOIN "
                          + "          TMVOPRODFABRICANTE FBPR ON (FBPR.CDPROD = PROD.CDPROD AND FBPR.CDDRV = PROD.CDDRV) INNER JOIN "
                          + "          TMVOFABRICANTE     FBRC ON (FBPR.CDFAB  = FBRC.CDFAB) "
                          + "          WHERE "
                          + "  NOT EXISTS (SELECT 1 "
                          + "                FROM TMVOEXCPROD EXCPROD "
                          + "              WHERE EXCPROD.CDPROD = PROD.CDPROD "
                          + "                AND EXCPROD.CDDRV  = PROD.CDDRV "
                          + "                AND EXCPROD.CDEQP  = '" + codEqp + "') ";
            // A maker code, when given, takes priority over the description. With no code, the
            // description is matched as a substring, so an empty desFab gives LIKE '%%' and lists
            // every available maker. Both values pass through TrataAspasSimples first.
            if (!string.IsNullOrEmpty(codFab))
            {
                strSql += " AND FBRC.CDFAB = '" + MD_GlobalVars.TrataAspasSimples(codFab) + "'";
            }
            else
            {
                strSql += " AND FBRC.DSFAB LIKE '%" + MD_GlobalVars.TrataAspasSimples(desFab) + "%'";
            }

            strSql += " ORDER BY DSFAB ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Makers linked to this product and derivation, sorted by maker name.
        /// </summary>
        public Ldx_DbDataTable SelecionaFabricantesProdutos()
        {
            string strSql =
            "   SELECT FAB.CDFAB AS CDFAB,           FAB.DSFAB AS DSFAB " +
              "   FROM TMVOFABRICANTE    FAB INNER JOIN       " +
              "        TMVOPRODFABRICANTE PRO ON(FAB.CDFAB = PRO.CDFAB)  " +
              "   WHERE PRO.CDPROD = '" + Codigo + "' " +
              "     AND PRO.CDDRV  = '" + CodDerivacao + "'" +
              "ORDER BY FAB.DSFAB";

            return Conexao.Connection.SelectTable(strSql,"TMVOFABRICANTE");
        }

        /// <summary>
        /// Runs the same maker query as SelecionaFabricantesProdutos and returns a single
        /// description.
        /// </summary>
        public String SelecionaDescricaoFabricante()
        {
            string strSql =
            "   SELECT FAB.CDFAB AS CDFAB,           FAB.DSFAB AS DSFAB " +
              "   FROM TMVOFABRICANTE    FAB INNER JOIN       " +
              "        TMVOPRODFABRICANTE PRO ON(FAB.CDFAB = PRO.CDFAB)  " +
              "   WHERE PRO.CDPROD = '" + Codigo + "' " +
              "     AND PRO.CDDRV  = '" + CodDerivacao + "'" +
              "ORDER BY FAB.DSFAB";
            Ldx_DbDataTable DT = Conexao.Connection.SelectTable(strSql);
            // No linked maker gives "-". Otherwise DSFAB is read from the table as loaded, whose
            // rows are sorted by maker name.
            if (DT.IsEmpty)
            {
                return "-";
            }
            
            return DT.FieldByName("DSFAB").AsString; 
        }

        /// <summary>
        /// All applications, optionally with a '-2' row whose description is only spaces and a '-1'
        /// generic row, each added through UNION. ORDER BY DSAPLI covers the whole result, and the
        /// all-space description sorts before names starting with a letter or digit.
        /// </summary>
        public static Ldx_DbDataTable SelecionaAplicacoes(bool opcaoBranco, bool opcaoGenerica)
        {
            string strSql = " SELECT  CDAPLI, "
                          + "         DSAPLI, "
                          + "         CDAPLI || ' - ' || DSAPLI AS CDDSAPLI "
                          + "  FROM  TMVOAPLICACAO " 
                          + (opcaoBranco ? " UNION "
                          + " SELECT '-2' AS CDAPLI, " 
                          + "        '                ' AS DSAPLI , "
                          + "        ' ' AS CDDSAPLI "
                          + "   FROM TMVSPARAMGL " : " ")
                          + (opcaoGenerica ? " UNION "
                          + " SELECT '-1' AS CDAPLI, "
                          + "        '<Todas as Aplicações>' AS DSAPLI , "
                          + "        ' ' AS CDDSAPLI "
                          + "   FROM TMVSPARAMGL " : " ")
                          + " ORDER BY  DSAPLI ";


            return Conexao.Connection.SelectTable(strSql);

        }

        /// <summary>
        /// Applications linked to this product and derivation, sorted by description.
        /// </summary>
        public Ldx_DbDataTable SelecionaAplicacoesProduto()
        {
            string strSql = " SELECT  APLICACAO.CDAPLI AS CDAPLI, " 
                          + "         APLICACAO.DSAPLI AS DSAPLI "
                          + "  FROM  TMVOAPLICACAO APLICACAO INNER JOIN TMVOPRODAPLIC PRODAPLIC "
                          + "        ON (APLICACAO.CDAPLI = PRODAPLIC.CDAPLI ) "
                          + "  WHERE PRODAPLIC.CDPROD = '" + Codigo + "' "
                          + "        AND PRODAPLIC.CDDRV = '" + CodDerivacao + "' "
                          + "  ORDER BY  DSAPLI "; 
            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Price and stock lookup for a client, returning code, description, "derivation code plus
        /// description", price and stock-with-unit text for the products matched by the search type
        /// and text, sorted by description.
        /// </summary>
        public static Ldx_DbDataTable SelecionaItensConsultaPrecoEstoque(MD_Cliente cliente, EN_TipoSelecaoProduto idfBusca, String txtBusca)
        {
            string strSql = "";

            // With IdfRetiraZerosEsquerda the code is cast to INTEGER both for display and for the
            // code search, so '000123' is shown as 123 and the search compares that cast value
            // with the typed text.
            if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
            {
                strSql += "SELECT (CAST(PROD.CDPROD AS INTEGER)) AS CDPROD, ";
            }
            else
            {
                strSql += "SELECT PROD.CDPROD AS CDPROD, ";
            }
            
            // The price comes from the column chosen by the client's payment condition through
            // MD_PedidoItemMD1.BuscaDesColunaPrecos. An empty condition or a column code of 0 uses
            // VLPR1, and IFNULL turns a missing price-book row from the left join into 0.0.
            strSql += "      PROD.DSITEM AS DSITEM, " +
                      "      PROD.CDDRV || ' ' || PROD.DSDRV AS CDDRV, " +
                      (cliente.CondicaoPagamento.IsEmpty || cliente.CondicaoPagamento.CodColunaPreco == 0 ? "      IFNULL(VLPR1, 0.0) AS PRECO, " : "      IFNULL(" + MD_PedidoItemMD1.BuscaDesColunaPrecos(cliente.CondicaoPagamento.CodColunaPreco) + ", 0.0) AS PRECO, ");
            
            // Branch stock: the branch is the team's default branch, or the profile's default
            // branch when the team's code is '' (NULLIF makes it NULL, then IFNULL picks the
            // profile's). Rows for team "0" or the user's team qualify, LIMIT 1 keeps one, and
            // IFNULL gives 0. The unit is appended, so 12 and CX give "12 CX".
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                strSql += "     IFNULL((SELECT QTEST "
                          + "               FROM TMVOFILIPROD FILP "
                          + "               WHERE PROD.CDPROD = FILP.CDPROD "
                          + "                 AND PROD.CDDRV = FILP.CDDRV "
                          + "                 AND FILP.CDFILI = IFNULL(NULLIF('" + MDN_GlobalVars.Usuario.Equipe.FilialPadrao.Codigo + "',''),'" + MDN_GlobalVars.ParametrosPerfil.FilialPadrao.Codigo + "') "
                          + "                 AND (CDEQP = '0' OR CDEQP = '" + MDN_GlobalVars.Usuario.Equipe.Codigo + "') "
                          + "                 LIMIT 1),0) || ' ' || PROD.DSUNID AS QTESTM";   
            }
            else
            {
                strSql += "      PROD.QTESTM || ' ' || PROD.DSUNID AS QTESTM ";
            }

            strSql += " FROM TMVOPROD PROD " +
                      "       LEFT JOIN TMVOLIVRO LIVRO " +
                      "         ON (PROD.CDPROD = LIVRO.CDPROD AND " +
                      "             PROD.CDDRV  = LIVRO.CDDRV AND " +
                      "              LIVRO.CDTAB = '" + cliente.CodTabelaPreco + "' ) ";

            // Only CODIGO, DESCRICAO_INICIAL and DESCRICAO add a WHERE. DESCRICAO is tested apart
            // from the first two, but the cases stay exclusive because idfBusca holds one value.
            // Any other value lists every product.
            if (idfBusca == EN_TipoSelecaoProduto.CODIGO)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                {
                    strSql += " WHERE (CAST(PROD.CDPROD AS INTEGER)) = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
                }
                else
                {
                    strSql += " WHERE PROD.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "' ";
                }
            }
            else
            if (idfBusca == EN_TipoSelecaoProduto.DESCRICAO_INICIAL)
            {
                // DESCRICAO_INICIAL matches descriptions that start with the text, while DESCRICAO
                // below matches the text anywhere in the description.
                strSql += " WHERE PROD.DSITEM LIKE '" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%'";
            }
            if (idfBusca == EN_TipoSelecaoProduto.DESCRICAO)
            {
                strSql += " WHERE PROD.DSITEM LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtBusca) + "%'";
            }

            strSql += " ORDER BY PROD.DSITEM ";
            return Conexao.Connection.SelectTable(strSql, "TMVOPROD");
        }
        /// <summary>
        /// Same lookup without a client: the price is always taken from VLPR1, and the price-book
        /// join uses codPriceTable directly.
        /// </summary>
        public static Ldx_DbDataTable SelecionaItensConsultaPrecoEstoque(EN_TipoSelecaoProduto idfSearch, String txtSearch, String codPriceTable)
        {
            string strSql = "";

            if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
            {
                strSql += "SELECT (CAST(PROD.CDPROD AS INTEGER)) AS CDPROD, ";
            }
            else
            {
                strSql += "SELECT PROD.CDPROD AS CDPROD, ";
            }

            strSql += "      PROD.DSITEM AS DSITEM, " +
                      "      PROD.CDDRV || ' ' || PROD.DSDRV AS CDDRV, " +
                      "      IFNULL(VLPR1, 0.0) AS PRECO, ";
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                strSql += "     IFNULL((SELECT QTEST "
                          + "               FROM TMVOFILIPROD FILP "
                          + "               WHERE PROD.CDPROD = FILP.CDPROD "
                          + "                 AND PROD.CDDRV = FILP.CDDRV "
                          + "                 AND FILP.CDFILI = IFNULL(NULLIF('" + MDN_GlobalVars.Usuario.Equipe.FilialPadrao.Codigo + "',''),'" + MDN_GlobalVars.ParametrosPerfil.FilialPadrao.Codigo + "') "
                          + "                 AND (CDEQP = '0' OR CDEQP = '" + MDN_GlobalVars.Usuario.Equipe.Codigo + "') "
                          + "                 LIMIT 1),0) || ' ' || PROD.DSUNID AS QTESTM";
            }
            else
            {
                strSql += "      PROD.QTESTM || ' ' || PROD.DSUNID AS QTESTM ";
            }

            strSql += " FROM TMVOPROD PROD " +
                      "        LEFT JOIN TMVOLIVRO LIVRO " +
                      "         ON (PROD.CDPROD = LIVRO.CDPROD AND " +
                      "             PROD.CDDRV  = LIVRO.CDDRV AND " +
                      "              LIVRO.CDTAB = '" + codPriceTable + "' ) ";

            // Same search-type handling as the client overload: one WHERE at most, and no filter
            // for other search types.
            if (idfSearch == EN_TipoSelecaoProduto.CODIGO)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                {
                    strSql += " WHERE (CAST(PROD.CDPROD AS INTEGER)) = '" + MD_GlobalVars.TrataAspasSimples(txtSearch) + "' ";
                }
                else
                {
                    strSql += " WHERE PROD.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(txtSearch) + "' ";
                }
            }
            else
            if (idfSearch == EN_TipoSelecaoProduto.DESCRICAO_INICIAL)
            {
                strSql += " WHERE PROD.DSITEM LIKE '" + MD_GlobalVars.TrataAspasSimples(txtSearch) + "%'";
            }
            if (idfSearch == EN_TipoSelecaoProduto.DESCRICAO)
            {
                strSql += " WHERE PROD.DSITEM LIKE '%" + MD_GlobalVars.TrataAspasSimples(txtSearch) + "%'";
            }

            strSql += " ORDER BY PROD.DSITEM ";
            return Conexao.Connection.SelectTable(strSql, "TMVOPROD");
        }
        
        /// <summary>
        /// Builds a union of similar-product rows for a search text and wraps it with label
        /// columns. Each arm yields code, name, "code - name", IDSIPR, a CDFAB value taken from
        /// PROD.DSEEMB (or '-') and the maker name DSMARC (or '-'). Arms that return a TMVOPROD
        /// product require IDINTV '0', and arms that return TMVOSIMILAR entries carry '-' in both
        /// maker columns.
        /// </summary>
        public static Ldx_DbDataTable SelecionaSimilares(string simi, bool buscaCodigoExato)
        {
            string strSql = "";
            // Exact search returns three kinds of row. First, the product itself, when it is
            // active and has at least one TMVOPRODSIMI link. Second, the active products linked to
            // it with IDSIPR '1'. Third, unless IdfOcultasSimilaresNaoNegociaveis is set, the
            // TMVOSIMILAR entries linked to it with IDSIPR '0'.
            if (buscaCodigoExato)
            {
                strSql = " SELECT PROD.CDPROD AS CDSIMI, " +
                         "        PROD.DSITEM AS DSSIMI, " +
                         "        PROD.CDPROD || ' - ' || PROD.DSITEM AS CDDSSIMI, " +
                         "        '1' AS IDSIPR, " +
                         "        COALESCE(PROD.DSEEMB, '-') AS CDFAB, " +
                         "        COALESCE(FABR.DSFAB, '-') AS DSMARC " +
                         " FROM TMVOPRODSIMI PRODSIMI " +
                         "       INNER JOIN " +
                         "      TMVOPROD PROD " +
                         "       ON (PRODSIMI.CDPROD = PROD.CDPROD AND PROD.IDINTV = '0') " +
                         "       LEFT JOIN " +
                         "      TMVOPRODFABRICANTE PFABR " +
                         "       ON (PROD.CDPROD = PFABR.CDPROD AND PROD.CDDRV = PFABR.CDDRV) " +
                         "      LEFT JOIN " +
                         "      TMVOFABRICANTE FABR " +
                         "       ON (PFABR.CDFAB = FABR.CDFAB) " +
                         " WHERE PROD.CDPROD  = '" + MD_GlobalVars.TrataAspasSimples(simi) + "' " +                         
                         " UNION " +
                         " SELECT PROD.CDPROD AS CDSIMI, " +
                         "        PROD.DSITEM AS DSSIMI, " +
                         "        PROD.CDPROD || ' - ' || PROD.DSITEM AS CDDSSIMI, " +
                         "        '1' AS IDSIPR, " +
                         "        COALESCE(PROD.DSEEMB, '-') AS CDFAB, " +
                         "        COALESCE(FABR.DSFAB, '-') AS DSMARC " +
                         " FROM TMVOPRODSIMI PRODSIMI " +
                         "       INNER JOIN " +
                         "      TMVOPROD PROD " +
                         "       ON (PRODSIMI.CDSIMI = PROD.CDPROD AND PRODSIMI.IDSIPR = '1' AND PROD.IDINTV = '0') " +
                         "       LEFT JOIN " +
                         "      TMVOPRODFABRICANTE PFABR " +
                         "       ON (PROD.CDPROD = PFABR.CDPROD AND PROD.CDDRV = PFABR.CDDRV) " +
                         "      LEFT JOIN " +
                         "      TMVOFABRICANTE FABR " +
                         "       ON (PFABR.CDFAB = FABR.CDFAB) " +
                         " WHERE PRODSIMI.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(simi) + "' " +
                         (MDN_GlobalVars.ParametrosPerfil.IdfOcultasSimilaresNaoNegociaveis ? "" :
                         " UNION " +
                         " SELECT SIMI.CDSIMI AS CDSIMI, " +
                         "        SIMI.DSSIMI AS DSSIMI, " +
                         "        SIMI.CDSIMI || ' - ' || SIMI.DSSIMI AS CDDSSIMI, " +
                         "        PRODSIMI.IDSIPR AS IDSIPR, " +
                         "        '-' AS CDFAB, " +
                         "        '-' AS DSMARC " +
                         " FROM TMVOPRODSIMI PRODSIMI " +
                         "       INNER JOIN " +
                         "      TMVOPROD PROD " +
                         "       ON (PRODSIMI.CDPROD = PROD.CDPROD) " +
                         "       INNER JOIN " +
                         "      TMVOSIMILAR SIMI " +
                         "       ON (PRODSIMI.CDSIMI = SIMI.CDSIMI AND PRODSIMI.IDSIPR = '0') " +
                         " WHERE PROD.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(simi) + "' ");
            }
            else
            {
                // Loose search matches simi as an exact code or as a substring of a description.
                // It returns matching products and the products linked to them with IDSIPR '1',
                // and also active products linked to a matching TMVOSIMILAR entry. Unless the same
                // profile flag hides them, it adds TMVOSIMILAR entries linked to matching products
                // and matching TMVOSIMILAR entries with IDSIPR '0' links.
                strSql = " SELECT PROD.CDPROD AS CDSIMI, " +
                         "        PROD.DSITEM AS DSSIMI, " +
                         "        PROD.CDPROD || ' - ' || PROD.DSITEM AS CDDSSIMI, " +
                         "        '1' AS IDSIPR, " +
                         "        COALESCE(PROD.DSEEMB, '-') AS CDFAB, " +
                         "        COALESCE(FABR.DSFAB, '-') AS DSMARC " +
                         " FROM TMVOPRODSIMI PRODSIMI " +
                         "       INNER JOIN " +
                         "      TMVOPROD PROD " +
                         "       ON (PRODSIMI.CDPROD = PROD.CDPROD AND PROD.IDINTV = '0') " +
                         "       LEFT JOIN " +
                         "      TMVOPRODFABRICANTE PFABR " +
                         "       ON (PROD.CDPROD = PFABR.CDPROD AND PROD.CDDRV = PFABR.CDDRV) " +
                         "      LEFT JOIN " +
                         "      TMVOFABRICANTE FABR " +
                         "       ON (PFABR.CDFAB = FABR.CDFAB) " +
                         " WHERE PROD.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(simi) + "' OR PROD.DSITEM LIKE '%" + MD_GlobalVars.TrataAspasSimples(simi) + "%' " +                         
                         " UNION " +
                         " SELECT PROD.CDPROD AS CDSIMI, " +
                         "        PROD.DSITEM AS DSSIMI, " +
                         "        PROD.CDPROD || ' - ' || PROD.DSITEM AS CDDSSIMI, " +
                         "        '1' AS IDSIPR, " +
                         "        COALESCE(PROD.DSEEMB, '-') AS CDFAB, " +
                         "        COALESCE(FABR.DSFAB, '-') AS DSMARC " +
                         " FROM TMVOPRODSIMI PRODSIMI " +
                         "       INNER JOIN " +
                         "      TMVOPROD PROD2 " +
                         "       ON (PRODSIMI.CDPROD = PROD2.CDPROD) " +
                         "       INNER JOIN " +
                         "      TMVOPROD PROD " +
                         "       ON (PRODSIMI.CDSIMI = PROD.CDPROD AND PRODSIMI.IDSIPR = '1' AND PROD.IDINTV = '0') " +
                         "       LEFT JOIN " +
                         "      TMVOPRODFABRICANTE PFABR " +
                         "       ON (PROD.CDPROD = PFABR.CDPROD AND PROD.CDDRV = PFABR.CDDRV) " +
                         "      LEFT JOIN " +
                         "      TMVOFABRICANTE FABR " +
                         "       ON (PFABR.CDFAB = FABR.CDFAB) " +
                         " WHERE PROD2.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(simi) + "' OR PROD2.DSITEM LIKE '%" + MD_GlobalVars.TrataAspasSimples(simi) + "%' " +
                         (MDN_GlobalVars.ParametrosPerfil.IdfOcultasSimilaresNaoNegociaveis ? "" :
                         " UNION " +
                         " SELECT SIMI.CDSIMI AS CDSIMI, " +
                         "        SIMI.DSSIMI AS DSSIMI, " +
                         "        SIMI.CDSIMI || ' - ' || SIMI.DSSIMI AS CDDSSIMI, " +
                         "        PRODSIMI.IDSIPR AS IDSIPR, " +
                         "        '-' AS CDFAB, " +
                         "        '-' AS DSMARC " +
                         " FROM TMVOPRODSIMI PRODSIMI " +
                         "       INNER JOIN " +
                         "      TMVOPROD PROD " +
                         "       ON (PRODSIMI.CDPROD = PROD.CDPROD) " +
                         "       INNER JOIN " +
                         "      TMVOSIMILAR SIMI " +
                         "       ON (PRODSIMI.CDSIMI = SIMI.CDSIMI AND PRODSIMI.IDSIPR = '0') " +
                         " WHERE PROD.CDPROD = '" + MD_GlobalVars.TrataAspasSimples(simi) + "' OR PROD.DSITEM LIKE '%" + MD_GlobalVars.TrataAspasSimples(simi) + "%' ") +
                         " UNION " +
                         " SELECT PROD.CDPROD AS CDSIMI, " +
                         "        PROD.DSITEM AS DSSIMI, " +
                         "        PROD.CDPROD || ' - ' || PROD.DSITEM AS CDDSSIMI, " +
                         "        '1' AS IDSIPR, " +
                         "        COALESCE(PROD.DSEEMB, '-') AS CDFAB, " +
                         "        COALESCE(FABR.DSFAB, '-') AS DSMARC " +
                         " FROM TMVOPRODSIMI PRODSIMI " +
                         "      INNER JOIN " +
                         "      TMVOPROD PROD " +
                         "         ON (PRODSIMI.CDPROD = PROD.CDPROD AND PROD.IDINTV = '0') " +
                         "      INNER JOIN " +
                         "      TMVOSIMILAR SIMI " +
                         "         ON (PRODSIMI.CDSIMI = SIMI.CDSIMI) AND PRODSIMI.IDSIPR = '0' " +
                         "      LEFT JOIN " +
                         "      TMVOPRODFABRICANTE PFABR " +
                         "       ON (PROD.CDPROD = PFABR.CDPROD AND PROD.CDDRV = PFABR.CDDRV) " +
                         "      LEFT JOIN " +
                         "      TMVOFABRICANTE FABR " +
                         "       ON (PFABR.CDFAB = FABR.CDFAB) " +
                         " WHERE SIMI.CDSIMI = '" + MD_GlobalVars.TrataAspasSimples(simi) + "' OR SIMI.DSSIMI LIKE '%" + MD_GlobalVars.TrataAspasSimples(simi) + "%' " +
                         (MDN_GlobalVars.ParametrosPerfil.IdfOcultasSimilaresNaoNegociaveis ? "" :
                         " UNION " +
                         " SELECT SIMI.CDSIMI AS CDSIMI, " +
                         "        SIMI.DSSIMI AS DSSIMI, " +
                         "        SIMI.CDSIMI || ' - ' || SIMI.DSSIMI AS CDDSSIMI, " +
                         "        PRODSIMI.IDSIPR AS IDSIPR, " +
                         "        '-' AS CDFAB, " +
                         "        '-' AS DSMARC " +
                         " FROM TMVOPRODSIMI PRODSIMI " +
                         "       INNER JOIN " +
                         "      TMVOSIMILAR SIMI " +
                         "       ON (PRODSIMI.CDSIMI = SIMI.CDSIMI AND PRODSIMI.IDSIPR = '0') " +
                         " WHERE SIMI.CDSIMI = '" + MD_GlobalVars.TrataAspasSimples(simi) + "' OR SIMI.DSSIMI LIKE '%" + MD_GlobalVars.TrataAspasSimples(simi) + "%' ");
            }

            // The union becomes a derived table so that each row also carries prefixed label
            // columns ending in _AND. For example, CDSIMI '10' gives CDSIMI_AND 'Código: 10'. Rows
            // that several arms return are already merged by UNION.
            strSql = " SELECT TAB.CDSIMI AS CDSIMI, " +
                     "        TAB.DSSIMI AS DSSIMI, " +
                     "        TAB.CDDSSIMI AS CDDSSIMI, " +
                     "        TAB.IDSIPR AS IDSIPR, " +
                     "        TAB.CDFAB AS CDFAB, " +
                     "        TAB.DSMARC AS DSMARC, " +
                     "        'Código: ' || TAB.CDSIMI AS CDSIMI_AND , " +
                     "        'Descrição: ' || TAB.DSSIMI AS DSSIMI_AND, " +
                     "        'Código/Descrição: ' || TAB.CDDSSIMI AS CDDSSIMI_AND, " +
                     "        'Cód. Fabr: ' || TAB.CDFAB AS CDFAB_AND, " +
                     "        'Marca: ' || TAB.DSMARC AS DSMARC_AND " +
                     " FROM ( " + strSql + " ) TAB ";

            return Conexao.Connection.SelectTable(strSql);
        }

        // Esta função verifica se há algum produto marcado como similar que não pode ser negociado.
        public bool TodosSimilaresSaoNegociaveis(MD_PedidoMD1 pedido)
        {
            // Reads every similar registered for this Codigo, across all derivations, with its
            // IDSIPR marker.
            string strSql = " SELECT CDSIMI, IDSIPR "+
                        " FROM TMVOPRODSIMI"+
                        " WHERE CDPROD = '" + Codigo + "' ";
            Ldx_DbDataTable DT = Conexao.Connection.SelectTable(strSql);
            // No similar rows means the method returns true. Otherwise rows are walked from
            // First() while Next() returns true, and false comes back at the first row with IDSIPR
            // "0". It also returns false at the first row whose similar code
            // pedido.SelecionaProdutos returns no rows for under a CODIGO search. Each row
            // reaching that check costs one query.
            if (DT.RecordCount > 0)
            {
                DT.First();
                do
                {
                    if (DT.FieldByName("IDSIPR").AsString == "0")
                    {
                        return false;
                    }
                    else
                    {
                        if (pedido.SelecionaProdutos(DT.FieldByName("CDSIMI").AsString, EN_TipoSelecaoProduto.CODIGO, false, false, EN_EstadoAplicacao.NONE).RecordCount <= 0)
                        {
                            return false;
                        }
                    }
                } while (DT.Next());
            }

            return true;
        }

    }

    #endregion
}
