/*
 * Android screen for viewing, creating, editing and deleting one contact. CarregaExtras reads the
 * action and loads either an existing contact or an empty one plus its client. A
 * field-configuration object for "TMVOCONT" then drives a background task that hands each
 * configured field to the UI thread. There each field is shown, filled from _contato, enabled or
 * not, and flagged as required. The header buttons switch _acao and rebuild the screen. Saving
 * runs a second task that checks required fields, copies widget values into _contato, runs the
 * CPF/CNPJ and CEP checks, and then calls Insert or Update; deleting goes through a separate
 * confirmation path.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Modelo;
using System;
using System.Data;
using System.Landix;
using System.Linq;
using System.Threading.Tasks;
using DORTATIX;


namespace Visao
{
    /// <summary>
    /// Portrait is fixed, and orientation and screen-size changes are declared as handled by the
    /// activity, so Android does not recreate it on rotation. The loaded contact, the action and
    /// the field-control state therefore stay in place. The soft keyboard starts hidden, and the
    /// window pans instead of resizing when the keyboard opens.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan,
                ScreenOrientation = ScreenOrientation.Portrait,
                ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
                Label = "Cadastro de contato")]
    public class AC_CadastroContatos : ACN_Base
    {
        /// <summary>
        /// Intent extra key for the action, read by CarregaExtras as an int and cast to
        /// ENN_AcaoDireito.
        /// </summary>
        public const String EXTRA_ACAO = "AC_CadastroContatos_EXTRA_ACAO";
        /// <summary>
        /// Intent extra key for the contact code, read for every action except INCLUIR to load the
        /// existing contact.
        /// </summary>
        public const String EXTRA_CODIGO_CONTATO = "AC_CadastroContatos_EXTRA_CODIGO_CONTATO";
        /// <summary>
        /// Intent extra key for the client code, read only for INCLUIR; the loaded client is
        /// attached to the new contact just before Insert.
        /// </summary>
        public const String EXTRA_CODIGO_CLIENTE = "AC_CadastroContatos_EXTRA_CODIGO_CLIENTE";

        /// <summary>
        /// The tab titles also act as tab tags. Validation calls SetCurrentTabByTag with them to
        /// jump to the tab that holds a failing field, so they must match what AdicionaAbas
        /// registers.
        /// </summary>
        private const string TITULO_ABA_GERAL = "Geral";
        private const string TITULO_ABA_ENDERECO = "Endereço";

        /// <summary>
        /// Tab count handed to the swipe gesture listener. It matches the two tabs added in
        /// AdicionaAbas and must change together with them.
        /// </summary>
        private int QuantidadesAbas = 2;
        /// <summary>
        /// Assigned only on inclusion, in CarregaExtras; the save task copies it into
        /// _contato.Cliente just before Insert.
        /// </summary>
        private MD_Cliente _cliente;
        /// <summary>
        /// The record the screen reads from in ExibeCarregaCampo and writes into in
        /// AtualizaPropriedadeModelo; on inclusion it starts as an empty MD_Contato.
        /// </summary>
        private MD_Contato _contato;

        /// <summary>
        /// Current screen mode. It drives button visibility, whether format checks run, and which
        /// database call the save task makes. Each place that changes it after creation also sets
        /// _cadControle.Acao to the same value.
        /// </summary>
        private ENN_AcaoDireito _acao;
        /// <summary>
        /// Field configuration for this form. Both async tasks walk its DTCAMPOS table row by row,
        /// and its *CampoAtual methods are read while the table is positioned on the field being
        /// handled.
        /// </summary>
        private MD_CadGenerico _cadControle;
        /// <summary>
        /// Guards tab creation so AdicionaAbas runs once. RemontaTela reruns the field pass on each
        /// mode change, and this flag keeps those later passes from adding the tabs again.
        /// </summary>
        private bool _cadastroFlexivelCarregado = false;
        /// <summary>
        /// Each flag is set to true when ExibeCarregaCampo shows a field that belongs to its tab,
        /// and is passed to AdicionaAba after the whole field pass has finished. Neither flag is
        /// reset anywhere in this class.
        /// </summary>
        private bool _abaDados = false, _abaEndereco = false;
        /// <summary>
        /// Results of the most recent city and bairro queries; each is replaced whenever its
        /// spinner is repopulated.
        /// </summary>
        private Ldx_DbDataTable _dtCidades, _dtBairros;
        /// <summary>
        /// Created on the first touch event and reused for every touch after that.
        /// </summary>
        private GestureDetector _gestureDetector;

        #region CampoTela
        /// <summary>
        /// Made visible in AST_ControleCamposCadastro.OnPostExecute, after the tabs have been
        /// added.
        /// </summary>
        private TabHost tbh_principal;

        //Geral
        private LinearLayout _lnl_codigo;
        private EditText _edt_codigo, _edt_nome;
        private COB_Spinner _spn_tpPessoa;
        private EditText _edt_cpfCgc;
        private Button _btn_dataNascimento;
        private EditText _edt_cargo, _edt_telefone, _edt_celular, _edt_email, _edt_hobbie;

        //Endereço
        private EditText _edt_endereco;
        private COB_Spinner _spn_uf;
        /// <summary>
        /// City and bairro each have a spinner form and a free-text form. ExibeCarregaCampo,
        /// ValidaCampoObrigatorio and AtualizaPropriedadeModelo choose between them using
        /// IdfUtilizaTabCidade and IdfUtilizaTabBairros.
        /// </summary>
        private LinearLayout _lnl_cidade;
        private COB_Spinner _spn_cidades;
        private EditText _edt_cidade;
        private LinearLayout _lnl_bairro;
        private COB_Spinner _spn_bairros;
        private EditText _edt_bairro;
        private EditText _edt_cep;
        #endregion

        /// <summary>
        /// Button panel; the visibility of each button is set by Exibe_OcultaCamposTela.
        /// </summary>
        private LinearLayout _lnl_botoes;
        private ImageButton _btn_editar, _btn_excluir, _btn_cancelar, _btn_confirmar;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // All view lookup, intent reading and the first field pass happen in IniciaActivity.
            IniciaActivity();
        }
        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the unread-message indicator for this module each time the activity comes
            // back to the foreground.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.CADASTRO_CONTATOS, null);
        }

        //Eventos de click
        void btn_editar_click(object sender, EventArgs e)
        {
            // Editing is blocked when the profile lacks the alter/delete right, unless the
            // contact's status is INCLUIDO; a contact with that status stays editable. A null
            // contact skips the check.
            if (_contato != null && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteAlterarExcluirContatos && _contato.IdfIncluidoAlteradoExcluido != ENN_StatusRegistro.INCLUIDO)
            {
                Ldx_AlertDialog.Alerta("Seu perfil não tem direito para alterar contatos.", this);
                return;
            }

            // Both the activity and the field-control object take the new action, so the button
            // layout and the rerun field pass agree. RemontaTela then reapplies the buttons and
            // each field's enabled state for EDITAR.
            _cadControle.Acao = _acao = ENN_AcaoDireito.EDITAR;
            RemontaTela();
        }
        void btn_confirmar_click(object sender, EventArgs e)
        {
            this.Confirmar();
        }
        void btn_excluir_click(object sender, EventArgs e)
        {
            // Same permission rule as editing: records with INCLUIDO status can still be deleted
            // without the profile right.
            if (_contato != null && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteAlterarExcluirContatos && _contato.IdfIncluidoAlteradoExcluido != ENN_StatusRegistro.INCLUIDO)
            {
                Ldx_AlertDialog.Alerta("Seu perfil não tem direito para excluir contatos.", this);
                return;
            }

            // The screen is rebuilt in delete mode before Confirmar, which sends EXCLUIR to the
            // confirmation dialog in RealizaExclusao. If the user declines, the screen stays in
            // delete mode.
            _cadControle.Acao = _acao = ENN_AcaoDireito.EXCLUIR;
            RemontaTela();
            Confirmar();
        }
        void btn_cancelar_click(object sender, EventArgs e)
        {
            // Returns to view mode. The rerun field pass reloads each widget from _contato and
            // reapplies EditaCampoAtual for VISUALIZAR.
            _cadControle.Acao = _acao = ENN_AcaoDireito.VISUALIZAR;
            RemontaTela();
        }
        void dtp_dataNascimento_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Uses the same "dd/MM/yyyy" format as the field load, so btn_dataNascimento_Click and
            // AtualizaPropriedadeModelo can split the text on '/' as day, month and year.
            _btn_dataNascimento.Text = e.Date.ToString("dd/MM/yyyy");
        }
        void btn_dataNascimento_Click(object sender, EventArgs e)
        {
            // "-" is the no-date marker. Any other text is taken as day/month/year.
            if (_btn_dataNascimento.Text.Trim() != "-")
            {
                var parser = _btn_dataNascimento.Text.Split('/');
                int year, month, day;
                year = Int32.Parse(parser[2]);
                month = Int32.Parse(parser[1]);
                day = Int32.Parse(parser[0]);
                // A text of 01/01/0001 is treated as no date, and the picker opens on today
                // instead.
                if (year == 1 && month == 1 && day == 1)
                {
                    year = DateTime.Now.Year;
                    month = DateTime.Now.Month;
                    day = DateTime.Now.Day;
                }
                // DatePickerDialog takes a zero-based month. For example, "15/03/1990" gives year
                // 1990, month index 2 and day 15.
                new DatePickerDialog(this, dtp_dataNascimento_TimePickerCallback, year, month - 1, day).Show();
            }
            else
            {
                new DatePickerDialog(this, dtp_dataNascimento_TimePickerCallback, DateTime.Now.Year, (DateTime.Now.Month - 1), DateTime.Now.Day).Show();
            }
        }
        void _spn_cidades_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            //Se trabalha com tabela de bairros carrega bairros de acordo com cidade/UF selecionados
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
            {
                // Bairros depend on both the city and the UF, so they are reloaded on every city
                // selection when the bairro table is in use.
                this.PopulaSpinnerBairros();
            }
        }
        void _spn_uf_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            //Se trabalha com tabela de cidades ou bairros carrega cidades de acordo com UF selecionado
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade || MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
            {
                // PopulaSpinnerCidades also reloads the bairros itself when the chosen UF has no
                // cities.
                this.PopulaSpinnerCidades();
            }
        }
        public override void OnBackPressed()
        {
            // Leaving while including or editing asks for confirmation first. base.OnBackPressed
            // runs only in the dialog's positive callback, so declining keeps the screen and any
            // values already typed.
            if (_acao == ENN_AcaoDireito.EDITAR || _acao == ENN_AcaoDireito.INCLUIR)
            {
                Ldx_AlertDialog.Confirmar("Tem certeza de que deseja cancelar a " + (_acao == ENN_AcaoDireito.INCLUIR ? "inclusão" : "alteração") + " do contato?", this, (c, p) =>
                {
                    base.OnBackPressed();
                }, null, false);
            }
            else
            {
                base.OnBackPressed();
            }
        }
        private void AC_CadastroContatos_Touch(object sender, View.TouchEventArgs args)
        {
            // The detector is built on the first touch from the display width and height and the
            // tab count, so swipes can move between tabs. Both objects are registered through
            // AddDisposable.
            if (_gestureDetector == null)
            {
                TabHostGestureListener tabGestureListener = new TabHostGestureListener(tbh_principal, WindowManager.DefaultDisplay.Width, WindowManager.DefaultDisplay.Height, QuantidadesAbas);
                _gestureDetector = new GestureDetector(this, tabGestureListener);

                AddDisposable(tabGestureListener);
                AddDisposable(_gestureDetector);
            }
            (sender as View).OnTouchEvent(args.Event);
            _gestureDetector.OnTouchEvent(args.Event);
        }

        //Básicas
        private void IniciaActivity()
        {
            // The order matters here. Views are found before the title, the date placeholder and
            // the buttons are touched. CarregaExtras runs before Exibe_OcultaCamposTela and before
            // MD_CadGenerico is built, because both use _acao, and the former also reads _contato.
            SetContentView(Resource.Layout.AC_CadastroContatos);
            this.CarregaComponentesVisuais();
            this.GetTextView(Resource.Id.mnu_tvw_titulo).Text = "Cadastro de Contato";

            // "-" (no date) is a placeholder until the field setting loads the contact's date.
            _btn_dataNascimento.Text = "-";
            this.CarregaExtras();

            Exibe_OcultaCamposTela();

            // The field configuration is created with the action taken from the intent; "TMVOCONT"
            // selects the configuration for this form.
            _cadControle = new MD_CadGenerico(_acao, "TMVOCONT");

            // The field pass runs asynchronously; the tabs, the field values and the secondary
            // title appear when it finishes.
            this.ExecutaControlaExibicaoCampos();
        }
        private void CarregaExtras()
        {
            // A missing action extra yields -1, which is not INCLUIR, so a contact is then loaded
            // using the contact-code extra.
            _acao = (ENN_AcaoDireito)Intent.GetIntExtra(EXTRA_ACAO, -1);

            if (_acao != ENN_AcaoDireito.INCLUIR)
            {
                String codigoContato = Intent.GetStringExtra(EXTRA_CODIGO_CONTATO);
                // Loads the existing contact by its code, for view, edit or delete.
                _contato = new MD_Contato(codigoContato);
            }
            else
            {
                String codigoCliente = Intent.GetStringExtra(EXTRA_CODIGO_CLIENTE);
                // On inclusion the client is loaded and an empty contact is created; the client is
                // attached to the contact at insert time.
                _cliente = new MD_Cliente(codigoCliente);

                _contato = new MD_Contato();
            }
        }
        private void CarregaComponentesVisuais()
        {
            tbh_principal = this.FindViewById<TabHost>(Android.Resource.Id.TabHost);
            // A TabHost found by id, rather than hosted by a TabActivity, needs Setup before tabs
            // can be added in AdicionaAbas.
            tbh_principal.Setup();
            this.GetFrameLayout(Resource.Id.mnu_all_AlertasMensagens).Visibility = ViewStates.Visible;
            this.GetImageButton(Resource.Id.mnu_ibn_AlertasMensagens).Click += delegate
            {
                this.AbreModuloMensagens(EN_Modulos.CADASTRO_CONTATOS, null);
            };

            _lnl_codigo = this.FindViewById<LinearLayout>(Resource.Id.ServicoCadastro_lnl_codigo);
            _edt_codigo = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_codigo);
            _edt_nome = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_nome);
            _spn_tpPessoa = this.GetCobSpinner(Resource.Id.ServicoCadastro_spn_tpPessoa);
            _edt_cpfCgc = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_cpfCgc);
            _btn_dataNascimento = this.FindViewById<Button>(Resource.Id.ServicoCadastro_btn_dataNascimento);
            _btn_dataNascimento.Click += btn_dataNascimento_Click;
            _edt_cargo = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_cargo);
            _edt_telefone = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_telefone);
            _edt_celular = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_celular);
            _edt_email = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_email);
            _edt_hobbie = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_hobbie);
            _edt_endereco = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_endereco);
            _spn_uf = this.GetCobSpinner(Resource.Id.ServicoCadastro_spn_uf);
            // Choosing a UF reloads the cities, and choosing a city reloads the bairros; these two
            // handlers form that chain.
            _spn_uf.ItemSelected += _spn_uf_ItemSelected;
            _lnl_cidade = this.FindViewById<LinearLayout>(Resource.Id.ServicoCadastro_lnl_cidade_edt);
            _spn_cidades = this.GetCobSpinner(Resource.Id.ServicoCadastro_spn_cidade);
            _spn_cidades.ItemSelected += _spn_cidades_ItemSelected;
            _edt_cidade = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_cidade);
            _lnl_bairro = this.FindViewById<LinearLayout>(Resource.Id.ServicoCadastro_lnl_bairro_edt);
            _spn_bairros = this.GetCobSpinner(Resource.Id.ServicoCadastro_spn_bairros);
            _edt_bairro = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_bairro);
            _edt_cep = this.FindViewById<EditText>(Resource.Id.ServicoCadastro_edt_cep);

            // Header action buttons; their click handlers switch _acao and rebuild the screen or
            // start the save.
            _btn_editar = this.FindViewById<ImageButton>(Resource.Id.mnu_ibn_editar);
            _btn_editar.Click += new EventHandler(btn_editar_click);
            _btn_excluir = this.FindViewById<ImageButton>(Resource.Id.mnu_ibn_excluir);
            _btn_excluir.Click += new EventHandler(btn_excluir_click);
            _btn_cancelar = this.FindViewById<ImageButton>(Resource.Id.mnu_ibn_cancelar);
            _btn_cancelar.Click += new EventHandler(btn_cancelar_click);
            _btn_confirmar = this.FindViewById<ImageButton>(Resource.Id.mnu_ibn_confirmar);
            _btn_confirmar.Click += new EventHandler(btn_confirmar_click);
            _lnl_botoes = this.FindViewById<LinearLayout>(Resource.Id.mnu_lnl_painel_botoes);
        }
        private void CarregaAbaInfos()
        {
            // Called from the field task before any field is shown, so the person-type spinner
            // already has an adapter when IDTIPO's value is applied to it.
            this.PopulaSpinnerTipoPessoa();
        }
        private void CarregaAbaEndereco()
        {
            // Called before the configured fields are shown, so the UF spinner has an adapter when
            // DSUF's value is applied to it.
            this.PopulaSpinnerUFs();
        }
        private void ControlaTituloSecundario()
        {
            // Existing contacts show their name, and inclusion shows "Novo Contato". This runs at
            // the end of every field pass.
            if (_acao != ENN_AcaoDireito.INCLUIR)
            {
                this.GetTextView(Resource.Id.mnu_tvw_titulo_secundario).Text = _contato.Nome;
            }
            else
            {
                this.GetTextView(Resource.Id.mnu_tvw_titulo_secundario).Text = "Novo Contato";
            }
        }
        private void RemontaTela()
        {
            // Buttons are reset synchronously first. Field values and enabled states follow once
            // the async field pass completes.
            this.Exibe_OcultaCamposTela();
            this.ExecutaControlaExibicaoCampos();
        }
        private void AdicionaAbas()
        {
            // Each tab gets the flag collected during the finished field pass. This is called only
            // once, guarded by _cadastroFlexivelCarregado.
            AdicionaAba(TITULO_ABA_GERAL, Resource.Id.AC_CadastroContatos_CategoriaGeral, _abaDados);
            AdicionaAba(TITULO_ABA_ENDERECO, Resource.Id.AC_CadastroContatos_CategoriaEndereco, _abaEndereco);
        }
        private void Exibe_OcultaCamposTela()
        {
            // Visibility is applied in layers: the action sets defaults, and then the module
            // rights can hide buttons. For example, INCLUIR without the Edit right first shows
            // confirm and then hides it, so nothing can be saved; EXCLUIR with the Del right
            // leaves only the delete button.
            if (this._acao == ENN_AcaoDireito.VISUALIZAR)
            {
                this._btn_confirmar.Visibility = ViewStates.Gone;
                this._btn_cancelar.Visibility = ViewStates.Gone;
                this._btn_editar.Visibility = ViewStates.Visible;
                this._btn_excluir.Visibility = ViewStates.Visible;
            }
            if (this._acao == ENN_AcaoDireito.INCLUIR)
            {
                // The code row is hidden for inclusion; every other action shows the contact's
                // code in it.
                this._lnl_codigo.Visibility = ViewStates.Gone;
                this._btn_confirmar.Visibility = ViewStates.Visible;
                this._btn_cancelar.Visibility = ViewStates.Gone;
                this._btn_editar.Visibility = ViewStates.Gone;
                this._btn_excluir.Visibility = ViewStates.Gone;
            }
            else
            {
                this._edt_codigo.Text = this._contato.Codigo;
            }

            // Rights are read for the logged user's profile on the contact module.
            MDN_Direitos direitos = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_CONTATOS));

            // In EDITAR with the Edit right, only confirm and cancel are shown. Without the Edit
            // right, confirm and cancel are hidden for every action.
            if (direitos.Edit)
            {
                if (this._acao == ENN_AcaoDireito.EDITAR)
                {
                    this._btn_confirmar.Visibility = ViewStates.Visible;
                    this._btn_cancelar.Visibility = ViewStates.Visible;
                    this._btn_editar.Visibility = ViewStates.Gone;
                    this._btn_excluir.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                this._btn_confirmar.Visibility = ViewStates.Gone;
                this._btn_cancelar.Visibility = ViewStates.Gone;
            }
            // Without the Del right the delete button is hidden whatever the action, which
            // overrides the VISUALIZAR defaults above.
            if (direitos.Del)
            {
                if (this._acao == ENN_AcaoDireito.EXCLUIR)
                {
                    this._btn_confirmar.Visibility = ViewStates.Gone;
                    this._btn_cancelar.Visibility = ViewStates.Gone;
                    this._btn_editar.Visibility = ViewStates.Gone;
                    this._btn_excluir.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                this._btn_excluir.Visibility = ViewStates.Gone;
            }
        }
        private bool ValidaConformidadeCampos()
        {
            //Valida CNPJ/CPF
            if (_acao == ENN_AcaoDireito.INCLUIR || _acao == ENN_AcaoDireito.EDITAR)
            {
                // Format checks run only for INCLUIR and EDITAR, and only on rows the field pass
                // made visible. Each failure shows an alert, switches to the owning tab, focuses
                // the field and returns false, and the save task then cancels.
                if (this.GetLinearLayout(Resource.Id.ServicoCadastro_lnl_cpfCgc).Visibility == ViewStates.Visible)
                {
                    string cgc = _edt_cpfCgc.Text;
                    // Mask characters are removed before the length check. For example,
                    // "111.222.333-44" becomes "11122233344", which is 11 digits and then goes to
                    // Ldx_CPF.Valida. An empty value passes.
                    cgc = new Ldx_Object(cgc).RemoveChars('-', '.', '/').AsString;
                    if (cgc.Length > 0)
                    {
                        // The selected type decides the rule: "F" needs 11 digits and a valid CPF,
                        // and "J" needs 14 digits and a valid CNPJ. With the blank type selected,
                        // typed digits are rejected.
                        if (this._spn_tpPessoa.GetSelectedValue() == "F")
                        {
                            if ((cgc.Length != 11 || !Ldx_CPF.Valida(cgc)))
                            {
                                Ldx_AlertDialog.Alerta("CPF inválido!", this, null, true);

                                this.tbh_principal.SetCurrentTabByTag(TITULO_ABA_GERAL);
                                this._edt_cpfCgc.RequestFocus();
                                return false;
                            }
                        }
                        else if (this._spn_tpPessoa.GetSelectedValue() == "J")
                        {
                            if ((cgc.Length != 14 || !Ldx_CNPJ.Valida(cgc)))
                            {
                                Ldx_AlertDialog.Alerta("CNPJ inválido!", this, null, true);

                                this.tbh_principal.SetCurrentTabByTag(TITULO_ABA_GERAL);
                                this._edt_cpfCgc.RequestFocus();
                                return false;
                            }
                        }
                        else 
                        {
                            Ldx_AlertDialog.Alerta("Selecione um tipo de pessoa (Física/Jurídica) para que o CPF/CNPJ possa ser validado!", this, null, true);

                            this._edt_cpfCgc.RequestFocus();
                            this.tbh_principal.SetCurrentTabByTag(TITULO_ABA_GERAL);
                            return false;
                        }
                    }
                }
                if (this.GetLinearLayout(Resource.Id.ServicoCadastro_lnl_cep).Visibility == ViewStates.Visible)
                {
                    string cep = new Ldx_Object(this._edt_cep.Text).RemoveChars('-', '.').AsString;
                    // "12345-678" becomes "12345678", which is 8 characters and passes. "1234-567"
                    // becomes 7 characters and fails. An empty CEP passes.
                    if (cep.Length > 0 && cep.Length != 8)
                    {
                        Ldx_AlertDialog.Alerta("CEP Inválido!", this, null, true);

                        this.tbh_principal.SetCurrentTabByTag(TITULO_ABA_ENDERECO);
                        this._edt_cep.RequestFocus();
                        return false;
                    }
                }
            }
            return true;
        }
        private void PopulaSpinnerCidades()
        {
            // Cities are filtered by the UF display text, which equals its code (see
            // PopulaSpinnerUFs). When no UF is selected, the query gets "".
            if (_spn_uf.IsSelected())
            {
                _dtCidades = MD_Cidade.SelecionaCidades(_spn_uf.GetSelectedDisplay());
            }
            else
            {
                _dtCidades = MD_Cidade.SelecionaCidades("");
            }

            _spn_cidades.ConfiguraSpinner(this, Resource.Layout.COB_Spinner_Display_BlackText, Resource.Layout.COB_Spinner_Drop, _dtCidades);
            _spn_cidades.SetDisplayColumn("DSCID");
            _spn_cidades.SetValueColumn("CDCID");

            // With no cities there is no city selection to trigger the bairro reload, so the
            // bairro list is refreshed here directly.
            if (_dtCidades.RecordCount == 0)
            {
                this.PopulaSpinnerBairros();
            }

            // After the list is rebuilt, the contact's stored city is reselected when the city
            // table is in use and the contact has a city.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && this._contato.Cidade != null && !this._contato.Cidade.IsEmpty)
            {
                this._spn_cidades.SetSelectedValue(this._contato.Cidade.Codigo);
            }
        }
        private void PopulaSpinnerBairros()
        {
            // The bairro query needs both a UF and a city to be selected; otherwise it is called
            // with "" for both.
            if (_spn_uf.IsSelected() && _spn_cidades.IsSelected())
            {
                _dtBairros = MD_Bairro.BuscarBairros(_spn_cidades.GetSelectedValue(), _spn_uf.GetSelectedDisplay(), true);
            }
            else
            {
                _dtBairros = MD_Bairro.BuscarBairros("", "", true);
            }

            _spn_bairros.ConfiguraSpinner(this, Resource.Layout.COB_Spinner_Display_BlackText, Resource.Layout.COB_Spinner_Drop, _dtBairros);
            _spn_bairros.SetDisplayColumn("DSBAIR");
            _spn_bairros.SetValueColumn("CDBAIR");

            // Reselects the contact's stored bairro after the list is rebuilt, when the bairro
            // table is in use and the contact has a bairro.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros && this._contato.Bairro != null && !this._contato.Bairro.IsEmpty)
            {
                this._spn_bairros.SetSelectedValue(this._contato.Bairro.Codigo);
            }
        }
        private void Confirmar()
        {
            // Inclusion and edit share one save path, and delete goes through a confirmation. In
            // VISUALIZAR nothing happens.
            if (this._acao == ENN_AcaoDireito.INCLUIR)
            {
                //Solicita pra persistir no banco
                this.RealizaInclusaoAtualizacao();
            }
            else if (this._acao == ENN_AcaoDireito.EDITAR)
            {
                //Solicita pra persistir no banco
                this.RealizaInclusaoAtualizacao();
            }
            else if (this._acao == ENN_AcaoDireito.EXCLUIR)
            {
                this.RealizaExclusao();
            }
        }
        private void RealizaInclusaoAtualizacao()
        {
            // The save runs in AST_ValidaGravaCamposCadastro, and PostPostInclusaoAtualizacao
            // receives its boolean result through the OnPosPostExecute hook.
            AST_ValidaGravaCamposCadastro ast = new AST_ValidaGravaCamposCadastro(this);
            ast.OnPosPostExecute = PostPostInclusaoAtualizacao;
            ast.Execute(null);
        }
        private void PostPostInclusaoAtualizacao(int idAsyncTask, object result)
        {
            // On failure a toast is shown and the screen stays open with the entered values.
            if (!(bool)result)
            {
                this.ShowToast("Ocorreu um erro ao tentar persistir dados do cliente!", ToastLength.Long);
                return;
            }
            // On success the contact code is written to the module log, and the activity closes
            // with Result.Ok for the caller.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acao, "SUCESSO CLIENTE: " + _contato.Codigo);

            this.FechaActivity(Result.Ok);
            // The wording of the message is chosen from _acao: included, altered, or deleted
            // otherwise.
            this.ShowToast("Contato " + (this._acao == ENN_AcaoDireito.INCLUIR ? "incluído" : this._acao == ENN_AcaoDireito.EDITAR ? "alterado" : "excluído") + " com sucesso!", ToastLength.Short);
        }
        private void RealizaExclusao()
        {
            // Deletion needs a second confirmation; Excluir runs only from the positive callback.
            Ldx_AlertDialog.Confirmar("Deseja realmente excluir o contato?", this, (c, s) =>
            {
                this.Excluir();
            }, null, false);
        }
        private void Excluir()
        {
            //Exclui registro no banco
            if (this._contato.Delete() > 0)
            {
                Ldx_AlertDialog.Informacao("Contato excluído com sucesso", this, (c, s) =>
                {
                    this.FechaActivity(Result.Ok);
                }, false);
            }
            else
            {
                Ldx_AlertDialog.Alerta("Erro ao excluir contato", this);
            }
        }
        private void FechaActivity(Result resultado)
        {
            // The result is set before Finish so the calling activity receives it.
            this.SetResult(resultado);
            this.Finish();
        }

        private void PopulaSpinnerTipoPessoa()
        {
            // The blank first row allows "no type". AtualizaPropriedadeModelo maps it to
            // INDEFINIDO when the field is optional, and ValidaConformidadeCampos rejects it when
            // a CPF/CNPJ has been typed.
            var dt = new DataTable();

            dt.Columns.Add("CDTIPO");
            dt.Columns.Add("DSTIPO");

            DataRow row;
            row = dt.NewRow();
            row["CDTIPO"] = "";
            row["DSTIPO"] = "";
            dt.Rows.Add(row);

            row = dt.NewRow();
            row["CDTIPO"] = "F";
            row["DSTIPO"] = "Física";
            dt.Rows.Add(row);

            row = dt.NewRow();
            row["CDTIPO"] = "J";
            row["DSTIPO"] = "Jurídica";
            dt.Rows.Add(row);

            _spn_tpPessoa.ConfiguraSpinner(this, Resource.Layout.COB_Spinner_Display_BlackText, Resource.Layout.COB_Spinner_Drop, new Ldx_DbDataTable(dt));
            _spn_tpPessoa.SetDisplayColumn("DSTIPO");
            // The spinner displays "Física" or "Jurídica", while the value read elsewhere is "F"
            // or "J".
            _spn_tpPessoa.SetValueColumn("CDTIPO");
        }
        private void PopulaSpinnerUFs()
        {
            // UFs come from a string-array resource, and each UF is used as both code and display
            // text. So GetSelectedDisplay for the city query and GetSelectedValue for the saved UF
            // return the same string.
            var ufs = this.Resources.GetStringArray(Resource.Array.COB_UFs);

            DataTable tab = new DataTable();
            tab.Columns.Add("CDUF");
            tab.Columns.Add("DSUF");

            DataRow row;
            row = tab.NewRow();
            row["CDUF"] = "";
            row["DSUF"] = "";
            // A leading blank row lets the spinner start with no UF chosen; ValidaCampoPreenchido
            // treats that row as unfilled.
            tab.Rows.Add(row);
            foreach (var uf in ufs)
            {
                row = tab.NewRow();
                row["CDUF"] = uf;
                row["DSUF"] = uf;
                tab.Rows.Add(row);
            }

            _spn_uf.ConfiguraSpinner(this, Resource.Layout.COB_Spinner_Display_BlackText, Resource.Layout.COB_Spinner_Drop, new Ldx_DbDataTable(tab));
            _spn_uf.SetDisplayColumn("DSUF");
            _spn_uf.SetValueColumn("CDUF");
        }

        //Métodos controle campo cadastro flexível
        private void ExecutaControlaExibicaoCampos()
        {
            // Each field pass creates a new task instance, including the passes started by
            // RemontaTela.
            AST_ControleCamposCadastro ast = new AST_ControleCamposCadastro(this);
            ast.Execute(null);
        }
        private bool ExibeCarregaCampo(string campo)
        {
            // Maps a configuration field name to its widget, label row, label TextView and current
            // contact value, and sets the flag for the tab it belongs to. Unknown names return
            // false and are skipped by the caller. The same names must stay in step with
            // ValidaCampoObrigatorio and AtualizaPropriedadeModelo.
            switch (campo)
            {
                //Dados
                case "CDCONT":
                    _abaDados = true;
                    this.ExibeCarregaCampo(_edt_codigo, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_codigo), GetTextView(Resource.Id.ServicoCadastro_tvw_codigo), _contato.Codigo);
                    return true;

                case "DSCONT":
                    _abaDados = true;
                    this.ExibeCarregaCampo(_edt_nome, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_nome), GetTextView(Resource.Id.ServicoCadastro_tvw_nome), _contato.Nome);
                    return true;
                case "DSCARG":
                    _abaDados = true;
                    this.ExibeCarregaCampo(_edt_cargo, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_cargo), GetTextView(Resource.Id.ServicoCadastro_tvw_cargo), _contato.Cargo);
                    return true;

                case "NUCGCC":
                    _abaDados = true;
                    this.ExibeCarregaCampo(_edt_cpfCgc, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_cpfCgc), GetTextView(Resource.Id.ServicoCadastro_tvw_cpfCgc), _contato.CGCCPF);
                    return true;
                case "DTNASC":
                    _abaDados = true;
                    // The date is formatted as dd/MM/yyyy so it can be split on '/' later; for an
                    // empty contact the overload shows "-" instead.
                    this.ExibeCarregaCampo(_btn_dataNascimento, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_dataNascimento), GetTextView(Resource.Id.ServicoCadastro_tvw_dataNascimento), _contato.DataNascimento.ToString("dd/MM/yyyy"));
                    return true;
                case "IDTIPO":
                    _abaDados = true;
                    // Maps the enum to the spinner value: FISICA gives "F", JURIDICA gives "J",
                    // and anything else gives the blank row.
                    this.ExibeCarregaCampo(_spn_tpPessoa, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_tpPessoa), GetTextView(Resource.Id.ServicoCadastro_tvw_tpPessoa), 
                        _contato.TipoPessoa == ENN_TipoPessoa.FISICA ? "F" : 
                        _contato.TipoPessoa == ENN_TipoPessoa.JURIDICA ? "J" :
                        "");
                    return true;

                case "NUTEL":
                    _abaDados = true;
                    this.ExibeCarregaCampo(_edt_telefone, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_telefone), GetTextView(Resource.Id.ServicoCadastro_tvw_telefone), _contato.Telefone);
                    return true;

                case "DSHOBB":
                    _abaDados = true;
                    this.ExibeCarregaCampo(_edt_hobbie, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_hobbie), GetTextView(Resource.Id.ServicoCadastro_tvw_hobbie), _contato.Hobbie);
                    return true;

                case "DSMAIL":
                    _abaDados = true;
                    this.ExibeCarregaCampo(_edt_email, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_email), GetTextView(Resource.Id.ServicoCadastro_tvw_email), _contato.Email);
                    return true;
                case "NUCEL":
                    _abaDados = true;
                    this.ExibeCarregaCampo(_edt_celular, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_celular), GetTextView(Resource.Id.ServicoCadastro_tvw_celular), _contato.Celular);
                    return true;

                //Endereço
                case "DSEND":
                    _abaEndereco = true;
                    this.ExibeCarregaCampo(_edt_endereco, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_endereco), GetTextView(Resource.Id.ServicoCadastro_tvw_endereco), _contato.Endereco);
                    return true;

                case "DSUF":
                    _abaEndereco = true;
                    this.ExibeCarregaCampo(_spn_uf, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_uf), GetTextView(Resource.Id.ServicoCadastro_tvw_uf), _contato.UF);
                    return true;

                case "CEP":
                    _abaEndereco = true;
                    this.ExibeCarregaCampo(_edt_cep, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_cep), GetTextView(Resource.Id.ServicoCadastro_tvw_cep), _contato.Cep);
                    return true;
                case "DSCID":
                    _abaEndereco = true;

                    //Caso se trabalhe com tabela de cidades pode selecionar cidades cadastradas por UF
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        // In table mode the spinner receives the city code. If the spinner has no
                        // adapter yet, the value is not applied here, and PopulaSpinnerCidades
                        // reselects the stored city when it builds the list.
                        this.ExibeCarregaCampo(_spn_cidades, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_cidade_spn), GetTextView(Resource.Id.ServicoCadastro_tvw_cidade_spn), _contato.Cidade.Codigo);
                    }
                    else
                    {
                        this.ExibeCarregaCampo(_edt_cidade, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_cidade_edt), GetTextView(Resource.Id.ServicoCadastro_tvw_cidade_edt), _contato.DescricaoCidade);
                    }
                    return true;
                case "DSBAIR":
                    _abaEndereco = true;

                    //Caso se trabalhe com tabela de bairros pode selecionar bairros cadastrados de acordo com cidade/UF
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                    {
                        // In table mode the spinner receives the bairro code. As with cities,
                        // PopulaSpinnerBairros reselects the stored bairro when it builds the
                        // list.
                        this.ExibeCarregaCampo(_spn_bairros, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_bairro_spn), GetTextView(Resource.Id.ServicoCadastro_tvw_bairro_spn), _contato.Bairro.Codigo);
                    }
                    else
                    {
                        this.ExibeCarregaCampo(_edt_bairro, GetLinearLayout(Resource.Id.ServicoCadastro_lnl_bairro_edt), GetTextView(Resource.Id.ServicoCadastro_tvw_bairro_edt), _contato.DescricaoBairro);
                    }
                    return true;

                default:
                    return false;
            }
        }
        private void ExibeCarregaCampo(View campo, LinearLayout lnl, TextView txv, string vlrCampo)
        {
            // The caller must run while DTCAMPOS is positioned on this field, because the enabled
            // state, the label and the required flag below are read from the current configuration
            // row.
            lnl.Visibility = ViewStates.Visible;
            // A spinner without an adapter is skipped, so its value is not applied. The LOAD_ABA
            // steps give the type and UF spinners their adapters before any field reaches this
            // point.
            if(campo is COB_Spinner && ((COB_Spinner)campo).Adapter != null)
            {
                ((COB_Spinner)campo).SetSelectedValue(vlrCampo);
            }
            else if (campo is EditText)
            {
                ((EditText)campo).Text = vlrCampo;
            }
            else if (campo is Button)
            {
                ((Button)campo).Text = _contato.IsEmpty ? "-" : vlrCampo;
            }
            else if (campo is CheckBox)
            {
                ((CheckBox)campo).Checked = (vlrCampo == "1");
            }

            // Whether the field can be edited comes from the configuration for the current action,
            // so VISUALIZAR and EDITAR passes can enable different widgets.
            campo.Enabled = _cadControle.EditaCampoAtual();
            txv.Text = _cadControle.DescricaoCampoAtual();
            if (_cadControle.ObrigaCampoAtual())
            {
                // The label turns opaque red for required fields. The EndsWith check keeps a
                // single asterisk when the field pass reruns after a mode change.
                txv.SetTextColor(Android.Graphics.Color.Argb(255, 255, 0, 0));
                if (!txv.Text.EndsWith("*"))
                {
                    txv.Text += " *";
                }
            }
        }
        private bool ValidaCampoObrigatorio(string campo)
        {
            // Checks that one required field is filled, by name; the save task calls it only for
            // rows marked required. An unknown name returns false, which cancels the save, so
            // every required field in the configuration needs a case here.
            switch (campo)
            {
                //Dados
                case "CDCONT":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._edt_codigo, this.GetTextView(Resource.Id.ServicoCadastro_tvw_codigo).Text);
                case "DSCONT":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._edt_nome, this.GetTextView(Resource.Id.ServicoCadastro_tvw_nome).Text);
                case "DSCARG":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._edt_cargo, this.GetTextView(Resource.Id.ServicoCadastro_tvw_cargo).Text);
                case "NUCGCC":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._edt_cpfCgc, this.GetTextView(Resource.Id.ServicoCadastro_tvw_cpfCgc).Text);
                case "DTNASC":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._btn_dataNascimento, this.GetTextView(Resource.Id.ServicoCadastro_tvw_dataNascimento).Text);
                case "IDTIPO":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._spn_tpPessoa, this.GetTextView(Resource.Id.ServicoCadastro_tvw_tpPessoa).Text);
                    
                case "NUTEL":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._edt_telefone, this.GetTextView(Resource.Id.ServicoCadastro_tvw_telefone).Text);

                case "DSHOBB":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._edt_hobbie, this.GetTextView(Resource.Id.ServicoCadastro_tvw_hobbie).Text);

                case "DSMAIL":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._edt_email, this.GetTextView(Resource.Id.ServicoCadastro_tvw_email).Text);
                case "NUCEL":
                    return ValidaCampoPreenchido(TITULO_ABA_GERAL, this._edt_celular, this.GetTextView(Resource.Id.ServicoCadastro_tvw_celular).Text);

                //Endereço
                case "DSEND":
                    return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, this._edt_endereco, this.GetTextView(Resource.Id.ServicoCadastro_tvw_endereco).Text);
                case "DSUF":
                    return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, this._spn_uf, this.GetTextView(Resource.Id.ServicoCadastro_tvw_uf).Text);
                case "CEP":
                    return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, this._edt_cep, this.GetTextView(Resource.Id.ServicoCadastro_tvw_cep).Text);

                case "DSCID":
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, this._spn_cidades, this.GetTextView(Resource.Id.ServicoCadastro_tvw_cidade_spn).Text);
                    }
                    else
                    {
                        return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, this._edt_cidade, this.GetTextView(Resource.Id.ServicoCadastro_tvw_cidade_edt).Text);
                    }

                case "DSBAIR":
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                    {
                        return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, this._spn_bairros, this.GetTextView(Resource.Id.ServicoCadastro_tvw_bairro_spn).Text);
                    }
                    else
                    {
                        return ValidaCampoPreenchido(TITULO_ABA_ENDERECO, this._edt_bairro, this.GetTextView(Resource.Id.ServicoCadastro_tvw_bairro_edt).Text);
                    }

                default:
                    return false;
            }
        }
        private bool ValidaCampoPreenchido(string tituloAba, View campo, string tituloCampo)
        {
            // The filled rules are: a spinner needs a selection with non-blank display text, so
            // the blank first rows fail; an EditText needs non-blank trimmed text; a Button must
            // not show "-"; a CheckBox always passes. Any other view type falls through and fails.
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

            // On failure the owning tab is shown, the widget is focused, and the blank-field alert
            // names the label text, which may already end in " *".
            this.tbh_principal.SetCurrentTabByTag(tituloAba);
            campo.RequestFocus();

            Ldx_AlertDialog.CampoBranco(tituloCampo, this, null, true);
            return false;
        }
        private bool AtualizaPropriedadeModelo(string campo)
        {
            // Copies widget values into _contato for one field. It returns false only when a
            // required date, type, city or bairro cannot be produced, which stops the save with an
            // alert naming the field. Names with no case here, such as CDCONT, return true and
            // leave the model unchanged.
            switch (campo)
            {
                //Dados
                case "DSCONT":
                    _contato.Nome = _edt_nome.Text;
                    return true;
                case "DSCARG":
                    _contato.Cargo = _edt_cargo.Text;
                    return true;
                case "NUCGCC":
                    _contato.CGCCPF = _edt_cpfCgc.Text;
                    return true;
                case "DTNASC":
                    // "15/03/1990" is split into day, month and year and becomes new
                    // DateTime(1990, 3, 15). A blank or "-" text leaves the stored date unchanged,
                    // unless the field is required.
                    if (!String.IsNullOrWhiteSpace(_btn_dataNascimento.Text) && _btn_dataNascimento.Text.Trim() != "-")
                    {
                        var data = _btn_dataNascimento.Text.Split('/');
                        this._contato.DataNascimento = new DateTime(Convert.ToInt32(data[2]), Convert.ToInt32(data[1]), Convert.ToInt32(data[0]));
                    }
                    else if (_cadControle.ObrigaCampoAtual())
                    {
                        return false;
                    }
                    return true;
                case "IDTIPO":
                    // A disabled type spinner leaves the model's type untouched.
                    if (_spn_tpPessoa.Enabled)
                    {
                        if (this._spn_tpPessoa.GetSelectedValue() == "F")
                        {
                            this._contato.TipoPessoa = ENN_TipoPessoa.FISICA;
                            return true;
                        }
                        else if (this._spn_tpPessoa.GetSelectedValue() == "J")
                        {
                            this._contato.TipoPessoa = ENN_TipoPessoa.JURIDICA;
                            return true;
                        }
                        else
                        {
                            if (!_cadControle.ObrigaCampoAtual())
                            {
                                this._contato.TipoPessoa = ENN_TipoPessoa.INDEFINIDO;
                                return true;
                            }
                            return false; //Campo obrigatório sem tipo selecionado retorna erro
                        }
                    }
                    else
                    {
                        return true;
                    }

                case "NUTEL":
                    // Mask characters are removed, so "(11) 9876-5432" is stored as "1198765432".
                    _contato.Telefone = new Ldx_Object(_edt_telefone.Text).RemoveChars('(', ' ', ')', '-').AsString;
                    return true;

                case "DSHOBB":
                    _contato.Hobbie = _edt_hobbie.Text;
                    return true;

                case "DSMAIL":
                    _contato.Email = _edt_email.Text;
                    return true;
                case "NUCEL":
                    _contato.Celular = new Ldx_Object(_edt_celular.Text).RemoveChars('(', ' ', ')', '-').AsString;
                    return true;

                //Endereço
                case "DSEND":
                    _contato.Endereco = _edt_endereco.Text;
                    return true;

                case "DSUF":
                    // A disabled UF spinner keeps the contact's existing UF.
                    if (_spn_uf.Enabled)
                    {
                        _contato.UF = _spn_uf.GetSelectedValue();
                    }
                    return true;

                case "CEP":
                    _contato.Cep = _edt_cep.Text;
                    return true;

                case "DSCID":
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                    {
                        if (_spn_cidades.Enabled)
                        {
                            // The city is rebuilt from the selected city code and UF code. An
                            // empty result fails only when the field is required; otherwise it is
                            // still assigned to the contact.
                            MD_Cidade cidade = new MD_Cidade(_spn_cidades.GetSelectedValue(), this._spn_uf.GetSelectedValue());
                            if (cidade.IsEmpty && _cadControle.ObrigaCampoAtual())
                            {
                                return false;
                            }
                            _contato.Cidade = cidade;
                        }
                        return true;
                    }
                    else
                    {
                        _contato.DescricaoCidade = _edt_cidade.Text;
                        return true;
                    }

                case "DSBAIR":
                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                    {
                        if (_spn_bairros.Enabled)
                        {
                            // The bairro is rebuilt from the bairro, city and UF codes, with the
                            // same required-field rule as the city.
                            MD_Bairro bairro = new MD_Bairro(_spn_bairros.GetSelectedValue(), _spn_cidades.GetSelectedValue(), this._spn_uf.GetSelectedValue());
                            if (bairro.IsEmpty && _cadControle.ObrigaCampoAtual())
                            {
                                return false;
                            }
                            _contato.Bairro = bairro;
                        }
                        return true;
                    }
                    else
                    {
                        _contato.DescricaoBairro = _edt_bairro.Text;
                        return true;
                    }

                default:
                    return true;
            }
        }

        //Async Task
        private class AST_ControleCamposCadastro : Ldx_AsyncTask<int, string, bool>
        {
            /// <summary>
            /// Field pass. RunInBackground publishes one step at a time and pauses.
            /// OnProgressUpdate does the UI work for that step and then calls Continue to resume
            /// the loop. The steps are the type spinner, the UF spinner, and then each visible
            /// configuration field in DTCAMPOS order.
            /// </summary>
            private AC_CadastroContatos _acCadastro;
            /// <summary>
            /// Set only when RunInBackground fails, and shown in the alert from OnPostExecute.
            /// </summary>
            private string _msgResult = "";
            public AST_ControleCamposCadastro(AC_CadastroContatos ac) : base()
            {
                _acCadastro = ac;
            }
            protected override void OnPreExecute()
            {
                // The progress dialog stays up for the whole pass and is hidden in OnPostExecute.
                _acCadastro.ProgressDialogShow("Configurando cadastro...").Show();
                base.OnPreExecute();
            }
            protected override void OnPostExecute(bool result)
            {
                _acCadastro.ProgressDialogHide();
                // On failure the message is shown, and no tabs are added or title set.
                if (!result)
                {
                    _acCadastro.ExibeDialogAlerta(_msgResult, true);
                    return;
                }

                // Tabs are added and the TabHost is shown on the first successful pass only; later
                // passes refresh just the fields and the title.
                if (!_acCadastro._cadastroFlexivelCarregado)
                {
                    _acCadastro._cadastroFlexivelCarregado = true;

                    _acCadastro.AdicionaAbas();
                    _acCadastro.tbh_principal.Visibility = ViewStates.Visible;
                }
                _acCadastro.ControlaTituloSecundario();
                base.OnPostExecute(result);
            }
            protected override void OnProgressUpdate(string values)
            {
                // Fixed step tokens load the spinner sources; any other value is treated as a
                // configuration field name.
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
                // A field name with no case in ExibeCarregaCampo is skipped, and Continue still
                // resumes the background loop.
                if (_acCadastro.ExibeCarregaCampo(values))
                {
                    Continue();
                }
                else
                {
                    Continue();
                }
            }
            protected override bool RunInBackground(int[] @params)
            {
                // Spinner sources are loaded first so that the later DSUF and IDTIPO fields find
                // adapters.
                this.PublishProgress("LOAD_ABA_INFOS");
                Pause();

                this.PublishProgress("LOAD_ABA_END");
                Pause();

                // An empty configuration fails with a message. Otherwise each row is visited, and
                // hidden fields are not published, so their label rows are left as they are.
                if (!_acCadastro._cadControle.DTCAMPOS.IsEmpty)
                {
                    _acCadastro._cadControle.DTCAMPOS.First();
                    do
                    {
                        if (_acCadastro._cadControle.VisibilidadeCampoAtual())
                        {
                            // Pausing keeps DTCAMPOS on this row while the UI thread reads the
                            // *CampoAtual values for it.
                            this.PublishProgress(_acCadastro._cadControle.NomeCampoAtual());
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
        private class AST_ValidaGravaCamposCadastro : Ldx_AsyncTask<int, string, bool>
        {
            /// <summary>
            /// Save task. It runs four steps in order: the required-field check, copying the
            /// widgets into the model, the format checks, and the database write. Each field name
            /// is published and the loop pauses, and OnProgressUpdate calls Continue on success or
            /// a cancel helper on failure.
            /// </summary>
            private AC_CadastroContatos _acCadastro;
            /// <summary>
            /// When true, OnProgressUpdate treats tokens as checks (VAL_CONFORMIDADE or a required
            /// field name); when false, it copies the named field into the model.
            /// </summary>
            private bool _lockValidacao = false;
            public AST_ValidaGravaCamposCadastro(AC_CadastroContatos ac)
                : base()
            {
                _acCadastro = ac;
            }
            protected override void OnPreExecute()
            {
                _acCadastro.ProgressDialogShow("Validando formulário...").Show();
                base.OnPreExecute();
            }
            protected override void OnPostExecute(bool result)
            {
                _acCadastro.ProgressDialogHide();
                if (!result)
                {
                    // Failure shows a generic alert, and base.OnPostExecute is not called in that
                    // case.
                    _acCadastro.ExibeDialogAlerta("Ocorreu um erro ao tentar gravar o cadastro!", false);
                    return;
                }
                base.OnPostExecute(result);
            }
            protected override void OnProgressUpdate(string values)
            {
                if (_lockValidacao)
                {
                    if (values == "VAL_CONFORMIDADE")
                    {
                        if (_acCadastro.ValidaConformidadeCampos())
                        {
                            Continue();
                        }
                        else
                        {
                            // Clears any DTCAMPOS filter, hides the progress dialog and cancels.
                            this.CancelaExecucao();
                        }
                        return;
                    }

                    if (_acCadastro.ValidaCampoObrigatorio(values))
                    {
                        Continue();
                    }
                    else
                    {
                        this.CancelaExecucao();
                    }
                    return;
                }

                if (_acCadastro.AtualizaPropriedadeModelo(values))
                {
                    Continue();
                }
                else
                {
                    // The overload alerts with the description of the field that could not be
                    // copied.
                    CancelaExecucao(values);
                }
            }
            protected override bool RunInBackground(int[] @params)
            {
                //Validação de campos obrigatórios
                if (!ValidaCamposObrigatorios())
                {
                    return false;
                }

                //Atualização do ControleCadastro
                if (!AtualizaControleCadastro())
                {
                    return false;
                }

                //Validações específicas
                this._lockValidacao = true;
                // VAL_CONFORMIDADE is only recognized in validation mode, so the flag is set
                // before publishing it and cleared afterwards.
                this.PublishProgress("VAL_CONFORMIDADE");
                Pause();

                this._lockValidacao = false;

                //Grava no banco
                if (_acCadastro._acao == ENN_AcaoDireito.INCLUIR)
                {
                    // The client loaded on inclusion is attached before Insert. A result of zero
                    // or less is logged with the contact code and fails the save.
                    _acCadastro._contato.Cliente = _acCadastro._cliente;
                    if (_acCadastro._contato.Insert() <= 0)
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acao, "ERRO CONTATO: " + _acCadastro._contato.Codigo);
                        return false;
                    }
                }
                else if (_acCadastro._acao == ENN_AcaoDireito.EDITAR)
                {
                    // The stored record is re-read by code. If it is missing or marked EXCLUIDO,
                    // the save fails without calling Update.
                    MD_Contato contato = new MD_Contato(_acCadastro._contato.Codigo);
                    if (contato.IsEmpty || contato.IdfIncluidoAlteradoExcluido == ENN_StatusRegistro.EXCLUIDO)
                    {
                        return false;
                    }
                    if (_acCadastro._contato.Update() <= 0)
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acao, "ERRO CONTATO: " + _acCadastro._contato.Codigo);
                        return false;
                    }
                }

                return true;
            }

            private bool ValidaCamposObrigatorios()
            {
                this._lockValidacao = true;
                // Only rows with IDOBRI = '1' are visited, and each is also checked with
                // ObrigaCampoAtual before its name is published. The filter is cleared afterwards
                // so later walks see every row.
                _acCadastro._cadControle.DTCAMPOS.Filter("IDOBRI = '1'");
                if (_acCadastro._cadControle.DTCAMPOS.First())
                {
                    do
                    {
                        if (_acCadastro._cadControle.ObrigaCampoAtual())
                        {
                            this.PublishProgress(_acCadastro._cadControle.NomeCampoAtual());
                            Pause();
                        }
                    } while (_acCadastro._cadControle.DTCAMPOS.Next());
                }
                _acCadastro._cadControle.DTCAMPOS.Filter("");
                this._lockValidacao = false;

                // The return value is fixed at true. A failing field is handled in
                // OnProgressUpdate, which calls CancelaExecucao instead of Continue.
                return true;
            }
            private bool AtualizaControleCadastro()
            {
                // Visits every configuration row, visible or not, and hands each name to
                // AtualizaPropriedadeModelo; names without a case there change nothing.
                this._lockValidacao = false;
                _acCadastro._cadControle.DTCAMPOS.Filter("");
                if (_acCadastro._cadControle.DTCAMPOS.First())
                {
                    do
                    {
                        this.PublishProgress(_acCadastro._cadControle.NomeCampoAtual());
                        Pause();
                    } while (_acCadastro._cadControle.DTCAMPOS.Next());
                }

                return true;
            }
            private void CancelaExecucao()
            {
                // The filter is cleared here as well, because a cancel can happen partway through
                // the filtered required-field walk.
                _acCadastro._cadControle.DTCAMPOS.Filter("");
                _acCadastro.ProgressDialogHide();
                Cancel();
            }
            private void CancelaExecucao(string nomeCampo)
            {
                // The description is read from the current row. That row is the field that failed,
                // because the background loop paused on it after publishing.
                string dsCampo = _acCadastro._cadControle.DescricaoCampoAtual();
                _acCadastro.ProgressDialogHide();
                Ldx_AlertDialog.Alerta("Não foi possível atualizar o campo " + dsCampo, _acCadastro, null, true);
                Cancel();
            }
        }
    }
}
