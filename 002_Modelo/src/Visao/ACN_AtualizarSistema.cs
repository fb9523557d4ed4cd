/*
 * Downloads an update package, named by the INTENT_E_FILE extra, from the server into the
 * memory-card directory, unzips it and hands the extracted file to the Android package installer.
 * OnCreate checks the card and directory, deletes any old copy and starts AST_BuscarAtualizacao.
 * That task pauses GPS, checks connection settings, connects, confirms the file exists, optionally
 * refreshes splash images, downloads whole or in slices, disconnects and returns a result array.
 * OnPosPostExecuteAsyncTask unzips on success, opens connection setup when settings are missing,
 * or retries slice downloads before showing a closing alert. contDownLoadFatia counts task runs
 * across retries.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Threading;
using Java.IO;
using Modelo;
using System.Landix;

namespace Visao
{
    [Activity(Label = "Atualizar Sistema", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class ACN_AtualizarSistema : ACN_Base
    {
        #region Constantes
        /// <summary>
        /// Intent extra key carrying the package file name. DescompactaAtualizacao removes ".zip"
        /// from it, so a name such as pkg.zip becomes pkg after unzipping.
        /// </summary>
        public const String INTENT_E_FILE = "com.landix.flex.ACN_AtualizarSistema.INTENT_E_FILE";
        #endregion

        #region Enumeradores
        enum EN_RequestCode
        {
            CONFIG_CONEXAO,
        }

        enum EN_ResultAsyncTask
        {
            SUCESSO,
            ALERTA_FINISH,
            ABRE_CONEXAO_ALERTA
        }
        #endregion

        #region Atributos
        /// <summary>
        /// Holds the downloaded archive name until unzip, then the extracted file name opened by
        /// AbreAtualizacao.
        /// </summary>
        private String _nomeAtualizacao = "";
        /// <summary>
        /// Number of task starts. It is reset to 0 in IniciaActivity and incremented in
        /// ExecutaBuscaAtualizacao, including starts after connection setup.
        /// </summary>
        private int contDownLoadFatia;
        #endregion

        #region Metodos INICIALIZAÇÃO
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity(bundle);	
        }
        #endregion

        #region Metodos INICIALIZAÇÃO
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }
        #endregion

        #region Metodos AUXILIARES
        void IniciaActivity(Bundle bundle)
        {
            // The order matters: the card must exist before the directory can be created, and both
            // must succeed before anything is logged or downloaded.
            if (!MDN_Diretorios.VerificaDirCartaoSD())
            {
                ShowToast("Cartão de memória não encontrado!");
                CancelaAbertura();
            }
            else if (!MDN_Diretorios.CriaDirLandixSD())
            {
                Ldx_AlertDialog.Alerta("Não foi possível criar o diretório 'landix' dentro do cartão de memória!", this, delegate
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NEGATIVO);
            }
            else
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.ATUALIZAR_SISTEMA, ENN_AcaoDireito.EXECUTAR);

                _nomeAtualizacao = (String)Intent.GetStringExtra(INTENT_E_FILE);
                contDownLoadFatia = 0;

                // Removes any previous copy of the package so a stale file cannot be unzipped or
                // installed in place of the new download.
                Ldx_File.Deleta(MDN_Diretorios.DirLandixSD + _nomeAtualizacao);

                ExecutaBuscaAtualizacao();
            }
        }

        void ExecutaBuscaAtualizacao()
        {
            new AST_BuscarAtualizacao(this) { OnPosPostExecute = OnPosPostExecuteAsyncTask }.Execute(_nomeAtualizacao);
            // The counter rises with each start, so the first run leaves it at 1.
            contDownLoadFatia++;
        }

        void AbreConfiguraCanexao()
        {
            StartActivityForResult(typeof(ACN_Conexao), (int)EN_RequestCode.CONFIG_CONEXAO);
        }

        /// <summary>
        /// Unzips into the same directory the archive was saved to. On failure the activity
        /// finishes with Canceled and the installer is never opened.
        /// </summary>
        void DescompactaAtualizacao()
        {
            String msg = "";	
            if (!Ldx_File.DescompactaArquivoZip(MDN_Diretorios.DirLandixSD + _nomeAtualizacao, MDN_Diretorios.DirLandixSD))
            {
                ShowToast("Erro ao descompactar o arquivo de atualização.", ToastLength.Long);
                SetResult(Result.Canceled);
                Finish();
                return;
            }
			
            _nomeAtualizacao = _nomeAtualizacao.Replace(".zip", "");
			
            AbreAtualizacao();
        }

        /// <summary>
        /// Opens the extracted file with a view intent using the APK MIME type. The activity
        /// finishes with Ok as soon as the installer starts; if no app handles the intent,
        /// ActivityNotFoundException ends it with Canceled.
        /// </summary>
        void AbreAtualizacao()
        {
            if (Ldx_File.Existe(MDN_Diretorios.DirLandixSD + _nomeAtualizacao))
            {
                File file = new File(MDN_Diretorios.DirLandixSD + _nomeAtualizacao);
                Intent mIntent = new Intent(Intent.ActionView);
                var data = Android.Net.Uri.FromFile(file);
                var type = "application/vnd.android.package-archive";
                mIntent.SetDataAndType(data, type);

                try
                {
                    StartActivity(mIntent);
                    SetResult(Result.Ok);
                    Finish();
                }
                catch (ActivityNotFoundException)
                {
                    ShowToast("Instalador não encontrado.", ToastLength.Long);
                    SetResult(Result.Canceled); Finish();
                }
            }
            else
            {
                ShowToast("Arquivo de atualização não encontrado.", ToastLength.Long);
                SetResult(Result.Canceled);
                Finish();
            }
        }
        #endregion

        #region  Eventos AUXILIARES

        /// <summary>
        /// Same two-element array as the one RunInBackground returns. GPS is resumed before acting
        /// on the result, so it resumes in every outcome.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(Int32 idAsyncTask, Object result)
        {
            EN_ResultAsyncTask enResultAsyncTask = (EN_ResultAsyncTask)((Object[])result)[0];
            String msg = ((Object[])result)[1].ToString();

            if (MD_GlobalVars.coletaGPS != null)
                MD_GlobalVars.coletaGPS.ContinuarControle();

            if (enResultAsyncTask == EN_ResultAsyncTask.SUCESSO)
            {
                ShowToast("Arquivo de atualização recebido com sucesso!");
                DescompactaAtualizacao();
            }
            else if (enResultAsyncTask == EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA)
                Ldx_AlertDialog.Alerta(msg, this, 
                    delegate
                    {
                        AbreConfiguraCanexao();
                    },
                    false,
                    ENN_TipoAlerta.NEGATIVO
            );
            else if (enResultAsyncTask == EN_ResultAsyncTask.ALERTA_FINISH)
            {
                // Retries any ALERTA_FINISH, not only slice failures, when the slice flag is set.
                // Trace: run 1 fails with count 1, retry; count 2, retry; count 3, retry; count 4
                // fails the test, so at most four runs precede the alert.
                if (MDN_GlobalVars.IdfEfetuaDownloadFatia && contDownLoadFatia <= 3)
                {
                    MDN_GlobalVars.EscreveLogGeral("ACN_AtualizarSistema.OnPosPostExecuteAsyncTask EN_ResultAsyncTask.ALERTA_FINISH", Ldx_Log.EN_NiveisLog.DETALHADO);
                    MDN_GlobalVars.EscreveLogGeral("DownLoad em Fatias sem sucesso. Tentativa: " + contDownLoadFatia, Ldx_Log.EN_NiveisLog.DETALHADO);
                    ExecutaBuscaAtualizacao();
                    return;
                }

                Ldx_AlertDialog.Alerta(msg, this, 
                    delegate	
                    {
                        CancelaAbertura();
                   },false,ENN_TipoAlerta.NEGATIVO
                );
            }
        }
        #endregion

        #region Metodos MANIPULAÇÃO EVENTOS
        /// <summary>
        /// Only connection setup reports back here. Ok starts a new download run and raises the
        /// counter; anything else finishes with Canceled.
        /// </summary>
        void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == (int)EN_RequestCode.CONFIG_CONEXAO)
            {
                if ((int)resultCode == (int)Result.Ok)
                    ExecutaBuscaAtualizacao();
                else
                {
                    ShowToast("Busca de atualização cancelada!");
                    SetResult(Result.Canceled);
                    Finish();
                }
            }
        }
        #endregion

        #region Classes AsyncTask

        /// <summary>
        /// Download task. Its parameter is the file name, its progress is an array whose first
        /// element is an EN_TpProgressUpdate, and its result is the result array.
        /// </summary>
        public class AST_BuscarAtualizacao : Ldx_AsyncTask<Object, Object[], Object[]>
        {
            /// <summary>
            /// Progress kinds. A message update carries the text at index 1; a bar update carries
            /// max at index 1 and progress at index 2; the other two only switch which indicator is
            /// visible.
            /// </summary>
            enum EN_TpProgressUpdate
            {
                ATUALIZA_MSG_STATUS,
                ATUALIZA_BARRA_STATUS,
                EXIBE_BARRA_STATUS,
                EXIBE_BARRA_WAIT,
            }

            Context _context;
            DIN_GaugeTransmissao _gauge;
            MDN_Conexao _conexao = new MDN_Conexao();

            public AST_BuscarAtualizacao(Context context)
                : base()
            {
                _context = context;
            }

            protected override void OnPreExecute()
            {
                _gauge = new DIN_GaugeTransmissao(_context, _conexao, "Atualizar Sistema");
                // Routes the gauge's own transfer reports through AtualizaBarra and
                // AtualizaStatus, and from there through PublishProgress. The dialog cannot be
                // dismissed by back or by an outside touch while the task runs.
                _gauge.SetMetodoAtualizaBarraStatus(new DEN_AtualizaBarraStatusLMMC(AtualizaBarra));
                _gauge.SetMetodoAtualizaMsgStatus(new DEN_AtualizaMsgStatusLMMC(AtualizaStatus));
                _gauge.SetCancelable(false);
                _gauge.SetCanceledOnTouchOutside(false);
                _gauge.Show();
            }

            protected override Object[] RunInBackground(Object[] param)
            {
                String msg = "";
                // The file name passed to Execute by ExecutaBuscaAtualizacao.
                String nomeArq = param[0].ToString();
                EN_ResultAsyncTask enResult = EN_ResultAsyncTask.SUCESSO;

                // Same GPS pause as in the returns update: poll every second until paused,
                // finalize control, then wait two seconds.
                if (MD_GlobalVars.coletaGPS != null && !MD_GlobalVars.coletaGPS.EstaPausado())
                {
                    AtualizaStatus("Pausando a coleta GPS");

                    MD_GlobalVars.coletaGPS.PausarControle();

                    while (!MD_GlobalVars.coletaGPS.EstaPausado())
                    {
                        Thread.Sleep(1000);
                    };

                    MD_GlobalVars.coletaGPS.FinalizaControleGPS();

                    Thread.Sleep(2000);
                }

                AtualizaStatus("Validando os dados de conexão com o servidor LMMS");

                if (!_conexao.ConfiguradaSemRede())
                { 
                    msg = "A configuração dos dados de conexão com o servidor LMMS não foi realizada!";
                    enResult = EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA;
                }
                else
                {
                    AtualizaStatus("Conectando ao servidor: " + _conexao.Servidor + " - Porta: " + _conexao.Porta + "\nUsuário: " + _conexao.UsuarioLMMC);

                    if (!_gauge.ConectarLogarLMMS(ref msg))
                        enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                    else
                    {
                        AtualizaStatus("Verificando se o arquivo de atualização existe no servidor LMMS");

                        // If the file is not found on the server, msg is replaced with a fixed
                        // message and the download is skipped.
                        if (!_gauge.VerificarArquivoExisteLMMS(nomeArq, 3, ref msg))
                        {
                            msg = "O arquivo de atualização não foi encontrado no servidor LMMS!";
                            enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                        }
                        else
                        {
                            // Splash refresh: existing PNG files in the layout directory are
                            // deleted, and the splash envelope is extracted only if it was
                            // received. Its outcome never changes enResult.
                            if (MD_GlobalVars.IdfSplashProprio)
                            {
                                if (Ldx_Diretorio.ExisteFiles(MDN_Diretorios.DirMidia_Layout, "*.png"))
                                    Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Layout, "*.png");

                                msg = " ";
                                if (_gauge.ReceberArquivoLMMS(MDN_GlobalVars.NomeEnvelopeSplash, 3, MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeEnvelopeSplash, false, ref msg))
                                    MDN_Envelope.ExtraiSplashesEnvelope(MDN_Diretorios.DirMidia_Layout + MDN_GlobalVars.NomeEnvelopeSplash);
                            }

                            AtualizaStatus("Buscando o arquivo de atualização no servidor LMMS");

                            // Switches the dialog from the wait spinner to the progress bar for
                            // the download.
                            PublishProgress((Int32)EN_TpProgressUpdate.EXIBE_BARRA_STATUS);

                            // The slice flag is read again after ExisteParametroDownLoadFatia is
                            // called, so that call's effect decides between slice and whole-file
                            // download.
                            if (!MDN_GlobalVars.IdfEfetuaDownloadFatia)
                                MDN_GlobalVars.ExisteParametroDownLoadFatia();

                            if (MDN_GlobalVars.IdfEfetuaDownloadFatia)
                            {
                                // Slices are stored under DirSlice, and the assembled file goes to
                                // the same card path that the whole-file download uses.
                                if (!_gauge.ReceberArquivoFatiaLMMS(nomeArq, 3, MDN_Diretorios.DirSlice+nomeArq, false, MDN_Diretorios.DirLandixSD + nomeArq , ref msg))
                                {
                                    msg = "Não foi possível buscar o arquivo de atualização em fatias no servidor LMMS!";
                                    enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                                }
                            }
                            else
                            {
                                if (!_gauge.ReceberArquivoLMMS(nomeArq, 3, MDN_Diretorios.DirLandixSD + nomeArq, false, ref msg))
                                {
                                    msg = "Não foi possível buscar o arquivo de atualização no servidor LMMS!";
                                    enResult = EN_ResultAsyncTask.ALERTA_FINISH;
                                }
                            }

                            // The wait spinner returns only after a successful download, covering
                            // the time until the dialog closes.
                            if (enResult == EN_ResultAsyncTask.SUCESSO)
                                PublishProgress((Int32) EN_TpProgressUpdate.EXIBE_BARRA_WAIT);
                        }   
                    }
                }

                AtualizaStatus("Desconectando do servidor LMMS");
                // Disconnect runs on every path, including those where no connection was made.
                _gauge.DesconectarDeslogarLMMS();

                AtualizaStatus("Arquivo de atualização buscado com sucesso");

                _gauge.Dismiss();

                return new Object[] { enResult, msg };
            }

            /// <summary>
            /// Dispatches on the kind at index 0; any other value is ignored.
            /// </summary>
            protected override void OnProgressUpdate(Object[] values)
            {
                if ((EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.ATUALIZA_MSG_STATUS)
                    _gauge.SetTextStatus(values[1].ToString());
                else if ((EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS)
                    _gauge.SetProgressBar((Int32)values[1], (Int32)values[2]);
                else if ((EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.EXIBE_BARRA_STATUS)
                {
                    _gauge.SetVisibilityProgressWait(ViewStates.Gone);
                    _gauge.SetVisibilityProgressBarra(ViewStates.Visible);
                }
                else if ((EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.EXIBE_BARRA_WAIT)
                {
                    _gauge.SetVisibilityProgressBarra(ViewStates.Gone);
                    _gauge.SetVisibilityProgressWait(ViewStates.Visible);
                }
                    
            }

            /// <summary>
            /// Can be called from the background thread; wraps the text as a message update so the
            /// gauge is changed through the progress mechanism.
            /// </summary>
            public void AtualizaStatus(String msg)
            {
                PublishProgress((Int32)EN_TpProgressUpdate.ATUALIZA_MSG_STATUS, msg);
            }

            public void AtualizaBarra(Int32 max, Int32 progress)
            {
                // Called through the gauge's bar-update callback during the download; it packs max
                // and progress into a bar update.
                PublishProgress((Int32)EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS, max, progress);
            }
        }
    }
    #endregion
}
