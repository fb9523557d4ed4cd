/*
 * Android list adapter that turns a data table into a flat sequence of report rows: an optional
 * header entry, then the entries produced by the body group hierarchy, then an optional footer
 * entry. Each entry pairs a view-building delegate with the DataRow it shows, and GetView just
 * invokes that delegate. MontaReportAdapter must run, with Corpo set, before the list shows
 * anything.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Android.Views;
using Android.Widget;

namespace System.Landix
{
    public class Ldx_ReportAdapter : BaseAdapter
    {
        /// <summary>
        /// Builds the view for one report row; the groups supply their own GetView as this
        /// delegate.
        /// </summary>
        public delegate View DEB_CriaView(LayoutInflater inflater, DataRow linhaDeDados);

        public struct STB_DadosImpressao
        {
            internal DEB_CriaView CriarView;
            internal DataRow linhaDeDados;
        }

        private Ldx_DbDataTable _DTDADOS;
        private Android.Content.Context _contexto;

        private LayoutInflater _inflater;

        private List<STB_DadosImpressao> _listaImpressao = new List<STB_DadosImpressao>();

        private Ldx_ReportGrupo _cabecalho;
        public Ldx_ReportGrupo Cabecalho
        {
            get
            {
                return _cabecalho;
            }
            set
            {
                _cabecalho = value;
                // Marking the group as header or footer makes its WHERE sentence empty, so its
                // aggregates cover the whole data set.
                _cabecalho.IdfCabecalhoRodape = true;
            }
        }
        private Ldx_ReportGrupo _corpo;
        public Ldx_ReportGrupo Corpo
        {
            set
            {
                _corpo = value;
            }
        }
        private Ldx_ReportGrupo _rodape;
        public Ldx_ReportGrupo Rodape
        {
            get
            {
                return _rodape;
            }
            set
            {
                _rodape = value;
                _rodape.IdfCabecalhoRodape = true;
            }
        }

        

        public Ldx_ReportAdapter(Ldx_DbDataTable dados, Android.Content.Context contexto)
            : base()
        {
            _DTDADOS = dados;
            _contexto = contexto;
            _inflater = LayoutInflater.FromContext(contexto);
        }

        public void MontaReportAdapter()
        {
            _listaImpressao.Clear();

            // An empty source raises an exception instead of producing an empty report.
            if (_DTDADOS.RecordCount == 0)
            {
                throw new Exception("Não há dados para gerar o relatório.");
            }

            if (_cabecalho != null)
            {
                _listaImpressao.Add(_cabecalho.ObterDadosGrupoCabecalhoRodape(_DTDADOS.DataSource));
            }
            // The body appends to the list it receives and returns that list, so the header entry
            // stays first and the footer is added after all body rows.
            _listaImpressao = _corpo.ObterListaImpressao(_DTDADOS.DataSource, _listaImpressao);
            if (_rodape != null)
            {
                _listaImpressao.Add(_rodape.ObterDadosGrupoCabecalhoRodape(_DTDADOS.DataSource));
            }

            // The source table is disposed once the list is built.
            _DTDADOS.Dispose();
        }

        public override int Count
        {
            get
            {
                return _listaImpressao.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            throw new NotImplementedException("Não implementado.");
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Each call inflates a fresh view through the entry's delegate; convertView is not
            // reused.
            return _listaImpressao[position].CriarView(_inflater, _listaImpressao[position].linhaDeDados);
        }
    }
}
