/*
 * Asks a remote server to generate a load, either complete or partial, and shows the outcome to
 * the user. OnCreate reads the request type and starts an AST_SolicitarCarga task. Its
 * RunInBackground runs one chain of steps: pause GPS, check the connection settings, write a
 * discharge status record, close the database, export synccarga.zfx, reopen the database, send the
 * file, import retorno.zfx and check the reply. The task returns a result code and a message to
 * OnPosPostExecuteAsyncTask, which shows a dialog. From there the flow finishes with Ok, cancels,
 * retries once, or opens the connection settings, whose result comes back through
 * ProcessaActivityResult and restarts the request.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using lmmcwrp;
using Modelo;
using Persistencia;
using System.Landix;
using System.Threading;

namespace Visao
{
    /// <summary>
    /// Classe que solicita a geração da carga ao servidor.
    /// @since 30/01/2013
    /// @version 1.0
    /// </summary>
    [Activity(Label = "Solicitar Carga", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AC_SolicitarCarga : ACN_Base
    {
        #region Constants

        /// <summary>
        /// Intent extra key whose int value is an EN_TipoSolicitacaoCarga cast to int; when the
        /// extra is absent, IniciaActivity falls back to COMPLETA.
        /// </summary>
        public const string INTENT_E_TIPO_SOLICITACAO_CARGA = "com.landix.flex.AC_SolicitarCarga.INTENT_E_TIPO_SOLICITACAO_CARGA";

        #endregion

        #region Atributos
        /// <summary>
        /// Allows one automatic retry after a version-mismatch result. It is set to false on that
        /// first retry and is not reset anywhere in this class, so a second mismatch in the same
        /// activity instance goes to the cancel path.
        /// </summary>
        bool primeiraTentativa = true;
        /// <summary>
        /// Set from the intent in IniciaActivity before any request starts. It chooses the log
        /// module, the title, the gauge caption and, through the task, the Acao code written by
        /// GeraGravaStatusDescarga.
        /// </summary>
        EN_TipoSolicitacaoCarga _tipoSolicitacaoCarga = EN_TipoSolicitacaoCarga.COMPLETA;

        #endregion


        /// <summary>
        /// Evento lido quando a tela é criada.
        /// @since 17/07/2013
        /// @version 1.0
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.OnCreate(Bundle bundle)", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            base.OnCreate(bundle);
            // No layout is set, so the gauge and the alert dialogs make up the whole screen, and
            // the request starts as soon as the activity is created. Orientation and screen size
            // are listed in ConfigurationChanges, so rotating the device does not recreate the
            // activity or resend the request.
            IniciaActivity();
        }

        /// <summary>
        /// Evento lido quando a Activity é focada.
        /// @since 17/07/2013
        /// @version 1.0
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.OnActivityResult(int requestCode, Result resultCode, Intent data)", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            // base.OnActivityResult is not called; all result handling happens in
            // ProcessaActivityResult.
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Evento quando a Activity vai a Pausa
        /// @since 17/07/2013
        /// @version 1.0
        /// </summary>
        protected override void OnPause()
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.OnPause()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            base.OnPause();
        }

        /// <summary>
        /// Evento quando a Activity vai a resume
        /// @since 17/07/2013
        /// @version 1.0
        /// </summary>
        protected override void OnResume()
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.OnResume()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            base.OnResume();
        }

        /// <summary>
        /// Evento quando a Activity inicia
        /// @since 17/07/2013
        /// @version 1.0
        /// </summary>
        protected override void OnStart()
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.OnStart()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            base.OnStart();
        }

        /// <summary>
        /// Evento quando a Activity vai ao Stop
        /// @since 17/07/2013
        /// @version 1.0
        /// </summary>
        protected override void OnStop()
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.OnStop()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            base.OnStop();
        }
        /// <summary>
        /// Método que inicia a Activity
        /// @since 27/06/2013
        /// @version 1.0
        /// </summary>
        private void IniciaActivity()
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.IniciaActivity()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            // The int extra is cast straight to the enum. Every later check only compares with
            // COMPLETA, so any other value, including one that names no member, is treated as a
            // partial request.
            _tipoSolicitacaoCarga = (EN_TipoSolicitacaoCarga)this.Intent.GetIntExtra(INTENT_E_TIPO_SOLICITACAO_CARGA, (int)EN_TipoSolicitacaoCarga.COMPLETA);

            // Records module use with an empty message; SolicitarCarga then writes a second entry
            // with an INÍCIO text each time a request starts.
            MDN_GlobalVars.GravaLogModulo(_tipoSolicitacaoCarga == EN_TipoSolicitacaoCarga.COMPLETA ? EN_Modulos.SOLICITA_CARGA_COMPLETA : EN_Modulos.SOLICITA_CARGA_PARCIAL, ENN_AcaoDireito.EXECUTAR, "");

            this.Title = _tipoSolicitacaoCarga == EN_TipoSolicitacaoCarga.COMPLETA ? "Solicitar Carga Completa" : "Solicitar Carga Parcial";

            SolicitarCarga();
        }

        /// <summary>
        /// Called at start-up, after the connection settings are saved (ProcessaActivityResult),
        /// and on the single retry after a version mismatch. Each call builds a new task, so every
        /// attempt repeats the whole chain, including writing a new discharge status record.
        /// </summary>
        private void SolicitarCarga()
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.SolicitarCarga()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            MDN_GlobalVars.EscreveLogGeral("Será solicitado a geração de carga", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            if (_tipoSolicitacaoCarga == EN_TipoSolicitacaoCarga.COMPLETA)
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.SOLICITA_CARGA_COMPLETA, ENN_AcaoDireito.EXECUTAR, "SOLICITAÇÃO CARGA COMPLETA - INÍCIO");
            else
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.SOLICITA_CARGA_PARCIAL, ENN_AcaoDireito.EXECUTAR, "SOLICITAÇÃO CARGA PARCIAL - INÍCIO");

            // The object initializer wires the callback and the ID before Execute runs;
            // OnPosPostExecuteAsyncTask uses the ID to recognise this task. The task takes no
            // parameters, and RunInBackground ignores its argument.
            new AST_SolicitarCarga(this, _tipoSolicitacaoCarga) { OnPosPostExecute = OnPosPostExecuteAsyncTask, ID = (int)EN_IdAsyncTask.SOLICITACAO_CARGA }.Execute(null);
        }
        /// <summary>
        /// Método que obtém o resultado da intent da Activity de configuração da conexão
        /// @since 10/11/2012
        /// @version 1.0
        /// </summary>
        private void ProcessaActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.ProcessaActivityResult(int requestCode, Result resultCode, Intent data)", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            // The cast to EN_RequestCode only affects the log text; a code with no matching member
            // is printed as a number.
            MDN_GlobalVars.EscreveLogGeral("requestCode: " + ((EN_RequestCode)requestCode).ToString(), Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Only CONFIG_CONEXAO is handled; any other request code falls through and leaves the
            // activity as it is.
            switch (requestCode)
            {
                case (int)EN_RequestCode.CONFIG_CONEXAO:
                    
                    // Ok from ACN_Conexao starts a full new attempt. Any other result, for example
                    // the user backing out, logs the cancellation, shows a toast and hands off to
                    // CancelaAbertura.
                    if (resultCode == Result.Ok)
                        SolicitarCarga();
                    else
                    {
                        MDN_GlobalVars.EscreveLogGeral("Solicitação de carga cancelada.", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                        ShowToast("Solicitação de carga cancelada!", ToastLength.Short);
                        CancelaAbertura();
                    }
                    break;
            }
        }




        /// <summary>
        /// Receives the task's result. The code expects a two-element object array: a boxed
        /// EN_ResultAsyncTask at index 0 and the message at index 1, as built at the end of
        /// RunInBackground. Any other shape would make the casts below throw.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.OnPosPostExecuteAsyncTask(int idAsyncTask, object result)", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            MDN_GlobalVars.EscreveLogGeral("idAsyncTask: " + ((EN_ResultAsyncTask)idAsyncTask).ToString(), Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

            EN_ResultAsyncTask resultado = (EN_ResultAsyncTask)((object[])result)[0];
            string mensagem = ((object[])result)[1].ToString();

            // Asks the GPS collector to continue whatever the outcome. This is the counterpart of
            // the pause that RunInBackground performs before exporting.
            if (MD_GlobalVars.coletaGPS != null)
            {
                MD_GlobalVars.coletaGPS.ContinuarControle();
            }

            // Only the load-request task is handled; other IDs are ignored.
            if (idAsyncTask == (int)EN_IdAsyncTask.SOLICITACAO_CARGA)
            {
                // Erro ao enviar os dados da solicitação de carga
                // FINISH
                if (resultado == EN_ResultAsyncTask.ALERTA_FINISH)
                {
                    MDN_GlobalVars.EscreveLogGeral("Não foi possível solicitar a geração da carga", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                    // Each Ldx_AlertDialog.Alerta call gets a lambda that holds the next step, so
                    // nothing proceeds until the dialog invokes it. On this path the next step is
                    // a toast and CancelaAbertura.
                    Ldx_AlertDialog.Alerta(mensagem, this, (a, b) => { ShowToast("Não foi possível solicitar a geração da carga!", ToastLength.Short); CancelaAbertura(); });
                }
                // Alerta Versão do Equipamento diferente da Versão do LdxProc 
                if (resultado == EN_ResultAsyncTask.ERRO_VERSAO_EQP_DIFERENTE_VERSAO_LDXPROC)
                {
                    MDN_GlobalVars.EscreveLogGeral("Não foi possível solicitar a geração da carga", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                    // On the first mismatch, the background step has already run
                    // AtualizarTabelaVersoes (the return code "3" branch), and the request is sent
                    // again. A second mismatch on this instance shows the message and cancels.
                    if (primeiraTentativa)
                    {
                        primeiraTentativa = false;
                        Ldx_AlertDialog.Alerta(mensagem + "\nUma nova tentativa será realizada!", this, (a, b) => { SolicitarCarga(); });
                    }
                    else
                        Ldx_AlertDialog.Alerta(mensagem, this, (a, b) => { ShowToast("Não foi possível solicitar a geração da carga!", ToastLength.Short); CancelaAbertura(); });
                }
                
                // Erro ao enviar os dados da solicitação de carga
                // Alerta
                else if (resultado == EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA)
                {
                    // This result appears only when ConfiguradaSemRede is false. After the alert,
                    // the connection screen opens, and its result reaches ProcessaActivityResult,
                    // which retries on Ok.
                    MDN_GlobalVars.EscreveLogGeral("Mostra mensagem e exibe configuracao conexão. Mensagem: " + mensagem, Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                    Ldx_AlertDialog.Alerta(mensagem, this, (a, b) =>
                    {
                        AbreConfigurarConexao();
                    });
                }
                // Sucesso ao solicitar a carga
                else if (resultado == EN_ResultAsyncTask.SUCESSO)
                {
                    MDN_GlobalVars.EscreveLogGeral("A geração da carga foi solicitada com sucesso!!", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
                    // The dialog appends the text that MDN_Retorno reads from the imported return
                    // data. The activity then reports Result.Ok to its caller and closes.
                    Ldx_AlertDialog.Alerta("A geração da carga foi solicitada com sucesso!\n\n" + MDN_Retorno.ObterMensagemRetorno(), this, (a, b) => { SetResult(Result.Ok); Finish(); });
                }
            }
        }




        /// <summary>
        /// Método que chama a activity de config. da conexão
        /// @since 15/01/2013
        /// @version 1.0
        /// </summary>
        private void AbreConfigurarConexao()
        {
            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga.AbreConfigurarCanexao()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            // The CONFIG_CONEXAO request code routes the screen's result back to the switch in
            // ProcessaActivityResult.
            StartActivityForResult(typeof(ACN_Conexao), (int)EN_RequestCode.CONFIG_CONEXAO);
        }

        /// <summary>
        /// Background task for one load request. It owns its own MDN_Conexao and the transfer
        /// gauge. The gauge is created in OnPreExecute, used by RunInBackground for status text,
        /// connecting, sending and importing, and dismissed at the end of RunInBackground.
        /// </summary>
        public class AST_SolicitarCarga : Ldx_AsyncTask<object, object, object[]>
        {
            /// <summary>
            /// Holds the connection settings. RunInBackground uses it to validate the settings and
            /// to build the progress text, and the gauge also receives it.
            /// </summary>
            MDN_Conexao _conexao = new MDN_Conexao();
            EN_TipoSolicitacaoCarga _tipoSolicitacaoCarga;
            Context _context;
            DIN_GaugeTransmissao _gauge;

            public AST_SolicitarCarga(Context context, EN_TipoSolicitacaoCarga tipoSolicitacaoCarga)
            {
                _context = context;
                _tipoSolicitacaoCarga = tipoSolicitacaoCarga;
            }

            protected override void OnPreExecute()
            {
                // The gauge is created here instead of in the constructor so that it exists before
                // RunInBackground and OnProgressUpdate touch it. Its caption depends on the
                // request type.
                _gauge = new DIN_GaugeTransmissao(_context, _conexao, (_tipoSolicitacaoCarga == EN_TipoSolicitacaoCarga.COMPLETA ? "Solicitando carga completa" : "Solicitando carga parcial"));
                _gauge.Show();
            }

            protected override void OnProgressUpdate(object values)
            {
                // Each PublishProgress string replaces the gauge's status line.
                _gauge.SetTextStatus(values.ToString());
            }

            /// <summary>
            /// The steps form one nested chain: a step runs only if every earlier step succeeded. r
            /// starts as SUCESSO and message starts empty. The first failing step sets r
            /// (ALERTA_FINISH except where noted) and usually the message, and the remaining steps
            /// are skipped.
            /// </summary>
            protected override object[] RunInBackground(object[] param)
            {
                // The pause happens only when a collector exists and is not already paused. The
                // loop checks every second for as long as EstaPausado stays false; if it reports
                // paused on the third check, about three seconds pass before FinalizaControleGPS
                // and the fixed two-second wait.
                if (MD_GlobalVars.coletaGPS != null && !MD_GlobalVars.coletaGPS.EstaPausado())
                {
                    PublishProgress("Pausando a coleta GPS");
                    MD_GlobalVars.coletaGPS.PausarControle();
                    while (!MD_GlobalVars.coletaGPS.EstaPausado())
                    {
                        Thread.Sleep(1000);
                    }
                    MD_GlobalVars.coletaGPS.FinalizaControleGPS();
                    Thread.Sleep(2000);
                }
                

                string message = "";
                EN_ResultAsyncTask r = EN_ResultAsyncTask.SUCESSO;
                
                PublishProgress("Validando os dados de conexão com o servidor LMMS");
                // Caso a configuração não tenha sido realizada levará a Activity de Configurar a conexão.
                if (!_conexao.ConfiguradaSemRede())
                {
                    message = "A configuração dos dados de conexão com o servidor LMMS não foi realizada!";
                    r = EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA;
                }

                else
                {
                    // Para enviar a descarga é necessário gravar o status da descarga. Removido da transação abaixo.
                    PublishProgress("Gerando status da descarga");
                    // The status record is written while the database is still open, because the
                    // connection is closed a few steps later. MDN_Descarga.Descarregar then
                    // exports it into the file. The record stays written even if a later step
                    // fails.
                    if (!GeraGravaStatusDescarga())
                    {
                        r = EN_ResultAsyncTask.ALERTA_FINISH;
                        message = "Não foi possível gerar os dados de status da descarga!";
                    }
                        
                    else
                    {
                        // Em algumas versões o zfx de sincronização não era apagado
                        // apagado como garantía nesse ponto aqui na solicitação de carga 
                        // @descricao -> Existe em certos momentos quando o app é fechado bruscamente ou bate o botão back, o zfx não é apagado automaticamente.
                        Ldx_File.Deleta(MDN_Diretorios.DirExportacao  + "synccarga.zfx");
                        PublishProgress("Fechando a conexão com a base de dados");
                        // The database must be closed while pckdb.db3 is exported. Every failure
                        // path after this point tries to reopen it before returning.
                        if (!Persistencia.Conexao.Connection.Close())
                        {
                            r = EN_ResultAsyncTask.ALERTA_FINISH;
                            message = "Não foi possível fechar a conexão com a base de dados!";
                        }
                        else
                        {
                            PublishProgress("Criando/Montando o arquivo com os dados para solicitação da carga...");
                            // The export opens synccarga.zfx with pckdb.db3 as its source. The
                            // team table and the discharge table are appended through the same
                            // instance passed by ref, and Export_Close must run before the file is
                            // checked or sent.
                            MDN_LdxZFX LdxZFX = new MDN_LdxZFX();
                            bool a = LdxZFX.Export_Open ( MDN_Diretorios.DirExportacao  + "synccarga.zfx", MDN_Diretorios.DirDados  + "pckdb.db3" );
                            
                            if (!a)
                            {
                                r = EN_ResultAsyncTask.ALERTA_FINISH;
                                message = "Não foi possível criar o arquivo com os dados para solicitação da carga!";
                                // Reopens the database closed at the previous step. The result of
                                // Open is not checked on this path or the next two failure paths,
                                // so r and message describe only the export failure.
                                Persistencia.Conexao.Connection.Open();
                            }
                            else
                            {
                                // The team table is exported first, filtered by the logged-in
                                // user's team code, and only then the discharge status table. Each
                                // failure closes and deletes the partial file.
                                if (!MD_Equipe.Descarregar(ref LdxZFX, MDN_GlobalVars.Usuario.Equipe.Codigo))
                                {
                                    LdxZFX.Export_Close();
                                    Ldx_File.Deleta(MDN_Diretorios.DirExportacao  + "synccarga.zfx");
                                    r = EN_ResultAsyncTask.ALERTA_FINISH;
                                    message = "Não foi possível gerar a descarga da tabela de equipe [TMVSEQP]";
                                    Persistencia.Conexao.Connection.Open();
                                }
                                else
                                {
                                    MDN_GlobalVars.EscreveLogGeral("Tentará adicionar os dados de descarga no zfx", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                                    if (!MDN_Descarga.Descarregar(ref LdxZFX))
                                    {
                                        LdxZFX.Export_Close();
                                        Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "synccarga.zfx");
                                        r = EN_ResultAsyncTask.ALERTA_FINISH;
                                        message = "Não foi possível gerar a descarga da tabela de status da descarga [TMVSDESCARGA]";
                                        Persistencia.Conexao.Connection.Open();
                                    }
                                    else
                                    {
                                        MDN_GlobalVars.EscreveLogGeral("Dados de descarga adicionados com sucesso", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

                                        PublishProgress("Finalizando a geração do arquivo com os dados para solicitação da carga.");
                                        LdxZFX.Export_Close();

                                        PublishProgress("Abrindo a conexão com a base de dados");
                                        // Reopens the database after the file is finished. If this
                                        // fails, the file is deleted and nothing is sent. Later
                                        // steps (ExisteField, the import, MDN_Retorno) need the
                                        // connection open.
                                        if (!Persistencia.Conexao.Connection.Open())
                                        {
                                            Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "synccarga.zfx");
                                            r = EN_ResultAsyncTask.ALERTA_FINISH;
                                            message = "Não foi possível abrir a conexão com a base de dados após a geração do arquivo de descarga!";
                                        }
                                        else
                                        {
                                            /// PASSO 10
                                            /// Verifica se o arquivo synccarga.zfx tem informações nele. Caso nao tenha vai exibir uma mensagem e nao fará a sincronizacao, porem a equipe ficara ocupada!
                                            PublishProgress("Validando arquivo de solicitação de carga está vazio...");
                                            // The file is sent only when it exists,
                                            // LandixZFX.Identify accepts it and its length is not
                                            // zero. A file that fails Identify or is empty is
                                            // deleted; a missing file needs no delete.
                                            bool arquivoValido = false;
                                            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + "synccarga.zfx"))
                                            {
                                                FileInfo _file = new FileInfo(MDN_Diretorios.DirExportacao + "synccarga.zfx");
                                                if (!LandixZFX.Identify(MDN_Diretorios.DirExportacao + "synccarga.zfx") || _file.Length == 0)
                                                {
                                                    r = EN_ResultAsyncTask.ALERTA_FINISH;
                                                    Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "synccarga.zfx");
                                                    message = "Não existem informações no arquivo de solicitação de carga!\n\nO arquivo foi removido!";
                                                }
                                                else
                                                    arquivoValido = true;
                                            }
                                            else
                                            {
                                                r = EN_ResultAsyncTask.ALERTA_FINISH;
                                                message = "Não foi possível encontrar o arquivo de solicitação de carga!";
                                            }
                                            // Fim testar se o sync.zfx está vazio

                                            if (arquivoValido)
                                            {
                                                PublishProgress("Conectando ao servidor: " + _conexao.Servidor + " - Porta: " + _conexao.Porta + "\nUsuário: " + _conexao.UsuarioLMMC);
                                                // On failure, ConectarLogarLMMS supplies the message
                                                // through ref, so only r is set here.
                                                if (!_gauge.ConectarLogarLMMS(ref message))
                                                {
                                                    Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "synccarga.zfx");
                                                    r = EN_ResultAsyncTask.ALERTA_FINISH;
                                                }
                                                else
                                                {
                                                    PublishProgress("Enviando o arquivo de solicitação de carga ao servidor LMMS");
                                                    // The command number and codsuper go to
                                                    // ExecutaComandoLMMS. codsuper stays empty unless
                                                    // table TMVSEQP has field DSVSSM, in which case it
                                                    // takes the name from MDN_Versao.NomeComandoLdxProc.
                                                    int cmdval = 5;
                                                    string codsuper = "";
                                                    if (Persistencia.Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM"))
                                                    {
                                                        codsuper = MDN_Versao.NomeComandoLdxProc();
                                                    }

                                                    // Sends synccarga.zfx and expects the reply in
                                                    // retorno.zfx in the import folder. On failure, any
                                                    // message set by ExecutaComandoLMMS is replaced by a
                                                    // fixed text.
                                                    if (!_gauge.ExecutaComandoLMMS(cmdval, codsuper, MDN_Diretorios.DirExportacao + "synccarga.zfx", MDN_Diretorios.DirImportacao + "retorno.zfx", ref message))
                                                    {
                                                        _gauge.DesconectarDeslogarLMMS();
                                                        Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "synccarga.zfx");
                                                        message = "Não foi possível solicitar a geração da carga!\n\nTente novamente mais tarde.";
                                                        r = EN_ResultAsyncTask.ALERTA_FINISH;
                                                    }
                                                    else
                                                    {
                                                        PublishProgress("Desconectando do servidor LMMS");
                                                        _gauge.DesconectarDeslogarLMMS();
                                                        // Once the command returns, the sent file is deleted
                                                        // on the success path as well as the failure path,
                                                        // so synccarga.zfx never remains after a send.
                                                        Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "synccarga.zfx");

                                                        // A successful command without a return file is
                                                        // still reported as a failure, with a fixed message.
                                                        if (Ldx_File.Existe(MDN_Diretorios.DirImportacao + "retorno.zfx"))
                                                        {
                                                            MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga. Existe arquivo de retorno", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                                                            PublishProgress("Aguarde...\n\nO sistema está processando o arquivo de retorno da solicitação de geração da carga...");

                                                            // Imports the reply into pckdb.db3; the import fills
                                                            // message on failure. retorno.zfx is deleted only
                                                            // after a successful import, so on failure it stays
                                                            // in the import folder.
                                                            if (!_gauge.ImportaZFX(MDN_Diretorios.DirDados + "pckdb.db3", Modelo.MDN_Diretorios.DirImportacao + "retorno.zfx",
                                                               "", ref message))
                                                            {
                                                                r = EN_ResultAsyncTask.ALERTA_FINISH;
                                                            }
                                                            else
                                                            {
                                                                PublishProgress("Deletando o arquivo de solicitação de geração da carga...");//arquivorecebe
                                                                MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga. Deletando o arquivo de retorno após descarga.", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                                                Ldx_File.Deleta(MDN_Diretorios.DirImportacao + "retorno.zfx");

                                                                PublishProgress("Verificando se retorno foi montado com sucesso");

                                                                // MDN_Retorno reads the data just imported. On a
                                                                // failure reply, the message combines the server's
                                                                // text with a fixed sentence. A return code of "3"
                                                                // updates the version and return tables and yields
                                                                // the mismatch result that triggers the single
                                                                // retry. A success reply updates the return status
                                                                // table.
                                                                if (!MDN_Retorno.IsSucessoSolicitacaoCarga())
                                                                {
                                                                    MDN_GlobalVars.EscreveLogGeral("AC_SolicitarCarga. Retorno é de sucesso", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                                                                    message = MDN_Retorno.ObterMensagemRetorno() + "\n\nA geração da carga não foi solicitada.";

                                                                    if (MDN_Retorno.IdentificaRetorno() == "3")
                                                                    {
                                                                        MDN_Retorno.AtualizarTabelaVersoes();
                                                                        MDN_Retorno.AtualizarTabelaRetornoAposRetornoErro3();
                                                                        r = EN_ResultAsyncTask.ERRO_VERSAO_EQP_DIFERENTE_VERSAO_LDXPROC;
                                                                    }
                                                                    else
                                                                        r = EN_ResultAsyncTask.ALERTA_FINISH;

                                                                }
                                                                else
                                                                {
                                                                    MDN_Retorno.AtualizarTabelaStatusRetorno();

                                                                    PublishProgress("A geração da carga foi solicitada com sucesso!");
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            r = EN_ResultAsyncTask.ALERTA_FINISH;
                                                            message = "Não foi possível solicitar a geração da carga!";
                                                        }// if (Ldx_File.Existe...
                                                    }// if (!_gauge.ExecutaComandoLMMS(cmdval, codsuper, ...))
                                                } // if (!_gauge.ConectarLogarLMMS(ref message))
                                            }
                                        }// if (!Persistencia.Conexao.Connection.Open())
                                    }// Fim if (!MDN_Descarga.Descarregar(ref LdxZFX))
                                }// Fim if (!MD_Equipe.Descarregar(ref LdxZFX)) else
                            }// Fim if (!a)
                        }// Fim if (!Persistencia.Conexao.Connection.Close()) else
                    } // Fim if (!GeraGravaStatusDescarga()) else
                } // Fim if (!_conexao.ConfiguradaSemRede()) else

                // The gauge is dismissed on every path before the result is handed back, including
                // early failures such as missing settings.
                _gauge.Dismiss();
                // Element order matters: the callback reads the result code at index 0 and the
                // message at index 1.
                return new object[] { r, message };
            }


            /// <summary>
            /// Builds a discharge status record for the logged-in user's team, stamped with the
            /// current time, with an empty session. The order count comes from
            /// QuantidadePedidoDescarga(true, false). Acao is "SC" for a complete request and "SP"
            /// for any other type. The method returns whatever Gravar reports.
            /// </summary>
            private bool GeraGravaStatusDescarga()
            {
                MDN_Descarga descarga = new MDN_Descarga();
                descarga.Equipe = MDN_GlobalVars.Usuario.Equipe;
                descarga.DatProcessamento = DateTime.Now;
                descarga.QtdPedidos = MDN_GlobalVars.Usuario.Equipe.QuantidadePedidoDescarga(true, false);
                descarga.SessaoLMMS = "";

                if (_tipoSolicitacaoCarga == EN_TipoSolicitacaoCarga.COMPLETA)
                    descarga.Acao = "SC";
                else
                    descarga.Acao = "SP";

                if (!descarga.Gravar())
                    return false;
                else return true;
            }
        }

        #region Ennuns
        /// <summary>
        /// Members get the default values 0 and 1; CONFIG_CONEXAO (0) is the request code passed to
        /// StartActivityForResult and matched in the switch.
        /// </summary>
        enum EN_RequestCode
        {
            CONFIG_CONEXAO,
            RETORNO_ERRO
        }
        /// <summary>
        /// The one task ID, set on the task in SolicitarCarga and checked in
        /// OnPosPostExecuteAsyncTask.
        /// </summary>
        enum EN_IdAsyncTask
        {
            SOLICITACAO_CARGA = 0,
        }

        /// <summary>
        /// The result travels boxed inside an object array, so these values only have meaning
        /// between RunInBackground and OnPosPostExecuteAsyncTask in this class.
        /// </summary>
        enum EN_ResultAsyncTask
        {
            SUCESSO = 0,
            ALERTA_FINISH,
            ABRE_CONEXAO_ALERTA,
            ERRO_VERSAO_EQP_DIFERENTE_VERSAO_LDXPROC
        }
        #endregion
    }
}
