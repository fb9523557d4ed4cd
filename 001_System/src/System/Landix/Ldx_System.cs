/*
 * Holds process-wide formatting settings plus file and shell helpers for the Android app. The
 * settings are fixed: comma as decimal separator, day/month/year dates and 24-hour times.
 * VerificaDataHoraAlterada keeps a file with the last recorded time to detect a clock set back,
 * rewriting the file on each accepted check. The chmod helpers build an argument array and run it
 * through the Java runtime, reporting failures through a ref message.
 */
using System;
using System.IO;

using Android.Content;
using Android.Provider;
using Android.Database;
using Android.Net;
using Java.IO;


namespace System.Landix {
	public class Ldx_System
	{
		private static char _decimalseparator = ',';
        private static string _dateformat = "dd/MM/yyyy";
        private static string _timeformat = "HH:mm:ss";

		public static char DecimalSeparator
		{
			get { return _decimalseparator; }
		}

		public static string DateFormat
		{
			get { return _dateformat; }
		}

        public static string TimeFormat
        {
            get { return _timeformat; }
        }

        public static string DateTimeFormat
        {
            // Joins the date and time patterns with a space: dd/MM/yyyy HH:mm:ss.
            get { return _dateformat + " " + _timeformat; }
        }

        #region Data/HOra Alterada
        /// <summary>
        /// Replaces the file with one holding the current time as produced by CodMW; any exception
        /// is reported through msgFalha and gives false.
        /// </summary>
        private static bool CriaAtualizaDataHoraAlterada(Java.IO.File file, ref string msgFalha)
        {
            try
            {
                if(file.Exists())
                    file.Delete();

                file.CreateNewFile();

                FileWriter fw = new FileWriter(file);
                fw.Write(new Ldx_Object(DateTime.Now).CodMW().AsString);
                fw.Close();
                return true;
            }
            catch (Exception e)
            {
                msgFalha = "Não foi possível criar/atualizar o arquivo de data e hora alterada!\n\nErro: [" + e.Message + "]";
            }
            return false;
        }

        /// <summary>
        /// Returns true when the check fails, with msgFalha set; false means the time was accepted
        /// and stored.
        /// </summary>
        public static bool VerificaDataHoraAlterada(string diretorio, bool idfRecria, ref string msgFalha)
		{
		    Java.IO.File arqUltimaHora = new Java.IO.File(diretorio);

            // A missing file or idfRecria skips the comparison and just records the current time.
            if (idfRecria || !arqUltimaHora.Exists())
            {
                return !CriaAtualizaDataHoraAlterada(arqUltimaHora, ref msgFalha);
            }

            string ultimaHora = RecuperaPrimeiraLinhaArquivo(arqUltimaHora);
            string horaAtual = new Ldx_Object(DateTime.Now).CodMW().AsString;

            // Compares the first 14 characters of both texts; a current time equal to or after the
            // stored one is accepted and becomes the new stored value.
            if (string.Compare(horaAtual, 0, ultimaHora, 0, 14) >= 0)
            {
                return !CriaAtualizaDataHoraAlterada(arqUltimaHora, ref msgFalha);
            }
            else
            {
                // The stored text is rebuilt for the message from fixed positions: 0-4 year, 4-6
                // month, 6-8 day, then hour, minute and second in pairs.
                msgFalha = "A última data e hora registrada no sistema está maior que a atual data e hora do sistema operacional!\n\n" +
                        "A última data e hora registrada foi:\n" + ultimaHora.Substring(6, 2) + "/" + ultimaHora.Substring(4, 2) + "/" + ultimaHora.Substring(0, 4) + " " +
                        ultimaHora.Substring(8, 2) + ":" + ultimaHora.Substring(10, 2) + ":" + ultimaHora.Substring(12, 2) + "\n\n" +
                        "Você só poderá voltar a utilizar o sistema após esta última data e hora registrada.";
            }
		    return true;
		}
		#endregion

        /// <summary>
        /// Appends every line of the file without separators; a missing file gives an empty string.
        /// </summary>
        public static String RecuperaPrimeiraLinhaArquivo(Java.IO.File file) 
        {
            if (!file.Exists()) {
                return "";
            }

            FileReader fr = new FileReader(file);
            BufferedReader bufferedReader = new BufferedReader(fr);

            String readLine;
            System.Text.StringBuilder stringBuffer = new System.Text.StringBuilder();
            
            while ((readLine = bufferedReader.ReadLine()) != null) {
                stringBuffer.Append(readLine);
            }

            bufferedReader.Close();
            fr.Close();

            return stringBuffer.ToString();
        }

		public static bool ExecutaChmod(System.IO.FileInfo arquivo, int permissaoEmHexa, ref String MensagemErro)
		{
            return ExecutaChmod(arquivo.FullName, permissaoEmHexa, ref MensagemErro);
		}

		public static bool ExecutaChmod(System.IO.DirectoryInfo diretorio, int permissaoEmHexa, ref String MensagemErro)
		{
            return ExecutaChmod(diretorio.FullName, permissaoEmHexa, ref MensagemErro);
		}

        private static bool ExecutaChmod(string arquivoOuDiretorio, int permissaoEmHexa, ref String MensagemErro)
        {
            // Passing an argument array keeps a path with spaces as one argument.
            String[] comando = new String[] { "chmod", permissaoEmHexa.ToString(), arquivoOuDiretorio };

            if (ExecutaComandoShell(comando, ref MensagemErro))
            {
                return true;
            }
            
            // The error text from the shell call is kept and prefixed.
            MensagemErro = "Erro ao executar o comando \"chmod\". Erro.: " + MensagemErro;
            return false;
        }

        /// <summary>
        /// Success means only that the process started and WaitFor returned; its exit status is not
        /// read.
        /// </summary>
        public static bool ExecutaComandoShell(String comando, ref String MensagemErro)
        {
            Java.Lang.Process process = null;

            try
            {
                process = Java.Lang.Runtime.GetRuntime().Exec(comando);
                lock (process)
                {
                    process.WaitFor();
                }
            }
            catch (System.Exception e)
            {
                MensagemErro = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as the public overload but takes the command as an argument array.
        /// </summary>
        private static bool ExecutaComandoShell(String[] comando, ref String MensagemErro)
        {
            Java.Lang.Process process = null;

            try
            {
                process = Java.Lang.Runtime.GetRuntime().Exec(comando);
                lock (process)
                {
                    process.WaitFor();
                }
            }
            catch (System.Exception e)
            {
                MensagemErro = e.Message;
                return false;
            }
            return true;
        }
	}
}
