/*
 * Extends the order model with tax totals (IPI, ST), a VIP discount, a choice of price column and
 * two promotion contexts: a commercial policy and a discount campaign, each switched by a toggle.
 * Loading an order by code fills IPI, ST and the VIP discount right after the base load.
 * RecarregaPedido reads the order again from storage and restores whichever promotion was active,
 * based on the profile's combo rule. AbrePedidoEdicao may clear freight and always removes the
 * promotional combo before the base opens the order. CriaTabelaAuxiliarFilialProduto rebuilds an
 * auxiliary table of stock totals per product across branches.
 */
namespace Modelo {
    using System;
    using System.Data.Common;
    using System.Landix;

    public partial class MD_PedidoMD1 : MD_Pedido {
        private string _caminhoArquivoProdutoSemImagem = "";
        public decimal VlrIPI;
        public decimal VlrST;
        public decimal VlrTotDespAcessoria = 0.0000M;
        public decimal VlrPrecoMedio = 0.0000M;

        public decimal PercDescontoVIP;
        public bool IdfClienteVIP;

        public decimal VlrMaxBonificacao;

        private bool flag_desconto = false;

        private bool flag_relCasasDecimais = false;

        private string largCol = "0";
        private string largura = "0";
        private string larguraComImagem = "0";
        /// <summary>
        /// The font size is picked once from the platform: "xx-small" on the handheld platform and
        /// "12" on any other.
        /// </summary>
        private string _fonteSizeHTML = MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD ? "xx-small" : "12";
        private string caminhoSemImagemProduto = "";
        private int nroCol;
        private bool exibeColunaImagem;
        public bool idfPedidoCopiado;
        #region Colunas Precos
        /// <summary>
        /// Maps NumColunaPrecos 1 to 8 onto the price column name, so 3 gives "VLPR3". Any other
        /// value, including 0 or 9, falls back to "VLPR1".
        /// </summary>
        public string DesColunaPrecos {
            get {
                switch (NumColunaPrecos) {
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
                    default:
                        return "VLPR1";
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as DesColunaPrecos, but reads the payment condition's non-offer
        /// column code, so CondicaoPagamento must be set before this is read.
        /// </summary>
        public string DesColunaPrecosSemOferta {
            get {
                switch (CondicaoPagamento.CodColunaPrecoSemOferta) {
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
                    default:
                        return "VLPR1";
                }
            }
        }

        #endregion

        #region Política Comercial
        private bool _isPoliticaComercial = false;
        private MD_PoliticaComercial _politicaComercial = null;
        public bool IsPoliticaComercial {
            get { return _isPoliticaComercial; }
        }
        public MD_PoliticaComercial PoliticaComercial {
            get { return _politicaComercial; }
        }

        /// <summary>
        /// Works as a toggle. When no policy is active, it loads the policy for the given code and
        /// marks it active. When one is active, the call clears it and ignores the code. Two calls
        /// in a row therefore end with no policy.
        /// </summary>
        public void SetaAmbientePoliticaComercial(string _codPolitica) {
            if (!_isPoliticaComercial) {
                _politicaComercial = new Modelo.MD_PoliticaComercial(_codPolitica);

                if (_politicaComercial != null) {
                    _isPoliticaComercial = true;
                }
            }
            else {
                _politicaComercial = null;
                _isPoliticaComercial = false;
            }
        }
        #endregion

        #region Campanha de Desconto

        private bool _isCampanhaDesconto = false;
        private MD_CampanhaDesconto _campanhaDesconto = null;
        public bool IsCampanhaDesconto {
            get { return _isCampanhaDesconto; }
        }
        public MD_CampanhaDesconto CampanhaDesconto
        {
            get { return _campanhaDesconto; }
        }

        /// <summary>
        /// Uses the same toggle rule as SetaAmbientePoliticaComercial, applied to the discount
        /// campaign: a second call clears the campaign whatever code is passed.
        /// </summary>
        public void SetaAmbienteCampanhaDesconto(string _codCampanha) {
            if (!_isCampanhaDesconto) {
                _campanhaDesconto = new Modelo.MD_CampanhaDesconto(_codCampanha);

                if (_campanhaDesconto != null) {
                    _isCampanhaDesconto = true;
                }
            }
            else {
                _campanhaDesconto = null;
                _isCampanhaDesconto = false;
            }
        }

        /// <summary>
        /// Clears both promotion contexts together, so afterwards the next call to either toggle
        /// activates instead of clearing.
        /// </summary>
        public void SetaAmbientePedido() {
            _isPoliticaComercial = false;
            _politicaComercial = null;
            _isCampanhaDesconto = false;
            _campanhaDesconto = null;
        }
        #endregion
       


        // SĂł utilizado para os Orçametnos/Pedidos em HTML
        public string CaminhoArquivoOrcamentoPedido {
            // The file name joins the temporary media directory, the fixed prefix "Orcamento", the
            // order code and ".html".
            get { return MDN_Diretorios.DirMidia_Temp + "Orcamento" + _codigo + ".html"; }
        }

        // SĂł utilizado para os Orçametnos/Pedidos em HTML
        public string CaminhoEnvelopeOrcamentoPedido {
            get { return MDN_Diretorios.DirMidia_Envproc + "Orcamento" + _codigo + ".lme"; }
        }

        //Tabela de Preços
        private MD_CadTabelaPrecos _tabPreco;
        /// <summary>
        /// Loads lazily from CodTabelaPreco on first read and keeps that instance. Changing
        /// CodTabelaPreco later does not refresh it unless the setter replaces it or sets it back
        /// to null.
        /// </summary>
        public MD_CadTabelaPrecos TabPreco {
            get {
                if (_tabPreco == null)
                {
                    _tabPreco = new MD_CadTabelaPrecos(CodTabelaPreco);
                }
                return _tabPreco;
            }
            set {
                _tabPreco = value;
            }
        }
        
        public MD_PedidoMD1() {
        }

        /// <summary>
        /// The base constructor loads the stored order first. IPI and ST are recalculated on top of
        /// it, and the client then fills the VIP percentage and flag through the ref fields for the
        /// order's branch.
        /// </summary>
        public MD_PedidoMD1(string codigo, string tabela = "TMVSCAB")
            : base(codigo, tabela) {

            AtualizaValorIPI();
            AtualizaValorST();

            //Desconto VIP
            Cliente.CalculaDescontoVip(Filial.Codigo, ref PercDescontoVIP, ref IdfClienteVIP);
        }

        /// <summary>
        /// When geraNovoCodigo is true, the next value of the TMVSCAB sequence becomes the code.
        /// When it is false, no code is assigned here. No stored data is loaded either way.
        /// </summary>
        public MD_PedidoMD1(MD_Cliente cliente, bool geraNovoCodigo) {
            if (geraNovoCodigo) {
                Codigo = new MDN_Generator(EN_Generator.INC_TMVSCAB.ToString()).NextVal().ToString();
            }
            Cliente = cliente;
        }

        /// <summary>
        /// The promotion state is saved before the reload because a freshly loaded instance starts
        /// with no policy and no campaign. Rule "2" keeps the policy and rule "3" keeps the
        /// campaign. Under any other rule, nothing is restored.
        /// </summary>
        public MD_PedidoMD1 RecarregaPedido()
        {
            bool idfIsPoliticaComercial = false;
            string codPolComercialAtual = "";

            bool idfIsCampanhaDesconto = false;
            string codCampDescontoAtual = "";
            //Combo
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
            {
                idfIsPoliticaComercial = IsPoliticaComercial;
                if (idfIsPoliticaComercial) {
                    codPolComercialAtual = PoliticaComercial.Codigo;
                }
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3")
            {
                idfIsCampanhaDesconto = IsCampanhaDesconto;
                if (idfIsCampanhaDesconto)
                {
                    codCampDescontoAtual = CampanhaDesconto.Codigo;
                }
            }


            // The copy is built from stored data only, so changes in this instance that were never
            // saved do not reach the returned order.
            MD_PedidoMD1 copiaPed = new MD_PedidoMD1(this.Codigo, "TMVSCAB");



            //Restaura combo de pečdios se existir 
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2" & idfIsPoliticaComercial){
                // The copy starts with no policy, so this toggle call activates the saved policy
                // instead of clearing it.
                copiaPed.SetaAmbientePoliticaComercial(codPolComercialAtual);
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3" & idfIsCampanhaDesconto)
            {
                copiaPed.SetaAmbienteCampanhaDesconto(codCampDescontoAtual);
            }

            return copiaPed;
        }


        /// <summary>
        /// When the carrier is shown and the freight type is "0", freight is zeroed on the header
        /// and then on each item. Item IPI/ST and the final value are recalculated after that, so
        /// they reflect zero freight. The combo is then removed before the base opening runs.
        /// </summary>
        public override bool AbrePedidoEdicao()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido && this.IdfTipoFrete == "0")
            {
                this.VlrFrete = decimal.Zero;
                //Zera valores de frete dos itens
                this.ZeraValorFreteItens();
                AtualizaValorIPIeSTItens();
                AtualizaValorFinal();
            }
            RemoveComboPromocional();
            return base.AbrePedidoEdicao();
        }

        public void CriaTabelaAuxiliarFilialProduto() {
            // Runs only when branch stock, branches and the colour flag for products without stock
            // in any branch are all enabled. Otherwise the auxiliary table is left untouched.
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaEstoqueFilial && MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && MDN_GlobalVars.ParametrosPerfil.IdfExibeCorProdutoSemEstoqueTodasFiliais) {

                // One transaction covers the clear or create step and the insert. If any Execute
                // throws, the code here never reaches the commit.
                DbTransaction tras = Persistencia.Conexao.Connection.StartTransaction();


                // An existing table is emptied and reused. Otherwise it is created with key
                // (CDPROD, CDDRV), which matches the grouping of the insert below.
                if (Persistencia.Conexao.Connection.ExistTable("TMVOFILIPRODAUX")) {
                    string sqlDelete = " DELETE FROM TMVOFILIPRODAUX ";

                    Persistencia.Conexao.Connection.Execute(sqlDelete);
                }
                else {
                    string sqlCreateTemp = " CREATE TABLE TMVOFILIPRODAUX (" +
                   "    CDPROD VARCHAR(25) NOT NULL, " +
                   "    CDDRV VARCHAR(25) NOT NULL, " +
                   "    SOMAQTDEST DOUBLE(16,4), " +
                   "    PRIMARY KEY (CDPROD, CDDRV) )";


                    Persistencia.Conexao.Connection.Execute(sqlCreateTemp);
                }

                // Sums QTEST for each product and CDDRV across all branch rows, and turns a NULL
                // sum into 0. The rows are narrowed to this order's team only when the global
                // vendor-group filter is on and the user is a supervisor. Quotes in the team code
                // are doubled, and a null code becomes an empty string.
                string sqlInsert = " INSERT INTO TMVOFILIPRODAUX (" +
                             "    CDPROD, " +
                             "    CDDRV, " +
                             "    SOMAQTDEST ) " +
                        " SELECT FILPROD.CDPROD, " +
                        "        FILPROD.CDDRV, " +
                        "         IFNULL(CAST(SUM(FILPROD.QTEST) AS DOUBLE), 0) AS DOUBLE " +
                        " FROM TMVOFILIPROD FILPROD " +
                        (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ?
                        " WHERE  FILPROD.CDEQP  = '" + (this.Equipe.Codigo ?? "").Replace("'", "''") + "' " : "") +
                        " GROUP BY FILPROD.CDPROD, FILPROD.CDDRV ";

                Persistencia.Conexao.Connection.Execute(sqlInsert);

                // The commit makes the emptied or created table and the new totals persist
                // together.
                tras.Commit();
            }

        }
    }
}
