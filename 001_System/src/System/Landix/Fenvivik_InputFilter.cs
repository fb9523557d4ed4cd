/*
 * Restricts what the user can type into an Android EditText. The numeric modes set counts of
 * integer and decimal places and may allow a minus sign; other modes use a custom regular
 * expression, or upper or lower case with a length cap. The static factories wrap one filter in a
 * single-element array for the EditText filter list. FilterFormatted builds the text each edit
 * would produce and then does one of three things. It accepts the typed characters, or it returns
 * the replaced text to refuse the edit, or it rewrites the EditText itself and swallows the
 * keystroke. Decimal modes use a comma separator.
 */
using System;
using System.Linq;
using Android.Text;
using Android.Text.Method;
using Android.Widget;

namespace System.Landix
{
	public class Ldx_InputFilter : NumberKeyListener
	{

		public enum EN_TipoInput : int
		{
			DECIMAL,
			DECIMAL_SIGNAL,
			INTEGER,
			INTEGER_SIGNAL,
			CUSTOM,
            UPPER_CASE,
            LOWER_CASE
		}

		private bool _idfNegativo = false;
		private bool _idfDecimal = false;
		private EditText _edv;
		private int _numCasasInteiras = 10;
		private int _numCasasDecimais = 2;
		private String _vlrDefault = "";
		private EN_TipoInput _idfInput = EN_TipoInput.CUSTOM;
		private String _erCustomizada = "";
		private int _maxLength;

		#region Construtores

		/// <summary>
		/// The mode decides two flags: whether a comma part is accepted and whether a leading minus
		/// is accepted. INTEGER leaves both false.
		/// </summary>
		protected Ldx_InputFilter(EN_TipoInput idfInput, EditText edv, int numCasasInteiras, int numCasasDecimais, String vlrDefault) 
		{
			_idfInput = idfInput;
			_edv = edv;

			_numCasasInteiras = numCasasInteiras;
			_numCasasDecimais = numCasasDecimais;
			_vlrDefault = vlrDefault;

			switch (_idfInput)
			{
				case EN_TipoInput.DECIMAL:
					_idfDecimal = true;
					break;
				case EN_TipoInput.DECIMAL_SIGNAL:
					_idfDecimal = true;
					_idfNegativo = true;
					break;
				case EN_TipoInput.INTEGER_SIGNAL:
					_idfNegativo = true;
					break;
			}
			return;
		}

		/// <summary>
		/// Custom mode skips every numeric rule; each resulting text must match erCustomizada.
		/// </summary>
		protected Ldx_InputFilter(String erCustomizada, String vlrDefault)
		{
			_idfInput = EN_TipoInput.CUSTOM;
			_erCustomizada = erCustomizada;
			return;
		}

        /// <summary>
        /// Case modes use only maxLength.
        /// </summary>
        protected Ldx_InputFilter(EN_TipoInput idfInput, int maxLength)
        {
            _idfInput = idfInput;
            _maxLength = maxLength;
            return;
        }

        protected Ldx_InputFilter(EN_TipoInput idfInput)
        {
            _idfInput = idfInput;
            return;
        }

		#endregion
		
		#region Static Methods

		public static IInputFilter[] DecinalComSinal(EditText edv, int numCasasInteiras, int numCasasDecimais, String vlrDefault)
		{
            return new IInputFilter[] { new Ldx_InputFilter(EN_TipoInput.DECIMAL_SIGNAL, edv, numCasasInteiras, numCasasDecimais, vlrDefault) };
		}

        public static IInputFilter[] DecinalSemSinal(EditText edv, int numCasasInteiras, int numCasasDecimais, String vlrDefault)
		{
            return new IInputFilter[] { new Ldx_InputFilter(EN_TipoInput.DECIMAL, edv, numCasasInteiras, numCasasDecimais, vlrDefault) };
		}

