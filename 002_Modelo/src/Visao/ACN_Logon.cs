/*
 * Runs the login screen: it builds the form, may set a splash background and a representative
 * line, and can sign in on its own from saved settings. Pressing confirm, or auto-login, calls
 * Confirmar, which checks the fields, loads the user by one of two lookup paths and compares the
 * password. On acceptance it logs the module, empties two media folders, sets the user's Logon
 * flag and may update connection data. The activity then returns Result.Ok and closes. Each
 * lifecycle override writes a trace entry and calls GravaStatusBancoLog before handing off to the
 * base class.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Modelo;
using System;
using System.Landix;
using EN_NiveisLog = System.Landix.Ldx_Log.EN_NiveisLog;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Activity de login do sistema
    /// </summary>
    [Activity(Label = "Login", ScreenOrientation = ScreenOrientation.Portrait
        , ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize
        , Theme = "@style/TemaPadrao.SemTitulo"
        , WindowSoftInputMode= SoftInput.StateAlwaysHidden | SoftInput.AdjustResize)]
    public class ACN_Logon : ACN_Base
    {
        #region atributos e variavies de controle

        /// <summary>
        /// The password and user fields, version label, confirm button and root layout are bound in
        /// CarregaComponentesVisuais and registered with AddDisposable there.
        /// </summary>
        private EditText edt_senha;
        private EditText edt_usuario;
        private TextView txv_versão;
        /// <summary>
        /// Assigned only in MostrarInfoRepresentante, so it stays null when IdfInfoRepresentante is
        /// off. It is never passed to AddDisposable.
        /// </summary>
        private TextView txv_representante;
        private Button btn_confirmar;
        /// <summary>
        /// Root layout whose background can be set twice in a row: first to the beta colour in
        /// CarregaComponentesVisuais, then to a splash image in CarregaSplash.
        /// </summary>
        private LinearLayout lnl_root;

        #endregion

        #region métodos

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnKeyDown(Keycode keyCode, KeyEvent e)", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();

            // Home returns false without reaching the base class. Every other key goes to
            // base.OnKeyDown.
            if (keyCode == Keycode.Home)
            {
                MDN_GlobalVars.EscreveLogGeral("Tecla Home pressionada. Evento cancelado", EN_NiveisLog.DINAMICA_DE_USO);
                return false;
            }

            return base.OnKeyDown(keyCode, e);
        }

        protected override void OnPause()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnPause()", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnPause();
        }

        protected override void OnResume()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnResume()", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnResume();
        }

        protected override void OnStart()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnStart()", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnStart();
        }

        protected override void OnStop()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnStop()", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnStop();
        }

        protected override void OnCreate(Bundle bundle)
        {

            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnCreate(Bundle bundle)", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();

            base.OnCreate(bundle);

            // Runs after base.OnCreate, so the base activity is set up before the layout is
            // inflated and an auto-login can finish the activity.
            IniciaActivity();
        }

        protected override void OnDestroy()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnDestroy()", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnBackPressed()", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnBackPressed();

            // Set after base.OnBackPressed, so leaving the login by Back clears the global
            // started-system marker.
            MDN_GlobalVars.sistemaIniciado = ENN_Sistema.Nenhum;
        }

        /// <summary>
        /// Evento click do botão confirmar. Onde é realizado o login do sistema, validação do usuário, senha
        /// e instanciado o usuário da aplicação.
        /// </summary>
        private void btn_confirmar_Click(object sender, EventArgs e)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.btn_confirmar_Click(object sender, EventArgs e)", EN_NiveisLog.SEQUENCIA_METODOS);

            // On failure Confirmar has already shown its own alert and moved focus, so the
            // activity simply stays open.
            if (Confirmar())
            {
                MDN_GlobalVars.EscreveLogGeral("login confirmado. finalizando ACN_Logon.", EN_NiveisLog.DINAMICA_DE_USO);
                this.SetResult(Result.Ok);
                this.Finish();
            }
        }

        #region MyRegion

        private void IniciaActivity()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.IniciaActivity()", EN_NiveisLog.SEQUENCIA_METODOS);
            // Must come first: CarregaSplash writes to lnl_root, and the auto-login block writes
            // to the edit fields, and both are bound here.
            CarregaComponentesVisuais();

            if (MD_GlobalVars.IdfSplashProprio)
            {
                CarregaSplash();
            }

            if (MDN_Application.AppSettings.IdfAutoLogin)
            {
                edt_usuario.Text = MDN_Application.AppSettings.LastLoginUserName;
                // The placeholder only makes the password non-empty so ValidaCamposObrigatorios
                // passes. Confirmar then lets the failed password comparison through because
                // auto-login is on and the user name matches LastLoginUserName.
                edt_senha.Text = "********";

                // Called directly with null sender and args; the handler reads neither.
                btn_confirmar_Click(null, null);
            }

        }

        #endregion

        #region "CarregaComponentesVisuais()"

        //--------------------------------------------------
        private void CarregaComponentesVisuais()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.CarregaComponentesVisuais()", EN_NiveisLog.SEQUENCIA_METODOS);

            // The layout has to be inflated before any of the GetEditText, GetButton or
            // GetTextView lookups below, or they would find nothing.
            this.SetContentView(Resource.Layout.ACN_Logon);

            edt_usuario = GetEditText(Resource.Id.edt_Usuario);
            edt_usuario.RequestFocus();
            edt_senha = GetEditText(Resource.Id.edt_Senha);

            btn_confirmar = GetButton(Resource.Id.btn_Confirmar);
            btn_confirmar.Click += new EventHandler(btn_confirmar_Click);
            txv_versão = GetTextView(Resource.Id.txv_versao);
            txv_versão.Text = "Versão " + MDN_AssemblyInformation.Version;

            if (MD_GlobalVars.IdfInfoRepresentante)
            {
                MostrarInfoRepresentante();
            }

            MDN_GlobalVars.EscreveLogGeral("Versão do sistema: " + Modelo.MDN_AssemblyInformation.Version, EN_NiveisLog.DINAMICA_DE_USO);

            lnl_root = GetLinearLayout(Resource.Id.ACN_Logon_LinearRoot);
            // A string comparison: only the exact value "1" switches to the green background.
            if (MDN_GlobalVars.VersaoBeta.Idf_beta.Equals("1"))
            {
                lnl_root.SetBackgroundResource(Resource.Drawable.fundo_verde_2);
            }

            AddDisposable(lnl_root);
            AddDisposable(edt_usuario);
            AddDisposable(edt_senha);
            AddDisposable(btn_confirmar);
            AddDisposable(txv_versão);

        }
        //---------------------------------------------------

        /// <summary>
        /// Carrega Splash de acordo com a resolução do dispositivo.
        /// </summary>
        private void CarregaSplash()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.CarregaSplash()", EN_NiveisLog.SEQUENCIA_METODOS);
            Display display = WindowManager.DefaultDisplay;
            DisplayMetrics metricsB = new DisplayMetrics();
            display.GetMetrics(metricsB);

            Drawable Splash_Drawable = new BitmapDrawable();

            // Picks one image by screen height in pixels. For example, 480 fails the 426 and 470
            // limits and passes 640, so the large file is used, while 700 falls through to extra
            // large. If the chosen file does not exist, the background is left as it was, and the
            // empty BitmapDrawable created above is never applied.
            if (metricsB.HeightPixels <= 426)
            {
                if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashPequeno))
                {
                    Splash_Drawable = new BitmapDrawable(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashPequeno);
                    lnl_root.SetBackgroundDrawable(Splash_Drawable);
                }
            }
            else if (metricsB.HeightPixels <= 470)
            {
                if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashNormal))
                {
                    Splash_Drawable = new BitmapDrawable(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashNormal);
                    lnl_root.SetBackgroundDrawable(Splash_Drawable);
                }
            }
            else if (metricsB.HeightPixels <= 640)
            {
                if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashGrande))
                {
                    Splash_Drawable = new BitmapDrawable(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashGrande);
                    lnl_root.SetBackgroundDrawable(Splash_Drawable);
                }
            }
            else
            {
                if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashExtraGrande))
                {
                    Splash_Drawable = new BitmapDrawable(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeArqSplashExtraGrande);
                    lnl_root.SetBackgroundDrawable(Splash_Drawable);
                }
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnSaveInstanceState(Bundle outState)", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnSaveInstanceState(outState);
        }

        private void MostrarInfoRepresentante()
        {
            // Team data is loaded from the code returned by CodigoEquipeCarga and shown as "code -
            // name".
            MD_Equipe mdEquipe = new MD_Equipe(MDN_GlobalVars.CodigoEquipeCarga());

            // Looked up with FindViewById rather than the base class's GetTextView helper. The
            // view is made visible here because this runs only when the representative flag is on.
            txv_representante = FindViewById<TextView>(Resource.Id.txv_representante);
            txv_representante.Text = mdEquipe.Codigo + " - " + mdEquipe.Nome;
            txv_representante.Visibility = ViewStates.Visible;
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.OnRestoreInstanceState(Bundle savedInstanceState)", EN_NiveisLog.SEQUENCIA_METODOS);
            MDN_GlobalVars.GravaStatusBancoLog();
            base.OnRestoreInstanceState(savedInstanceState);
        }

        #region "Confirmar()"

        //----------------------------------------------------------
        private bool Confirmar()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.Confirmar()", EN_NiveisLog.SEQUENCIA_METODOS);

            // Stops before any lookup when a required field is blank; ValidaCamposObrigatorios has
            // already shown the alert.
            if (ValidaCamposObrigatorios() == false)
            {
                MDN_GlobalVars.EscreveLogGeral("Campos obrigatório em branco. Login não validado", EN_NiveisLog.DINAMICA_DE_USO);
                return false;
            }

            // A fresh MDN_Usuario replaces the global user before validation, so a failed attempt
            // still leaves an unvalidated user object in MDN_GlobalVars.Usuario.
            MDN_GlobalVars.Usuario = new MDN_Usuario();
            lmmcwrp.Ldx_LandixUtil ldx = new lmmcwrp.Ldx_LandixUtil();

            string passwdCrypted = "";

            // Two lookup paths. When VerificaCampoExiste returns true and ValidaEquipePrePosto
            // accepts the name, the pre-posto login is used and its password comes from
            // UsuarioPreposto.Senha. In every other case ValidaLogin is used with Usuario.Senha.
            // Each path passes the trimmed name through Ldx_Object.DelSql and returns early with
            // an alert and the name field selected when the user is not found.
            if (MDN_GlobalVars.Usuario.VerificaCampoExiste("TMVSEQP", "IDPREP"))
            {
                if (MDN_GlobalVars.Usuario.ValidaEquipePrePosto(new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString) == true)
                {
                    if (MDN_GlobalVars.Usuario.ValidaLoginPrePosto(new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString) == false)
                    {
                        MDN_GlobalVars.EscreveLogGeral("Usuário '" + new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString + "' não cadastrado.", EN_NiveisLog.DINAMICA_DE_USO);

                        Ldx_AlertDialog.Alerta("Usuário '" + new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString + "' não cadastrado!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                        edt_usuario.RequestFocus();
                        edt_usuario.SelectAll();
                        return false;
                    }
                    else
                    {
                        passwdCrypted = MDN_GlobalVars.Usuario.UsuarioPreposto.Senha;
                    }
                }
                else
                {
                    if (MDN_GlobalVars.Usuario.ValidaLogin(new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString) == false)
                    {
                        MDN_GlobalVars.EscreveLogGeral("Usuário '" + new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString + "' não cadastrado.", EN_NiveisLog.DINAMICA_DE_USO);

                        Ldx_AlertDialog.Alerta("Usuário '" + new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString + "' não cadastrado!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                        edt_usuario.RequestFocus();
                        edt_usuario.SelectAll();
                        return false;
                    }
                    else
                    {

                        passwdCrypted = MDN_GlobalVars.Usuario.Senha;
                    }
                }
            }
            else
            {
                if (MDN_GlobalVars.Usuario.ValidaLogin(new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString) == false)
                {
                    MDN_GlobalVars.EscreveLogGeral("Usuário '" + new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString + "' não cadastrado.", EN_NiveisLog.DINAMICA_DE_USO);

                    Ldx_AlertDialog.Alerta("Usuário '" + new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString + "' não cadastrado!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                    edt_usuario.RequestFocus();
                    edt_usuario.SelectAll();
                    return false;
                }
                else
                {

                    passwdCrypted = MDN_GlobalVars.Usuario.Senha;
                }
            }

            // The typed password is trimmed before being compared with the stored value. On
            // success the name is saved as LastLoginUserName untrimmed, exactly as typed, which is
            // what the auto-login comparison below expects.
            if (ldx.PasswdCryptCmp(edt_senha.Text.Trim(), passwdCrypted))
            {
                MDN_Application.AppSettings.LastLoginUserName = edt_usuario.Text;
            }
            else
            {
                // A failed comparison is tolerated only when auto-login is on and the field still
                // holds LastLoginUserName unchanged. For example, with auto-login on and a saved
                // name "joao", "joao" passes, but "Joao" or "joao " shows the password alert.
                if (!MDN_Application.AppSettings.IdfAutoLogin
                    || edt_usuario.Text != MDN_Application.AppSettings.LastLoginUserName)
                {
                    MDN_GlobalVars.EscreveLogGeral("Senha inválida", EN_NiveisLog.DINAMICA_DE_USO);

                    Ldx_AlertDialog.Alerta("Senha não confere!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                    edt_senha.RequestFocus();
                    edt_senha.SelectAll();
                    return false;
                }
            }

            // Reached only after the user and password are accepted. It writes the logon module
            // entry and deletes the files in the HTML and temp media folders before marking the
            // user as logged on.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.LOGON, ENN_AcaoDireito.EXECUTAR, "");

            MDN_GlobalVars.EscreveLogGeral("Limpa diretórios temporários: MDN_Diretorios.DirMidia_Html, MDN_Diretorios.DirMidia_Temp", EN_NiveisLog.DINAMICA_DE_USO);

            Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Html);
            Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Temp);

            MDN_GlobalVars.Usuario.Logon = true;

            // Skipped on auto-login, where the password field holds only the placeholder.
            // Otherwise the trimmed name, passed through DelSql, and the trimmed password are sent
            // to AtualizarUser.
            if (!MDN_Application.AppSettings.IdfAutoLogin)
            {
                MDN_GlobalVars.EscreveLogGeral("Atualiza dados de conexão do usuário", EN_NiveisLog.DINAMICA_DE_USO);

                MDN_Conexao conX = new MDN_Conexao();
                conX.AtualizarUser(new Ldx_Object(edt_usuario.Text.Trim()).DelSql().AsString, edt_senha.Text.Trim());
            }

            return true;
        }
        //----------------------------------------------------------

        #endregion

        /// <summary>
        /// Validação dos campos usuário e senha.
        /// </summary>
        private bool ValidaCamposObrigatorios()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Logon.ValidaCamposObrigatorios()", EN_NiveisLog.SEQUENCIA_METODOS);

            // The user name is checked before the password, so only the first blank field is
            // reported and focused. Whitespace-only input counts as blank because both values are
            // trimmed.
            if (edt_usuario.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Usuário", this, null, false);
                edt_usuario.RequestFocus();
                return false;
            }
            else if (edt_senha.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Senha", this, null, true);
                edt_senha.RequestFocus();
                return false;
            }

            return true;
        }

        #endregion
        #endregion
    }
}
