/*
 * Drives the end-of-day upload ("descarga") from an Android screen: it either generates the upload
 * file or, if one already exists, sends it to the server and processes the returned file. A nested
 * background task does both jobs, picking its branch from its ID, and hands back a two-element
 * array of outcome code and message. The activity turns each outcome into a dialog, a retry, or a
 * follow-up screen, and the screens' results come back through request codes. GPS collection is
 * paused inside the task and resumed by the activity on each cancel path or once sending ends.
 * Generation always chains into sending, and a send may chain into one resend.
 */
using System;
using System.IO;
using System.Landix;
using System.Threading;
using lmmcwrp;
using Android.App;
using Android.Content;
using Modelo;
using Persistencia;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

namespace Visao
{
    /// <summary>
    /// Portrait is fixed, and orientation or screen-size changes are declared as handled, so
    /// Android does not recreate the activity and lose the running task or its dialogs.
    /// </summary>
    [Activity(Label = "Descarregar", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_Descarregar : ACN_Base
    {
        /// <summary>
        /// Optional intent extra with the path of the upload file; when absent, a default file in
        /// the export directory is used.
        /// </summary>
        public const string INTENT_E_PATH_DSG = "com.landix.flex.ACN_Descarregar.INTENT_E_PATH_DSG";
        /// <summary>
        /// Optional intent extra with the path where the server's return file is expected; when
        /// absent, retorno.zfx in the import directory is used.
        /// </summary>
        public const string INTENT_E_PATH_DSG_RET = "com.landix.flex.ACN_Descarregar.INTENT_E_PATH_DSG_RET";

        /// <summary>
        /// Passed to the task as its ID; selects the generate branch or the send branch in
        /// RunInBackground and in OnPosPostExecuteAsyncTask.
        /// </summary>
        private enum EN_IdAsyncTask
        {
            GERAR,
            ENVIAR
        }

        /// <summary>
        /// Outcome codes placed at index 0 of the task's result array; OnPosPostExecuteAsyncTask
        /// maps each one to a UI reaction.
        /// </summary>
        private enum EN_ResultAsyncTask
        {
            SUCESSO,
            ALERTA_FINISH,
            CONFIRMA_BACKUP,
            ABRE_CONEXAO_ALERTA,
            ABRE_RETORNO,
            ENVIA_ENVELOPES,
            REENVIA_DESCARGA,
        }

        /// <summary>
        /// Request codes for StartActivityForResult, dispatched again in ProcessaActivityResult.
        /// </summary>
        private enum EN_RequestCode
        {
            BACKUP,
            CONFIG_CONEXAO,
            RETORNO_ERRO,
            RETORNO_TOTAL
        }

        /// <summary>
        /// Background task that runs generation or sending, chosen by ID. Execute takes three
        /// parameters in order: upload path, return path, and an int attempt counter. The result is
        /// always the array { EN_ResultAsyncTask, message string }.
        /// </summary>
        public class AST_ValidaGeraEnviaDescarga : Ldx_AsyncTask<
            Object,
            Object,
            object[]>
        {
            /// <summary>
            /// Context used only to build the progress gauge dialog.
            /// </summary>
            Android.Content.Context _context;
            DIN_GaugeTransmissao _gauge;
            /// <summary>
            /// One connection object is shared by the send gauge and the configuration check, so
            /// the server, port and user shown in progress are the ones the gauge connects with.
            /// </summary>
            MDN_Conexao _conexao = new MDN_Conexao();

            public AST_ValidaGeraEnviaDescarga(Android.Content.Context context)
            {
                _context = context;
            }

            /// <summary>
            /// Builds the gauge before the background work starts. Sending gets a gauge bound to
            /// the connection, because it later connects and runs server commands through it.
            /// Generation gets a plain status gauge.
            /// </summary>
            protected override void OnPreExecute()
            {
                if (ID == (int)EN_IdAsyncTask.ENVIAR)
                {
                    _gauge = new DIN_GaugeTransmissao(_context, _conexao, "Enviar Descarga");
                }
                else if (ID == (int)EN_IdAsyncTask.GERAR)
                {
                    _gauge = new DIN_GaugeTransmissao(_context, "Gerar Descarga");
                }
                _gauge.Show();
            }

            /// <summary>
            /// Each PublishProgress string from the background work is shown as the gauge status
            /// text.
            /// </summary>
            protected override void OnProgressUpdate(Object values)
            {
                _gauge.SetTextStatus(values.ToString());
            }

            /// <summary>
            /// Runs off the UI thread. Each failure sets result and msgTemp and skips the later
            /// steps through nested else branches. Execution always reaches the gauge dismissal and
            /// the return of { result, msgTemp }.
            /// </summary>
            protected override object[] RunInBackground(object[] param)
            {
                string msgTemp = "";
                // Defaults to 1, which blocks the version-mismatch resend unless the caller passes
                // 0.
                int tentativas = 1; 
                EN_ResultAsyncTask result = EN_ResultAsyncTask.SUCESSO;

                // Para o GPS caso esteja executando
                if (MD_GlobalVars.coletaGPS != null && !MD_GlobalVars.coletaGPS.EstaPausado())
                {
                    // GPS is paused before any file or database work. The loop polls once per
                    // second until the collector reports paused, then finalizes it and waits two
                    // more seconds. A send that follows a generation finds it already paused and
                    // skips this block.
                    PublishProgress("Pausando a coleta GPS");
                    MD_GlobalVars.coletaGPS.PausarControle();
                    while (!MD_GlobalVars.coletaGPS.EstaPausado())
                    {
                        Thread.Sleep(1000);
                    }
                    MD_GlobalVars.coletaGPS.FinalizaControleGPS();
                    Thread.Sleep(2000);
                }

                string pathArqDescarga = param[0].ToString();
                string pathArqRetorno = param[1].ToString();
                // The caller passes a boxed int here. The first send passes 0 and every later call
                // passes a value of 1 or more.
                if (param[2] != null)
                    tentativas = (int)param[2];

                if (ID == (int)EN_IdAsyncTask.GERAR)
                {
                    PublishProgress("Validando/Gerando backup da base de dados");
                    // Generation continues only after the backup checks pass. A false return
                    // leaves result and msgTemp as ValidaGeraBackup set them, so the activity can
                    // offer backup configuration or abort.
                    if (ValidaGeraBackup(ref result, ref msgTemp))
                    {
                        PublishProgress("Removendo pedidos transmitidos e vencidos");
                        // Removes transmitted and expired orders before the file is written, so
                        // they are not included in the upload.
                        MDN_GlobalVars.Usuario.Equipe.RemoverPedidosTransmitidos();
                        PublishProgress("Aguarde...\n\nGerando o arquivo de descarga");                        
                        // gera o arquivo de descarga
                        if (!MD_DescargaDiaria.Gerar(pathArqDescarga, ref msgTemp))
                        {                          
                             // Generation failure keeps the message from Gerar and finishes with
                             // an alert. On success result stays SUCESSO, which the activity turns
                             // into a send.
                             result = EN_ResultAsyncTask.ALERTA_FINISH;
                        }
                    }
                }
                else if (ID == (int)EN_IdAsyncTask.ENVIAR)
                {
                    // verifica se o arq. descarga existe e se tem informação
                    PublishProgress("Validando descarga vazia");
                    // A missing upload file aborts the send with an alert and nothing is deleted.
                    if (!System.Landix.Ldx_File.Existe(pathArqDescarga))
                    { 
                        result = EN_ResultAsyncTask.ALERTA_FINISH;
                        msgTemp = "Não foi possível encontrar o arquivo de descarga!";
                    }
                    else
                    {
                        FileInfo arqDescarga = new FileInfo(pathArqDescarga);
                        // A file that is not recognised in the expected compressed format, or is
                        // zero bytes long, is deleted so the next opening of this screen generates
                        // a fresh one.
                        if (!LandixZFX.Identify(pathArqDescarga) || arqDescarga.Length == 0)
                        {
                            result = EN_ResultAsyncTask.ALERTA_FINISH;
                            System.Landix.Ldx_File.Deleta(pathArqDescarga);
                            msgTemp = "Não existem informações na descarga!\n\nO arquivo foi removido!";
                        }
                        else
                        {
                            PublishProgress("Validando os dados de conexão com o servidor LMMS");
                            // verifica se os dados de conexão foram configurados e conecta no servidor
                            if (!_conexao.ConfiguradaSemRede())
                            {
                                msgTemp = "A configuração dos dados de conexão com o servidor LMMS não foi realizada!";
                                result = EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA;
                            }
                            else 
                            {
                                PublishProgress("Conectando ao servidor: " + _conexao.Servidor + " - Porta: " + _conexao.Porta + "\nUsuário: " + _conexao.UsuarioLMMC);
                                // A failed connect or login keeps the message from the gauge and
                                // ends without sending.
                                if (!_gauge.ConectarLogarLMMS(ref msgTemp))
                                {
                                    result = EN_ResultAsyncTask.ALERTA_FINISH;
                                }
                                else
                                {                         
                                    PublishProgress("Enviando o arquivo de descarga ao servidor LMMS");
                                    // envia o arquivo de descarga ao LMMS
                                    int funcao = (int)EN_ComandoLMMS.DESCARGA;
                                    // The envelope name defaults to "descarga". When TMVSEQP has a
                                    // DSVSSM column, it is replaced by the DSCDSG value stored for
                                    // the team's version. Single quotes in the version are doubled
                                    // for the SQL literal, and a null version becomes an empty
                                    // string.
                                    string nomeEnvelope = "descarga";
                                    if (Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM"))
                                        nomeEnvelope = new MDN_Versao().RetrieveALL("DSCDSG", "WHERE DSVSSM = '" + ("" + MDN_GlobalVars.Usuario.Equipe.Versao).Replace("'", "''") + "' ").FieldByName("DSCDSG").AsString;
                                    // On failure the session is closed here, because the later
                                    // disconnect step is only reached on success. The server
                                    // message is replaced by a fixed prompt to resend.
                                    if (!_gauge.ExecutaComandoLMMS(funcao, nomeEnvelope, pathArqDescarga, pathArqRetorno, ref msgTemp))
                                    {
                                        _gauge.DesconectarDeslogarLMMS();
                                        msgTemp = "Erro ao enviar ou processar descarga na retaguarda.\n\nEnvie o arquivo novamente!";
                                        result = EN_ResultAsyncTask.ALERTA_FINISH;
                                    }
                                    else
                                    {
                                        PublishProgress("Enviando mensagens ao servidor LMMS");
                                        // enviar mensagens da central que não foram enviadas
                                        int envioOk = 0;
                                        int envioTotal = 0;
                                        // A failure to send pending messages is only reported as
                                        // progress. It does not change result, so the upload is
                                        // still treated as sent.
                                        if (!_gauge.EnviarEnvelopesLMMS(ref msgTemp, ref envioOk, ref envioTotal))
                                        {
                                            PublishProgress("Não foi possível enviar todas as mensagens ao LMMS.\n" + msgTemp);
                                        }

                                        PublishProgress("Baixando envelopes do LMMS");
                                        // baixa os envelopes existentes
                                        int qtdeEnvs = 0;
                                        // Downloads the server's waiting envelopes in the same
                                        // session, before disconnecting. The count and any message
                                        // are not checked.
                                        _gauge.BaixarEnvelopesLMMS(ref msgTemp, ref qtdeEnvs);

                                        PublishProgress("Desconectando do servidor LMMS");
                                        // desconecta
                                        _gauge.DesconectarDeslogarLMMS();

                                        // Loads the headers of the envelopes in the sent-items
                                        // directory into the database after the session ends.
                                        MDN_Envelope.CarregarCabecalhosParaBanco(MDN_Diretorios.DirEnviados);
                                        // retorno
                                        if (System.Landix.Ldx_File.Existe(pathArqRetorno))
                                        {
                                            PublishProgress("Aguarde...\n\nO sistema está processando o arquivo de retorno");                                            
                                            MDN_GlobalVars.EscreveLogGeral("ACN_Descarregar. Existe arquivo de retorno", Ldx_Log.EN_NiveisLog.DETALHADO);
                                            // Imports the return file into pckdb.db3 in the data
                                            // directory. Import failure keeps both files in place
                                            // and ends with an alert.
                                            if (!_gauge.ImportaZFX(MDN_Diretorios.DirDados + "pckdb.db3", pathArqRetorno, "", ref msgTemp))
                                            {
                                                result = EN_ResultAsyncTask.ALERTA_FINISH;
                                            }
                                            else
                                            {
                                                PublishProgress("Deletando o arquivo de retorno");
                                                MDN_GlobalVars.EscreveLogGeral("ACN_Descarregar. Deletando o arquivo de retorno após descarga.", Ldx_Log.EN_NiveisLog.DETALHADO);
                                                // deleta o arq. de retorno
                                                System.Landix.Ldx_File.Deleta(pathArqRetorno);

                                                PublishProgress("Validando status do retorno");
                                                // se o retorno for de sucesso atualiza os pedidos para transmitido
                                                if (MDN_Retorno.IsSucesso())
                                                {
                                                    MDN_GlobalVars.EscreveLogGeral("ACN_Descarregar. Retorno é de sucesso", Ldx_Log.EN_NiveisLog.DETALHADO);
                                                    // Deleta o arquivo de envio
                                                    if (System.Landix.Ldx_File.Existe(pathArqDescarga))
                                                        System.Landix.Ldx_File.Deleta(pathArqDescarga);
                                                    PublishProgress("Atualizando status dos pedidos transmitidos");
                                                    MD_Pedido.SetaPedidosTransmitidos();
                                                    PublishProgress("Atualizando os dados das tabelas de retorno");
                                                    MDN_Retorno.AtualizarTabelaStatusRetorno();
                                                    MDN_Retorno.AtualizarTabelasRetorno();
                                                    PublishProgress("A transmissão e o processamento da descarga foram realizados com sucesso");
                                                    msgTemp = "A transmissão e o processamento da descarga foram realizados com sucesso!";
                                                    result = EN_ResultAsyncTask.ENVIA_ENVELOPES; 
                                                }
                                                else
                                                {
                                                    PublishProgress("Verificando status do retorno");
                                                    // Se versão for diferente, baixa as versões do SSM e executa o envio novamente
                                                    if (MDN_Retorno.IdentificaRetorno() == "3" && tentativas == 0)
                                                    {
                                                        PublishProgress("Versão da equipe diferente da versão do LdxProc, será efetuado nova tentativa de descarga");
                                                        MDN_Retorno.AtualizarTabelaVersoes();
                                                        PublishProgress("Atualizou os dados da tabela de versões para nova tentativa de descarga");
                                                        result = EN_ResultAsyncTask.REENVIA_DESCARGA;
                                                    }
                                                    else
                                                    {
                                                        // Any other unsuccessful return updates only the
                                                        // status table and asks the activity to show the
                                                        // return details. The upload file is kept, so it can
                                                        // be sent again.
                                                        PublishProgress("Atualizando os dados das tabelas de retorno");
                                                        MDN_Retorno.AtualizarTabelaStatusRetorno();
                                                        PublishProgress("A descarga foi transmitida mas não foi processada com sucesso");
                                                        msgTemp = "A descarga foi transmitida mas não foi processada com sucesso!";
                                                        result = EN_ResultAsyncTask.ABRE_RETORNO;
                                                    }                                                    
                                                }
                                            }
                                        }
                                        else
                                        {
                                            PublishProgress("Atenção...\n\nO arquivo de retorno não foi recebido corretamente");
                                            msgTemp = "Atenção: O arquivo de retorno não foi recebido corretamente!";
                                            result = EN_ResultAsyncTask.ALERTA_FINISH;                                            
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Closes the gauge on every path before the outcome goes back to the activity.
                _gauge.Dismiss();
                return new object[] { result, msgTemp };
            }

            /// <summary>
            /// Realiza uma validação do caminho configurado para o backup
            /// </summary>
            /// <returns></returns>
            private bool ValidaGeraBackup(ref EN_ResultAsyncTask result, ref string msgTemp)
            {
                string pathBackup = MDN_Diretorios.DirBackupBD;
                if (pathBackup.Trim().Length <= 0)
                {
                    msgTemp = "O caminho para o backup de dados não está configurado.\nDeseja configurá-lo?";
                    result = EN_ResultAsyncTask.CONFIRMA_BACKUP;
                    return false;
                }
                if (!Ldx_Diretorio.Existe(pathBackup.Trim()))
                {
                    msgTemp = "O diretório para o backup de dados não existe.\nDeseja criá-lo?";
                    result = EN_ResultAsyncTask.CONFIRMA_BACKUP;
                    return false;
                }
                try
                {
                    // The configured directory is passed untrimmed here, while the checks above
                    // tested the trimmed value.
                    if (!MDN_GlobalVars.RealizaBackupBancoDados(MDN_Diretorios.DirBackupBD))
                    {
                        msgTemp = "Erro ao realizar backup!\nO disco pode estar cheio ou o arquivo está em uso por outro aplicativo.";
                        result = EN_ResultAsyncTask.ALERTA_FINISH;
                        return false;
                    }
                }
                catch
                {
                    // After an exception during the backup, the shared database connection is
                    // reopened if it is found closed, so the following work in the app can still
                    // reach the database.
                    if (!Conexao.Connection.IsOpen)
                    {
                        Conexao.Connection.Open();
                    }
                    msgTemp = "Erro ao realizar backup da base de dados!\nO disco pode estar cheio ou não foi possível acessar o diretório configurado para salvar o backup.";
                    result = EN_ResultAsyncTask.ALERTA_FINISH;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Number of sends started by this activity. Passed as the task's attempt counter, so only
        /// the first send can request the version-mismatch resend.
        /// </summary>
        int _countDescarregar;
        /// <summary>
        /// Upload file path, fixed at start-up. Its existence decides between generating and
        /// sending, and later the result returned to the caller.
        /// </summary>
        string _pathArqDescarga;
        string _pathArqRetorno;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.IniciaActivity();
        }

        /// <summary>
        /// Result handling is kept in ProcessaActivityResult so every request code is handled in
        /// one place.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            this.ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Inicializa valores da Activity
        /// </summary>
        private void IniciaActivity()
        {
            // Records that the module was run before any work starts.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.DESCARREGAR, ENN_AcaoDireito.EXECUTAR);            
            _countDescarregar = 0;

            if (Intent.HasExtra(INTENT_E_PATH_DSG))
                _pathArqDescarga = Intent.GetStringExtra(INTENT_E_PATH_DSG);
            else                
                _pathArqDescarga = MDN_Diretorios.DirExportacao + "87654321.zfx";

            if (Intent.HasExtra(INTENT_E_PATH_DSG_RET))
                _pathArqRetorno = Intent.GetStringExtra(INTENT_E_PATH_DSG_RET);
            else
                _pathArqRetorno = MDN_Diretorios.DirImportacao + "retorno.zfx";

            // An upload file left from an earlier run is sent as is instead of regenerating it.
            // Otherwise generation runs first and chains into sending.
            if (Ldx_File.Existe(_pathArqDescarga))            
				this.ExecutaEnviarDescarga();            
            else            
                this.ExecutaGerarDescarga();            
        }

        /// <summary>
        /// Executa Task
        /// </summary>
        private void ExecutaGerarDescarga()
        {
            var task = new AST_ValidaGeraEnviaDescarga(this);
            task.ID = (int)EN_IdAsyncTask.GERAR;
            task.OnPosPostExecute = this.OnPosPostExecuteAsyncTask;
			// The attempt value here is not used by the generate branch, since only the send
			// branch reads tentativas.
			task.Execute(_pathArqDescarga, _pathArqRetorno, 1);
        }

        /// <summary>
        /// Executa Task
        /// </summary>
        private void ExecutaEnviarDescarga()
        {
            var task = new AST_ValidaGeraEnviaDescarga(this);
			task.ID = (int)EN_IdAsyncTask.ENVIAR;
            task.OnPosPostExecute = this.OnPosPostExecuteAsyncTask;
            // The current count is passed before incrementing. The first send gets 0 and every
            // later send, whether a resend or a send after connection setup, gets 1 or more.
            task.Execute(_pathArqDescarga, _pathArqRetorno, _countDescarregar);

            _countDescarregar++;
        }

        /// <summary>
        /// Abre tela de execução do Backup
        /// </summary>
        private void AbreConfigurarBackup()
        {
            // The backup screen's result returns as BACKUP. An OK result re-runs generation, which
            // checks the backup path again.
            StartActivityForResult(typeof(ACN_Backup), (int)EN_RequestCode.BACKUP);
        }

        /// <summary>
        /// Abre tela da Retorno de ERROS da Descarga
        /// </summary>
        private void AbreRetorno()
        {
            // The error screen opens only when the status return table exists and the return code
            // is "0". Its closing leads on to the totals screen through RETORNO_ERRO. Every other
            // case goes straight to the totals.
            if (Conexao.Connection.ExistTable("TMVSSTSRETORNO") && MDN_Retorno.IdentificaRetorno() == "0")
            {
                Intent intent = new Intent(this, typeof(ACN_RetornoErro));
                intent.PutExtra("com.landix.flex.ACN_RetornoErro.INTENT_E_COD_RETORNO", MDN_Retorno.IdentificaRetorno());
                intent.PutExtra("com.landix.flex.ACN_RetornoErro.INTENT_E_MSG_RETORNO", MDN_Retorno.ObterMensagemRetorno());
                StartActivityForResult(intent, (int)EN_RequestCode.RETORNO_ERRO);
            }
            else
            {
                this.AbreRetornoTotalizacoes();
            }
            
        }

        /// <summary>
        /// Abre tela da Retorno dos Totalizadores da Descarga
        /// </summary>
        private void AbreRetornoTotalizacoes()
        {
            // With the fixed-layout status table present, the totals screen opens for a result,
            // and its closing finishes this activity through RETORNO_TOTAL.
            if (Conexao.Connection.ExistTable("TMVSSTSRETORNOFIX"))
            {
                this.StartActivityForResult(typeof(ACN_RetornoTotalizacoes), (int)EN_RequestCode.RETORNO_TOTAL);
                return;
            }
            // When no status rows and no fixed-layout rows exist, or only a success status exists
            // without fixed-layout rows, an alert is shown and the activity stays open.
            if (!MDN_Retorno.ExisteStatusRetorno() && !MDN_Retorno.ExisteItensRetornoFix() && !MDN_Retorno.ExisteCabRetornoFix())
            {
                Ldx_AlertDialog.Alerta("Não existem dados para visualizar o retorno!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            if (MDN_Retorno.ExisteStatusRetornoSucesso() && !MDN_Retorno.ExisteItensRetornoFix() && !MDN_Retorno.ExisteCabRetornoFix())
            {
                Ldx_AlertDialog.Alerta("Não existem dados para visualizar o retorno!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            // This screen is started without a request code, so its closing does not trigger
            // RETORNO_TOTAL and this activity does not finish by itself.
            Intent intent = new Intent(this, typeof(ACN_Retorno));
            intent.PutExtra("com.landix.flex.ACN_Retorno.INTENT_E_IDF_STATUS", true);
            this.StartActivity(intent);
        }

        /// <summary>
        /// Abre a configuração de conexão
        /// </summary>
        private void AbreConfigurarCanexao()
        {
            // The settings screen's result returns as CONFIG_CONEXAO. An OK result resends, with
            // an attempt count that no longer allows the version resend.
            StartActivityForResult(typeof(ACN_Conexao), (int)EN_RequestCode.CONFIG_CONEXAO);
        }

        /// <summary>
        /// Receives the task's { outcome, message } array on the UI thread and chooses the next
        /// step. For generation, only SUCESSO continues to sending. The alert and cancel paths
        /// resume GPS, because the pause from the background work would otherwise stay in effect.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            EN_ResultAsyncTask r = (EN_ResultAsyncTask)((object[])result)[0];
            string msgTemp = ((object[])result)[1].ToString();

            if (idAsyncTask == (int)EN_IdAsyncTask.GERAR)
            {
                if (r == EN_ResultAsyncTask.ALERTA_FINISH)
                {
                    // alerta simples
                    Ldx_AlertDialog.Alerta(msgTemp, this, (object sender, System.EventArgs e) =>
                    {
                        ShowToast("Descarga cancelada!", ToastLength.Short);
                        CancelaAbertura();

                        if (MD_GlobalVars.coletaGPS != null)
                            MD_GlobalVars.coletaGPS.ContinuarControle();

                    }, false, ENN_TipoAlerta.NENHUM);
                }
                else if (r == EN_ResultAsyncTask.CONFIRMA_BACKUP)
                {
                    // confirma configurar backup
                    Ldx_AlertDialog.Confirmar(msgTemp, this, (object sender, System.EventArgs e) =>
                    {
                        this.AbreConfigurarBackup();
                    }, (object sender, System.EventArgs e) =>
                    {
                        ShowToast("Descarga cancelada!", ToastLength.Short);
                        CancelaAbertura();

                        if (MD_GlobalVars.coletaGPS != null)
                            MD_GlobalVars.coletaGPS.ContinuarControle();

                    }, false);
                }
                else if (r == EN_ResultAsyncTask.SUCESSO)
                {
                    // GPS is left paused here, because the send task that follows needs it
                    // stopped.
                    ExecutaEnviarDescarga();
                }
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.ENVIAR)
            {
                // Every send outcome resumes GPS first. A later generic-envelope send pauses it
                // again when media files are waiting.
                if (MD_GlobalVars.coletaGPS != null)
                    MD_GlobalVars.coletaGPS.ContinuarControle();

                if (r == EN_ResultAsyncTask.ALERTA_FINISH)
                {
                    // alerta simples
                    Ldx_AlertDialog.Alerta(msgTemp, this, (object sender, System.EventArgs e) =>
                    {
                        ShowToast("Descarga cancelada!", ToastLength.Short);
                        CancelaAbertura();
                      
                    }, false, ENN_TipoAlerta.NENHUM);
                }
                else if (r == EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA)
                {
                    // alerta simples
                    Ldx_AlertDialog.Alerta(msgTemp, this, (object sender, System.EventArgs e) =>
                    {
                        AbreConfigurarCanexao();

                    }, false, ENN_TipoAlerta.NENHUM);
                }
                else if (r == EN_ResultAsyncTask.ABRE_RETORNO)
                {
                    // alerta simples
                    Ldx_AlertDialog.Alerta(msgTemp, this, (object sender, System.EventArgs e) =>
                    {
                        AbreRetorno();
                    }, false, ENN_TipoAlerta.NENHUM);
                }
                else if (r == EN_ResultAsyncTask.ENVIA_ENVELOPES)
                {
                    // alerta simples
                    Ldx_AlertDialog.Alerta(msgTemp, this, (object sender, System.EventArgs e) =>
                    {
                        // When .lme media files are waiting in the envelope directory, GPS is
                        // paused again in a background task before the generic envelopes are sent.
                        // Otherwise they are sent at once.
                        if (Directory.GetFiles(MDN_Diretorios.DirMidia_Envproc, "*.lme").Length > 0)
                        {
                            PausarGPS();
                        }
                        else
                        {
                            EnviaEnvelopesGenericos();
                        }
                    }, false, ENN_TipoAlerta.NENHUM);
                }
                else if (r == EN_ResultAsyncTask.REENVIA_DESCARGA)
                {
                    // Resends right away with the incremented counter, so a second version
                    // mismatch cannot loop.
                    ExecutaEnviarDescarga();
                }
            }
        }

        /// <summary>
        /// Runs PausaGPS in a generic task with a progress dialog. When it finishes,
        /// OnPosPostExecutePausaGPS sends the generic envelopes.
        /// </summary>
        private void PausarGPS()
        {            
            var task = new AST_Generica();
            task.Context = this;
            task.ExibeProgressDialog = true;
            task.MsgProgressDialog = "Pausando a coleta GPS";
            task.MetodoExecucao = this.PausaGPS;
            task.OnPosPostExecute = this.OnPosPostExecutePausaGPS;
            task.Execute();
        }

        /// <summary>
        /// Same pause sequence as in the background task: poll each second until paused, finalize,
        /// wait two seconds. It always returns true.
        /// </summary>
        private object PausaGPS(object[] param)
        {
            if (MD_GlobalVars.coletaGPS != null && !MD_GlobalVars.coletaGPS.EstaPausado())
            {
                MD_GlobalVars.coletaGPS.PausarControle();
                while (!MD_GlobalVars.coletaGPS.EstaPausado())
                {
                    Thread.Sleep(1000);
                }
                MD_GlobalVars.coletaGPS.FinalizaControleGPS();
                Thread.Sleep(2000);
            }
            return true;
        }

        private void OnPosPostExecutePausaGPS(int idAsyncTask, object result)
        {            
            EnviaEnvelopesGenericos();
        }

        /// <summary>
        /// Sends generic envelopes on a new thread, then switches back to the UI thread to close
        /// the gauge, resume GPS, and show a summary. Dismissing the summary opens the return
        /// screens.
        /// </summary>
        private void EnviaEnvelopesGenericos()
        {
            MDN_Conexao _conexao = new MDN_Conexao();
            DIN_GaugeTransmissao gaugeTransmicao = new DIN_GaugeTransmissao(this, _conexao, "Enviando envelopes genéricos");
            gaugeTransmicao.Show();
            new Thread(() =>
            {
                string msgTemp = "";
                int envioTotal = 0;
                int envioOk = 0;
                bool result = gaugeTransmicao.EnviaEnvelopesGenericos(ref msgTemp, ref envioTotal, ref envioOk);
                RunOnUiThread(() =>
                {
                    gaugeTransmicao.Dismiss();
                    gaugeTransmicao.Dispose();
                    string msgFim = "";
                    // A failed call shows the gauge's own message. Otherwise the counts pick the
                    // text: equal counts, including 0 of 0, mean all were sent. With 3 of 5 sent
                    // the text is the partial one, and with 0 of 5 it is the none-sent one.
                    if (!result)
                        msgFim = msgTemp;
                    else if (envioOk == envioTotal)
                        msgFim = "Todos os envelopes foram enviados para o LMMS com sucesso.";
                    else if (envioOk > 0)
                        msgFim = "Não foi possível enviar todos os envelopes para o LMMS.";
                    else
                        msgFim = "Nenhum envelope foi enviado ao LMMS. Verifique os dados de conexão.";
                    if (MD_GlobalVars.coletaGPS != null)
                        MD_GlobalVars.coletaGPS.ContinuarControle();
                    // alerta simples
                    Ldx_AlertDialog.Alerta(msgFim, this, (object sender, System.EventArgs e) =>
                    {
                        AbreRetorno();
                    }, false, ENN_TipoAlerta.NENHUM);
                });
            }).Start();
        }

        /// <summary>
        /// Trata o resultado das Activities chamadas
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="resultCode"></param>
        /// <param name="data"></param>
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Request codes come back as ints and are compared with the enum values used when each
            // screen was started.
            if (requestCode == (int)EN_RequestCode.BACKUP)
            {
                if (resultCode == Result.Ok)                
                    this.ExecutaGerarDescarga();                
                else
                {
                    ShowToast("Descarga cancelada!", ToastLength.Short);
                    CancelaAbertura();

                    // A backup cancel happens after generation paused GPS, so GPS is resumed here.
                    // A connection cancel does not need this, because the send outcome already
                    // resumed it.
                    if (MD_GlobalVars.coletaGPS != null)
                        MD_GlobalVars.coletaGPS.ContinuarControle();
                }
            }
            else if (requestCode == (int)EN_RequestCode.CONFIG_CONEXAO)
            {
                if (resultCode == Result.Ok)
                    ExecutaEnviarDescarga();
                else
                {
                    ShowToast("Descarga cancelada!", ToastLength.Short);
                    CancelaAbertura();
                }
            }
            else if (requestCode == (int)EN_RequestCode.RETORNO_ERRO)
            { 
                this.AbreRetornoTotalizacoes();
            }
            else if (requestCode == (int)EN_RequestCode.RETORNO_TOTAL) 
            {
                // Signals the caller through the activity result. The upload file still exists
                // unless the server confirmed success, so its presence gives Canceled and its
                // absence gives Ok.
                if (System.Landix.Ldx_File.Existe(_pathArqDescarga))
                    SetResult(Result.Canceled);
                else
                    SetResult(Result.Ok);
                this.Finish();             
            }
        }
    }
}
