/*
 * Builds the app's folder paths as strings rooted at the personal folder from
 * Environment.GetFolderPath. Most are static readonly fields built from one another, so each is
 * fixed when the class is first initialised. A few are worked out on each read instead: the images
 * folder is probed once across the writable mounts in /proc/mounts and then cached; the
 * external-card paths fall back to folders under DirMidia when the card is not "mounted"; and the
 * database backup path lives in a dirBackup.dat file. Helper methods create the folder set,
 * measure sizes, empty folders and prune old files.
 */
using System;
using System.IO;
using System.Landix;
using System.Collections.Generic;

namespace Modelo
{
    public static class MDN_Diretorios
    {
        public const string SeparadorDir = "/";
        public const string NomeArquivoEmail = "Proposta_Pedido";
        public const string NomeArquivoOrcamentoEmail = "Orcamento";

        /// <summary>
        /// This is a property, so it calls GetFolderPath on every read, but the readonly fields
        /// below capture its value once. The appended "/" lets them add bare names; for example, a
        /// personal folder of "/data/files" gives DirDados = "/data/files/Dados/".
        /// </summary>
        public static string DirAplicacao { get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/"; } }

        public static readonly string DirDados = DirAplicacao + "Dados/";
        public static readonly string DirLog = DirAplicacao + "Log/";
        public static readonly string DirArquivoIncrementaisBoletos = DirAplicacao + "inc/";
        public static readonly string DirRelatorios = DirAplicacao + "Relatorios/";
        public static readonly string DirArquivos = DirAplicacao + "Arquivos/";

        /// <summary>
        /// Holds one of three states: null means not probed yet (or the last probe could not read
        /// the mount table), "" means a probe is in progress, and any other value is the cached
        /// images path.
        /// </summary>
        private static String _dirArquivosImagens = null;
        public static String DirArquivosImagens
        {
            get
            {
                if (_dirArquivosImagens != null)
                    return _dirArquivosImagens;

                // Set to "" before probing; when the mount table cannot be read it is reset so a
                // later read probes again.
                _dirArquivosImagens = "";
                // The result is null only when the mount table could not be read. It is an empty
                // array when no mount qualifies.
                String[] dirStorage = RecuperaTodosDiretoriosStorage();
                if (dirStorage == null)
                {
                    _dirArquivosImagens = null;
                    return "";
                }

                String dirConfiguracaoNaoEncontrada = "";
                // Every mount that already has the images subfolder overwrites the result, so the
                // last such mount in list order wins. Only the first mount is remembered as the
                // fallback.
                foreach (String dirTemp in dirStorage)
                {
                    if (Ldx_Diretorio.Existe(dirTemp + "/Landix/Arquivos/Imagens/"))
                        _dirArquivosImagens = dirTemp + "/Landix/Arquivos/Imagens/";

                    // RecuperaTodosDiretoriosStorage puts the external storage path first when it
                    // is mounted, so in that case the fallback is the card. If the mount list is
                    // empty, the fallback prefix stays "" and the result is the bare subfolder
                    // path.
                    if (dirConfiguracaoNaoEncontrada == "")
                        dirConfiguracaoNaoEncontrada = dirTemp;
                }

                // No mount had the subfolder, so the path is set up under the fallback mount and
                // cached from then on.
                if (_dirArquivosImagens == "")
                {
                    Ldx_Diretorio.Cria_Se_Nao_Existe(dirConfiguracaoNaoEncontrada + "/Landix/Arquivos/Imagens/");
                    _dirArquivosImagens = dirConfiguracaoNaoEncontrada + "/Landix/Arquivos/Imagens/";
                }

                return _dirArquivosImagens;
            }
        }

        /// <summary>
        /// Static initialisers run in textual order, so DirArquivos and DirExportacao are already
        /// set here. If one of them were moved below its users, it would still be null at this
        /// point and the path would be just the suffix, such as "Enviados/".
        /// </summary>
        public static readonly string DirEnviados = DirArquivos + "Enviados/";
        public static readonly string DirImportacao = DirArquivos + "Importacao/";
        public static readonly string DirSlice = DirArquivos + "Slice/";
        public static readonly string DirExportacao = DirArquivos + "Exportacao/";
        public static readonly string DirTemp = DirArquivos + "Temp/";
        public static readonly string DirBackup = DirExportacao + "Backup/";

        /// <summary>
        /// Nothing is cached: each read goes to dirBackup.dat and each write replaces it. The read
        /// starts from "", so the value is empty unless RecuperaDiretorioBackup fills it.
        /// </summary>
        public static String DirBackupBD
        {
            get
            {
                String _dirBkp = "";
                RecuperaDiretorioBackup(ref _dirBkp);

                return _dirBkp;
            }
            set
            {
                GravaDiretorioBackup(value);
            }
        }

        public static String DirTempRaiz
        {
            get
            {
                // Unlike the rest of the class, this uses backslash Windows paths. Any platform
                // other than the two listed yields "".
                switch (MDN_GlobalVars.IdfPlataforma)
                {
                    // Micorsoft.NET Compact Framework
                    case ENN_IdfPlataforma.WHANDHELD:
                        return @"\Temp\";
                    // Microsoft.NET Framework
                    case ENN_IdfPlataforma.WINDOWS:
                        return @"C:\Temp\";
                    default:
                        return "";
                }
            }
        }

        public static readonly string DirMidia = DirAplicacao + "Midia/";
        public static readonly string DirMidia_AudioVideo = DirMidia + "AudioVideo/";
        public static readonly string DirMidia_Html = DirMidia + "HTML/";
        public static readonly string DirMidia_Geolocalizacao = DirMidia + "Geolocalizacao/";
        public static readonly string DirMidia_Layout = DirMidia + "Layout/";
        public static readonly string DirMidia_Mensagem = DirMidia + "Msg/";
        public static readonly string DirMidia_Temp = DirMidia + "Temp/";
        public static readonly string DirMidia_Regra = DirMidia + "Regra/";
        public static readonly string DirMidia_Envproc = DirMidia + "Envproc/";
        public static readonly string DirMidia_Nfe = DirMidia + "nfe/";
        /// <summary>
        /// These two nest under DirMidia_Temp, which is declared above and so is already set.
        /// </summary>
        public static readonly string DirMidia_TempLogCat = DirMidia_Temp + "LogCat/";
        public static readonly string DirMidia_CSV = DirMidia_Temp + "CSV/";

        /// <summary>
        /// Cartão de memória externo do dispositivo Android.
        /// </summary>
        public static string DirCartaoSD { get { return Android.OS.Environment.ExternalStorageDirectory.AbsolutePath; } }
        /// <summary>
        /// Lists candidate storage roots: first the external storage path (if its state is
        /// "mounted" and the path is non-empty), then each writable real mount under /mnt or
        /// /storage. It returns null if anything in the read throws, including when /proc/mounts
        /// cannot be opened.
        /// </summary>
        public static String[] RecuperaTodosDiretoriosStorage()
        {
            String[] lstRetorno = null;
            StreamReader sr = null;

            try
            {
                sr = File.OpenText("/proc/mounts");
                var mounts = new List<string>();

                string str;
                // This local hides the DirCartaoSD property of the same name inside the method.
                var DirCartaoSD = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                if ((Android.OS.Environment.ExternalStorageState == "mounted") && (DirCartaoSD.Length > 0))
                    mounts.Add(DirCartaoSD);

                // Each mounts line reads "device mountpoint fstype options ...". For example,
                // "/dev/block/sdb1 /mnt/ext vfat rw,nosuid 0 0" passes every filter below and adds
                // "/mnt/ext".
                while ((str = sr.ReadLine()) != null)
                {
                    String[] dadosLinha = str.Split(new string[] { " " }, StringSplitOptions.None);
                    if (dadosLinha.Length < 4)
                        continue;

                    // These are substring tests on the device field, so any device name that
                    // merely contains "proc" or "none", for instance, is dropped too.
                    if (dadosLinha[0].Contains("rootfs") ||
                        dadosLinha[0].Contains("tmpfs") ||
                        dadosLinha[0].Contains("devpts") ||
                        dadosLinha[0].Contains("proc") ||
                        dadosLinha[0].Contains("sysfs") ||
                        dadosLinha[0].Contains("none") ||
                        dadosLinha[0].Contains("htcfs"))
                        continue;

                    if (!(dadosLinha[1].StartsWith("/mnt") || dadosLinha[1].StartsWith("/storage")))
                        continue;

                    // Only these four filesystem types are accepted, and the match is exact and
                    // case-sensitive.
                    if (!(dadosLinha[2].Equals("ext3") || dadosLinha[2].Equals("ext4") || dadosLinha[2].Equals("fuse") || dadosLinha[2].Equals("vfat")))
                        continue;

                    // The mount must list "rw" as an exact option; an option such as "rw=x" would
                    // not count.
                    String[] dadosLinha2 = dadosLinha[3].Split(new string[] { "," }, StringSplitOptions.None);

                    bool isWritable = false;
                    foreach (String dado in dadosLinha2)
                    {
                        if (dado.Equals("rw"))
                        {
                            isWritable = true;
                            break;
                        }
                    }
                    if (!isWritable)
                        continue;

                    // The external storage path was already added at the front, so it is skipped
                    // here to avoid listing it twice.
                    if (dadosLinha[1].Equals(DirCartaoSD))
                        continue;

                    mounts.Add(dadosLinha[1]);
                }

                // This is assigned only after the loop finishes, so an exception partway through
                // leaves the result null.
                lstRetorno = mounts.ToArray();
            }
            catch
            { }

            // The reader is closed outside the try, so this runs whether the read succeeded or
            // threw. Any error from Close is ignored.
            if (sr != null)
            {
                try
                {
                    sr.Close();
                }
                catch
                { }
            }

            return lstRetorno;
        }

        public static String DirLandixSD
        {
            get
            {
                // This is built from the external storage path without checking whether the card
                // is mounted. The three properties below do that check.
                return DirCartaoSD + "/landix/";
            }
        }
        public static String DirLandixSD_Temp
        {
            get
            {
                // The card state is checked on every read, so the returned folder switches between
                // the card and the internal DirMidia_Temp as the card is mounted or removed.
                return VerificaDirCartaoSD() ? DirLandixSD + "Arquivos/Temp/" : DirMidia_Temp;
            }
        }
        public static String DirLandixSD_LogCat
        {
            get
            {
                return VerificaDirCartaoSD() ? DirLandixSD + "Arquivos/LogCat/" : DirMidia_TempLogCat;
            }
        }
        public static String DirLandixSD_CSV
        {
            get
            {
                return VerificaDirCartaoSD() ? DirLandixSD + "Arquivos/CSV/" : DirMidia_CSV;
            }
        }

        /// <summary>
        /// Message and attachment temp files share one folder and follow the same card/internal
        /// choice.
        /// </summary>
        public static String DirMidia_MsgTemp { get { return DirLandixSD_Temp; } }
        public static String DirMidia_AnexoTemp { get { return DirLandixSD_Temp; } }

        /// <summary>
        /// Runs Cria_Se_Nao_Existe over a fixed list of folders and stops at the first one that
        /// returns false. At that point the out parameter names the failing path; after a full
        /// success it holds DirEnviados. The images folder and the card folders are not part of
        /// this chain.
        /// </summary>
        public static bool CriaDiretorios(out string diretorio)
        {
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirArquivos))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirImportacao))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirSlice))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirExportacao))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirTemp))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirTemp))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirBackup))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirDados))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_Regra))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_Layout))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirRelatorios))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirLog))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_Envproc))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_Nfe))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirArquivoIncrementaisBoletos))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_Mensagem))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_AudioVideo))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_Temp))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_Html))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirMidia_Geolocalizacao))
                return false;
            if (!Ldx_Diretorio.Cria_Se_Nao_Existe(diretorio = DirEnviados))
                return false;

            return true;
        }

        /// <summary>
        /// Totals the byte length of every file under the path, recursing into subfolders. A path
        /// that is not an existing folder adds 0. For example, a 100-byte file plus a subfolder
        /// holding a 50-byte file gives 150.
        /// </summary>
        public static long CalculaSizePath(string path)
        {
            long size = 0;

            // Trims one trailing separator ("/a/b/" becomes "/a/b") but keeps the root "/" whole.
            if ((path != "/") && (path[path.Length - 1] == Path.DirectorySeparatorChar))
                path = path.Substring(0, path.Length - 1);

            if (Directory.Exists(path))
            {
                string[] subDirs = Directory.GetDirectories(path);
                for (int k = 0; k < subDirs.Length; k++)
                    size += CalculaSizePath(subDirs[k]);
                string[] files = Directory.GetFiles(path);
                for (int k = 0; k < files.Length; k++)
                {
                    FileInfo info = new FileInfo(files[k]);
                    size += info.Length;
                }
            }
            return size;
        }

        /// <summary>
        /// Remove os arquivos da pasta Layout criados há mais de 7 dias.
        /// </summary>
        public static bool RemoveArquivosPastaAudioVideo()
        {
            // Deletes files in the DirMidia_Layout folder whose creation time is more than 7 days
            // ago. A file created 8 days ago goes; one created 6 days ago stays. It always returns
            // true.
            foreach (string fileLayout in Ldx_Diretorio.GetFiles(MDN_Diretorios.DirMidia_Layout, "*.*"))
            {
                if (System.IO.File.GetCreationTime(fileLayout).AddDays(7) < DateTime.Now)
                    Ldx_File.Deleta(fileLayout);
            }

            return true;
        }

        public static void LimpaDiretoriosTrocaRota()
        {
            // Empties the transfer, log and media folders. DirDados, DirRelatorios,
            // DirMidia_Envproc, DirMidia_Nfe and the inc folder are left as they are.
            Ldx_Diretorio.DeletaFiles(DirEnviados);
            Ldx_Diretorio.DeletaFiles(DirExportacao);
            Ldx_Diretorio.DeletaFiles(DirImportacao);
            Ldx_Diretorio.DeletaFiles(DirSlice);
            Ldx_Diretorio.DeletaFiles(DirBackup);
            Ldx_Diretorio.DeletaFiles(DirTemp);
            Ldx_Diretorio.DeletaFiles(DirLog);
            Ldx_Diretorio.DeletaFiles(DirMidia_AudioVideo);
            Ldx_Diretorio.DeletaFiles(DirMidia_Html);
            Ldx_Diretorio.DeletaFiles(DirMidia_Geolocalizacao);
            Ldx_Diretorio.DeletaFiles(DirMidia_Layout);
            Ldx_Diretorio.DeletaFiles(DirMidia_Mensagem);
            Ldx_Diretorio.DeletaFiles(DirMidia_Regra);
            Ldx_Diretorio.DeletaFiles(DirMidia_Temp);

            // Removing dirBackup.dat discards the stored backup location that DirBackupBD reads.
            if (Ldx_File.Existe(DirAplicacao + "dirBackup.dat"))
                Ldx_File.Deleta(DirAplicacao + "dirBackup.dat");
        }

        public static bool GravaDiretorioBackup(String dir)
        {
            // Writes the same file that RecuperaDiretorioBackup and LimpaDiretoriosTrocaRota use,
            // in the application root folder.
            return Ldx_File.Escreve(DirAplicacao + "dirBackup.dat", dir, false);
        }

        public static bool RecuperaDiretorioBackup(ref String diretorio)
        {
            return Ldx_File.Ler(DirAplicacao + "dirBackup.dat", ref diretorio);
        }

        public static bool VerificaDirCartaoSD()
        {
            // Only the exact state "mounted" counts. Android's read-only state, "mounted_ro", is
            // treated as no card.
            return (Android.OS.Environment.ExternalStorageState == "mounted");
        }
        public static bool CriaDirLandixSD()
        {
            // Evaluation short-circuits: with no card nothing is created, and the temp folder is
            // tried only after the base folder succeeds.
            return VerificaDirCartaoSD() &&
                    Ldx_Diretorio.Cria_Se_Nao_Existe(DirLandixSD) &&
                    Ldx_Diretorio.Cria_Se_Nao_Existe(DirLandixSD_Temp);
        }

        /// <summary>
        /// Removes everything inside the folder but keeps the folder itself. It returns false at
        /// the first entry that cannot be deleted, and entries after that are left in place. The
        /// outer GetDirectories and GetFiles calls sit outside any try, so a missing folder raises
        /// DirectoryNotFoundException to the caller.
        /// </summary>
        public static bool LimpaDiretorio(String caminhoDiretorio)
        {
            DirectoryInfo diretorio = new DirectoryInfo(caminhoDiretorio);

            foreach (DirectoryInfo subDiretorio in diretorio.GetDirectories())
            {
                try
                {
                    // A subfolder with children is first emptied recursively, then removed with
                    // recursive Delete.
                    if (subDiretorio.GetDirectories().Length != 0)
                        LimpaDiretorio(subDiretorio.FullName);

                    subDiretorio.Delete(true);
                }
                catch
                {
                    return false;
                }
            }

            foreach (FileInfo file in diretorio.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sums only the files directly in the folder, not in subfolders, unlike CalculaSizePath. A
        /// missing folder gives 0.
        /// </summary>
        public static long ObtemTamanhoArquivosDiretorio(String caminhoDiretorio)
        {
            long tamanhoTotalArquivos = 0;

            DirectoryInfo diretorio = new DirectoryInfo(caminhoDiretorio);
            if (diretorio.Exists)
            {
                foreach (FileInfo file in diretorio.GetFiles())
                    tamanhoTotalArquivos += file.Length;
            }

            return tamanhoTotalArquivos;
        }
    }
}
