/*
 * Checks whether text is a valid 11-digit number with two trailing check digits. Valida strips
 * '-', '.' and spaces into the shared field _nucpf, which CaracteresValidos then reads. It
 * recomputes each check digit from a weighted sum modulo 11.
 */
using System;

namespace System.Landix
{
	public static class Ldx_CPF
	{
		private static string _nucpf = "";

		private static bool CaracteresValidos()
		{
			if (_nucpf.Length <= 0)
			{
				return false;
			}
			else
			{
				foreach (char i in _nucpf)
				{
					if (!Char.IsNumber(i))
					{
						return false;
					}
				}
			}
			return true;
		}

		public static bool Valida(String _CPF)
		{
			_nucpf = new Ldx_Object(_CPF)
				.RemoveChars(new char[] { '-', '.', ' ' })
				.AsString;

			if (_nucpf.Length != 11)
			{
				return false;
			}

			if (!CaracteresValidos())
			{
				return false;
			}
			
			int soma = 10;
			int vlrsoma = 0;

			foreach (char i in _nucpf.Substring(0, _nucpf.Length - 2))
			{
				vlrsoma = vlrsoma + (int.Parse(i.ToString()) * soma);
				soma = soma - 1;
			}

			int rsoma = vlrsoma % 11;
			// A remainder below 2 gives 0, otherwise 11 minus the remainder; e.g. a sum of 100
			// leaves 1, so the digit is 0.
			int digverif = rsoma < 2 ? 0 : 11 - rsoma;

			if (digverif != int.Parse(_nucpf[9].ToString()))
			{
				return false;
			}

			soma = 11;
			vlrsoma = 0;

			// The second digit weighs the first ten digits, including the first check digit, from
			// 11 down to 2.
			foreach (char i in _nucpf.Substring(0, _nucpf.Length - 1)) 
			{
				vlrsoma = vlrsoma + (int.Parse(i.ToString()) * soma);
				soma = soma - 1;
			}

			rsoma = vlrsoma % 11;
			digverif = rsoma < 2 ? 0 : 11 - rsoma;

			if (digverif != int.Parse(_nucpf[10].ToString()))
			{
				return false;
			}


			return true;
		}

	}

}
