/*
 * Models one order line, working out its table price, discount and markup limits, quantity-tier
 * discount, debit/credit balance, IPI and ST from the local database and from the profile and
 * global settings in MDN_GlobalVars. The same chain of steps runs when a new line is built
 * (through InicializaItem) and again in Recalcular and AtualizaTabelaPrecos: read the price-book
 * row, build VlrTabela, set the maximum discount and markup, take the debit/credit base, then
 * apply the starting discount. Nearly every method reads and writes the same inherited fields
 * (VlrTabela, VlrTabelaPadrao, VlrVenda, PercDescAcres, PercDescontoMax and others), so each step
 * works on what the previous one left and the call order matters. Validation methods return a bool
 * and pass a message back through a ref string. The remaining helpers are single SQL lookups on
 * order, product, client and history tables.
 */
#region

using System;
using System.Landix;

#endregion

namespace Modelo
{
    /// <summary>
    /// Order line tied to an MD_PedidoMD1. The values it computes live in fields inherited from
    /// MD_PedidoItem plus the cached objects declared below. The Atualiza* methods call one another
    /// to keep VlrTabela, VlrVenda, PercDescAcres, VlrTotal, IPI and ST consistent, so callers
    /// should change prices and quantities only through them and not by setting the fields
    /// directly.
    /// </summary>
    public class MD_PedidoItemMD1 : MD_PedidoItem
    {
        #region Publics

        /// <summary>
        /// The parent order, loaded on first use from CodPedido. The setter copies the order's code
        /// and its commercial policy or discount campaign into this line.
        /// </summary>
        public MD_PedidoMD1 Pedido
        {
            get
            {
                // The header is read from the "TMVSCAB" source the first time it is needed. Later
                // reads return the cached instance, so changes made to the header after that are
                // not seen here until the setter replaces it.
                if (_pedido == null)
                {
                    _pedido = new MD_PedidoMD1(CodPedido, "TMVSCAB");
                    // A commercial policy wins over a discount campaign. The campaign environment
                    // is configured only when this line has no usable policy, so a line never ends
                    // up with both.
                    if (PoliticaComercial != null && !PoliticaComercial.IsEmpty)
                        _pedido.SetaAmbientePoliticaComercial(PoliticaComercial.Codigo);
                    else if (CampanhaDesconto != null && !CampanhaDesconto.IsEmpty)
                        _pedido.SetaAmbienteCampanhaDesconto(CampanhaDesconto.Codigo);
                }
                return _pedido;
            }
            set
            {
                // value must not be null, because its Codigo is read at once. The order code is
                // copied so that later lookups made through CodPedido point at the same order.
                _pedido = value;
                CodPedido = _pedido.Codigo;
                // Same precedence as the getter: a policy on the order is copied when present, and
                // the campaign is copied only when there is no policy.
                if (_pedido.PoliticaComercial != null)
                    PoliticaComercial = _pedido.PoliticaComercial;
                else if (_pedido.CampanhaDesconto != null)
                    CampanhaDesconto = _pedido.CampanhaDesconto;
            }
        }

        /// <summary>
        /// Alternative unit for the current DesUnidade, built on first use from the product code
        /// and derivation. AtualizaUnidadeAlternativa and CalculaDespesaAcessoria replace it
        /// whenever the unit changes.
        /// </summary>
        public MD_UnidadeAlternativa UnidadeAlternativa
        {
            get
            {
                if (_unidadeAlternativa == null)
                    _unidadeAlternativa = new MD_UnidadeAlternativa(Produto.Codigo, Produto.CodDerivacao, DesUnidade);

                return _unidadeAlternativa;
            }
            set
            {
                _unidadeAlternativa = value;
                // Assigning a unit also rewrites DesUnidade, so the stored unit name always
                // matches the conversion object in use.
                DesUnidade = _unidadeAlternativa.DesUnidade;
            }
        }

        public MD_SubstituicaoTributaria SubstituicaoTributaria
        {
            get { return _substituicaoTributaria; }
            set { _substituicaoTributaria = value; }
        }

        /// <summary>
        /// Quantity-tier discount built on first use from the stored tier bounds, the client's
        /// square and region, and the product group and minimum grouping. It reads _pedido directly
        /// and not through Pedido, so the order must already be loaded, either by the constructor
        /// or by the Pedido setter.
        /// </summary>
        internal MD_DescontoQuantidade DescontoQuantidade
        {
            get
            {
                if (_descontoQuantidade == null)
                    _descontoQuantidade = new MD_DescontoQuantidade(_codProduto, _codDerivacao,
                                                                    _nroInicioDescQuant, _nroFimDescQuant,
                                                                    _pedido.Cliente.Praca.Codigo,
                                                                    _pedido.Cliente.CodRegiao, Produto.Grupo.Codigo,
                                                                    Produto.AgrupMinimo);
                return _descontoQuantidade;
            }
            set { _descontoQuantidade = value; }
        }

        /// <summary>
        /// Filled by BuscaValoresPadroes from the price book's IDDSAU column. It is forced to false
        /// under promotion-combo rule "2", when no price-book row is found, or when the initial
        /// sale value setting is anything other than VALOR_TABELA.
        /// </summary>
        public bool AplicaDescontoAutomatico
        {
            get { return _idfAplicaDescontoAutomatico; }
        }

        /// <summary>
        /// True only when branches are in use, IPI is calculated globally, and the order's branch
        /// has IdfNaoCalculaIPI equal to "0" together with IdfRetiraVlrIPI set. When it holds, IPI
        /// is taken out of VlrTabela and AtualizaValorIPI uses VlrTabelaPadrao as its base.
        /// </summary>
        private bool RetiraVlrIPI
        {
            get
            {
                return MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI
                       && (_pedido.Filial.IdfNaoCalculaIPI == "0" && _pedido.Filial.IdfRetiraVlrIPI);
            }
        }

        /// <summary>
        /// Price table of this line, loaded on first use from CodTabelaPreco. AtualizaTabelaPrecos
        /// replaces it whenever the table code changes.
        /// </summary>
        public MD_CadTabelaPrecos TabPreco
        {
            get
            {
                if (_tabPreco == null)
                    _tabPreco = new MD_CadTabelaPrecos(CodTabelaPreco);

                return _tabPreco;
            }
            set { _tabPreco = value; }
        }

        /// <summary>
        /// Exposes the string field _idfTipoDescQuant as the enum EN_TipoDescQuant. The value is
        /// stored as the enum's integer written out as text.
        /// </summary>
        public EN_TipoDescQuant IdfTipoDescQuant
        {
            // int.Parse throws when the stored text is not an integer. The field starts as "0", so
            // a line whose type was never set reads back as enum value 0.
            get { return (EN_TipoDescQuant) int.Parse(_idfTipoDescQuant); }
            set { _idfTipoDescQuant = ((int) value).ToString(); }
        }

        #endregion Publics

        #region Private

        /// <summary>
        /// Starts as an empty substitution object, so AtualizaValorST can read IdfCest and IsEmpty
        /// even when the constructor never built a real one because ST calculation is off.
        /// </summary>
        private MD_SubstituicaoTributaria _substituicaoTributaria = new MD_SubstituicaoTributaria();

        /// <summary>
        /// Set by AtualizaDescontoAcrescimoMaximoBase when the commercial policy supplied the
        /// maximum discount. CalculaDescontoMaximoBase checks it and then leaves that policy value
        /// unchanged, ignoring the extra-discount settings.
        /// </summary>
        private bool PercDescPoComercial;
        private MD_PedidoMD1 _pedido;
        private MD_UnidadeAlternativa _unidadeAlternativa;
        /// <summary>
        /// Average quantity this product sold to the client, filled in the constructor.
        /// AtualizaQuantidadeInicial uses it as the starting quantity in the average-based
        /// branches.
        /// </summary>
        public decimal MediaVenda;

        /// <summary>
        /// Read and replaced by the quantity-tier methods. Clearing it with a fresh empty object,
        /// as RemoverDescontoQuantidade(true) does, makes the next reads report IsEmpty.
        /// </summary>
        private MD_DescontoQuantidade _descontoQuantidade; //objeto recebe os valores de Desconto por Quantidade

        private bool _idfAplicaPercentualTabelaLivro; //determina se é aplicado Encargo da tabela de livro de preço
        private bool _idfAplicaDescontoAutomatico; //determina se é aplicado Desconto automático do livro de preço
        /// <summary>
        /// Promotion rows for this product. BuscaPrecoPromocao keeps them here between the query
        /// and the read of VLPROM, then disposes them before it returns.
        /// </summary>
        private Ldx_DbDataTable DTPROM;
        /// <summary>
        /// PCTAB percentage from the price book. AtualizaValorTabela adds it to VlrTabela instead
        /// of the payment-condition charge when IDTBCO equals 1.
        /// </summary>
        private decimal PercentualTabelaLivro;
        /// <summary>
        /// PCIMPF percentage from the price book. It is added to VlrTabela and to any promotional
        /// price when the personal-tax setting is on and the client's IdfTipoPessoa is "F".
        /// </summary>
        private decimal PercentualImpPessoaFisica;
        private MD_CadTabelaPrecos _tabPreco;
        /// <summary>
        /// Text form of EN_TipoDescQuant, written through the IdfTipoDescQuant property. Derived
        /// classes can see it because it is protected.
        /// </summary>
        protected string _idfTipoDescQuant = "0";

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a line with no loading or calculation. The Pedido-dependent members then work
        /// only after Pedido has been assigned.
        /// </summary>
        public MD_PedidoItemMD1()
        {
        }

        /// <summary>
        /// Loads the line through the base constructor from order, product and derivation. It then
        /// wires up the order, the optional payment condition, the ST settings and the sales
        /// average. A line that IsEmpty reports as not yet stored gets a full initial calculation
        /// as well.
        /// </summary>
        public MD_PedidoItemMD1(MD_PedidoMD1 pedido, String codProduto, string codDerivacao, bool mediaVendasAnteriores, string codCondPgto)
            : base(pedido.Codigo, codProduto, codDerivacao)
        {
            // Must come first, because every later step reads Pedido, its client and its branch.
            // The setter also copies the policy or campaign onto the line.
            Pedido = pedido;
            // Under setting "1" each line carries its own payment condition built from
            // codCondPgto. Otherwise the methods below fall back to the order's payment condition.
            if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                CondicaoPagamento = new MD_CondicaoPagamento(codCondPgto);
            }


            // SIM_PADRAO builds the ST rule by client state and product tax code with
            // ESTADO_ORIGEM. The branch state is passed only when branches are used and the
            // branch's DescricaoUF is not "0". Otherwise an empty string is passed.
            if ((MDN_GlobalVars.ParametrosGlobais.IdfCalculaST == EN_Calculo_Sub_Tribu.SIM_PADRAO))
            {
                _substituicaoTributaria = new MD_SubstituicaoTributaria(Pedido.Cliente.UfPrincipal, Produto.CodTributacaoFiscal, (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && Pedido.Filial.DescricaoUF!= "0" ? pedido.Filial.DescricaoUF: ""),
                    EN_TipoSubstituicao.ESTADO_ORIGEM);
            }
            else if ((MDN_GlobalVars.ParametrosGlobais.IdfCalculaST == EN_Calculo_Sub_Tribu.SIM_ICMS_ST))
            {
                // SIM_ICMS_ST uses the client's substitution group. With no usable branch state
                // the GRUPO_SUBSTITUICAO overload is chosen, and with a branch state that state is
                // passed instead. If neither applies, the empty object from the field initializer
                // stays in place.
                if(!MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais || MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && pedido.Filial.DescricaoUF == "0")
                    _substituicaoTributaria = new MD_SubstituicaoTributaria(Pedido.Cliente.UfPrincipal, Produto.CodTributacaoFiscal, pedido.Cliente.CodGrupoTributst, EN_TipoSubstituicao.GRUPO_SUBSTITUICAO);
                else if(MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && pedido.Filial.DescricaoUF != "0")
                    _substituicaoTributaria = new MD_SubstituicaoTributaria(Pedido.Cliente.UfPrincipal, Produto.CodTributacaoFiscal, pedido.Cliente.CodGrupoTributst, pedido.Filial.DescricaoUF);
            }

            // The whole-history average is taken when the caller asks for it. Otherwise the
            // windowed average is taken only when a window size is set and IdfTipoTroca is "0". In
            // any other case MediaVenda stays at zero.
            if (mediaVendasAnteriores)
            {
                MediaVenda = MediaVendaProdutoVendaAnteriores();
            }
            else if (MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca > 0 &&
                     MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "0")
            {
                MediaVenda = MediaVendaProduto();
            }

            // Only a line that IsEmpty reports as new gets starting quantity, prices and
            // discounts. A line loaded with data keeps its stored values.
            if (IsEmpty)
                InicializaItem(mediaVendasAnteriores);
        }

        /// <summary>
        /// Runs the first-time pricing chain in a fixed order. Quantity is set before prices
        /// because discount tiers and totals depend on it. The price book is read before the table
        /// value is built from it. Limits come before the debit/credit base, and the starting
        /// discount comes last. Header descriptors are copied at the end.
        /// </summary>
        private void InicializaItem(bool mediaVendasAnteriores)
        {
            // Uses MediaVenda, so the constructor has to compute the average before this runs.
            AtualizaQuantidadeInicial(mediaVendasAnteriores);
            // Loads the price, maximum discount and markup, price-book percentages and
            // auto-discount flag that AtualizaValorTabela and the limit methods read next.
            BuscaValoresPadroes();
            AtualizaValorTabela();
            // Can already call AtualizaDesconto, for an automatic policy discount, before
            // AtualizaDescontoInicial runs.
            CalculaAtualizaDescontoAcrescimoMax();
            AtualizaValorTabelaDebitoCredito();
            // Sets PercDescAcres and VlrVenda according to the initial sale value setting, or from
            // the campaign tier when the order is on a campaign.
            AtualizaDescontoInicial();

            //só da desconto automatico do livro qdo não for bonificacao ou for com a config 'Desconto na bonificação pela Planilha:' = '1'
            if (Pedido.CondicaoPagamento.IdfTipo != "B" ||
                (Pedido.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "0"))
            {
                // The suggested discount overrides the starting discount only when the
                // suggestive-discount flag is on, a non-zero suggestion exists, and the order is
                // not on a discount campaign.
                if (MDN_GlobalVars.ParametrosPerfil.idfDescontoSugestivo && (_percDescontoSugerido != 0M) && !Pedido.IsCampanhaDesconto)
                    AtualizaDesconto(_percDescontoSugerido);
            }

            // Margin is computed only under the profile flag, and after the final VlrVenda is
            // known, because the margin formula depends on it.
            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                CalculaMargemBrutaItem();

            // Copies company, branch, unit, ERP code and product descriptions onto the line so
            // they are present when it is stored.
            CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa;
            CodFilial  = Pedido.Filial.Codigo;
            DesUnidade = Produto.DesUnidade;
            CodInfERP = Produto.CodInfERP;
            DescricaoProduto = Produto.Descricao;
            DescricaoDerivacao = Produto.DescricaoDerivacao;
        }


        #endregion

        #region Novos

        /// <summary>
        /// Chooses the starting quantity, checking in order: whole-history average, windowed
        /// average for order types "N" or "G", the campaign's highest tier, and finally one unit or
        /// the minimum grouping. Each branch calls AtualizaQuantidade without IPI/ST and returns at
        /// once.
        /// </summary>
        public void AtualizaQuantidadeInicial(bool mediaVendasAnteriores)
        {
            decimal qtdMaiorFaixa = 0.0000M;
            MD_CadTabelaPrecos tabPreco;

            // Under order-level table selection the order's table decides whether the minimum
            // grouping applies. Otherwise this line's own table decides.
            if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                tabPreco = Pedido.TabPreco;
            else
                tabPreco = TabPreco;

            if (mediaVendasAnteriores)
            {
                // When a minimum grouping exists, the average is rounded up to the next multiple
                // of it. Example: average 30 with grouping 12 starts at 36.
                AtualizaQuantidade(Produto.AgrupMinimo != 0 ? AgrupamentoMinimoProximoMultiplo(MediaVenda) : MediaVenda, false);
                return;
            }

            // Average-based start needs a window size, the flag to show average quantity,
            // IdfTipoTroca "0", and an order payment type of "N" or "G".
            if (MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca > 0 &&
                MDN_GlobalVars.ParametrosPerfil.IdfApresentaMediaVendaQtd &&
                MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "0" &&
                (Pedido.CondicaoPagamento.IdfTipo == "N" || Pedido.CondicaoPagamento.IdfTipo == "G"))
            {
                // On a campaign the quantity of the campaign's highest tier for the product's
                // priority element takes precedence over the average. ElementoCampanha is stored
                // here for AtualizaDescontoInicial.
                if (Pedido.IsCampanhaDesconto)
                {
                    string codElemento = MD_CampanhaDescontoElemento.ObtemCodigoElementoPrioritarioProdutoParticipa(Pedido.CampanhaDesconto, Produto);
                    ElementoCampanha = new MD_CampanhaDescontoElemento(CampanhaDesconto, codElemento);
                    qtdMaiorFaixa = MD_CampanhaDescontoQuantidade.MaiorFaixaQtde(Pedido.CampanhaDesconto.Codigo, codElemento);
                    if (qtdMaiorFaixa > 0)
                    {
                        AtualizaQuantidade(qtdMaiorFaixa, false);
                        return;
                    }
                }

                // Rounding to the grouping happens only when the product has a grouping, the
                // payment condition honours it, and the chosen price table also honours it.
                bool consideraAgrupMedia = Produto.AgrupMinimo != 0 && Pedido.CondicaoPagamento.IdfConsideraAgrupMinimo && tabPreco.IdfConsideraAgrupMin;
                AtualizaQuantidade(consideraAgrupMedia ? AgrupamentoMinimoProximoMultiplo(MediaVenda) : MediaVenda, false);
                return;
            }

            if (Pedido.IsCampanhaDesconto)
            {
                string codElemento = MD_CampanhaDescontoElemento.ObtemCodigoElementoPrioritarioProdutoParticipa(Pedido.CampanhaDesconto, Produto);
                ElementoCampanha = new MD_CampanhaDescontoElemento(CampanhaDesconto, codElemento);
                // Same campaign lookup as above, reached when the average-based branch was
                // skipped.
                qtdMaiorFaixa = MD_CampanhaDescontoQuantidade.MaiorFaixaQtde(Pedido.CampanhaDesconto.Codigo, codElemento);
                if (qtdMaiorFaixa > 0)
                {
                    AtualizaQuantidade(qtdMaiorFaixa, false);
                    return;
                }

                bool consideraAgrupCampanha = Produto.AgrupMinimo != 0 && Pedido.CondicaoPagamento.IdfConsideraAgrupMinimo && tabPreco.IdfConsideraAgrupMin;
                // AgrupamentoMinimoProximoMultiplo(1) returns the grouping itself, so under
                // grouping 6 a campaign line with no tier starts at 6. Otherwise it starts at 1.
                AtualizaQuantidade(consideraAgrupCampanha ? AgrupamentoMinimoProximoMultiplo(1M) : 1M, false);
                return;
            }

            // Default start: one unit, or the minimum grouping when product, payment condition and
            // table all honour it.
            bool consideraAgrup = Produto.AgrupMinimo != 0 && Pedido.CondicaoPagamento.IdfConsideraAgrupMinimo && tabPreco.IdfConsideraAgrupMin;
            AtualizaQuantidade(consideraAgrup ? AgrupamentoMinimoProximoMultiplo(Produto.AgrupMinimo) : 1M, false);
        }

