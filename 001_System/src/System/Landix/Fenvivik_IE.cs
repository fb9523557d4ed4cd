/*
 * Validates Brazilian state business registration numbers, with one check-digit routine per state
 * code. Valida passes the input and the separator characters through Ldx_Object and keeps the
 * resulting string in _nuie. It then upper-cases the state code and dispatches to that state's IE_
 * routine. Each routine checks length and any fixed prefix, then splits the string into base
 * digits (_ie) and one or two check digits with Separa_IE_1digito or Separa_IE_2digitos. It weighs
 * _ie with CalculaPeso or CalculaPesoMG, turns the sum into a digit with CalculaDigitoVerificador,
 * and compares the result. For two-digit forms, the first check digit is appended to _ie before
 * the second is computed, so the order of these steps matters.
 */
using System;
using System.Collections.Generic;

namespace System.Landix
{
    /// <summary>
    /// This static class provides methods to validate Brazilian State Business Registration, for all 
    /// Brazilian states.
    /// </summary>
    public static class Ldx_IE
    {
        /// <summary>
        /// Registration string for the current call, after separators are removed; the routines
        /// read its length, prefix and check-digit characters from it.
        /// </summary>
        [ThreadStatic]
        private static string _nuie = "";
        [ThreadStatic]
        private static string _dsuf = "";
        /// <summary>
        /// Check digit read from the input. In the one-digit form it is the last character. In the
        /// two-digit form it is the second to last, and in SP it is the character at a fixed index.
        /// </summary>
        [ThreadStatic]
        private static int _primeiroDigito = 0;
        /// <summary>
        /// Second check digit. Separa_IE_2digitos takes it from the last character; the
        /// 12-character SP form takes it from index 11.
        /// </summary>
        [ThreadStatic]
        private static int _segundoDigito = 0;
        /// <summary>
        /// Check digit most recently computed, compared against _primeiroDigito or _segundoDigito.
        /// </summary>
        [ThreadStatic]
        private static int _dig = 0;

        /// <summary>
        /// Characters which are removed from the State Business Registration number
        /// </summary>
        public static char[] CaracteresInvalidos = { '-', '.', ' ', '/' };

        /// <summary>
        /// Base digits that CalculaPeso weighs position by position. Routines rebuild it between
        /// calculations by appending a check digit, inserting a zero or cutting characters, so each
        /// weight array must match its length at that moment.
        /// </summary>
        [ThreadStatic]
        private static string _ie = "";

