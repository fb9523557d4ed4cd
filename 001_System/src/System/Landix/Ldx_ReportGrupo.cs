/*
 * Builds the rows of a grouped report from a DataTable. Groups form a parent/child chain. For each
 * distinct combination of its plain columns within the parent's current row, a group appends one
 * print entry, fills in its aggregates, and then lets its child do the same, which gives a
 * depth-first order of group rows and detail rows. The source table and the output list are
 * static, so every group of a report shares them while the list is built. Header and footer groups
 * instead produce a single entry whose aggregates cover all the data.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Android.Views;
using Android.Graphics;
using ENB_Format = System.Landix.Ldx_ListAdapterField.ENB_Format;

namespace System.Landix
{
    public class Ldx_ReportGrupo
    {
        /// <summary>
        /// Static and shared by every group; each call to ObterListaImpressao or
        /// ObterDadosGrupoCabecalhoRodape replaces it.
        /// </summary>
        static DataTable _DTDADOS;
        DataTable _DTDADOSFILTRADOS;

        static List<Ldx_ReportAdapter.STB_DadosImpressao> _listaImpressao;

        int _idLayout;
        string _nomeCampoAgrupamento;
        int _idViewPrincipal = -1;
        Ldx_ReportGrupo _grupoFilho;
        Ldx_ReportGrupo _grupoPai;
        List<Ldx_ReportCampo> _listaCampos = new List<Ldx_ReportCampo>();

        public bool IdfCabecalhoRodape;

        /// <summary>
        /// Index of the row now being emitted from _DTDADOSFILTRADOS, or -1 outside
        /// MontaListaImpressao. The child groups and the fields read it to build their filters.
        /// </summary>
        int _posicaoAtualDadosFiltrados = -1;

        /// <summary>
        /// Color is a struct, so these flags record whether a colour was set at all.
        /// </summary>
        bool _idfBackgroundColor;
        bool _idfTextColor;
        Color _backgroundColor;
        Color _textColor;

        public int IdLayout
        {
            get
            {
                return _idLayout;
            }
        }

        public String NomeCampoAgrupamento
        {
            get
            {
                return _nomeCampoAgrupamento;
            }
        }

        public Ldx_ReportGrupo GrupoFilho
        {
            get
            {
                return _grupoFilho;
            }
            set
            {
                _grupoFilho = value;
                // The back-reference lets the child filter by this group's current row.
                _grupoFilho._grupoPai = this;
            }
        }

        public Ldx_ReportGrupo GrupoPai
        {
            get
            {
                return _grupoPai;
            }
        }

        public Color BackgroundColor
        {
            set
            {
                _backgroundColor = value;
                _idfBackgroundColor = true;
            }
        }

        public Color TextColor
        {
            set
            {
                _textColor = value;
                _idfTextColor = true;
            }
        }

        public Ldx_ReportGrupo(int idLayout, String nomeCampoAgrupamento)
        {
            _idLayout = idLayout;
            _nomeCampoAgrupamento = nomeCampoAgrupamento;
        }

        public Ldx_ReportGrupo(int idLayout, int idViewPrincipal)
        {
            _idLayout = idLayout;
            _nomeCampoAgrupamento = "";
            _idViewPrincipal = idViewPrincipal;
        }

        public Ldx_ReportGrupo(int idLayout, int idViewPrincipal, String nomeCampoAgrupamento)
        {
            _idLayout = idLayout;
            _nomeCampoAgrupamento = nomeCampoAgrupamento;
            _idViewPrincipal = idViewPrincipal;
        }

        public void AddCampo(string nomeCampo, Int32 idViewCampo)
        {
            Ldx_ReportCampo newCampo = new Ldx_ReportCampo(nomeCampo, idViewCampo, ENB_Format.NONE, 0, ENB_TipoAgrupamento.NONE);
            newCampo.Grupo = this;
            _listaCampos.Add(newCampo);
        }

        public void AddCampo(string nomeCampo, Int32 idViewCampo, ENB_TipoAgrupamento agrupamento)
        {
            Ldx_ReportCampo newCampo = new Ldx_ReportCampo(nomeCampo, idViewCampo, ENB_Format.NONE, 0, agrupamento);
            newCampo.Grupo = this;
            _listaCampos.Add(newCampo);
        }

        public void AddCampo(string nomeCampo, Int32 idViewCampo, ENB_Format formato, Int32 numCasasDecimais)
        {
            Ldx_ReportCampo newCampo = new Ldx_ReportCampo(nomeCampo, idViewCampo, formato, numCasasDecimais, ENB_TipoAgrupamento.NONE);
            newCampo.Grupo = this;
            _listaCampos.Add(newCampo);
        }

        public void AddCampo(string nomeCampo, Int32 idViewCampo, ENB_Format formato, Int32 numCasasDecimais, ENB_TipoAgrupamento agrupamento)
        {
            Ldx_ReportCampo newCampo =new Ldx_ReportCampo(nomeCampo, idViewCampo, formato, numCasasDecimais, agrupamento);
            newCampo.Grupo = this;
            _listaCampos.Add(newCampo);
        }

        public View GetView(LayoutInflater inflater, DataRow linhaDados)
        {
            // Each call inflates a new layout with no parent. The principal view is made visible
            // only when an id was given.
            View grupo = inflater.Inflate(IdLayout, null);

            if (_idViewPrincipal != -1)
            {
                grupo.FindViewById(_idViewPrincipal).Visibility = ViewStates.Visible;
            }

            grupo.Visibility = ViewStates.Visible;
            if (_idfBackgroundColor)
            {
                grupo.SetBackgroundColor(_backgroundColor);
            }

            View campo;
            foreach (Ldx_ReportCampo coluna in _listaCampos.ToArray())
            {
                if (_idfTextColor)
                {
                    campo = coluna.GetView(grupo, linhaDados, _textColor);
                }
                else
                {
                    campo = coluna.GetView(grupo, linhaDados);
                }
                // The returned view is only needed to fill the TextView, so its wrapper is
                // disposed right away.
                campo.Dispose();
            }

            return grupo;
        }

        public List<Ldx_ReportAdapter.STB_DadosImpressao> ObterListaImpressao(DataTable dadosRecebidos, List<Ldx_ReportAdapter.STB_DadosImpressao> listaRecebida)
        {
            // Sets the shared statics that the whole group tree, the children included, reads
            // during MontaListaImpressao.
            _listaImpressao = listaRecebida;
            _DTDADOS = dadosRecebidos;
            MontaListaImpressao();
            _DTDADOS.Dispose();
            return _listaImpressao;
        }

        public string ObterSentencaWhere(bool deFilho)
        {
            // Header and footer groups have no filter, which makes their aggregates span all rows.
            if (IdfCabecalhoRodape)
            {
                return "";
            }
            if (deFilho)
            {
                // Builds the filter chain from this group up to the root, using each group's
                // current row and doubling quotes; e.g. CIDADE 'X' under UF 'SP' gives CIDADE =
                // 'X'  AND UF = 'SP' . It holds only while the groups are iterating, because the
                // position is -1 otherwise.
                return _nomeCampoAgrupamento + " = '" + _DTDADOSFILTRADOS.Rows[_posicaoAtualDadosFiltrados][_nomeCampoAgrupamento].ToString().Replace("'", "''") + "' " + (_grupoPai == null ? "" : " AND " + _grupoPai.ObterSentencaWhere(deFilho));
            }
            else
            {
                return "";
            }
        }

        private string[] ObtemListaColunas()
        {
            if (_listaCampos.Count == 0)
            {
                return new string[0];
            }

            List<string> retorno = new List<string>();
            for (int i = 0; i < _listaCampos.Count; i++)
            {
                if (_listaCampos[i].TipoAgrupamento == ENB_TipoAgrupamento.NONE)
                {
                    retorno.Add(_listaCampos[i].Nome);
                }
            }
            // The grouping column, when set, is always kept so the DISTINCT rows can still be filtered by it.
            if (!string.IsNullOrEmpty(_nomeCampoAgrupamento) && !retorno.Contains(_nomeCampoAgrupamento))
            {
                retorno.Add(_nomeCampoAgrupamento);
            }
            return retorno.ToArray();
        }

        private void MontaListaImpressao()
        {
            // Works on a copy of the source's default view, so the filter set here does not touch
            // the shared source table.
            _DTDADOSFILTRADOS = _DTDADOS.DefaultView.ToTable();
            _DTDADOSFILTRADOS.TableName = _nomeCampoAgrupamento;
            // A child keeps only the rows that match the current rows of its parent and of every
            // ancestor; a root group sees every row.
            _DTDADOSFILTRADOS.DefaultView.RowFilter = _grupoPai == null ? "" : _grupoPai.ObterSentencaWhere(_grupoPai == null ? false : true);

            // This counts the rows of the unfiltered copy. The filter takes effect in the ToTable
            // calls below, which may still return no rows.
            if (_DTDADOSFILTRADOS.Rows.Count > 0)
            {
                string[] colunas = ObtemListaColunas();
                if (colunas.Length > 0)
                {
                    // Distinct over the plain columns plus the grouping column: e.g. the rows
                    // (SP,X), (SP,X) and (SP,Y) over UF and CIDADE give two rows. Aggregated
                    // fields are left out so they do not split the groups.
                    _DTDADOSFILTRADOS = _DTDADOSFILTRADOS.DefaultView.ToTable(true, colunas);
                }
                else
                {
                    // With no columns the whole filtered view is kept, duplicates included.
                    _DTDADOSFILTRADOS = _DTDADOSFILTRADOS.DefaultView.ToTable();
                }

                _posicaoAtualDadosFiltrados = 0;
                while (_posicaoAtualDadosFiltrados < _DTDADOSFILTRADOS.Rows.Count)
                {
                    foreach (Ldx_ReportCampo campo in _listaCampos.ToArray())
                    {
                        if (campo.TipoAgrupamento != ENB_TipoAgrupamento.NONE)
                        {
                            // The aggregate column is added on the first row that needs it.
                            if (!_DTDADOSFILTRADOS.Columns.Contains("$VLR_AGRUPAMENTO_" + campo.Nome + "$"))
                            {
                                _DTDADOSFILTRADOS.Columns.Add("$VLR_AGRUPAMENTO_" + campo.Nome + "$");
                            }
                            // Aggregates are computed against the full source table with the
                            // filter chain ending at this row, not against the distinct rows.
                            _DTDADOSFILTRADOS.Rows[_posicaoAtualDadosFiltrados]["$VLR_AGRUPAMENTO_" + campo.Nome + "$"] = campo.CalculaValorAgrupamento(_DTDADOS);
                        }
                    }

                    // The entry is added before the child's entries, so each group row comes
                    // before its details.
                    _listaImpressao.Add(new Ldx_ReportAdapter.STB_DadosImpressao() { CriarView = this.GetView, linhaDeDados = _DTDADOSFILTRADOS.Rows[_posicaoAtualDadosFiltrados] });

                    if (_grupoFilho != null)
                    {
                        // While the child runs it reads this group's _posicaoAtualDadosFiltrados,
                        // so the index must not advance until the child returns.
                        _grupoFilho.MontaListaImpressao();
                    }

                    _posicaoAtualDadosFiltrados++;
                }
            }
            _posicaoAtualDadosFiltrados = -1;
            _DTDADOSFILTRADOS.Dispose();
        }

        public Ldx_ReportAdapter.STB_DadosImpressao ObterDadosGrupoCabecalhoRodape(DataTable dadosRecebidos)
        {
            _DTDADOS = dadosRecebidos;
            DataTable tabela = new DataTable();
            // One row holds the header or footer values; plain fields get an empty column and
            // therefore display nothing.
            tabela.Rows.Add(tabela.NewRow());
            foreach (Ldx_ReportCampo campo in _listaCampos.ToArray())
            {
                tabela.Columns.Add(campo.Nome);
                tabela.Columns.Add("$VLR_AGRUPAMENTO_" + campo.Nome + "$");
                // With IdfCabecalhoRodape set the filter is empty, so each aggregate covers all
                // rows; plain fields store an empty string here.
                tabela.Rows[0]["$VLR_AGRUPAMENTO_" + campo.Nome + "$"] = campo.CalculaValorAgrupamento(_DTDADOS);
            }
            Ldx_ReportAdapter.STB_DadosImpressao retorno = new Ldx_ReportAdapter.STB_DadosImpressao() { CriarView = this.GetView, linhaDeDados = tabela.Rows[0] };
            tabela.Dispose();
            return retorno;
        }
    }
}
