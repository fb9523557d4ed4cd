/*
 * Uploads one kind of file set to the LMMS server as a background task, behind a progress dialog
 * that cannot be cancelled. OnPreExecute opens the dialog with a title for the kind, and
 * RunInBackground dispatches to one upload routine. Each routine compresses the files with a
 * password, connects and logs in through the dialog, deletes any remote file of the same name,
 * uploads, disconnects and removes its local archive. Every routine returns {bool success, string
 * message}, which OnPostExecute turns into an alert. Status text reaches the dialog only through
 * PublishProgress and OnProgressUpdate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Landix;
using Android.Views;
using Modelo;

namespace Visao
{
	public class AST_EnviarArquivosLMMS : Ldx_AsyncTask<object, object[], object[]>
	{
		#region Variáveis

		/// <summary>
		/// The screen that started the task; it hosts the dialog and the alerts, and it is finished
		/// after a successful upload.
		/// </summary>
		ACN_Manutencao_EnviarArquivos				_context;
		MDN_Conexao									_conexao;
		/// <summary>
		/// Created in OnPreExecute, it does the connecting, deleting and uploading for every
		/// routine, so it must exist before RunInBackground runs.
		/// </summary>
		DIN_GaugeTransmissao						_gauge;
		ACN_Manutencao_EnviarArquivos.EN_TipoArquivo	_tipoArquivoEnviar;

		/// <summary>
		/// Tag placed in values[0] of each progress publication; it tells OnProgressUpdate how to
		/// read the remaining elements.
		/// </summary>
		private enum EN_TpProgressUpdate
		{
			ATUALIZA_MSG_STATUS,
			ATUALIZA_BARRA_STATUS,
			EXIBE_BARRA_STATUS,
			EXIBE_BARRA_WAIT
		}

		#endregion

		#region Construtores

		public AST_EnviarArquivosLMMS (ACN_Manutencao_EnviarArquivos context, MDN_Conexao conexaoAtualizada, ACN_Manutencao_EnviarArquivos.EN_TipoArquivo tipoArquivoEnviar)
		{
			_context			= context;
			_conexao			= conexaoAtualizada;
			_tipoArquivoEnviar 	= tipoArquivoEnviar;
		}

		#endregion

		#region Métodos

		protected override void OnPreExecute ()
		{
			// Only the dialog title depends on the kind.
			switch (_tipoArquivoEnviar) {
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BANCO_DADOS:
				_gauge = new DIN_GaugeTransmissao(_context, _conexao, "Enviar banco de dados ao LMMS");
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS:
				_gauge = new DIN_GaugeTransmissao(_context, _conexao, "Enviando logs ao LMMS");
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS_ANDROID:
				_gauge = new DIN_GaugeTransmissao(_context, _conexao, "Enviando logs do Android ao LMMS");
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BACKUP_BANCO_DADOS:
				_gauge = new DIN_GaugeTransmissao(_context, _conexao, "Enviando backups do banco de dados ao LMMS");
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.DESCARGA:
				_gauge = new DIN_GaugeTransmissao(_context, _conexao, "Enviando descargas ao LMMS");
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BACKUP_DESCARGA:
				_gauge = new DIN_GaugeTransmissao(_context, _conexao, "Enviando backups de descargas ao LMMS");
				break;
			default:
				break;
			}
			// The dialog reports transfer progress through these callbacks, which publish progress
			// rather than set views from the background routine.
			_gauge.SetMetodoAtualizaBarraStatus (new DEN_AtualizaBarraStatusLMMC (AtualizaBarra));
			_gauge.SetMetodoAtualizaMsgStatus (new DEN_AtualizaMsgStatusLMMC (AtualizaStatus));
			// Neither the back key nor a touch outside can dismiss the dialog; only OnPostExecute
			// closes it.
			_gauge.SetCancelable(false);
			_gauge.SetCanceledOnTouchOutside(false);
			_gauge.Show ();
		}

		private bool ConectarLMMS(ref string mensagemRetorno)
		{
			// mensagemRetorno is passed by reference into the dialog's login call. Callers return
			// whatever it then holds as their error text.
			if (!_gauge.ConectarLogarLMMS (ref mensagemRetorno))
				return false;
			return true;
		}

		private object[] EnviarbancoDadosLMMS()
		{
			AtualizaStatus ("Validando envio do banco de dados para envio ao servidor LMMS");
			// Works on pckdb.db3 in DirDados. For user "u1", the archive is written to
			// pckdb.db3.zip with inner entry BD_u1.db3 and uploaded as BD_u1.db3.acp.
			var diretorioArquivoBancodados	= MDN_Diretorios.DirDados + "pckdb.db3";
			var nomeArquivoBancoEnviar	= "BD_" + _conexao.UsuarioLMMC + ".db3.acp";
			var nomeArquivoBancoDados	= "BD_" + _conexao.UsuarioLMMC + ".db3";
			// A missing or zero-byte database ends the send before anything is compressed or
			// connected.
			if (!File.Exists (diretorioArquivoBancodados))
				return new object[]{ false, "Não existe arquivo de banco de dados para ser enviado" };
			
			var infoBancoDados = new FileInfo (diretorioArquivoBancodados);
			if (infoBancoDados.Length == 0)
				return new object[]{ false, "O Arquivo de banco de dados tem 0 bytes.\nNão será possível enviá-lo ao LMMS." };
			
			AtualizaStatus ("Compactando banco de dados para envio ao servidor LMMS");
			var origem			= MDN_Diretorios.DirDados + "pckdb.db3";
			var destino			= MDN_Diretorios.DirDados + "pckdb.db3.zip";
			// Compressing before connecting means that a compression failure never opens a server
			// session.
			var compactou		= Ldx_File.CompactaComSenha (origem, destino, nomeArquivoBancoDados, "ZIP_PASSWORD_PLACEHOLDER");
			if (!compactou)
				return new object[]{ false, "Não foi possível compactar o arquivo." };
			
			var mensagemErro	= "";
			AtualizaStatus ("Validando os dados de conexão com o servidor LMMS");
			AtualizaStatus ("Conectando ao servidor: " + _conexao.Servidor + " - Porta: "+_conexao.Porta+"\nUsuário: "+_conexao.UsuarioLMMC);
			if (!ConectarLMMS (ref mensagemErro))
				return new object[]{ false, mensagemErro };
			
			AtualizaStatus ("Deleta arquivo existente no servidor LMMS");
			// Removing the remote file first makes the upload replace any earlier copy with the
			// same name.
			_gauge.DeletaSeExisteLMMS (3, nomeArquivoBancoEnviar);

			if (!_gauge.EnviarArquivoLMMS (destino, 3, nomeArquivoBancoEnviar, ref mensagemErro)) {
				_gauge.DesconectarDeslogarLMMS ();
				return new object[]{ false, "Não foi possível enviar o banco de dados para o servidor LMMS!\n" + mensagemErro };
			}

			AtualizaStatus ("Desconectando do servidor LMMS");
			_gauge.DesconectarDeslogarLMMS ();
			AtualizaStatus ("Banco de dados enviado com sucesso!");
			// The local archive is removed only on this success path.
			if (File.Exists (destino))
				File.Delete (destino);
			return new object[]{ true, "Banco de dados enviado com sucesso!" };
		}

		private object[] EnviarLogsLMMS(List<string> arquivosLogEnviar)
		{
			AtualizaStatus ("Compactando arquivos de Logs para envio ao servidor LMMS");
			string origemZip;
			// All listed files go into one archive in DirTemp, named by kind. For user "u1",
			// LOGS_ANDROID gives log_logcat_u1.zip, and the other kind gives log_landix_u1.acp.
			if (_tipoArquivoEnviar == ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS_ANDROID)
				origemZip	= Path.ChangeExtension("log_logcat_" + _conexao.UsuarioLMMC,"zip");
			else
				origemZip	= Path.ChangeExtension(Path.GetFileNameWithoutExtension("log_landix.log") +"_"+ _conexao.UsuarioLMMC,"acp");
			origemZip		= Path.Combine (MDN_Diretorios.DirTemp, origemZip);
			var mensagemErro	= "";
			if (!Ldx_File.CompactaComSenha (origemZip, arquivosLogEnviar, ref mensagemErro, "ZIP_PASSWORD_PLACEHOLDER"))
				return new object[] {false, mensagemErro};
			
			AtualizaStatus ("Validando os dados de conexão com o servidor LMMS");
			AtualizaStatus ("Conectando ao servidor: " + _conexao.Servidor + " - Porta: "+_conexao.Porta+"\nUsuário: "+_conexao.UsuarioLMMC);
			// From here on, every exit deletes the temporary archive, and each exit after a
			// successful connect also disconnects.
			if (!ConectarLMMS (ref mensagemErro)) {
				MDN_Manutencao.ApagarArquivo (origemZip);
				return new object[]{ false, mensagemErro };
			}

			AtualizaStatus ("Deleta arquivo existente no servidor LMMS");
			_gauge.DeletaSeExisteLMMS (3, Path.GetFileName(origemZip));

			AtualizaStatus ("Enviando Logs para o servidor LMMS");
			if (!_gauge.EnviarArquivoLMMS (origemZip, 3, Path.GetFileName(origemZip), ref mensagemErro)) {
				MDN_Manutencao.ApagarArquivo (origemZip);
				_gauge.DesconectarDeslogarLMMS ();
				return new object[]{ false, mensagemErro };
			}

			AtualizaStatus ("Desconectando do servidor LMMS");
			MDN_Manutencao.ApagarArquivo (origemZip);
			_gauge.DesconectarDeslogarLMMS ();
			AtualizaStatus ("Logs enviados com sucesso!");
			return new object[] {true, "Logs enviados com sucesso"};
		}

		private object[] EnviarBackupsBancoLMMS(List<string> arquivosAEnviar)
		{
			AtualizaStatus ("Compactando backups do banco de dados para envio ao servidor LMMS");
			var mensagemErro	= "";
			var arquivosZip		= new List<string> ();
			//-----------------------
			// COMPACTA OS ARQUIVOS
			//-----------------------
			foreach (var arquivo in arquivosAEnviar)
			{
				// Each backup gets its own archive, named from the text after the last dot of its
				// path. For user "u1" and file bk.db3.7, the archive is
				// DirTemp/BD_Backups_u1_7.acp with entry BD_Backups_u1_7.db3.
				var origemZip	= Path.ChangeExtension("BD_Backups_" + _conexao.UsuarioLMMC + "_" + arquivo.Substring(arquivo.LastIndexOf(".")+1),"acp");
				var origemCompactaZip	= Path.ChangeExtension(origemZip,"db3");
				origemZip		= Path.Combine (MDN_Diretorios.DirTemp, origemZip);
				// All files are compressed before any upload, and the first compression failure
				// returns at once.
				if (!Ldx_File.CompactaComSenha(arquivo, origemZip, origemCompactaZip, "ZIP_PASSWORD_PLACEHOLDER"))
					return new object[]{false, "Ocorreu um erro ao compactar o arquivo de Backup."};
				arquivosZip.Add (origemZip);
			}			
			// Each archive gets its own connect, delete, upload and disconnect cycle, and its
			// local file is deleted once it is uploaded. A failure partway therefore leaves the
			// earlier archives already sent.
			foreach (var arquivoZip in arquivosZip)
			{
				//--------------------------
				// CONECTA NO SERVIDOR LMMS
				//--------------------------
				AtualizaStatus ("Validando os dados de conexão com o servidor LMMS");
				AtualizaStatus ("Conectando ao servidor: " + _conexao.Servidor + " - Porta: "+_conexao.Porta+"\nUsuário: "+_conexao.UsuarioLMMC);
				if (!ConectarLMMS (ref mensagemErro))
				{
					// A failed connect here returns fixed text rather than mensagemErro.
					Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirTemp, "*.zip");
					return new object[]{ false, "Não foi possível conectar no LMMS" };
				}
				//-----------------------------
				// DELETA ARQUIVO NO SERVIDOR
				//-----------------------------
				AtualizaStatus ("Deleta arquivo existente no servidor LMMS");
				_gauge.DeletaSeExisteLMMS (3, Path.GetFileName(arquivoZip));
				
				AtualizaStatus ("Enviando backups do banco de dados para o servidor LMMS");
				if (!_gauge.EnviarArquivoLMMS (arquivoZip, 3, Path.GetFileName(arquivoZip), ref mensagemErro)) 
				{
					Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirTemp, "*.zip");
					_gauge.DesconectarDeslogarLMMS ();
					return new object[]{ false, mensagemErro };
				}
				MDN_Manutencao.ApagarArquivo (arquivoZip);
				AtualizaStatus ("Desconectando do servidor LMMS");
				_gauge.DesconectarDeslogarLMMS ();
			}
			AtualizaStatus ("Backups do banco de dados enviados com sucesso");
			return new object[] {true, "Backups enviados com sucesso" };
		}

		private object[] EnviarDescargaLMMS()
		{
			AtualizaStatus ("Validando envio da descarga");
			// Works on the fixed export file in DirExportacao. For user "u1", it is zipped as
			// entry descarga_u1.zfx and uploaded as descarga_u1.zfx.acp.
			var diretorioArquivoDescarga	= MDN_Diretorios.DirExportacao + "87654321.zfx";
			var nomeArquivoDescargaEnviar	= "descarga_" + _conexao.UsuarioLMMC + ".zfx.acp";
			var nomeArquivoDescarga	= "descarga_" + _conexao.UsuarioLMMC + ".zfx";
			if (!File.Exists (diretorioArquivoDescarga))
				return new object[]{ false, "Não existe arquivo de descarga gerado na aplicação." };
			
			var infoDescarga = new FileInfo (diretorioArquivoDescarga);
			if (infoDescarga.Length == 0)
				return new object[]{ false, "O Arquivo de descarga tem 0 bytes.\nNão será possível enviá-lo ao LMMS." };
			
			var mensagemErro	= "";
			AtualizaStatus ("Validando os dados de conexão com o servidor LMMS");
			AtualizaStatus ("Conectando ao servidor: " + _conexao.Servidor + " - Porta: "+_conexao.Porta+"\nUsuário: "+_conexao.UsuarioLMMC);
			// Unlike the database routine, this one connects and clears the remote file before it
			// compresses.
			if (!ConectarLMMS (ref mensagemErro))
				return new object[]{ false, mensagemErro };
			
			AtualizaStatus ("Deleta arquivo existente no servidor LMMS");
			_gauge.DeletaSeExisteLMMS (3, nomeArquivoDescargaEnviar);

			AtualizaStatus ("Compactando descarga para envio ao servidor LMMS");
			var origem			= MDN_Diretorios.DirExportacao + "87654321.zfx";
			var destino			= MDN_Diretorios.DirExportacao + "87654321.zfx.zip";
			var compactou		= Ldx_File.CompactaComSenha (origem, destino, nomeArquivoDescarga, "ZIP_PASSWORD_PLACEHOLDER");
			if (!compactou)
				return new object[]{ false, "Não foi possível compactar o arquivo." };
			AtualizaStatus ("Enviando descarga para o LMMS");
			if (!_gauge.EnviarArquivoLMMS (destino, 3, nomeArquivoDescargaEnviar, ref mensagemErro)) {
				_gauge.DesconectarDeslogarLMMS ();
				return new object[]{ false, "Não foi possível enviar a descarga para o servidor LMMS!\n" + mensagemErro };
			}

			AtualizaStatus ("Desconectando do servidor LMMS");
			_gauge.DesconectarDeslogarLMMS ();
			AtualizaStatus ("Descarga enviada com sucesso!");
			// As with the database, the local zip is removed only after a successful upload.
			if (File.Exists (destino))
				File.Delete (destino);
			return new object[]{ true, "Descarga enviada com sucesso!" };	
		}


		private object[] EnviarBackupDescargaLMMS(List<string> arquivosBackupDescargaEnviar)
		{
			AtualizaStatus ("Compactando backup de descarga para envio ao servidor LMMS");
			// All listed backup files go into one archive, DirTemp/bck_descargas_<user>.acp, and
			// its file name is also the remote name.
			var origemZip		= "bck_descargas_" + _conexao.UsuarioLMMC + ".acp";
			origemZip		= Path.Combine (MDN_Diretorios.DirTemp, origemZip);
			var mensagemErro	= "";
			if (!Ldx_File.CompactaComSenha (origemZip, arquivosBackupDescargaEnviar, ref mensagemErro, "ZIP_PASSWORD_PLACEHOLDER"))
				return new object[]{ false, mensagemErro };

			AtualizaStatus ("Validando os dados de conexão com o servidor LMMS");
			AtualizaStatus ("Conectando ao servidor: " + _conexao.Servidor + " - Porta: "+_conexao.Porta+"\nUsuário: "+_conexao.UsuarioLMMC);
			// Every exit after compression deletes the temporary archive.
			if (!ConectarLMMS (ref mensagemErro))
			{
				MDN_Manutencao.ApagarArquivo (origemZip);
				return new object[]{ false, mensagemErro };
			}
			//-----------------------------
			// DELETA ARQUIVO NO SERVIDOR
			//-----------------------------
			AtualizaStatus ("Deleta arquivo existente no servidor LMMS");
			_gauge.DeletaSeExisteLMMS (3, Path.GetFileName(origemZip));
			AtualizaStatus ("Enviando backup da descarga para o LMMS");
			if (!_gauge.EnviarArquivoLMMS (origemZip, 3, Path.GetFileName(origemZip), ref mensagemErro)) 
			{
				MDN_Manutencao.ApagarArquivo (origemZip);
				_gauge.DesconectarDeslogarLMMS ();
				return new object[]{ false, mensagemErro };
			}

			AtualizaStatus ("Desconectando do servidor LMMS");
			MDN_Manutencao.ApagarArquivo (origemZip);
			_gauge.DesconectarDeslogarLMMS ();
			AtualizaStatus ("Backups de descargas enviadas com sucesso");
			return new object[] {true, "Backups de descargas enviadas com sucesso."};
		}

		protected override object[] RunInBackground(object[] param)
		{
			// LOGS and LOGS_ANDROID share one routine, which picks the archive name by kind. The
			// list-based kinds take param[0], the List<string> that Confirmar placed there. An
			// unknown kind returns null.
			switch (_tipoArquivoEnviar) {
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BANCO_DADOS:
				return EnviarbancoDadosLMMS ();
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS:
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS_ANDROID:
				return EnviarLogsLMMS ((List<string>)param[0]);
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BACKUP_BANCO_DADOS:
				return EnviarBackupsBancoLMMS ((List<string>)param [0]);
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.DESCARGA:
				return EnviarDescargaLMMS ();
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BACKUP_DESCARGA:
				return EnviarBackupDescargaLMMS ((List<string>)param [0]); 
			default:
				return null;
			}
		}

		protected override void OnPostExecute (object[] retorno)
		{			
			// Element 0 is the success flag and element 1 is the message, which is the layout
			// every upload routine returns.
			var sucesso		= (bool)retorno [0];
			var mensagem	= (string)retorno [1];
			_gauge.Dismiss ();
			if (sucesso) 
			{
				// Success passes a callback that finishes the screen. Failure passes none, so the
				// screen stays open for corrected fields and another confirm.
				Ldx_AlertDialog.Alerta (mensagem, _context, delegate {
					_context.Finish ();
				}, false, ENN_TipoAlerta.POSITIVO);
				return;
			}
			Ldx_AlertDialog.Alerta (mensagem, _context, null, false, ENN_TipoAlerta.NEGATIVO);
		}

		protected override void OnProgressUpdate (object[] values)
		{			
			// For status, values[1] is the text. For the bar, values[1] and values[2] are max and
			// progress, in the order AtualizaBarra publishes them. The two EXIBE tags switch
			// between the determinate bar and the wait indicator.
			if ((EN_TpProgressUpdate)values [0] == EN_TpProgressUpdate.ATUALIZA_MSG_STATUS)
				_gauge.SetTextStatus (values [1].ToString());
			else if ((EN_TpProgressUpdate)values [0] == EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS)
				_gauge.SetProgressBar ((int)values [1], (int)values [2]);
			else if ((EN_TpProgressUpdate)values [0] == EN_TpProgressUpdate.EXIBE_BARRA_STATUS) {
				_gauge.SetVisibilityProgressWait (ViewStates.Gone);
				_gauge.SetVisibilityProgressBarra (ViewStates.Visible);
			} else if ((EN_TpProgressUpdate)values [0] == EN_TpProgressUpdate.EXIBE_BARRA_WAIT) {
				_gauge.SetVisibilityProgressBarra (ViewStates.Gone);
				_gauge.SetVisibilityProgressWait (ViewStates.Visible);
			}
		}
		#endregion

		#region Delegates

		/// <summary>
		/// Called from the upload routines and, through the delegate set in OnPreExecute, by the
		/// dialog. The text reaches the view only through OnProgressUpdate.
		/// </summary>
		public void AtualizaStatus (string msg)
		{			
			PublishProgress (EN_TpProgressUpdate.ATUALIZA_MSG_STATUS, msg);
		}

		/// <summary>
		/// Publishes max before progress, and OnProgressUpdate reads them in that order.
		/// </summary>
		public void AtualizaBarra (int max, int progress)
		{			
			PublishProgress (EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS, max, progress);
		}

		#endregion
	}
}