        // Cálculo Padrão
        private static int CalculaDigitoVerificador(int _somaPesos, int _modulo, string _UF,
                                            int _aux1, int _aux2)
        {
            // Turns a weighted sum into one check digit. The default is modulus minus remainder,
            // and each state case adjusts the out-of-range results. _aux1 and _aux2 are extra
            // inputs read only by AP, GO and PE. Unlisted codes fall through to the default.
            int _subtrator;
            // Example: with sum 100 and modulus 11, the remainder is 1 and _resultado is 10, which
            // most cases fold to 0.
            int _resto = _somaPesos % _modulo;
            int _resultado = _modulo - _resto;

            switch (_UF)
            {
                // A remainder of 1 or 0 gives 10 or 11, which becomes 0.
                case "AC":
                    if ((_resultado == 10) || (_resultado == 11))
                    {
                        _resultado = 0;
                    }
                    break;

                case "AL":
                    // (sum*10) mod modulus, computed with integer division; this case returns at
                    // once and ignores _resultado. Example: sum 100 gives 1000 - 90*11 = 10, which
                    // becomes 0.
                    _subtrator = (_somaPesos * 10) - ((_somaPesos * 10 / _modulo) * _modulo);
                    if (_subtrator == 10)
                    {
                        _subtrator = 0;
                    }
                    return _subtrator;

                case "AP":

                    // _aux1 is added to the sum before the remainder is taken. A result of 10
                    // becomes 0 and 11 becomes _aux2. Example: _aux1 5 and sum 160 give 165 % 11 =
                    // 0, so the result is 11 and the digit is _aux2.
                    _resultado = _modulo - ((_aux1 + _somaPesos) % _modulo);
                    if (_resultado == 10)
                    {
                        _resultado = 0;
                    }
                    if (_resultado == 11)
                    {
                        _resultado = _aux2;
                    }

                    break;

                case "AM":
                    // A sum below 11 gives 11 minus the sum (sum 5 gives 6); a sum of 0 gives 11,
                    // which no digit matches. Otherwise remainders 0 and 1 give 0, and the rest
                    // give 11 minus the remainder.
                    if (_somaPesos < 11)
                    {
                        _resultado = 11 - _somaPesos;
                    }
                    else
                    {
                        if (_resto <= 1)
                        {
                            _resultado = 0;
                        }
                        else
                        {
                            _resultado = 11 - _resto;
                        }
                    }
                    break;

                case "BA":
                    // Modulus 10: remainder 0 gives 0, otherwise 10 minus the remainder. Modulus
                    // 11: remainders 0 and 1 give 0. Any other modulus gives -1, which no digit
                    // equals, so the check fails.
                    if (_modulo == 10)
                    {
                        if (_resto == 0)
                        {
                            _resultado = 0;
                        }
                    }
                    else
                    {
                        if (_modulo == 11)
                        {
                            if ((_resto == 0) || (_resto == 1))
                            {
                                _resultado = 0;
                            }
                        }
                        else
                        {
                            _resultado = -1;
                        }
                    }
                    break;

                case "CE":
                    // Same folding as AC.
                    if ((_resultado == 10) || (_resultado == 11))
                    {
                        _resultado = 0;
                    }
                    break;

                case "DF":
                    // Same folding as AC.
                    if ((_resultado == 10) || (_resultado == 11))
                    {
                        _resultado = 0;
                    }
                    break;

                case "ES":
                    // Remainders 0 and 1 give 0; larger remainders keep modulus minus remainder.
                    if (_resto < 2)
                    {
                        _resultado = 0;
                    }
                    else
                    {
                        if (_resto > 1)
                        {
                            _resultado = _resultado;
                        }
                        else
                        {
                            _resultado = -1;
                        }
                    }
                    break;

                case "GO":
                    // Remainder 0 gives 0. Remainder 1 gives 1 only when _aux1, the base as an
                    // integer passed by IE_GO, lies in 10103105..10119997, and gives 0 otherwise.
                    if (_resto == 0)
                    {
                        _resultado = 0;
                    }
                    else
                    {
                        if (_resto == 1)
                        {
                            if ((Convert.ToInt32(_aux1) >= 10103105) && (Convert.ToInt32(_aux1) <= 10119997))
                            {
                                _resultado = 1;
                            }
                            else
                            {
                                _resultado = 0;
                            }
                        }
                        else
                        {
                            _resultado = _resultado;
                        }
                    }
                    break;

                case "MA":
                    // Remainders 0 and 1 give 0, so results 10 and 11 never occur.
                    if ((_resto == 0) || (_resto == 1))
                    {
                        _resultado = 0;
                    }
                    break;

                case "MT":
                    // Same rule as MA.
                    if ((_resto == 0) || (_resto == 1))
                    {
                        _resultado = 0;
                    }
                    break;

                case "MS":
                    // Remainder 0 gives 0, and a result above 9 (remainder 1 gives 10) also gives
                    // 0.
                    if (_resto == 0)
                    {
                        _resultado = 0;
                    }
                    else
                    {
                        if (_resultado > 9)
                        {
                            _resultado = 0;
                        }
                    }
                    break;

                case "MG":
                    // Same rule as MA; only used for MG's second check digit.
                    if ((_resto == 0) || (_resto == 1))
                    {
                        _resultado = 0;
                    }
                    break;

                case "PA":
                    // Same rule as MA.
                    if ((_resto == 0) || (_resto == 1))
                    {
                        _resultado = 0;
                    }
                    break;

                case "PB":
                    // Same folding as AC.
                    if ((_resultado == 10) || (_resultado == 11))
                    {
                        _resultado = 0;
                    }
                    break;

                case "PE":
                    // A nonzero _aux1 (IE_PE_Antiga passes 1) lowers results of 10 or 11 to 0 or
                    // 1. With _aux1 zero, remainders 0 and 1 give 0.
                    if (_aux1 != 0)
                    {
                        if (_resultado >= 10)
                        {
                            _resultado = _resultado - 10;
                        }
                    }
                    else
                    {
                        if ((_resto == 0) || (_resto == 1))
                        {
                            _resultado = 0;
                        }
                    }
                    break;

                case "PI":
                    // Same folding as AC.
                    if ((_resultado == 10) || (_resultado == 11))
                    {
                        _resultado = 0;
                    }
                    break;

                case "PR":
                    // Same rule as MA.
                    if ((_resto == 0) || (_resto == 1))
                    {
                        _resultado = 0;
                    }
                    break;

                case "RJ":
                    // Remainders 0 and 1 give 0; larger remainders keep modulus minus remainder.
                    if (_resto > 1)
                    {
                        _resultado = _resultado;
                    }
                    else
                    {
                        _resultado = 0;
                    }
                    break;

                case "RN":
                    // (sum*10) mod modulus, with 10 turned into 0. Example: sum 100 gives 1000 %
                    // 11 = 10, so the digit is 0.
                    _resultado = (_somaPesos * 10) % _modulo;
                    if (_resultado == 10)
                    {
                        _resultado = 0;
                    }
                    break;

                case "RS":
                    if ((_resultado == 10) || (_resultado == 11))
                    {
                        _resultado = 0;
                    }
                    break;

                case "RO":
                    // 10 becomes 0 and 11 becomes 1.
                    if ((_resultado == 10) || (_resultado == 11))
                    {
                        _resultado = _resultado - 10;
                    }
                    break;

                case "RR":
                    // The check digit is the remainder itself, which is below the modulus.
                    _resultado = _resto;
                    if (_resultado == 10)
                    {
                        _resultado = 0;
                    }
                    break;

                case "SC":
                    if ((_resto == 0) || (_resto == 1))
                    {
                        _resultado = 0;
                    }
                    break;

                case "SE":
                    if ((_resultado == 10) || (_resultado == 11))
                    {
                        _resultado = 0;
                    }
                    break;

                case "SP":
                    // The check digit is the remainder itself, with 10 mapped to 0. Example: sum
                    // 120 % 11 = 10 gives 0.
                    _resultado = _resto;
                    if (_resultado == 10)
                    {
                        _resultado = 0;
                    }
                    break;

                case "TO":
                    // Remainders 0 and 1 give 0.
                    if (_resto < 2)
                    {
                        _resultado = 0;
                    }
                    break;

                default:
                    break;
            }

            return _resultado;
        }

