using Android.Content;
using System;
using Modelo;
using System.IO;
using Android.App;
using System.Landix;
using System.Collections.Generic;
using Android.Views;

namespace Visao
{
    /// <summary>
    /// Background task behind the maintenance screen's upload: the gauge dialog is created in
    /// OnPreExecute, drives the connection and transfer, and each Run method returns { bool ok,
    /// string message } for OnPostExecute.
    /// </summary>
    public class AST_EnviarBancoLMMS : Ldx_AsyncTask<Object, Object[], Object[]>
    {
        private ACN_Base _context;
        private MDN_Conexao _conexao;
        private DIN_GaugeTransmissao _gauge;
        private ACN_Manutencao_EnviarArquivos.EN_TipoArquivo _tipoArquivoEnviar;

        public AST_EnviarBancoLMMS(ACN_Base context, MDN_Conexao conexaoAtualizada, ACN_Manutencao_EnviarArquivos.EN_TipoArquivo tipoArquivoEnviar)
        {
            this._context = context;
            this._conexao = conexaoAtualizada;
            this._tipoArquivoEnviar = tipoArquivoEnviar;
        }

        protected override void OnPreExecute()
        {
            //Inicia a tela de status de transmissão
            switch(this._tipoArquivoEnviar)
            {
                case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BANCO_DADOS:
                    {
                        this._gauge = new DIN_GaugeTransmissao(this._context, this._conexao, "Enviar banco de dados ao LMMS");
                        break;
                    }
                case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS:
                    {
                        this._gauge = new DIN_GaugeTransmissao(this._context, this._conexao, "Enviando logs ao LMMS");      
                        break;
                    }
                case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BACKUP_BANCO_DADOS:
                    {
                        this._gauge = new DIN_GaugeTransmissao(this._context, this._conexao, "Enviando backups do banco de dados ao LMMS");
                        break;
                    }
            }
            // Lets the gauge report progress through this task's PublishProgress, so its UI
            // updates run on the UI thread instead of the background thread.
            this._gauge.SetMetodoAtualizaBarraStatus (this.AtualizaBarra);
            this._gauge.SetMetodoAtualizaMsgStatus (this.AtualizaStatus);
            // Assumes one of the three cases set _gauge; an unlisted file type leaves it null and
            // the calls above throw.
            this._gauge.Show();
        }

        bool ConectarLMMS(ref string mensagemRetorno)
        {
            if (!this._gauge.ConectarLogarLMMS(ref mensagemRetorno))
            {
                return false;
            }
            return true;
        }
        
        private Object[] EnviarbancoDadosLMMS()
        {
            String caminhoArquivo = MDN_Diretorios.DirDados + "pckdb.db3";
            // Remote name is keyed only by the user, so each upload replaces that user's previous
            // copy after the delete below. Ex: user 32501 gives BD_32501.db3.zip.
            String ArquivoLMMS = "BD_" + this._conexao.UsuarioLMMC + ".db3.zip";

            // Valida se o o arquivo a ser enviado não existe
            if (!File.Exists(caminhoArquivo))
            {
                return new object[] { false, "Não existe arquivo de banco de dados para ser enviado" };
            }
            else 
            {
                // Valida se o tamanho do arquivo a ser enviado é 0
                if (new FileInfo(caminhoArquivo).Length == 0)
                {
                    return new object[] { false, "O Arquivo de banco de dados tem 0 bytes.\nNão será possível enviá-lo ao LMMS." };
                }
            }
                    
            string msgRetorno = "";

            this.AtualizaStatus ("Validando os dados de conexão com o servidor LMMS");
            this.AtualizaStatus ("Conectando ao servidor: " + this._conexao.Servidor + " - Porta: " + this._conexao.Porta + "\nUsuário: " + this._conexao.UsuarioLMMC);
            if (!this.ConectarLMMS(ref msgRetorno))
            {
                return new object[] { false, msgRetorno };
            }

            //Antes de enviar, o arquivo existente no LMMS será apagado para não ficar acumulando arquivos
            this._gauge.DeletaSeExisteLMMS(3, ArquivoLMMS);

            // Compacta o arquivo 
            String nomeCompleto = MDN_Diretorios.DirDados + "pckdb.db3";
            String nomeCompZip = nomeCompleto + ".zip";

            // Compresses the same pckdb.db3 checked above into pckdb.db3.zip beside it; the remote
            // name stays BD_<user>.db3.zip regardless of the local name.
            if(!Ldx_File.Compacta(nomeCompleto, nomeCompZip))
            {
                return new object[] { false, "Não foi possível compactar o arquivo." };
            }
                        
            //Envia o arquivo
            this.AtualizaStatus("Enviando banco de dados para o LMMS");

            // On failure the zip is left in the data directory; only the success path below
            // deletes it.
            if (!this._gauge.EnviarArquivoLMMS(nomeCompZip, 3, ArquivoLMMS, ref msgRetorno))
            {
                this._gauge.DesconectarDeslogarLMMS();
                return new object[] {false,"Não foi possível enviar o banco de dados para o servidor LMMS!\n" + msgRetorno };
            }

            // Desconecta do servidor LMMS
            this.AtualizaStatus("Desconectando do servidor LMMS");
            this._gauge.DesconectarDeslogarLMMS();

            this.AtualizaStatus("Banco de dados enviado com sucesso!");

			// apaga o arquivo compactado.
			if (File.Exists( nomeCompZip)) {
				File.Delete (nomeCompZip);
			}

            return new object[] { true, "Banco de dados enviado com sucesso!" };
        }

