/*
 * Shows the clients returned by an SQL query passed in the intent, keeping only those whose
 * latitude and longitude are both non-zero, in a multi-select list. Localizar adds a
 * SupportMapFragment whose OnMapReady callback flips the ViewFlipper to the map page. It then
 * places a marker for each checked client and centres the camera on the first one. Back on the map
 * page flips back to the list and removes the fragment. The same adapter DataTable is used as a
 * cursor: its Position is moved before each FieldByName read. A separate generic task counts
 * unread inbox messages for the action bar badge.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Modelo;
using System.Landix;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps.Model;
using Android.Gms.Maps;
using Android.Support.V4.App;
using DORTATIX;


namespace Visao
{
    [Activity(Label = "Localização de Clientes",
              ScreenOrientation = ScreenOrientation.Portrait,
              ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize,
              WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan)]
    public class ACN_LocalizarClientes : ACN_Base, IOnMapReadyCallback
    {

        #region Variaveis de Layout

        private ListView ltv_clientes;
        private GoogleMap mpv_mapa;
        private ViewFlipper vfl_principal;
        private Button btn_marcarTodos;
        private Button btn_desmarcarTodos;
        private Button btn_localizar;

        #endregion

        #region Variaveis de Apoio
        /// <summary>
        /// The caller must put the SQL text under this key. The query's rows must supply the VLLAT,
        /// VLLONG, DSRAZ and CDCL columns read below.
        /// </summary>
        public const string INTENT_E_SQLCLIENTES = "com.landix.ACN_LocalizarClientes.SQLCLIENTES";
        /// <summary>
        /// The filtered table returned by AST_SelecionaClientes; the list adapter wraps it.
        /// </summary>
        private Ldx_DbDataTable _DTCLI;
        /// <summary>
        /// Filled from GetCheckItemIds. Each value is cast to int and used as a row position in the
        /// adapter's DataTable.
        /// </summary>
        private Int64[] _indexClientesChecados;
        #endregion

        /// <summary>
        /// Runs after CarregaMapa's GetMapAsync completes. It keeps the map for the menu handlers
        /// and then draws the markers.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            mpv_mapa = googleMap;
            ExibeMapa();
        }

        #region Eventos

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            IniciaActivity(bundle);
        }

        public override void OnBackPressed()
        {
            // Child 0 is the client list and child 1 is the map page.
            if (vfl_principal.DisplayedChild == 0)
            {
                base.OnBackPressed();
            }
            else
            {
                vfl_principal.SetOutAnimation(this, Resource.Animation.push_right_out);
                vfl_principal.SetInAnimation(this, Resource.Animation.push_right_in);
                vfl_principal.ShowPrevious();

                // The fragment is removed and disposed, so the next Localizar adds a new one and
                // receives a new OnMapReady.
                var fm = SupportFragmentManager.BeginTransaction();
                fm.Remove(mapFragment);
                mapFragment.Dispose();
                fm.Commit();
            }
        }

        #region Eventos Componentes de Tela

        private void btn_marcarTodos_Click(object sender, EventArgs e)
        {
            MarcarDesmarcar(true);
        }

        private void btn_desmarcarTodos_Click(object sender, EventArgs e)
        {
            MarcarDesmarcar(false);
        }

        private void btn_localizar_Click(object sender, EventArgs e)
        {
            CarregaMapa();
        }

        #endregion

        #region Barra de menu

        /// <summary>
        /// Before a map exists both options are listed. Afterwards only the option that switches
        /// away from the current type is shown, for example only "Mapa" while the map is satellite.
        /// </summary>
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            if (mpv_mapa != null)
            {
                menu.Clear();
                if (mpv_mapa.MapType == GoogleMap.MapTypeSatellite)
                {
                    menu.Add("Mapa");
                }
                else
                {
                    menu.Add("Satélite");
                }
            }
            else
            {
                menu.Add("Mapa");
                menu.Add("Satélite");
            }

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnMenuOpened(int featureId, Android.Views.IMenu menu)
        {
            if (menu != null && mpv_mapa != null)
            {
                menu.Clear();
                if (mpv_mapa.MapType == GoogleMap.MapTypeSatellite)
                {
                    menu.Add("Mapa");
                }
                else
                {
                    menu.Add("Satélite");
                }

                return base.OnMenuOpened(featureId, menu);
            }
            else
            {
                return true;
            }
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The item id is passed on but not read; any item toggles the map type.
            MenuCliqueItem(item.ItemId);
            return base.OnOptionsItemSelected(item);
        }
        #endregion

        /// <summary>
        /// The map toggles between satellite and normal whichever item was chosen, and nothing
        /// happens before OnMapReady has set the map.
        /// </summary>
        private void MenuCliqueItem(int itemId)
        {
            if (mpv_mapa != null)
            {
                if (mpv_mapa.MapType == GoogleMap.MapTypeSatellite)
                {
                    mpv_mapa.MapType = GoogleMap.MapTypeNormal;
                }
                else
                {
                    mpv_mapa.MapType = GoogleMap.MapTypeSatellite;
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The unread message count is refreshed on every resume, not only on creation.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.LOCALIZAR_CLIENTES, null);
        }

        #endregion

        #region Tarefas

        private void IniciaActivity(Bundle bundle)
        {
            CarregaComponentesVisuais();

            // Tratamento para actionBar
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                FindViewById<TextView>(Resource.Id.txt_barraAcaoTitulo).Text = "Localização de Clientes";
                FindViewById<TextView>(Resource.Id.txt_barraAcaoTituloFiltro).Visibility = ViewStates.Gone;
            }
            else
            {
                FindViewById<LinearLayout>(Resource.Id.ll_ActionBarPersonalizada).Visibility = ViewStates.Gone;
            }

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.LOCALIZAR_CLIENTES, ENN_AcaoDireito.VISUALIZAR, "");
            PopulaListaClientes();
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.LOCALIZAR_CLIENTES, null, this);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACN_LocalizarClientes);
            // AtualizaStatusMensagensNaoLidas starts its count task only while this frame is
            // visible.
            FindViewById<FrameLayout>(Resource.Id.frl_mensagens).Visibility = ViewStates.Visible;

            // Botao de mensagem
            FindViewById<ImageButton>(Resource.Id.ibt_mensagem).Click += (o, s) =>
            {
                AbreModuloMensagens(EN_Modulos.LOCALIZAR_CLIENTES, null);
            };

            vfl_principal = FindViewById<ViewFlipper>(Resource.Id.vfl_principal);
            ltv_clientes = (ListView)FindViewById(Resource.Id.ltv_clientes);
            // Multiple choice mode is needed so GetCheckItemIds in ClientesSelecionados returns
            // every checked row.
            ltv_clientes.ChoiceMode = ChoiceMode.Multiple;
            btn_marcarTodos = FindViewById<Button>(Resource.Id.btn_modulo_marcarTodos);
            btn_desmarcarTodos = FindViewById<Button>(Resource.Id.btn_modulo_desmarcarTodos);
            btn_localizar = FindViewById<Button>(Resource.Id.btn_localizarClientes_localizar);


            btn_marcarTodos.Click += new EventHandler(btn_marcarTodos_Click);
            btn_desmarcarTodos.Click += new EventHandler(btn_desmarcarTodos_Click);
            btn_localizar.Click += new EventHandler(btn_localizar_Click);

            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetImageButton(Resource.Id.ibt_barraAcaoSuspensa).Visibility = ViewStates.Visible;
                GetImageButton(Resource.Id.ibt_barraAcaoSuspensa).Click += (o, s) =>
                {
                    // On API 11 and above, a PopupMenu is filled through OnCreateOptionsMenu and
                    // sends clicks to MenuCliqueItem. Older versions open the options panel
                    // instead.
                    if ((int)Android.OS.Build.VERSION.SdkInt >= 11)
                    {
                        Android.Widget.PopupMenu pm = new Android.Widget.PopupMenu(this, GetImageButton(Resource.Id.ibt_barraAcaoSuspensa));
                        OnCreateOptionsMenu(pm.Menu);
                        pm.MenuItemClick += (s1, arg1) =>
                        {
                            MenuCliqueItem(arg1.Item.ItemId);
                        };
                        pm.Show();
                    }
                    else
                    {
                        Window.OpenPanel(0, null);
                    }
                };
            }

            AddDisposable(vfl_principal);
            AddDisposable(mpv_mapa);
            AddDisposable(ltv_clientes);
        }
        List<IDisposable> _disposables = new List<IDisposable>();

        protected void AddDisposable(IDisposable disposable)
        {
            _disposables.Add(disposable);
        }

        private void PopulaListaClientes()
        {
            // A missing extra gives a null sql, and parametros[0].ToString() in the task would
            // then throw.
            String sql = Intent.GetStringExtra(INTENT_E_SQLCLIENTES);

            ExecutaAsyncTaskSelecionaClientes(sql);
        }

        /// <summary>
        /// Executa a busca de dados agendados ou selecionados na AST_Selecionaclientes.
        /// </summary>
        private void ExecutaAsyncTaskSelecionaClientes(params Object[] param)
        {
            AST_SelecionaClientes taskSelecionaClientes = new AST_SelecionaClientes();
            taskSelecionaClientes.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            taskSelecionaClientes.Execute(param);
        }

        /// <summary>
        /// Executa após busca de dados de clientes agendados e selecionados na AST_selecionaClientes.
        /// Caso o _DT retorne vazio emite mensagem ao usuario e sai da tela. Caso contrario carrega
        /// a lista de clientes exibindo a razão social.
        /// </summary>
        public new void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // Element 0 of the task result is the data table; the "-" in element 1 is not used.
            _DTCLI = (Ldx_DbDataTable)((Object[])result)[0];
            // A row is kept only if both coordinates are non-zero. For example, a row with VLLAT 0
            // and VLLONG -46.6 is dropped.
            _DTCLI.Filter("VLLAT <> 0 AND VLLONG <> 0");

            // If no rows remain after filtering, the alert's handler closes the screen with
            // Canceled.
            if (_DTCLI.RecordCount <= 0)
            {
                Ldx_AlertDialog.Alerta("Não existem clientes com cadastro de localização para gerar o mapa!", this, (object obj, EventArgs e2) =>
                                                                            {
                                                                                CancelaAbertura();
                                                                            }, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            else
            {
                // Each row shows only the DSRAZ field.
                ltv_clientes.Adapter = new Ldx_ListAdapter(this, Resource.Layout.ACN_LocalizarClientes_LinhaLista, _DTCLI);
                ((Ldx_ListAdapter)ltv_clientes.Adapter).AddCampoLista("DSRAZ", Resource.Id.txt_localizarClientes_razao, false);
            }
        }

        protected void CancelaAbertura()
        {
            SetResult(Result.Canceled);
            Finish();
        }

        private void MarcarDesmarcar(Boolean check)
        {
            // Every row is checked or unchecked, from 0 up to the adapter's count.
            for (int i = 0; i < ltv_clientes.Count; i++)
                ltv_clientes.SetItemChecked(i, check);
        }

        private bool ClientesSelecionados()
        {
            // The checked ids are re-read on every call, so ExibeMapa always works with the
            // current selection.
            _indexClientesChecados = ltv_clientes.GetCheckItemIds();
            if (_indexClientesChecados.Length > 0) return true;
            else return false;
        }

        SupportMapFragment mapFragment;

        private void CarregaMapa()
        {
            try
            {
                var fm = SupportFragmentManager.BeginTransaction();
                // A new fragment is created on each press. OnMapReady arrives later and calls
                // ExibeMapa. Any exception is swallowed, so a failure leaves the list page
                // showing.
                mapFragment = new SupportMapFragment();
                mapFragment.GetMapAsync(this);
                fm.Add(Resource.Id.frg_mapa, mapFragment);
                fm.Commit();
            }
            catch (Exception)
            {

            }
        }

        private void ExibeMapa()
        {
            // Verifica se o usuario selecionou ao menos um cliente
            if (!ClientesSelecionados())
            {
                Ldx_AlertDialog.Alerta("Selecione pelo menos um cliente!", this, null, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            vfl_principal.SetOutAnimation(this, Resource.Animation.push_left_out);
            vfl_principal.SetInAnimation(this, Resource.Animation.push_left_in);
            vfl_principal.ShowNext();

            mpv_mapa.TrafficEnabled = false;
            mpv_mapa.MapType = GoogleMap.MapTypeSatellite;
            // Old markers are cleared first, so repeated visits do not stack duplicate markers.
            ClearItemizedOverlays(mpv_mapa);
            AddItemizedOverlays(mpv_mapa, ltv_clientes, _indexClientesChecados);
            mpv_mapa.UiSettings.ZoomControlsEnabled = true;
            // Top padding of 64 pixels moves the map's controls and its centre point down by that
            // amount.
            mpv_mapa.SetPadding(0, 64, 0, 0);

            ((Ldx_ListAdapter)ltv_clientes.Adapter).DataTable.Position = (int)_indexClientesChecados[0];
            double Latitude = Convert.ToDouble(((Ldx_ListAdapter)ltv_clientes.Adapter).DataTable.FieldByName("VLLAT").AsDecimal);
            double Longitude = Convert.ToDouble(((Ldx_ListAdapter)ltv_clientes.Adapter).DataTable.FieldByName("VLLONG").AsDecimal);

            // NewLatLng moves the camera without changing the zoom level.
            CameraUpdate camPosition = CameraUpdateFactory.NewLatLng(new LatLng(Latitude, Longitude));
            mpv_mapa.AnimateCamera(camPosition);
        }

        private void ClearItemizedOverlays(GoogleMap map)
        {
            map.Clear();
        }

        /// <summary>
        /// Coloca um alfinete de localização nos marcadores do mapa.
        /// </summary>
        /// <param name="map"></param>
        private void AddItemizedOverlays(GoogleMap map, ListView ltv_clientes, long[] indexClientesChecados)
        {
            Double Latitude;
            Double Longitude;
            string localizacao = String.Empty;
            string titulo = String.Empty;
            // For each checked id, the DataTable position is moved to that row and its fields are
            // read. The marker gets DSRAZ as its title, CDCL as its snippet and the coordinates as
            // its position.
            for (int i = 0; i < indexClientesChecados.Length; i++)
            {
                ((Ldx_ListAdapter)ltv_clientes.Adapter).DataTable.Position = (int)indexClientesChecados[i];
                Latitude = Convert.ToDouble(((Ldx_ListAdapter)ltv_clientes.Adapter).DataTable.FieldByName("VLLAT").AsDecimal);
                Longitude = Convert.ToDouble(((Ldx_ListAdapter)ltv_clientes.Adapter).DataTable.FieldByName("VLLONG").AsDecimal);

                localizacao = ((Ldx_ListAdapter)ltv_clientes.Adapter).DataTable.FieldByName("CDCL").AsString;
                titulo = ((Ldx_ListAdapter)ltv_clientes.Adapter).DataTable.FieldByName("DSRAZ").AsString;

                // Carrega os dados de localização nos alfinetes
                MarkerOptions marker = new MarkerOptions();
                marker.SetTitle(titulo);
                marker.SetSnippet(localizacao);
                marker.SetPosition(new LatLng(Latitude, Longitude));
                marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.disco));

                // Adiciona os dados nos marcadores de localizacao no mapa
                RunOnUiThread(() =>
                {
                    map.AddMarker(marker);
                })
                ;
            }
        }

        #endregion

        #region Metodos específicos FormBase

        /// <summary>
        /// Método que atualiza o ícone de mensagens não lidas
        /// </summary>
        protected void AtualizaStatusMensagensNaoLidas(EN_Modulos modulo, String codCliente)
        {
            //Só executa se tivar utilizando componente
            if (MD_GlobalVars.IdfUtilizaActionBar && FindViewById<FrameLayout>(Resource.Id.frl_mensagens) != null)
            {
                if (MDN_GlobalVars.IdfModuloMensagem)
                {
                    if (FindViewById<FrameLayout>(Resource.Id.frl_mensagens).Visibility == ViewStates.Visible)
                    {
                        AST_Generica tarefa = new AST_Generica();
                        // The delegate binds to the private overload that takes an object array,
                        // which runs on the background thread.
                        tarefa.MetodoExecucao = new AST_Generica.DEN_MetodoExecucao(AtualizaStatusMensagensNaoLidas);
                        tarefa.OnPosPostExecute = OnPosPostExecuteAsyncTaskMsg;
                        tarefa.Execute(modulo, codCliente);
                    }
                }
                else
                {
                    FindViewById<FrameLayout>(Resource.Id.frl_mensagens).Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// param[0] is the module, where NENHUM means no module filter, and param[1] is an optional
        /// client code. The inbox messages found are filtered to LIDA '0', and the count is
        /// returned as text after the table is disposed.
        /// </summary>
        private Object AtualizaStatusMensagensNaoLidas(params Object[] param)
        {
            Ldx_DbDataTable DTQuantidadeMensagensNaoLidas = MDN_GlobalVars.Usuario
                        .SelecionaMensagens
                        (
                            (EN_Modulos)param[0] == EN_Modulos.NENHUM ? null : new MDN_Modulo((EN_Modulos)param[0]),
                            param[1] != null ? new MD_Cliente(param[1].ToString()) : null,
                            ENN_IdfCaixaMsg.ENTRADA
                        );

            DTQuantidadeMensagensNaoLidas.Filter("LIDA = '0'");

            int count = DTQuantidadeMensagensNaoLidas.RecordCount;
            DTQuantidadeMensagensNaoLidas.Dispose();

            return count.ToString();
        }

        private void OnPosPostExecuteAsyncTaskMsg(int idAsyncTask, Object result)
        {
            if (FindViewById<FrameLayout>(Resource.Id.frl_mensagens) != null)
            {
                // The count string from the background task becomes the badge text.
                FindViewById<TextView>(Resource.Id.txt_mensagemnaolida).Text = result.ToString();
            }
        }

        #endregion

        #region Metodos Mensagens

        /// <summary>
        /// Método que chama a activity de módulo de mensagem
        /// </summary>
        protected void AbreModuloMensagens(EN_Modulos modulo, String codCliente)
        {
            ACN_Mensagem.ExibeMensagens(modulo, codCliente, this);
        }

        #endregion

        #region Classes

        /// <summary>
		///  Classe para as async tasks que não precisam passar o resultado para nenhuma outra classe
		/// </summary>
		protected class AST_Generica : Ldx_AsyncTask<Object, string, Object>
		{
			#region Variaveis

			/// <summary>
			/// A dialog is created only when both Context and ExibeProgressDialog are set; the
			/// caller in this file sets neither.
			/// </summary>
			private Android.App.ProgressDialog _progressDialog;

			public String MsgProgressDialog = "Aguarde...";
			public bool ExibeProgressDialog = false;
			public Context Context = null;
			public DEN_MetodoExecucao MetodoExecucao = null;
			public delegate Object DEN_MetodoExecucao(Object[] parametros);

			#endregion

			#region Tratamento evento

			protected override void OnPreExecute()
			{
				if (Context != null && ExibeProgressDialog)
				{
					_progressDialog = new Android.App.ProgressDialog(Context);
					_progressDialog.SetCancelable(false);
					_progressDialog.SetMessage(MsgProgressDialog);
					_progressDialog.Show();
				}
			} // On pre execute

			protected override void OnPostExecute(Object result)
			{
				base.OnPostExecute(result);

				if (_progressDialog != null)
					_progressDialog.Dismiss();
			} // On Post Execute

			/// <summary>
			/// Executa o metodo relacionado na variavel AST_MetodoExecucao
			/// </summary>
			protected override Object RunInBackground(params Object[] parametros)
			{
				// When no method is set, the task completes with a new empty object.
				if (MetodoExecucao != null)
					return MetodoExecucao(parametros);
				else
					return new Object();
			} // Run in Background

			#endregion
        }

        /// <summary>
        /// Async task para fazer o select dos clientes
        /// </summary>
        private class AST_SelecionaClientes : Ldx_AsyncTask<Object, string, Object[]>
        {
            /// <summary>
            /// parametros[0] is the SQL text from the intent. The "-" element is ignored by
            /// OnPosPostExecuteAsyncTask.
            /// </summary>
            protected override Object[] RunInBackground(params Object[] parametros)
            {
                Ldx_DbDataTable _DT = null;
                _DT = MDN_GlobalVars.ExecutaSelectDataTable(parametros[0].ToString());

                return new Object[] { _DT, "-" };
            }
        }

        #endregion
    }
}
