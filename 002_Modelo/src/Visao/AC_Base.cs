/*
 * Provides a portrait-locked base activity whose lifecycle hooks set the pt-BR culture and log
 * each call, and which, when recreated from saved state, reopens the shared SQLite connection and
 * reloads the current user and profile parameters from the user code written in
 * OnSaveInstanceState. Subclasses get shared helpers: one toast and one progress dialog at a time,
 * alert dialogs that can finish the activity, typed view lookups by id, and tab setup with swipe
 * navigation through a nested gesture listener. Product image thumbnails open an image viewer on
 * click. The unread-message counter is refreshed by a nested background task. Objects registered
 * through AddDisposable are released in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Speech;
using Android.Content.PM;
using Android.Content.Res;
using Android.Provider;
using Android.Util;

using Persistencia;
using Modelo;

using System.Landix;

using Android.Support.V4.App;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// ConfigurationChanges makes Android call OnConfigurationChanged instead of recreating the
    /// activity on keyboard, orientation and screen size changes, so the forced-portrait handling
    /// below runs on those events.
    /// </summary>
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ACN_Base : FragmentActivity 
    {
        /* Atributos */
        #region Atributos

        private const string BUNDLE_COD_USUARIO = "com.landix.flex.ACN_Base.BUNDLE_COD_USUARIO";

        /// <summary>
        /// The single progress dialog shared by ProgressDialogShow and ProgressDialogHide;
        /// OnDestroy disposes it if it is still set.
        /// </summary>
        private ProgressDialog _progressDialog;

        /// <summary>
        /// Objects registered through AddDisposable; they live until OnDestroy disposes each one
        /// and clears the list.
        /// </summary>
        private List<IDisposable> _disposables = new System.Collections.Generic.List<System.IDisposable>();

        /// <summary>
        /// Read in OnCreate and in every configuration change, so a subclass must set it before
        /// base OnCreate runs for the initial orientation request to follow it.
        /// </summary>
        protected bool IdfForcaPortrait = true;

        /// <summary>
        /// Three-state cache kept as a string: "-1" means not yet computed, "1" means images are
        /// shown, "0" means hidden; the rights query therefore runs at most once per activity
        /// instance.
        /// </summary>
        private string _exibeImagemListaProduto = "-1";

        /// <summary>
        /// The last toast shown, kept so the next ShowToast can cancel it and messages replace each
        /// other instead of queuing.
        /// </summary>
        private Toast _toast;

        #endregion

        /* Propriedades */
        #region Propriedades

        public bool ExibeImagemListaProduto
        {
            get
            {
                // The first read queries the view right of the current user's profile, so
                // MDN_GlobalVars.Usuario must be loaded by then; later reads only compare the
                // cached string.
                if (_exibeImagemListaProduto == "-1")
                {
                    _exibeImagemListaProduto = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.VIS_IMAGENS_PRODUTO)).View ? "1" : "0";
                }
                return _exibeImagemListaProduto == "1";
            }            
        }

        #endregion
        
        /* Eventos Activity */
        #region Eventos

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Applied on every create (and again on resume) so number and date formatting on this
            // thread follows Brazilian Portuguese, for example a comma as decimal separator.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("pt-BR");

            MDN_GlobalVars.EscreveLogGeral("ACN_Base.OnCreate(Bundle bundle)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            if (IdfForcaPortrait)
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            // IniciaActivity calls base.OnCreate itself, so this override does not call it again;
            // both connection and static-state management are switched on here.
            IniciaActivity(savedInstanceState, true, true);
        }

        protected override void OnDestroy()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.OnDestroy()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Base teardown runs first; the dialog and registered objects are released afterwards.
            base.OnDestroy();

            if (_progressDialog != null)
            {
                _progressDialog.Dispose();
            }

            // DisposeObject skips null entries, so a null registered through AddDisposable does
            // not stop the loop.
            foreach (IDisposable item in _disposables)
            {
                DisposeObject(item);
            }

            _disposables.Clear();
        }

        protected override void OnResume()
        {
            // The culture is reapplied here as well, so it is set again each time the activity
            // comes back to the foreground, not only when it is created.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("pt-BR");

            MDN_GlobalVars.EscreveLogGeral("ACN_Base.OnResume()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);            

            base.OnResume();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            // All handling goes through the helper so the forced-portrait rule is applied in one
            // place.
            ChangeConfigurationsActivity(ref newConfig);
        }

        private void ChangeConfigurationsActivity(ref Configuration newConfig)
        {

            // When portrait is forced, the base handles the change first, then the same
            // Configuration object is marked as portrait and portrait is requested again;
            // otherwise the change is passed through unchanged.
            if (IdfForcaPortrait)
            {
                base.OnConfigurationChanged(newConfig);

                newConfig.Orientation = Android.Content.Res.Orientation.Portrait;

                RequestedOrientation = ScreenOrientation.Portrait;
            }
            else
            {
                base.OnConfigurationChanged(newConfig);
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.OnSaveInstanceState(Bundle outState)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);            

            if (MDN_GlobalVars.Usuario != null)
            {
                // The user code saved here is what IniciaActivity compares against on recreation;
                // "-1" is stored when no user is loaded.
                outState.PutString(BUNDLE_COD_USUARIO, MDN_GlobalVars.Usuario.Codigo);
            }
            else
            {
                outState.PutString(BUNDLE_COD_USUARIO, "-1");
            }

            base.OnSaveInstanceState(outState);
        }

        #endregion

        /* Eventos disparados por componentes da interface */
        #region Eventos Disparados pelos Componentes

        protected void Imv_foto_Click(object sender, EventArgs e)
        {
            // The Tag is set by ControlaExibicaoImagemProduto, which attaches this handler only
            // when it also sets the Tag.
            DadosProdutoImagem dadosProdutoImagem = (DadosProdutoImagem)((ImageView)sender).Tag;

            AbreImagensProduto(dadosProdutoImagem.MascaraImagens, dadosProdutoImagem.DescricaoProduto);
        }

        #endregion
        
        /* Eventos do Ciclo de Vida */
        #region Eventos do Ciclo de Vida
        
        protected override void OnPause()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.OnPause()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        
            base.OnPause();
        }

        protected override void OnStop()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.OnStop()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        
            base.OnStop();
        }
        
        protected override void OnStart()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.OnStart()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        
            base.OnStart();
        }

        /// <summary>
        /// Closes and disposes the shared connection only when the application is flagged as
        /// entering pause and the connection is open; otherwise it leaves it alone.
        /// </summary>
        public static void VerificaDesconectaBanco()
        {
            if (MDN_GlobalVars.EstaEntrandoEmPausa)
            {
                if (Persistencia.Conexao.Connection != null && Persistencia.Conexao.Connection.IsOpen)
                {
                    Persistencia.Conexao.Connection.Close();
                    Persistencia.Conexao.Connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Skipped while the application is starting; otherwise it opens the connection if needed
        /// and shows an error dialog in the given context when that fails.
        /// </summary>
        public static void VerificaConectaBanco(Context contexto)
        {
            if (!MDN_GlobalVars.EstaIniciando)
            {
                if (!VerificaConectaBanco())
                {
                    Ldx_AlertDialog.Erro("Não foi possível abrir a conexão com a base de dados!", contexto);
                }
            }
        }

        /// <summary>
        /// Abre a conexão com a base de dados se não estiver aberta (a inicialização a abre por aqui).
        /// Retorna se a conexão ficou aberta.
        /// </summary>
        public static bool VerificaConectaBanco()
        {
            // Example: with a null or closed connection it logs the database status, selects
            // SQLite, points it at DirDados + "pckdb.db3" and returns what Open returns; with an
            // already open connection it returns true and touches nothing.
            if (Persistencia.Conexao.Connection == null || !Persistencia.Conexao.Connection.IsOpen)
            {
                MDN_GlobalVars.GravaStatusBancoLog();
                Persistencia.Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;

                // The data source and the stored database path are set to the same file.
                Persistencia.Conexao.SQLiteStringConnection.DataSource = MDN_Diretorios.DirDados + "pckdb.db3";
                Persistencia.Conexao.DiretorioBanco = MDN_Diretorios.DirDados + "pckdb.db3";                    

                return Persistencia.Conexao.Connection.Open();
            }
            return true;
        }
        #endregion

        /* Métodos de Inicialização */
        #region Métodos de Inicialização
        
        protected void IniciaActivity(Bundle bundle, bool gerenciaConexao, bool gerenciaEstaticas)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.IniciaActivity(Bundle bundle, bool gerenciaConexao, bool gerenciaEstaticas)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // This is where the framework's OnCreate actually runs for activities that start
            // through ACN_Base.OnCreate.
            base.OnCreate(bundle);

            // Only a recreation from saved state (non-null bundle) restores the connection and
            // globals; a fresh launch skips both blocks and uses the globals as they already are.
            if (bundle != null)
            {
                //  Gerenciar conexão com banco ?
                if (gerenciaConexao)
                {
                    if ((Persistencia.Conexao.Connection == null) || !Persistencia.Conexao.Connection.IsOpen)
                    {
                        MDN_GlobalVars.GravaStatusBancoLog();

                        MDN_GlobalVars.EscreveLogGeral("ACN_Base.IniciaActivity tentará abrir nova conexão com o banco de dados", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                        // This path also sets the platform flag, which the parameterless
                        // VerificaConectaBanco does not do.
                        MDN_GlobalVars.IdfPlataforma = ENN_IdfPlataforma.ANDROID;
                        Persistencia.Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;

                        Persistencia.Conexao.SQLiteStringConnection.DataSource = MDN_Diretorios.DirDados + "pckdb.db3";
                        Persistencia.Conexao.DiretorioBanco = MDN_Diretorios.DirDados + "pckdb.db3";

                        // On failure the error dialog is shown and the method returns before the
                        // static-state block, so the user and parameters are not reloaded in that
                        // case.
                        if (!Persistencia.Conexao.Connection.Open())
                        {
                            MDN_GlobalVars.EscreveLogGeral("ACN_Base.IniciaActivity não conseguiu abrir a conexão", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                            Ldx_AlertDialog.Erro("Não foi possível abrir a conexão com a base de dados!", this);
                            return;
                        }
                        else
                        {
                            MDN_GlobalVars.EscreveLogGeral("ACN_Base.IniciaActivity Conexão aberta com sucesso", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                        }
                    }
                }

                if (gerenciaEstaticas)
                {
                    // Global parameters are created only when missing, so existing ones are kept
                    // across recreations.
                    if (MDN_GlobalVars.ParametrosGlobais == null)
                    {
                        MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();
                    }

                    // Example: if the bundle holds "15" and the global user's code is "15",
                    // nothing is reloaded; if the global user is null or has another code, user
                    // "15" is loaded and its profile parameters with it.
                    if (MDN_GlobalVars.Usuario == null || MDN_GlobalVars.Usuario.Codigo != bundle.GetString(BUNDLE_COD_USUARIO))
                    {
                        //  Seleciona o usuario corrente
                        MDN_GlobalVars.Usuario = new MDN_Usuario(bundle.GetString(BUNDLE_COD_USUARIO));
                        // Profile parameters are reloaded together with the user so they always
                        // match the profile of the user just loaded.
                        MDN_GlobalVars.ParametrosPerfil = new MD_Parametros(MDN_GlobalVars.Usuario.Perfil.Codigo);
                    }
                }
            }
        }

        protected void CancelaAbertura()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.CancelaAbertura()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                       
            // The caller that started this activity for a result receives Canceled before the
            // activity closes.
            SetResult(Result.Canceled);
            Finish();
        }
        #endregion

        /* Métodos de controle interno da activity */
        #region Métodos de controle da Activity

        protected void ShowTeclado()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.ShowTeclado()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            InputMethodManager x = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
            // ToggleSoftInput toggles the keyboard, so calling this while the keyboard is already
            // showing hides it.
            x.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
        }

        protected void ExibeOcultaListaVazia(ListView listView, TextView textView, bool listaVazia)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.ExibeOcultaListaVazia(ListView listView, TextView textView, bool listaVazia)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Exactly one of the two views is visible: the empty-state text when the list is
            // empty, the list otherwise.
            if (listaVazia)
            {

                listView.Visibility = ViewStates.Gone;
                textView.Visibility = ViewStates.Visible;
            }
            else
            {
                listView.Visibility = ViewStates.Visible;
                textView.Visibility = ViewStates.Gone;
            }
        }

        protected void ShowToast(string msg, ToastLength lenght = ToastLength.Short)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.ShowToast(string msg, ToastLength lenght)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            if (_toast != null)
            {
                _toast.Cancel();
            }

            // A new toast replaces the cancelled one each call; it is created with empty text and
            // the message is set afterwards.
            _toast = Toast.MakeText(this, "", lenght);
            _toast.SetText(msg);
            _toast.Show();
        }

        /// <summary>
        /// Dismisses any previous dialog and returns a new non-cancelable one without showing it,
        /// so the caller must call Show on the result.
        /// </summary>
        public Dialog ProgressDialogShow(string mensagem)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.ProgressDialogShow(string mensagem)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            if (_progressDialog != null)
            {
                _progressDialog.Dismiss();
            }

            _progressDialog = new Android.App.ProgressDialog(this);
            _progressDialog.SetCancelable(false);
            _progressDialog.SetMessage(mensagem);
            return _progressDialog;
        }

        public void ProgressDialogHide()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.ProgressDialogHide()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Dismisses if present and clears the field, so OnDestroy has nothing left to dispose
            // and the next ProgressDialogShow starts from a fresh dialog.
            if (_progressDialog != null)
            {
                _progressDialog.Dismiss();
            }

            _progressDialog = null;
        }

        /// <summary>
        /// Exibe dialog AlertDialog de alerta
        /// </summary>
        protected void ExibeDialogAlerta(string msgErro, bool idfFinish)
        {
            // With idfFinish the dialog's callback finishes the activity once it is closed;
            // without it no callback is passed.
            if (idfFinish)
            {
                Ldx_AlertDialog.Alerta(msgErro, this, delegate { Finish(); }, false, ENN_TipoAlerta.NEGATIVO);
            }
            else
            {
                Ldx_AlertDialog.Alerta(msgErro, this, null, true, ENN_TipoAlerta.NEGATIVO);
            }           
        }

        /// <summary>
        /// Exibe dialog AlertDialog de Erro
        /// </summary>
        protected void ExibeDialogErro(string msgErro, bool idfFinish)
        {
            // Same pattern as ExibeDialogAlerta: the finishing callback is attached only when
            // idfFinish is true.
            if (idfFinish)
            {
                Ldx_AlertDialog.Erro(msgErro, this, delegate { Finish(); }, false);
            }
            else
            {
                Ldx_AlertDialog.Erro(msgErro,this);
            }           
        }

        /// <summary>
        /// Exibe dialog AlertDialog de informacao
        /// </summary>
        protected void ExibeDialogInformacao(string msgAlerta, bool idfFinish)
        {
            // Same pattern for the information dialog: Finish is called from the callback only
            // when idfFinish is true.
            if (idfFinish)
            {
                Ldx_AlertDialog.Informacao(msgAlerta, this, delegate { Finish(); }, false);
            }
            else
            {
                Ldx_AlertDialog.Informacao(msgAlerta,this);
            }
        }        

        /// <summary>
        /// The checks run in order and stop at the first failure, so at most one alert appears: a
        /// changed device clock is reported before an expired data load.
        /// </summary>
        protected bool ValidaDataHoraAlteradaValidadeCarga()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Base.ValidaDataHoraAlteradaValidadeCarga()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            string msg = "";

            // The check fills msg by reference with the text that is then shown in the alert.
            if (Ldx_System.VerificaDataHoraAlterada(MDN_Diretorios.DirAplicacao + "/data.dat", false, ref msg))
            {
                Ldx_AlertDialog.Alerta(msg, this, null, true, ENN_TipoAlerta.NEGATIVO);
                return false;
            }

            //  Valida validade carga
            if (!MDN_GlobalVars.ValidaCargaSistema())
            {
                Ldx_AlertDialog.Alerta("A carga está vencida!\n\nBusque uma nova carga.", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return false;
            }

            return true;

        }

        /// <summary>
        /// The clock check of ValidaDataHoraAlteradaValidadeCarga on its own, without the data load
        /// validity check.
        /// </summary>
        protected bool ValidaDataHoraAlterada()
        {
            string msg = "";

            if (Ldx_System.VerificaDataHoraAlterada(MDN_Diretorios.DirAplicacao + "/data.dat", false, ref msg))
            {
                Ldx_AlertDialog.Alerta(msg, this, null, true, ENN_TipoAlerta.NEGATIVO);
                return false;
            }

            return true;
        }
        #endregion

        /* Métodos para recuperar componentes */
        #region Métodos para recupeperar Componentes

        protected LinearLayout GetLinearLayout(int xmlId)
        {
            // Each getter casts the result of FindViewById; an id missing from the current layout
            // gives null.
            return (LinearLayout)FindViewById(xmlId);
        }

        protected GridView GetGridView(int xmlId)
        {
            return (GridView)FindViewById(xmlId);
        }

        protected ViewFlipper GetViewFlipper(int xmlId)
        {
            return (ViewFlipper)FindViewById(xmlId);
        }

        protected void SetTextEditText(int id, string text)
        {
            // An id missing from the layout gives a null EditText here, so setting Text throws.
            GetEditText(id).Text = text;
        }

        protected TextView GetTextView(int xmlId)
        {
            return (TextView)FindViewById(xmlId);
        }

        protected ImageView GetImageView(int xmlId)
        {
            return (ImageView)FindViewById(xmlId);
        }

        protected ImageButton GetImageButton(int xmlId)
        {
            return (ImageButton)FindViewById(xmlId);
        }

        protected Button GetButton(int xmlId)
        {
            return ((Button)FindViewById(xmlId));
        }
        protected RadioButton GetRadioButton(int xmlId)
        {
            return ((RadioButton)FindViewById(xmlId));
        }

        protected Spinner GetSpinner(int xmlId)
        {
            return (Spinner)FindViewById(xmlId);
        }

        protected COB_Spinner GetCobSpinner(int xmlId)
        {
            return (COB_Spinner)FindViewById(xmlId);
        }

        protected EditText GetEditText(int xmlId)
        {
            return (EditText)FindViewById(xmlId);
        }

        protected TableRow GetTableRow(int xmlId)
        {
            return (TableRow)FindViewById(xmlId);
        }

        protected TableLayout GetTableLayout(int xmlId)
        {
            return (TableLayout)FindViewById(xmlId);
        }

        protected CheckBox GetCheckBox(int xmlId)
        {
            return (CheckBox)FindViewById(xmlId);
        }

        protected ListView GetListView(int xmlId)
        {
            return (ListView)FindViewById(xmlId);
        }

        protected TabHost GetTabHost(int xmlId)
        {
            return (TabHost)FindViewById(xmlId);
        }

        /// <summary>
        /// Abas adicionadas por AdicionaAba, que o TabHostGestureListener percorre
        /// </summary>
        protected int QuantidadesAbas;

        /// <summary>
        /// Aba do TabHost da tela (Android.Resource.Id.TabHost): o título é também a tag da aba.
        /// A aba que não deve aparecer tem o conteúdo escondido.
        /// </summary>
        protected void AdicionaAba(string titulo, int idConteudo, bool exibe)
        {
            // A hidden tab only has its content view set to Gone; it is not added and the tab
            // count does not change.
            if (!exibe)
            {
                FindViewById(idConteudo).Visibility = ViewStates.Gone;
                return;
            }
            // Uses the standard Android TabHost id, so the layout must declare its TabHost with
            // that id.
            TabHost tabHost = GetTabHost(Android.Resource.Id.TabHost);
            tabHost.AddTab(tabHost.NewTabSpec(titulo).SetIndicator(titulo).SetContent(idConteudo));
            QuantidadesAbas++;
        }

        protected FrameLayout GetFrameLayout(int xmlId)
        {
            return (FrameLayout)FindViewById(xmlId);
        }

        protected TimePicker GetTimePicker(int xmlId)
        {
            return (TimePicker)FindViewById(xmlId);
        }

        protected DatePicker GetDatePicker(int xmlId)
        {
            return (DatePicker)FindViewById(xmlId);
        }

        protected RadioGroup GetRadioGroup(int xmlId)
        {
            return (RadioGroup)FindViewById(xmlId);
        }

        protected void SetTextColor(View view, Color color)
        {
            // Null views are ignored; a non-null view must be a TextView for the cast to succeed.
            if (view != null)
            {
                ((TextView)view).SetTextColor(color);
            }
        }
        #endregion

        /* Métodos para recuperar componentes e adicionar eventos */
        #region Métodos de Alocação de Objetos

        protected void DisposeAdapter<T>(AdapterView<T> view) where T : IAdapter
        {
            if (view != null)
            {
                // The adapter is disposed before the view that holds it.
                IAdapter adapter = (IAdapter)view.Adapter;
                DisposeObject(adapter);
                DisposeObject(view);
            }
        }

        protected void DisposeObject(object obj)
        {
            // Objects that are null or do not implement IDisposable are ignored.
            if (obj != null && obj is IDisposable)
            {
                ((IDisposable)obj).Dispose();
            }
        }

        /// <summary>
        /// Registered objects are disposed only in OnDestroy, never earlier.
        /// </summary>
        protected void AddDisposable(IDisposable disposable)
        {
            _disposables.Add(disposable);
        }
        #endregion

        /* Métodos para gravação de log */
        #region Métodos para gravação de Log

        protected void GravaLogDEBUG(string msg)
        {
        }
        #endregion


        /** Notificações */
        #region Notificações

        protected void AtualizaStatusMensagensNaoLidas(EN_Modulos modulo, string codCliente = null)
        {
            // Nothing happens without an action bar or without the message frame in the layout;
            // with the messages module off the frame is hidden, and with it on the count is
            // refreshed only while the frame is visible.
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                if (GetFrameLayout(Resource.Id.topo_flm_msg) != null)   
                {
                    if (MDN_GlobalVars.IdfModuloMensagem)
                    {
                        if (GetFrameLayout(Resource.Id.topo_flm_msg).Visibility == ViewStates.Visible)
                        {
                            // The method group resolves to the private params overload below,
                            // which runs in the background; ExibeProgressDialog keeps its default
                            // false, so no dialog is shown.
                            new AST_Generica() 
                            {
                                MetodoExecucao = AtualizaStatusMensagensNaoLidas,
                                OnPosPostExecute = OnPosPostExecuteAsyncTaskMsg
                            }.Execute(modulo, codCliente);    
                        }
                    }
                    else
                    {
                        GetFrameLayout(Resource.Id.topo_flm_msg).Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        private object AtualizaStatusMensagensNaoLidas(params object[] param)
        {
            try
            {
                // A module of NENHUM becomes a null module and a null client code becomes a null
                // client; messages are read from the inbox of the current user.
                Ldx_DbDataTable dt = MDN_GlobalVars.Usuario.SelecionaMensagens(((EN_Modulos)param[0]) == EN_Modulos.NENHUM ? null : new MDN_Modulo((EN_Modulos)param[0]), param[1] == null ? null : new MD_Cliente(param[1].ToString()), ENN_IdfCaixaMsg.ENTRADA);
                // Example: an inbox of 5 messages with 2 whose LIDA is '0' gives a count of 2,
                // returned as "2".
                dt.Filter("LIDA = '0'");
                int qtdeLidas = dt.RecordCount;
                dt.Dispose();

                // The count is returned as a string; any exception during the query yields "0"
                // instead.
                return qtdeLidas.ToString();
            } catch 
            { return "0"; }
        }

        /// <summary>
        /// Runs after the background count finishes and writes it into the msg TextView when both
        /// it and the message frame are still present; exceptions here are ignored.
        /// </summary>
        private void OnPosPostExecuteAsyncTaskMsg(int idAsyncTask, object result)
        {
            try
            {
                if (GetFrameLayout(Resource.Id.topo_flm_msg) != null && GetTextView(Resource.Id.msg) != null)
                {
                    GetTextView(Resource.Id.msg).Text = result.ToString();
                }
            }
            catch
            { }
        }

        protected void AbreModuloMensagens(EN_Modulos modulo, string codCliente = null)
        {
            // Delegates to ACN_Mensagem, passing this activity as the context and the optional
            // client filter.
            ACN_Mensagem.ExibeMensagens(modulo, codCliente, this);
        }
        #endregion

        #region Manipulação de Imagem

        protected void ControlaExibicaoImagemProduto(ImageView imv_foto, string mascaraImagemLista, string mascaraImagemPainel, string descricaoProduto, bool exibeModuloImagens)
        {
            // When the profile may not see product images, the view is hidden and nothing else is
            // set.
            if (!ExibeImagemListaProduto)
            {
                imv_foto.Visibility = ViewStates.Gone;
                return;
            }

            // The same ImageView may be passed again, for example a reused list row, so the old
            // handler and Tag are removed first; otherwise the click would be attached twice or
            // keep the previous product's data.
            imv_foto.Click -= new EventHandler(Imv_foto_Click);
            imv_foto.Tag = null;           

            imv_foto.Visibility = ViewStates.Visible;

            // An empty path means the product has no image, which selects the placeholder drawable
            // below.
            string diretorioImagem = MDN_GlobalVars.RecuperaDiretorioPrimeiraImagem(mascaraImagemLista);

            // The click only opens the viewer when exibeModuloImagens is true, and it uses the
            // panel mask, not the list mask used for the thumbnail.
            if (exibeModuloImagens)
            {
                imv_foto.Tag = new DadosProdutoImagem(mascaraImagemPainel, descricaoProduto);
                imv_foto.Click += new EventHandler(Imv_foto_Click);
            }

            if (diretorioImagem.Length > 0)
            {
                imv_foto.SetImageURI(Android.Net.Uri.Parse(diretorioImagem));
            }
            else
            {
                imv_foto.SetImageResource(Resource.Drawable.SemFoto);
            }
        }

        /// <summary>
        /// The extra keys must match the ones ACN_VisualizarImagens reads for its title and image
        /// mask.
        /// </summary>
        private void AbreImagensProduto(string mascara, string descricao)
        {
            Intent intent = new Intent(this, typeof(ACN_VisualizarImagens));

            intent.PutExtra("com.landix.flex.ACN_VisualizarImagens.INTENT_E_TITLE", descricao);
            intent.PutExtra("com.landix.flex.ACN_VisualizarImagens.INTENT_E_MASCARA", mascara);

            StartActivity(intent);
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag, which holds a Java
        /// object.
        /// </summary>
        public class DadosProdutoImagem : Java.Lang.Object
        {
            public string MascaraImagens = "";
            public string DescricaoProduto = "";

            public DadosProdutoImagem(string mascaraImagens, string descricaoProduto)
            {
                MascaraImagens = mascaraImagens;
                DescricaoProduto = descricaoProduto;
            }
        }


        #endregion

        #region "Botões"

        /// <summary>
        /// Requests a single result with partial results enabled; the text comes back through
        /// OnActivityResult with the given requestCode.
        /// </summary>
        public void AbreBuscaPorVoz(int requestCode)
        {
            Intent intent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
            intent.PutExtra(RecognizerIntent.ExtraPrompt, "Fale agora ...");
            intent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguageModel, Android.Speech.RecognizerIntent.LanguageModelWebSearch);
            intent.PutExtra(Android.Speech.RecognizerIntent.ExtraMaxResults, 1);
            intent.PutExtra(Android.Speech.RecognizerIntent.ExtraPartialResults, true);

            // Starting the recognizer throws when no app can handle it, which shows the alert
            // instead.
            try
            { StartActivityForResult(intent, requestCode); }
            catch
            { Ldx_AlertDialog.Alerta("Aplicativo de reconhecimento de voz não encontrado!",this, null, true, ENN_TipoAlerta.NEGATIVO); }
        }

        /// <summary>
        /// ActionDial opens the dialer with the number filled in and does not place the call; for
        /// example "1133334444" becomes "tel:1133334444".
        /// </summary>
        public void AbreChamadaTelefone(string telefone)
        {
            Intent intentChamada = new Intent(Intent.ActionDial);

            intentChamada.SetData(Android.Net.Uri.Parse("tel:" + telefone));

            // A device without a dialer app makes StartActivity throw, which is turned into an
            // alert.
            try
            { StartActivity(intentChamada); }
            catch
            { Ldx_AlertDialog.Alerta("Aplicativo de chamada de telefone não encontrado!", this, null, true, ENN_TipoAlerta.NEGATIVO); }
        }

        #endregion

        #region "Classes Internas"

        /// <summary>
        /// Generic background task: RunInBackground calls the delegate in MetodoExecucao, and its
        /// result reaches the OnPosPostExecute callback that callers assign (it is not declared in
        /// this class).
        /// </summary>
        protected class AST_Generica : Ldx_AsyncTask<object, string, object>
        {
            public delegate object DEN_MetodoExecucao(params object[] parametros);

            private Android.App.ProgressDialog _progressDialog;

            public bool ExibeProgressDialog = false;

            public string MsgProgressDialog = "Aguarde...";

            public Context Context;

            public DEN_MetodoExecucao MetodoExecucao;
            
            /// <summary>
            /// The dialog is shown only when both a Context is given and ExibeProgressDialog is
            /// true.
            /// </summary>
            protected override void OnPreExecute()
            {
                if ((Context != null) && ExibeProgressDialog)
                {
                    _progressDialog = new Android.App.ProgressDialog(Context);
                    _progressDialog.SetCancelable(false);
                    _progressDialog.SetMessage(MsgProgressDialog);

                    _progressDialog.Show();
                }
            }

            protected override void OnPostExecute(object result)
            {
                // The base runs first with the result, then the dialog, if one was created, is
                // dismissed.
                base.OnPostExecute(result);

                if (_progressDialog != null)
                {
                    _progressDialog.Dismiss();
                }
            }

            protected override object RunInBackground(params object[] parametros)
            {
                if (MetodoExecucao != null)
                {
                    return MetodoExecucao(parametros);
                }
                else
                {
                    // Without a method to run, a plain object is the result.
                    return new object();
                }
            }
        }

        #region Tabhost

        /// <summary>
        /// Turns horizontal swipes into tab changes, wrapping from last to first and back; the tab
        /// count is fixed at construction, so it must equal the number of tabs actually added.
        /// </summary>
        protected class TabHostGestureListener : Java.Lang.Object, Android.Views.GestureDetector.IOnGestureListener
        {
            private float _larguraTela;
            private float _alturaTela;
            private int _qtdeTabs;
            private Android.Widget.TabHost _tabHost;

            public TabHostGestureListener(Android.Widget.TabHost tabHost, float larguraTela, float alturaTela, int qtdeTabs)
            {
                _tabHost = tabHost;
                _larguraTela = larguraTela;
                _alturaTela = alturaTela;
                _qtdeTabs = qtdeTabs;
            }

            public bool OnDown(Android.Views.MotionEvent e)
            {
                return false;
            }

            public bool OnFling(Android.Views.MotionEvent e1, Android.Views.MotionEvent e2, float velocityX, float velocityY)
            {
                // The start event can be null for a fling, in which case the gesture is ignored.
                if (e1 == null || e2 == null)
                {
                    return false;
                }

                int currentTab = _tabHost.CurrentTab;

                float e1X, e2X;
                float deltaX;

                e1X = e1.RawX;
                e2X = e2.RawX;

                deltaX = System.Math.Abs(e1X - e2X);

                // Example with a 1000 px high and 600 px wide screen: a vertical travel above 150
                // px rejects the fling, and a horizontal travel below 120 px also rejects it.
                if (System.Math.Abs(e1.RawY - e2.RawY) > (_alturaTela * 0.15f))
                {
                    return false;
                }

                if (deltaX < (_larguraTela * 0.2f))
                {
                    return false;
                }        


                //qual a direcao do deslize?
                if (e1X < e2X)
                {   //aba da esquerda
                    // A finger moving to the right selects the previous tab; moving left selects
                    // the next one.
                    currentTab = currentTab - 1;
                }
                else
                { //aba da direita
                    currentTab = currentTab + 1;
                }

                //seleciona primeira ou ultima aba em caso de loop
                if (currentTab >= _qtdeTabs)
                {
                    // Example with 3 tabs: a left swipe on tab 2 gives 3, which wraps to 0; a
                    // right swipe on tab 0 gives -1, which wraps to 2.
                    currentTab = 0;
                }
                if (currentTab < 0)
                {
                    currentTab = _qtdeTabs - 1;
                }

                //seleciona a nova aba
                _tabHost.CurrentTab = currentTab;

                // Returns false even after changing the tab, so the fling is not reported as
                // consumed.
                return false;
            }

            public void OnLongPress(Android.Views.MotionEvent e)
            {

            }

            public bool OnScroll(Android.Views.MotionEvent e1, Android.Views.MotionEvent e2, float distanceX, float distanceY)
            {
                return false;
            }

            public void OnShowPress(Android.Views.MotionEvent e)
            {

            }

            public bool OnSingleTapUp(Android.Views.MotionEvent e)
            {
                return false;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
            }
        }
        #endregion
        #endregion
    }
}