        /// <summary>
        /// Recomputes prices, limits, unit conversion, quantity-tier discount and debit/credit for
        /// a line that already exists, rebuilds the ST rule, and optionally stores the line.
        /// Returns true when saving was not requested or when Update reports at least one affected
        /// row.
        /// </summary>
        public bool Recalcular(bool salvaBanco)
        {
            BuscaValoresPadroes();
            AtualizaValorTabela();

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
            {
                if (String.IsNullOrEmpty(DesUnidade))
                    DesUnidade = Produto.DesUnidade;

                // The unit step runs after AtualizaValorTabela because it derives VlrTabela from
                // VlrTabelaPadrao. A blank unit is first reset to the product's base unit.
                AtualizaUnidadeAlternativa(DesUnidade, true);
            }

            CalculaAtualizaDescontoAcrescimoMax();
            AtualizaValorTabelaDebitoCredito();
            // Must follow the debit/credit base, because applying or removing the tier rewrites
            // VlrTabela and VlrVenda and then takes the base again.
            ReAplicaDescontoQuantidade();
            AtualizaValorDebitoCredito();

            // Keeps the branch code in step with the order's current branch before saving.
            CodFilial = Pedido.Filial.Codigo;

            // The ST rule is rebuilt with the same branch logic as the constructor, so a change of
            // client, branch or product tax code takes effect on recalculation.
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST == EN_Calculo_Sub_Tribu.SIM_PADRAO)
            {
                _substituicaoTributaria = new MD_SubstituicaoTributaria(Pedido.Cliente.UfPrincipal, Produto.CodTributacaoFiscal, (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && Pedido.Filial.DescricaoUF != "0" ? Pedido.Filial.DescricaoUF : ""),
                    EN_TipoSubstituicao.ESTADO_ORIGEM);
            }
            else if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST == EN_Calculo_Sub_Tribu.SIM_ICMS_ST)
            {
                if (!MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais || MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && Pedido.Filial.DescricaoUF == "0")
                    _substituicaoTributaria = new MD_SubstituicaoTributaria(Pedido.Cliente.UfPrincipal, Produto.CodTributacaoFiscal, Pedido.Cliente.CodGrupoTributst, EN_TipoSubstituicao.GRUPO_SUBSTITUICAO);
                else if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && Pedido.Filial.DescricaoUF != "0")
                    _substituicaoTributaria = new MD_SubstituicaoTributaria(Pedido.Cliente.UfPrincipal, Produto.CodTributacaoFiscal, Pedido.Cliente.CodGrupoTributst, Pedido.Filial.DescricaoUF);
            }

            // With salvaBanco false, Update is never called because of short-circuit evaluation.
            return !salvaBanco || Update() > 0;
        }

        /// <summary>
        /// Maps a price column number to a price-book column name used in the SELECT of
        /// BuscaValoresPadroes. Example: 3 gives "VLPR3".
        /// </summary>
        public static string BuscaDesColunaPrecos(int codColunaPreco)
        {
            switch (codColunaPreco)
            {
                case 1:
                    return "VLPR1";
                case 2:
                    return "VLPR2";
                case 3:
                    return "VLPR3";
                case 4:
                    return "VLPR4";
                case 5:
                    return "VLPR5";
                case 6:
                    return "VLPR6";
                case 7:
                    return "VLPR7";
                case 8:
                    return "VLPR8";
                // Any number outside 1 to 8, including 0 and negatives, falls back to the first
                // price column.
                default:
                    return "VLPR1";
            }
        }

        /// <summary>
        /// Reads the price-book row for the product, derivation and table, filling table price,
        /// standard price, price without offer, maximum discount and markup, the book and
        /// personal-tax percentages, and the two flags.
        /// </summary>
        private void BuscaValoresPadroes()
        {
            // The line's own table is used for table types "3" or "6" with item-level selection,
            // or for type "5". Any other case uses the order's table.
            bool tabelaDoItem = ((MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6") &&
                                 MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM) ||
                                MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5";

            // The price columns come from the order when the payment condition is chosen at order
            // level (setting "0"). Otherwise they come from the column numbers of this line's
            // payment condition through BuscaDesColunaPrecos.
            string sql = " SELECT PCDSMX, " +
                         "        PCACMX, " +
                         (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0"
                              ? Pedido.DesColunaPrecos + " AS PRECO, "
                              : BuscaDesColunaPrecos(CondicaoPagamento.CodColunaPreco) + " AS PRECO , ") +
                         (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0"
                              ? Pedido.DesColunaPrecosSemOferta + " AS PRECOSEMOFERTA, "
                              : BuscaDesColunaPrecos(CondicaoPagamento.CodColunaPrecoSemOferta) + " AS PRECOSEMOFERTA, ") +
                         "        IDDSAU, " +
                         "         IDTBCO, " +
                         "         PCTAB, " +
                         "          PCIMPF " +
                         "   FROM TMVOLIVRO " +
                         " WHERE CDPROD = '" + Produto.Codigo + "'" +
                         "    AND CDDRV  = '" + Produto.CodDerivacao + "' " +
                         (tabelaDoItem
                              ? "   AND CDTAB  = '" + CodTabelaPreco + "' "
                              : "   AND CDTAB  = '" + Pedido.CodTabelaPreco + "' ");

            // Only the first row is read, so with several matching book rows the database's row
            // order decides.
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                // Under rounding of all calculations every value is rounded to the configured
                // decimal places as it is read. Otherwise the raw values are kept.
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                {
                    VlrTabela = dr.FieldByName("PRECO").Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    VlrPrecoPadrao = dr.FieldByName("PRECO").Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    VlrTabelaSemOferta = dr.FieldByName("PRECOSEMOFERTA").Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    // PCDSMX seeds both the base and the final maximum discount. The limit methods
                    // that run next may replace either one.
                    PercDescontoMaxBase = dr.FieldByName("PCDSMX").Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    PercDescontoMax = dr.FieldByName("PCDSMX").Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    PercAcrescimoMax = dr.FieldByName("PCACMX").Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    PercentualTabelaLivro = dr.FieldByName("PCTAB").Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    PercentualImpPessoaFisica = dr.FieldByName("PCIMPF").Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }
                else
                {
                    VlrTabela = dr.FieldByName("PRECO").AsDecimal;
                    VlrPrecoPadrao = dr.FieldByName("PRECO").AsDecimal;
                    VlrTabelaSemOferta = dr.FieldByName("PRECOSEMOFERTA").AsDecimal;
                    PercDescontoMaxBase = dr.FieldByName("PCDSMX").AsDecimal;
                    PercDescontoMax = dr.FieldByName("PCDSMX").AsDecimal;
                    PercAcrescimoMax = dr.FieldByName("PCACMX").AsDecimal;
                    PercentualTabelaLivro = dr.FieldByName("PCTAB").AsDecimal;
                    PercentualImpPessoaFisica = dr.FieldByName("PCIMPF").AsDecimal;
                }

                // Promotion-combo rule "2" turns the book's automatic discount off. Otherwise
                // IDDSAU equal to "1" turns it on.
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                    _idfAplicaDescontoAutomatico = false;
                else
                    _idfAplicaDescontoAutomatico = dr.FieldByName("IDDSAU").AsString == "1";

                // Decides in AtualizaValorTabela whether PCTAB or the payment-condition charge is
                // added to the table price.
                _idfAplicaPercentualTabelaLivro = dr.FieldByName("IDTBCO").AsInteger == 1;
            }
            else
            {
                // With no book row the prices and limits drop to zero. VlrPrecoPadrao,
                // PercentualTabelaLivro, PercentualImpPessoaFisica and the IDTBCO flag keep
                // whatever values they had before.
                VlrTabela = 0;
                VlrTabelaSemOferta = 0;
                PercDescontoMaxBase = 0;
                PercDescontoMax = 0;
                PercAcrescimoMax = 0;
                _idfAplicaDescontoAutomatico = false;
            }

            // Automatic discount only makes sense when the sale starts from the table value, so
            // any other initial-value setting clears it.
            if (MDN_GlobalVars.ParametrosPerfil.IdfValorVendaInicial != EN_ValorVendaInicial.VALOR_TABELA)
                _idfAplicaDescontoAutomatico = false;

            // The reader is closed and disposed on both the found and not-found paths.
            dr.Close();
            dr.Dispose();
        }

        /// <summary>
        /// Turns the raw book price in VlrTabela into the table price for this sale and snapshots
        /// it in VlrTabelaPadrao. Rule "0" stacks percentage surcharges and discounts. Any other
        /// rule multiplies by commercial-condition and table-charge factors.
        /// </summary>
        private void AtualizaValorTabela()
        {
            // Each adjustment below reads the VlrTabela left by the one before it, so changing the
            // order changes the price. Example: 100 plus a 5% charge gives 105, then 2% VIP
            // discount gives 102.9.
            if (MDN_GlobalVars.ParametrosGlobais.IdfRegraVlrTabLivroPreco == "0")
            {
                // The charge comes from the order's payment condition under order-level selection
                // ("0"), otherwise from the line's own condition.
                decimal percEncargoCondPgto = MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0"
                                                  ? Pedido.CondicaoPagamento.PercEncargo
                                                  : CondicaoPagamento.PercEncargo;

                // Personal-tax surcharge for "F" clients. Example: 100 with PCIMPF 10 becomes 110.
                if (MDN_GlobalVars.ParametrosGlobais.IdfImpostoPessoaFisica && _pedido.Cliente.IdfTipoPessoa == "F")
                {
                    VlrTabela += VlrTabela * (PercentualImpPessoaFisica / 100.00M);
                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                        VlrTabela = new Ldx_Object(VlrTabela).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }

                // The promotion path runs only when promotions are enabled, the combo rule is not
                // "2", and the order is not on a campaign. BuscaPrecoPromocao is evaluated last
                // and, when it finds a row, has already replaced VlrTabela with the promotional
                // price.
                if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0" && MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2" &&
                    !Pedido.IsCampanhaDesconto && BuscaPrecoPromocao())
                {
                    // On a promotional price the payment-condition charge is added only under
                    // setting "2". Setting "1" applies the charge to book prices only.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaEncargoCondPag == "2")
                    {
                        VlrTabela = VlrTabela + VlrTabela * (percEncargoCondPgto / 100.00M);
                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                            VlrTabela = new Ldx_Object(VlrTabela).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    }

                    // Likewise, the VIP discount reaches a promotional price only under setting
                    // "2".
                    if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaDescVIP == "2")
                    {
                        VlrTabela -= VlrTabela * (Pedido.PercDescontoVIP / 100.00M);
                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                            VlrTabela = new Ldx_Object(VlrTabela).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    }

                    // The header discount is not rounded here, even under rounding of all
                    // calculations.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfPercDescCabecalho)
                        VlrTabela -= VlrTabela * (Pedido.PercDescCabecalho / 100.00M);

                    // The promotional path returns here, so the campaign discount, IPI removal and
                    // freight charge further down never touch a promotional price.
                    VlrTabelaPadrao = VlrTabela;
                    return;
                }

                // IDTBCO decides the surcharge. With it off, the payment-condition charge under
                // setting "1" or "2". With it on, the book's PCTAB percentage instead of that
                // charge.
                if (!_idfAplicaPercentualTabelaLivro)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaEncargoCondPag == "1" || MDN_GlobalVars.ParametrosPerfil.IdfAplicaEncargoCondPag == "2")
                    {
                        VlrTabela = VlrTabela + VlrTabela * (percEncargoCondPgto / 100.00M);
                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                            VlrTabela = new Ldx_Object(VlrTabela).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    }
                }
                else
                {
                    // Example: 100 with PCTAB 8 becomes 108.
                    VlrTabela += VlrTabela * (PercentualTabelaLivro / 100.00M);
                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                        VlrTabela = new Ldx_Object(VlrTabela).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }

                // The VIP discount applies to book prices under setting "1" or "2".
                if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaDescVIP == "1" || MDN_GlobalVars.ParametrosPerfil.IdfAplicaDescVIP == "2")
                {
                    VlrTabela -= VlrTabela * (Pedido.PercDescontoVIP / 100.00M);
                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                        VlrTabela = new Ldx_Object(VlrTabela).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }

                if (MDN_GlobalVars.ParametrosGlobais.IdfPercDescCabecalho)
                    VlrTabela -= VlrTabela * (Pedido.PercDescCabecalho / 100.00M);

                // On a campaign the base maximum discount is built into the table price. Example:
                // 100 with PercDescontoMaxBase 15 becomes 85.
                if (Pedido.IsCampanhaDesconto)
                    VlrTabela *= 1M - PercDescontoMaxBase / 100M;

                // VlrTabelaPadrao is taken before IPI removal and freight.
                // AtualizaUnidadeAlternativa and the quantity-tier methods rebuild VlrTabela from
                // it.
                VlrTabelaPadrao = VlrTabela;

                // IPI is computed on the snapshotted price and subtracted, so VlrTabela holds the
                // price net of IPI while VlrTabelaPadrao keeps the gross value.
                if (RetiraVlrIPI)
                {
                    VlrIPI = VlrTabela * (Produto.PercIPI / 100.00M);
                    VlrTabela -= VlrIPI;
                }

                // The equipe's freight charge is the last step for book prices under rule "0".
                AplicaEncargoFrete();
                return;
            }

            // Under this rule the commercial-condition discount and the table charge are
            // multiplicative factors, so their default of 1 leaves the price unchanged when no
            // record exists.
            decimal percDescontoCondComercial = 1M;
            // The client's commercial condition is matched with the order's payment condition. An
            // empty result keeps the factor at 1.
            var condicaoComercial = new MD_CondicaoComercial(Pedido.Cliente.CondicaoComercial.Codigo, Pedido.CondicaoPagamento);
            if (!condicaoComercial.IsEmpty)
                percDescontoCondComercial = condicaoComercial.PercDesconto;

            // The table whose payment-condition charge is used follows the same order-level or
            // item-level selection as elsewhere.
            decimal percEncargoTabela = 1M;
            MD_CadTabelaPrecos tabelaPrecos;
            if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                tabelaPrecos = new MD_CadTabelaPrecos(Pedido.CodTabelaPreco);
            else
                tabelaPrecos = new MD_CadTabelaPrecos(CodTabelaPreco);

            // Uses the order's price payment condition (CondPgtoPreco), which can differ from its
            // normal payment condition.
            var condPgtoTabela = new MD_CondicaoPagamentoXTabelaPreco(Pedido.CondPgtoPreco, tabelaPrecos);
            if (!condPgtoTabela.IsEmpty)
                percEncargoTabela = condPgtoTabela.PercEncargo;

            // Three cases. An offer product where the table allows offers gets only the commercial
            // factor. An offer product where offers are not allowed switches to the price without
            // offer times the table charge. A regular product gets both factors. Example: 100 ×
            // 0.95 × 1.03 = 97.85.
            if (Produto.IdfEmOferta && condPgtoTabela.IdfPermiteOferta)
                VlrTabela *= percDescontoCondComercial;
            else if (Produto.IdfEmOferta && !condPgtoTabela.IdfPermiteOferta)
                VlrTabela = VlrTabelaSemOferta * percEncargoTabela;
            else if (!Produto.IdfEmOferta)
                VlrTabela = VlrTabela * percDescontoCondComercial * percEncargoTabela;

            // The boolean result is ignored here, but a found promotion still replaces VlrTabela
            // and sets IdfPromocao.
            if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0" && !Pedido.IsCampanhaDesconto)
                BuscaPrecoPromocao();

            if (MDN_GlobalVars.ParametrosGlobais.IdfPercDescCabecalho)
                VlrTabela -= VlrTabela * (Pedido.PercDescCabecalho / 100.00M);

            // The campaign discount is applied after any promotion, so under this rule a campaign
            // price is computed even when a promotion was found.
            if (Pedido.IsCampanhaDesconto)
                VlrTabela *= 1M - PercDescontoMaxBase / 100M;

            // No IPI removal or freight charge happens under this rule.
            VlrTabelaPadrao = VlrTabela;
        }

        /// <summary>
        /// Switches the line to another price table and repeats the pricing chain. Quantity and an
        /// already negotiated discount are kept unless the line is new.
        /// </summary>
        public void AtualizaTabelaPrecos(string codTabela)
        {
            // Returns at once when the table is unchanged, so repeated selection of the same table
            // does not reset prices.
            if (CodTabelaPreco == codTabela)
                return;

            CodTabelaPreco = codTabela;
            TabPreco = new MD_CadTabelaPrecos(codTabela);
            BuscaValoresPadroes();
            AtualizaValorTabela();
            CalculaAtualizaDescontoAcrescimoMax();
            AtualizaValorTabelaDebitoCredito();

            // Only a line not yet stored gets the starting discount again. A stored line keeps its
            // PercDescAcres, but that value is not applied to the new VlrTabela here.
            if (IsEmpty)
                AtualizaDescontoInicial();
        }

        /// <summary>
        /// Returns the payment-condition code stored on the order line for the product and
        /// derivation, or an empty string when no such line exists.
        /// </summary>
        public static string EncontraCondPgtoItem(string codPed, string codProd, string codDeriv)
        {
            string codCondPgto = "";

            string sql = " SELECT CDCNPG " +
                         " FROM TMVSITE " +
                         " WHERE CDPED = '" + codPed + "'" +
                         "        AND CDPROD  = '" + codProd + "'" +
                         "        AND CDDRV = '" + codDeriv + "' ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
                codCondPgto = dr.FieldByName("CDCNPG").AsString;

            dr.Close();
            dr.Dispose();

            return codCondPgto;
        }

        /// <summary>
        /// Finds the most specific promotion for the product and, when one matches, replaces
        /// VlrTabela with its VLPROM (plus personal tax and rounding) and sets IdfPromocao. Returns
        /// whether a promotion was found. Without a match VlrTabela is left untouched.
        /// </summary>
        public bool BuscaPrecoPromocao()
        {
            // Cleared first, so a line that had a promotion loses the flag when no row matches any
            // more.
            IdfPromocao = false;

            string sql = " SELECT PRM.CDPROD AS CDPROD, " +
                         "        PRM.CDCNPG AS CDCNPG, " +
                         "        PRM.CDCL   AS CDCL, " +
                         "          PRM.CDREG  AS CDREG, " +
                         "         PRM.VLPROM AS VLPROM, " +
                         "        PRM.CDEQP  AS CDEQP, " +
                         "         PRM.CDFILI AS CDFILI, " +
                         "        CON.NRPRMD AS NRPRMD " +
                         "  FROM TMVOPROM PRM " +
                         "      LEFT JOIN TMVOCNDPGTO CON " +
                         "        ON (PRM.CDCNPG = CON.CDCNPG) " +
                         " WHERE PRM.CDPROD = '" + Produto.Codigo + "'" +
                         "    AND PRM.CDDRV  = '" + Produto.CodDerivacao + "' ";

            // All promotion rows for the product and derivation are read once, with the minimum
            // average term of their payment condition joined in. The in-memory searches below then
            // pick the applicable row.
            DTPROM = Persistencia.Conexao.Connection.SelectTable(sql, "TMVOPROM");

            bool encontrou = false;

            if (!DTPROM.IsEmpty)
            {
                string codCliente = Pedido.Cliente.Codigo;
                string codRegiao = Pedido.Cliente.CodRegiao;
                // Under setting "1" a payment-condition-specific row matches when its NRPRMD is at
                // least the sale's average term, written into the filter through Coma2Point.
                // Otherwise the row's condition code must equal the sale's condition.
                string filtroCondPgto = MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "1"
                                            ? " NRPRMD >= " + new Ldx_Object(MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0" ? Pedido.CondicaoPagamento.PrazoMedio : CondicaoPagamento.PrazoMedio).Coma2Point().AsString + " AND "
                                            : " CDCNPG  = '" + (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0" ? Pedido.CondicaoPagamento.Codigo : CondicaoPagamento.Codigo) + "' AND ";

                // The searches go from most to least specific: client with region, client, region
                // (each first with a payment condition, then without), payment condition only,
                // equipe with branch, branch, equipe, and finally the general row. Short-circuit
                // evaluation stops at the first match.
                encontrou =
                    //cliente + regiao
                    DTPROM.Search(" CDCL    = '" + codCliente + "' AND  CDREG   = '" + codRegiao + "' AND  CDCNPG <> '0' AND " + filtroCondPgto + " CDEQP   = '0' AND  CDFILI  = '0'") ||
                    DTPROM.Search(" CDCL   = '" + codCliente + "' AND  CDREG  = '" + codRegiao + "' AND  CDCNPG = '0' AND  CDEQP  = '0' AND  CDFILI = '0'") ||
                    //cliente
                    DTPROM.Search(" CDCL    = '" + codCliente + "' AND  CDREG   = '0' AND  CDCNPG <> '0' AND " + filtroCondPgto + " CDEQP   = '0' AND  CDFILI  = '0'") ||
                    DTPROM.Search(" CDCL   = '" + codCliente + "' AND  CDREG  = '0' AND  CDCNPG = '0' AND  CDEQP  = '0' AND  CDFILI = '0'") ||
                    //regiao
                    DTPROM.Search(" CDCL    = '0' AND  CDREG   = '" + codRegiao + "' AND  CDCNPG <> '0' AND " + filtroCondPgto + " CDEQP   = '0' AND  CDFILI  = '0'") ||
                    DTPROM.Search(" CDCL   = '0' AND  CDREG  = '" + codRegiao + "' AND  CDCNPG = '0' AND  CDEQP  = '0' AND  CDFILI = '0'") ||
                    //condicao de pagamento
                    DTPROM.Search(" CDCL    = '0' AND  CDREG   = '0' AND  CDCNPG <> '0' AND " + filtroCondPgto + " CDEQP   = '0' AND  CDFILI  = '0'") ||
                    //equipe e filial
                    DTPROM.Search(" CDCL   = '0' AND  CDREG  = '0' AND  CDCNPG = '0' AND  CDEQP  = '" + Pedido.Equipe.Codigo + "' AND  CDFILI = '" + Pedido.Filial.Codigo + "'") ||
                    DTPROM.Search(" CDCL   = '0' AND  CDREG  = '0' AND  CDCNPG = '0' AND  CDEQP  = '0' AND  CDFILI = '" + Pedido.Filial.Codigo + "'") ||
                    DTPROM.Search(" CDCL   = '0' AND  CDREG  = '0' AND  CDCNPG = '0' AND  CDEQP  = '" + Pedido.Equipe.Codigo + "' AND  CDFILI = '0'") ||
                    //geral
                    DTPROM.Search(" CDCL   = '0' AND  CDREG  = '0' AND  CDCNPG = '0' AND  CDEQP  = '0' AND  CDFILI = '0'");
            }

            // The cached table is released on the miss path as well, so DTPROM must not be read
            // after this method returns.
            if (!encontrou)
            {
                DTPROM.Dispose();
                return false;
            }

            // The price is read after the successful Search, from the row it matched.
            VlrTabela = DTPROM.FieldByName("VLPROM").AsDecimal;

            // Promotional prices also get the personal-tax surcharge. AtualizaValorTabela then
            // adds it again on the promotion path under rule "0", because it already did so before
            // calling this method.
            if (MDN_GlobalVars.ParametrosGlobais.IdfImpostoPessoaFisica && _pedido.Cliente.IdfTipoPessoa == "F")
                VlrTabela += VlrTabela * (PercentualImpPessoaFisica / 100.00M);

            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                VlrTabela = new Ldx_Object(VlrTabela).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

            // Set only on a match. AtualizaValorDebitoCredito and ValidaAcrescimoMaximo both read
            // it.
            IdfPromocao = true;
            DTPROM.Dispose();
            return true;
        }

        /// <summary>
        /// Computes VlrDebitoCredito, the amount this line moves the seller's or order's
        /// debit/credit balance, from how far VlrVenda is from the reference price. It is reset to
        /// zero first and left at zero in every excluded case.
        /// </summary>
        public void AtualizaValorDebitoCredito()
        {
            VlrDebitoCredito = 0;

            // Promotional lines, campaign orders, products listed in the exceptions table, and the
            // NAO_CALCULA setting never produce a balance.
            if (IdfPromocao)
                return;

            if (_pedido.IsCampanhaDesconto)
                return;

            if (ExcecaoDebitoCredito())
                return;

            if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.NAO_CALCULA)
                return;

            // Marks a sale above the debit/credit reference price, which gets the markup
            // percentage only when the profile asks for it.
            bool aplicaPercAcresVlrVendaMaior = MDN_GlobalVars.ParametrosPerfil.IdfAplicaPercAcresSeVlrVendaMaiorVlrBaseDC && VlrVenda > VlrTabelaCalcDebCred;

            // Type "B" conditions use the whole line value when the bonification flag is on. It is
            // scaled by PercAcresSaldoDebCred only when PercDescAcres is negative, i.e. a markup.
            if (Pedido.CondicaoPagamento.IdfTipo == "B")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfConsidBonificacaoDebito)
                {
                    VlrDebitoCredito = VlrVenda * QtdVenda;
                    if (PercDescAcres < 0)
                        VlrDebitoCredito *= MDN_GlobalVars.ParametrosPerfil.PercAcresSaldoDebCred / 100.00M;

                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                        VlrDebitoCredito = new Ldx_Object(VlrDebitoCredito).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }
            }
            else if (PercDescAcres != 0 || VlrTabela != VlrTabelaCalcDebCred)
            {
                // Per-seller mode. Calculation type "1" counts only the part of a discount beyond
                // the maximum, while other types count the whole distance from the reference
                // price.
                if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_VENDEDOR)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfTipoCalculoDebitoCredito == "1")
                    {
                        if (PercDescAcres > 0)
                        {
                            // Only a discount above the maximum moves the balance, and only by the
                            // excess. A discount within the limit leaves zero unless the
                            // markup-on-higher-price flag applies.
                            if (PercDescAcres > PercDescontoMax)
                            {
                                decimal vlrDescontoMax;
                                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                                    vlrDescontoMax = new Ldx_Object(VlrTabelaCalcDebCred * (PercDescontoMax / 100.00M)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                                else
                                    vlrDescontoMax = VlrTabelaCalcDebCred * (PercDescontoMax / 100.00M);

                                // Example: reference 100, maximum 10%, sale price 88, quantity 5
                                // gives (100 − 10 − 88) × 5 = 10.
                                VlrDebitoCredito = (VlrTabelaCalcDebCred - vlrDescontoMax - VlrVenda) * QtdVenda;
                                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                                    VlrDebitoCredito = new Ldx_Object(VlrDebitoCredito).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                            }
                            else if (aplicaPercAcresVlrVendaMaior)
                            {
                                // Reached with a positive discount but a sale price above the
                                // reference, which happens when the reference includes a larger
                                // debit/credit discount than the one given.
                                VlrDebitoCredito = (VlrTabelaCalcDebCred - VlrVenda) * QtdVenda;
                                VlrDebitoCredito *= MDN_GlobalVars.ParametrosPerfil.PercAcresSaldoDebCred / 100.00M;
                                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                                    VlrDebitoCredito = new Ldx_Object(VlrDebitoCredito).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                            }
                        }
                        else if (PercDescAcres < 0 || aplicaPercAcresVlrVendaMaior)
                        {
                            // A markup counts as credit at PercAcresSaldoDebCred percent. Example:
                            // reference 100, sale 110, quantity 2, 50% gives (100 − 110) × 2 × 0.5
                            // = −10.
                            VlrDebitoCredito = (VlrTabelaCalcDebCred - VlrVenda) * QtdVenda * (MDN_GlobalVars.ParametrosPerfil.PercAcresSaldoDebCred / 100.00M);
                            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                                VlrDebitoCredito = new Ldx_Object(VlrDebitoCredito).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                        }
                    }
                    else if (PercDescAcres != 0 || aplicaPercAcresVlrVendaMaior)
                    {
                        // Under other calculation types the whole difference counts, and a markup
                        // is scaled by the markup percentage.
                        VlrDebitoCredito = (VlrTabelaCalcDebCred - VlrVenda) * QtdVenda;
                        if (PercDescAcres < 0 || aplicaPercAcresVlrVendaMaior)
                            VlrDebitoCredito *= MDN_GlobalVars.ParametrosPerfil.PercAcresSaldoDebCred / 100.00M;

                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                            VlrDebitoCredito = new Ldx_Object(VlrDebitoCredito).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    }
                }
                else if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_PEDIDO &&
                         Pedido.CondicaoPagamento.IdfTipo != "T")
                {
                    // Per-order mode (skipped for type "T") measures from VlrTabela and not from
                    // the debit/credit reference price. A markup is always scaled by
                    // PercAcresSaldoDebCred.
                    if (PercDescAcres < 0)
                    {
                        VlrDebitoCredito = (VlrTabela - VlrVenda) * QtdVenda;
                        VlrDebitoCredito *= MDN_GlobalVars.ParametrosPerfil.PercAcresSaldoDebCred / 100.00M;
                    }
                    else if (MDN_GlobalVars.ParametrosPerfil.IdfTipoCalculoDebitoCredito == "0")
                    {
                        // Calculation type "0" counts the full discount. Otherwise only a discount
                        // beyond the maximum counts, and a discount within the limit leaves zero.
                        VlrDebitoCredito = (VlrTabela - VlrVenda) * QtdVenda;
                    }
                    else if (PercDescAcres > PercDescontoMax)
                    {
                        decimal vlrDescontoMax;
                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                            vlrDescontoMax = new Ldx_Object(VlrTabela * (PercDescontoMax / 100.00M)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                        else
                            vlrDescontoMax = VlrTabela * (PercDescontoMax / 100.00M);

                        VlrDebitoCredito = (VlrTabela - vlrDescontoMax - VlrVenda) * QtdVenda;
                    }

                    // In per-order mode the result is always rounded to the configured decimal
                    // places, whatever the rounding mode.
                    VlrDebitoCredito = new Ldx_Object(VlrDebitoCredito).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                }
            }
        }

        /// <summary>
        /// Sets VlrTabelaCalcDebCred, the reference price for debit/credit, to VlrTabela less the
        /// largest discount in TMVODESCONTOS that is valid today for this client, product, table
        /// and payment condition and is marked IDDBCR "1" or "2".
        /// </summary>
        public void AtualizaValorTabelaDebitoCredito()
        {
            // Starts from the table price, so without a matching discount the reference equals
            // VlrTabela and AtualizaValorDebitoCredito sees no price gap.
            VlrTabelaCalcDebCred = VlrTabela;

            // Each filter column accepts the sale's value or an empty string, so blank columns in
            // a discount row act as wildcards. Only rows whose date range includes today's
            // database date are considered.
            string sql = " SELECT PCDESC, IDAUTO " +
                         " FROM TMVODESCONTOS " +
                         " WHERE CDCL   IN ('" + Pedido.Cliente.Codigo + "' , '' , NULL ) " +
                         "   AND CDPROD IN ('" + Produto.Codigo + "' , '' , NULL ) " +
                         "   AND CDTAB  IN ('" + (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO ? Pedido.CodTabelaPreco : TabPreco.Codigo) + "' , '' , NULL ) " +
                         "   AND IDTPCL IN ('" + Pedido.Cliente.IdfDesconto + "' , '' , NULL ) " +
                         "   AND CDATIV IN ('" + Pedido.Cliente.RamoAtividade.Codigo + "' , '' , NULL ) " +
                         "   AND CDPRAC IN ('" + Pedido.Cliente.Praca.Codigo + "' , '' , NULL ) " +
                         (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0"
                              ? "   AND CDCNPG IN ('" + Pedido.CondicaoPagamento.Codigo + "' , '' , NULL ) "
                              : "   AND CDCNPG IN ('" + CondicaoPagamento.Codigo + "' , '' , NULL ) ") +
                         "   AND CDDRV  IN ('" + Produto.CodDerivacao + "' , '' , NULL ) " +
                         "   AND CDGRPR IN ('" + Produto.Grupo.Codigo + "' , '' , NULL ) " +
                         "   AND CDSBGR IN ('" + Produto.CodSubGrupo + "' , '' , NULL ) " +
                         "   AND CDFORN IN ('" + Produto.Fornecedor.Codigo + "' , '' , NULL ) " +
                         "   AND DTINIC  <=  " + Persistencia.Conexao.Connection.DateNowDataBase() +
                         "   AND DTFIM   >=  " + Persistencia.Conexao.Connection.DateNowDataBase() +
                         "   AND (IDDBCR = '1' OR IDDBCR = '2') " +
                         " ORDER BY PCDESC DESC ";

            // Ordering by PCDESC descending makes the first row the largest discount, and only
            // that row is used.
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                // Example: table 200 with a 7.5% discount gives a reference of 185.
                VlrTabelaCalcDebCred = VlrTabela - VlrTabela * (dr.FieldByName("PCDESC").AsDecimal / 100.00M);
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    VlrTabelaCalcDebCred = new Ldx_Object(VlrTabelaCalcDebCred).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }

            dr.Close();
            dr.Dispose();
        }

        /// <summary>
        /// Sets the base and final maximum discount and the maximum markup. Type "T" conditions
        /// with IdfTipoTroca "0" and IdfTipoDescontoTroca "0" get zero for all three and skip every
        /// lookup.
        /// </summary>
        public void CalculaAtualizaDescontoAcrescimoMax()
        {
            if (Pedido.CondicaoPagamento.IdfTipo == "T" && MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "0" &&
                MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoTroca == "0")
            {
                PercDescontoMaxBase = 0;
                PercDescontoMax = 0;
                PercAcrescimoMax = 0;
                return;
            }

            // The base is settled first because AtualizaDescontoMaximoFinal derives the final
            // limit from it and from the quantity tier.
            AtualizaDescontoAcrescimoMaximoBase();
            AtualizaDescontoMaximoFinal();
        }

        /// <summary>
        /// Chooses where the base maximum discount comes from: a commercial policy rule first, then
        /// either the discount-policy table or the offer table depending on IdfAplicaDesconto, then
        /// the extra-discount adjustment.
        /// </summary>
        private void AtualizaDescontoAcrescimoMaximoBase()
        {
            // Reset each time so a policy limit found earlier does not leak into a later
            // recalculation.
            PercDescPoComercial = false;

            // A policy that supplies a limit for the product ends the method, skipping the other
            // lookups and the extra-discount adjustment.
            if (Pedido.IsPoliticaComercial)
            {
                decimal percDescontoPolitica = 0.0000M;
                if (PoliticaComercial.BuscaPercDescontoMaxPO(Produto, ref percDescontoPolitica))
                {
                    PercDescontoMaxBase = percDescontoPolitica;
                    PercDescPoComercial = true;
                    return;
                }
            }

            // Under setting "1", priority "1" always searches the discount table. Priority "0"
            // searches only when the price book gave no positive maximum discount.
            if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaDesconto == "1")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfPrioridadeDescontoMax == "1")
                    BuscaDescontoPoliticaDesconto();
                else if (MDN_GlobalVars.ParametrosPerfil.IdfPrioridadeDescontoMax == "0" && PercDescontoMax <= 0)
                    BuscaDescontoPoliticaDesconto();
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaDesconto == "2")
            {
                // Under setting "2" the offer table supplies both the discount and the markup
                // limits.
                BuscaDescontoAcrescimoOferta();
            }

            // Runs even when neither lookup found anything, so the book's PCDSMX can still be
            // raised or capped by the extra percentage.
            PercDescontoMaxBase = CalculaDescontoMaximoBase();
        }

        /// <summary>
        /// Returns the base maximum discount adjusted by the profile's extra percentage for the
        /// product's commercial type.
        /// </summary>
        private decimal CalculaDescontoMaximoBase()
        {
            decimal descontoMaximo = PercDescontoMaxBase;

            // A policy-supplied limit and setting "0" both return the base unchanged.
            if (PercDescPoComercial || MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescAdicional == "0")
                return descontoMaximo;

            decimal percAdicional;
            // "CB" and "PM" pick their own extra percentages, and any other type uses the normal
            // one.
            if (Produto.TipoMercadoriaCB == "CB")
                percAdicional = MDN_GlobalVars.ParametrosPerfil.PercAdicionalProdCB;
            else if (Produto.TipoMercadoriaCB == "PM")
                percAdicional = MDN_GlobalVars.ParametrosPerfil.PercAdicionalProdMedio;
            else
                percAdicional = MDN_GlobalVars.ParametrosPerfil.PercAdicionalProdNormal;

            // Setting "1" takes the larger of the two values and "2" takes the smaller. Example:
            // base 5, extra 8 gives 8 under "1" and 5 under "2". Base 10, extra 8 gives 10 and 8.
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescAdicional == "1")
            {
                if (percAdicional > PercDescontoMaxBase)
                    descontoMaximo = percAdicional;
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescAdicional == "2")
            {
                if (PercDescontoMaxBase > percAdicional)
                    descontoMaximo = percAdicional;
            }

            // Any other setting value returns the base unchanged.
            return descontoMaximo;
        }

        /// <summary>
        /// Derives the final PercDescontoMax from the base, with three cases checked in order.
        /// </summary>
        private void AtualizaDescontoMaximoFinal()
        {
            // When the global flag says so and a quantity tier is active, the tier's percentage is
            // taken out of the base. Example: base 10, tier 4 gives 6. A tier of 12 would give −2,
            // which is raised to 0.
            if (MDN_GlobalVars.ParametrosGlobais.IdfConsideraDescQuantDescMaxFinal && IdfDescontoQuantidade && !DescontoQuantidade.IsEmpty)
            {
                PercDescontoMax = PercDescontoMaxBase - DescontoQuantidade.PercDesconto;
                if (PercDescontoMax < 0)
                    PercDescontoMax = 0;
                return;
            }

            // A tier of type "O", or a tier applied to the sale value, becomes the maximum
            // discount itself, replacing the base.
            if (!DescontoQuantidade.IsEmpty &&
                (DescontoQuantidade.IdfTipoAplicacao == "O" || DescontoQuantidade.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_VENDA))
            {
                PercDescontoMax = DescontoQuantidade.PercDesconto;
                return;
            }

            // On a campaign the final limit is left as it is, since campaign tiers set it
            // elsewhere.
            if (!Pedido.IsCampanhaDesconto)
                PercDescontoMax = PercDescontoMaxBase;
        }

        /// <summary>
        /// Looks up the largest discount valid today in TMVODESCONTOS marked IDDBCR "0" or "2",
        /// first for this client and then for rows with no client. Returns true when either query
        /// returned a row.
        /// </summary>
        private bool BuscaDescontoPoliticaDesconto()
        {
            string CDPROD = Produto.Codigo;
            string CDDRV = Produto.CodDerivacao;
            string CDGRPR = Produto.Grupo.Codigo;
            string CDSBGR = Produto.CodSubGrupo;
            string CDFORN = Produto.Fornecedor.Codigo;
            string CDTAB = Pedido.CodTabelaPreco;
            string CDEQP = Pedido.Equipe.Codigo;
            string CDCNPG = MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0"
                                ? Pedido.CondicaoPagamento.Codigo
                                : CondicaoPagamento.Codigo;
            string CDCL = Pedido.Cliente.Codigo;
            string CDREG = Pedido.Cliente.CodRegiao;
            string CDPRAC = Pedido.Cliente.Praca.Codigo;
            string IDTPCL = Pedido.Cliente.IdfDesconto;
            string CDATIV = Pedido.Cliente.RamoAtividade.Codigo;

            // Every filter other than client and date accepts the sale's value, an empty string or
            // NULL. The table filter follows the order-level or item-level table selection.
            string sql = " SELECT PCDESC,         IDAUTO   FROM TMVODESCONTOS  WHERE CDCL    = '" + CDCL + "'    AND (IDTPCL = '" + IDTPCL + "' OR IDTPCL = ''  OR IDTPCL IS NULL)    AND (CDATIV = '" +
                         CDATIV + "' OR CDATIV = ''  OR CDATIV IS NULL)    AND CDTAB  IN ('" + ( MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO ? Pedido.CodTabelaPreco : TabPreco.Codigo ) + "' , '' , NULL )    AND (CDPRAC = '" + CDPRAC +
                         "' OR CDPRAC = ''  OR CDPRAC IS NULL)    AND (CDCNPG = '" + CDCNPG + "' OR CDCNPG = ''  OR CDCNPG IS NULL)    AND (CDPROD = '" + CDPROD +
                         "' OR CDPROD = ''  OR CDPROD IS NULL)    AND (CDDRV  = '" + CDDRV + "' OR CDDRV  = ''  OR CDDRV  IS NULL)    AND (CDGRPR = '" + CDGRPR +
                         "' OR CDGRPR = ''  OR CDGRPR IS NULL)    AND (CDSBGR = '" + CDSBGR + "' OR CDSBGR = ''  OR CDSBGR IS NULL)    AND (CDFORN = '" + CDFORN +
                         "' OR CDFORN = ''  OR CDFORN IS NULL)    AND (CDEQP  = '" + CDEQP + "' OR CDEQP  = ''  OR CDEQP  IS NULL)    AND (CDREG  = '" + CDREG +
                         "' OR CDREG  = ''  OR CDREG  IS NULL)    AND DTINIC  <= " + Persistencia.Conexao.Connection.DateNowDataBase() + "   AND DTFIM   >= " + Persistencia.Conexao.Connection.DateNowDataBase() + "   AND (IDDBCR = '0' OR IDDBCR = '2')  ORDER BY PCDESC DESC ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                // A non-positive PCDESC leaves the base unchanged, but the method still returns
                // true and the client-less rows are not searched.
                if (dr.FieldByName("PCDESC").AsDecimal > 0M)
                {
                    PercDescontoMaxBase = dr.FieldByName("PCDESC").AsDecimal;
                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                        PercDescontoMaxBase = new Ldx_Object(PercDescontoMaxBase).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

                    // IDAUTO "1" applies the limit at once as the line's discount, except under
                    // promotion-combo rule "2".
                    if (dr.FieldByName("IDAUTO").AsString == "1" && MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2")
                        AtualizaDesconto(PercDescontoMaxBase);
                }

                dr.Close();
                dr.Dispose();
                return true;
            }

            // The fallback is the same query for rows whose client is empty or NULL.
            sql = " SELECT PCDESC,         IDAUTO   FROM TMVODESCONTOS  WHERE (CDCL = '' OR CDCL IS NULL )    AND (IDTPCL = '" + IDTPCL + "' OR IDTPCL = ''  OR IDTPCL IS NULL)    AND (CDATIV = '" +
                  CDATIV + "' OR CDATIV = ''  OR CDATIV IS NULL)    AND CDTAB  IN ('" + ( MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO ? Pedido.CodTabelaPreco : TabPreco.Codigo ) + "' , '' , NULL )    AND (CDPRAC = '" + CDPRAC +
                  "' OR CDPRAC = ''  OR CDPRAC IS NULL)    AND (CDCNPG = '" + CDCNPG + "' OR CDCNPG = ''  OR CDCNPG IS NULL)    AND (CDPROD = '" + CDPROD +
                  "' OR CDPROD = ''  OR CDPROD IS NULL)    AND (CDDRV  = '" + CDDRV + "' OR CDDRV  = ''  OR CDDRV  IS NULL)    AND (CDGRPR = '" + CDGRPR +
                  "' OR CDGRPR = ''  OR CDGRPR IS NULL)    AND (CDSBGR = '" + CDSBGR + "' OR CDSBGR = ''  OR CDSBGR IS NULL)    AND (CDFORN = '" + CDFORN +
                  "' OR CDFORN = ''  OR CDFORN IS NULL)    AND (CDEQP  = '" + CDEQP + "' OR CDEQP  = ''  OR CDEQP  IS NULL)    AND (CDREG  = '" + CDREG +
                  "' OR CDREG  = ''  OR CDREG  IS NULL)    AND DTINIC  <= " + Persistencia.Conexao.Connection.DateNowDataBase() + "   AND DTFIM   >= " + Persistencia.Conexao.Connection.DateNowDataBase() + "   AND (IDDBCR = '0' OR IDDBCR = '2')  ORDER BY PCDESC DESC ";

            dr.Close();
            dr.Dispose();
            dr = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!dr.IsEmpty)
            {
                if (dr.FieldByName("PCDESC").AsDecimal > 0M)
                {
                    PercDescontoMaxBase = dr.FieldByName("PCDESC").AsDecimal;
                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                        PercDescontoMaxBase = new Ldx_Object(PercDescontoMaxBase).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

                    if (dr.FieldByName("IDAUTO").AsString == "1" && MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2")
                        AtualizaDesconto(PercDescontoMaxBase);
                }

                dr.Close();
                dr.Dispose();
                return true;
            }

            dr.Close();
            dr.Dispose();
            return false;
        }

        /// <summary>
        /// Fills the search parameters from this line's product, derivation, equipe and client,
        /// then uses the static overload.
        /// </summary>
        public bool ExisteAlerta(ref string msgAlerta, EN_TipoAlertaProduto tipo, bool consideraDerivacao)
        {
            var parametrosBusca = new ST_AlertasProduto
                                  {
                                      Tipo = tipo, ConsideraDerivacao = consideraDerivacao, CodigoProduto = Produto.Codigo, CodigoDerivacao = CodDerivacao,CodigoEquipe =  Pedido.Equipe.Codigo, CodigoCliente = Pedido.Cliente.Codigo
                                  };

            return ExisteAlerta(ref msgAlerta, parametrosBusca);
        }

        /// <summary>
        /// Searches TMVOALERTAPROD for a message of the given type, in four steps: product only
        /// (equipe and client "0"), product with equipe, product with client, then product with
        /// both. The first hit sets msgAlerta and returns true. When no step matches, msgAlerta is
        /// left as passed.
        /// </summary>
        public static bool ExisteAlerta(ref string msgAlerta, ST_AlertasProduto parametrosBusca)
        {
            //Procura somente por produto + derivação

            string sql =
                " SELECT DSALER   FROM TMVOALERTAPROD  WHERE    CDPROD = '" + parametrosBusca.CodigoProduto + "' " + (parametrosBusca.ConsideraDerivacao ? "   AND CDDRV = '" + parametrosBusca.CodigoDerivacao + "' " : " ") + "   AND CDEQP =  '0'    AND CDCL  =  '0'    AND IDAMSG = '" + ((int) parametrosBusca.Tipo) + "' ";

            // Derivation is filtered only when ConsideraDerivacao is set, so otherwise an alert on
            // any derivation of the product matches.
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                msgAlerta = dr.FieldByName("DSALER").AsString;
                dr.Close();
                dr.Dispose();
                return true;
            }

            //Procura por produto + derivação + equipe

            sql =
                " SELECT DSALER   FROM TMVOALERTAPROD  WHERE    CDPROD = '" + parametrosBusca.CodigoProduto + "' " + (parametrosBusca.ConsideraDerivacao ? "   AND CDDRV = '" + parametrosBusca.CodigoDerivacao + "' " : " ") + "   AND CDEQP =  '" + parametrosBusca.CodigoEquipe + "'    AND CDCL  =  '0'    AND IDAMSG = '" + ((int) parametrosBusca.Tipo) + "' ";

            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                msgAlerta = dr.FieldByName("DSALER").AsString;
                dr.Close();
                dr.Dispose();
                return true;
            }

            //Procura por produto + derivação + cliente

            sql =
                " SELECT DSALER   FROM TMVOALERTAPROD  WHERE    CDPROD = '" + parametrosBusca.CodigoProduto + "' " + (parametrosBusca.ConsideraDerivacao ? "   AND CDDRV = '" + parametrosBusca.CodigoDerivacao + "' " : " ") + "   AND CDEQP =  '0'    AND CDCL  =  '" + parametrosBusca.CodigoCliente + "'    AND IDAMSG = '" + ((int) parametrosBusca.Tipo) + "' ";

            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                msgAlerta = dr.FieldByName("DSALER").AsString;
                dr.Close();
                dr.Dispose();
                return true;
            }

            //Procura por produto + derivação + equipe + cliente


            sql =
                " SELECT DSALER   FROM TMVOALERTAPROD  WHERE    CDPROD = '" + parametrosBusca.CodigoProduto + "' " + (parametrosBusca.ConsideraDerivacao ? "   AND CDDRV = '" + parametrosBusca.CodigoDerivacao + "' " : " ") + "   AND CDEQP = '" + parametrosBusca.CodigoEquipe + "'    AND CDCL  =  '" + parametrosBusca.CodigoCliente + "'    AND IDAMSG = '" + ((int) parametrosBusca.Tipo) + "' ";

            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                msgAlerta = dr.FieldByName("DSALER").AsString;
                dr.Close();
                dr.Dispose();
                return true;
            }

            dr.Close();
            dr.Dispose();
            return false;
        }

        /// <summary>
        /// Looks up the offer-based maximum discount and markup in TMVODESCOFERTA in six steps,
        /// from most to least specific, and stops at the first row found. Returns false, leaving
        /// both limits untouched, when no step matches.
        /// </summary>
        private bool BuscaDescontoAcrescimoOferta()
        {
            string sql;

            string CDPROD = Produto.Codigo;
            string CDDRV = Produto.CodDerivacao;
            string CDCNPG = MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0"
                                ? Pedido.CondicaoPagamento.Codigo
                                : CondicaoPagamento.Codigo;
            string CDEQP = Pedido.Equipe.Codigo;
            // Offer steps tied to a payment condition match through the order's price payment
            // condition and the chosen table, and require the product's offer flag and the
            // condition's offer permission to be '1'.
            string CDCNPGTAB = Pedido.CondPgtoPreco.Codigo;
            string CDTAB = MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO ? Pedido.CodTabelaPreco : CodTabelaPreco;
            string CDCONDCT = Pedido.Cliente.CondicaoComercial.Codigo;

            //por produto e derivacao

            sql = " SELECT DESCOFERTA.PCDMXO,         DESCOFERTA.PCAMXO   FROM TMVODESCOFERTA DESCOFERTA, TMVOPROD PROD, TMVOCNDPGTOTAB CNDPGTOTAB  WHERE DESCOFERTA.CDPROD = PROD.CDPROD    AND DESCOFERTA.CDDRV = PROD.CDDRV    AND DESCOFERTA.CDEQP  = '" +
                  CDEQP + "'    AND DESCOFERTA.CDPROD = '" + CDPROD + "'    AND DESCOFERTA.CDDRV = '" + CDDRV +
                  "'    AND PROD.IDPROF =  '1'    AND DESCOFERTA.IDDPOF =  '1'    AND CNDPGTOTAB.CDCNPG = '" + CDCNPGTAB +
                  "'    AND CNDPGTOTAB.CDTAB  = '" + CDTAB + "'    AND CNDPGTOTAB.IDCPPO =  '1'    AND DESCOFERTA.IDDPCO =  '1' ";

            // Step 1: this equipe, product and derivation, in the payment-condition variant.
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercDescontoMaxBase = new Ldx_Object(PercDescontoMaxBase).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

                PercAcrescimoMax = dr.FieldByName("PCAMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercAcrescimoMax = new Ldx_Object(PercAcrescimoMax).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

                dr.Close();
                dr.Dispose();
                return true;
            }

            //por produto e derivacao, SEM cond pagamento

            sql = " SELECT DESCOFERTA.PCDMXO,         DESCOFERTA.PCAMXO   FROM TMVODESCOFERTA DESCOFERTA  WHERE DESCOFERTA.CDEQP  = '" +
                  CDEQP + "'       AND DESCOFERTA.CDPROD = '" + CDPROD + "'       AND DESCOFERTA.CDDRV = '" + CDDRV +
                  "'       AND DESCOFERTA.IDDPOF  = '0'       AND DESCOFERTA.IDDPCO  = '0' ";

            // Step 2: this equipe, product and derivation, with no payment condition.
            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                // Steps without a payment condition add the client's commercial-condition
                // increment to the discount. Example: PCDMXO 5 with increment 2 gives a base of 7.
                var condicaoComercial = new MD_CondicaoComercial(CDCONDCT, new MD_CondicaoPagamento(CDCNPG));

                if (!condicaoComercial.IsEmpty)
                    PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal + condicaoComercial.PercIncremento;
                else
                    PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal;

                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercDescontoMaxBase = new Ldx_Object(PercDescontoMaxBase).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                PercAcrescimoMax = dr.FieldByName("PCAMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercAcrescimoMax = new Ldx_Object(PercAcrescimoMax).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                dr.Close();
                dr.Dispose();
                return true;
            }

            //por equipe e cond pagamento, SEM produto e derivacao

            sql = " SELECT DESCOFERTA.PCDMXO,         DESCOFERTA.PCAMXO   FROM TMVODESCOFERTA DESCOFERTA, TMVOPROD PROD, TMVOCNDPGTOTAB CNDPGTOTAB  WHERE DESCOFERTA.CDEQP  = '" +
                  CDEQP + "'    AND PROD.CDPROD = '" + CDPROD + "'    AND PROD.CDDRV = '" + CDDRV +
                  "'    AND PROD.IDPROF =  '1'    AND DESCOFERTA.IDDPOF =  '1'    AND CNDPGTOTAB.CDCNPG = '" + CDCNPGTAB +
                  "'    AND CNDPGTOTAB.CDTAB  = '" + CDTAB +
                  "'    AND CNDPGTOTAB.IDCPPO =  '1'    AND DESCOFERTA.IDDPCO =  '1'    AND DESCOFERTA.CDPROD = '0'    AND DESCOFERTA.CDDRV = '0' ";

            // Step 3: equipe-wide rows (product and derivation "0") in the payment-condition
            // variant, still requiring this product to be on offer.
            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercDescontoMaxBase = new Ldx_Object(PercDescontoMaxBase).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                PercAcrescimoMax = dr.FieldByName("PCAMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercAcrescimoMax = new Ldx_Object(PercAcrescimoMax).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                dr.Close();
                dr.Dispose();
                return true;
            }

            //por equipe, SEM produto e SEM cond pagamento

            sql = " SELECT DESCOFERTA.PCDMXO,         DESCOFERTA.PCAMXO   FROM TMVODESCOFERTA DESCOFERTA  WHERE DESCOFERTA.CDEQP  = '" +
                  CDEQP + "'        AND DESCOFERTA.CDPROD  = '0'        AND DESCOFERTA.CDDRV   = '0'        AND DESCOFERTA.IDDPOF  = '0'        AND DESCOFERTA.IDDPCO  = '0'  ";

            // Step 4: equipe-wide rows with no product and no payment condition.
            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                var condicaoComercial = new MD_CondicaoComercial(CDCONDCT, new MD_CondicaoPagamento(CDCNPG));

                if (!condicaoComercial.IsEmpty)
                    PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal + condicaoComercial.PercIncremento;
                else
                    PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal;

                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercDescontoMaxBase = new Ldx_Object(PercDescontoMaxBase).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                PercAcrescimoMax = dr.FieldByName("PCAMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercAcrescimoMax = new Ldx_Object(PercAcrescimoMax).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                dr.Close();
                dr.Dispose();
                return true;
            }

            //por produto, derivacao e cond pagamento, SEM equipe

            sql = " SELECT DESCOFERTA.PCDMXO,         DESCOFERTA.PCAMXO   FROM TMVODESCOFERTA DESCOFERTA, TMVOPROD PROD, TMVOCNDPGTOTAB CNDPGTOTAB  WHERE DESCOFERTA.CDPROD = PROD.CDPROD    AND DESCOFERTA.CDDRV = PROD.CDDRV    AND DESCOFERTA.CDPROD = '" +
                  CDPROD + "'    AND DESCOFERTA.CDDRV = '" + CDDRV +
                  "'    AND PROD.IDPROF =  '1'    AND DESCOFERTA.IDDPOF =  '1'    AND CNDPGTOTAB.CDCNPG = '" + CDCNPGTAB +
                  "'    AND CNDPGTOTAB.CDTAB  = '" + CDTAB + "'    AND CNDPGTOTAB.IDCPPO =  '1'    AND DESCOFERTA.IDDPCO =  '1'    AND DESCOFERTA.CDEQP = '0' ";

            // Step 5: rows for the product and derivation with no equipe, payment-condition
            // variant.
            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercDescontoMaxBase = new Ldx_Object(PercDescontoMaxBase).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                PercAcrescimoMax = dr.FieldByName("PCAMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercAcrescimoMax = new Ldx_Object(PercAcrescimoMax).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                dr.Close();
                dr.Dispose();
                return true;
            }

            //por produto e derivacao, SEM equipe e cond pagamento

            sql = " SELECT DESCOFERTA.PCDMXO,         DESCOFERTA.PCAMXO   FROM TMVODESCOFERTA DESCOFERTA  WHERE DESCOFERTA.CDPROD = '" +
                  CDPROD + "'       AND DESCOFERTA.CDDRV = '" + CDDRV + "'       AND DESCOFERTA.CDEQP  = '0'       AND DESCOFERTA.IDDPOF = '0'       AND DESCOFERTA.IDDPCO = '0' ";

            // Step 6: rows for the product and derivation with neither equipe nor payment
            // condition.
            dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                var condicaoComercial = new MD_CondicaoComercial(CDCONDCT, new MD_CondicaoPagamento(CDCNPG));

                if (!condicaoComercial.IsEmpty)
                    PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal + condicaoComercial.PercIncremento;
                else
                    PercDescontoMaxBase = dr.FieldByName("PCDMXO").AsDecimal;

                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercDescontoMaxBase = new Ldx_Object(PercDescontoMaxBase).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                PercAcrescimoMax = dr.FieldByName("PCAMXO").AsDecimal;
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercAcrescimoMax = new Ldx_Object(PercAcrescimoMax).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                dr.Close();
                dr.Dispose();
                return true;
            }

            dr.Close();
            dr.Dispose();
            return false;
        }


        /// <summary>
        /// Average quantity of this product per sale date over the client's last N dates with this
        /// equipe, where N is QtdVendaCalcMediaPercTroca. Quantities sold under type "T" conditions
        /// are subtracted from those sold under "N" or "G".
        /// </summary>
        private decimal MediaVendaProduto()
        {
            decimal totalPedidos = 0;
            decimal qtdVendidaBonificados = 0;
            int numeroVendas = 0;

            //Seleciona os últimos N pedidos por Datas onde N =  MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca            

            var sql = (" SELECT DTNEG " +
                      " FROM TMVOCNFS " +
                      " WHERE CDCL  = '" + Pedido.Cliente.Codigo + "'" +
                      "   AND CDEQP = '" + Pedido.Equipe.Codigo + "'" +
                      " GROUP BY DTNEG " +
                      " ORDER BY DTNEG DESC" +
                      " LIMIT 0," + MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca);

            // Dates are grouped, so several invoices on the same day count as one sale.
            Ldx_DbDataTable dtUltimasVendas = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dtUltimasVendas.IsEmpty)
            {
                var sqlVendaTotalBase = "";

                // The divisor is the number of dates found, which can be less than N.
                numeroVendas = dtUltimasVendas.RecordCount;

                //Depois de selecionada as datas dos últimos N pedidos, pesquisa o valor do produto negociados em cada pedido.
                sqlVendaTotalBase = " SELECT SUM(ITE.QTPED) AS QTDTOTAL " +
                                    " FROM TMVOITNFS ITE " +
                                    "       INNER JOIN TMVOCNFS CAB " +
                                    "          ON (CAB.CDNF  = ITE.CDNF AND " +
                                    "              CAB.CDCL  = '" + Pedido.Cliente.Codigo + "' AND " +
                                    "              CAB.CDEQP = '" + Pedido.Equipe.Codigo + "' AND " +
                                    "              CAB.DTNEG IN (" + sql + "))" +
                                    "       INNER JOIN TMVOCNDPGTO CON " +
                                    "          ON (CON.CDCNPG = CAB.CDCNPG AND " +
                                    "              CON.IDTPCN IN ('N', 'G'))" +
                                    "  WHERE ITE.CDPROD = '" + Produto.Codigo + "'" +
                                    "    AND ITE.CDDRV  = '" + Produto.CodDerivacao + "' ";

                // The date query is reused as a subquery, so both sums cover exactly the selected
                // dates.
                Ldx_DbDataReader drVendasTotaisBase = Persistencia.Conexao.Connection.SelectReader(sqlVendaTotalBase);

                if (!drVendasTotaisBase.IsEmpty)
                {
                    totalPedidos = drVendasTotaisBase.FieldByName("QTDTOTAL").AsDecimal;
                }

                drVendasTotaisBase.Close();
                drVendasTotaisBase.Dispose();


                //Busca por itens bonificados

                sqlVendaTotalBase = " SELECT SUM(ITE.QTPED) AS QTDTOTAL " +
                                    " FROM TMVOITNFS ITE " +
                                    "       INNER JOIN TMVOCNFS CAB " +
                                    "          ON (CAB.CDNF  = ITE.CDNF AND " +
                                    "              CAB.CDCL  = '" + Pedido.Cliente.Codigo + "' AND " +
                                    "              CAB.CDEQP = '" + Pedido.Equipe.Codigo + "' AND " +
                                    "              CAB.DTNEG IN (" + sql + "))" +
                                    "       INNER JOIN TMVOCNDPGTO CON " +
                                    "          ON (CON.CDCNPG = CAB.CDCNPG AND " +
                                    "              CON.IDTPCN IN ('T'))" +
                                    "  WHERE ITE.CDPROD = '" + Produto.Codigo + "'" +
                                    "    AND ITE.CDDRV  = '" + Produto.CodDerivacao + "' ";

                drVendasTotaisBase = Persistencia.Conexao.Connection.SelectReader(sqlVendaTotalBase);

                if (!drVendasTotaisBase.IsEmpty)
                {
                    qtdVendidaBonificados = drVendasTotaisBase.FieldByName("QTDTOTAL").AsDecimal;
                }

                drVendasTotaisBase.Close();
                drVendasTotaisBase.Dispose();
            }

            dtUltimasVendas.Dispose();

            // With no history the average is zero.
            if (numeroVendas <= 0)
                return Decimal.Zero;

            // Example: 50 sold, 5 under "T", 4 dates gives 45 / 4 = 11.25. That becomes 11 for a
            // non-fractional product, or 11.25 rounded to two places for a fractional one.
            decimal media = (!Produto.IdfQtdeFracionaria) ? Decimal.Truncate((totalPedidos - qtdVendidaBonificados) / numeroVendas) : Decimal.Round((totalPedidos - qtdVendidaBonificados) / numeroVendas, 2);

            // More type "T" quantity than regular sales would give a negative average, so the
            // result is floored at zero.
            if (media < 0)
                media = 0;

            return media;
        }

        /// <summary>
        /// Average quantity per invoice over the client's whole history for this product, computed
        /// by the SQL as total quantity divided by invoice count.
        /// </summary>
        private decimal MediaVendaProdutoVendaAnteriores()
        {
            decimal mediaPedidos = 0;
            var sql = " SELECT SUM(INF.QTPED)/COUNT(CNF.CDNF) AS MEDIA " +
                      " FROM TMVOITNFS INF" +
                      "    INNER JOIN TMVOCNFS CNF" +
                      "       ON (CNF.CDNF = INF.CDNF AND" +
                      "           CNF.CDCL = '" + Pedido.Cliente.Codigo + "')" +
                      "  WHERE INF.CDPROD = '" + Produto.Codigo + "'" +
                      "    AND INF.CDDRV  = '" + Produto.CodDerivacao + "' ";

            Ldx_DbDataReader drMedia = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!drMedia.IsEmpty)
            {
                mediaPedidos = drMedia.FieldByName("MEDIA").AsDecimal;
            }

            drMedia.Close();
            drMedia.Dispose();

            // Fractional products keep two decimals, and others are truncated to whole units.
            if (Produto.IdfQtdeFracionaria)
                return Decimal.Round(mediaPedidos, 2);
            return Decimal.Truncate(mediaPedidos);
        }

        /// <summary>
        /// Type "T" quantity as a percentage of the net regular quantity, over the same
        /// last-N-dates window as MediaVendaProduto.
        /// </summary>
        public decimal PercentualTroca()
        {
            decimal totalPedidos = 0;
            decimal qtdVendidaBonificados = 0;

            //Seleciona os últimos N pedidos por Datas onde N =  MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca            
            var sql = (" SELECT DTNEG " +
                      " FROM TMVOCNFS " +
                      " WHERE CDCL  = '" + Pedido.Cliente.Codigo + "'" +
                      "   AND CDEQP = '" + Pedido.Equipe.Codigo + "'" +
                      " GROUP BY DTNEG " +
                      " ORDER BY DTNEG DESC" +
                      " LIMIT 0," + MDN_GlobalVars.ParametrosPerfil.QtdVendaCalcMediaPercTroca);

            Ldx_DbDataTable dtUltimasVendas = Persistencia.Conexao.Connection.SelectTable(sql);

            if (!dtUltimasVendas.IsEmpty)
            {
                var sqlVendaTotalBase = "";

                int numeroVendas = dtUltimasVendas.RecordCount;

                //Depois de selecionada as datas dos últimos N pedidos, pesquisa o valor do produto negociados em cada pedido.
                sqlVendaTotalBase = " SELECT SUM(ITE.QTPED) AS QTDTOTAL " +
                                    " FROM TMVOITNFS ITE " +
                                    "       INNER JOIN TMVOCNFS CAB " +
                                    "          ON (CAB.CDNF  = ITE.CDNF AND " +
                                    "              CAB.CDCL  = '" + Pedido.Cliente.Codigo + "' AND " +
                                    "              CAB.CDEQP = '" + Pedido.Equipe.Codigo + "' AND " +
                                    "              CAB.DTNEG IN (" + sql + "))" +
                                    "       INNER JOIN TMVOCNDPGTO CON " +
                                    "          ON (CON.CDCNPG = CAB.CDCNPG AND " +
                                    "              CON.IDTPCN IN ('N', 'G'))" +
                                    "  WHERE ITE.CDPROD = '" + Produto.Codigo + "'" +
                                    "    AND ITE.CDDRV  = '" + Produto.CodDerivacao + "' ";

                Ldx_DbDataReader drVendasTotaisBase = Persistencia.Conexao.Connection.SelectReader(sqlVendaTotalBase);

                if (!drVendasTotaisBase.IsEmpty)
                {
                    totalPedidos = drVendasTotaisBase.FieldByName("QTDTOTAL").AsDecimal;
                }

                drVendasTotaisBase.Close();
                drVendasTotaisBase.Dispose();

                //Busca por itens bonificados

                sqlVendaTotalBase = " SELECT SUM(ITE.QTPED) AS QTDTOTAL " +
                                    " FROM TMVOITNFS ITE " +
                                    "       INNER JOIN TMVOCNFS CAB " +
                                    "          ON (CAB.CDNF  = ITE.CDNF AND " +
                                    "              CAB.CDCL  = '" + Pedido.Cliente.Codigo + "' AND " +
                                    "              CAB.CDEQP = '" + Pedido.Equipe.Codigo + "' AND " +
                                    "              CAB.DTNEG IN (" + sql + "))" +
                                    "       INNER JOIN TMVOCNDPGTO CON " +
                                    "          ON (CON.CDCNPG = CAB.CDCNPG AND " +
                                    "              CON.IDTPCN IN ('T'))" +
                                    "  WHERE ITE.CDPROD = '" + Produto.Codigo + "'" +
                                    "    AND ITE.CDDRV  = '" + Produto.CodDerivacao + "' ";

                drVendasTotaisBase = Persistencia.Conexao.Connection.SelectReader(sqlVendaTotalBase);

                if (!drVendasTotaisBase.IsEmpty)
                {
                    qtdVendidaBonificados = drVendasTotaisBase.FieldByName("QTDTOTAL").AsDecimal;
                }

                drVendasTotaisBase.Close();
                drVendasTotaisBase.Dispose();
            }

            dtUltimasVendas.Dispose();

            //Obtem o percentual de troca sobre todos os pedidos.
            if (totalPedidos <= 0 && qtdVendidaBonificados <= 0)
                return Decimal.Zero;

            // Also covers type "T" quantity equal to or above the regular quantity, which would
            // divide by zero or give a negative base.
            if (totalPedidos - qtdVendidaBonificados <= 0)
                return Decimal.Zero;

            // Example: 100 sold under "N"/"G" and 20 under "T" gives 20 / 80 × 100 = 25.
            decimal percentualTroca = (qtdVendidaBonificados / (totalPedidos - qtdVendidaBonificados)) * 100M;

            if (percentualTroca < 0)
                percentualTroca = 0;

            return percentualTroca;
        }

        /// <summary>
        /// Delivered quantity (QTENTR) of the client's most recent invoice for this product, by
        /// emission date, or zero with no history.
        /// </summary>
        public decimal QtdeUltimaVendaProduto()
        {
            decimal qtdVendida = 0;

            string sql = " SELECT ITE.QTENTR AS QTENTR " +
                         " FROM TMVOITNFS ITE " +
                         "       LEFT JOIN TMVOCNFS CAB " +
                         "        ON(ITE.CDNF = CAB.CDNF) " +
                         "  WHERE ITE.CDPROD = '" + Produto.Codigo + "'" +
                         "    AND ITE.CDDRV  = '" + Produto.CodDerivacao + "'" +
                         "    AND CAB.CDCL   = '" + Pedido.Cliente.Codigo + "'" +
                         "  ORDER BY CAB.DTEMIS DESC ";

            Ldx_DbDataReader drQtdVendida = Persistencia.Conexao.Connection.SelectReader(sql);

            if (!drQtdVendida.IsEmpty)
            {
                qtdVendida = drQtdVendida.FieldByName("QTENTR").AsDecimal;
            }

            drQtdVendida.Close();
            drQtdVendida.Dispose();

            return qtdVendida;
        }

        /// <summary>
        /// Sets the sale price directly and derives the discount percentage from it. A sale above
        /// the table price gives a negative PercDescAcres, the markup convention used throughout.
        /// </summary>
        public void AtualizaValorVenda(decimal valorVenda)
        {
            VlrVenda = valorVenda;
            if (VlrTabela > 0)
            {
                // Example: table 50, sale 45 gives (1 − 0.9) × 100 = 10. Sale 55 gives −10.
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercDescAcres = new Ldx_Object((1.0M - (VlrVenda / (VlrTabela <= 0 ? 1.0000M : VlrTabela))) * 100.0000M).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                else
                    PercDescAcres = (1.0M - (VlrVenda / (VlrTabela <= 0 ? 1.0000M : VlrTabela))) * 100.0000M;
            }
            else
            {
                // With a zero table price the percentage is zero instead of being derived.
                PercDescAcres = 0M;
            }
            // The total uses the current quantity, so callers that change both price and quantity
            // must call AtualizaQuantidade too.
            VlrTotal = VlrVenda * QtdVenda;
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                VlrTotal = new Ldx_Object(VlrTotal).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            // IPI comes before ST because the ST formulas for IdfPercIVA "3" and the fallback rule
            // add VlrIPI to their base.
            AtualizaValorIPI();
            AtualizaValorST();

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                CalculaMargemBrutaItem();
        }

        public void AtualizaValorUnitario(decimal valorUnitario)
        {
            // The unit price is multiplied by the product's units per sale unit. Example: 2.50 ×
            // 12 gives VlrVenda 30.
            VlrVenda = valorUnitario * Produto.QtdUnitaria;
            if (VlrTabela > 0)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercDescAcres = new Ldx_Object((1.0M - (VlrVenda / (VlrTabela <= 0 ? 1.0000M : VlrTabela))) * 100.0000M).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                else
                    PercDescAcres = (1.0M - (VlrVenda / (VlrTabela <= 0 ? 1.0000M : VlrTabela))) * 100.0000M;
            }
            else
            {
                PercDescAcres = 0M;
            }
            VlrTotal = VlrVenda * QtdVenda;
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                VlrTotal = new Ldx_Object(VlrTotal).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            AtualizaValorIPI();
            AtualizaValorST();

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                CalculaMargemBrutaItem();
        }

        /// <summary>
        /// Sets PercDescAcres and derives VlrVenda from VlrTabela. A negative percentage raises the
        /// price.
        /// </summary>
        public void AtualizaDesconto(decimal desconto)
        {
            PercDescAcres = desconto;
            // Under rounding of all calculations the discount amount is rounded first and then the
            // result. Example: table 19.99 with 10% gives 19.99 − 2.00 = 17.99 at two places.
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                VlrVenda =
                    new Ldx_Object(VlrTabela - new Ldx_Object(VlrTabela * (PercDescAcres / 100.0000M)).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            else
                VlrVenda = VlrTabela - (VlrTabela * (PercDescAcres / 100.0000M));
            VlrTotal = VlrVenda * QtdVenda;
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                VlrTotal = new Ldx_Object(VlrTotal).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            AtualizaValorIPI();
            AtualizaValorST();

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                CalculaMargemBrutaItem();
        }

        /// <summary>
        /// Sets the quantity and total. IPI and ST are recomputed only when asked, so callers that
        /// skip them, such as AtualizaQuantidadeInicial, rely on a later price update to refresh
        /// the taxes.
        /// </summary>
        public void AtualizaQuantidade(decimal quantidade, bool atualizaIPI_ST)
        {
            QtdVenda = quantidade;
            VlrTotal = VlrVenda * QtdVenda;
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                VlrTotal = new Ldx_Object(VlrTotal).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            if (atualizaIPI_ST)
            {
                AtualizaValorIPI();
                AtualizaValorST();
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                CalculaMargemBrutaItem();
        }

        /// <summary>
        /// Computes VlrIPI on quantity times price, plus item freight when IdfFrete is "4", plus
        /// accessory expenses.
        /// </summary>
        public void AtualizaValorIPI()
        {
            VlrIPI = 0;
            // Zero when IPI is off globally, or when branches are in use and the branch's
            // IdfNaoCalculaIPI is not "0".
            if (!MDN_GlobalVars.ParametrosGlobais.IdfCalculaIPI ||
                MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && Pedido.Filial.IdfNaoCalculaIPI != "0")
                return;

            // With IPI removed from the table price, the base uses VlrTabelaPadrao, which still
            // includes IPI, instead of VlrVenda. Example: 10 × 20 at 5% gives 10.
            if (!RetiraVlrIPI)
                VlrIPI = (((QtdVenda * VlrVenda) +
                           (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" ? VlrFreteItem : 0) + VlrDespAcessoria) *
                          (Produto.PercIPI / 100M));
            else
                VlrIPI =
                    (((QtdVenda * VlrTabelaPadrao) + (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" ? VlrFreteItem : 0) +
                      VlrDespAcessoria) * (Produto.PercIPI / 100M));

            // Setting "1" truncates to two decimals. Otherwise the value is rounded to the
            // configured decimal places.
            if (MDN_GlobalVars.ParametrosGlobais.IdfArredondaTrucaIpiSt == "1")
                VlrIPI = new Ldx_Object(VlrIPI).Truncate(2).AsDecimal;
            else
            {
                VlrIPI = new Ldx_Object(VlrIPI).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
        }

        /// <summary>
        /// Computes VlrST. The first branch uses the configured substitution rule, the second a
        /// precalculated value per unit, the third forces zero, and the last a generic IVA formula.
        /// Every path ends with the same truncation or rounding.
        /// </summary>
        public void AtualizaValorST()
        {
            VlrST = 0;
            // The rule-based path needs ST enabled, a condition type other than "C", a client
            // subject to ST, SIM_PADRAO or order tax type "1", order tax type "0" when order types
            // are shown, a CEST code when CEST is checked, and a rule flagged IdfCest.
            if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO
                && Pedido.CondicaoPagamento.IdfTipo != "C"
                && Pedido.Cliente.IdfCalculaST
                && ((MDN_GlobalVars.ParametrosGlobais.IdfCalculaST == EN_Calculo_Sub_Tribu.SIM_PADRAO || (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido && _pedido.TipoPedido.IdfTipoCalculoImposto == "1")))
                && ((!MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido || (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido && _pedido.TipoPedido.IdfTipoCalculoImposto == "0")) &&
                    ((MDN_GlobalVars.ParametrosGlobais.IdfValCest && Produto.CodCest != "" && Produto.CodCest != null) || !MDN_GlobalVars.ParametrosGlobais.IdfValCest))
                && (_substituicaoTributaria.IdfCest))
            {
                // An empty rule gives no ST, and returns before the final rounding.
                if (_substituicaoTributaria.IsEmpty)
                    return;

                // Operation value: goods plus accessory expenses plus item freight when IdfFrete
                // is "4".
                decimal vlrTotal = (VlrVenda * QtdVenda) + VlrDespAcessoria +
                                   (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" ? VlrFreteItem : 0);
                // Weight-based quantity used to compare the average price with the VlrPauta
                // reference value.
                decimal qtdeTotal = (Produto.PesoUnidade * QtdVenda);
                decimal valorMedio = 0;

                // IdfPercIVA "0": the IVA markup is added to the average price per weight before
                // it is compared with VlrPauta, and the larger of the two is used.
                if (_substituicaoTributaria.IdfPercIVA == "0")
                {
                    // Zero weight would make the average undefined, so no ST is computed.
                    if (qtdeTotal <= 0)
                        return;
                    decimal valorOperacao = 0;
                    valorMedio = ((vlrTotal / qtdeTotal) + ((vlrTotal / qtdeTotal) * (_substituicaoTributaria.PercIVA / 100M)));
                    if (valorMedio < _substituicaoTributaria.VlrPauta)
                    {
                        valorOperacao = _substituicaoTributaria.VlrPauta;
                    }
                    else
                    {
                        valorOperacao = valorMedio;
                    }

                    VlrST = ((qtdeTotal * valorOperacao) *
                             (_substituicaoTributaria.PercAliquotaIVA / 100.00M)) -
                            (vlrTotal *
                             (_substituicaoTributaria.PercAliquota / 100.00M));
                }
                else if (_substituicaoTributaria.IdfPercIVA == "1")
                {
                    if (qtdeTotal <= 0)
                        return;
                    decimal valorOperacao = 0;
                    // IdfPercIVA "1": the average price is compared with VlrPauta before markup,
                    // and the IVA is applied to whichever is used. Example: total 1000 over weight
                    // 100 gives 10. Pauta 12 with 30% IVA gives 15.6. Then 100 × 15.6 × 18% − 1000
                    // × 12% = 160.8.
                    valorMedio = (vlrTotal / qtdeTotal);
                    if (valorMedio < _substituicaoTributaria.VlrPauta)
                    {
                        valorOperacao = _substituicaoTributaria.VlrPauta + ((_substituicaoTributaria.VlrPauta) * (_substituicaoTributaria.PercIVA / 100M));
                    }
                    else
                    {
                        valorOperacao = valorMedio + ((valorMedio) * (_substituicaoTributaria.PercIVA / 100M));
                    }

                    VlrST = ((qtdeTotal * valorOperacao) *
                             (_substituicaoTributaria.PercAliquotaIVA / 100.00M)) -
                            (vlrTotal *
                             (_substituicaoTributaria.PercAliquota / 100.00M));
                }
                else if (_substituicaoTributaria.IdfPercIVA == "2")
                {
                    // IdfPercIVA "2": IVA is added on value, the result is reduced by PercReducao,
                    // the ST rate is applied, and the own-operation tax on the goods value is
                    // subtracted.
                    decimal ICMS_Proprio = ((vlrTotal) * (_substituicaoTributaria.PercIVA / 100.00M));
                    valorMedio = ((vlrTotal) + ICMS_Proprio -
                                  (((vlrTotal) + ICMS_Proprio) *
                                   (_substituicaoTributaria.PercReducao / 100.00M)));
                    VlrST = (valorMedio *
                             (_substituicaoTributaria.PercAliquotaIVA / 100.00M)) -
                            (vlrTotal *
                             (_substituicaoTributaria.PercAliquota / 100.00M));
                }
                else if (_substituicaoTributaria.IdfPercIVA == "3")
                {
                    // IdfPercIVA "3": origin "0" uses PercAliquota and PercIVA, and other origins
                    // use the imported rates.
                    if (Produto.OrigemProduto == "0")
                    {
                        //Aliquota 1

                        if (Pedido.IdfConsumoInterno)
                        {
                            //Consideração do diferencial de aliquota
                            if (_substituicaoTributaria.IdfConsideraDIFAL)
                            {
                                // For internal consumption with DIFAL, the base is the value plus
                                // IPI net of the interstate rate, divided by one minus the
                                // internal rate. Example: 1000 with 12% and 18% gives 880 / 0.82 ≈
                                // 1073.17.
                                valorMedio =
                                    ((vlrTotal + VlrIPI -
                                      (vlrTotal + VlrIPI)*(_substituicaoTributaria.PercAliquota/100)) /
                                     (1 - (_substituicaoTributaria.PercICMS / 100)));
                            }
                            else
                            {
                                // Internal consumption without DIFAL uses value plus IPI with no
                                // markup.
                                valorMedio = (vlrTotal + VlrIPI);  
                            }                            
                        }
                        else
                        {
                            // For resale, value plus IPI is increased by the IVA percentage.
                            valorMedio = ((vlrTotal + VlrIPI) +
                                          ((vlrTotal + VlrIPI) *
                                           (_substituicaoTributaria.PercIVA / 100.00M)));
                        }

                        // ST is the internal rate on the base minus the own rate on the goods
                        // value.
                        VlrST = ((valorMedio) *
                                 (_substituicaoTributaria.PercICMS / 100.00M)) -
                                ((vlrTotal) *
                                 (_substituicaoTributaria.PercAliquota / 100.00M));
                    }
                    else
                    {
                        //Aliquota 2

                        if (Pedido.IdfConsumoInterno)
                        {
                            //Consideração do diferencial de aliquota
                            if (_substituicaoTributaria.IdfConsideraDIFAL)
                            {
                                // Same DIFAL base as above, but with the imported rate in place of
                                // PercAliquota.
                                valorMedio =
                                    ((vlrTotal + VlrIPI -
                                      (vlrTotal + VlrIPI)*(_substituicaoTributaria.PercICMSImportado/100))/
                                     (1 - (_substituicaoTributaria.PercICMS / 100)));
                            }
                            else
                            {
                                valorMedio = (vlrTotal + VlrIPI);
                            }
                        }
                        else
                        {
                          valorMedio = ((vlrTotal + VlrIPI) +
                                  ((vlrTotal + VlrIPI) *
                                   (_substituicaoTributaria.PercIVAImportado / 100.00M)));
                        }

                        // Imported goods subtract the tax at the imported rate.
                        VlrST = ((valorMedio) *
                                 (_substituicaoTributaria.PercICMS / 100.00M)) -
                                ((vlrTotal) *
                                 (_substituicaoTributaria.PercICMSImportado / 100.00M));
                    }
                }
            }
            else if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO
                     && Pedido.CondicaoPagamento.IdfTipo != "C"
                     && Pedido.Cliente.IdfCalculaST
                     && ((MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido && _pedido.TipoPedido.IdfTipoCalculoImposto == "1")))
            {
                // Order tax type "1" uses a precalculated ST per unit for the client's state and
                // ST regime.
                var subTributaria = new MD_STPreCalculado(Produto.Codigo, Produto.CodDerivacao, _pedido.Cliente.UfPrincipal,  _pedido.Cliente.IdfTipoRegimeST);
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas && (UnidadeAlternativa.DesUnidade != Produto.DesUnidade))
                {
                    // When the sale unit differs from the product's base unit, the per-unit ST is
                    // converted by the unit factor (multiplied for type "0", divided otherwise). A
                    // zero or negative factor counts as 1.
                    if (UnidadeAlternativa.IdfFatorConversao == "0")
                        VlrST = (subTributaria.VlrSTPreCalc*QtdVenda)*
                                (UnidadeAlternativa.VlrFatorConversao <= 0 ? 1M : UnidadeAlternativa.VlrFatorConversao);
                    else
                        VlrST = (subTributaria.VlrSTPreCalc*QtdVenda)/
                                (UnidadeAlternativa.VlrFatorConversao <= 0 ? 1M : UnidadeAlternativa.VlrFatorConversao);
                }
                else
                {
                    VlrST = subTributaria.VlrSTPreCalc*QtdVenda;
                }
            }
            else if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO
                     && Pedido.CondicaoPagamento.IdfTipo != "C"
                     && Pedido.Cliente.IdfCalculaST
                     && ((MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido && _pedido.TipoPedido.IdfTipoCalculoImposto == "2")))
            {
                // Order tax type "2" forces zero ST.
                VlrST = 0;
            }
            else if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.NAO
                && MDN_GlobalVars.ParametrosGlobais.IdfCalculaST != EN_Calculo_Sub_Tribu.SIM_PADRAO
                && Pedido.CondicaoPagamento.IdfTipo != "C"
                && Pedido.Cliente.IdfCalculaST
                && ((!MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido || (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido && _pedido.TipoPedido.IdfTipoCalculoImposto != "2"))
                && ((MDN_GlobalVars.ParametrosGlobais.IdfValCest && Produto.CodCest != "" && Produto.CodCest != null) || !MDN_GlobalVars.ParametrosGlobais.IdfValCest))
                && (_substituicaoTributaria.IdfCest))
            {
                // Fallback for rule types other than SIM_PADRAO. ST is the rate applied to the
                // IVA-increased value plus IPI, minus the rate applied to the value reduced by
                // PercReducao.
                decimal vlrTotal = (VlrVenda * QtdVenda) + VlrDespAcessoria +
                                   (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4" ? VlrFreteItem : 0);
                decimal vlrTotalReducao = (vlrTotal -
                                           (vlrTotal *
                                            (_substituicaoTributaria.PercReducao / 100.00M)));
                decimal vlrTotalAliq =
                    (vlrTotalReducao * (_substituicaoTributaria.PercAliquota / 100.00M));
                decimal vlrTotalIVA =
                    ((vlrTotal + VlrIPI) * (1 + (_substituicaoTributaria.PercIVA / 100.00M)));
                // Example: total 1000, IPI 50, IVA 40%, rate 12%, reduction 10% gives 1470 × 12% −
                // 900 × 12% = 176.4 − 108 = 68.4.
                VlrST = ((vlrTotalIVA * (_substituicaoTributaria.PercAliquota / 100.00M)) - vlrTotalAliq);
            }
            // Applies to every path that reaches here, including those that set zero.
            if (MDN_GlobalVars.ParametrosGlobais.IdfArredondaTrucaIpiSt == "1")
                VlrST = new Ldx_Object(VlrST).Truncate(2).AsDecimal;
            else
            {
                VlrST = new Ldx_Object(VlrST).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
        }

        /// <summary>
        /// Rebuilds VlrTabela for the chosen sale unit from VlrTabelaPadrao and the unit's
        /// conversion factor and charge. Unless apenasVlrTabela is true, it then reapplies or
        /// removes the quantity tier. IPI removal and the freight charge always follow.
        /// </summary>
        public void AtualizaUnidadeAlternativa(string desUnidade, bool apenasVlrTabela)
        {
            // Assigning through the property also sets DesUnidade to the unit's name.
            UnidadeAlternativa = new MD_UnidadeAlternativa(Produto.Codigo, Produto.CodDerivacao, desUnidade);
            if (UnidadeAlternativa.IsEmpty)
            {
                // With no conversion record for the unit, the table price goes back to the base
                // price.
                VlrTabela = VlrTabelaPadrao;
            }
            else
            {
                // A unit charge reduces the price. Example: 5 gives a factor of 0.95.
                var percEncargo = ( UnidadeAlternativa.PercEncargo == 0 ? 0 : UnidadeAlternativa.PercEncargo / 100 );
                if (UnidadeAlternativa.IdfFatorConversao == "1")
                {
                    // Type "1" divides the base price by the factor. Example: base 120, factor 12,
                    // charge 5 gives 120 / 12 × 0.95 = 9.5. Other types multiply, e.g. 10 × 12 =
                    // 120.
                    VlrTabela = (VlrTabelaPadrao / (UnidadeAlternativa.VlrFatorConversao <= 0 ? 1 : UnidadeAlternativa.VlrFatorConversao) * ( 1 - percEncargo ) );

                }
                else
                {
                    VlrTabela = (VlrTabelaPadrao * UnidadeAlternativa.VlrFatorConversao * ( 1 - percEncargo ));
                }
                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    VlrTabela = new Ldx_Object(VlrTabela).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                // The unit's charge is stored on the line as given, as a percentage.
                PercEncUnidItem =  UnidadeAlternativa.PercEncargo;
            }

            if (!apenasVlrTabela)
            {
                // The tier is rebuilt for the new unit, because the same quantity can fall into
                // another tier once converted.
                _descontoQuantidade = new MD_DescontoQuantidade(this);
                // A line that had a tier keeps or reapplies it while one exists, and clears it
                // otherwise. A line without a tier gets one when it now qualifies, and otherwise
                // only has its debit/credit base refreshed.
                if (IdfDescontoQuantidade)
                {
                    if (!_descontoQuantidade.IsEmpty)
                        AplicaDescontoQuantidade(false);
                    else
                        RemoverDescontoQuantidade(true);
                }
                else if (!_descontoQuantidade.IsEmpty)
                {
                    AplicaDescontoQuantidade(false);
                }
                else
                    AtualizaValorTabelaDebitoCredito(); // AplicaDescontoQuantidade() já calcula Debito/Credito
            }

            // Subtracts the VlrIPI currently stored on the line, which may have been computed at
            // the previous price.
            if (RetiraVlrIPI)
                VlrTabela -= VlrIPI;

            // The freight charge is applied after every unit change, on top of whatever VlrTabela
            // holds at this point.
            AplicaEncargoFrete();
        }

        /// <summary>
        /// Converts QtdVenda into the product's base unit for the given sale unit and stores the
        /// result in QtdVendidaUnidadePadrao.
        /// </summary>
        public void AtualizaQuantidadeVendidaNaUnidadePadrao(string desUnidade)
        {
            UnidadeAlternativa = new MD_UnidadeAlternativa(Produto.Codigo, Produto.CodDerivacao, desUnidade);
            if (UnidadeAlternativa.IsEmpty)
            {
                QtdVendidaUnidadePadrao = QtdVenda;
            }
            else
            {
                // Type "0" multiplies and other types divide. Example: 3 boxes with factor 12
                // gives 36 base units under "0". A zero or negative factor is treated as 1 when
                // dividing.
                if (UnidadeAlternativa.IdfFatorConversao == "0")
                    QtdVendidaUnidadePadrao = (QtdVenda*UnidadeAlternativa.VlrFatorConversao);
                else
                    QtdVendidaUnidadePadrao = (QtdVenda/
                                               (UnidadeAlternativa.VlrFatorConversao <= 0 ? 1 : UnidadeAlternativa.VlrFatorConversao));

                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    QtdVendidaUnidadePadrao = new Ldx_Object(QtdVendidaUnidadePadrao).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
        }

        /// <summary>
        /// Checks whether stock, converted to the sale unit, covers QtdVenda, and returns the
        /// converted stock through estoqueMedio. The stock source is the branch stock when
        /// IdfUtilizaEstoqueFilial is set, otherwise the product's average stock.
        /// </summary>
        public bool ValidaEstoqueMedioProduto(ref decimal estoqueMedio)
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial)
            {
                // Stock conversion is the inverse of the quantity conversion: type "0" divides.
                // Example: 120 units with factor 12 gives 10 boxes.
                if (UnidadeAlternativa.IsEmpty)
                    estoqueMedio = Produto.QtdEstoqueFilial(Pedido.Filial.Codigo, Pedido.Equipe.Codigo);
                else
                    estoqueMedio = (UnidadeAlternativa.IdfFatorConversao == "0" ? (Produto.QtdEstoqueFilial(Pedido.Filial.Codigo, Pedido.Equipe.Codigo) / (UnidadeAlternativa.VlrFatorConversao <= 0 ? 1 : UnidadeAlternativa.VlrFatorConversao)) : (Produto.QtdEstoqueFilial(Pedido.Filial.Codigo, Pedido.Equipe.Codigo) * UnidadeAlternativa.VlrFatorConversao));

                // Non-fractional products see whole units only, so 10.8 boxes count as 10.
                estoqueMedio = !Produto.IdfQtdeFracionaria ? Decimal.Truncate(estoqueMedio) : Decimal.Round(estoqueMedio, 2);

                // When stock is short and alternative units are off, the master product's stock is
                // checked in its place. The check fails when there is no master or its stock is
                // also short. With alternative units on, short stock always fails.
                if (estoqueMedio < QtdVenda)
                {
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
                    {
                        if (!Produto.ProdutoMaster.IsEmpty)
                        {
                            if (Produto.ProdutoMaster.QtdEstoqueFilial(Pedido.Filial.Codigo, Pedido.Equipe.Codigo) < QtdVenda)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                        return false;
                }
            }
            else
            {
                // Same check against the product's average stock instead of branch stock.
                if (UnidadeAlternativa.IsEmpty)
                    estoqueMedio = Produto.QtdEstoqueMedio;
                else
                    estoqueMedio = (UnidadeAlternativa.IdfFatorConversao == "0" ? (Produto.QtdEstoqueMedio / (UnidadeAlternativa.VlrFatorConversao <= 0 ? 1 : UnidadeAlternativa.VlrFatorConversao)) : (Produto.QtdEstoqueMedio * UnidadeAlternativa.VlrFatorConversao));

                estoqueMedio = !Produto.IdfQtdeFracionaria ? Decimal.Truncate(estoqueMedio) : Decimal.Round(estoqueMedio, 2);

                if (estoqueMedio < QtdVenda)
                {
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
                    {
                        if (!Produto.ProdutoMaster.IsEmpty)
                        {
                            if (Produto.ProdutoMaster.QtdEstoqueMedio < QtdVenda)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the order already holds this product and derivation with a sale price of zero.
        /// </summary>
        public bool InseridoComoBrinde()
        {
            string sql = " SELECT CDPROD " +
                         " FROM TMVSITE " +
                         "  WHERE CDPED  = '" + Pedido.Codigo + "'" +
                         "    AND CDPROD = '" + Produto.Codigo + "'" +
                         "    AND CDDRV  = '" + Produto.CodDerivacao + "'" +
                         "    AND VLVEND = 0 ";

            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// Checks whether the group's bonification limit still has room: bonified quantity of other
        /// products in the group plus this line's quantity must not exceed PercBonificacao percent
        /// of the client's negotiated quantity in the group. Only sent or closed orders that are
        /// not quotes are counted.
        /// </summary>
        public bool ValidaPercentualBonificacaoGrupoProduto()
        {
            decimal qtdTotalNegociado = 0;
            decimal qtdBonificado = 0;

            //pega a qtd acumulada por cliente dos negociados (calcular somente pedidos faturados qdo apagar os pedidos)
            var sql = " SELECT IFNULL(SUM(ITE.QTDVND), 0) AS QTDTVN" +
                      " FROM TMVSITE ITE" +
                      "       INNER JOIN TMVSCAB CAB" +
                      "          ON (CAB.CDPED = ITE.CDPED AND" +
                      "              CAB.CDCL = '" + Pedido.Cliente.Codigo + "' AND" +
                      "              (CAB.IDSTS = '" + ( (int) ENN_StatusPedido.TRANSMITIDO ) + "' OR CAB.IDSTS = '" + ( (int) ENN_StatusPedido.FECHADO ) + "') AND" +
                      "              CAB.IDORCA = '0')" +
                      "       INNER JOIN TMVOCNDPGTO CON" +
                      "          ON (CON.CDCNPG = CAB.CDCNPG AND" +
                      "              (CON.IDTPCN = 'N' OR CON.IDTPCN = 'G'))" +
                      "       INNER JOIN TMVOPROD PRO" +
                      "          ON (PRO.CDPROD = ITE.CDPROD AND" +
                      "              PRO.CDDRV  = ITE.CDDRV  AND" +
                      "              PRO.CDGRPR = '" + Produto.Grupo.Codigo + "')";


            // Negotiated quantity from "N" or "G" payment conditions, over all products of the
            // product's group.
            var drQtdComboNegociaco = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!drQtdComboNegociaco.IsEmpty)
            {
                qtdTotalNegociado = drQtdComboNegociaco.FieldByName("QTDTVN").AsDecimal;
            }
            drQtdComboNegociaco.Close();
            drQtdComboNegociaco.Dispose();

            //pesquisa qtd bonificacao já negociada
            sql = " SELECT IFNULL(SUM(ITE.QTDVND), 0) AS QTDBON" +
                  " FROM TMVSITE ITE" +
                  "       INNER JOIN TMVSCAB CAB" +
                  "          ON (CAB.CDPED = ITE.CDPED AND" +
                  "              CAB.CDCL = '" + Pedido.Cliente.Codigo + "' AND" +
                  "              (CAB.IDSTS = '" + ( (int) ENN_StatusPedido.TRANSMITIDO ) + "' OR CAB.IDSTS = '" + ( (int) ENN_StatusPedido.FECHADO ) + "') AND" +
                  "              CAB.IDORCA = '0')" +
                  "       INNER JOIN TMVOCNDPGTO CON" +
                  "          ON (CON.CDCNPG = CAB.CDCNPG AND" +
                  "              CON.IDTPCN = 'B')" +
                  "       INNER JOIN TMVOPROD PRO" +
                  "          ON (PRO.CDGRPR = '" + Produto.Grupo.Codigo + "')" +
                  "  WHERE (ITE.CDPROD = PRO.CDPROD AND ITE.CDDRV = PRO.CDDRV)" +
                  "    AND (ITE.CDPROD <> '" + Produto.Codigo + "' OR ITE.CDDRV  <> '" + Produto.CodDerivacao + "') ";

            // Bonified quantity from type "B" conditions, excluding this product and derivation so
            // that the line's own quantity is not counted twice.
            drQtdComboNegociaco = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!drQtdComboNegociaco.IsEmpty)
            {
                qtdBonificado = drQtdComboNegociaco.FieldByName("QTDBON").AsDecimal;
            }
            drQtdComboNegociaco.Dispose();

            // Example: 200 negotiated at 10% allows 20. With 15 already bonified, a quantity of 4
            // passes (19) and 6 fails (21).
            decimal percMaxBonificado = qtdTotalNegociado * (Produto.Grupo.PercBonificacao / 100.0M);
            return ((qtdBonificado + QtdVenda) <= percMaxBonificado);
        }

        /// <summary>
        /// Quantity of the product in the order. With derivations or a campaign it is the sum over
        /// all stored lines of the product, across every derivation. Otherwise it is this line's
        /// QtdVenda.
        /// </summary>
        public decimal QuantidadeNegociadaProduto()
        {
            decimal qtd = 0;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao || Pedido.IsCampanhaDesconto)
            {
                string sql = " SELECT SUM(QTDVND) AS TOTAL " +
                             " FROM TMVSITE" +
                             "  WHERE CDPED  = '" + Pedido.Codigo + "'" +
                             "    AND CDPROD = '" + Produto.Codigo + "' ";

                Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
                if (!dr.IsEmpty)
                {
                    qtd = dr.FieldByName("TOTAL").AsDecimal;
                }
                dr.Close();
                dr.Dispose();
            }
            else
            {
                qtd = QtdVenda;
            }
            return qtd;
        }

        /// <summary>
        /// Stock counted at the client for this product in the latest survey dated today or later
        /// by the user's equipe, or −1 when there is none.
        /// </summary>
        public decimal QuantidadeEstoqueLevantadoProduto()
        {
            decimal qtd = -1;

            // The lower date bound is today at midnight, built from day, month and year and
            // converted to a Unix timestamp by MDN_GlobalVars.
            string sql = " SELECT QTDEST AS QTD " +
                         " FROM TMVSLVCL EL" +
                         "  WHERE EL.CDCL = '" + Pedido.Cliente.Codigo + "'" +
                         "AND EL.CDEQP = '" + MDN_GlobalVars.Usuario.Equipe.Codigo + "'" +
                         " AND EL.CDPR = '" + Produto.Codigo + "'" +
                         " AND EL.CDDRV = '" + Produto.CodDerivacao + "'" +
                         " AND EL.DTLEV = " +
                         " (SELECT MAX(TMP_EL.DTLEV) FROM TMVSLVCL TMP_EL " +
                         "   WHERE TMP_EL.DTLEV >= '" +
                         MDN_GlobalVars.ConvertDateTimeToUnixTimestamp(DateTime.Parse(DateTime.Now.Day + "/" + DateTime.Now.Month + "/" + DateTime.Now.Year)) +
                         "' " +
                         " AND TMP_EL.CDCL = '" + Pedido.Cliente.Codigo + "'" +
                         " AND TMP_EL.CDEQP = '" + MDN_GlobalVars.Usuario.Equipe.Codigo + "'" +
                         " AND TMP_EL.CDPR = '" + Produto.Codigo + "'" +
                         " AND TMP_EL.CDDRV = '" + Produto.CodDerivacao + "') ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                qtd = dr.FieldByName("QTD").AsDecimal;
            }
            dr.Close();
            dr.Dispose();
            return qtd;
        }

        /// <summary>
        /// Turns the line into a free item: prices, limits, discounts, taxes and margin all become
        /// zero. Quantity is left unchanged.
        /// </summary>
        public void AtualizaComoBrinde()
        {
            VlrVenda = 0;
            PercDescAcres = 0;
            VlrTotal = 0;
            VlrTabela = 0;
            VlrTabelaPadrao = 0;
            PercAcrescimoMax = 0;
            PercDescontoMax = 0;
            VlrIPI = 0;
            VlrST = 0;
            PercMargemBruta = 0;
        }

        /// <summary>
        /// The tier is reapplied only when one exists, rule "1" is active and the order is not on a
        /// campaign. In every other case it is removed without clearing the stored tier.
        /// </summary>
        public void ReAplicaDescontoQuantidade()
        {
            if (!DescontoQuantidade.IsEmpty && MDN_GlobalVars.ParametrosGlobais.IdfRegraDescontoQuantidade == "1" && !Pedido.IsCampanhaDesconto)
                AplicaDescontoQuantidade(true);
            else
                RemoverDescontoQuantidade(false);
        }

        /// <summary>
        /// Applies the current quantity tier, either by lowering VlrTabela or by setting it as the
        /// line's discount, then rebuilds VlrVenda, the total, taxes, the debit/credit base and the
        /// maximum discount.
        /// </summary>
        public void AplicaDescontoQuantidade(bool idfAtualizaVlrTabela)
        {
            // Tiers of type "O" are never applied here. AtualizaDescontoMaximoFinal only uses them
            // as a discount limit.
            if (DescontoQuantidade.IdfTipoAplicacao == "O")
                return;

            IdfDescontoQuantidade = true;

            // A tier on the table value lowers VlrTabela. A tier on the sale value sets
            // PercDescAcres instead.
            if (DescontoQuantidade.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_TABELA)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
                {
                    // With alternative units, VlrTabela can first be rebuilt for the current unit,
                    // and the tier is then taken off that value.
                    if (idfAtualizaVlrTabela)
                        AtualizaUnidadeAlternativa(UnidadeAlternativa.DesUnidade, true);

                    // Promotional prices get the tier only when IdfDescQuantProdPromocao allows
                    // it. Each call to BuscaPrecoPromocao that finds a promotion also replaces
                    // VlrTabela with the promotional price, and the tier is then applied to that
                    // price.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "0" ||
                        (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0" && (!BuscaPrecoPromocao() || (BuscaPrecoPromocao() && MDN_GlobalVars.ParametrosGlobais.IdfDescQuantProdPromocao))))
                    {
                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                            VlrTabela = new Ldx_Object(VlrTabela - (VlrTabela * (DescontoQuantidade.PercDesconto / 100))).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                        else
                            VlrTabela = (VlrTabela - (VlrTabela * (DescontoQuantidade.PercDesconto / 100)));
                    }
                }
                else
                {

                    // Without alternative units the tier is taken off VlrTabelaPadrao, so repeated
                    // calls do not stack. Example: base 100 with a 5% tier gives 95, then the IPI
                    // amount is subtracted when RetiraVlrIPI holds.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "0" ||
                        (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0" && (!BuscaPrecoPromocao() || (BuscaPrecoPromocao() && MDN_GlobalVars.ParametrosGlobais.IdfDescQuantProdPromocao))))
                    {
                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                            VlrTabela = new Ldx_Object(VlrTabelaPadrao - (VlrTabelaPadrao * (DescontoQuantidade.PercDesconto / 100))).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                        else
                            VlrTabela = (VlrTabelaPadrao - (VlrTabelaPadrao * (DescontoQuantidade.PercDesconto / 100)));
                    }
                    if (RetiraVlrIPI)
                        VlrTabela -= VlrIPI;
                }
            }
            else if (DescontoQuantidade.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_VENDA)
            {
                // PercDescAcres takes the tier's percentage, replacing any discount the seller had
                // typed.
                PercDescAcres = DescontoQuantidade.PercDesconto;
            }

            // The debit/credit base is taken after VlrTabela changes so that it includes the tier.
            AtualizaValorTabelaDebitoCredito();

            // The line's discount is reapplied to the new table price.
            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                VlrVenda = new Ldx_Object(VlrTabela - (VlrTabela * (PercDescAcres / 100))).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            else
                VlrVenda = (VlrTabela - (VlrTabela * (PercDescAcres / 100)));

            // This total is not rounded here, unlike in AtualizaDesconto.
            VlrTotal = VlrVenda * QtdVenda;

            AtualizaValorIPI();
            AtualizaValorST();

            // The tier can change the maximum discount, so the final limit is recomputed last.
            AtualizaDescontoMaximoFinal();

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                CalculaMargemBrutaItem();
        }

        /// <summary>
        /// Undoes the quantity tier. A sale-value tier's discount and limit are reset, the table
        /// value is restored from the base, and VlrVenda, the total, taxes and limits are rebuilt.
        /// With limpaDesconto true the stored tier is replaced by an empty one.
        /// </summary>
        public void RemoverDescontoQuantidade(bool limpaDesconto)
        {
            // Read before the optional reset, so the tier being removed decides whether the
            // discount is zeroed.
            if (DescontoQuantidade.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_VENDA)
            {
                PercDescAcres = 0;
                PercDescontoMax = PercDescontoMaxBase;
            }

            if (limpaDesconto)
            {
                DescontoQuantidade = new MD_DescontoQuantidade();
            }

            IdfDescontoQuantidade = false;

            // Read after the optional reset, so when the tier was cleared this depends on what an
            // empty MD_DescontoQuantidade reports.
            if (DescontoQuantidade.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_TABELA)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
                {
                    AtualizaUnidadeAlternativa(UnidadeAlternativa.DesUnidade, true);
                }
                else
                {
                    VlrTabela = VlrTabelaPadrao;
                    if (RetiraVlrIPI)
                        VlrTabela -= VlrIPI;
                }
            }

            // Freight is applied again because VlrTabela was rebuilt from the base price.
            AplicaEncargoFrete();
            AtualizaValorTabelaDebitoCredito();

            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                VlrVenda = new Ldx_Object(VlrTabela - (VlrTabela * (PercDescAcres / 100))).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            else
                VlrVenda = (VlrTabela - (VlrTabela * (PercDescAcres / 100)));

            VlrTotal = VlrVenda * QtdVenda;

            AtualizaValorIPI();
            AtualizaValorST();

            AtualizaDescontoMaximoFinal();

            if (MDN_GlobalVars.ParametrosPerfil.IdfCalculoMargemBruta)
                CalculaMargemBrutaItem();
        }

        /// <summary>
        /// Fails only when the ceiling check is enabled, the discount exceeds the ceiling, and the
        /// ceiling is above the given maximum. Example: ceiling 15, maximum 10: a discount of 16
        /// fails and 12 passes.
        /// </summary>
        public bool ValidaDescontoTeto(decimal descontoMaximo)
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfValidaDescontoTeto && PercDescAcres > MDN_GlobalVars.ParametrosPerfil.PercDescontoTeto &&
                MDN_GlobalVars.ParametrosPerfil.PercDescontoTeto > descontoMaximo)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the starting discount. A campaign order takes the maximum of the tier for the
        /// current quantity. Other orders follow the initial sale value setting.
        /// </summary>
        public void AtualizaDescontoInicial()
        {
            if (Pedido.IsCampanhaDesconto)
            {
                // Needs ElementoCampanha, which AtualizaQuantidadeInicial sets when it finds the
                // campaign element.
                MD_CampanhaDescontoQuantidade cpQuantidade = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(ElementoCampanha, QtdVenda);
                PercDescontoMax = cpQuantidade.PercDescMax;
                AtualizaDesconto(PercDescontoMax);
            }
            else
            {
                switch (MDN_GlobalVars.ParametrosPerfil.IdfValorVendaInicial)
                {
                    case EN_ValorVendaInicial.VALOR_TABELA:
                        // Re-applies the discount the line already carries, which may be an
                        // automatic policy discount set earlier in the chain.
                        AtualizaDesconto(PercDescAcres);
                        break;
                    case EN_ValorVendaInicial.VALOR_TABELA_MAX_E_ACRESC_MAX:
                        AtualizaDesconto((PercAcrescimoMax * (-1.0000M))); //multiplica por -1 para ficar negativo como convenção do mobile                
                        break;
                    case EN_ValorVendaInicial.VALOR_TABELA_MIN_E_DESC_MAX:
                        // Starts at the lowest allowed price.
                        AtualizaDesconto(PercDescontoMax);
                        break;
                }
            }
        }

        /// <summary>
        /// Checks a markup (negative PercDescAcres). A promotional line needs
        /// IdfPermiteAcrescPromocao, every line needs IdfPermiteAcrescimo, and a markup above
        /// PercAcrescimoMax fails unless overshooting is allowed, in which case only a warning is
        /// returned.
        /// </summary>
        public bool ValidaAcrescimoMaximo(ref string msgResult)
        {
            msgResult = "";

            // A discount or zero never fails here, and msgResult is left empty.
            if (PercDescAcres < 0)
            {
                if (IdfPromocao && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteAcrescPromocao)
                {
                    msgResult = "O valor do item é promocional!\n\nNão é permitido aplicar acréscimo.";
                    return false;
                }
                else if (!MDN_GlobalVars.ParametrosPerfil.IdfPermiteAcrescimo)
                {
                    msgResult = "Não é permitido aplicar acréscimo!\n\nNegociação não permitida.";
                    return false;
                }

                // Example: PercDescAcres −8 against a maximum of 5 gives 8 > 5.
                if ((PercDescAcres * (-1)) > PercAcrescimoMax)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfEstourarAcrescMaxItem)
                    {
                        msgResult = "Acréscimo superior a " + new Ldx_Object(PercAcrescimoMax).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\nNegociação permitida.";
                    }
                    else
                    {
                        msgResult = "Acréscimo superior a " + new Ldx_Object(PercAcrescimoMax).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\nNegociação não permitida.";
                        return false;
                    }
                }
            }

            return true;
        }

        public bool ValidaDescontoMaximo(ref string msgResult)
        {
            msgResult = "";

            // With overshooting forbidden, any discount above PercDescontoMax fails. Otherwise
            // only the ceiling can fail it, and SIM_E_EXIBE_MENSAGEM returns true with a warning.
            if (MDN_GlobalVars.ParametrosPerfil.IdfEstourarDescMaxItem == EN_RegraEstouroDesconto.NAO)
            {
                if (PercDescAcres > PercDescontoMax)
                {
                    msgResult = "Desconto superior ao máximo permitido de " + new Ldx_Object(PercDescontoMax).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\nNegociação não permitida.";
                    return false;
                }
            }
            else
            {
                if (PercDescAcres > PercDescontoMax)
                {
                    if (!ValidaDescontoTeto(PercDescontoMax))
                    {
                        msgResult = "Desconto do item maior que o desconto teto de " + new Ldx_Object(MDN_GlobalVars.ParametrosPerfil.PercDescontoTeto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\nNegociação não permitida.";
                        return false;
                    }
                    else if (MDN_GlobalVars.ParametrosPerfil.IdfEstourarDescMaxItem == EN_RegraEstouroDesconto.SIM_E_EXIBE_MENSAGEM)
                    {
                        msgResult = "Desconto superior ao desconto máximo de " + new Ldx_Object(PercDescontoMax).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!\n\nNegociação permitida.";
                    }                    
                }
            }

            return true;
        }

        /// <summary>
        /// Formats the client's last purchase of the product as date, quantity, discount percentage
        /// and unit price separated by " | ", or "-" when there is no history.
        /// </summary>
        public string DadosUltimaCompra()
        {
            string result = "-";
            Ldx_DbDataTable dt = Produto.SelecionaHistoricoVendas(Pedido.Cliente.Codigo);
            if (!dt.IsEmpty)
            {
                result = dt.FieldByName("DTEMIS").DateTimeToDataPadrao().AsString + " | " + new Ldx_Object(dt.FieldByName("QTPED").AsDecimal).DecimalFormatMilhar(2).AsString + " | " + new Ldx_Object(dt.FieldByName("PCDSAC").AsDecimal).DecimalFormatMilhar(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "% | " + new Ldx_Object(dt.FieldByName("VLUNIT").AsDecimal).DecimalFormatCurrency().AsString;
            }
            dt.Dispose();

            return result;
        }

        /// <summary>
        /// Accessory expense equals the company's value per grouping block times the number of
        /// blocks sold, counted in the base unit. Nothing changes when the company value or the
        /// grouping is zero.
        /// </summary>
        public void CalculaDespesaAcessoria()
        {
            if (Produto.Empresa.VlrDespAcessoria > 0 && Produto.AgrupMinimo != 0)
            {
                // Example: 24 units with grouping 12 and value 3 gives 24 / 12 × 3 = 6.
                if (DesUnidade == Produto.DesUnidade)
                    VlrDespAcessoria = (QtdVenda / Produto.AgrupMinimo * Produto.Empresa.VlrDespAcessoria);
                else
                {
                    decimal qtdePadrao = 0;
                    // For another unit, the quantity is converted to the base unit first (type "0"
                    // multiplies, other types divide). The conversion object becomes the line's
                    // current unit.
                    UnidadeAlternativa = new MD_UnidadeAlternativa(Produto.Codigo, Produto.CodDerivacao, DesUnidade);
                    if (UnidadeAlternativa.IdfFatorConversao == "0")
                        qtdePadrao = (QtdVenda * UnidadeAlternativa.VlrFatorConversao);
                    else
                        qtdePadrao = (QtdVenda / (UnidadeAlternativa.VlrFatorConversao <= 0 ? 1 : UnidadeAlternativa.VlrFatorConversao));
                    VlrDespAcessoria = (qtdePadrao / Produto.AgrupMinimo * Produto.Empresa.VlrDespAcessoria);
                }
            }
        }

        /// <summary>
        /// Checks that the quantity is a multiple of the grouping when the payment condition and
        /// the chosen table both honour it. Returns true in every case it does not check.
        /// </summary>
        public bool ValidaVendaAgrupamentoMinimoComplementar(ref string mensagemRetorno)
        {
            MD_CadTabelaPrecos tabPreco;

            if ((MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO))
                tabPreco = Pedido.TabPreco;
            else
                tabPreco = TabPreco;

            if (!Pedido.CondicaoPagamento.IdfConsideraAgrupMinimo || !tabPreco.IdfConsideraAgrupMin)
                return true;

            decimal agrupRealizacao = Produto.AgrupMinimo;

            // The complementary grouping replaces the minimum grouping once the quantity reaches
            // it and its check is enabled.
            if (MDN_GlobalVars.ParametrosPerfil.IdfValidaAgrupamentoComplementar && Produto.AgrupComplementar != 0 && QtdVenda >= Produto.AgrupComplementar)
                agrupRealizacao = Produto.AgrupComplementar;

            // Only sales in the base unit are checked. Scaling by 100 compares two-decimal values
            // as integers. Example: 1.5 against 0.5 gives 150 % 50 = 0 and passes, while 1.3 gives
            // 30 and fails.
            if (agrupRealizacao != 0 && DesUnidade == Produto.DesUnidade && (QtdVenda * 100) % (agrupRealizacao * 100) != 0)
            {
                if (_pedido.CondicaoPagamento.IdfTipo != "T")
                {
                    mensagemRetorno = "A quantidade deve ser múltiplo de " + agrupRealizacao + "!";
                    return false;
                }
                else
                {
                    // Type "T" orders skip the check when IdfInibeValidacaoQtdMultiplaTroca is
                    // set.
                    if (!MDN_GlobalVars.ParametrosGlobais.IdfInibeValidacaoQtdMultiplaTroca)
                    {
                        mensagemRetorno = "A quantidade deve ser múltiplo de " + agrupRealizacao + "!";
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fails when the quantity bought today by the client in other orders with type "N"
        /// conditions, plus this line's quantity, exceeds the maximum set for this client or for
        /// all clients ("0").
        /// </summary>
        public bool ValidaQtdMaxProdCli(ref string mensagemRetorno)
        {
            var result = true;

            // The comma in QtdVenda's text form is replaced by a dot so the number is a valid SQL
            // literal.
            var sql = " SELECT CLIPROD.QTMXCL" +
                      " FROM TMVOCLIPROD CLIPROD" +
                      "  WHERE CLIPROD.CDPROD = '" + Produto.Codigo + "'" +
                      "    AND CLIPROD.CDDRV = '" + Produto.CodDerivacao + "'" +
                      "    AND (CLIPROD.CDCL = '" + Pedido.Cliente.Codigo + "'" +
                      "         OR CLIPROD.CDCL = '0')" +
                      "    AND CLIPROD.QTMXCL <" +
                      "         (COALESCE((" +
                      "                    SELECT SUM(ITE.QTDVND)" +
                      "                    FROM TMVSITE ITE" +
                      "                    WHERE " +
                      "                     ITE.CDPROD = CLIPROD.CDPROD" +
                      "                       AND ITE.CDDRV =  CLIPROD.CDDRV" +
                      "                       AND ITE.CDPED <> '" + Pedido.Codigo + "'" +
                      "                       AND ITE.CDPED IN (" +
                      "                                            SELECT CAB.CDPED" +
                      "                                            FROM TMVSCAB CAB, TMVOCNDPGTO CNDPGTO" +
                      "                                            WHERE CAB.CDCNPG = CNDPGTO.CDCNPG" +
                      "                                                AND CAB.CDCL = '" + Pedido.Cliente.Codigo + "'" +
                      "                                                AND CAB.DTPED >= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(DateTime.Now.Date) + "" +
                      "                                               AND CNDPGTO.IDTPCN = 'N'" +
                      "                                            )"+
                      "                   ), 0) + " + QtdVenda.ToString().Replace(",", ".") + ") ";

            // Any returned row means some applicable limit was passed, and its QTMXCL is shown in
            // the message.
            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                mensagemRetorno = "A quantidade máxima de venda permitida deste item para este cliente foi atingida - " + dr.FieldByName("QTMXCL").AsString + " itens.\nImpossível inserir este item no pedido!";
                result = false;
            }

            dr.Close();
            dr.Dispose();

            return result;
        }

        /// <summary>
        /// True when the product and derivation are allowed for the order's payment condition, or
        /// when the product has no payment-condition restriction at all. The outer query reads
        /// TMVOCNDPGTOPROD itself, so a row comes back only when that table holds at least one row.
        /// </summary>
        public bool ValidaCondPgtoLibProd()
        {
            var result = false;

            var sql = " SELECT CNDPGTOPROD.CDCNPG" +
                      " FROM TMVOCNDPGTOPROD CNDPGTOPROD" +
                      "  WHERE " +
                      "      EXISTS ( SELECT 1" +
                      "                FROM TMVOCNDPGTOPROD CNDPGTOPROD" +
                      "               WHERE CNDPGTOPROD.CDPROD = '" + Produto.Codigo + "'" +
                      "                     AND CNDPGTOPROD.CDDRV = '" + Produto.CodDerivacao + "'" +
                      "                     AND CNDPGTOPROD.CDCNPG = '" + Pedido.CondicaoPagamento.Codigo + "'" +
                      "              )" +
                      "  OR " +
                      "  NOT EXISTS ( SELECT 1" +
                      "                 FROM TMVOCNDPGTOPROD CNDPGTOPROD2" +
                      "                WHERE CNDPGTOPROD2.CDPROD =  '" + Produto.Codigo + "'" +
                      "                     AND CNDPGTOPROD2.CDDRV = '" + Produto.CodDerivacao + "'" +
                      "              ) ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                result = true;
            }

            dr.Close();
            dr.Dispose();

            return result;
        }

        /// <summary>
        /// Rounds a quantity up to the next multiple of the product's minimum grouping. Example:
        /// grouping 6: 14 gives 18, 12 stays 12, and 0 or 4 give 6.
        /// </summary>
        public decimal AgrupamentoMinimoProximoMultiplo(decimal quantidade)
        {
            decimal resultante = 0.0000M;
            // A negative grouping is turned positive on the product itself, so the change is seen
            // by every later reader of Produto.AgrupMinimo.
            if (Produto.AgrupMinimo < 0)
                Produto.AgrupMinimo = Math.Abs(Produto.AgrupMinimo);

            // Keeps the quantity for no grouping or for a grouping above 32767 without
            // IdfQtdeSup32767. The checks below are not in an else, so whenever they match they
            // replace this value.
            if (Produto.AgrupMinimo == 0 || (!MDN_GlobalVars.ParametrosPerfil.IdfQtdeSup32767 && Produto.AgrupMinimo > 32767))
                resultante = quantidade;

            if (quantidade == 0 || quantidade <= Produto.AgrupMinimo)
                resultante = Produto.AgrupMinimo;

            // Truncating the quotient and adding one gives the next block. Example: 14 / 6 = 2.33
            // becomes 2, plus 1 is 3, times 6 is 18.
            if (quantidade > Produto.AgrupMinimo)
                resultante = (quantidade % Produto.AgrupMinimo == 0) ? quantidade : ((Math.Truncate((decimal)(quantidade / Produto.AgrupMinimo)) + 1) * Produto.AgrupMinimo);
            return resultante;
        }

        /// <summary>
        /// Checks the client's weight quota for the product's supplier and family. Fails with a
        /// message when the quota's real weight, plus this line, plus the other negotiated lines of
        /// the family, exceeds the planned weight.
        /// </summary>
        public bool ValidarCotaPeso(ref string mensagem)
        {
            // Runs only with quotas on, quotes not allowed, and a product that has both family and
            // supplier.
            if (MDN_GlobalVars.ParametrosPerfil.IdfCota && !MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoOrcamento &&
                !Produto.Familia.IsEmpty && !Produto.Fornecedor.IsEmpty)
            {
                //busca a cota somente da familia atual

                decimal pesoPlanejado = 0;
                decimal pesoReal = 0;

                if (ExisteCotaPesos(ref pesoPlanejado, ref pesoReal))
                {
                    decimal pesoNovoItem = Peso();
                    decimal pesoItensNegociados = PesoItensNegociados();
                    decimal novoPesoRealTotal = pesoReal + pesoNovoItem + pesoItensNegociados;

                    decimal diferencaPeso = (pesoPlanejado - novoPesoRealTotal) * -1;

                    if (diferencaPeso > 0)
                    {
                        mensagem = "Item não incluído. A cota do peso planejada para negociação desta família foi ultrapassada em " +  new Ldx_Object(diferencaPeso).DecimalFormat(2).AsString + "!";
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sums the weight of the client's family lines in sent or closed non-quote orders,
        /// excluding this order's line for this product so it is not counted alongside Peso().
        /// </summary>
        private decimal PesoItensNegociados()
        {
            decimal pesoItensNegociados = 0.000M;

            // Converts each line to base-unit weight by the alternative-unit flag in TMVSPARAMGL
            // and the unit's conversion type. A missing factor counts as 1.
            string sql = " SELECT " +
                         "  SUM(CASE WHEN PAR.IDUNAL = '0' THEN ROUND(PRO.QTPESO * ITE.QTDVND, 4) " +
                         "  WHEN PAR.IDUNAL = '1' AND UND.IDTPCV = '0' THEN ROUND(PRO.QTPESO * ITE.QTDVND * IFNULL(UND.VLFTCV, 1), 4) " +
                         "  WHEN PAR.IDUNAL = '1' AND UND.IDTPCV = '1' THEN ROUND(PRO.QTPESO * ITE.QTDVND / IFNULL(UND.VLFTCV, 1), 4) " +
                         "  ELSE 0.00 END ) AS PESO " +
                         " FROM TMVSITE ITE, " +
                         " TMVSCAB CAB, " +
                         " TMVOPROD PRO, " +
                         " TMVSPARAMGL PAR " +
                         " LEFT JOIN TMVOUNDALT UND " +
                         "   ON UND.CDPROD = ITE.CDPROD " +
                         "  AND UND.CDDRV = ITE.CDDRV " +
                         "  AND UND.DSUNID = ITE.DSUNID " +
                         " WHERE CAB.CDPED = ITE.CDPED " +
                         "   AND ITE.CDPROD = PRO.CDPROD " +
                         "   AND CAB.CDCL = '" + Pedido.Cliente.Codigo + "'" +
                         "   AND CAB.IDSTS IN ('" + (int)ENN_StatusPedido.TRANSMITIDO + "','" + (int)ENN_StatusPedido.FECHADO + "')" +
                         "   AND CAB.IDORCA = '0'" +
                         "   AND PRO.CDFORN = '" + Produto.Fornecedor.Codigo + "'" +
                         "   AND PRO.CDFAM = '" + Produto.Familia.CodFamilia + "'" +
                         "   AND NOT ( ITE.CDPED = '" + Pedido.Codigo + "' " +
                         "             AND ITE.CDPROD = '" + Produto.Codigo + "' " +
                         "             AND ITE.CDDRV = '" + CodDerivacao + "') ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
                pesoItensNegociados = dr.FieldByName("PESO").DecimalFormat(4).AsDecimal;

            dr.Close();
            dr.Dispose();

            return pesoItensNegociados;
        }

        /// <summary>
        /// Reads planned and real weight from the client's quota for the product's supplier and
        /// family. Both come back as zero with false when there is no quota.
        /// </summary>
        private bool ExisteCotaPesos(ref decimal pesoPlanejado, ref decimal pesoReal)
        {
            bool result = false;
            pesoPlanejado = 0;
            pesoReal = 0;

            string sql = " SELECT " +
                         "  VLPSPN, " +
                         "  VLPSRE " +
                         "  FROM TMVOCOTA " +
                         "  WHERE CDCL   = '" + Pedido.Cliente.Codigo + "' " +
                         "    AND CDFORN = '" + Produto.Fornecedor.Codigo + "' " +
                         "    AND CDFAM  = '" + Produto.Familia.CodFamilia + "' ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
            {
                pesoPlanejado = dr.FieldByName("VLPSPN").AsDecimal;
                pesoReal = dr.FieldByName("VLPSRE").AsDecimal;
                result = true;
            }
            dr.Close();
            dr.Dispose();

            return result;
        }

        /// <summary>
        /// This line's weight: unit weight times quantity, converted by the unit factor when
        /// alternative units are on, and rounded to four places.
        /// </summary>
        private decimal Peso()
        {
            var pesoResultante = 0.000M;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
            {
                // A zero or negative factor counts as 1.
                var conversao = UnidadeAlternativa.VlrFatorConversao > 0 ? UnidadeAlternativa.VlrFatorConversao : 1;

                if (UnidadeAlternativa.IdfFatorConversao == "0")
                    pesoResultante = (Produto.PesoUnidade * QtdVenda) * conversao;
                else
                    pesoResultante = (Produto.PesoUnidade * QtdVenda) / conversao;
            }
            else
            {
                pesoResultante = (Produto.PesoUnidade * QtdVenda);
            }

            return new Ldx_Object(pesoResultante).Round(4).AsDecimal;
        }

        /// <summary>
        /// Spreads the order's freight over its lines by weight share and stores each line with
        /// refreshed IPI and ST. Orders with zero total weight or no lines are left unchanged.
        /// </summary>
        public static void CalculaFreteItem(string codPedido)
        {
            string sql = " SELECT CDPROD, " +
                         "        CDDRV " +
                         " FROM TMVSITE " +
                         " WHERE CDPED = '" + codPedido + "' ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);

            var pedido = new MD_PedidoMD1(codPedido, "TMVSCAB");
            MD_PedidoItemMD1 item;
            // Each line's share uses the order's total weight, computed once before the loop.
            decimal totalPesoPedido = pedido.PesoTotal();

            if (!dr.IsEmpty && totalPesoPedido > 0.000M)
            {
                do
                {
                    // Each stored line is reloaded through the main constructor with an empty
                    // payment condition. An existing line is not reinitialised, so only freight
                    // and taxes change.
                    item = new MD_PedidoItemMD1(pedido, dr.FieldByName("CDPROD").AsString, dr.FieldByName("CDDRV").AsString, false, String.Empty);
                    // Example: freight 100, line weight 30, order weight 120 gives 25.00.
                    item.VlrFreteItem = new Ldx_Object(pedido.VlrFrete * (item.Peso() / totalPesoPedido)).Round(2).AsDecimal;

                    item.AtualizaValorIPI();
                    item.AtualizaValorST();

                    // Each line is stored as it is computed.
                    item.Update();
                } while (dr.Next());
            }

            dr.Close();
            dr.Dispose();
        }

        /// <summary>
        /// Computes PercMargemBruta and SomaMargemSubTotal from the TMVOMARGEM row for the product
        /// and the order's table. Without a row or with a zero sale price, the previous values
        /// stay.
        /// </summary>
        public void CalculaMargemBrutaItem()
        {
            // The derivation filter uses the product's derivation when derivations are on,
            // otherwise '0'.
            string sql = " SELECT VLCSLI, VLTXVE, PCIMPC, VLFRKG, PCFRET, PCCOMI " +
                         "   FROM TMVOMARGEM  " +
                         "  WHERE CDPROD = '" + Produto.Codigo + "' " +
                         "    AND CDTAB  = '" + Pedido.CodTabelaPreco + "' " +
                         (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao ? " AND CDDRV = '" + Produto.CodDerivacao + "' " : " AND CDDRV = '0'");

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty && VlrVenda > 0)
            {
                decimal custoOperacional;
                decimal percComissao;
                decimal percImpostos;
                decimal valorFrete;
                decimal percFrete;
                decimal percentualComissao = 0.000M;

                custoOperacional = dr.FieldByName("VLCSLI").AsDecimal;
                percComissao = dr.FieldByName("VLTXVE").AsDecimal;
                percImpostos = dr.FieldByName("PCIMPC").AsDecimal;
                valorFrete = dr.FieldByName("VLFRKG").AsDecimal;
                percFrete = dr.FieldByName("PCFRET").AsDecimal;
                percentualComissao = dr.FieldByName("PCCOMI").AsDecimal;

                // Cost is the fixed cost plus the sale price times each rate read from the row.
                // The rates are used as read, with no division by 100.
                var vlrMargemBruta = custoOperacional + (VlrVenda * percComissao) + (VlrVenda * percImpostos) + (VlrVenda * valorFrete) + (VlrVenda * percFrete) + (VlrVenda * percentualComissao);
                // Example: sale 100, fixed cost 10, rates totalling 0.2 give cost 30 and a margin
                // of (100 − 30) / 100 × 100 = 70%.
                PercMargemBruta = ((VlrVenda - vlrMargemBruta) / VlrVenda) * 100;

                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    PercMargemBruta = new Ldx_Object(PercMargemBruta).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;

                // Margin amount for the whole line. Example: 100 × 0.70 × 3 units = 210.
                SomaMargemSubTotal = VlrVenda * (PercMargemBruta / 100) * QtdVenda;

                if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                    SomaMargemSubTotal = new Ldx_Object(SomaMargemSubTotal).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }

            dr.Close();
            dr.Dispose();
        }

        /// <summary>
        /// True when the order holds a line of the product stored under a commercial policy code
        /// different from the given one.
        /// </summary>
        public static bool DeveRecalcularItem(string codPedido, string codProduto, string codPolitica)
        {
            var result = false;

            string sql = " SELECT CDPOCO" +
                         "  FROM TMVSITE" +
                         "  WHERE CDPED = '" + codPedido + "'" +
                         "        AND CDPROD = '" + codProduto + "'" +
                         "        AND CDPOCO <> '" + codPolitica + "' ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
                result = true;

            dr.Close();
            dr.Dispose();

            return result;
        }

        /// <summary>
        /// Date and quantity of the client's returned product as "date | quantity", or an empty
        /// string with no record.
        /// </summary>
        public string UltimaDevolucaoProdutoCliente()
        {
            string result = "";

            string sql = " SELECT QTDEV AS QTDEV, " + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTDEV") + " AS DTDEV " +
                   "   FROM TMVODEVPRCL " +
                   "  WHERE CDPROD = '" + Produto.Codigo + "' " +
                   "    AND CDDRV  = '" + Produto.CodDerivacao + "' " +
                   "    AND CDCL   = '" + Pedido.Cliente.Codigo + "' ";

            Ldx_DbDataReader dr = Persistencia.Conexao.Connection.SelectReader(sql);
            if (!dr.IsEmpty)
                result = dr.FieldByName("DTDEV").DateTimeToDataPadrao().AsString + " | " + dr.FieldByName("QTDEV").AsString;

            dr.Close();
            dr.Dispose();

            return result;
        }

        /// <summary>
        /// Sets the campaign limit and discount on itemControle from the tier reached by the
        /// element's total quantity in the order, including itemControle's own quantity. When no
        /// tier is reached, the first tier applies.
        /// </summary>
        public void AtualizaQuantidadeElemento(MD_PedidoItemMD1 itemControle)
        {
            decimal quantidade = 0;
            decimal qtdTotalNoPedido = 0;
            string CDCNELE = MD_CampanhaDescontoElemento.ObtemCodigoElementoPrioritarioProdutoParticipa(itemControle.Pedido.CampanhaDesconto,itemControle.Produto);
            MD_CampanhaDescontoQuantidade cpQuantidade = new MD_CampanhaDescontoQuantidade();
            MD_CampanhaDescontoElemento cpElemento = new MD_CampanhaDescontoElemento(itemControle.Pedido.CampanhaDesconto, CDCNELE);

            // Quantity already in the order for the element, excluding itemControle, as computed
            // by QtdVendidaDoElemento.
            qtdTotalNoPedido = cpElemento.QtdVendidaDoElemento(itemControle,false, null);

            // With alternative units the line's quantity is counted in the base unit, so tiers
            // compare like with like.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas)
            {
                itemControle.AtualizaQuantidadeVendidaNaUnidadePadrao(itemControle.DesUnidade);
                quantidade = itemControle.QtdVendidaUnidadePadrao;
            }
            else
            {
                quantidade = itemControle.QtdVenda;
            }


            qtdTotalNoPedido += quantidade;

            if (MD_CampanhaDescontoQuantidade.QuantidadeSatisfazFaixa(itemControle.CampanhaDesconto.Codigo, CDCNELE, qtdTotalNoPedido))
            {
                cpQuantidade = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(cpElemento, qtdTotalNoPedido);
            }
            else
                cpQuantidade = MD_CampanhaDescontoQuantidade.CriaNovoObjetoBaseadoNaQtd(cpElemento, MD_CampanhaDescontoQuantidade.PrimeiraFaixaQtde(itemControle.CampanhaDesconto.Codigo, CDCNELE));


            // The limit always follows the tier.
            itemControle.PercDescontoMax = cpQuantidade.PercDescMax;

            // The discount is reapplied only for a line not yet stored, or when its quantity
            // differs from the stored one, so a stored discount survives unchanged quantities.
            if (!itemControle.VerificaItemInserido() || itemControle.QuantidadeAnterior() != itemControle.QtdVenda)
                itemControle.AtualizaDesconto(cpQuantidade.PercDescMax);
        }

        /// <summary>
        /// Returns the split quantities stored as "a|b|c", with dots turned back into commas for
        /// parsing.
        /// </summary>
        public String[] SelecionaQuantidadeNegociadaDividida()
        {
            return this.DesDivisaoQtdeNegociada.Replace(".", ",").Split('|');
        }

        /// <summary>
        /// Checks that the five split quantities add up to the negotiated quantity. Blanks count as
        /// zero. Example: "2", "3", "" against 5 passes.
        /// </summary>
        public bool ValidaQuantidadeNegociadaDividida(decimal qtdeNegociada, string qtde1, string qtde2, string qtde3, string qtde4, string qtde5, ref string mensagem)
        {
            if (IsEmpty)
            {
                mensagem = "Item não negociado!\nÉ necessário inserir o item no pedido para aplicar a divisão da quantidade.";
                return false;
            }
            // A line stored with zero or negative quantity cannot be split.
            if (ValidaItemQuantidadeZero())
            {
                mensagem = "Item com quantidade de venda zero!\nÉ necessário quantidade maior que zero para aplicar a divisão da quantidade.";
                return false;
            }

            qtde1 = string.IsNullOrEmpty(qtde1) ? "0" : qtde1;
            qtde2 = string.IsNullOrEmpty(qtde2) ? "0" : qtde2;
            qtde3 = string.IsNullOrEmpty(qtde3) ? "0" : qtde3;
            qtde4 = string.IsNullOrEmpty(qtde4) ? "0" : qtde4;
            qtde5 = string.IsNullOrEmpty(qtde5) ? "0" : qtde5;

            // Decimal.Parse uses the current culture and throws on text it cannot read.
            if ((Decimal.Parse(qtde1) + Decimal.Parse(qtde2) + Decimal.Parse(qtde3) + Decimal.Parse(qtde4) + Decimal.Parse(qtde5)) != qtdeNegociada)
            {
                mensagem = "O somatório da divisão da quantidade deve ser igual à " + qtdeNegociada;
                return false;
            }

            mensagem = String.Empty;
            return true;
        }

        /// <summary>
        /// Stores the split quantities as text separated by "|", dropping zeros and blanks and
        /// writing decimals with dots, then saves the line. Example: "2,5", "0", "3" becomes
        /// "2.5|3".
        /// </summary>
        public void AtualizaQuantidadeNegociadaDividida(string qtde1, string qtde2, string qtde3, string qtde4, string qtde5, ref string mensagem)
        {
            string desDivisaoQtdeNegociada = String.Empty;

            // Zero parts are blanked so they leave no empty slot in the stored text.
            if(!String.IsNullOrEmpty(qtde1) && Decimal.Parse(qtde1) == 0.00M)
                qtde1 = String.Empty;
            if (!String.IsNullOrEmpty(qtde2) && Decimal.Parse(qtde2) == 0.00M)
                qtde2 = String.Empty;
            if (!String.IsNullOrEmpty(qtde3) && Decimal.Parse(qtde3) == 0.00M)
                qtde3 = String.Empty;
            if (!String.IsNullOrEmpty(qtde4) && Decimal.Parse(qtde4) == 0.00M)
                qtde4 = String.Empty;
            if (!String.IsNullOrEmpty(qtde5) && Decimal.Parse(qtde5) == 0.00M)
                qtde5 = String.Empty;

            desDivisaoQtdeNegociada = String.IsNullOrEmpty(qtde1) ? String.Empty : qtde1.Replace(",", ".") + "|";
            desDivisaoQtdeNegociada += String.IsNullOrEmpty(qtde2) ? String.Empty : qtde2.Replace(",", ".") + "|";
            desDivisaoQtdeNegociada += String.IsNullOrEmpty(qtde3) ? String.Empty : qtde3.Replace(",", ".") + "|";
            desDivisaoQtdeNegociada += String.IsNullOrEmpty(qtde4) ? String.Empty : qtde4.Replace(",", ".") + "|";
            desDivisaoQtdeNegociada += String.IsNullOrEmpty(qtde5) ? String.Empty : qtde5.Replace(",", ".");

            // A trailing "|" is left when the last non-blank part is not the fifth, and it is
            // removed here.
            if (desDivisaoQtdeNegociada.Substring(desDivisaoQtdeNegociada.Length - 1).Equals("|"))
                desDivisaoQtdeNegociada = desDivisaoQtdeNegociada.Remove(desDivisaoQtdeNegociada.Length - 1);

            this.DesDivisaoQtdeNegociada = desDivisaoQtdeNegociada;

            // Saved immediately, so the split is stored even when no other value of the line
            // changed.
            this.Update();

            mensagem = "Divisão da quantidade inserida com sucesso!";
        }

        /// <summary>
        /// Checks the quantity against closed-box size. A quantity that is not a multiple fails,
        /// unless the setting only warns.
        /// </summary>
        public bool ValidaQuantidadeNegociadaEmCaixaFechada(ref string msgResult)
        {
            msgResult = "";

            // Example: 10 units with 12 per box gives a remainder of 10, so the box is open.
            if (MDN_GlobalVars.ParametrosPerfil.IdfBloqueiaInclusaoItemCaixaAberta != EN_BloqueiaInclusaoItemCaixaAberta.NAO_BLOQUEIA
                && Produto.QuantidadeProdutoPorCaixaFechada > 0
                && QtdVenda % Produto.QuantidadeProdutoPorCaixaFechada != 0.00M)
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfBloqueiaInclusaoItemCaixaAberta == EN_BloqueiaInclusaoItemCaixaAberta.NAO_BLOQUEIA_MAS_AVISA)
                {
                    msgResult = "Produto negociado em Caixa Aberta!\nQuantidade de produtos por caixa fechada: " + Produto.QuantidadeProdutoPorCaixaFechada + "\n\nNegociação permitida.";
                }
                else
                {
                    msgResult = "Produto não pode ser negociado em Caixa Aberta!\nA quantidade negociada deve ser múltipla da quantidade de produtos por Caixa Fechada!\nQuantidade de produtos por Caixa Fechada: " + Produto.QuantidadeProdutoPorCaixaFechada + "\n\nNegociação NÃO permitida.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// After this line is deleted, closes the gap in the order's line sequence. Example:
        /// deleting 3 of 5 renumbers 4 and 5 to 3 and 4.
        /// </summary>
        public void AtualizaSeqItensPosExclusao()
        {
            string sql = "";

            sql = " UPDATE TMVSITE" +
                  "  SET NRSQIT = NRSQIT - 1" +
                  "  WHERE NRSQIT > " + NroSequenciaInsercao +
                  "    AND CDPED = '" + Pedido.Codigo + "' ";

            Persistencia.Conexao.Connection.Execute(sql);
        }

        /// <summary>
        /// Writes the sequence number straight to the backing field, without persisting it.
        /// </summary>
        public void AtualizaSequenciaItem(int nroSeq)
        {
            _nroSequenciaInsercao = nroSeq;
        }

        /// <summary>
        /// Adds the equipe's freight percentage to VlrTabela when order freight is allowed. Freight
        /// type "0" always gets it, and other types only under the CIF_E_FOB setting. Example: 100
        /// with 5% gives 105.
        /// </summary>
        private void AplicaEncargoFrete()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido && Pedido.Equipe.PercEncargoFrete > 0)
            {
                if (Pedido.IdfTipoFrete == "0")
                {
                    if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                        VlrTabela = new Ldx_Object(VlrTabela * (1.00M + (Pedido.Equipe.PercEncargoFrete / 100))).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                    else
                        VlrTabela = (VlrTabela * (1.00M + (Pedido.Equipe.PercEncargoFrete / 100)));

                }
                else
                {
                    if (MDN_GlobalVars.ParametrosGlobais.IdfAplicaPercentualFrete == EN_TipoAplicacaoPercentualFrente.CIF_E_FOB)
                    {
                        if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
                            VlrTabela = new Ldx_Object(VlrTabela * (1.00M + (Pedido.Equipe.PercEncargoFrete / 100))).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
                        else
                            VlrTabela = (VlrTabela * (1.00M + (Pedido.Equipe.PercEncargoFrete / 100)));
                    }
                }
            }
        }

        /// <summary>
        /// Quantity stored for this product and derivation in the order, or zero when the line is
        /// not stored. Used to detect an edited quantity.
        /// </summary>
        public decimal QuantidadeAnterior()
        {
            var result = 0.00M;

            string sql = " SELECT *" +
                         "  FROM TMVSITE" +
                         "  WHERE CDPED = '" + Pedido.Codigo + "'" +
                         "    AND CDPROD = '" + Produto.Codigo + "'" +
                         "    AND CDDRV = '" + Produto.CodDerivacao + "' ";

            Ldx_DbDataTable dt = Persistencia.Conexao.Connection.SelectTable(sql);
            if (dt.RecordCount > 0)
            {
                result = dt.FieldByName("QTDVND").AsDecimal;
            }
            return result;
        }

        /// <summary>
        /// True when the order already stores a line for this product and derivation.
        /// </summary>
        public bool VerificaItemInserido()
        {
            string sql = "";

            sql = " SELECT * FROM TMVSITE " +
                  " WHERE CDPED = '" + Pedido.Codigo + "' " +
                  " AND CDPROD = '" + Produto.Codigo + "' " +
                  " AND CDDRV = '" + Produto.CodDerivacao + "'";

            return Persistencia.Conexao.Connection.Select(sql);
        }

        /// <summary>
        /// True when any stored line of this product in the order has zero or negative quantity.
        /// Derivation is not filtered.
        /// </summary>
        public bool ValidaItemQuantidadeZero()
        {
            return Persistencia.Conexao.Connection.Select("SELECT CDPROD FROM TMVSITE WHERE CDPED = '" + Pedido.Codigo + "' AND CDPROD = '" + Produto.Codigo + "' AND QTDVND <= 0");
        }

        /// <summary>
        /// True when the product and derivation are excluded from debit/credit for all clients or
        /// this client, and for all equipes or this equipe.
        /// </summary>
        public bool ExcecaoDebitoCredito()
        {
            string sql = "";

            sql = " SELECT * " +
                  " FROM TMVOEXCDEBCRED " +
                  " WHERE CDPROD = '" + Produto.Codigo + "' " +
                  "   AND CDDRV = '" + Produto.CodDerivacao + "' " +
                  "   AND (CDCL = '0' OR CDCL = '" + Pedido.Cliente.Codigo + "') " +
                  "   AND (CDEQP = '0' OR CDEQP = '" + Pedido.Equipe.Codigo + "') ";

            var resultado = Persistencia.Conexao.Connection.SelectTable(sql).RecordCount > 0;
            return resultado;
        }

        /// <summary>
        /// Quantity in base units of the order's other products in the same group with the same
        /// minimum grouping, plus this line's quantity. Used for subgroup quantity tiers.
        /// </summary>
        public decimal SomaQuantidadeSubgrupo()
        {

            // Each line is converted by the alternative-unit flag and the unit's conversion type.
            // Lines already in the product's unit count as they are.
            string sql = " SELECT " +
                         "    SUM(CASE WHEN PAR.IDUNAL = '0' OR ITE.DSUNID = PRO.DSUNID THEN ITE.QTDVND " +
                         "          WHEN PAR.IDUNAL = '1' AND ITE.DSUNID <> PRO.DSUNID AND UND.IDTPCV = '0' THEN ITE.QTDVND * IFNULL(UND.VLFTCV, 1) " +
                         "          WHEN PAR.IDUNAL = '1' AND ITE.DSUNID <> PRO.DSUNID AND UND.IDTPCV = '1' THEN ITE.QTDVND / IFNULL(UND.VLFTCV, 1) " +
                         "     ELSE COALESCE(ITE.QTDVND, 0.00) END ) AS QTD_SUBGRUPO " +
                         " FROM TMVSPARAMGL PAR, " +
                         "      TMVSITE ITE " +
                         "      INNER JOIN TMVOPROD PRO " +
                         "       ON (PRO.CDPROD = ITE.CDPROD AND PRO.CDDRV = ITE.CDDRV) " +
                         "         LEFT JOIN TMVOUNDALT UND " +
                         "       ON (UND.CDPROD = ITE.CDPROD " +
                         "           AND UND.CDDRV = ITE.CDDRV " +
                         "           AND UND.DSUNID = ITE.DSUNID) " +
                         " WHERE ITE.CDPED = '" + Pedido.Codigo + "'" +
                         "       AND ITE.CDPROD <> '" + Produto.Codigo + "'" +
                         "       AND ITE.CDPROD IN " +
                         "           (SELECT CDPROD " +
                         "            FROM TMVOPROD " +
                         "            WHERE CDGRPR = '" + Produto.Grupo.Codigo + "'" +
                         "              AND QTAGRM = '" + new Ldx_Object(Produto.AgrupMinimo).Coma2Point().AsString + "') ";

            return
                Persistencia.Conexao.Connection.SelectTable(sql).FieldByName("QTD_SUBGRUPO").AsDecimal +
                this.QtdVenda;
        }

        /// <summary>
        /// Same sum over every other product of the group, regardless of grouping, plus this line's
        /// quantity.
        /// </summary>
        public decimal SomaQuantidadeGrupo()
        {
            string sql = " SELECT " +
                         "    SUM(CASE WHEN PAR.IDUNAL = '0' OR ITE.DSUNID = PRO.DSUNID THEN ITE.QTDVND " +
                         "          WHEN PAR.IDUNAL = '1' AND ITE.DSUNID <> PRO.DSUNID AND UND.IDTPCV = '0' THEN ITE.QTDVND * IFNULL(UND.VLFTCV, 1) " +
                         "          WHEN PAR.IDUNAL = '1' AND ITE.DSUNID <> PRO.DSUNID AND UND.IDTPCV = '1' THEN ITE.QTDVND / IFNULL(UND.VLFTCV, 1) " +
                         "     ELSE COALESCE(ITE.QTDVND, 0.00) END ) AS QTD_GRUPO " +
                         " FROM TMVSPARAMGL PAR, " +
                         "      TMVSITE ITE " +
                         "      INNER JOIN TMVOPROD PRO " +
                         "       ON (PRO.CDPROD = ITE.CDPROD AND PRO.CDDRV = ITE.CDDRV) " +
                         "         LEFT JOIN TMVOUNDALT UND " +
                         "       ON (UND.CDPROD = ITE.CDPROD " +
                         "           AND UND.CDDRV = ITE.CDDRV " +
                         "           AND UND.DSUNID = ITE.DSUNID) " +
                         " WHERE ITE.CDPED = '" + Pedido.Codigo + "' " +
                         "       AND ITE.CDPROD <> '" + Produto.Codigo + "' " +
                         "       AND ITE.CDPROD IN " +
                         "           (SELECT CDPROD " +
                         "            FROM TMVOPROD " +
                         "            WHERE CDGRPR = '" + Produto.Grupo.Codigo + "') ";

            return
                Persistencia.Conexao.Connection.SelectTable(sql).FieldByName("QTD_GRUPO").AsDecimal +
                this.QtdVenda;
        }

        /// <summary>
        /// This line's quantity in base units, rounded to the configured decimals. Type "0"
        /// multiplies by the factor, and other types divide.
        /// </summary>
        public decimal QtdeVendidaUnidadePadrao()
        {
            decimal qtdPadrao = 0;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaUnidAlternativas && UnidadeAlternativa.DesUnidade != Produto.DesUnidade)
            {
                decimal conversao = UnidadeAlternativa.VlrFatorConversao > 0 ? UnidadeAlternativa.VlrFatorConversao : 1;
                if (UnidadeAlternativa.IdfFatorConversao == "0")
                    qtdPadrao = (QtdVenda * conversao);
                else
                    qtdPadrao = (QtdVenda / (UnidadeAlternativa.VlrFatorConversao <= 0 ? 1 : UnidadeAlternativa.VlrFatorConversao));
            }
            else
            {
                qtdPadrao = QtdVenda;
            }

            return new Ldx_Object(qtdPadrao).Round(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
        }

        /// <summary>
        /// Re-evaluates the quantity tier for the current quantity and adopts it when it differs
        /// from the stored one. Returns true when a new tier was adopted. For flexible tiers ("F")
        /// the caller gets a question in mensagem instead of an automatic application.
        /// </summary>
        public bool ValidaAplicaDescontoQuantidade(bool zeraDesconto, ref string mensagem)
        {
            bool msgExibida = false;
            mensagem = "";

            // Applies only under rule "1" outside campaigns. Campaign orders recompute the element
            // tier instead.
            if (MDN_GlobalVars.ParametrosGlobais.IdfRegraDescontoQuantidade == "1" && !Pedido.IsCampanhaDesconto)
            {
                MD_DescontoQuantidade descQuant = new MD_DescontoQuantidade(this);


                 // Promotional lines qualify only when IdfDescQuantProdPromocao allows it, and
                 // type "B" conditions only when bonification discounts are enabled. Each call to
                 // BuscaPrecoPromocao can change VlrTabela as a side effect.
                 if ((MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "0" || (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0" && (!BuscaPrecoPromocao() || (BuscaPrecoPromocao() && MDN_GlobalVars.ParametrosGlobais.IdfDescQuantProdPromocao))))
                    && ( Pedido.CondicaoPagamento.IdfTipo != "B" || (Pedido.CondicaoPagamento.IdfTipo == "B" && MDN_GlobalVars.ParametrosPerfil.IdfTipoDescontoBonificacao != "0")))
                {
                    // With suggestive discounts on, or no tier for the quantity, any current tier
                    // is removed and cleared.
                    if (!MDN_GlobalVars.ParametrosPerfil.idfDescontoSugestivo && !descQuant.IsEmpty)
                    {
                        // Proceeds unless the line already has a tier and the new one is the same.
                        // An identical tier is left alone and the method returns false.
                        if (!((IdfDescontoQuantidade || !DescontoQuantidade.IsEmpty)
                            && (!DescontoQuantidade.IsEmpty && !descQuant.VerificaDiferente(DescontoQuantidade))))
                        {
                            msgExibida = true;

                            // When the caller asks, a changed sale-value tier first zeros the
                            // discount, so the old tier's percentage does not carry over.
                            if (zeraDesconto && descQuant.VerificaDiferente(DescontoQuantidade))
                            {
                                if (DescontoQuantidade.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_VENDA)
                                    AtualizaDesconto(0);
                            }

                            // A tier of type "O" or on the sale value becomes the line's maximum
                            // discount right away.
                            if (descQuant.IdfTipoAplicacao == "O" || descQuant.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_VENDA)
                            {
                                PercDescontoMax = descQuant.PercDesconto;
                            }

                            // The new tier and its bounds are stored before any message is built,
                            // so the caller can act on them.
                            DescontoQuantidade = descQuant;
                            NroInicioDescQuant = descQuant.QtdeInicial;
                            NroFimDescQuant = descQuant.QtdeFinal;

                            // A flexible tier asks before applying. A product tier gets a short
                            // question. A group or subgroup tier shows the range and offers to
                            // apply the discount to the group, or to list its products. Any other
                            // tier type is applied immediately.
                            if (descQuant.IdfTipoAplicacao == "F")
                            {
                                if (IdfTipoDescQuant == EN_TipoDescQuant.PRODUTO)
                                {
                                    mensagem = "O produto possui desconto progressivo flexível!\n\nDeseja aplicar o desconto?";
                                }
                                else
                                {
                                    String percenDesc = new Ldx_Object(DescontoQuantidade.PercDesconto).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                                    String qtdeIni = new Ldx_Object(NroInicioDescQuant).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                                    String qtdeFin = new Ldx_Object(NroFimDescQuant).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                                    String descTipoDescQuant = "grupo";
                                    String nomeTipoDescQuant = "";

                                    if (IdfTipoDescQuant == EN_TipoDescQuant.GRUPO)
                                    {
                                        descTipoDescQuant = "grupo";
                                        nomeTipoDescQuant = "\"" + Produto.Grupo.Descricao + "\"";
                                    }
                                    else if (IdfTipoDescQuant == EN_TipoDescQuant.SUBGRUPO)
                                    {
                                        descTipoDescQuant = "subgrupo";                                        
                                        nomeTipoDescQuant = "\"" + Produto.Grupo.Descricao + " - " + Produto.AgrupMinimo + " " + Produto.DesUnidade + "\"";
                                    }

                                    // Example text: "5,00% de 10,00 a 20,00 CX", with the
                                    // formatting set by DecimalFormat and the product's unit.
                                    mensagem = "A faixa de desconto do " + descTipoDescQuant + " foi atingida!\n\n" + nomeTipoDescQuant + "\n" + percenDesc + "% de " + qtdeIni + " a " + qtdeFin + " " + Produto.DesUnidade + "\n\n";

                                    if (DescontoQuantidade.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_TABELA)
                                        mensagem += "Deseja aplicar o desconto nos produtos deste " + descTipoDescQuant + " que foram negociados?";
                                    else
                                        mensagem += "Deseja visualizar os produtos deste " + descTipoDescQuant + "?";
                                }
                            }
                            else
                                AplicaDescontoQuantidade(true);
                        }
                    }
                    else
                    {
                        RemoverDescontoQuantidade(true);
                    }

                }
                else
                {
                    RemoverDescontoQuantidade(true);
                }
            }
            else if (Pedido.IsCampanhaDesconto)
            {
                AtualizaQuantidadeElemento(this);
            }

            return msgExibida;
        }

        /// <summary>
        /// For every other line of the product's group in the order, rebuilds the line,
        /// re-evaluates and applies a flexible table-value tier, zeros its discounts when it now
        /// exceeds the maximum, and saves it. Returns true when any line's sale price changed or
        /// had to be zeroed.
        /// </summary>
        public bool ExisteItemDescQuantInvalido()
        {
            bool result = false;

            if (MDN_GlobalVars.ParametrosGlobais.IdfRegraDescontoQuantidade == "1")
            {
                string sql = " SELECT ITE.* " +
                             " FROM TMVSITE ITE " +
                             "      INNER JOIN TMVOPROD PRO ON (ITE.CDPROD = PRO.CDPROD " +
                             "                                  AND ITE.CDDRV = PRO.CDDRV) " +
                             " WHERE ITE.CDPED = '" + Pedido.Codigo + "'" +
                             "       AND ITE.CDPROD <> '" + Produto.Codigo + "'" +
                             "       AND ITE.CDPROD IN " +
                             "           (SELECT CDPROD " +
                             "            FROM TMVOPROD " +
                             "            WHERE CDGRPR = '" + Produto.Grupo.Codigo + "') ";

                Ldx_DbDataTable dtSubgrupo = Persistencia.Conexao.Connection.SelectTable(sql);

                // Only runs when another line of the group exists. Under any rule other than "1"
                // it returns false at once.
                if (dtSubgrupo.RecordCount > 0)
                {
                    dtSubgrupo.First();

                    do
                    {
                        string ped = dtSubgrupo.FieldByName("CDPED").AsString;
                        string cod = dtSubgrupo.FieldByName("CDPROD").AsString;
                        string deriv = dtSubgrupo.FieldByName("CDDRV").AsString;
                        string cond = dtSubgrupo.FieldByName("CDCNPG").AsString;

                        // Each line is rebuilt from storage with its own payment condition. A
                        // stored line is not reinitialised by the constructor.
                        var pedIternTemp = new MD_PedidoItemMD1(new MD_PedidoMD1(ped, "TMVSCAB"), cod, deriv, false, cond);
                        decimal vlrVendaAnterior = pedIternTemp.VlrVenda;

                        string msg = "";
                        // A flexible tier on the table value is applied without asking, because
                        // here no message is shown to the user.
                        if (pedIternTemp.ValidaAplicaDescontoQuantidade(false, ref msg))
                            if (pedIternTemp.DescontoQuantidade.IdfTipoAplicacao == "F" && pedIternTemp.DescontoQuantidade.IdfLocalAplicacao == EN_LocalAplicacaoDescQuant.VALOR_TABELA)
                                pedIternTemp.AplicaDescontoQuantidade(true);

                        // Compares the sale price before and after re-evaluation to detect a
                        // change.
                        if (vlrVendaAnterior != pedIternTemp.VlrVenda)
                            result = true;

                        if (!pedIternTemp.ValidaDescontoMaximo(ref msg))
                        {
                            pedIternTemp.ZeraDescontos();
                            result = true;
                        }

                        // Every visited line is stored, whether or not it changed.
                        pedIternTemp.Update();
                    } while (dtSubgrupo.Next());
                }
            }

            return result;
        }

        /// <summary>
        /// Clears the line's discount and its five cascade percentages, then recomputes
        /// debit/credit with no discount.
        /// </summary>
        private void ZeraDescontos()
        {
            AtualizaDesconto(0);
            PercCascata1 = 0.00M;
            PercCascata2 = 0.00M;
            PercCascata3 = 0.00M;
            PercCascata4 = 0.00M;
            PercCascata5 = 0.00M;
            AtualizaValorDebitoCredito();
        }

        #endregion
    }
}
