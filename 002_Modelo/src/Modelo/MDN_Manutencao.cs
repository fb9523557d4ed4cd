/*
 * Groups maintenance operations on the application's files and database, with platform parts left
 * to subclasses: the storage mount check and the free-space query. The constructor derives the
 * destination folders under a removable-storage root. The delete methods report failure through a
 * ref message, and CopiarArquivo checks for an existing target and for free space before copying.
 * The database helpers work on the shared static Conexao.Connection: ApagarBanco closes it, and
 * BuscaDadosConexaoLMMS opens it on demand to read the LMMS server settings.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.OS;
using System.Landix;

using lmmcwrp;

using Persistencia;
using static System.Landix.Ldx_Enum;
using EN_NiveisLog = System.Landix.Ldx_Log.EN_NiveisLog;

namespace Modelo
{
	public abstract class MDN_Manutencao
	{
		protected const string PastaLandix = "landix/";
		protected string caminhoDiretorioParaCopia;
		protected string caminhoDiretorioExportacao;
		protected string caminhoDiretorioDados;
		protected string caminhoDiretorioDescarga;
		protected string caminhoDiretorioBackup;
		public string CaminhoDiretorioParaCopia { get{ return caminhoDiretorioParaCopia; }}
		public string CaminhoDiretorioExportacao { get{ return caminhoDiretorioExportacao; }}
		public string CaminhoDiretorioDados { get{ return caminhoDiretorioDados; }}
		public string CaminhoDiretorioDescarga { get{ return caminhoDiretorioDescarga; }}
		public string CaminhoDiretorioBackup { get{ return caminhoDiretorioBackup; }}
		
		/// <summary>
		/// Example with root "/sdcard": the copy folder is "/sdcard/landix/" and export is
		/// "/sdcard/landix/Arquivos/" plus the last segment of DirExportacao plus "/". Descarga
		/// gets the same path as export, and backup is nested inside descarga.
		/// </summary>
		public MDN_Manutencao(string CaminhoDiretorioParaCopia)
		{
			string StrDiretorioArquivos = "Arquivos/";
			caminhoDiretorioParaCopia = CaminhoDiretorioParaCopia + "/" + PastaLandix;
			caminhoDiretorioExportacao = this.CaminhoDiretorioParaCopia + StrDiretorioArquivos + new DirectoryInfo(MDN_Diretorios.DirExportacao).Name + "/";
			caminhoDiretorioDados = this.CaminhoDiretorioParaCopia + new DirectoryInfo(MDN_Diretorios.DirDados).Name + "/";
			caminhoDiretorioDescarga = this.CaminhoDiretorioParaCopia + StrDiretorioArquivos + new DirectoryInfo(MDN_Diretorios.DirExportacao).Name + "/";
			caminhoDiretorioBackup = caminhoDiretorioDescarga + new DirectoryInfo(MDN_Diretorios.DirBackup).Name + "/";
		}
		
		public bool validaSenha(string senha)
		{
			Ldx_LandixUtil l = new Ldx_LandixUtil();
			// The expected code is CRC32 of today's date as yyyyMMdd, taken modulo 10000 and
			// written without leading zeros. A remainder of 42 must therefore be typed as "42",
			// not "0042".
			long x = (l.StrCRC32(DateTime.Now.ToString("yyyyMMdd")) % 10000);
			return (senha.Equals(x.ToString()));
		}
		
		protected abstract bool CartaoSdMontando();
		
		protected abstract long ObtemEspacoLivreDiretorio(String Diretorio);

		/// <summary>
		/// A negative free-space value is accepted as enough. Otherwise the total must be below 1.1
		/// times the free space, so with 100 MB free anything under 110 MB passes.
		/// </summary>
		protected bool TemEspacoSuficienteCopia(String Diretorio, FileInfo[] ArquivosParaCopiar)
		{
			long TamEspacoArquivos = 0;
			foreach (FileInfo f in ArquivosParaCopiar)
				TamEspacoArquivos += f.Length;

			long EspacoEmDiretorio = ObtemEspacoLivreDiretorio(Diretorio);

			return EspacoEmDiretorio < 0 || TamEspacoArquivos < EspacoEmDiretorio * 1.1;
		}

		protected bool TemEspacoSuficienteCopia(String Diretorio, FileInfo ArquivoParaCopiar)
		{
			return TemEspacoSuficienteCopia(Diretorio, new FileInfo[]{ArquivoParaCopiar});
		}

		/// <summary>
		/// Returns false with a message both when the file is absent and when Delete throws.
		/// </summary>
		public bool ApagarArquivo(String CaminhoCompleto, ref String MensagemErro)
		{
			FileInfo ArquivoParaApagar = new FileInfo(CaminhoCompleto);
			if (ArquivoParaApagar.Exists)
			{
				try
				{
					ArquivoParaApagar.Delete();
					return true;
				}
				catch
				{
					MensagemErro = "Erro ao apagar o arquivo";
					return false;
				}
			}
			else
			{
				MensagemErro = "O arquivo não existe.";
				return false;
			}
		}
		
		/// <summary>
		/// Refuses an existing target unless overwriting is allowed, and checks space in the
		/// target's directory. If CopyTo throws, it returns false without changing MensagemErro.
		/// </summary>
		public bool CopiarArquivo(FileInfo ArquivoOrigem, FileInfo ArquivoDestino, Boolean Sobrescrever, ref String MensagemErro)
		{
			if (ArquivoDestino.Exists && !Sobrescrever)
			{
				MensagemErro = "Já existe um arquivo no destino especificado";
				return false;
			}

			if (!TemEspacoSuficienteCopia(ArquivoDestino.Directory.FullName, ArquivoOrigem))
			{
				MensagemErro = "Não há espaço suficiente.";
				return false;
			}

			try
			{
				ArquivoOrigem.CopyTo(ArquivoDestino.FullName, Sobrescrever);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public bool ApagarBanco(ref String MensagemErro)
		{
			MDN_GlobalVars.EscreveLogGeral("MDN_Manutencao.ApagarBanco(ref string MensagemErro)", EN_NiveisLog.SEQUENCIA_METODOS);

			// Closes the shared connection before deleting, since the database file is removed
			// right after.
			if(Conexao.Connection != null && Conexao.Connection.IsOpen)
			{
				try
				{
					MDN_GlobalVars.EscreveLogGeral("O sistema iá desconectar do banco de dados para apagá-lo", EN_NiveisLog.DETALHADO);
					Conexao.Connection.Close();
				}
				catch
				{
					MensagemErro = "Não foi possível fechar a conexão com o banco de dados.";
					return false;
				}
			}
			
			// The result is ignored. A missing state file still writes "O arquivo não existe."
			// into MensagemErro, and that text stays there even when the database delete succeeds.
			ApagarArquivo(MDN_Diretorios.DirDados + "EstadoBancoDados.txt", ref MensagemErro);

			if(ApagarArquivo(MDN_Diretorios.DirDados + "pckdb.db3", ref MensagemErro))
			{
				MDN_GlobalVars.EscreveLogGeral("Banco de dados apagado com sucesso", EN_NiveisLog.DETALHADO);
				return true;
			}
			else
			{
				MDN_GlobalVars.EscreveLogGeral("Erro ao apagar banco de dados. Erro.: " + MensagemErro, EN_NiveisLog.DETALHADO);
				MensagemErro = "Não foi possível apagar o banco de dados." + MensagemErro;
				return false;
			}
		}

		/// <summary>
		/// Builds the path by plain concatenation, so DirAplicacao must end with a separator.
		/// </summary>
		public bool ApagarDataHora(ref String MensagemErro)
		{
			if(ApagarArquivo(MDN_Diretorios.DirAplicacao + "data.dat", ref MensagemErro))
			{
				return true;
			}
			else
			{
				MensagemErro = "Não foi possível apagar o arquivo de data e hora. " + MensagemErro;
				return false;
			}
		}
		
		public bool ApagarEnvelopes(ref String MensagemErro)
		{
			// Deletes every *.LME file in the sent folder. The failure message only adds a prefix
			// to whatever MensagemErro already held.
			if(Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirEnviados, "*.LME"))
			{
				return true;
			}
			else
			{
				MensagemErro = "Não foi possível apagar os envelopes. " + MensagemErro;
				return false;
			}
		}
		
		public bool ApagarDescarga(ref String MensagemErro)
		{
			// The export file has a fixed name; DirExportacao is concatenated directly, so it must
			// end with a separator.
			if(ApagarArquivo(MDN_Diretorios.DirExportacao + "87654321.zfx", ref MensagemErro))
			{
				return true;
			}
			else
			{
				MensagemErro = "Não foi possível apagar a descarga. " + MensagemErro;
				return false;
			}
		}
		
		private bool ConectarBancoDeDados(ref String MensagemErro)
		{
			MDN_GlobalVars.EscreveLogGeral("O sistema vai verificar se está conectado ao banco de dados através da manutenção", EN_NiveisLog.DETALHADO);

			// When not open, points the SQLite data source and database path at pckdb.db3 in the
			// data folder before opening.
			if(Conexao.Connection == null || (Conexao.Connection != null && !Conexao.Connection.IsOpen))
			{
				MDN_GlobalVars.EscreveLogGeral("Não está conectado. Tentará a conexao", EN_NiveisLog.DETALHADO);
				Conexao.IdfBanco = BANCO.SQLITE;
				Conexao.SQLiteStringConnection.DataSource = MDN_Diretorios.DirDados + "pckdb.db3";
                Conexao.DiretorioBanco = MDN_Diretorios.DirDados + "pckdb.db3";

				try
				{
					if(!Conexao.Connection.Open())
					{
						MensagemErro = "Erro ao abrir conexão com o banco de dados!";
						MDN_GlobalVars.EscreveLogGeral(MensagemErro, EN_NiveisLog.DETALHADO);
						return false;
					}
					else
					{
						MDN_GlobalVars.EscreveLogGeral("Conexão estabelecida", EN_NiveisLog.DETALHADO);
						return true;
					}
				}
				catch(Exception Erro)
				{
					MensagemErro = "Não foi possível conectar co banco de dados. Erro.: " + Erro.Message;
					MDN_GlobalVars.EscreveLogGeral(MensagemErro, EN_NiveisLog.DETALHADO);
					return false;
				}
			}
			else
			{
				MDN_GlobalVars.EscreveLogGeral("Já estava conectado", EN_NiveisLog.DETALHADO);
				return true;
			}
		}

		private bool DesconectarBancoDeDados(ref String MensagemErro)
		{
			if(Conexao.Connection != null && !Conexao.Connection.IsOpen)
			{
				try
				{
					if(!Conexao.Connection.Close())
					{
						MensagemErro = "Erro desconectar do banco de dados!";
						return false;
					}
					else
					{
						return true;
					}
				}
				catch(Exception Erro)
				{
					MensagemErro = "Não foi possível desconectar co banco de dados. Erro.: " + Erro.Message;
					return false;
				}
			}
			else
				return true;
		}
		public struct DadosLMMS
		{
		     public String EnderecoServidor;
		     public int Porta;
		     public String ChaveSecreta;
		     public String Login;
		     public String Senha;
		}
		
		/// <summary>
		/// Returns null when the connection fails or either table is missing.
		/// </summary>
		public Ldx_DbDataTable BuscaDadosConexaoLMMS()
		{
			string retorno = "";
			if (!ConectarBancoDeDados(ref retorno))
				return null;

			if (!Conexao.Connection.ExistTable("TMVSCONEXAO") || !Conexao.Connection.ExistTable("TMVSLMMC"))
				return null;

			// The LEFT JOIN keeps every TMVSCONEXAO row. Port, secret and server come from
			// TMVSLMMC when present and from TMVSCONEXAO otherwise, while SENHA and LOGIN exist
			// only in TMVSLMMC.
			string sCmd =
				" SELECT" +
				"      CONEX.CDCNX AS CDCNX," +
				"      LMMS.PASS  AS SENHA," +
				"      CONEX.DSCNX," +
				"      IFNULL(LMMS.PORTA,  CONEX.PORTA)  AS PORTA," +
				"      IFNULL(LMMS.SECRET, CONEX.SECRET) AS SECRET," +
				"      IFNULL(LMMS.SERVER, CONEX.SERVER) AS SERVIDOR," +
				"      LMMS.USER  AS LOGIN" +
				" FROM" +
				"      TMVSCONEXAO CONEX" +
				"          LEFT JOIN TMVSLMMC LMMS ON (CONEX.CDCNX = LMMS.CDCNX) ";

			Ldx_DbDataTable result =  Conexao.Connection.SelectTable(sCmd);

			// The disconnect result is not checked; the table is returned regardless.
			DesconectarBancoDeDados(ref retorno);

			return result;
		}

        /// <summary>
        /// Returns full paths; Directory.GetFiles throws if the log folder does not exist.
        /// </summary>
        public List<String> ListaArquivosLog() {
            List<String> lstArquivos = new List<String>();
            lstArquivos.AddRange(Directory.GetFiles(MDN_Diretorios.DirLog));
            return lstArquivos;
        }

        public List<String> ListaArquivosBackupDescarga()
        {
            List<String> lstArquivos = new List<String>();
            lstArquivos.AddRange(Directory.GetFiles(MDN_Diretorios.DirBackup));
            return lstArquivos;
        }

        /// <summary>
        /// Unlike the instance overload, it silently does nothing when the file is absent and
        /// reports nothing.
        /// </summary>
        public static void ApagarArquivo(String caminhoArquivo)
        {
            if ( File.Exists(caminhoArquivo) )
            {
                System.IO.File.Delete(caminhoArquivo);
            }
        }
	}

}
