/*
 * Shows the current user team's sales objectives as ten formatted figures on a portrait screen.
 * OnCreate loads the layout and binds the value labels, logs the view, and starts a background
 * query through AST_Generica with a progress dialog. The query's table returns to
 * OnPosPostExecuteAsyncTask. An empty table shows an alert whose handler calls CancelaAbertura;
 * otherwise CarregaObjetivosVendedor writes each column into its label. OnResume refreshes the
 * unread-messages status each time the screen comes back to the foreground.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using Android.Views.InputMethods;
using Modelo;

using System.Landix;
using Android.Database;
using Android.Webkit;
using Android.Provider;
using Android.Database.Sqlite;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Objetivos do Vendedor", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustResize)]
    public class AC_RelObjetivosVendedor : ACN_Base
    {
        /// <summary>
        /// Value labels, bound once in CarregaComponentesVisuais and written only by
        /// CarregaObjetivosVendedor after the query returns data.
        /// </summary>
        TextView txv_valorObjetivo = null;
        TextView txv_valorRealizado = null;
        TextView txv_valorAFaturar = null;
        TextView txv_valorCobertura = null;
        TextView txv_valorPesoAFaturar = null;
        TextView txv_valorPesoFaturado = null;
        TextView txv_valorBonus = null;
        TextView txv_valorDevolucoes = null;
        TextView txv_valorPrecoMedio = null;
        TextView txv_valorContaCorrente = null;

        protected override void OnCreate(Bundle bundle)
        {
            // The base class must run first so the layout helpers and the disposable registry used
            // by IniciaActivity are ready.
            base.OnCreate(bundle);            
            IniciaActivity(bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every return to the screen, not only on creation, so the message indicator
            // also reflects messages read in other modules.
            AtualizaStatusMensagensNaoLidas(Modelo.EN_Modulos.REL_OBJETIVOS_VENDEDOR, null);
        }

        private void IniciaActivity(Bundle bundle)
        {
            // Must come first: the title lookup and the label fields depend on the layout that
            // this call sets.
            CarregaComponentesVisuais();
            (GetTextView(Resource.Id.txv_tituloTela)).Text = "Objetivos do Vendedor";
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_OBJETIVOS_VENDEDOR, ENN_AcaoDireito.VISUALIZAR, "");
            // Only starts the query; the labels are filled later, in the callback, so the screen
            // appears at once with empty values.
            IniciaSelecaoObjetivos();
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.REL_OBJETIVOS_VENDEDOR, "", this);
        }

        private void CarregaComponentesVisuais()
        {
            // SetContentView has to run before any FindViewById, otherwise every label lookup
            // below would return null.
            SetContentView(Resource.Layout.L_RelObjetivosVendedor);
            (GetFrameLayout(Resource.Id.frl_mensagens)).Visibility = ViewStates.Visible;
            (GetImageButton(Resource.Id.imb_mensagem)).Click += ((object b, EventArgs c) =>
            {
                // The handler is attached once per activity creation, since this method runs only
                // from OnCreate.
                AbreModuloMensagens(EN_Modulos.REL_OBJETIVOS_VENDEDOR, null);
            });
            txv_valorObjetivo = (TextView)FindViewById(Resource.Id.txv_valorObjetivo);
            txv_valorRealizado = (TextView)FindViewById(Resource.Id.txv_valorRealizado);
            txv_valorAFaturar = (TextView)FindViewById(Resource.Id.txv_valorAFaturar);
            txv_valorCobertura = (TextView)FindViewById(Resource.Id.txv_valorCobertura);
            txv_valorPesoAFaturar = (TextView)FindViewById(Resource.Id.txv_valorPesoAFaturar);
            txv_valorPesoFaturado = (TextView)FindViewById(Resource.Id.txv_valorPesoFaturado);
            txv_valorBonus = (TextView)FindViewById(Resource.Id.txv_valorBonus);
            txv_valorDevolucoes = (TextView)FindViewById(Resource.Id.txv_valorDevolucoes);
            txv_valorPrecoMedio = (TextView)FindViewById(Resource.Id.txv_valorPrecoMedio);
            txv_valorContaCorrente = (TextView)FindViewById(Resource.Id.txv_valorContaCorrente);
            // Registers each bound label with the base class's disposable list.
            AddDisposable(txv_valorObjetivo);
            AddDisposable(txv_valorRealizado);
            AddDisposable(txv_valorAFaturar);
            AddDisposable(txv_valorCobertura);
            AddDisposable(txv_valorPesoAFaturar);
            AddDisposable(txv_valorPesoFaturado);
            AddDisposable(txv_valorBonus);
            AddDisposable(txv_valorDevolucoes);
            AddDisposable(txv_valorPrecoMedio);
            AddDisposable(txv_valorContaCorrente);
        }

        private void IniciaSelecaoObjetivos()
        {
            // No parameters are passed, so SelecionaObjetivos ignores its argument array; its
            // return value becomes the result argument of OnPosPostExecuteAsyncTask.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = SelecionaObjetivos,
                Context = this,
                ExibeProgressDialog = true
            }.Execute((object[])null);
        }

        /// <summary>
        /// Money columns use the currency format. Coverage, the two weights and bonus use the
        /// global decimal-places setting, and coverage and bonus also get a "%" suffix. With
        /// NumCasasDecimais = 2, a coverage of 87.5 shows with two decimals followed by "%".
        /// </summary>
        private void CarregaObjetivosVendedor(Ldx_DbDataTable DT)
        {
            txv_valorObjetivo.Text = new Ldx_Object(DT.FieldByName("VLOBJE").AsDecimal).DecimalFormatCurrency().AsString;
            txv_valorRealizado.Text = new Ldx_Object(DT.FieldByName("VLREAL").AsDecimal).DecimalFormatCurrency().AsString;
            txv_valorAFaturar.Text = new Ldx_Object(DT.FieldByName("VLAFAT").AsDecimal).DecimalFormatCurrency().AsString;
            txv_valorCobertura.Text = new Ldx_Object(DT.FieldByName("COB").AsDecimal).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            txv_valorPesoAFaturar.Text = new Ldx_Object(DT.FieldByName("VLPSAF").AsDecimal).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            txv_valorPesoFaturado.Text = new Ldx_Object(DT.FieldByName("VLPSFT").AsDecimal).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            txv_valorBonus.Text = new Ldx_Object(DT.FieldByName("VLBONU").AsDecimal).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%";
            txv_valorDevolucoes.Text = new Ldx_Object(DT.FieldByName("VLDEVO").AsDecimal).DecimalFormatCurrency().AsString;
            txv_valorPrecoMedio.Text = new Ldx_Object(DT.FieldByName("VLPRMD").AsDecimal).DecimalFormatCurrency().AsString;
            txv_valorContaCorrente.Text = new Ldx_Object(DT.FieldByName("VLCCOR").AsDecimal).DecimalFormatCurrency().AsString;
        }

        private Ldx_DbDataTable SelecionaObjetivos(object[] param)
        {
            // Returns the objectives table of the logged-in user's team; runs in the AST_Generica
            // task rather than in OnCreate.
            return MDN_GlobalVars.Usuario.Equipe.CarregaObjetivos();
        }

        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // The result is cast to Ldx_DbDataTable, the type SelecionaObjetivos returns. An empty
            // table means there are no objectives, so the alert's handler calls CancelaAbertura
            // instead of showing blank labels.
            if (((Ldx_DbDataTable)result).IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, (EventHandler)((object b, EventArgs c) =>
                {
                    CancelaAbertura();
                }), false, ENN_TipoAlerta.NENHUM);
            }
            else
            {
                CarregaObjetivosVendedor((Ldx_DbDataTable)result);
            }
        }
    }
}
