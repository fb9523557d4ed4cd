/*
 * Static helpers over System.IO.Directory for checking, creating, listing and deleting files. The
 * listing helpers use Directory.GetFiles without a search option, so they cover only the top
 * directory, and they throw when the directory does not exist. The overloads without a mask use
 * "*.*".
 */
using System;

namespace System.Landix
{
    public static class Ldx_Diretorio
    {
        //IMETODOS PUB
        public static bool Existe(string diretorio)
        {
            return System.IO.Directory.Exists(diretorio);
        }
        /// <summary>
        /// Returns true if the directory already existed or was created. Any exception from
        /// creation is swallowed and reported as false.
        /// </summary>
        public static bool Cria_Se_Nao_Existe(string diretorio)
        {
            if (!Existe(diretorio))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(diretorio);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
        public static bool ExisteFiles(string diretorio)
        {
            return Ldx_Diretorio.ExisteFiles(diretorio, "*.*");
        }
        public static bool ExisteFiles(string diretorio,string mask)
        {
            return System.IO.Directory.GetFiles(diretorio, mask).Length > 0;
        }
        public static string[] GetFiles(string diretorio)
        {
            return System.IO.Directory.GetFiles(diretorio, "*.*");
        }
        public static string[] GetFiles(string diretorio, string mask)
        {
            return System.IO.Directory.GetFiles(diretorio, mask);
        }
        public static bool DeletaFiles(string diretorio)
        {
            return Ldx_Diretorio.DeletaFiles(diretorio, "*.*");
        }
        /// <summary>
        /// Stops at the first file that Ldx_File.Deleta reports as not deleted and returns false.
        /// Files deleted before it stay deleted, and those after it are not tried. An empty match
        /// list returns true.
        /// </summary>
        public static bool DeletaFiles(string diretorio, string mask)
        {
            string[] ls = Ldx_Diretorio.GetFiles(diretorio, mask);
            foreach (string item in ls)
            {
                if (!Ldx_File.Deleta(item))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
