/*
 * Shows the current user's messages as a list, either the inbox or the outbox, optionally narrowed
 * to a module and a customer taken from the starting Intent, and lets the user open, create and
 * synchronize messages. Startup reads the extras, loads the views and starts a background query
 * through AST_Generica; its callback OnPosPostExecuteAsyncTask records which box the rows belong
 * to, binds the list and updates the empty-list text, unread count and box buttons. The
 * _caixaAtual field carries the shown box between these steps and is read again when a viewed
 * message returns and after a synchronization. Synchronization runs in the nested
 * AST_SyncronizaMensagens task, which pauses GPS collection, connects, sends and/or receives
 * envelopes, imports received ones, then reloads the current box and resumes GPS. Static helpers
 * let other screens open this activity, either when the message module flag is set or only when
 * the user may view messages and unread ones exist.
 */
namespace Visao
{
    using Android.App;
    using Android.OS;
    using System;
    using System.Landix;
    using Modelo;
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using System.Text;
    using Android.Graphics.Drawables;
    using Android.Content.PM;
    using Android.Content.Res;
    using DORTATIX;

    /// <summary>
    /// Locked to portrait; the soft keyboard is requested visible and the window pans instead of
    /// resizing when it opens.
    /// </summary>
    [Activity(
    Label = "Mensagens",
    ScreenOrientation = ScreenOrientation.Portrait,
    WindowSoftInputMode = SoftInput.StateAlwaysVisible | SoftInput.AdjustPan)]
    class ACN_Mensagem : ACN_Base
    {
        #region Atributos
        /// <summary>
        /// Module filter for the query; stays null unless the starting Intent carried a module code
        /// other than NENHUM.
        /// </summary>
        private MDN_Modulo _modulo;
        /// <summary>
        /// Customer filter for the query; stays null unless the starting Intent carried a non-empty
        /// customer code.
        /// </summary>
        private MD_Cliente _cliente;
        private ListView _lsv_mensagens;
        private MDN_Usuario _usuario;
        private TextView _txv_listaVazia;
        private Button _btnEntrada;
        private Button _btnSaida;
        /// <summary>
        /// Box currently shown; it starts at the enum's default value, so the first query in
        /// IniciaActivity uses that box, and it is only updated when a query result arrives or a
        /// viewed message returns Ok.
        /// </summary>
        private ENN_IdfCaixaMsg _caixaAtual;
        private Drawable _defaultButton;
        private ColorStateList _defaultTextColor;
        #endregion

        #region Extras
        /// <summary>
        /// Keys for the starting Intent; ObtemValorExtras and AbreAtividadeMensagem write the same
        /// keys as literals, so a change here must be made there too.
        /// </summary>
        public class Extras
        {
            public const string PARAMETRO_CLIENTE_CODIGO = "com.landix.nucleo.visao.ACN_Mensagem.PARAMETRO_CLIENTE_CODIGO";
            public const string PARAMETRO_MODULO_CODIGO = "com.landix.nucleo.visao.ACN_Mensagem.PARAMETRO_MODULO_CODIGO";
        }
        #endregion

        #region Constantes

        /// <summary>
        /// ID handed to AST_Generica and switched on in OnPosPostExecuteAsyncTask to recognise the
        /// message query result.
        /// </summary>
        private enum EN_IdAsyncTask
        {
            SELECIONA_MSGS = 0
        }

        /// <summary>
        /// Request codes for StartActivityForResult, compared in OnActivityResult.
        /// </summary>
        private enum ENN_AtividadesAssync
        {
            VisualizarMensagem = 1,
            ConfigurarConexao = 2
        }

        #endregion

        #region Ciclo de Vida

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.IniciaActivity();

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// After the message screen closes, a result of Ok switches to the outbox (for example
        /// after sending a new message); any other result keeps the current box, and the list is
        /// reloaded in both cases.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == (int)ENN_AtividadesAssync.VisualizarMensagem)
            {
                if (resultCode == Result.Ok)
                {
                    _caixaAtual = ENN_IdfCaixaMsg.SAIDA;
                }

                ExibeMensagensTela(_caixaAtual);
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }
        #endregion

        #region IDynamicMenu

