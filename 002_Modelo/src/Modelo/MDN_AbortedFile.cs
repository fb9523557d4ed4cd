/*
 * Manages a marker file named aborted.txt in the application directory, and the logcat dumps kept
 * in a separate logcat directory. Create writes an empty marker only when none exists, Delete
 * removes it and Exists reports whether it is there, so a caller can set the marker, test for it
 * on a later run and then clear it. SaveLogCat makes sure the logcat directory exists and then
 * writes a timestamped dump into it. MaintainFiles prunes old dumps from that same directory.
 * Create, Delete and Exists log exceptions instead of throwing, while SaveLogCat and MaintainFiles
 * guard only some of their steps.
 */
using System;
using System.Collections.Generic;
using System.Landix;
using Java.Util;
using Android.Content.PM;
using Android.Content;
using Android.Text;
using Android.Widget;
using Persistencia;
using System.IO;
using Android.Net;
using Android.Database.Sqlite;
using Java.IO;
using Android.Graphics;
using Android.Util;

namespace Modelo
{
    public class MDN_AbortedFile
    {
        private const string fileName = "aborted.txt";
        /// <summary>
        /// The path is joined to fileName by plain concatenation with no separator added, so
        /// DirAplicacao must already end with one.
        /// </summary>
        private string filePath = MDN_Diretorios.DirAplicacao;

        #region Constructors
        public MDN_AbortedFile() { }
        #endregion

        #region Create, Delete e Verifica existência do Arquivo
        public void Create()
        {
            try
            {
                // Writes only when the marker is missing, so calling Create again leaves an
                // existing marker as it is.
                if (!Ldx_File.Existe((filePath + fileName)))
                    Ldx_File.Escreve((filePath + fileName), "", true);
            }
            catch (Exception ex){Log.Error("LDX", ex.Message + " - " + ex.StackTrace);}
        }

        public void Delete()
        {
            try
            {
                if (Ldx_File.Existe((filePath + fileName)))
                    Ldx_File.Deleta(filePath + fileName);
            }
            catch (Exception ex) { Log.Error("LDX", ex.Message + " - " + ex.StackTrace); }
        }

        public bool Exists()
        {
            try
            {
                // A false result means either that the file is absent or that the check threw; the
                // caller cannot tell the two cases apart.
                return Ldx_File.Existe((filePath + fileName));
            }
            catch (Exception ex)
            {
                Log.Error("LDX", ex.Message + " - " + ex.StackTrace);
                return false;
            }
        }
        #endregion

        #region Log
        /// <summary>
        /// Returns true only when the directory exists or could be created and Ldx_LogCat.Save
        /// reports OK; on every failure msgErro holds a message meant for the user.
        /// </summary>
        public bool SaveLogCat(out string msgErro)
        {
            if(Ldx_Diretorio.Cria_Se_Nao_Existe(MDN_Diretorios.DirLandixSD_LogCat))
            {
                // The name is the local time as yyyyMMddHHmmss followed by _logCat.txt, so two
                // saves within the same second produce the same name.
                Ldx_LogCat.ENB_ResultLogCat result = Ldx_LogCat.Save(MDN_Diretorios.DirLandixSD_LogCat + DateTime.Now.ToString("yyyyMMddHHmmss") + "_logCat.txt", out msgErro);

                if (result == Ldx_LogCat.ENB_ResultLogCat.OK)
                    return true;
                else
                {
                    // Any detail that Save put in msgErro is appended after a blank line; an empty
                    // detail leaves only the fixed text.
                    msgErro = "Erro ao criar o arquivo logcat!" + (string.IsNullOrEmpty(msgErro) ? string.Empty : "\n\n" + msgErro);

                    Log.Error("LDX", "Error SaveLogCat -> " + result.ToString() + "\n\nExc: " + msgErro);

                    return false;
                }
            }
            else
            {
                msgErro = "Erro ao criar o arquivo logcat!" + "\n\nCreate: " + MDN_Diretorios.DirLandixSD_LogCat;

                Log.Error("LDX", "Error SaveLogCat -> Create: " + MDN_Diretorios.DirLandixSD_LogCat);

                return false;
            }

            
        }

        public void MaintainFiles()
        {
            if (Ldx_Diretorio.Existe(MDN_Diretorios.DirLandixSD_LogCat))
            {
                List<string> files = new List<string>(Ldx_Diretorio.GetFiles(MDN_Diretorios.DirLandixSD_LogCat));

                if (files.Count > 0)
                {
                    foreach (string file in files)
                    {
                        DateTime creationTime = System.IO.File.GetCreationTime(file);

                        // The cutoff is midnight at the start of yesterday. At 10:00 today, a file
                        // created at 23:00 two days ago is deleted, while one created at 01:00
                        // yesterday is kept.
                        if (creationTime < DateTime.Now.Date.AddDays(-1))
                        {
                            try
                            {
                                // A failed delete is logged and the loop moves on to the next
                                // file.
                                Ldx_File.Deleta(file);
                            }
                            catch (Exception ex)
                            {
                                Log.Error("LDX", "Error MaintainFiles -> Delete: " + file + "\n\nExc: " + ex.Message + " - " + ex.StackTrace);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