        private static int CalculaPeso(int[] _peso)
        {
            // Multiplies each weight by the digit at the same index of _ie and adds the products.
            // Example: _ie "12" with weights {3,2} gives 3*1 + 2*2 = 7. Non-numeric characters add
            // nothing but still use up a position. If _ie is shorter than the weight array,
            // indexing throws and Valida returns false; characters past the last weight are
            // ignored.
            int _res = 0;
            int cnt = 0;
            foreach (int i in _peso)
            {
                if (char.IsNumber(_ie[cnt]))
                {
                    _res += (i * int.Parse(_ie[cnt].ToString()));
                }
                cnt++;
            }
            return _res;
        }

        private static int CalculaPesoMG(int[] _peso)
        {
            // Like CalculaPeso, but a product above 9 is replaced by the sum of its digits.
            // Example: weight 2 and digit 7 give 14, which counts as 1 + 4 = 5.
            int _res = 0;
            int cnt = 0;
            int _calc;
            string _calcStr;
            foreach (int i in _peso)
            {
                if (char.IsNumber(_ie[cnt]))
                {
                    _calc = i * int.Parse(_ie[cnt].ToString());
                    if (_calc > 9)
                    {
                        _calcStr = _calc.ToString();
                        _calc = 0;
                        foreach (char _char in _calcStr)
                        {
                            _calc += int.Parse(_char.ToString());
                        }
                    }
                    _res += _calc;
                }
                cnt++;
            }
            return _res;
        }

