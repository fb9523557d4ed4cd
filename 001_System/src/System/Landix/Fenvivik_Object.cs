/*
 * Holds one untyped value and reads it back as a string, integer, boolean, date or decimal. When
 * the value is null these reads give "", 0, false or 1900-01-01. Each formatting method replaces
 * the held value with its result and returns the same instance. Calls therefore chain, each
 * working on the previous output, as in RemoveChars(...).AsString.
 */
using System;
namespace System.Landix
{
	public class Ldx_Object : IDisposable
	{
		private object _object;

		public string AsString
		{
			get
			{
				if (_object != null)
				{
					return _object.ToString();
				}
				return "";
			}
			set
			{
				_object = value;
			}
		}

		public int AsInteger
		{
			get
			{
				if (_object != null)
				{
					// Convert.ToInt32 throws on non-numeric text and rounds fractions to the
					// nearest even integer, e.g. 2.5 gives 2.
					return Convert.ToInt32(_object);
				}
				return 0;
			}
			set
			{
				_object = value;
			}
		}
		
		public bool AsBoolean
		{
			get
			{
				// True only for values above zero; setting a boolean stores 1 or 0.
				return (AsInteger > 0);
			}
			set
			{
				_object = Convert.ToInt32(value);
			}
		}

		public DateTime AsDateTime
		{
			get
			{
				if (_object != null)
				{
					return Convert.ToDateTime(_object);
				}
				return new DateTime(1900, 01, 01, 00, 00, 00);
			}
			set
			{
				_object = value;
			}
		}

		public decimal AsDecimal
		{
			get
			{
				if (_object != null)
				{
					return Convert.ToDecimal(_object);
				}
				return 0;
			}
			set
			{
				_object = value;
			}
		}

		public object AsObject
		{
			get
			{
				return _object;
			}
			set
			{
				_object = value;
			}
		}

		public Ldx_Object(object obj)
		{
			_object = obj;
		}

		~Ldx_Object()
		{
			Dispose(false);
		}

		#region Funções em CH

		public Ldx_Object ZeroLeftPad(int size)
		{
			// e.g. 42 with size 5 becomes "00042"; text already longer than size is left as it is.
			_object = AsString.PadLeft(size, '0');
			return this;
		}

		public Ldx_Object DelZeroLeft()
		{
			String fld = AsString;
			int count = 0;
			// Counts leading '0' characters; "0100" becomes "100" and "000" becomes "".
			foreach (Char ch in fld)
			{
				if (ch != '0')
				{
					break;
				}
				count++;
			}
			_object = fld.Substring(count);
			return this;
		}

		public Ldx_Object PadRight(int size)
		{
			_object = AsString.PadRight(size);
			return this;
		}

		public Ldx_Object PadLeft(int size)
		{
			_object = AsString.PadLeft(size);
			return this;
		}

		public Ldx_Object Round(int numDecimais)
		{
			_object = Round(AsDecimal, numDecimais);
			return this;
		}

		public static decimal Round(decimal value, int numDecimais)
		{
			// Midpoints round away from zero: 2.345 to two places gives 2.35, and -2.345 gives
			// -2.35.
			return decimal.Round(value, numDecimais, MidpointRounding.AwayFromZero);
		}

		public Ldx_Object Truncate(int numDecimais)
		{
			// Corta as casas além de numDecimais sem arredondar: 2.349 com 2 casas dá 2.34.
			decimal fator = (decimal)Math.Pow(10, numDecimais);
			_object = decimal.Truncate(AsDecimal * fator) / fator;
			return this;
		}

		public Ldx_Object DecimalFormatMilhar(int numDecimais)
		{
			// Uses the current culture's separators, e.g. "n2" turns 1234.5 into 1,234.50 where
			// comma groups thousands.
			_object = AsDecimal.ToString("n" + numDecimais.ToString());
			return this;			
		}

		public Ldx_Object DecimalFormat()
		{
			_object = AsDecimal.ToString("G");
			return this;
		}

		public Ldx_Object DecimalFormat(int numDecimais)
		{
			_object = AsDecimal.ToString("F" + numDecimais.ToString());
			return this;
		}

		public Ldx_Object DecimalFormatCurrency()
		{
			_object = AsDecimal.ToString("c");
			return this;
		}

		public Ldx_Object DecimalFormatCurrency(int numDecimais)
		{
			_object = AsDecimal.ToString("c" + numDecimais.ToString());
			return this;
		}

		public Ldx_Object Coma2Point()
		{
			_object = AsString.Replace(',', '.');
			return this;
		}

		public Ldx_Object Point2Coma()
		{
			_object = AsString.Replace('.', ',');
			return this;
		}

		public Ldx_Object RemoveChars(params char[] _chars)
		{
			String fld = AsString;
			// Removes matches one at a time until none of the set is left; an empty set leaves the
			// text unchanged.
			int ix = fld.IndexOfAny(_chars);
			if (ix >= 0)
			{
				do
				{
					fld = fld.Remove(ix, 1);
					ix = fld.IndexOfAny(_chars);
				}
				while (ix >= 0);
			}
			_object = fld;
			return this;
		}

		public Ldx_Object DelSql()
		{
			// Drops single quotes outright, unlike TrataAspasSimples, which doubles them.
			return RemoveChars(new char[] { '\''});
		}

		public Ldx_Object DateTimeToDataHoraPadrao()
		{
			_object = AsDateTime.ToString(Ldx_System.DateTimeFormat);
			return this;
		}

		public Ldx_Object DateTimeToDataPadrao()
		{
			_object = AsDateTime.ToString(Ldx_System.DateFormat);
			return this;
		}

		public Ldx_Object DateTimeToHoraPadrao()
		{
			_object = AsDateTime.ToString(Ldx_System.TimeFormat);
			return this;
		}

		public Ldx_Object CodMW()
		{
			// Fourteen digits, year first, on a 24-hour clock.
			_object = AsDateTime.ToString("yyyyMMddHHmmss");
			return this;
		}

		#endregion

		private void Dispose(bool disposing)
		{

		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public static string TrataAspasSimples(string txtTratamento)
		{
			// Doubled quotes let text sit inside a single-quoted SQL literal, e.g. it's becomes
			// it''s; null input throws NullReferenceException.
			if (txtTratamento.IndexOf("'") == -1)
			{
				return txtTratamento;
			}
			return txtTratamento.Replace("'", "''");
		}

		public static bool ValidaExpressaoRegular(String regex, String texto)
		{
			// Compiles the pattern on every call; it matches anywhere in the text unless the
			// pattern is anchored.
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(regex);
			return r.IsMatch(texto);
		}

		public static void GravaLogDebug(String tag, String msg)
		{
		}

	}
}
