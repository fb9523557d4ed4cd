/*
 * Generic lookup screen driven entirely by intent extras: a title, a select to run, the column
 * shown and filtered, and the column whose value is returned. The query result is loaded once into
 * _DTBUSCA and bound to a one-line list adapter. Each text change narrows that same table with a
 * LIKE filter and refreshes the adapter. A tap moves the table cursor to the tapped row, returns
 * that column's value with Result.Ok and closes the screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Busca genérica: lista o resultado do select recebido, filtra pelo campo de busca conforme o
    /// texto digitado e devolve, no toque, o valor do campo de retorno da linha tocada.
    /// </summary>
    [Activity(Label = "Busca", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_BuscaGenerica : ACN_Base
    {
        public const string INTENT_E_TITLE = "com.landix.flex.ACN_BuscaGenerica.INTENT_E_TITLE";
        public const string INTENT_E_SELECT = "com.landix.flex.ACN_BuscaGenerica.INTENT_E_SELECT";
        public const string INTENT_E_CAMPO_BUSCA = "com.landix.flex.ACN_BuscaGenerica.INTENT_E_CAMPO_BUSCA";
        public const string INTENT_ES_CAMPO_RETORNO = "com.landix.flex.ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO";

        private ListView ltv_busca;
        private EditText edt_busca;
        private Ldx_DbDataTable _DTBUSCA;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LAN_ACN_BuscaGenerica);
            Title = Intent.GetStringExtra(INTENT_E_TITLE);
            ltv_busca = GetListView(Resource.Id.acn_buscaGenerica_ltv_busca);
            edt_busca = GetEditText(Resource.Id.acn_buscaGenerica_edt_busca);

            // The select runs only here; later filtering works on this in-memory table, not on a
            // new query.
            _DTBUSCA = MDN_GlobalVars.ExecutaSelectDataTable(Intent.GetStringExtra(INTENT_E_SELECT));
            Ldx_ListAdapter adapter = new Ldx_ListAdapter(this, Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, _DTBUSCA);
            // The search column is both what each row displays and what the filter matches.
            adapter.SetDisplayColumn(Intent.GetStringExtra(INTENT_E_CAMPO_BUSCA));
            ltv_busca.Adapter = adapter;

            edt_busca.AfterTextChanged += delegate
            {
                // Text is matched anywhere in the column ('%' on both sides). Single quotes are
                // doubled so a typed quote stays inside the filter literal, and empty or null text
                // gives '%%'.
                _DTBUSCA.Filter(Intent.GetStringExtra(INTENT_E_CAMPO_BUSCA) + " LIKE '%" + (edt_busca.Text ?? "").Replace("'", "''") + "%'");
                adapter.NotifyDataSetChanged();
            };

            ltv_busca.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                // Moving the cursor to the tapped position is what makes FieldByName below read
                // the tapped row.
                _DTBUSCA.Position = e.Position;

                Intent resultado = new Intent();
                // The same key names the return column in the incoming intent and carries its
                // value in the result intent.
                resultado.PutExtra(INTENT_ES_CAMPO_RETORNO, _DTBUSCA.FieldByName(Intent.GetStringExtra(INTENT_ES_CAMPO_RETORNO)).AsString);
                SetResult(Result.Ok, resultado);
                Finish();
            };
        }
    }
}