        /// <summary>
        /// Options menu item IDs; Incluir has the same value as ENN_MenuContexto.Incluir.
        /// </summary>
        private enum ENN_Menu
        {
            Sincronizar = 4,
            Incluir = 8
        }
        /// <summary>
        /// Also called by the header button to fill a PopupMenu, so both menus carry the same
        /// items.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            menu.Add(0, (int)ENN_Menu.Incluir, 0, "Nova Mensagem");
            menu.Add(0, (int)ENN_Menu.Sincronizar, 1, "Sincronizar");
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            this.MenuCliqueItem(item.ItemId);
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Shared by the options menu and the header popup; Sincronizar opens the context menu so
        /// the user picks send, receive or both.
        /// </summary>
        private void MenuCliqueItem(int itemId)
        {
            switch ((ENN_Menu)itemId)
            {
            	case ENN_Menu.Incluir:
                    AbreMensagemVisualizar("");                    
                    break;
                case ENN_Menu.Sincronizar:
                    // Works only because CarregaComponentesVisuais registered _txv_listaVazia for
                    // a context menu.
                    this.OpenContextMenu(_txv_listaVazia);
                    
                    break;
            }
            
        }
        #endregion

        #region IDynamicContextMenu

        private enum ENN_MenuContexto
        {
            Incluir = 8,
            Enviar = 16,
            Ambos = 32,
            Receber = 64,
        }

        /// <summary>
        /// The three sync choices go in group 1, each with order 0.
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            menu.Add(1, (int)ENN_MenuContexto.Enviar, 0, "Enviar mensagens");
            menu.Add(1, (int)ENN_MenuContexto.Receber, 0, "Receber mensagens");
            menu.Add(1, (int)ENN_MenuContexto.Ambos, 0, "Enviar e receber mensagens");
        }

        /// <summary>
        /// Every item, matched or not, is reported as handled by returning true.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {
            switch ((ENN_MenuContexto)item.ItemId)
            {
                case ENN_MenuContexto.Enviar:
                    this.SincronizaMensagens(ENN_TipoSyncMsg.ENVIAR);
                    break;

                case ENN_MenuContexto.Receber:
                    this.SincronizaMensagens(ENN_TipoSyncMsg.RECEBER);
                    break;

                case ENN_MenuContexto.Ambos:
                    this.SincronizaMensagens(ENN_TipoSyncMsg.AMBOS);
                    break;
            
            }

