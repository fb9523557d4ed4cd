/*
 * Shows on a map the rows of a select passed in the intent. The map fragment is added at runtime.
 * Once the map is ready, each row becomes a marker at VLLAT/VLLONG, titled TITULO with DESCRICAO
 * as its snippet, and the camera moves to the first row's point.
 */
using System;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Mapa dos relatórios: executa o select recebido (colunas TITULO, VLLAT, VLLONG e DESCRICAO)
    /// e põe um marcador por linha, com a câmera na primeira.
    /// </summary>
    [Activity(Label = "Mapa", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_PosicionamentoMapa : ACN_Base, IOnMapReadyCallback
    {
        public const string INTENT_E_SQLEXECUTADO = "com.landix.flex.ACN_PosicionamentoMapa.INTENT_E_SQLEXECUTADO";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.LAN_ACN_PosicionamentoMapa);

            SupportMapFragment mapFragment = new SupportMapFragment();
            var fm = SupportFragmentManager.BeginTransaction();
            fm.Add(Resource.Id.acn_posicionamentoMapa_lnl_mapView, mapFragment);
            fm.Commit();
            // The query does not run until OnMapReady, so rows are read only once the map can take
            // markers.
            mapFragment.GetMapAsync(this);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            Ldx_DbDataTable pontos = MDN_GlobalVars.ExecutaSelectDataTable(Intent.GetStringExtra(INTENT_E_SQLEXECUTADO));

            // With no rows there is nothing to centre on, so the alert is shown and both the
            // marker loop and the camera move are skipped.
            if (pontos.IsEmpty)
            {
                ExibeDialogAlerta("Não existem localizações para exibir no mapa!", true);
                return;
            }

            googleMap.UiSettings.ZoomControlsEnabled = true;
            for (int i = 0; i < pontos.RecordCount; i++)
            {
                pontos.Position = i;
                MarkerOptions marker = new MarkerOptions();
                marker.SetTitle(pontos.FieldByName("TITULO").AsString);
                marker.SetSnippet(pontos.FieldByName("DESCRICAO").AsString);
                // LatLng takes doubles, so the decimal coordinate columns are converted.
                marker.SetPosition(new LatLng(Convert.ToDouble(pontos.FieldByName("VLLAT").AsDecimal), Convert.ToDouble(pontos.FieldByName("VLLONG").AsDecimal)));
                googleMap.AddMarker(marker);
            }

            // The loop leaves the cursor on the last row; resetting it to 0 centres the camera on
            // the first point instead.
            pontos.Position = 0;
            googleMap.AnimateCamera(CameraUpdateFactory.NewLatLng(new LatLng(Convert.ToDouble(pontos.FieldByName("VLLAT").AsDecimal), Convert.ToDouble(pontos.FieldByName("VLLONG").AsDecimal))));
        }
    }
}
