using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Landix;
using Persistencia;

namespace Modelo
{
    // ---------------------------------------------------------------------------------
    // Descrição: Manipulação de Backups de Arquivos
    // ---------------------------------------------------------------------------------
    public static class MDN_Backup
    {
        /// <summary>
        /// Backups older than this many days, by the date in their name, become candidates for
        /// deletion.
        /// </summary>
        static readonly int _maxdiabkp = 15;
        /// <summary>
        /// The newest this many files are always kept, whatever their age.
        /// </summary>
        static readonly int _minarqbkp = 7;

        public static string Gerar()
        {
            MDN_GlobalVars.EscreveLogGeral("MDN_Backup.Gerar()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            // Stays empty when there is no export file, and the caller gets that empty string
            // back.
            string arqbkp = "";
            MDN_GlobalVars.EscreveLogGeral("[MONITORA_ARQ_DESCARGA][5] Verifica se existe o arquivo:" + MDN_Diretorios.DirExportacao + "87654321.zfx", Ldx_Log.EN_NiveisLog.DETALHADO);
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + "87654321.zfx"))
            {
                // The name begins with yyyyMMdd, which Revisar parses back into a date; sorting by
                // name also sorts by time.
                arqbkp = DateTime.Now.ToString("yyyyMMddHHmmss") + ".zfx";
                MDN_GlobalVars.EscreveLogGeral("[MONITORA_ARQ_DESCARGA][6] Copia de '" + MDN_Diretorios.DirExportacao + "87654321.zfx' para '" + MDN_Diretorios.DirBackup + arqbkp + "'", Ldx_Log.EN_NiveisLog.DETALHADO);
                Ldx_File.Copia(MDN_Diretorios.DirExportacao + "87654321.zfx", MDN_Diretorios.DirBackup + arqbkp, true);
            }
            
            // Runs even when nothing was copied, so old backups are still pruned.
            Revisar();
            
            return arqbkp;
        }

        class LstReverserClass : IComparer
        {
            /// <summary>
            /// Parameters are swapped so the comparison is reversed and names sort in descending
            /// order, newest first.
            /// </summary>
            int IComparer.Compare(Object y, Object x)
            {
                return (new CaseInsensitiveComparer()).Compare(x, y);
            }
        }

        private static bool Revisar()
        {
            DateTime hoje = DateTime.Now;
            // Lista os arquivos
            string[] files = Ldx_Diretorio.GetFiles(MDN_Diretorios.DirBackup, "*.*");
            // Reverte a lista dos arquivos (para vc ter o item MAIS RECENTE no começo da lista)
            ArrayList ordfiles = new System.Collections.ArrayList(files);
            // After the descending sort, indexes 0 to _minarqbkp-1 hold the newest files, which
            // the loop skips.
            ordfiles.Sort(0, files.Length, new LstReverserClass());
            // para cada arquivo...
            for (int i = _minarqbkp; i < ordfiles.Count; i++)
            {
                // Converte o nome do arquivo em data e compara com a data de hoje
                string strarq = Path.GetFileName(ordfiles[i].ToString());
                DateTime datbkp;
                // Any file in the backup folder whose name does not start with eight digits of a
                // valid date throws here and stops the pruning.
                datbkp = new DateTime(int.Parse(strarq.Substring(0, 4)), int.Parse(strarq.Substring(4, 2)), int.Parse(strarq.Substring(6, 2)));
                // Se a data de backup (arquivo) for muito antiga, deleta
                if (datbkp.Date.AddDays(_maxdiabkp) < hoje.Date)
                    Ldx_File.Deleta(ordfiles[i].ToString());
            }

            return true;
        }
    }
}
