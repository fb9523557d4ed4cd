/*
 * Shows a product search form and returns the chosen search type and filter values to the calling
 * activity as its result. Which filters (supplier, family, group, price table, packaging,
 * application, company, barcode) and which search buttons appear depends on global parameters,
 * profile parameters and user rights. OnCreate resets the static lock flags and calls
 * IniciaActivity, which binds the views first and then fills the spinners in cascade order,
 * supplier before family before group. Every search button ends in RetornaBusca, which checks the
 * needed selection, packs the extras and finishes. Child searches (group, application,
 * manufacturer, similar product, barcode scanner) report back through ProcessaActivityResult, and
 * some of them call RetornaBusca directly.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android.Content;
using Android.Views;
using Modelo;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Portrait only. Orientation and screen size are declared as handled configuration changes, so
    /// Android does not recreate the activity for them and the spinner state and lock flags survive
    /// a rotation. The soft keyboard starts hidden and the window pans instead of resizing.
    /// </summary>
    [Activity (Label = "Busca de Produtos", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class AC_BuscaProdutos : ACN_Base
    {
        #region Intent

        /// <summary>
        /// Key prefixes follow one pattern in the shown code. INTENT_E_ keys are only read from the
        /// incoming intent. INTENT_S_ keys are only written into the result. INTENT_ES_ keys are
        /// written into the result, and most of them are also read on start to pre-select the
        /// matching spinner, so a caller can pass a previous result back in to restore the form.
        /// </summary>
        public const string INTENT_ES_FORNECEDOR = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_FORNECEDOR";

        public const string INTENT_ES_FAMILIA = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_FAMILIA";

        public const string INTENT_ES_GRUPO = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_GRUPO";

        public const string INTENT_ES_EMBALAGEM = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_EMBALAGEM";

        public const string INTENT_ES_TABPRECO = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_TABPRECO";

        public const string INTENT_ES_EMPRESA = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_EMPRESA";

        public const string INTENT_S_IDF_TIPO = "com.calmevio.flex.AC_BuscaProdutos.INTENT_S_IDF_TIPO";

        /// <summary>
        /// Carries the free text typed for the text-based search types, the trimmed manufacturer
        /// for DESCRICAO_FABRICANTE_PRODUTO, or the barcode text. It is an empty string for every
        /// other type.
        /// </summary>
        public const string INTENT_S_FILTROBUSCA = "com.calmevio.flex.AC_BuscaProdutos.INTENT_S_FILTROBUSCA";

        public const string INTENT_E_COD_EQUIPE = "com.calmevio.flex.AC_BuscaProdutos.INTENT_E_COD_EQUIPE";

        public const string INTENT_E_COD_CLIENTE = "com.calmevio.flex.AC_BuscaProdutos.INTENT_E_COD_CLIENTE";

        /// <summary>
        /// Compared against "0". Any other value, including a missing extra (GetStringExtra then
        /// returns null, and null != "0"), hides the campaign, promotion, previous sales, quantity
        /// discount, new stock and catalogue buttons.
        /// </summary>
        public const string INTENT_E_COD_POCO = "com.calmevio.flex.AC_BuscaProdutos.INTENT_E_COD_POCO";

        /// <summary>
        /// Compared against the empty string. An empty value means no campaign, and a non-empty
        /// value switches the supplier and family lists to MD_CampanhaDesconto and changes which
        /// buttons are offered.
        /// </summary>
        public const string INTENT_E_COD_CAMP = "com.calmevio.flex.AC_BuscaProdutos.INTENT_E_COD_CAMP";

        public const string INTENT_ES_FABRICANTE = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_FABRICANTE";

        public const string INTENT_ES_APLICACAO = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_APLICACAO";

        public const string INTENT_ES_COD_BARRAS_PRODUTO = "com.calmevio.flex.AC_BuscaProdutos.INTENT_ES_COD_BARRAS_PRODUTO";

        public const string INTENT_E_COD_PEDIDO = "com.calmevio.flex.AC_BuscaProdutos.INTENT_E_COD_PEDIDO";

        #endregion

        /// <summary>
        /// Request codes passed to StartActivityForResult and matched again in
        /// ProcessaActivityResult. The implicit values run from 0 to 4 in declaration order, so
        /// inserting a member in the middle renumbers the members after it.
        /// </summary>
        private enum EN_RequestCode
        {
            BUSCA_GRUPO_PROD = 0,
            BUSCA_FABRICANTE_PROD,
            BUSCA_APLICACAO,
            SCANNER,
            SIMILAR,
        }

        //Componentes
        EditText edt_filtroBusca, edt_BuscaCodBarras;
        /// <summary>
        /// These spinners are looked up only when their feature is enabled in
        /// CarregaComponentesVisuais and otherwise stay null. The shown code touches
        /// spn_fornecedor, spn_familia, spn_tabPreco and spn_embalagem only under the same
        /// parameter checks.
        /// </summary>
        COB_Spinner spn_fornecedor, spn_familia, spn_grupo, spn_tabPreco, spn_embalagem, spn_empresa, spn_aplicacao;
        /// <summary>
        /// Static lock flags, shared by every instance of this activity. While a flag is true, the
        /// next ItemSelected on its spinner only clears the flag. This way the selection event
        /// raised while a spinner is being loaded does not cascade a reload or return a search.
        /// </summary>
        public static bool _lockBuscaFornecedorProd = true;
        public static bool _lockBuscaFamiliaProd = true;
        public static bool _lockBuscaAplicacaoProd = true;

        /// <summary>
        /// Manufacturer code received from AC_BuscarFabricanteProduto. It is read by RetornaBusca
        /// for the manufacturer search types and cleared after a CODIGO_FABRICANTE_PRODUTO search
        /// has been packed.
        /// </summary>
        string _fabricante;

        /// <summary>
        /// The locks are set to true before IniciaActivity loads the spinners. The first
        /// ItemSelected from each lockable spinner after that is therefore consumed, instead of
        /// reloading the family and group lists or returning an application search.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            AC_BuscaProdutos._lockBuscaFornecedorProd = true;
            AC_BuscaProdutos._lockBuscaFamiliaProd = true;
            AC_BuscaProdutos._lockBuscaAplicacaoProd = true;
            this.IniciaActivity();
        }

        /// <summary>
        /// Refreshes the unread message indicator on every resume. This includes returning from the
        /// messages module, which the notification button opens.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }

        /// <summary>
        /// Forwards every child-activity result to ProcessaActivityResult, where the request code
        /// selects the handling.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// A supplier change reloads families and groups. The family lock is raised first so that
        /// the family spinner's own selection event during the reload is swallowed, and
        /// CarregaSpinnerGrupos is then called once explicitly. Both reloads pass false so that the
        /// caller's initial family and group are not re-applied. The first event after OnCreate
        /// only clears the supplier lock.
        /// </summary>
        void spn_fornecedor_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (!AC_BuscaProdutos._lockBuscaFornecedorProd)
            {                
                AC_BuscaProdutos._lockBuscaFamiliaProd = true;
                this.CarregaComboFamiliaProdutos(false);                
                this.CarregaSpinnerGrupos(false);                
            }
            else
                AC_BuscaProdutos._lockBuscaFornecedorProd = false;                                    
        }

        /// <summary>
        /// A family change reloads only the group list, which CarregaSpinnerGrupos filters by the
        /// selected family. The first event after the lock is raised only clears it.
        /// </summary>
        void spn_familia_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (!AC_BuscaProdutos._lockBuscaFamiliaProd)
                this.CarregaSpinnerGrupos(false);
            else
                AC_BuscaProdutos._lockBuscaFamiliaProd = false;
        }

        /// <summary>
        /// Order matters here. CarregaComponentesVisuais must run first because it assigns the
        /// spinner fields. Families read the selected supplier and groups read the selected family,
        /// so those loads must follow the supplier load. Passing true pre-selects the family and
        /// group sent by the caller.
        /// </summary>
        private void IniciaActivity()
        {
            this.CarregaComponentesVisuais();
            this.GetTextView(Resource.Id.txt_TituloConsultaProduto).Text = "Busca de Produtos";            
            this.CarregaSpinnerFornecedores();    
            this.CarregaComboFamiliaProdutos(true);   
            this.CarregaSpinnerGrupos(true);            
            this.CarregaSpinnerTabPreco();
            this.CarregaSpinnerEmbalagens();
            this.CarregaSpinnerAplicacao();
        }

        /// <summary>
        /// Inflates the layout and wires each optional block. When a feature is disabled, both its
        /// linear layout and its table row are set to Gone, so no empty row remains. Most buttons
        /// are wired to RetornaBusca with a fixed EN_TipoSelecaoProduto.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            this.SetContentView(Resource.Layout.AC_BuscaProdutos);
            this.edt_filtroBusca = this.GetEditText(Resource.Id.edt_BuscaProduto);

            // The supplier spinner, its event handler, its disposal registration and its search
            // button exist only under IdfBuscaFornecedor. The same flag guards every later use of
            // spn_fornecedor.
            if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor)
            {
                this.spn_fornecedor = this.GetCobSpinner(Resource.Id.spn_fornecedor);
                this.spn_fornecedor.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_fornecedor_ItemSelected);
                this.AddDisposable(this.spn_fornecedor);                
                this.GetImageButton(Resource.Id.btn_buscaFornecedor).Click += delegate(object b, EventArgs c)
                {
                    this.RetornaBusca(EN_TipoSelecaoProduto.FORNECEDOR);
                };
            }
            else
            {
                this.FindViewById(Resource.Id.llyt_fornecedor).Visibility = ViewStates.Gone;
                this.FindViewById(Resource.Id.tr_fornecedor).Visibility = ViewStates.Gone;
            }

            if(MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaProdutoPorFamilia)
            {
                this.spn_familia = this.GetCobSpinner(Resource.Id.spn_familia);
                this.spn_familia.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_familia_ItemSelected);
                this.AddDisposable(this.spn_familia);                
                this.GetImageButton(Resource.Id.ibtn_buscaFamilia).Click += delegate(object b, EventArgs c)
                {
                    this.RetornaBusca(EN_TipoSelecaoProduto.FAMILIA);
                };
            }
            else
            {
                this.FindViewById(Resource.Id.llyt_familia).Visibility = ViewStates.Gone;
                this.FindViewById(Resource.Id.tr_familia).Visibility = ViewStates.Gone;
            }

            // The group spinner is always present. It is registered for disposal only at the end
            // of this method.
            this.spn_grupo = this.GetCobSpinner(Resource.Id.spn_grupo);
            this.GetImageButton(Resource.Id.ibtn_buscaGrupo).Click += delegate(object b, EventArgs c)
            {
                this.RetornaBusca(EN_TipoSelecaoProduto.GRUPO_PRODUTO);
            };
            this.GetImageButton(Resource.Id.btn_abreActivityBuscaGrupoProduto).Click += delegate(object b, EventArgs c)
            {
                this.AbreBuscaGrupoProd();
            };

            // The price table spinner is used only when the profile's table type is "3" and team
            // price tables are enabled. RetornaBusca then requires a table to be selected for
            // every search type, not just one.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
            {
                this.spn_tabPreco = this.GetCobSpinner(Resource.Id.spn_tabPreco);                 
                this.AddDisposable(this.spn_tabPreco);
            }
            else
            {
                this.FindViewById(Resource.Id.llyt_tabPreco).Visibility = ViewStates.Gone;
                this.FindViewById(Resource.Id.tr_tabPreco).Visibility = ViewStates.Gone;
            }
            
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeFiltroPorEmbalagem)
            {
                this.spn_embalagem = this.GetCobSpinner(Resource.Id.spn_embalagem);               
                this.AddDisposable(this.spn_embalagem);
            }
            else
            {
                this.FindViewById(Resource.Id.llyt_embalagem).Visibility = ViewStates.Gone;
                this.FindViewById(Resource.Id.tr_embalagem).Visibility = ViewStates.Gone;
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaAplicacao)
            {
                this.spn_aplicacao = this.GetCobSpinner(Resource.Id.spn_aplicacao);
                this.spn_aplicacao.ItemSelected += delegate(object b, AdapterView.ItemSelectedEventArgs c)
                {
                    this.BuscaAplicacaoProduto();
                };
                this.GetImageButton(Resource.Id.ibtn_buscaAplicacao).Click += delegate(object b, EventArgs c)
                {
                    this.AbreBuscaAplicacaoProduto();
                };
                this.AddDisposable(this.spn_aplicacao);
            }
            else
            {
                this.FindViewById(Resource.Id.llyt_aplicacao).Visibility = ViewStates.Gone;
                this.FindViewById(Resource.Id.tr_aplicacao).Visibility = ViewStates.Gone;
            }

            this.GetFrameLayout(Resource.Id.flyt_notificacaoMensagens).Visibility = ViewStates.Visible;
            this.GetImageButton(Resource.Id.ibtn_notificacaoMensagens).Click += delegate(object sender, EventArgs e)
            {
                this.AbreModuloMensagens(EN_Modulos.NENHUM, null);
            };
            this.GetButton(Resource.Id.btn_escrita).Click += delegate(object b, EventArgs c)
            {
                this.RetornaBusca(EN_TipoSelecaoProduto.CODIGO);
            };
            this.GetButton(Resource.Id.btn_inicial).Click += delegate(object b2, EventArgs c2)
            {
                this.RetornaBusca(EN_TipoSelecaoProduto.DESCRICAO_INICIAL);
            };
            this.GetButton(Resource.Id.btn_completa).Click += delegate(object b, EventArgs c)
            {
                this.RetornaBusca(EN_TipoSelecaoProduto.BUSCA_COMPLETA);
            };

            this.GetButton(Resource.Id.btn_codigoSKU).Click += delegate(object b, EventArgs c)
            {
                this.RetornaBusca(EN_TipoSelecaoProduto.COD_SKU);
            };

            this.GetButton(Resource.Id.btn_vendidos).Click += delegate(object b, EventArgs c)
            {
                this.RetornaBusca(EN_TipoSelecaoProduto.VENDIDOS);
            };            

            // Unlike most buttons, the SKU button is wired before its visibility is checked. When
            // IdfBuscaSKU is off it is only hidden.
            if (!MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU)
                this.GetButton(Resource.Id.btn_codigoSKU).Visibility = ViewStates.Gone;

            if (!MDN_GlobalVars.ParametrosGlobais.IdfSelecionaProdutoCaracteristica)
                this.GetButton(Resource.Id.btn_buscaCaracteristica).Visibility = ViewStates.Gone;
            else
            {
                this.GetButton(Resource.Id.btn_buscaCaracteristica).Click += delegate(object b, EventArgs c)
                {
                    this.RetornaBusca(EN_TipoSelecaoProduto.CARACTERISTICA_PRODUTO);
                };
            }
            
            // When a poço code other than "0" is present, six buttons are hidden and none of the
            // buttons in the else branch get click handlers. The offer, no-stock, manufacturer and
            // similar buttons keep their layout visibility in that case.
            if (Intent.GetStringExtra(INTENT_E_COD_POCO) != "0")
            {
                this.GetButton(Resource.Id.btn_buscaCampanha).Visibility = ViewStates.Gone;
                this.GetButton(Resource.Id.btn_buscaPromocao).Visibility = ViewStates.Gone;
                this.GetButton(Resource.Id.btn_vendasAnteriores).Visibility = ViewStates.Gone;
                this.GetButton(Resource.Id.btn_buscaDescontoProduto).Visibility = ViewStates.Gone;
                this.GetButton(Resource.Id.btn_NovoNoEstoque).Visibility = ViewStates.Gone;
                this.GetButton(Resource.Id.btn_prodFidelidade).Visibility = ViewStates.Gone;
            }
            else
            {          
                // Promotion search needs all of the following: no campaign, view right on
                // ITENS_EM_PROMOCAO, and IdfRegraPromocaoCombo not "2". It also needs either
                // IdfAplicaPromocao other than "0", or IdfAplicaPromocao "0" together with table
                // type "3" and per-item table selection.
                if (Intent.GetStringExtra(INTENT_E_COD_CAMP) == "" 
                    && new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.ITENS_EM_PROMOCAO)).View
                    && MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo != "2" && (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao != "0" || (MDN_GlobalVars.ParametrosPerfil.IdfAplicaPromocao == "0" && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)))
                {
                    this.GetButton(Resource.Id.btn_buscaPromocao).Click += delegate(object b, EventArgs c)
                    {
                        this.RetornaBusca(EN_TipoSelecaoProduto.PROMOCAO);
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_buscaPromocao).Visibility = ViewStates.Gone;

                if (new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.VENDAS_ANTERIORES_CLIENTE)).View)
                {
                    this.GetButton(Resource.Id.btn_vendasAnteriores).Click += delegate(object b, EventArgs c)
                    {
                        this.RetornaBusca(EN_TipoSelecaoProduto.VENDAS_ANTERIORES);
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_vendasAnteriores).Visibility = ViewStates.Gone;

                // Quantity discount search is offered only inside a campaign, that is, with a
                // non-empty campaign code. It also needs the DESCONTO_POR_QUANTIDADE view right
                // and IdfRegraDescontoQuantidade equal to "1".
                if (Intent.GetStringExtra(INTENT_E_COD_CAMP) != "" && new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.DESCONTO_POR_QUANTIDADE)).View && MDN_GlobalVars.ParametrosGlobais.IdfRegraDescontoQuantidade == "1")
                {
                    this.GetButton(Resource.Id.btn_buscaDescontoProduto).Click += delegate(object b, EventArgs c)
                    {
                        this.RetornaBusca(EN_TipoSelecaoProduto.DESC_QUANTIDADE);
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_buscaDescontoProduto).Visibility = ViewStates.Gone;

                // The new-in-stock search appears only when NumDiasNovaEntrada is positive. A
                // value of 0 or less hides the button.
                if (MDN_GlobalVars.ParametrosGlobais.NumDiasNovaEntrada > 0)
                {
                    this.GetButton(Resource.Id.btn_NovoNoEstoque).Click += delegate(object b, EventArgs c)
                    {
                        this.RetornaBusca(EN_TipoSelecaoProduto.NOVO_NO_ESTOQUE);
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_NovoNoEstoque).Visibility = ViewStates.Gone;
              
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaVisaoCatalogo && new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.VISAO_CATALOGO)).View)
                {
                    this.GetButton(Resource.Id.btn_prodFidelidade).Click += delegate(object b, EventArgs c)
                    {
                        this.RetornaBusca(EN_TipoSelecaoProduto.DESEJADOS_CATALOGO);
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_prodFidelidade).Visibility = ViewStates.Gone;

                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBLProdEmOferta)
                {
                    this.GetButton(Resource.Id.btn_produtosEmOferta).Click += delegate(object b, EventArgs c)
                    {
                        this.RetornaBusca(EN_TipoSelecaoProduto.EM_OFERTA);
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_produtosEmOferta).Visibility = ViewStates.Gone;

                if (MDN_GlobalVars.ParametrosGlobais.IdfProdutosSemEstoque == "2")
                {
                    this.GetButton(Resource.Id.btn_prodsemEstoque).Click += delegate(object b, EventArgs c)
                    {
                        this.RetornaBusca(EN_TipoSelecaoProduto.PRODUTOS_SEM_ESTOQUE);
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_prodsemEstoque).Visibility = ViewStates.Gone;

                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeProdPositivadoMesCorrente)
                {
                    this.GetButton(Resource.Id.btn_buscaCampanha).Click += delegate(object b, EventArgs c)
                    {
                        this.RetornaBusca(EN_TipoSelecaoProduto.NAO_POSITIVADOS);
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_buscaCampanha).Visibility = ViewStates.Gone;

                // The manufacturer and similar-product buttons do not return directly. They open
                // child activities, and ProcessaActivityResult calls RetornaBusca when those
                // activities return Ok.
                if (MDN_GlobalVars.ParametrosGlobais.IdfSelecionaProdutoFabricante)
                {
                    this.GetButton(Resource.Id.btn_buscaFabricante).Click += delegate(object b, EventArgs c)
                    {
                        this.AbreBuscaFabricanteProduto();
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_buscaFabricante).Visibility = ViewStates.Gone;

                if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoComSimilar)
                {
                    this.GetButton(Resource.Id.btn_similar).Click += delegate(object b, EventArgs c)
                    {
                        this.AbreBuscaSimilarProduto();
                    };
                }
                else
                    this.GetButton(Resource.Id.btn_similar).Visibility = ViewStates.Gone;
            }
            
            // The packaging and "all" buttons are wired unconditionally. RetornaBusca checks the
            // packaging selection only when the packaging filter is enabled.
            this.GetImageButton(Resource.Id.ibtn_buscaEmbalagem).Click += delegate(object b, EventArgs c)
            {
                this.RetornaBusca(EN_TipoSelecaoProduto.EMBALAGEM);
            };                        
            this.GetImageButton(Resource.Id.ibtn_todos).Click += delegate(object b, EventArgs c)
            {
                this.RetornaBusca(EN_TipoSelecaoProduto.TODOS);
            };

            // The company spinner is always looked up and registered for disposal. It is filled
            // with data only when the user has the INFORMACAO_EMPRESA view right. These rights
            // checks use MDN_GlobalVars.Usuario.Perfil, while the other checks in this method use
            // ParametrosPerfil.Perfil.
            this.spn_empresa = this.GetCobSpinner(Resource.Id.spn_empresa);            
            this.AddDisposable(this.spn_empresa);
            
            MDN_Direitos direitoInformacaoEmpresa = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.INFORMACAO_EMPRESA));
            if (!direitoInformacaoEmpresa.View)
            {
                this.GetTableRow(Resource.Id.tr_porEmpresa).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tr_SelecaoSemiRodape).Visibility = ViewStates.Gone;
            }

            if (new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.INFORMACAO_EMPRESA)).View)
            {
                this.CarregaSpinnerEmpresas();
                this.GetImageButton(Resource.Id.ibtn_selecionaCondPgtoEmpresa).Click += delegate(object b, EventArgs c)
                {
                    this.RetornaBusca(EN_TipoSelecaoProduto.EMPRESA);
                };
            }
            else
            {
                this.GetImageButton(Resource.Id.ibtn_selecionaCondPgtoEmpresa).Visibility = ViewStates.Gone;
            }

            // The payment-condition product search is offered only when
            // MD_Produto.ExisteRegTMVOCNDPGTOPROD reports existing records.
            if (MD_Produto.ExisteRegTMVOCNDPGTOPROD())
            {
                this.GetButton(Resource.Id.btn_buscaProdutoCondPgto).Click += delegate(object c, EventArgs d)
                {
                    this.RetornaBusca(EN_TipoSelecaoProduto.PRODUTO_CONDICAO);
                };
            }
            else
            {
                this.GetButton(Resource.Id.btn_buscaProdutoCondPgto).Visibility = ViewStates.Gone;
            }

            // IdfExibeBuscaCodBarras has three cases. "0" hides both barcode areas and leaves
            // edt_BuscaCodBarras null. "1" allows typing only and hides the scanner button. Any
            // other value also wires the scanner. A scan fills the text field, and the user still
            // taps the search button.
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaCodBarras == "0")
            {
                this.FindViewById(Resource.Id.llyt_codigoBarras).Visibility = ViewStates.Gone;
                this.FindViewById(Resource.Id.llyt_codigoBarrasProduto).Visibility = ViewStates.Gone;
            }
            else if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaCodBarras == "1")
            {
                this.FindViewById(Resource.Id.ibtn_buscaCodBarrasScanner).Visibility = ViewStates.Gone;
                this.edt_BuscaCodBarras = this.GetEditText(Resource.Id.edt_buscaCodBarras);
                this.GetImageButton(Resource.Id.ibtn_buscaCodigoBarras).Click += delegate(object sender, EventArgs e)
                {
                    this.RetornaBusca(EN_TipoSelecaoProduto.COD_BARRAS_PRODUTO);
                };
            }
            else
            {
                this.GetImageButton(Resource.Id.ibtn_buscaCodBarrasScanner).Click += delegate(object sender, EventArgs e)
                {
                    this.AbreBarcodeScanner();
                };
                this.edt_BuscaCodBarras = this.GetEditText(Resource.Id.edt_buscaCodBarras);
                this.GetImageButton(Resource.Id.ibtn_buscaCodigoBarras).Click += delegate(object sender, EventArgs e)
                {
                    this.RetornaBusca(EN_TipoSelecaoProduto.COD_BARRAS_PRODUTO);
                };
            }

            this.AddDisposable(this.spn_grupo);
        }

        /// <summary>
        /// Opens the generic search for product groups. It builds the group SQL with flags that
        /// largely repeat the button-visibility conditions computed in CarregaComponentesVisuais,
        /// and it filters by the selected family when family search is enabled ("-1" otherwise).
        /// The result code is later put into spn_grupo.
        /// </summary>
        private void AbreBuscaGrupoProd()
        {
            Intent it = new Intent(this, typeof(ACN_BuscaGenerica));

            it.PutExtra(ACN_BuscaGenerica.INTENT_E_TITLE, "Buscar por Grupo de Produtos");

            string selectBase = MD_Produto.SelecionaGruposProdutos(true, MDN_GlobalVars.ParametrosGlobais.IdfExibeProdPositivadoMesCorrente,
                Intent.GetStringExtra(INTENT_E_COD_CAMP) == "" && new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.ITENS_EM_PROMOCAO)).View,
                new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.VENDAS_ANTERIORES_CLIENTE)).View,
                Intent.GetStringExtra(INTENT_E_COD_EQUIPE),
                Intent.GetStringExtra(INTENT_E_COD_CAMP) != "" && new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.DESCONTO_POR_QUANTIDADE)).View,
                MDN_GlobalVars.ParametrosGlobais.NumDiasNovaEntrada > 0, 
                Intent.GetStringExtra(INTENT_E_COD_POCO) != "0" ? Intent.GetStringExtra(INTENT_E_COD_POCO) : "0",
                MDN_GlobalVars.ParametrosGlobais.IdfUtilizaVisaoCatalogo && new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.VISAO_CATALOGO)).View, 
                MDN_GlobalVars.ParametrosGlobais.IdfExibeBLProdEmOferta,
                Intent.GetStringExtra(INTENT_E_COD_CLIENTE), 
                Intent.GetStringExtra(INTENT_E_COD_CAMP) != "" ? Intent.GetStringExtra(INTENT_E_COD_CAMP) : "",
                MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaProdutoPorFamilia ? this.spn_familia.GetSelectedValue() : "-1").SelectExecutado;

            // Wraps the SQL produced by MD_Produto (SelectExecutado) as a subquery. Rows with a
            // null CDDSGRPR are dropped, because that column is the one ACN_BuscaGenerica
            // searches. Rows are ordered by ORDENACAO.
            string selectFormat = "SELECT DSGRPR, CDGRPR, CDDSGRPR, ORDENACAO FROM (" + selectBase + ") WHERE CDDSGRPR IS NOT NULL ORDER BY ORDENACAO ";

            it.PutExtra(ACN_BuscaGenerica.INTENT_E_SELECT, selectFormat);
            // ACN_BuscaGenerica filters on CDDSGRPR and hands back CDGRPR under
            // INTENT_ES_CAMPO_RETORNO. ProcessaActivityResult reads that extra for
            // BUSCA_GRUPO_PROD.
            it.PutExtra(ACN_BuscaGenerica.INTENT_E_CAMPO_BUSCA, "CDDSGRPR");
            it.PutExtra(ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO, "CDGRPR");

            this.StartActivityForResult(it, (int)EN_RequestCode.BUSCA_GRUPO_PROD);
        }

        /// <summary>
        /// Central exit of the activity. The checks run in order, and the first failing one shows
        /// an alert and returns without finishing, so the user stays on the form. Once every check
        /// passes, the method builds the result intent, sets Result.Ok and finishes. For example, a
        /// GRUPO_PRODUTO search with no group selected stops with the group alert.
        /// </summary>
        private void RetornaBusca(EN_TipoSelecaoProduto idfBusca)
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor && idfBusca == EN_TipoSelecaoProduto.FORNECEDOR)
            {
                if (!this.spn_fornecedor.IsSelected())
                {                    
                    Ldx_AlertDialog.Alerta("Selecione um fornecedor!", this);
                    return;
                }
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaProdutoPorFamilia && idfBusca == EN_TipoSelecaoProduto.FAMILIA)
            {
                if (!this.spn_familia.IsSelected())
                {
                    Ldx_AlertDialog.Alerta("Selecione uma família de produtos!", this);
                    return;
                }
            }

            if (idfBusca == EN_TipoSelecaoProduto.GRUPO_PRODUTO)
            {
                if (!this.spn_grupo.IsSelected())
                {                    
                    Ldx_AlertDialog.Alerta("Selecione um grupo de produtos!", this);
                    return;
                }
            }

            // Both manufacturer search types require a non-blank _fabricante, which is set only by
            // the manufacturer child activity.
            if (idfBusca == EN_TipoSelecaoProduto.CODIGO_FABRICANTE_PRODUTO || idfBusca == EN_TipoSelecaoProduto.DESCRICAO_FABRICANTE_PRODUTO)
            {
                if (this._fabricante.Trim() == "")
                {                    
                    Ldx_AlertDialog.Alerta("Informe o fabricante do produto para a busca!", this);
                    return;
                }
            }
            if (idfBusca == EN_TipoSelecaoProduto.APLICACAO)
            {
                if(!this.spn_aplicacao.IsSelected())
                {
                    Ldx_AlertDialog.Alerta("Selecione uma aplicação!", this);
                    return;
                }
            }
            if(MDN_GlobalVars.ParametrosPerfil.IdfExibeFiltroPorEmbalagem && idfBusca == EN_TipoSelecaoProduto.EMBALAGEM)
            {                
                if (!this.spn_embalagem.IsSelected())
                {
                    Ldx_AlertDialog.Alerta("Selecione uma embalagem!", this);
                    return;
                }
            }
            // This check is not tied to idfBusca. With team price tables active (type "3" plus
            // idfUtiTabPrecoEquipe), any search is refused until a price table is selected.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
            {                
                if (!this.spn_tabPreco.IsSelected())
                {
                    Ldx_AlertDialog.Alerta("Selecione uma tabela de preços!", this);
                    return;
                }
            }
            if (idfBusca == EN_TipoSelecaoProduto.EMPRESA)
            {                
                if (!this.spn_empresa.IsSelected())
                {
                    Ldx_AlertDialog.Alerta("Selecione uma empresa!", this);
                    return;
                }
            }

            if (idfBusca == EN_TipoSelecaoProduto.COD_BARRAS_PRODUTO && this.edt_BuscaCodBarras.Text.Trim() == string.Empty)
            {
                Ldx_AlertDialog.Alerta("Digite um código de barras!", this);
                return;
            }

            Intent i = new Intent();
            string strFiltroBusca = "";

            if (idfBusca == EN_TipoSelecaoProduto.DESCRICAO_INICIAL || idfBusca == EN_TipoSelecaoProduto.CODIGO || idfBusca == EN_TipoSelecaoProduto.COD_SKU || idfBusca == EN_TipoSelecaoProduto.CARACTERISTICA_PRODUTO)
                strFiltroBusca = this.edt_filtroBusca.Text;

            if(idfBusca == EN_TipoSelecaoProduto.DESCRICAO_FABRICANTE_PRODUTO)
                strFiltroBusca = this._fabricante.Trim();

            if(idfBusca == EN_TipoSelecaoProduto.COD_BARRAS_PRODUTO)
                strFiltroBusca = this.edt_BuscaCodBarras.Text;

            i.PutExtra(INTENT_S_IDF_TIPO, (int)idfBusca);
            i.PutExtra(INTENT_S_FILTROBUSCA, strFiltroBusca);

            // Supplier and family are sent only when the selected position is above 0, whatever
            // the search type, so they act as additional filters on every search. Otherwise an
            // empty string is sent.
            if(MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor && this.spn_fornecedor.SelectedItemPosition > 0)
                i.PutExtra(INTENT_ES_FORNECEDOR, this.spn_fornecedor.GetSelectedValue());
            else
                i.PutExtra(INTENT_ES_FORNECEDOR, "");

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaProdutoPorFamilia && this.spn_familia.SelectedItemPosition > 0)
                i.PutExtra(INTENT_ES_FAMILIA, this.spn_familia.GetSelectedValue());
            else
                i.PutExtra(INTENT_ES_FAMILIA, "");

            // The group, manufacturer code and application are sent only for their own search
            // types. Each is an empty string for any other search.
            if (idfBusca == EN_TipoSelecaoProduto.GRUPO_PRODUTO)
                i.PutExtra(INTENT_ES_GRUPO, this.spn_grupo.GetSelectedValue());
            else
                i.PutExtra(INTENT_ES_GRUPO, "");

            if (idfBusca == EN_TipoSelecaoProduto.CODIGO_FABRICANTE_PRODUTO)
                i.PutExtra(INTENT_ES_FABRICANTE, this._fabricante.Trim());
            else
                i.PutExtra(INTENT_ES_FABRICANTE, "");

            if(idfBusca == EN_TipoSelecaoProduto.APLICACAO && this.spn_aplicacao.SelectedItemPosition > 0)
                i.PutExtra(INTENT_ES_APLICACAO, this.spn_aplicacao.GetSelectedValue());
            else
                i.PutExtra(INTENT_ES_APLICACAO, "");

            // When the packaging filter is enabled, the selected packaging (its DSEMB description)
            // is always sent, whatever the search type.
            if(MDN_GlobalVars.ParametrosPerfil.IdfExibeFiltroPorEmbalagem)
                i.PutExtra(INTENT_ES_EMBALAGEM, this.spn_embalagem.GetSelectedValue());
            else
                i.PutExtra(INTENT_ES_EMBALAGEM, "");

            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" && MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
                i.PutExtra(INTENT_ES_TABPRECO, this.spn_tabPreco.GetSelectedValue());
            else
                i.PutExtra(INTENT_ES_TABPRECO, "");

            if (this.spn_empresa.SelectedItemPosition > 0)            
                i.PutExtra(INTENT_ES_EMPRESA, this.spn_empresa.GetSelectedValue());
            else
                i.PutExtra(INTENT_ES_EMPRESA, "");

            // The stored manufacturer is cleared once it has been packed for a code search. A
            // later manufacturer search then needs a new pick from the child activity.
            if (idfBusca == EN_TipoSelecaoProduto.CODIGO_FABRICANTE_PRODUTO)
                _fabricante = "";

            // The barcode text is sent with every search whenever the barcode area is shown, not
            // only for COD_BARRAS_PRODUTO. An empty field sends an empty string.
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaCodBarras != "0")
            {
                if (this.edt_BuscaCodBarras.Text.Trim() != string.Empty)
                    i.PutExtra(INTENT_ES_COD_BARRAS_PRODUTO, this.edt_BuscaCodBarras.Text.Trim());
                else
                    i.PutExtra(INTENT_ES_COD_BARRAS_PRODUTO, "");
            }

            SetResult(Result.Ok, i);
            base.Finish();
        }

        /// <summary>
        /// Uses the ZXing SCAN intent action. QueryIntentActivities checks that some installed app
        /// handles it before the package is pinned and the activity is started. Otherwise the user
        /// gets an alert and no activity is launched.
        /// </summary>
        private void AbreBarcodeScanner()
        {
            Intent i = new Intent("com.google.zxing.client.android.SCAN");

            if (Android.App.Application.Context.PackageManager.QueryIntentActivities(i, 0).Count > 0)
            {
                i.SetPackage("com.google.zxing.client.android");
                this.StartActivityForResult(i, (int)EN_RequestCode.SCANNER);
            }
            else
                Ldx_AlertDialog.Alerta("Aplicativo Barcode Scanner não encontrado!", this);
        }

        /// <summary>
        /// Without a campaign, suppliers are listed for the client. With a campaign, they come from
        /// that campaign. The caller's supplier is pre-selected, and the ItemSelected this may
        /// raise is absorbed by the supplier lock.
        /// </summary>
        private void CarregaSpinnerFornecedores()
        {
            if (!MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor)
                return;

            this.spn_fornecedor.ConfiguraSpinner(this, Resource.Layout.SuporteSpinner_Suspenso, Resource.Layout.SuporteSpinner, Intent.GetStringExtra(INTENT_E_COD_CAMP) == "" ? MD_Fornecedor.SelecionaFornecedores(Intent.GetStringExtra(INTENT_E_COD_CLIENTE)) : new MD_CampanhaDesconto(Intent.GetStringExtra(INTENT_E_COD_CAMP)).SelecionaFornecedores());

            this.spn_fornecedor.SetDisplayColumn("DSFORN");
            this.spn_fornecedor.SetValueColumn("CDFORN");
            this.spn_fornecedor.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_FORNECEDOR));
        }

        /// <summary>
        /// Reads the supplier currently selected, so it must run after the supplier spinner is
        /// loaded. When supplier search is disabled, the fixed code "9999" is passed instead. The
        /// intent family is applied only when idfPreSelcionaSpinner is true, which happens only on
        /// the initial load.
        /// </summary>
        private void CarregaComboFamiliaProdutos(bool idfPreSelcionaSpinner)
        {
            if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaProdutoPorFamilia)
                return;

            string codFornecedor = string.Empty;
            if(MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor)
                codFornecedor = this.spn_fornecedor.GetSelectedValue();
            else
                codFornecedor = "9999";

            this.spn_familia.ConfiguraSpinner(this, Resource.Layout.SuporteSpinner_Suspenso, Resource.Layout.SuporteSpinner, Intent.GetStringExtra(INTENT_E_COD_CAMP) == "" ? MD_Familia.ListarFamilias(codFornecedor) : new MD_CampanhaDesconto(Intent.GetStringExtra(INTENT_E_COD_CAMP)).SelecionaFamilia(codFornecedor));
            
            this.spn_familia.SetDisplayColumn("DSFAM");
            this.spn_familia.SetValueColumn("CDFAM");
            if(idfPreSelcionaSpinner)
                this.spn_familia.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_FAMILIA));
        }

        /// <summary>
        /// Groups are filtered by the selected family, or by "-1" when family search is off. The
        /// method is called on start and after a supplier or family change.
        /// </summary>
        private void CarregaSpinnerGrupos(bool idfPreSelcionaSpinner)
        {
            string codFamilia = string.Empty;
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeBuscaProdutoPorFamilia)
                codFamilia = this.spn_familia.GetSelectedValue();
            else
                codFamilia = "-1";
            
            this.spn_grupo.ConfiguraSpinner(this, Resource.Layout.SuporteSpinner_Suspenso, Resource.Layout.SuporteSpinner, MD_Produto.SelecionaGruposProdutos(Intent.GetStringExtra(INTENT_E_COD_EQUIPE), Intent.GetStringExtra(INTENT_E_COD_POCO), Intent.GetStringExtra(INTENT_E_COD_CLIENTE), Intent.GetStringExtra(INTENT_E_COD_CAMP), codFamilia));
            
            this.spn_grupo.SetDisplayColumn("DSGRPR");
            this.spn_grupo.SetValueColumn("CDGRPR");

            // A temporary row with code -9999 and a blank description is appended, selected, then
            // located and deleted again. The data table therefore ends with only the queried
            // groups. The intent group is pre-selected only when idfPreSelcionaSpinner is true.
            this.spn_grupo.DataTable.Append();
            this.spn_grupo.DataTable.FieldByName("CDGRPR").AsString = "-9999";
            this.spn_grupo.DataTable.FieldByName("DSGRPR").AsString = " ";
            this.spn_grupo.DataTable.Post();

            this.spn_grupo.SetSelectedValue("-9999");
            this.spn_grupo.DataTable.Locate("CDGRPR = '-9999'");
            this.spn_grupo.DataTable.Delete();
            this.spn_grupo.DataTable.Post();

            if (idfPreSelcionaSpinner)
                this.spn_grupo.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_GRUPO));
        }

        /// <summary>
        /// Display and value both use DSEMB, so the value returned to the caller is the packaging
        /// description itself, not a code.
        /// </summary>
        private void CarregaSpinnerEmbalagens()
        {
            if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeFiltroPorEmbalagem)
                return;

            this.spn_embalagem.ConfiguraSpinner(this, Resource.Layout.SuporteSpinner_Suspenso, Resource.Layout.SuporteSpinner, MD_Produto.SelecionaEmbalagens());

            spn_embalagem.SetDisplayColumn("DSEMB");
            spn_embalagem.SetValueColumn("DSEMB");
            spn_embalagem.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_EMBALAGEM));
        }

        /// <summary>
        /// Returns early unless team price tables are active, matching the condition under which
        /// spn_tabPreco was assigned. After trying the caller's table, the method falls back to
        /// position 0 when the list is non-empty and nothing is selected. Because RetornaBusca
        /// requires a price table, that normally satisfies the check.
        /// </summary>
        private void CarregaSpinnerTabPreco()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos != "3" || !MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
                return;

            this.spn_tabPreco.ConfiguraSpinner(this, Resource.Layout.SuporteSpinner_Suspenso, Resource.Layout.SuporteSpinner, MD_CadTabelaPrecos.SelecionaTabelas(Intent.GetStringExtra(INTENT_E_COD_EQUIPE), Intent.GetStringExtra(INTENT_E_COD_CLIENTE), null));

            this.spn_tabPreco.SetDisplayColumn("DSTAB");
            this.spn_tabPreco.SetValueColumn("CDTAB");
            if (this.spn_tabPreco.DataTable.RecordCount > 0)
                this.spn_tabPreco.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_TABPRECO));

            if (this.spn_tabPreco.DataTable.RecordCount > 0 && !this.spn_tabPreco.IsSelected())
                this.spn_tabPreco.SetSelection(0);
        }

        /// <summary>
        /// Called only when the user has the INFORMACAO_EMPRESA view right. Companies are filtered
        /// by the team code and the caller's company is pre-selected.
        /// </summary>
        private void CarregaSpinnerEmpresas()
        {
            this.spn_empresa.ConfiguraSpinner(this, Resource.Layout.SuporteSpinner_Suspenso, Resource.Layout.SuporteSpinner, MD_Produto.SelecionaEmpresasDisponiveis(Intent.GetStringExtra(INTENT_E_COD_EQUIPE)));

            this.spn_empresa.SetDisplayColumn("DSEMPR");
            this.spn_empresa.SetValueColumn("CDEMPR");
            this.spn_empresa.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_EMPRESA));
        }

        /// <summary>
        /// The spinner list uses SelecionaAplicacoes(false, true), while the generic search dialog
        /// uses SelecionaAplicacoes(false, false). The caller's application is pre-selected, and
        /// the resulting first ItemSelected is absorbed by the application lock.
        /// </summary>
        private void CarregaSpinnerAplicacao()
        {
            if(!MDN_GlobalVars.ParametrosGlobais.IdfBuscaAplicacao)
                return;

            this.spn_aplicacao.ConfiguraSpinner(this, Resource.Layout.SuporteSpinner_Suspenso, Resource.Layout.SuporteSpinner, 
                MD_Produto.SelecionaAplicacoes(false, true));
            this.spn_aplicacao.SetDisplayColumn("DSAPLI");
            this.spn_aplicacao.SetValueColumn("CDAPLI");
            this.spn_aplicacao.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_APLICACAO));
        }

        /// <summary>
        /// Only Ok results are handled for the group, manufacturer, application and similar
        /// requests. Any other result code is ignored silently. The scanner request is checked
        /// separately so that a cancelled or failed scan still shows an alert.
        /// </summary>
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                if (requestCode == (int)EN_RequestCode.BUSCA_GRUPO_PROD)
                {
                    this.spn_grupo.SetSelectedValue(data.GetStringExtra(ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO));
                }
                else if (requestCode == (int)EN_RequestCode.BUSCA_FABRICANTE_PROD)
                {
                    this._fabricante = data.GetStringExtra(AC_BuscarFabricanteProduto.INTENT_S_COD_FABRICANTE);
                    this.RetornaBusca(EN_TipoSelecaoProduto.CODIGO_FABRICANTE_PRODUTO);
                }
                else if(requestCode == (int)EN_RequestCode.BUSCA_APLICACAO)
                {
                    // The lock is lowered before the selection is set. An ItemSelected raised by
                    // this selection therefore reaches BuscaAplicacaoProduto, which returns the
                    // application search at once instead of being swallowed.
                    AC_BuscaProdutos._lockBuscaAplicacaoProd = false;
                    this.spn_aplicacao.SetSelectedValue(data.GetStringExtra(ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO));
                }
                else if(requestCode == (int)EN_RequestCode.SIMILAR)
                {
                    // The similar product code is written into the text filter, and then a CODIGO
                    // search is returned. That search type takes its filter from edt_filtroBusca.
                    this.edt_filtroBusca.Text = data.GetStringExtra(AC_BuscarSimilares.INTENT_S_COD_SIMILAR);
                    this.RetornaBusca(EN_TipoSelecaoProduto.CODIGO);
                }
            }

            if (requestCode == (int)EN_RequestCode.SCANNER)
            {
                if (resultCode == Result.Ok)
                {
                    // Only the barcode text field is filled. The search is not started, so the
                    // user can check the code before tapping the barcode search button.
                    string codProdBarras = data.GetStringExtra("SCAN_RESULT");
                    this.edt_BuscaCodBarras.Text = codProdBarras;
                }
                else
                {
                    Ldx_AlertDialog.Alerta("Não foi possível realizar a leitura do código de barras!", this);
                }
            }
        }

        /// <summary>
        /// Handler for application spinner selections. The first event after the lock is raised
        /// only clears it. Every later selection immediately returns an APLICACAO search and
        /// finishes the activity.
        /// </summary>
        private void BuscaAplicacaoProduto()
        {
            if (!AC_BuscaProdutos._lockBuscaAplicacaoProd)
                this.RetornaBusca(EN_TipoSelecaoProduto.APLICACAO);
            else
                AC_BuscaProdutos._lockBuscaAplicacaoProd = false;
        }

        /// <summary>
        /// Passes the team code to the manufacturer picker. When it returns Ok, the picked code
        /// goes to _fabricante and a CODIGO_FABRICANTE_PRODUTO search is returned.
        /// </summary>
        private void AbreBuscaFabricanteProduto()
        {
            Intent it = new Intent(this, typeof(AC_BuscarFabricanteProduto));

            it.PutExtra(AC_BuscarFabricanteProduto.INTENT_E_COD_EQUIPE, Intent.GetStringExtra(INTENT_E_COD_EQUIPE));

            this.StartActivityForResult(it, (int)EN_RequestCode.BUSCA_FABRICANTE_PROD);
        }

        /// <summary>
        /// The generic search lists applications with CDDSAPLI as the searchable column and CDAPLI
        /// as the returned value. ProcessaActivityResult puts that value into spn_aplicacao.
        /// </summary>
        private void AbreBuscaAplicacaoProduto()
        {
            Intent it = new Intent(this, typeof(ACN_BuscaGenerica));

            it.PutExtra(ACN_BuscaGenerica.INTENT_E_TITLE, "Buscar por Aplicação do Produto");

            string select = "SELECT CDAPLI, CDDSAPLI FROM (" + MD_Produto.SelecionaAplicacoes(false, false).SelectExecutado + ")  ";

            it.PutExtra(ACN_BuscaGenerica.INTENT_E_SELECT, select);
            it.PutExtra(ACN_BuscaGenerica.INTENT_E_CAMPO_BUSCA, "CDDSAPLI");
            it.PutExtra(ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO, "CDAPLI");

            this.StartActivityForResult(it, (int)EN_RequestCode.BUSCA_APLICACAO);
        }

        /// <summary>
        /// Passes the caller's order code and an empty product code to the similar-products picker.
        /// The code it returns is used as a CODIGO search.
        /// </summary>
        private void AbreBuscaSimilarProduto()
        {
            Intent it = new Intent(this, typeof(AC_BuscarSimilares));

            it.PutExtra(AC_BuscarSimilares.INTENT_E_COD_PEDIDO, Intent.GetStringExtra(AC_BuscaProdutos.INTENT_E_COD_PEDIDO));
            it.PutExtra(AC_BuscarSimilares.INTENT_E_COD_PRODUTO, "");

            this.StartActivityForResult(it, (int)EN_RequestCode.SIMILAR);
        }
    }
}
