/*
 * Maps one order header row, stored in TMVSCAB unless another table name is given, onto a
 * ModelBase record. Private fields hold the column values, and each property setter writes its
 * field and flags the matching MappingTable entry. Related model objects are built lazily from the
 * stored codes. Instance methods query the order's items in TMVSITE and related tables, delete the
 * order with its child rows, or change its status. Static methods act on every order with a given
 * status: FECHADO moves to DESCARREGADO, item weights are added to quotas, the DESCARREGADO
 * non-budget orders go into an export package, and then they become TRANSMITIDO. Other static
 * methods clean up minimized orders, create a table with the header layout and write a print file.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;
using System.Data;

namespace Modelo
{
    public class MD_Pedido : ModelBase
    {
        #region Atributos de Classe

        /// <summary>
        /// 
        /// Descrição: Pedido -- PK
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        protected string _codigo = "0";
        /// <summary>
        /// Cached related objects like this one start null. Each is paired with a code field below,
        /// which is what the mapping persists; the object itself lives only in memory and is
        /// rebuilt from the code on first read.
        /// </summary>
        private MD_Cliente _cliente = null;
        private MD_Equipe _equipe = null;
        private MD_FormaPagamento _formaPagamento = null;
        private MD_CondicaoPagamento _condicaoPagamento = null;
        /// <summary>
        /// Code fields start as "0". The lazy getters pass that text to the related model's
        /// constructor when nothing has been assigned.
        /// </summary>
        protected string _codCliente = "0";
        protected string _codEquipe = "0";
        protected string _codFormaPagamento = "0";
        /// <summary>
        /// The only related code that starts as "-1" instead of "0"; CondicaoPagamento hands "-1"
        /// to MD_CondicaoPagamento if read before any assignment.
        /// </summary>
        protected string _codCondicaoPagamento = "-1";
        /// <summary>
        /// Each date initializer calls DateTime.Now separately as the object is constructed, so the
        /// three dates can differ by a few ticks until they are set.
        /// </summary>
        protected DateTime _dataPedido = DateTime.Now;
        protected DateTime _dataDesejada = DateTime.Now;
        protected DateTime _dataFaturamento = DateTime.Now;
        protected decimal _vlrPedido = 0;
        private MD_CadOrganizacaoVendas _organizacaoVendas = null;
        private MD_CadCanalDistribuicao _canalDistribuicao = null;
        private MD_CadIncoterm _incoterm = null;
        private MD_Cliente _clienteRecebedor = null;
        private MD_CadFilial _filial = null;
        private MD_CadTipoPedido _tipoPedido = null;
        protected decimal _qtdTotalItens = 0;
        protected string _codOrganizacaoVendas = "0";
        protected string _codCanalDistribuicao = "0";
        protected string _codSetor = "0";
        protected string _codIncoterm = "0";
        protected string _codListaPreco = "0";
        protected string _codEscritorioVendas = "0";
        protected string _codGrupoPreco = "0";
        protected string _codTipoDocumento = "0";
        protected string _codCentroDistribuicao = "0";
        protected string _codClienteRecebedor = "0";
        protected string _idfTipoPedido = "0";
        protected string _idfFatDataDesejada = "0";
        protected string _codEmpresa = "0";
        protected string _codFilial = "0";
        protected string _codPrioridadeEntrega = "0";
        protected string _obsInterna = "";
        protected string _obsNotaFiscal = "";
        protected string _numOrdemCompra = "";
        protected string _codPedidoOrigem = "0";
        protected string _idfTipoFrete = "0";
        protected string _codTabelaPreco = "0";
        protected string _codTipoPedido = "0";
        /// <summary>
        /// Holds the integer text of an ENN_StatusPedido value. It starts empty, and the IdfStatus
        /// getter parses it with int.Parse, which throws FormatException on text that is not an
        /// integer.
        /// </summary>
        protected string _idfStatus = "";
        protected string _codMW = "0";
        protected decimal _vlrFreteFOB = 0;
        protected decimal _vlrDescontoPePedido = 0;
        protected decimal _percCascataPePedido1 = 0;
        protected decimal _percCascataPePedido2 = 0;
        protected decimal _percCascataPePedido3 = 0;
        protected decimal _percCascataPePedido4 = 0;
        protected decimal _percCascataPePedido5 = 0;
        /// <summary>
        /// Text behind the Boolean IdfOrcamento. The static SQL in this class filters on IDORCA =
        /// '0', so a header holding "1" is skipped by exports and status sweeps.
        /// </summary>
        protected string _idfOrcamento = "0";
        protected decimal _vlrFinal = 0;
        /// <summary>
        /// Kept between 1 and 8 by the NumColunaPrecos setter; the default 1 matches the "1"
        /// default CriaTabela gives column CDCLPR.
        /// </summary>
        protected int _numColunaPrecos = 1;
        protected string _obsInterna2 = "";
        private MD_CadTransportadora _transportadora = null;
        protected string _codTransportadora = "0";
        protected string _idfConsumoInterno = "0";
        private MD_CadComboPromocional _comboPromocional = null;
        protected string _codComboPromocional = "0";
        /// <summary>
        /// Integer text of an EN_CategoriaPedido value; "0" reads back as the enum value 0 through
        /// IdfCategoria.
        /// </summary>
        protected string _idfCategoria = "0";
        protected string _codPedidoBrinde = "0";
        protected string _idfPedidoForaRota = "0";
        protected DateTime _dataFechamento = DateTime.Now;
        protected decimal _percDescCabecalho = 0;
        private MD_CondicaoPagamento _condPgtoPreco = null;
        protected string _codCondPgtoPreco = "0";
        protected decimal _vlrIncentivo = 0;
        protected string _emailPedido = "";
        private MD_ClienteEnderecos _endEntrega = null;
        protected string _codEndEntrega = "0";
        private MD_CadMotivoTipoPedido _motivoTipoPedido = null;
        protected string _codMotivoTipoPedido = "0";
        protected decimal _percComissaoVendedorPedido = 0;
        protected decimal _percDescontoComissaoVendedor = 0;
        protected decimal _vlrDescontoComissaoVendedor = 0;
        protected string _latitude = "";
        protected string _longitude = "";
        protected string _codEnd = "0";
        protected string _codEquipePrePosto = "0";
        protected string _imei = "";
        protected string _codEqpDescPedido = "0";
        protected decimal _perMargemPedido = 0;
        protected string _emailPedidoOrcamento = "";
        protected decimal _vlrCMVPedido = 0;
        /// <summary>
        /// "1" or "0" behind IdfAtualizaCabecalhoPedido. ExecutaManutencaoPedidoMinimizado also
        /// writes '1' to this column directly in SQL for minimized orders.
        /// </summary>
        protected string _idfAtualizaCabecalhoPedido = "0";
        protected decimal _vlrDescontoGlobalAplicado = 0;
        private MD_Roteiro _roteiro = null;
        protected string _codRoteiro = "0";
        protected string _dsEmailPedido = "";
        protected string _dsEmailOrcamento = "";
        protected string _idfComplemento = "0";
        protected decimal _descMediPed = 0;
        private MD_TipoFrete _tipoFreteModalidade = null;
        protected string _codTipoFreteModalidade = "0";
        /// <summary>
        /// Integer text of an EN_StatusAprovacaoSuperior value, parsed back by its property; "0"
        /// gives enum value 0.
        /// </summary>
        protected string _idfStatusAprovacaoSuperior = "0";
        protected string _obsAprovacaoPedido = "";
        protected string _idfDescontoEstourado = "0";
        protected decimal _percMedDescTotEstourado = 0;
        /// <summary>
        /// Field initializers run before the constructor body, so the parameterless constructor
        /// always builds its MappingTable with "TMVSCAB"; only the public constructor replaces it
        /// afterwards.
        /// </summary>
        protected string _tabela = "TMVSCAB";

        #endregion

        #region Atributos Públicos

        /// Field= CDPED - <summary>
        /// 
        /// Descrição: Pedido -- PK
        /// Chave: 
        /// Domínio:
        /// </summary>
        public string Codigo
        {
            // Returns the stored key text; nothing here checks that it matches a stored row.
            get { return _codigo; }
            set
            {
                _codigo = value;
                // The mapping entry is found by the private field's name, not by the column or
                // property name, so this string must equal the second argument of an AddField call
                // in the constructor. Every setter in the class repeats this step for its own
                // field, and renaming a field means changing both strings.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        /// Field= CDCL - <summary>
        /// Objeto do tipo MD_Cliente da classe de modelo.
        /// 
        /// Descrição: PK, FK - TMVOCLI
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_Cliente Cliente
        {
            set
            {
                _cliente = value;
                // Codigo is read from the value at once, so assigning null throws
                // NullReferenceException after _cliente has already become null; _codCliente keeps
                // its old value, and the next read rebuilds the client from it.
                _codCliente = _cliente.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
            get
            {
                // On the first read, or after a null was stored, a new MD_Cliente is built from
                // _codCliente and cached. If _codCliente later changes by any route other than
                // this setter, the cached object is not rebuilt.
                if (_cliente == null)
                    _cliente = new MD_Cliente(_codCliente);

                return _cliente;
            }
        }

        /// Field= CDEQP - <summary>
        /// Objeto do tipo MD_Equipe da classe de modelo.
        /// 
        /// Descrição: Vendedor -- PK, FK - TMVSEQP
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_Equipe Equipe
        {
            set
            {
                _equipe = value;
                // Only the code goes to column CDEQP; the MD_Equipe instance is kept for later
                // reads of Equipe within this object.
                _codEquipe = _equipe.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
            get
            {
                // Same lazy pattern as Cliente. With nothing assigned, the team is constructed
                // from "0".
                if (_equipe == null)
                    _equipe = new MD_Equipe(_codEquipe);

                return _equipe;
            }
        }

        /// Field= CDFRM - <summary>
        /// Objeto do tipo MD_FormaPagamento da classe de modelo.
        /// 
        /// Descrição: PK, FK - TMVOFRM
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_FormaPagamento FormaPagamento
        {
            set
            {
                _formaPagamento = value;
                // The form of payment's Codigo becomes CDFRM. A null value fails here as in the
                // other object setters.
                _codFormaPagamento = _formaPagamento.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codFormaPagamento").IncField = true;
            }
            get
            {
                // Built from _codFormaPagamento on demand and then reused for every later read.
                if (_formaPagamento == null)
                    _formaPagamento = new MD_FormaPagamento(_codFormaPagamento);

                return _formaPagamento;
            }
        }

        /// Field= CDCNPG - <summary>
        /// Objeto do tipo MD_CondicaoPagamento da classe de modelo.
        /// 
        /// Descrição: PK, FK - TMVOCNDPGTO
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CondicaoPagamento CondicaoPagamento
        {
            set
            {
                _condicaoPagamento = value;
                // Stores the condition code into CDCNPG. CondPgtoPreco uses the same model type
                // but its own field and column, so the two can hold different conditions.
                _codCondicaoPagamento = _condicaoPagamento.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codCondicaoPagamento").IncField = true;
            }
            get
            {
                // Before any assignment the code is "-1", so that is the key MD_CondicaoPagamento
                // receives on a first read.
                if (_condicaoPagamento == null)
                    _condicaoPagamento = new MD_CondicaoPagamento(_codCondicaoPagamento);

                return _condicaoPagamento;
            }
        }

        /// Field= DTPED - <summary>
        /// 
        /// Descrição:  
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public DateTime DataPedido
        {
            // Construction time unless a value is set; no date below is derived from another.
            get { return _dataPedido; }
            set
            {
                _dataPedido = value;
                // Dates use the same flag step as every other column; the value is passed to the
                // mapping unchanged.
                MappingTable.Fields.Find(p => p.Atributo == "_dataPedido").IncField = true;
            }
        }

        /// Field= DTDESE - <summary>
        /// 
        /// Descrição:  
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public DateTime DataDesejada
        {
            get { return _dataDesejada; }
            set
            {
                _dataDesejada = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataDesejada").IncField = true;
            }
        }

        /// Field= DTFAT - <summary>
        /// 
        /// Descrição:  
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public DateTime DataFaturamento
        {
            get { return _dataFaturamento; }
            set
            {
                _dataFaturamento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataFaturamento").IncField = true;
            }
        }

        /// Field= VLPED - <summary>
        /// 
        /// Descrição: Valor Total do Pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal VlrPedido
        {
            // A stored total. Nothing in this class sums the items into it.
            get { return _vlrPedido; }
            set
            {
                _vlrPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrPedido").IncField = true;
            }
        }

        /// Field= CDORVE - <summary>
        /// 
        /// Descrição: PK, FK - TMVOORVE
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CadOrganizacaoVendas OrganizacaoVendas
        {
            set
            {
                _organizacaoVendas = value;
                // The sales organization's Codigo becomes CDORVE.
                _codOrganizacaoVendas = _organizacaoVendas.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codOrganizacaoVendas").IncField = true;
            }
            get
            {
                // Lazy build from _codOrganizacaoVendas, cached afterwards.
                if (_organizacaoVendas == null)
                    _organizacaoVendas = new MD_CadOrganizacaoVendas(_codOrganizacaoVendas);

                return _organizacaoVendas;
            }
        }

        /// Field= CDCANA - <summary>
        /// 
        /// Descrição: PK, FK - TMVOORVE
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CadCanalDistribuicao CanalDistribuicao
        {
            set
            {
                _canalDistribuicao = value;
                // The channel's Codigo becomes CDCANA.
                _codCanalDistribuicao = _canalDistribuicao.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codCanalDistribuicao").IncField = true;
            }
            get
            {
                // Lazy build from _codCanalDistribuicao, cached afterwards.
                if (_canalDistribuicao == null)
                    _canalDistribuicao = new MD_CadCanalDistribuicao(_codCanalDistribuicao);

                return _canalDistribuicao;
            }
        }

        /// Field= CDSET - <summary>
        /// 
        /// Descrição: PK, FK - TMVOORVE
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodSetor
        {
            // The sector is kept only as code text; no model object is built for it.
            get { return _codSetor; }
            set
            {
                _codSetor = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codSetor").IncField = true;
            }
        }


        /// Field= CDINCO - <summary>
        /// 
        /// Descrição: Incoterm
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CadIncoterm Incoterm
        {
            set
            {
                _incoterm = value;
                // The Incoterm's Codigo becomes CDINCO.
                _codIncoterm = _incoterm.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codIncoterm").IncField = true;
            }
            get
            {
                // Lazy build from _codIncoterm, cached afterwards.
                if (_incoterm == null)
                    _incoterm = new MD_CadIncoterm(_codIncoterm);

                return _incoterm;
            }
        }

        /// Field= CDLIST - <summary>
        /// 
        /// Descrição: Lista de Preços
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodListaPreco
        {
            // Plain code text for CDLIST; no lookup is made.
            get { return _codListaPreco; }
            set
            {
                _codListaPreco = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codListaPreco").IncField = true;
            }
        }


        /// Field= CDESVE - <summary>
        /// 
        /// Descrição: Escritório de Vendas
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodEscritorioVendas
        {
            // Plain code text for CDESVE.
            get { return _codEscritorioVendas; }
            set
            {
                _codEscritorioVendas = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codEscritorioVendas").IncField = true;
            }
        }


        /// Field= CDGRPC - <summary>
        /// 
        /// Descrição: Grupo de Preços
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodGrupoPreco
        {
            // Plain code text for CDGRPC.
            get { return _codGrupoPreco; }
            set
            {
                _codGrupoPreco = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codGrupoPreco").IncField = true;
            }
        }


        /// Field= CDTPDO - <summary>
        /// 
        /// Descrição: Tipo de Documento
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodTipoDocumento
        {
            // Plain code text for CDTPDO.
            get { return _codTipoDocumento; }
            set
            {
                _codTipoDocumento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codTipoDocumento").IncField = true;
            }
        }


        /// Field= CDCEN - <summary>
        /// 
        /// Descrição: Centro
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodCentroDistribuicao
        {
            // Plain code text for CDCEN.
            get { return _codCentroDistribuicao; }
            set
            {
                _codCentroDistribuicao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codCentroDistribuicao").IncField = true;
            }
        }


        /// Field= CDCLRE - <summary>
        /// 
        /// Descrição: Recebedor da Mercadoria
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_Cliente ClienteRecebedor
        {
            set
            {
                _clienteRecebedor = value;
                // Same model type as Cliente but a separate cache and code field, so the receiving
                // client can differ from the ordering client; each getter builds its own instance.
                _codClienteRecebedor = _clienteRecebedor.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codClienteRecebedor").IncField = true;
            }
            get
            {
                // Built from _codClienteRecebedor on the first read, independently of Cliente.
                if (_clienteRecebedor == null)
                    _clienteRecebedor = new MD_Cliente(_codClienteRecebedor);

                return _clienteRecebedor;
            }
        }


        /// Field= IDTPPE - <summary>
        /// 
        /// Descrição: Tipo de pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string IdfTipoPedido
        {
            // Raw flag text for IDTPPE. CriaTabela gives it one character, and no conversion is
            // made here.
            get { return _idfTipoPedido; }
            set
            {
                _idfTipoPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfTipoPedido").IncField = true;
            }
        }


        /// Field= IDFTDE - <summary>
        /// 
        /// Descrição: Faturar na data desejada
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string IdfFatDataDesejada
        {
            // Raw flag text for IDFTDE, one character wide in CriaTabela.
            get { return _idfFatDataDesejada; }
            set
            {
                _idfFatDataDesejada = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfFatDataDesejada").IncField = true;
            }
        }


        /// Field= CDEMP - <summary>
        /// 
        /// Descrição: Código da Empresa
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodEmpresa
        {
            // Plain text for CDEMP, one of the first columns registered with false as the fourth
            // AddField argument.
            get { return _codEmpresa; }
            set
            {
                _codEmpresa = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codEmpresa").IncField = true;
            }
        }


        /// Field= CDFILI - <summary>
        /// 
        /// Descrição: Código da Filial
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CadFilial Filial
        {
            set
            {
                _filial = value;
                // The branch's Codigo becomes CDFILI.
                _codFilial = _filial.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codFilial").IncField = true;
            }
            get
            {
                // Lazy build from _codFilial, cached afterwards.
                if (_filial == null)
                    _filial = new MD_CadFilial(_codFilial);

                return _filial;
            }
        }


        /// Field= CDPRIO - <summary>
        /// 
        /// Descrição: Prioridade
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodPrioridadeEntrega
        {
            // Plain code text for CDPRIO.
            get { return _codPrioridadeEntrega; }
            set
            {
                _codPrioridadeEntrega = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codPrioridadeEntrega").IncField = true;
            }
        }


        /// Field= DSOBSI - <summary>
        /// 
        /// Descrição: Observação Interna
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string ObsInterna
        {
            // Free text with no length check here; CriaTabela declares DSOBSI 256 characters wide.
            get { return _obsInterna; }
            set
            {
                _obsInterna = value;
                MappingTable.Fields.Find(p => p.Atributo == "_obsInterna").IncField = true;
            }
        }


        /// Field= DSOBSN - <summary>
        /// 
        /// Descrição: Observação Nota Fiscal
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string ObsNotaFiscal
        {
            // Free text; CriaTabela declares DSOBSN 100 characters wide.
            get { return _obsNotaFiscal; }
            set
            {
                _obsNotaFiscal = value;
                MappingTable.Fields.Find(p => p.Atributo == "_obsNotaFiscal").IncField = true;
            }
        }


        /// Field= NRORCP - <summary>
        /// 
        /// Descrição: Número da Ordem de Compra
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string NumOrdemCompra
        {
            // Free text; CriaTabela declares NRORCP 25 characters wide.
            get { return _numOrdemCompra; }
            set
            {
                _numOrdemCompra = value;
                MappingTable.Fields.Find(p => p.Atributo == "_numOrdemCompra").IncField = true;
            }
        }


        /// Field= CDPDOR - <summary>
        /// 
        /// Descrição: Pedido de Origem - orçamento
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodPedidoOrigem
        {
            // Plain code text for CDPDOR; nothing here loads the referenced order.
            get { return _codPedidoOrigem; }
            set
            {
                _codPedidoOrigem = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codPedidoOrigem").IncField = true;
            }
        }


        /// Field= IDFRET - <summary>
        /// 
        /// Descrição: Tipo de Frete
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string IdfTipoFrete
        {
            // Raw flag text for IDFRET. It is separate from TipoFreteModalidade, which is stored
            // in CDMOFR.
            get { return _idfTipoFrete; }
            set
            {
                _idfTipoFrete = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfTipoFrete").IncField = true;
            }
        }


        /// Field= QTITPD - <summary>
        /// 
        /// Descrição: Quantidade Total de Itens
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal QtdTotalItens
        {
            // A stored quantity. QtdItensNegociados counts item rows in the database instead, so
            // the two can disagree.
            get { return _qtdTotalItens; }
            set
            {
                _qtdTotalItens = value;
                MappingTable.Fields.Find(p => p.Atributo == "_qtdTotalItens").IncField = true;
            }
        }


        /// Field= CDTAB - <summary>
        /// 
        /// Descrição: Tabela de Preços
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodTabelaPreco
        {
            // Plain code text for CDTAB.
            get { return _codTabelaPreco; }
            set
            {
                _codTabelaPreco = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codTabelaPreco").IncField = true;
            }
        }


        /// Field= CDTPPD - <summary>
        /// 
        /// Descrição: Tipo Pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CadTipoPedido TipoPedido
        {
            set
            {
                _tipoPedido = value;
                // The order type's Codigo becomes CDTPPD.
                _codTipoPedido = _tipoPedido.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codTipoPedido").IncField = true;
            }
            get
            {
                // Lazy build from _codTipoPedido, cached afterwards.
                if (_tipoPedido == null)
                    _tipoPedido = new MD_CadTipoPedido(_codTipoPedido);

                return _tipoPedido;
            }
        }


        /// Field= IDSTS - <summary>
        /// 
        /// Descrição: Status
        /// Chave:
        /// Domínio:
        /// </summary>
        public ENN_StatusPedido IdfStatus
        {
            // Parses the stored integer text and casts it, so an enum value 3 stored as "3" reads
            // back as that value. The field must have been set or filled with integer text first.
            get { return (ENN_StatusPedido)int.Parse(_idfStatus); }
            set
            {
                // The setter changes only the field and its flag; AbrePedidoEdicao and the
                // instance UpdateStatusPedido are what also write the status to the database.
                _idfStatus = ((int)value).ToString();
                MappingTable.Fields.Find(p => p.Atributo == "_idfStatus").IncField = true;
            }
        }


        /// Field= CDMW - <summary>
        /// 
        /// Descrição: Código do Contrato
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodMW
        {
            // Plain code text for CDMW; CriaTabela gives this column 39 characters instead of the
            // usual 25.
            get { return _codMW; }
            set
            {
                _codMW = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codMW").IncField = true;
            }
        }


        /// Field= VLFRPD - <summary>
        /// 
        /// Descrição: Valor do frete
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal VlrFrete
        {
            // The property name differs from its field, and the mapping lookup below must use the
            // field name _vlrFreteFOB.
            get { return _vlrFreteFOB; }
            set
            {
                _vlrFreteFOB = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrFreteFOB").IncField = true;
            }
        }


        /// Field= VLDSPP - <summary>
        /// 
        /// Descrição: Valor do desconto
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal VlrDescontoPePedido
        {
            // Stored value; nothing here derives it from the cascade percentages.
            get { return _vlrDescontoPePedido; }
            set
            {
                _vlrDescontoPePedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrDescontoPePedido").IncField = true;
            }
        }


        /// Field= PCDCP1 - <summary>
        /// 
        /// Descrição: Percentual da cascata 1
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercCascataPePedido1
        {
            // The five cascade percentages are independent stored values; this class applies none
            // of them to any price.
            get { return _percCascataPePedido1; }
            set
            {
                _percCascataPePedido1 = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percCascataPePedido1").IncField = true;
            }
        }


        /// Field= PCDCP2 - <summary>
        /// 
        /// Descrição: Percentual da cascata 2
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercCascataPePedido2
        {
            get { return _percCascataPePedido2; }
            set
            {
                _percCascataPePedido2 = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percCascataPePedido2").IncField = true;
            }
        }


        /// Field= PCDCP3 - <summary>
        /// 
        /// Descrição: Percentual da cascata 3
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercCascataPePedido3
        {
            get { return _percCascataPePedido3; }
            set
            {
                _percCascataPePedido3 = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percCascataPePedido3").IncField = true;
            }
        }


        /// Field= PCDCP4 - <summary>
        /// 
        /// Descrição: Percentual da cascata 4
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercCascataPePedido4
        {
            get { return _percCascataPePedido4; }
            set
            {
                _percCascataPePedido4 = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percCascataPePedido4").IncField = true;
            }
        }


        /// Field= PCDCP5 - <summary>
        /// 
        /// Descrição: Percentual da cascata 5
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercCascataPePedido5
        {
            // Last of the five cascade fields, mapped to PCDCP5.
            get { return _percCascataPePedido5; }
            set
            {
                _percCascataPePedido5 = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percCascataPePedido5").IncField = true;
            }
        }


        /// Field= IDORCA - <summary>
        /// 
        /// Descrição: Se é Orçamento
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public Boolean IdfOrcamento
        {
            // Only the exact text "1" reads as true; "0" or any other text reads as false.
            get { return _idfOrcamento == "1"; }
            set
            {
                // The setter writes only "1" or "0", which is what the IDORCA = '0' filters
                // elsewhere compare against.
                _idfOrcamento = (value == true ? "1" : "0");
                MappingTable.Fields.Find(p => p.Atributo == "_idfOrcamento").IncField = true;
            }
        }


        /// Field= VLFINA - <summary>
        /// 
        /// Descrição: Valor Final
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal VlrFinal
        {
            // A stored value, not computed from VlrPedido, discounts or freight.
            get { return _vlrFinal; }
            set
            {
                _vlrFinal = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrFinal").IncField = true;
            }
        }


        /// Field= CDCLPR - <summary>
        /// 
        /// Descrição: Número da Coluna de Preço
        /// fixo 1
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public int NumColunaPrecos
        {
            get { return _numColunaPrecos; }
            set
            {
                // Values outside 1 to 8 are not rejected but silently replaced: 9 or 0 become 1,
                // and 5 stays 5.
                if ((value < 1) || (value > 8))                 //número inválido
                    _numColunaPrecos = 1;
                else                                            //número válido
                    _numColunaPrecos = value;

                // The column is flagged even when the given value was replaced by 1.
                MappingTable.Fields.Find(p => p.Atributo == "_numColunaPrecos").IncField = true;
            }
        }


        /// Field= DSOBS2 - <summary>
        /// 
        /// Descrição: Observação Interna 2
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string ObsInterna2
        {
            get { return _obsInterna2; }
            set
            {
                _obsInterna2 = value;
                MappingTable.Fields.Find(p => p.Atributo == "_obsInterna2").IncField = true;
            }
        }


        /// Field= CDTRAN - <summary>
        /// 
        /// Descrição: Código da Transportadora
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CadTransportadora Transportadora
        {
            set
            {
                _transportadora = value;
                // The carrier's Codigo becomes CDTRAN.
                _codTransportadora = _transportadora.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codTransportadora").IncField = true;
            }
            get
            {
                // Lazy build from _codTransportadora, cached afterwards.
                if (_transportadora == null)
                    _transportadora = new MD_CadTransportadora(_codTransportadora);

                return _transportadora;
            }
        }


        /// Field= IDCOIN - <summary>
        /// 
        /// Descrição: Pedido de consumo interno
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public Boolean IdfConsumoInterno
        {
            // The header flag only. PossuiItemNegociadoConsumoInterno looks at the products
            // instead and does not read this value.
            get { return _idfConsumoInterno == "1"; }
            set
            {
                _idfConsumoInterno = (value == true ? "1" : "0");
                MappingTable.Fields.Find(p => p.Atributo == "_idfConsumoInterno").IncField = true;
            }
        }


        /// Field= CDCBPR - <summary>
        /// 
        /// Descrição: Código do Combo Promocional
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CadComboPromocional ComboPromocional
        {
            set
            {
                _comboPromocional = value;
                // The combo's Codigo becomes CDCBPR.
                _codComboPromocional = _comboPromocional.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codComboPromocional").IncField = true;
            }
            get
            {
                // Lazy build from _codComboPromocional, cached afterwards.
                if (_comboPromocional == null)
                    _comboPromocional = new MD_CadComboPromocional(_codComboPromocional);

                return _comboPromocional;
            }
        }


        /// Field= IDCTPE - <summary>
        /// enumerador do tipo EN_CategoriaPedido
        /// 
        /// Descrição: Categoria do Pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public EN_CategoriaPedido IdfCategoria
        {
            // Parses and casts like IdfStatus. The initial "0" yields enum value 0, which a C#
            // cast accepts whether or not a named member has that value.
            get { return (EN_CategoriaPedido)int.Parse(_idfCategoria); }
            set
            {
                // Stored as the enum's integer text; CriaTabela gives IDCTPE one character.
                _idfCategoria = ((int)value).ToString();
                MappingTable.Fields.Find(p => p.Atributo == "_idfCategoria").IncField = true;
            }
        }


        /// Field= CDPEBR - <summary>
        /// 
        /// Descrição: Código do Pedido de Brinde
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodPedidoBrinde
        {
            // Plain code text for CDPEBR.
            get { return _codPedidoBrinde; }
            set
            {
                _codPedidoBrinde = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codPedidoBrinde").IncField = true;
            }
        }


        /// Field= IDFORT - <summary>
        /// 
        /// Descrição: Pedido fora da rota
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string IdfPedidoForaRota
        {
            // Raw flag text for IDFORT, with no Boolean conversion, unlike IdfOrcamento.
            get { return _idfPedidoForaRota; }
            set
            {
                _idfPedidoForaRota = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfPedidoForaRota").IncField = true;
            }
        }


        /// Field= DTFECH - <summary>
        /// 
        /// Descrição: Data de fehamento do pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public DateTime DataFechamento
        {
            // Construction time unless set; nothing here fills it when the order is closed.
            get { return _dataFechamento; }
            set
            {
                _dataFechamento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataFechamento").IncField = true;
            }
        }


        /// Field= PCDSCA - <summary>
        /// 
        /// Descrição: Percentual de desconto no cabeçalho do pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercDescCabecalho
        {
            // Stored percentage; not applied to any value in this class.
            get { return _percDescCabecalho; }
            set
            {
                _percDescCabecalho = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percDescCabecalho").IncField = true;
            }
        }


        /// Field= CDCNPR - <summary>
        /// 
        /// Descrição: Condição de pagamento do preço
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CondicaoPagamento CondPgtoPreco
        {
            set
            {
                _condPgtoPreco = value;
                // Same model type as CondicaoPagamento but its own code field and column CDCNPR,
                // with default "0" rather than "-1".
                _codCondPgtoPreco = _condPgtoPreco.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codCondPgtoPreco").IncField = true;
            }
            get
            {
                // Lazy build from _codCondPgtoPreco, cached afterwards.
                if (_condPgtoPreco == null)
                    _condPgtoPreco = new MD_CondicaoPagamento(_codCondPgtoPreco);

                return _condPgtoPreco;
            }
        }


        /// Field= VLINCE - <summary>
        /// 
        /// Descrição: Valor do Incentivo
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal VlrIncentivo
        {
            // Stored value, not derived here.
            get { return _vlrIncentivo; }
            set
            {
                _vlrIncentivo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrIncentivo").IncField = true;
            }
        }


        /// Field= DSEMPD - <summary>
        /// 
        /// Descrição: E-mail do Pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string EmailPedido
        {
            // Maps to DSEMPD, 50 characters wide in CriaTabela. It is separate from DsEmailPedido,
            // which maps to the 500-character DSEMPP.
            get { return _emailPedido; }
            set
            {
                _emailPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_emailPedido").IncField = true;
            }
        }


        /// Field= CDEENT - <summary>
        /// 
        /// Descrição: Endereço de entrega
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_ClienteEnderecos EndEntrega
        {
            set
            {
                _endEntrega = value;
                // The address's Codigo becomes CDEENT. This is a different column from CodEnd,
                // which maps to CDENDE.
                _codEndEntrega = _endEntrega.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codEndEntrega").IncField = true;
            }
            get
            {
                // Built from _codEndEntrega alone; no client code is passed to
                // MD_ClienteEnderecos.
                if (_endEntrega == null)
                    _endEntrega = new MD_ClienteEnderecos(_codEndEntrega);

                return _endEntrega;
            }
        }


        /// Field= CDMTTP - <summary>
        /// 
        /// Descrição: Tipo de motivo de não venda
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_CadMotivoTipoPedido MotivoTipoPedido
        {
            set
            {
                _motivoTipoPedido = value;
                // The reason's Codigo becomes CDMTTP.
                _codMotivoTipoPedido = _motivoTipoPedido.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codMotivoTipoPedido").IncField = true;
            }
            get
            {
                // Lazy build from _codMotivoTipoPedido, cached afterwards.
                if (_motivoTipoPedido == null)
                    _motivoTipoPedido = new MD_CadMotivoTipoPedido(_codMotivoTipoPedido);

                return _motivoTipoPedido;
            }
        }


        /// Field= PCCMVD - <summary>
        /// 
        /// Descrição: Percentual de Comissão
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercComissaoVendedorPedido
        {
            // Stored percentage; the commission discount fields below are not derived from it
            // here.
            get { return _percComissaoVendedorPedido; }
            set
            {
                _percComissaoVendedorPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percComissaoVendedorPedido").IncField = true;
            }
        }


        /// Field= PCDSCS - <summary>
        /// 
        /// Descrição: Percentual de desconto da comissão
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercDescontoComissaoVendedor
        {
            // Stored percentage for PCDSCS.
            get { return _percDescontoComissaoVendedor; }
            set
            {
                _percDescontoComissaoVendedor = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percDescontoComissaoVendedor").IncField = true;
            }
        }


        /// Field= VLDSCS - <summary>
        /// 
        /// Descrição: Valor do desconto da comissão
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal VlrDescontoComissaoVendedor
        {
            // Stored value for VLDSCS, not computed from the percentage above.
            get { return _vlrDescontoComissaoVendedor; }
            set
            {
                _vlrDescontoComissaoVendedor = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrDescontoComissaoVendedor").IncField = true;
            }
        }


        /// Field= VLLAT - <summary>
        /// 
        /// Descrição: Latitude do pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string Latitude
        {
            // Coordinates are kept as text, 25 characters wide in CriaTabela; no numeric parsing
            // takes place.
            get { return _latitude; }
            set
            {
                _latitude = value;
                MappingTable.Fields.Find(p => p.Atributo == "_latitude").IncField = true;
            }
        }


        /// Field= VLLONG - <summary>
        /// 
        /// Descrição: Longitude do pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string Longitude
        {
            // Text, like Latitude.
            get { return _longitude; }
            set
            {
                _longitude = value;
                MappingTable.Fields.Find(p => p.Atributo == "_longitude").IncField = true;
            }
        }


        /// Field= CDENDE - <summary>
        /// 
        /// Descrição: Cod. do endereço
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodEnd
        {
            // Plain code text for CDENDE; the delivery address object uses the separate column
            // CDEENT.
            get { return _codEnd; }
            set
            {
                _codEnd = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codEnd").IncField = true;
            }
        }


        /// Field= CDPREP - <summary>
        /// 
        /// Descrição: Cod. da equipe de venda externa
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodEquipePrePosto
        {
            // Plain code text for CDPREP.
            get { return _codEquipePrePosto; }
            set
            {
                _codEquipePrePosto = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codEquipePrePosto").IncField = true;
            }
        }


        /// Field= DSIMEI - <summary>
        /// 
        /// Descrição: Identificador do equipamento
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string Imei
        {
            // Insert overwrites this with MD_GlobalVars.ObtemImeiEquipamento(), so a value set
            // before inserting is not the one written by Insert.
            get { return _imei; }
            set
            {
                _imei = value;
                MappingTable.Fields.Find(p => p.Atributo == "_imei").IncField = true;
            }
        }


        /// Field= CDEQPD - <summary>
        /// 
        /// Descrição: Equipe de descarga
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string CodEqpDescPedido
        {
            // Insert overwrites this with the logged-in user's team code before the base insert.
            get { return _codEqpDescPedido; }
            set
            {
                _codEqpDescPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codEqpDescPedido").IncField = true;
            }
        }


        /// Field= VLMGPD - <summary>
        /// 
        /// Descrição: Percentual de margem do pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PerMargemPedido
        {
            // Stored percentage for VLMGPD.
            get { return _perMargemPedido; }
            set
            {
                _perMargemPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_perMargemPedido").IncField = true;
            }
        }


        /// Field= DSEMOR - <summary>
        /// 
        /// Descrição: E-mail do orçamento
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string EmailPedidoOrcamento
        {
            // Maps to DSEMOR, 50 characters wide, separate from DsEmailOrcamento in DSEMPO.
            get { return _emailPedidoOrcamento; }
            set
            {
                _emailPedidoOrcamento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_emailPedidoOrcamento").IncField = true;
            }
        }


        /// Field= VLCMVP - <summary>
        /// 
        /// Descrição: Valor total do CMV do pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal VlrCMVPedido
        {
            // Stored value for VLCMVP.
            get { return _vlrCMVPedido; }
            set
            {
                _vlrCMVPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrCMVPedido").IncField = true;
            }
        }


        /// Field= IDATCB - <summary>
        /// 
        /// Descrição: IDF Cabecalho Pedido Atualizado
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public Boolean IdfAtualizaCabecalhoPedido
        {
            // True only for "1". ExecutaManutencaoPedidoMinimizado sets IDATCB to '1' in SQL for
            // surviving minimized orders, so those read true once their row is loaded.
            get { return _idfAtualizaCabecalhoPedido == "1"; }
            set
            {
                _idfAtualizaCabecalhoPedido = (value == true ? "1" : "0");
                MappingTable.Fields.Find(p => p.Atributo == "_idfAtualizaCabecalhoPedido").IncField = true;
            }
        }


        /// Field= VLDSGL - <summary>
        /// 
        /// Descrição: Valor do desconto global aplicado
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal VlrDescontoGlobalAplicado
        {
            // Stored value for VLDSGL.
            get { return _vlrDescontoGlobalAplicado; }
            set
            {
                _vlrDescontoGlobalAplicado = value;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrDescontoGlobalAplicado").IncField = true;
            }
        }


        /// Field= CDROT - <summary>
        /// 
        /// Descrição: Rota do pedido
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_Roteiro Roteiro
        {
            set
            {
                _roteiro = value;
                // The route's Codigo becomes CDROT.
                _codRoteiro = _roteiro.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codRoteiro").IncField = true;
            }
            get
            {
                // Lazy build from _codRoteiro, cached afterwards.
                if (_roteiro == null)
                    _roteiro = new MD_Roteiro(_codRoteiro);

                return _roteiro;
            }
        }

        public string DsEmailPedido
        {
            // Maps to DSEMPP, 500 characters wide in CriaTabela, unlike EmailPedido, which maps to
            // the 50-character DSEMPD.
            get { return _dsEmailPedido; }
            set
            {
                _dsEmailPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dsEmailPedido").IncField = true;
            }
        }


        /// Field= DSEMPO - <summary>
        /// 
        /// Descrição: E-mail(s) CC do orçamento
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string DsEmailOrcamento
        {
            // Maps to DSEMPO, also 500 characters wide.
            get { return _dsEmailOrcamento; }
            set
            {
                _dsEmailOrcamento = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dsEmailOrcamento").IncField = true;
            }
        }


        /// Field= IDCOMP - <summary>
        /// 
        /// Descrição: Flag se o pedido é pedido complemento.
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public Boolean IdfComplemento
        {
            // "1" or "0" behind the complement flag, compared exactly like the other Boolean
            // flags.
            get { return _idfComplemento == "1"; }
            set
            {
                _idfComplemento = (value == true ? "1" : "0");
                MappingTable.Fields.Find(p => p.Atributo == "_idfComplemento").IncField = true;
            }
        }


        /// Field= PCDCMD - <summary>
        /// 
        /// Descrição: Desconto médio PED
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal DescMediPed
        {
            // Stored value for PCDCMD; no average is computed here.
            get { return _descMediPed; }
            set
            {
                _descMediPed = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descMediPed").IncField = true;
            }
        }


        /// Field= CDMOFR - <summary>
        /// 
        /// Descrição: Modalidade do frete.
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public MD_TipoFrete TipoFreteModalidade
        {
            set
            {
                _tipoFreteModalidade = value;
                // The freight mode's Codigo becomes CDMOFR. It is independent of the raw
                // IdfTipoFrete flag.
                _codTipoFreteModalidade = _tipoFreteModalidade.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codTipoFreteModalidade").IncField = true;
            }
            get
            {
                // Lazy build from _codTipoFreteModalidade, cached afterwards.
                if (_tipoFreteModalidade == null)
                    _tipoFreteModalidade = new MD_TipoFrete(_codTipoFreteModalidade);

                return _tipoFreteModalidade;
            }
        }


        /// Field= IDSTAP - <summary>
        /// enumerador do tipo EN_StatusAprovacaoSuperior
        /// 
        /// Descrição: Pedido RC Aprovado
        /// Chave:AP
        /// Domínio:
        /// 
        /// </summary>
        public EN_StatusAprovacaoSuperior IdfStatusAprovacaoSuperior
        {
            // Parses and casts like IdfStatus; the initial "0" reads as enum value 0.
            get { return (EN_StatusAprovacaoSuperior)int.Parse(_idfStatusAprovacaoSuperior); }
            set
            {
                _idfStatusAprovacaoSuperior = ((int)value).ToString();
                MappingTable.Fields.Find(p => p.Atributo == "_idfStatusAprovacaoSuperior").IncField = true;
            }
        }


        /// Field= DSMGAP - <summary>
        /// 
        /// Descrição: Obs Aprov Coordenador
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public string ObsAprovacaoPedido
        {
            // Free text; CriaTabela declares DSMGAP 300 characters wide.
            get { return _obsAprovacaoPedido; }
            set
            {
                _obsAprovacaoPedido = value;
                MappingTable.Fields.Find(p => p.Atributo == "_obsAprovacaoPedido").IncField = true;
            }
        }


        /// Field= IDDSAP - <summary>
        /// enumerador do tipo EN_TipoDescontoEstourado
        /// 
        /// Descrição: Desc Total Estourado
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public EN_TipoDescontoEstourado IdfDescontoEstourado
        {
            // Parses and casts like IdfStatus; it maps to IDDSAP, registered with false as the
            // fourth AddField argument.
            get { return (EN_TipoDescontoEstourado)int.Parse(_idfDescontoEstourado); }
            set
            {
                _idfDescontoEstourado = ((int)value).ToString();
                MappingTable.Fields.Find(p => p.Atributo == "_idfDescontoEstourado").IncField = true;
            }
        }


        /// Field= PCDCAP - <summary>
        /// 
        /// Descrição: Percentual Desc Med Estourado
        /// Chave:
        /// Domínio:
        /// 
        /// </summary>
        public decimal PercMedDescTotEstourado
        {
            // Stored percentage for PCDCAP.
            get { return _percMedDescTotEstourado; }
            set
            {
                _percMedDescTotEstourado = value;
                MappingTable.Fields.Find(p => p.Atributo == "_percMedDescTotEstourado").IncField = true;
            }
        }

        #endregion Atributos Públicos

        #region Construtores
      
        /// <summary>
        /// 
        /// Descrição: Construtor da classe que mapeia a entidade (tabela) no banco de dados.
        /// 
        /// </summary>        
        protected MD_Pedido()
            : base(Persistencia.Conexao.Connection)
        {
            // Uses _tabela as it stands at this point, which is the "TMVSCAB" default; the public
            // constructor renames the table afterwards.
            this.MappingTable = new MappingTable(_tabela);
            // Each AddField pairs a column with the private field holding it, and these field
            // names are the strings the setters search for. CDPED is the only entry given true as
            // the third argument, matching the key role noted in its summary.
            this.MappingTable.AddField("CDPED", "_codigo", true, true);
            this.MappingTable.AddField("CDCL", "_codCliente", false, true);
            this.MappingTable.AddField("CDEQP", "_codEquipe", false, true);
            this.MappingTable.AddField("CDFRM", "_codFormaPagamento", false, true);
            this.MappingTable.AddField("CDCNPG", "_codCondicaoPagamento", false, true);
            this.MappingTable.AddField("DTPED", "_dataPedido", false, true);
            this.MappingTable.AddField("DTDESE", "_dataDesejada", false, true);
            this.MappingTable.AddField("DTFAT", "_dataFaturamento", false, true);
            this.MappingTable.AddField("VLPED", "_vlrPedido", false, true);
            this.MappingTable.AddField("CDORVE", "_codOrganizacaoVendas", false, true);
            this.MappingTable.AddField("CDCANA", "_codCanalDistribuicao", false, true);
            this.MappingTable.AddField("CDSET", "_codSetor", false, true);
            this.MappingTable.AddField("CDINCO", "_codIncoterm", false, true);
            this.MappingTable.AddField("CDLIST", "_codListaPreco", false, true);
            this.MappingTable.AddField("CDESVE", "_codEscritorioVendas", false, true);
            this.MappingTable.AddField("CDGRPC", "_codGrupoPreco", false, true);
            this.MappingTable.AddField("CDTPDO", "_codTipoDocumento", false, true);
            this.MappingTable.AddField("CDCEN", "_codCentroDistribuicao", false, true);
            this.MappingTable.AddField("CDCLRE", "_codClienteRecebedor", false, true);
            this.MappingTable.AddField("IDTPPE", "_idfTipoPedido", false, true);
            this.MappingTable.AddField("IDFTDE", "_idfFatDataDesejada", false, true);
            // The first twenty-one entries all pass true as the fourth argument; from here on
            // several pass false. What that flag controls is decided by MappingTable.
            this.MappingTable.AddField("CDEMP", "_codEmpresa", false, false);
            this.MappingTable.AddField("CDFILI", "_codFilial", false, false);
            this.MappingTable.AddField("CDPRIO", "_codPrioridadeEntrega", false, true);
            this.MappingTable.AddField("DSOBSI", "_obsInterna", false, false);
            this.MappingTable.AddField("DSOBSN", "_obsNotaFiscal", false, false);
            this.MappingTable.AddField("NRORCP", "_numOrdemCompra", false, false);
            this.MappingTable.AddField("CDPDOR", "_codPedidoOrigem", false, false);
            this.MappingTable.AddField("IDFRET", "_idfTipoFrete", false, false);
            this.MappingTable.AddField("QTITPD", "_qtdTotalItens", false, false);
            this.MappingTable.AddField("CDTAB", "_codTabelaPreco", false, true);
            this.MappingTable.AddField("CDTPPD", "_codTipoPedido", false, true);
            this.MappingTable.AddField("IDSTS", "_idfStatus", false, false);
            this.MappingTable.AddField("CDMW", "_codMW", false, true);
            this.MappingTable.AddField("VLFRPD", "_vlrFreteFOB", false, false);
            this.MappingTable.AddField("VLDSPP", "_vlrDescontoPePedido", false, false);
            this.MappingTable.AddField("PCDCP1", "_percCascataPePedido1", false, false);
            this.MappingTable.AddField("PCDCP2", "_percCascataPePedido2", false, false);
            this.MappingTable.AddField("PCDCP3", "_percCascataPePedido3", false, false);
            this.MappingTable.AddField("PCDCP4", "_percCascataPePedido4", false, false);
            this.MappingTable.AddField("PCDCP5", "_percCascataPePedido5", false, false);
            this.MappingTable.AddField("IDORCA", "_idfOrcamento", false, true);
            this.MappingTable.AddField("VLFINA", "_vlrFinal", false, true);
            // The field is an int, while CriaTabela declares CDCLPR as Decimal with scale 0 and
            // default "1".
            this.MappingTable.AddField("CDCLPR", "_numColunaPrecos", false, true);
            this.MappingTable.AddField("DSOBS2", "_obsInterna2", false, false);
            this.MappingTable.AddField("CDTRAN", "_codTransportadora", false, false);
            this.MappingTable.AddField("IDCOIN", "_idfConsumoInterno", false, true);
            this.MappingTable.AddField("CDCBPR", "_codComboPromocional", false, false);
            this.MappingTable.AddField("IDCTPE", "_idfCategoria", false, true);
            this.MappingTable.AddField("CDPEBR", "_codPedidoBrinde", false, true);
            this.MappingTable.AddField("IDFORT", "_idfPedidoForaRota", false, true);
            this.MappingTable.AddField("DTFECH", "_dataFechamento", false, true);
            this.MappingTable.AddField("PCDSCA", "_percDescCabecalho", false, true);
            this.MappingTable.AddField("CDCNPR", "_codCondPgtoPreco", false, false);
            this.MappingTable.AddField("VLINCE", "_vlrIncentivo", false, false);
            this.MappingTable.AddField("DSEMPD", "_emailPedido", false, false);
            this.MappingTable.AddField("CDEENT", "_codEndEntrega", false, true);
            this.MappingTable.AddField("CDMTTP", "_codMotivoTipoPedido", false, true);
            this.MappingTable.AddField("PCCMVD", "_percComissaoVendedorPedido", false, false);
            this.MappingTable.AddField("PCDSCS", "_percDescontoComissaoVendedor", false, false);
            this.MappingTable.AddField("VLDSCS", "_vlrDescontoComissaoVendedor", false, false);
            this.MappingTable.AddField("VLLAT", "_latitude", false, false);
            this.MappingTable.AddField("VLLONG", "_longitude", false, false);
            this.MappingTable.AddField("CDENDE", "_codEnd", false, true);
            this.MappingTable.AddField("CDPREP", "_codEquipePrePosto", false, false);
            this.MappingTable.AddField("DSIMEI", "_imei", false, false);
            this.MappingTable.AddField("CDEQPD", "_codEqpDescPedido", false, true);
            this.MappingTable.AddField("VLMGPD", "_perMargemPedido", false, false);
            this.MappingTable.AddField("DSEMOR", "_emailPedidoOrcamento", false, false);
            this.MappingTable.AddField("VLCMVP", "_vlrCMVPedido", false, false);
            this.MappingTable.AddField("IDATCB", "_idfAtualizaCabecalhoPedido", false, true);
            this.MappingTable.AddField("VLDSGL", "_vlrDescontoGlobalAplicado", false, true);
            this.MappingTable.AddField("CDROT", "_codRoteiro", false, true);
            this.MappingTable.AddField("DSEMPP", "_dsEmailPedido", false, false);
            this.MappingTable.AddField("DSEMPO", "_dsEmailOrcamento", false, false);
            this.MappingTable.AddField("IDCOMP", "_idfComplemento", false, true);
            this.MappingTable.AddField("PCDCMD", "_descMediPed", false, true);
            this.MappingTable.AddField("CDMOFR", "_codTipoFreteModalidade", false, true);
            this.MappingTable.AddField("IDSTAP", "_idfStatusAprovacaoSuperior", false, true);
            this.MappingTable.AddField("DSMGAP", "_obsAprovacaoPedido", false, true);
            this.MappingTable.AddField("IDDSAP", "_idfDescontoEstourado", false, false);
            // The columns registered here are the same set CriaTabela creates, though not in the
            // same order, so a table built by CriaTabela can be named in the public constructor.
            this.MappingTable.AddField("PCDCAP", "_percMedDescTotEstourado", false, true);
        }

        /// <summary>
        /// 
        /// Descrição: Segundo construtor da classe, instancia o mapeamento para o banco de dados.
        /// 
        /// </summary>
        /// <param name="codigo">PK no banco de dados, não preencher parâmetro caso referencie nova entidade</param>
        public MD_Pedido(string codigo, string tabela = "TMVSCAB")
            : this()
        {
            // Assigned through the property so CDPED is flagged, and before Load so Load runs with
            // the requested key already in place.
            this.Codigo = codigo;
            // The parameterless constructor has already built MappingTable from the field's
            // default, so the given table replaces its name before Load.
            _tabela = tabela;
            this.MappingTable.NomeTabela = _tabela;
            this.Load();

        }
        #endregion Construtores

        #region Métodos Públicos

        /// <summary>
        /// Função para abrir um pedido para edição. Retorna a flag se executou ou nao a operação
        /// </summary>
        /// <returns>
        ///         Valor da operação
        /// </returns>
        public virtual Boolean AbrePedidoEdicao()
        {
            // Going through the property flags IDSTS so the inherited Update includes it.
            this.IdfStatus = ENN_StatusPedido.ABERTO;
            // Success means Update reported more than zero rows. An order with no stored row
            // returns false even though the in-memory status already says ABERTO.
            return (this.Update() > 0);
        }

        /// <summary>
        /// Função que chama a função Delete da classe pai e destrói as entidades filhas vinculadas ao objeto.
        /// Lista de tabelas dependentes:
        /// TMVSITE
        /// TMVSPRAZOS
        /// </summary>
        /// <returns>Valor da operação</returns>
        public Boolean Excluir()
        {
            // Child rows are deleted before the header, each by CDPED: items, terms, wish items,
            // then promotional combos.
            string comandoExclusao = " DELETE FROM TMVSITE " +
                                     " WHERE CDPED = '" + EscapaSql(this._codigo) + "' ";

            // Each child delete only needs a non-negative count, so an order with no rows in a
            // child table still moves on to the next step.
            if (Persistencia.Conexao.Connection.Execute(comandoExclusao) >= 0)
            {
                comandoExclusao = " DELETE FROM TMVSPRAZOS " +
                                  " WHERE CDPED = '" + EscapaSql(this._codigo) + "' ";

                if (Persistencia.Conexao.Connection.Execute(comandoExclusao) >= 0)
                {
                    comandoExclusao = " DELETE FROM TMVSITEDESEJO " +
                                      " WHERE CDPED = '" + EscapaSql(this._codigo) + "' ";

                    if (Persistencia.Conexao.Connection.Execute(comandoExclusao) >= 0)
                    {
                        comandoExclusao = " DELETE FROM TMVSCOMBPROMPED " +
                                          " WHERE CDPED = '" + EscapaSql(this._codigo) + "' ";

                        if (Persistencia.Conexao.Connection.Execute(comandoExclusao) >= 0)
                        {
                            comandoExclusao = " DELETE FROM TMVSCAB " +
                                              " WHERE CDPED = '" + EscapaSql(this._codigo) + "' ";

                            // The header delete alone must affect at least one row. If the header
                            // was already gone, the result is false even though any child rows
                            // found were removed.
                            if (Persistencia.Conexao.Connection.Execute(comandoExclusao) > 0)
                            {
                                // Marks the object as having no stored row; the field values stay
                                // in memory.
                                this.IsEmpty = true;
                                return true;
                            }
                        }                        
                    }
                }
            }
            
            // Reached when any delete reports a negative count or the header delete touches no
            // row. Deletes already executed are not reversed here.
            return false;
        }

        /// <summary>
        /// Retorna se possui item
        /// </summary>
        /// <returns></returns>
        public Boolean PossuiItemNegociado()
        {
            string SQL;

            // Looks for any TMVSITE row of this order; CDPROD is selected only so the query
            // returns something.
            SQL = " SELECT CDPROD " +
                  " FROM TMVSITE " +
                  " WHERE CDPED = '" + EscapaSql(this.Codigo) + "' ";

            return (Persistencia.Conexao.Connection.Select(SQL));
        }

        /// <summary>
        /// Retorna se possui item negociado com a flag IDFBLT igual a 0 do TMVOCNDPGTO
        /// </summary>
        /// <returns></returns>
        public Boolean PossuiItemNegociadoQueNaoAceitaBoleto()
        {
            // Joins each item's own CDCNPG with TMVOCNDPGTO and keeps conditions whose IDBLT is
            // '0'; one such item is enough. An item whose condition has no TMVOCNDPGTO row drops
            // out of the inner join and never counts.
            var SQL = " SELECT ITE.CDCNPG " +
                      " FROM TMVSITE ITE " +
                      " INNER JOIN TMVOCNDPGTO CNDPGTO ON (ITE.CDCNPG = CNDPGTO.CDCNPG ) " +
                      " WHERE ITE.CDPED = '" + EscapaSql(this.Codigo) + "' " +
                      "       AND CNDPGTO.IDBLT = '0' ";
            
            return (Persistencia.Conexao.Connection.Select(SQL));
        }

        /// <summary>
        /// Retorna se todos os produtos negociados do pedido sao liberados a condPgtoTemp
        /// </summary>
        /// <returns></returns>
        public Boolean ValidaCondPgtoLibTodosProd(string codCondicaoTemp)
        {
            // An item counts when its product and derivation have no rows at all in
            // TMVOCNDPGTOPROD, or have a row for codCondicaoTemp. Example: three items, one
            // restricted to other conditions only, gives 2 against 3, so false. An order with no
            // items gives 0 against 0, so true.
            Boolean result = false;

            //seleciona apenas qtd de itens liberados a condPgtoTemp
            string SQL = " SELECT COUNT(ITE.CDPROD) AS NROITELIB " +
                         " FROM TMVSITE ITE " +
                         " WHERE CDPED = '" + EscapaSql(this.Codigo) + "' " +
                         "       AND ( NOT EXISTS ( SELECT 1 " +
                         "                            FROM TMVOCNDPGTOPROD CNDPGTOPROD " +
                         "                           WHERE CNDPGTOPROD.CDPROD = ITE.CDPROD " +
                         "                             AND CNDPGTOPROD.CDDRV = ITE.CDDRV " +
                         "                          ) " +
                         "               OR " +
                         "               EXISTS ( SELECT 1 " +
                         "                         FROM TMVOCNDPGTOPROD CNDPGTOPROD2 " +
                         "                        WHERE CNDPGTOPROD2.CDPROD = ITE.CDPROD " +
                         "                             AND CNDPGTOPROD2.CDDRV = ITE.CDDRV " +
                         "                             AND CNDPGTOPROD2.CDCNPG = '" + EscapaSql(codCondicaoTemp) + "' " +
                         "                          ) " +
                         "              )";

            // COUNT returns one row even when nothing matches, so the field is read without an
            // emptiness check. The total comes from a second query in QtdItensNegociados.
            Ldx_DbDataReader DR = (Persistencia.Conexao.Connection.SelectReader(SQL));

            //se qtdItensLib da query  == qtd total de itens nagociados do pedido
            if (DR.FieldByName("NROITELIB").AsInteger == this.QtdItensNegociados())
            {
                result = true;
            }

            // The reader is closed and disposed on the single return path, after the comparison is
            // made.
            DR.Close();
            DR.Dispose();

            return result;
        }

        /// <summary>
        /// Retorna se todos os produtos negociados do pedido possuem no mínimo disponibilidade
        /// a condPgtoTemp
        /// </summary>
        /// <returns></returns>
        public Boolean ValidaTodosProdDispCondPgto(string codCondicaoTemp)
        {
            // Here the NOT EXISTS branch is not tied to the item. If codCondicaoTemp has no rows
            // at all in TMVOPRODCNDPGTO, every item counts; otherwise only items whose product and
            // derivation are listed for it. Example: the condition lists A and B and the order has
            // A, B and C, so 2 against 3 and false.
            Boolean result = false;

            //seleciona apenas qtd de itens disponiveis a condPgtoTemp
            string SQL = " SELECT COUNT(ITE.CDPROD) AS NROITEDISP " +
                         " FROM TMVSITE ITE " +
                         " WHERE CDPED = '" + EscapaSql(this.Codigo) + "' " +
                         "       AND ( NOT EXISTS ( SELECT 1 " +
                         "                            FROM TMVOPRODCNDPGTO PRODCNDPGTO " +
                         "                           WHERE PRODCNDPGTO.CDCNPG = '" + EscapaSql(codCondicaoTemp) + "' " +
                         "                          ) " +
                         "               OR " +
                         "             EXISTS ( SELECT 1 " +
                         "                        FROM TMVOPRODCNDPGTO PRODCNDPGTO2 " +
                         "                       WHERE PRODCNDPGTO2.CDPROD = ITE.CDPROD " +
                         "                             AND PRODCNDPGTO2.CDDRV = ITE.CDDRV " +
                         "                             AND PRODCNDPGTO2.CDCNPG  = '" + EscapaSql(codCondicaoTemp) + "' " +
                         "                          ) " +
                         "             )";

            // A single COUNT row is always returned. An order with no items compares 0 with 0 and
            // yields true.
            Ldx_DbDataReader DR = (Persistencia.Conexao.Connection.SelectReader(SQL));

            //se qtdItensLib da query  == qtd total de itens nagociados do pedido
            if (DR.FieldByName("NROITEDISP").AsInteger == this.QtdItensNegociados())
            {
                result = true;
            }

            // The reader is released before returning, as in the previous method.
            DR.Close();
            DR.Dispose();

            return result;
        }

        /// <summary>
        /// Se o pedido tem item consumo interno
        /// </summary>
        /// <returns></returns>
        public Boolean PossuiItemNegociadoConsumoInterno()
        {
            string SQL;

            // Joins items to TMVOPROD on product and derivation and keeps products whose DSTPMR is
            // 'CI'. The header's own IdfConsumoInterno flag is not consulted.
            SQL = " SELECT ITE.CDPROD" +
                  " FROM TMVSITE ITE," +
                  "      TMVOPROD PRO" +
                  " WHERE ITE.CDPROD = PRO.CDPROD" +
                  "    AND ITE.CDDRV  = PRO.CDDRV " +
                  "    AND ITE.CDPED  = '" + EscapaSql(this.Codigo) + "'" +
                  "    AND PRO.DSTPMR = 'CI' ";

            return (Persistencia.Conexao.Connection.Select(SQL));
        }

        /// <summary>
        /// Verifica se tem produto negociado obedecendo a regra da ação enum EN_RESTRICAOPRODUTOEQUIPE
        /// Exemplo: No caso de Venda Assistida, retorna true se só tiver produtos asset
        /// 
        /// </summary>
        /// <param name="codVendedor"></param>
        /// <returns></returns>
        public Boolean PossuiExcecaoProdutoNegociadoVendedor(string codVendedor)
        {
            string SQL;
            // Matches this order's items against the TMVOEXCPROD rows for codVendedor by product
            // and derivation. The join through TMVSCAB also requires the header row to exist, so
            // items of an order without a header never match.
            SQL = " SELECT ITE.CDPROD " +
                  "        FROM TMVSITE ITE, " +
                  "           TMVSCAB CAB, " +
                  "           TMVOEXCPROD EQP" +
                  "  WHERE ITE.CDPED  = CAB.CDPED " +
                  "    AND CAB.CDPED  = '" + EscapaSql(this.Codigo) + "' " +
                  "    AND EQP.CDPROD = ITE.CDPROD " +
                  "    AND EQP.CDDRV  = ITE.CDDRV  " +
                  "    AND EQP.CDEQP  = '" + EscapaSql(codVendedor) + "' ";

            return (Persistencia.Conexao.Connection.Select(SQL));
        }

        /// <summary>
        /// Retorna a quantidade de itens negociados no pedido - Não conta passagens
        /// </summary>
        /// <returns></returns>
        public int QtdItensNegociados()
        {
            int result = 0;

            // COUNT(CDPROD) counts item rows whose product code is not null. It filters on
            // _codigo, the same value Codigo returns.
            string SQL = " SELECT COUNT(CDPROD) AS QTD " +
                  "  FROM TMVSITE " +
                  "  WHERE CDPED = '" + EscapaSql(this._codigo) + "' ";

            Ldx_DbDataReader DR = (Persistencia.Conexao.Connection.SelectReader(SQL));
            // If the reader has no row, the result stays 0.
            if (DR.IsEmpty == false)
            {
                result = DR.FieldByName("QTD").AsInteger;
            }

            // Released on the single return path.
            DR.Close();
            DR.Dispose();

            return result;
        }

        /// <summary>
        /// Verifica se tem produto negociado antigo no pedido nao presente no vendedor novo
        /// </summary>
        /// <param name="codVendedorNovo"></param>
        /// <returns></returns>
        public Boolean PossuiProdutoNegociadoVendedorAntigo(string codVendedorNovo)
        {
            string SQL;

            // EXCEPT keeps this order's product and derivation pairs that are missing from
            // codVendedorNovo's TMVOPRODVEND list. Example: items (P1,D1) and (P2,D1) with a
            // seller list of only (P1,D1) leave (P2,D1), so a row is found. Duplicate pairs
            // collapse to one.
            SQL = " SELECT CDPROD, CDDRV " +
                  " FROM TMVSITE " +
                  " WHERE CDPED = '" + EscapaSql(Codigo) + "' " +
                  " EXCEPT " +
                  " SELECT CDPROD, CDDRV " +
                  " FROM TMVOPRODVEND " +
                  " WHERE CDEQP = '" + EscapaSql(codVendedorNovo) + "' ";

            return (Persistencia.Conexao.Connection.Select(SQL));
        }

        /// <summary>
        /// Verifica se tem produto negociado antigo no pedido nao presente no vendedor novo atraves de pasta
        /// </summary>
        /// <param name="codVendedorNovo"></param>
        /// <returns></returns>
        public Boolean PossuiProdutoNegociadoPastaVendedorAntigo(string codVendedorNovo)
        {
            string SQL;

            // Same test against the seller's folders: products reach the seller through
            // TMVOPRODPASTA rows whose CDPST appears in TMVOEQPPASTA for codVendedorNovo. The tab
            // inside the string is only whitespace in the SQL.
            SQL = " SELECT CDPROD, CDDRV " +
                  " FROM TMVSITE " +
                  " WHERE CDPED = '" + EscapaSql(Codigo) + "' " +
                  " EXCEPT " +
                  " SELECT CDPROD, CDDRV " +
                  " FROM TMVOPRODPASTA PRODPASTA, TMVOEQPPASTA EQPPASTA" +
                  " WHERE PRODPASTA.CDPST = EQPPASTA.CDPST AND\t" +
                  "       EQPPASTA.CDEQP = '" + EscapaSql(codVendedorNovo) + "' ";

            return (Persistencia.Conexao.Connection.Select(SQL));
        }
        #endregion Métodos Públicos

        #region Métodos Estáticos

        /// <summary>
        /// Retorna se ainda tem pedido para descarregar
        /// </summary>
        /// <returns></returns>
        public static Boolean ExisteDescarga()
        {
            // True when at least one non-budget order still waits at DESCARREGADO.
            string SQL = " SELECT CDPED " +
                  "FROM TMVSCAB " +
                  "WHERE IDSTS = '" + ((int)ENN_StatusPedido.DESCARREGADO).ToString() + "' AND IDORCA = '0' ";

            // Uses the same status and budget filter as both Descarregar overloads, so it tells
            // whether an export would find any header.
            return (Persistencia.Conexao.Connection.Select(SQL));

        }

        /// <summary>         
        /// Atualiza o status dos pedidos para enviados após o término da transmissão.         
        /// </summary>         
        /// <returns></returns>         
        internal static bool SetaPedidosTransmitidos()
        {             
            // After this sweep the former DESCARREGADO orders no longer match the filters of
            // Descarregar, ExisteDescarga or AtualizarCotasPesos, so those calls only see them
            // beforehand.
            return MD_Pedido.UpdateStatusPedido(ENN_StatusPedido.DESCARREGADO, ENN_StatusPedido.TRANSMITIDO);         
        }

        /// <summary>
        /// Atualiza todos os pedidos de um determinado status
        /// </summary>
        /// <param name="oldStatus"></param>
        /// <param name="newStatus"></param>
        /// <returns></returns>
        public static Boolean UpdateStatusPedido(ENN_StatusPedido oldStatus, ENN_StatusPedido newStatus)
        {
            string sqlAtualiza;

            // Budgets, whose IDORCA is not '0', are never moved. Each enum value is written as its
            // integer text, the same form IdfStatus stores and parses.
            sqlAtualiza = " UPDATE TMVSCAB" +
                          "  SET IDSTS = '" + ((int)newStatus).ToString() + "'" +
                          "  WHERE IDSTS = '" + ((int)oldStatus).ToString() + "'" +
                          "    AND IDORCA = '0' ";

            // A count of zero is accepted, so true means the statement ran, not that any order
            // changed status.
            return (Persistencia.Conexao.Connection.Execute(sqlAtualiza) >= 0);
        }

        /// <summary>
        /// Atualiza todos os pedidos de um determinado status
        /// de fechar para descarregar
        /// </summary>
        /// <returns></returns>
        public static Boolean UpdateStatusPedidoDescFech()
        {
            string sqlAtualiza;

            // This sweep is what puts orders into DESCARREGADO, the status that the quota update
            // and every export filter select.
            sqlAtualiza = " UPDATE TMVSCAB" +
                          "  SET IDSTS = '" + ((int)ENN_StatusPedido.DESCARREGADO).ToString() + "'" +
                          "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.FECHADO).ToString() + "'" +
                          "    AND IDORCA = '0' ";

            // Moves all non-budget orders from FECHADO to DESCARREGADO. True also when none matched.
            return (Persistencia.Conexao.Connection.Execute(sqlAtualiza) >= 0);
        }
        
        /// <summary>
        /// Atualiza o status do pedido
        /// </summary>
        /// <param name="newStatus"></param>
        /// <returns></returns>
        public Boolean UpdateStatusPedido(ENN_StatusPedido newStatus)
        {
            // The property updates the in-memory status and flags IDSTS. The UPDATE below then
            // writes only IDSTS for this CDPED instead of calling Update.
            this.IdfStatus = newStatus;
            string sqlAtualiza;

            sqlAtualiza = " UPDATE TMVSCAB" +
                          "    SET IDSTS = '" + ((int)newStatus).ToString() + "'" +
                          "  WHERE CDPED = '" + EscapaSql(this.Codigo) + "' ";

            // Unlike the static sweep, budgets are included, and zero matched rows still returns
            // true.
            return (Persistencia.Conexao.Connection.Execute(sqlAtualiza) >= 0);
        }

        /// <summary>
        /// Atualiza as cotas de peso
        /// </summary>
        public static void AtualizarCotasPesos()
        {
            // Runs only when the profile enables quotas, does not allow budget orders, and
            // TMVOCOTA exists; otherwise the method does nothing.
            if ((MDN_GlobalVars.ParametrosPerfil.IdfCota == true) && (MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoOrcamento == false) && (Persistencia.Conexao.Connection.ExistTable("TMVOCOTA")))
            {
                // Adds the weight of every item in orders still at DESCARREGADO to each TMVOCOTA
                // row with the same client, supplier and family. It must run while those orders
                // are still DESCARREGADO, before their status moves on. Running it twice adds the
                // same weight twice.
                string comando = " UPDATE TMVOCOTA " +
                                 " SET VLPSRE = VLPSRE + " +
                                 "   IFNULL( " +
                                 "    ( " +
                                 "     SELECT  SUM(CASE WHEN PAR.IDUNAL = '0' THEN ROUND(PRO.QTPESO * ITE.QTDVND, 4) " +
                                 "   WHEN PAR.IDUNAL = '1' AND UND.IDTPCV = '0' THEN ROUND(PRO.QTPESO * ITE.QTDVND * IFNULL(UND.VLFTCV, 1), 4) " +
                                 "   WHEN PAR.IDUNAL = '1' AND UND.IDTPCV = '1' THEN ROUND(PRO.QTPESO * ITE.QTDVND / IFNULL(UND.VLFTCV, 1), 4) " +
                                 "   ELSE 0.00 END ) AS PESO " +
                                 "  FROM TMVSITE ITE, " +
                                 "  TMVSCAB CAB, " +
                                 "  TMVOPROD PRO, " +
                                 "  TMVSPARAMGL PAR " +
                                 "  LEFT JOIN TMVOUNDALT UND " +
                                 "    ON UND.CDPROD  = ITE.CDPROD " +
                                 "   AND UND.CDDRV   = ITE.CDDRV " +
                                 "   AND UND.DSUNID  = ITE.DSUNID " +
                                 "  WHERE CAB.CDPED  = ITE.CDPED " +
                                 "    AND ITE.CDPROD = PRO.CDPROD " +
                                 "    AND ITE.CDDRV  = PRO.CDDRV " +
                                 "   AND CAB.CDCL   = TMVOCOTA.CDCL " +
                                 "   AND PRO.CDFORN = TMVOCOTA.CDFORN " +
                                 "   AND PRO.CDFAM  = TMVOCOTA.CDFAM " +
                                 "   AND CAB.IDSTS = '" + ((int)ENN_StatusPedido.DESCARREGADO).ToString() + "' " +
                                 "  )" +
                                    "   , 0.00 " +
                                    " )  ";

                // Example for one quota row: an item with QTPESO 0.5 and QTDVND 10 adds 5 when
                // IDUNAL is '0'. With IDUNAL '1' and unit factor 12 it adds 60 for IDTPCV '0', or
                // ROUND(5/12, 4) = 0.4167 for IDTPCV '1'. A missing unit row uses factor 1, and
                // quota rows with no matching items add 0. The statement's result is not checked.
                Persistencia.Conexao.Connection.Execute(comando);
            }
        }

        /// <summary>         
        /// Montagem do pacote para descarrega. Os pedidos serão exportados para posterior descarrega pelo runtime delphi         
        /// </summary>
        public static Boolean Descarregar()
        {
            // All four tables go into one local Ldx_PckEd package. The child filters use a
            // subquery on TMVSCAB, so they pick exactly the items, terms and combos of the headers
            // selected first.
            Ldx_PckEd pacote = new Ldx_PckEd(Persistencia.Conexao.Connection);
            // The enum is concatenated as its int, which gives the same integer text as the
            // ToString calls elsewhere.
            if (!pacote.ExpAnexarTabela("TMVSCAB", " WHERE IDSTS = '"+ (int)ENN_StatusPedido.DESCARREGADO + "' AND IDORCA = '0'"))
            {
                // The first failed attachment ends the method. The package is local, so the caller
                // receives only false.
                return false;
            }

            if (!pacote.ExpAnexarTabela("TMVSITE", " WHERE CDPED IN (SELECT CDPED FROM TMVSCAB WHERE IDSTS = '" + (int)ENN_StatusPedido.DESCARREGADO + "' AND IDORCA = '0')"))
            {
                return false;
            }

            if (!pacote.ExpAnexarTabela("TMVSPRAZOS", " WHERE CDPED IN (SELECT CDPED FROM TMVSCAB WHERE IDSTS = '" + (int)ENN_StatusPedido.DESCARREGADO + "' AND IDORCA = '0')"))
            {
                return false;
            }

            if (!pacote.ExpAnexarTabela("TMVSCOMBPROMPED", " WHERE CDPED IN (SELECT CDPED FROM TMVSCAB WHERE IDSTS = '" + (int)ENN_StatusPedido.DESCARREGADO + "' AND IDORCA = '0')"))
            {
                return false;
            }

            // True only when every attachment succeeded.
            return true;
        }

        public override int Insert()
        {
            // The log level is forced to DETALHADO for these messages.
            MDN_GlobalVars.SetaNivelLogDesejado(Ldx_Log.EN_NiveisLog.DETALHADO);
            MDN_GlobalVars.EscreveLogGeral("/////////// ------------- ///////////", Ldx_Log.EN_NiveisLog.DETALHADO);
            MDN_GlobalVars.EscreveLogGeral("MD_Pedido.Insert() - Inicio Equipe Descarga", Ldx_Log.EN_NiveisLog.DETALHADO);
            MDN_GlobalVars.EscreveLogGeral("MD_Pedido.Insert() - Grava código da equipe de descarga: " + MDN_GlobalVars.Usuario.Equipe.Codigo, Ldx_Log.EN_NiveisLog.DETALHADO);
            // Reads the logged-in user's team code, so MDN_GlobalVars.Usuario and its Equipe must
            // be set before inserting; any previous value of CodEqpDescPedido is replaced.
            this.CodEqpDescPedido = MDN_GlobalVars.Usuario.Equipe.Codigo;
            MDN_GlobalVars.EscreveLogGeral("MD_Pedido.Insert() - Código da equipe de descarga a ser gravado: " + this.CodEqpDescPedido, Ldx_Log.EN_NiveisLog.DETALHADO);
            MDN_GlobalVars.EscreveLogGeral("MD_Pedido.Insert() - Fim Equipe Descarga", Ldx_Log.EN_NiveisLog.DETALHADO);
            // Afterwards the level is set to NENHUM, not restored to whatever it was before.
            MDN_GlobalVars.SetaNivelLogDesejado(Ldx_Log.EN_NiveisLog.NENHUM);
            // Replaces Imei with the device identifier just before the base class inserts the row.
            this.Imei = MD_GlobalVars.ObtemImeiEquipamento();
            return base.Insert();            
        }

        /// <summary>         
        /// Montagem do pacote para descarrega. Os pedidos serão exportados para posterior descarrega pelo runtime delphi         
        /// </summary>
        public static Boolean Descarregar(ref MDN_LdxZFX descarga)
        {            
            // Same four tables and filters as the other overload, written into the caller's
            // MDN_LdxZFX with the "LDXED" argument; the caller's object keeps whatever was
            // attached before a failure.
            if (!descarga.Export_Attach_Table("TMVSCAB", "WHERE IDSTS = '" + (int)ENN_StatusPedido.DESCARREGADO + "' AND IDORCA = '0'", "LDXED"))
            {
                return false;
            }
            if (!descarga.Export_Attach_Table("TMVSITE", "WHERE CDPED IN (SELECT CDPED FROM TMVSCAB WHERE IDSTS = '" + (int)ENN_StatusPedido.DESCARREGADO + "' AND IDORCA = '0')", "LDXED"))
            {
                return false;
            }

            if (!descarga.Export_Attach_Table("TMVSPRAZOS", "WHERE CDPED IN (SELECT CDPED FROM TMVSCAB WHERE IDSTS = '" + (int)ENN_StatusPedido.DESCARREGADO + "' AND IDORCA = '0')", "LDXED"))
            {
                return false;
            }

            if (!descarga.Export_Attach_Table("TMVSCOMBPROMPED", "WHERE CDPED IN (SELECT CDPED FROM TMVSCAB WHERE IDSTS = '" + (int)ENN_StatusPedido.DESCARREGADO + "' AND IDORCA = '0')", "LDXED"))
            {
                return false;
            }

            // True only when all four tables were attached.
            return true;
        }

        /// <summary>
        /// Retorna se existe pedido minimizado
        /// </summary>
        /// <returns></returns>
        public static Boolean ExistePedidoMinimizado()
        {
            string SQL;

            // Counts only MINIMIZADO, with no budget filter; ABERTO orders are not included,
            // unlike ExistePedidoAbertoMinimizado.
            SQL = " SELECT CDPED" +
                  " FROM TMVSCAB" +
                  " WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "'";

            return (Persistencia.Conexao.Connection.Select(SQL));

        }

        /// <summary>
        /// Retorna todos os pedidos abertos minimizados
        /// </summary>
        /// <returns></returns>
        public static Ldx_DbDataTable SelecionaPedidosAbertosMinimizados()
        {
            string SQL;

            // ABERTO and MINIMIZADO both count as open minimized orders here, as in the two
            // methods below.
            SQL = "   SELECT CAB.CDPED  AS CDPED, " +
                  "            CAB.VLPED  AS VLPED," +
                  "            CAB.VLFINA AS VLFINA," +
                  "           CLI.DSRAZ  AS DSRAZ, " +
                         Persistencia.Conexao.Connection.DateTimeUnixToDateTime("CAB.DTPED")  + " AS DTPED " +
                  "     FROM TMVSCAB CAB INNER JOIN " +
                  "           TMVOCLI CLI ON (CLI.CDCL = CAB.CDCL)" +
                  "     WHERE CAB.IDSTS IN" +
                  "('" + ((int)ENN_StatusPedido.ABERTO ).ToString() + "', " +
                   "'" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "') " +
                  " ORDER BY CAB.DTPED ";

            // DTPED is converted in SQL by the connection's DateTimeUnixToDateTime, and the
            // callback declares that column as DateTime. The inner join drops orders whose client
            // is no longer in TMVOCLI.
            return (Persistencia.Conexao.Connection.SelectTable(SQL, "TMVSCAB", ConfiguraColunaDataPedido));
        }

        /// <summary>
        /// Coloca como datetime a coluna que vem como string nos bancos
        /// </summary>
        /// <param name="DT"></param>
        private static void ConfiguraColunaDataPedido(Ldx_DbDataTable DT)
        {
            // The column name must stay equal to the DTPED alias in the query above; DateTime.Now
            // is passed as the column default.
            DT.AddCollumn("DTPED", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Duplica as aspas simples de um valor usado em comando SQL
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        private static string EscapaSql(string valor)
        {
            // Doubles each single quote, so "12'3" becomes "12''3" and the literal ends only where
            // the SQL text ends it. Null is returned as null, and concatenating null into a query
            // gives the empty literal ''. Nothing else is altered.
            return (valor == null) ? valor : valor.Replace("'", "''");
        }

        /// <summary>
        /// Retorna os pedidos abertos minimizados numa ldx_dbdatatable
        /// </summary>
        /// <returns></returns>
        public Ldx_DbDataTable ListaPedidosAbertosMinimizados()
        {
            string SQL;

            // DSPED joins the code and company name with " - ", so order 15 shows as "15 - "
            // followed by DSRAZ. Ordering casts CDPED to INTEGER so "9" comes before "10", which
            // text order would reverse.
            SQL = "   SELECT CAB.CDPED AS CDPED, " +
                  "          CAB.CDPED || ' - ' || CLI.DSRAZ AS DSPED" +
                  "     FROM TMVSCAB CAB INNER JOIN " +
                  "           TMVOCLI CLI ON(CAB.CDCL = CLI.CDCL)" +
                  "     WHERE CAB.IDSTS IN " +
                  "('" + ((int)ENN_StatusPedido.ABERTO ).ToString() + "', " +
                   "'" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "') ORDER BY CAST(CAB.CDPED AS INTEGER)";

            // No client-less orders appear, since the inner join requires a TMVOCLI row.
            return (Persistencia.Conexao.Connection.SelectTable(SQL));
        }

        /// <summary>
        /// Retorna se existe pedido aberto minimizado. Se o primeiro parâmetro vier preenchido, não retorna ele
        /// na busca.
        /// </summary>
        /// <param name="codPedido">Pedido</param>
        /// <returns></returns>
        public Boolean ExistePedidoAbertoMinimizado(ref string codPedido)
        {
            bool result = false;
            string SQL;

            SQL = "   SELECT CAB.CDPED " +
                  "     FROM TMVSCAB CAB " +
                  "     WHERE CAB.IDSTS IN " +
                  "('" + ((int)ENN_StatusPedido.ABERTO).ToString() + "', " +
                  "'" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "')";

            // codPedido is both input and output: when filled, that order is excluded from the
            // search. Example: orders 3, 7 and 12 open with "3" passed in give "7" and true; with
            // only 3 open, "" and false.
            if (!string.IsNullOrEmpty(codPedido))
            {
                SQL = SQL + " AND CAB.CDPED <> '" + EscapaSql(codPedido) + "'";
            }

            // The ordering is appended after the optional exclusion so the SQL stays valid either
            // way.
            SQL = SQL + " ORDER BY CAST(CAB.CDPED AS INTEGER)";

            // Cleared before querying, so the caller gets "" whenever nothing else is found.
            codPedido = "";
            Ldx_DbDataTable DT = Persistencia.Conexao.Connection.SelectTable(SQL);
            if (!DT.IsEmpty)
            {
                // Takes the first row, the lowest order number under the integer ordering.
                codPedido = DT.FieldByName("CDPED").AsString;
                result = true;
            }

            // The table is released before returning; only the code text escapes.
            DT.Dispose();
            DT = null;

            return result;           
        }

        /// <summary>
        /// Executa a manutenção dos pedidos abertos mimnimizados. O que estiver fora de alguma restrição será deletado
        /// </summary>
        /// <returns></returns>
        public static void ExecutaManutencaoPedidoMinimizado()
        {
            //Verifica se possui tabela tmvscab no dispositivo
            if (Persistencia.Conexao.Connection.ExistTable("TMVSCAB"))
            {
                //Faz a exlusão caso o cliente nao esteja mais na tmvocli
                string SQL = " DELETE FROM TMVSITE " +
                      " WHERE CDPED IN" +
                      "(SELECT CDPED " +
                      "  FROM TMVSCAB " +
                      "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                      "   AND CDCL NOT IN" +
                      "(SELECT CDCL FROM TMVOCLI))";
                // Child rows go first because their subquery finds the orders through TMVSCAB;
                // deleting the header first would leave nothing for these deletes to match.
                // Statement results are not checked.
                Persistencia.Conexao.Connection.Execute(SQL);

                SQL = " DELETE FROM TMVSPRAZOS " +
                      " WHERE CDPED IN" +
                      "(SELECT CDPED " +
                      "  FROM TMVSCAB " +
                      "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                      "   AND CDCL NOT IN" +
                      "(SELECT CDCL FROM TMVOCLI))";
                Persistencia.Conexao.Connection.Execute(SQL);

                SQL = " DELETE FROM TMVSITEDESEJO " +
                      " WHERE CDPED IN" +
                      "(SELECT CDPED " +
                      "  FROM TMVSCAB " +
                      "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                      "   AND CDCL NOT IN" +
                      "(SELECT CDCL FROM TMVOCLI))";
                Persistencia.Conexao.Connection.Execute(SQL);

                SQL = " DELETE FROM TMVSCAB" +
                       " WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                       "  AND CDCL NOT IN" +
                       "(SELECT CDCL FROM TMVOCLI)";
                // The header goes last in the client pass, removing every minimized order whose
                // CDCL is no longer in TMVOCLI.
                Persistencia.Conexao.Connection.Execute(SQL);

                //Faz a exlusão caso a equipe nao esteja mais na tmvseqp
                SQL = " DELETE FROM TMVSITE " +
                      " WHERE CDPED IN" +
                      "(SELECT CDPED " +
                      "  FROM TMVSCAB " +
                      "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                      "   AND CDEQP NOT IN" +
                      "(SELECT CDEQP FROM TMVSEQP))";
                // Second pass by team, in the same child-then-header order. Orders removed by the
                // client pass no longer match.
                Persistencia.Conexao.Connection.Execute(SQL);

                SQL = " DELETE FROM TMVSPRAZOS " +
                      " WHERE CDPED IN" +
                      "(SELECT CDPED " +
                      "  FROM TMVSCAB " +
                      "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                      "   AND CDEQP NOT IN" +
                      "(SELECT CDEQP FROM TMVSEQP))";
                Persistencia.Conexao.Connection.Execute(SQL);

                SQL = " DELETE FROM TMVSITEDESEJO " +
                      " WHERE CDPED IN" +
                      "(SELECT CDPED " +
                      "  FROM TMVSCAB " +
                      "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                      "   AND CDEQP NOT IN" +
                      "(SELECT CDEQP FROM TMVSEQP))";
                Persistencia.Conexao.Connection.Execute(SQL);
                
                SQL = " DELETE FROM TMVSCOMBPROMPED " +
                      " WHERE CDPED IN" +
                      "(SELECT CDPED " +
                      "  FROM TMVSCAB " +
                      "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                      "   AND CDEQP NOT IN" +
                      "(SELECT CDEQP FROM TMVSEQP))";
                // This pass also clears promotional combos before the header.
                Persistencia.Conexao.Connection.Execute(SQL);

                SQL = " DELETE FROM TMVSCAB" +
                      " WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " +
                      "  AND CDEQP NOT IN" +
                      "(SELECT CDEQP FROM TMVSEQP)";
                // Removes minimized headers whose CDEQP is no longer in TMVSEQP.
                Persistencia.Conexao.Connection.Execute(SQL);


                SQL = " UPDATE TMVSCAB" +
                      "    SET IDATCB = '1'" +
                      "  WHERE IDSTS = '" + ((int)ENN_StatusPedido.MINIMIZADO).ToString() + "' " ;
                // Every minimized order that survived both passes gets IDATCB = '1', which
                // IdfAtualizaCabecalhoPedido reads as true.
                Persistencia.Conexao.Connection.Execute(SQL);
            }
        }

        /// <summary>
        /// Carrega a tabela temporária no dispositivo com os modelos de pedido e seus itens
        /// </summary>
        /// <param name="nomeTabela">Nome da tabela temporária</param>
        /// <returns></returns>
        public static Boolean CriaTabela(string nomeTabela)
        {
            // Defines a table with the caller's name whose columns are the ones mapped in the
            // constructor, so the model can read it through the public constructor's table
            // argument.
            Ldx_EngineTable TAB = new Ldx_EngineTable(Persistencia.Conexao.Connection, nomeTabela);

            // Only CDPED passes true as the seventh argument. Codes are generally 25 characters,
            // flags 1 character, and amounts Decimal 15 with 4 places.
            TAB.AddField(new Ldx_Field("CDPED", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", true, false));
            TAB.AddField(new Ldx_Field("CDCL", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDFRM", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDCNPG", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("DTPED", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("DTDESE", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("DTFAT", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("VLPED", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDORVE", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDCANA", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDSET", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDINCO", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDLIST", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDESVE", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDGRPC", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDTPDO", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDCEN", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDCLRE", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("IDTPPE", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("IDFTDE", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDEMP", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDFILI", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDPRIO", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("DSOBSI", Ldx_Enum.DataTypes.Char, 256, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("DSOBSN", Ldx_Enum.DataTypes.Char, 100, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("NRORCP", Ldx_Enum.DataTypes.Char, 25, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("CDPDOR", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("IDFRET", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("QTITPD", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDTPPD", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDTAB", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            // One character wide with an empty default, so the status integer text written by
            // IdfStatus must fit a single character.
            TAB.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.Char, 1, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("CDMW", Ldx_Enum.DataTypes.Char, 39, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("VLDSPP", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDCP1", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDCP2", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDCP3", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDCP4", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDCP5", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("VLFRPD", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("IDORCA", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("VLFINA", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            // Default "1", matching the field default and the value the NumColunaPrecos setter
            // falls back to.
            TAB.AddField(new Ldx_Field("CDCLPR", Ldx_Enum.DataTypes.Decimal, 10, 0, true, "1", false, false));
            TAB.AddField(new Ldx_Field("DSOBS2", Ldx_Enum.DataTypes.Char, 100, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("CDTRAN", Ldx_Enum.DataTypes.Char, 25, 0, false, "0", false, false));
            TAB.AddField(new Ldx_Field("IDCOIN", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDCBPR", Ldx_Enum.DataTypes.Char, 25, 0, false, "0", false, false));
            TAB.AddField(new Ldx_Field("IDCTPE", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDPEBR", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("IDFORT", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("DTFECH", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDSCA", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDCNPR", Ldx_Enum.DataTypes.Char, 25, 0, false, "0", false, false));
            TAB.AddField(new Ldx_Field("VLINCE", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            TAB.AddField(new Ldx_Field("DSEMPD", Ldx_Enum.DataTypes.Char, 50, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("CDEENT", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDMTTP", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCCMVD", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDSCS", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("VLDSCS", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("VLLAT", Ldx_Enum.DataTypes.Char, 25, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("VLLONG", Ldx_Enum.DataTypes.Char, 25, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("CDENDE", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDPREP", Ldx_Enum.DataTypes.Char, 25, 0, false, "0", false, false));
            TAB.AddField(new Ldx_Field("DSIMEI", Ldx_Enum.DataTypes.Char, 25, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("CDEQPD", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("VLMGPD", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("DSEMOR", Ldx_Enum.DataTypes.Char, 50, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("VLCMVP", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("IDATCB", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));            
            TAB.AddField(new Ldx_Field("VLDSGL", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDROT", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            //Email para os pedidos
            TAB.AddField(new Ldx_Field("DSEMPP", Ldx_Enum.DataTypes.Char, 500, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("DSEMPO", Ldx_Enum.DataTypes.Char, 500, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("IDCOMP", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDCMD", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            TAB.AddField(new Ldx_Field("CDMOFR", Ldx_Enum.DataTypes.Char, 25, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("IDSTAP", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("DSMGAP", Ldx_Enum.DataTypes.Char, 300, 0, false, "", false, false));
            TAB.AddField(new Ldx_Field("IDDSAP", Ldx_Enum.DataTypes.Char, 1, 0, true, "0", false, false));
            TAB.AddField(new Ldx_Field("PCDCAP", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            


            // The result depends only on OpenUpgradeTable; the definition object is disposed on
            // both paths.
            if (!TAB.OpenUpgradeTable())
            {
                TAB.Dispose();
                return false;
            }

            TAB.Dispose();
            return true;

        }

        /// <summary>
        /// Gera o arquivo para impressão do pedido/orçamento.
        /// </summary>
        /// <param name="codigoPedido"></param>
        /// <param name="modeloImpressora"></param>
        /// <param name="caminhoArquivo"></param>
        /// <param name="mensagemErro"></param>
        /// <returns></returns>
        public static Boolean GerarArquivoImpressao(string codigoPedido, ENN_ModeloImpressora modeloImpressora, ref String caminhoArquivo, ref String mensagemErro)
        {
            // The order is loaded through MD_PedidoMD1 before anything else. Output always goes to
            // impressao.tmp in the temp directory, and that path is returned through
            // caminhoArquivo even when a later step fails.
            var pedido = new MD_PedidoMD1(codigoPedido);
            caminhoArquivo = MDN_Diretorios.DirTemp + "impressao.tmp";

            // Text is written with the Windows-1252 codepage through the chosen printer model.
            MDN_EscPosPrinter Escpos = new MDN_EscPosPrinter(modeloImpressora, ENN_Codificacao.WESTERN_1252, caminhoArquivo);

            if (!Escpos.IniciarImpressao(ref mensagemErro))
            {
                // The printer's own message is kept after a fixed prefix.
                mensagemErro = "Não foi possível criar o arquivo temporário para impressão. Erro:" + mensagemErro;
                return false;
            }

            // Leopardo_A7 keeps its default font; every other model is first switched to the small
            // font, and a failure there ends the method.
            if (modeloImpressora != ENN_ModeloImpressora.Leopardo_A7)
            {
                if (!Escpos.AtivarTamanhoFontePequeno(ref mensagemErro))
                    return false;
            }

            // The profile flag selects the summary layout when true and the standard layout
            // otherwise; both write through the same printer object and message.
            if (!MDN_GlobalVars.ParametrosPerfil.IdfImpressaoModeloResumido)
            {
                // imprime o modelo padrão de impressão
                if (!pedido.ModeloPadraoImpressao(ref Escpos, ref mensagemErro))
                    return false;
            }

            else if (!pedido.ModeloResumidoImpressao(ref Escpos, ref mensagemErro))
                return false;

            // Five lines holding a single space end the document; any failed write stops with
            // false.
            for (int x = 0; x < 5; x++)
            {
                if (!Escpos.EscreverLinha(" ", ref mensagemErro))
                    return false;
            }

            // Finalizar is reached only when every earlier step succeeded.
            Escpos.Finalizar();

            return true;
        }

        #endregion Métodos Estáticos
    }
}
