/*
 * Runs the order-return update. On creation it logs the module use. If a pending export file still
 * exists, the user must first send it through the unload screen; otherwise a background task
 * starts. The task pauses GPS collection, checks the connection settings and generates the update
 * file. It then connects to the server, runs a remote command that uploads the export file and
 * receives a return file, downloads envelopes, imports the return file into the local database and
 * deletes the export file. The task hands a two-element array of result code and message to
 * OnPosPostExecuteAsyncTask, which opens connection setup, the returns screen, or a closing alert.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using System.Threading;

namespace Visao
{
    [Activity(Label = "Atualizar Retornos", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]			
    public class ACN_AtualizarRetornos : ACN_Base
    {
        #region Enumeradores
        /// <summary>
        /// Request codes passed to StartActivityForResult and matched again in
        /// ProcessaActivityResult; their implicit values are 0, 1 and 2.
        /// </summary>
        enum EN_RequestCode
        {
            DESCARGA_PENDENTE,
            CONFIG_CONEXAO,
            RETORNOS,
        }

        /// <summary>
        /// Result code placed at index 0 of the array returned by RunInBackground. SUCESSO is only
        /// the starting value: every branch of RunInBackground overwrites it, and
        /// OnPosPostExecuteAsyncTask reacts only to the other three values.
        /// </summary>
        enum EN_ResultAsyncTask
        {
            SUCESSO,
            ALERTA_FINISH,
            ABRE_CONEXAO_ALERTA,
            ABRE_RETORNO
        }
        #endregion

        #region Metodos INICIALIZAÇÃO
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }
        #endregion

        #region Metodos INICIALIZAÇÃO
        /// <summary>
        /// Every child-screen result is forwarded to ProcessaActivityResult, which decides by
        /// request code whether to rerun the task or close.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }
        #endregion

        #region Metodos INICIALIZAÇÃO
        void IniciaActivity()
        {
            // The log entry is written before any check, so an opening that is later cancelled is
            // still recorded.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.ATUALIZAR_RETORNOS, ENN_AcaoDireito.EXECUTAR);
            IniciaAtualizarRetornos();	
        }
        #endregion

        #region Metodos AUXILIARES
        void IniciaAtualizarRetornos()
        {
            // The pending export file blocks the update. RunInBackground uploads this same path
            // and deletes it at the end, so its presence here means an earlier export was never
            // sent.
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao+"87654321.zfx"))
            {
                // Choosing yes opens the unload screen, whose answer returns as DESCARGA_PENDENTE.
                // Choosing no shows an alert and closes, so the update never runs while the file
                // is pending.
                Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado.\n\nDeseja enviá-lo agora?", this,
                    delegate
                    {
                        AbreDescarregar();
                    },
                    delegate
                    {
                        Ldx_AlertDialog.Alerta("Somente será possível atualizar os retornos dos pedidos após o envio do arquivo de descarga pendente!", this,
                        delegate
                        {
                            CancelaAbertura();
                        }, true, ENN_TipoAlerta.NENHUM);
                    }
                );
            }
            else
                ExecutaAtualizacaoRetornos();
        }

        void AbreDescarregar()
        {
            StartActivityForResult(typeof(ACN_Descarregar), (int)EN_RequestCode.DESCARGA_PENDENTE);
        }

        void ExecutaAtualizacaoRetornos()
        {
            // A new task instance is built on each call. The callback is assigned before Execute,
            // so the task's result array reaches OnPosPostExecuteAsyncTask.
            new AST_AtualizarRetornos(this) {OnPosPostExecute = OnPosPostExecuteAsyncTask}.Execute();
        }

        void AbreConfigurarCanexao()
        {
            // Returns as CONFIG_CONEXAO; an Ok result reruns the whole task from the GPS pause
            // onward.
            StartActivityForResult(typeof(ACN_Conexao), (int)EN_RequestCode.CONFIG_CONEXAO);
        }

        void ExibirRetornosPedidos()
        {
            // All three checks must hold before the returns screen opens. If any is false, the
            // user sees an alert and the activity closes.
            if (MDN_Retorno.ExisteStatusRetorno() && MDN_Retorno.ExisteItensRetornoFix() && MDN_Retorno.ExisteCabRetornoFix())
            {
                Intent intent = new Intent(this, typeof(ACN_Retorno));
                intent.PutExtra(ACN_Retorno.INTENT_E_IDF_STATUS, true);
                StartActivityForResult(intent, (int)EN_RequestCode.RETORNOS);
            }
            else
                Ldx_AlertDialog.Alerta("Não existe atualização de retornos!", this,
                    delegate
                    {
                        CancelaAbertura();
                    });
        }
        #endregion

        #region  Eventos AUXILIARES

        /// <summary>
        /// Receives the array built at the end of RunInBackground: index 0 is the result code,
        /// index 1 the message shown to the user.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(Int32 idAsyncTask, Object result)
        {
            // Resumes the GPS control that RunInBackground paused. This runs before the result is
            // examined, so it happens in every outcome while coletaGPS is set.
            if (MD_GlobalVars.coletaGPS != null)
                MD_GlobalVars.coletaGPS.ContinuarControle();
		
            EN_ResultAsyncTask enResultAsyncTask = (EN_ResultAsyncTask)((Object[])result)[0];
            String msg = ((Object[])result)[1].ToString();
			
            if (enResultAsyncTask == EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA)
                Ldx_AlertDialog.Alerta(msg, this, 
                        delegate	
                        {
                            AbreConfigurarCanexao();
                        }
                    );
            else if(enResultAsyncTask == EN_ResultAsyncTask.ABRE_RETORNO)
            {
                // For ABRE_RETORNO the message may report either success or failure of the return
                // status; the returns screen is attempted in both cases.
                ShowToast(msg, ToastLength.Long);
                ExibirRetornosPedidos();
            }
			
            // Written as a separate if rather than an else-if. The result values are exclusive, so
            // at most one of the three branches runs.
            if (enResultAsyncTask == EN_ResultAsyncTask.ALERTA_FINISH)
                Ldx_AlertDialog.Alerta(msg, this, 
                    delegate	
                    {
                        ShowToast("Atualização de retornos cancelada!");
                        CancelaAbertura();
                   }
                );
        }
        #endregion

        #region Metodos MANIPULAÇÃO EVENTOS
        void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Also resumes GPS here, because a child screen may return after the task has paused
            // collection.
            if (MD_GlobalVars.coletaGPS != null)
                MD_GlobalVars.coletaGPS.ContinuarControle();

            // After the unload screen, Ok starts the update task; any other result code cancels
            // and closes the activity.
            if (requestCode == (int)EN_RequestCode.DESCARGA_PENDENTE)
            {    
                if ((int)resultCode == (int)Result.Ok)
                    ExecutaAtualizacaoRetornos();
                else
                {
                    ShowToast("Atualização de retornos cancelada!");
                    CancelaAbertura();
                }
            }

            if (requestCode == (int)EN_RequestCode.CONFIG_CONEXAO)
            {
                if ((int)resultCode == (int)Result.Ok)
                    ExecutaAtualizacaoRetornos();
                else
                {
                    ShowToast("Atualização de retornos cancelada!");
                    CancelaAbertura();
                }
            }

            // When the returns screen closes, with any result code, this activity finishes with
            // Ok.
            if (requestCode == (int)EN_RequestCode.RETORNOS)
            {
                SetResult(Result.Ok);
                Finish();
            }
        }
        #endregion

        #region Classes AsyncTask

        /// <summary>
        /// Background task. Its generic parameters are an Object parameter, an Object progress
        /// value (a status string) and an Object[] result.
        /// </summary>
        public class AST_AtualizarRetornos : Ldx_AsyncTask<Object,Object,Object[]>
        {
            #region Atributos
            Context _context;
            DIN_GaugeTransmissao _gauge;
            /// <summary>
            /// Connection settings object, given to the gauge and read for the server, port and
            /// user shown in the status text.
            /// </summary>
            MDN_Conexao _conexao = new MDN_Conexao();
            #endregion

            #region Construtor
            public AST_AtualizarRetornos(Context context) : base()
            {
                _context = context;
            }
            #endregion

            #region Sobreescrita de eventos
            protected override void OnPreExecute()
            {
                // The gauge is created here, before RunInBackground runs; every later step uses it
                // to connect, send, receive and dismiss.
                _gauge = new DIN_GaugeTransmissao(_context, _conexao, "Atualizar Retornos");
                _gauge.Show();
                return;
            }

            protected override void OnProgressUpdate(Object values)
            {
                 // Each string passed to PublishProgress becomes the gauge's status line.
                 _gauge.SetTextStatus(values.ToString());
            }
            #endregion

            #region Metodos
            protected override Object[] RunInBackground(Object[] param)
            {
                String msg = "";
                EN_ResultAsyncTask enResult = EN_ResultAsyncTask.SUCESSO;

                // GPS is paused only if it is running. The loop polls once per second with no time
                // limit until EstaPausado reports true. It then finalizes GPS control and waits
                // two more seconds before any network step.
                if (MD_GlobalVars.coletaGPS != null && !MD_GlobalVars.coletaGPS.EstaPausado())
                {
                    PublishProgress("Pausando a coleta GPS");

                    MD_GlobalVars.coletaGPS.PausarControle();

                    while (!MD_GlobalVars.coletaGPS.EstaPausado())
                    {
                        Thread.Sleep(1000);
                    };

                    MD_GlobalVars.coletaGPS.FinalizaControleGPS();

                    Thread.Sleep(2000);
                }
				
                PublishProgress("Validando os dados de conexão com o servidor LMMS");
			
                // Missing connection settings skip every network step and return
                // ABRE_CONEXAO_ALERTA, which leads to the connection screen.
                if (!_conexao.ConfiguradaSemRede())
                {
                    msg = "A configuração dos dados de conexão com o servidor LMMS não foi realizada!";
                    enResult = EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA;
                }
                else
                {
                    PublishProgress("Aguarde...\nGerando arquivo para atualização dos retornos");

                    // Gerar reports its error through msg by reference; that message is logged
                    // with the module and returned for the closing alert.
                    if (! MDN_RetornoAtualizacao.Gerar(ref msg)) 
                    {
                        MDN_GlobalVars.GravaLogModulo(EN_Modulos.ATUALIZAR_RETORNOS, ENN_AcaoDireito.EXECUTAR, msg);
					
                        enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                    }
                    else 
                    {
                        PublishProgress("Conectando ao servidor: " + _conexao.Servidor + " - Porta: " + _conexao.Porta + "\nUsuário: " + _conexao.UsuarioLMMC);
                        
                        if (!_gauge.ConectarLogarLMMS(ref msg))
                            enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                        else
                        {
                            PublishProgress("Enviando o arquivo de descarga para atualização de retornos ao servidor LMMS");

                            // Defaults to function id 5 and the command text atualret. The command
                            // name is replaced by MDN_Versao.NomeComandoLdxProc only when column
                            // DSVSSM exists in table TMVSEQP and the standard-command flag is set.
                            Int32 nIdFuncLdxProc = 5;
                            String msgComando = "atualret";

                            if((Persistencia.Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM")) && (MD_GlobalVars.IdfUtilizaComandosPadraoLdxProc))
                                msgComando = MDN_Versao.NomeComandoLdxProc();

                            // Uploads the export file and expects the reply at retorno.zfx in the
                            // import directory. On failure it disconnects at once and replaces msg
                            // with a generic error.
                            if (!_gauge.ExecutaComandoLMMS(nIdFuncLdxProc, msgComando, MDN_Diretorios.DirExportacao+"87654321.zfx" , MDN_Diretorios.DirImportacao+"retorno.zfx", ref msg))
                            {
                                _gauge.DesconectarDeslogarLMMS();

                                msg = "Erro ao enviar ou processar arquivo para atualização de retornos!";
						
                                enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                            }
                            else
                            {
                                PublishProgress("Baixando envelopes do LMMS");

                                Int32 contEnvBaixado = 0;
                                // The envelope download's outcome does not change enResult; the
                                // flow continues to disconnect and load headers regardless.
                                _gauge.BaixarEnvelopesLMMS(ref msg, ref contEnvBaixado);

                                PublishProgress("Desconectando do servidor LMMS");
								
                                _gauge.DesconectarDeslogarLMMS();
								
                                MDN_Envelope.CarregarCabecalhosParaBanco(MDN_Diretorios.DirEnviados);
								
                                // Whether the update succeeded is decided by the presence of the
                                // return file, not by the command result alone.
                                if (Ldx_File.Existe(MDN_Diretorios.DirImportacao+"retorno.zfx"))
                                {
                                    MDN_GlobalVars.EscreveLogGeral("ACN_AtualizarRetornos. Existe arquivo de retorno", Ldx_Log.EN_NiveisLog.DETALHADO);
									
                                    PublishProgress("Aguarde...\n\nO sistema está processando o arquivo de retorno");

                                    // Imports the return file into the local database file
                                    // pckdb.db3. If the import fails, the return file is not
                                    // deleted.
                                    if (!_gauge.ImportaZFX(MDN_Diretorios.DirDados+"pckdb.db3", MDN_Diretorios.DirImportacao+"retorno.zfx", "", ref msg))
                                        enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                                    else
                                    {
                                        PublishProgress("Deletando o arquivo de retorno");
										
                                        MDN_GlobalVars.EscreveLogGeral("ACN_AtualizarRetornos. Deletando o arquivo de retorno após descarga.", Ldx_Log.EN_NiveisLog.DETALHADO); 
                                        Ldx_File.Deleta(MDN_Diretorios.DirImportacao+"retorno.zfx");
										
                                        PublishProgress("Validando status do retorno");

                                        // On a success status the return tables are updated.
                                        // Either way the result is ABRE_RETORNO, so the user gets
                                        // a toast and the returns screen check.
                                        if (MDN_Retorno.IsSucesso())
                                        {
                                            MDN_GlobalVars.EscreveLogGeral("ACN_AtualizarRetornos. Retorno é de sucesso", Ldx_Log.EN_NiveisLog.DETALHADO);

                                            PublishProgress("A busca de retornos dos pedidos foi realizada com sucesso");

                                            msg = "A busca de retornos dos pedidos foi realizada com sucesso!";

                                            MDN_Retorno.AtualizarTabelasRetorno();
                                        }
                                        else
                                        {
                                            PublishProgress("Houve falha na atualização dos restornos");
												
                                            msg = "Houve falha na atualização dos restornos!";
                                        }

                                        enResult = EN_ResultAsyncTask.ABRE_RETORNO;
                                    }
                                }
                                else
                                {
                                    PublishProgress("Atenção...\n\nO arquivo de retorno não foi recebido corretamente");

                                    msg = "Atenção: O arquivo de retorno não foi recebido corretamente!";

                                    enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                                }
                            }
                        }
                    }
                }
			
                // Runs after every branch, including configuration and connection failures, so the
                // next opening will not ask to send a pending file.
                if (Ldx_File.Existe(MDN_Diretorios.DirExportacao+"87654321.zfx"))
                    Ldx_File.Deleta(MDN_Diretorios.DirExportacao+"87654321.zfx");
			
                // The gauge is closed before the result array is returned.
                _gauge.Dismiss();
			
                return new Object[] {enResult, msg};
            }
            #endregion
        }
    }
    #endregion
}
