/*
 * Keeps the name of the last image envelope applied in a text file in the application directory,
 * and uses it to pick which envelope names from a server listing still need processing.
 * ObtemListaEnvelopesBaixar sorts the listing and keeps names that sort after the stored name.
 * AtualizaImagens then opens each chosen envelope and extracts its addressing file into the temp
 * directory. Each line of that file names a file and a subdirectory, and the named object is
 * extracted under the images directory. After each envelope is fully extracted, the stored name is
 * rewritten, so a failure part-way keeps earlier envelopes recorded as done.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Landix;
using System.IO;


namespace Modelo
{
    public class MDN_Imagens
    {
        public const string NOME_ARQUIVO_ULTIMO_ENVELOPE = "data_imagem.txt";

        private const string NOME_ARQUIVO_ENDERECAMENTO = "end_img.txt";

        /// <summary>
        /// Sorts the caller's list in place. When the marker file is missing or empty, the stored
        /// name is empty, so every non-empty name passes the filter and is returned.
        /// </summary>
        public static List<string> ObtemListaEnvelopesBaixar(List<string> listaArquivosLMMS)
        {
            List<string> retorno = new List<string>();
            string nomeArquivoUltimoEnvelope = ObtemNomeUltimoEnvelopeRecebido();

            // Ordenamento para garantir que a mensagem com a maior data esteja
            // na última posição da lista. O método retorna em ordem alfabética,
            // o que não é ideal para obter os nomes de envelopes que possuem data
            // no nome do arquivo.
            listaArquivosLMMS.Sort(new ComparadorStrings());

            foreach (string nomeArquivoEnvelope in listaArquivosLMMS)
            {
                // Keeps names for which String.Compare returns 1 against the stored name, meaning
                // they sort after it. With names built as the same prefix plus a yyyyMMddHHmmss
                // stamp, a later stamp sorts after an earlier one.
                if (String.Compare(nomeArquivoEnvelope, nomeArquivoUltimoEnvelope) == 1)
                    retorno.Add(nomeArquivoEnvelope);
            }

            return retorno;
        }

        /// <summary>
        /// Writes an empty marker file only when none exists and the platform is one of the three
        /// listed; on any other platform nothing is created.
        /// </summary>
        public static void VerificaECriaArquivoUltimoEnvelope()
        {
            if (!File.Exists(Path.Combine(MDN_Diretorios.DirAplicacao, NOME_ARQUIVO_ULTIMO_ENVELOPE)))
                switch (MDN_GlobalVars.IdfPlataforma)
                {
                    case ENN_IdfPlataforma.WHANDHELD:
                    case ENN_IdfPlataforma.WINDOWS:
                    case ENN_IdfPlataforma.ANDROID:
                        CriaArquivoEnvelope(String.Empty);
                        break;
                }
        }

        /// <summary>
        /// FileMode.CreateNew throws if the file already exists, so callers must check for the file
        /// or delete it before calling.
        /// </summary>
        private static void CriaArquivoEnvelope(string nomeUltimoArquivo)
        {
            FileStream fstream = new FileStream(Path.Combine(MDN_Diretorios.DirAplicacao,
                NOME_ARQUIVO_ULTIMO_ENVELOPE), FileMode.CreateNew);

            byte[] textAsBytes = System.Text.Encoding.Default.GetBytes(nomeUltimoArquivo);
            fstream.Write(textAsBytes, 0, textAsBytes.Length);
            fstream.Close();
        }

        /// <summary>
        /// Returns the whole marker file decoded with Encoding.Default, or an empty string when the
        /// file does not exist.
        /// </summary>
        private static string ObtemNomeUltimoEnvelopeRecebido()
        {
            string arquivoData = Path.Combine(MDN_Diretorios.DirAplicacao, NOME_ARQUIVO_ULTIMO_ENVELOPE);

            if (!File.Exists(arquivoData))
                return String.Empty;

            FileStream fstream = new FileStream(arquivoData, FileMode.Open);
            byte[] buffer = new byte[fstream.Length];

            fstream.Read(buffer, 0, (int)fstream.Length);
            fstream.Close();
            fstream = null;

            return System.Text.Encoding.Default.GetString(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Stops and returns false at the first envelope whose addressing file cannot be extracted.
        /// Envelopes handled before that one stay applied and recorded.
        /// </summary>
        public static bool AtualizaImagens(List<string> listaEnvelopes, ref string mensagemRetorno)
        {
            string arquivoEndereco = Path.Combine(MDN_Diretorios.DirTemp, NOME_ARQUIVO_ENDERECAMENTO);


            foreach (string nomeArquivoEnvelope in listaEnvelopes)
            {
                // Removes the previous envelope's addressing file first, so a leftover copy is
                // never read for this envelope.
                if (File.Exists(arquivoEndereco))
                    File.Delete(arquivoEndereco);

                MDN_Envelope_Base envelopeBase = new MDN_Envelope_Base(nomeArquivoEnvelope);

                if (!envelopeBase.ExtrairObjeto(MDN_Diretorios.DirTemp, NOME_ARQUIVO_ENDERECAMENTO))
                {
                    mensagemRetorno = "Não foi possível extrair o arquivo de endereçamento";
                    return false;
                }

                var fileStream = new FileStream(arquivoEndereco, FileMode.Open);
                var sr = new StreamReader(fileStream);

                while (sr.Peek() >= 0)
                {
                    // Splits each line on a space: info[0] is the file name and info[1] is the
                    // subdirectory relative to the images directory.
                    string[] info = sr.ReadLine().Split(' ');
                    string caminhoDiretorioArquivo = Path.Combine(MDN_Diretorios.DirArquivosImagens, info[1]);

                    // Skips the line when the subdirectory leaves the images directory or the file
                    // name leaves the subdirectory, for example when a part starts with "..".
                    if (!CaminhoDentroDe(MDN_Diretorios.DirArquivosImagens, caminhoDiretorioArquivo) ||
                        !CaminhoDentroDe(caminhoDiretorioArquivo, Path.Combine(caminhoDiretorioArquivo, info[0])))
                        continue;

                    if (!Directory.Exists(caminhoDiretorioArquivo))
                        Directory.CreateDirectory(caminhoDiretorioArquivo);

                    envelopeBase.ExtrairObjeto(caminhoDiretorioArquivo, info[0]);
                }

                sr.Close();
                envelopeBase.FechaEnvelope();
                // Stores only the bare file name, which is the form ObtemListaEnvelopesBaixar
                // compares against.
                AtualizaArquivoUltimoEnvelope(Path.GetFileName(nomeArquivoEnvelope));
            }



            return true;
        }

        /// <summary>
        /// Normalises both paths with GetFullPath, treating empty as the current directory, and
        /// appends a separator before the prefix test. For example, base /a/img and path /a/img2/x
        /// become "/a/img/" and "/a/img2/x/", which gives false. A path equal to the base gives
        /// true.
        /// </summary>
        private static bool CaminhoDentroDe(string diretorioBase, string caminho)
        {
            string separador = Path.DirectorySeparatorChar.ToString();
            string raiz = Path.GetFullPath(String.IsNullOrEmpty(diretorioBase) ? "." : diretorioBase).TrimEnd(Path.DirectorySeparatorChar) + separador;
            string alvo = Path.GetFullPath(String.IsNullOrEmpty(caminho) ? "." : caminho).TrimEnd(Path.DirectorySeparatorChar) + separador;
            return alvo.StartsWith(raiz, StringComparison.Ordinal);
        }

        /// <summary>
        /// Deletes before creating because CriaArquivoEnvelope refuses to overwrite.
        /// </summary>
        public static void AtualizaArquivoUltimoEnvelope(string nomeEnvelope)
        {
            string nomeArquivoEnvelope = Path.Combine(MDN_Diretorios.DirAplicacao, NOME_ARQUIVO_ULTIMO_ENVELOPE);

            if (File.Exists(nomeArquivoEnvelope))
                File.Delete(nomeArquivoEnvelope);

            CriaArquivoEnvelope(nomeEnvelope);
        }

        /// <summary>
        /// Returns true both when the marker file is missing and when it has zero length.
        /// </summary>
        public static bool VerificaArquivoVazio()
        {
            string arquivoData = Path.Combine(MDN_Diretorios.DirAplicacao, NOME_ARQUIVO_ULTIMO_ENVELOPE);

            if (!File.Exists(arquivoData))
                return true;

            var fileStream = new FileStream(arquivoData, FileMode.Open);

            if (fileStream.Length == 0)
            {
                fileStream.Close();
                fileStream = null;

                return true;
            }

            fileStream.Close();
            fileStream = null;

            return false;
        }

        //Envelope gerado na carga inicial
        public static void PopulaDataEmArquivo(DateTime data, string plataforma)
        {
            // Builds a name such as the platform prefix plus a 14-digit stamp plus ".eim". Later
            // envelopes with the same prefix therefore compare greater in
            // ObtemListaEnvelopesBaixar.
            AtualizaArquivoUltimoEnvelope(Path.ChangeExtension(plataforma + data.ToString("yyyyMMddHHmmss"), ".eim"));
        }

        internal class ArquivoData
        {
            public string NomeArquivo { get; private set; }
            public DateTime Data { get; private set; }

            public ArquivoData(string nomeArquivo, DateTime data)
            {
                NomeArquivo = nomeArquivo;
                Data = data;
            }
        }

        /// <summary>
        /// Uses the same String.Compare as the filter, so the sorted order and the "newer than"
        /// test agree.
        /// </summary>
        public class ComparadorStrings : IComparer<string>
        {
            public int Compare(string string1, string string2)
            {
                return String.Compare(string1, string2);
            }
        }
    }
}
