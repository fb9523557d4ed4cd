/*
 * Checks that the device GPS is on and, if it is not, sends the user to the location settings
 * screen and checks again on return. It then registers the activity as a location listener and
 * runs a background task that polls the last known GPS and network fixes. The first fix no older
 * than three minutes is written into MDN_GlobalVars latitude and longitude. The activity then
 * stops the listener and finishes with Ok if a coordinate was stored, or Canceled otherwise. The
 * static LocalizacaoGPS field is the state shared between the activity and its nested task, and it
 * must be set by IniciaControleGPS before VerificaGPSAtivo reads it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Locations;
using Android.Content.PM;
using Modelo;
using Java.Util;
using Android.Support.V4.App;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Localização GPS",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
              ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize,
              WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustPan)]
    public class ACN_LocalizacaoGPS : ACN_Base, ILocationListener
    {
        #region Variaveis

        /// <summary>
        /// Null means no listener is registered. IniciaControleGPS sets it and FinalizaControleGPS
        /// clears it. It is static so the nested AST_ColetaGPS can read it from its background
        /// thread.
        /// </summary>
        static LocationManager LocalizacaoGPS;

        #endregion

        #region Eventos

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity(bundle);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any request code or result leads to a new check, so returning from the settings
            // screen either starts collection or shows the alert again.
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        #endregion

        #region Tarefas

        private void IniciaActivity(Bundle bundle)
        {
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.txt_barraAcaoTitulo).Text = "Localização GPS";
            VerificaGPSAtivo();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACN_LocalizacaoGPS);
        }

        /// <summary>
        /// Executa após finalização do AST_ColetaGPS.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // The task's boolean result is ignored here; the outcome is decided from the global
            // coordinates instead.
            ValidaDadosGPS();
        }

        /// <summary>
        /// Executa após da ativação do GPS do aparelho pelo usuario.
        /// </summary>
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            VerificaGPSAtivo();
        }

        /// <summary>
        /// Executa logo após o retorno da coleta do gps localizados na AST_ColetaGPS parte RunInBackground.
        /// Finaliza o controle GPS e encerra a tela com resultado Ok caso latitude ou longitude
        /// tenham sido coletadas, senão com resultado Canceled.
        /// </summary>
        private void ValidaDadosGPS()
        {
            // Listener removal happens before Finish so the closed activity is no longer
            // registered for location updates.
            FinalizaControleGPS();
            // The task clears both globals to empty strings before polling, so if no fresh fix was
            // found both stay empty, the test is false and the caller gets Canceled.
            FinalizaExecucaoGpsAposModulo(MDN_GlobalVars.latitude != "" || MDN_GlobalVars.longitude != "");
        }

        /// <summary>
        /// Inicia busca de GPS dentro da async Task
        /// </summary>
        private void Executa_ColetaGPS()
        {
            // The progress dialog is created here but owned by the task, which shows it in
            // OnPreExecute and dismisses it at the end of RunInBackground.
            AST_ColetaGPS tarefa = new AST_ColetaGPS(this, ProgressDialogShow("Coletando coordenadas GPS..."));
            tarefa.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            tarefa.Execute(null);
        }

        /// <summary>
        /// Registration asks for updates every 1000 ms with a 0 m minimum distance.
        /// OnLocationChanged ignores the fixes, because the task reads GetLastKnownLocation
        /// instead.
        /// </summary>
        protected void IniciaControleGPS()
        {
            // Verifica se o controle de localizacao já foi iniciado. Não pode iniciar duas vezes.
            if (LocalizacaoGPS == null)
            {
                // Cria o controle GPS, configurando parametros de time-out, qualidade da leitura
                // e distância mínima para atualização de localização 
                LocalizacaoGPS = (LocationManager)GetSystemService(Context.LocationService);
                Criteria kriteria = new Criteria();
                kriteria.Accuracy = Accuracy.Fine;
                kriteria.PowerRequirement = Power.High;

                try
                {
                    // GetBestProvider is asked only for enabled providers that match fine accuracy
                    // and high power. If this registration throws, the catch drops the manager and
                    // registers directly on the "gps" provider.
                    LocalizacaoGPS.RequestLocationUpdates(LocalizacaoGPS.GetBestProvider(kriteria, true), 1000, 0, this);
                }
                catch
                {
                    FinalizaControleGPS();
                    LocalizacaoGPS = (LocationManager)GetSystemService(Context.LocationService);
                    LocalizacaoGPS.RequestLocationUpdates("gps", 1000, 0, this);
                }
            }
        }

        private void VerificaGPSAtivo()
        {
            // This must run first so LocalizacaoGPS is not null when IsProviderEnabled is called
            // below.
            IniciaControleGPS();

            // Verifica se o gps do dispositivo esta ligado e inicia coleta, 
            // se nao solicita ativação do maneira opcional ao usuário.
            if (!LocalizacaoGPS.IsProviderEnabled("gps"))
            {
                // The alert's handler opens the settings screen. The activity stays open, and
                // OnActivityResult checks again when the user comes back.
                Ldx_AlertDialog.Alerta("A leitura GPS requer que o GPS esteja ligado. Por favor, ative o seu GPS!", this, (o, ev) =>
                                       {
                                           AtivaGPS();
                                       }, false, ENN_TipoAlerta.NEGATIVO);
            }
            else
            {
                Executa_ColetaGPS();
            }
        }

        private void AtivaGPS()
        {
            Intent myIntent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            // Request code 0 is not read back; ProcessaActivityResult rechecks on any result.
            StartActivityForResult(myIntent, 0);
        }

        private void FinalizaControleGPS()
        {
            if (LocalizacaoGPS != null)
            {
                // Updates are removed before the manager is disposed and nulled, so a later
                // IniciaControleGPS call registers from scratch.
                LocalizacaoGPS.RemoveUpdates(this);
                LocalizacaoGPS.Dispose();
                LocalizacaoGPS = null;
            }
        }

        private void FinalizaExecucaoGpsAposModulo(bool resultado)
        {
            Intent it = new Intent();
            // The returned intent carries no extras; the coordinates are passed only through
            // MDN_GlobalVars.
            if (resultado) SetResult(Result.Ok, it);
            else SetResult(Result.Canceled, it);
            Finish();
        }

        #region Metodos da interface ILocationListener

        public void OnLocationChanged(Location location)
        {
            //Não utilizado
        }

        public void OnProviderDisabled(String provider)
        {
            //Não utilizado
        }

        public void OnProviderEnabled(String provider)
        {
            // This has an effect only when the field is null, because IniciaControleGPS returns
            // early if a manager already exists.
            IniciaControleGPS();
        }

        public void OnStatusChanged(String provider, Availability status, Bundle extras)
        {
            //Não utilizado
        }

        #endregion

        #region AST

        private class AST_ColetaGPS : Ldx_AsyncTask<Object, string, Object[]>
        {
            private Dialog _progressDialog;
            private Context _context;

            public AST_ColetaGPS(Context context, Dialog progressDialog)
            {
                _context = context;
                _progressDialog = progressDialog;
            }

            protected override void OnPreExecute()
            {
                if (_progressDialog != null)
                    _progressDialog.Show();
            }

            /// <summary>
            /// Each pass tries the gps provider and then the network provider, and accepts a fix
            /// only if it is at most 180000 ms old. For example, at time 1000000 a fix stamped
            /// 850000 is 150000 ms old and is accepted. Because elapsed time is divided into whole
            /// seconds, a TempoAguardadoPColeta of 10 keeps the loop running until 11000 ms have
            /// passed.
            /// </summary>
            protected override Object[] RunInBackground(params Object[] parametros)
            {
                Boolean retorno = false;
                long ms = Java.Lang.JavaSystem.CurrentTimeMillis();
                MDN_GlobalVars.latitude = "";
                MDN_GlobalVars.longitude = "";

                if (LocalizacaoGPS != null)
                {
                    do
                    {
                        // The field can be cleared on the UI thread by FinalizaControleGPS while
                        // this loop is running.
                        if (LocalizacaoGPS == null)
                            break;

                        Android.Locations.Location coordenadas = LocalizacaoGPS.GetLastKnownLocation("gps");

                        // Despreza coordenadas com mais de 3 minutos
                        if (coordenadas != null && Java.Lang.JavaSystem.CurrentTimeMillis() - coordenadas.Time <= 180000)
                        {
                            MDN_GlobalVars.latitude = coordenadas.Latitude.ToString();
                            MDN_GlobalVars.longitude = coordenadas.Longitude.ToString();
                            // The fix time is converted from milliseconds to seconds before it is
                            // passed on as text.
                            MDN_GlobalVars.ConvertUnixTimestampToDateTime((coordenadas.Time / 1000).ToString());
                            retorno = true;
                            break;
                        }

                        coordenadas = LocalizacaoGPS.GetLastKnownLocation("network");

                        if (coordenadas != null && Java.Lang.JavaSystem.CurrentTimeMillis() - coordenadas.Time <= 180000)
                        {
                            MDN_GlobalVars.latitude = coordenadas.Latitude.ToString();
                            MDN_GlobalVars.longitude = coordenadas.Longitude.ToString();
                            MDN_GlobalVars.ConvertUnixTimestampToDateTime((coordenadas.Time / 1000).ToString());
                            retorno = true;
                            break;
                        }

                    } while (((Java.Lang.JavaSystem.CurrentTimeMillis() - ms) / 1000) <= MDN_GlobalVars.ParametrosPerfil.TempoAguardadoPColeta);

                    if (_progressDialog != null)
                        _progressDialog.Dismiss();
                }
                // The boolean is wrapped in an array to match the task's result type.
                return new Object[] { retorno };
            }
        }

        #endregion

        #endregion
    }
}