        private static bool IE_AC()
        {
            // Needs 13 characters starting with "01". The last two characters are the check
            // digits.
            if (_nuie.Length != 13)
            {
                return false;
            }
            Separa_IE_2digitos();
            if (_nuie.Substring(0, 2) != "01")
            {
                return false;
            }
            // First check digit over the 11 base digits.
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "AC", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            // The first check digit joins the base, so the second calculation covers 12 digits
            // with a 12-weight array.
            _ie = _ie + _primeiroDigito.ToString();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "AC", 0, 0);
            if (_dig != _segundoDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_AL()
        {
            // Needs 9 characters starting with "24", with one check digit over 8 base digits.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            if (_nuie.Substring(0, 2) != "24")
            {
                return false;
            }
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "AL", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_AP()
        {
            // Needs 9 characters starting with "03".
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            if (_nuie.Substring(0, 2) != "03")
            {
                return false;
            }
            int _aux1 = 0;
            int _aux2 = 0;
            // Convert.ToInt32 drops the leading zero, so "03017000" becomes 3017000, which falls
            // in the first range. Bases below 3000001 keep both extra values at 0.
            int _ieCalc = Convert.ToInt32(_ie);
            if ((_ieCalc >= 3000001) && (_ieCalc <= 3017000))
            {
                _aux1 = 5;
                _aux2 = 0;
            }
            if ((_ieCalc >= 3017001) && (_ieCalc <= 3019022))
            {
                _aux1 = 9;
                _aux2 = 1;
            }
            if (_ieCalc >= 3019023)
            {
                _aux1 = 0;
                _aux2 = 0;
            }
            // _aux1 is added to the sum, and _aux2 replaces a result of 11.
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "AP", _aux1, _aux2);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_AM()
        {
            // Needs 9 characters; no prefix is checked.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "AM", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_BA()
        {
            // Accepts 8 or 9 characters. The last two are check digits, and the last one
            // (_segundoDigito) is computed first.
            if ((_nuie.Length != 8) && (_nuie.Length != 9))
            {
                return false;
            }
            Separa_IE_2digitos();
            if (_nuie.Length == 8)
            {
                // The first character picks the modulus: 0–5 or 8 use modulus 10, and any other
                // digit uses 11.
                if (_nuie[0].ToString().IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '8' }) >= 0)
                {
                    // The 6 base digits give the last character, which is then appended so the
                    // 7-digit string gives the second-to-last character.
                    _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 7, 6, 5, 4, 3, 2 }), 10, "BA", 0, 0);
                    if (_dig != _segundoDigito)
                    {
                        return false;
                    }
                    _ie = _ie + _segundoDigito.ToString();
                    _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 8, 7, 6, 5, 4, 3, 2 }), 10, "BA", 0, 0);
                    if (_dig != _primeiroDigito)
                    {
                        return false;
                    }
                }
                else
                {
                    _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 7, 6, 5, 4, 3, 2 }), 11, "BA", 0, 0);
                    // For 8 characters, _nuie[7] is the same character as _segundoDigito.
                    if (_dig != int.Parse(_nuie[7].ToString()))
                    {
                        return false;
                    }
                    _ie = _ie + _segundoDigito.ToString();
                    _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 8, 7, 6, 5, 4, 3, 2 }), 11, "BA", 0, 0);
                    if (_dig != _primeiroDigito)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (_nuie.Length == 9)
                {
                    // In the 9-character form, the second character picks the modulus, with 7 base
                    // digits and then 8.
                    if (_nuie[1].ToString().IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '8' }) >= 0)
                    {
                        _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 8, 7, 6, 5, 4, 3, 2 }), 10, "BA", 0, 0);
                        if (_dig != _segundoDigito)
                        {
                            return false;
                        }
                        _ie = _ie + _segundoDigito.ToString();
                        _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 10, "BA", 0, 0);
                        if (_dig != _primeiroDigito)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 8, 7, 6, 5, 4, 3, 2 }), 11, "BA", 0, 0);
                        if (_dig != _segundoDigito)
                        {
                            return false;
                        }
                        _ie = _ie + _segundoDigito.ToString();
                        _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "BA", 0, 0);
                        if (_dig != _primeiroDigito)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private static bool IE_CE()
        {
            // Needs 9 characters; one check digit over 8 base digits.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "CE", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_DF()
        {
            // Same steps as AC, but the prefix must be "07".
            if (_nuie.Length != 13)
            {
                return false;
            }
            Separa_IE_2digitos();
            if (_nuie.Substring(0, 2) != "07")
            {
                return false;
            }
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "DF", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            _ie = _ie + _primeiroDigito.ToString();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "DF", 0, 0);
            if (_dig != _segundoDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_ES()
        {
            // Needs 9 characters; no prefix is checked.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "ES", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_GO()
        {
            // Needs 9 characters with prefix "10", "11" or "15".
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            if ((_nuie.Substring(0, 2) != "10") && (_nuie.Substring(0, 2) != "11") && (_nuie.Substring(0, 2) != "15"))
            {
                return false;
            }
            // For this one base, a check digit of 0 or 1 is accepted without calculation; any
            // other digit goes on to the normal check.
            if (_ie == "11094402")
            {
                if ((_primeiroDigito == 0) || (_primeiroDigito == 1))
                {
                    return true;
                }
            }
            // The base is passed as an integer in _aux1 for the GO remainder-1 range rule.
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "GO", Convert.ToInt32(_ie), 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_MA()
        {
            // Needs 9 characters starting with "12".
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            if (_nuie.Substring(0, 2) != "12")
            {
                return false;
            }
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "MA", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_MT()
        {
            // Needs 11 characters: 10 base digits and one check digit.
            if (_nuie.Length != 11)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "MT", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_MS()
        {
            // Needs 9 characters starting with "28".
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            if (_nuie.Substring(0, 2) != "28")
            {
                return false;
            }
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "MS", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_MG()
        {
            // Needs 13 characters with two check digits.
            if (_nuie.Length != 13)
            {
                return false;
            }
            Separa_IE_2digitos();
            // A "0" is inserted after the third base character, which turns 11 base digits into 12
            // for the alternating 1,2 weights.
            _ie = _ie.Substring(0, 3) + "0" + _ie.Substring(3);
            int _res = CalculaPesoMG(new int[] { 1, 2, 1, 2, 1, 2, 1, 2, 1, 2, 1, 2 });
            // The first check digit is the distance up to the next multiple of 10. Example: sum 47
            // gives (47 - 7) + 10 - 47 = 3. A sum that is already a multiple of 10 gives 0.
            int _resR = _res % 10;
            if (_resR > 0)
            {
                _dig = (((_res - _resR) + 10) - _res);
            }
            else
            {
                _dig = 0;
            }
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            // Splitting again rebuilds _ie without the inserted zero. The first check digit is
            // then appended, so the second check uses 12 digits.
            Separa_IE_2digitos();
            _ie = _ie + _primeiroDigito.ToString();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 3, 2, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "MG", 0, 0);
            if (_dig != _segundoDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_PA()
        {
            // Needs 9 characters starting with "15".
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            if (_nuie.Substring(0, 2) != "15")
            {
                return false;
            }
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "PA", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_PB()
        {
            // Needs 9 characters; no prefix is checked.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "PB", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_PE()
        {
            // Tries the 9-character form first, then the 14-character form. Each rejects the
            // other's length before doing any math.
            return (IE_PE_Nova() || IE_PE_Antiga());
        }

        private static bool IE_PE_Antiga()
        {
            // Needs 14 characters: 13 weighted digits. _aux1 = 1 selects the PE rule that lowers
            // 10 or 11 to 0 or 1.
            if (_nuie.Length != 14)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 5, 4, 3, 2, 1, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "PE", 1, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_PE_Nova()
        {
            // Needs 9 characters: 7 base digits and two check digits, the second covering the base
            // plus the first.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_2digitos();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 8, 7, 6, 5, 4, 3, 2 }), 11, "PE", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            _ie = _ie + _primeiroDigito.ToString();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "PE", 0, 0);
            if (_dig != _segundoDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_PI()
        {
            // Needs 9 characters; no prefix is checked.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "PI", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_PR()
        {
            // Needs 10 characters: 8 base digits and two check digits, the second covering 9
            // digits.
            if (_nuie.Length != 10)
            {
                return false;
            }
            Separa_IE_2digitos();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 3, 2, 7, 6, 5, 4, 3, 2 }), 11, "PR", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            _ie = _ie + _primeiroDigito.ToString();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 4, 3, 2, 7, 6, 5, 4, 3, 2 }), 11, "PR", 0, 0);
            if (_dig != _segundoDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_RJ()
        {
            // No length check here. The 7 weights need at least 7 base characters, so shorter
            // input throws inside CalculaPeso and Valida returns false. Extra base characters are
            // ignored.
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 2, 7, 6, 5, 4, 3, 2 }), 11, "RJ", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_RN()
        {
            // Accepts 9 or 10 characters starting with "20". The weight array is chosen by length
            // so that it covers the whole base.
            if ((_nuie.Length != 9) && (_nuie.Length != 10))
            {
                return false;
            }
            Separa_IE_1digito();
            if (_nuie.Substring(0, 2) != "20")
            {
                return false;
            }
            if (_nuie.Length == 9)
            {
                _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "RN", 0, 0);
                if (_dig != _primeiroDigito)
                {
                    return false;
                }
            }
            else
            {
                _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 10, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "RN", 0, 0);
                if (_dig != _primeiroDigito)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IE_RS()
        {
            // Needs 10 characters: 9 weighted digits and one check digit.
            if (_nuie.Length != 10)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 2, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "RS", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_RO()
        {
            // Accepts 9 or 14 characters.
            if ((_nuie.Length != 9) && (_nuie.Length != 14))
            {
                return false;
            }
            Separa_IE_1digito();
            if (_nuie.Length == 9)
            {
                // The 9-character form drops its first three base characters, leaving 5 digits for
                // the 5 weights.
                _ie = _ie.Substring(3);
                _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 6, 5, 4, 3, 2 }), 11, "RO", 0, 0);
                if (_dig != _primeiroDigito)
                {
                    return false;
                }
            }
            else
            {
                _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "RO", 0, 0);
                if (_dig != _primeiroDigito)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IE_RR()
        {
            // Needs 9 characters. The ascending weights use modulus 9, and the remainder itself is
            // the check digit.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }), 9, "RR", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_SC()
        {
            // Needs 9 characters; no prefix is checked.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "SC", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_SE()
        {
            // Needs 9 characters; no prefix is checked.
            if (_nuie.Length != 9)
            {
                return false;
            }
            Separa_IE_1digito();
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "SE", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static bool IE_SP()
        {
            // Accepts 12 or 13 characters. A leading "P" (either case) requires 13, and any other
            // first character requires 12.
            if ((_nuie.Length != 12) && (_nuie.Length != 13))
            {
                return false;
            }
            if (_nuie.Substring(0, 1).ToUpper() == "P")
            {
                if (_nuie.Length != 13)
                {
                    return false;
                }
                // "P" form: the base is characters 1–8 and the check digit is at index 9. The
                // characters after index 9 are not checked.
                _ie = _nuie.Substring(1, 8);
                _primeiroDigito = int.Parse(_nuie[9].ToString());
                _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 1, 3, 4, 5, 6, 7, 8, 10 }), 11, "SP", 0, 0);
                if (_dig != _primeiroDigito)
                {
                    return false;
                }
            }
            else
            {
                if (_nuie.Length != 12)
                {
                    return false;
                }
                // The first check digit at index 8 covers the first 8 characters. The second, at
                // index 11, covers the first 11 characters, including index 8.
                _ie = _nuie.Substring(0, 8);
                _primeiroDigito = Convert.ToInt32(_nuie[8].ToString());
                _segundoDigito = Convert.ToInt32(_nuie[11].ToString());
                _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 1, 3, 4, 5, 6, 7, 8, 10 }), 11, "SP", 0, 0);
                if (_dig != _primeiroDigito)
                {
                    return false;
                }
                _ie = _nuie.Substring(0, 11);
                _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 3, 2, 10, 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "SP", 0, 0);
                if (_dig != _segundoDigito)
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IE_TO()
        {
            // Accepts 9 or 11 characters starting with "29". In the 11-character form, characters
            // 2–3 must be "01", "02", "03" or "99".
            if ((_nuie.Length != 9) && (_nuie.Length != 11))
            {
                return false;
            }
            Separa_IE_1digito();
            if (_nuie.Substring(0, 2) != "29")
            {
                return false;
            }
            if ((_nuie.Length == 11) && (_nuie.Substring(2, 2) != "01") && (_nuie.Substring(2, 2) != "02") && (_nuie.Substring(2, 2) != "03") && (_nuie.Substring(2, 2) != "99"))
            {
                return false;
            }
            if (_nuie.Length == 11)
            {
                // Characters 2–3 are removed from the base, which leaves 8 digits for the 8
                // weights.
                _ie = _nuie.Substring(0, 2) + _ie.Substring(4);
            }
            _dig = CalculaDigitoVerificador(CalculaPeso(new int[] { 9, 8, 7, 6, 5, 4, 3, 2 }), 11, "TO", 0, 0);
            if (_dig != _primeiroDigito)
            {
                return false;
            }
            return true;
        }

        private static void Separa_IE_1digito()
        {
            // Everything but the last character becomes the base, and the last character is the
            // check digit. Empty input or a non-digit last character throws, and Valida turns that
            // into false.
            _ie = _nuie.Substring(0, _nuie.Length - 1);
            _primeiroDigito = Convert.ToInt32(_nuie[_nuie.Length - 1].ToString());
        }

        private static void Separa_IE_2digitos()
        {
            // The last two characters are check digits: the second to last goes to _primeiroDigito
            // and the last to _segundoDigito.
            _ie = _nuie.Substring(0, _nuie.Length - 2);
            _segundoDigito = Convert.ToInt32(_nuie[_nuie.Length - 1].ToString());
            _primeiroDigito = Convert.ToInt32(_nuie[_nuie.Length - 2].ToString());
        }

        /// <summary>
        /// Validates a Brazilian State Business Regitration (which is always specific for each state)
        /// given its number and the Brazilian State.
        /// </summary>
        /// <param name="_IE">State Business Registration number to validate</param>
        /// <param name="_UF">Brazilian State to validate the State Business Registration - 2 Letters e.g. : RJ, SP</param>
        /// <returns>True if _IE is valid,  False if not.</returns>
        public static bool Valida(string _IE, string _UF)
        {
            // All validation state lives in thread-static fields, so each thread calling Valida
            // works on its own digits and base.
            _nuie = new Ldx_Object(_IE).RemoveChars(CaracteresInvalidos).AsString;
            _dsuf = _UF;
            

            // Any exception from parsing, indexing or a null state code is caught here and
            // reported as false instead of being thrown.
            try
            {
                // The state code is compared case-insensitively; codes not listed reach the
                // default and return false.
                switch (_UF.ToUpper())
                {
                    case "AC":
                        return IE_AC();

                    case "AL":
                        return IE_AL();

                    case "AP":
                        return IE_AP();

                    case "AM":
                        return IE_AM();

                    case "BA":
                        return IE_BA();

                    case "CE":
                        return IE_CE();

                    case "DF":
                        return IE_DF();

                    case "ES":
                        return IE_ES();

                    case "GO":
                        return IE_GO();

                    case "MA":
                        return IE_MA();

                    case "MT":
                        return IE_MT();

                    case "MS":
                        return IE_MS();

                    case "MG":
                        return IE_MG();

                    case "PA":
                        return IE_PA();

                    case "PB":
                        return IE_PB();

                    case "PR":
                        return IE_PR();

                    case "PE":
                        return IE_PE();

                    case "PI":
                        return IE_PI();

                    case "RJ":
                        return IE_RJ();

                    case "RN":
                        return IE_RN();

                    case "RS":
                        return IE_RS();

                    case "RO":
                        return IE_RO();

                    case "RR":
                        return IE_RR();

                    case "SC":
                        return IE_SC();

                    case "SP":
                        return IE_SP();

                    case "SE":
                        return IE_SE();

                    case "TO":
                        return IE_TO();
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// List of Brazilian States.
        /// </summary>
        public static System.Collections.ArrayList ListaEstados = new System.Collections.ArrayList(new[] {
            "AC","AL","AP","AM","BA","CE","DF","ES","GO","MA","MT","MS","MG","PA","PB","PR","PE","PI",
            "RJ","RN","RS","RO","RR","SC","SP","SE","TO"
        });
    }
}
