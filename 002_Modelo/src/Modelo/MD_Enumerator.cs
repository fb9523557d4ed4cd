/*
 * Converts between one-character codes and enum values for two enum types. ConvertCharToEnum
 * returns a boxed value that callers must cast, and returns null for any other type or for an
 * unmatched profile code. ConvertEnumToChar handles only EN_TipoEndereco, so "C" maps to COBRANCA
 * and back to "C".
 */
using System;
namespace Modelo
{
    public static class MD_Enumerator
    {
        public static object ConvertCharToEnum(Type tipo, string caracter)
        {
            // Uses exact type equality, so only these two enum types are handled; any other Type
            // falls through to null.
            if (tipo.Equals(typeof(EN_IdfTipoPerfil)))
            {
                // Matching is exact, so "3" or an empty string for a profile falls out of the
                // switch and returns null.
                switch (caracter)
                {
                    case "0":
                        return EN_IdfTipoPerfil.MW;
                    case "1":
                        return EN_IdfTipoPerfil.SSM;
                    case "2":
                        return EN_IdfTipoPerfil.SSU;
                }
            }
            else if (tipo.Equals(typeof(EN_TipoEndereco)))
            {
                switch (caracter)
                {
                    case "P":
                        return EN_TipoEndereco.PRINCIPAL;
                    case "C":
                        return EN_TipoEndereco.COBRANCA;
                    case "E":
                        return EN_TipoEndereco.ENTREGA;
                    default:
                        return ENN_TipoPessoa.INDEFINIDO;
                }
            }
            return null;
        }
        /// <summary>
        /// Calls GetType on the argument, so a null argument throws. Any type other than
        /// EN_TipoEndereco returns null, and an unlisted address value returns an empty string.
        /// </summary>
        public static string ConvertEnumToChar(object enumerator)
        {
            if (enumerator.GetType().Equals(typeof(EN_TipoEndereco)))
            {
                switch ((EN_TipoEndereco)enumerator)
                {
                    case EN_TipoEndereco.PRINCIPAL:
                        return "P";
                    case EN_TipoEndereco.COBRANCA:
                        return "C";
                    case EN_TipoEndereco.ENTREGA:
                        return "E";
                    default:
                        return "";
                }
            }
            return null;
        }
    }
}