        private Object[] EnviarLogsLMMS(List<String> arquivosLogEnviar)
        {
            // No msg há uma mensagem de erro ou de sucesso para ser informado ao usuário após finalizar o processo.
            String msg = "";

            // O caminho com nome do arquivo a ser enviado para o LMMS. Ex: /storage/Download/log_32501.zip
            String caminhoArquivoEnviarLMMS = System.IO.Path.ChangeExtension(System.IO.Path.
                GetFileNameWithoutExtension(MDN_Diretorios.DirLog + MDN_GlobalVars.NOME_ARQUIVO_LOG) + "_" + this._conexao.UsuarioLMMC,"zip");
            // Ex: a log file named app.log and user 32501 give log name app_32501.zip inside
            // DirTemp; ChangeExtension swaps only the final extension, so a user value containing
            // a dot would lose its tail.
            caminhoArquivoEnviarLMMS = System.IO.Path.Combine(MDN_Diretorios.DirTemp, caminhoArquivoEnviarLMMS);

            // Tenta compactar os arquivos de log.
            if (!Ldx_File.Compacta(caminhoArquivoEnviarLMMS, arquivosLogEnviar, ref msg))
            {
                return new object[] { false, msg };
            }

            // Conecta no servidor LMMS. Em msg é retornado o motivo da falha.
            if (!this.ConectarLMMS(ref msg))
            {
                // Se falhar, apaga o arquivo compactado de log.
                MDN_Manutencao.ApagarArquivo(caminhoArquivoEnviarLMMS);
                return new object[] { false, msg };
            }

            // Deleta o arquivo que será enviado caso ele exista no lmms.
            // Necessário para que não fique acumulando arquivos ao longo do tempo.
            this._gauge.DeletaSeExisteLMMS(3, System.IO.Path.GetFileName(caminhoArquivoEnviarLMMS));

            // Envia o arquivo compactado para o servidor lmms
            if (!this._gauge.EnviarArquivoLMMS(caminhoArquivoEnviarLMMS, 3, 
                System.IO.Path.GetFileName(caminhoArquivoEnviarLMMS), ref msg))
            {
                // Se falhar, apaga o arquivo compactado, tenta desconectar e retorna falso para falha
                MDN_Manutencao.ApagarArquivo(caminhoArquivoEnviarLMMS);
                // Disconnects only on paths where the connection succeeded; the failed-connect
                // path above returns without calling it.
                this._gauge.DesconectarDeslogarLMMS();
                return new object[] { false, msg };
            }

            // Após o envio sem falhas, tenta apagar o arquivo compactado e 
            // depois disso desconecta do servidor LMMS
            MDN_Manutencao.ApagarArquivo(caminhoArquivoEnviarLMMS);
            this._gauge.DesconectarDeslogarLMMS();

            return new object[] { true, "Logs enviados com sucesso" };
        }

        /// <summary>
        /// Same sequence as the log upload: compress the given list, connect, delete the old remote
        /// copy, send, then clean up and disconnect.
        /// </summary>
        private Object[] EnviarBackupsBancoLMMS(List<String> arquivosAEnviar)
        {
            // No msg há uma mensagem de erro ou de sucesso para ser informado ao usuário após finalizar o processo.
            String msg = "";

            // O caminho com nome do arquivo a ser enviado para o LMMS. Ex: /storage/Download/BD_Backups_32501.zip
            String caminhoArquivoEnviarLMMS = System.IO.Path.ChangeExtension(
                "BD_Backups_" + this._conexao.UsuarioLMMC, "zip");
            // Ex: user 32501 gives DirTemp/BD_Backups_32501.zip, replaced on the server by the
            // delete below.
            caminhoArquivoEnviarLMMS = System.IO.Path.Combine(MDN_Diretorios.DirTemp, caminhoArquivoEnviarLMMS);

            // Tenta compactar os arquivos de backup.
            if (!Ldx_File.Compacta(caminhoArquivoEnviarLMMS, arquivosAEnviar, ref msg))
            {
                return new object[] { false, msg };
            }

            // Conecta no servidor LMMS. Em msg é retornado o motivo da falha.
            if (!this.ConectarLMMS(ref msg))
            {
                // Se falhar, apaga o arquivo compactado.
                MDN_Manutencao.ApagarArquivo(caminhoArquivoEnviarLMMS);
                return new object[] { false, msg };
            }

            // Deleta o arquivo que será enviado caso ele exista no lmms.
            // Necessário para que não fique acumulando arquivos ao longo do tempo.
            this._gauge.DeletaSeExisteLMMS(3, System.IO.Path.GetFileName(caminhoArquivoEnviarLMMS));

            // Envia o arquivo compactado para o servidor lmms
            if (!this._gauge.EnviarArquivoLMMS(caminhoArquivoEnviarLMMS, 3, 
                System.IO.Path.GetFileName(caminhoArquivoEnviarLMMS), ref msg))
            {
                // Se falhar, apaga o arquivo compactado, tenta desconectar e retorna falso para falha
                MDN_Manutencao.ApagarArquivo(caminhoArquivoEnviarLMMS);
                this._gauge.DesconectarDeslogarLMMS();
                return new object[] { false, msg };
            }

            // Após o envio sem falhas, tenta apagar o arquivo compactado e 
            // depois disso desconecta do servidor LMMS
            MDN_Manutencao.ApagarArquivo(caminhoArquivoEnviarLMMS);
            this._gauge.DesconectarDeslogarLMMS();

            return new object[] { true, "Backups enviados com sucesso" };
        }

