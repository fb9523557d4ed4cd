/*
 * Provides a maintenance screen that runs file and database operations, each gated by a
 * confirmation dialog and, except for the Android log upload, by a password. On creation it
 * refuses to run while the SSM system is flagged as started. It marks itself as the running
 * system, reads the team code and licence tag from the database, then builds the button layout and
 * runs a date/time check. Each button click stores the requested action in _acaoSolicitada, which
 * later dialog callbacks read. Local file operations run through the nested AST_Manutencao async
 * task, which reports results as alerts. Transfer actions start ACN_Manutencao_EnviarArquivos or
 * ACN_Manutencao_ReceberArquivos with a numeric type code in the intent extras.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Modelo;
using Persistencia;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// The MAIN action with the LAUNCHER category gives this activity its own entry in the device
    /// launcher, separate from the main system.
    /// </summary>
    [IntentFilter(new string[] { "android.intent.action.MAIN" }, Categories = new string[] { "android.intent.category.LAUNCHER" })]
    public class ACN_Manutencao : ACN_Base
    {
        // Performs the file operations and builds file lists, rooted at the external storage
        // directory; the nested async task reaches it through its contexto reference.
        private MDN_Manutencao_Android manutencao = new MDN_Manutencao_Android(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath);
        private Android.App.ProgressDialog dialogoProgresso;


        // Filled by ValidaIniciaManutencao and used to build the per-action password code in
        // ConfirmarSenha; if validation returns early, they stay empty strings and the code is
        // built without them.
        private string _codEquipeCarga = "";
        private string _tagLicenca = "";

        // The integer value of each member becomes part of the per-action password code in
        // ConfirmarSenha, so reordering or inserting members changes which password each action
        // expects.
        private enum EN_AcaoSolicitada
        {
            NENHUMA,

            ENVIAR_BANCO_LMMS,
            IMPORTAR_BANCO_LMMS,
            ENVIAR_BACKUP_BANCO_LMMS,

            ENVIAR_DESCARGA_LMMS,
            ENVIAR_BACKUP_DESCARGA_LMMS,

            ENVIAR_LOGS_LMMS,

            COPIAR_BANCO,
            IMPORTAR_BANCO,

            COPIAR_DESCARGA,
            COPIAR_BACKUP_DESCARGA,

            APAGAR_BANCO,
            APAGAR_DESCARGA,
            APAGAR_ARQUIVO_DATA_HORA,
            APAGAR_ENVELOPE,
            ENVIAR_LOGCAT
        }

        // Shared state across the dialog callbacks: the click handler sets it, and then
        // ConfirmarSenha and ExecutaAcaoSolicitada read it after the user confirms.
        private EN_AcaoSolicitada _acaoSolicitada;



        // Runs in this order: guard against a running SSM system, create directories, claim the
        // running-system flag, validate the database, then build the UI.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.OnCreate(Bundle savedInstanceState)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            base.OnCreate(savedInstanceState);


            // While the sales system is flagged as started, the activity shows a toast and
            // finishes at once, so both systems never hold the flag together.
            if (MDN_GlobalVars.sistemaIniciado == ENN_Sistema.SSM)
            {
                ShowToast("Você deve finalizar o sistema de vendas antes de abrir o sistema de manutenção!", ToastLength.Long);
                Finish();
                return;
            }
            Ldx_Object.GravaLogDebug("MAN", "Sistema iniciado com suceso");

            string strErro = this.FilesDir.AbsolutePath;
            // Directories are created before any MDN_Diretorios path is read, including DirDados
            // in ValidaIniciaManutencao.
            MDN_Diretorios.CriaDiretorios(out strErro);


            // The flag is claimed before validation, so FechaConexaoFinaliza and OnBackPressed can
            // find it set to Manutencao and release it.
            MDN_GlobalVars.sistemaIniciado = ENN_Sistema.Manutencao;

            // Validation runs before the layout is set; a failure there shows an error dialog
            // whose confirmation closes the connection and finishes the activity.
            ValidaIniciaManutencao();

            //Inicião da Activity
            IniciaActivity();
        }


        // Releases the running-system flag when the user leaves with the back key.
        public override void OnBackPressed()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.OnBackPressed()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            base.OnBackPressed();

            // The flag is cleared only when it still says Manutencao, so a flag set by another
            // system is left untouched.
            if (MDN_GlobalVars.sistemaIniciado == ENN_Sistema.Manutencao)
            {
                MDN_GlobalVars.sistemaIniciado = ENN_Sistema.Nenhum;
            }
        }


        // Builds the screen, routes every maintenance button to one shared click handler, and then
        // runs the date/time check.
        private void IniciaActivity()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.IniciaActivity()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            //Cria dialogo de progresso vazio. Será exibido quando for necessário
            dialogoProgresso = new ProgressDialog(this);


            //Seta visão e os componentes visuais da activity
            this.SetContentView(Resource.Layout.ACN_Manutencao);

            // With the action bar option on, the header labels are filled in; otherwise the
            // package-count row is hidden.
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                this.GetTextView(Resource.Id.txvLblEmpresa).Text = "Manutenção SSM";
                this.GetTextView(Resource.Id.txvValEmpresa).Text = "ELVAVEL";
            }
            else
            {
                this.GetLinearLayout(Resource.Id.llQntPackages).Visibility = ViewStates.Gone;
            }

            //Recupera os botões da página para setar o evento click
            this.FindViewById<Button>(Resource.Id.btnApagaBanco).Click += new EventHandler(ACN_Manutencao_Click);
            // Every button shares ACN_Manutencao_Click, which tells them apart by view Id; a new
            // button needs a case there and a matching case in ExecutaAcaoSolicitada.
            this.FindViewById<Button>(Resource.Id.btnApagaDataHora).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnCopiaBanco).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnCopiaBackupDescarga).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnCopiaDescarga).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnImportaBanco).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnApagaDescarga).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnApagarEnvelope).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnEnviarBanco).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnEnviarBackupDescargas).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnEnviarBackupBanco).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnEnviarDescarga).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnEnviarLogs).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnImportarBanco).Click += new EventHandler(ACN_Manutencao_Click);
            this.FindViewById<Button>(Resource.Id.btnEnviarLogcat).Click += new EventHandler(ACN_Manutencao_Click);

            this.FindViewById(Resource.Id.rlManutencao).Visibility = ViewStates.Visible;
            this.Title = "ELVAVEL - Manutenção SSM";

            // The date/time check runs last, after the layout and handlers exist, so its error
            // dialog appears over the finished screen.
            ValidaDataHoraAcessoModulo();
        }
        

        // Opens a test connection to the local SQLite database and reads the team code and licence
        // tag that ConfirmarSenha needs. A missing or empty database file, a missing connection,
        // or an unloaded system only logs a message and returns. Any exception shows an error
        // dialog that finishes the activity.
        private void ValidaIniciaManutencao()
        {
            try
            {
                MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.ValidaIniciaManutencao()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                // The same database file name is checked again by _enviarBancoLMMS_Click before an
                // upload.
                string dirBancoDeDados = MDN_Diretorios.DirDados + "pckdb.db3";

                //Abre conexão de testes
                if (!System.IO.File.Exists(dirBancoDeDados))
                {
                    MDN_GlobalVars.EscreveLogGeral("Não existe arquivo de banco de dados.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    return;
                }
                FileInfo file = new FileInfo(dirBancoDeDados);
                // A zero-byte file counts the same as a missing one: the method logs the fact and
                // leaves the codes empty.
                if (file.Length == 0)
                {
                    MDN_GlobalVars.EscreveLogGeral("O Arquivo de banco de dados tem 0 bytes.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    return;
                }
                // The connection is configured only when none exists, which sets SQLite mode, the
                // data source and the database path, and registers the GROUP_CONCAT_SEP function.
                // An existing connection is reused as it is.
                if (Conexao.Connection == null)
                {
                    Conexao.IdfBanco = Ldx_Enum.BANCO.SQLITE;
                    Conexao.SQLiteStringConnection.DataSource = MDN_Diretorios.DirDados + "pckdb.db3";
                    Conexao.DiretorioBanco = MDN_Diretorios.DirDados + "pckdb.db3";
                    Conexao.Connection.RegistraSQLiteFunction(typeof(MDN_FunctionsSQLite.GROUP_CONCAT_SEP));
                }
                if (Conexao.Connection == null)
                {
                    MDN_GlobalVars.EscreveLogGeral("Não existe conexão criada com o banco de dados.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    return;
                }
                // The connection is opened only if it is closed, so a connection already open
                // elsewhere is not opened twice.
                if (!Conexao.Connection.IsOpen)
                {
                    Conexao.Connection.Open();
                }
                // The team code and licence tag are read only when the system reports itself
                // loaded; an empty value for either stops the method.
                if (MDN_GlobalVars.SistemaCarregado())
                {
                    _codEquipeCarga = MDN_GlobalVars.CodigoEquipeCarga().ToString();
                    if (_codEquipeCarga == "")
                    {
                        MDN_GlobalVars.EscreveLogGeral("Não foi possível carregar a equipe da carga.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                        return;
                    }

                    _tagLicenca = MDN_GlobalVars.SelecionaTagLicenca();
                    if (_tagLicenca == "")
                    {
                        MDN_GlobalVars.EscreveLogGeral("Não foi possível carregar a TAG da licença do cliente.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                        return;
                    }
                }
                else
                {
                    MDN_GlobalVars.EscreveLogGeral("O sistema não está carregado.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    return;
                }
                //Fecha conexão de testes
                if (Conexao.Connection.IsOpen)
                {
                    // The test connection is closed once both values have been read.
                    Conexao.Connection.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception during validation is shown with its message, and confirming the
                // dialog runs FechaConexaoFinaliza.
                Ldx_AlertDialog.Erro("Não será possível iniciar o módulo de manutenção. " + ex.Message, this, new EventHandler((object _sender, EventArgs _e) => { FechaConexaoFinaliza(); }), false);
            }
        }

        // Uses Ldx_System.VerificaDataHoraAlterada with the data.dat file in the application
        // directory; a true result means the check failed. The message it fills is logged as an
        // error and shown in a dialog that closes the module.
        private void ValidaDataHoraAcessoModulo()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.ValidaDataHoraAcessoModulo()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            string msgAux = "";
            if (Ldx_System.VerificaDataHoraAlterada( MDN_Diretorios.DirAplicacao + "/data.dat",false,ref msgAux))
            {
                MDN_GlobalVars.EscreveLogGeral(msgAux, Ldx_Log.EN_NiveisLog.ERRO);
                Ldx_AlertDialog.Erro(msgAux, this, new EventHandler((object _sender, EventArgs _e) => { FechaConexaoFinaliza(); }), false);
            }
        }

        // Shared exit path for the error dialogs: writes the database status log, closes and
        // disposes an open connection, releases the running-system flag, and finishes the
        // activity.
        private void FechaConexaoFinaliza()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.FechaConexaoFinaliza()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            // The status log is written first, before the connection is closed and disposed below.
            MDN_GlobalVars.GravaStatusBancoLog();

            // Close and Dispose run only when a connection exists and is open; a closed connection
            // is left undisposed.
            if (Conexao.Connection != null && Conexao.Connection.IsOpen)
            {
                Conexao.Connection.Close();
                Conexao.Connection.Dispose();
            }
            // As in OnBackPressed, only a Manutencao flag is cleared.
            if (MDN_GlobalVars.sistemaIniciado == ENN_Sistema.Manutencao)
            {
                MDN_GlobalVars.sistemaIniciado = ENN_Sistema.Nenhum;
            }


            Finish();
        }

        #region Eventos dos Botões

        // Turns a button click into a pending action plus a confirmation question. It stores the
        // action in _acaoSolicitada for the later callbacks, then shows a confirmation whose
        // positive answer either runs the action or asks for the password.
        private void ACN_Manutencao_Click(object sender, EventArgs e)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.ACN_Manutencao_Click()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
            // The clicked view's Id is what selects the case below, so the layout Ids and these
            // cases must match.
            int sid = ((View)sender).Id;
            string mensagem = "";

            switch (sid)
            {
                case Resource.Id.btnApagaBanco:

                    _acaoSolicitada = EN_AcaoSolicitada.APAGAR_BANCO;
                    mensagem = "Deseja realmente apagar o banco de dados?";
                    break;

                case Resource.Id.btnApagaDataHora:

                    _acaoSolicitada = EN_AcaoSolicitada.APAGAR_ARQUIVO_DATA_HORA;
                    mensagem = "Deseja realmente apagar o arquivo de data/hora?";
                    break;

                case Resource.Id.btnApagaDescarga:

                    _acaoSolicitada = EN_AcaoSolicitada.APAGAR_DESCARGA;
                    mensagem = "Deseja realmente apagar o arquivo de descarga?";
                    break;

                case Resource.Id.btnCopiaBanco:

                    _acaoSolicitada = EN_AcaoSolicitada.COPIAR_BANCO;
                    mensagem = "Deseja realmente copiar o banco de dados para o cartão SD?";
                    break;

                case Resource.Id.btnCopiaDescarga:

                    _acaoSolicitada = EN_AcaoSolicitada.COPIAR_DESCARGA;
                    mensagem = "Deseja realmente copiar o arquivo de descarga para o cartão SD?";
                    break;

                case Resource.Id.btnCopiaBackupDescarga:

                    _acaoSolicitada = EN_AcaoSolicitada.COPIAR_BACKUP_DESCARGA;
                    mensagem = "Deseja realmente copiar a pasta de backup de descarga para o cartão SD?";
                    break;

                case Resource.Id.btnImportaBanco:

                    _acaoSolicitada = EN_AcaoSolicitada.IMPORTAR_BANCO;
                    mensagem = "Deseja realmente copiar o banco de dados do cartão SD para a pasta de dados da aplicação?";
                    break;

                case Resource.Id.btnEnviarBanco:

                    _acaoSolicitada = EN_AcaoSolicitada.ENVIAR_BANCO_LMMS;
                    mensagem = "Deseja realmente enviar o banco de dados para o LMMS?";

                    break;

                case Resource.Id.btnEnviarLogs:

                    _acaoSolicitada = EN_AcaoSolicitada.ENVIAR_LOGS_LMMS;
                    mensagem = "Deseja realmente enviar os logs para o LMMS?";

                    break;

                case Resource.Id.btnEnviarLogcat:

                    _acaoSolicitada = EN_AcaoSolicitada.ENVIAR_LOGCAT;
                    mensagem = "Deseja realmente enviar os logs do Android para o LMMS?";

                    break;

                case Resource.Id.btnEnviarBackupBanco:

                    _acaoSolicitada = EN_AcaoSolicitada.ENVIAR_BACKUP_BANCO_LMMS;
                    mensagem = "Deseja realmente enviar os backups do banco de dados para o LMMS?";

                    break;

                case Resource.Id.btnApagarEnvelope:

                    _acaoSolicitada = EN_AcaoSolicitada.APAGAR_ENVELOPE;
                    mensagem = "Deseja realmente apagar os envelopes da pasta 'Enviados'?";

                    break;

                case Resource.Id.btnImportarBanco:

                    _acaoSolicitada = EN_AcaoSolicitada.IMPORTAR_BANCO_LMMS;
                    mensagem = "Deseja realmente importar o banco de dados do LMMS?\nTodos os dados atuais serão substítuidos pelos dados do banco de dados que será importado.";

                    break;

                case Resource.Id.btnEnviarDescarga:

                    _acaoSolicitada = EN_AcaoSolicitada.ENVIAR_DESCARGA_LMMS;
                    mensagem = "Deseja realmente enviar a descarga para o LMMS?";

                    break;

                case Resource.Id.btnEnviarBackupDescargas:

                    _acaoSolicitada = EN_AcaoSolicitada.ENVIAR_BACKUP_DESCARGA_LMMS;
                    mensagem = "Deseja realmente enviar os backups de descargas para o LMMS?";

                    break;

                default: break;
            }
            // The question text is also logged, which records which action the user picked.
            MDN_GlobalVars.EscreveLogGeral(mensagem, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // Only the Android log upload skips the password; every other action goes through
            // AbreSenhaConfirmaSolicitacao after confirmation.
            if (_acaoSolicitada == EN_AcaoSolicitada.ENVIAR_LOGCAT)
            {
                //Exibe alerta
                Ldx_AlertDialog.Confirmar(mensagem, this, new EventHandler((object _sender, EventArgs _e) => { ExecutaAcaoSolicitada(); }), null, true);
            }
            else
            {
                //Exibe alerta e confirma senha.
                Ldx_AlertDialog.Confirmar(mensagem, this, new EventHandler((object _sender, EventArgs _e) => { AbreSenhaConfirmaSolicitacao(); }), null, true);
            }
        }


        // Opens an input dialog titled "Senha" with an empty initial value; the text the user
        // enters is passed to ConfirmarSenha.
        private void AbreSenhaConfirmaSolicitacao()
        { 
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.AbreSenhaConfirmaSolicitacao()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            string senha = "";
            //Abre alerta para usuário informar a senha para Manutenção
            new Ldx_InputDialog(this, new DEN_BoolRecebeString(ConfirmarSenha), null, "Senha", senha, null, true, 4).Show();
        }



        // Accepts either a per-action password or a daily global one. It returns false for empty
        // or rejected input. On success it runs the pending action and returns true.
        private bool ConfirmarSenha(string senha)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.ConfirmarSenha()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // An empty entry gets a prompt to type the password and never reaches the validation
            // calls.
            if (senha == "")
            {
                Ldx_AlertDialog.Alerta("Digite a senha!", this, null, true);
                return false;
            }

            int acao = (int)_acaoSolicitada;
            // The per-action code is "L", today's date as yyyyMMdd, the licence tag, the team
            // code, and the action's integer value. For example, with tag "T1" and team "7",
            // APAGAR_BANCO (value 11) gives "L" + date + "T1711".
            string codigoSenha = "L" + DateTime.Now.ToString("yyyyMMdd") + _tagLicenca + _codEquipeCarga + acao;

            //Valida senha baseado na última senha gerada.
            if (!MDN_GlobalVars.ValidaSenhaCRC32(senha,codigoSenha))
            {
                MDN_GlobalVars.EscreveLogGeral("Senha da manutenção pela ação inválida.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                // If the per-action check fails, a global code of "G" plus today's date is tried;
                // it is the same for every action, tag and team.
                codigoSenha = "G" + DateTime.Now.ToString("yyyyMMdd");

                if (!MDN_GlobalVars.ValidaSenhaCRC32(senha, codigoSenha))
                {
                    MDN_GlobalVars.EscreveLogGeral("Senha da manutenção global inválida.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                    //Exibe alerta de senha inválida
                    Ldx_AlertDialog.Alerta("A senha informada é inválida!\nFavor entrar em contato com o responsável pelo sistema.", this, null, true);                
                    return false;
                }
                else
                { 
                    MDN_GlobalVars.EscreveLogGeral("Senha da manutenção global validada com sucesso.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                }
            }
            else
            { 
                MDN_GlobalVars.EscreveLogGeral("Senha da manutenção por ação validada com sucesso.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            }
            // Runs only after one of the two checks passes; the action is still read from
            // _acaoSolicitada.
            ExecutaAcaoSolicitada();
            return true;
        }

        // Dispatches the pending action. Local file actions start AST_Manutencao, and transfer
        // actions start other activities. NENHUMA has no case and does nothing.
        private void ExecutaAcaoSolicitada()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao.ExecutaAcaoSolicitada()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            switch(_acaoSolicitada)
            { 
                case EN_AcaoSolicitada.APAGAR_BANCO:
                    _apagaBanco_ClickListener();
                    break;
                case EN_AcaoSolicitada.APAGAR_ARQUIVO_DATA_HORA:
                    _apagarDataHora_ClickListener();
                    break;
                case EN_AcaoSolicitada.APAGAR_DESCARGA:
                    _apagarDescarga_ClickListener();
                    break;
                case EN_AcaoSolicitada.COPIAR_BANCO:
                    _copiaBanco_ClickListener();
                    break;
                case EN_AcaoSolicitada.COPIAR_DESCARGA:
                    _copiaDescarga_ClickListener();
                    break;
                case EN_AcaoSolicitada.COPIAR_BACKUP_DESCARGA:
                    _copiaBackupDescarga_ClickListener();
                    break;
                case EN_AcaoSolicitada.IMPORTAR_BANCO:
                    _importaBanco_ClickListener();
                    break;
                case EN_AcaoSolicitada.ENVIAR_BANCO_LMMS:
                    _enviarBancoLMMS_Click();
                    break;
                case EN_AcaoSolicitada.ENVIAR_LOGS_LMMS:
                    _enviarLogsLMMS_Click();
                    break;
                case EN_AcaoSolicitada.ENVIAR_LOGCAT:
                    _enviarLogsAndroidLMMS_Click();
                    break;
                case EN_AcaoSolicitada.ENVIAR_BACKUP_BANCO_LMMS:
                    _enviarBackupBancoLMMS_Click();
                    break;
                case EN_AcaoSolicitada.APAGAR_ENVELOPE:
                    _apagarEnvelopes_ClickListener();
                    break;
                case EN_AcaoSolicitada.IMPORTAR_BANCO_LMMS:
                    _importarBancoLMMS_Click();
                    break;
                case EN_AcaoSolicitada.ENVIAR_DESCARGA_LMMS:
                    _enviarDescargaLMMS_Click();
                    break;
                case EN_AcaoSolicitada.ENVIAR_BACKUP_DESCARGA_LMMS:
                    _enviarBackupDescargasLMMS_Click();
                    break;

            }
        }

        #region AssyncTask
        /// <summary>
        /// Enum com as ações que poderão ser realizadas.
        /// </summary>
        public enum EN_AcaoAssyncTask
        {
            /// <summary>
            /// Only local file operations appear here; uploads and the database download open
            /// separate activities instead of using this task.
            /// </summary>
            ApagarBanco,
            CopiarDescarga,
            ApagarDataHora,
            ApagarDescarga,
            CopiarBanco,
            CopiaBackupsDescargas,
            ImportarBanco,
            ApagarEnvelopes
        }

        // Runs one local file operation in the background and reports the outcome as an alert. Its
        // type arguments are the action type, a string progress message, and an unused object
        // result.
        internal class AST_Manutencao : Ldx_AsyncTask<EN_AcaoAssyncTask, string, object>
        {
            /// <summary>
            /// The owning activity; its manutencao field does the work, and it is the owner for the
            /// alert and progress dialogs.
            /// </summary>
            ACN_Manutencao contexto;
            /// <summary>
            /// OnPreExecute reads this flag, so it must be set before Execute is called, as the
            /// object initializer in _importaBanco_ClickListener does.
            /// </summary>
            public bool ExibeProgressDialog;
            /// <summary>
            /// Set by each operation just before PublishProgress, so that OnProgressUpdate shows
            /// the message with the matching positive or negative style.
            /// </summary>
            private ENN_TipoAlerta tipoAlerta;
            /// <summary>
            /// Created only when ExibeProgressDialog is true; it stays null otherwise, which
            /// OnPostExecute checks.
            /// </summary>
            private ProgressDialog _progressDialog;

            public AST_Manutencao(ACN_Manutencao contexto)
            {
                this.contexto = contexto;
            }

            /// <summary>
            /// Apaga todos os envelopes da pasta Enviados.
            /// </summary>
            private void ApagarEnvelopes()
            {
                string msg = "";
                // Each operation follows the same pattern: the manutencao call returns false and
                // fills msg on failure, and that msg is published as a negative alert.
                if (!contexto.manutencao.ApagarEnvelopes(ref msg))
                {
                    tipoAlerta = ENN_TipoAlerta.NEGATIVO;
                    PublishProgress(msg);
                    return;
                }
                // The success message is fixed text here, not the value of msg.
                tipoAlerta = ENN_TipoAlerta.POSITIVO;
                PublishProgress("Envelopes apagados com sucesso!");
            }

            /// <summary>
            /// Apaga o banco de dados.
            /// </summary>
            private void ApagarBanco()
            {
                string msg = "";
                if (!contexto.manutencao.ApagarBanco(ref msg))
                {
                    tipoAlerta = ENN_TipoAlerta.NEGATIVO;
                    PublishProgress(msg);
                    return;
                }

                tipoAlerta = ENN_TipoAlerta.POSITIVO;
                PublishProgress("Banco de dados apagado com sucesso!");
            }

            /// <summary>
            /// Copia a descarda para o cartão de memória.
            /// </summary>
            private void CopiarDescarga()
            {
                string msg = "";
                if (!contexto.manutencao.CopiarDescarga(ref msg))
                {
                    tipoAlerta = ENN_TipoAlerta.NEGATIVO;
                    PublishProgress(msg);
                    return;
                }

                tipoAlerta = ENN_TipoAlerta.POSITIVO;
                PublishProgress("Descarga copiada com sucesso!");
            }

            /// <summary>
            /// Apaga o arquivo de data e hora usado para validar o sistema.
            /// </summary>
            private void ApagarDataHora()
            {
                string msg = "";

                // The condition is written the other way round here, but the outcome matches the
                // other operations: a positive alert on success and msg on failure.
                if (contexto.manutencao.ApagarDataHora(ref msg))
                {
                    tipoAlerta = ENN_TipoAlerta.POSITIVO;
                    PublishProgress("Arquivo apagado com sucesso.");
                }
                else
                {
                    tipoAlerta = ENN_TipoAlerta.NEGATIVO;
                    PublishProgress(msg);
                }
            }

            /// <summary>
            /// Apaga o arquivo de descarga.
            /// </summary>
            private void ApagarDescarga()
            {
                string msg = "";

                // Same success/failure reporting as ApagarDataHora.
                if (contexto.manutencao.ApagarDescarga(ref msg))
                {
                    tipoAlerta = ENN_TipoAlerta.POSITIVO;
                    PublishProgress("Descarga apagada com sucesso.");
                }
                else
                {
                    tipoAlerta = ENN_TipoAlerta.NEGATIVO;
                    PublishProgress(msg);
                }
            }

            /// <summary>
            /// Copia o banco de dados para o cartão de memória.
            /// </summary>
            private void CopiarBanco()
            {
                string msg = "";
                // Copies the database to the memory card; the failure text comes from
                // CopiarBancoDeDados.
                if (!contexto.manutencao.CopiarBancoDeDados(ref msg))
                {
                    tipoAlerta = ENN_TipoAlerta.NEGATIVO;
                    PublishProgress(msg);
                    return;
                }

                tipoAlerta = ENN_TipoAlerta.POSITIVO;
                PublishProgress("Banco copiado com sucesso!");
            }

            /// <summary>
            /// Copia a pasta de backup de descargas para o cartão de memória.
            /// </summary>
            private void CopiarBackupsDescarga()
            {
                string msg = "";
                // Copies the discharge backup folder; failure text is published as is.
                if (!contexto.manutencao.copiaBackupDescargas(ref msg))
                {
                    tipoAlerta = ENN_TipoAlerta.NEGATIVO;
                    PublishProgress(msg);
                    return;
                }

                tipoAlerta = ENN_TipoAlerta.POSITIVO;
                PublishProgress("Backups copiados com sucesso!");
            }


            /// <summary>
            /// Copia o banco de dados do cartão de memória para a pasta de dados da aplicação.
            /// </summary>
            private void ImportarBanco()
            {
                string msg = "";
                // The only operation launched with the progress dialog, since it is the only one
                // whose caller sets ExibeProgressDialog.
                if (!contexto.manutencao.importaBanco(ref msg))
                {
                    tipoAlerta = ENN_TipoAlerta.NEGATIVO;
                    PublishProgress(msg);
                    return;
                }

                tipoAlerta = ENN_TipoAlerta.POSITIVO;
                PublishProgress("Banco importado com sucesso!");
            }


            /// <summary>
            /// Exibe ao usuário a mensagem publicada pela operação.
            /// </summary>
            /// <param name="mensagem"></param>
            protected override void OnProgressUpdate(string mensagem)
            {
                // Runs for each PublishProgress call and shows the message as an alert styled by
                // tipoAlerta; every operation publishes exactly one message.
                Ldx_AlertDialog.Alerta(mensagem, contexto, null, true, tipoAlerta);
            }

            protected override void OnPreExecute()
            {
                // The dialog cannot be cancelled, so the user waits for OnPostExecute to dismiss
                // it.
                if (contexto != null && ExibeProgressDialog)
                {
                    _progressDialog = new Android.App.ProgressDialog(contexto);
                    _progressDialog.SetCancelable(false);
                    _progressDialog.SetMessage("Aguarde...");
                    _progressDialog.Show();
                }
            }

            protected override void OnPostExecute(object retornoDoBackgroud)
            {
                base.OnPostExecute(retornoDoBackgroud);

                // Only a dialog created in OnPreExecute is dismissed; tasks without one skip this.
                if (_progressDialog != null)
                {
                    _progressDialog.Dismiss();
                }
            }

            /// <summary>
            /// Only the first action in the array is used, so each Execute call runs one operation.
            /// The result is always null, and outcomes are reported through PublishProgress.
            /// </summary>
            protected override object RunInBackground(EN_AcaoAssyncTask[] acao)
            {
                switch(acao[0])
                { 
                    case EN_AcaoAssyncTask.ApagarBanco:
                        ApagarBanco();
                        break;
                    case EN_AcaoAssyncTask.ApagarDataHora:
                        ApagarDataHora();
                        break;
                    case EN_AcaoAssyncTask.ApagarDescarga:
                        ApagarDescarga();
                        break;
                    case EN_AcaoAssyncTask.CopiaBackupsDescargas:
                        CopiarBackupsDescarga();
                        break;
                    case EN_AcaoAssyncTask.CopiarBanco:
                        CopiarBanco();
                        break;
                    case EN_AcaoAssyncTask.CopiarDescarga:
                        CopiarDescarga();
                        break;
                    case EN_AcaoAssyncTask.ImportarBanco:
                        ImportarBanco();
                        break;
                    case EN_AcaoAssyncTask.ApagarEnvelopes:
                        ApagarEnvelopes();
                        break;
                }

                return null;
            }
        } 
        #endregion

        #endregion


        #region Eventos dos Botões
        // Like the other listeners below, it logs the intent and starts a new task instance, since
        // each task runs one action.
        private void _apagaBanco_ClickListener()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá apagar o banco de dados da aplicação!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            new AST_Manutencao(this).Execute(EN_AcaoAssyncTask.ApagarBanco);
        }

        private void _copiaDescarga_ClickListener()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá copiar o arquivo de descarga para o cartão SD!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            new AST_Manutencao(this).Execute(EN_AcaoAssyncTask.CopiarDescarga);
        }

        private void _apagarDataHora_ClickListener()
        { 
            MDN_GlobalVars.EscreveLogGeral("O sistema irá apagar o arquivo de data e hora!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            new AST_Manutencao(this).Execute(EN_AcaoAssyncTask.ApagarDataHora);
        }

        private void _apagarDescarga_ClickListener()
        { 
            MDN_GlobalVars.EscreveLogGeral("O sistema irá apagar o arquivo de descarga!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
        
            new AST_Manutencao(this).Execute(EN_AcaoAssyncTask.ApagarDescarga);
        }

        private void _copiaBanco_ClickListener()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá realizar a cópia do banco de dados para o cartão SD!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            new AST_Manutencao(this).Execute(EN_AcaoAssyncTask.CopiarBanco);
        }
        
        private void _copiaBackupDescarga_ClickListener()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá copiar a pasta de Backup para o cartão SD!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            new AST_Manutencao(this).Execute(EN_AcaoAssyncTask.CopiaBackupsDescargas);
        }
        
        private void _importaBanco_ClickListener()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá copiar o banco de dados do cartão SD para pasta Dados da aplicação!",Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            // The database import is the only task that shows a blocking progress dialog while it
            // runs.
            new AST_Manutencao(this) {
                ExibeProgressDialog = true
            }.Execute(EN_AcaoAssyncTask.ImportarBanco);
        }


        // Opens the activity that downloads the database; it uses its own extra key, with type
        // code 0.
        private void _importarBancoLMMS_Click()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá importar o banco de dados do LMMS!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);


            //Abre a activity que faz toda a operação de baixar o banco de dados do LMMS            
            Intent intent = new Intent(this, typeof(ACN_Manutencao_ReceberArquivos));
            // The key string must match what ACN_Manutencao_ReceberArquivos reads.
            intent.PutExtra("ACN_Manutencao_ReceberArquivos.EXTRA_TIPO_ARQUIVO", 0);
            StartActivity(intent);
        }

        private void _enviarBancoLMMS_Click()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá enviar o banco de dados para o LMMS!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // The file is checked here as well as in ValidaIniciaManutencao, so a missing or empty
            // database is never handed to the sending activity.
            FileInfo arquivoBanco = new FileInfo(MDN_Diretorios.DirDados + "pckdb.db3");
            if (!arquivoBanco.Exists)
            {
                Ldx_AlertDialog.Alerta("Não existe arquivo de banco de dados para ser enviado", this, null, false,ENN_TipoAlerta.NEGATIVO);
                return;
            }
            if (arquivoBanco.Length == 0)
            {

                Ldx_AlertDialog.Alerta("O Arquivo de banco de dados tem 0 bytes.\nNão será possível enviá-lo ao LMMS.", this,null,false,ENN_TipoAlerta.NEGATIVO);
                return;
            }
            //Abre a activity que faz toda a operação de envio dos arquivos para o LMMS            
            Intent intent = new Intent(this, typeof(ACN_Manutencao_EnviarArquivos));
            // Type code 0 selects the database upload. Codes used with this key in this file: 0
            // database, 1 logs, 2 database backups, 3 discharge file, 4 discharge backups, 5
            // Android logs.
            intent.PutExtra("ACN_Manutencao_EnviarBanco.EXTRA_TIPO_ARQUIVO", 0);
            StartActivity(intent);
        }

        private void _enviarBackupBancoLMMS_Click()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá enviar os backups do banco de dados para o LMMS!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            string strDirBackup = "";
            // A false result means no backup directory could be found; the user is told, and
            // nothing is sent.
            if (!MDN_Diretorios.RecuperaDiretorioBackup(ref strDirBackup))
            {
                Ldx_AlertDialog.Alerta("Não existe diretório de backup de banco de dados", this, null, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            // Database backups are read from the dbback subfolder of the backup directory.
            strDirBackup += "/dbback/";

            string[] arquivosBackupBanco = System.IO.Directory.GetFiles(strDirBackup);
            if (arquivosBackupBanco.Length == 0)
            {
                Ldx_AlertDialog.Alerta("Não existe backup de banco de dados para ser enviado", this, null, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            // The array is copied into a List because PutStringArrayListExtra takes a list of
            // strings.
            List<string> limpar = new List<string>();
            limpar.AddRange(arquivosBackupBanco);


            //Abre a activity que faz toda a operação de enviar o backup do banco de dados para o LMMS            
            Intent intent = new Intent(this, typeof(ACN_Manutencao_EnviarArquivos));
            // Type code 2 marks database backups; the file list travels under the
            // EXTRA_LISTA_ARQUIVOS_ENVIAR key.
            intent.PutExtra("ACN_Manutencao_EnviarBanco.EXTRA_TIPO_ARQUIVO", 2);
            intent.PutStringArrayListExtra("ACN_Manutencao_EnviarBanco.EXTRA_LISTA_ARQUIVOS_ENVIAR", limpar);

            StartActivity(intent);
        }

        // Gathers the log files from manutencao plus an optional load log, and sends them as type
        // 1 unless the list is empty.
        private void _enviarLogsLMMS_Click()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá enviar os logs para o LMMS!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            //Monta a lista com os logs a serem enviados.
             List<string> logs = manutencao.ListaArquivosLog();

             //Valida se existe logs de carga para anexar
             if (System.IO.File.Exists( MDN_Diretorios.DirTemp + "/carga.log"))
             {
                 // The load log in the temp directory is appended only if it exists, so the list
                 // can contain it even when ListaArquivosLog returns nothing.
                 logs.Add(MDN_Diretorios.DirTemp + "/carga.log");
             }


            // The empty check runs after the optional load log is added, so that file alone is
            // enough to proceed.
            if (logs.Count == 0)
            {
                Ldx_AlertDialog.Alerta("Não existem arquivos de log para serem enviados.", this,null,false, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            //Abre a activity que faz toda a operação de Enviar os logs para o LMMS            
            Intent intent = new Intent(this, typeof(ACN_Manutencao_EnviarArquivos));
            intent.PutExtra("ACN_Manutencao_EnviarBanco.EXTRA_TIPO_ARQUIVO", 1);
            intent.PutStringArrayListExtra("ACN_Manutencao_EnviarBanco.EXTRA_LISTA_ARQUIVOS_ENVIAR", logs);
            StartActivity(intent);
        }

        // Writes a fresh logcat dump through MDN_AbortedFile, then sends every file in the logcat
        // folder as type 5. This is the only action reached without a password.
        private void _enviarLogsAndroidLMMS_Click()
        {
            //Gerando LOGCAT.
            string msg=""; 
            var abortFile = new MDN_AbortedFile();
            // On failure the message filled by SaveLogCat is shown with no alert style, and
            // nothing is sent.
            if (!abortFile.SaveLogCat(out msg))
            {

                Ldx_AlertDialog.Alerta(msg, this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            //Monta a lista com os logs a serem enviados.
            var logsAndroid = new List<string>(Ldx_Diretorio.GetFiles(MDN_Diretorios.DirLandixSD_LogCat));

            //Abre a activity que faz toda a operação de Enviar os logs para o LMMS            
            Intent intent = new Intent(this, typeof(ACN_Manutencao_EnviarArquivos));
            // The list includes every file in the logcat folder, not only the dump just written.
            intent.PutExtra("ACN_Manutencao_EnviarBanco.EXTRA_TIPO_ARQUIVO", 5);
            
            //Send the listing to other activity
            intent.PutStringArrayListExtra("ACN_Manutencao_EnviarBanco.EXTRA_LISTA_ARQUIVOS_ENVIAR", logsAndroid);
            StartActivity(intent);
        }

        private void _enviarDescargaLMMS_Click()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá enviar a descarga para o LMMS!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            // The discharge file is looked up by a fixed name in the export directory.
            FileInfo arquivo = new FileInfo(MDN_Diretorios.DirExportacao + "87654321.zfx");

            if (!arquivo.Exists)
            {
                Ldx_AlertDialog.Alerta("Não existe arquivo de descarga para ser enviado.", this,null,false, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            // A zero-byte discharge is rejected the same way as a missing one.
            if (arquivo.Length == 0)
            {
                Ldx_AlertDialog.Alerta("O Arquivo de descarga tem 0 bytes!\nNão será possível enviá-lo ao LMMS.", this,null,false, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            Intent intent = new Intent(this, typeof(ACN_Manutencao_EnviarArquivos));
            // Only the type code 3 is passed, with no file list, so the sending activity has to
            // locate the discharge file itself.
            intent.PutExtra("ACN_Manutencao_EnviarBanco.EXTRA_TIPO_ARQUIVO", 3);
            StartActivity(intent);
        }

        private void _enviarBackupDescargasLMMS_Click()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá enviar os backups de descargas para o LMMS!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            //Monta a lista com os backups de descargas a serem enviados.
            List<string> backups = manutencao.ListaArquivosBackupDescarga();
            // An empty list from ListaArquivosBackupDescarga stops the upload with a negative
            // alert.
            if (backups.Count == 0)
            {
                Ldx_AlertDialog.Alerta("Não existem arquivos de backup de descargas para serem enviados.", this,null,false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            //Abre a activity que faz toda a operação de Enviar os backups de descargas para o LMMS            
            Intent intent = new Intent(this, typeof(ACN_Manutencao_EnviarArquivos));
            // Type code 4 marks discharge backups; the list is passed under the same list key as
            // the other uploads.
            intent.PutExtra("ACN_Manutencao_EnviarBanco.EXTRA_TIPO_ARQUIVO", 4);
            intent.PutStringArrayListExtra("ACN_Manutencao_EnviarBanco.EXTRA_LISTA_ARQUIVOS_ENVIAR", backups);
            StartActivity(intent);
        }

        private void _apagarEnvelopes_ClickListener()
        {
            MDN_GlobalVars.EscreveLogGeral("O sistema irá apagar os enveolopes da pasta Enviados do sistema!", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            // Runs the envelope deletion in the background without a progress dialog; the result
            // appears as an alert.
            new AST_Manutencao(this).Execute(EN_AcaoAssyncTask.ApagarEnvelopes);
        }
        #endregion

    }
}
