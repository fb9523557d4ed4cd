/*
 * Android version of the maintenance operations. It checks that external storage is mounted and
 * measures free space with StatFs. It copies the export file, the SQLite database and the export
 * backups to the storage folders built by the base constructor, and can import a database from
 * there. Every copy refuses to replace files already on the card. Operations on the database first
 * close the shared connection.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.OS;
using System.Landix;

using Persistencia;

namespace Modelo
{
	public class MDN_Manutencao_Android : MDN_Manutencao
	{
		public MDN_Manutencao_Android(string CaminhoDiretorioParaCopia) : base(CaminhoDiretorioParaCopia)
		{
		}
		protected override bool CartaoSdMontando()
		{
			return Android.OS.Environment.ExternalStorageState == Android.OS.Environment.MediaMounted;
		}
		protected override long ObtemEspacoLivreDiretorio(string Diretorio)
		{
			StatFs Stats = new StatFs(Diretorio);
			// Casts to long before multiplying so the result cannot overflow int. For example,
			// 1,000,000 blocks of 4096 bytes is 4,096,000,000, which is beyond int's range.
			return (long)Stats.AvailableBlocks * Stats.BlockSize;
		}

		/// <summary>
		/// Steps run in order: mounted storage, an existing source file, creating the destination
		/// folder (Create does nothing if it already exists), refusing an existing target, then
		/// copying without overwrite.
		/// </summary>
		public bool CopiarDescarga(ref String MensagemErro)
		{
			if (!CartaoSdMontando())
			{
				MensagemErro = "O Cartão SD não está montado";
				return false;
			}

			FileInfo ArquivoOriginal = new FileInfo(MDN_Diretorios.DirExportacao + "87654321.zfx");
			if (!ArquivoOriginal.Exists)
			{
				MensagemErro = "Não existe arquivo de descarga gerado na aplicação!";
				return false;
			}

			DirectoryInfo diretorioDestino = new DirectoryInfo(caminhoDiretorioDescarga);
			try
			{
				diretorioDestino.Create();
			}
			catch
			{
				MensagemErro = "Não foi possível criar o diretório de destino.";
				return false;
			}

			FileInfo ArquivoDestino = new FileInfo(caminhoDiretorioDescarga + "87654321.zfx");
			if (ArquivoDestino.Exists)
			{
				MensagemErro = "Não foi possível copiar a descarga. Já existe um arquivo de descarga no cartão SD.";
				return false;
			}

			if (CopiarArquivo(ArquivoOriginal, ArquivoDestino, false, ref MensagemErro))
			{
				return true;
			}
			else
			{
				MensagemErro = "Não foi possível copiar a descarga. " + MensagemErro;
				return false;
			}
		}
		
		public bool CopiarBancoDeDados(ref String MensagemErro)
		{
			if(!CartaoSdMontando())
			{
				MensagemErro = "O Cartão SD não está montado";
				return false;
			}
			
			FileInfo ArquivoOriginal = new FileInfo(MDN_Diretorios.DirDados + "pckdb.db3");
			if(!ArquivoOriginal.Exists)
			{
				MensagemErro = "Não foi encontrado o arquivo de banco de dados da aplicação!";
				return false;
			}
			
			// The connection is closed before the database file is copied. If Close reports
			// failure, the copy does not start.
			if (Conexao.Connection != null && Conexao.Connection.IsOpen)
			{
				if (!Conexao.Connection.Close())
				{
					MensagemErro = "Não foi possível finalizar a conexão com o banco de dados antes de copiá-lo.";
					return false;
				}
				Ldx_Object.GravaLogDebug("MAN", "Erro ao finalizar a conexão");
			}
			DirectoryInfo diretorioDestino = new DirectoryInfo(caminhoDiretorioDados);
			
			try
			{
				diretorioDestino.Create();
			}
			catch
			{
				MensagemErro = "Não foi possível criar o diretório de destino.";
				return false;
			}
			
			FileInfo ArquivoDestino = new FileInfo(caminhoDiretorioDados + "pckdb.db3");
			if(ArquivoDestino.Exists)
			{
				MensagemErro = "Não foi possível copiar o banco de dados. Já existe um arquivo de banco de dados no cartão SD.";
				return false;
			}
			
			if(CopiarArquivo(ArquivoOriginal, ArquivoDestino, false, ref MensagemErro))
			{
				return true;
			}
			else
			{
				MensagemErro = "Não foi possível copiar o banco de dados. " + MensagemErro;
				return false;
			}
		}

		/// <summary>
		/// Fails when there are no local backups or the card's backup folder already holds files.
		/// The space check is done once for the whole set.
		/// </summary>
		public bool copiaBackupDescargas(ref string MensagemErro)
		{
			if (!CartaoSdMontando())
			{
				MensagemErro = "O Cartão SD não está montado";
				return false;
			}
			DirectoryInfo diretorioOrigem = new DirectoryInfo(MDN_Diretorios.DirBackup);

			FileInfo[] ListaArquivos = diretorioOrigem.GetFiles();
			if (ListaArquivos.Length == 0)
			{
				MensagemErro = "Não existe nenhum backup de descarga na aplicação!";
				return false;
			}

			DirectoryInfo diretorioDestino = new DirectoryInfo(caminhoDiretorioBackup);
			try
			{
				diretorioDestino.Create();
			}
			catch
			{
				MensagemErro = "Não foi possível criar o diretório de destino!";
				return false;
			}

			if (diretorioDestino.GetFiles().Length != 0)
			{
				MensagemErro = "Não foi possível copiar os backups de descarga. Existem descargas na pasta de backup no cartão SD.";
				return false;
			}

			if (!TemEspacoSuficienteCopia(diretorioDestino.FullName, ListaArquivos))
			{
				MensagemErro = "Sem espaço suficiente no cartão SD.";
				return false;
			}
			
			// Stops at the first failed copy; files copied before it stay on the card.
			foreach (FileInfo f in ListaArquivos)
			{
				if (!CopiarArquivo(f, new FileInfo(caminhoDiretorioBackup + f.Name), false, ref MensagemErro))
				{
					MensagemErro = "Não foi possível copiar todos os backups." + MensagemErro;
					return false;
				}
			}
			return true;
		}
		
		public bool importaBanco(ref String MensagemErro)
		{
			if(!CartaoSdMontando())
			{
				MensagemErro = "O Cartão SD não está montado";
				return false;
			}
			// The connection must be closed before the local database file is deleted and
			// replaced.
			if (Conexao.Connection != null && Conexao.Connection.IsOpen)
				if (!Conexao.Connection.Close())
				{
					MensagemErro = "Não foi possível finalizar a conexão com o banco de dados.";
					return false;
				}

			FileInfo ArquivoOriginal = new FileInfo(MDN_Diretorios.DirDados + "pckdb.db3");
			FileInfo ArquivoBanco = new FileInfo(caminhoDiretorioDados + "pckdb.db3");
			if (!ArquivoBanco.Exists)
			{
				MensagemErro = "Não existe banco de dados no cartão SD para importação.";
				return false;
			}
			// The local database is deleted before the copy, so if the copy then fails no local
			// database remains. When no local database existed, its folder is created so CopyTo
			// has a target.
			if(ArquivoOriginal.Exists)
			{
				try
				{
					ArquivoOriginal.Delete();
				}
				catch
				{
					MensagemErro = "Não foi possível deletar o banco da pasta de dados da aplicação.";
					return false;
				}
			}
			else
			{
				ArquivoOriginal.Directory.Create();
			}
			try
			{
				ArquivoBanco.CopyTo(ArquivoOriginal.FullName, true);
			}
			catch
			{
				MensagemErro = "Erro ao copiar banco do cartão SD para a pasta da aplicação.";
				return false;
			}
			
			// A chmod failure returns false even though the database file has already been
			// replaced.
			if (Ldx_System.ExecutaChmod(ArquivoOriginal, 777, ref MensagemErro))
			{
				return true;
			}
			else
			{
				MensagemErro = "O banco de dados foi importado, porém não foi possível aplicar os diretos no mesmo.\n" + MensagemErro;
				return false;
			}
		}
	}
}
