/*
 * Shows a report of orders and their status, with a master list of orders and a detail list of one
 * order's items, switched by a view flipper. A search screen is opened for result, and its
 * criteria go into _buscaPedidos. A background task then loads the orders table, and
 * OnPosPostExecuteAsyncTask uses the task ID to hand the table to the orders or the items list
 * loader. Typing in the search box filters the loaded orders in memory and refreshes the count and
 * total summary. Long-pressing a row opens a details dialog. The row's image button loads that
 * order's items and flips to the detail view.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Landix;
using Modelo;
using System;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// The activity handles orientation and screen-size changes itself, so rotating does not
    /// recreate it and the loaded tables are kept. It is also locked to portrait.
    /// </summary>
    [Activity(Label = "Status dos Pedidos", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize ,ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AC_RelStatusPedidos : ACN_Base
    {
        #region Constantes
        /// <summary>
        /// A caller sets this extra to false to hide the return menu item. When the extra is
        /// absent, it is read as true, so the item stays visible.
        /// </summary>
        public const string INTENT_E_IDF_RETORNO = "com.landix.flex.AC_RelStatusPedidos.INTENT_E_IDF_RETORNO";
        /// <summary>
        /// These keys store the search criteria in OnSaveInstanceState. InicializaCamposBusca reads
        /// them back when the activity is recreated.
        /// </summary>
        private const string BUNDLE_BUSCA = "com.landix.flex.AC_RelStatusPedidos.BUNDLE_BUSCA";
        private const string BUNDLE_DATA_INICIAL = "com.landix.flex.AC_RelStatusPedidos.BUNDLE_DATA_INICIAL";
        private const string BUNDLE_DATA_FINAL = "com.landix.flex.AC_RelStatusPedidos.BUNDLE_DATA_FINAL";
        private const string BUNDLE_IDF_DATA = "com.landix.flex.AC_RelStatusPedidos.BUNDLE_IDF_DATA";
        private const string BUNDLE_TIPO_BUSCA = "com.landix.flex.AC_RelStatusPedidos.BUNDLE_TIPO_BUSCA";
        #endregion
        #region Variáveis
        /// <summary>
        /// ltv_pedidos is the orders list shown in flipper child 0. ltv_itens is the items list of
        /// the selected order shown in child 1.
        /// </summary>
        private ListView ltv_pedidos;
        private ListView ltv_itens;
        private EditText edt_busca;
        private ViewFlipper vfl_principal;

        /// <summary>
        /// _DTPED is the orders table loaded by AST_SelecionaPedidos, and _DTITEM is the items
        /// table loaded by AST_SelecionaItens. Each stays null until its first load, which is why
        /// FiltraPedidos, AtualizaResumo and DestroiObjetos check for null.
        /// </summary>
        private Ldx_DbDataTable _DTPED;
        private Ldx_DbDataTable _DTITEM;

        /// <summary>
        /// _buscaPedidos holds the current search criteria. It is filled from defaults, the saved
        /// bundle or the search screen's result, and it is passed whole to the orders task.
        /// </summary>
        private STN_BuscaStatusPedidos _buscaPedidos;
        /// <summary>
        /// _listaStatusPed holds the colour states for the order status list. Customize scans them
        /// to decide whether a bonus row gets highlighted.
        /// </summary>
        private MDN_Aplicacao _listaStatusPed;
        #endregion       

        #region Métodos Esqueleto
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            IniciaActivity(bundle);
        }

        protected override void OnDestroy()
        {
            DestroiObjetos();

            base.OnDestroy();
        }

        /// <summary>
        /// The menu is inflated only when it has no visible items. TratativasMenu calls this method
        /// on a popup menu it has already inflated, so this check stops the items being added
        /// twice.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (!menu.HasVisibleItems)
            {
                MenuInflater inflater = new MenuInflater(this);
                inflater.Inflate(Resource.Menu.menu_rel_status_pedidos, menu);
            }

            // GetBooleanExtra defaults to true here, so the return item is removed only when a
            // caller explicitly passed false.
            if (!Intent.GetBooleanExtra(INTENT_E_IDF_RETORNO, true))
            {
                menu.RemoveItem(Resource.Id.menu_rel_status_ped_retorno);
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            MenuCliqueItem(item.ItemId);

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Returning false suppresses the platform search. The search key opens this screen's own
        /// search activity instead.
        /// </summary>
        public override bool OnSearchRequested()
        {
            AbreBuscaPedidos();

            return false;
        }
        #endregion

        #region Eventos
        private void edt_busca_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            FiltraPedidos();
        }

        private void ibt_busca_Click(object sender, EventArgs e)
        {
            AbreBuscaPedidos();
        }

        /// <summary>
        /// Customize stores the row position in the view's Tag, so parsing the tag gives the record
        /// index to move to.
        /// </summary>
        private void ltv_pedidos_Click(object sender, EventArgs e)
        {
            int posicao = Int32.Parse((sender as View).Tag.ToString());

            AbreInfosPedido(posicao);
        }

        private void ltv_itens_Click(object sender, EventArgs e)
        {
            int posicao = Int32.Parse((sender as View).Tag.ToString());

            AbreInfosItem(posicao);
        }

        /// <summary>
        /// This fires from the image button on an order row, not the row itself. Its Tag also holds
        /// the row position.
        /// </summary>
        private void ltv_pedidosMostraItens_Click(object sender, EventArgs e)
        {
            int posicao = Int32.Parse((sender as View).Tag.ToString());

            AbreItensPedido(posicao);
        }
        #endregion
        #region Métodos

        /// <summary>
        /// Dates are stored as "dd/MM/yyyy" strings. InicializaCamposBusca slices them back by
        /// fixed character positions, so both places must keep this format.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutString(BUNDLE_BUSCA, _buscaPedidos.Busca);
            outState.PutString(BUNDLE_DATA_INICIAL, _buscaPedidos.DataInicial.Date.ToString("dd/MM/yyyy"));
            outState.PutString(BUNDLE_DATA_FINAL, _buscaPedidos.DataFinal.Date.ToString("dd/MM/yyyy"));
            outState.PutBoolean(BUNDLE_IDF_DATA, _buscaPedidos.IdfBuscaData);
            outState.PutInt(BUNDLE_TIPO_BUSCA, (int)(_buscaPedidos.TipoBusca));
        }

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.RELATORIO_STATUS_PEDIDOS);
        }

        /// <summary>
        /// Building the layout must come before InicializaCamposBusca and the first load, because
        /// those steps use views and fields set by CarregaComponentesVisuais.
        /// </summary>
        private void IniciaActivity(Bundle bundle)
        {
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.tvw_cabecalho).Text = "Status dos Pedidos";
            GetImageButton(Resource.Id.ibt_cabecalho_pesquisar).Visibility = ViewStates.Visible;

            InicializaCamposBusca(bundle);

            _listaStatusPed = new MDN_Aplicacao(EN_TipoAplicacaoCores.LISTA_STATUS_PEDIDOS);

            // On a fresh start the user picks criteria on the search screen before any query runs.
            // On recreation the saved criteria are queried again at once.
            if( bundle == null )
            {
                AbreBuscaPedidos();
            }
            else
            {
                // Setting LimpaCampoBusca to false makes CarregaListViewPedidos reapply the
                // current text in edt_busca as a filter instead of clearing it. This path shows no
                // progress dialog, although OnPosPostExecuteAsyncTask still calls
                // ProgressDialogHide.
                _buscaPedidos.LimpaCampoBusca = false;

                // ID 0 tells OnPosPostExecuteAsyncTask that the result is the orders table.
                AST_SelecionaPedidos ast = new Visao.AC_RelStatusPedidos.AST_SelecionaPedidos();
                ast.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                ast.ID = 0;
                ast.Execute(_buscaPedidos);
            }

            // When the action bar mode is on, the header's menu button opens the same menu through
            // TratativasMenu.
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetImageButton(Resource.Id.ibt_cabecalho_menu).Visibility = ViewStates.Visible;

                GetImageButton(Resource.Id.ibt_cabecalho_menu).Click -= (b, c) =>
                {
                    TratativasMenu();
                };
                GetImageButton(Resource.Id.ibt_cabecalho_menu).Click += (b, c) =>
                {
                    TratativasMenu();
                };
            }

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.RELATORIO_STATUS_PEDIDOS, "", this);
        }

        private void TratativasMenu()
        {
            // API 11 and above gets a popup menu anchored to the header button. Older versions
            // open the window's options panel, which goes through OnCreateOptionsMenu.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
            {
                PopupMenu menu = new PopupMenu(this, GetImageButton(Resource.Id.ibt_cabecalho_menu));
                menu.MenuInflater.Inflate(Resource.Menu.menu_rel_status_pedidos, menu.Menu);

                // This call sees the popup's items as visible, so it skips inflating and only
                // removes the return item when the intent asked for that.
                OnCreateOptionsMenu(menu.Menu);

                menu.MenuItemClick -= (s1, arg1) =>
                {
                    MenuCliqueItem(arg1.Item.ItemId);
                };
                menu.MenuItemClick += (s1, arg1) =>
                {
                    MenuCliqueItem(arg1.Item.ItemId);
                };

                menu.Show();
            }
            else
            {
                this.Window.OpenPanel(0, null);
            }
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.FW_Cabecalho_Pesquisar_Lista_DoisVWL);

            // The message header button opens the messages module for this report's module.
            GetFrameLayout(Resource.Id.fl_cabecalho_mensagem).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.ibt_cabecalho_mensagem).Click -= (b, c) =>
            {
                AbreModuloMensagens(EN_Modulos.RELATORIO_STATUS_PEDIDOS);
            };
            GetImageButton(Resource.Id.ibt_cabecalho_mensagem).Click += (b, c) =>
            {
                AbreModuloMensagens(EN_Modulos.RELATORIO_STATUS_PEDIDOS);
            };

            ltv_pedidos = GetListView(Resource.Id.ltv_cabecalho_pesquisar_lista_doisvwl_masterDetail1);
            ltv_itens = GetListView(Resource.Id.ltv_cabecalho_pesquisar_lista_doisvwl_masterDetail2);
            edt_busca = GetEditText(Resource.Id.edt_cabecalho_pesquisar_lista_doisvwl_busca);
            vfl_principal = FindViewById<ViewFlipper>(Resource.Id.vfl_cabecalho_pesquisar_lista_doisvwl_detail1);

            // Handlers are removed before being added so that calling this method again does not
            // attach a second copy of the handler.
            edt_busca.TextChanged -= new EventHandler<Android.Text.TextChangedEventArgs>(edt_busca_TextChanged);
            edt_busca.TextChanged += new EventHandler<Android.Text.TextChangedEventArgs>(edt_busca_TextChanged);

            GetImageButton(Resource.Id.ibt_cabecalho_pesquisar).Click -= ibt_busca_Click;
            GetImageButton(Resource.Id.ibt_cabecalho_pesquisar).Click += ibt_busca_Click;

            // The back button in the detail header toggles the flipper. When the items are
            // showing, it returns to the orders.
            GetImageButton(Resource.Id.ibt_cabecalho_lista_doisvwl_detail2_voltar).Click -= (b, c) =>
            {
                AlteraExibicaoFlipperPedidosItens();
            };
            GetImageButton(Resource.Id.ibt_cabecalho_lista_doisvwl_detail2_voltar).Click += (b, c) =>
            {
                AlteraExibicaoFlipperPedidosItens();
            };

            // The same global flag decides whether CarregaListViewItens writes the bonus-item
            // count and whether Customize highlights bonus rows.
            if( MDN_GlobalVars.ParametrosGlobais.IdfEnviaTabelaItensBonificados )
            {
                FindViewById(Resource.Id.Relativelayout1).Visibility = ViewStates.Visible;
            }
            else
            {
                FindViewById(Resource.Id.Relativelayout1).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// With no bundle, the search starts as today to today, with the date filter on and an
        /// empty text. Otherwise each field is rebuilt from the saved values.
        /// </summary>
        private void InicializaCamposBusca(Bundle bundle)
        {
            if ( bundle == null)
            {
                _buscaPedidos.Busca = "";
                _buscaPedidos.DataInicial = DateTime.Now.Date;
                _buscaPedidos.DataFinal = DateTime.Now.Date;
                _buscaPedidos.IdfBuscaData = true;
            }
            else
            {
                String dataInicial = bundle.GetString(BUNDLE_DATA_INICIAL);
                String dataFinal = bundle.GetString(BUNDLE_DATA_FINAL);

                _buscaPedidos.Busca = bundle.GetString(BUNDLE_BUSCA);
                // The saved string is "dd/MM/yyyy". Characters 6 to 9 give the year, 3 to 4 the
                // month and 0 to 1 the day for the DateTime constructor.
                _buscaPedidos.DataInicial = new DateTime(Int32.Parse(dataInicial.Substring(6, 4)), Int32.Parse(dataInicial.Substring(3, 2)), Int32.Parse(dataInicial.Substring(0, 2)));
                _buscaPedidos.DataFinal = new DateTime(Int32.Parse(dataFinal.Substring(6, 4)), Int32.Parse(dataFinal.Substring(3, 2)), Int32.Parse(dataFinal.Substring(0, 2)));
                _buscaPedidos.IdfBuscaData = bundle.GetBoolean(BUNDLE_IDF_DATA, true);
                // A missing search type reads as 0 and is cast to ENN_TipoFiltroRetorno.
                _buscaPedidos.TipoBusca = (ENN_TipoFiltroRetorno)(bundle.GetInt(BUNDLE_TIPO_BUSCA, 0));
            }
        }

        /// <summary>
        /// Filtering works on the already-loaded table and runs no new query. The summary is
        /// refreshed even when no table is loaded yet, in which case it shows zero.
        /// </summary>
        private void FiltraPedidos()
        {
            if ( _DTPED != null )
            {
                // Trimmed text is matched as a substring against the company name (DSRAZ), trade
                // name (DSFAN) and order code (CDPED). Each value passes through TrataFilterLike
                // before being placed between the % wildcards. Blank or whitespace-only text
                // clears the filter. The list adapter is then told its data changed.
                if ( edt_busca.Text.Trim() != "" )
                {
                    _DTPED.Filter("DSRAZ LIKE '%" + MD_GlobalVars.TrataFilterLike(edt_busca.Text.Trim(), "DSRAZ") + "%' OR DSFAN LIKE '%" + MD_GlobalVars.TrataFilterLike(edt_busca.Text.Trim(), "DSFAN") + "%' OR "
                                         + "CDPED LIKE '%" + MD_GlobalVars.TrataFilterLike(edt_busca.Text.Trim(), "CDPED") + "%' "
                                 );
                }
                else
                {
                    _DTPED.Filter("");
                }

                (ltv_pedidos.Adapter as Ldx_ListAdapter).NotifyDataSetChanged();
            }

            AtualizaResumo();
        }

        private void AbreBuscaPedidos()
        {
            // When the items are showing, the view is flipped back to the orders first, so the new
            // search result appears on the orders side.
            if ( vfl_principal.DisplayedChild == 1 )
            {
                AlteraExibicaoFlipperPedidosItens();
            }

            // The current criteria are sent to the search screen as its starting values. Request
            // code 0 returns through OnActivityResult to ProcessaActivityResult.
            Intent intent = new Intent(this, typeof(AC_BuscaRelStatusPedidos));
            intent.PutExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_BUSCA", _buscaPedidos.Busca);
            intent.PutExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_DATA_INICIAL", _buscaPedidos.DataInicial.Date.ToString("dd/MM/yyyy"));
            intent.PutExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_DATA_FINAL", _buscaPedidos.DataFinal.Date.ToString("dd/MM/yyyy"));
            intent.PutExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_IDF_BUSCA_DATA", _buscaPedidos.IdfBuscaData);

            base.StartActivityForResult(intent, 0);
        }

        private void CarregaListViewPedidos()
        {
            // Each order row binds DSRAZ and STATUS to two text fields and VLPED to a currency
            // field. That field uses "0" as its default and the global number of decimal places.
            ltv_pedidos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.entrada_dois_coluna, _DTPED);

            (ltv_pedidos.Adapter as Ldx_ListAdapter).Customize = Customize;

            (ltv_pedidos.Adapter as Ldx_ListAdapter).AddCampoLista("DSRAZ", Resource.Id.etv_entrada_duas_colunas_esquerda);
            (ltv_pedidos.Adapter as Ldx_ListAdapter).AddCampoLista("STATUS", Resource.Id.etv_entrada_duas_colunas_direita);
            (ltv_pedidos.Adapter as Ldx_ListAdapter).AddCampoLista("VLPED", Resource.Id.etv_entrada_duas_colunas_direita_linha1, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);

            // An empty result still replaces the adapter, so the list is cleared and the toast
            // explains why.
            if ( _DTPED.RecordCount == 0 )
            {
                ShowToast("Nenhum pedido foi encontrado!");
            }

            // After a new search, clearing the box fires edt_busca_TextChanged, which applies an
            // empty filter. After recreation, the existing text is applied as the filter instead.
            if (_buscaPedidos.LimpaCampoBusca)
            {
                edt_busca.Text = "";
            }
            else
            {
                FiltraPedidos();
            }
            
            AtualizaResumo();
        }

        /// <summary>
        /// The summary shows the number of records visible through the current filter next to the
        /// sum of their VLPED, formatted as currency.
        /// </summary>
        private void AtualizaResumo()
        {
            if ( _DTPED != null )
            {
                object objSomaTotalPedido = _DTPED.Compute("SUM(VLPED)", "");

                // When the sum comes back as an empty value, for example when no record passes the
                // filter, 0 is used, so the currency formatting always gets a number.
                objSomaTotalPedido = ( objSomaTotalPedido.ToString() == "" ) ? 0d : objSomaTotalPedido;

                FindViewById<TextView>(Resource.Id.tvw_cabecalho_pesquisar_lista_doisvwl_resumo2).Text = new Ldx_Object(objSomaTotalPedido).DecimalFormatCurrency( MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                FindViewById<TextView>(Resource.Id.tvw_cabecalho_pesquisar_lista_doisvwl_resumo1).Text = _DTPED.RecordCount.ToString();
            }
            else
            {
                FindViewById<TextView>(Resource.Id.tvw_cabecalho_pesquisar_lista_doisvwl_resumo2).Text = new Ldx_Object(0).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
                FindViewById<TextView>(Resource.Id.tvw_cabecalho_pesquisar_lista_doisvwl_resumo1).Text = "0";
            }
        }

        /// <summary>
        /// Moving the table position first makes every FieldByName call read the long-pressed
        /// order.
        /// </summary>
        private void AbreInfosPedido(int posicao)
        {
            _DTPED.Position = posicao;

            Ldx_AlertDialog dialog = new Ldx_AlertDialog(this);
            dialog.PreparaLayoutPropriedadeValor("Número do Pedido: " + _DTPED.FieldByName("CDPED").AsString, 0, null);

            dialog.AddPropriedadeValor("Data", _DTPED.FieldByName("DTPED").DateTimeToDataHoraPadrao().AsString);

            // The payment condition is shown here only when the profile selects it per order
            // ("0"). AbreInfosItem shows it per item when the value is "1".
            if(MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0")
            {
                dialog.AddPropriedadeValor("Condição de Pagamento", _DTPED.FieldByName("DSCNPG").AsString);
            }

            if(MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
            {
                dialog.AddPropriedadeValor("Forma de Pagamento", _DTPED.FieldByName("DSFRM").AsString);
            }

            dialog.AddPropriedadeValor("Valor Total", _DTPED.FieldByName("VLPED").DecimalFormatCurrency().AsString);
            dialog.AddPropriedadeValor("Valor Final", _DTPED.FieldByName("VLFINA").DecimalFormatCurrency().AsString);

            dialog.Show();
        }

        /// <summary>
        /// Item details follow the same pattern on _DTITEM. Optional lines depend on global and
        /// profile parameters.
        /// </summary>
        private void AbreInfosItem(int posicao)
        {
            _DTITEM.Position = posicao;

            Ldx_AlertDialog dialog = new Ldx_AlertDialog(this);
            dialog.PreparaLayoutPropriedadeValor("Produto: " + _DTITEM.FieldByName("CDPROD").AsString, 0, null);

            if ( MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao )
            {
                dialog.AddPropriedadeValor("Código da Derivação", _DTITEM.FieldByName("CDDRV").AsString);
            }

            dialog.AddPropriedadeValor("Unidade", _DTITEM.FieldByName("DSUNID").AsString);
            dialog.AddPropriedadeValor("Quantidade", _DTITEM.FieldByName("QTDVND").AsString);
            dialog.AddPropriedadeValor("%Desconto", _DTITEM.FieldByName("PCDSAC").AsString);

            if(MDN_GlobalVars.ParametrosGlobais.IdfRatearDescPePedido)
            {
                dialog.AddPropriedadeValor("Desc. Pé Pedido", _DTITEM.FieldByName("DESCPE").DecimalFormatCurrency().AsString);
            }

            dialog.AddPropriedadeValor("Valor de Tabela", _DTITEM.FieldByName("VLTAB").DecimalFormatCurrency().AsString);
            dialog.AddPropriedadeValor("Valor de Venda", _DTITEM.FieldByName("VLVEND").DecimalFormatCurrency().AsString);
            dialog.AddPropriedadeValor("Valor Total", _DTITEM.FieldByName("VLTOT").DecimalFormatCurrency().AsString);

            if(MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
            {
                dialog.AddPropriedadeValor("Política Comercial", _DTITEM.FieldByName("CDPOCO").AsString);
            }
            if(MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
            {
                dialog.AddPropriedadeValor("Condição de Pagamento", _DTITEM.FieldByName("DSCNPG").AsString);
            }

            // The order is loaded from TMVSCAB using the item's CDPED. Its client's flag decides
            // whether the accessory expense line appears.
            MD_Pedido pedido = new MD_Pedido(_DTITEM.FieldByName("CDPED").AsString, "TMVSCAB");

            if (pedido.Cliente.IdfAplicDespAcessoria)
            {
                dialog.AddPropriedadeValor("Despesa Acessória", _DTITEM.FieldByName("VLDPAC").DecimalFormatCurrency().AsString);
            }

            dialog.Show();
        }

        /// <summary>
        /// The progress dialog stays up until OnPosPostExecuteAsyncTask hides it after the items
        /// arrive.
        /// </summary>
        private void AbreItensPedido(int posicao)
        {
            ProgressDialogShow("Aguarde...").Show();

            // The position is set before reading CDPED, so the task receives the code of the order
            // whose button was tapped.
            _DTPED.Position = posicao;

            AST_SelecionaItens ast = new Visao.AC_RelStatusPedidos.AST_SelecionaItens();
            ast.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            // ID 1 routes the result to the items branch of OnPosPostExecuteAsyncTask.
            ast.ID = 1;
            ast.Execute(_DTPED.FieldByName("CDPED").AsString);
        }

        private void CarregaListViewItens()
        {
            // Item rows show product code, unit, description, variant description and total.
            // Customize hides the variant field when variants are not used.
            ltv_itens.Adapter = new Ldx_ListAdapter(this, Resource.Layout.entrada_quatro_coluna, _DTITEM);

            (ltv_itens.Adapter as Ldx_ListAdapter).Customize = Customize;

            (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("CDPROD", Resource.Id.etv_entrada_quatro_colnuas_centro_cima);
            (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("DSUNID", Resource.Id.etv_entrada_quatro_colnuas_centro_meio);
            (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("DSITEM", Resource.Id.etv_entrada_quatro_colnuas_centro_baixo);
            (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("DSDRV", Resource.Id.etv_entrada_quatro_colnuas_centro_derivacao);
            (ltv_itens.Adapter as Ldx_ListAdapter).AddCampoLista("VLTOT", Resource.Id.etv_entrada_quatro_colnuas_direita, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);

            if ( MDN_GlobalVars.ParametrosGlobais.IdfEnviaTabelaItensBonificados )
            {
                // Only items whose IT_BONIFICADO equals '1' are counted as bonus items.
                GetTextView(Resource.Id.TextView1).Text = _DTITEM.Compute("COUNT(CDPROD)", "IT_BONIFICADO = '1'").ToString();
            }       

            GetTextView(Resource.Id.TextView2).Text = new Ldx_Object(_DTITEM.Compute("SUM(VLTOT)", "")).DecimalFormatCurrency().AsString;

            // This toggles the flipper. The call comes from the orders list, where child 0 is
            // showing, so it moves forward to the items.
            AlteraExibicaoFlipperPedidosItens();
        }

        /// <summary>
        /// Child 0 is the orders list and child 1 the items list. Forward and backward use mirrored
        /// animations, so the slide direction matches the navigation.
        /// </summary>
        private void AlteraExibicaoFlipperPedidosItens()
        {
            if ( vfl_principal.DisplayedChild == 0 )
            {
                vfl_principal.SetOutAnimation(this, Resource.Animation.trafficlight_animation_ltr_out);
                vfl_principal.SetInAnimation(this, Resource.Animation.trafficlight_animation_ltr_in);
                vfl_principal.ShowNext();
            }
            else
            {
                vfl_principal.SetOutAnimation(this, Resource.Animation.trafficlight_animation_rtl_out);
                vfl_principal.SetInAnimation(this, Resource.Animation.trafficlight_animation_rtl_in);
                vfl_principal.ShowPrevious();
            }
        }

        /// <summary>
        /// The adapter calls this for each row. The table name separates order rows (TMVSCAB) from
        /// item rows, and any other table is handled as items. The position goes into Tag for the
        /// click handlers, and -= before += keeps one handler per view, even when the same view
        /// passes through here again.
        /// </summary>
        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            if ( dataTable.TableName == "TMVSCAB" )
            {
                view.Tag = position;
                view.LongClick -= ltv_pedidos_Click;
                view.LongClick += ltv_pedidos_Click;

                ImageButton imgMenu = view.FindViewById<ImageButton>(Resource.Id.ibt_linha_um_direita);
                imgMenu.Tag = position;
                imgMenu.Click -= ltv_pedidosMostraItens_Click;
                imgMenu.Click += ltv_pedidosMostraItens_Click;

                bool idfItemBonificado = false;

                if(MDN_GlobalVars.ParametrosGlobais.IdfEnviaTabelaItensBonificados)
                {
                    // An order counts as having bonus items when its IT_BONIFICADOS count is above
                    // zero. When the global flag is off, this is always false.
                    idfItemBonificado = (dataTable.FieldByName("IT_BONIFICADOS").AsInteger > 0);
                }
                else
                {
                    idfItemBonificado = false;
                }                

                // The background is reset to transparent before the check, so a row never keeps a
                // highlight set on an earlier pass.
                view.FindViewById<RelativeLayout>(Resource.Id.Relativelayout1).SetBackgroundColor(Android.Graphics.Color.Transparent);

                if ( idfItemBonificado )
                {
                    // The highlight is applied only if the status colour list contains the
                    // PEDIDO_BONIFICADO state. Without it, bonus orders stay transparent.
                    foreach( MDN_AplicacaoEstado estado in _listaStatusPed.Estados)
                    {
                        if (idfItemBonificado && estado.Estado == EN_EstadoAplicacao.PEDIDO_BONIFICADO)
                        {
                            view.FindViewById<RelativeLayout>(Resource.Id.Relativelayout1).SetBackgroundColor(Resources.GetColor(Resource.Color.color_item_bonificado));
                        }
                    }
                }
            }
            else
            {
                view.Tag = position;
                view.LongClick -= ltv_itens_Click;
                view.LongClick += ltv_itens_Click;

                if ( !(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao) )
                {
                    view.FindViewById(Resource.Id.etv_entrada_quatro_colnuas_centro_derivacao).Visibility = ViewStates.Gone;
                }

                ImageView imgMasterDetail = view.FindViewById<ImageView>(Resource.Id.igv_entrada_quatro_colnuas_centro_2);
                String cdProduto    = dataTable.FieldByName("CDPROD").AsString;
                String cdDerivacao  = dataTable.FieldByName("CDDRV").AsString;
                String dsItem       = dataTable.FieldByName("DSITEM").AsString;
                String cdSKU        = dataTable.FieldByName("CDSKU").AsString;

                // The image paths for the list and for the image panel are built from product, SKU
                // and, when variants are used, variant code. When the profile turns images off,
                // the image view is hidden instead.
                if( MDN_GlobalVars.ParametrosPerfil.idfExibeImagensStatusPedido )
                {
                    if( MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao )
                    {
                        ControlaExibicaoImagemProduto(imgMasterDetail,
                                                      MD_GlobalVars.ObtemMascaraImagem(cdProduto, cdDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdSKU),
                                                      MD_GlobalVars.ObtemMascaraImagem(cdProduto, cdDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdSKU),
                                                      dsItem,
                                                      true);
                    }
                    else
                    {
                        ControlaExibicaoImagemProduto(imgMasterDetail,
                                                      MD_GlobalVars.ObtemMascaraImagem(cdProduto, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdSKU),
                                                      MD_GlobalVars.ObtemMascaraImagem(cdProduto, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdSKU),
                                                      dsItem,
                                                      true);
                    }
                }
                else
                {
                    imgMasterDetail.Visibility = ViewStates.Gone;
                }

                bool idfItemBonificado = false;

                if (MDN_GlobalVars.ParametrosGlobais.IdfEnviaTabelaItensBonificados)
                {
                    // An item counts as a bonus item when IT_BONIFICADO is 1 or more. This matches
                    // the '1' filter used for the count in CarregaListViewItens.
                    idfItemBonificado = (dataTable.FieldByName("IT_BONIFICADO").AsInteger >= 1);
                }
                else
                {
                    idfItemBonificado = false;
                }

                view.FindViewById<RelativeLayout>(Resource.Id.Relativelayout2).SetBackgroundColor(Android.Graphics.Color.Transparent);

                if (idfItemBonificado)
                {
                    foreach( MDN_AplicacaoEstado estado in _listaStatusPed.Estados )
                    {
                        // Item rows use the BONIFICACAO_GERADA state, where order rows use
                        // PEDIDO_BONIFICADO. Each state must be present in _listaStatusPed for its
                        // highlight to show.
                        if (idfItemBonificado && estado.Estado == EN_EstadoAplicacao.BONIFICACAO_GERADA)
                        {
                            view.FindViewById<RelativeLayout>(Resource.Id.Relativelayout2).SetBackgroundColor(Resources.GetColor(Resource.Color.color_item_bonificado));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only an OK result starts a new query. A cancelled search leaves the current lists as
        /// they are. The progress dialog shown here is hidden when the orders task finishes.
        /// </summary>
        private void ProcessaActivityResult( int requestCode, Result resultCode, Intent data)
        {
            if ( resultCode == Result.Ok)
            {
                ProgressDialogShow("Aguarde...").Show();

                String dataInicial = data.GetStringExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_DATA_INICIAL");
                String dataFinal = data.GetStringExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_DATA_FINAL");
                
                _buscaPedidos.Busca = data.GetStringExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_BUSCA");
                // The returned dates use the same "dd/MM/yyyy" slicing as InicializaCamposBusca.
                _buscaPedidos.DataInicial = new DateTime(Int32.Parse(dataInicial.Substring(6, 4)), Int32.Parse(dataInicial.Substring(3, 2)), Int32.Parse(dataInicial.Substring(0, 2)));
                _buscaPedidos.DataFinal = new DateTime(Int32.Parse(dataFinal.Substring(6, 4)), Int32.Parse(dataFinal.Substring(3, 2)), Int32.Parse(dataFinal.Substring(0, 2)));
                // When absent, this flag defaults to false here, while the saved-state path
                // defaults to true. The search type is read from its own result key, with 0 as the
                // default.
                _buscaPedidos.IdfBuscaData = data.GetBooleanExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_ES_IDF_BUSCA_DATA", false);
                _buscaPedidos.TipoBusca = (ENN_TipoFiltroRetorno)(data.GetIntExtra("com.landix.flex.AC_BuscaRelStatusPedidos.INTENT_S_TIPO_BUSCA", 0) );
                // A new search clears the text filter once the orders are loaded.
                _buscaPedidos.LimpaCampoBusca = true;

                AST_SelecionaPedidos ast = new Visao.AC_RelStatusPedidos.AST_SelecionaPedidos();
                ast.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                ast.ID = 0;
                ast.Execute(_buscaPedidos);
            }
        }

        /// <summary>
        /// This is the shared completion callback for both tasks. ID 0 stores and shows the orders.
        /// Any other ID is taken as the items of the selected order. The progress dialog is hidden
        /// in both cases.
        /// </summary>
        public void OnPosPostExecuteAsyncTask( int idAsyncTask, object result)
        {
            if ( idAsyncTask == 0 )
            {
                _DTPED = (Ldx_DbDataTable)result;
                CarregaListViewPedidos();
            }
            else
            {
                _DTITEM = (Ldx_DbDataTable)result;
                CarregaListViewItens();
            }

            ProgressDialogHide();
        }

        private void MenuCliqueItem(int itemId)
        {
            switch (itemId)
            {
                case Resource.Id.menu_rel_status_ped_retorno:
                    // The return screen opens only when there is something to show. There must be
                    // a return status or fixed item or header data. When the status is a success,
                    // fixed item or header data is still required.
                    if (!MDN_Retorno.ExisteStatusRetorno() && !MDN_Retorno.ExisteItensRetornoFix() && !MDN_Retorno.ExisteCabRetornoFix())
                    {
                        Ldx_AlertDialog.Alerta("Não existem dados para visualizar o retorno!", this);
                        return;
                    }

                    if (MDN_Retorno.ExisteStatusRetornoSucesso() && !MDN_Retorno.ExisteItensRetornoFix() && !MDN_Retorno.ExisteCabRetornoFix())
                    {
                        Ldx_AlertDialog.Alerta("Não existem dados para visualizar o retorno!", this);
                        return;
                    }

                    Intent intent = new Intent(this, typeof(ACN_Retorno));
                    // The return screen is opened with its status extra set to false.
                    intent.PutExtra("com.landix.flex.ACN_Retorno.INTENT_E_IDF_STATUS", false);

                    StartActivity(intent);
                    break;

                case Resource.Id.menu_rel_status_ped_legenda:
                    Intent legenda = new Intent(this, typeof(AC_LegendaCoresStatusPedido));

                    StartActivity(legenda);
                    break;
            }
        }

        /// <summary>
        /// The loaded tables are disposed first, then the views held in fields. A table that was
        /// never loaded is skipped.
        /// </summary>
        private void DestroiObjetos()
        {
            if ( _DTITEM != null )
            {
                _DTITEM.Dispose();
            }
            
            if ( _DTPED != null )
            {
                _DTPED.Dispose();
            }

            DisposeObject(ltv_pedidos);
            DisposeObject(ltv_itens);
            DisposeObject(edt_busca);
            DisposeObject(vfl_principal);
        }

        #endregion

        #region Classes Internas
        /// <summary>
        /// The background query uses the criteria struct passed as the first parameter. The
        /// resulting table reaches the activity through OnPosPostExecute.
        /// </summary>
        private class AST_SelecionaPedidos : Ldx_AsyncTask<Object, String, Ldx_DbDataTable>
        {
            protected override Ldx_DbDataTable RunInBackground(object[] parametros)
            {
                STN_BuscaStatusPedidos buscaPedidos = (STN_BuscaStatusPedidos)parametros[0];
                Ldx_DbDataTable dtRetorno;

                dtRetorno = MDN_GlobalVars.Usuario.Equipe.ListaCabPedStatus(buscaPedidos.TipoBusca, buscaPedidos.Busca, buscaPedidos.IdfBuscaData, buscaPedidos.DataInicial, buscaPedidos.DataFinal);
                

                return dtRetorno;

            }
        }

        /// <summary>
        /// The first parameter is converted to the order code string, and that order's items are
        /// loaded off the UI thread.
        /// </summary>
        private class AST_SelecionaItens : Ldx_AsyncTask<Object, String, Ldx_DbDataTable>
        {
            protected override Ldx_DbDataTable RunInBackground(object[] parametros)
            {
                Ldx_DbDataTable dtRetorno;

                dtRetorno = MDN_GlobalVars.Usuario.Equipe.ListaItensPedStatus(parametros[0].ToString());

                return dtRetorno;
            }

        }
        #endregion
    }
}
