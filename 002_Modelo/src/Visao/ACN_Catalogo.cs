/*
 * Shows a product catalog grid for one order, with a second list of the products marked as
 * desired, and lets the user mark, unmark, filter, group-search and view images or technical
 * descriptions of products. On open it checks that the order exists, fills the group spinner and
 * starts a background task that can refresh negotiated products and loads the desired list. That
 * task's callback then starts the catalog search, so the two tables always load in that order. All
 * background work runs through AST_Generica tasks whose numeric ID picks the branch of
 * OnPosPostExecuteAsyncTask that handles the result on return. The tables _DTPRODUTOS and
 * _DTDESEJADOS are shared by adapters and handlers, which move their current row before reading
 * fields, and three flags serialize filtering and add/remove actions. Marking a product can detour
 * through the unit/quantity screen, and leaving the screen requires the user's password.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using Android.Content.PM;
using System.Text;
using lmmcwrp;
using Android.Graphics;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Because orientation and screen-size changes are listed as handled, Android does not recreate
    /// the activity on those changes, so the loaded tables and flags survive them.
    /// </summary>
    [Activity(Theme = "@style/TemaPadrao.SemTitulo", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ACN_Catalogo : ACN_Base
    {
        /// <summary>
        /// Intent extra key for the order code; IniciaActivity reads it and builds the catalog
        /// controller from it.
        /// </summary>
        public const string INTENT_E_COD_PEDIDO = "com.landix.flex.ACN_Catalogo.INTENT_E_COD_PEDIDO";

        private GridView gdv_catalogo;
        private ListView ltv_desejados;
        private ViewFlipper vfl_buscaDesejados;
        private Button btn_desejados;
        private Button btn_busca;
        private COB_Spinner spn_gruposProdutos;
        private TextView txv_listaVaziaCatalogo;
        private TextView txv_listaVaziaDesejados;
        private TextView txv_qtdeDesejados;
        private LinearLayout lnl_busca;
        private LinearLayout lnl_catalogo;
        private EditText edt_busca;
        private ImageButton ibt_ocultaBusca;

        /// <summary>
        /// _catalogoControle does all database work for the order; _itemCatalogo holds the product
        /// being added or removed, and it must survive until ProcessaActivityResult when the
        /// unit/quantity screen is used.
        /// </summary>
        private MDN_Catalogo _catalogoControle;
        private MDN_CatalogoItem _itemCatalogo;

        /// <summary>
        /// Both tables are bound to adapters and also read directly by handlers, and FieldByName
        /// reads the current row, so every handler sets Position before reading fields.
        /// </summary>
        private Ldx_DbDataTable _DTPRODUTOS;
        private Ldx_DbDataTable _DTDESEJADOS;
        /// <summary>
        /// _lockFiltro marks a filter task in flight, _filtroPendente records text typed meanwhile,
        /// and _lockAddRemove blocks new add/remove clicks until the desired list has been
        /// reloaded.
        /// </summary>
        private bool _lockFiltro = false;
        private bool _filtroPendente = false;
        private bool _lockAddRemove = false;

        /// <summary>
        /// Each value is passed as an AST_Generica ID and chooses the branch in
        /// OnPosPostExecuteAsyncTask; some callers pass the plain numbers, such as 5 for NENHUM and
        /// 2 for ATUALIZA_DESEJADOS.
        /// </summary>
        private enum EN_IdAsyncTask
        {
            BUSCA_PRODUTOS = 0,
            BUSCA_DESEJADOS = 1,
            ATUALIZA_DESEJADOS = 2,
            FILTRO_PRODUTOS = 3,
            ATUALIZA_PRODUTOS = 4,
            NENHUM = 5
        }

        /// <summary>
        /// Request code for the unit/quantity screen, checked in ProcessaActivityResult.
        /// </summary>
        private enum EN_RequestCode
        {
            UNIDQTD = 0
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate so the value is already in place while the base class runs
            // its own OnCreate.
            IdfForcaPortrait = false;
            base.OnCreate(bundle);

            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Worked example: a width of 1080 gives 712 used and 368 left, so nothing changes; a
            // width of 800 gives 528 used and 272 left, which is under 300, so the search panel
            // gets weight 1 and the catalog and search box get weight 2.
            int larguraTotalTela = WindowManager.DefaultDisplay.Width;
            int larguraUsadaTela = (int)(larguraTotalTela * 0.66);
            int larguraRetanteTela = larguraTotalTela - larguraUsadaTela;

            if (larguraRetanteTela < 300)
            {
                // New LayoutParams are built from the current ones and reassigned, because
                // changing Weight alone on the existing object is not applied to the view until
                // LayoutParameters is set again.
                var layoutParameters = new LinearLayout.LayoutParams(lnl_busca.LayoutParameters);
                layoutParameters.Weight = 1;
                lnl_busca.LayoutParameters = layoutParameters;
                layoutParameters = new LinearLayout.LayoutParams(lnl_catalogo.LayoutParameters);
                layoutParameters.Weight = 2;
                lnl_catalogo.LayoutParameters = layoutParameters;

                layoutParameters = new LinearLayout.LayoutParams(edt_busca.LayoutParameters);
                layoutParameters.Weight = 2;
                edt_busca.LayoutParameters = layoutParameters;
            }
        }

        /// <summary>
        /// Back does not close the screen directly; it opens a password prompt, and only a correct
        /// password in ConfirmarSenha closes the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            AbreConfirmarSenha();
        }

        /// <summary>
        /// The Tag holds the grid position set in CustomizeCatalogo, and Selected holds the current
        /// desired state, so its negation is the state being requested.
        /// </summary>
        private void Click_gdv_Desejado(object sender, EventArgs e)
        {
            AdicionaRemoveDesejado((int)((ImageButton)sender).Tag, !((ImageButton)sender).Selected);
        }

        /// <summary>
        /// The handler detaches itself first, so further taps on the same button do nothing until
        /// CustomizeDesejados rebinds the row and attaches it again.
        /// </summary>
        private void Click_ltv_Desejado(object sender, EventArgs e)
        {
            ((ImageButton)sender).Click -= Click_ltv_Desejado;
            RemoveDesejado((int)((ImageButton)sender).Tag);
        }

        private void LongClick_lista(object sender, EventArgs e)
        {
            // The Tag holds the "code - description" text set while binding the row.
            ShowToast(((View)sender).Tag.ToString(), ToastLength.Short);
        }

        private void LongClick_img_Catalogo(object sender, EventArgs e)
        {
            // The Tag holds the grid position, and the table cursor is moved there so that CDPROD
            // and CDDRV come from the tapped product.
            int position = (int)((ImageView)sender).Tag;
            _DTPRODUTOS.Position = position;

            AbreDescricaoTecnica(_DTPRODUTOS.FieldByName("CDPROD").AsString,
                                 _DTPRODUTOS.FieldByName("CDDRV").AsString);
        }

        protected void Click_img_Catalogo(object sender, EventArgs e)
        {
            // The true argument makes AbreModuloImagem read from the catalog table, and false
            // makes it read from the desired table.
            AbreModuloImagem((int)((ImageView)sender).Tag, true);
        }

        protected void Click_img_Desejados(object sender, EventArgs e)
        {
            AbreModuloImagem((int)((ImageView)sender).Tag, false);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Every returning screen is routed to ProcessaActivityResult, which only acts on the
            // UNIDQTD request code.
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        private void IniciaActivity()
        {
            // The views must exist before anything else runs, because the alert, the spinner and
            // the async callbacks all use them.
            CarregaComponentesVisuais();

            _catalogoControle = new MD_Catalogo(this.Intent.GetStringExtra(ACN_Catalogo.INTENT_E_COD_PEDIDO));

            // If the order cannot be loaded, the alert's callback closes the screen and nothing
            // else is loaded.
            if (!_catalogoControle.PedidoExiste())
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do pedido!", this, (x, y) => { CancelaAbertura(); }, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            CarregaSpinnerGrupos();

            // ID 5 is NENHUM, and true refreshes negotiated products with a progress dialog; when
            // it finishes, the callback loads the desired list and then runs a catalog search of
            // type NENHUM.
            ExecutaBuscaProdutosDesejados(5, true);

        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.catalogo);

            gdv_catalogo = GetGridView(Resource.Id.gdv_catalogo);
            ltv_desejados = GetListView(Resource.Id.ltv_catalogoDesejados);
            vfl_buscaDesejados = GetViewFlipper(Resource.Id.vfl_catalogoDesejados);
            txv_listaVaziaCatalogo = GetTextView(Resource.Id.txv_catalogoListaVazia);
            txv_listaVaziaDesejados = GetTextView(Resource.Id.txv_catalogoDesejadosListaVazia);
            txv_qtdeDesejados = GetTextView(Resource.Id.txv_catalogoDesejadosQtde);
            lnl_busca = GetLinearLayout(Resource.Id.catalogo_lnl_busca);
            lnl_catalogo = GetLinearLayout(Resource.Id.catalogo_lnl_catalogo);

            spn_gruposProdutos = GetCobSpinner(Resource.Id.spn_catalogoGrupoProdutos);

            edt_busca = GetEditText(Resource.Id.edt_catalogoBusca);
            // Every text change triggers a filter, including the programmatic clear in
            // CarregaCatalagoProdutos, which is why that method holds the filter lock around it.
            edt_busca.TextChanged += (x, y) => { FiltraProdutos(); };

            // Animations for switching between the catalog panel and the desired panel.
            vfl_buscaDesejados.SetOutAnimation(this, Resource.Animation.slide_left_in);
            vfl_buscaDesejados.SetInAnimation(this, Resource.Animation.slide_left_out);
            btn_busca = GetButton(Resource.Id.btn_catalogoProdutos);
            btn_desejados = GetButton(Resource.Id.btn_catalogoDesejados);

            ibt_ocultaBusca = GetImageButton(Resource.Id.catalogo_ibt_ocultaBusca);
            ibt_ocultaBusca.Click += (x, y) => { ExibeOcultaBusca(); };

            // The remove-all action runs only after the user confirms the dialog; there is no
            // callback on cancel.
            GetButton(Resource.Id.btn_catalogoListaDesejadosRemoverTodos).Click += (x, y) =>
            {
                Ldx_AlertDialog.Confirmar("Deseja realmente remover todos os produtos desejados?", this, (a, eve) =>
                {
                    RemoveTodosDesejados();
                }, null, false);
            };

            // Each search button starts a catalog search of its type; GRUPO uses the group
            // currently selected in the spinner.
            GetButton(Resource.Id.bnt_catalogoBuscaPromocao).Click += (x, y) => { ExecutaBuscaProdutosCatalogo(ENN_TipoBuscaCatalogo.PROMOCAO); };
            GetButton(Resource.Id.btn_catalogoBuscaTodos).Click += (x, y) => { ExecutaBuscaProdutosCatalogo(ENN_TipoBuscaCatalogo.TODOS); };
            GetImageButton(Resource.Id.ibt_catalogoGrupoProduto).Click += (x, y) => { ExecutaBuscaProdutosCatalogo(ENN_TipoBuscaCatalogo.GRUPO); };
            GetImageButton(Resource.Id.ibt_catalogoAjuda).Click += (x, y) => { AbreAjuda(); };

            // Index 0 shows the search panel and index 1 shows the desired list.
            btn_busca.Click += (x, y) => { AlteraExibicaoFlipperBuscaSugeridos(0); };
            btn_desejados.Click += (x, y) => { AlteraExibicaoFlipperBuscaSugeridos(1); };

            // These views are registered with the base class for disposal.
            AddDisposable(vfl_buscaDesejados);
            AddDisposable(btn_busca);
            AddDisposable(btn_desejados);
            AddDisposable(gdv_catalogo);
            AddDisposable(txv_listaVaziaCatalogo);
            AddDisposable(txv_listaVaziaDesejados);
            AddDisposable(txv_qtdeDesejados);
            AddDisposable(spn_gruposProdutos);
            AddDisposable(ltv_desejados);
            AddDisposable(lnl_busca);
            AddDisposable(lnl_catalogo);
            AddDisposable(ibt_ocultaBusca);
        }

        /// <summary>
        /// The flipper holds two children, so ShowNext from child 1 and ShowPrevious from child 0
        /// each switch to the other one. The checks against DisplayedChild make a tap on the tab
        /// already shown do nothing, and the tab that is shown gets black text.
        /// </summary>
        private void AlteraExibicaoFlipperBuscaSugeridos(int idfFlipper)
        {
            if ((idfFlipper == 0) && (vfl_buscaDesejados.DisplayedChild != 0))
            {
                btn_busca.SetTextColor(Color.Black);
                btn_desejados.SetTextColor(Resources.GetColor(Resource.Color.TextColorPadrao));

                vfl_buscaDesejados.ShowNext();
            }
            else if ((idfFlipper == 1) && (vfl_buscaDesejados.DisplayedChild != 1))
            {
                btn_busca.SetTextColor(Resources.GetColor(Resource.Color.TextColorPadrao));
                btn_desejados.SetTextColor(Color.Black);

                vfl_buscaDesejados.ShowPrevious();
            }
        }

        /// <summary>
        /// Toggles the search panel between visible and gone, and switches the arrow icon to point
        /// the way it will move next.
        /// </summary>
        private void ExibeOcultaBusca()
        {
            if (lnl_busca.Visibility == ViewStates.Visible)
            {
                lnl_busca.Visibility = ViewStates.Gone;
                ibt_ocultaBusca.SetImageResource(Resource.Drawable.ic_seta_direita);
            }
            else
            {
                lnl_busca.Visibility = ViewStates.Visible;
                ibt_ocultaBusca.SetImageResource(Resource.Drawable.ic_seta_esquerda);
            }
        }

        private void FiltraProdutos()
        {
            // Only one filter task runs at a time. Text typed while one is running is noted, and
            // the FILTRO_PRODUTOS callback clears the lock and filters again with the latest text.
            if (_lockFiltro)
            {
                _filtroPendente = true;
                return;
            }

            // Before the first catalog search there is no table, so typing does nothing, and no
            // lock is taken that would need releasing.
            if (_DTPRODUTOS != null)
            {
                _lockFiltro = true;
                
                AST_Generica odjAsync = new AST_Generica()
                {
                    ID = (int)EN_IdAsyncTask.FILTRO_PRODUTOS,
                    MetodoExecucao = FiltraProdutos,
                    OnPosPostExecute = OnPosPostExecuteAsyncTask
                };

                // The trimmed text and the table are passed as the task parameters and read back
                // in the background overload as param[0] and param[1].
                odjAsync.Execute(edt_busca.Text.Trim(), _DTPRODUTOS);
            }
        }

        /// <summary>
        /// Runs in the background and filters the given table in place. Quotes are escaped by
        /// TrataAspasSimples, and the text is matched as a substring of the product code,
        /// derivation code or description; for example, "ab" becomes CDPROD LIKE '%ab%' OR CDDRV
        /// LIKE '%ab%' OR DSPROD LIKE '%ab%'. Empty text removes the filter, and the table is
        /// returned so the FILTRO_PRODUTOS callback can reassign it.
        /// </summary>
        private object FiltraProdutos(object[] param)
        {
            string dsBusca = System.Landix.Ldx_Object.TrataAspasSimples(param[0].ToString());

            if (dsBusca != "")
                ((Ldx_DbDataTable)param[1]).Filter(" CDPROD LIKE '%" + dsBusca + "%' OR  CDDRV  LIKE '%" + dsBusca + "%' OR  DSPROD LIKE '%" + dsBusca + "%' ");
            else
                ((Ldx_DbDataTable)param[1]).Filter("");

            return (Ldx_DbDataTable)param[1];
        }

        /// <summary>
        /// The id decides what happens after loading: 5 (NENHUM) continues startup, and 2
        /// (ATUALIZA_DESEJADOS) swaps the table into the existing list and releases _lockAddRemove.
        /// A progress dialog is shown only when negotiated products are refreshed.
        /// </summary>
        private void ExecutaBuscaProdutosDesejados(int id, bool atualizaNegociados)
        {
            AST_Generica odjAsync = new AST_Generica()
            {
                ID = id,
                MetodoExecucao = BuscaProdutosDesejados,
                OnPosPostExecute = OnPosPostExecuteAsyncTask
            };

            if (atualizaNegociados)
            {
                odjAsync.ExibeProgressDialog = true;
                odjAsync.Context = this;
            }

            odjAsync.Execute(atualizaNegociados);
        }

        /// <summary>
        /// Runs in the background, optionally refreshes the negotiated products for the order, and
        /// then reloads the desired table into the field. It returns null because the callbacks
        /// read _DTDESEJADOS directly.
        /// </summary>
        private object BuscaProdutosDesejados(object[] param)
        {
            if ((bool)param[0])
                MD_Catalogo.AtualizaProdutosNegociados(_catalogoControle.CodPedido);

            _DTDESEJADOS = _catalogoControle.SelecionaProdutosDesejados();

            return null;
        }

        private void CarregaListaDesejados()
        {
            // A new adapter is created on each call, bound to the current desired table, with
            // CustomizeDesejados handling flags, images and handlers for each row.
            ltv_desejados.Adapter = new Ldx_ListAdapter(this, Resource.Layout.catalogo_item_desejados, _DTDESEJADOS);
            ((Ldx_ListAdapter)ltv_desejados.Adapter).Customize = CustomizeDesejados;
            ((Ldx_ListAdapter)ltv_desejados.Adapter).AddCampoLista("DSPROD", Resource.Id.txv_catalogoItemDesejadosDescricao, false);

            AtualizaQuantidadeDesejados();
        }

        private void AtualizaQuantidadeDesejados()
        {
            // Shows the empty-list text when the desired table has no records, and sets the
            // counter, for example "3 produto(s)".
            ExibeOcultaListaVazia(ltv_desejados, txv_listaVaziaDesejados, _DTDESEJADOS.RecordCount <= 0);

            txv_qtdeDesejados.Text = _DTDESEJADOS.RecordCount + " produto(s)";
        }

        public void CustomizeDesejados(View view, Ldx_DbDataTable dataTable, int position)
        {
            // The row is made current first, because every FieldByName call below reads the
            // current row.
            _DTDESEJADOS.Position = position;

            ImageView itemImagem = view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemDesejadosFoto);
            ImageButton itemRemoveDesejado = view.FindViewById<ImageButton>(Resource.Id.ibt_catalogoItemDesejadosRemove);

            // IDNEG and IDPROM equal to "1" show the negotiated and promotion badges; any other
            // value hides them, so reused views lose stale badges.
            if (_DTDESEJADOS.FieldByName("IDNEG").AsString == "1")
                view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemDesejadosFlagNegociado).Visibility = ViewStates.Visible;
            else
                view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemDesejadosFlagNegociado).Visibility = ViewStates.Gone;

            if (_DTDESEJADOS.FieldByName("IDPROM").AsString == "1")
                view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemDesejadosFlagPromocao).Visibility = ViewStates.Visible;
            else
                view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemDesejadosFlagPromocao).Visibility = ViewStates.Gone;

            // Detaching before attaching keeps exactly one handler on views the list reuses, and
            // the Tag carries the position to the click handler.
            itemRemoveDesejado.Tag = position;
            itemRemoveDesejado.Click -= Click_ltv_Desejado;
            itemRemoveDesejado.Click += Click_ltv_Desejado;

            view.Tag = _DTDESEJADOS.FieldByName("CDPROD").AsString + " - " + _DTDESEJADOS.FieldByName("DSPROD").AsString;
            view.LongClick -= LongClick_lista;
            view.LongClick += LongClick_lista;

            itemImagem.Tag = position;
            itemImagem.Click -= Click_img_Desejados;
            itemImagem.Click += Click_img_Desejados;
            string arquivo = _catalogoControle.EncontraImagemProdutoDesejado(_DTDESEJADOS.FieldByName("CDPROD").AsString,
                                                                             _DTDESEJADOS.FieldByName("CDDRV").AsString);
            // An empty path from the controller means no image was found, so a placeholder is
            // shown.
            if (arquivo == "")
                itemImagem.SetImageResource(Resource.Drawable.ic_sembrotudo);
            else
                itemImagem.SetImageURI(Android.Net.Uri.Parse(arquivo));
        }

        /// <summary>
        /// Catalog searches always show a progress dialog and return to the BUSCA_PRODUTOS branch.
        /// </summary>
        private void ExecutaBuscaProdutosCatalogo(ENN_TipoBuscaCatalogo tipoBusca)
        {
            AST_Generica odjAsync = new AST_Generica()
            {
                ExibeProgressDialog = true,
                Context = this,
                ID = (int)EN_IdAsyncTask.BUSCA_PRODUTOS,
                MetodoExecucao = BuscaProdutosCatalogo,
                OnPosPostExecute = OnPosPostExecuteAsyncTask
            };

            odjAsync.Execute(tipoBusca);
        }

        private object BuscaProdutosCatalogo(object[] param)
        {
            // The selected group code is passed only when the spinner reports a selection;
            // otherwise an empty string is passed. The table is stored in the field and also
            // returned.
            _DTPRODUTOS = _catalogoControle.SelecionaProdutos((ENN_TipoBuscaCatalogo)param[0], spn_gruposProdutos.IsSelected() ? spn_gruposProdutos.GetSelectedValue() : "");

            return _DTPRODUTOS;
        }

        private void CarregaCatalagoProdutos()
        {

            // A new adapter is built for the new table, so any earlier filter state is discarded
            // along with the old adapter.
            gdv_catalogo.Adapter = new Ldx_ListAdapter(this, Resource.Layout.catalogo_itens, _DTPRODUTOS);
            ((Ldx_ListAdapter)gdv_catalogo.Adapter).Customize = CustomizeCatalogo;
            ((Ldx_ListAdapter)gdv_catalogo.Adapter).AddCampoLista("DSPROD", Resource.Id.txv_catalogoItensDescricao, false);

            ControlaCatalogoVazio();

            // Clearing the text fires TextChanged. Holding _lockFiltro keeps that from starting a
            // filter task on a table that was just loaded, and the filter it notes is dropped.
            _lockFiltro = true;
            edt_busca.Text = "";
            _lockFiltro = false;
            _filtroPendente = false;

            // Reports the number of records loaded, for example "25 produto(s)".
            ShowToast(_DTPRODUTOS.RecordCount.ToString() + " produto(s)", ToastLength.Short);
        }

        private void ControlaCatalogoVazio()
        {
            // The grid and the empty-list text are mutually exclusive, based on the record count
            // of the current table, which after filtering counts only the matching rows.
            if (_DTPRODUTOS.RecordCount == 0)
            {
                gdv_catalogo.Visibility = ViewStates.Gone;
                txv_listaVaziaCatalogo.Visibility = ViewStates.Visible;
            }
            else
            {
                gdv_catalogo.Visibility = ViewStates.Visible;
                txv_listaVaziaCatalogo.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Binds one grid cell, taking the negotiated, promotion and desired flags from the IDF
        /// columns of _DTPRODUTOS. It also stores the position in the Tags that the click and
        /// long-click handlers read back.
        /// </summary>
        public void CustomizeCatalogo(View view, Ldx_DbDataTable dataTable, int position)
        {
            ImageView itemImagem = view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItensFoto);
            ImageButton itemFlagDesejado = view.FindViewById<ImageButton>(Resource.Id.ibt_catalogoItemDesejado);
            TextView itemDescricao = view.FindViewById<TextView>(Resource.Id.txv_catalogoItensDescricao);

            if (_DTPRODUTOS.FieldByName("IDFNEGOCIADO").AsString == "1")
                view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemFlagNegociado).Visibility = ViewStates.Visible;
            else
                view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemFlagNegociado).Visibility = ViewStates.Gone;

            if (_DTPRODUTOS.FieldByName("IDFPROMOCAO").AsString == "1")
                view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemFlagPromocao).Visibility = ViewStates.Visible;
            else
                view.FindViewById<ImageView>(Resource.Id.ivw_catalogoItemFlagPromocao).Visibility = ViewStates.Gone;

            // The selected state of the star shows whether the product is already desired, and
            // Click_gdv_Desejado uses it to decide between adding and removing.
            itemFlagDesejado.Selected = _DTPRODUTOS.FieldByName("IDFDESEJADO").AsString == "1";

            itemFlagDesejado.Tag = position;
            itemFlagDesejado.Click -= Click_gdv_Desejado;
            itemFlagDesejado.Click += Click_gdv_Desejado;

            itemDescricao.Tag = _DTPRODUTOS.FieldByName("CDPROD").AsString + " - " + _DTPRODUTOS.FieldByName("DSPROD").AsString;
            itemDescricao.LongClick -= LongClick_lista;
            itemDescricao.LongClick += LongClick_lista;

            // Both click (image viewer) and long click (technical description) handlers read the
            // position back from this Tag.
            itemImagem.Tag = position;
            itemImagem.LongClick -= LongClick_img_Catalogo;
            itemImagem.LongClick += LongClick_img_Catalogo;
            itemImagem.Click -= Click_img_Catalogo;
            itemImagem.Click += Click_img_Catalogo;
            string arquivo = _catalogoControle.EncontraImagemProdutoCatalogo(_DTPRODUTOS.FieldByName("CDPROD").AsString,
                                                                             _DTPRODUTOS.FieldByName("CDDRV").AsString);
            if (arquivo == "")
                itemImagem.SetImageResource(Resource.Drawable.ic_semfoto);
            else
            {
                // If parsing or loading the image file throws, the no-photo placeholder is shown
                // instead, so a bad file does not break the binding of the grid.
                try
                {
                    itemImagem.SetImageURI(Android.Net.Uri.Parse(arquivo));
                }
                catch (Exception) { itemImagem.SetImageResource(Resource.Drawable.ic_semfoto); }
            }
        }

        private void AdicionaRemoveDesejado(int position, bool desejado)
        {
            // um lockAddRemove para o caso de o cliente ficar clicando rapidamente no ibt de adicionar o produto desejado, assim evitando que o
            // aplicativo execute o metodo varias vezes de forma indesejada.
            if (_lockAddRemove)
                return;

            // The lock set here is released only in the ATUALIZA_DESEJADOS callback, or in
            // ProcessaActivityResult when the unit/quantity screen is cancelled.
            _lockAddRemove = true;
            _DTPRODUTOS.Position = position;
            // The item carries the order, product and derivation codes plus the flags from the
            // selected row, so the controller can save it without reading the grid.
            _itemCatalogo = new MDN_CatalogoItem(_catalogoControle.CodPedido, _DTPRODUTOS.FieldByName("CDPROD").AsString, _DTPRODUTOS.FieldByName("CDDRV").AsString);
            _itemCatalogo.IdfNegociado = _DTPRODUTOS.FieldByName("IDFNEGOCIADO").AsString;
            _itemCatalogo.IdfPromocao = _DTPRODUTOS.FieldByName("IDFPROMOCAO").AsString;

            // se a configuração estiver reconhecendo que o produto possui um valor precalculado de unidade e/ou quantidade então
            // abre a tela de ajuste de quantidade/unidade e atualiza o item, deixando-o como desejado sendo esperado a 
            // reposta visual via onActivityResult
            if (_catalogoControle.VerificaExibeQuantidadeUnidade() &
                desejado)
            {
                AbreConfiguraUnidadeQuantidade();
            }
            // caso contrario atualiza o banco de acordo com a solicitacao do cliente 
            else
            {
                // _DTPRODUTOS is passed by reference so the controller can update or replace the
                // catalog table; the grid is then told to redraw its flags.
                _catalogoControle.AdicionaRemoveDesejado(_itemCatalogo,
                                                         desejado,
                                                         _DTPRODUTOS.FieldByName("DSPROD").AsString,
                                                         ref _DTPRODUTOS);

                //atualiza a lista de catalogo e desejados
                ((BaseAdapter)gdv_catalogo.Adapter).NotifyDataSetChanged();
                // 2 is ATUALIZA_DESEJADOS, and its callback refreshes the list and counter and
                // releases _lockAddRemove.
                ExecutaBuscaProdutosDesejados(2, false);
            }
        }

        private void AbreConfiguraUnidadeQuantidade()
        { 
            // The screen receives the order, product, derivation and description, and answers
            // under the UNIDQTD request code.
            Intent intent = new Intent(this, typeof(ACN_CatalogoUnidQtd));
            intent.PutExtra(ACN_CatalogoUnidQtd.INTENT_E_COD_PEDIDO, _itemCatalogo.CodPedido);
            intent.PutExtra(ACN_CatalogoUnidQtd.INTENT_E_COD_PRODUTO, _itemCatalogo.CodProduto);
            intent.PutExtra(ACN_CatalogoUnidQtd.INTENT_E_COD_DERIVACAO, _itemCatalogo.CodDerivacao);
            intent.PutExtra(ACN_CatalogoUnidQtd.INTENT_E_DSPROD, _DTPRODUTOS.FieldByName("DSPROD").AsString);

            StartActivityForResult(intent, (int)EN_RequestCode.UNIDQTD);
        }

        /// <summary>
        /// On Ok the quantity and unit returned as strings are stored on the _itemCatalogo built
        /// before the screen opened, and the product is saved as desired in the same way as the
        /// direct path. On any other result no refresh task runs, so the lock has to be released
        /// here.
        /// </summary>
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == (int)EN_RequestCode.UNIDQTD)
            {
                if (resultCode == Result.Ok)
                {
                    // The quantity arrives as a string and is converted to decimal through
                    // Ldx_Object.
                    _itemCatalogo.QtdDesejada = new Ldx_Object(data.GetStringExtra(ACN_CatalogoUnidQtd.INTENT_S_QTDDES)).AsDecimal;
                    _itemCatalogo.DesUnidade = data.GetStringExtra(ACN_CatalogoUnidQtd.INTENT_S_DSUNID);

                    _catalogoControle.AdicionaRemoveDesejado(_itemCatalogo,
                                                             true,
                                                             _DTPRODUTOS.FieldByName("DSPROD").AsString,
                                                             ref _DTPRODUTOS);

                    //atualiza a lista de catalogo e desejados
                    ((BaseAdapter)gdv_catalogo.Adapter).NotifyDataSetChanged();
                    ExecutaBuscaProdutosDesejados(2, false);
                }
                else
                    _lockAddRemove = false;
            }
        }

        /// <summary>
        /// Removes a product from the desired list using the row at the tapped position.
        /// _DTPRODUTOS is passed so the controller can clear the desired flag in the catalog table
        /// too, and the grid is redrawn before the desired list reloads.
        /// </summary>
        private void RemoveDesejado(int position)
        {
            // um lockAddRemove para o caso de o cliente ficar clicando rapidamente no ibt de adicionar o produto desejado, assim evitando que o
            // aplicativo execute o metodo varias vezes de forma indesejada.
            if (_lockAddRemove)
                return;
            _lockAddRemove = true;
            _DTDESEJADOS.Position = position;
            _itemCatalogo = new MDN_CatalogoItem(_catalogoControle.CodPedido, _DTDESEJADOS.FieldByName("CDPROD").AsString, _DTDESEJADOS.FieldByName("CDDRV").AsString);

            _catalogoControle.AdicionaRemoveDesejado(_itemCatalogo,
                                                     false,
                                                     _DTDESEJADOS.FieldByName("DSPROD").AsString,
                                                     ref _DTPRODUTOS);

            //atualiza a lista
            ((BaseAdapter)gdv_catalogo.Adapter).NotifyDataSetChanged();
            // 2 is ATUALIZA_DESEJADOS; its callback releases the lock taken above.
            ExecutaBuscaProdutosDesejados(2, false);

        }

        private void CarregaSpinnerGrupos()
        {
            Ldx_DbDataTable DtGrupos = _catalogoControle.SelecionaGruposProdutos();

            // The spinner shows DSGRPR and returns CDGRPR as the selected value.
            spn_gruposProdutos.ConfiguraSpinner(this, Resource.Layout.custom_spinner_item, Resource.Layout.custom_spinner_dropdown_item, DtGrupos);
            spn_gruposProdutos.SetDisplayColumn("DSGRPR");
            spn_gruposProdutos.SetValueColumn("CDGRPR");

            // A temporary blank row with code -99 is appended and selected in the spinner, and is
            // then located and deleted from the table.
            DtGrupos.Append();
            DtGrupos.FieldByName("CDGRPR").AsInteger = -99;
            DtGrupos.FieldByName("DSGRPR").AsString = " ";
            DtGrupos.Post();
            spn_gruposProdutos.SetSelectedValue("-99");

            DtGrupos.Locate("CDGRPR = '-99'");
            DtGrupos.Delete();
            DtGrupos.Post();
        }

        private void AbreDescricaoTecnica(string codProduto, string codDerivacao)
        {
            // Example of the replacement: "a\r\nb" becomes "a <br />  <br /> b", because \r and \n
            // are each replaced on their own.
            string descricaoTecnica = _catalogoControle.DescricaoTecnica(codProduto, codDerivacao);

            // devido e um bug no android tive que tratar os \n e \r para que a exibição no navegador seja fidedigna
            // sendo feita a separação em somente <br />
            descricaoTecnica = descricaoTecnica.Replace("\r", " <br /> ").Replace("\n", " <br /> ");

            // This check runs after the replacement, which only adds text, so the result is empty
            // only when the stored description is empty.
            if (descricaoTecnica == "")
            {
                Ldx_AlertDialog.Alerta("Este produto não possui descrição técnica!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            Intent visualizarImg = new Intent(this, typeof(ACN_Html));

            // FileMode.Create truncates the file, so each call overwrites the same temp file with
            // the current description.
            FileStream stream = new FileStream(MDN_Diretorios.DirTemp + "descTecnica.html", FileMode.Create);
            byte[] myByteArray = Encoding.Default.GetBytes(descricaoTecnica);
            stream.Write(myByteArray, 0, myByteArray.Length);
            stream.Close();

            // The viewer gets the title, the file path and permission to rotate.
            visualizarImg.PutExtra(ACN_Html.INTENT_E_TITULO, "Descrição Técnica");
            visualizarImg.PutExtra(ACN_Html.INTENT_E_ARQUIVO, MDN_Diretorios.DirTemp + "descTecnica.html");
            visualizarImg.PutExtra(ACN_Html.INTENT_E_PERMITE_GIRAR, true);

            this.StartActivity(visualizarImg);
        }

        /// <summary>
        /// Opens the image viewer for a product from the catalog table (catalogo true) or from the
        /// desired table (catalogo false), after moving that table's cursor to the position. The
        /// controller builds the image mask from the product and derivation codes, and the viewer
        /// opens only if the matching image folder exists.
        /// </summary>
        private void AbreModuloImagem(int position, bool catalogo)
        {
            string mascara;

            Intent visualizarImg = new Intent(this, typeof(ACN_VisualizarImagens));

            if (catalogo)
            {
                _DTPRODUTOS.Position = position;

                mascara = _catalogoControle.ObtemMascaraProduto(_DTPRODUTOS.FieldByName("CDPROD").AsString,
                                                                _DTPRODUTOS.FieldByName("CDDRV").AsString);

                if (!VerificaDiretorio(mascara))
                {
                    // The intent is disposed on the early return because it will not be started.
                    visualizarImg.Dispose();
                    return;
                }

                visualizarImg.PutExtra(ACN_VisualizarImagens.INTENT_E_TITLE, _DTPRODUTOS.FieldByName("DSPROD").AsString);
                visualizarImg.PutExtra(ACN_VisualizarImagens.INTENT_E_MASCARA, mascara);
            }
            else
            {
                _DTDESEJADOS.Position = position;

                mascara = _catalogoControle.ObtemMascaraProduto(_DTDESEJADOS.FieldByName("CDPROD").AsString,
                                                                _DTDESEJADOS.FieldByName("CDDRV").AsString);

                if (!VerificaDiretorio(mascara))
                {
                    visualizarImg.Dispose();
                    return;
                }

                visualizarImg.PutExtra(ACN_VisualizarImagens.INTENT_E_TITLE, _DTDESEJADOS.FieldByName("DSPROD").AsString);
                visualizarImg.PutExtra(ACN_VisualizarImagens.INTENT_E_MASCARA, mascara);
            }

            visualizarImg.PutExtra(ACN_VisualizarImagens.INTENT_E_PERMITE_GIRAR, true);

            this.StartActivity(visualizarImg);
        }

        private bool VerificaDiretorio(string mascara)
        {
            // The folder is the image root plus the subfolder that
            // Ldx_OtimizaArmazenamentoArquivos derives from the mask; if it is missing the user is
            // alerted and false is returned.
            if (!Directory.Exists(MDN_Diretorios.DirArquivosImagens + Ldx_OtimizaArmazenamentoArquivos.ObtemDiretorio(mascara)))
            {
                Ldx_AlertDialog.Alerta("Não há imagem disponível para este produto!", this, null, false, ENN_TipoAlerta.NEGATIVO);
                return false;
            }

            return true;
        }

        private void RemoveTodosDesejados()
        {
            // The database is cleared first, and the desired list then reloads in the background
            // while the lines below run immediately.
            _catalogoControle.RemoverTodosDesejados();
            ExecutaBuscaProdutosDesejados(2, false);

            // comando para tambem limpar o filtro de desejados da lista de catalgo..
            _DTPRODUTOS.DataSource.Columns["IDFDESEJADO"].Expression = "";

            ((BaseAdapter)gdv_catalogo.Adapter).NotifyDataSetChanged();
        }

        private void AbreAjuda()
        {
            // Opens the catalog help screen.
            StartActivity(typeof(ACN_CatalogoAjuda));
        }

        private void AbreConfirmarSenha()
        {
            // The password is checked by the ConfirmarSenha callback.
            new Ldx_InputDialog(this, ConfirmarSenha, null, "Digite a Senha Para Voltar", "", null,
            true, 50).Show();
        }

        /// <summary>
        /// Returns false and alerts when the input is empty or wrong. It compares the trimmed input
        /// against the preposto user's stored password when the team preposto is set, and against
        /// the logged-in user's otherwise. On a match it closes the screen and returns true.
        /// </summary>
        private bool ConfirmarSenha(string senha)
        {
            if (senha == "")
            {
                Ldx_AlertDialog.Alerta("Digite a senha!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return false;
            }

            string senhaUsuario = "";
            if (MDN_GlobalVars.Usuario.EquipePreposto.IsEmpty)
                senhaUsuario = MDN_GlobalVars.Usuario.Senha;
            else
                senhaUsuario = MDN_GlobalVars.Usuario.UsuarioPreposto.Senha;

            if (!new Ldx_LandixUtil().PasswdCryptCmp(senha.Trim(), senhaUsuario))
            {
                Ldx_AlertDialog.Alerta("Senha inválida!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return false;
            }

            CancelaAbertura();
            return true;
        }

        /// <summary>
        /// Handles the result of every AST_Generica task started here, choosing the work by the
        /// task ID.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // BUSCA_DESEJADOS and NENHUM both load the desired list and then start a catalog
            // search; they differ only in the search type passed.
            if (idAsyncTask == (int)EN_IdAsyncTask.BUSCA_DESEJADOS)
            {
                CarregaListaDesejados();
                ExecutaBuscaProdutosCatalogo(ENN_TipoBuscaCatalogo.TODOS);
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.ATUALIZA_DESEJADOS)
            {
                ((Ldx_ListAdapter)ltv_desejados.Adapter).DataTable = _DTDESEJADOS;
                // The table is swapped into the existing adapter instead of building a new one,
                // then the counter updates and add/remove clicks are allowed again.
                AtualizaQuantidadeDesejados();
                _lockAddRemove = false;
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.ATUALIZA_PRODUTOS)
            {
                ((Ldx_ListAdapter)gdv_catalogo.Adapter).DataTable = _DTPRODUTOS;
                AtualizaQuantidadeDesejados();
                _lockAddRemove = false;
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.BUSCA_PRODUTOS)
            {
                // A non-empty result moves the spinner to the group of the current row of the
                // result; a null result leaves the table the background method already stored.
                if (result != null)
                {
                    _DTPRODUTOS = (Ldx_DbDataTable)result;
                    if (!_DTPRODUTOS.IsEmpty)
                        spn_gruposProdutos.SetSelectedValue(_DTPRODUTOS.FieldByName("CDGRPR").AsString);
                }

                CarregaCatalagoProdutos();
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.FILTRO_PRODUTOS)
            {
                // The filtered table is reassigned and redrawn, then the lock is released, and any
                // text typed while filtering starts one more filter.
                _DTPRODUTOS = (Ldx_DbDataTable)result;

                ((BaseAdapter)gdv_catalogo.Adapter).NotifyDataSetChanged();

                ControlaCatalogoVazio();
                _lockFiltro = false;

                if (_filtroPendente)
                {
                    _filtroPendente = false;
                    FiltraProdutos();
                }
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.NENHUM)
            {
                // Startup path reached through the initial ExecutaBuscaProdutosDesejados(5, true)
                // call.
                CarregaListaDesejados();
                ExecutaBuscaProdutosCatalogo(ENN_TipoBuscaCatalogo.NENHUM);
            }
        }
    }
}
