/*
 * Startup screen of the sales system. OnCreate marks the app as starting and refuses to continue
 * while the shared flag says the maintenance system is open. Otherwise it loads the layout,
 * optionally a splash sized to the screen height, and starts AST_Inicializacao. That task prepares
 * directories, the aborted-run marker, the clock check, the database and the tables, then returns
 * a module code that OnPostExecute turns into an error alert, the initial route load or the logon
 * screen. Each child screen reports back through ProcessaActivityResult, which restarts the task,
 * opens home, or closes the connection and finishes.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using System.Landix;
using Modelo;
using Persistencia;
using DORTATIX.Modelo;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// MainLauncher makes this the entry screen. Because orientation and screen-size changes are
    /// declared as handled here, Android does not recreate the activity on rotation, so the
    /// instance held by a running AST_Inicializacao stays the live one.
    /// </summary>
    [Activity(
            Label = "Inicializacao"
          , MainLauncher = true
          , Icon = "@drawable/icon"
          , Theme = "@style/TemaPadrao.SemTitulo"
          , ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait
          , ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize
        )]
    public class ACN_Inicializacao : ACN_Base
    {
        /// <summary>
        /// Assigned only when CarregaSplash runs, so it stays null if the own-splash setting is
        /// off.
        /// </summary>
        private LinearLayout lnl_root;   
        /// <summary>
        /// Static, so it is shared by all instances. It holds only the most recent product task;
        /// CancelAsyncTaskSelecionaProdutos needs ExecutaAsyncTaskSelecionaProdutos to have
        /// assigned it first.
        /// </summary>
        private static AST_IniciaListaProdutos _selecionaProdutosAsyncTask;
        /// <summary>
        /// Set in InicializaSSM and cleared in OnPostExecute, so at most one startup task started
        /// by this instance runs at a time.
        /// </summary>
        bool _lockChange = false;


        #region Android_Activity_Methods

        #region protected override void OnCreate(Bundle bundle)
        protected override void OnCreate(Bundle bundle)
        {
            // Stays true for the whole startup sequence; AST_Inicializacao.OnPostExecute sets it
            // back to false whatever the result.
            MDN_GlobalVars.EstaIniciando = true;
            // The level is set before the first write, so the start banner below is logged at the
            // chosen detail.
            MDN_GlobalVars.SetaNivelLogDesejado(Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.EscreveLogGeral(
                "***------------------------------------------------ INÍCIO ------------------------------------------------***",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            MD_GlobalVars.SetaDelegateQuantidadeDadosDescarregarLog();

            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnCreate(Bundle bundle)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            MDN_GlobalVars.EscreveLogGeral("Iniciado o sistema SSM", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // Finish only schedules the close, so the method returns after it, leaving sistemaIniciado
            // and the startup task alone; the ACN_Base setup still runs, as Android requires.
            if (MDN_GlobalVars.sistemaIniciado == ENN_Sistema.Manutencao)
            {
                MDN_GlobalVars
                    .EscreveLogGeral(
                        "O sistema da manutenção está aberto, por isso o SSM não poderá ser aberto.",
                        Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                this.ShowToast(
                    "Você deve finalizar o sistema de manutenção antes de abrir o sistema de vendas!",
                    ToastLength.Long);
                this.IniciaActivity(bundle, false, false);
                this.Finish();
                return;
            }

            // Claims the shared flag for this system. FechaConexaoFinaliza resets it to Nenhum
            // only while it still reads SSM.
            MDN_GlobalVars.sistemaIniciado = ENN_Sistema.SSM;

            // The ACN_Base setup with the bundle runs before the parameterless overload, which
            // sets the layout and starts the startup task.
            this.IniciaActivity(bundle, false, false);
            this.IniciaActivity();
        }
        #endregion

        #region protected override void OnDestroy()
        protected override void OnDestroy()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnDestroy()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnDestroy();

            // The end banner is written after base.OnDestroy, so it is the last line this screen
            // logs.
            MDN_GlobalVars.EscreveLogGeral(
                "***------------------------------------------------ FIM ------------------------------------------------***",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
        }
        #endregion

        #region protected override void OnPause()
        protected override void OnPause()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnPause()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnPause();
        }
        #endregion

        #region protected override void OnSaveInstanceState(Bundle outState)
        protected override void OnSaveInstanceState(Bundle outState)
        {
            MDN_GlobalVars.EscreveLogGeral(
                "ACN_Inicializacao.OnSaveInstanceState(Bundle outState)",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnSaveInstanceState(outState);
        }
        #endregion

        #region protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            MDN_GlobalVars.EscreveLogGeral(
                "ACN_Inicializacao.OnRestoreInstanceState(Bundle savedInstanceState)",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnRestoreInstanceState(savedInstanceState);
        }
        #endregion

        #region protected override void OnResume()
        protected override void OnResume()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnResume()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnResume();
        }
        #endregion

        #region protected override void OnStart()
        protected override void OnStart()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnStart()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnStart();
        }
        #endregion

        #region protected override void OnStop()
        protected override void OnStop()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnStop()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnStop();
        }
        #endregion

        #region protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            MDN_GlobalVars.EscreveLogGeral(
                "ACN_Inicializacao.OnActivityResult(int requestCode, Result resultCode, Intent data)",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();

            // The base implementation is not called; every child result is routed by request code
            // in ProcessaActivityResult.
            ProcessaActivityResult(requestCode, resultCode, data);
        }
        #endregion

        #region public override void OnBackPressed()
        public override void OnBackPressed()
        {
            // base.OnBackPressed is not called, so the back key only logs here and the screen
            // stays open.
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnBackPressed()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
        }
        #endregion

        #endregion Android_Activity_Methods


        #region Private_Methods

        #region private void IniciaActivity()
        private void IniciaActivity()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.IniciaActivity()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // The layout must be in place before CarregaSplash looks up lnl_root and before
            // AtualizaStatus looks up the status TextView.
            this.SetContentView(Resource.Layout.acn_inicializacao);

            if (MD_GlobalVars.IdfSplashProprio)
                this.CarregaSplash();

            this.InicializaSSM();
        }
        #endregion

        #region private void CarregaSplash()
        private void CarregaSplash()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.CarregaSplash()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                
            lnl_root = this.FindViewById<LinearLayout>(Resource.Id.lnl_root);
            Display display = this.WindowManager.DefaultDisplay;
            DisplayMetrics displayM = new DisplayMetrics();
            display.GetMetrics(displayM);
            Android.Graphics.Drawables.Drawable d = new Android.Graphics.Drawables.BitmapDrawable();

            // The splash file is picked by display height in pixels. For example, 480 fails the
            // 426 and 470 tests and uses the large file, while 800 falls through to the
            // extra-large check. If the chosen file is missing, the background is left as it was.
            if (displayM.HeightPixels <= 426)
            {
                if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashPequeno))
                {
                    d = new Android.Graphics.Drawables.BitmapDrawable(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashPequeno);
                    lnl_root.SetBackgroundDrawable(d);
                }
            }
            else if (displayM.HeightPixels <= 470)
            {
                if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashNormal))
                {
                    d = new Android.Graphics.Drawables.BitmapDrawable(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashNormal);
                    lnl_root.SetBackgroundDrawable(d);
                }
            }
            else if (displayM.HeightPixels <= 640)
            {
                if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashGrande))
                {
                    d = new Android.Graphics.Drawables.BitmapDrawable(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashGrande);
                    lnl_root.SetBackgroundDrawable(d);
                }
            }
            else if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashExtraGrande))
            {
                d = new Android.Graphics.Drawables.BitmapDrawable(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashExtraGrande);
                lnl_root.SetBackgroundDrawable(d);
            }
            
            // This runs on every call, including the reload from ProcessaRetornoHome, so lnl_root
            // is handed to AddDisposable again each time.
            this.AddDisposable(lnl_root);            
        }
        #endregion

        #region private void InicializaSSM()
        private void InicializaSSM()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.InicializaSSM()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
           
            // InicializaSSM is reached from IniciaActivity, from the alert after a successful
            // initial load and from ProcessaRetornoHome. The flag makes a call that arrives while
            // a task is still running only write to the log.
            if (!this._lockChange)
            {
                this._lockChange = true;
                // The task keeps this instance so it can update the status text and open the next
                // screen when it ends.
                AST_Inicializacao inicializar = new AST_Inicializacao(this);
                inicializar.Execute(null);
            }
            else
                MDN_GlobalVars.EscreveLogGeral("A AsyncTask já está sendo executada e por isso não será executada novamente.", 
                    Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
        }
        #endregion

        #region private void AtualizaStatus(int idMsg)
        private void AtualizaStatus(int idMsg)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.AtualizaStatus(int idMsg)",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            // idMsg is a string resource id, published as progress by AST_Inicializacao.
            MDN_GlobalVars.EscreveLogGeral("Mensagem=" + this.Resources.GetString(idMsg), Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            TextView txv = this.FindViewById<TextView>(Resource.Id.txv_inicializacao_status);
            txv.Text = this.Resources.GetString(idMsg);
        }
        #endregion

        #region private void ExecutaPosLogon()
        private void ExecutaPosLogon()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.ExecutaPosLogon()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            if (!MDN_GlobalVars.VersaoCargaDiferente)
            {
                // Profile parameters, device and team info, the product index and GPS collection
                // are set up only when the load version matches. With a different version all of
                // this is skipped and home opens directly.
                MDN_GlobalVars.ParametrosPerfil = new MD_Parametros(MDN_GlobalVars.Usuario.Perfil.Codigo);
                MDN_GlobalVars.AtualizaInformacoesAparelhoEquipe();

                // The product index task starts only when table TMVOPROD has a CDDRV column.
                if (Conexao.Connection.ExisteField("TMVOPROD", "CDDRV"))
                    ExecutaAsyncTaskSelecionaProdutos();
                    
                MD_GlobalVars.coletaGPS = new MD_CoordenadasGeograficasColeta();
                MD_GlobalVars.coletaGPS.IniciarControle();
            }

            // Home opens in both branches; its result comes back with request code HOME.
            this.AbreHome();
        }
        #endregion

        #region private void AbreRotaInicial()
        private void AbreRotaInicial()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.AbreRotaInicial()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            // The request code TROCAR_ROTA sends the result to the route-load branch of
            // ProcessaActivityResult.
            StartActivityForResult(typeof(ACN_RotaInicial), (int)EN_Modulos.TROCAR_ROTA);
        }
        #endregion

        #region private void AbreLogon ()
        private void AbreLogon()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.AbreLogon()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            // The request code LOGON sends the result to ProcessaRetornoLogon.
            StartActivityForResult(typeof(ACN_Logon), (int)EN_Modulos.LOGON);
        }
        #endregion

        #region private void AbreHome()
        private void AbreHome()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.AbreHome()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            // The request code HOME sends the result to ProcessaRetornoHome.
            StartActivityForResult(typeof(AC_Home), (int)EN_Modulos.HOME);            
        }
        #endregion

        #region public static void ExecutaAsyncTaskSelecionaProdutos()
        public static void ExecutaAsyncTaskSelecionaProdutos()
        {
            // Each call replaces the static reference with a new task. An earlier task keeps
            // running and can no longer be reached through CancelAsyncTaskSelecionaProdutos.
            _selecionaProdutosAsyncTask = new AST_IniciaListaProdutos();
            _selecionaProdutosAsyncTask.Execute(null);
        }
        #endregion

        #region public static void CancelAsyncTaskSelecionaProdutos()
        public static void CancelAsyncTaskSelecionaProdutos()
        {
            _selecionaProdutosAsyncTask.Cancel();
        }
        #endregion

        #region private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            MDN_GlobalVars.EscreveLogGeral(
                "ACN_Inicializacao.ProcessaActivityResult(int requestCode, Result resultCode, Intent data)",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            // The request code is cast to EN_Modulos only for the log text; a code without a
            // matching member logs as its number.
            MDN_GlobalVars.EscreveLogGeral("Request Code=" + ((EN_Modulos)requestCode).ToString(),
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            switch (requestCode)
            {
                case (int)EN_Modulos.HOME:
                    ProcessaRetornoHome(data);
                    break;

                case (int)EN_Modulos.TROCAR_ROTA:
                    // An Ok result from the initial route load clears the status, reports the
                    // elapsed time taken from the result intent, and restarts startup when the
                    // alert is confirmed. Any other result closes the system.
                    if ((int)resultCode == (int)Result.Ok)
                    {
                        var txv = this.FindViewById<TextView>(Resource.Id.txv_inicializacao_status);
                        txv.Text = "";
                        // On Ok, data is read without a null check, so the route screen must
                        // return an intent carrying the elapsed-time extra.
                        MDN_GlobalVars.EscreveLogGeral("Carga inicial realizada com sucesso. Tempo: "
                            + data.GetStringExtra(ACN_RotaInicial.INTENT_S_TEMPO_DECORRIDO),
                            Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                        Ldx_AlertDialog.Alerta("Carga inicial realizada com sucesso!\n"
                                             + "Tempo gasto: "
                                             + data.GetStringExtra(ACN_RotaInicial.INTENT_S_TEMPO_DECORRIDO)
                                             + ".\n\nO sistema será reinicializado.",
                                               this,
                                               delegate
                                               {
                                                   // On this second run the system now counts as
                                                   // loaded, so the task goes on to the table checks
                                                   // and logon instead of returning TROCAR_ROTA again.
                                                   InicializaSSM();
                                               },
                                               false, ENN_TipoAlerta.POSITIVO);
                    }
                    else
                        ProcessaRetornoTrocarRota();
                    break;

                case (int)EN_Modulos.LOGON:
                    ProcessaRetornoLogon(resultCode);
                    break;

                // Any request code this screen does not know closes the connection and finishes.
                default:
                    FechaConexaoFinaliza();
                    break;
            }
        }
        #endregion

        #region private void ProcessaRetornoTrocarRota()
        private void ProcessaRetornoTrocarRota()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.ProcessaRetornoTrocarRota()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            FechaConexaoFinaliza();
        }
        #endregion

        #region private void ProcessaRetornoHome(Intent data)
        private void ProcessaRetornoHome(Intent data)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.ProcessaRetornoHome(Android.Content.Intent data)",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Retorno positivo, isto é, a home foi fechada e o sistema deve ser reinicializado
            if ((data == null)
                || (data.GetBooleanExtra(AC_Home.INTENT_S_IDF_RESTART, false) == true))
            {
                // The splash is reapplied before the restart, because the layout is already shown
                // and the task only changes the status text.
                if (MD_GlobalVars.IdfSplashProprio)
                    CarregaSplash();
                InicializaSSM();
            }
            // Caso contrário, fecha sistema
            else
                FechaConexaoFinaliza();
        }
        #endregion

        #region private void ProcessaRetornoLogon(Result resultCode)
        private void ProcessaRetornoLogon(Result resultCode)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.ProcessaRetornoLogon(Result resultCode)",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.EscreveLogGeral("resultCode: " + resultCode.ToString(), Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // Only Result.Ok continues to the post-logon setup; cancelling or any other result
            // closes the system.
            if ((int)resultCode == (int)Result.Ok)
                this.ExecutaPosLogon();
            else
                this.FechaConexaoFinaliza();
        }
        #endregion

        #region private void FechaConexaoFinaliza()
        private void FechaConexaoFinaliza()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.FechaConexaoFinaliza()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();

            // The connection is closed and disposed only if it exists and is open, so calling this
            // twice does not touch an already closed connection.
            if ((Conexao.Connection != null) && (Conexao.Connection.IsOpen))
            {
                Conexao.Connection.Close();
                Conexao.Connection.Dispose();
            }

            // This removes the marker that ValidarControlarSistemaAbortado creates at startup. The
            // marker is therefore present at the next start only if this run never got here.
            new MDN_AbortedFile().Delete();
            // Auto-login and the last user name are cleared, so the next launch asks for logon
            // again.
            MDN_Application.TurnOffAutoLogin();
            MDN_Application.AppSettings.LastLoginUserName = null;
            // The flag is reset only when it belongs to this system, so a maintenance flag set in
            // the meantime is kept.
            if (MDN_GlobalVars.sistemaIniciado == ENN_Sistema.SSM)
                MDN_GlobalVars.sistemaIniciado = ENN_Sistema.Nenhum;

            this.Finish();
        }
        #endregion

        #region private void ExibeAlertaFinaliza(string msg)
        private void ExibeAlertaFinaliza(string msg)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.ExibeAlertaFinaliza(string msg)",
                Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            // Confirming the error dialog closes the connection and finishes the screen.
            Ldx_AlertDialog
                .Erro(msg, this,
                      delegate
                      {
                          this.FechaConexaoFinaliza();
                      },
                      false);
        }
        #endregion

        #endregion Private_Methods


        #region class AST_Inicializacao

        /// <summary>
        /// The type parameters are used as follows: parameters are unused, each progress value is a
        /// string resource id, and the result is an EN_Modulos code that OnPostExecute dispatches.
        /// </summary>
        private class AST_Inicializacao : Ldx_AsyncTask<int, int, int>
        {
            ACN_Inicializacao _ac_inicializacao;
            /// <summary>
            /// Error text shown by OnPostExecute for an INDEFINIDO result. It is set before most
            /// failure returns and cleared on success.
            /// </summary>
            string _msgResult = "";

            #region public AST_Inicializacao(ACN_Inicializacao ac)
            public AST_Inicializacao(ACN_Inicializacao ac)
                : base()
            { 
                MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.AST_Inicializacao(ACN_Inicializacao ac)",
                    Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                this._ac_inicializacao = ac;
            }
            #endregion

            #region protected override int RunInBackground(params int[] @params)
            /// <summary>
            /// The steps run in a fixed order, and the first failure returns INDEFINIDO, which ends
            /// in an alert and the app closing. The directories must exist before the aborted-run
            /// check, and that check must finish before the database is opened.
            /// </summary>
            protected override int RunInBackground(params int[] @params)
            {
                MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.RunInBackground(params int[] @params)",
                    Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                this.PublishProgress(Resource.String.acn_inicializacao_splashAguarde);

                MDN_GlobalVars.IdfPlataforma = ENN_IdfPlataforma.ANDROID;                

                string ErrorMessage = "";

                try
                {
                    this.PublishProgress(Resource.String.str_criando_diretorios);
                    // On failure, ErrorMessage holds the directory that could not be created, and
                    // it goes into both the log and the alert.
                    if (!MDN_Diretorios.CriaDiretorios(out ErrorMessage))
                    {
                        MDN_GlobalVars.EscreveLogGeral("Não foi possível criar o diretório " + ErrorMessage + "!",
                            Ldx_Log.EN_NiveisLog.ERRO);
                        this._msgResult = "Não foi possível criar o diretório " + ErrorMessage + "!";
                        return (int)EN_Modulos.INDEFINIDO;
                    }
                    MDN_Diretorios.CriaDirLandixSD();

                    //  Precisa ser in-line para os diretórios já estarem setados e recuperar de aborts ANTES de abrir Conexao.
                    ValidarControlarSistemaAbortado();

                    this.PublishProgress(Resource.String.str_verificando_data);
                    // A true result means the clock check failed, and the check fills ErrorMessage
                    // with the reason shown to the user.
                    if (Ldx_System.VerificaDataHoraAlterada(MDN_Diretorios.DirAplicacao + "/data.dat", false, ref ErrorMessage))
                    {
                        MDN_GlobalVars.EscreveLogGeral(ErrorMessage, Ldx_Log.EN_NiveisLog.ERRO);
                        this._msgResult = ErrorMessage;
                        return (int)EN_Modulos.INDEFINIDO;
                    }

                    this.PublishProgress(Resource.String.str_conectando_banco);
                    if (!ACN_Base.VerificaConectaBanco())
                    {
                        MDN_GlobalVars.EscreveLogGeral("Erro ao abrir conexão com o banco de dados",
                            Ldx_Log.EN_NiveisLog.ERRO);
                        this._msgResult = "Erro ao abrir conexão com o banco de dados!";
                        return (int)EN_Modulos.INDEFINIDO;
                    }
                    MDN_GlobalVars.EscreveLogGeral("O sistema não está carregado", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                    // On failure, CriaTabelasIniciais has already stored the table name or
                    // exception text in _msgResult.
                    this.PublishProgress(Resource.String.str_criar_tabelas);
                    if (!this.CriaTabelasIniciais())
                    {
                        MDN_GlobalVars.EscreveLogGeral("Falha ao criar as tabelas iniciais",
                            Ldx_Log.EN_NiveisLog.ERRO);
                        return (int)EN_Modulos.INDEFINIDO;
                    }

                    // With no system loaded yet, the task only builds the unload dictionary and
                    // returns TROCAR_ROTA to run the initial load. Logon is not offered until that
                    // load succeeds and startup runs again.
                    if (!MDN_GlobalVars.SistemaCarregado())
                    {
                        this.PublishProgress(Resource.String.str_montando_dic_descarga);

                        if (!MD_Inicializacao.MontaDicionarioDescarga())
                        {
                            MDN_GlobalVars.EscreveLogGeral("Falha ao montar o dicionário de descarga",
                                Ldx_Log.EN_NiveisLog.ERRO);
                            return (int)EN_Modulos.INDEFINIDO;
                        }

                        this.PublishProgress(Resource.String.str_iniciando_rota);
                        return (int)EN_Modulos.TROCAR_ROTA;
                    }

                    // Only a return of 2 from ValidaVersaoSistema leaves VersaoCargaDiferente
                    // false; any other value, such as 1 or 0, sets it to true.
                    MDN_GlobalVars.VersaoCargaDiferente =
                        !(MDN_GlobalVars.ValidaVersaoSistema(false) == 2);

                    this.PublishProgress(Resource.String.str_criar_metadado);
                    if (!this.CriaTabelasFixas())
                    {
                        MDN_GlobalVars.EscreveLogGeral("Falha ao criar tabelas fixas",
                            Ldx_Log.EN_NiveisLog.ERRO);
                        return (int)EN_Modulos.INDEFINIDO;
                    }

                    // With a differing load version, the dictionary and global parameters are not
                    // built here, and ExecutaPosLogon also skips its setup.
                    if (!MDN_GlobalVars.VersaoCargaDiferente)
                    {
                        this.PublishProgress(Resource.String.str_montando_dic_descarga);

                        if (!MD_Inicializacao.MontaDicionarioDescarga())
                        {
                            MDN_GlobalVars.EscreveLogGeral("Falha ao montar dicionário de descarga",
                                Ldx_Log.EN_NiveisLog.ERRO);
                            return (int)EN_Modulos.INDEFINIDO;
                        }
                    }

                    this.PublishProgress(Resource.String.str_verificando_param);
                    MDN_GlobalVars.ExisteParametroDownLoadFatia();

                    if (!MDN_GlobalVars.VersaoCargaDiferente)
                    {
                        this.PublishProgress(Resource.String.str_criar_param_global);

                        MDN_GlobalVars.ParametrosGlobais = new MD_ParametrosGlobais();
                    }

                    // On every start the beta table is emptied and one row with Idf_beta "0" is
                    // inserted.
                    MDN_GlobalVars.VersaoBeta = new MDN_VersaoBeta();
                    MDN_GlobalVars.VersaoBeta.LimpaTabelaVersaoBeta();
                    MDN_GlobalVars.VersaoBeta.Idf_beta = "0";
                    MDN_GlobalVars.VersaoBeta.Insert();

                    MDN_Imagens.VerificaECriaArquivoUltimoEnvelope();
                }
                catch (Exception exc)
                {
                    MDN_GlobalVars
                        .EscreveLogGeral("Exceção do método ACN_Inicializacao.RunInBackground(params int[] @params): "
                            + exc.Message,
                            Ldx_Log.EN_NiveisLog.ERRO);
                    Ldx_Object.GravaLogDebug("LDX", "ERRO: " + exc.ToString());
                    this._msgResult = "ERRO: " + exc.Message;
                    return (int)EN_Modulos.INDEFINIDO;
                }

                // Reaching this point means every step passed, so the message is cleared and logon
                // is requested.
                this._msgResult = "";
                this.PublishProgress(Resource.String.acn_inicializacao_acessando_tabela);
                return (int)EN_Modulos.LOGON;
            }
            #endregion


            #region protected override void OnProgressUpdate(int values)
            protected override void OnProgressUpdate(int values)
            {
                MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnProgressUpdate(int values)",
                    Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                // Each published resource id becomes the status line text on the activity.
                this._ac_inicializacao.AtualizaStatus(values);
            }
            #endregion

            #region protected override void OnPostExecute(int result)
            protected override void OnPostExecute(int result)
            {
                MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.OnPostExecute(int result)",
                    Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                MDN_GlobalVars.EscreveLogGeral("Result: " + ((EN_Modulos)result).ToString(),
                    Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                // Both flags are cleared before dispatching, so a restart requested later from an
                // alert or from home is not blocked by _lockChange.
                MDN_GlobalVars.EstaIniciando = false;
                this._ac_inicializacao._lockChange = false;

                switch (result)
                {
                    case (int)EN_Modulos.INDEFINIDO:
                        this._ac_inicializacao.ExibeAlertaFinaliza(this._msgResult);
                        break;
                    case (int)EN_Modulos.TROCAR_ROTA:
                        _ac_inicializacao.AbreRotaInicial();
                        break;
                    case (int)EN_Modulos.LOGON:
                        _ac_inicializacao.AbreLogon();
                        break;
                    // Any other code leaves the screen as it is and opens nothing.
                    default:
                        break;
                }
            }
            #endregion


            #region private bool CriaTabelasIniciais()
            /// <summary>
            /// Returns true only when MD_Inicializacao reports success. On a false result or an
            /// exception it stores a user message in _msgResult and returns false, without letting
            /// the exception escape.
            /// </summary>
            private bool CriaTabelasIniciais()
            {
                MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.CriaTabelasIniciais()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                try
                {
                    string tabela = "";
                    if (MD_Inicializacao.CriaTabelasIniciais(out tabela))
                    {
                        MDN_GlobalVars.EscreveLogGeral("Tabelas iniciais criadas com sucesso",
                            Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        return true;
                    }
                    
                    MDN_GlobalVars.EscreveLogGeral("Não foi possível criar a tabela " + tabela + ". O sistema será finalizado",
                        Ldx_Log.EN_NiveisLog.ERRO);
                    // tabela is the out value from MD_Inicializacao, so the message names the
                    // table that failed.
                    this._msgResult = "Não foi possível criar a tabela " + tabela + "!\n\n" +
                                      "O sistema será finalizado.";
                }
                catch (Exception exc)
                {
                    MDN_GlobalVars.EscreveLogGeral("Exceção no método ACN_Inicilizacao.CriaTabelasIniciais(): "
                        + exc.Message, Ldx_Log.EN_NiveisLog.ERRO);
                    this._msgResult = "O sistema será finalizado!\n\n" +
                                      "Erro: " + exc.Message;
                }
                return false;
            }
            #endregion

            #region private bool CriaTabelasFixas()
            /// <summary>
            /// Works the same way as CriaTabelasIniciais for the fixed tables, and adds one more
            /// error log line on both failure paths.
            /// </summary>
            private bool CriaTabelasFixas()
            {
                MDN_GlobalVars.EscreveLogGeral("ACN_Inicializacao.CriaTabelasFixas()",
                    Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                try
                {
                    string tabela = "";
                    if (MD_Inicializacao.CriaTabelasFixas(out tabela))
                    {
                        MDN_GlobalVars.EscreveLogGeral("Tabelas fixas criadas com sucesso",
                            Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        return true;
                    }                   

                    MDN_GlobalVars.EscreveLogGeral("Não foi possível criar a tabela " + tabela + ". O sistema será finalizado.",
                        Ldx_Log.EN_NiveisLog.ERRO);
                    this._msgResult = "Não foi possível criar a tabela " + tabela + "!\n\n" +
                                      "O sistema será finalizado.";
                }
                catch (Exception exc)
                {
                    MDN_GlobalVars.EscreveLogGeral("Exceção no método ACN_Inicilizacao.CriaTabelasFixas():"
                        + exc.Message, Ldx_Log.EN_NiveisLog.ERRO);
                    this._msgResult = "O sistema será finalizado!\n\n" +
                                      "Erro: " + exc.Message;
                }

                MDN_GlobalVars.EscreveLogGeral("Retorno False do método ACN_Inicilizacao.CriaTabelasFixas(). Situação indefinida",
                    Ldx_Log.EN_NiveisLog.ERRO);
                return false;
            }
            #endregion

            #region private void ValidarControlarSistemaAbortado()
            /// <summary>
            /// MaintainFiles runs first. If the marker from a previous run is still there, that run
            /// did not reach FechaConexaoFinaliza, so the system log is saved. Otherwise a new
            /// marker is created for this run.
            /// </summary>
            private void ValidarControlarSistemaAbortado()
            {
                MDN_AbortedFile abortedFile = new MDN_AbortedFile();

                this.PublishProgress(Resource.String.str_validando_sistema_abortado);
                abortedFile.MaintainFiles();

                this.PublishProgress(Resource.String.str_validando_sistema_abortado_terminado);
                // When the marker already exists it is kept, not recreated, and stays until
                // FechaConexaoFinaliza deletes it.
                if (abortedFile.Exists())
                {
                    string msg = "";
                    this.PublishProgress(Resource.String.str_validando_sistema_abortado_existe);
                    // A failed log save is only reported as progress; the return leaves the rest
                    // of startup to go on normally.
                    if (!abortedFile.SaveLogCat(out msg))
                    {
                        this.PublishProgress(Resource.String.str_validando_sistema_abortado_erro_save_log);
                        return;
                    }
                }
                else
                {
                    this.PublishProgress(Resource.String.str_validando_sistema_abortado_nao_existe);
                    abortedFile.Create();
                }
            }
            #endregion
        }
        #endregion class AST_Inicializacao


        #region class AST_IniciaListaProdutos

        /// <summary>
        /// Loads the startup product list into the shared dataset and rebuilds table TMVSPRODIND,
        /// which maps each product code to its row position. The selection flag is raised for the
        /// duration.
        /// </summary>
        private class AST_IniciaListaProdutos : Ldx_AsyncTask<object, string, object>
        {
            protected override object RunInBackground(params object[] parametros)
            {
                MD_GlobalVars.IdfSelecionandoProdutosInicializacao = true;
                MD_GlobalVars._DTITENSGLOBAL = MD_PedidoMD1.SelecionaProdutosInicializacao();
                string SQL = "";

                if (Conexao.Connection.ExistTable("TMVSPRODIND"))
                {
                    // Any existing table is dropped so the index always matches the list that was
                    // just selected.
                    SQL = "DROP TABLE TMVSPRODIND";
                    Conexao
                        .Connection
                        .Execute(SQL);
                }

                SQL = "CREATE TABLE TMVSPRODIND (" +
                      "CDPROD VARCHAR(25), INDICE INT)";
                Conexao
                    .Connection
                    .Execute(SQL);

                // The do-while writes the current record before calling Next, so it needs at least
                // one record. With zero records the table is left empty.
                if (MD_GlobalVars._DTITENSGLOBAL.RecordCount > 0)
                {
                    // All inserts run in one transaction with a single commit at the end.
                    Conexao
                        .Connection
                        .StartInicaTransaction();

                    int i = 0;
                    do
                    {
                        // Rows are numbered from 0 in list order; for example codes A, B and C
                        // give (A,0), (B,1) and (C,2). Quotes are doubled for the SQL literal, so
                        // O'X is stored as O'X, and a null code is written as an empty string.
                        SQL = "INSERT INTO TMVSPRODIND (CDPROD, INDICE) VALUES ('" +
                              (MD_GlobalVars._DTITENSGLOBAL
                                          .FieldByName("CDPROD")
                                          .AsString ?? "").Replace("'", "''") +
                              "', " + i + ") ";
                        Conexao
                            .Connection
                            .Execute(SQL);
                        i++;

                    } while (MD_GlobalVars._DTITENSGLOBAL.Next());

                    Conexao
                        .Connection
                        .Commit();
                }

                // This line is reached only when nothing above throws.
                MD_GlobalVars.IdfSelecionandoProdutosInicializacao = false;

                return null;
            }
        }

        #endregion class AST_IniciaListaProdutos
    }
}
