/*
 * Records why a sample was not surveyed. IniciaActivity loads the survey and the sample from the
 * codes in the intent and stops with an alert if either is empty. With the route code, it builds
 * the reason record that the screen edits. CarregaMotivosDisponvieis adds one radio button per
 * reason the survey offers, keeps the buttons in _listaMotivos and pre-checks the reason already
 * stored. Pressing OK takes the checked button's code to GravaMotivo, which inserts or updates the
 * record and returns the survey code.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Modelo;
using System;
using System.Collections.Generic;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Motivo Não Pesquisa", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class ACS_PesquisaMotivoNaoPesquisa : ACN_Base
    {
        #region Constantes
        public const string INTENT_E_COD_AMOSTRA = "com.landix.flex.ACS_PesquisaMotivoNaoPesquisa.INTENT_E_COD_AMOSTRA";
        public const string INTENT_E_COD_ROTEIRO = "com.landix.flex.ACS_PesquisaMotivoNaoPesquisa.INTENT_E_COD_ROTEIRO";
        /// <summary>
        /// Used both to receive the survey code and to send it back in the result intent.
        /// </summary>
        public const string INTENT_ES_COD_PESQUISA = "com.landix.flex.ACS_PesquisaMotivoNaoPesquisa.INTENT_ES_COD_PESQUISA";
        #endregion
        #region Variáveis de Transição
        private RadioGroup rdg_motivos;
        #endregion
        #region Variáveis de Controle
        private MDS_PesquisaAmostra _amostraControle;
        private string _codRoteiro;
        private MDS_Pesquisa _pesquisaControle;
        private MDS_PesquisaMotivoNaoPesquisa _motivoControle;
        #endregion
        #region Eventos Sobrescritos
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }
        #endregion
        #region Metodos Privados
        private void IniciaActivity()
        {
            _pesquisaControle = new MDS_Pesquisa(Intent.GetStringExtra(INTENT_ES_COD_PESQUISA));
            if (_pesquisaControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados da pesquisa!", this, (s, e) =>
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            _amostraControle = new MDS_PesquisaAmostra(Intent.GetStringExtra(INTENT_E_COD_AMOSTRA));
            if (_amostraControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados da amostra!", this, (s, e) =>
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            _codRoteiro = Intent.GetStringExtra(INTENT_E_COD_ROTEIRO);
            // Built from the survey, route and sample codes; its CodMotivo selects the pre-checked
            // button, and its IsEmpty decides insert versus update in GravaMotivo.
            _motivoControle = new MDS_PesquisaMotivoNaoPesquisa(_pesquisaControle.Codigo, _codRoteiro, _amostraControle.Codigo);

            // The layout must be set before the GetTextView calls below can find the title views.
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.TxtSync).Text = _amostraControle.Descricao;
            GetTextView(Resource.Id.txt_sub_titulo).Text = _pesquisaControle.Descricao;
            CarregaMotivosDisponvieis();
        }

        #region Componetes visuais
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.VW_PesquisaMotivoNaoPesquisa);
            rdg_motivos = GetRadioGroup(Resource.Id.rdg_motivos);
            GetButton(Resource.Id.btn_ok).Click += (s, e) => ConfirmarMotivo();
            AddDisposable(rdg_motivos);
        }
        #endregion
        #region Buscas
        private void CarregaMotivosDisponvieis()
        {
            Ldx_DbDataTable motivos = _pesquisaControle.SelecionaMotivosNaoPesquisa();
            // The do-while reads the first record before calling Next, so it runs only when the
            // table has rows, and Next returning false ends it after the last.
            if (!motivos.IsEmpty)
            {
                RadioButton rdl_motivo;
                // Index into _listaMotivos of the button matching the stored reason, or -1 when
                // none matches and nothing is pre-checked.
                int valorEncontrado = -1;
                // One layout-params instance is shared by every button, so each fills the group's
                // width.
                RadioGroup.LayoutParams lpView = new RadioGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                do
                {
                    rdl_motivo = new RadioButton(this);
                    rdl_motivo.SetText(" " + motivos.FieldByName("DSMNPE").AsString, TextView.BufferType.Spannable);
                    // The reason code CDMNPE is kept as a string Tag, which ConfirmarMotivo reads
                    // back and passes to GravaMotivo.
                    rdl_motivo.Tag = motivos.FieldByName("CDMNPE").AsString;
                    rdl_motivo.LayoutParameters = lpView;
                    rdl_motivo.SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.LabelTextSize));
                    rdl_motivo.SetTextColor(Resources.GetColor(Resource.Color.preto));

                    if (_motivoControle.CodMotivo == motivos.FieldByName("CDMNPE").AsString)
                        valorEncontrado = _listaMotivos.Count;
                    rdg_motivos.AddView(rdl_motivo);
                    _listaMotivos.Add(rdl_motivo);
                } while (motivos.Next());
                if (valorEncontrado != -1)
                    _listaMotivos[valorEncontrado].Checked = true;
            }
        }

        /// <summary>
        /// Filled during loading and scanned on confirm, so both methods see the same button order.
        /// </summary>
        List<RadioButton> _listaMotivos = new List<RadioButton>();
        #endregion

        #region Banco de Dados

        private void ConfirmarMotivo()
        {
            // The first checked button found is saved; the method returns right after saving it.
            foreach (RadioButton rdl_motivo in _listaMotivos)
            {
                if (rdl_motivo.Checked)
                {
                    GravaMotivo(rdl_motivo.Tag.ToString());
                    return;
                }
            }
            // With nothing checked the screen stays open and no result is set.
            Ldx_AlertDialog.Alerta("Selecione um motivo de não pesquisa!", this, null, true, ENN_TipoAlerta.NEGATIVO);
        }

        private void GravaMotivo(string codigo)
        {
            _motivoControle.CodMotivo = codigo;
            // The timestamp is refreshed on both insert and update.
            _motivoControle.DataRegistro = DateTime.Now;

            // An empty record means no reason was stored yet, so it gets new identifiers from two
            // separate GUIDs before insertion.
            if (_motivoControle.IsEmpty)
            {
                _motivoControle.Codigo = System.Guid.NewGuid().ToString();
                _motivoControle.CodMW = System.Guid.NewGuid().ToString().Trim();
                // A result of zero or less counts as failure; the error is shown and the activity
                // stays open with no result.
                if (_motivoControle.Insert() <= 0)
                {
                    Ldx_AlertDialog.Erro("Não foi possível alterar o motivo de não pesquisa!", this, null, true);
                    return;
                }
            }
            else if (_motivoControle.Update() <= 0)
            {
                Ldx_AlertDialog.Erro("Não foi possível alterar o motivo de não pesquisa!", this, null, true);
                return;
            }

            var intent = new Intent();

            // The caller gets back the survey code it sent.
            intent.PutExtra(INTENT_ES_COD_PESQUISA, _pesquisaControle.Codigo);

            SetResult(Result.Ok, intent);
            Finish();
        }

        #endregion

        #endregion
    }
}
