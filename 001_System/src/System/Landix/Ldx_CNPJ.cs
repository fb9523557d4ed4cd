/*
 * Checks a CNPJ number by its two modulo-11 check digits. Valida strips the formatting characters
 * and stores the result in the static _nucnpj, which CaracteresValidos then reads, so that field
 * is shared by every call.
 */
using System;

namespace System.Landix
{
    public static class Ldx_CNPJ
    {
        static string _nucnpj = "";
        static bool CaracteresValidos()
        {
            // An empty value fails here, although Valida already rejects any length other than 14
            // before this runs.
            if (_nucnpj.Length <= 0) { return false; }

            foreach (char c in _nucnpj)
            {
                if (!Char.IsNumber(c)) { return false; }
            }

            return true;
        }
        public static bool Valida(string _CNPJ)
        {
            Ldx_Object lObj;
            // Removes '-', '.', ' ' and '/' only, so "11.222.333/0001-81" becomes
            // "11222333000181"; any other separator is kept and makes the length or digit check
            // fail.
            lObj = new Ldx_Object(_CNPJ).RemoveChars(new Char[] { '-', '.', ' ', '/' });
            _nucnpj = lObj.AsString;
            int[] digitos = new int[]  {5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int somaDigitos = 0;
            int digitoNumero = 0;
            int somaRestoDivisao = 0;
            int digitoCalculado;
            if (_nucnpj.Length != 14) { return false; }
            if (!CaracteresValidos()) { return false; }
            foreach (char digito in _nucnpj.Substring(0, _nucnpj.Length - 2))
            {
                somaDigitos = somaDigitos + int.Parse(digito.ToString()) * digitos[digitoNumero];
                digitoNumero++;
            }
            // For "11222333000181", the first 12 digits weighted 5,4,3,2,9,8,7,6,5,4,3,2 sum to
            // 102; 102 % 11 = 3, so the digit is 11 - 3 = 8, matching position 12.
            somaRestoDivisao = somaDigitos % 11;
            digitoCalculado = somaRestoDivisao < 2 ? 0 : 11 - somaRestoDivisao;
            if (digitoCalculado != int.Parse(_nucnpj[12].ToString())) { return false; }
            digitos = new int[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            somaDigitos = 0;
            digitoNumero = 0;
            foreach (char digito in _nucnpj.Substring(0, _nucnpj.Length - 1))
            {
                somaDigitos = somaDigitos + int.Parse(digito.ToString()) * digitos[digitoNumero];
                digitoNumero++;
            }
            // The second pass weights 13 digits, including the first check digit: 120 % 11 = 10
            // gives 1, matching the last digit. A remainder of 0 or 1 gives the digit 0.
            somaRestoDivisao = somaDigitos % 11;
            digitoCalculado = somaRestoDivisao < 2 ? 0 : 11 - somaRestoDivisao;
            if (digitoCalculado != int.Parse(_nucnpj[13].ToString())) { return false; }
            return true;
        }
    }
}
