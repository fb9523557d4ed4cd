/*
 * Runs GPS coordinate collection as an endless chain of background tasks. A watcher task loops
 * until the current minute matches the profile's collection interval and no coordinate was stored
 * for the team in the last 60 seconds. Its completion callback then turns on location updates and
 * starts a save task, which stores the first location under 3 minutes old from the GPS, network or
 * passive provider, with its distance from the day's previous point. When the save task ends,
 * updates are removed and a new watcher starts. The coordenadasAsyncTask field and its
 * pausar/estaPausado flags coordinate pausing, and MD_GlobalVars.LocalizacaoGPS is the location
 * manager shared by both phases.
 */
using System;
using System.Xml.Linq;

using Android.OS;
using Android.Locations;
using Android.App;
using Android.Content;

using Modelo;
using static Persistencia.Conexao;
using Landix = System.Landix;

namespace DORTATIX.Modelo
{
    /// <summary>
    /// Implements ILocationListener only so that it can be passed to RequestLocationUpdates and
    /// RemoveUpdates. Its callbacks do nothing; the save task reads positions back through
    /// GetLastKnownLocation instead, so the registration matters only for the fixes it causes
    /// providers to produce.
    /// </summary>
    public class MD_CoordenadasGeograficasColeta : Java.Lang.Object, ILocationListener
    {
        //Atributos da classe
        private AST_CoordenadasGeograficas coordenadasAsyncTask = null;

        /// <summary>
        /// Enumerador de métodos assíncronos utilizados para coletar as coordenadas geográficas (GPS)
        /// </summary>
        private enum EN_IdAsyncTask
        {
            /// <summary>
            /// The watcher phase: its RunInBackground returns true once the configured minute is
            /// reached with no recent record.
            /// </summary>
            VERIFICA_MINUTO = 0,
            /// <summary>
            /// The save phase: reads a fresh location and inserts it. The ID chooses both the loop
            /// in RunInBackground and the branch in OnPosPostExecuteAsyncTask.
            /// </summary>
            SALVA_COORDENADA = 1
        }

        //Construtor da classe
        public MD_CoordenadasGeograficasColeta()
        {
            //não existem campos para serem inicializados
        }

        //Métodos do listener obrigatórios implementar pois implementei a interface
        public void OnLocationChanged(Location location)
        {

        }

        /// <summary>
        /// Provider enable, disable and status events are ignored; if no provider gives a fresh
        /// fix, the save task's own timeout ends the attempt.
        /// </summary>
        public void OnProviderDisabled(String provider)
        {
        }

        public void OnProviderEnabled(String provider)
        {
        }

        public void OnStatusChanged(String provider, [Android.Runtime.GeneratedEnum]Availability status, Bundle extras)
        {
        }