        public static IInputFilter[] InteiroComSinal(EditText edv, int numCasasInteiras, String vlrDefault)
		{
            return new IInputFilter[] { new Ldx_InputFilter(EN_TipoInput.INTEGER_SIGNAL, edv, numCasasInteiras, 0, vlrDefault) };
		}

        public static IInputFilter[] InteiroSemSinal(EditText edv, int numCasasInteiras, String vlrDefault)
		{
            return new IInputFilter[] { new Ldx_InputFilter(EN_TipoInput.INTEGER, edv, numCasasInteiras, 0, vlrDefault) };
		}

		public static IInputFilter[] Customizado(String erCustomizada, String vlrDefault)
		{
            return new IInputFilter[] { new Ldx_InputFilter(erCustomizada, vlrDefault) };
		}

        public static IInputFilter[] UpperCase(int maxLength)
		{
            return new IInputFilter[] { new Ldx_InputFilter(EN_TipoInput.UPPER_CASE, maxLength) };
		}

        public static IInputFilter[] LowerCase(int maxLength)
		{
            return new IInputFilter[] { new Ldx_InputFilter(EN_TipoInput.LOWER_CASE, maxLength) };
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Returns no characters; typed text is judged by FilterFormatted below.
		/// </summary>
		protected override char[] GetAcceptedChars()
		{
			return new char[0];
		}

		public override Android.Text.InputTypes InputType
		{
			get
			{
				return Android.Text.InputTypes.ClassText;
			}
		}

		/// <summary>
		/// Tests the whole would-be text. For DECIMAL with 10 and 2 the pattern is
		/// ^[0-9]{1,10}(([,]([0-9]{0,2})?)|[,])?$, so "12,5" and "12," pass while ",5" and "12,345"
		/// fail. The integer patterns use {0,n}, so empty text passes them.
		/// </summary>
		private bool ValidaValorFinal(String valor)
		{
			switch (_idfInput)
			{
				case EN_TipoInput.DECIMAL:
					return System.Text.RegularExpressions.Regex.IsMatch(valor.ToString(), @"^[0-9]{1," + 
						_numCasasInteiras.ToString() + 
						@"}(([,]([0-9]{0," + _numCasasDecimais.ToString() + 
						@"})?)|[,])?$");

				case EN_TipoInput.DECIMAL_SIGNAL:
					return System.Text.RegularExpressions.Regex.IsMatch(valor.ToString(), @"^[-]?[0-9]{1," + 
						_numCasasInteiras.ToString() +
						@"}(([,]([0-9]{0," + _numCasasDecimais.ToString() + 
						@"})?)|[,])?$");

				case EN_TipoInput.INTEGER:
					return System.Text.RegularExpressions.Regex.IsMatch(valor.ToString(), @"^[0-9]{0," + 
						_numCasasInteiras.ToString() + @"}$");

				case EN_TipoInput.INTEGER_SIGNAL:
					return System.Text.RegularExpressions.Regex.IsMatch(valor.ToString(), @"^[-]?[0-9]{0," + 
						_numCasasInteiras.ToString() + @"}$");

				case EN_TipoInput.CUSTOM:
					return System.Text.RegularExpressions.Regex.IsMatch(valor.ToString(), _erCustomizada);
			}
			// Case modes have no pattern; FilterFormatted returns for them before calling this
			// method.
			return true;
		}

		public override Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, Android.Text.ISpanned dest, int dstart, int dend)
		{
            if (_idfInput == EN_TipoInput.UPPER_CASE)
            {
                // The new length is the current length minus the replaced span plus the inserted
                // span; e.g. 8 characters, replacing 2 with 3, gives 9. Above _maxLength the whole
                // insertion is dropped, not cut short.
                if ((dest.Length() - (dend - dstart) + (end - start)) > _maxLength)
                {
                    return new Java.Lang.String("");
                }
                // Returns the upper-cased slice start..end of source in place of the typed text.
                return new SpannableStringBuilder(source.ToString().ToUpper(), start, end);
            }
            else if (_idfInput == EN_TipoInput.LOWER_CASE)
            {
                if ((dest.Length() - (dend - dstart) + (end - start)) > _maxLength)
                {
                    return new Java.Lang.String("");
                }
                return new SpannableStringBuilder(source.ToString().ToLower(), start, end);
            }

			String epart = "";
			String beforeDecimal = dest.ToString();

			if ((_idfInput == EN_TipoInput.DECIMAL) 
				|| (_idfInput == EN_TipoInput.DECIMAL_SIGNAL))
			{
				// The period becomes a comma before any check, so "1.5" typed into a decimal field
				// arrives as "1,5".
				source = new Java.Lang.String(source.ToString().Replace('.',','));
			}

			// Assembles the would-be text: dest up to dstart, then source, then dest from dend.
			// When dstart is at the end, Remove is skipped and all of dest is the prefix; e.g.
			// "12" with "3" typed at 2 gives "123".
			if (dest.ToString().Length > 0)
			{
				epart = dest.ToString().Substring(dend);
				if (dstart < dest.ToString().Length)
				{
					beforeDecimal = dest.ToString().Remove(dstart);
				}
			}

			beforeDecimal = beforeDecimal + source.ToString() + epart;
			
			// The text would become empty, e.g. after deleting the last character. With a default
			// value set, the field is reset to it and selected, so the next keystroke replaces it.
			if (beforeDecimal == "")
			{
				if (_vlrDefault != "")
				{
					_edv.SetText(_vlrDefault, TextView.BufferType.Spannable);
					_edv.SelectAll();
				}
				return new Java.Lang.String("");
			}

			if (_idfInput != EN_TipoInput.CUSTOM)
			{
				// Once dest holds a comma, a further comma or period is refused.
				if (dest.Contains(','))
				{
					if ((source.ToString() == ",") || (source.ToString() == "."))
					{
						return new Java.Lang.String("");
					}
				}

				// A comma typed into an empty decimal field yields "0," with the cursor after it.
				if (_idfDecimal && (beforeDecimal == ","))
				{
					_edv.SetText("0,", TextView.BufferType.Spannable);
					_edv.SetSelection(2);
					return new Java.Lang.String("");
				}

				// A typed minus is never inserted. It toggles the sign by rewriting the text, and
				// the selection moves one place so the cursor stays on the same digit; e.g. "-12"
				// with the cursor at 3 becomes "12" with the cursor at 2. With empty text nothing
				// happens.
				if (_idfNegativo && (source.ToString().Trim() == "-"))
				{
					if (dest.ToString().Length > 0)
					{
						if (dest.ToString().Contains('-'))
						{
							_edv.SetText(dest.ToString().Substring(1), TextView.BufferType.Spannable);
							if ((dstart == 0) && (dend == 0))
							{
								_edv.SetSelection(dstart, dend);
							}
							else if ((dstart == 0) && (dend != 0))
							{
								_edv.SetSelection(dstart, dend - 1);
							}
							else
							{
								_edv.SetSelection(dstart - 1, dend - 1);
							}
						}
						else
						{
							_edv.SetText("-" + dest, TextView.BufferType.Spannable);
							_edv.SetSelection(dstart + 1, dend + 1);
						}
					}
					return new Java.Lang.String("");
				}

				// Reached when an edit leaves only "-", e.g. deleting the 5 from "-5". The field
				// becomes "-0" with the 0 selected, so the next digit replaces it.
				if (_idfNegativo && (beforeDecimal == "-"))
				{
					_edv.SetText("-0", TextView.BufferType.Spannable);
					_edv.SetSelection(1, 2);
					return new Java.Lang.String("");
				}
			}

			// Refuses the edit by returning the text being replaced, so the field keeps its old
			// content.
			if (!this.ValidaValorFinal(beforeDecimal))
			{
				return new SpannableStringBuilder(dest, dstart, dend);
			}

			// Accepts the edit; in decimal modes source already has its period turned into a
			// comma.
			return new SpannableStringBuilder(source, start, end);
		}

		#endregion
		
	}
}
