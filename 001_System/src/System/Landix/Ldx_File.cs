/*
 * Provides static file helpers for an Android app: existence, copy, delete, text read and write,
 * directory listing and move, single-file GZip compression, zip creation and extraction through
 * Java.Util.Zip, password-protected zips through SharpZipLib, and saving a drawable resource as an
 * image file. Most methods catch errors and return false, and some also fill a message parameter.
 * Copia, the GZip Compacta, Descompacta, GetPastas and Move let exceptions reach the caller.
 * Extracted files are written to dirDestino plus the entry name by plain string concatenation, so
 * dirDestino must end with a path separator.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Android.Content;
using System.IO.Compression;
using Java.Util.Zip;


namespace System.Landix
{
    public static class Ldx_File
    {
        /// <summary>
        /// Any exception, such as one from an invalid path, is reported as "not there".
        /// </summary>
        public static bool Existe(string filename)
        {
            try
            {
                return (File.Exists(filename));
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static bool Copia(string filenamein, string filenameout, bool reescreve)
        {
            try
            {
                File.Copy(filenamein, filenameout, reescreve);
                return true;
            }
            catch (Exception e1)
            {
                // Errors are rethrown, so whenever the method returns, it returns true.
                throw e1;
            }
        }
        public static bool Deleta(string filename)
        {
            try
            {
                // File.Delete does not treat a missing file as an error, so this still returns
                // true in that case.
                File.Delete(filename);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// conteudo is left untouched when the file is missing or cannot be read.
        /// </summary>
        public static bool Ler(string path, ref string conteudo)
        {
            if (!Existe(path))
                return false;
            try
            {
                conteudo = File.ReadAllText(path);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool Escreve(string path, string conteudo, bool append)
        {
            try
            {
                // AppendAllText creates the file when it does not exist, so append mode also works
                // for a new file.
                if (!append)
                    File.WriteAllText(path, conteudo);
                else
                    File.AppendAllText(path, conteudo);
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool Compacta(string arqASerCompactado, string arqCompactado)
        {
            if (!File.Exists(arqASerCompactado))
                return false;
            // The output folder is created first when it is missing.
            string dir = Path.GetDirectoryName(arqCompactado);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            using (FileStream zfile = new FileStream(arqCompactado, FileMode.Create, FileAccess.Write))
            {
                using (GZipStream compactar = new GZipStream(zfile, CompressionMode.Compress))
                {
                    // The whole input is read into memory and written through the GZip stream in
                    // one call.
                    byte[] inFile = File.ReadAllBytes(arqASerCompactado);
                    compactar.Write(inFile, 0, inFile.Length);
                    compactar.Flush();
                }
            }
            return true;
        }
        public static bool Descompacta(string arqCompactado, string arqDescompactado)
        {
            if (!File.Exists(arqCompactado))
                return false;

            string dir = Path.GetDirectoryName(arqDescompactado);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            using (FileStream sourceFile = new FileStream(arqCompactado, FileMode.Open, FileAccess.Read))
            using (FileStream destFile = new FileStream(arqDescompactado, FileMode.Create, FileAccess.Write))
            using (GZipStream descompactar = new GZipStream(sourceFile, CompressionMode.Decompress))
            {
                int count;
                // Reads 100-byte chunks until Read returns 0; the final pass writes zero bytes.
                do
                {
                    byte[] bArr = new byte[100];
                    count = descompactar.Read(bArr, 0, bArr.Length);
                    destFile.Write(bArr, 0, count);
                } while (count > 0);
            }
            return true;
        }
        public static bool DescompactaArquivoZip(string nomeDirCompactado, string dirDestino)
        {
            bool retorno = true;
            try
            {
                using (ZipInputStream zipIS = new ZipInputStream(File.OpenRead(nomeDirCompactado)))
                {
                    ZipEntry entry;
                    while ((entry = zipIS.NextEntry) != null)
                    {
                        // An empty name, or a name with a ".." segment between slashes or
                        // backslashes, throws here, and the catch below turns that into false.
                        // Entries already written stay on disk.
                        if (!NomeEntradaPermaneceNoDestino(entry.Name))
                            throw new IOException("Entrada inválida no arquivo compactado: " + entry.Name);
                        using (FileStream zOut = File.Create(dirDestino + entry.Name))
                        {
                            int count = 2048;
                            byte[] data = new byte[count];
                            while (true)
                            {
                                count = zipIS.Read(data, 0, data.Length);
                                if (count <= 0)
                                    break;
                                zOut.Write(data, 0, count);
                            }
                            zOut.Close();
                        }
                    }
                    zipIS.Close();
                }
            }
            catch
            {
                retorno = false;
            }
            return retorno;
        }

        /// <summary>
        /// Splitting on both separators refuses both "a/../b" and "a\..\b", while a name such as
        /// "..x" still passes.
        /// </summary>
        private static bool NomeEntradaPermaneceNoDestino(string nomeEntrada)
        {
            if (string.IsNullOrEmpty(nomeEntrada))
                return false;
            foreach (string parte in nomeEntrada.Split('/', '\\'))
            {
                if (parte == "..")
                    return false;
            }
            return true;
        }

        public static bool VerificaSeDiretorio(string path)
        {
            Java.IO.File dir = new Java.IO.File(path);
            return dir.IsDirectory;
        }

        /// <summary>
        /// Folders come before files in the result, and a path that is not a directory gives null.
        /// </summary>
        public static string[] GetArquivosPastas(string pathDiretorio)
        {
            if (VerificaSeDiretorio(pathDiretorio))
            {
                string[] pastas = Directory.GetDirectories(pathDiretorio);
                string[] arquivos = Directory.GetFiles(pathDiretorio);
                List<string> retorno = new List<string>();
                retorno.AddRange(pastas);
                retorno.AddRange(arquivos);
                return retorno.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Só as subpastas do diretório.
        /// </summary>
        public static string[] GetPastas(string pathDiretorio)
        {
            return Directory.GetDirectories(pathDiretorio);
        }

        /// <summary>
        /// Move o arquivo, substituindo o destino se existir.
        /// </summary>
        public static void Move(string origem, string destino)
        {
            // The third argument lets an existing destination be replaced instead of throwing.
            File.Move(origem, destino, true);
        }

        /// <summary>
        /// Any existing zip is deleted first. Each entry is named by the file name only, so files
        /// from different folders with the same name collide; Java's ZipOutputStream rejects the
        /// duplicate, and the catch then discards the whole zip. On any failure the partial zip is
        /// closed and deleted, and mensagemErro names the file that failed.
        /// </summary>
        public static bool Compacta(string caminhoArquivoCompactado, List<string> listaArquivos, ref string mensagemErro)
        {
            //Caso o arquivo já exista realiza a deleção do mesmo
            Deleta(caminhoArquivoCompactado);

            //Cria arquivo compactado
            ZipOutputStream zipOut;
            try
            {
                zipOut = new ZipOutputStream(System.IO.File.OpenWrite(caminhoArquivoCompactado));
            }
            catch (Exception)
            {
                mensagemErro = "Não foi possível criar o arquivo compactado.";
                return false;
            }

            foreach (string arquivo in listaArquivos)
            {
                FileStream reader = null;
                try
                {
                    // Opened as bytes, so the zip holds the file's bytes as they are, text or not.
                    reader = File.OpenRead(arquivo); //Realiza leitura do arquivo
                }
                catch (Exception e)
                {
                    mensagemErro = "Não foi possível compactar o arquivo " + arquivo + ". Erro: " + e.Message;
                    zipOut.Close();
                    zipOut.Dispose();
                    System.IO.File.Delete(caminhoArquivoCompactado);
                    return false;
                }

                try
                {
                    //Cria a próxima entrada
                    zipOut.PutNextEntry(new ZipEntry(Path.GetFileName(arquivo)));

                    int count = 0;
                    FileInfo fileInf = new FileInfo(arquivo);
                    // The buffer holds the whole file, and the count bytes read are stored.
                    byte[] bytes = new byte[fileInf.Length];
                    count = reader.Read(bytes, 0, bytes.Length);
                    zipOut.Write(bytes, 0, count);
                    zipOut.CloseEntry();
                }
                catch (Exception e)
                {
                    mensagemErro = "Não foi possível compactar o arquivo \"" + arquivo + "\". Erro: " + e.Message;
                    zipOut.Close();
                    zipOut.Dispose();
                    System.IO.File.Delete(caminhoArquivoCompactado);
                    return false;
                }
                finally
                {
                    // Runs on every path out of the try block, including after the catch returns.
                    reader.Dispose();
                }
            }
            zipOut.Close();

            return true;
        }

        /// <summary>
        /// Compacta um arquivo num zip protegido por senha, com o nome de entrada dado.
        /// </summary>
        public static bool CompactaComSenha(string arquivo, string caminhoArquivoCompactado, string nomeEntrada, string senha)
        {
            string mensagemErro = "";
            // Stores the single file under nomeEntrada instead of its own name; the error text is
            // discarded and only the result is returned.
            return CompactaComSenha(caminhoArquivoCompactado, new List<string> { arquivo }, ref mensagemErro, senha, nomeEntrada);
        }

        /// <summary>
        /// Compacta os arquivos (cada um pelo seu nome) num zip protegido por senha.
        /// </summary>
        public static bool CompactaComSenha(string caminhoArquivoCompactado, List<string> listaArquivos, ref string mensagemErro, string senha)
        {
            return CompactaComSenha(caminhoArquivoCompactado, listaArquivos, ref mensagemErro, senha, null);
        }

        /// <summary>
        /// A null nomeEntrada gives each entry its file's name, while a non-null value names every
        /// entry, so only the single-file overload passes one. Password is set before any entry is
        /// added, so every entry is written with it. On failure the partial zip is deleted.
        /// </summary>
        private static bool CompactaComSenha(string caminhoArquivoCompactado, List<string> listaArquivos, ref string mensagemErro, string senha, string nomeEntrada)
        {
            Deleta(caminhoArquivoCompactado);
            try
            {
                using (var zipOut = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(caminhoArquivoCompactado)))
                {
                    zipOut.Password = senha;
                    foreach (string arquivo in listaArquivos)
                    {
                        zipOut.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(nomeEntrada ?? Path.GetFileName(arquivo)));
                        using (FileStream origem = File.OpenRead(arquivo))
                            origem.CopyTo(zipOut);
                        zipOut.CloseEntry();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                mensagemErro = "Não foi possível compactar o arquivo " + caminhoArquivoCompactado + ". Erro: " + e.Message;
                Deleta(caminhoArquivoCompactado);
                return false;
            }
        }

        /// <summary>
        /// Extrai do zip protegido por senha o arquivo nomeArquivo para dirDestino + nomeArquivo.
        /// </summary>
        public static bool DescompactaArquivoZipComSenha(string nomeArquivoCompactado, string dirDestino, ref string mensagemErro, string senha, string nomeArquivo)
        {
            try
            {
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(nomeArquivoCompactado))
                {
                    zip.Password = senha;
                    // The entry is looked up by its exact name inside the zip, and the output goes
                    // to dirDestino + nomeArquivo, replacing any existing file.
                    var entrada = zip.GetEntry(nomeArquivo);
                    if (entrada == null)
                    {
                        mensagemErro = "O arquivo " + nomeArquivo + " não está no arquivo compactado.";
                        return false;
                    }
                    using (Stream origem = zip.GetInputStream(entrada))
                    using (FileStream destino = File.Create(dirDestino + nomeArquivo))
                        origem.CopyTo(destino);
                }
                return true;
            }
            catch (Exception e)
            {
                mensagemErro = "Não foi possível descompactar o arquivo " + nomeArquivoCompactado + ". Erro: " + e.Message;
                return false;
            }
        }


        /// <summary>
        /// Any existing output file is deleted first. If decoding fails, the bitmap is null, so
        /// Compress throws inside the try and the method returns false with the exception message.
        /// Quality is passed as 100.
        /// </summary>
        public static bool ExtrairDrawableResource(Android.Content.Res.Resources resources, int idDrawable, string caminhoArquivoSaida, Android.Graphics.Bitmap.CompressFormat formatoSaida, ref string mensagemErro)
        {
            //Recupera o id do arquivo de imagem em questão.
            Android.Graphics.Bitmap imagem = Android.Graphics.BitmapFactory.DecodeResource(resources, idDrawable);

            //Caso o arquivo já exista realiza a deleção do mesmo
            Deleta(caminhoArquivoSaida);

            //Realiza gravação do arquivo
            try
            {
                FileStream stream = new System.IO.FileStream(caminhoArquivoSaida, System.IO.FileMode.Create);
                imagem.Compress(formatoSaida, 100, stream);
                stream.Close();
                return true;
            }
            catch (Exception e)
            {
                mensagemErro = e.Message;
                return false;
            }
        }
    }
}
