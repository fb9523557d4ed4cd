/*
 * Collects two extra details for one product line: a manufacturing date and an exchange reason.
 * The caller passes the product text, a starting date as dd/MM/yyyy text and a starting reason
 * code in intent extras. The date button both shows the current date and opens a picker seeded
 * from it, and the spinner lists exchange reasons read from the database. Confirma checks both
 * values and returns them as the activity result with Result.Ok before finishing.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using System;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Informações Adicionais", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_InfoAdicionaisProduto : ACN_Base
    {
        #region Constantes

        public const string INTENT_E_PRODUTO = "com.landix.flex.AC_InfoAdicionaisProduto.INTENT_E_PRODUTO";
        /// <summary>
        /// Read in as dd/MM/yyyy text but written back by Confirma as DateTime ticks, a long, so
        /// the caller must read it with the matching type.
        /// </summary>
        public const string INTENT_ES_DATA_FABRICACAO = "com.landix.flex.AC_InfoAdicionaisProduto.INTENT_ES_DATA_FABRICACAO";
        /// <summary>
        /// Reason code (a CDMTTR value), used both to preselect the spinner and to return the
        /// chosen reason.
        /// </summary>
        public const string INTENT_ES_MOTIVO_TROCA = "com.landix.flex.AC_InfoAdicionaisProduto.INTENT_ES_MOTIVO_TROCA";

        #endregion

        #region Atributos

        /// <summary>
        /// Its Text is the only store of the current date, so the click handler and Confirma both
        /// parse the date from it by fixed character positions.
        /// </summary>
        private Button btn_dataFabricacao;
        private COB_Spinner spn_motivoTroca;   

        #endregion

        #region Métodos    
    
        protected override void OnCreate(Bundle bundle)
        {
			base.OnCreate(bundle);
            // The screen is built only on a fresh start; when a saved state bundle exists,
            // CancelaAbertura is called instead.
            if (bundle == null)
            {
                IniciaActivity();
            }
            else
            {                
                CancelaAbertura();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }

        #region Eventos

        private void dtp_dataFabricacao_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Writes the date back in the same dd/MM/yyyy layout that the fixed-position parsing
            // in the click handler and Confirma expects.
            btn_dataFabricacao.Text = e.Date.ToString("dd/MM/yyyy");
        }

        private void btn_dataFabricacao_Click(object sender, EventArgs e)
        {
            int ano = int.Parse(btn_dataFabricacao.Text.Substring(6, 4));
            // DatePickerDialog months are zero-based, so the text 05/03/2024 gives ano 2024, mes
            // 2, dia 5.
            int mes = int.Parse(btn_dataFabricacao.Text.Substring(3, 2)) - 1;
            int dia = int.Parse(btn_dataFabricacao.Text.Substring(0, 2));
            DatePickerDialog datePicker = new DatePickerDialog(this, dtp_dataFabricacao_TimePickerCallback, ano, mes, dia);
            datePicker.Show();
        }
        #endregion

        #region Métodos

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "INFO ADICIONAL PRODUTO: " + Intent.GetStringExtra(INTENT_E_PRODUTO));
            GetTextView(Resource.Id.tve_tituloActivity).Text = "Informações Adicionais";
            GetTextView(Resource.Id.tve_msgAviso).Text = Intent.GetStringExtra(INTENT_E_PRODUTO);
            CarregaSpinnerMotivosTroca();
            // Set last, after the layout exists; the extra must be exact dd/MM/yyyy text because
            // later steps read positions 0, 3 and 6.
            btn_dataFabricacao.Text = Intent.GetStringExtra(INTENT_ES_DATA_FABRICACAO);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.LO_InfoAdicionaisPedido);
            GetFrameLayout(Resource.Id.FrameBuscaGlobal).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.ibt_mensagem).Click += (b, c) => { AbreModuloMensagens(EN_Modulos.NENHUM, null); };
            btn_dataFabricacao = GetButton(Resource.Id.btn_grelha1);
            spn_motivoTroca = GetCobSpinner(Resource.Id.spn_motivos);           
            btn_dataFabricacao.Click += new System.EventHandler(btn_dataFabricacao_Click);
            GetImageButton(Resource.Id.btn_imgConfirma).Click += (b, c) => { Confirma();};
            AddDisposable(btn_dataFabricacao);
            AddDisposable(spn_motivoTroca);           
        }

        private void CarregaSpinnerMotivosTroca()
        {
            // Loads code and description of every exchange reason, ordered by description
            // regardless of case.
            spn_motivoTroca.ConfiguraSpinner(this, Resource.Layout.LO_GenericSpinnerItem, Resource.Layout.LO_GenericSpinnerDropDownItem, new MD_CadMotivoTroca().RetrieveALL("CDMTTR" + ", " + "DSMTTR", "", "ORDER BY UPPER(DSMTTR)")); 
            spn_motivoTroca.SetDisplayColumn("DSMTTR");
            spn_motivoTroca.SetValueColumn("CDMTTR");
            // Preselects the caller's reason by its code, so the value column must be set first.
            spn_motivoTroca.SetSelectedValue(Intent.GetStringExtra(INTENT_ES_MOTIVO_TROCA)); 
        }

        private void Confirma()
        {
            // Months are not decremented here because DateTime months run from 1 to 12, unlike the
            // picker.
            DateTime dataFabricacao = new DateTime(int.Parse(btn_dataFabricacao.Text.Substring(6, 4)), int.Parse(btn_dataFabricacao.Text.Substring(3, 2)), int.Parse(btn_dataFabricacao.Text.Substring(0, 2)));

            // The parsed date has no time part, so today's date passes; only a later day is
            // rejected.
            if (dataFabricacao > DateTime.Now)
            {
                Ldx_AlertDialog.Alerta("A data de fabricação deve ser menor que a data atual!", this, null, true, ENN_TipoAlerta.NENHUM);
                btn_dataFabricacao.RequestFocus();
                return;
            }
            else if (!spn_motivoTroca.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um motivo de troca!", this, null, true, ENN_TipoAlerta.NENHUM);
                spn_motivoTroca.RequestFocus();
                return;
            }

            Intent returnIntent = new Intent();
            returnIntent.PutExtra(INTENT_ES_MOTIVO_TROCA, spn_motivoTroca.GetSelectedValue());
            returnIntent.PutExtra(INTENT_ES_DATA_FABRICACAO, dataFabricacao.Ticks);
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        #endregion

        #endregion
    }
}
