/*
 * Android screen that lets the user search product manufacturers by code or by description for a
 * team code passed in by the caller, and hands the tapped manufacturer's code back as the activity
 * result. OnCreate runs IniciaActivity, which first builds the layout and wires the buttons in
 * CarregaComponentesVisuais and then reads the team code. Both search buttons call
 * CarregaListaFabricantes, which rebuilds the list adapter and toggles between the list and the
 * empty-state text. Tapping a row reads its CDFAB column and passes it to
 * RetornaFabricanteSelecionado, which sets Result.Ok and closes the screen.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Landix;
using Android.Graphics;
using Android.Content;
using Android.Net;
using Java.IO;
using System.Data;
using DORTATIX;

namespace Visao
{
    
    /// <summary>
    /// Orientation and keyboard changes are declared as handled by the activity, so Android does
    /// not recreate it for them and the loaded list survives those changes.
    /// </summary>
    [Activity(Label = "Fabricantes dos Produtos", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class AC_BuscarFabricanteProduto : ACN_Base
    {
        /// <summary>
        /// Input key read in IniciaActivity; the output key below is written in
        /// RetornaFabricanteSelecionado for the caller to read.
        /// </summary>
        public const string INTENT_E_COD_EQUIPE = "com.landix.flex.AC_BuscarFabricanteProduto.INTENT_E_COD_EQUIPE";
        public const string INTENT_S_COD_FABRICANTE = "com.landix.flex.AC_BuscarFabricanteProduto.INTENT_S_COD_FABRICANTE";

        ListView ltv_fabricantes;
        EditText edt_busca;
        /// <summary>
        /// Null if the caller sent no extra; passed unchanged to every search.
        /// </summary>
        string _codEquipe;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.IniciaActivity();
        }

        /// <summary>
        /// The clicked position indexes the adapter's current rows, so the code comes from the most
        /// recent search.
        /// </summary>
        void ltv_fabricantes_ItemClick(object sender, AdapterView.ItemClickEventArgs args)
        {
            this.RetornaFabricanteSelecionado(((Ldx_ListAdapter)ltv_fabricantes.Adapter).GetColumnValue(args.Position, "CDFAB"));
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so the unread-message status also refreshes after returning
            // from another screen.
            this.AtualizaStatusMensagensNaoLidas(Modelo.EN_Modulos.NENHUM, "");
        }
        
        #region Métodos 

        private void IniciaActivity()
        {
            // Must run first because it calls SetContentView; the title and message-button lookups
            // below need the inflated layout.
            CarregaComponentesVisuais();
            
            _codEquipe = Intent.GetStringExtra(INTENT_E_COD_EQUIPE);

            GetTextView(Resource.Id.ACB_NOVAPEDIDOSCLIENTES_txv_titulo).Text = "Buscar por Fabricante de Produtos";

            Modelo.MDN_GlobalVars.GravaLogModulo(Modelo.EN_Modulos.PEDIDO, Modelo.ENN_AcaoDireito.EXECUTAR, "BUSCA FABRICANTES DE PRODUTOS");

            // MENSAGENS
            GetImageButton(Resource.Id.btnMensagens).Click += delegate
            {
                AbreModuloMensagens(Modelo.EN_Modulos.NENHUM, "");
            };
            
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.FRM_BuscaFabricanteProduto);

            GetFrameLayout(Resource.Id.ACB_NOVAPEDIDOSCLIENTES_frmTitulo).Visibility = ViewStates.Visible;

            edt_busca = GetEditText(Resource.Id.FRM_BUSCA_FABRICANTES_PRODUTO_txtDescricao);

            // Both buttons share one method; the flag only decides which filter argument receives
            // the typed text.
            GetButton(Resource.Id.FRM_BUSCA_FABRICANTES_PRODUTO_btn_buscaporcodigo).Click += delegate 
            {
                this.CarregaListaFabricantes(true);
            };

            GetButton(Resource.Id.FRM_BUSCA_FABRICANTES_PRODUTO_btn_buscapordescricao).Click += delegate 
            {
                this.CarregaListaFabricantes(false);
            };

            ltv_fabricantes = FindViewById<ListView>(Resource.Id.FRM_BUSCA_FABRICANTES_PRODUTO_ltv_fabricantes);
            ltv_fabricantes.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(ltv_fabricantes_ItemClick);
            // Starting state: no list and the "no records" text shown until a search returns rows.
            ltv_fabricantes.Visibility = ViewStates.Gone;

            GetTextView(Resource.Id.FRM_BUSCA_FABRICANTES_PRODUTO_txv_nenhum_registro).Visibility = ViewStates.Visible;

            //-- adiciona os componentes para controle de Dispose.
            AddDisposable(edt_busca);
            // Registered with the base class so these views are included in its dispose handling.
            AddDisposable(ltv_fabricantes);
        }

        /// <summary>
        /// Método para carregar a lista de fabricantes dos produtos
        /// </summary>
        private void CarregaListaFabricantes(bool codigo)
        {
            // The trimmed text goes to the code argument with an empty description, or the
            // reverse; typing " 12 " and pressing the code button searches with "12" and "".
            if (codigo)
            {
                // Blank or whitespace-only input only shows an alert, leaving the previous adapter
                // and visibility as they were.
                if (edt_busca.Text.Trim() == "")
                {
                    Modelo.Ldx_AlertDialog.Alerta("Informe o código do fabricante para busca!", this, null, true, Modelo.ENN_TipoAlerta.NENHUM);
                    return;
                }

                ltv_fabricantes.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LTI_BuscaFabricantesProduto, Modelo.MD_Produto.SelecionaFabricantesDisponiveis(_codEquipe, edt_busca.Text.Trim(), ""));
            }
            else
            {
                if (edt_busca.Text.Trim() == "")
                {
                    Modelo.Ldx_AlertDialog.Alerta("Informe alguma descrição do fabricante para busca!", this, null, true, Modelo.ENN_TipoAlerta.NENHUM);
                    return;
                }

                ltv_fabricantes.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LTI_BuscaFabricantesProduto, Modelo.MD_Produto.SelecionaFabricantesDisponiveis(_codEquipe, "", edt_busca.Text.Trim()));
            }

            // With no rows, the empty text replaces the list and the method returns before any
            // column mapping is added.
            if (((Ldx_ListAdapter)ltv_fabricantes.Adapter).DataTable.RecordCount <= 0)
            {
                GetTextView(Resource.Id.FRM_BUSCA_FABRICANTES_PRODUTO_txv_nenhum_registro).Visibility = ViewStates.Visible;
                ltv_fabricantes.Visibility = ViewStates.Gone;
                return;
            }
            else
            {
                GetTextView(Resource.Id.FRM_BUSCA_FABRICANTES_PRODUTO_txv_nenhum_registro).Visibility = ViewStates.Gone;
                ltv_fabricantes.Visibility = ViewStates.Visible;
            }

            ((Ldx_ListAdapter)ltv_fabricantes.Adapter).AddCampoLista("CDFAB", Resource.Id.LTI_BuscaFabricantesProduto_txv_codigo, false);
            ((Ldx_ListAdapter)ltv_fabricantes.Adapter).AddCampoLista("DSFAB", Resource.Id.LTI_BuscaFabricantesProduto_txv_descricao, false);
        }

        private void RetornaFabricanteSelecionado(string codFabricante)
        {
            // The empty intent only carries the selected code back under the output key.
            Intent intent = new Intent();
            intent.PutExtra(INTENT_S_COD_FABRICANTE, codFabricante);
            SetResult(Result.Ok, intent);
            this.Finish();
        }

        #endregion
        
    }
}
