/*
 * Runs the Android screen that shows, creates, edits and deletes one customer record held in an
 * MD_Cliente model. Which fields appear, which are editable and which are required come from a
 * per-form field table (_cadControle.DTCAMPOS). AST_ControleCamposCadastro walks that table in the
 * background and hands each field name to the UI thread, which fills and configures the matching
 * widget. AST_ValidaGravaCamposCadastro runs the save in the same handshake: required-field
 * checks, copying widgets into the model, cross-field validation, then insert or update. When
 * IdfUtilizaTabEndereco is on, the address tabs are skipped and addresses are kept through a
 * separate address list activity. Typing a 14-digit CNPJ during inclusion starts a background
 * lookup whose JSON answer prefills fields or creates address rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Modelo;
using Org.Json;
using Persistencia;
using Org.Json;
using DORTATIX;
using Ldx = System.Landix;

namespace Visao
{
	/// <summary>
	/// Portrait only, keyboard hidden on entry, and orientation or screen-size changes are declared
	/// as handled by the activity, so Android does not recreate it on rotation and the loaded
	/// widgets and model survive.
	/// </summary>
	[Activity(Label = "Cadastro do Cliente", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class AC_CadastroCliente: ACN_Base
	{
		/// <summary>
		/// Intent extra with the customer code. It is read with GetStringExtra, so it is null when
		/// absent, which is the inclusion case.
		/// </summary>
		public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_CadastroCliente.INTENT_E_COD_CLIENTE";
		/// <summary>
		/// Intent extra holding an ENN_AcaoDireito value as an int. When absent, IniciaActivity
		/// falls back to VISUALIZAR.
		/// </summary>
		public const string INTENT_E_IDF_ACAO = "com.landix.flex.AC_CadastroCliente.INTENT_E_IDF_ACAO";
		/// <summary>
		/// Result extra for the caller. ExcluiCliente sets it to true and EncerraActivity sets it
		/// to false, so the caller can tell a deletion from a normal save.
		/// </summary>
		public const string INTENT_S_IDF_EXCLUIDO = "com.landix.flex.AC_CadastroCliente.INTENT_S_IDF_EXCLUIDO";
		/// <summary>
		/// Optional prospect code. When present, the prospect's name, phones and address are copied
		/// into the new model before the fields are displayed.
		/// </summary>
		public const string INTENT_E_COD_CLIENTE_PROSPEC = "com.landix.flex.AC_CadastroCliente.INTENT_E_COD_CLIENTE_PROSPEC";
		
		#region Atributos
		
		/// <summary>
		/// Tab tags. They are matched in TabChanged and passed to SetCurrentTabByTag by every
		/// validation that jumps to a failing field, so renaming one changes both uses.
		/// </summary>
		public const string TITULO_TAB_GERAL = "Geral";
		public const string TITULO_TAB_ENDP = "Endereço Principal";
		public const string TITULO_TAB_ENDC = "Endereço Cobrança";
		public const string TITULO_TAB_CONTA = "Contato";
		public const string TITULO_TAB_OBS = "Outras Informações";
		public const string TITULO_TAB_ANEXOS = "Anexos";

		/// <summary>
		/// Tab host for all the tabs. Set up in CarregaComponentesVisuais and shown only after the
		/// field-control task has finished its first run.
		/// </summary>
		private TabHost tbh_principal;
		private EditText edt_codCliente;
		private EditText edt_razSocial;
		private EditText edt_nomFantasia;
		private EditText edt_cpfCnpj;
		private EditText edt_ieRg;
		private EditText edt_orgaoExpIeRg;
		private EditText edt_email;
		private EditText edt_emailNotaFiscalEletronica;
        private EditText edt_emailFinanceiro;
		private COB_Spinner spn_tpPessoa;
		private COB_Spinner spn_ramoAtividade;
		private COB_Spinner spn_praca;
		private EditText edt_respFinanceiro;
		private EditText edt_cpfCnpjRespFinanceiro;
        private EditText edt_grupoProdutosCliente;
		private COB_Spinner spn_grupoProdutosCliente;
        private COB_Spinner spn_grupoCliente;
		private COB_Spinner spn_formaPagamento;
		private COB_Spinner spn_tipoFreteCli;
		private COB_Spinner spn_roteiro;
		/// <summary>
		/// Principal and billing address widgets are bound only when IdfUtilizaTabEndereco is off.
		/// Otherwise they stay null, and every later use is guarded by the same flag or by a null
		/// check.
		/// </summary>
		private EditText edt_enderecoP;
		private EditText edt_bairroP;
		private EditText edt_cidadeP;
		private EditText edt_cepP;
		private EditText edt_estadoP;
		private EditText edt_telefoneP;
		private EditText edt_faxP;
		private EditText edt_CelP;		
		private COB_Spinner spn_cidadeP;
		private COB_Spinner spn_bairroP;
        private CheckBox ckb_endPadrao;
		private EditText edt_enderecoC;
		private EditText edt_bairroC;
		private EditText edt_cidadeC;
		private EditText edt_cepC;
		private EditText edt_estadoC;
		private EditText edt_telefoneC;
		private EditText edt_faxC;
		private COB_Spinner spn_cidadeC;
		private COB_Spinner spn_BairroC;
		private EditText edt_nomeContato;
	    private EditText edt_apelidoContato;
		private EditText edt_cargoContato;
		private EditText edt_telefoneContato;
		private EditText edt_ramalContato;
		private RadioButton rbt_bloqueadoSim;
		private RadioButton rbt_bloqueadoNao;
		private COB_Spinner spn_motivoBloq;
		private EditText edt_obs;
	    private EditText edt_motivoBloqueio;
        private TextView txv_vlrLatitude;
        private TextView txv_vlrLongitude;
        private ImageButton ibt_geoposicionamento;
	    /// <summary>
	    /// In-memory customer model. ExibeCarregaCampo reads from it to fill widgets, and
	    /// AtualizaPropriedadeModelo writes the enabled widget values back before Insert or Update.
	    /// </summary>
	    private MD_Cliente _clienteControle;
        private Button btn_incluirAnexo;
        private ListView ltv_anexos;
        private TextView txv_listaAnexosVazia;
	    /// <summary>
	    /// Created lazily on the first touch, because it needs the tab host and the display size.
	    /// </summary>
	    private GestureDetector _gestureDetector;
	    /// <summary>
	    /// Field configuration for the "TMVOCLI" form. Its DTCAMPOS cursor is moved by the async
	    /// tasks, and the *CampoAtual methods read whichever row the cursor is on. The UI-side
	    /// field handlers must therefore run while the cursor sits on that field.
	    /// </summary>
	    private MD_CadGenerico _cadControle;

		/// <summary>
		/// Request codes for StartActivityForResult. ProcessaActivityResult dispatches on them, so
		/// the numeric values must stay distinct.
		/// </summary>
		private enum EN_RequestCode 
		{
            MOTIVO_EXCLUSAO = 0,
            ABRE_CAD_ENDERECOS = 1,
            ABRE_SELECAO_ARQUIVO = 2,
            LOCALIZACAO_GPS = 3
		}
		
		/// <summary>
		/// Per-tab counters. ExibeCarregaCampo increments them once for each configured field of
		/// the tab. Zero means the tab has not been loaded yet, which TabChanged and
		/// ValidaConformidadeCamposObrigatorios use to trigger lazy loading. CancelaInclusaoEdicao
		/// resets them.
		/// </summary>
		private int _geralCarregada;
		private int _endPrincipalCarregada;
		private int _endCobrancaCarregada;
		private int _contatoCarregada;
		private int _infosCarregada;
		/// <summary>
		/// Ensures tabs, event handlers and tab-host visibility are set up only on the first
		/// successful run of AST_ControleCamposCadastro. AbreEditar and CancelaInclusaoEdicao run
		/// it again.
		/// </summary>
		private bool _cadastroFlexivelCarregado = false;
        /// <summary>
        /// Current mode: view, include or edit. AbreEditar and CancelaInclusaoEdicao change it
        /// together with _cadControle.Acao so that both agree on what is editable.
        /// </summary>
        private ENN_AcaoDireito _acaoCadastro = ENN_AcaoDireito.VISUALIZAR;
        /// <summary>
        /// City cursors for the principal and billing spinners. They are two separate tables, so
        /// each spinner moves its own cursor. The bairro tables are rebuilt whenever a city
        /// changes.
        /// </summary>
        private Ldx.Ldx_DbDataTable _DTCIDP;
        private Ldx.Ldx_DbDataTable _DTCIDC;
        private Ldx.Ldx_DbDataTable _DTBAIP;
        private Ldx.Ldx_DbDataTable _DTBAIC;
        /// <summary>
        /// Attachment list rebuilt from the files in the temporary attachment directory by
        /// CarregaListaAnexos.
        /// </summary>
        private Ldx.Ldx_DbDataTable _DTANEXOS;
	    /// <summary>
	    /// While true, a change to the CPF/CNPJ text during inclusion starts the CNPJ lookup. Code
	    /// that sets the text itself clears it first. EdtCpfCnpj_AfterTextChanged sets it back to
	    /// true after every change, so clearing it suppresses exactly one text change.
	    /// </summary>
	    private bool _lockReceita = true;
		/// <summary>
		/// When true, HabilitaDesabilitaMotivoBloqueio returns without touching the block-reason
		/// widgets.
		/// </summary>
		private bool _lockCheckBloq = false;
		/// <summary>
		/// One-shot suppressor for the city ItemSelected handlers. A handler that finds it true
		/// clears it and ignores that event. It is also raised while tabs load and events are
		/// wired.
		/// </summary>
		private bool _lockChange = false;
        /// <summary>
        /// One-shot suppressor for the billing city handler only. It is set before the CNPJ lookup
        /// selects the billing city, so that selection does not overwrite the UF or reload bairros.
        /// </summary>
        private bool _lockCidadeCobranca = false;

		#endregion
		
		#region OnEvents

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// All setup lives in IniciaActivity, which also aborts the screen when an existing
			// customer cannot be loaded.
			IniciaActivity();
		}

	    protected override void OnDestroy()
	    {
	        base.OnDestroy();

            // Disposes the two city cursors built by CarregaCombosCidade. The null checks cover
            // address-table mode and tabs that were never loaded.
            if (_DTCIDP != null)
                _DTCIDP.Dispose();
            if (_DTCIDC != null)
                _DTCIDC.Dispose();
	    }

	    public override void OnBackPressed()
		{
			// Clears the lookup trigger so a CPF/CNPJ text change while leaving does not start a
			// CNPJ query.
			_lockReceita = false;

			if(_acaoCadastro == ENN_AcaoDireito.EDITAR)
			{
                // In address-table mode, a user allowed to create addresses cannot leave an edit
                // without at least one stored address.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_ENDERECO)).New)
                {
                    // BuscarEnderecos may return null. Both null and an empty table count as
                    // having no address, and the table is disposed on every path.
                    Ldx.Ldx_DbDataTable enderecos = MD_ClienteEnderecos.BuscarEnderecos(_clienteControle.Codigo);

				    if(enderecos == null || enderecos.IsEmpty)
				    {
                        // The alert's callback runs Confirmar, so dismissing it starts the save
                        // flow instead of leaving the screen.
                        Ldx_AlertDialog.Alerta("O cadastro de pelo menos um endereço para o cliente é obrigatório!", this, delegate { Confirmar(); }, true, ENN_TipoAlerta.NENHUM);
					    if(enderecos != null) enderecos.Dispose();
					    return;
				    }

					enderecos.Dispose();
				}

                Ldx_AlertDialog.Confirmar("Deseja realmente cancelar a edição do cliente?", this,
                    delegate
                    {
                        // Marks the record as finished and persists it before closing. AbreEditar
                        // had set the flag to false, so an edit abandoned this way still leaves
                        // the record marked complete.
                        _clienteControle.IdfInclusaoCadFinalizada = true;
                        _clienteControle.Update();
                        Finish();
                    });
			}
			else if(_acaoCadastro == ENN_AcaoDireito.INCLUIR)
			{
                // On inclusion, confirming runs FinalizaInclusaoCliente, which deletes addresses
                // stored under the temporary code before finishing.
                Ldx_AlertDialog.Confirmar("Deseja realmente cancelar a inclusão do cliente?", this, delegate { FinalizaInclusaoCliente(); });
			}
			else 
				base.OnBackPressed();
		}

        protected override void OnResume()
        {
            base.OnResume();

            // A new customer has no code yet, so unread messages are looked up with null instead
            // of a customer code.
            if (_acaoCadastro == ENN_AcaoDireito.INCLUIR)
                AtualizaStatusMensagensNaoLidas(EN_Modulos.CADASTRO_CLIENTE, null);
            else
                AtualizaStatusMensagensNaoLidas(EN_Modulos.CADASTRO_CLIENTE, _clienteControle.Codigo);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Forwards touches to the view and to a gesture detector that swipes between the tabs. The
        /// detector and listener are built once from the display size and the tab count.
        /// </summary>
        private void AC_CadastroCliente_Touch(object sender, View.TouchEventArgs args)
        {
            if (_gestureDetector == null)
            {
                ACN_Base.TabHostGestureListener gestureListener = new ACN_Base.TabHostGestureListener(tbh_principal, WindowManager.DefaultDisplay.Width, WindowManager.DefaultDisplay.Height, QuantidadesAbas);
                _gestureDetector = new GestureDetector(this, gestureListener);
                AddDisposable(gestureListener);
                AddDisposable(_gestureDetector);
            }

            ((View)sender).OnTouchEvent(args.Event);
            _gestureDetector.OnTouchEvent(args.Event);
        }

		#endregion

		/// <summary>
		/// Order matters here. The layout must be bound before the intent is read, and the model
		/// and field control must exist before the emptiness check and the header use them. The
		/// async field load is started last, and ControlaBotoes runs right after starting it,
		/// before any field is filled.
		/// </summary>
		private void IniciaActivity() 
		{
			CarregaComponentesVisuais();
			
            string parCodCliente = Intent.GetStringExtra(INTENT_E_COD_CLIENTE);
            string parCodProspeccao = Intent.GetStringExtra(INTENT_E_COD_CLIENTE_PROSPEC);
            // A missing action extra yields VISUALIZAR, so the screen opens read-only.
            _acaoCadastro = (ENN_AcaoDireito)Intent.GetIntExtra(INTENT_E_IDF_ACAO, (Int32)ENN_AcaoDireito.VISUALIZAR);

            // In inclusion the code is null, which yields an empty model. The check below accepts
            // that only when the action is INCLUIR.
            _clienteControle = new MD_Cliente(parCodCliente);
            _cadControle = new MD_CadGenerico(_acaoCadastro, "TMVOCLI");
            
            // Prospect data is copied into the model before the fields are displayed, so
            // ExibeCarregaCampo shows it as the initial values.
            if(!string.IsNullOrEmpty(parCodProspeccao))
                CarregaClienteProspeccaoNovoCliente(parCodProspeccao);
			
            // For view or edit, a customer that cannot be loaded shows an alert whose callback
            // calls CancelaAbertura, and nothing else is set up.
            if (!(_acaoCadastro == ENN_AcaoDireito.INCLUIR) && (_clienteControle.IsEmpty))
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this, delegate { CancelaAbertura(); }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            FindViewById<TextView>(Resource.Id.acmp_header_tv_title).Text = "Cadastro do Cliente";
			
            if (_acaoCadastro == ENN_AcaoDireito.INCLUIR)
            {
                // Empties the temporary attachment directory so that files left by an earlier
                // session are not listed or packed into this new customer's envelope.
                Ldx.Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_AnexoTemp);
	            FindViewById<TextView>(Resource.Id.acmp_header_tv_subtitle).Text = "Novo Cliente";
                FindViewById<ImageButton>(Resource.Id.acmp_header_ibt_chat).Click += delegate { AbreModuloMensagens(EN_Modulos.CADASTRO_CLIENTE, null); };
            }
			else
            {
                FindViewById<TextView>(Resource.Id.acmp_header_tv_subtitle).Text = _clienteControle.RazaoSocial;
                FindViewById<ImageButton>(Resource.Id.acmp_header_ibt_chat).Click += delegate { AbreModuloMensagens(EN_Modulos.CADASTRO_CLIENTE, _clienteControle.Codigo); };
            }

            // Logs the opening with the action and the code. The code is null during inclusion.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acaoCadastro, "CLIENTE: " + _clienteControle.Codigo);

			// Starts AST_ControleCamposCadastro, which loads tab data and fills each configured
			// field asynchronously. Tabs and events are wired only when it finishes.
			ExecutaControlaExibicaoCampos();
			ControlaBotoes();

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.CADASTRO_CLIENTE, "", this);
		}
		
		/// <summary>
		/// Binds every widget. It must run before anything touches the fields. Address widgets are
		/// bound only when IdfUtilizaTabEndereco is off, because in that mode the address tabs are
		/// not used.
		/// </summary>
		private void CarregaComponentesVisuais()
		{
            SetContentView(Resource.Layout.AC_CadatroCliente);
			
			// Android.Resource.Id.TabHost is the framework id the tab host must use, and Setup
			// must run before any tab is added.
			tbh_principal = FindViewById<TabHost> (Android.Resource.Id.TabHost);
            tbh_principal.Setup();
			FindViewById<FrameLayout>(Resource.Id.acm_corpo).Visibility = ViewStates.Visible;
			
			edt_codCliente = GetEditText(Resource.Id.aclg_egeral_edt_value);
			edt_razSocial = GetEditText(Resource.Id.aclg_erazs_edt_value);
			edt_nomFantasia = GetEditText(Resource.Id.aclg_enomf_edt_value);
			edt_cpfCnpj = GetEditText(Resource.Id.aclg_ecgccf_edt_value);
			edt_ieRg = GetEditText(Resource.Id.aclg_eieria_edt_value);
			edt_orgaoExpIeRg = GetEditText(Resource.Id.aclg_eexpoie_edt_value);
			edt_email = GetEditText(Resource.Id.aclg_email_edt_value);
			edt_emailNotaFiscalEletronica = GetEditText(Resource.Id.aclg_emailnf_edt_value);
			spn_ramoAtividade = GetCobSpinner(Resource.Id.aclg_eramoa_spn_value);
			spn_praca = GetCobSpinner(Resource.Id.aclg_emzona_spn_value);
			spn_tpPessoa = GetCobSpinner(Resource.Id.aclg_etp_spn_value);
            // Wired here, before values are loaded. ExibeCarregaCampo therefore clears
            // _lockReceita before putting the stored CPF/CNPJ into the field.
            edt_cpfCnpj.AfterTextChanged += EdtCpfCnpj_AfterTextChanged;

			edt_respFinanceiro = GetEditText(Resource.Id.aclg_erespf_edt_value);
			edt_cpfCnpjRespFinanceiro = GetEditText(Resource.Id.aclg_ecgccr_edt_value);
            edt_emailFinanceiro = GetEditText(Resource.Id.aclg_emailf_edt_value);
			spn_formaPagamento = GetCobSpinner(Resource.Id.aclg_eformap_spn_value);
			spn_tipoFreteCli = GetCobSpinner(Resource.Id.aclg_etpfret_spn_value);
			spn_roteiro = GetCobSpinner(Resource.Id.aclg_eroteiro_spn_value);
            spn_grupoProdutosCliente = GetCobSpinner(Resource.Id.aclg_egrpr_spn_value);
            spn_grupoCliente = GetCobSpinner(Resource.Id.aclg_egrcl_spn_value);
			
			if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
			{
				edt_enderecoP = GetEditText(Resource.Id.acle_endPri_edt_value);
				edt_bairroP = GetEditText(Resource.Id.acle_edtBairroP_edt_value);
				edt_cidadeP = GetEditText(Resource.Id.acle_edtCidP_edt_value);
				edt_estadoP = GetEditText(Resource.Id.acle_edtUfP_edt_value);
				edt_cepP = GetEditText(Resource.Id.acle_edtCepP_edt_value);
				edt_telefoneP = GetEditText(Resource.Id.acle_ecPri_edt_value);
				edt_faxP = GetEditText(Resource.Id.acle_efaxP_edt_value);
                edt_CelP = GetEditText(Resource.Id.acle_ecelP_edt_value);
				
				spn_cidadeP = GetCobSpinner(Resource.Id.acle_spnCidadePrincipal);
				spn_bairroP = GetCobSpinner(Resource.Id.acle_spnBairroPrincipal);
                ckb_endPadrao = GetCheckBox(Resource.Id.acle_chkEndPadrao);
				
				edt_enderecoC = GetEditText(Resource.Id.aclec_endC_edt_value);
				edt_bairroC = GetEditText(Resource.Id.aclec_bairroC_edt_value);
				edt_cidadeC = GetEditText(Resource.Id.aclec_erepedC_edt_value);
				edt_estadoC = GetEditText(Resource.Id.aclec_edtUfc_edt_value);
				edt_cepC = GetEditText(Resource.Id.aclec_cepC_edt_value);
				edt_telefoneC = GetEditText(Resource.Id.aclec_ecc_edt_value);
				edt_faxC = GetEditText(Resource.Id.aclec_efaxC_edt_value);
				
				spn_cidadeC = GetCobSpinner(Resource.Id.aclec_spnCidadeCobranca);
				spn_BairroC = GetCobSpinner(Resource.Id.aclec_spnBairroCobranca);
			}
			
			edt_nomeContato = GetEditText(Resource.Id.aclcnt_ename_edt_value);
		    edt_apelidoContato = GetEditText(Resource.Id.aclcnt_eapelido_edt_value);
			edt_cargoContato = GetEditText(Resource.Id.aclcnt_ecargo_edt_value);
			edt_telefoneContato = GetEditText(Resource.Id.aclcnt_etelefone_edt_value);
			edt_ramalContato = GetEditText(Resource.Id.aclcnt_eramal_edt_value);
			
		    rbt_bloqueadoSim = (RadioButton)FindViewById(Resource.Id.aclo_rbtBlqSim);
		    rbt_bloqueadoNao = (RadioButton)FindViewById(Resource.Id.aclo_rbtBlqNao);
            // The "No" radio caption is set in code.
            rbt_bloqueadoNao.Text = "Não";
			spn_motivoBloq = GetCobSpinner(Resource.Id.aclo_motivobloq_spn_value);
			edt_obs = GetEditText(Resource.Id.aclo_eobs_edt_value);
		    edt_motivoBloqueio = GetEditText(Resource.Id.aclo_eGotivoBloqueio_edt_value);
            edt_grupoProdutosCliente = GetEditText(Resource.Id.aclg_grpr_edt_value);
            txv_vlrLatitude = GetTextView(Resource.Id.aclg_elatitude_tv_value);
            txv_vlrLongitude = GetTextView(Resource.Id.aclg_elongitude_tv_value);
            ibt_geoposicionamento = GetImageButton(Resource.Id.aclg_ephone_ibt_gps);

            // When the parameter is "1", the observation is capped at 200 characters by an input
            // filter. Otherwise the layout's limit applies.
            if (MDN_GlobalVars.ParametrosGlobais.IdfTamanhoObservacaoCli == "1")
                edt_obs.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(200) });

		    btn_incluirAnexo = (Button)FindViewById(Resource.Id.aclan_incluirAnexo_btn);
            ltv_anexos = (ListView)FindViewById(Resource.Id.aclan_list);
            txv_listaAnexosVazia = (TextView)FindViewById(Resource.Id.aclan_listaVazia);

            #region AddDisposable

            // Registers the widgets with the base class's AddDisposable, the same call used for
            // the gesture objects.
            AddDisposable(tbh_principal);
            AddDisposable(edt_codCliente);
            AddDisposable(edt_razSocial);
            AddDisposable(edt_nomFantasia);
            AddDisposable(edt_cpfCnpj);
            AddDisposable(edt_ieRg);
            AddDisposable(edt_orgaoExpIeRg);
            AddDisposable(edt_email);
            AddDisposable(edt_emailNotaFiscalEletronica);
            AddDisposable(edt_respFinanceiro);
            AddDisposable(edt_cpfCnpjRespFinanceiro);
            AddDisposable(edt_emailFinanceiro);
            AddDisposable(spn_ramoAtividade);
            AddDisposable(spn_tpPessoa);
            AddDisposable(spn_praca);
            AddDisposable(spn_formaPagamento);
            AddDisposable(spn_tipoFreteCli);
            AddDisposable(spn_roteiro);
            AddDisposable(spn_grupoProdutosCliente);
            AddDisposable(spn_grupoCliente);
            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
            {
                AddDisposable(edt_enderecoP);
                AddDisposable(edt_bairroP);
                AddDisposable(edt_cidadeP);
                AddDisposable(edt_estadoP);
                AddDisposable(edt_telefoneP);
                AddDisposable(edt_cepP);
                AddDisposable(edt_faxP);
                AddDisposable(edt_CelP);
                AddDisposable(edt_enderecoC);
                AddDisposable(edt_bairroC);
                AddDisposable(edt_cidadeC);
                AddDisposable(edt_estadoC);
                AddDisposable(edt_telefoneC);
                AddDisposable(edt_cepC);
                AddDisposable(edt_faxC);
            }

            AddDisposable(edt_nomeContato);
		    AddDisposable(edt_apelidoContato);
            AddDisposable(edt_cargoContato);
            AddDisposable(edt_telefoneContato);
            AddDisposable(edt_ramalContato);
		    AddDisposable(rbt_bloqueadoSim);
            AddDisposable(rbt_bloqueadoNao);
            AddDisposable(edt_obs);
            AddDisposable(edt_grupoProdutosCliente);
            AddDisposable(spn_motivoBloq);
            AddDisposable(edt_motivoBloqueio);
            AddDisposable(txv_vlrLatitude);
            AddDisposable(txv_vlrLongitude);
            AddDisposable(ibt_geoposicionamento);
            AddDisposable(spn_bairroP);
            AddDisposable(spn_BairroC);
            AddDisposable(btn_incluirAnexo);
            AddDisposable(ltv_anexos);
            AddDisposable(txv_listaAnexosVazia);
            AddDisposable(ckb_endPadrao);
            #endregion
		}
		
		/// <summary>
		/// Wires all change and click handlers. It is called once, from
		/// AST_ControleCamposCadastro.OnPostExecute after every field has its initial value, so
		/// filling the fields does not fire these handlers. The CPF/CNPJ text handler is the
		/// exception and is wired earlier.
		/// </summary>
		private void CarregaEventosComponentes()
		{
			_lockChange = true;
			
			tbh_principal.TabChanged += delegate { TabChanged(); };
			
			if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
			{
                // City handlers exist only when the address widgets are bound, that is, when
                // IdfUtilizaTabEndereco is off.
                spn_cidadeC.ItemSelected += spn_cidadeC_ItemSelected;
                spn_cidadeP.ItemSelected += spn_cidadeP_ItemSelected;
			}

            // Both radios call the same handler, because checking one unchecks the other and
            // either event can change whether a block reason applies.
            rbt_bloqueadoSim.CheckedChange += delegate { HabilitaDesabilitaMotivoBloqueio(); };
            rbt_bloqueadoNao.CheckedChange += delegate { HabilitaDesabilitaMotivoBloqueio(); };
			
			if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
                ckb_endPadrao.CheckedChange += delegate { CopiaEnderecos(); };

            FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_edit).Click += delegate { AbreEditar(); };
            FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_cancel).Click += delegate { Cancelar(); };
            // Deletion runs Excluir only after confirmation. Excluir then applies its own
            // permission and order checks.
            FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_delete).Click += delegate 
			{ 
				Ldx_AlertDialog.Confirmar("Deseja realmente excluir o cliente?", this, delegate { Excluir(); }, null, true);
			};
            FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_confirm).Click += delegate { Confirmar(); };
            btn_incluirAnexo.Click += delegate { IncluirAnexo(); };

            spn_tpPessoa.ItemSelected += spn_tpPessoa_ItemSelected;

            // A long click on the CPF/CNPJ field shows this message. The handler does nothing
            // else.
            edt_cpfCnpj.LongClick += delegate { ShowToast("A opção LongClick está desabilitada pois não é permitido colar informações neste campo.", ToastLength.Long); };

            ibt_geoposicionamento.Click += delegate { AbreActivityLocalizacaoGPS(); };
			
			_lockChange = false;
		}

        /// <summary>
        /// Copies a prospect's contact and principal address data into the model being created.
        /// CodigoCliProspeccao is kept so that the save task can mark the prospect as converted
        /// after the insert.
        /// </summary>
        private void CarregaClienteProspeccaoNovoCliente(string codigoCliProspec)
        {
            var cliProspec = new MD_ClienteProspeccao(codigoCliProspec);

            _clienteControle.NomeFantasia = cliProspec.Nome;
            _clienteControle.TelefonePrincipal = cliProspec.Telefone;
            _clienteControle.CelularPrincipal = cliProspec.Celular;
            _clienteControle.DesEnderecoPrincipal = cliProspec.Endereco;
            _clienteControle.CepPrincipal = cliProspec.Cep;
            _clienteControle.CidadePrincipal = cliProspec.Cidade;
            _clienteControle.DesCidadePrincipal = cliProspec.DescricaoCidade;
            _clienteControle.BairroPrincipal = cliProspec.Bairro;
            _clienteControle.DesBairroPrincipal = cliProspec.DescricaoBairro;
            _clienteControle.CodigoCliProspeccao = cliProspec.Codigo;
        }

		/// <summary>
		/// Footer cancel. It performs the same address check and confirmation as OnBackPressed but
		/// calls CancelaInclusaoEdicao. An edit therefore returns to view mode instead of closing,
		/// and an inclusion just finishes without calling FinalizaInclusaoCliente.
		/// </summary>
		private void Cancelar()
		{
			if(_acaoCadastro == ENN_AcaoDireito.EDITAR)
			{
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_ENDERECO)).New)
                {
                    Ldx.Ldx_DbDataTable enderecos = MD_ClienteEnderecos.BuscarEnderecos(_clienteControle.Codigo);

                    if (enderecos == null || enderecos.IsEmpty)
                    {
                        Ldx_AlertDialog.Alerta("O cadastro de pelo menos um endereço para o cliente é obrigatório!", this, delegate { Confirmar(); }, true, ENN_TipoAlerta.NENHUM);
                        if (enderecos != null) enderecos.Dispose();
                        return;
                    }

                    enderecos.Dispose();
                }

                Ldx_AlertDialog.Confirmar("Deseja realmente cancelar a edição do cliente?", this,
                    delegate
                    {
                        _clienteControle.IdfInclusaoCadFinalizada = true;
                        _clienteControle.Update();
                        CancelaInclusaoEdicao();
                    });
			}
			else if(_acaoCadastro == ENN_AcaoDireito.INCLUIR)
			{
                Ldx_AlertDialog.Confirmar("Deseja realmente cancelar a inclusão do cliente?", this, delegate { CancelaInclusaoEdicao(); });
			}
		}
		
		/// <summary>
		/// Starts the save task. The outcome comes back through PosPostGravaCliente.
		/// </summary>
		private void Confirmar()
		{
            AST_ValidaGravaCamposCadastro confirmar = new AST_ValidaGravaCamposCadastro(this);
		    confirmar.OnPosPostExecute += PosPostGravaCliente;
            confirmar.Execute();
		}

        /// <summary>
        /// Handles the save task's bool result. On false it shows a toast and keeps the screen
        /// open. On true it logs, confirms, and either opens the address list or closes with Ok.
        /// </summary>
        private void PosPostGravaCliente(int idAsyncTask, object result)
        {
            if (!(bool)result)
            {
                ShowToast("Ocorreu um erro ao tentar persistir dados do cliente!", ToastLength.Long);
                return;
            }

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acaoCadastro, "SUCESSO CLIENTE: " + _clienteControle.Codigo);
			// The toast verb is picked from the action: INCLUIR gives "incluído", EDITAR gives
			// "alterado", and any other value gives "excluído".
			ShowToast("Cliente " + (_acaoCadastro==ENN_AcaoDireito.INCLUIR ? "incluído" : _acaoCadastro==ENN_AcaoDireito.EDITAR ? "alterado" : "excluído") + " com sucesso!", ToastLength.Short);

            // In address-table mode, finalizing is deferred. The address list is opened, and only
            // an Ok result from it (ABRE_CAD_ENDERECOS) calls EncerraActivity.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
                AbreEnderecos();
            else
                EncerraActivity(Result.Ok);
        }

        /// <summary>
        /// Opens the address list for this customer. After an inclusion, Codigo already holds the
        /// newly generated code, because the save task replaced the temporary one.
        /// </summary>
        private void AbreEnderecos()
        {
            Intent it = new Intent(this, typeof(AC_ListaClienteEnderecos));
            it.PutExtra("AC_ListaClienteEnderecos_EXTRA_CODIGO_CLIENTE", _clienteControle.Codigo);
            StartActivityForResult(it, (Int32)EN_RequestCode.ABRE_CAD_ENDERECOS);
        }

		/// <summary>
		/// Ends the screen with a result. Only Result.Ok marks the record finished and persists it.
		/// The excluded flag is always false here, because deletions go through ExcluiCliente.
		/// </summary>
		private void EncerraActivity(Result res)
		{
			if(res == Result.Ok)
			{
				_clienteControle.IdfInclusaoCadFinalizada = true;
				_clienteControle.Update();
			}
			
			Intent it = new Intent();
			it.PutExtra(INTENT_S_IDF_EXCLUIDO, false);
			SetResult(res, it);
			
			Finish();
		}
		
		/// <summary>
		/// Cross-field checks run after the model update. Any tab not loaded yet (counter 0) is
		/// loaded first so its widgets have adapters and values. The checks then run in a fixed
		/// order, and the first failure shows an alert, focuses the field, switches to its tab and
		/// returns false.
		/// </summary>
		private bool ValidaConformidadeCamposObrigatorios()
		{
			if(_geralCarregada == 0)
				CarregaAbaGeral();
			
			if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
			{
				if(_endPrincipalCarregada == 0)
					CarregaAbaEnderecoPrincipal();
				
				if(_endCobrancaCarregada == 0)
					CarregaAbaEnderecoCobranca();
			}
				
			if(_contatoCarregada == 0)
				CarregaAbaContato();
			
			if(_infosCarregada == 0)
				CarregaAbaInfos();
			
			// Type index: 0 is blank, 1 is F and 2 is J, matching the row order of
			// CarregaSpinnerTipoPessoa. When the spinner is disabled, the stored type is mapped
			// the same way, so "J" gives 2 and anything other than F or J gives -1.
			int idfTipoPessoa = -1;
			if(spn_tpPessoa.Enabled)
				idfTipoPessoa = spn_tpPessoa.SelectedItemPosition;
			else 
				idfTipoPessoa = (_clienteControle.IdfTipoPessoa == "J" ? 2 : (_clienteControle.IdfTipoPessoa == "F" ? 1 : -1));
			
			// The document check runs only for a known type and only when the CPF/CNPJ row is
			// shown.
			if(idfTipoPessoa >= 1 && GetLinearLayout(Resource.Id.aclg_ecgccf_ll).Visibility == ViewStates.Visible)
			{
				string cpfCnpj = edt_cpfCnpj.Text.Trim();
				// Removes '-', '.' and '/' before counting, so "12.345.678/0001-90" becomes the 14
				// characters "12345678000190".
				cpfCnpj = new Ldx.Ldx_Object(cpfCnpj).RemoveChars(new[]{'-', '.', '/'}).AsString;
				
				// For a natural person, a non-empty value must have 11 characters and pass the CPF
				// check-digit test. An empty value passes.
				if(idfTipoPessoa == 1 && cpfCnpj.Length > 0 && (cpfCnpj.Length != 11 || !Ldx.Ldx_CPF.Valida(cpfCnpj)))
				{
					Ldx_AlertDialog.Alerta("CPF inválido!", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_cpfCnpj.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
					return false;
				}
				
				// For a legal person, a non-empty value must have 14 characters and pass the CNPJ
				// check-digit test.
				if(idfTipoPessoa == 2 && cpfCnpj.Length > 0 && (cpfCnpj.Length != 14 || !Ldx.Ldx_CNPJ.Valida(cpfCnpj)))
				{
					Ldx_AlertDialog.Alerta("CNPJ inválido!", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_cpfCnpj.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
					return false;
				}
				
				// A positive type index other than 1 or 2 cannot select a rule, so a non-empty
				// document is rejected.
				if(idfTipoPessoa != 1 && idfTipoPessoa != 2 && cpfCnpj.Length > 0)
				{
					Ldx_AlertDialog.Alerta("Selecione um tipo de pessoa (Física/Jurídica) para que o CPF/CNPJ possa ser validado!", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_cpfCnpj.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
					return false;
				}
			}
			
			// The financial responsible's document is skipped when blank, "0" or disabled. The
			// type follows from the stripped length: up to 11 characters is checked as a CPF, more
			// as a CNPJ. For example, 10 digits fails the CPF rule and 13 digits fails the CNPJ
			// rule.
			if(!string.IsNullOrEmpty(edt_cpfCnpjRespFinanceiro.Text.Trim()) && edt_cpfCnpjRespFinanceiro.Text.Trim() != "0" && edt_cpfCnpjRespFinanceiro.Enabled)
			{
				string cpfCnpjRespFinanceiro = edt_cpfCnpjRespFinanceiro.Text.Trim();
				cpfCnpjRespFinanceiro = new Ldx.Ldx_Object(cpfCnpjRespFinanceiro).RemoveChars(new[]{'-', '.', '/'}).AsString;
				
				if(cpfCnpjRespFinanceiro.Length <= 11 && (cpfCnpjRespFinanceiro.Length != 11 || !Ldx.Ldx_CPF.Valida(cpfCnpjRespFinanceiro)))
				{
					Ldx_AlertDialog.Alerta("CPF do Responsável Financeiro inválido!", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_cpfCnpjRespFinanceiro.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
					return false;
				}
				
				if(cpfCnpjRespFinanceiro.Length > 11 && (cpfCnpjRespFinanceiro.Length != 14 || !Ldx.Ldx_CNPJ.Valida(cpfCnpjRespFinanceiro)))
				{
					Ldx_AlertDialog.Alerta("CNPJ do Responsável Financeiro inválido!", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_cpfCnpjRespFinanceiro.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
					return false;
				}
			}
			
			// After removing '-' and '.', a non-empty CEP must be exactly 8 characters, so
			// "12.345-678" passes as "12345678". An empty CEP passes.
			if(GetLinearLayout(Resource.Id.acle_edtCepP_ll).Visibility == ViewStates.Visible && edt_cepP.Enabled)
			{
				string cepP = new Ldx.Ldx_Object(edt_cepP.Text).RemoveChars(new[]{'-', '.'}).AsString;
				if(cepP.Length > 0 && (cepP.Length != 8))
				{
					Ldx_AlertDialog.Alerta("CEP inválido!", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_cepP.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDP);
					return false;
				}
			}
			
			if(GetLinearLayout(Resource.Id.aclec_cepC_ll).Visibility == ViewStates.Visible && edt_cepC.Enabled)
			{
				string cepC = new Ldx.Ldx_Object(edt_cepC.Text).RemoveChars(new[]{'-', '.'}).AsString;
				if(cepC.Length > 0 && (cepC.Length != 8))
				{
					Ldx_AlertDialog.Alerta("CEP inválido!", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_cepC.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDC);
					return false;
				}
			}
			
			// The 27 accepted state codes. Comparisons upper-case the input first, so "sp" passes.
			List<string> listaEstadosBr = new List<string> { "AC", "AL", "AP", "AM", "BA", "CE", "DF", "ES", "GO", "MA", "MT",
															 "MS", "MG", "PA", "PB", "PR", "PE", "PI", "RJ", "RN", "RS",
															 "RO", "RR", "SC", "SP", "SE", "TO" };
			
			// A non-empty principal UF must be in the list. An empty one is left to the
			// required-field check.
			if(GetLinearLayout(Resource.Id.acle_EdtUfP_ll).Visibility == ViewStates.Visible && edt_estadoP.Enabled &&
			   !string.IsNullOrEmpty(edt_estadoP.Text) && !listaEstadosBr.Contains(edt_estadoP.Text.ToUpper()))
			{
				Ldx_AlertDialog.Alerta("O estado do end. principal é invalido!", this, null, true, ENN_TipoAlerta.NENHUM);
				edt_estadoP.RequestFocus();
				tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDP);
				return false;
			}
			
			if(GetLinearLayout(Resource.Id.aclec_edtUfc_ll).Visibility == ViewStates.Visible && edt_estadoC.Enabled &&
			   !string.IsNullOrEmpty(edt_estadoC.Text) && !listaEstadosBr.Contains(edt_estadoC.Text.ToUpper()))
			{
				Ldx_AlertDialog.Alerta("O estado do end. cobrança é invalido!", this, null, true, ENN_TipoAlerta.NENHUM);
				edt_estadoC.RequestFocus();
				tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDC);
				return false;
			}
			
			// The state registration is checked only for legal persons: the enabled spinner shows
			// J, or the stored type is J. It is skipped when blank, when "ISENTO" in any case, and
			// in address-table mode, where no UF field exists.
			if(GetLinearLayout(Resource.Id.aclg_eieria_ll).Visibility == ViewStates.Visible && edt_ieRg.Enabled)
			{
				if((spn_tpPessoa.Enabled && spn_tpPessoa.GetSelectedValue()=="J") ||
					_clienteControle.IdfTipoPessoa == "J")
				{
					if(!string.IsNullOrEmpty(edt_ieRg.Text.Trim()) && edt_ieRg.Text.Trim().ToUpper() != "ISENTO" &&
					   !MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
					{
						// The UF comes from the visible, enabled state field, otherwise from the
						// stored principal UF. Ldx_IE.Valida receives it with the stripped
						// registration.
						string estado = string.Empty;
						if(GetLinearLayout(Resource.Id.acle_EdtUfP_ll).Visibility == ViewStates.Visible && edt_estadoP.Enabled)
							estado = edt_estadoP.Text.Trim();
						else
							estado = _clienteControle.UfPrincipal;
						
						if(!listaEstadosBr.Contains(estado.ToUpper()))
						{
							Ldx_AlertDialog.Alerta("O estado do end. principal é invalido!", this, null, true, ENN_TipoAlerta.NENHUM);
                            if(edt_estadoP != null)
							    edt_estadoP.RequestFocus();
							tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDP);
							return false;
						}
						
						if(!Ldx.Ldx_IE.Valida(new Ldx.Ldx_Object(edt_ieRg.Text.Trim()).RemoveChars(new[]{'-', '.', '/'}).AsString, estado))
						{
							Ldx_AlertDialog.Alerta("IE inválida!", this, null, true, ENN_TipoAlerta.NENHUM);
							edt_ieRg.RequestFocus();
							tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
							return false;
						}
					}
				}
			}
			
			// Each of the three e-mail fields is validated only when non-empty, through
			// MD_Cliente.ValidacaoEmail.
			string email = edt_email.Text;
			if(email.Length > 0)
			{
				if(!MD_Cliente.ValidacaoEmail(email))
				{
					Ldx_AlertDialog.Alerta("O campo <E-mail> não foi preenchido corretamente", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_email.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
					return false;
				}
			}
			
			email = edt_emailNotaFiscalEletronica.Text;
			if(email.Length > 0)
			{
				if(!MD_Cliente.ValidacaoEmail(email))
				{
					Ldx_AlertDialog.Alerta("O campo <E-mail> não foi preenchido corretamente", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_emailNotaFiscalEletronica.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
					return false;
				}
			}

			email = edt_emailFinanceiro.Text;
			if(email.Length > 0)
			{
				if(!MD_Cliente.ValidacaoEmail(email))
				{
					Ldx_AlertDialog.Alerta("O campo <E-mail> não foi preenchido corretamente", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_emailFinanceiro.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_GERAL);
					return false;
				}
			}
			
			// In non-table mode, each non-empty phone, fax or mobile must have 10 to 15 characters
			// once spaces are removed and must pass ValidacaoTelefone. For example, "11 98765
			// 4321" counts 11 characters and passes the length rule, while "9876 5432" counts 8
			// and is rejected.
			string telefone = "";
			if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
			{
				telefone = edt_telefoneP.Text;
				if(telefone.Length > 0)
				{
					if(edt_telefoneP.Text.Replace(" ", "").Length < 10 || edt_telefoneP.Text.Replace(" ", "").Length > 15 || !MD_Cliente.ValidacaoTelefone(telefone))
					{
						Ldx_AlertDialog.Alerta("O campo <Telefone> não foi preenchido corretamente (DDD+Número)", this, null, true, ENN_TipoAlerta.NENHUM);
						edt_telefoneP.RequestFocus();
						tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDP);
						return false;
					}
				}
				
				telefone = edt_telefoneC.Text;
				if(telefone.Length > 0)
				{
					if(edt_telefoneC.Text.Replace(" ", "").Length < 10 || edt_telefoneC.Text.Replace(" ", "").Length > 15 || !MD_Cliente.ValidacaoTelefone(telefone))
					{
						Ldx_AlertDialog.Alerta("O campo <Telefone> não foi preenchido corretamente (DDD+Número)", this, null, true, ENN_TipoAlerta.NENHUM);
						edt_telefoneC.RequestFocus();
						tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDC);
						return false;
					}
				}
				
				telefone = edt_faxP.Text;
				if(telefone.Length > 0)
				{
					if(edt_faxP.Text.Replace(" ", "").Length < 10 || edt_faxP.Text.Replace(" ", "").Length > 15 || !MD_Cliente.ValidacaoTelefone(telefone))
					{
						Ldx_AlertDialog.Alerta("O campo <Telefone> não foi preenchido corretamente (DDD+Número)", this, null, true, ENN_TipoAlerta.NENHUM);
						edt_faxP.RequestFocus();
						tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDP);
						return false;
					}
				}
				
				telefone = edt_faxC.Text;
				if(telefone.Length > 0)
				{
					if(edt_faxC.Text.Replace(" ", "").Length < 10 || edt_faxC.Text.Replace(" ", "").Length > 15 || !MD_Cliente.ValidacaoTelefone(telefone))
					{
						Ldx_AlertDialog.Alerta("O campo <Telefone> não foi preenchido corretamente (DDD+Número)", this, null, true, ENN_TipoAlerta.NENHUM);
						edt_faxC.RequestFocus();
						tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDC);
						return false;
					}
				}
				
				telefone = edt_CelP.Text;
				if(telefone.Length > 0)
				{
					if(edt_CelP.Text.Replace(" ", "").Length < 10 || edt_CelP.Text.Replace(" ", "").Length > 15 || !MD_Cliente.ValidacaoTelefone(telefone))
					{
						Ldx_AlertDialog.Alerta("O campo <Telefone> não foi preenchido corretamente (DDD+Número)", this, null, true, ENN_TipoAlerta.NENHUM);
						edt_CelP.RequestFocus();
						tbh_principal.SetCurrentTabByTag(TITULO_TAB_ENDP);
						return false;
					}
				}
			}
			
			// The contact phone follows the same 10 to 15 rule in both address modes.
			telefone = edt_telefoneContato.Text;
			if(telefone.Length > 0)
			{
				if(edt_telefoneContato.Text.Replace(" ", "").Length < 10 || edt_telefoneContato.Text.Replace(" ", "").Length > 15 || !MD_Cliente.ValidacaoTelefone(telefone))
				{
					Ldx_AlertDialog.Alerta("O campo <Telefone> não foi preenchido corretamente (DDD+Número)", this, null, true, ENN_TipoAlerta.NENHUM);
					edt_telefoneContato.RequestFocus();
					tbh_principal.SetCurrentTabByTag(TITULO_TAB_CONTA);
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Deletion guards, in order: profile permission for customers not created in the field, a
		/// pending order when IdfModuloPedido is 0, a fresh reload to detect an earlier deletion, a
		/// recorded no-sale reason, and any order. Only then does it pick between immediate
		/// deletion and asking for a deletion reason.
		/// </summary>
		private void Excluir()
		{
            // Without the profile permission, only customers whose IdfIAE is "I" can be deleted.
            if (!MDN_GlobalVars.ParametrosPerfil.IdfPermiteAlterarExcluirContatos && _clienteControle.IdfIAE != "I")
            {
                Ldx_AlertDialog.Alerta("Não é permitido excluir este cliente!\n\nApenas clientes incluídos em campo podem ser excluídos!", this, null, false);
                return;
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == 0 && !MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoCliAlterado && _clienteControle.PossuiPedido(true))
            {
                Ldx_AlertDialog.Alerta("Cliente com pedido não descarregado. Não é permitido excluir este cliente!", this, null, false);
                return;
            }

		    // Reloads by code, so the check sees the stored state. An empty record or IdfIAE "E"
		    // means it is already deleted.
		    MD_Cliente cliente = new MD_Cliente(_clienteControle.Codigo);
			if(cliente.IsEmpty || cliente.IdfIAE == "E")
			{
				Ldx_AlertDialog.Informacao("Este cliente já foi excluído!", this, null, true);
				return;
			}
			
			// MotivoNaoVendaNaoDescarregado returns a reason code. A non-empty MD_MotivoNaoVenda
			// built from it means a no-sale reason exists, which blocks deletion.
			if(!new MD_MotivoNaoVenda(_clienteControle.MotivoNaoVendaNaoDescarregado()).IsEmpty)
			{
				Ldx_AlertDialog.Alerta("Cliente com motivo de não venda registrado!\n\nNão é permitido excluir clientes com motivo de não venda.", this, null, true);
				return;
			}
			
			if(_clienteControle.PossuiPedido(true))
			{
				Ldx_AlertDialog.Alerta("Cliente com pedido(s)!\n\nNão é permitido excluir clientes com pedido(s).", this, null, true);
				return;
			}
			
			// Customers with IdfIAE "I" are deleted at once. Others go through the reason activity
			// when IdfMotivoExclusao is on, and ProcessaActivityResult calls ExcluiCliente after
			// the reason is inserted.
			if(_clienteControle.IdfIAE == "I")
				ExcluiCliente();
			else if(MDN_GlobalVars.ParametrosGlobais.IdfMotivoExclusao)
			{
				Intent it = new Intent(this, typeof(AC_MotExclusaoCliente));
                it.PutExtra("com.landix.flex.AC_MotExclusaoCliente.INTENT_E_RAZ_CLIENTE", _clienteControle.RazaoSocial);
				StartActivityForResult(it, (int)EN_RequestCode.MOTIVO_EXCLUSAO);
			}
			else
				ExcluiCliente();
		}
		
		/// <summary>
		/// Customers with IdfIAE "I" are removed physically: their addresses, the row and the
		/// "Cliente&lt;code&gt;.lme" envelope. Others get IdfIAE "E" through Update, with
		/// ExcluiEnderecosDoCliente called with false. A row count of 0 or less logs and shows an
		/// error without closing. Success closes with Ok and the excluded flag set to true.
		/// </summary>
		private void ExcluiCliente()
		{			
			if(_clienteControle.IdfIAE == "I")
			{
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
                    MD_ClienteEnderecos.ExcluiEnderecosDoCliente(_clienteControle.Codigo, true);

                if (_clienteControle.Delete() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acaoCadastro, "ERRO CLIENTE: "+_clienteControle.Codigo);
                    Ldx_AlertDialog.Erro("Não foi possível excluir o cliente!", this, null, true);
                    return;
                }

                Ldx.Ldx_File.Deleta(MDN_Diretorios.DirMidia_Envproc + "Cliente" + _clienteControle.Codigo + ".lme");
			}
			else
			{
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
                    MD_ClienteEnderecos.ExcluiEnderecosDoCliente(_clienteControle.Codigo, false);

                _clienteControle.IdfIAE = "E";
                if (_clienteControle.Update() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acaoCadastro, "ERRO CLIENTE: "+_clienteControle.Codigo);
                    Ldx_AlertDialog.Erro("Não foi possível excluir o cliente!", this, null, true);
                    return;
                }
			}
			
			ShowToast("Cliente excluído com sucesso!", ToastLength.Short);
			Intent it = new Intent();
			it.PutExtra(INTENT_S_IDF_EXCLUIDO, true);
			SetResult(Result.Ok, it);
			Finish();
		}

		/// <summary>
		/// Loads a tab's data the first time it is shown, when its counter is 0. _lockChange is
		/// held during the load so the city handlers skip selections made while loading. The
		/// attachment tab is not handled here, because the field task loads it.
		/// </summary>
		private void TabChanged() 
		{
            _lockChange = true;
			switch(tbh_principal.CurrentTabTag.ToString()) {
				case TITULO_TAB_GERAL:
					if(_geralCarregada == 0) CarregaAbaGeral();
					break;
					
				case TITULO_TAB_ENDP:
					if(_endPrincipalCarregada == 0) CarregaAbaEnderecoPrincipal();
					break;
					
				case TITULO_TAB_ENDC:
					if(_endCobrancaCarregada == 0) CarregaAbaEnderecoCobranca();
					break;
					
				case TITULO_TAB_CONTA:
					if(_contatoCarregada == 0) CarregaAbaContato();
					break;
				
				case TITULO_TAB_OBS:
					if(_infosCarregada == 0) CarregaAbaInfos();
					break;
			}
            _lockChange = false;
		}
		
		/// <summary>
		/// Adds every tab. The third argument is true when the tab showed at least one field.
		/// Address tabs get false in address-table mode, and attachments get true only during
		/// inclusion.
		/// </summary>
		private void AdicionaAbas()
		{
			AdicionaAba(TITULO_TAB_GERAL, Resource.Id.aclg_eninc_Submenu, _geralCarregada > 0);
            AdicionaAba(TITULO_TAB_ENDP, Resource.Id.acle_endPri_Submenu, !MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && _endPrincipalCarregada > 0);
            AdicionaAba(TITULO_TAB_ENDC, Resource.Id.aclec_endCob_Submenu, !MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && _endCobrancaCarregada > 0);
			AdicionaAba(TITULO_TAB_CONTA, Resource.Id.acle_cnt_Submenu, _contatoCarregada > 0);
			AdicionaAba(TITULO_TAB_OBS, Resource.Id.aclg_eobs_Submenu, _infosCarregada > 0);
			AdicionaAba(TITULO_TAB_ANEXOS, Resource.Id.acln_anx_Submenu, _acaoCadastro == ENN_AcaoDireito.INCLUIR);
		}
		
		/// <summary>
		/// Switches to edit mode after the same permission and pending-order guards as Excluir.
		/// Setting IdfInclusaoCadFinalizada to false and persisting it marks the record as mid-edit
		/// until a save or cancel sets it back. The field task is run again so the per-action
		/// editable flags apply.
		/// </summary>
		private void AbreEditar()
		{
			if(!MDN_GlobalVars.ParametrosPerfil.IdfPermiteAlterarExcluirContatos && _clienteControle.IdfIAE != "I")
			{
				Ldx_AlertDialog.Alerta("Não é permitido alterar este cliente!\n\nApenas clientes incluídos em campo podem ser alterados!", this, null, false);
				return;
			}
			
			if(MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == 0 && !MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoCliAlterado && _clienteControle.PossuiPedido(true))
			{
				Ldx_AlertDialog.Alerta("Cliente com pedido não descarregado. Não é permitido alterar este cliente!", this, null, false);
				return;
			}
			
			_acaoCadastro = _cadControle.Acao = ENN_AcaoDireito.EDITAR;
			_clienteControle.IdfInclusaoCadFinalizada = false;
			_clienteControle.Update();
			// The attachment tab is added again, with true only when the edited customer has
			// IdfIAE "I".
			AdicionaAba(TITULO_TAB_ANEXOS, Resource.Id.acln_anx_Submenu, _acaoCadastro == ENN_AcaoDireito.EDITAR && _clienteControle.IdfIAE == "I");
			
			ControlaBotoes();
			ExecutaControlaExibicaoCampos();
		}
		
		/// <summary>
		/// Cancelling an edit returns to view mode. The counters are reset so every tab reloads
		/// from the unchanged model, which discards the edits, and the field task is run again. In
		/// inclusion the screen simply closes.
		/// </summary>
		private void CancelaInclusaoEdicao()
		{
			if(_acaoCadastro == ENN_AcaoDireito.EDITAR)
			{
				_acaoCadastro = _cadControle.Acao = ENN_AcaoDireito.VISUALIZAR;
				ControlaBotoes();
				
				_endCobrancaCarregada = 0;
				_endPrincipalCarregada = 0;
				_geralCarregada = 0;
				_infosCarregada = 0;
				_contatoCarregada = 0;
				
				TabChanged();
				ExecutaControlaExibicaoCampos();
			}
			else 
				Finish();
		}
		
		/// <summary>
		/// View mode hides GPS capture, cancel and confirm, and shows edit or delete only when the
		/// profile has those rights on the customer module. Include and edit show GPS, cancel and
		/// confirm and hide edit and delete.
		/// </summary>
		private void ControlaBotoes()
		{
			if(_acaoCadastro == ENN_AcaoDireito.VISUALIZAR)
			{
				ibt_geoposicionamento.Visibility = ViewStates.Gone;
                FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_cancel).Visibility = ViewStates.Gone;
                FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_confirm).Visibility = ViewStates.Gone;
				if(new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_CLIENTE)).Edit)
                    FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_edit).Visibility = ViewStates.Visible;
				else
                    FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_edit).Visibility = ViewStates.Gone;

				if(new MDN_Direitos(MDN_GlobalVars.ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_CLIENTE)).Del)
                    FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_delete).Visibility = ViewStates.Visible;
				else
                    FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_delete).Visibility = ViewStates.Gone;
			}
			else if(_acaoCadastro == ENN_AcaoDireito.INCLUIR || _acaoCadastro == ENN_AcaoDireito.EDITAR)
			{
				ibt_geoposicionamento.Visibility = ViewStates.Visible;
                FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_edit).Visibility = ViewStates.Gone;
                FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_delete).Visibility = ViewStates.Gone;
                FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_cancel).Visibility = ViewStates.Visible;
                FindViewById<ImageButton>(Resource.Id.acmp_footer_ibt_confirm).Visibility = ViewStates.Visible;
			}
		}
		
		/// <summary>
		/// Outside view mode, "No" checked hides the block-reason spinner when
		/// IdfUtilizaTabBloqueio is on, and otherwise clears and disables the free-text reason. Any
		/// other radio state shows or enables the reason input.
		/// </summary>
		private void HabilitaDesabilitaMotivoBloqueio()
		{
			if(_lockCheckBloq)
				return;
			
			if(_acaoCadastro != ENN_AcaoDireito.VISUALIZAR)
			{
				if(!rbt_bloqueadoSim.Checked && rbt_bloqueadoNao.Checked)
				{
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
					{
						GetTextView(Resource.Id.aclo_MotivoBloqueio_tv).Visibility = ViewStates.Gone;
						spn_motivoBloq.Visibility = ViewStates.Gone;
					}
					else
					{
					    edt_motivoBloqueio.Text = "";
                        edt_motivoBloqueio.Enabled = false;
					}
				}
				else
				{
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
					{
						spn_motivoBloq.Visibility = ViewStates.Visible;
						spn_motivoBloq.Enabled = true;
						GetTextView(Resource.Id.aclo_MotivoBloqueio_tv).Visibility = ViewStates.Visible;
					}
					else
                        edt_motivoBloqueio.Enabled = true;
				}
			}
		}

		#region Abas

        #region CarregaAbaGeral

		/// <summary>
		/// Fills every general-tab spinner before values are assigned. ExibeCarregaCampo sets a
		/// spinner's selection only when it already has an adapter, so RunInBackground sends
		/// LOAD_ABA_GERAL before any field name.
		/// </summary>
		private void CarregaAbaGeral() 
		{
			CarregaSpinnerTipoPessoa();
			CarregaSpinnerRamoAtividade();
			CarregaSpinnerPraca();
			CarregaSpinnerFormaPagamento();
			CarregaSpinnerTipoFrete();
			CarregaSpinnerRoteiro();
			CarregaSpinnerGrupoProdutos();
			CarregaSpinnerGrupoClientes();

            // With IdfRetiraZerosEsquerda, "000123" is shown as "123". int.Parse requires a
            // numeric code and throws on null or non-numeric text. During inclusion, the
            // DEFINE_CDCL field later overwrites this text with "-1".
            if (MDN_GlobalVars.ParametrosGlobais.IdfRetiraZerosEsquerda)
                edt_codCliente.Text = int.Parse(_clienteControle.Codigo).ToString();			
			else
				edt_codCliente.Text = _clienteControle.Codigo;
		}
		
		/// <summary>
		/// Row order is blank, F, J, giving positions 0, 1 and 2.
		/// ValidaConformidadeCamposObrigatorios relies on these positions.
		/// </summary>
		private void CarregaSpinnerTipoPessoa()
		{
			DataTable tpPessoa = new DataTable();
			tpPessoa.Columns.Add(new DataColumn("CDTIPO"));
			tpPessoa.Columns.Add(new DataColumn("DSTIPO"));
			
			DataRow row = tpPessoa.NewRow();
			row["CDTIPO"] = "";
			row["DSTIPO"] = "";
			tpPessoa.Rows.Add(row);
			
			DataRow row2 = tpPessoa.NewRow();
			row2["CDTIPO"] = "F";
			row2["DSTIPO"] = "Física";
			tpPessoa.Rows.Add(row2);
			
			DataRow row3 = tpPessoa.NewRow();
			row3["CDTIPO"] = "J";
			row3["DSTIPO"] = "Jurídica";
			tpPessoa.Rows.Add(row3);
			
			spn_tpPessoa.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, new Ldx.Ldx_DbDataTable(tpPessoa));
			spn_tpPessoa.SetDisplayColumn("DSTIPO");
			spn_tpPessoa.SetValueColumn("CDTIPO");
		}
			
		private void CarregaSpinnerRamoAtividade()
		{
			spn_ramoAtividade.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, MD_CadRamoAtividade.SelecionaCadRamoAtividade());
			spn_ramoAtividade.SetDisplayColumn("DSATIV");
			spn_ramoAtividade.SetValueColumn("CDATIV");
		}
		
		private void CarregaSpinnerPraca()
		{
			spn_praca.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, MD_Praca.SelecionaPraca());
			spn_praca.SetDisplayColumn("DSPRAC");
			spn_praca.SetValueColumn("CDPRAC");
		}
		
		private void CarregaSpinnerFormaPagamento()
		{
			// The payment-form list is requested for the current action, so it can differ between
			// viewing and editing.
			spn_formaPagamento.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, MD_FormaPagamento.SelecionaFormaPagamento(_acaoCadastro));
			spn_formaPagamento.SetDisplayColumn("DSFRM");
			spn_formaPagamento.SetValueColumn("CDFRM");
		}
		
		/// <summary>
		/// Display values are CIF and FOB, with codes "C" and "F". The model stores "0" or "1", and
		/// the mapping lives in ExibeCarregaCampo and AtualizaPropriedadeModelo.
		/// </summary>
		private void CarregaSpinnerTipoFrete()
		{
			DataTable tpFrete = new DataTable();
			tpFrete.Columns.Add(new DataColumn("CDTIPO"));
			tpFrete.Columns.Add(new DataColumn("DSTIPO"));
			
			DataRow row = tpFrete.NewRow();
			row["CDTIPO"] = "";
			row["DSTIPO"] = "";
			tpFrete.Rows.Add(row);
			
			DataRow row2 = tpFrete.NewRow();
			row2["CDTIPO"] = "C";
			row2["DSTIPO"] = "CIF";
			tpFrete.Rows.Add(row2);
			
			DataRow row3 = tpFrete.NewRow();
			row3["CDTIPO"] = "F";
			row3["DSTIPO"] = "FOB";
			tpFrete.Rows.Add(row3);

            spn_tipoFreteCli.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, new Ldx.Ldx_DbDataTable(tpFrete));
			spn_tipoFreteCli.SetDisplayColumn("DSTIPO");
			spn_tipoFreteCli.SetValueColumn("CDTIPO");
		}
		
		private void CarregaSpinnerRoteiro()
		{
            spn_roteiro.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, MD_Roteiro.SelecionaRoteiros());
			spn_roteiro.SetDisplayColumn("DSROT");
			spn_roteiro.SetValueColumn("CDROT");
		}

        private void CarregaSpinnerGrupoProdutos()
        {
            spn_grupoProdutosCliente.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, MD_GrupoProdutos.SelecionaGruposProdutos());
            spn_grupoProdutosCliente.SetDisplayColumn("DSGRPR");
            spn_grupoProdutosCliente.SetValueColumn("CDGRPR");
        }

        private void CarregaSpinnerGrupoClientes()
        {
            spn_grupoCliente.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, MD_Cliente.SelecionaGrupoClientes(true, true));
            spn_grupoCliente.SetDisplayColumn("DSGRCL");
            spn_grupoCliente.SetValueColumn("CDGRCL");
        }

		#endregion

        #region CarregaAbaEnderecoPrincipal

		/// <summary>
		/// When IdfUtilizaTabCidade is on, the city spinners are loaded once, both principal and
		/// billing together. The principal bairro spinner is filled only if a non-blank city is
		/// selected and no bairro adapter exists yet, using the current row of _DTCIDP.
		/// </summary>
		private void CarregaAbaEnderecoPrincipal()
		{
			if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && _DTCIDP == null)
			    CarregaCombosCidade();

            if (spn_cidadeP != null && MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros && spn_cidadeP.IsSelected() && spn_cidadeP.GetSelectedValue() != "" &&
                spn_bairroP.Adapter == null)
			    CarregaSpinnerBairroPrincipal(_DTCIDP.Position);
		}
		
		/// <summary>
		/// Both spinners get separate tables from the same query, so their row orders match while
		/// their cursors stay independent. The value column joins city code and UF, so code "3550"
		/// with UF "SP" becomes "3550SP". In edit or view, the stored city is selected only if
		/// Locate finds that key.
		/// </summary>
		private void CarregaCombosCidade()
		{
			_DTCIDP = MD_Cidade.SelecionaCidades(true, false, false, "-1");
			spn_cidadeP.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, _DTCIDP);
			spn_cidadeP.SetDisplayColumn(MD_Cidade.DEFINE_DSCID);
			spn_cidadeP.SetValueColumn(MD_Cidade.DEFINE_CDCIDUF);

			_DTCIDC = MD_Cidade.SelecionaCidades(true, false, false, "-1");
			spn_cidadeC.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, _DTCIDC);
            spn_cidadeC.SetDisplayColumn(MD_Cidade.DEFINE_DSCID);
            spn_cidadeC.SetValueColumn(MD_Cidade.DEFINE_CDCIDUF);

			if(_acaoCadastro == ENN_AcaoDireito.EDITAR || _acaoCadastro == ENN_AcaoDireito.VISUALIZAR)
			{
				if(_DTCIDP.Locate(MD_Cidade.DEFINE_CDCIDUF + " = '" + _clienteControle.CodCidadePrincipal + _clienteControle.UfPrincipal + "'"))
					spn_cidadeP.SetSelectedValue(_clienteControle.CodCidadePrincipal + _clienteControle.UfPrincipal);

				if(_DTCIDC.Locate(MD_Cidade.DEFINE_CDCIDUF + " = '" + _clienteControle.CodCidadeCobranca + _clienteControle.UfCobranca + "'"))
					spn_cidadeC.SetSelectedValue(_clienteControle.CodCidadeCobranca + _clienteControle.UfCobranca);
			}
		}
		
		/// <summary>
		/// Moves the city cursor to the given row and loads that city's bairros by code and UF.
		/// Callers pass spinner positions, which relies on the spinner's rows lining up with
		/// _DTCIDP.
		/// </summary>
		private void CarregaSpinnerBairroPrincipal(int posicao)
		{
			_DTCIDP.Position = posicao;

			_DTBAIP = MD_Bairro.BuscarBairros(_DTCIDP.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, _DTCIDP.FieldByName(MD_Cidade.DEFINE_DSUF).AsString, true);
			spn_bairroP.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, _DTBAIP);
			spn_bairroP.SetDisplayColumn(MD_Bairro.DEFINE_DSBAIR);
			spn_bairroP.SetValueColumn(MD_Bairro.DEFINE_CDBAIR);
		}
		
		/// <summary>
		/// Copies the principal address over the billing address. City spinners are copied by
		/// position, which lines up because both come from the same query. The bairro spinner is
		/// also copied by position, so it matches only when the billing bairro list belongs to the
		/// same city. The mobile field is not copied.
		/// </summary>
		public void CopiaEnderecos()
		{
			edt_enderecoC.Text = edt_enderecoP.Text;

			if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
                spn_cidadeC.SetSelection(spn_cidadeP.SelectedItemPosition);
            else
                edt_cidadeC.Text = edt_cidadeP.Text;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                spn_BairroC.SetSelection(spn_bairroP.SelectedItemPosition);
            else
                edt_bairroC.Text = edt_bairroP.Text;
			
			edt_estadoC.Text = edt_estadoP.Text;
			edt_cepC.Text = edt_cepP.Text;
			edt_telefoneC.Text = edt_telefoneP.Text;			
			edt_faxC.Text = edt_faxP.Text;
		}

        #endregion

        #region CarregaAbaEnderecoCobranca

		/// <summary>
		/// Billing counterpart of CarregaAbaEnderecoPrincipal. It can also build both city tables
		/// if the billing tab is loaded first.
		/// </summary>
		private void CarregaAbaEnderecoCobranca()
		{
			if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade && _DTCIDC == null)
				CarregaCombosCidade();

            if (spn_cidadeC != null && MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros && spn_cidadeC.IsSelected() && spn_cidadeC.GetSelectedValue() != "" &&
                spn_BairroC.Adapter == null)
				CarregaSpinnerBairroCobranca(_DTCIDC.Position);
		}
		
		private void CarregaSpinnerBairroCobranca(int posicao)
		{
			_DTCIDC.Position = posicao;

			_DTBAIC = MD_Bairro.BuscarBairros(_DTCIDC.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, _DTCIDC.FieldByName(MD_Cidade.DEFINE_DSUF).AsString, true);
			spn_BairroC.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, _DTBAIC);
			spn_BairroC.SetDisplayColumn(MD_Bairro.DEFINE_DSBAIR);
			spn_BairroC.SetValueColumn(MD_Bairro.DEFINE_CDBAIR);
		}
		
		#endregion

        #region CarregaAbaContato

		/// <summary>
		/// The contact tab has no lookup data to prepare. The empty loader keeps TabChanged and the
		/// field task uniform.
		/// </summary>
		private void CarregaAbaContato() {}

        #endregion

        #region CarregaAbaInfos

		/// <summary>
		/// The block-reason spinner needs data only when reasons come from the table
		/// (IdfUtilizaTabBloqueio). Otherwise the free-text field is used.
		/// </summary>
		private void CarregaAbaInfos()
		{
			if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
				CarregaSpinnerMotivoBloqueio();
		}

		private void CarregaSpinnerMotivoBloqueio()
		{
			// Loads every block reason with code and description, ordered by description.
			spn_motivoBloq.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, new MD_CadMotivoBloqueio().RetrieveALL("CDBLOQ, DSBLOQ", "", "ORDER BY DSBLOQ"));
			spn_motivoBloq.SetDisplayColumn("DSBLOQ");
			spn_motivoBloq.SetValueColumn("CDBLOQ");
		}

        #endregion

        #region CarregaAbaAnexos 
        
        /// <summary>
        /// Runs on every field-task pass, including view mode. It empties the temporary directory
        /// and, if the customer's envelope named CodigoUnico + ".lme" exists, extracts its files
        /// there and lists them.
        /// </summary>
        private void CarregaAbaAnexos()
        {
            Ldx.Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_AnexoTemp);

            string pathEnvelope = MDN_Diretorios.DirMidia_Envproc + _clienteControle.CodigoUnico + ".lme";
            if (Ldx.Ldx_File.Existe(pathEnvelope))
            {
                MDN_Envelope env = new MDN_Envelope(pathEnvelope, true);
                env.ExtrairObjetos(MDN_Diretorios.DirMidia_AnexoTemp);

                CarregaListaAnexos();
            }
        }

        /// <summary>
        /// Rebuilds the attachment table from scratch from the files in the temporary directory.
        /// The displayed name is the text after the last '/', so "/a/b/foto.jpg" shows "foto.jpg".
        /// An empty directory shows the empty-list label.
        /// </summary>
        public void CarregaListaAnexos()
        {
            _DTANEXOS = new Ldx.Ldx_DbDataTable(new DataTable("ANEXOS"));
            _DTANEXOS.AddCollumn("PATH", Ldx.Ldx_Enum.DataTypes.String, "");
            _DTANEXOS.AddCollumn("NOME", Ldx.Ldx_Enum.DataTypes.String, "");

            string[] files = Ldx.Ldx_Diretorio.GetFiles(MDN_Diretorios.DirMidia_AnexoTemp, "*.*");
            foreach (string f in files)
            {
                _DTANEXOS.Append();
                _DTANEXOS.FieldByName("PATH").AsString = f;
                _DTANEXOS.FieldByName("NOME").AsString = f.Substring(f.LastIndexOf("/")+1);
                _DTANEXOS.Post();
            }

            ltv_anexos.Adapter = new Ldx.Ldx_ListAdapter(this, Resource.Layout.LA_SubItem1, _DTANEXOS);
            ((Ldx.Ldx_ListAdapter)ltv_anexos.Adapter).AddCampoLista("NOME", Resource.Id.laSubItem1_Valor1, false);
            ((Ldx.Ldx_ListAdapter)ltv_anexos.Adapter).Customize = CustomizeAnexos;

            ExibeOcultaListaVazia(ltv_anexos, txv_listaAnexosVazia, _DTANEXOS.RecordCount == 0);
        }

        /// <summary>
        /// Called for each row view. Each view's Tag holds the file path. Handlers are removed
        /// before being added, because recycled views would otherwise collect duplicate click
        /// handlers.
        /// </summary>
        private void CustomizeAnexos(View view, Ldx.Ldx_DbDataTable dataTable, Int32 position)
        {
            dataTable.Position = position;
            view.Tag = dataTable.FieldByName("PATH").AsString;
            view.Click -= ltv_anexos_Click;
            view.Click += ltv_anexos_Click;

            view.FindViewById<ImageButton>(Resource.Id.laSubItem1_Img).Tag = dataTable.FieldByName("PATH").AsString;
            view.FindViewById<ImageButton>(Resource.Id.laSubItem1_Img).Click -= ibt_excluirAnexo_Click;
            view.FindViewById<ImageButton>(Resource.Id.laSubItem1_Img).Click += ibt_excluirAnexo_Click;

        }

        private void ltv_anexos_Click(object sender, EventArgs args)
        {
            VisualizarAnexo(Convert.ToString(((View)sender).Tag));
        }

        private void ibt_excluirAnexo_Click(object sender, EventArgs e)
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente excluir o anexo?", this, delegate { ExcluirAnexo(Convert.ToString(((ImageButton)sender).Tag)); });
        }

        /// <summary>
        /// Opens the file through MDN_File.ShellExecute. A failure shows the error text that method
        /// returned.
        /// </summary>
        private void VisualizarAnexo(String path)
        {
            String erro = "";
            MDN_File arq = new MDN_File(path);
            if (!arq.ShellExecute(this, ref erro))
                Ldx_AlertDialog.Alerta("Não foi possível abrir o anexo.\n" + erro, this, null, false, ENN_TipoAlerta.NENHUM);
        }

        private void IncluirAnexo()
        { SelecionarArquivo(); }

        /// <summary>
        /// Reloads the list only when the file was actually deleted from the temporary directory.
        /// </summary>
        private void ExcluirAnexo(string path)
        {
            if (RemoverAnexo(path))
                CarregaListaAnexos();
        }

        private void SelecionarArquivo()
        {
            StartActivityForResult(typeof (ACN_SelecionarArquivo), (int) EN_RequestCode.ABRE_SELECAO_ARQUIVO);
        }
        
        /// <summary>
        /// Attaches by copying into the temporary directory. The files are packed into the envelope
        /// only at save time, by GerarEnvelope. The limit is 1048576 bytes (1024 × 1024), so a file
        /// of exactly that size is accepted. A name already present asks before overwriting.
        /// </summary>
        private void AnexarArquivo(String path)
        {
            FileInfo arq = new FileInfo(path);

            if (arq.Length > 1048576)
            {
                Ldx_AlertDialog.Alerta("Tamanho do arquivo excedido. Permitido apenas arquivos com tamanho até 1 Mbytes", this, delegate { arq = null; }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            if (Ldx.Ldx_File.Existe(MDN_Diretorios.DirMidia_AnexoTemp + arq.Name))
            {
                Ldx_AlertDialog.Confirmar("Este arquivo já foi anexado. Deseja substituí-lo?", this,
                    delegate
                    {
                        Ldx.Ldx_File.Copia(arq.FullName, MDN_Diretorios.DirMidia_AnexoTemp + arq.Name, true);
                        arq = null;
                        CarregaListaAnexos();
                    }, delegate {arq = null;});
                return;
            }

            Ldx.Ldx_File.Copia(arq.FullName, MDN_Diretorios.DirMidia_AnexoTemp + arq.Name, true);
            arq = null;

            CarregaListaAnexos();
        }

        private bool RemoverAnexo(String path)
        { return Ldx.Ldx_File.Deleta(path); }

        #endregion 

		#endregion

		#region ControleExibicaoCampos

        private void ExecutaControlaExibicaoCampos()
        {
            AST_ControleCamposCadastro execCampos = new AST_ControleCamposCadastro(this);
            execCampos.Execute();
        }

		/// <summary>
		/// Handles one field name from the field task: it increments the owning tab's counter, then
		/// shows and fills the widget. Address fields still count in address-table mode but are not
		/// shown. The route is counted but shown only with IdfPermiteConsultaValidaRoteiro. It
		/// always returns true, so the task continues.
		/// </summary>
		private bool ExibeCarregaCampo(string campo)
		{
			switch(campo)
			{
				case MD_Cliente.DEFINE_CDCL:
					_geralCarregada++;
					// A new customer shows "-1" until the save task generates the real code.
					ExibeCarregaCampo(edt_codCliente, GetLinearLayout(Resource.Id.aclg_egeral_ll), GetTextView(Resource.Id.aclg_egeral_tv), (_acaoCadastro==ENN_AcaoDireito.INCLUIR ? "-1" : _clienteControle.Codigo));
					break;
				
				case MD_Cliente.DEFINE_DSRAZ:
					_geralCarregada++;
					ExibeCarregaCampo(edt_razSocial, GetLinearLayout(Resource.Id.aclg_erazs_ll), GetTextView(Resource.Id.aclg_erazs_tv), _clienteControle.RazaoSocial);
					break;
				
				case MD_Cliente.DEFINE_DSFAN:
					_geralCarregada++;
					ExibeCarregaCampo(edt_nomFantasia, GetLinearLayout(Resource.Id.aclg_enomf_ll), GetTextView(Resource.Id.aclg_enomf_tv), _clienteControle.NomeFantasia);
					break;
				
				case MD_Cliente.DEFINE_IDPFPJ:
					_geralCarregada++;
					ExibeCarregaCampo(spn_tpPessoa, GetLinearLayout(Resource.Id.aclg_etp_ll), GetTextView(Resource.Id.aclg_etp_tv), _clienteControle.IdfTipoPessoa);
					break;
				
				case MD_Cliente.DEFINE_DSCGCP:
					_geralCarregada++;
                    // Clears the lookup trigger so putting the stored document into the field does
                    // not start a CNPJ query.
                    _lockReceita = false;
					ExibeCarregaCampo(edt_cpfCnpj, GetLinearLayout(Resource.Id.aclg_ecgccf_ll), GetTextView(Resource.Id.aclg_ecgccf_tv), new Ldx.Ldx_Object(_clienteControle.NumCGCCPF).RemoveChars(new[]{'-', '.', '/'}).AsString);
					break;
				
				case MD_Cliente.DEFINE_DSIERG:
					_geralCarregada++;
					ExibeCarregaCampo(edt_ieRg, GetLinearLayout(Resource.Id.aclg_eieria_ll), GetTextView(Resource.Id.aclg_eieria_tv), _clienteControle.NumIE);
					break;
				
				case MD_Cliente.DEFINE_DSORGA:
					_geralCarregada++;
					ExibeCarregaCampo(edt_orgaoExpIeRg, GetLinearLayout(Resource.Id.aclg_eexpoie_ll), GetTextView(Resource.Id.aclg_eexpoie_tv), _clienteControle.DesOrgaoExpedidorRG);
					break;
				
				case MD_Cliente.DEFINE_CDATIV:
					_geralCarregada++;
					ExibeCarregaCampo(spn_ramoAtividade, GetLinearLayout(Resource.Id.aclg_eramoa_ll), GetTextView(Resource.Id.aclg_eramoa_tv), _clienteControle.RamoAtividade.Codigo);
					break;
				
				case MD_Cliente.DEFINE_CDPRAC:
					_geralCarregada++;
					ExibeCarregaCampo(spn_praca, GetLinearLayout(Resource.Id.aclg_emzona_ll), GetTextView(Resource.Id.aclg_emzona_tv), _clienteControle.Praca.Codigo);
					break;
				
				case MD_Cliente.DEFINE_DSMAIL:
					_geralCarregada++;
					ExibeCarregaCampo(edt_email, GetLinearLayout(Resource.Id.aclg_email_ll), GetTextView(Resource.Id.aclg_email_tv), _clienteControle.Email);
					break;
				
				case MD_Cliente.DEFINE_DSMAIN:
					_geralCarregada++;
					ExibeCarregaCampo(edt_emailNotaFiscalEletronica, GetLinearLayout(Resource.Id.aclg_emailnf_ll), GetTextView(Resource.Id.aclg_emailnf_tv), _clienteControle.EmailNotaFiscalEletronica);
					break;

                case MD_Cliente.DEFINE_DSMAIF:
                    _geralCarregada++;
                    ExibeCarregaCampo(edt_emailFinanceiro, GetLinearLayout(Resource.Id.aclg_emailf_ll), GetTextView(Resource.Id.aclg_emailf_tv), _clienteControle.EmailFinanceiro);
                    break;

                case MD_Cliente.DEFINE_DSRESF:
					_geralCarregada++;
					ExibeCarregaCampo(edt_respFinanceiro, GetLinearLayout(Resource.Id.aclg_erespf_ll), GetTextView(Resource.Id.aclg_erespf_tv), _clienteControle.RespFinanceiro);
					break;
				
				case MD_Cliente.DEFINE_NUCGCR:
					_geralCarregada++;
					ExibeCarregaCampo(edt_cpfCnpjRespFinanceiro, GetLinearLayout(Resource.Id.aclg_ecgccr_ll), GetTextView(Resource.Id.aclg_ecgccr_tv), _clienteControle.NumCGCCPFRespFinanceiro);
					break;
				
				case MD_Cliente.DEFINE_CDFRM:
					_geralCarregada++;
					ExibeCarregaCampo(spn_formaPagamento, GetLinearLayout(Resource.Id.aclg_eformap_ll), GetTextView(Resource.Id.aclg_eformap_tv), _clienteControle.FormaPagamento.Codigo);
					break;
				
				case MD_Cliente.DEFINE_IDFRET: 
					_geralCarregada++;
					// Outside inclusion, stored "0" shows as "C" and any other value shows as "F".
					// During inclusion the raw model value is passed straight to the spinner.
					ExibeCarregaCampo(spn_tipoFreteCli, GetLinearLayout(Resource.Id.aclg_etpfret_ll), GetTextView(Resource.Id.aclg_etpfret_tv), (_acaoCadastro!=ENN_AcaoDireito.INCLUIR ? (_clienteControle.IdfTipoFreteCli=="0"? "C" : "F") : _clienteControle.IdfTipoFreteCli));
					break;
				
				case MD_Cliente.DEFINE_CDROT:
					_geralCarregada++;
                    if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro)
					    ExibeCarregaCampo(spn_roteiro, GetLinearLayout(Resource.Id.aclg_eroteiro_ll), GetTextView(Resource.Id.aclg_eroteiro_tv), _clienteControle.Roteiro.Codigo);
					break;

			    case MD_Cliente.DEFINE_CDGRPR:
                    _geralCarregada++;
			        ExibeCarregaCampo(spn_grupoProdutosCliente, GetLinearLayout(Resource.Id.aclg_egrpr_ll), GetTextView(Resource.Id.aclg_egrpr_tv), _clienteControle.CodigoGrupoProduto);
                    break;

                case MD_Cliente.DEFINE_CDGRCL:
                    _geralCarregada++;
                    ExibeCarregaCampo(spn_grupoCliente, GetLinearLayout(Resource.Id.aclg_egrcl_ll), GetTextView(Resource.Id.aclg_egrcl_tv), _clienteControle.CodGrupo);
                    break;
				
				case MD_Cliente.DEFINE_DSENDP:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_enderecoP, GetLinearLayout(Resource.Id.acle_endPri_ll), GetTextView(Resource.Id.acle_endPri_tv), _clienteControle.DesEnderecoPrincipal);
					break;
					
				case MD_Cliente.DEFINE_DSCIDP:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
						ExibeCarregaCampo(spn_cidadeP, GetLinearLayout(Resource.Id.acle_spnCidadePrincipal_ll), GetTextView(Resource.Id.acle_spnCidadePrincipal_tv), _clienteControle.CodCidadePrincipal);
					else
						ExibeCarregaCampo(edt_cidadeP, GetLinearLayout(Resource.Id.acle_EdtCidP_ll), GetTextView(Resource.Id.acle_EdtCidP_tv), _clienteControle.DesCidadePrincipal);
					break;

				case MD_Cliente.DEFINE_DSUFP:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_estadoP, GetLinearLayout(Resource.Id.acle_EdtUfP_ll), GetTextView(Resource.Id.acle_EdtUfP_tv), _clienteControle.UfPrincipal);
					break;
				
				case MD_Cliente.DEFINE_DSBAIP:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
						ExibeCarregaCampo(spn_bairroP, GetLinearLayout(Resource.Id.acle_spnBairroPrincipal_ll), GetTextView(Resource.Id.acle_spnBairroPrincipal_tv), _clienteControle.BairroPrincipal.Codigo);
					else
						ExibeCarregaCampo(edt_bairroP, GetLinearLayout(Resource.Id.acle_edtBairroP_ll), GetTextView(Resource.Id.acle_edtBairroP_tv), _clienteControle.DesBairroPrincipal);
					break;
				
				case MD_Cliente.DEFINE_DSCEPP:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					// The stored CEP is shown with '-' and spaces removed.
					ExibeCarregaCampo(edt_cepP, GetLinearLayout(Resource.Id.acle_edtCepP_ll), GetTextView(Resource.Id.acle_edtCepP_tv), new Ldx.Ldx_Object(_clienteControle.CepPrincipal).RemoveChars(new[]{'-', ' '}).AsString);
					break;
					
				case MD_Cliente.DEFINE_DSTLPR:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_telefoneP, GetLinearLayout(Resource.Id.acle_ecPri_ll), GetTextView(Resource.Id.acle_ecPri_tv), _clienteControle.TelefonePrincipal);
					break;
					
				case MD_Cliente.DEFINE_DSFAXP:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_faxP, GetLinearLayout(Resource.Id.acle_efaxP_ll), GetTextView(Resource.Id.acle_efaxP_tv), _clienteControle.FaxPrincipal);
					break;
					
				case MD_Cliente.DEFINE_NUCEL:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_CelP, GetLinearLayout(Resource.Id.acle_ecelP_ll), GetTextView(Resource.Id.acle_ecelP_tv), _clienteControle.CelularPrincipal);
					break;
				
				case MD_Cliente.DEFINE_IDENDP:
					_endPrincipalCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(ckb_endPadrao, GetLinearLayout(Resource.Id.acle_endPadrao_ll), GetTextView(Resource.Id.acle_endPadrao_tv), _clienteControle.IdfEndPadrao ? "1" : "0");
					break;
				
				case MD_Cliente.DEFINE_DSENDC:
					_endCobrancaCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_enderecoC, GetLinearLayout(Resource.Id.aclec_endC_ll), GetTextView(Resource.Id.aclec_endC_tv), _clienteControle.DesEnderecoCobranca);
					break;
				
				case MD_Cliente.DEFINE_DSCIDC:
					_endCobrancaCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
						ExibeCarregaCampo(spn_cidadeC, GetLinearLayout(Resource.Id.aclec_spnCidadeCobranca_ll), GetTextView(Resource.Id.aclec_spnCidadeCobranca_tv), _clienteControle.CodCidadeCobranca);
					else
						ExibeCarregaCampo(edt_cidadeC, GetLinearLayout(Resource.Id.aclec_erepedC_ll), GetTextView(Resource.Id.aclec_erepedC_tv), _clienteControle.DesCidadeCobranca);
					break;
				
				case MD_Cliente.DEFINE_DSUFC:
					_endCobrancaCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_estadoC, GetLinearLayout(Resource.Id.aclec_edtUfc_ll), GetTextView(Resource.Id.aclec_edtUfc_tv), _clienteControle.UfCobranca);
					break;
				
				case MD_Cliente.DEFINE_DSBAIC:
					_endCobrancaCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
						ExibeCarregaCampo(spn_BairroC, GetLinearLayout(Resource.Id.aclec_spnBairroCobranca_ll), GetTextView(Resource.Id.aclec_spnBairroCobranca_tv), _clienteControle.BairroCobranca.Codigo);
					else
						ExibeCarregaCampo(edt_bairroC, GetLinearLayout(Resource.Id.aclec_bairroC_ll), GetTextView(Resource.Id.aclec_bairroC_tv), _clienteControle.DesBairroCobranca);
					break;
				
				case MD_Cliente.DEFINE_DSCEPC:
					_endCobrancaCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_cepC, GetLinearLayout(Resource.Id.aclec_cepC_ll), GetTextView(Resource.Id.aclec_cepC_tv), new Ldx.Ldx_Object(_clienteControle.CepCobranca).RemoveChars(new[]{'-', ' '}).AsString);
					break;
					
				case MD_Cliente.DEFINE_DSTLCB:
					_endCobrancaCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_telefoneC, GetLinearLayout(Resource.Id.aclec_ecc_ll), GetTextView(Resource.Id.aclec_ecc_tv), _clienteControle.TelefoneCobranca);
					break;
				
				case MD_Cliente.DEFINE_DSFAXC:
					_endCobrancaCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						break;					
					
					ExibeCarregaCampo(edt_faxC, GetLinearLayout(Resource.Id.aclec_efaxC_ll), GetTextView(Resource.Id.aclec_efaxC_tv), _clienteControle.FaxCobranca);
					break;
				
				case MD_Cliente.DEFINE_DSNCTT:
					_contatoCarregada++;
					ExibeCarregaCampo(edt_nomeContato, GetLinearLayout(Resource.Id.aclcnt_ename_ll), GetTextView(Resource.Id.aclcnt_ename_tv), _clienteControle.NomeContatoPrincipal);
					break;

                case MD_Cliente.DEFINE_DSACTT:
                    _contatoCarregada++;
                    ExibeCarregaCampo(edt_apelidoContato, GetLinearLayout(Resource.Id.aclcnt_eapelido_ll), GetTextView(Resource.Id.aclcnt_eapelido_tv), _clienteControle.ContatoApelido);
                    break;

				case MD_Cliente.DEFINE_DSCRCT:
					_contatoCarregada++;
					ExibeCarregaCampo(edt_cargoContato, GetLinearLayout(Resource.Id.aclcnt_ecargo_ll), GetTextView(Resource.Id.aclcnt_ecargo_tv), _clienteControle.ContatoCargo);
					break;
				
				case MD_Cliente.DEFINE_DSTCTT:
					_contatoCarregada++;
					ExibeCarregaCampo(edt_telefoneContato, GetLinearLayout(Resource.Id.aclcnt_etelefone_ll), GetTextView(Resource.Id.aclcnt_etelefone_tv), _clienteControle.ContatoTelefone);
					break;
				
				case MD_Cliente.DEFINE_DSRML:
					_contatoCarregada++;
					ExibeCarregaCampo(edt_ramalContato, GetLinearLayout(Resource.Id.aclcnt_eramal_ll), GetTextView(Resource.Id.aclcnt_eramal_tv), _clienteControle.ContatoRamal);
					break;
				
				case MD_Cliente.DEFINE_IDBLQ:
					_infosCarregada++;
					// Both radios share the row. In inclusion both get "0", so neither is checked
					// and the user must choose one, which the IDBLQ required check enforces.
					ExibeCarregaCampo(rbt_bloqueadoSim, GetLinearLayout(Resource.Id.aclo_rdgGroup_ll), GetTextView(Resource.Id.aclo_rdgGroup_tv), (_acaoCadastro!=ENN_AcaoDireito.INCLUIR && _clienteControle.IdfBloqueado ? "1" : "0"));
					ExibeCarregaCampo(rbt_bloqueadoNao, GetLinearLayout(Resource.Id.aclo_rdgGroup_ll), GetTextView(Resource.Id.aclo_rdgGroup_tv), (_acaoCadastro!=ENN_AcaoDireito.INCLUIR && !_clienteControle.IdfBloqueado ? "1" : "0"));
					break;
				
				case MD_Cliente.DEFINE_DSMTBL:
					_infosCarregada++;
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
						ExibeCarregaCampo(spn_motivoBloq, GetLinearLayout(Resource.Id.aclo_motivoBloq_ll), GetTextView(Resource.Id.aclo_motivobloq_tv), _clienteControle.MotivoBloqueio.Codigo);
					else
						ExibeCarregaCampo(edt_motivoBloqueio, GetLinearLayout(Resource.Id.aclo_MotivoBloqueio_ll), GetTextView(Resource.Id.aclo_MotivoBloqueio_tv), _clienteControle.DesMotivoBloqueio);
					break;
				
				case MD_Cliente.DEFINE_DSOBS:
					_infosCarregada++;
					ExibeCarregaCampo(edt_obs, GetLinearLayout(Resource.Id.aclo_eobs_ll), GetTextView(Resource.Id.aclo_teobs_tv), _clienteControle.Observacao);
					break;
                case MD_Cliente.DEFINE_VLLAT:
                    _infosCarregada++;
                    // Coordinates are shown with decimal.ToString, and AtualizaPropriedadeModelo
                    // reads them back with decimal.Parse, so the round trip uses the current
                    // culture on both sides.
                    ExibeCarregaCampo(txv_vlrLatitude, GetLinearLayout(Resource.Id.acln_coordenadas_ll), GetTextView(Resource.Id.acln_lblLatitude_tv), _clienteControle.Latitude.ToString());
		            break;
                case MD_Cliente.DEFINE_VLLONG:
                    _infosCarregada++;
                    ExibeCarregaCampo(txv_vlrLongitude, GetLinearLayout(Resource.Id.acln_coordenadas_ll), GetTextView(Resource.Id.acln_lblLongitude_tv), _clienteControle.Longitude.ToString());
		            break;
			}
			
			return true;
		}
		
		/// <summary>
		/// Shows the field's row and assigns the value by widget type. The order of type checks
		/// matters: RadioButton and CheckBox derive from Button, and every listed type derives from
		/// TextView, so a more general test earlier would catch them. A spinner without an adapter
		/// gets no value.
		/// </summary>
		private void ExibeCarregaCampo(View campo, LinearLayout lnl, TextView txv, string vlrCampo)
		{
			lnl.Visibility = ViewStates.Visible;
			if(campo is COB_Spinner && ((Spinner)campo).Adapter != null)
				((COB_Spinner)campo).SetSelectedValue(vlrCampo);
			else if(campo is EditText)
				((EditText)campo).Text = vlrCampo;
			else if(campo is RadioButton)
				((RadioButton)campo).Checked = vlrCampo == "1";
			else if(campo is CheckBox)
			    ((CheckBox)campo).Checked = vlrCampo == "1";
			else if(campo is Button)
				((Button)campo).Text = _clienteControle.IsEmpty ? "-" : vlrCampo;
			else if(campo is TextView)
				((TextView)campo).Text = vlrCampo;
			
			// Enabled state, caption and required marker come from the current DTCAMPOS row, so
			// this must run while the cursor is on this field.
			campo.Enabled = _cadControle.EditaCampoAtual();
			txv.Text = _cadControle.DescricaoCampoAtual();
			
			// Required fields get a red caption (ARGB 255,255,0,0) and a trailing " *". The
			// EndsWith test keeps it from being added twice.
			if(_cadControle.ObrigaCampoAtual())
			{
				txv.SetTextColor(Color.Argb(255,255,0,0));
				if(!txv.Text.EndsWith("*"))
					txv.Text += " *";
			}
		}

		#endregion
		
		/// <summary>
		/// Called for each field marked required. A disabled widget passes, and address fields pass
		/// in address-table mode. IDBLQ is always checked. The free-text block reason passes when
		/// "No" is checked. Unknown names return true.
		/// </summary>
		private bool ValidaCampoObrigatorio(string campo)
		{
			switch(campo)
			{
				case MD_Cliente.DEFINE_CDCL:
					return !edt_codCliente.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_egeral_edt_value), GetTextView(Resource.Id.aclg_egeral_tv).Text);
					
				case MD_Cliente.DEFINE_DSRAZ:
					return !edt_razSocial.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_erazs_edt_value), GetTextView(Resource.Id.aclg_erazs_tv).Text);
					
				case MD_Cliente.DEFINE_DSFAN:
					return !edt_nomFantasia.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_enomf_edt_value), GetTextView(Resource.Id.aclg_enomf_tv).Text);
					
				case MD_Cliente.DEFINE_IDPFPJ:
					return !spn_tpPessoa.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetSpinner(Resource.Id.aclg_etp_spn_value), GetTextView(Resource.Id.aclg_etp_tv).Text);
					
				case MD_Cliente.DEFINE_DSCGCP: 
					return !edt_cpfCnpj.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_ecgccf_edt_value), GetTextView(Resource.Id.aclg_ecgccf_tv).Text);
					
				case MD_Cliente.DEFINE_DSIERG:
					return !edt_ieRg.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_eieria_edt_value), GetTextView(Resource.Id.aclg_eieria_tv).Text);
					
				case MD_Cliente.DEFINE_DSORGA:
					return !edt_orgaoExpIeRg.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_eexpoie_edt_value), GetTextView(Resource.Id.aclg_eexpoie_tv).Text);
					
				case MD_Cliente.DEFINE_CDATIV:
					return !spn_ramoAtividade.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetSpinner(Resource.Id.aclg_eramoa_spn_value), GetTextView(Resource.Id.aclg_eramoa_tv).Text);
					
				case MD_Cliente.DEFINE_CDPRAC:
					return !spn_praca.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetSpinner(Resource.Id.aclg_emzona_spn_value), GetTextView(Resource.Id.aclg_emzona_tv).Text);
					
				case MD_Cliente.DEFINE_DSMAIL:
					return !edt_email.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_email_edt_value), GetTextView(Resource.Id.aclg_email_tv).Text);
					
				case MD_Cliente.DEFINE_DSMAIN:
					return !edt_emailNotaFiscalEletronica.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_emailnf_edt_value), GetTextView(Resource.Id.aclg_emailnf_tv).Text);
					
		        case MD_Cliente.DEFINE_DSMAIF:
		            return !edt_emailFinanceiro.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_emailf_edt_value), GetTextView(Resource.Id.aclg_emailf_tv).Text);
					
                case MD_Cliente.DEFINE_DSRESF:
					return !edt_respFinanceiro.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_erespf_edt_value), GetTextView(Resource.Id.aclg_erespf_tv).Text);
					
				case MD_Cliente.DEFINE_NUCGCR:
					return !edt_cpfCnpjRespFinanceiro.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetEditText(Resource.Id.aclg_ecgccr_edt_value), GetTextView(Resource.Id.aclg_ecgccr_tv).Text);
					
				case MD_Cliente.DEFINE_CDFRM:
					return !spn_formaPagamento.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetSpinner(Resource.Id.aclg_eformap_spn_value), GetTextView(Resource.Id.aclg_eformap_tv).Text);
					
				case MD_Cliente.DEFINE_IDFRET: 
					return !spn_tipoFreteCli.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetSpinner(Resource.Id.aclg_etpfret_spn_value), GetTextView(Resource.Id.aclg_etpfret_tv).Text);
					
                case MD_Cliente.DEFINE_CDROT:
                    // The route is required only when the profile permits route consultation.
                    return !MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro || !spn_roteiro.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetSpinner(Resource.Id.aclg_eroteiro_spn_value), GetTextView(Resource.Id.aclg_eroteiro_tv).Text);
					
                case MD_Cliente.DEFINE_CDGRPR:
                    return !spn_grupoProdutosCliente.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetSpinner(Resource.Id.aclg_egrpr_spn_value), GetTextView(Resource.Id.aclg_egrpr_tv).Text);

                case MD_Cliente.DEFINE_CDGRCL:
                    return !spn_grupoCliente.Enabled || ValidaCampoPreenchido(TITULO_TAB_GERAL, GetSpinner(Resource.Id.aclg_egrcl_spn_value), GetTextView(Resource.Id.aclg_egrcl_tv).Text);

				case MD_Cliente.DEFINE_DSENDP:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_enderecoP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetEditText(Resource.Id.acle_endPri_edt_value), GetTextView(Resource.Id.acle_endPri_tv).Text);
					
				case MD_Cliente.DEFINE_DSCIDP:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ? (!spn_cidadeP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetSpinner(Resource.Id.acle_spnCidadePrincipal), GetTextView(Resource.Id.acle_spnCidadePrincipal_tv).Text)) :
						                                                               (!edt_cidadeP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetEditText(Resource.Id.acle_edtCidP_edt_value), GetTextView(Resource.Id.acle_EdtCidP_tv).Text));
					return true;
					
				case MD_Cliente.DEFINE_DSUFP:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_estadoP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetEditText(Resource.Id.acle_edtUfP_edt_value), GetTextView(Resource.Id.acle_EdtUfP_tv).Text);
					
				case MD_Cliente.DEFINE_DSBAIP: 
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros ? (!spn_bairroP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetSpinner(Resource.Id.acle_spnBairroPrincipal), GetTextView(Resource.Id.acle_spnBairroPrincipal_tv).Text)) :
						                                                               (!edt_bairroP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetEditText(Resource.Id.acle_edtBairroP_edt_value), GetTextView(Resource.Id.acle_edtBairroP_tv).Text));

					return true;
					
				case MD_Cliente.DEFINE_DSCEPP:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_cepP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetEditText(Resource.Id.acle_edtCepP_edt_value), GetTextView(Resource.Id.acle_edtCepP_tv).Text);
					
				case MD_Cliente.DEFINE_DSTLPR:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_telefoneP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetEditText(Resource.Id.acle_ecPri_edt_value), GetTextView(Resource.Id.acle_ecPri_tv).Text);
					
				case MD_Cliente.DEFINE_DSFAXP: 
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_faxP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetEditText(Resource.Id.acle_efaxP_edt_value), GetTextView(Resource.Id.acle_efaxP_tv).Text);
					
				case MD_Cliente.DEFINE_NUCEL:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_CelP.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetEditText(Resource.Id.acle_ecelP_edt_value), GetTextView(Resource.Id.acle_ecelP_tv).Text);
					
				case MD_Cliente.DEFINE_IDENDP:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !ckb_endPadrao.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDP, GetCheckBox(Resource.Id.acle_chkEndPadrao), GetTextView(Resource.Id.acle_endPadrao_tv).Text);
					
				case MD_Cliente.DEFINE_DSENDC:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_enderecoC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetEditText(Resource.Id.aclec_endC_edt_value), GetTextView(Resource.Id.aclec_endC_tv).Text);
					
				case MD_Cliente.DEFINE_DSCIDC:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade ? (!spn_cidadeC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetSpinner(Resource.Id.aclec_spnCidadeCobranca), GetTextView(Resource.Id.aclec_spnCidadeCobranca_tv).Text)) :
						                                                               (!edt_cidadeC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetEditText(Resource.Id.aclec_erepedC_edt_value), GetTextView(Resource.Id.aclec_erepedC_tv).Text));
					return true;
					
				case MD_Cliente.DEFINE_DSUFC:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_estadoC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetEditText(Resource.Id.aclec_edtUfc_edt_value), GetTextView(Resource.Id.aclec_edtUfc_tv).Text);
					
				case MD_Cliente.DEFINE_DSBAIC:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
						return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros ? (!spn_BairroC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetSpinner(Resource.Id.aclec_spnBairroCobranca), GetTextView(Resource.Id.aclec_spnBairroCobranca_tv).Text)) :
						                                                               (!edt_bairroC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetEditText(Resource.Id.aclec_bairroC_edt_value), GetTextView(Resource.Id.aclec_bairroC_tv).Text));
					
					return true;
					
				case MD_Cliente.DEFINE_DSCEPC:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_cepC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetEditText(Resource.Id.aclec_cepC_edt_value), GetTextView(Resource.Id.aclec_cepC_tv).Text);
					
				case MD_Cliente.DEFINE_DSTLCB:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_telefoneC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetEditText(Resource.Id.aclec_ecc_edt_value), GetTextView(Resource.Id.aclec_ecc_tv).Text);
					
				case MD_Cliente.DEFINE_DSFAXC:
					return MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco || !edt_faxC.Enabled || ValidaCampoPreenchido(TITULO_TAB_ENDC, GetEditText(Resource.Id.aclec_efaxC_edt_value), GetTextView(Resource.Id.aclec_efaxC_tv).Text);
					
				case MD_Cliente.DEFINE_DSNCTT:
					return !edt_nomeContato.Enabled || ValidaCampoPreenchido(TITULO_TAB_CONTA, GetEditText(Resource.Id.aclcnt_ename_edt_value), GetTextView(Resource.Id.aclcnt_ename_tv).Text);

                case MD_Cliente.DEFINE_DSACTT:
                    return !edt_apelidoContato.Enabled || ValidaCampoPreenchido(TITULO_TAB_CONTA, GetEditText(Resource.Id.aclcnt_eapelido_edt_value), GetTextView(Resource.Id.aclcnt_eapelido_tv).Text);

				case MD_Cliente.DEFINE_DSCRCT:
					return !edt_cargoContato.Enabled || ValidaCampoPreenchido(TITULO_TAB_CONTA, GetEditText(Resource.Id.aclcnt_ecargo_edt_value), GetTextView(Resource.Id.aclcnt_ecargo_tv).Text);
					
				case MD_Cliente.DEFINE_DSTCTT: 
					return !edt_telefoneContato.Enabled || ValidaCampoPreenchido(TITULO_TAB_CONTA, GetEditText(Resource.Id.aclcnt_etelefone_edt_value), GetTextView(Resource.Id.aclcnt_etelefone_tv).Text);
					
				case MD_Cliente.DEFINE_DSRML:
					return !edt_ramalContato.Enabled || ValidaCampoPreenchido(TITULO_TAB_CONTA, GetEditText(Resource.Id.aclcnt_eramal_edt_value), GetTextView(Resource.Id.aclcnt_eramal_tv).Text);
					
				case MD_Cliente.DEFINE_IDBLQ:
					return ValidaCampoPreenchido(TITULO_TAB_OBS, GetRadioGroup(Resource.Id.aclo_rdgGroup), GetTextView(Resource.Id.aclo_rdgGroup_tv).Text);
					
				case MD_Cliente.DEFINE_DSMTBL:
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
						return !spn_motivoBloq.Enabled || ValidaCampoPreenchido(TITULO_TAB_OBS, GetSpinner(Resource.Id.aclo_motivobloq_spn_value), GetTextView(Resource.Id.aclo_motivobloq_tv).Text);
					
					return (GetRadioButton(Resource.Id.aclo_rbtBlqNao).Checked || !edt_motivoBloqueio.Enabled) || ValidaCampoPreenchido(TITULO_TAB_OBS, GetEditText(Resource.Id.aclo_eGotivoBloqueio_edt_value), GetTextView(Resource.Id.aclo_MotivoBloqueio_tv).Text);
					
				case MD_Cliente.DEFINE_DSOBS:
					return !edt_obs.Enabled || ValidaCampoPreenchido(TITULO_TAB_OBS, GetEditText(Resource.Id.aclo_eobs_edt_value), GetTextView(Resource.Id.aclo_teobs_tv).Text);

                case MD_Cliente.DEFINE_VLLAT:
                    return !txv_vlrLatitude.Enabled || ValidaCampoPreenchido(TITULO_TAB_OBS, GetTextView(Resource.Id.aclg_elatitude_tv_value), GetTextView(Resource.Id.acln_lblLatitude_tv).Text);

                case MD_Cliente.DEFINE_VLLONG:
                    return !txv_vlrLongitude.Enabled || ValidaCampoPreenchido(TITULO_TAB_OBS, GetTextView(Resource.Id.aclg_elongitude_tv_value), GetTextView(Resource.Id.acln_lblLongitude_tv).Text);
			}
			
			return true;
		}
		
		/// <summary>
		/// A spinner needs a selection with non-blank display text, an EditText needs non-blank
		/// trimmed text, a CheckBox always passes, a Button fails on "-", a RadioGroup needs one
		/// checked radio, and a TextView needs non-blank text. Other failures switch tab, focus the
		/// widget and show the blank-field alert.
		/// </summary>
		private bool ValidaCampoPreenchido(string tituloAba, View campo, string tituloCampo)
		{
			if(campo is COB_Spinner)
			{
				COB_Spinner s = (COB_Spinner)campo;
				if(s.IsSelected() && s.SelectedItemPosition >= 0 && !string.IsNullOrWhiteSpace(s.GetSelectedDisplay()))
					return true;
			}
			else if(campo is EditText)
			{
				if(((EditText)campo).Text.Trim() != "")
					return true;
			}
			else if(campo is CheckBox)
			    return true;
            else if(campo is Button)
            {
                if (((Button) campo).Text.Trim() != "-")
                    return true;
            }
			else if(campo is RadioGroup)
			{
				RadioGroup rdg = (RadioGroup)campo;
				for(int i = 0; i < rdg.ChildCount; i++)
				{
					View vw = rdg.GetChildAt(i);
					if(vw is RadioButton)
						if(((RadioButton)vw).Checked)
							return true;
				}
				// A RadioGroup with nothing checked returns false directly, without switching tab
				// or showing the alert.
				return false;
			}
			else if(campo is TextView && ((TextView)campo).Text.Trim() != "")
				return true;

		    tbh_principal.SetCurrentTabByTag(tituloAba);
			campo.RequestFocus();
			Ldx_AlertDialog.CampoBranco(tituloCampo, this, null, true);
			return false;
		}
		
		/// <summary>
		/// Copies enabled widget values into the model for one field name. It returns false only
		/// when a required lookup field has no valid selection, which makes the save task cancel
		/// and name the field. Disabled widgets leave the model value unchanged.
		/// </summary>
		private bool AtualizaPropriedadeModelo(string campo)
		{
			switch(campo)
			{
				case MD_Cliente.DEFINE_CDCL:
					return true;
					
				case MD_Cliente.DEFINE_DSRAZ:
					if(edt_razSocial.Enabled)
						_clienteControle.RazaoSocial = edt_razSocial.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSFAN:
					if(edt_nomFantasia.Enabled)
						_clienteControle.NomeFantasia = edt_nomFantasia.Text;
					return true;
					
				case MD_Cliente.DEFINE_IDPFPJ:
					if(spn_tpPessoa.Enabled)
					{
						// "F" and "J" are copied. A blank selection fails when the field is
						// required and stores "" otherwise.
						if(spn_tpPessoa.GetSelectedValue() == "F")
							_clienteControle.IdfTipoPessoa = "F";
						else if(spn_tpPessoa.GetSelectedValue() == "J")
							_clienteControle.IdfTipoPessoa = "J";
						else if(_cadControle.ObrigaCampoAtual())
							return false;
						else
							_clienteControle.IdfTipoPessoa = "";
					}
					return true;
					
				case MD_Cliente.DEFINE_DSCGCP:
					if(edt_cpfCnpj.Enabled)
						_clienteControle.NumCGCCPF = edt_cpfCnpj.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSIERG:
					if(edt_ieRg.Enabled)
						_clienteControle.NumIE = edt_ieRg.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSORGA:
					if(edt_orgaoExpIeRg.Enabled)
						_clienteControle.DesOrgaoExpedidorRG = edt_orgaoExpIeRg.Text;
					return true;
					
				case MD_Cliente.DEFINE_CDATIV:
					if(spn_ramoAtividade.Enabled)
					{
						// The lookup is built from the selected code. IsEmpty means no such row,
						// which fails only for a required field. A non-empty lookup replaces the
						// model's value.
						MD_CadRamoAtividade ra = new MD_CadRamoAtividade(spn_ramoAtividade.GetSelectedValue());
						if(ra.IsEmpty && _cadControle.ObrigaCampoAtual())
							return false;
						else if(!ra.IsEmpty)
							_clienteControle.RamoAtividade = ra;
					}
					return true;
					
				case MD_Cliente.DEFINE_CDPRAC:
					if(spn_praca.Enabled)
					{
						MD_Praca p = new MD_Praca(spn_praca.GetSelectedValue());
						if(p.IsEmpty && _cadControle.ObrigaCampoAtual())
							return false;
						else if(!p.IsEmpty)
							_clienteControle.Praca = p;
					}
					return true;
					
				case MD_Cliente.DEFINE_DSMAIL:
					if(edt_email.Enabled)
						_clienteControle.Email = edt_email.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSMAIN:
					if(edt_emailNotaFiscalEletronica.Enabled)
						_clienteControle.EmailNotaFiscalEletronica = edt_emailNotaFiscalEletronica.Text;
					return true;
					
                case MD_Cliente.DEFINE_DSMAIF:
                    if (edt_emailFinanceiro.Enabled)
                        _clienteControle.EmailFinanceiro = edt_emailFinanceiro.Text;
                    return true;

                case MD_Cliente.DEFINE_DSRESF:
					if(edt_respFinanceiro.Enabled)
						_clienteControle.RespFinanceiro = edt_respFinanceiro.Text;
					return true;
					
				case MD_Cliente.DEFINE_NUCGCR:
					if(edt_cpfCnpjRespFinanceiro.Enabled)
						_clienteControle.NumCGCCPFRespFinanceiro = edt_cpfCnpjRespFinanceiro.Text;
					return true;
					
				case MD_Cliente.DEFINE_CDFRM:
					if(spn_formaPagamento.Enabled)
					{
						MD_FormaPagamento fp = new MD_FormaPagamento(spn_formaPagamento.GetSelectedValue());
						if(fp.IsEmpty && _cadControle.ObrigaCampoAtual())
							return false;
						else if(!fp.IsEmpty)
							_clienteControle.FormaPagamento = fp;
					}
					return true;
					
				case MD_Cliente.DEFINE_IDFRET: 
					if(spn_tipoFreteCli.Enabled)
					{
						// "C" is stored as "0" and "F" as "1". A blank selection fails if required
						// and otherwise stores "0". A disabled spinner always stores "0".
						if(spn_tipoFreteCli.GetSelectedValue()=="C")
							_clienteControle.IdfTipoFreteCli = "0";
						else if(spn_tipoFreteCli.GetSelectedValue()=="F")
							_clienteControle.IdfTipoFreteCli = "1";
						else if(_cadControle.ObrigaCampoAtual())
							return false;
						else
							_clienteControle.IdfTipoFreteCli = "0";
					}
					else _clienteControle.IdfTipoFreteCli = "0";
					return true;
					
				case MD_Cliente.DEFINE_CDROT:
					if(spn_roteiro.Enabled)
						_clienteControle.Roteiro = new MD_Roteiro(spn_roteiro.GetSelectedValue());
					return true;
					
                case MD_Cliente.DEFINE_CDGRPR:
                    if (spn_grupoProdutosCliente.Enabled)
                        _clienteControle.CodigoGrupoProduto = spn_grupoProdutosCliente.GetSelectedValue();
                    return true;

                case MD_Cliente.DEFINE_CDGRCL:
                    if (spn_grupoCliente.Enabled)
                        _clienteControle.CodGrupo = spn_grupoCliente.GetSelectedValue();
                    return true;

				case MD_Cliente.DEFINE_DSENDP:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_enderecoP.Enabled)
						_clienteControle.DesEnderecoPrincipal = edt_enderecoP.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSCIDP:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
					{
						if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
						{
							// The city code is read from the spinner table's current row, not from
							// GetSelectedValue, and the UF comes from the state field. The
							// handlers and CarregaSpinnerBairro* keep that cursor on the selected
							// city.
							if(spn_cidadeP.Enabled && spn_cidadeP.DataTable != null)
							{
                                MD_Cidade cidadeP = new MD_Cidade(spn_cidadeP.DataTable.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, edt_estadoP.Text);
								if(cidadeP.IsEmpty && _cadControle.ObrigaCampoAtual()) 
									return false;
								else if(!cidadeP.IsEmpty)
									_clienteControle.CidadePrincipal = cidadeP;
							}
						}
						else if(edt_cidadeP.Enabled)
							_clienteControle.DesCidadePrincipal = edt_cidadeP.Text;
					}
					return true;
				
				case MD_Cliente.DEFINE_DSUFP:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_estadoP.Enabled) 
						_clienteControle.UfPrincipal = edt_estadoP.Text;
					
					return true;
					
				case MD_Cliente.DEFINE_DSBAIP:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
					{
						if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
						{
							if(spn_bairroP.Enabled)
							{
                                // The bairro's city code comes from the enabled city spinner's
                                // current row, otherwise from the stored principal city code.
                                string codCidade = spn_cidadeP != null && spn_cidadeP.Enabled && spn_cidadeP.DataTable != null ? spn_cidadeP.DataTable.FieldByName(MD_Cidade.DEFINE_CDCID).AsString : _clienteControle.CodCidadePrincipal;
								MD_Bairro bairroP = new MD_Bairro(spn_bairroP.GetSelectedValue(), codCidade, edt_estadoP.Text);
								if(bairroP.IsEmpty && _cadControle.ObrigaCampoAtual()) 
									return false;
								else if(!bairroP.IsEmpty)
									_clienteControle.BairroPrincipal = bairroP;
							}
						}
						else if(edt_bairroP.Enabled)
							_clienteControle.DesBairroPrincipal = edt_bairroP.Text;
					}
					
					return true;
					
				case MD_Cliente.DEFINE_DSCEPP:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_cepP.Enabled)
						_clienteControle.CepPrincipal = edt_cepP.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSTLPR:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_telefoneP.Enabled)
						_clienteControle.TelefonePrincipal = edt_telefoneP.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSFAXP:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_faxP.Enabled)
						_clienteControle.FaxPrincipal = edt_faxP.Text;
					return true;
					
				case MD_Cliente.DEFINE_NUCEL:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_CelP.Enabled)
						_clienteControle.CelularPrincipal = edt_CelP.Text;
					return true;
					
				case MD_Cliente.DEFINE_IDENDP:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && ckb_endPadrao.Enabled)
						_clienteControle.IdfEndPadrao = ckb_endPadrao.Checked;
					return true;
					
				case MD_Cliente.DEFINE_DSENDC:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_enderecoC.Enabled)
						_clienteControle.DesEnderecoCobranca = edt_enderecoC.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSCIDC:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
					{
						if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
						{
							if(spn_cidadeC.Enabled && spn_cidadeC.DataTable != null)
							{
                                MD_Cidade cidadeC = new MD_Cidade(spn_cidadeC.DataTable.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, edt_estadoC.Text);
								if(cidadeC.IsEmpty && _cadControle.ObrigaCampoAtual()) 
									return false;
								else if(!cidadeC.IsEmpty)
									_clienteControle.CidadeCobranca = cidadeC;
							}
					   }
						else if(edt_cidadeC.Enabled)
							_clienteControle.DesCidadeCobranca = edt_cidadeC.Text;
					}
					return true;
				
				case MD_Cliente.DEFINE_DSUFC:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_estadoC.Enabled)
						_clienteControle.UfCobranca = edt_estadoC.Text;
					
					return true;
				
				case MD_Cliente.DEFINE_DSBAIC:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
					{
						if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
						{
							if(spn_BairroC.Enabled)
							{
                                string codCidade = spn_cidadeC != null && spn_cidadeC.Enabled && spn_cidadeC.DataTable != null ? spn_cidadeC.DataTable.FieldByName(MD_Cidade.DEFINE_CDCID).AsString : _clienteControle.CodCidadeCobranca;
								MD_Bairro bairroC = new MD_Bairro(spn_BairroC.GetSelectedValue(), codCidade, edt_estadoC.Text);
								if(bairroC.IsEmpty && _cadControle.ObrigaCampoAtual()) 
									return false;
								else if(!bairroC.IsEmpty)
									_clienteControle.BairroCobranca = bairroC;
								
							}
						}
						else if(edt_bairroC.Enabled)
							_clienteControle.DesBairroCobranca = edt_bairroC.Text;
					}
					return true;
				
				case MD_Cliente.DEFINE_DSCEPC:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_cepC.Enabled)
						_clienteControle.CepCobranca = edt_cepC.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSTLCB:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_telefoneC.Enabled)
						_clienteControle.TelefoneCobranca = edt_telefoneC.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSFAXC:
					if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && edt_faxC.Enabled)
						_clienteControle.FaxCobranca = edt_faxC.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSNCTT:
					if(edt_nomeContato.Enabled)
						_clienteControle.NomeContatoPrincipal = edt_nomeContato.Text;
					return true;

                case MD_Cliente.DEFINE_DSACTT:
                    if (edt_apelidoContato.Enabled)
                        _clienteControle.ContatoApelido = edt_apelidoContato.Text;
                    return true;

				case MD_Cliente.DEFINE_DSCRCT:
					if(edt_cargoContato.Enabled)
						_clienteControle.ContatoCargo = edt_cargoContato.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSTCTT:
					if(edt_telefoneContato.Enabled)
						_clienteControle.ContatoTelefone = edt_telefoneContato.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSRML:
					if(edt_ramalContato.Enabled)
						_clienteControle.ContatoRamal = edt_ramalContato.Text;
					return true;
					
				case MD_Cliente.DEFINE_IDBLQ:
					_clienteControle.IdfBloqueado = rbt_bloqueadoSim.Checked;
					return true;
					
				// The "CDBLOQ:" label is handled the same way as the block-reason field.
				case "CDBLOQ:":
				case MD_Cliente.DEFINE_DSMTBL:
					if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
					{
						if(spn_motivoBloq.Enabled)
						{
							MD_CadMotivoBloqueio motBloq = new MD_CadMotivoBloqueio(spn_motivoBloq.GetSelectedValue());
							if(motBloq.IsEmpty && _cadControle.ObrigaCampoAtual())
								return false;
							
							// When not required, the reason is assigned even when the lookup is
							// empty, which clears it.
							_clienteControle.MotivoBloqueio = motBloq;
						}
					}
					else if(edt_motivoBloqueio.Enabled)
						_clienteControle.DesMotivoBloqueio = edt_motivoBloqueio.Text;
					return true;
					
				case MD_Cliente.DEFINE_DSOBS:
					if(edt_obs.Enabled)
						_clienteControle.Observacao = edt_obs.Text;
					return true;

                case MD_Cliente.DEFINE_VLLAT:
                    // decimal.Parse throws on empty or non-numeric text. The text comes from the
                    // model's ToString or from the GPS result.
                    _clienteControle.Latitude = decimal.Parse(txv_vlrLatitude.Text);
                    return true;

                case MD_Cliente.DEFINE_VLLONG:
                    _clienteControle.Longitude = decimal.Parse(txv_vlrLongitude.Text);
                    return true;
			}
			
			return true;
		}
		
		/// <summary>
		/// Runs once after every field has been processed. It adjusts widgets whose state depends
		/// on other fields. Each FiltraCampoAtual check is followed by LimpaFiltroCampo, so the
		/// field list ends up unfiltered for later steps and later task runs.
		/// </summary>
		protected void CadastroControleDependencias()
		{
			// Without the blocked field, both reason rows are hidden. If the reason field is
			// present and was the only infos field counted (counter at most 1), the counter goes
			// back to 0, so the infos tab counts as having no fields.
			if(!_cadControle.FiltraCampoAtual(MD_Cliente.DEFINE_IDBLQ))
			{
				GetLinearLayout(Resource.Id.aclo_MotivoBloqueio_ll).Visibility = ViewStates.Gone;
				GetLinearLayout(Resource.Id.aclo_motivoBloq_ll).Visibility = ViewStates.Gone;
				
				if(_cadControle.FiltraCampoAtual(MD_Cliente.DEFINE_DSMTBL) && _infosCarregada <= 1)
				{
					_infosCarregada = 0;
					_cadControle.LimpaFiltroCampo();
				}
			}
			else
			{
				_cadControle.LimpaFiltroCampo();
				
				// With the blocked field present, the reason inputs start disabled unless "Yes" is
				// checked.
				if(!GetRadioButton(Resource.Id.aclo_rbtBlqSim).Checked)
				{
				    GetEditText(Resource.Id.aclo_eGotivoBloqueio_edt_value).Enabled = false;
					GetSpinner(Resource.Id.aclo_motivobloq_spn_value).Enabled = false;
				}
			}
			
			if(!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
			{
				if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
				{
					if(_cadControle.FiltraCampoAtual(MD_Cliente.DEFINE_DSCIDP))
					{
						// Selects the stored cities again after all fields are loaded, using the
						// code-plus-UF key.
						spn_cidadeP.SetSelectedValue(_clienteControle.CodCidadePrincipal + _clienteControle.UfPrincipal);
						_cadControle.LimpaFiltroCampo();
					}
					
					if(_cadControle.FiltraCampoAtual(MD_Cliente.DEFINE_DSCIDC))
					{
						spn_cidadeC.SetSelectedValue(_clienteControle.CodCidadeCobranca + _clienteControle.UfCobranca);
						_cadControle.LimpaFiltroCampo();
					}
				}
				
				if(MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
				{
					// Reloads each bairro spinner for its city's current row and selects the
					// stored bairro. The lists are empty until a city is known, so this cannot
					// happen during the field pass.
					if(spn_cidadeP != null && spn_cidadeP.DataTable != null && _cadControle.FiltraCampoAtual(MD_Cliente.DEFINE_DSBAIP))
					{
						CarregaSpinnerBairroPrincipal(spn_cidadeP.DataTable.Position);
						spn_bairroP.SetSelectedValue(_clienteControle.BairroPrincipal.Codigo);
						_cadControle.LimpaFiltroCampo();
					}
					
					if(spn_cidadeC != null && spn_cidadeC.DataTable != null && _cadControle.FiltraCampoAtual(MD_Cliente.DEFINE_DSBAIC))
					{
						CarregaSpinnerBairroCobranca(spn_cidadeC.DataTable.Position);
						spn_BairroC.SetSelectedValue(_clienteControle.BairroCobranca.Codigo);
						_cadControle.LimpaFiltroCampo();
					}
				}
				
				_cadControle.LimpaFiltroCampo();
				
				// In non-table mode, no counted field in any tab means nothing can be edited. The
				// alert then closes the screen with Canceled.
				if(_geralCarregada == 0 && _endPrincipalCarregada == 0 && _endCobrancaCarregada == 0 && _contatoCarregada == 0 && _infosCarregada == 0)
					Ldx_AlertDialog.Alerta("Não há campos habilitados para cadastro!", this, delegate { EncerraActivity(Result.Canceled); }, false, ENN_TipoAlerta.NENHUM);
			}
			
			_cadControle.LimpaFiltroCampo();
		}
		
		private void ProcessaActivityResult(Int32 requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			switch(requestCode)
			{			
				case (Int32)EN_RequestCode.MOTIVO_EXCLUSAO:
					if(resultCode == Result.Ok)
					{
                        // Inserts the deletion reason with the next generator value, the user's
                        // team, the reason code from the result and the current time. Only if the
                        // insert succeeds does ExcluiCliente run.
                        MD_MotivoExclusaoCliente motivoExclusaoCliente = new MD_MotivoExclusaoCliente()
						{
                            CodIncremental = new MDN_Generator(EN_Generator.INC_TMVSMECL.ToString()).NextVal(),
							CodCliente = _clienteControle.Codigo,
							CodEquipe = MDN_GlobalVars.Usuario.Equipe.Codigo,
							CodMotivo = data.GetStringExtra("com.landix.flex.AC_MotExclusaoCliente.INTENT_S_COD_MOTIVO"),
							DataMotivo = DateTime.Now
						};
						
						if(motivoExclusaoCliente.Insert() <= 0)
						{
                            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, ENN_AcaoDireito.INCLUIR, "ERRO MOTIVO EXCLUSÃO CLIENTE: "+_clienteControle.Codigo);
                            Ldx_AlertDialog.Erro("Não foi possível inserir o motivo de exclusão!", this, null, true);
							return;
						}

                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, ENN_AcaoDireito.INCLUIR, "MOTIVO EXCLUSÃO CLIENTE: "+_clienteControle.Codigo);

						ExcluiCliente();
					}
					break;

                // Closing the address list with Ok finalizes the record and ends this screen. Any
                // other result leaves it open.
                case (Int32)EN_RequestCode.ABRE_CAD_ENDERECOS:
                    if (resultCode == Result.Ok)
                        EncerraActivity(resultCode);
                    break;

                case (int) EN_RequestCode.ABRE_SELECAO_ARQUIVO:
                    if(resultCode == Result.Ok)
                        AnexarArquivo(data.GetStringExtra("com.landix.flex.ACN_SelecionarArquivo.INTENT_S_PATH_ARQUIVO"));
                    break;

                case (Int32)EN_RequestCode.LOCALIZACAO_GPS:
                    if (resultCode == Result.Ok)
                    {
                        // On success the coordinates come from MDN_GlobalVars. On failure the
                        // stored values are restored and a retry is offered.
                        txv_vlrLatitude.Text = MDN_GlobalVars.latitude;
                        txv_vlrLongitude.Text = MDN_GlobalVars.longitude;
                        Ldx_AlertDialog.Informacao("Coordenadas coletadas com sucesso!", this, null, true);
                    }
                    else
                    {
                        txv_vlrLatitude.Text = _clienteControle.Latitude.ToString();
                        txv_vlrLongitude.Text = _clienteControle.Longitude.ToString();
                        Ldx_AlertDialog.Confirmar("Não foi possível coletar as coordenadas! Deseja tentar novamente?", this, delegate { AbreActivityLocalizacaoGPS(); }, null, true);
                    }
                    break;
			}
		}

        /// <summary>
        /// Ignores one event when _lockChange is set and consumes the flag. Otherwise it finds the
        /// selected city by its code-plus-UF key, puts its UF into the state field, and reloads the
        /// bairros. No match uses MD_Cidade("0", "").
        /// </summary>
        private void spn_cidadeP_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_lockChange)
            {
                _lockChange = false;
                return;
            }

            MD_Cidade cidade;
            if (spn_cidadeP.IsSelected() && _DTCIDP.Locate(MD_Cidade.DEFINE_CDCIDUF + " = '" + spn_cidadeP.GetSelectedValue() + "'"))
                cidade = new MD_Cidade(_DTCIDP.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, _DTCIDP.FieldByName(MD_Cidade.DEFINE_DSUF).AsString);
            else
                cidade = new MD_Cidade("0", "");

            edt_estadoP.Text = cidade.UF;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                CarregaSpinnerBairroPrincipal(e.Position);
        }

        /// <summary>
        /// Same as the principal handler, but it also consumes _lockCidadeCobranca. Each flag
        /// suppresses one event.
        /// </summary>
        private void spn_cidadeC_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_lockChange)
            {
                _lockChange = false;
                return;
            }

            if (_lockCidadeCobranca)
            {
                _lockCidadeCobranca = false;
                return;
            }

            MD_Cidade cidade;
            if (spn_cidadeC.IsSelected() && _DTCIDC.Locate(MD_Cidade.DEFINE_CDCIDUF + " = '" + spn_cidadeC.GetSelectedValue() + "'"))
                cidade = new MD_Cidade(_DTCIDC.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, _DTCIDC.FieldByName(MD_Cidade.DEFINE_DSUF).AsString);
            else
                cidade = new MD_Cidade("0", "");

            edt_estadoC.Text = cidade.UF;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
                CarregaSpinnerBairroCobranca(e.Position);
        }

        /// <summary>
        /// Runs after every CPF/CNPJ change. During inclusion, and unless suppressed, it tries the
        /// lookup, then re-arms the trigger for the next change.
        /// </summary>
        private void EdtCpfCnpj_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            if (_lockReceita && _acaoCadastro == ENN_AcaoDireito.INCLUIR)
                IntegracaoWS();

            _lockReceita = true;
        }

        /// <summary>
        /// F limits the document to 11 characters and any other choice to 14. The text is put back
        /// so the new filter applies to it, which clears _lockReceita first. For example,
        /// "12345678000190" becomes "12345678000" when F is chosen.
        /// </summary>
        private void spn_tpPessoa_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            string texto = edt_cpfCnpj.Text;
             _lockReceita = false;
           
            if (spn_tpPessoa.GetSelectedValue() == "F")
            {
                edt_cpfCnpj.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(11) });
                edt_cpfCnpj.Text = texto;
            }
            else
            {
                edt_cpfCnpj.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(14) });
                edt_cpfCnpj.Text = texto;
            }
        }

        private void AbreActivityLocalizacaoGPS()
        {
            var it = new Intent(this, typeof (ACN_LocalizacaoGPS));
            StartActivityForResult(it, (Int32) EN_RequestCode.LOCALIZACAO_GPS);
        }
        
	    /// <summary>
	    /// Only a 14-character text, the CNPJ length, starts the background lookup. The raw field
	    /// text is sent.
	    /// </summary>
	    public void IntegracaoWS()
	    {
            if (edt_cpfCnpj.Text.Length == 14)
            {
                AST_BuscaDadosReceita Cliente = new AST_BuscaDadosReceita(this);
                Cliente.OnPosPostExecute += PosPostIntegracaoWS;
                Cliente.Execute(edt_cpfCnpj.Text);
            }
	    }

	    /// <summary>
	    /// Doubles single quotes so a value can sit inside the quoted filter expressions below:
	    /// "a'b" becomes "a''b". Null becomes "".
	    /// </summary>
	    private static string EscapaFiltro(string valor)
	    {
	        return valor == null ? "" : valor.Replace("'", "''");
	    }

	    /// <summary>
	    /// The result array holds status, JSON and message. An error status shows the message,
	    /// success fills fields, and BUSCA_NAO_REALIZADA does nothing. Each field is set only when
	    /// VerificaCampoCadastroReceita allows it for "TMVOCLI" and the JSON value is non-empty.
	    /// JSONObject.GetString throws when a key is missing.
	    /// </summary>
	    private void PosPostIntegracaoWS(int id, object result)
	    {
	        string msg = ((object[]) result)[2].ToString();

            JSONObject json = null;
	        if ((EN_RetornoReceita) ((object[]) result)[0] == EN_RetornoReceita.RETORNO_ERRO)
	        {
	            Ldx_AlertDialog.Alerta(msg, this, null, false, ENN_TipoAlerta.NENHUM);
	        }
            else if ((EN_RetornoReceita)((object[])result)[0] == EN_RetornoReceita.RETORNO_SUCESSO)
	        {
	            json = (JSONObject) ((object[]) result)[1];

	            // A CNPJ result means a legal person, so the type spinner is set to J.
	            spn_tpPessoa.SetSelectedValue("J");

	            if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSRAZ) && json.GetString("nome") != "")
	                edt_razSocial.Text = json.GetString("nome");

	            if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSFAN) && json.GetString("fantasia") != "")
	                edt_nomFantasia.Text = json.GetString("fantasia");

	            if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSMAIL) && json.GetString("email") != "")
	                edt_email.Text = json.GetString("email");

	            if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
	            {
	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSUFP) && json.GetString("uf") != "")
	                    edt_estadoP.Text = json.GetString("uf");

	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSUFC) && json.GetString("uf") != "")
	                    edt_estadoC.Text = json.GetString("uf");

	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSTLPR) && json.GetString("telefone") != "")
	                    edt_telefoneP.Text = json.GetString("telefone").Replace(" ", "");

	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSTLCB) && json.GetString("telefone") != "")
	                    edt_telefoneC.Text = json.GetString("telefone").Replace(" ", "");

	                if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
	                {
	                    if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSCIDP) && json.GetString("municipio") != "")
	                        edt_cidadeP.Text = json.GetString("municipio");

	                    if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSCIDC) && json.GetString("municipio") != "")
	                        edt_cidadeC.Text = json.GetString("municipio");
	                }
	                else
	                {
	                    // The city is matched by name. _lockChange makes the principal handler
	                    // skip this programmatic selection, and the bairros are loaded further
	                    // below.
	                    if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSCIDP) && _DTCIDP.Locate(MD_Cidade.DEFINE_DSCID + @"  = '" + EscapaFiltro(json.GetString("municipio")) + "'") && json.GetString("municipio") != "")
	                    {
	                        _lockChange = true;
	                        _DTCIDP.Search(MD_Cidade.DEFINE_DSCID + @" = '" + EscapaFiltro(json.GetString("municipio")) + "'");
	                        spn_cidadeP.SetSelectedValue(_DTCIDP.FieldByName(MD_Cidade.DEFINE_CDCIDUF).AsString);
	                        spn_cidadeP.SetSelectedDisplay(_DTCIDP.FieldByName(MD_Cidade.DEFINE_DSCID).AsString);
	                    }

	                    if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSCIDC) && _DTCIDC.Locate(MD_Cidade.DEFINE_DSCID + @"  = '" + EscapaFiltro(json.GetString("municipio")) + "'") && json.GetString("municipio") != "")
	                    {
	                        // The billing selection uses its own flag so the billing handler skips
	                        // it as well.
	                        _lockCidadeCobranca = true;
	                        _DTCIDC.Search(MD_Cidade.DEFINE_DSCID + @" = '" + EscapaFiltro(json.GetString("municipio")) + "'");
	                        spn_cidadeC.SetSelectedValue(_DTCIDC.FieldByName(MD_Cidade.DEFINE_CDCIDUF).AsString);
	                        spn_cidadeC.SetSelectedDisplay(_DTCIDC.FieldByName(MD_Cidade.DEFINE_DSCID).AsString);
	                    }
	                }

	                if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
	                {
	                    if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSBAIP) && json.GetString("bairro") != "")
	                        edt_bairroP.Text = json.GetString("bairro");

	                    if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSBAIC) && json.GetString("bairro") != "")
	                        edt_bairroC.Text = json.GetString("bairro");
	                }
	                else if(_DTCIDP != null && _DTCIDC != null && json.GetString("municipio") != "")
	                {
                        _DTCIDP.Search(MD_Cidade.DEFINE_DSCID + @" = '" + EscapaFiltro(json.GetString("municipio")) + "'");
	                    _DTBAIP = MD_Bairro.BuscarBairros(_DTCIDP.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, _DTCIDP.FieldByName(MD_Cidade.DEFINE_DSUF).AsString, true);
	                    spn_bairroP.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, _DTBAIP);
	                    spn_bairroP.SetDisplayColumn(MD_Bairro.DEFINE_DSBAIR);
	                    spn_bairroP.SetValueColumn(MD_Bairro.DEFINE_CDBAIR);

	                    if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSBAIP) && _DTBAIP.Locate(MD_Bairro.DEFINE_DSBAIR + @"  = '" + EscapaFiltro(json.GetString("bairro")) + "'") && json.GetString("bairro") != "")
	                    {
	                        _DTBAIP.Search(MD_Bairro.DEFINE_DSBAIR + @" = '" + EscapaFiltro(json.GetString("bairro")) + "'");
	                        spn_bairroP.SetSelectedDisplay(_DTBAIP.FieldByName(MD_Bairro.DEFINE_DSBAIR).AsString);
	                        spn_bairroP.SetSelectedValue(_DTBAIP.FieldByName(MD_Bairro.DEFINE_CDBAIR).AsString);
	                    }

	                    _DTCIDC.Search(MD_Cidade.DEFINE_DSCID + @" = '" + EscapaFiltro(json.GetString("municipio")) + "'");
	                    _DTBAIC = MD_Bairro.BuscarBairros(_DTCIDC.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, _DTCIDC.FieldByName(MD_Cidade.DEFINE_DSUF).AsString, true);
	                    spn_BairroC.ConfiguraSpinner(this, Resource.Layout.SpinnerItemSelecionado, Resource.Layout.SpinnerItem, _DTBAIC);
	                    spn_BairroC.SetDisplayColumn(MD_Bairro.DEFINE_DSBAIR);
	                    spn_BairroC.SetValueColumn(MD_Bairro.DEFINE_CDBAIR);

	                    if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSBAIC) && _DTBAIC.Locate(MD_Bairro.DEFINE_DSBAIR + @"  = '" + EscapaFiltro(json.GetString("bairro")) + "'") && json.GetString("bairro") != "")
	                    {
	                        _DTBAIC.Search(MD_Bairro.DEFINE_DSBAIR + @" = '" + EscapaFiltro(json.GetString("bairro")) + "'");
	                        spn_BairroC.SetSelectedDisplay(_DTBAIC.FieldByName(MD_Bairro.DEFINE_DSBAIR).AsString);
	                        spn_BairroC.SetSelectedValue(_DTBAIC.FieldByName(MD_Bairro.DEFINE_CDBAIR).AsString);
	                    }
	                }

	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSENDP) && json.GetString("logradouro") != "")
	                    edt_enderecoP.Text = json.GetString("logradouro");

	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSENDC) && json.GetString("logradouro") != "")
	                    edt_enderecoC.Text = json.GetString("logradouro");

	                // The number is appended to the street already set, so "Rua A" plus "123"
	                // gives "Rua A, 123".
	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSENDP) && json.GetString("numero") != "")
	                    edt_enderecoP.Text = edt_enderecoP.Text + @", " + json.GetString("numero");

	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSENDC) && json.GetString("numero") != "")
	                    edt_enderecoC.Text = edt_enderecoC.Text + @", " + json.GetString("numero");

	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSCEPP) && json.GetString("cep") != "")
	                    edt_cepP.Text = new Ldx.Ldx_Object(json.GetString("cep")).RemoveChars(new[] { '-', ' ', '.' }).AsString;

	                if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSCEPC) && json.GetString("cep") != "")
	                    edt_cepC.Text = new Ldx.Ldx_Object(json.GetString("cep")).RemoveChars(new[] { '-', ' ', '.' }).AsString;
	            }

	            else
	            {
	                // In address-table mode, and when the profile can create addresses, existing
	                // addresses are deleted and up to three are built from the JSON: i=0 principal
	                // and default, i=1 delivery, i=2 billing.
	                MDN_Direitos direitosEnderecoCliente = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_ENDERECO));
	                // validacao is set once before the loop and only ever cleared. After any
	                // address lacks a required piece, no later address is inserted either.
	                bool validacao = true;

	                if (direitosEnderecoCliente.New)
	                {
	                    MD_ClienteEnderecos.ExcluiEnderecosDoCliente(_clienteControle.Codigo, true);

	                    for (int i = 0; i < 3; i++)
	                    {
	                        MD_ClienteEnderecos novoEnd = new MD_ClienteEnderecos();

	                        novoEnd.Codigo = novoEnd.GeraNovoCodigo();
	                        novoEnd.Cliente = _clienteControle;
	                        novoEnd.IdfIAE = "I";

	                        novoEnd.TpEndereco = i == 1 ? EN_TipoEndereco.ENTREGA : i == 0 ? EN_TipoEndereco.PRINCIPAL : EN_TipoEndereco.COBRANCA;

	                        if (json.GetString("uf") != "")
	                            novoEnd.UF = json.GetString("uf");
	                        else
	                            validacao = false;

	                        if (json.GetString("telefone") != "")
	                            novoEnd.Fone = json.GetString("telefone").Replace(" ", "");
	                        else
	                            validacao = false;

	                        if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
	                        {
	                            if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSCIDP) && json.GetString("municipio") != "")
	                                novoEnd.DescricaoCidade = json.GetString("municipio");
	                            else
	                                validacao = false;
	                        }
	                        else
	                        {
	                            if (novoEnd.UF != "")
	                            {
                                    // In city-table mode, the city is looked up by name among the
                                    // cities of the returned UF. A missing UF or name clears
                                    // validacao.
                                    Ldx.Ldx_DbDataTable DTCIDP = MD_Cidade.SelecionaCidades(novoEnd.UF);

	                                if (!DTCIDP.IsEmpty && json.GetString("municipio") != "" && DTCIDP.Locate(MD_Cidade.DEFINE_DSCID + @" = '" + EscapaFiltro(json.GetString("municipio")) + "'"))
	                                {
	                                    DTCIDP.Search(MD_Cidade.DEFINE_DSCID + @" = '" + EscapaFiltro(json.GetString("municipio")) + "'");
	                                    novoEnd.Cidade = new MD_Cidade(DTCIDP.FieldByName(MD_Cidade.DEFINE_CDCID).AsString, novoEnd.UF);
	                                    novoEnd.DescricaoCidade = json.GetString("municipio");
	                                }
	                                else
	                                    validacao = false;
	                            }
	                            else
	                                validacao = false;
	                        }

	                        if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBairros)
	                        {
	                            if (json.GetString("bairro") != "")
	                                novoEnd.DescricaoBairro = json.GetString("bairro");
	                            else
	                                validacao = false;
	                        }
	                        else
	                        {
	                            if (novoEnd.UF != "" && novoEnd.Cidade != null)
	                            {
                                    Ldx.Ldx_DbDataTable DTBAIP = MD_Bairro.BuscarBairros(novoEnd.Cidade.Codigo, novoEnd.UF, false);

	                                if (json.GetString("bairro") != "" && DTBAIP.Locate(MD_Bairro.DEFINE_DSBAIR + @" = '" + EscapaFiltro(json.GetString("bairro")) + "'"))
	                                {
	                                    DTBAIP.Search(MD_Bairro.DEFINE_DSBAIR + @" = '" + EscapaFiltro(json.GetString("bairro")) + "'");
	                                    novoEnd.Bairro = new MD_Bairro(DTBAIP.FieldByName(MD_Bairro.DEFINE_CDBAIR).AsString, novoEnd.Cidade.Codigo, novoEnd.UF);
	                                    novoEnd.DescricaoBairro = json.GetString("bairro");
	                                }
	                                else
	                                    validacao = false;
	                            }
	                            else
	                                validacao = false;
	                        }

	                        if (json.GetString("logradouro") != "")
	                            novoEnd.Descricao = json.GetString("logradouro");
	                        else
	                            validacao = false;

	                        if (json.GetString("complemento") != "")
	                            novoEnd.ComplementoEndereco = json.GetString("complemento");

	                        if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_ClienteEnderecos.DEFINE_DSENDP) && json.GetString("numero") != "")
	                            novoEnd.NumeroEndereco = json.GetString("numero");

	                        if (MD_CadGenerico.VerificaCampoCadastroReceita("TMVOCLI", MD_Cliente.DEFINE_DSCEPP) && json.GetString("cep") != "")
	                            novoEnd.CEP = new Ldx.Ldx_Object(json.GetString("cep")).RemoveChars(new[] { '-', ' ', '.' }).AsString;
	                        else
	                            validacao = false;

	                        if (validacao)
	                        {
                                // Only the principal address, the first one built, is marked as
                                // default.
                                novoEnd.IdfEnderecoPadrao = i == 0;
	                            novoEnd.Insert();
	                        }
	                    }
	                }
	            }
	        }
	    }

	    /// <summary>
	    /// Deletes addresses already stored under the temporary code before leaving an inclusion,
	    /// so no orphan addresses remain.
	    /// </summary>
	    private void FinalizaInclusaoCliente()
	    {
            MD_Cliente.ApagaEnderecosCliente(_clienteControle.Codigo);
		    Finish();
	    }

        #region AsyncTasks
        /// <summary>
        /// The background side publishes, in order, the tab data loads (address tabs only in
        /// non-table mode), the attachments, each visible configured field, and then the dependency
        /// step. It pauses after each one while the UI handler does the work and calls Continue. An
        /// empty field list ends with false and a message.
        /// </summary>
        private class AST_ControleCamposCadastro : Ldx.Ldx_AsyncTask<int, string, bool>
        {
            private readonly AC_CadastroCliente _acCadastro;
            private string _msgResult = "";

            public AST_ControleCamposCadastro(AC_CadastroCliente ac)
            {
                _acCadastro = ac;
            }

            protected override void OnPreExecute()
            {
                _acCadastro.ProgressDialogShow("Configurando cadastro...").Show();

                base.OnPreExecute();
            }

            protected override void OnPostExecute(bool result)
            {
                _acCadastro.ProgressDialogHide();

                if (!result)
                {
                    _acCadastro.ExibeDialogAlerta(_msgResult, true);
                    return;
                }

                // Tabs, handlers and tab-host visibility are set up on the first successful run
                // only. Later runs just refresh the field values.
                if (!_acCadastro._cadastroFlexivelCarregado)
                {
                    _acCadastro._cadastroFlexivelCarregado = true;
                    _acCadastro.AdicionaAbas();
                    _acCadastro.CarregaEventosComponentes();
                    _acCadastro.tbh_principal.Visibility = ViewStates.Visible;
                }

                base.OnPostExecute(result);
            }

            protected override void OnProgressUpdate(string values)
            {
                if (values == "LOAD_ABA_GERAL")
                {
                    _acCadastro.CarregaAbaGeral();
                    Continue();
                    return;
                }

                if (values == "LOAD_ABA_ENDP")
                {
                    _acCadastro.CarregaAbaEnderecoPrincipal();
                    Continue();
                    return;
                }

                if (values == "LOAD_ABA_ENDC")
                {
                    _acCadastro.CarregaAbaEnderecoCobranca();
                    Continue();
                    return;
                }

                if (values == "LOAD_ABA_CONT")
                {
                    _acCadastro.CarregaAbaContato();
                    Continue();
                    return;
                }

                if (values == "LOAD_ABA_INFO")
                {
                    _acCadastro.CarregaAbaInfos();
                    Continue();
                    return;
                }

                if (values == "LOAD_ABA_ANEXO")
                {
                    _acCadastro.CarregaAbaAnexos();
                    Continue();
                    return;
                }

                if (values == "POSLOAD_DEPENDENCIAS")
                {
                    _acCadastro.CadastroControleDependencias();
                    Continue();
                    return ;
                }

                // Any other value is a field name. ExibeCarregaCampo always returns true, so the
                // loop continues.
                if (_acCadastro.ExibeCarregaCampo(values))
                    Continue();
            }

            protected override bool RunInBackground(int[] @params)
            {
                PublishProgress("LOAD_ABA_GERAL");
                Pause();

                if (!MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
                {
                    PublishProgress("LOAD_ABA_ENDP");
                    Pause();

                    PublishProgress("LOAD_ABA_ENDC");
                    Pause();
                }

                PublishProgress("LOAD_ABA_CONT");
                Pause();

                PublishProgress("LOAD_ABA_INFO");
                Pause();

                PublishProgress("LOAD_ABA_ANEXO");
                Pause();

                // Iterates DTCAMPOS with First and Next. Only fields whose visibility flag is set
                // are sent, so hidden fields are neither counted nor filled.
                if (!_acCadastro._cadControle.DTCAMPOS.IsEmpty)
                {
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
                    _msgResult = @"Não foram encontrados campos de cadastro para este formulário!";
                    return false;
                }

                PublishProgress("POSLOAD_DEPENDENCIAS");
                Pause();

                return true;
            }
        }

        /// <summary>
        /// Save pipeline with the same publish, pause and continue handshake. _lockValidacao picks
        /// what the UI handler does with each value: true validates, false copies into the model.
        /// The order is required checks, model update, then VAL_CONFORMIDADE, then insert or update
        /// in the background.
        /// </summary>
        private class AST_ValidaGravaCamposCadastro : Ldx.Ldx_AsyncTask<int, string, bool>
        {
            private readonly AC_CadastroCliente _acCadastro;
            /// <summary>
            /// Starts true so the required checks run in validation mode. It is false from the
            /// model update onward, except during VAL_CONFORMIDADE.
            /// </summary>
            private bool _lockValidacao = true;

            public AST_ValidaGravaCamposCadastro(AC_CadastroCliente ac)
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

                if(!result)
                {
                    // _lockValidacao is false from the persistence step on, so a false return from
                    // insert, update or envelope generation shows the second message.
                    if(_lockValidacao)
                    {
                        _acCadastro.ExibeDialogAlerta("Ocorreu um erro ao tentar gravar o cadastro!", false);
                        return;
                    }
                    _acCadastro.ExibeDialogAlerta("Ocorreu um erro ao tentar atualizar o modelo do objeto de cadastro!", false);
                    return;
                }

                base.OnPostExecute(result);
            }

            protected override void OnProgressUpdate(string values)
            {
                if (_lockValidacao)
                {
                    // VALIDACAO CAMPOS OBRIGATORIOS
                    if (values == "VAL_CONFORMIDADE")
                    {
                        if (_acCadastro.ValidaConformidadeCamposObrigatorios())
                            Continue();
                        else
                            CancelaExecucao();
                    }
                    // VALIDACAO
                    else
                    {
                        if (_acCadastro.ValidaCampoObrigatorio(values))
                            Continue();
                        else
                            CancelaExecucao();
                    }
                }
                // ATUALIZACAO MODELO
                else
                {
                    if (_acCadastro.AtualizaPropriedadeModelo(values))
                        Continue();
                    else
                        CancelaExecucao(values);
                }
            }

            /// <summary>
            /// A validation or update failure calls Cancel from the UI handler. The false returns
            /// below cover persistence failures.
            /// </summary>
            protected override bool RunInBackground(int[] @params)
            {
                if (!ValidaCamposObrigatorios())
                    return false;

                if (!AtualizaClienteControle())
                    return false;

                _lockValidacao = true;
                PublishProgress("VAL_CONFORMIDADE");
                Pause();

                _lockValidacao = false;
                // Inclusion replaces the temporary code with a generated one. In address-table
                // mode, addresses saved under the temporary code are moved to it. The record is
                // flagged "I" and unfinished, with a new GUID as CodigoUnico, which later names
                // the attachment envelope, and fixed ST settings.
                if (_acCadastro._acaoCadastro == ENN_AcaoDireito.INCLUIR) //Inclusao
                {
                    string cliTemporario = _acCadastro._clienteControle.Codigo;
                    _acCadastro._clienteControle.Codigo = _acCadastro._clienteControle.GeraNovoCodigo();

                    if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco)
                        MD_Cliente.AtualizaEnderecosCliente(cliTemporario, _acCadastro._clienteControle.Codigo);

                    _acCadastro._clienteControle.IdfIAE = "I";
                    _acCadastro._clienteControle.IdfInclusaoCadFinalizada = false;
                    _acCadastro._clienteControle.CodigoUnico = Guid.NewGuid().ToString();
                    _acCadastro._clienteControle.IdfCalculaST = true;
                    _acCadastro._clienteControle.IdfTipoRegimeST = "0";


                    // If the freight field's configuration row has IDVIS "0", the freight field
                    // was hidden, so freight is forced to "0".
                    Ldx.Ldx_DbDataTable DTCAMPOS = Conexao.Connection.SelectTable("SELECT * FROM TMVSCTCADCAMPOS WHERE CHCAMP = 'IDFRET'");
                    if (DTCAMPOS.FieldByName("IDVIS").AsString == "0")
                        _acCadastro._clienteControle.IdfTipoFreteCli = "0";
     

                    if (_acCadastro._clienteControle.Insert() <= 0)
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acaoCadastro, "ERRO CLIENTE: " + _acCadastro._clienteControle.Codigo);
                        return false;
                    }
                    
                    string erroEnvelope = "";
                    // The attachment envelope is generated after the insert. A failure logs the
                    // error and reports false, although the row is already inserted.
                    if (!_acCadastro._clienteControle.GerarEnvelope(ref erroEnvelope))
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acaoCadastro, "ERRO CLIENTE: " + _acCadastro._clienteControle.Codigo + " Não foi possível gerar o envelope de anexos.\nErro: " + erroEnvelope);
                        return false;
                    }

                    // A customer created from a prospect marks that prospect as converted to
                    // CLIENTE.
                    if (_acCadastro._clienteControle.CodigoCliProspeccao != "")
                    {
                        new MD_ClienteProspeccao(_acCadastro._clienteControle.CodigoCliProspeccao)
                            {
                                IdfIncluidoAlteradoExcluido = ENN_StatusRegistro.CLIENTE
                            }.Update();
                    }

                    // Links the user's team to the new customer when no link exists yet.
                    MD_VendedorVsCliente equipeVsCliente = new MD_VendedorVsCliente(MDN_GlobalVars.Usuario.Equipe.Codigo, _acCadastro._clienteControle.Codigo);

                    if (equipeVsCliente.IsEmpty)
                    {
                        equipeVsCliente.IdfIAE = "I";
                        equipeVsCliente.Insert();

                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acaoCadastro, "RELAÇÃO VDCL: " + _acCadastro._clienteControle.Codigo);
                    }

                    // With IdfModuloPedido 0, a default region and priority are added and each
                    // success is logged.
                    if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == 0)
                    {
                        if (_acCadastro._clienteControle.IncluiRegiaoPadrao())
                            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acaoCadastro, "REGIÃO PADRÃO: " + _acCadastro._clienteControle.CodRegiao);
                        
                        if (_acCadastro._clienteControle.IncluiPrioridadePadrao())
                            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acaoCadastro, "PRIORIDADE PADRÃO: X");
                    }
                }
                else if (_acCadastro._acaoCadastro == ENN_AcaoDireito.EDITAR) //Alteracao
                {
                    // An edit is refused if the stored row is gone or already flagged "E".
                    // Customers not created in the field become "A". Customers with "I" keep it
                    // and have their envelope rebuilt after the old "Cliente<code>.lme" is
                    // removed.
                    MD_Cliente cliente = new MD_Cliente(_acCadastro._clienteControle.Codigo);
                    if (cliente.IsEmpty || cliente.IdfIAE == "E")
                        return false;

                    if (_acCadastro._clienteControle.IdfIAE != "I")
                        _acCadastro._clienteControle.IdfIAE = "A";

                    if (_acCadastro._clienteControle.Update() <= 0)
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acaoCadastro, "ERRO CLIENTE: " + _acCadastro._clienteControle.Codigo);
                        return false;
                    }

                    if (_acCadastro._clienteControle.IdfIAE == "I")
                    {
                        Ldx.Ldx_File.Deleta(MDN_Diretorios.DirMidia_Envproc + "Cliente" + _acCadastro._clienteControle.Codigo + ".lme");

                        string erroEnvelope = "";
                        if (!_acCadastro._clienteControle.GerarEnvelope(ref erroEnvelope))
                        {
                            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CADASTRO_CLIENTE, _acCadastro._acaoCadastro, "ERRO CLIENTE: " + _acCadastro._clienteControle.Codigo + " Não foi possível gerar o envelope de anexos.\nErro: " + erroEnvelope);
                            return false;
                        }
                    }
                }
                
                return true;
            }

            /// <summary>
            /// Temporarily filters DTCAMPOS to required fields (IDOBRI = '1') and sends each one
            /// for ValidaCampoObrigatorio, then clears the filter. A failing field cancels through
            /// the UI handler, so this method itself always returns true.
            /// </summary>
            private bool ValidaCamposObrigatorios()
            {
                _lockValidacao = true;
                _acCadastro._cadControle.DTCAMPOS.Filter(MD_CadGenerico.DEFINE_IDOBRI + @" = '1'");
                if(_acCadastro._cadControle.DTCAMPOS.First())
                {
                    do
                    {
                        if(_acCadastro._cadControle.ObrigaCampoAtual())
                        {
                            PublishProgress(_acCadastro._cadControle.NomeCampoAtual());
                            Pause();
                        }
                    } while(_acCadastro._cadControle.DTCAMPOS.Next());
                }
                _acCadastro._cadControle.DTCAMPOS.Filter("");
                _lockValidacao = false;

                return true;
            }

            /// <summary>
            /// Sends every configured field, without a filter, so AtualizaPropriedadeModelo copies
            /// each enabled widget into the model.
            /// </summary>
            private bool AtualizaClienteControle()
            {
                _acCadastro._cadControle.DTCAMPOS.Filter("");
                if(_acCadastro._cadControle.DTCAMPOS.First())
                {
                    do
                    {
                        PublishProgress(_acCadastro._cadControle.NomeCampoAtual());
                        Pause();
                    } while(_acCadastro._cadControle.DTCAMPOS.Next());
                }

                return true;
            }

            /// <summary>
            /// Clears the filter because cancelling can happen midway through the required-field
            /// loop, while DTCAMPOS is still filtered.
            /// </summary>
            private void CancelaExecucao()
            {
                _acCadastro._cadControle.DTCAMPOS.Filter("");
                _acCadastro.ProgressDialogHide();
                Cancel();
            }

            private void CancelaExecucao(string nomeCampo)
            {
                // The description is read from the current DTCAMPOS row, which is still the
                // failing field because the loop paused on it.
                string descricao = _acCadastro._cadControle.DescricaoCampoAtual();
                _acCadastro.ProgressDialogHide();
                Ldx_AlertDialog.Alerta("Não foi possível atualizar o campo " + descricao, _acCadastro, null, true, ENN_TipoAlerta.NENHUM);
                Cancel();
            }
        }

        private class AST_BuscaDadosReceita : Ldx.Ldx_AsyncTask<Object, Object, Object[]>
        {
            private Context _context;
            private readonly AC_CadastroCliente _acCadastro;

            public AST_BuscaDadosReceita(AC_CadastroCliente ac)
            {
                _acCadastro = ac;
            }

            protected override void OnPreExecute()
            {
                _acCadastro.ProgressDialogShow("Buscando dados do cliente pelo CNPJ...").Show();

                base.OnPreExecute();
            }

            protected override void OnPostExecute(Object[] result)
            {
                _acCadastro.ProgressDialogHide();

                base.OnPostExecute(result);
            }

            /// <summary>
            /// Returns status, JSON and message. A text that is not 14 characters returns
            /// BUSCA_NAO_REALIZADA. An invalid CNPJ returns an error without any query. Otherwise
            /// BuscaJsonCadastro is tried up to 5 times, stopping at the first success, and the
            /// last message is returned if all attempts fail.
            /// </summary>
            protected override Object[] RunInBackground(Object[] param)
            {
                string atualizacao = param[0].ToString();
                bool buscaReceita = false;
                string msgRetorno = "";
                JSONObject lastBuscaReceita = null;

                if (atualizacao.Length == 14)
                {
                    if (!Ldx.Ldx_CNPJ.Valida(atualizacao))
                        return new Object[] { EN_RetornoReceita.RETORNO_ERRO, lastBuscaReceita, "CNPJ INVÁLIDO!" };

                    for (Int32 i = 0; i < 5; i++)
                    {
                        lastBuscaReceita = MD_Cliente.BuscaJsonCadastro(atualizacao, ref buscaReceita, ref msgRetorno);

                        if (buscaReceita)
                            break;
                    }

                    if (!buscaReceita)
                        return new Object[] { EN_RetornoReceita.RETORNO_ERRO, lastBuscaReceita, msgRetorno };
                }
                else
                    return new Object[] { EN_RetornoReceita.BUSCA_NAO_REALIZADA, lastBuscaReceita, msgRetorno };

                return new Object[] {EN_RetornoReceita.RETORNO_SUCESSO, lastBuscaReceita, msgRetorno};
            }
        }
        #endregion
  }
}