            return (true);
        }

        #endregion

        /// <summary>
        /// Moves the adapter's table to the tapped row first, so FieldByName reads that row's
        /// CDMSG.
        /// </summary>
        private void _lsv_mensagens_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Ldx_DbDataTable dtMensagens = ((Ldx_ListAdapter)_lsv_mensagens.Adapter).DataTable;
            dtMensagens.Position = e.Position;

            this.AbreMensagemVisualizar(dtMensagens.FieldByName("CDMSG").AsString);
        }

        #region Importar
        /// <summary>
        /// Stops before connecting if the date/time check fails or no transmission configuration
        /// exists, showing an alert in the second case.
        /// </summary>
        private void SincronizaMensagens(ENN_TipoSyncMsg tipoSyncMsg)
        {
            // Valida se a data e hora não foram alteradas
            if (!ValidaDataHoraAlterada())
                return;

            MDN_Conexao conexao = new MDN_Conexao();
            if (!conexao.ConfiguradaSemRede())
            {
                Ldx_AlertDialog.Alerta("Configuração da transmissão não foi realizada.", this, null, true,
                    ENN_TipoAlerta.NEGATIVO);
                return;
            }
            // A new task instance per sync; the type is passed as the only parameter and read back
            // as @params[0].
            new AST_SyncronizaMensagens(conexao, this).Execute(tipoSyncMsg);
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Extras are read before the query so the module and customer filters are set, and the
        /// views are loaded before the query so its callback can reach the list and buttons.
        /// </summary>
        private void IniciaActivity()
        {
            _usuario = MDN_GlobalVars.Usuario;

            ObtemValorExtras();
            CarregaComponentesVisuais();
            this.GetTextView(Resource.Id.TelaPadrao_Cabecalho_Texto).Text = "Mensagens";
            this.GetTextView(Resource.Id.TelaPadrao_Cabecalho_Cliente).Visibility = ViewStates.Gone;

            // The header button is shown only when the action bar flag is set.
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                this.GetImageButton(Resource.Id.TelaPadrao_Cabecalho_Botao).Visibility = ViewStates.Visible;
            }

            ExibeMensagensTela(_caixaAtual);
            // Expired messages are removed after the asynchronous query has been started.
            MDN_Mensagem.RemoveMensagensExpiradas();
        }

        /// <summary>
        /// The array order module, customer, box must match the indexes read back in the worker
        /// overload below; a progress dialog is shown while it runs.
        /// </summary>
        private void SelecionaMensagens(ENN_IdfCaixaMsg caixaMsg)
        {
            new AST_Generica()
            {
                ID = (int)EN_IdAsyncTask.SELECIONA_MSGS,
                MetodoExecucao = SelecionaMensagens,
                ExibeProgressDialog = true,
                Context = this,
                OnPosPostExecute = OnPosPostExecuteAsyncTask
            }.Execute(_modulo , _cliente, caixaMsg);
        }

        /// <summary>
        /// Worker for AST_Generica: casts the three parameters back and returns the rows together
        /// with the box, so the callback knows which box the rows belong to.
        /// </summary>
        private object SelecionaMensagens(object[] param)
        {
            Ldx_DbDataTable dataTable = _usuario.SelecionaMensagens((MDN_Modulo)param[0], (MD_Cliente)param[1], (ENN_IdfCaixaMsg)param[2]);

            return new Object[] { dataTable, (ENN_IdfCaixaMsg)param[2] };
        }

        /// <summary>
        /// Callback from AST_Generica; it must be public because it is assigned as
        /// OnPosPostExecute.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            switch ((EN_IdAsyncTask)idAsyncTask)
            {
                case EN_IdAsyncTask.SELECIONA_MSGS:
                    Ldx_DbDataTable dtMensagens = (Ldx_DbDataTable)((Object[])result)[0];
                    // The current box changes here, when the result arrives, not when a box button
                    // is pressed.
                    _caixaAtual = (ENN_IdfCaixaMsg)((Object[])result)[1];

                    // With zero records the list is hidden and the empty text shown instead.
                    ExibeOcultaListaVazia(_lsv_mensagens, _txv_listaVazia, dtMensagens.RecordCount <= 0);
                    if (_caixaAtual == ENN_IdfCaixaMsg.ENTRADA)
                    {
                        _txv_listaVazia.Text = "Nenhuma mensagem na caixa de entrada";
                    }
                    else
                    {
                        _txv_listaVazia.Text = "Nenhuma mensagem na caixa de saída";
                    }
                    
                    // Conta mensagens não lidas
                    if (_caixaAtual == ENN_IdfCaixaMsg.ENTRADA)
                    {
                        // The unread count is refreshed only for the inbox; showing the outbox
                        // leaves the entry button label as it was last set.
                        this.ContaNaoLidas(dtMensagens);
                    }

                    SetAdapterListaMensagens(dtMensagens, _caixaAtual);
                    
                    // Disables the button of the box being shown and enables the other one.
                    ConfiguraBotoes(_caixaAtual == ENN_IdfCaixaMsg.ENTRADA);

                    break;
            }
        }

        private void ExibeMensagensTela(ENN_IdfCaixaMsg caixaMsg)
        {
            this.SelecionaMensagens(caixaMsg);
        }

        private void ConfiguraBotoes(bool entrada)
        {
            _btnEntrada.Enabled = !entrada;
            _btnSaida.Enabled = entrada;
        }

        /// <summary>
        /// Counts rows whose LIDA is '0'; an empty result counts as zero. For example three unread
        /// rows give the label Entrada(3), zero gives Entrada.
        /// </summary>
        private void ContaNaoLidas(Ldx_DbDataTable dtMensagens)
        {
            object naoLidas = dtMensagens.Compute(" COUNT(LIDA) ", " LIDA = '0' ");
            int pos = 0;
            if (naoLidas.ToString() != "")
            {
                pos = Int32.Parse(naoLidas.ToString());
            }

            // Resets the table's filter to empty before the table is bound to the list.
            dtMensagens.Filter("");

            if (pos > 0)
            {
                _btnEntrada.Text = "Entrada(" + pos + ")";
            }
            else
            {
                _btnEntrada.Text = "Entrada";
            }
        }

        /// <summary>
        /// Inbox rows show the sender column DE and outbox rows the recipient column PARA, both
        /// with DTMSG as date and time and DSASST as subject.
        /// </summary>
        private void SetAdapterListaMensagens(Ldx_DbDataTable dtMensagens, ENN_IdfCaixaMsg caixaMsg)
        {
            Ldx_ListAdapter adapter = new Ldx_ListAdapter(this, Resource.Layout.ACN_Mensagem_Item, dtMensagens);

            if (caixaMsg == ENN_IdfCaixaMsg.ENTRADA)
            {
                adapter.AddCampoLista("DE", Resource.Id.AtividadeMensagemListItem_Usuario, false);
                adapter.AddCampoLista("DTMSG", Resource.Id.AtividadeMensagemListItem_Data,
                    "", Ldx_ListAdapterField.ENB_Format.DATE_TIME, 0, false);
            }
            else
            {
                adapter.AddCampoLista("PARA", Resource.Id.AtividadeMensagemListItem_Usuario, false);
                adapter.AddCampoLista("DTMSG", Resource.Id.AtividadeMensagemListItem_Data,
                    "", Ldx_ListAdapterField.ENB_Format.DATE_TIME, 0, false);
            }

            adapter.AddCampoLista("DSASST", Resource.Id.AtividadeMensagemListItem_Assunto, false);
            // Called for each row to set the attachment and read icons and, in the outbox, the
            // recipient text.
            adapter.Customize = Customize;

            _lsv_mensagens.Adapter = adapter;
        }

        /// <summary>
        /// ANEXO equal to "1" shows the clip icon, anything else clears it; LIDA equal to "1" shows
        /// the orange icon, anything else the green one.
        /// </summary>
        private void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            ImageView anexo = (ImageView)view.FindViewById(Resource.Id.AtividadeMensagemListItem_imgAnexo);
            ImageView lida = (ImageView)view.FindViewById(Resource.Id.AtividadeMensagemListItem_imgLida);

            if (dataTable.FieldByName("ANEXO").AsString == "1")
            {
                anexo.SetImageDrawable(this.Resources.GetDrawable(Resource.Drawable.clip));
            }
            else
            {
                anexo.SetImageDrawable(null);
            }

            if (dataTable.FieldByName("LIDA").AsString == "1")
			{
				lida.SetImageDrawable(this.Resources.GetDrawable(Resource.Drawable.ico_laranja));
            }
            else
            {
                lida.SetImageDrawable(this.Resources.GetDrawable(Resource.Drawable.ico_verde));
            }

            // Relies on _caixaAtual having been set by the callback before the adapter was bound;
            // in the outbox each row loads its message by CDMSG to build the recipient text,
            // replacing the PARA value.
            if (_caixaAtual == ENN_IdfCaixaMsg.SAIDA)
            {
                MDN_Mensagem msg = new MDN_Mensagem(dataTable.FieldByName("CDMSG").AsString);
                StringBuilder listaUsuarios = new StringBuilder();

                if (msg.ListaUsuarios.Count > 0)
                {
                    foreach (MDN_MensagemUsuario usu in msg.ListaUsuarios.ToArray())
                    {
                        listaUsuarios.Append(usu.Usuario.Nome).Append(";");
                    }
                }

                ((TextView)view.FindViewById(Resource.Id.AtividadeMensagemListItem_Usuario)).Text = msg.ListaUsuariosDestinatarios(false);

            }
        }

        /// <summary>
        /// Sets the layout, then looks up the views and wires the button, list and header events.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACN_Mensagem);

            _btnEntrada = FindViewById<Button>(Resource.Id.AtividadeMensagem_btnEntrada);
            _btnSaida = FindViewById<Button>(Resource.Id.AtividadeMensagem_btnSaida);
            _lsv_mensagens = FindViewById<ListView>(Resource.Id.AtividadeMensagem_ListView);
            _txv_listaVazia = FindViewById<TextView>(Resource.Id.AtividadeMensagem_txvListaVazia);

            _defaultButton = _btnEntrada.Background;
            _defaultTextColor = _btnEntrada.TextColors;

            // Box buttons only start a query; the box actually changes when its result comes back.
            _btnEntrada.Click += delegate
            {
                this.ExibeMensagensTela(ENN_IdfCaixaMsg.ENTRADA);
            };

            _btnSaida.Click += delegate
            {
                this.ExibeMensagensTela(ENN_IdfCaixaMsg.SAIDA);
            };

            _lsv_mensagens.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(
                _lsv_mensagens_ItemClick);

            bool exibeMenuActionBar = false;
            if (MD_GlobalVars.IdfUtilizaActionBar || exibeMenuActionBar)
            {
                this.GetImageButton(Resource.Id.TelaPadrao_Cabecalho_Botao).Visibility = ViewStates.Visible;
                this.GetImageButton(Resource.Id.TelaPadrao_Cabecalho_Botao).Click += delegate
                {
                    // From Honeycomb on, a popup anchored to the header button is filled by
                    // OnCreateOptionsMenu and its clicks go through MenuCliqueItem; older versions
                    // open the options panel.
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
                    {
                        PopupMenu menu = new PopupMenu(this, this.GetImageButton(Resource.Id.TelaPadrao_Cabecalho_Botao));
                        this.OnCreateOptionsMenu(menu.Menu);

                        menu.MenuItemClick += (s1, arg1) =>
                        {
                            MenuCliqueItem(arg1.Item.ItemId);
                        };
                        menu.Show();
                    }
                    else
                    {
                        this.Window.OpenPanel(0, null);
                    }
                };
            }

            // Needed so the Sincronizar option can open the send/receive context menu on this
            // view.
            RegisterForContextMenu(_txv_listaVazia);
        }

        /// <summary>
        /// An empty code is passed for a new message; the screen is opened for a result so
        /// OnActivityResult can reload the list.
        /// </summary>
        private void AbreMensagemVisualizar(string codigoMensagem)
        {
            Intent itt = new Intent(this, typeof(ACN_MensagemVisualizar));
            itt.PutExtra("com.landix.nucleo.visao.ACN_MensagemVisualizar.PARAMETRO_MENSAGEM_CODIGO", codigoMensagem);
            StartActivityForResult(itt, (int)ENN_AtividadesAssync.VisualizarMensagem);
        }

        /// <summary>
        /// A missing module extra reads as -1; the module is created only when the value differs
        /// from NENHUM, and the customer only for a non-empty code.
        /// </summary>
        private void ObtemValorExtras()
        {
            string cliCodigo = this.Intent.GetStringExtra("com.landix.nucleo.visao.ACN_Mensagem.PARAMETRO_CLIENTE_CODIGO");
            EN_Modulos modCodigo = (EN_Modulos)this.Intent.GetIntExtra("com.landix.nucleo.visao.ACN_Mensagem.PARAMETRO_MODULO_CODIGO", -1);

            if (cliCodigo != null && cliCodigo.Length > 0)
                _cliente = new MD_Cliente(cliCodigo);

            if (modCodigo != EN_Modulos.NENHUM)
                _modulo = new MDN_Modulo(modCodigo);
        }

        /// <summary>
        /// Opens the screen only when the global message module flag is set.
        /// </summary>
        public static void ExibeMensagens(EN_Modulos modulo, string codigoCliente, Android.Content.Context contextoAtual)
        {
            if (MDN_GlobalVars.IdfModuloMensagem)
            {
                AbreAtividadeMensagem(modulo, codigoCliente, contextoAtual);
            }
        }

        /// <summary>
        /// Opens the screen only when the user's profile has the View right on the MENSAGENS module
        /// and unread messages exist for the given module and customer; an empty customer code
        /// checks with a null customer.
        /// </summary>
        public static void ExibeMensagensSeNecessario(EN_Modulos modulo, string codigoCliente, Android.Content.Context contextoAtual)
        {
            MDN_Direitos direitosMsg = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.MENSAGENS));
            MD_Cliente cliente = null;
            if (codigoCliente != null && codigoCliente.Length > 0)
            {
                cliente = new MD_Cliente(codigoCliente);
            }
            if (direitosMsg.View
                && MDN_GlobalVars.Usuario.ExisteMensagemNLidas(new MDN_Modulo(modulo), cliente))
            {
                AbreAtividadeMensagem(modulo, codigoCliente, contextoAtual);
            }
        }

        /// <summary>
        /// Adds each extra only when it carries a value, matching the checks in ObtemValorExtras.
        /// </summary>
        private static void AbreAtividadeMensagem(EN_Modulos modulo, string codigoCliente, Android.Content.Context contextoAtual)
        {
            Intent itt;
            itt = new Intent(contextoAtual, typeof(ACN_Mensagem));
            if (modulo != EN_Modulos.NENHUM)
                itt.PutExtra("com.landix.nucleo.visao.ACN_Mensagem.PARAMETRO_MODULO_CODIGO", (int)modulo);
            if (codigoCliente != null && codigoCliente.Length > 0)
                itt.PutExtra("com.landix.nucleo.visao.ACN_Mensagem.PARAMETRO_CLIENTE_CODIGO", codigoCliente);
            contextoAtual.StartActivity(itt);
        }
        #endregion

        #region AsyncTasks
        /// <summary>
        /// Takes the sync type as input, reports progress as text and returns the summary text
        /// shown at the end.
        /// </summary>
        private class AST_SyncronizaMensagens : Ldx_AsyncTask<ENN_TipoSyncMsg, string, string>
        {
            DIN_GaugeTransmissao 
                _processamento;

            MDN_Conexao 
                _conexao;

            ACN_Mensagem               
                _contexto;

            public AST_SyncronizaMensagens(MDN_Conexao conexao, ACN_Mensagem contexto)
            {
                this._conexao = conexao;
                this._contexto = contexto;
            }

            /// <summary>
            /// The gauge dialog cannot be cancelled by back or outside touches while the
            /// transmission runs.
            /// </summary>
            protected override void OnPreExecute()
            {
                _processamento = new DIN_GaugeTransmissao(this._contexto, _conexao,
                    "Módulo de Mensagens");
                _processamento.SetCancelable(false);
                _processamento.SetCanceledOnTouchOutside(false);
                _processamento.Show();
            }

            /// <summary>
            /// Each PublishProgress text becomes the gauge status line.
            /// </summary>
            protected override void OnProgressUpdate(string valor)
            {
                _processamento.SetTextStatus(valor);
            }

            /// <summary>
            /// Runs GPS pause, connect, send and/or receive, disconnect and import in that order,
            /// building the summary text as it goes.
            /// </summary>
            protected override string RunInBackground(ENN_TipoSyncMsg[] @params)
            {
                ENN_TipoSyncMsg tipoSyncMsg = @params[0];

                string mensagemErro = "";

                // ENCERRA A COLETA GPS PARA LIBERAR A PORTA COM/COM2
                if (Modelo.MD_GlobalVars.coletaGPS != null && !Modelo.MD_GlobalVars.coletaGPS.EstaPausado())
                {
                    // Polls once a second until the GPS collection reports paused, then finalizes
                    // it and waits two more seconds before connecting.
                    PublishProgress("Pausando a coleta GPS");
                    Modelo.MD_GlobalVars.coletaGPS.PausarControle();
                    while (!Modelo.MD_GlobalVars.coletaGPS.EstaPausado())
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    Modelo.MD_GlobalVars.coletaGPS.FinalizaControleGPS();
                    System.Threading.Thread.Sleep(2000);
                }

                // Conecta ao LMMS
                PublishProgress("Conectando ao LMMS");
                // On login failure the error text becomes the result; OnPostExecute still shows
                // it, reloads the list and resumes GPS.
                if (!_processamento.ConectarLogarLMMS(ref mensagemErro))
                {
                    PublishProgress(mensagemErro);
                    return mensagemErro;
                }

                string resultDescricao = "";

                int arquivosRecebidos = 0;
                int qtdEnviados = 0;
                int qtdParaEnviar = 0;

                // Sending runs for ENVIAR and AMBOS; with AMBOS a blank line separates it from the
                // receive section.
                if (tipoSyncMsg == ENN_TipoSyncMsg.ENVIAR || tipoSyncMsg == ENN_TipoSyncMsg.AMBOS)
                {
                    PublishProgress("Enviando mensagens...");
                    resultDescricao += "[Envio de mensagens]:\n";

                    if (this.enviaEnvelopesPOBOX(ref mensagemErro,
                        ref qtdParaEnviar, ref qtdEnviados))
                    {
                        if (qtdEnviados > 0)
                        {
                            resultDescricao += "Mensagens enviadas com sucesso.";
                        }
                        else
                        {
                            resultDescricao += "Não haviam mensagens para serem enviadas.";
                        }

                        if (tipoSyncMsg == ENN_TipoSyncMsg.AMBOS)
                        {
                            resultDescricao += "\n\n";
                        }
                    }
                    else
                    {
                        // The counters are filled by reference even on failure; for example 2 sent
                        // of 5 adds "porém foram enviadas 2/5 com sucesso."
                        resultDescricao += "Houve falha ao enviar as mensagens" +
                            (qtdEnviados > 0 ? ", porém foram enviadas " + qtdEnviados.ToString() +
                            "/" + qtdParaEnviar.ToString() + " com sucesso." : ".") + "\n\n";
                    }
                }

                // Receiving runs for RECEBER and AMBOS.
                if (tipoSyncMsg == ENN_TipoSyncMsg.AMBOS || tipoSyncMsg == ENN_TipoSyncMsg.RECEBER)
                {
                    PublishProgress("Recebendo mensagens...");
                    resultDescricao += "[Recebimento de mensagens]:\n";

                    if (this.recebeEnvelopesPOBOX(ref mensagemErro, ref arquivosRecebidos))
                    {
                        if (arquivosRecebidos > 0)
                        {
                            resultDescricao += "Os envelopes foram recebidos com sucesso.";
                        }
                        else
                        {
                            resultDescricao += "Não haviam mensagens para seu usuário. ";
                        }

                    }
                    else
                    {
                        // On failure the partial count, when above zero, and the error text from
                        // the transmission are appended.
                        resultDescricao += "Houve falha no recebimento dos envelopes" +
                            (arquivosRecebidos > 0 ? ", porém foram recebidos " + arquivosRecebidos.ToString() + " corretamente. " : ".") +
                            "\n " + mensagemErro;
                    }
                }

                // Disconnects before importing, so the import works only on files already
                // downloaded.
                _processamento.DesconectarDeslogarLMMS();

                // Importação automática de envelopes recebidos
                if (arquivosRecebidos > 0)
                {
                    PublishProgress("Importando envelopes recebidos...");
                    // Loads the received envelope headers into the database from DirEnviados; a
                    // failure is only shown as progress and does not change the returned summary.
                    if (!MDN_Envelope.CarregarCabecalhosParaBanco(MDN_Diretorios.DirEnviados))
                    {
                        PublishProgress("Não foi possível importar todos os envelopes recebidos.");
                    }
                }

                return resultDescricao;
            }

            /// <summary>
            /// Closes the gauge, shows the summary, reloads the box last shown and resumes GPS
            /// whenever a collector exists, whether or not this task paused it.
            /// </summary>
            protected override void OnPostExecute(string mensagemFinal)
            {
                _processamento.Dismiss();
                this._contexto.ExibeDialogInformacao(mensagemFinal, false);
                this._contexto.ExibeMensagensTela(_contexto._caixaAtual);

                // Reinicia a coleta GPS
                if (Modelo.MD_GlobalVars.coletaGPS != null)
                {
                    Modelo.MD_GlobalVars.coletaGPS.ContinuarControle();
                }
            }

            #region métodos auxiliares de comunicação

            /// <summary>
            /// Downloads envelopes; the count is set by reference and used in the partial-failure
            /// text.
            /// </summary>
            private bool recebeEnvelopesPOBOX(ref string retornoErro, ref int totalEnvelopesBaixados)
            {
                return _processamento.BaixarEnvelopesLMMS(ref retornoErro, ref totalEnvelopesBaixados);
            }

            /// <summary>
            /// Sends envelopes; both counts are set by reference and used in the summary text.
            /// </summary>
            private bool enviaEnvelopesPOBOX(ref string retornoErro, ref int totalEnvelopesParaEnviar, ref int totalEnvelopesEnviados)
            {
                return (_processamento.EnviarEnvelopesLMMS(ref retornoErro, ref totalEnvelopesParaEnviar, ref totalEnvelopesEnviados));
            }
            #endregion
        }
        #endregion


    }
}
