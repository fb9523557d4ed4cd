/*
 * Collects the initial configuration: a route code plus connection user, password, server, port
 * and secret. The form is prefilled from MDN_GlobalVars.CodigoEquipeCarga and the MDN_Conexao
 * created with the activity. Confirming checks that no field is blank, writes the trimmed values
 * into _conexao and calls Gravar, updates the initial team with the route code, then starts
 * ACN_Carga for a result. When the load returns Ok, its elapsed-time extra is forwarded under
 * INTENT_S_TEMPO_DECORRIDO and the screen finishes with Ok. Backing out after confirmation
 * finishes with Canceled and sets sistemaIniciado to Nenhum.
 */
using System;
using System.Landix;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Database;
using Modelo;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Configuração Inicial", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_RotaInicial : ACN_Base
    {
        #region Constantes

        //Intent
        public const string INTENT_S_TEMPO_DECORRIDO = "com.landix.flex.ACN_RotaInicial.INTENT_S_TEMPO_DECORRIDO";

        /// <summary>
        /// Request codes matched in ProcessaActivityResult to identify which started activity
        /// returned.
        /// </summary>
        private enum EN_RequestCode : int
        {
            CARGA = 0,
        }

        #endregion

        #region Campos

        private EditText edt_rota;
        private EditText edt_usuario;
        private EditText edt_senha;
        private EditText edt_servidor;
        private EditText edt_porta;
        private EditText edt_secret;
        private Button btn_confirmar;

        /// <summary>
        /// Route code shown at start and replaced from the form on confirm; it is sent to ACN_Carga
        /// and used in nomeArqCarga.
        /// </summary>
        private string _codRota = "";

        private MDN_Conexao _conexao = new MDN_Conexao();

        private string nomeArqCarga
        {
            // For a route code of 12 this yields p12.zfx.
            get { return "p" + _codRota + ".zfx"; }
        }
        #endregion

        #region Ciclo de vida da Activity

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #endregion

        #region Eventos de controle

        private void btn_confirmar_Click(object sender, EventArgs e)
        {
            Confirmar();
        }

        public override void OnBackPressed()
        {
            // Back never leaves directly; only confirming the dialog runs
            // btn_confirmaCancelamento_Click.
            Ldx_AlertDialog.Confirmar("Deseja realmente cancelar a configuração inicial?", this, btn_confirmaCancelamento_Click, null, false);
        }

        private void btn_confirmaCancelamento_Click(object sender, EventArgs e)
        {
            // Resets the startup state and reports Canceled to the caller before closing.
            MDN_GlobalVars.sistemaIniciado = ENN_Sistema.Nenhum;
            SetResult(Result.Canceled);
            Finish();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        #endregion

        #region Voids

        private void IniciaActivity()
        {
            //Monta interface visual
            CarregaComponentesVisuais();

            // Fields are filled after CarregaComponentesVisuais has bound the EditText references;
            // the connection values come from _conexao.
            _codRota = MDN_GlobalVars.CodigoEquipeCarga();
            edt_rota.Text = _codRota;
            edt_usuario.Text = _conexao.UsuarioLMMC;
            edt_senha.Text = _conexao.SenhaLMMC;
            edt_servidor.Text = _conexao.Servidor;
            edt_porta.Text = _conexao.Porta;
            edt_secret.Text = _conexao.Secret;
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACN_RotaInicial);

            edt_rota = FindViewById<EditText>(Resource.Id.edt_rota);
            edt_usuario = FindViewById<EditText>(Resource.Id.edt_usuario);
            edt_senha = FindViewById<EditText>(Resource.Id.edt_senha);
            edt_servidor = FindViewById<EditText>(Resource.Id.edt_servidor);
            edt_porta = FindViewById<EditText>(Resource.Id.edt_porta);
            edt_secret = FindViewById<EditText>(Resource.Id.edt_secret);
            btn_confirmar = FindViewById<Button>(Resource.Id.btn_confirmar);

            btn_confirmar.Click += new EventHandler(btn_confirmar_Click);

            AddDisposable(edt_rota);
            AddDisposable(edt_usuario);
            AddDisposable(edt_senha);
            AddDisposable(edt_servidor);
            AddDisposable(edt_porta);
            AddDisposable(edt_secret);
            AddDisposable(btn_confirmar);
        }

        private void Confirmar()
        {
            if (!ValidaCamposObrigatorios())
                return;

            // Connection values are saved before the team update, so they stay written even if
            // AtualizaEquipeInicial fails below.
            CarregaConexaoFromFormulario();

            //Verifica se o código da equipe informado é válido
            if (!MD_Equipe.AtualizaEquipeInicial(_codRota))
            {
                Ldx_AlertDialog.Alerta("Não foi possível atualizar o código da equipe inicial!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            Intent intent = new Intent(this, typeof(ACN_Carga));
            // The extras pass ACN_Carga a module value, the route code just stored, and the delete
            // flag taken from MD_GlobalVars.IdfExcluirCarga.
            intent.PutExtra("com.landix.flex.ACN_Carga.INTENT_E_MODULO", 1002);
            intent.PutExtra("com.landix.flex.ACN_Carga.INTENT_E_COD_EQUIPE", _codRota);
            intent.PutExtra("com.landix.flex.ACN_Carga.INTENT_E_IDF_DELETA", MD_GlobalVars.IdfExcluirCarga);

            StartActivityForResult(intent, (int)EN_RequestCode.CARGA);
        }

        /// <summary>
        /// Fields are checked in screen order, and the first blank one gets an alert and focus.
        /// Text made only of spaces counts as blank because it is trimmed.
        /// </summary>
        private bool ValidaCamposObrigatorios()
        {
            if (edt_rota.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Rota", this);
                edt_rota.RequestFocus();
                return false;
            }
            else if (edt_usuario.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Usuário", this);
                edt_usuario.RequestFocus();
                return false;
            }
            else if (edt_senha.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Senha conexão", this);
                edt_senha.RequestFocus();
                return false;
            }
            else if (edt_servidor.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Endereço de conexão", this);
                edt_servidor.RequestFocus();
                return false;
            }
            else if (edt_porta.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Porta de acesso", this);
                edt_porta.RequestFocus();
                return false;
            }
            else if (edt_secret.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Chave secreta", this);
                edt_secret.RequestFocus();
                return false;
            }
            return true;
        }

        private void CarregaConexaoFromFormulario()
        {
            // The route code is trimmed and passed through Ldx_Object.DelSql before being kept,
            // while the other values are only trimmed. Gravar runs once all of them are assigned.
            _codRota = new Ldx_Object(edt_rota.Text.Trim()).DelSql().AsString;
            _conexao.UsuarioLMMC = edt_usuario.Text.Trim();
            _conexao.SenhaLMMC = edt_senha.Text.Trim();
            _conexao.Secret = edt_secret.Text.Trim();
            _conexao.Servidor = edt_servidor.Text.Trim();
            _conexao.Porta = edt_porta.Text.Trim();
            _conexao.Gravar();
        }

        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                case (int)EN_RequestCode.CARGA:
                    {
                        // -1 is the value of Result.Ok. Any other result leaves this screen open
                        // so the user can confirm again.
                        if ((int)resultCode == -1)
                        {
                            Intent intent = new Intent();
                            // The elapsed-time text from ACN_Carga is copied under this activity's
                            // own output key for its caller.
                            intent.PutExtra(INTENT_S_TEMPO_DECORRIDO, data.GetStringExtra("com.landix.flex.ACN_Carga.INTENT_S_TEMPO_DECORRIDO"));
                            SetResult(Result.Ok, intent);
                            Finish();
                        }
                    }
                    break;
            }
        }

        #endregion
    }
}
