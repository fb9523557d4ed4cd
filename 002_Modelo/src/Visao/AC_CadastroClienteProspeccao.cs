/*
 * Drives a portrait Android screen that views, adds, edits and deletes one prospective customer
 * record held in an MD_ClienteProspeccao model. Start-up reads the action and customer code from
 * the Intent and sets button visibility from the action and the user's rights. It then runs
 * AST_ControleCamposCadastro, whose background loop walks the field list of an MD_CadGenerico and
 * hands each visible field name to the UI thread, which shows and fills that field. Saving runs
 * AST_ValidaGravaCamposCadastro, which passes over the same field list to check required fields,
 * copy widget values into the model and check the CEP format, and then inserts or updates. Both
 * tasks share the activity's _acao, the _cadControle cursor and _cliProspec.
 */
using System;
using System.Data;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Portrait only. Orientation and screen-size changes are declared as handled, so Android does
    /// not recreate the activity on those changes and the state held in the fields below is kept.
    /// The soft keyboard starts hidden, and the window pans instead of resizing.
    /// </summary>
    [Android.App.Activity(Label = "Cadastro de cliente em prospecção", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_CadastroClienteProspeccao : ACN_Base
    {
        /// <summary>
        /// Intent extra keys read by CarregaExtras: the action as an int and, for any action other
        /// than INCLUIR, the customer code as a string.
        /// </summary>
        public const string EXTRA_ACAO = "AC_CadastroClienteProspeccao_EXTRA_ACAO";
        public const string EXTRA_CODIGO_CLIENTE = "AC_CadastroClienteProspeccao_EXTRA_CODIGO_CLIENTE";
        /// <summary>
        /// Tab titles also serve as tab tags. Validation passes them to SetCurrentTabByTag to jump
        /// to the tab that holds a bad field.
        /// </summary>
        private const string TITULO_ABA_GERAL = "Geral";
        private const string TITULO_ABA_ENDERECO = "Endereço";
        /// <summary>
        /// Current mode of the screen. Every button handler writes it together with
        /// _cadControle.Acao, so the field loader and the edit-permission checks see the same
        /// action.
        /// </summary>
        private ENN_AcaoDireito _acao;
        private MD_ClienteProspeccao _cliProspec;
        /// <summary>
        /// Data sources of the city and neighbourhood spinners, rebuilt each time the UF or city
        /// selection changes.
        /// </summary>
        private Ldx_DbDataTable _dtCidades;
        private Ldx_DbDataTable _dtBairros;
        private GestureDetector _gestureDetector;
        /// <summary>
        /// Field list with per-field rules (visible, editable, required, caption). Both async tasks
        /// step through its DTCAMPOS cursor, and the helpers read the rules of whatever row the
        /// cursor points at.
        /// </summary>
        private MD_CadGenerico _cadControle;
        /// <summary>
        /// Set once the first field load finishes, so tabs are added only once even when
        /// RemontaTela reruns the loader.
        /// </summary>
        private bool _cadastroFlexivelCarregado = false;
        /// <summary>
        /// Set by ExibeCarregaCampo(string) when a field of the general or address tab is shown.
        /// They are read when the tabs are added after the first load.
        /// </summary>
        private bool _abaDados;
        private bool _abaEndereco;
        private TabHost tbh_principal;
        private LinearLayout _lnl_codigo;
        private EditText _edt_codigo;
        private EditText _edt_nome;
        private EditText _edt_telefone;
        private EditText _edt_celular;
        private EditText _edt_prospectado;
        private COB_Spinner _spn_motivo;
        private EditText _edt_endereco;
        private COB_Spinner _spn_uf;
        private LinearLayout _lnl_cidade;
        private COB_Spinner _spn_cidades;
        private EditText _edt_cidade;
        private LinearLayout _lnl_bairro;
        private COB_Spinner _spn_bairros;
        private EditText _edt_bairro;
        private EditText _edt_cep;
        private LinearLayout _lnl_botoes;
        private ImageButton _btn_editar;
        private ImageButton _btn_excluir;
        private ImageButton _btn_cancelar;
        private ImageButton _btn_confirmar;
        private ImageButton _btn_cadCliente;
        /// <summary>
        /// Tab count given to the swipe listener. It matches the two tabs added by AdicionaAbas.
        /// </summary>
        private int QuantidadesAbas = 2;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        /// <summary>
        /// Refreshes the unread-message indicator each time the screen comes back to the
        /// foreground.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.CLIENTE_PROSPECCAO, null);
        }
        /// <summary>
        /// Any Ok result from the customer screen opened by AbreAddCliente also closes this screen
        /// with Ok. The request code and the returned data are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Switching to EDITAR and rebuilding reloads every shown field from _cliProspec.
        /// Editability now comes from the edit action set on _cadControle.
        /// </summary>
        private void btn_editar_click(object sender, EventArgs e)
        {
            _acao = _cadControle.Acao = ENN_AcaoDireito.EDITAR;
            RemontaTela();
        }
        private void btn_confirmar_click(object sender, EventArgs e)
        {
            Confirmar();
        }
        /// <summary>
        /// Sets EXCLUIR and rebuilds the buttons and fields, then goes straight to Confirmar, which
        /// asks the user before deleting.
        /// </summary>
        private void btn_excluir_click(object sender, EventArgs e)
        {
            _acao = _cadControle.Acao = ENN_AcaoDireito.EXCLUIR;
            RemontaTela();
            Confirmar();
        }
        /// <summary>
        /// Cancel returns to VISUALIZAR. The rebuild refills the widgets from the values held in
        /// _cliProspec, so text typed on screen but not saved is replaced.
        /// </summary>
        private void btn_cancelar_click(object sender, EventArgs e)
        {
            _acao = _cadControle.Acao = ENN_AcaoDireito.VISUALIZAR;
            RemontaTela();
        }
        /// <summary>
        /// The customer registration screen opens only after the user answers Yes to the
        /// confirmation.
        /// </summary>
        private void btn_cadCliente_click(object sender, EventArgs e)
        {
            Ldx_AlertDialog.Confirmar("Deseja tornar o cliente em prospecção em cliente da empresa?" + "\n" + "O mesmo será excluído do cadastro de clientes em prospecção.", this, eSim: (b, c) => AbreAddCliente());
        }
        /// <summary>
        /// The neighbourhood list depends on the chosen city, so it is rebuilt only when
        /// neighbourhood-table mode is on.
        /// </summary>
        private void _spn_cidades_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
            {
                PopulaSpinnerBairros();
            }
        }
        /// <summary>
        /// The city list feeds the city spinner and also keys the neighbourhood query, so either
        /// table mode triggers a rebuild when the UF changes.
        /// </summary>
        private void _spn_uf_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ||
                MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
            {
                PopulaSpinnerCidades();
            }
        }

        /// <summary>
        /// In INCLUIR or EDITAR the user must confirm leaving, with the wording picked from the
        /// action. In every other mode back works at once.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_acao == ENN_AcaoDireito.EDITAR || _acao == ENN_AcaoDireito.INCLUIR)
            {
                Ldx_AlertDialog.Confirmar("Tem certeza de que deseja cancelar a " + (_acao == ENN_AcaoDireito.INCLUIR ? "inclusão" : "alteração") + " do cliente em prospecção?", this, eSim: (b, c) => base.OnBackPressed());
            }
            else
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Feeds each touch event both to the touched view and to a swipe detector bound to the tab
        /// host. The detector and its listener are created lazily on the first touch and registered
        /// with AddDisposable so they are released with the activity.
        /// </summary>
        private void AC_CadastroClienteProspeccao_Touch(object sender, View.TouchEventArgs args)
        {
            if (_gestureDetector == null)
            {
                var gl = new TabHostGestureListener(tbh_principal,
                                                    WindowManager.DefaultDisplay.Width,
                                                    WindowManager.DefaultDisplay.Height,
                                                    QuantidadesAbas);
                _gestureDetector = new GestureDetector(this, gl);
                this.AddDisposable(gl);
                this.AddDisposable(_gestureDetector);
            }

            var view = (View)sender;
            view.OnTouchEvent(args.Event);
            _gestureDetector.OnTouchEvent(args.Event);
        }

        #region Métodos Auxiliares

        /// <summary>
        /// Order matters. Views must be found before Exibe_OcultaCamposTela sets button visibility,
        /// and the extras must set _acao and _cliProspec before that method reads them.
        /// _cadControle must exist before the loader task walks its fields.
        /// </summary>
        private void IniciaActivity()
        {
            SetContentView(Resource.Layout.AC_CadastroClienteProspeccao);
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.txv_titulo_acn_nav_principal).Text = "Cadastro de Cliente em Prospecção";

            CarregaExtras();
            Exibe_OcultaCamposTela();

            // Built with the action already read from the extras and the fixed key string for this
            // form.
            _cadControle = new MD_CadGenerico(_acao, "TMVOPROSPEC");

            ExecutaControlaExibicaoCampos();
        }
        /// <summary>
        /// A missing action extra gives -1, which is cast to the enum unchanged. INCLUIR builds the
        /// model with code "0" instead of reading the code extra. Every other action loads the
        /// record for the code passed in.
        /// </summary>
        private void CarregaExtras()
        {
            var _extra_acao = Intent.GetIntExtra(AC_CadastroClienteProspeccao.EXTRA_ACAO, -1);
            _acao = (ENN_AcaoDireito)_extra_acao;

            if (_acao != ENN_AcaoDireito.INCLUIR)
            {
                var _extra_codigoCliente = Intent.GetStringExtra(AC_CadastroClienteProspeccao.EXTRA_CODIGO_CLIENTE);
                _cliProspec = new MD_ClienteProspeccao(_extra_codigoCliente);
            }
            else
            {
                _cliProspec = new MD_ClienteProspeccao("0");
            }
        }
        /// <summary>
        /// Looks up each widget the screen uses once and wires the click and selection handlers.
        /// The tab host needs Setup before AdicionaAbas can add tabs later.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            tbh_principal = FindViewById<TabHost>(Android.Resource.Id.TabHost);
            tbh_principal.Setup();

            GetFrameLayout(Resource.Id.FRA_INS_tbh_principal).Visibility = ViewStates.Visible;
            // The message button opens the message module for this module.
            GetImageButton(Resource.Id.IBT_menu_mensagens).Click += (s, e) => AbreModuloMensagens(EN_Modulos.CLIENTE_PROSPECCAO, null);

            _lnl_codigo = FindViewById<LinearLayout>(Resource.Id.LNL_CLIPRO_codigo);
            _edt_codigo = FindViewById<EditText>(Resource.Id.EDT_CLIPRO_codigo);
            _edt_nome = FindViewById<EditText>(Resource.Id.EDT_nome);
            _edt_telefone = FindViewById<EditText>(Resource.Id.EDT_telefone);
            _edt_celular = FindViewById<EditText>(Resource.Id.EDT_celular);
            _edt_prospectado = FindViewById<EditText>(Resource.Id.EDT_prospectado);
            _spn_motivo = GetCobSpinner(Resource.Id.SPN_CLIPRO_motivo);
            _edt_endereco = FindViewById<EditText>(Resource.Id.EDT_endereco);

            _spn_uf = GetCobSpinner(Resource.Id.SPN_uf);
            _spn_uf.ItemSelected += _spn_uf_ItemSelected;

            _lnl_cidade = FindViewById<LinearLayout>(Resource.Id.LNL_cidade);
            _spn_cidades = GetCobSpinner(Resource.Id.SPN_cidade);
            _spn_cidades.ItemSelected += _spn_cidades_ItemSelected;
            _edt_cidade = FindViewById<EditText>(Resource.Id.EDT_cidade);

            _lnl_bairro = FindViewById<LinearLayout>(Resource.Id.LNL_CLIPRO_bairro);
            _spn_bairros = GetCobSpinner(Resource.Id.SPN_CLIPRO_bairros);
            _edt_bairro = FindViewById<EditText>(Resource.Id.EDT_CLIPRO_bairro);

            _edt_cep = FindViewById<EditText>(Resource.Id.EDT_cep);

            _btn_editar = FindViewById<ImageButton>(Resource.Id.btn_editar);
            _btn_editar.Click += btn_editar_click;
            _btn_excluir = FindViewById<ImageButton>(Resource.Id.btn_excluir);
            _btn_excluir.Click += btn_excluir_click;
            _btn_cancelar = FindViewById<ImageButton>(Resource.Id.btn_cancelar);
            _btn_cancelar.Click += btn_cancelar_click;
            _btn_confirmar = FindViewById<ImageButton>(Resource.Id.btn_confirmar);
            _btn_confirmar.Click += btn_confirmar_click;
            _btn_cadCliente = FindViewById<ImageButton>(Resource.Id.btn_cadastrar_cli);
            _btn_cadCliente.Click += btn_cadCliente_click;

            _lnl_botoes = FindViewById<LinearLayout>(Resource.Id.LNL_botoes);
        }
        /// <summary>
        /// Runs before any field of the general tab, so the motive spinner has an adapter by the
        /// time ExibeCarregaCampo tries to select the stored motive.
        /// </summary>
        private void CarregaAbaInfos()
        {
            CarregaSpinnerMotivo();
        }
        /// <summary>
        /// Runs before any address field, so the UF spinner has an adapter when the stored UF is
        /// selected.
        /// </summary>
        private void CarregaAbaEndereco()
        {
            PopulaSpinnerUFs();
        }

        /// <summary>
        /// The subtitle shows the customer name, or a fixed new-record text in INCLUIR.
        /// </summary>
        private void ControlaTituloSecundario()
        {
            if (_acao != ENN_AcaoDireito.INCLUIR)
                GetTextView(Resource.Id.txv_nav_subTituloDB).Text = _cliProspec.Nome;
            else
                GetTextView(Resource.Id.txv_nav_subTituloDB).Text = "Novo Cliente em Prospecção";
        }
        /// <summary>
        /// Reapplies button visibility and reruns the whole field loader for the new _acao.
        /// </summary>
        private void RemontaTela()
        {
            this.Exibe_OcultaCamposTela();
            ExecutaControlaExibicaoCampos();
        }
        private void AdicionaAbas()
        {
            AdicionaAba(TITULO_ABA_GERAL, Resource.Id.FRA_GERAL, _abaDados);
            AdicionaAba(TITULO_ABA_ENDERECO, Resource.Id.LNL_END, _abaEndereco);
        }

        /// <summary>
        /// Later blocks override earlier ones, so rights win over the action. For example, a user
        /// without the Edit right in INCLUIR first gets Confirmar shown, then the rights block
        /// hides it again. Without the Del right, Excluir is hidden in every mode.
        /// </summary>
        private void Exibe_OcultaCamposTela()
        {
            if (_acao == ENN_AcaoDireito.VISUALIZAR)
            {
                _btn_confirmar.Visibility = ViewStates.Gone;
                _btn_cancelar.Visibility = ViewStates.Gone;
                _btn_editar.Visibility = ViewStates.Visible;
                _btn_excluir.Visibility = ViewStates.Visible;
                _btn_cadCliente.Visibility = ViewStates.Visible;
            }
            if (_acao == ENN_AcaoDireito.INCLUIR)
            {
                // No code exists yet when including, so the code row is hidden. Every other mode
                // writes the stored code into the box.
                _lnl_codigo.Visibility = ViewStates.Gone;

                _btn_confirmar.Visibility = ViewStates.Visible;
                _btn_cancelar.Visibility = ViewStates.Gone;
                _btn_editar.Visibility = ViewStates.Gone;
                _btn_excluir.Visibility = ViewStates.Gone;
                _btn_cadCliente.Visibility = ViewStates.Gone;
            }
            else
            {
                _edt_codigo.Text = _cliProspec.Codigo;
            }

            // Rights come from the logged user's profile for this module.
            MDN_Direitos direitos = new MDN_Direitos(perfil: MDN_GlobalVars.Usuario.Perfil,
                                                     modulo: new MDN_Modulo(EN_Modulos.CLIENTE_PROSPECCAO));

            if (direitos.Edit)
            {
                if (_acao == ENN_AcaoDireito.EDITAR)
                {
                    _btn_confirmar.Visibility = ViewStates.Visible;
                    _btn_cancelar.Visibility = ViewStates.Visible;
                    _btn_editar.Visibility = ViewStates.Gone;
                    _btn_excluir.Visibility = ViewStates.Gone;
                    _btn_cadCliente.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _btn_confirmar.Visibility = ViewStates.Gone;
                _btn_cancelar.Visibility = ViewStates.Gone;
            }

            if (direitos.Del)
            {
                if (_acao == ENN_AcaoDireito.EXCLUIR)
                {
                    _btn_confirmar.Visibility = ViewStates.Gone;
                    _btn_cancelar.Visibility = ViewStates.Gone;
                    _btn_editar.Visibility = ViewStates.Gone;
                    _btn_excluir.Visibility = ViewStates.Visible;
                    _btn_cadCliente.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _btn_excluir.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Called on the UI thread from the save task's conformity step. Returning false cancels
        /// the save. Outside INCLUIR and EDITAR it always passes.
        /// </summary>
        private bool ValidaConformidadeCampos()
        {
            if (_acao == ENN_AcaoDireito.INCLUIR || _acao == ENN_AcaoDireito.EDITAR)
            {
                //CEP
                if (FindViewById<LinearLayout>(Resource.Id.LNL_cep).Visibility == ViewStates.Visible)
                {
                    var cep = new Ldx_Object(_edt_cep.Text).RemoveChars('-', '.').AsString;

                    // '-' and '.' are stripped, and the rest must be empty or exactly 8
                    // characters. For example, "12345-678" becomes "12345678" and passes.
                    // "1234-567" becomes 7 characters and fails, which switches to the address tab
                    // and focuses the CEP box.
                    if (cep.Length > 0 && cep.Length != 8)
                    {
                        Ldx_AlertDialog.Alerta("CEP Inválido!", this);

                        tbh_principal.SetCurrentTabByTag(TITULO_ABA_ENDERECO);
                        _edt_cep.RequestFocus();
                        return false;
                    }
                }
            }

            return true;
        }
        private void PopulaSpinnerCidades()
        {
            // With a UF chosen, cities are fetched by the UF text shown in the spinner. Otherwise
            // they are fetched with an empty UF description.
            if (_spn_uf.IsSelected())
            {
                _dtCidades = MD_Cidade.SelecionaCidades(_spn_uf.GetSelectedDisplay());
            }
            else
            {
                _dtCidades = MD_Cidade.SelecionaCidades(descricaoUF: "");
            }
            // Display and value columns are set right after the adapter, so selection by city code
            // works.
            _spn_cidades.ConfiguraSpinner(this, Resource.Layout.spinner_item_dropdown, Resource.Layout.spinner_item, _dtCidades);
            _spn_cidades.SetDisplayColumn("DSCID");
            _spn_cidades.SetValueColumn("CDCID");

            // An empty city list has nothing to select, so the neighbourhood list is refreshed
            // directly here instead of through the city selection handler.
            if (_dtCidades.RecordCount == 0)
                PopulaSpinnerBairros();

            //Seleciona cidade na spinner
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && _cliProspec.Cidade != null && !_cliProspec.Cidade.IsEmpty)
            {
                // The stored city is restored only in city-table mode and only when the model has
                // a non-empty city.
                _spn_cidades.SetSelectedValue(_cliProspec.Cidade.Codigo);
            }
        }
        private void PopulaSpinnerBairros()
        {
            // Neighbourhoods are queried with the selected city code and UF text only when both
            // spinners have a selection. Otherwise the query uses empty keys.
            if (_spn_uf.IsSelected() && _spn_cidades.IsSelected())
            {
                _dtBairros = MD_Bairro.BuscarBairros(_spn_cidades.GetSelectedValue(), _spn_uf.GetSelectedDisplay(), true);
            }
            else
            {
                _dtBairros = MD_Bairro.BuscarBairros("", "", true);
            }
            _spn_bairros.ConfiguraSpinner(this, Resource.Layout.spinner_item_dropdown, Resource.Layout.spinner_item, _dtBairros);
            _spn_bairros.SetDisplayColumn("DSBAIR");
            _spn_bairros.SetValueColumn("CDBAIR");

            //Seleciona o bairro na spinner
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros && _cliProspec.Bairro != null && !_cliProspec.Bairro.IsEmpty)
            {
                // The stored neighbourhood is restored only in neighbourhood-table mode and only
                // when the model has a non-empty neighbourhood.
                _spn_bairros.SetSelectedValue(_cliProspec.Bairro.Codigo);
            }
        }

        /// <summary>
        /// Dispatches by _acao. INCLUIR and EDITAR share the validate-and-save task, EXCLUIR asks
        /// before deleting, and VISUALIZAR does nothing.
        /// </summary>
        private void Confirmar()
        {
            if (_acao == ENN_AcaoDireito.INCLUIR)
            {
                RealizaInclusaoAtualizacao();
            }
            else if (_acao == ENN_AcaoDireito.EDITAR)
            {
                RealizaInclusaoAtualizacao();
            }
            else if (_acao == ENN_AcaoDireito.EXCLUIR)
            {
                RealizaExclusao();
            }
        }
        private void RealizaInclusaoAtualizacao()
        {
            // Starts the save task with PostPostInclusaoAtualizacao as its completion callback.
            new AST_ValidaGravaCamposCadastro(this) { OnPosPostExecute = PostPostInclusaoAtualizacao }.Execute();
        }
        /// <summary>
        /// result is the bool returned by the save task. On success the action is logged with the
        /// customer code and the screen closes with Ok. The toast word is picked by action: INCLUIR
        /// gives "incluído" and EDITAR gives "alterado".
        /// </summary>
        private void PostPostInclusaoAtualizacao(int idAsyncTask, object result)
        {
            if (!(bool)result)
            {
                ShowToast("Ocorreu um erro ao tentar persistir dados do cliente em prospecção!", ToastLength.Long);
                return;
            }

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CLIENTE_PROSPECCAO, _acao, "SUCESSO CLIENTE PROSPECÇÂO: " + _cliProspec.Codigo);
            FechaActivity(Result.Ok);
            ShowToast("Cliente em Prospecção " +
                      (_acao == ENN_AcaoDireito.INCLUIR ? "incluído" :
                       _acao == ENN_AcaoDireito.EDITAR ? "alterado" :
                       "excluído") +
                      " com sucesso!", ToastLength.Short);
        }
        private void RealizaExclusao()
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente excluir o cliente em prospecção?", this, eSim: (b, c) => Excluir());
        }
        /// <summary>
        /// Delete runs on the UI thread, and a positive count is taken as success. The screen
        /// closes only after the user dismisses the success message.
        /// </summary>
        private void Excluir()
        {
            if (_cliProspec.Delete() > 0)
            {
                Ldx_AlertDialog.Informacao(msgInfo: "Cliente em prospecção excluído com sucesso",
                                           context: this,
                                           eOk: (b, c) => FechaActivity(Result.Ok));
            }
            else
            {
                Ldx_AlertDialog.Alerta("Erro ao excluir cliente em prospecção.", this, null, false);
            }
        }
        /// <summary>
        /// Sets the result the caller receives in its OnActivityResult, then finishes.
        /// </summary>
        private void FechaActivity(Result resultado)
        {
            SetResult(resultado);
            Finish();
        }

        /// <summary>
        /// Builds an in-memory table where code and label are both the state string. A blank first
        /// row lets the user leave the UF unchosen, and the required-field check rejects that row
        /// through its whitespace test.
        /// </summary>
        private void PopulaSpinnerUFs()
        {
            var _estados = Resources.GetStringArray(Resource.Array.estadosBrasileiros);
            var _dt = new DataTable();
            _dt.Columns.Add("CDUF");
            _dt.Columns.Add("DSUF");

            //Adiciona um item vazio
            var row = _dt.NewRow();
            row["CDUF"] = "";
            row["DSUF"] = "";
            _dt.Rows.Add(row);

            foreach (var estado in _estados)
            {
                var newRow = _dt.NewRow();
                newRow["CDUF"] = estado;
                newRow["DSUF"] = estado;
                _dt.Rows.Add(newRow);
            }

            _spn_uf.ConfiguraSpinner(this, Resource.Layout.spinner_item_dropdown, Resource.Layout.spinner_item, new Ldx_DbDataTable(_dt));
            _spn_uf.SetDisplayColumn("DSUF");
            _spn_uf.SetValueColumn("CDUF");
        }
        private void CarregaSpinnerMotivo()
        {
            // Motive options come from the model's query. They are shown by DSMOT and stored by
            // CDMOT.
            _spn_motivo.ConfiguraSpinner(this, Resource.Layout.spinner_item_dropdown, Resource.Layout.spinner_item, MD_ClienteProspeccao.SelecionaMotivosClienteProspecao());
            _spn_motivo.SetDisplayColumn("DSMOT");
            _spn_motivo.SetValueColumn("CDMOT");
        }
        /// <summary>
        /// The prospect code travels in the third extra, and the code and action extras carry fixed
        /// values. The result comes back through OnActivityResult and ProcessaActivityResult.
        /// </summary>
        private void AbreAddCliente()
        {
            Intent _intent = new Intent(this, typeof(AC_CadastroCliente));

            _intent.PutExtra("com.landix.flex.AC_CadastroCliente.INTENT_E_COD_CLIENTE", "-1");
            _intent.PutExtra("com.landix.flex.AC_CadastroCliente.INTENT_E_IDF_ACAO", 2);
            _intent.PutExtra("com.landix.flex.AC_CadastroCliente.INTENT_E_COD_CLIENTE_PROSPEC", _cliProspec.Codigo); 

            StartActivityForResult(_intent, 1);
        }
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                FechaActivity(Result.Ok);
            }
        }

        #endregion

        #region Controle de Cadastro Flexivel

        /// <summary>
        /// Called on the UI thread for each visible field name the loader publishes, while the
        /// DTCAMPOS cursor rests on that field. Each case marks its tab as used and fills the
        /// matching row. City and neighbourhood switch between a spinner and free text according to
        /// the table-mode parameters.
        /// </summary>
        private bool ExibeCarregaCampo(string campo)
        {
            switch (campo)
            {
                case "CDCLPR":
                    _abaDados = true;
                    ExibeCarregaCampo(
                        campo: _edt_codigo,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_CLIPRO_codigo),
                        txv: FindViewById<TextView>(Resource.Id.TXV_CLIPRO_codigo), 
                        vlrCampo: _cliProspec.Codigo);
                    break;
                case "DSNOME":
                    _abaDados = true;
                    ExibeCarregaCampo(
                        campo: _edt_nome,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_nome),
                        txv: FindViewById<TextView>(Resource.Id.TXV_nome),
                        vlrCampo: _cliProspec.Nome);
                    break;
                case "NUTEL":
                    _abaDados = true;
                    ExibeCarregaCampo(
                        campo: _edt_telefone,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_telefone),
                        txv: FindViewById<TextView>(Resource.Id.TXV_telefone),
                        vlrCampo: _cliProspec.Telefone);
                    break;
                case "NUCEL":
                    _abaDados = true;
                    ExibeCarregaCampo(
                        campo: _edt_celular,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_celular),
                        txv: FindViewById<TextView>(Resource.Id.TXV_celular),
                        vlrCampo: _cliProspec.Celular);
                    break;
                case "DSPRO":
                    _abaDados = true;
                    ExibeCarregaCampo(
                        campo: _edt_prospectado,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_prospectado),
                        txv: FindViewById<TextView>(Resource.Id.TXV_prospectado),
                        vlrCampo: _cliProspec.Prospectado);
                    break;
                case "CDMOT":
                    _abaDados = true;
                    ExibeCarregaCampo(
                        campo: _spn_motivo,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_CLIPRO_motivo),
                        txv: FindViewById<TextView>(Resource.Id.TXV_CLIPRO_motivo),
                        vlrCampo: _cliProspec.CodigoMotivo);
                    break;
                case "DSEND":
                    _abaEndereco = true;
                    ExibeCarregaCampo(
                        campo: _edt_endereco,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_endereco),
                        txv: FindViewById<TextView>(Resource.Id.TXV_endereco),
                        vlrCampo: _cliProspec.Endereco);
                    break;
                case "DSUF":
                    _abaEndereco = true;
                    ExibeCarregaCampo(
                        campo: _spn_uf,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_uf),
                        txv: FindViewById<TextView>(Resource.Id.TXV_uf),
                        vlrCampo: _cliProspec.UF);
                    break;
                case "DSCEP":
                    _abaEndereco = true;
                    ExibeCarregaCampo(
                        campo: _edt_cep,
                        lnl: FindViewById<LinearLayout>(Resource.Id.LNL_cep),
                        txv: FindViewById<TextView>(Resource.Id.TXV_cep),
                        vlrCampo: _cliProspec.Cep);
                    break;
                case "DSCID":
                    _abaEndereco = true;
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        ExibeCarregaCampo(
                            campo: _spn_cidades,
                            lnl: FindViewById<LinearLayout>(Resource.Id.LNL_SPN_CLIPRO_idCidade),
                            txv: FindViewById<TextView>(Resource.Id.TXV_CLIPRO_idCidade),
                            vlrCampo: _cliProspec.Cidade.Codigo);
                    }
                    else
                    {
                        ExibeCarregaCampo(
                            campo: _edt_cidade,
                            lnl: FindViewById<LinearLayout>(Resource.Id.LNL_cidade),
                            txv: FindViewById<TextView>(Resource.Id.TXV_cidade),
                            vlrCampo: _cliProspec.DescricaoCidade);
                    }

                    break;
                case "DSBAI":
                    _abaEndereco = true;
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                    {
                        ExibeCarregaCampo(
                            campo: _spn_bairros,
                            lnl: FindViewById<LinearLayout>(Resource.Id.LNL_SPN_CLIPRO_idBairro),
                            txv: FindViewById<TextView>(Resource.Id.TXV_CLIPRO_idBairro),
                            vlrCampo: _cliProspec.Bairro.Codigo);
                    }
                    else
                    {
                        ExibeCarregaCampo(
                            campo: _edt_bairro,
                            lnl: FindViewById<LinearLayout>(Resource.Id.LNL_CLIPRO_bairro),
                            txv: FindViewById<TextView>(Resource.Id.TXV_CLIPRO_bairro),
                            vlrCampo: _cliProspec.DescricaoBairro);
                    }

                    break;
                default:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Shows the row and writes the value by widget type. It then applies editability and the
        /// caption from the field-list row the cursor currently points at.
        /// </summary>
        private void ExibeCarregaCampo(View campo, LinearLayout lnl, TextView txv, string vlrCampo)
        {
            lnl.Visibility = ViewStates.Visible;

            // A spinner's selection is set only when it has an adapter, which is why the tab
            // spinners are loaded before the fields.
            if (campo is COB_Spinner && ((Spinner)campo).Adapter != null)
            {
                ((COB_Spinner)campo).SetSelectedValue(vlrCampo);
            }
            else if (campo is EditText)
            {
                ((EditText)campo).Text = vlrCampo;
            }
            else if (campo is Button)
            {
                ((Button)campo).Text = (_cliProspec.IsEmpty ? "-" : vlrCampo);
            }
            else if (campo is CheckBox)
            {
                ((CheckBox)campo).Checked = vlrCampo == "1";
            }
            campo.Enabled = _cadControle.EditaCampoAtual();
            txv.Text = _cadControle.DescricaoCampoAtual();


            // Captions of required fields turn opaque red and gain " *" once. The EndsWith test
            // stops repeated loads from appending it again.
            if (_cadControle.ObrigaCampoAtual())
            {
                txv.SetTextColor(Android.Graphics.Color.Argb(255, 255, 0, 0));
                txv.Text = !txv.Text.EndsWith("*") ? txv.Text + " *" : txv.Text;
            }
        }
        /// <summary>
        /// Maps a required field name to its widget, tab and caption. The caption passed on is the
        /// text shown on screen, including any " *". Unknown names fail.
        /// </summary>
        private bool ValidaCampoObrigatorio(string campo)
        {
            switch (campo)
            {
                case "CDCLPR":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, _edt_codigo, FindViewById<TextView>(Resource.Id.TXV_CLIPRO_codigo).Text);
                case "DSNOME":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, _edt_nome, FindViewById<TextView>(Resource.Id.TXV_nome).Text);
                case "NUTEL":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, _edt_telefone, FindViewById<TextView>(Resource.Id.TXV_telefone).Text);
                case "NUCEL":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, _edt_celular, FindViewById<TextView>(Resource.Id.TXV_celular).Text);
                case "DSPRO":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, _edt_prospectado, FindViewById<TextView>(Resource.Id.TXV_prospectado).Text);
                case "CDMOT":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, _spn_motivo, FindViewById<TextView>(Resource.Id.TXV_CLIPRO_motivo).Text);
                case "DSEND":
                    return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, _edt_endereco, FindViewById<TextView>(Resource.Id.TXV_endereco).Text);
                case "DSUF":
                    return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, _spn_uf, FindViewById<TextView>(Resource.Id.TXV_uf).Text);
                case "DSCEP":
                    return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, _edt_cep, FindViewById<TextView>(Resource.Id.TXV_cep).Text);
                case "DSCID":
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                        return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, _spn_cidades, FindViewById<TextView>(Resource.Id.TXV_CLIPRO_idCidade).Text);
                    else
                        return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, _edt_cidade, FindViewById<TextView>(Resource.Id.TXV_cidade).Text);
                case "DSBAI":
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                        return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, _spn_bairros, FindViewById<TextView>(Resource.Id.TXV_CLIPRO_idBairro).Text);
                    else
                        return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, _edt_bairro, FindViewById<TextView>(Resource.Id.TXV_CLIPRO_bairro).Text);
                default:
                    return false;
            }
        }
        /// <summary>
        /// A spinner counts as filled only with a selection at a non-negative position and a
        /// non-blank label. Text boxes are trimmed, buttons must not show the "-" placeholder, and
        /// check boxes always pass. On failure the tab is switched, the widget focused and a
        /// blank-field dialog shown.
        /// </summary>
        private bool ValidaCampoPreenchido(string tituloAba, View campo, string tituloCampo)
        {
            if (campo is COB_Spinner)
            {
                COB_Spinner spn = (COB_Spinner)campo;
                if (spn.IsSelected() && spn.SelectedItemPosition >= 0 && !string.IsNullOrWhiteSpace(spn.GetSelectedDisplay()))
                {
                    return true;
                }
            }
            else if (campo is EditText)
            {
                if (((EditText)campo).Text.Trim() != "")
                {
                    return true;
                }
            }
            else if (campo is Button)
            {
                if (((Button)campo).Text.Trim() != "-")
                {
                    return true;
                }
            }
            else if (campo is CheckBox)
            {
                return true;
            }

            tbh_principal.SetCurrentTabByTag(tituloAba);
            campo.RequestFocus();

            Ldx_AlertDialog.CampoBranco(tituloCampo, this);

            return false;
        }
        /// <summary>
        /// Copies one widget value into _cliProspec. CDCLPR and unknown names fall to the default
        /// and change nothing. Returning false makes the save task stop with a message naming the
        /// current field.
        /// </summary>
        private bool AtualizaPropriedadeModelo(string campo)
        {
            switch (campo)
            {
                case "DSNOME":
                    _cliProspec.Nome = _edt_nome.Text;
                    return true;
                case "NUTEL":
                    // Phone masks are stripped, so "(11) 9876-5432" becomes "1198765432".
                    _cliProspec.Telefone = new Ldx_Object(_edt_telefone.Text).RemoveChars('(', ' ', ')', '-').AsString;
                    return true;
                case "NUCEL":
                    _cliProspec.Celular = new Ldx_Object(_edt_celular.Text).RemoveChars('(', ' ', ')', '-').AsString;
                    return true;
                case "DSPRO":
                    _cliProspec.Prospectado = _edt_prospectado.Text;
                    return true;
                case "CDMOT":
                    _cliProspec.CodigoMotivo = _spn_motivo.GetSelectedValue();
                    return true;
                case "DSEND":
                    _cliProspec.Endereco = _edt_endereco.Text;
                    return true;
                case "DSUF":
                    // A disabled UF spinner leaves the stored UF untouched.
                    if (_spn_uf.Enabled)
                    {
                        _cliProspec.UF = _spn_uf.GetSelectedValue();
                    }
                    return true;
                case "DSCEP":
                    _cliProspec.Cep = _edt_cep.Text;
                    return true;
                case "DSCID":
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        if (_spn_cidades.Enabled)
                        {
                            // The city is resolved from the selected city code and UF code. An
                            // empty result is rejected only when the current field-list row marks
                            // it required; otherwise the empty city is stored.
                            var _cid = new MD_Cidade(_spn_cidades.GetSelectedValue(), _spn_uf.GetSelectedValue());
                            if (_cid.IsEmpty && _cadControle.ObrigaCampoAtual()) return false;

                            _cliProspec.Cidade = _cid;
                        }
                    }
                    else
                    {
                        _cliProspec.DescricaoCidade = _edt_cidade.Text;
                    }

                    return true;
                case "DSBAI":
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                    {
                        if (_spn_bairros.Enabled)
                        {
                            // The neighbourhood is resolved from the neighbourhood, city and UF
                            // codes. The same required-only rejection applies.
                            var _bair = new MD_Bairro(_spn_bairros.GetSelectedValue(), _spn_cidades.GetSelectedValue(), _spn_uf.GetSelectedValue());

                            if (_bair.IsEmpty && _cadControle.ObrigaCampoAtual()) return false;

                            _cliProspec.Bairro = _bair;
                        }
                    }
                    else
                    {
                        _cliProspec.DescricaoBairro = _edt_bairro.Text;
                    }

                    return true;
                default:
                    return true;
            }
        }
        private void ExecutaControlaExibicaoCampos()
        {
            // Starts the field loader. Its progress dialog stays up until OnPostExecute.
            var controleCampos = new AST_ControleCamposCadastro(this);
            controleCampos.Execute();
        }

        //Async Task
        private class AST_ControleCamposCadastro : Ldx_AsyncTask<int, string, bool>
        {
            /// <summary>
            /// Loader task. The background side walks the field list and publishes names, following
            /// each PublishProgress with Pause. The UI handler calls Continue after handling each
            /// step, so the cursor stays on the row being filled.
            /// </summary>
            private AC_CadastroClienteProspeccao _acCadastro;

            public AST_ControleCamposCadastro(AC_CadastroClienteProspeccao ac)
            {
                _acCadastro = ac;
            }
            /// <summary>
            /// Message shown when the background pass returns false.
            /// </summary>
            private string _msgResult = "";
            protected override void OnPreExecute()
            {
                _acCadastro.ProgressDialogShow("Configurando cadastro...").Show();
                base.OnPreExecute();
            }
            /// <summary>
            /// Tabs are added only after the first full pass, because that pass sets _abaDados and
            /// _abaEndereco. Later reruns from RemontaTela only refresh the subtitle.
            /// </summary>
            protected override void OnPostExecute(bool result)
            {
                _acCadastro.ProgressDialogHide();

                if (!result)
                {
                    _acCadastro.ExibeDialogAlerta(_msgResult, true);
                    return;
                }

                if (!_acCadastro._cadastroFlexivelCarregado)
                {
                    _acCadastro._cadastroFlexivelCarregado = true;
                    _acCadastro.AdicionaAbas();
                    _acCadastro.tbh_principal.Visibility = ViewStates.Visible;
                }

                _acCadastro.ControlaTituloSecundario();
                base.OnPostExecute(result);
            }
            /// <summary>
            /// Runs on the UI thread. The two marker strings load the tab spinners; any other value
            /// is treated as a field name.
            /// </summary>
            protected override void OnProgressUpdate(string values)
            {
                if (values == "LOAD_ABA_INFOS")
                {
                    _acCadastro.CarregaAbaInfos();
                    Continue();
                    return;
                }
                if (values == "LOAD_ABA_END")
                {
                    _acCadastro.CarregaAbaEndereco();
                    Continue();
                    return;
                }

                if (_acCadastro.ExibeCarregaCampo(values))
                {
                    Continue();
                }
            }

            /// <summary>
            /// Order: the general tab spinner, the address tab spinners, then each visible row of
            /// DTCAMPOS from the first. An empty field list returns false with a message instead of
            /// showing an empty form.
            /// </summary>
            protected override bool RunInBackground(int[] @params)
            {
                PublishProgress("LOAD_ABA_INFOS");
                Pause();
                PublishProgress("LOAD_ABA_END");
                Pause();

                if (!_acCadastro._cadControle.DTCAMPOS.IsEmpty)
                {
                    // First moves to the first row, and the do-while visits each row until Next
                    // returns false.
                    _acCadastro._cadControle.DTCAMPOS.First();
                    do
                    {
                        if (_acCadastro._cadControle.VisibilidadeCampoAtual())
                        {
                            PublishProgress(_acCadastro._cadControle.NomeCampoAtual());

                            Pause();
                        }

                    } while (_acCadastro._cadControle.DTCAMPOS.Next());
                }
                else
                {
                    _msgResult = "Não foram encontrados campos de cadastro para este formulário!";
                    return false;
                }

                return true;
            }
        }

        //Async Task valida cadastro de cliente
        private class AST_ValidaGravaCamposCadastro : Ldx_AsyncTask<int, string, bool>
        {
            /// <summary>
            /// Save task. _lockValidacao selects the UI handler branch: true runs validation
            /// (required or conformity), false copies widget values into the model. The background
            /// code sets it before each pass, so the passes must stay in sequence.
            /// </summary>
            private AC_CadastroClienteProspeccao _acCadastro;
            private bool _lockValidacao;
            public AST_ValidaGravaCamposCadastro(AC_CadastroClienteProspeccao ac)
            {
                _acCadastro = ac;
            }

            protected override void OnPreExecute()
            {
                _acCadastro.ProgressDialogShow("Validando formulário...").Show();
                base.OnPreExecute();
            }
            /// <summary>
            /// Only a true result reaches base.OnPostExecute. A false result shows a generic save
            /// error.
            /// </summary>
            protected override void OnPostExecute(bool result)
            {
                _acCadastro.ProgressDialogHide();

                if (!result)
                {
                    _acCadastro.ExibeDialogAlerta("Ocorreu um erro ao tentar gravar o cadastro!", false);
                    return;
                }

                base.OnPostExecute(result);
            }
            protected override void OnProgressUpdate(string values)
            {
                if (_lockValidacao)
                {
                    //Valida conformidade de campos que precisam ser validados diferente.
                    if (values == "VAL_CONFORMIDADE")
                    {
                        // On failure the task is cancelled, and ValidaConformidadeCampos has
                        // already shown its own alert.
                        if (_acCadastro.ValidaConformidadeCampos())
                        {
                            Continue();
                        }
                        else
                        {
                            CancelaExecucao();
                        }
                        return;
                    }

                    if (_acCadastro.ValidaCampoObrigatorio(values))
                    {
                        Continue();
                    }
                    else
                    {
                        CancelaExecucao();
                    }
                }
                else
                {
                    //Atualiza campos da propriedade
                    if (_acCadastro.AtualizaPropriedadeModelo(values))
                    {
                        Continue();
                    }
                    else
                    {
                        CancelaExecucao(values);
                    }
                }
            }
            /// <summary>
            /// Three passes run in order before any database write: required fields, model update,
            /// then CEP conformity.
            /// </summary>
            protected override bool RunInBackground(int[] @params)
            {
                if (!ValidaCamposObrigatorios())
                {
                    return false;
                }
                if (!AtualizaControleCadastro())
                {
                    return false;
                }

                // Conformity is a single step. It is published with the lock set, so the UI
                // handler validates instead of writing to the model.
                _lockValidacao = true;
                PublishProgress("VAL_CONFORMIDADE");
                Pause();
                _lockValidacao = false;

                //Transação de incluir/editar cliente
                if (_acCadastro._acao == ENN_AcaoDireito.INCLUIR)
                {
                    //Seta equipe do usuario que criou o cliente em prospecção
                    _acCadastro._cliProspec.Equipe = new MD_Equipe(MDN_GlobalVars.Usuario.Equipe.Codigo);

                    if (_acCadastro._cliProspec.Insert() <= 0)
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CLIENTE_PROSPECCAO, _acCadastro._acao, "ERRO PROSPECÇÃO: " + _acCadastro._cliProspec.Codigo);
                        return false;
                    }
                }
                else if (_acCadastro._acao == ENN_AcaoDireito.EDITAR)
                {
                    // Reloads the stored record by code. An empty record or one flagged as deleted
                    // aborts the update.
                    var cliProspTemp = new MD_ClienteProspeccao(_acCadastro._cliProspec.Codigo);

                    if (cliProspTemp.IsEmpty || cliProspTemp.IdfIncluidoAlteradoExcluido == ENN_StatusRegistro.EXCLUIDO)
                    {
                        return false;
                    }

                    if (_acCadastro._cliProspec.Update() <= 0)
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CLIENTE_PROSPECCAO, _acCadastro._acao, "ERRO PROSPECÇÃO: " + _acCadastro._cliProspec.Codigo);
                        return false;
                    }
                }

                return true;
            }
            /// <summary>
            /// Filters the cursor to required rows and publishes each of them. A failing field
            /// cancels the task from the UI handler, so this method itself always returns true. The
            /// filter is cleared afterwards so later passes see every field.
            /// </summary>
            private bool ValidaCamposObrigatorios()
            {
                _lockValidacao = true;

                //Passa por todos os campos e valida se todos os campos obrigatorios foram selecionados/preenchidos.
                _acCadastro._cadControle.DTCAMPOS.Filter("IDOBRI = '1'");
                if (_acCadastro._cadControle.DTCAMPOS.First())
                {
                    do
                    {
                        if (_acCadastro._cadControle.ObrigaCampoAtual())
                        {
                            PublishProgress(_acCadastro._cadControle.NomeCampoAtual());
                            Pause();
                        }

                    } while (_acCadastro._cadControle.DTCAMPOS.Next());
                }

                _acCadastro._cadControle.DTCAMPOS.Filter("");
                _lockValidacao = false;
                return true;
            }
            /// <summary>
            /// Publishes every field name with the lock off, so each widget value is copied into
            /// the model. The cursor stays on each row while AtualizaPropriedadeModelo reads
            /// ObrigaCampoAtual.
            /// </summary>
            private bool AtualizaControleCadastro()
            {
                _lockValidacao = false;

                //Atualiza todos os campos para propiedade liberada para edição.
                _acCadastro._cadControle.DTCAMPOS.Filter("");
                if (_acCadastro._cadControle.DTCAMPOS.First())
                {
                    do
                    {
                        PublishProgress(_acCadastro._cadControle.NomeCampoAtual());
                        Pause();

                    } while (_acCadastro._cadControle.DTCAMPOS.Next());
                }
                return true;
            }
            /// <summary>
            /// Clears the required-only filter so the next load or save sees all fields, hides the
            /// progress dialog and cancels the task.
            /// </summary>
            private void CancelaExecucao()
            {
                _acCadastro._cadControle.DTCAMPOS.Filter("");
                _acCadastro.ProgressDialogHide();
                Cancel();
            }
            private void CancelaExecucao(string nomeCampo)
            {
                // The alert names the field by the caption of the current cursor row, which is the
                // row whose copy failed.
                var _nomeCampo = _acCadastro._cadControle.DescricaoCampoAtual();
                _acCadastro.ProgressDialogHide();
                Ldx_AlertDialog.Alerta("Não foi possível atualizar o campo " + _nomeCampo, _acCadastro);
                Cancel();
            }
        }

        #endregion
    }
}
