/*
 * Wraps a FileInfo for one path, exposing its name, extension, size, creation time and existence,
 * and attaches a file-type record that MDN_FileTipo.InstanciaTipo looks up from the extension.
 * ShellExecute uses that record to pick a MIME type, falling back to Android's MimeTypeMap and
 * then to URLConnection's guess from the name, before it starts a view intent. Deletion and launch
 * report failure as a false result plus a message in a ref string, not as exceptions. A static
 * helper empties the rule-media directory.
 */
using System;
using System.IO;
using System.Landix;
using Android.Webkit;
using Android.Content;
using Android.Net;
using Java.IO;

namespace Modelo
{
    public class MDN_File
    {
        /// <summary>
        /// Every property reads this object; setting CaminhoCompleto replaces it outright, so no
        /// cached metadata from an earlier path survives.
        /// </summary>
        private FileInfo arquivoBase;

        public string CaminhoCompleto
        {
            get { return arquivoBase.FullName; }
            // Besides swapping the FileInfo, this reloads the type, which runs a database query by
            // extension.
            set
            {
                arquivoBase = new FileInfo(value);
                CarregaTipo();
            }
        }

        public string Nome
        {
            get { return arquivoBase.Name; }
        }

        public string Extensao
        {
            get { return arquivoBase.Extension; }
        }

        public bool Existe
        {
            get
            {
                // FileInfo caches its state, so without Refresh a file created or deleted after
                // construction would report a stale Exists.
                arquivoBase.Refresh();
                return arquivoBase.Exists;
            }
        }

        public string Hash
        {
            get { return ""; }
        }

        public long Tamanho
        {
            get { return arquivoBase.Length; }
        }

        public DateTime DataCriacao
        {
            get { return arquivoBase.CreationTime; }
        }

        private MDN_FileTipo tipoArquivo;
        public MDN_FileTipo TipoArquivo
        {
            get { return tipoArquivo; }
        }

        public MDN_File(string caminhoCompletoArquivo)
        {
            CaminhoCompleto = caminhoCompletoArquivo;
            CarregaTipo();
        }

        public MDN_File(FileInfo arquivo)
        {
            arquivoBase = arquivo;
            CarregaTipo();
        }

        private void CarregaTipo()
        {
            tipoArquivo = MDN_FileTipo.InstanciaTipo(Extensao);
        }

        #region Método de Remoção dos Arquivos de Regras na Reinstrução
        /// <summary>
        /// Deletes every entry matched by "*.*" in the rule directory and returns true once the
        /// loop finishes.
        /// </summary>
        public static bool RemoveFileRegraNegociacao()
        {
            foreach (string file in Ldx_Diretorio.GetFiles(MDN_Diretorios.DirMidia_Regra, "*.*"))
            { 
               Ldx_File.Deleta(file); 
            }
            return true;
        }
        #endregion

        #region Métodos
        public bool Excluir(ref string mensagemErro)
        {
            // Existe refreshes first, so a file removed by someone else since construction is
            // reported here and not as a Delete exception.
            if (!Existe)
            {
                mensagemErro = "O arquivo não foi encontrado";
                return false;
            }

            try
            {
                arquivoBase.Delete();
                return true;
            }
            catch (Exception err)
            {
                mensagemErro = err.Message;
                return false;
            }
        }
        #endregion

        public bool ShellExecute(Context contexto, ref string mensagemErro)
        {
            if (!this.Existe)
            { 
                mensagemErro = "Arquivo [" + this.Nome + "] não existe.";
            }

            String mimetype = "";

            // Example: for a known type whose DSNOME is empty, the extension goes to MimeTypeMap;
            // for DESCONHECIDO both earlier lookups are skipped and the name-based guess is used.
            if (this.TipoArquivo.Tipo != ENN_TipoFile.DESCONHECIDO)
            {
                mimetype = this.TipoArquivo.Descricao;

                if (mimetype.Length <= 0)
                {
                    mimetype = MimeTypeMap.Singleton.GetMimeTypeFromExtension(this.TipoArquivo.Extensao);
                }
            }

            if (mimetype.Length <= 0)
            {
                mimetype = Java.Net.URLConnection.GuessContentTypeFromName(this.CaminhoCompleto);
            }

            Intent intentApp = new Intent(Android.Content.Intent.ActionView);
            intentApp.SetDataAndType(global::Android.Net.Uri.FromFile(new global::Java.IO.File(this.CaminhoCompleto)), mimetype);

            try
            {
                contexto.StartActivity(intentApp);
                return true;
            }
            catch
            {
                mensagemErro = "Tipo de arquivo desconhecido.";
                return false;
            }
        }
    }
}
