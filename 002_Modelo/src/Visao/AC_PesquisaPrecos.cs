/*
 * Shows a price-survey product list for one client in an Android activity. The full product table
 * is loaded once by a background task, and every later change is applied to that table in memory:
 * picking a group, picking a supplier or typing search text all feed the same filter routine.
 * Tapping a product opens the item activity for a result, and its returned price and brand are
 * written back into the matching row. The _lockChange flag keeps spinner and text handlers from
 * starting filter tasks while setup is still running or while a task is being scheduled.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Graphics;
using Android.Text;
using System.Landix;
using Modelo;
using Android.Support.V4.App;
using Android.Content.PM;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Pesquisa de Preços",
           ScreenOrientation = ScreenOrientation.Portrait,
           ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
           WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan)]
    public class AC_PesquisaPrecos : ACN_Base
    {
        #region EXTRAS
        /// <summary>
        /// Extra that carries the client code, read once in IniciaActivity to load
        /// _clienteControle.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_PesquisaPrecos.INTENT_E_COD_CLIENTE";
        /// <summary>
        /// Bundle keys used to restore the spinner selections after the activity is recreated.
        /// </summary>
        public const string BUNDLE_COD_GRUPO = "com.landix.flex.AC_PesquisaPrecos.BUNDLE_COD_GRUPO";
        public const string BUNDLE_COD_FORNECEDOR = "com.landix.flex.AC_PesquisaPrecos.BUNDLE_COD_FORNECEDOR";
        #endregion

        #region COMPONENTES
        private ListView ltv_produtos;
        private COB_Spinner spn_grupos;
        private COB_Spinner spn_fornecedores;
        private TextView txv_listaVazia;
        private EditText edt_busca;
        #endregion

        #region VARIAVEIS PRIVADAS
        private MD_Cliente _clienteControle;
        /// <summary>
        /// While true, IniciaSelecaoProdutos and IniciaFiltroProdutos return at once, so spinner or
        /// text events raised during setup start no task.
        /// </summary>
        private Boolean _lockChange;
        /// <summary>
        /// Its TipoSelecao decides whether IniciaFiltroProdutos filters by group or by supplier,
        /// and the spinner handlers switch it.
        /// </summary>
        private ST_BuscaProdutos _buscaProdutos;
        /// <summary>
        /// Color states for the list rows, searched in order by Customize to choose a row's look.
        /// </summary>
        private MDN_Aplicacao _listaItens = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_PESQUISA_PRECOS);
        #endregion

        #region ENUMERACOES PRIVADAS
        /// <summary>
        /// IDs given to AST_Generica so OnPosPostExecuteAsyncTask can tell the load completion from
        /// a filter completion.
        /// </summary>
        private enum EN_IdAsyncTask
        {
            BUSCA_PRODUTOS,
            FILTRO_PRODUTOS
        }
        #endregion

        #region VISUALIZACAO
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity(bundle);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Only the group code is saved, and IniciaActivity reads it back to preselect the
            // group spinner.
            outState.PutString(BUNDLE_COD_GRUPO, spn_grupos.GetSelectedValue());
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes the unread-message indicator for this module and client each time the
            // screen returns to the front.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.PESQUISA_PRECOS, _clienteControle.Codigo);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (!menu.HasVisibleItems)
                MenuInflater.Inflate(Resource.Menu.PesquisaPreco, menu);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            MenuCliqueItem(item.ItemId);
            return base.OnOptionsItemSelected(item);
        }
        #endregion

        #region EVENTOS
        private void ltv_produtos_ItemClick(object sender, AdapterView.ItemClickEventArgs args)
        {
            // Row values are read by position from the adapter's table, so the click opens the
            // product at that row under the current filter.
            AbreNegociacaoItem((ltv_produtos.Adapter as Ldx_ListAdapter).GetColumnValue(args.Position, "CDITE"),
                               (ltv_produtos.Adapter as Ldx_ListAdapter).GetColumnValue(args.Position, "DSITEM"));
        }
        #endregion

        #region VISUALIZACAO PRIVADA
        private void IniciaActivity(Bundle bundle)
        {
            CarregaComponentesVisuais();
            // The lock is held while the spinners are configured, because setting their initial
            // selection can raise ItemSelected before any product table exists.
            _lockChange = true;

            _clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            // If the client cannot be loaded the screen closes after the alert; returning here
            // leaves _lockChange true, so no filter handler runs.
            if (_clienteControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this,
                    new EventHandler((n, e) =>
                    {
                        CancelaAbertura();
                    }), false, ENN_TipoAlerta.NENHUM);

                return;
            }

            GetImageButton(Resource.Id.imb_mensagensClientes)
                .Click += delegate
                {
                    AbreModuloMensagens(EN_Modulos.PESQUISA_PRECOS, _clienteControle.Codigo);
                };

            GetTextView(Resource.Id.txv_tituloModulo).Text = "Pesquisa de Preços";
            GetTextView(Resource.Id.txv_codigoModulo).Text = _clienteControle.RazaoSocial;
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PESQUISA_PRECOS, ENN_AcaoDireito.VISUALIZAR, "CLIENTE: " + _clienteControle.Codigo);

            // The default "-1" matters in FiltraProdutos, where it selects only rows with VLITE
            // above zero instead of a single group.
            CarregaSpinnerGrupos((bundle != null) ? bundle.GetString(BUNDLE_COD_GRUPO) : "-1");

            // The supplier spinner is filled only when supplier search is on; otherwise it stays
            // hidden by CarregaComponentesVisuais.
            if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor)
                CarregaSpinnerFornecedores((bundle != null) ? bundle.GetString(BUNDLE_COD_FORNECEDOR) : "9999");

            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetImageButton(Resource.Id.imb_bannerMenuAction).Visibility = ViewStates.Visible;
                GetImageButton(Resource.Id.imb_bannerMenuAction).Click += delegate
                {
                    // PopupMenu exists from API level 11, so older devices open the standard
                    // options panel instead.
                    if ((int)Build.VERSION.SdkInt >= 11)
                    {
                        PopupMenu popup = new PopupMenu(this, GetImageButton(Resource.Id.imb_bannerMenuAction));
                        popup.MenuInflater.Inflate(Resource.Menu.PesquisaPreco, popup.Menu);
                        OnCreateOptionsMenu(popup.Menu);
                        popup.MenuItemClick += delegate(object s1, PopupMenu.MenuItemClickEventArgs arg1)
                        {
                            MenuCliqueItem(arg1.Item.ItemId);
                        };
                        popup.Show();
                    }
                    else
                    {
                        Window.OpenPanel(0, null);
                    }
                };
            }

            // Releases the lock only after both spinners are set, so the first list comes from
            // IniciaSelecaoProdutos and its follow-up filter, not from spinner events.
            _lockChange = false;
            AtualizaCoordenadasGPS();
            IniciaSelecaoProdutos();
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.PESQUISA_PRECOS, _clienteControle.Codigo, this);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.LT_Pesquisa);
            GetFrameLayout(Resource.Id.cabecalhoNegociacao).Visibility = ViewStates.Visible;

            ltv_produtos = FindViewById<ListView>(Resource.Id.listItens);
            // The menu and header wiring below depends on the layout set here, so this method must
            // run before anything else in IniciaActivity.
            ltv_produtos.ItemClick += ltv_produtos_ItemClick;

            spn_grupos = GetCobSpinner(Resource.Id.spn_grupos);
            spn_fornecedores = GetCobSpinner(Resource.Id.spn_fornecedor);

            if (!MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor)
                spn_fornecedores.Visibility = ViewStates.Gone;

            txv_listaVazia = GetTextView(Resource.Id.txv_listaVazia);

            edt_busca = GetEditText(Resource.Id.edt_busca);
            // Each text change starts a new filter task unless the lock is held.
            edt_busca.TextChanged += delegate
            {
                IniciaFiltroProdutos();
            };

            // Registers the views with the base class for later disposal.
            AddDisposable(ltv_produtos);
            AddDisposable(spn_grupos);
            AddDisposable(txv_listaVazia);
            AddDisposable(edt_busca);
            AddDisposable(spn_fornecedores);
        }

        private void CarregaSpinnerGrupos(String codInicial)
        {
            spn_grupos.ConfiguraSpinner(this, Resource.Layout.adapter_spinner_dropdown, Resource.Layout.adapter_spinner, MD_ProdutoPesquisaPrecos.SelecionaGruposItens(true, _clienteControle.Codigo));
            spn_grupos.SetDisplayColumn("DSGRPR");
            spn_grupos.SetValueColumn("CDGRPR");
            spn_grupos.SetSelectedValue(codInicial);
            // The mode is set before the search text is cleared, so any filter started by the text
            // change already uses group mode.
            spn_grupos.ItemSelected += delegate
            {
                _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.GRUPO_PRODUTO;
                edt_busca.Text = "";
                IniciaFiltroProdutos();
            };
        }

        private void CarregaSpinnerFornecedores(String codInicial)
        {
            spn_fornecedores.ConfiguraSpinner(this, Resource.Layout.adapter_spinner_dropdown, Resource.Layout.adapter_spinner, MD_Fornecedor.SelecionaFornecedores(_clienteControle.Codigo));
            spn_fornecedores.SetDisplayColumn("DSFORN");
            spn_fornecedores.SetValueColumn("CDFORN");
            spn_fornecedores.SetSelectedValue(codInicial);
            // Same as the group handler but for supplier mode, so the last spinner touched decides
            // which filter applies.
            spn_fornecedores.ItemSelected += delegate
            {
                _buscaProdutos.TipoSelecao = EN_TipoSelecaoProduto.FORNECEDOR;
                edt_busca.Text = "";
                IniciaFiltroProdutos();
            };
        }

        private void AtualizaCoordenadasGPS()
        {
            MD_ItemPesquisaPrecos itemPesquisaPreco = new MD_ItemPesquisaPrecos(_clienteControle.Codigo);
            // Coordinates are stored only on an existing survey record for this client, and only
            // when at least one of the two values is known.
            if (!itemPesquisaPreco.IsEmpty)
            {
                if (MD_GlobalVars.latitude != "" || MD_GlobalVars.longitude != "")
                {
                    itemPesquisaPreco.Latitude = MD_GlobalVars.latitude;
                    itemPesquisaPreco.Longitude = MD_GlobalVars.longitude;
                    itemPesquisaPreco.Update();
                }
            }
        }

        private void IniciaSelecaoProdutos()
        {
            if (_lockChange)
                return;

            _lockChange = true;
            // The lock is released right after Execute returns, and the load completion calls
            // IniciaFiltroProdutos to apply the current filter.
            new AST_Generica()
            {
                ID = (int)EN_IdAsyncTask.BUSCA_PRODUTOS,
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = SelecionaProdutos,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(null);
            _lockChange = false;
        }

        private Object SelecionaProdutos(params Object[] param)
        {
            String codPesquisa;

            codPesquisa = "";

            // The items are selected with an empty search code and DESCRICAO mode; all narrowing
            // happens later in FiltraProdutos on the loaded table.
            return MD_ProdutoPesquisaPrecos.SelecionaItensPesquisa(_clienteControle.Codigo, EN_TipoSelecaoProduto.DESCRICAO, codPesquisa);
        }

        private void IniciaFiltroProdutos()
        {
            if (_lockChange)
                return;

            _lockChange = true;
            AST_Generica ast = new AST_Generica();
            ast.ID = (int)EN_IdAsyncTask.FILTRO_PRODUTOS;
            ast.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            ast.MetodoExecucao = FiltraProdutos;

            // Parameters go in the order table, group, search text, supplier, which FiltraProdutos
            // reads by index. If TipoSelecao is neither mode, no task is started.
            if (_buscaProdutos.TipoSelecao == EN_TipoSelecaoProduto.GRUPO_PRODUTO)
                ast.Execute(new Object[]
                { 
                    (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable, spn_grupos.GetSelectedValue(), edt_busca.Text, ""
                });
            else if (_buscaProdutos.TipoSelecao == EN_TipoSelecaoProduto.FORNECEDOR)
                ast.Execute(new Object[]
                { 
                    (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable, "", edt_busca.Text, 
                    (MDN_GlobalVars.ParametrosGlobais.IdfBuscaFornecedor && spn_fornecedores.SelectedItemPosition > 0) ? spn_fornecedores.GetSelectedValue() : ""
                });

            _lockChange = false;
        }

        /// <summary>
        /// Builds one filter expression and applies it to the table in param[0]. A group other than
        /// "" or "-2" wins over a supplier. For example, group "-1" with search "ab" and SKU search
        /// off gives roughly " VLITE &gt; 0  AND (CDPROD LIKE '%ab%'  OR DSITEM LIKE '%ab%') ". An
        /// empty expression is passed when nothing is chosen.
        /// </summary>
        private Object FiltraProdutos(params Object[] param)
        {
            String cdgrpr = param[1].ToString();
            String busca = param[2].ToString();
            String fornecedor = param[3].ToString();
            String filtro = "";
            // Characters that the filter syntax cannot take are removed before the text is put
            // inside quoted LIKE patterns.
            busca = MD_GlobalVars.RemoveCaracteresFilter(busca);
            if (cdgrpr != "" && cdgrpr != "-2")
            {
                if (cdgrpr == "-1")
                {
                    filtro = " VLITE > 0 ";
                }
                else
                {
                    filtro = " CDGRPR = '" + cdgrpr + "' ";
                }
                if (busca != "")
                {
                    // The search alternatives are wrapped in parentheses so the OR terms do not
                    // escape the group condition before them.
                    filtro = filtro + " AND (CDPROD LIKE '%" + MD_GlobalVars.TrataFilterLike(busca, "CDPROD") + "%' ";
                    if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU)
                    {
                        // The SKU pattern has no % wildcards, so it matches the whole SKU and not
                        // a fragment.
                        filtro = filtro + " OR CDSKU LIKE '" + MD_GlobalVars.TrataFilterLike(busca, "CDSKU") + "' ";
                    }
                    filtro = filtro + " OR DSITEM LIKE '%" + MD_GlobalVars.TrataFilterLike(busca, "DSITEM") + "%') ";
                }
            }
            else if (fornecedor != "")
            {
                filtro = " CDFORN = '" + fornecedor + "' ";
                if (busca != "")
                {
                    filtro = filtro + " AND (CDPROD LIKE '%" + MD_GlobalVars.TrataFilterLike(busca, "CDPROD") + "%' ";
                    if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU)
                    {
                        filtro = filtro + " OR CDSKU LIKE '" + MD_GlobalVars.TrataFilterLike(busca, "CDSKU") + "' ";
                    }
                    filtro = filtro + " OR DSITEM LIKE '%" + MD_GlobalVars.TrataFilterLike(busca, "DSITEM") + "%') ";
                }
            }
            else if (busca != "")
            {
                // With no group or supplier condition there is nothing to AND with, so the
                // alternatives are written without parentheses.
                filtro = filtro + " CDPROD LIKE '%" + MD_GlobalVars.TrataFilterLike(busca, "CDPROD") + "%' ";
                if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU)
                {
                    filtro = filtro + " OR CDSKU LIKE '" + MD_GlobalVars.TrataFilterLike(busca, "CDSKU") + "' ";
                }
                filtro = filtro + " OR DSITEM LIKE '%" + MD_GlobalVars.TrataFilterLike(busca, "DSITEM") + "%' ";
            }
            (param[0] as Ldx_DbDataTable).Filter(filtro);

            // The filter changes the table in place; the completion only needs to refresh the
            // adapter, so nothing is returned.
            return null;
        }

        private void AbreNegociacaoItem(String codProduto, String desProduto)
        {
            Intent intent = new Intent(this, typeof(AC_PesquisaPrecosItem));
            intent.PutExtra(AC_PesquisaPrecosItem.INTENT_E_COD_CLIENTE, _clienteControle.Codigo);
            intent.PutExtra(AC_PesquisaPrecosItem.INTENT_ES_COD_PRODUTO, codProduto);
            intent.PutExtra(AC_PesquisaPrecosItem.INTENT_E_DESC_PROD, desProduto);
            // The result comes back through ProcessaActivityResult, which updates the row for this
            // product code.
            StartActivityForResult(intent, 0);
        }
        #endregion

        #region EVENTOS LISTA
        /// <summary>
        /// Called by the adapter for each row. It moves the table cursor to the row, so
        /// AplicaVisual reads that same row. The first state in _listaItens.Estados that matches
        /// wins: ITEM_PESQUISADO needs VLITE above zero, and ITEM_CONCORRENCIA needs IDCONC equal
        /// to "?".
        /// </summary>
        public void Customize(View view, Ldx_DbDataTable dataTable, Int32 position)
        {
            decimal vlr;
            (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.Position = position;

            vlr = (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.FieldByName("VLITE").AsDecimal;

            Boolean validaIdfConc = ((ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.FieldByName("IDCONC").AsString == "?") ? true : false;

            Boolean estadoConfigurado = false;
            if (validaIdfConc || (vlr > 0))
            {
                foreach (MDN_AplicacaoEstado item in _listaItens.Estados)
                {
                    if ((item.Estado == EN_EstadoAplicacao.ITEM_PESQUISADO && vlr > 0)
                        || ((item.Estado == EN_EstadoAplicacao.ITEM_CONCORRENCIA) && validaIdfConc))
                    {
                        AplicaVisual(view, item, validaIdfConc);
                        estadoConfigurado = true;
                        break;
                    }
                }
            }
            // Rows matching no configured state get a NONE state built from the layout's fixed
            // colors.
            if (!estadoConfigurado)
                AplicaVisual(view, new MDN_AplicacaoEstado(_listaItens, EN_EstadoAplicacao.NONE, Resources.GetColor(Resource.Color.CorFonteDesFavorecida), Resources.GetColor(Resource.Color.CorFonteCabecalho)), false);
        }

        /// <summary>
        /// Colors the status strip and the code and description text. The price and brand are shown
        /// only when VLITE is positive and derivation is off, and the competitor icon follows the
        /// flag passed in.
        /// </summary>
        private void AplicaVisual(View view, MDN_AplicacaoEstado estado, Boolean concorrente)
        {
            TextView txv_desproduto = view.FindViewById<TextView>(Resource.Id.txv_despro);
            TextView txv_codproduto = view.FindViewById<TextView>(Resource.Id.txv_codpro);
            TextView txv_vlrvenda = view.FindViewById<TextView>(Resource.Id.txv_vlrvenda);
            TextView txv_descMarca = view.FindViewById<TextView>(Resource.Id.txv_descMarca);

            view.FindViewById<View>(Resource.Id.vwCorStatus).SetBackgroundColor(estado.BackCor);
            txv_desproduto.SetTextColor(estado.ForeCor);
            txv_codproduto.SetTextColor(estado.ForeCor);

            if ((ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.FieldByName("VLITE").AsDecimal <= 0
                || MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                txv_vlrvenda.Visibility = ViewStates.Gone;
                txv_descMarca.Visibility = ViewStates.Gone;
            }
            else
            {
                txv_vlrvenda.Visibility = ViewStates.Visible;
                // Hides the brand when its bound text is blank even though the price is visible.
                if (txv_descMarca.Text.Trim() == "")
                    txv_descMarca.Visibility = ViewStates.Gone;
                else
                    txv_descMarca.Visibility = ViewStates.Visible;

                // Rewrites the bound raw value as currency text in place.
                txv_vlrvenda.Text = new Ldx_Object(txv_vlrvenda.Text).DecimalFormatCurrency().AsString;
            }

            if (concorrente)
            {
                view.FindViewById<ImageView>(Resource.Id.imv_stats).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.imv_stats).Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Writes a price and brand returned by the item screen into the row whose CDITE matches,
        /// then refreshes the list.
        /// </summary>
        private void AtualizaValoresGrid(decimal vlr, String codProduto, String marca)
        {
            if ((ltv_produtos == null) || (ltv_produtos.Adapter as Ldx_ListAdapter == null) || 
                (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable == null)
                return;

            String filtro = (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.Filtro;

            // The filter is cleared first so Locate can find the product even when the current
            // filter hides that row.
            if (filtro != "")
                (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.Filter("");

            if ((ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.Locate(
                    "CDITE = '" + codProduto + "' "))
            {
                (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.Edit();
                (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.FieldByName("VLITE").AsDecimal = vlr;
                (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.FieldByName("DSMARC").AsString = marca;
                (ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.Post();
            }

            // The saved string is used only to decide whether to filter again;
            // IniciaFiltroProdutos rebuilds the filter from the spinners and search text.
            if (filtro != "")
                IniciaFiltroProdutos();
            else
                (ltv_produtos.Adapter as Ldx_ListAdapter).NotifyDataSetChanged();
        }
        #endregion

        #region MENU
        private void AbreLegendaCores()
        {
            Intent LegendaCores = new Intent(this, typeof(AC_LegendaCores));
            // Tells the legend screen which legend to show.
            LegendaCores.PutExtra(AC_LegendaCores.INTENT_E_IDF_LEGENDA, 5);
            StartActivity(LegendaCores);
        }

        private void ExcluirPesquisa()
        {
            if (_clienteControle.ExcluirPesquisaPreco())
            {

                // Reloads the product table so the cleared survey values leave the list.
                IniciaSelecaoProdutos();
                ShowToast("Pesquisa excluída com sucesso!", ToastLength.Short);
            }
            else
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PESQUISA_PRECOS,
                    ENN_AcaoDireito.EXCLUIR,
                    "ERRO ITEM [CLIENTE: " + _clienteControle.Codigo + "]");

                Ldx_AlertDialog.Alerta("Não foi possível excluir a pesquisa!", this);
            }
        }

        private void MenuCliqueItem(Int32 itemId)
        {
            switch (itemId)
            {
                case Resource.Id.txv_legenda:
                    AbreLegendaCores();
                    break;

                case Resource.Id.item_menu_excluirPesquisa:
                    // Deletion runs only from the confirm callback.
                    Ldx_AlertDialog.Confirmar("Deseja realmente excluir a pesquisa?", this,
                            new EventHandler((sender, e) =>
                            {
                                ExcluirPesquisa();
                            }),
                            null, true);
                    break;
            }
        }
        #endregion

        #region ASYNCTASK
        /// <summary>
        /// Declared with new, so it hides the base member of the same name; the tasks reach it
        /// through the delegate set in OnPosPostExecute.
        /// </summary>
        public new void OnPosPostExecuteAsyncTask(Int32 idAsyncTask, Object result)
        {
            switch (idAsyncTask)
            {
                case (Int32)EN_IdAsyncTask.BUSCA_PRODUTOS:
                    // The load completion builds the adapter, binds the table columns to the row
                    // views and attaches Customize for row colors.
                    ltv_produtos.Adapter
                        = new Ldx_ListAdapter(this, Resource.Layout.adapter_catalogo,
                                              (result as Ldx_DbDataTable));
                    (ltv_produtos.Adapter as Ldx_ListAdapter).Customize = Customize;
                    (ltv_produtos.Adapter as Ldx_ListAdapter).AddCampoLista("DSITEM", Resource.Id.txv_despro, false);
                    (ltv_produtos.Adapter as Ldx_ListAdapter).AddCampoLista("CDITE", Resource.Id.txv_codpro, false);
                    (ltv_produtos.Adapter as Ldx_ListAdapter).AddCampoLista("DSMARC", Resource.Id.txv_descMarca, false);
                    (ltv_produtos.Adapter as Ldx_ListAdapter).AddCampoLista("VLITE", Resource.Id.txv_vlrvenda, false);
                    // The SKU column is bound only when SKU search is on, matching the SKU term in
                    // FiltraProdutos.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfBuscaSKU)
                        (ltv_produtos.Adapter as Ldx_ListAdapter).AddCampoLista("CDSKU", Resource.Id.txv_codSKU, false);
                    // Returns after starting the first filter, so the empty-list check runs when
                    // that filter completes, not against the unfiltered table.
                    _lockChange = false;
                    IniciaFiltroProdutos();
                    return;
                case (Int32)EN_IdAsyncTask.FILTRO_PRODUTOS:
                    (ltv_produtos.Adapter as Ldx_ListAdapter).NotifyDataSetChanged();
                    break;
            }

            // Shows the empty-list message when the filtered table has no records, and the list
            // otherwise.
            if (((ltv_produtos.Adapter as Ldx_ListAdapter).DataTable.RecordCount > 0))
            {
                txv_listaVazia.Visibility = ViewStates.Gone;
                ltv_produtos.Visibility = ViewStates.Visible;
            }
            else
            {
                ltv_produtos.Visibility = ViewStates.Gone;
                txv_listaVazia.Visibility = ViewStates.Visible;
            }

            // Releases the lock after a filter completes, so new input can start the next task.
            _lockChange = false;
        }
        #endregion

        #region ACTIVITY
        private void ProcessaActivityResult(Int32 requestCode, Result resultCode, Intent data)
        {
            // -1 is Android's RESULT_OK; with derivation on, the row is updated whatever the
            // result code. The price extra is read as a float with a default of 0 and then cast to
            // decimal.
            if (((int)resultCode == -1) || MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                AtualizaValoresGrid(
                    (decimal)data.GetFloatExtra(AC_PesquisaPrecosItem.INTENT_S_VLR_VENDA, 0),
                            data.GetStringExtra(AC_PesquisaPrecosItem.INTENT_ES_COD_PRODUTO),
                            data.GetStringExtra(AC_PesquisaPrecosItem.INTENT_S_DESC_MARCA));
        }
        #endregion


    }
}