        /// <summary>
        /// Inicia a tarefa que será responsável por controlar a Coleta da Coordenada do GPS
        /// </summary>
        public void IniciarControle()
        {
            // "0" switches collection off completely. Any value other than "1", "2" or "3" still
            // starts the watcher, but its switch never matches a minute, so it loops until paused.
            if (MDN_GlobalVars.ParametrosPerfil.IdfMinutoColetaGPS != "0")
            {
                MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                MDN_GlobalVars.EscreveLogGeral("Iniciará o controle da coleta GPS.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                // The field always holds the task currently running in the chain; PausarControle,
                // EstaPausado and ContinuarControle act only on that task.
                coordenadasAsyncTask = new AST_CoordenadasGeograficas();
                coordenadasAsyncTask.ID = (int)EN_IdAsyncTask.VERIFICA_MINUTO;
                // The callback receives this task's ID and result and starts the next phase,
                // keeping the chain going.
                coordenadasAsyncTask.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                coordenadasAsyncTask.Execute();
            }
        }

        /// <summary>
        /// Pausa a tarefa que será responsável por controlar a Coleta da Coordenada do GPS
        /// </summary>
        public void PausarControle()
        {
            // Pausing only sets a request flag. The running task's loop checks pausar on each pass
            // and returns, and the callback then sets estaPausado. EstaPausado therefore stays
            // false until that callback has run.
            if (MDN_GlobalVars.ParametrosPerfil.IdfMinutoColetaGPS != "0" && coordenadasAsyncTask != null)
            {
                // A task that is already paused is left as it is, so repeated pause calls write no
                // extra log lines.
                if (!coordenadasAsyncTask.estaPausado)
                {
                    MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    MDN_GlobalVars.EscreveLogGeral("Pausará o controle da coleta GPS.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    // Example: set while the watcher waits at minute 07. The loop exits,
                    // RunInBackground returns false, and the callback marks the task paused
                    // without starting a new one.
                    coordenadasAsyncTask.pausar = true;
                }
            }
        }

        /// <summary>
        /// Retona true se a tarefa de controle das coordenadas estiver pausada.
        /// </summary>
        /// <returns>Status da tarefa (já pausada ou não)</returns>
        public bool EstaPausado()
        {
            // A disabled parameter or a missing task counts as paused, so callers get true without
            // checking the parameter themselves.
            return MDN_GlobalVars.ParametrosPerfil.IdfMinutoColetaGPS == "0" || coordenadasAsyncTask == null ? true : coordenadasAsyncTask.estaPausado;
        }

        /// <summary>
        /// Se o processo de controle de coordenada estiver pausado o mesmo será reiniciado
        /// </summary>
        public void ContinuarControle()
        {
            // Restarts only after the pause has fully taken effect. A task with pausar set that
            // has not yet finished is not replaced.
            if (MDN_GlobalVars.ParametrosPerfil.IdfMinutoColetaGPS != "0" && coordenadasAsyncTask != null)
            {
                // The chain always resumes at the watcher phase, even if it was paused after a
                // save task.
                if (coordenadasAsyncTask.estaPausado)
                {
                    MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    MDN_GlobalVars.EscreveLogGeral("Reiniciará o controle da coleta GPS.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

                    //reinicia a tarefa de controle do minuto.
                    coordenadasAsyncTask = new AST_CoordenadasGeograficas();
                    // A new task object is needed because the old one has finished and its pausar
                    // flag is still set.
                    coordenadasAsyncTask.ID = (int)EN_IdAsyncTask.VERIFICA_MINUTO;
                    coordenadasAsyncTask.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                    coordenadasAsyncTask.Execute();
                }
            }
        }

        /// <summary>
        /// Efetua a chamada da próxima tarefa a ser executada, para que o objeto não seja desalocado pelo garbage collector do java
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // For the watcher, a true result means the scheduled minute came with no coordinate
            // stored in the previous 60 seconds.
            if (idAsyncTask == (int)EN_IdAsyncTask.VERIFICA_MINUTO)
            {
                if (coordenadasAsyncTask != null)
                {
                    // Checking pausar here stops the chain. Returning without creating a task ends
                    // it, and setting estaPausado is what lets ContinuarControle restart it later.
                    if (coordenadasAsyncTask.pausar)
                    {
                        coordenadasAsyncTask.estaPausado = true;
                        return;
                    }
                }

                // A false result from the watcher starts no next task.
                if ((bool)result)
                {
                    // Location updates are requested before the save task starts, so providers can
                    // produce a fix newer than 3 minutes inside the save task's wait time.
                    IniciaControleGPS();

                    MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    MDN_GlobalVars.EscreveLogGeral("Tentará salvar as coordenadas GPS.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                    // Replacing the field drops the watcher task, so pause requests now reach the
                    // save task instead.
                    coordenadasAsyncTask = new AST_CoordenadasGeograficas();
                    coordenadasAsyncTask.ID = (int)EN_IdAsyncTask.SALVA_COORDENADA;
                    coordenadasAsyncTask.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                    coordenadasAsyncTask.Execute();
                }
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.SALVA_COORDENADA)
            {
                // Updates are removed as soon as the save phase ends, whether it succeeded or not.
                // GPS is therefore active only during a save attempt, and a paused chain leaves no
                // listener registered.
                FinalizaControleGPS();

                if (coordenadasAsyncTask != null)
                {
                    // Same pause handling as the watcher branch; the flag is read from the save
                    // task that just finished.
                    if (coordenadasAsyncTask.pausar)
                    {
                        coordenadasAsyncTask.estaPausado = true;
                        return;
                    }
                }

                MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                MDN_GlobalVars.EscreveLogGeral("Tentará verificar o minuto corrente.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                // After a save at 10:15:20, a new watcher at 10:15:25 finds a record with DTCLTA
                // at or after 10:14:25. It keeps looping past minute 15 and fires again at the
                // next scheduled minute.
                coordenadasAsyncTask = new AST_CoordenadasGeograficas();
                coordenadasAsyncTask.ID = (int)EN_IdAsyncTask.VERIFICA_MINUTO;
                coordenadasAsyncTask.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                coordenadasAsyncTask.Execute();
            }
        }

        /// <summary>
        /// Inicia o controle do GPS. Se o mesmo já foi iniciado anteriormente nada é executado.
        /// </summary>
        public void IniciaControleGPS()
        {
            // A null manager means no updates are registered. FinalizaControleGPS sets it back to
            // null, so this check makes a repeated call do nothing.
            if (MD_GlobalVars.LocalizacaoGPS == null)
            {
                // The manager is kept in MD_GlobalVars because the save task reads it from its
                // background thread.
                MD_GlobalVars.LocalizacaoGPS = (LocationManager)Android.App.Application.Context.GetSystemService(global::Android.App.Application.LocationService);
                Criteria criteria = new Criteria();
                // With fine accuracy and high power required, GetBestProvider with enabledOnly
                // true returns the best enabled provider that meets these criteria.
                criteria.Accuracy = Accuracy.Fine;
                criteria.PowerRequirement = Power.High;
                try
                {
                    // A 1000 ms minimum interval and 0 m minimum distance ask for an update every
                    // second, whether or not the device moves.
                    MD_GlobalVars.LocalizacaoGPS.RequestLocationUpdates(MD_GlobalVars.LocalizacaoGPS.GetBestProvider(criteria, true), 1000, 0, this);
                }
                catch
                {
                    //Caso não tenha o GPS, mas sim o GLONASS (Criteria.PowerRequirement == Power.high)
                    FinalizaControleGPS();

                    // FinalizaControleGPS has already removed this listener and cleared the field,
                    // so a new manager is fetched before asking for the "gps" provider by name. An
                    // exception here is not caught and reaches the caller.
                    MD_GlobalVars.LocalizacaoGPS = (LocationManager)Android.App.Application.Context.GetSystemService(global::Android.App.Application.LocationService);
                    MD_GlobalVars.LocalizacaoGPS.RequestLocationUpdates("gps", 1000, 0, this);
                }
            }
        }

        /// <summary>
        /// Finaliza o controle do GPS. Se o mesmo não foi iniciado nada será executado
        /// </summary>
        public void FinalizaControleGPS()
        {
            // RemoveUpdates runs before Dispose so this listener is unregistered. Nulling the
            // field lets IniciaControleGPS register again, and makes a running save task return
            // false on its next pass.
            if (MD_GlobalVars.LocalizacaoGPS != null)
            {
                MD_GlobalVars.LocalizacaoGPS.RemoveUpdates(this);
                MD_GlobalVars.LocalizacaoGPS.Dispose();
                MD_GlobalVars.LocalizacaoGPS = null;
            }
        }

        /// <summary>
        /// Obtém o código da equipa da carga
        /// </summary>
        public static String CodigoEquipeCarga()
        {
            // Returns an empty string when the connection is closed or the table has no row.
            string CDEQP_CARGA = "";

            if (Connection.IsOpen)
            {
                try
                {
                    // Only the first row is read. With no row the team code stays empty, and the
                    // callers' queries then match an empty CDEQP.
                    string cmd = " SELECT CDEQP FROM TMVSEQPCARGA ";
                    Landix.Ldx_DbDataReader reader = Connection.SelectReader(cmd);
                    if (!reader.IsEmpty)
                        CDEQP_CARGA = reader.FieldByName("CDEQP").AsString;
                    reader.Close();
                    reader.Dispose();
                }
                catch
                {
                    // Any failure while reading is replaced by this generic exception, and the
                    // original error is discarded.
                    throw new Exception("Não foi possível encontrar o código da equipe da carga");
                }
            }
            return CDEQP_CARGA;
        }

        /// <summary>
        /// Efetua o calculo entre as coordenadas geográficas passadas como parametro e a última coordenada coletada
        /// </summary>
        /// <param name="latitudeAtual">Latitude atual a ser calculada com a última coordenada coletada</param>
        /// <param name="longitudeAtual">Longitude atual a ser calculada com a última coordenada coletada</param>
        /// <param name="metCalcDist">Método que será retornado qual o método utilizado para calcular a distância (Google Maps(0) ou Fórmula de Haversine(1))</param>
        /// <returns>Retorna a distância em Km e Casas Decimais</returns>
        public static decimal CalculaDistancia(string latitudeAtual, string longitudeAtual, ref string metCalcDist)
        {
            // Stays 0 when the connection is closed or no point exists for today, so the day's
            // first coordinate is stored with distance 0.
            decimal result = 0.00M;

            if (Connection.IsOpen)
            {
                try
                {
                    //obtém a última coordenada coletada no dia
                    string cmd = " SELECT   " +
                                 "   VLLAT,  " +
                                 "   VLLONG  " +
                                 "FROM TMVSEQPGPS  " +
                                 "WHERE CDEQP = '" + MDN_GlobalVars.CodigoEquipeCarga().Replace("'", "''") + "'" +
                                 "   AND DTCLTA BETWEEN " + Connection.DateTimeToDateTimeUnix(DateTime.Today) + 
                                 "                  AND " + Connection.DateTimeToDateTimeUnix(DateTime.Today.AddDays(1)) + 
                                 " ORDER BY DTCLTA DESC ";
                    // The query takes the team's points from today's midnight up to the next
                    // midnight, newest first. The fields are read from the first row, which is the
                    // latest stored point. Because the save task calls this before inserting, that
                    // point is the previous collection.
                    Landix.Ldx_DbDataReader reader = Connection.SelectReader(cmd);
                    if (!reader.IsEmpty)
                    {
                        result = EncontraDistancia(Convert.ToDouble(reader.FieldByName("VLLAT").AsDecimal),
                                                   Convert.ToDouble(reader.FieldByName("VLLONG").AsDecimal),
                                                   Convert.ToDouble(latitudeAtual),
                                                   Convert.ToDouble(longitudeAtual),
                                                   ref metCalcDist);
                    }
                    // Any error here, including a parse failure, becomes the generic exception
                    // below. The save task catches it and logs that the coordinates could not be
                    // saved.
                    reader.Dispose();
                }
                catch
                {
                    throw new Exception("Não foi possível calcular a distância");
                }
            }
            return result;
        }

        #region Métodos computacionais

        /// <summary>
        /// Efetua o calculo com base nas coordenadas passadas como parametro (Google Maps ou Fórmula de Haversine)
        /// </summary>
        /// <param name="latitudeIni">Latitude a ser utilizada como ponto inicial do cálculo</param>
        /// <param name="longitudeIni">Longitude a ser utilizada como ponto inicial do cálculo</param>
        /// <param name="latitudeFim">Latitude a ser utilizada como ponto final do cálculo</param>
        /// <param name="longitudeFim">Longitude a ser utilizada como ponto final do cálculo</param>
        /// <param name="metCalcDist">Método que será retornado qual o método utilizado para calcular a distância (Google Maps(0) ou Fórmula de Haversine(1))</param>
        /// <returns>Distância em Km</returns>
        private static decimal EncontraDistancia(double latitudeIni, double longitudeIni, double latitudeFim, double longitudeFim, ref string metCalcDist)
        {
            // The Google result is tried first. Any exception in this block, including network
            // errors, a non-OK status, missing XML elements or an unparsable number, falls through
            // to the formula below.
            try
            {
                // Commas are replaced with dots so a culture with a decimal comma still writes
                // valid URL numbers. For example, -23,55 becomes -23.55.
                XElement root = XElement.Load(string.Format("http://maps.googleapis.com/maps/api/directions/xml?origin={0},{1}&destination={2},{3}&mode=driving&language=pt-BR&sensor=false", latitudeIni.ToString().Replace(",", "."), longitudeIni.ToString().Replace(",", "."), latitudeFim.ToString().Replace(",", "."), longitudeFim.ToString().Replace(",", ".")));

                // A response whose status is not "OK" is thrown as an exception so it takes the
                // same fallback path.
                if (root.Element("status").Value == "OK")
                {
                    string parteDistancia = "", metro = "";
                    decimal distanciaMetro = 0.00M;
                    // Element returns the first match, so only the first route's first leg is
                    // summed, step by step.
                    foreach (var element in root.Element("route").Element("leg").Elements("step"))
                    {
                        parteDistancia = element.Element("distance").Element("text").Value;
                        // The number is the text before the first space: "850 m" gives "850" and
                        // "1,2 km" gives "1,2".
                        metro = parteDistancia.Substring(0, parteDistancia.IndexOf(" "));
                        // Steps without "km" are metres and are divided by 1000. Steps "850 m" and
                        // "1,2 km" sum to 0.85 + 1.2 = 2.05 km.
                        if (!parteDistancia.Contains("km"))
                        {
                            // The text is parsed as pt-BR, the language asked for in the request,
                            // so "1,2" parses as 1.2; a parse error also
                            // falls back to the formula.
                            distanciaMetro += Convert.ToDecimal(metro, System.Globalization.CultureInfo.GetCultureInfo("pt-BR")) / 1000;
                        }
                        else
                        {
                            // A step already in kilometres is added unchanged.
                            distanciaMetro += Convert.ToDecimal(metro, System.Globalization.CultureInfo.GetCultureInfo("pt-BR"));
                        }
                    }
                    // Returned through ref so the caller can store which method produced the
                    // distance alongside the value.
                    metCalcDist = "0"; //PADRAO (SERÁ MUITO UTILIZADO)
                    return distanciaMetro;
                }
                else
                {
                    //Returna uma exceção caso o google não retornou uma resposta valida
                    throw new Exception("Não foi possível calcular a distância pelo google");
                }
            }
            catch (Exception)
            {
                //cálculo pela fórmula de Haversine
                int raioTerra = 6371; //raio da Terra em Km
                // Both differences are converted to radians. For two points 1° of latitude apart
                // on the same longitude, x = 0.017453 and y = 0.
                double x = ToRadian(latitudeFim - latitudeIni);
                double y = ToRadian(longitudeFim - longitudeIni);
                // Continuing the example: a = sin²(0.0087266) = 7.615e-5; the cosine term drops
                // out because y is 0.
                double a = Math.Sin(x / 2) * Math.Sin(x / 2) + Math.Cos(ToRadian(latitudeIni)) * Math.Cos(ToRadian(latitudeFim)) * Math.Sin(y / 2) * Math.Sin(y / 2);
                // c = 2·atan2(0.0087265, 0.999962) = 0.017453 rad, the central angle between the
                // points.
                double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
                // 6371 × 0.017453 gives about 111.19 km for one degree of latitude.
                decimal d = Convert.ToDecimal(raioTerra * c);
                // "1" marks the formula result. The caller stores it next to the distance in the
                // same way as "0".
                metCalcDist = "1"; //CALCULADO CASO O GOOGLE NÃO RETORNE UMA RESPOSTA VÁLIDA
                return d;
            }
        }

        /// <summary>
        /// Converter o valor em radianos
        /// </summary>
        /// <param name="number">Valor a ser convertido</param>
        /// <returns>Valor convertido em radiano</returns>
        public static double ToRadian(double number)
        {
            // Degrees times π/180; for example, 180 gives π and 1 gives 0.017453.
            return number * Math.PI / 180;
        }

        #endregion


        /// <summary>
        /// Tarefa "assincrona" responsável pela coleta do minuto e do GPS.
        /// </summary>
        private class AST_CoordenadasGeograficas : Landix.Ldx_AsyncTask<Object, string, bool>
        {
            /// <summary>
            /// Set from outside the task to ask it to stop. The loops in RunInBackground read it at
            /// the start of every pass.
            /// </summary>
            public bool pausar;
            /// <summary>
            /// Set to true only by OnPosPostExecuteAsyncTask after the task has returned. Each loop
            /// pass resets it to false while the task is still running.
            /// </summary>
            public bool estaPausado;

            public AST_CoordenadasGeograficas()
            {
                pausar = false;
                estaPausado = false;
            }

            // Tarefa em Background not-UI thread
            protected override bool RunInBackground(params Object[] @params)
            {
                // One task class serves both phases. The ID assigned before Execute selects which
                // loop runs.
                if (ID == (int)EN_IdAsyncTask.VERIFICA_MINUTO)
                {
                    bool verificaMinuto = false;
                    String minutoCorrente = "";
                    // This loop ends only by returning true or when pausar becomes true. It
                    // re-checks the clock on each pass without waiting.
                    while (!pausar)
                    {
                        estaPausado = false;

                        verificaMinuto = false;
                        // "mm" gives the minute as two digits, so 10:05 gives "05".
                        minutoCorrente = DateTime.Now.ToString("mm").Trim();

                        // "1" accepts minutes 00, 15, 30 and 45; "2" accepts 00 and 30; "3"
                        // accepts only 00. Minute "15" passes under "1" but not under "2".
                        switch (MDN_GlobalVars.ParametrosPerfil.IdfMinutoColetaGPS)
                        {
                            case "1":
                                verificaMinuto = "00,15,30,45".IndexOf(minutoCorrente) >= 0;
                                break;
                            case "2":
                                verificaMinuto = "00,30".IndexOf(minutoCorrente) >= 0;
                                break;
                            case "3":
                                verificaMinuto = "00".IndexOf(minutoCorrente) >= 0;
                                break;
                            default:
                                verificaMinuto = false;
                                break;
                        }

                        // With the connection closed, the minute is not accepted and the loop
                        // keeps going.
                        if (verificaMinuto && Connection.IsOpen)
                        {
                            try
                            {
                                //Verifica se no mesmo minuto a coordenada não foi coletada.
                                MD_CoordenadasGeograficas coordenada = new MD_CoordenadasGeograficas();
                                // Searches for any record of this team with a collection time in
                                // the last 60 seconds. An empty result means nothing was saved in
                                // this window, so the save phase may start.
                                Landix.Ldx_DbDataTable listaDeCoordenadas = 
                                        coordenada.RetrieveALL("CDEQP", 
                                                               "WHERE CDEQP = '" + MD_CoordenadasGeograficasColeta.CodigoEquipeCarga().Replace("'", "''") + "'" +
                                                               "  AND DTCLTA >= " + Connection.DateTimeToDateTimeUnix(DateTime.Now.AddSeconds(-60)));
                                if (listaDeCoordenadas.IsEmpty)
                                {
                                    MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    MDN_GlobalVars.EscreveLogGeral("Chegou ao minuto configurado para a coleta das coordenadas GPS.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    return true;
                                }
                            }
                            catch
                            {
                                // A failed check only logs a message and the loop continues; it
                                // does not return true.
                                MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                MDN_GlobalVars.EscreveLogGeral("Chegou ao minuto configurado para a coleta das coordenadas GPS, porém não foi possível verificar se a coleta já foi salva neste minuto.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                            }
                        }
                    }
                }
                else if (ID == (int)EN_IdAsyncTask.SALVA_COORDENADA)
                {
                    // Start time in milliseconds. Later passes compare the elapsed seconds with
                    // TempoAguardadoPColeta.
                    int tempoInicialColeta = (int)Java.Lang.JavaSystem.CurrentTimeMillis();
                    String minutoCorrente = DateTime.Now.ToString("mm").Trim();
                    // Stays "0" when CalculaDistancia finds no earlier point today, because
                    // EncontraDistancia is never called in that case.
                    String metCalcDist = "0";
                    while (!pausar)
                    {
                        estaPausado = false;

                        // A null manager means updates were removed, so the attempt fails at once
                        // instead of polling.
                        if (MD_GlobalVars.LocalizacaoGPS != null)
                        {
                            Location localizacaoGPSColetada;
                        
                            //primeiro pega do provedor gps
                            localizacaoGPSColetada = MD_GlobalVars.LocalizacaoGPS.GetLastKnownLocation(LocationManager.GpsProvider);
                            // A fix counts only when the connection is open and it is at most
                            // 180000 ms old. GPS is tried first, then network, then passive; the
                            // first valid fix ends the task.
                            if (Connection.IsOpen && localizacaoGPSColetada != null && ((int)Java.Lang.JavaSystem.CurrentTimeMillis() - (int)localizacaoGPSColetada.Time) <= 180000)
                            {//coordenada valida se o tempo da coleta for igual ou menor a 3 minutos.
                                try
                                {
                                    //Preenchendo Objeto
                                    MD_CoordenadasGeograficas cgAux = new MD_CoordenadasGeograficas();
                                    cgAux.CodEquipe = MD_CoordenadasGeograficasColeta.CodigoEquipeCarga();
                                    // Each record gets a new GUID as its code.
                                    cgAux.Codigo = Guid.NewGuid().ToString();
                                    cgAux.Latitude = localizacaoGPSColetada.Latitude.ToString();
                                    cgAux.Longitude = localizacaoGPSColetada.Longitude.ToString();
                                    cgAux.DataColeta = DateTime.Now;
                                    // The distance is computed before the insert, so it is
                                    // measured from the last point already stored today.
                                    cgAux.Distancia = CalculaDistancia(localizacaoGPSColetada.Latitude.ToString(), localizacaoGPSColetada.Longitude.ToString(), ref metCalcDist);
                                    cgAux.IdfMetCalcDistancia = metCalcDist;
                                    cgAux.IdfDescarregado = false;

                                    //verifica se já existe uma coordenada coletada neste minuto ainda (evita duplicidade de coleta)
                                    Landix.Ldx_DbDataTable listaDeCoordenadas = 
                                        new MD_CoordenadasGeograficas().RetrieveALL(
                                            "CDEQP",
                                            "WHERE CDEQP = '" + MD_CoordenadasGeograficasColeta.CodigoEquipeCarga().Replace("'", "''") + "'" +
                                            "  AND DTCLTA >= " + Connection.DateTimeToDateTimeUnix(DateTime.Now.AddSeconds(-60)));
                                    // The 60-second duplicate check is repeated at save time. If a
                                    // record already exists, the new fix is dropped but the task
                                    // still reports success.
                                    if (listaDeCoordenadas.IsEmpty)
                                    {
                                        cgAux.Insert();
                                        MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                        MDN_GlobalVars.EscreveLogGeral("Coordenadas coletadas com sucesso!", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    }
                                    else
                                    {
                                        MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                        MDN_GlobalVars.EscreveLogGeral("As coordenadas coletadas deste minuto já foram salvas.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    }
                                    return true;
                                }
                                catch
                                {
                                    MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    MDN_GlobalVars.EscreveLogGeral("Não foi possível salvar as coordenadas!", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    // Any exception here returns false. The callback still removes
                                    // location updates and restarts the watcher.
                                    return false;
                                }
                            }

                            //Caso a anterior não trouxe nada pegará do network
                            localizacaoGPSColetada = MD_GlobalVars.LocalizacaoGPS.GetLastKnownLocation(LocationManager.NetworkProvider);
                            // Reached only when the GPS provider had no valid fix. The network
                            // provider's last fix is checked with the same age and connection
                            // rules.
                            if (Connection.IsOpen && localizacaoGPSColetada != null && ((int)Java.Lang.JavaSystem.CurrentTimeMillis() - (int)localizacaoGPSColetada.Time) <= 180000)
                            {//coordenada valida se o tempo da coleta for igual ou menor a 3 minutos.
                                try
                                {
                                    //Preenchendo Objeto
                                    MD_CoordenadasGeograficas cgAux = new MD_CoordenadasGeograficas();
                                    cgAux.CodEquipe = MD_CoordenadasGeograficasColeta.CodigoEquipeCarga();
                                    cgAux.Codigo = Guid.NewGuid().ToString();
                                    cgAux.Latitude = localizacaoGPSColetada.Latitude.ToString();
                                    cgAux.Longitude = localizacaoGPSColetada.Longitude.ToString();
                                    cgAux.DataColeta = DateTime.Now;
                                    cgAux.Distancia = CalculaDistancia(localizacaoGPSColetada.Latitude.ToString(), localizacaoGPSColetada.Longitude.ToString(), ref metCalcDist);
                                    cgAux.IdfMetCalcDistancia = metCalcDist;
                                    cgAux.IdfDescarregado = false;

                                    //verifica se já existe uma coordenada coletada neste minuto ainda (evita duplicidade de coleta)
                                    Landix.Ldx_DbDataTable listaDeCoordenadas =
                                        new MD_CoordenadasGeograficas().RetrieveALL(
                                            "CDEQP",
                                            "WHERE CDEQP = '" + MD_CoordenadasGeograficasColeta.CodigoEquipeCarga().Replace("'", "''") + "'" +
                                            "  AND DTCLTA >= " + Connection.DateTimeToDateTimeUnix(DateTime.Now.AddSeconds(-60)));
                                    if (listaDeCoordenadas.IsEmpty)
                                    {
                                        cgAux.Insert();
                                        MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                        MDN_GlobalVars.EscreveLogGeral("Coordenadas coletadas com sucesso!", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    }
                                    else
                                    {
                                        MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                        MDN_GlobalVars.EscreveLogGeral("As coordenadas coletadas deste minuto já foram salvas.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    }
                                    return true;
                                }
                                catch
                                {
                                    MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    MDN_GlobalVars.EscreveLogGeral("Não foi possível salvar as coordenadas!", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    return false;
                                }
                            }

                            //Caso nenhuma das anteriores trouxe nada pegará do provedor passivo (que não usa o GPS)
                            localizacaoGPSColetada = MD_GlobalVars.LocalizacaoGPS.GetLastKnownLocation(LocationManager.PassiveProvider);
                            // The passive provider is the last source tried, using the same rules
                            // as the two before it.
                            if (Connection.IsOpen && localizacaoGPSColetada != null && ((int)Java.Lang.JavaSystem.CurrentTimeMillis() - (int)localizacaoGPSColetada.Time) <= 180000)
                            {//coordenada valida se o tempo da coleta for igual ou menor a 3 minutos.
                                try
                                {
                                    //Preenchendo Objeto
                                    MD_CoordenadasGeograficas cgAux = new MD_CoordenadasGeograficas();
                                    cgAux.CodEquipe = MD_CoordenadasGeograficasColeta.CodigoEquipeCarga();
                                    cgAux.Codigo = Guid.NewGuid().ToString();
                                    cgAux.Latitude = localizacaoGPSColetada.Latitude.ToString();
                                    cgAux.Longitude = localizacaoGPSColetada.Longitude.ToString();
                                    cgAux.DataColeta = DateTime.Now;
                                    cgAux.Distancia = CalculaDistancia(localizacaoGPSColetada.Latitude.ToString(), localizacaoGPSColetada.Longitude.ToString(), ref metCalcDist);
                                    cgAux.IdfMetCalcDistancia = metCalcDist;
                                    cgAux.IdfDescarregado = false;

                                    //verifica se já existe uma coordenada coletada neste minuto ainda (evita duplicidade de coleta)
                                    Landix.Ldx_DbDataTable listaDeCoordenadas =
                                        new MD_CoordenadasGeograficas().RetrieveALL(
                                            "CDEQP",
                                            "WHERE CDEQP = '" + MD_CoordenadasGeograficasColeta.CodigoEquipeCarga().Replace("'", "''") + "'" +
                                            "  AND DTCLTA >= " + Connection.DateTimeToDateTimeUnix(DateTime.Now.AddSeconds(-60)));
                                    if (listaDeCoordenadas.IsEmpty)
                                    {
                                        cgAux.Insert();
                                        MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                        MDN_GlobalVars.EscreveLogGeral("Coordenadas coletadas com sucesso!", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    }
                                    else
                                    {
                                        MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                        MDN_GlobalVars.EscreveLogGeral("As coordenadas coletadas deste minuto já foram salvas.", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    }
                                    return true;
                                }
                                catch
                                {
                                    MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    MDN_GlobalVars.EscreveLogGeral("Não foi possível salvar as coordenadas!", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                    return false;
                                }
                            }

                            //Caso não conseguiu retornar a localização dentro do tempo parametrizado.
                            if ((((int)Java.Lang.JavaSystem.CurrentTimeMillis() - tempoInicialColeta) / 1000) > MDN_GlobalVars.ParametrosPerfil.TempoAguardadoPColeta)
                            {
                                // Reached when none of the three providers had a fix under 3
                                // minutes old and more seconds have passed than
                                // TempoAguardadoPColeta. If it is 60 and no fix appears within 61
                                // s, the task returns false. Otherwise the loop polls again.
                                MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                MDN_GlobalVars.EscreveLogGeral("Não foi possível coletar as coordenadas!", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                                return false;
                            }
                        }
                        else
                        {
                            // Without a manager no location can be read, so the save task fails
                            // immediately.
                            MDN_GlobalVars.SetaNivelLogDesejado(Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                            MDN_GlobalVars.EscreveLogGeral("Não foi possível coletar as coordenadas!", Landix.Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                            return false;
                        }
                    }

                }
                // Reached when a loop exits because pausar was set. The callback's pause check
                // then marks the task paused.
                return false;
            }
        }
    }
}
