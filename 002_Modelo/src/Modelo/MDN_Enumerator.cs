/*
 * Maps single-letter codes to and from enum values. ENN_StatusRegistro and ENN_TipoPessoa convert
 * in both directions, while ENN_StatusPrevisao converts only from enum to letter. The target type
 * is chosen by comparing Type objects, and unmatched letters or values fall back to INDEFINIDO or
 * "".
 */
using System;

namespace Modelo
{
    public static class MDN_Enumerator
    {
        /// <summary>
        /// Returns a boxed enum value. For the two known types, an unknown or lowercase letter (for
        /// example "a") gives INDEFINIDO; any other type gives null. A round trip holds for mapped
        /// values: "C" becomes CLIENTE and converts back to "C".
        /// </summary>
        public static object ConvertCharToEnum(Type tipo, string caracter)
        {
            if (tipo.Equals(typeof(ENN_StatusRegistro)))
                switch (caracter)
                {
                    case "A":
                        return ENN_StatusRegistro.ALTERADO;
                    case "E":
                        return ENN_StatusRegistro.EXCLUIDO;
                    case "I":
                        return ENN_StatusRegistro.INCLUIDO;
                    case "C":
                        return ENN_StatusRegistro.CLIENTE;
                    default:
                        return ENN_StatusRegistro.INDEFINIDO;
                }
            else if (tipo.Equals(typeof(ENN_TipoPessoa)))
                switch (caracter)
                {
                    case "F":
                        return ENN_TipoPessoa.FISICA;
                    case "J":
                        return ENN_TipoPessoa.JURIDICA;
                    default:
                        return ENN_TipoPessoa.INDEFINIDO;
                }
            else
                return null;
        }

        public static string ConvertEnumToChar(object enumerator)
        {
            // A null argument throws NullReferenceException here.
            Type tipo = enumerator.GetType();

            if (tipo.Equals(typeof(ENN_StatusRegistro)))
                switch ((ENN_StatusRegistro)enumerator)
                {
                    case ENN_StatusRegistro.ALTERADO:
                        return "A";
                    case ENN_StatusRegistro.EXCLUIDO:
                        return "E";
                    case ENN_StatusRegistro.INCLUIDO:
                        return "I";
                    case ENN_StatusRegistro.CLIENTE:
                        return "C";
                    default:
                        return "";
                }
            else if (tipo.Equals(typeof(ENN_TipoPessoa)))
                switch ((ENN_TipoPessoa)enumerator)
                {
                    case ENN_TipoPessoa.FISICA:
                        return "F";
                    case ENN_TipoPessoa.JURIDICA:
                        return "J";
                    case ENN_TipoPessoa.INDEFINIDO:
                        return "";
                    default:
                        return "";
                }
            // This check is reached only when the type matched neither branch above, since both
            // return in every case. An unknown type gives null, which is distinct from "" for an
            // unmapped value.
            if (tipo.Equals(typeof(ENN_StatusPrevisao)))
                switch ((ENN_StatusPrevisao)enumerator)
                {
                    case ENN_StatusPrevisao.ALTERADO:
                        return "A";
                    case ENN_StatusPrevisao.EXCLUIDO:
                        return "E";
                    case ENN_StatusPrevisao.INCLUIDO:
                        return "I";
                    default:
                        return "";
                }
            else
                return null;
        }
    }
}
