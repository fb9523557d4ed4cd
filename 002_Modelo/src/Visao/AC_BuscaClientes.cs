/*
 * Lets the user set client-search filters and hands them back to the caller as an activity result.
 * IniciaActivity reads the launching Intent's extras into _buscaCliente and then fills each filter
 * spinner from them. Each profile flag either shows a spinner or hides it together with its label.
 * Roteiro is loaded before cidade because the city list is filtered by the selected roteiro, and
 * changing the roteiro reloads that list. On the search button, ValidaRoteiro checks the roteiro,
 * CarregaObjetoBusca rebuilds _buscaCliente from the widgets, and Confirmar writes it back under
 * the same extra keys before finishing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Java.Lang;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Busca de Clientes", WindowSoftInputMode = Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_BuscaClientes : ACN_Base
    {
        /// <summary>
        /// Each key is used both to read the incoming filter from the launching Intent and to write
        /// the edited filter into the result Intent, so the result carries the same keys as the
        /// input.
        /// </summary>
        public const string INTENT_ES_COD_VENDEDOR = "com.landix.flex.AC_BuscaClientes.INTENT_ES_COD_VENDEDOR";
        public const string INTENT_ES_COD_CIDADE = "com.landix.flex.AC_BuscaClientes.INTENT_ES_COD_CIDADE";
        public const string INTENT_ES_UF = "com.landix.flex.AC_BuscaClientes.INTENT_ES_UF";
        public const string INTENT_ES_SEMANA = "com.landix.flex.AC_BuscaClientes.INTENT_ES_SEMANA";
        public const string INTENT_ES_DIA = "com.landix.flex.AC_BuscaClientes.INTENT_ES_DIA";
        public const string INTENT_ES_TIPO_BUSCA = "com.landix.flex.AC_BuscaClientes.INTENT_ES_TIPO_BUSCA";
        public const string INTENT_ES_IDF_COMPLETA = "com.landix.flex.AC_BuscaClientes.INTENT_ES_IDF_COMPLETA";
        public const string INTENT_ES_CAMPO_TEMP = "com.landix.flex.AC_BuscaClientes.INTENT_ES_CAMPO_TEMP";
        public const string INTENT_ES_ROTEIRO = "com.landix.flex.AC_BuscaClientes.INTENT_ES_ROTEIRO";

        #region Variaveis
        private COB_Spinner spn_vendedores;
        private COB_Spinner spn_cidades;
        private Spinner spn_semanas;
        private Spinner spn_dias;
        private Spinner spn_tipoBusca;
        private CheckBox ckb_buscaCompleta;
        private COB_Spinner spn_roteiro;

        /// <summary>
        /// Current filter state. It is seeded from the Intent extras and used to preselect the
        /// spinners, then overwritten from the widgets by CarregaObjetoBusca before Confirmar
        /// returns it.
        /// </summary>
        private ST_BuscaCliente _buscaCliente;
        /// <summary>
        /// City rows backing spn_cidades. CarregaObjetoBusca searches this table to turn the
        /// selected CDCIDUF value back into separate CDCID and DSUF fields.
        /// </summary>
        private Ldx_DbDataTable _DTCIDADE;
        private Ldx_DbDataTable _DTROTEIRO;
        /// <summary>
        /// When true, ChangeBuscaCompleta ignores checkbox changes.
        /// </summary>
        private bool _lockChange;
        #endregion
        #region Métodos

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }
        /// <summary>
        /// Handles only the first selection event of the week and day spinners. While full search
        /// is checked it makes the shown text transparent, then unsubscribes itself, so later
        /// selections keep their normal colour.
        /// </summary>
        void spn_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (ckb_buscaCompleta.Checked)
            {
                SetTextColor(e.View, Color.Transparent);
            }
            (sender as Spinner).ItemSelected -= spn_ItemSelected;
        }
        protected override void OnResume()
        {
            base.OnResume();
            // Refreshes the unread-message status each time the activity returns to the
            // foreground, not just when it is created.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }
        /// <summary>
        /// Changing the roteiro rebuilds the city list, because CarregaSpinnerCidade filters cities
        /// by the selected roteiro.
        /// </summary>
        void spn_roteiro_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CarregaSpinnerCidade();
        }
        
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CLIENTES, ENN_AcaoDireito.EXECUTAR, "BUSCA CLIENTES");
            GetTextView(Resource.Id.FMGen_TituloCabecalho).Text = "Busca de Clientes";
            
            // Extras must be read before the spinners are loaded, because each Carrega* method
            // preselects from these fields. Missing string extras come back as null.
            _buscaCliente.CodEquipe = Intent.GetStringExtra(INTENT_ES_COD_VENDEDOR);
            _buscaCliente.IdfCidade = Intent.GetStringExtra(INTENT_ES_COD_CIDADE);
            _buscaCliente.IdfSemana = Intent.GetStringExtra(INTENT_ES_SEMANA);
            _buscaCliente.IdfDiaSemana = Intent.GetStringExtra(INTENT_ES_DIA);
            _buscaCliente.TipoBusca = (EN_TipoBuscaCliente)Intent.GetIntExtra(INTENT_ES_TIPO_BUSCA, 0);
            _buscaCliente.IdfCompleta = Intent.GetBooleanExtra(INTENT_ES_IDF_COMPLETA, false);
            _buscaCliente.IdfUF = Intent.GetStringExtra(INTENT_ES_UF);
            _buscaCliente.CampoTemp = Intent.GetStringExtra(INTENT_ES_CAMPO_TEMP);
            _buscaCliente.Roteiro = Intent.GetStringExtra(INTENT_ES_ROTEIRO);

            CarregaSpinnerVendedor();
            // Roteiro must be loaded before cidade, because CarregaSpinnerCidade reads
            // spn_roteiro's current selection.
            CarregaSpinnerRoteiro();
            CarregaSpinnerCidade();
            CarregaSpinnerSemana();
            CarregaSpinnerDiaSemana();
            CarregaSpinnerTipoBusca();

            // Set after the spinners exist, because a change here raises CheckedChange, and
            // ChangeBuscaCompleta then touches the week and day spinners.
            ckb_buscaCompleta.Checked = _buscaCliente.IdfCompleta;

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.LOCALIZAR_CLIENTES, "", this);
        }
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.xbusca_clientes);

            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.COB_spn_vendedores);
            spn_cidades = FindViewById<COB_Spinner>(Resource.Id.COB_spn_cidades);
            spn_semanas = FindViewById<Spinner>(Resource.Id.COB_spn_semanas);
            spn_dias = FindViewById<Spinner>(Resource.Id.COB_spn_dias);
            spn_tipoBusca = FindViewById<Spinner>(Resource.Id.COB_spn_tipoBusca);
            spn_roteiro = FindViewById<COB_Spinner>(Resource.Id.COB_spn_roteiro);
            ckb_buscaCompleta = FindViewById<CheckBox>(Resource.Id.COB_ckb_buscaCompleta);

            ckb_buscaCompleta.CheckedChange += (b, c) => ChangeBuscaCompleta();
            GetImageButton(Resource.Id.FMGen_ImgBuscaCliente).Click += (b, c) => Confirmar(); 

            //MENSAGENS
            GetFrameLayout(Resource.Id.FMGen_FrlMensagens).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.FMGen_ImgMensagens).Click += (b, c) => AbreModuloMensagens(EN_Modulos.NENHUM, null); 

            // Week and day get a one-shot handler for their first selection. Roteiro gets a
            // persistent one that reloads the cities.
            spn_semanas.ItemSelected += spn_ItemSelected;
            spn_dias.ItemSelected += spn_ItemSelected;
            spn_roteiro.ItemSelected += spn_roteiro_ItemSelected;

            AddDisposable(spn_vendedores);
            AddDisposable(spn_cidades);
            AddDisposable(spn_semanas);
            AddDisposable(spn_dias);
            AddDisposable(spn_tipoBusca);
            AddDisposable(ckb_buscaCompleta);
        }
        private void CarregaSpinnerVendedor()
        {
            // Only supervisors get the team selector, listing their supervised teams, with
            // CampoTemp restoring the last chosen team code. For everyone else the spinner and its
            // label are hidden.
            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
              
                spn_vendedores.ConfiguraSpinner(this, Resource.Layout.xspinner_dark,Resource.Layout.xspinner_dark_dropdown, MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true));
                spn_vendedores.SetDisplayColumn("DSNOME");
                spn_vendedores.SetValueColumn("CDEQP");
                spn_vendedores.SetSelectedValue(_buscaCliente.CampoTemp);
                return;
            }
            spn_vendedores.Visibility = ViewStates.Gone;
            GetTextView(Resource.Id.COB_tvw_vendedor).Visibility = ViewStates.Gone;
        }
        private void CarregaSpinnerCidade()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroCidades)
            {
                // "-1" is passed to SelecionaCidades when no roteiro is selected or the roteiro
                // feature is off.
                string selecionado = "-1";

                if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro && spn_roteiro.GetSelectedValue() != null)
                {
                    selecionado = spn_roteiro.GetSelectedValue();
                }

                _DTCIDADE = MD_Cidade.SelecionaCidades(true, false, true, selecionado);
                spn_cidades.ConfiguraSpinner(this, Resource.Layout.xspinner_dark, Resource.Layout.xspinner_dark_dropdown, _DTCIDADE);
                spn_cidades.SetDisplayColumn("DSCID");
                spn_cidades.SetValueColumn("CDCIDUF");
                // Preselects by city code followed by UF, matching the CDCIDUF value column. For
                // example, IdfCidade "123" and IdfUF "SP" look for the value "123SP".
                spn_cidades.SetSelectedValue(_buscaCliente.IdfCidade + _buscaCliente.IdfUF);
                return;
            }
            spn_cidades.Visibility = ViewStates.Gone;
            GetTextView(Resource.Id.COB_tvw_cidade).Visibility = ViewStates.Gone;
        }
        private void CarregaSpinnerSemana()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana)
            {
                string[] semanas;
                // Sequence-visit ordering uses a different week list, which also changes how
                // positions map to week codes below.
                if (MDN_GlobalVars.ParametrosPerfil.IdfOrdenacaoSeqVis)
                {
                    semanas = Resources.GetStringArray(Resource.Array.aAr_NMSequenciaVisita);
                }
                else
                {
                    semanas = Resources.GetStringArray(Resource.Array.aAr_TipoSemana);
                }

                ArrayAdapter<string> spnSemanaAdapter = new ArrayAdapter<string>(this, Resource.Layout.xspinner_dark, semanas);
                spnSemanaAdapter.SetDropDownViewResource(Resource.Layout.xspinner_dark_dropdown);
                spn_semanas.Adapter = spnSemanaAdapter;

                if (_buscaCliente.IdfSemana == "")
                {
                    // An empty week code defaults from the parity of the visit date's week number.
                    // An odd week such as 7 gives "1", and an even week such as 8 gives "2".
                    _buscaCliente.IdfSemana = ((MD_GlobalVars.NumeroSemana(MD_GlobalVars.DataDiaVisita) % 2) > 0 ? 1 : 2).ToString();
                }

                // The two lists are indexed differently. In sequence-visit order the code "1" is
                // position 0; otherwise the code equals the position, so "1" is position 1.
                // CarregaObjetoBusca applies the inverse rule.
                if (MDN_GlobalVars.ParametrosPerfil.IdfOrdenacaoSeqVis)
                {
                    spn_semanas.SetSelection(int.Parse(_buscaCliente.IdfSemana) - 1);
                }
                else
                {
                    spn_semanas.SetSelection(int.Parse(_buscaCliente.IdfSemana));
                }
                return;
            }
            spn_semanas.Visibility = ViewStates.Gone;
            GetTextView(Resource.Id.COB_tvw_semana).Visibility = ViewStates.Gone;
        }
        private void CarregaSpinnerDiaSemana()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroDiaVisita)
            {

                ArrayAdapter<string> spnDiaAdapter = new ArrayAdapter<string>(this, Resource.Layout.xspinner_dark, Resources.GetStringArray(Resource.Array.aAr_NMDiaVisita));
                spnDiaAdapter.SetDropDownViewResource(Resource.Layout.xspinner_dark_dropdown);
                spn_dias.Adapter = spnDiaAdapter;

                if (_buscaCliente.IdfDiaSemana == "")
                {
                    // An empty day code defaults to DiaSemanaData of the visit date plus one,
                    // giving a 1-based code.
                    _buscaCliente.IdfDiaSemana = (MDN_GlobalVars.DiaSemanaData(MD_GlobalVars.DataDiaVisita) + 1).ToString();
                }

                if (_buscaCliente.IdfDiaSemana == "")
                {
                    spn_dias.SetSelection(7);
                    return;
                }
                // Day codes are 1-based, so "3" selects position 2.
                spn_dias.SetSelection(int.Parse(_buscaCliente.IdfDiaSemana) - 1);
                return;
            }
            spn_dias.Visibility = ViewStates.Gone;
            GetTextView(Resource.Id.COB_tvw_dia).Visibility = ViewStates.Gone;
        }
        private void CarregaSpinnerTipoBusca()
        {
            ArrayAdapter<string> spnTipoBuscaAdapter = new ArrayAdapter<string>(this, Resource.Layout.xspinner_dark, Resources.GetStringArray(Resource.Array.aAr_TipoBuscaClientes));
            spnTipoBuscaAdapter.SetDropDownViewResource(Resource.Layout.xspinner_dark_dropdown);
            spn_tipoBusca.Adapter = spnTipoBuscaAdapter;
            // The position is the enum value minus one. CarregaObjetoBusca maps positions back
            // through its own switch.
            spn_tipoBusca.SetSelection((int)(_buscaCliente.TipoBusca - 1));
        }
        private void CarregaSpinnerRoteiro()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro)
            {
                // Roteiro spinner is shown only with the consulta-valida-roteiro profile flag;
                // otherwise it and its label are hidden.
                _DTROTEIRO = MD_Roteiro.SelecionaRoteiros();
                spn_roteiro.ConfiguraSpinner(this, Resource.Layout.xspinner_dark, Resource.Layout.xspinner_dark_dropdown,_DTROTEIRO);
                spn_roteiro.SetDisplayColumn("DSROT");
                spn_roteiro.SetValueColumn("CDROT");
                spn_roteiro.SetSelectedValue(_buscaCliente.Roteiro);
                return;
            }

            spn_roteiro.Visibility = ViewStates.Gone;
            GetTextView(Resource.Id.COB_tvw_roteiro).Visibility = ViewStates.Gone;

        }
        /// <summary>
        /// Keeps the week and day filters in step with the full-search checkbox.
        /// </summary>
        private void ChangeBuscaCompleta()
        {
            if (_lockChange)
            {
                return;
            }

            // Checking full search clears the week and day codes, disables those spinners and
            // hides their text by making it transparent.
            if (ckb_buscaCompleta.Checked)
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana)
                {
                    _buscaCliente.IdfSemana = "";
                    spn_semanas.Enabled = false;
                    SetTextColor(spn_semanas.SelectedView, Color.Transparent);
                }

                if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroDiaVisita)
                {
                    _buscaCliente.IdfDiaSemana = "";
                    spn_dias.Enabled = false;
                    SetTextColor(spn_dias.SelectedView, Color.Transparent);
                }
            }
            else
            {

                // Unchecking re-enables the spinners, restores the accent colour and recomputes
                // the codes from the current positions. The week uses the same position rule as
                // CarregaObjetoBusca.
                if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana)
                {
                    spn_semanas.Enabled = true;
                    SetTextColor(spn_semanas.SelectedView, Resources.GetColor(Resource.Color.colorAccent));
                    if (MDN_GlobalVars.ParametrosPerfil.IdfOrdenacaoSeqVis)
                    {
                        _buscaCliente.IdfSemana = MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana ? (spn_semanas.SelectedItemPosition + 1).ToString() : "";
                    }
                    else
                    {
                        _buscaCliente.IdfSemana = MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana ? spn_semanas.SelectedItemPosition.ToString() : "";
                    }
                }

                if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroDiaVisita)
                {
                    spn_dias.Enabled = true;
                    SetTextColor(spn_dias.SelectedView, Resources.GetColor(Resource.Color.colorAccent));
                    // Here the day code is the raw position, one less than the code
                    // CarregaObjetoBusca derives from the same position. Only the latter is
                    // returned on confirm, since CarregaObjetoBusca always overwrites this field
                    // first.
                    _buscaCliente.IdfDiaSemana = spn_dias.SelectedItemPosition.ToString();
                }
            }
        }
        /// <summary>
        /// Returns only when ValidaRoteiro succeeds, and by then CarregaObjetoBusca has refreshed
        /// _buscaCliente. Its fields go back under the input keys with Result.Ok; TextoBusca is not
        /// sent.
        /// </summary>
        private void Confirmar()
        {
            if (!ValidaRoteiro())
            {
                return;
            }

            Intent i = new Intent();
            i.PutExtra(INTENT_ES_COD_VENDEDOR, _buscaCliente.CodEquipe);
            i.PutExtra(INTENT_ES_COD_CIDADE, _buscaCliente.IdfCidade);
            i.PutExtra(INTENT_ES_UF, _buscaCliente.IdfUF);
            i.PutExtra(INTENT_ES_SEMANA, _buscaCliente.IdfSemana);
            i.PutExtra(INTENT_ES_DIA, _buscaCliente.IdfDiaSemana);
            i.PutExtra(INTENT_ES_TIPO_BUSCA, (int)_buscaCliente.TipoBusca);
            i.PutExtra(INTENT_ES_IDF_COMPLETA, _buscaCliente.IdfCompleta);
            i.PutExtra(INTENT_ES_CAMPO_TEMP, _buscaCliente.CampoTemp);
            i.PutExtra(INTENT_ES_ROTEIRO, _buscaCliente.Roteiro);
            SetResult(Result.Ok, i);
            Finish();
        }
        /// <summary>
        /// Rebuilds _buscaCliente from the current widget state, in the form Confirmar returns.
        /// </summary>
        private void CarregaObjetoBusca()
        {
            EN_TipoBuscaCliente tipoBusca;
            string diaSemana = "";
            string vendedor = "";

            // Maps position to search type: 1 gives FANTASIA, and 2 gives SEQUENCIA when any of
            // the day, week or roteiro filters is on. Position 3 gives NAO_COMPRA when the day
            // filter is on, and 4 gives CNPJ. Every other case, including position 0, falls back
            // to RAZAO.
            switch (spn_tipoBusca.SelectedItemPosition)
            {
                case 1:

                    tipoBusca = EN_TipoBuscaCliente.FANTASIA;
                    break;
                case 2:
                    if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroDiaVisita || MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana || MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro)
                    {
                        tipoBusca = EN_TipoBuscaCliente.SEQUENCIA;
                    }
                    else
                    {
                        tipoBusca = EN_TipoBuscaCliente.RAZAO;
                    }
                    break;
                case 3:
                    if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroDiaVisita)
                    {
                        tipoBusca = EN_TipoBuscaCliente.NAO_COMPRA;
                    }
                    else
                    {
                        tipoBusca = EN_TipoBuscaCliente.RAZAO;
                    }
                    break;
                case 4:
                    tipoBusca = EN_TipoBuscaCliente.CNPJ;
                    break;
                default:
                    tipoBusca = EN_TipoBuscaCliente.RAZAO;
                    break;
            }
            
            // Positions 0 to 6 become the codes "1" to "7". Any other position, or the day filter
            // being off, leaves the code empty.
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroDiaVisita)
            {
                switch (spn_dias.SelectedItemPosition)
                {
                    case 0:
                        diaSemana = "1";
                        break;
                    case 1:
                        diaSemana = "2";
                        break;
                    case 2:
                        diaSemana = "3";
                        break;
                    case 3:
                        diaSemana = "4";
                        break;
                    case 4:
                        diaSemana = "5";
                        break;
                    case 5:
                        diaSemana = "6";
                        break;
                    case 6:
                        diaSemana = "7";
                        break;
                    default:
                        break;
                }
            }

            // Non-supervisors send an empty team code and keep their previous CampoTemp.
            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor )
            {
                vendedor = spn_vendedores.GetSelectedValue();
                _buscaCliente.CampoTemp = vendedor;
            }

            _buscaCliente.TipoBusca = tipoBusca;
            _buscaCliente.TextoBusca = "";
            _buscaCliente.CodEquipe = vendedor;
            // Week and day below come from the spinners even when full search is checked. The
            // checkbox state is carried separately in IdfCompleta.
            _buscaCliente.IdfCompleta = ckb_buscaCompleta.Checked;
            _buscaCliente.IdfDiaSemana = diaSemana;

            // Inverse of the preselection rule: position 0 becomes "1" in sequence-visit order and
            // "0" otherwise. The code is empty when the week filter is off.
            if (MDN_GlobalVars.ParametrosPerfil.IdfOrdenacaoSeqVis)
            {
                _buscaCliente.IdfSemana = MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana ? (spn_semanas.SelectedItemPosition + 1).ToString() : "";
            }
            else
            {
                _buscaCliente.IdfSemana = MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoSemana ? spn_semanas.SelectedItemPosition.ToString() : "";
            }

            // City and UF are cleared first, so they stay empty unless a city other than "-1" is
            // selected and found. Locate positions _DTCIDADE on the matching row, which
            // FieldByName then reads.
            _buscaCliente.IdfCidade = "";
            _buscaCliente.IdfUF = "";

            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroCidades && spn_cidades.GetSelectedValue() != "-1" && _DTCIDADE.Locate("CDCIDUF = '" + spn_cidades.GetSelectedValue() + "'"))
            {
                _buscaCliente.IdfCidade = _DTCIDADE.FieldByName("CDCID").AsString;
                _buscaCliente.IdfUF = _DTCIDADE.FieldByName("DSUF").AsString;
            }
        }
        
        /// <summary>
        /// Only when the roteiro feature is on can an empty selection block confirmation. In that
        /// case the alert's callback still rebuilds _buscaCliente, but nothing is returned.
        /// Otherwise the roteiro is stored and the search object built, so Confirmar depends on
        /// this call for fresh data.
        /// </summary>
        private bool ValidaRoteiro()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro)
            {
                if (spn_roteiro.GetSelectedValue() == "")
                {
                    Ldx_AlertDialog.Alerta("Selecione um roteiro!", this, (b, c) => CarregaObjetoBusca(), false, ENN_TipoAlerta.NEGATIVO);
                    return false;
                }
                _buscaCliente.Roteiro = spn_roteiro.GetSelectedValue();
                CarregaObjetoBusca();
                return true;
            }
            CarregaObjetoBusca();
            return true;
        }
        #endregion
    }
}
