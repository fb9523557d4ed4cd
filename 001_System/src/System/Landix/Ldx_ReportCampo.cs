/*
 * Describes one report column bound to a TextView id. The column shows either a plain value from
 * the row or an aggregate (COUNT, MAX, MIN or SUM) that its group precomputes with
 * CalculaValorAgrupamento and stores in a column named $VLR_AGRUPAMENTO_<name>$. GetView reads
 * whichever value applies and passes it through Formatar according to the chosen format.
 */
using System;
using System.Data;

using Android.Views;
using Android.Widget;
using Android.Graphics;
using ENB_Format = System.Landix.Ldx_ListAdapterField.ENB_Format;

namespace System.Landix
{
    public class Ldx_ReportCampo
    {
        string _nome;
        int _id;
        ENB_Format _formato;
        int _numeroCasasDecimais;
        ENB_TipoAgrupamento _tipoAgrupamento;

        /// <summary>
        /// Owning group, set by Ldx_ReportGrupo.AddCampo; CalculaValorAgrupamento needs it to build
        /// its filter.
        /// </summary>
        public Ldx_ReportGrupo Grupo;

        public String Nome
        {
            get
            {
                return _nome;
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
        }

        public ENB_TipoAgrupamento TipoAgrupamento
        {
            get
            {
                return _tipoAgrupamento;
            }
        }

        public Ldx_ReportCampo(String nome, int id, ENB_Format formato, int numeroCasasDecimais, ENB_TipoAgrupamento tipoAgrupamento)
        {
            _nome = nome;
            _id = id;
            _formato = formato;
            _numeroCasasDecimais = numeroCasasDecimais;
            _tipoAgrupamento = tipoAgrupamento;
        }

        public View GetView(View viewPai, DataRow linhaDados)
        {
            // The TextView is looked up inside the group's inflated layout, so the id must belong
            // to that layout.
            TextView campo = viewPai.FindViewById<TextView>(_id);
            string valor = "";

            if (_tipoAgrupamento == ENB_TipoAgrupamento.NONE)
            {
                valor = linhaDados[_nome].ToString();
            }
            else
            {
                // Aggregated fields read the value their group stored under
                // $VLR_AGRUPAMENTO_<Nome>$, not the raw column.
                valor = linhaDados["$VLR_AGRUPAMENTO_" + Nome + "$"].ToString();
            }

            campo.Text = Formatar(valor);

            return campo;
        }

        public View GetView(View viewPai, DataRow linhaDados, Color textColor)
        {
            TextView campo = viewPai.FindViewById<TextView>(_id);
            string valor = "";

            if (_tipoAgrupamento == ENB_TipoAgrupamento.NONE)
            {
                valor = linhaDados[_nome].ToString();
            }
            else
            {
                valor = linhaDados["$VLR_AGRUPAMENTO_" + Nome + "$"].ToString();
            }

            campo.Text = Formatar(valor);
            // Same as the other overload, except that it also applies the text colour.
            campo.SetTextColor(textColor);

            return campo;
        }

        public String CalculaValorAgrupamento(DataTable dadosCompleto)
        {
            if (_tipoAgrupamento != ENB_TipoAgrupamento.NONE)
            {
                string comandoAgrupamento = "";
                // E.g. SUM on a column VALOR builds the expression " SUM(VALOR) ".
                switch (_tipoAgrupamento)
                {
                    case ENB_TipoAgrupamento.COUNT:
                        comandoAgrupamento = " COUNT(" + _nome + ") ";
                        break;
                    case ENB_TipoAgrupamento.MAX:
                        comandoAgrupamento = " MAX(" + _nome + ") ";
                        break;
                    case ENB_TipoAgrupamento.MIN:
                        comandoAgrupamento = " MIN(" + _nome + ") ";
                        break;
                    case ENB_TipoAgrupamento.SUM:
                        comandoAgrupamento = " SUM(" + _nome + ") ";
                        break;
                }
                // Computes over the full data with the group's filter chain, e.g. CLIENTE = 'A'
                // for the current group row, so each group row gets the aggregate of its own
                // source rows. Header and footer groups pass an empty filter and so aggregate
                // every row.
                object valorAgrupamento = dadosCompleto.Compute(comandoAgrupamento, Grupo.ObterSentencaWhere(true));
                dadosCompleto.DefaultView.RowFilter = "";
                return valorAgrupamento.ToString();
            }

            // Non-aggregated fields have nothing to compute.
            return "";
        }

        string Formatar(string value)
        {
            // Empty values stay empty whatever the format, so DBNull cells, which convert to an
            // empty string, show nothing.
            if (value == null || value == "")
            {
                return "";
            }
            switch (_formato)
            {
                case ENB_Format.DECIMAL:
                    return (new Ldx_Object(value)).DecimalFormat(_numeroCasasDecimais).AsString;
                case ENB_Format.CURRENCY:
                    return (new Ldx_Object(value)).DecimalFormatCurrency(_numeroCasasDecimais).AsString;
                case ENB_Format.PERCENT:
                    // Percent uses the same decimal formatting and appends a % sign.
                    return (new Ldx_Object(value)).DecimalFormat(_numeroCasasDecimais).AsString + "%";
                case ENB_Format.NO_ZEROS_LEFT:
                    return RemoveZeroLeft(value);
                case ENB_Format.DATE:
                    return (new Ldx_Object(value)).DateTimeToDataPadrao().AsString;
                case ENB_Format.DATE_TIME:
                    return (new Ldx_Object(value)).DateTimeToDataHoraPadrao().AsString;
                case ENB_Format.TIME:
                    return (new Ldx_Object(value)).DateTimeToHoraPadrao().AsString;
                default:
                    return value;
            }
        }

        string RemoveZeroLeft(string value)
        {
            if (value == null || value == "")
            {
                return "";
            }

            string retorno;

            try
            {
                // Parsing as int drops leading zeros, e.g. "00042" becomes "42". Text that is not
                // a whole number within int range, such as "12.5", yields an empty string.
                retorno = int.Parse(value).ToString();
            }
            catch
            {
                retorno = "";
            }

            return retorno;
        }
    }
}