        protected override object[] RunInBackground(object[] param)
        {
            switch(this._tipoArquivoEnviar)
            {
                case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BANCO_DADOS:
                    {
                        return this.EnviarbancoDadosLMMS();
                    }
                case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS:
                    {
                        // The caller must pass the file list as the first execute parameter for
                        // LOGS and BACKUP_BANCO_DADOS; the database upload ignores parameters.
                        return this.EnviarLogsLMMS((List<String>) param[0]);
                    }
                case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BACKUP_BANCO_DADOS:
                    {
                        return this.EnviarBackupsBancoLMMS((List<String>) param[0]);
                    }
            }

            // Reached only for a file type with no case; OnPostExecute would then fail on the null
            // result.
            return null;
        }

        /// <summary>
        /// Relies on every path returning a two-element array of bool then string; a null result,
        /// such as RunInBackground's fallback for an unhandled file type, would throw here.
        /// </summary>
        protected override void OnPostExecute(object[] retorno)
        {
            bool ok = (bool)retorno[0];
            string msg = (string)retorno[1];

            // The gauge is closed before the alert so the result message is not shown behind it.
            this._gauge.Dismiss();
            if (ok)
            {
                // Only a success closes the calling screen, once the user dismisses the alert; on
                // failure the screen stays open so the user can try again.
                Ldx_AlertDialog.Alerta(msg, this._context, (object sender, EventArgs e) => 
                {
                        this._context.Finish();
                }, false);
            }
            else 
            {
                Ldx_AlertDialog.Alerta(msg, this._context, null, false);
            }
        }

        /// <summary>
        /// Runs on the UI thread; values[0] selects the action and the remaining items are its
        /// arguments, such as text for the status message or max then progress for the bar.
        /// </summary>
        protected override void OnProgressUpdate(object[] values)
        {
            switch((EN_TpProgressUpdate) values[0])
            {
                case EN_TpProgressUpdate.ATUALIZA_MSG_STATUS:
                    {
                        this._gauge.SetTextStatus(values[1].ToString());
                        break;         
                    }
                case EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS:
                    {
                        this._gauge.SetProgressBar((int)values[1],(int)values[2]);
                        break;
                    }
                case EN_TpProgressUpdate.EXIBE_BARRA_STATUS:
                    {
                        // The indeterminate wait indicator and the determinate bar replace each
                        // other; only one is visible at a time.
                        this._gauge.SetVisibilityProgressWait(ViewStates.Gone);
                        this._gauge.SetVisibilityProgressBarra(ViewStates.Visible);
                        break;
                    }
                case EN_TpProgressUpdate.EXIBE_BARRA_WAIT:
                    {
                        this._gauge.SetVisibilityProgressBarra(ViewStates.Gone);
                        this._gauge.SetVisibilityProgressWait(ViewStates.Visible);
                        break;
                    }
            }
        }

        /// <summary>
        /// Callable from the background thread and from the gauge, because it only queues the
        /// update through PublishProgress.
        /// </summary>
        public void AtualizaStatus(String msg)
        {
            this.PublishProgress(EN_TpProgressUpdate.ATUALIZA_MSG_STATUS, msg);
        }

        /// <summary>
        /// Arguments are queued as max then progress, matching the values[1] and values[2] order in
        /// OnProgressUpdate.
        /// </summary>
        public void AtualizaBarra(int max, int progress)
        {
            this.PublishProgress(EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS, max, progress);
        }

        private enum EN_TpProgressUpdate
        {
            ATUALIZA_MSG_STATUS = 0,
            ATUALIZA_BARRA_STATUS = 1,
            EXIBE_BARRA_STATUS = 2,
            EXIBE_BARRA_WAIT = 3
        }
    }
}
