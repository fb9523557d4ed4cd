/*
 * Binds one data table column to a TextView id and turns the column's raw text into display text
 * by a format kind; null text becomes the configured substitute, and any format that throws leaves
 * the raw text unchanged.
 */
using System;

namespace System.Landix {
	public class Ldx_ListAdapterField
	{
		int _resourceID;
		string _columnName;
		string _nullValue;
		int _qtdCasasDecimais;
		ENB_Format _idfFormat;

		public int ResourceID
		{
			get { return _resourceID; }
		}

		public string ColumnName
		{
			get { return _columnName; }
		}

		public enum ENB_Format 
		{
			NO_ZEROS_LEFT, DECIMAL, DECIMAL_MILHAR, PERCENT, CURRENCY, DATE, DATE_TIME, TIME, NONE
		};

		public Ldx_ListAdapterField(int resourceId, string columnName, string nullValue, ENB_Format idfFormat, int qtdCasasDecimais)
		{
			_resourceID = resourceId;
			_columnName = columnName;
			_nullValue = nullValue;
			_idfFormat = idfFormat;
			_qtdCasasDecimais = qtdCasasDecimais;
		}

		public string FormataValor(string value)
		{
			if (value == null)
			{
				return _nullValue;
			}
			else
			{
				return Formatar(value);
			}
		}

		private string Formatar(string value)
		{
			// Empty text returns empty without formatting, so the null substitute applies only to
			// null.
			if (value == null || value == "")
			{
				return "";
			}

			try
			{
				switch (_idfFormat)
				{
					case ENB_Format.DECIMAL_MILHAR:
						// The numeric kinds turn '.' into ',' before handing the text to
						// Ldx_Object, matching the ',' that Ldx_System uses as decimal separator.
						value = value.Replace('.',',');
						return new Ldx_Object(value).DecimalFormatMilhar(_qtdCasasDecimais).AsString;
					case ENB_Format.DECIMAL: 
						value = value.Replace('.', ',');
						return new Ldx_Object(value).DecimalFormat(_qtdCasasDecimais).AsString;
					case ENB_Format.CURRENCY:
						value = value.Replace('.', ',');
						return new Ldx_Object(value).DecimalFormatCurrency(_qtdCasasDecimais).AsString;
					case ENB_Format.PERCENT:
						value = value.Replace('.', ',');
						// PERCENT formats like DECIMAL and appends a '%'.
						return new Ldx_Object(value).DecimalFormat(_qtdCasasDecimais).AsString + '%';
					case ENB_Format.NO_ZEROS_LEFT: 
						return RemoveZeroLeft(value);
					case ENB_Format.DATE: 
						return new Ldx_Object(value).DateTimeToDataPadrao().AsString;
					case ENB_Format.DATE_TIME:
						return new Ldx_Object(value).DateTimeToDataHoraPadrao().AsString;
					case ENB_Format.TIME:
						return new Ldx_Object(value).DateTimeToHoraPadrao().AsString;
					default:
						return value;
				}
			}
			catch (Exception)
			{
				return value;
			}
		}

		private string RemoveZeroLeft(string value)
		{
			if (value == null || value == "")
			{
				return "";
			}

			string s;

			try
			{
				// Parsing as int drops leading zeros, e.g. "0042" becomes "42"; text that is not
				// an int, or too large for one, becomes empty.
				s = int.Parse(value).ToString();
			}
			catch (Exception)
			{
				s = "";
			}
			return s;
		}
	}
}
