/*
 * Lists the items that fall outside the average term. The caller passes a complete SQL select in
 * an intent extra; IniciaActivity runs it through MDN_GlobalVars.ExecutaSelectDataTable, binds the
 * rows to the list and maps result columns to the cells of the generic row layout. Nothing is
 * returned to the caller.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Itens Fora do Prazo Médio", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_ItensForaPrazoMedio : ACN_Base
    {
        #region Constantes

        /// <summary>
        /// SQL text run as given; its result must include CDPROD, NUPRZM and DSITEM, plus DSDRV
        /// when derivation is enabled.
        /// </summary>
        public const string INTENT_E_SELECT_ITENS = "com.landix.flex.AC_ItensForaPrazoMedio.INTENT_E_SELECT_ITENS";

        #endregion

        #region Atributos

        private ListView ltv_itens;       

        #endregion

        #region Métodos     
      
        protected override void OnCreate(Bundle bundle)
        {
			base.OnCreate(bundle);
            // Builds the screen on every creation, including recreation from a saved state bundle.
            IniciaActivity(); 
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }

        #region Métodos

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.tve_tituloActivity).Text = "Itens Fora do Prazo Médios";
            // The adapter must be assigned before the casts below, which read it back as
            // Ldx_ListAdapter to add each column-to-cell mapping.
            ltv_itens.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LO_GenericLista, MDN_GlobalVars.ExecutaSelectDataTable(Intent.GetStringExtra(INTENT_E_SELECT_ITENS)));
            ((Ldx_ListAdapter) ltv_itens.Adapter).AddCampoLista("CDPROD", Resource.Id.tv_celulaLinhaLista1, false);
            ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("NUPRZM", Resource.Id.tv_celulaLinhaLista2, false);
            ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("DSITEM", Resource.Id.tv_celulaLinhaLista3, false);
            // The fourth cell gets the derivation description only when the global parameter
            // enables derivation; otherwise no column is mapped to it.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                ((Ldx_ListAdapter)ltv_itens.Adapter).AddCampoLista("DSDRV", Resource.Id.tv_celulaLinhaLista4, false);
            }
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.LO_ItensForaPrazoMedio);
            ltv_itens = GetListView(Resource.Id.ltv_grelha);
            GetFrameLayout(Resource.Id.FrameBuscaGlobal).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.ibt_mensagem).Click += (b, c) => { AbreModuloMensagens(EN_Modulos.NENHUM, null); };
            AddDisposable(ltv_itens);
        }

        #endregion

        #endregion
    }
}
