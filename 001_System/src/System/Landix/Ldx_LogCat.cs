using System;
using System.Diagnostics;
using System.IO;

namespace System.Landix
{
    /// <summary>
    /// Grava o log do sistema (logcat) em um arquivo.
    /// </summary>
    public static class Ldx_LogCat
    {
        public enum ENB_ResultLogCat
        {
            OK,
            ERRO_EXECUCAO,
            ARQUIVO_NAO_GERADO
        }

        /// <summary>
        /// Executa "logcat -d -f arquivo". Onde o comando não existe, o resultado é
        /// ERRO_EXECUCAO e msgErro traz a mensagem da falha.
        /// </summary>
        public static ENB_ResultLogCat Save(string arquivo, out string msgErro)
        {
            msgErro = "";
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("logcat", "-d -f \"" + arquivo + "\"");
                info.UseShellExecute = false;

                using (Process processo = Process.Start(info))
                {
                    processo.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                msgErro = ex.Message;
                return ENB_ResultLogCat.ERRO_EXECUCAO;
            }

            return File.Exists(arquivo) ? ENB_ResultLogCat.OK : ENB_ResultLogCat.ARQUIVO_NAO_GERADO;
        }
    }
}
