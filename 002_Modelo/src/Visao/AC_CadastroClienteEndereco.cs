/*
 * Runs the Android screen that shows, adds, edits and deletes one client address, either as a
 * general address (principal, billing or delivery) or, when launched in delivery-address mode, as
 * a delivery address only. The Intent extras set the current action `_acao`, and that single field
 * then drives which buttons are visible, which fields can be edited, whether validation runs and
 * which persistence call `Confirmar` makes. Setup must run in a fixed order: find the views, read
 * the extras, fill the UF spinner, lay out and lock the fields, show the stored data, and only
 * then attach the event handlers. When the global parameters `IdfUtilizaTabCidade` and
 * `IdfUtilizaTabBairros` are on, city and neighbourhood come from spinners that cascade from the
 * UF. When they are off, those values are typed as free text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Portrait only, and it declares orientation and screen-size changes as handled, so Android
    /// does not recreate the activity on those changes and `_acao` plus any typed text survive
    /// them.
    /// </summary>
    [Activity(Label = "Cadastro de Endereço", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_CadastroClienteEndereco : ACN_Base
    {
        /// <summary>
        /// Int extra holding an `ENN_AcaoDireito` value; it is read only when the delivery-address
        /// extra is absent or empty.
        /// </summary>
        public const string EXTRA_ACAO = "AC_CadastroClienteEndereco_EXTRA_ACAO";
        /// <summary>
        /// String code of the existing address to load when the action is anything other than
        /// `INCLUIR`.
        /// </summary>
        public const string EXTRA_CODIGO_ENDERECO = "AC_CadastroClienteEndereco_EXTRA_CODIGO_ENDERECO";
        /// <summary>
        /// String code of the client that a new address will belong to; it is read only for
        /// inclusions.
        /// </summary>
        public const string EXTRA_CODIGO_CLIENTE = "AC_CadastroClienteEndereco_EXTRA_CODIGO_CLIENTE";
        /// <summary>
        /// Used in both directions: as input, "0" means a new delivery address and any other
        /// non-empty code means edit that delivery address; as output, `FechaActivity` returns the
        /// saved address code under this same key.
        /// </summary>
        public const string EXTRA_CODIGO_ENDERECO_ENTREGA = "AC_CadastroClienteEndereco_EXTRA_CODIGO_ENDERECO_ENTREGA";
        #region Variaveis
        /// <summary>
        /// Current screen mode; it is changed by the edit, delete and cancel buttons and then
        /// applied with `RemontaTela`.
        /// </summary>
        private ENN_AcaoDireito _acao;
        /// <summary>
        /// Set only for inclusions; `RealizaInclusao` attaches it to the newly created address.
        /// </summary>
        private MD_Cliente _cliente;
        /// <summary>
        /// Loaded from the Intent code for every action except inclusion, and created in
        /// `RealizaInclusao`; it is null while an inclusion is still unsaved, which makes
        /// `ExibeDadosClienteEnderecoTela` a no-op.
        /// </summary>
        private MD_ClienteEnderecos _clienteEndereco;
        /// <summary>
        /// Last city query result bound to `_spn_cidades`; it is replaced each time the UF changes.
        /// </summary>
        private Ldx_DbDataTable _dtCidades;
        /// <summary>
        /// Last neighbourhood query result bound to `_spn_bairros`; it is replaced each time the
        /// city changes.
        /// </summary>
        private Ldx_DbDataTable _dtBairros;
        //Endereco Entrega
        bool enderecoEntrega = false;
        /// <summary>
        /// Text of the confirmation shown by `OnBackPressed` while including or editing.
        /// </summary>
        private String msgAlerta = "";
        //
        #region Componentes de tela
        //Radio Buttons de Tipo de Endereço
        private RadioButton _rbt_principal;
        private RadioButton _rbt_cobranca;
        private RadioButton _rbt_entrega;

        //EditTexts
        private EditText _edt_endereco;
        private EditText _edt_numero;
        private EditText _edt_complemento;
        private EditText _edt_referencia;
        private EditText _edt_telefone;
        private EditText _edt_fax;

        //LinearLayout
        #region Cidade(s)
        private COB_Spinner _spn_uf;
        private LinearLayout _lnl_cidade;
        /// <summary>
        /// Visible only when `IdfUtilizaTabCidade` is on; otherwise `_edt_cidade` takes the city as
        /// free text.
        /// </summary>
        private COB_Spinner _spn_cidades;
        private EditText _edt_cidade;
        #endregion
        #region Bairro(s)
        private LinearLayout _lnl_bairro;
        /// <summary>
        /// Visible only when `IdfUtilizaTabBairros` is on; otherwise `_edt_bairro` takes the
        /// neighbourhood as free text.
        /// </summary>
        private COB_Spinner _spn_bairros;
        private EditText _edt_bairro;
        private EditText _edt_cep;
        #endregion

        //Checkbox
        private CheckBox _ckb_enderecoPadrao;

        //Botoes da Tela
        private LinearLayout _lnl_botoes;
        /// <summary>
        /// Visibility of these four buttons is decided only in `Exibe_OcultaCamposTela`, from the
        /// action, the user's rights and the delivery mode.
        /// </summary>
        private ImageButton ibt_editar;
        private ImageButton ibt_excluir;
        private ImageButton ibt_cancelar;
        private ImageButton ibt_confirmar;
        #endregion
        #endregion

        #region Eventos
        #region Activity
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // All screen setup happens here once; the activity does not restore anything from the
            // saved-state bundle.
            IniciaActivity();
        }//OnCreate
        #endregion

        #region Botoes
        /// <summary>
        /// The layout is rebuilt before the data is shown again, so the fields are already enabled
        /// when they are refilled from `_clienteEndereco`.
        /// </summary>
        private void btn_editar_click(object sender, EventArgs e)
        {
            _acao = ENN_AcaoDireito.EDITAR;                                     //Muda a ação para a tela
            RemontaTela();                                                      //Faz o layout da tela ficar de acordo com a nova ação
            ExibeDadosClienteEnderecoTela();                                    //Exibe os dados do endereço
        }

        private void btn_confirmar_click(object sender, EventArgs e)
        {
            Confirmar();                                                        //Confirma Inclusão ou Atualização
        }

        /// <summary>
        /// Validation passes straight through for `EXCLUIR`, so `Confirmar` goes directly to the
        /// delete confirmation dialog. If the user declines, the screen stays in `EXCLUIR` layout
        /// with only the delete button visible.
        /// </summary>
        private void btn_excluir_click(object sender, EventArgs e)
        {
            _acao = ENN_AcaoDireito.EXCLUIR;                                    //Muda a ação para a tela
            RemontaTela();                                                      //Faz o layout da tela ficar de acordo com a nova ação
            Confirmar();                                                        //Confirma a exclusão
        }

        /// <summary>
        /// Typed changes are discarded because `_clienteEndereco` is written only on confirm;
        /// refilling the fields from it restores the stored values.
        /// </summary>
        private void btn_cancelar_click(object sender, EventArgs e)
        {
            _acao = ENN_AcaoDireito.VISUALIZAR;                                 //Muda a ação para a tela
            RemontaTela();                                                      //Faz o layout da tela ficar de acordo com a nova ação
            ExibeDadosClienteEnderecoTela();                                    //Exibe os dados do endereço
        }
        #endregion

        #region Spinners
        /// <summary>
        /// Reloads neighbourhoods for the newly selected city, but only when neighbourhoods come
        /// from a table.
        /// </summary>
        private void _spn_cidades_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                PopulaSpinnerBairros();
        }

        /// <summary>
        /// Changing the UF reloads the city list. It also rebinds the neighbourhood spinner to a
        /// null table, so neighbourhoods of the previous city are no longer offered until a city is
        /// chosen.
        /// </summary>
        private void _spn_uf_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade || MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
            {
                PopulaSpinnerCidades();

                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                    _spn_bairros.ConfiguraSpinner(this,
                                                  Resource.Layout.SpinnerItem,
                                                  Resource.Layout.SpinnerDropDownItem,
                                                  null);
            }
        }
        #endregion
        #endregion

        #region Métodos

        #region BackPressed
        /// <summary>
        /// Leaving while including or editing asks for confirmation with `msgAlerta`, and the base
        /// back action runs only if the user accepts; in any other mode the screen closes at once.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_acao == ENN_AcaoDireito.EDITAR || _acao == ENN_AcaoDireito.INCLUIR)
                Ldx_AlertDialog.Confirmar(msgAlerta,
                                          this,
                                          (b, c) => { base.OnBackPressed(); },
                                          null,
                                          false);
            else
                base.OnBackPressed();
        }
        #endregion

        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the unread-message indicator for the address module every time the screen
            // returns to the foreground.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.CADASTRO_ENDERECO, null);
        }

        #region MetodosPrivados
        private void IniciaActivity()
        {
            // The layout must be inflated before `CarregaComponentesVisuais` looks up its views;
            // every later step relies on those fields.
            this.SetContentView(Resource.Layout.AC_CadastroClienteEndereco);
            CarregaComponentesVisuais();

            //TextView
            this.GetTextView(Resource.Id.tv_tituloCadClienteCabecalho).Text = "Cadastro de Endereço";
            // Reads the extras before any layout step, because `_acao` and `enderecoEntrega` drive
            // button visibility, field locking and whether data is shown.
            CarregaExtras();

            // UFs are loaded before the data is displayed, so `SetSelectedValue` can find the
            // stored UF.
            PopulaSpinnerUFs();
            Exibe_OcultaCamposTela();
            BloqueiaOuLiberaCampos();
            // An inclusion has no stored address to show, so its fields start empty.
            if (_acao != ENN_AcaoDireito.INCLUIR)
            {
                ExibeDadosClienteEnderecoTela();
            }

            // Handlers are attached only after the initial data is shown. For that reason
            // `ExibeDadosClienteEnderecoTela` fills the city and neighbourhood spinners itself
            // when they are empty, instead of relying on the selection events.
            CarregaEventosComponentes();

            // This runs after `Exibe_OcultaCamposTela`, so on first display this text replaces the
            // delivery message set there; the next `RemontaTela` sets that message again.
            msgAlerta = "Tem certeza de que deseja cancelar a " + (_acao == ENN_AcaoDireito.INCLUIR ? "inclusão" : "alteração") + " do endereço?";
        }
        #region CarregaParametrosIntent
        /// <summary>
        /// Picks the mode and the model object from the Intent. A non-empty delivery code switches
        /// to delivery mode: "0" means including for the client from `EXTRA_CODIGO_CLIENTE`, and
        /// any other code means editing that address.
        /// </summary>
        private void CarregaExtras()
        {
            String codigoEnderecoEntrega = Intent.GetStringExtra(EXTRA_CODIGO_ENDERECO_ENTREGA);

            if ((codigoEnderecoEntrega != null) && (codigoEnderecoEntrega.Length > 0))
            {
                // The value "0" is a reserved marker meaning "new delivery address", not a real
                // address code.
                if (codigoEnderecoEntrega == "0")
                {
                    _acao = ENN_AcaoDireito.INCLUIR;
                    _cliente = new MD_Cliente(Intent.GetStringExtra(EXTRA_CODIGO_CLIENTE));
                }
                else
                {
                    _acao = ENN_AcaoDireito.EDITAR;
                    _clienteEndereco = new MD_ClienteEnderecos(codigoEnderecoEntrega);
                }
                enderecoEntrega = true;
            }
            else
            {
                // Defaults to -1 when the extra is missing; that value is cast straight to
                // `ENN_AcaoDireito`. Any value other than `INCLUIR` then loads an address from
                // `EXTRA_CODIGO_ENDERECO`.
                int resultadoAcao = Intent.GetIntExtra(EXTRA_ACAO, -1);
                _acao = (ENN_AcaoDireito)resultadoAcao;
                if (_acao != ENN_AcaoDireito.INCLUIR)
                {
                    String resultado = Intent.GetStringExtra(EXTRA_CODIGO_ENDERECO);
                    _clienteEndereco = new MD_ClienteEnderecos(resultado);
                }
                else
                {
                    String resultado = Intent.GetStringExtra(EXTRA_CODIGO_CLIENTE);
                    _cliente = new MD_Cliente(resultado);
                }
            }
        }//CarregaParametrosIntent
        #endregion

        #region CarregaComponentesVisuais
        /// <summary>
        /// Binds every view field; this must run before any other method touches them.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            this.GetFrameLayout(Resource.Id.lnSuperiorModulo).Visibility = ViewStates.Visible;
            // The message button opens the messages module in the context of the address module.
            this.GetImageButton(Resource.Id.btnEnviaMsg).Click += (object sender, EventArgs e) => { AbreModuloMensagens(EN_Modulos.CADASTRO_ENDERECO, null); };

            _rbt_principal = FindViewById<RadioButton>(Resource.Id.rbt_enderecoPrincipal);
            _rbt_cobranca = FindViewById<RadioButton>(Resource.Id.rbt_enderecoCobranca);
            _rbt_entrega = FindViewById<RadioButton>(Resource.Id.rbt_enderecoEntrega);
            _edt_endereco = FindViewById<EditText>(Resource.Id.edt_descricao);
            _edt_numero = FindViewById<EditText>(Resource.Id.edt_numero);
            _edt_complemento = FindViewById<EditText>(Resource.Id.edt_complemento);
            _edt_referencia = FindViewById<EditText>(Resource.Id.edt_referencia);
            _spn_uf = GetCobSpinner(Resource.Id.cob_spn_uf);
            _lnl_cidade = FindViewById<LinearLayout>(Resource.Id.lnl_cidade);
            _spn_cidades = GetCobSpinner(Resource.Id.cob_spn_cidades);
            _edt_cidade = FindViewById<EditText>(Resource.Id.edt_cidade);
            _lnl_bairro = FindViewById<LinearLayout>(Resource.Id.lnl_bairro);
            _spn_bairros = GetCobSpinner(Resource.Id.cob_spn_bairros);
            _edt_bairro = FindViewById<EditText>(Resource.Id.edt_bairro);
            _edt_cep = FindViewById<EditText>(Resource.Id.edt_cep);
            _edt_telefone = FindViewById<EditText>(Resource.Id.edt_telefone);
            _edt_fax = FindViewById<EditText>(Resource.Id.edt_fax);
            _ckb_enderecoPadrao = (CheckBox)FindViewById(Resource.Id.ckb_enderecoPadrao);
            ibt_editar = FindViewById<ImageButton>(Resource.Id.ibt_editarCadClienteEndereco);
            ibt_excluir = FindViewById<ImageButton>(Resource.Id.ibt_excluirCadClienteEndereco);
            ibt_cancelar = FindViewById<ImageButton>(Resource.Id.ibt_cancelarCadClienteEndereco);
            ibt_confirmar = FindViewById<ImageButton>(Resource.Id.ibt_confirmarCadClienteEndereco);
            _lnl_botoes = FindViewById<LinearLayout>(Resource.Id.lnl_botoesCadClienteEndereco);
        }//CarregaComponentesVisuais
        #endregion

        #region CarregaEventosComponentes
        /// <summary>
        /// Attaches the cascade handlers (UF to city, city to neighbourhood) and the four action
        /// buttons.
        /// </summary>
        private void CarregaEventosComponentes()
        {
            _spn_uf.ItemSelected += _spn_uf_ItemSelected;
            _spn_cidades.ItemSelected += _spn_cidades_ItemSelected;
            ibt_editar.Click += new EventHandler(btn_editar_click);
            ibt_excluir.Click += new EventHandler(btn_excluir_click);
            ibt_cancelar.Click += new EventHandler(btn_cancelar_click);
            ibt_confirmar.Click += new EventHandler(btn_confirmar_click);
        }//CarregaEventosComponentes
        #endregion

        #region RemontaTela
        /// <summary>
        /// Re-applies button visibility and field locking for the current `_acao`; it is called
        /// after each mode change.
        /// </summary>
        private void RemontaTela()
        {
            Exibe_OcultaCamposTela();
            BloqueiaOuLiberaCampos();
        }//RemontaTela
        #endregion

        #region Exibe_OcultaCamposTela
        /// <summary>
        /// Later blocks overwrite earlier ones, so their order decides the result. Example:
        /// `VISUALIZAR` without the Edit right but with the Delete right leaves confirm and cancel
        /// hidden and edit and delete visible. Delivery mode is applied last and wins over
        /// everything.
        /// </summary>
        private void Exibe_OcultaCamposTela()
        {
            // Only hides the unused input; since the parameters are global, the other control
            // keeps its layout visibility.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                _edt_cidade.Visibility = ViewStates.Gone;
            else
                _spn_cidades.Visibility = ViewStates.Gone;
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                _edt_bairro.Visibility = ViewStates.Gone;
            else
                _spn_bairros.Visibility = ViewStates.Gone;

            // View mode shows only edit and delete; include mode shows only confirm.
            if (_acao == ENN_AcaoDireito.VISUALIZAR)
            {
                ibt_confirmar.Visibility = ViewStates.Gone;
                ibt_cancelar.Visibility = ViewStates.Gone;

                ibt_editar.Visibility = ViewStates.Visible;
                ibt_excluir.Visibility = ViewStates.Visible;
            }

            if (_acao == ENN_AcaoDireito.INCLUIR)
            {
                ibt_confirmar.Visibility = ViewStates.Visible;
                ibt_cancelar.Visibility = ViewStates.Gone;

                ibt_editar.Visibility = ViewStates.Gone;
                ibt_excluir.Visibility = ViewStates.Gone;
            }

            // Rights are looked up for the user's profile on the address module each time the
            // layout is rebuilt.
            MDN_Direitos direitos = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_ENDERECO));

            #region Editar
            // Without the Edit right, confirm and cancel are hidden for every action, including
            // `INCLUIR`, unless delivery mode later shows confirm again.
            if (direitos.Edit)
            {
                if (_acao == ENN_AcaoDireito.EDITAR)
                {
                    ibt_confirmar.Visibility = ViewStates.Visible;
                    ibt_cancelar.Visibility = ViewStates.Visible;

                    ibt_editar.Visibility = ViewStates.Gone;
                    ibt_excluir.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                ibt_confirmar.Visibility = ViewStates.Gone;
                ibt_cancelar.Visibility = ViewStates.Gone;
            }
            #endregion

            #region Excluir
            // Without the Delete right, the delete button is hidden whatever the action is.
            if (direitos.Del)
            {
                if (_acao == ENN_AcaoDireito.EXCLUIR)
                {
                    ibt_confirmar.Visibility = ViewStates.Gone;
                    ibt_cancelar.Visibility = ViewStates.Gone;

                    ibt_editar.Visibility = ViewStates.Gone;
                    ibt_excluir.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                ibt_excluir.Visibility = ViewStates.Gone;
            }
            #endregion

            //Endereco de Entrega
            if (enderecoEntrega)
            {
                // Delivery mode always shows only confirm. It fixes the type to delivery by hiding
                // the other radio buttons, and hides the default-address checkbox, which makes
                // `AtualizaDadosInstanciaClienteEndereco` store the default flag as false.
                ibt_confirmar.Visibility = ViewStates.Visible;
                ibt_cancelar.Visibility = ViewStates.Gone;

                ibt_editar.Visibility = ViewStates.Gone;
                ibt_excluir.Visibility = ViewStates.Gone;

                this._rbt_principal.Visibility = ViewStates.Gone;
                this._rbt_cobranca.Visibility = ViewStates.Gone;
                this._rbt_entrega.Checked = true;
                this._edt_endereco.RequestFocus();

                // Replaces the back-press confirmation so the user is told the delivery address
                // will not be saved.
                msgAlerta = "O endereço de entrega não será cadastrado.\n\nDeseja realmente continuar?";
                this._ckb_enderecoPadrao.Visibility = ViewStates.Gone;
            }

        }//Exibe_OcultaCamposTela
        #endregion

        #region ExibeDadosClienteEnderecoTela
        /// <summary>
        /// Copies `_clienteEndereco` into the controls. An unknown address type falls back to
        /// checking the principal radio button.
        /// </summary>
        private void ExibeDadosClienteEnderecoTela()
        {
            if (_clienteEndereco != null)
            {
                //Radio Button do Tipo do Endereço
                switch (_clienteEndereco.TpEndereco)
                {
                    case EN_TipoEndereco.PRINCIPAL:
                        this._rbt_principal.Checked = true;
                        break;
                    case EN_TipoEndereco.COBRANCA:
                        this._rbt_cobranca.Checked = true;
                        break;
                    case EN_TipoEndereco.ENTREGA:
                        this._rbt_entrega.Checked = true;
                        break;
                    default:
                        this._rbt_principal.Checked = true;
                        break;
                }
                this._edt_endereco.Text = _clienteEndereco.Descricao;
                this._spn_uf.SetSelectedValue(_clienteEndereco.UF);
                // The stored CEP is shown with '-' and ' ' removed, so for example "12345-678"
                // appears as "12345678", which matches the exact 8-character rule in validation.
                this._edt_cep.Text = new Ldx_Object(_clienteEndereco.CEP).RemoveChars(new char[] { '-', ' ' }).AsString;
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                {
                    // The city list is normally filled by the UF selection handler. That handler
                    // is not attached during setup, so the list is filled here when empty, and the
                    // neighbourhood spinner is cleared the same way the handler would clear it.
                    if (_spn_cidades.Count == 0)
                    {
                        PopulaSpinnerCidades();

                        if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                            _spn_bairros.ConfiguraSpinner(this,
                                                          Resource.Layout.SpinnerItem,
                                                          Resource.Layout.SpinnerDropDownItem,
                                                          null);
                    }

                    // An empty city code is not selected, which leaves the spinner on its default
                    // entry.
                    if (_clienteEndereco.Cidade.Codigo != "")
                        _spn_cidades.SetSelectedValue(_clienteEndereco.Cidade.Codigo);
                }
                else
                    this._edt_cidade.Text = _clienteEndereco.DescricaoCidade;

                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                {
                    // The neighbourhood list is filled from the city selected just above, when it
                    // has not been filled yet.
                    if (_spn_bairros.Count == 0)
                        PopulaSpinnerBairros();

                    this._spn_bairros.SetSelectedValue(_clienteEndereco.Bairro.Codigo);
                }
                else
                    this._edt_bairro.Text = _clienteEndereco.DescricaoBairro;
                this._edt_telefone.Text = _clienteEndereco.Fone;
                this._edt_fax.Text = _clienteEndereco.Fax;
                this._edt_numero.Text = _clienteEndereco.NumeroEndereco;
                this._edt_complemento.Text = _clienteEndereco.ComplementoEndereco;
                this._edt_referencia.Text = _clienteEndereco.ReferenciaEndereco;
                // The checkbox is hidden in delivery mode, and then the stored default flag is not
                // shown.
                if (this._ckb_enderecoPadrao.Visibility == ViewStates.Visible)
                    this._ckb_enderecoPadrao.Checked = _clienteEndereco.IdfEnderecoPadrao;
            }
        }//ExibeDadosClienteEnderecoTela
        #endregion

        #region BloqueiaOuLiberaCampos
        /// <summary>
        /// View and delete modes make every input read-only; include and edit modes make them all
        /// editable. Both the spinner and the text variant of city and neighbourhood are toggled,
        /// whichever one is visible.
        /// </summary>
        private void BloqueiaOuLiberaCampos()
        {
            if (_acao == ENN_AcaoDireito.EXCLUIR || _acao == ENN_AcaoDireito.VISUALIZAR)
            {
                this._rbt_principal.Enabled = false;
                this._rbt_cobranca.Enabled = false;
                this._rbt_entrega.Enabled = false;
                this._edt_cep.Enabled = false;
                this._edt_cidade.Enabled = false;
                this._edt_bairro.Enabled = false;
                this._edt_endereco.Enabled = false;
                this._edt_numero.Enabled = false;
                this._edt_complemento.Enabled = false;
                this._edt_referencia.Enabled = false;
                this._spn_cidades.Enabled = false;
                this._spn_bairros.Enabled = false;
                this._spn_uf.Enabled = false;
                this._edt_telefone.Enabled = false;
                this._edt_fax.Enabled = false;
                this._ckb_enderecoPadrao.Enabled = false;
            }
            else
            {
                this._rbt_principal.Enabled = true;
                this._rbt_cobranca.Enabled = true;
                this._rbt_entrega.Enabled = true;
                this._edt_cep.Enabled = true;
                this._edt_cidade.Enabled = true;
                this._edt_bairro.Enabled = true;
                this._edt_endereco.Enabled = true;
                this._edt_numero.Enabled = true;
                this._edt_complemento.Enabled = true;
                this._edt_referencia.Enabled = true;
                this._spn_cidades.Enabled = true;
                this._spn_bairros.Enabled = true;
                this._spn_uf.Enabled = true;
                this._edt_telefone.Enabled = true;
                this._edt_fax.Enabled = true;
                this._ckb_enderecoPadrao.Enabled = true;
            }
        }
        #endregion

        #region ValidaCamposObrigatorios
        /// <summary>
        /// Only include and edit are validated; every other action returns true. Checks run in
        /// screen order, and the first failure shows an alert, focuses that field and returns
        /// false.
        /// </summary>
        private bool ValidaCamposObrigatorios()
        {
            if (_acao == ENN_AcaoDireito.INCLUIR || _acao == ENN_AcaoDireito.EDITAR)
            {
                // The address is only checked for being empty, so spaces alone pass; the number
                // field below is trimmed first.
                if (_edt_endereco.Text.Length == 0)
                {
                    Ldx_AlertDialog.CampoBranco("Endereço", this, null, true);
                    this._edt_endereco.RequestFocus();
                    return false;
                }
                if (_edt_numero.Text.Trim().Length == 0)
                {
                    Ldx_AlertDialog.CampoBranco("Número", this, null, true);
                    this._edt_numero.RequestFocus();
                    return false;
                }
                if (!_spn_uf.IsSelected())
                {
                    Ldx_AlertDialog.CampoBranco("UF", this, null, true);
                    this._spn_uf.RequestFocus();
                    return false;
                }
                // The CEP must be exactly 8 characters as typed. For example, "12345678" passes,
                // while "12345-678" (9 characters) is rejected.
                if (_edt_cep.Text.Length != 8)
                {
                    Ldx_AlertDialog.Alerta("CEP inválido", this, null, true, ENN_TipoAlerta.NENHUM);
                    this._edt_cep.RequestFocus();
                    return false;
                }
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                {
                    if (!_spn_cidades.IsSelected())
                    {
                        Ldx_AlertDialog.CampoBranco("Cidade", this, null, true);
                        this._spn_cidades.RequestFocus();
                        return false;
                    }
                }
                else
                {
                    if (_edt_cidade.Text.Length == 0)
                    {
                        Ldx_AlertDialog.CampoBranco("Cidade", this, null, true);
                        this._edt_cidade.RequestFocus();
                        return false;
                    }
                }
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                {
                    if (!_spn_bairros.IsSelected())
                    {
                        Ldx_AlertDialog.CampoBranco("Bairro", this, null, true);
                        this._spn_bairros.RequestFocus();
                        return false;
                    }
                }
                else
                {
                    if (_edt_bairro.Text.Length == 0)
                    {
                        Ldx_AlertDialog.CampoBranco("Bairro", this, null, true);
                        this._edt_bairro.RequestFocus();
                        return false;
                    }
                }
                // Phone is optional, but when filled it must be 10 to 15 characters after removing
                // spaces and must pass `MD_Cliente.ValidacaoTelefone`. For example, "(11)
                // 98765-4321" becomes "(11)98765-4321", which is 14 characters, so it is within
                // the range.
                String telefone = _edt_telefone.Text;
                if (telefone.Length > 0)
                {
                    if (_edt_telefone.Text.Replace(" ", "").Length < 10 || _edt_telefone.Text.Replace(" ", "").Length > 15 || !MD_Cliente.ValidacaoTelefone(telefone))
                    {
                        Ldx_AlertDialog.Alerta("O campo <Telefone> não foi preenchido corretamente (DDD+Número)", this, null, true, ENN_TipoAlerta.NENHUM);
                        this._edt_telefone.RequestFocus();
                        return false;
                    }
                }
                // Fax follows the same optional rule as the phone and reuses the phone alert text.
                telefone = _edt_fax.Text;
                if (telefone.Length > 0)
                {
                    if (_edt_fax.Text.Replace(" ", "").Length < 10 || _edt_fax.Text.Replace(" ", "").Length > 15 || !MD_Cliente.ValidacaoTelefone(telefone))
                    {
                        Ldx_AlertDialog.Alerta("O campo <Telefone> não foi preenchido corretamente (DDD+Número)", this, null, true, ENN_TipoAlerta.NENHUM);
                        this._edt_fax.RequestFocus();
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion
        #region AtualizaDadosInstanciaClienteEndereco
        /// <summary>
        /// Writes every control value into `_clienteEndereco`, which must already exist: it is
        /// created by `RealizaInclusao` or loaded in `CarregaExtras`. With no radio button checked,
        /// the type defaults to delivery.
        /// </summary>
        private void AtualizaDadosInstanciaClienteEndereco()
        {
            if (!enderecoEntrega)
            {
                //TipoEndereco
                if (this._rbt_principal.Checked)
                    _clienteEndereco.TpEndereco = EN_TipoEndereco.PRINCIPAL;
                else if (this._rbt_cobranca.Checked)
                    _clienteEndereco.TpEndereco = EN_TipoEndereco.COBRANCA;
                else
                    _clienteEndereco.TpEndereco = EN_TipoEndereco.ENTREGA;
            }
            else
            {
                _clienteEndereco.TpEndereco = EN_TipoEndereco.ENTREGA;
            }

            _clienteEndereco.Descricao = this._edt_endereco.Text;
            _clienteEndereco.UF = this._spn_uf.GetSelectedValue();
            // The CEP is stored with '-' and ' ' removed, the same form it is shown in.
            _clienteEndereco.CEP = new Ldx_Object(this._edt_cep.Text).RemoveChars(new char[] { '-', ' ' }).AsString;
            // A table city is used only when one is selected; otherwise the free-text city is
            // stored. The UF's display text is passed, which is the same as its code for the UF
            // list.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && _spn_cidades.IsSelected())
                _clienteEndereco.Cidade = new MD_Cidade(this._spn_cidades.GetSelectedValue(), this._spn_uf.GetSelectedDisplay());
            else//...Senão, carrega a string das cidades
                _clienteEndereco.DescricaoCidade = this._edt_cidade.Text;
            // The neighbourhood reads the city code and UF from `_clienteEndereco.Cidade`, so the
            // city must be assigned first, as it is on the previous statement.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros && _spn_bairros.IsSelected())
                _clienteEndereco.Bairro = new MD_Bairro(this._spn_bairros.GetSelectedValue(), _clienteEndereco.Cidade.Codigo, _clienteEndereco.Cidade.UF);
            else//...Senão, carrega a string dos bairros
                _clienteEndereco.DescricaoBairro = MD_GlobalVars.TrataAspasSimples(this._edt_bairro.Text);
            // Phone and fax are stored as digits plus any other characters, with '(', ' ', ')' and
            // '-' removed; for example, "(11) 98765-4321" becomes "11987654321".
            _clienteEndereco.Fone = new Ldx_Object(this._edt_telefone.Text).RemoveChars(new char[] { '(', ' ', ')', '-' }).AsString;
            _clienteEndereco.Fax = new Ldx_Object(this._edt_fax.Text).RemoveChars(new char[] { '(', ' ', ')', '-' }).AsString;
            _clienteEndereco.NumeroEndereco = this._edt_numero.Text.Trim();
            _clienteEndereco.ComplementoEndereco = this._edt_complemento.Text.Trim();
            _clienteEndereco.ReferenciaEndereco = this._edt_referencia.Text.Trim();
            // A hidden checkbox (delivery mode) always stores false for the default-address flag.
            if (this._ckb_enderecoPadrao.Visibility == ViewStates.Visible)
                _clienteEndereco.IdfEnderecoPadrao = this._ckb_enderecoPadrao.Checked;
            else
                _clienteEndereco.IdfEnderecoPadrao = false;
        }//AtualizaDadosInstanciaClienteEndereco
        #endregion

        #region PopulaSpinners
        /// <summary>
        /// Does nothing until a UF is selected. It queries cities by the UF text and binds them
        /// with `DSCID` as the label and `CDCID` as the value.
        /// </summary>
        private void PopulaSpinnerCidades()
        {
            if (_spn_uf.IsSelected())
            {
                this._dtCidades = MD_Cidade.SelecionaCidades(_spn_uf.GetSelectedDisplay());

                _spn_cidades.ConfiguraSpinner(this, Resource.Layout.SpinnerItem, Resource.Layout.SpinnerDropDownItem, this._dtCidades);
                _spn_cidades.SetDisplayColumn("DSCID");
                _spn_cidades.SetValueColumn("CDCID");
            }
        }//PopulaSpinnerCidades

        /// <summary>
        /// Needs both a UF and a city selected. It queries neighbourhoods for that city code and UF
        /// and binds them with `DSBAIR` as the label and `CDBAIR` as the value.
        /// </summary>
        private void PopulaSpinnerBairros()
        {
            if (_spn_uf.IsSelected() && _spn_cidades.IsSelected())
            {
                this._dtBairros = MD_Bairro.BuscarBairros(_spn_cidades.GetSelectedValue(), _spn_uf.GetSelectedDisplay(), false);

                _spn_bairros.ConfiguraSpinner(this, Resource.Layout.SpinnerItem, Resource.Layout.SpinnerDropDownItem, this._dtBairros);
                _spn_bairros.SetDisplayColumn("DSBAIR");
                _spn_bairros.SetValueColumn("CDBAIR");
            }
        }//PopulaSpinnerBairros
        #endregion

        #region Confirmar
        /// <summary>
        /// Runs validation first, then dispatches on `_acao`; `VISUALIZAR` matches no branch, so
        /// nothing happens.
        /// </summary>
        private void Confirmar()
        {
            if (ValidaCamposObrigatorios())
            {
                if (_acao == ENN_AcaoDireito.INCLUIR)
                    RealizaInclusao();
                else if (_acao == ENN_AcaoDireito.EDITAR)
                    RealizaAtualizacao();
                else if (_acao == ENN_AcaoDireito.EXCLUIR)
                    RealizaExclusao();
            }
        }//Confirmar
        #endregion

        #region RealizaInclusao
        /// <summary>
        /// Always builds a fresh address object, so any earlier `_clienteEndereco` is replaced
        /// before the fields are copied in.
        /// </summary>
        private void RealizaInclusao()
        {
            _clienteEndereco = new MD_ClienteEnderecos();
            // The new code comes from `GeraNovoCodigo` on the model object before anything is
            // inserted.
            _clienteEndereco.Codigo = _clienteEndereco.GeraNovoCodigo();
            _clienteEndereco.Cliente = _cliente;
            _clienteEndereco.IdfIAE = "I";

            AtualizaDadosInstanciaClienteEndereco();

            // A positive row count from `Insert` counts as success; the success dialog closes the
            // screen with `Result.Ok` once it is dismissed.
            if (_clienteEndereco.Insert() > 0)
                Ldx_AlertDialog.Informacao("Endereço cadastrado com sucesso!", this, (b, c) => FechaActivity(Result.Ok), false);
            else
                Ldx_AlertDialog.Alerta("Erro ao cadastrar o endereço.", this, null, false, ENN_TipoAlerta.NENHUM);
        }//RealizaInclusao
        #endregion

        #region RealizaAtualizacao
        /// <summary>
        /// Marks the record "A" unless it is still marked "I", then copies the fields and saves
        /// with `Update`.
        /// </summary>
        private void RealizaAtualizacao()
        {
            if (_clienteEndereco.IdfIAE != "I")
                _clienteEndereco.IdfIAE = "A";

            AtualizaDadosInstanciaClienteEndereco();

            if (_clienteEndereco.Update() > 0)
                Ldx_AlertDialog.Informacao("Endereço atualizado com sucesso!", this, (b, c) => FechaActivity(Result.Ok), false);
            else
                Ldx_AlertDialog.Alerta("Erro ao atualizar o endereço.", this, null, false, ENN_TipoAlerta.NENHUM);
        }//RealizaAtualizacao
        #endregion

        #region RealizaExclusao
        /// <summary>
        /// The delete runs only if the user accepts the confirmation; declining leaves the screen
        /// as it is.
        /// </summary>
        private void RealizaExclusao()
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente excluir o endereço?", this, (b, c) => Excluir(), null, false);
        }//RealizaExclusao

        /// <summary>
        /// A record still marked "I" first has `AtualizaPedidoDoEndereco` called and is then
        /// removed with `Delete`. Any other record is kept, marked "E" and saved with `Update`.
        /// </summary>
        private void Excluir()
        {
            if (_clienteEndereco.IdfIAE == "I")
            {
                _clienteEndereco.AtualizaPedidoDoEndereco();
                if (_clienteEndereco.Delete() > 0)
                    Ldx_AlertDialog.Informacao("Endereço excluído com sucesso!", this, (b, c) => FechaActivity(Result.Ok), false);
                else
                    Ldx_AlertDialog.Alerta("Erro ao excluir o endereço.", this, null, false, ENN_TipoAlerta.NENHUM);
            }
            else
            {
                _clienteEndereco.IdfIAE = "E";
                if (_clienteEndereco.Update() > 0)
                    Ldx_AlertDialog.Informacao("Endereço excluído com sucesso!", this, (b, c) => FechaActivity(Result.Ok), false);
                else
                    Ldx_AlertDialog.Alerta("Erro ao excluir o endereço.", this, null, false, ENN_TipoAlerta.NENHUM);
            }
        }
        #endregion

        #region FechaActivity
        private void FechaActivity(Result resultado)
        {
            // `Result.Ok` has the value -1 in Android, so this branch runs only for a successful
            // result in delivery mode, and it returns the saved address code to the caller.
            if (enderecoEntrega && (Int32)resultado == -1)
            {
                Intent enderecoSelecionado = new Intent();
                enderecoSelecionado.PutExtra(EXTRA_CODIGO_ENDERECO_ENTREGA, _clienteEndereco.Codigo);
                SetResult(Result.Ok, enderecoSelecionado);
                this.Finish();
            }
            else
            {
                SetResult(resultado);
                this.Finish();
            }
        }//FechaActivity
        #endregion
        #endregion

        #region PopulaSpinnerUFs
        /// <summary>
        /// Realiza o carregamento do array de UFs no Spinner
        /// </summary>
        private void PopulaSpinnerUFs()
        {
            // Each entry of the UF array is used as both code and label.
            String[] estados = Resources.GetStringArray(Resource.Array.arrayUFs);
            System.Data.DataTable dtUfs = new System.Data.DataTable();

            dtUfs.Columns.Add("CDUF");
            dtUfs.Columns.Add("DSUF");
            foreach (String estado in estados)
            {
                System.Data.DataRow dr = dtUfs.NewRow();
                dr["CDUF"] = estado;
                dr["DSUF"] = estado;

                dtUfs.Rows.Add(dr);
            }

            // The spinner is bound to a wrapper around `dtUfs` before the extra row below is
            // added.
            this._spn_uf.ConfiguraSpinner(this, Resource.Layout.SpinnerItem, Resource.Layout.SpinnerDropDownItem, new Ldx_DbDataTable(dtUfs));
            this._spn_uf.SetDisplayColumn("DSUF");
            this._spn_uf.SetValueColumn("CDUF");

            // A temporary row with code "-9999" and a blank label is added and selected. It is
            // then removed from `dtUfs`, so it is not in the table afterwards.
            System.Data.DataRow row = dtUfs.NewRow();
            row["CDUF"] = "-9999";
            row["DSUF"] = " ";

            dtUfs.Rows.Add(row);

            this._spn_uf.SetSelectedValue("-9999");

            System.Data.DataRow[] rw = dtUfs.Select("CDUF = '-9999'");
            dtUfs.Rows.Remove(rw[0]);
        }//PopulaSpinnerUFs
        #endregion
        #endregion
    }//AC_CadastroClienteEndereco
}//Visao
