/*
 * Runs the customer service panel for one client. It loads the client named in the launching
 * intent, fills a grid with module buttons filtered by profile rights and parameters, and hands a
 * result back to the caller when it closes. Opening an order is a long chain of private steps:
 * each step either calls the next one, or shows a dialog, dismisses the shared progress dialog and
 * returns, so that the dialog's callback resumes the chain. Background tasks report through
 * OnPosPostExecuteAsyncTask, keyed by EN_IdAsyncTask, and child screens report through
 * ProcessaActivityResult, keyed by EN_RequestCode. GPS reading shares the global location manager
 * in MD_GlobalVars, which this activity starts, polls and releases around the steps that need
 * coordinates.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using System;
using System.Landix;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Views;
using Modelo;
using Android.Content;
using Android.Locations;
using DORTATIX;

using JavaSystem = Java.Lang.JavaSystem;

namespace Visao
{
    /// <summary>
    /// Portrait is forced and orientation and screen-size changes are declared as handled, so a
    /// rotation does not recreate the activity. That matters because the order chain keeps its
    /// state in instance fields such as dialog, _numNotaFiscal and _cliente.
    /// </summary>
    [Activity(Label = "Painel de Atendimento ao Cliente", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_PAC : ACN_Base, ILocationListener
    {
        /// <summary>
        /// Client code. It is read from the launching intent at start, and it is written back in
        /// the results for back press, finished order, recorded no-sale reason and maintenance
        /// exit.
        /// </summary>
        public const string INTENT_ES_COD_CLIENTE = "com.landix.flex.AC_PAC.INTENT_ES_COD_CLIENTE";
        /// <summary>
        /// Output flag that asks the caller to reload its client list. It is set after a client
        /// deletion or edit, after the generated-upload screen returns, and after a finished order
        /// when no daily upload records remain pending.
        /// </summary>
        public const string INTENT_S_IDF_LISTA = "com.landix.flex.AC_PAC.INTENT_S_IDF_LISTA";
        public const string BUNDLE_IDF_LISTA = "com.landix.flex.AC_PAC.BUNDLE_IDF_LISTA";
        /// <summary>
        /// Route code read into codRoteiro at start. It is forwarded to the validation task, to the
        /// no-sale-reason check and to the order header.
        /// </summary>
        public const string INTENT_E_COD_ROTEIRO = "com.landix.flex.AC_PAC.INTENT_ES_COD_ROTEIRO";

        /// <summary>
        /// Gates the unread-message refresh in OnResume. Android delivers OnActivityResult before
        /// OnResume, so a result handler that clears this flag suppresses the refresh that
        /// immediately follows it. The flag stays cleared until a later result sets it to true
        /// again.
        /// </summary>
        private bool _idfAtualizaMsg = true;
        /// <summary>
        /// Route code taken from the intent in IniciaActivity. The validation task and the
        /// no-sale-reason check receive it unchanged.
        /// </summary>
        private string codRoteiro = "";
        private GridView gdv_botoes;
        /// <summary>
        /// Loaded once in IniciaActivity and rebuilt only when a client edit returns Ok. Every
        /// module screen opened from here receives its Codigo.
        /// </summary>
        private MD_Cliente _cliente;
        /// <summary>
        /// Becomes true after actions that change what the caller's client list shows.
        /// OnBackPressed returns it as INTENT_S_IDF_LISTA.
        /// </summary>
        private bool _idfRecarregaListaCliente;
        /// <summary>
        /// Fiscal number of a copied order. While it is non-empty, the chain opens a new order even
        /// for a client that already has orders, and the header receives it. It is cleared when a
        /// header returns Ok.
        /// </summary>
        private string _numNotaFiscal = "";
        /// <summary>
        /// Shared progress dialog for the order chain. Every step that stops for user input
        /// dismisses it and sets it to null. Steps that resume create a new one when it is null, so
        /// the null check is the only sign of whether one is showing.
        /// </summary>
        private ProgressDialog dialog;

        /// <summary>
        /// IDs given to background tasks so the completion handler knows which task finished.
        /// VALIDA_ABERTURA_SERIE1 must remain 0: AST_ValidaAberturaPedido runs its first validation
        /// pass only for ID 0, and any other ID runs the second pass.
        /// </summary>
        private enum EN_IdAsyncTask
        {
            VALIDA_ABERTURA_SERIE1 = 0,
            VALIDA_ABERTURA_SERIE2_PAC = 1,
            VALIDA_ABERTURA_SERIE2_MANUTENCAO = 2,
            /// <summary>
            /// The sync task returns a summary string rather than an EN_ResultAsyncTask, and the
            /// completion handler shows that string as is.
            /// </summary>
            SINC_MSG = 3,
            /// <summary>
            /// Each COLETA_GPS_* task returns object[] { ok }. The five flow IDs continue to a
            /// screen or to the header. The two survey IDs only release GPS updates when they
            /// finish.
            /// </summary>
            COLETA_GPS_CABECALHO_PAC = 4,
            COLETA_GPS_CABECALHO_MANUTENCAO = 5,
            COLETA_GPS_MOTIVO_N_VENDA = 6,
            COLETA_GPS_LEV_ESTOQUE = 7,
            COLETA_GPS_PESQ_PRECO = 8,
            COLETA_GPS_PESQ_PAC = 9,
            COLETA_GPS_PESQ_PEDIDO = 10,
        }

        /// <summary>
        /// Outcome of AST_ValidaAberturaPedido. SUCESSO continues the chain. After the first pass,
        /// the two pendency values open the group pendency screen. CANCELA matches no branch in the
        /// completion handler, so the chain ends silently.
        /// </summary>
        private enum EN_ResultAsyncTask
        {
            SUCESSO = 0,
            ABRE_PENDENCIA_BLOQUEIO = 1,
            ABRE_PENDENCIA_TITULOS = 2,
            CANCELA = 3,
        }

        /// <summary>
        /// Request codes for child screens. ProcessaActivityResult compares the int it receives
        /// against these values and casts the GPS codes back to this enum, so each value must stay
        /// unique.
        /// </summary>
        private enum EN_RequestCode
        {
            CABECALHO_PAC = 0,
            MANUTENCAO_PEDIDOS = 1,
            PEDIDO = 2,
            CADASTRO_CLIENTE = 3,
            MOTIVO_N_VENDA = 4,
            CABECALHO_MANUTENCAO = 5,
            PENDENCIA_GRUPO = 6,
            DESCARGA_DSC_PENDENTE = 7,
            DESCARGA_DSC_GERAR = 8,
            CONFIG_BACKUP = 9,
            /// <summary>
            /// The INICIA_GPS_* codes mark a trip to the system location settings. On return,
            /// collection is retried for the same flow. The two survey codes have no branch in
            /// ProcessaActivityResult, so returning under them does not retry.
            /// </summary>
            INICIA_GPS_CABECALHO_PAC = 10,
            INICIA_GPS_CABECALHO_MANUTENCAO = 11,
            INICIA_GPS_MOTIVO_N_VENDA = 12,
            INICIA_GPS_LEV_ESTOQUE = 13,
            INICIA_GPS_PESQ_PRECO = 14,
            INICIA_GPS_PESQUISA_PAC = 15,
            INICIA_GPS_PESQUISA_PEDIDO = 16,
            PESQUISA_PAC = 17,
            PESQUISA_PEDIDO = 18,
            /// <summary>
            /// Client edit opened from inside the order chain. Whatever the edit screen returns,
            /// the header for the matching flow (new order or maintenance) opens next.
            /// </summary>
            CADASTRO_CLIENTE_PEDIDO_PAC = 19,
            CADASTRO_CLIENTE_PEDIDO_MNT = 20,
            COPIAR_PEDIDO = 21,
            /// <summary>
            /// Settings trip taken when the profile blocks orders while GPS is off. On return, the
            /// manager is released and the GPS-on check runs again from the start.
            /// </summary>
            INICIA_GPS_IDGPS = 22,
        }

        /// <summary>
        /// All setup happens in IniciaActivity, after the base class has finished its own creation.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        /// <summary>
        /// Replaces the default back behaviour. It closes any progress dialog still attached, then
        /// returns Ok with the client code and the reload flag so the caller can refresh its list.
        /// </summary>
        public override void OnBackPressed()
        {
            if (dialog != null)
            {
                dialog.Dismiss();
                dialog = null;
            }
            Intent intent = new Intent();
            intent.PutExtra(AC_PAC.INTENT_ES_COD_CLIENTE, _cliente.Codigo);
            intent.PutExtra(AC_PAC.INTENT_S_IDF_LISTA, _idfRecarregaListaCliente);
            this.SetResult(Android.App.Result.Ok, intent);
            this.Finish();
        }

        #region Eventos

        /// <summary>
        /// Entry point of the order-opening chain, bound to the order layout in
        /// CarregaComponentesVisuais. An Ok result from the copy-order screen re-enters the chain
        /// at this same first gate.
        /// </summary>
        private void btn_pedido_Click(object sender, EventArgs e)
        {
            ValidaSelecaoProdutosInicializacao();
        }

        /// <summary>
        /// All routing lives in ProcessaActivityResult.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Refreshes the unread-message indicator on every resume unless a result handler has just
        /// cleared _idfAtualizaMsg. The client code comes from the original intent, not from
        /// _cliente.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (this._idfAtualizaMsg)
                this.AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, base.Intent.GetStringExtra(AC_PAC.INTENT_ES_COD_CLIENTE));
        }

        /// <summary>
        /// Closes the chain's progress dialog when the screen is hidden, so it does not stay
        /// attached to a stopped activity. Steps that resume later create a new dialog because the
        /// field is null.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            if (dialog != null)
            {
                dialog.Dismiss();
                dialog = null;
            }
        }

        /// <summary>
        /// Grid button for the optional survey. It uses PESQUISA_PAC, which ProcessaActivityResult
        /// does not handle, so finishing this survey never resumes the order chain.
        /// </summary>
        private void btn_pesquisar_Click(object sender, EventArgs e)
        {
            AbrePesquisar(EN_RequestCode.PESQUISA_PAC);
        }

        private void btn_historicoEvento_Click(object sender, EventArgs e)
        {
            AbreHistoricoEventos();
        }
        #endregion

        #region Inicia Activity

        /// <summary>
        /// Builds the layout and the buttons before loading the client, since neither depends on
        /// it. An empty client shows an alert whose OK cancels the opening through the base class.
        /// Otherwise the module use is logged and the title shows the company name. The order count
        /// is shown in both cases.
        /// </summary>
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();
            CarregaBotoes();

            _cliente = new MD_Cliente(base.Intent.GetStringExtra(AC_PAC.INTENT_ES_COD_CLIENTE));
            this.codRoteiro = base.Intent.GetStringExtra(AC_PAC.INTENT_E_COD_ROTEIRO);
            if (_cliente.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente selecionado!", this, (sender, e) => { CancelaAbertura(); }, false, ENN_TipoAlerta.NENHUM);
            }
            else
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.CLIENTES, ENN_AcaoDireito.EXECUTAR, "PAC CLIENTE: " + _cliente.Codigo);
                this.GetTextView(Resource.Id.tv_subTitulo).Text = "Painel de Atendimento ao Cliente";
                this.GetTextView(Resource.Id.tv_titulo).Text = _cliente.RazaoSocial;
            }
            AtualizaQtdePedido();
        }

        /// <summary>
        /// Must run before any view lookup, because it sets the content view. The message button
        /// passes the intent's client code, as OnResume does.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.layout_pac);

            gdv_botoes = FindViewById<GridView>(Resource.Id.gdv_botoes);

            // The whole order layout serves as the button that starts opening an order.
            GetLinearLayout(Resource.Id.ln_btnPedido).Click += new EventHandler(btn_pedido_Click);

            GetFrameLayout(Resource.Id.fl_btnMensagem).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.imgBtnMensagem).Click += (s, e) => 
            { 
                AbreModuloMensagens(EN_Modulos.NENHUM, Intent.GetStringExtra(INTENT_ES_COD_CLIENTE)); 
            };

            AddDisposable(gdv_botoes);
        }

        /// <summary>
        /// Buttons appear in the grid in the order they are added here, so moving a block moves its
        /// button. Each module needs View rights for the user's profile, and some also need a
        /// global or profile parameter. The adapter is attached only after all buttons are added.
        /// </summary>
        private void CarregaBotoes()
        {
            // Masks the size bits of Android's screen layout value. Small (1) and normal (2)
            // screens get three columns; other sizes keep whatever column count the grid already
            // had.
            if (((int)this.Resources.Configuration.ScreenLayout & 15) == 1 || ((int)this.Resources.Configuration.ScreenLayout & 15) == 2)
                gdv_botoes.SetNumColumns(3);

            Ldx_ButtonsAdapter adapter = new Ldx_ButtonsAdapter(this, Resource.Layout.linha_botao, Resource.Id.ln_linha_botao, Resource.Id.tv_botao);
            adapter.Clear();

            // Copy is offered only when there are orders to copy. It needs no rights check.
            if (MD_Cliente.ExistePedidosParaCopiar())
                adapter.AddButton(Resource.Drawable.pac_36, this.GetString(Resource.String.modulo_copiar_pedido), new EventHandler(delegate { this.AbreCopiarPedido(); }));
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.MOTIVO_NAO_VENDA))).View)
                adapter.AddButton(Resource.Drawable.pac_40, this.GetString(Resource.String.modulo_motivoNaoVenda), new EventHandler(delegate { this.AbreMotivoNaoVenda(); }));
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.SITUACAO_CLIENTE))).View)
                adapter.AddButton(Resource.Drawable.pac_42, this.GetString(Resource.String.modulo_situacaoCliente), new EventHandler(delegate { this.AbreSituacaoCliente(); }));
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_CLIENTE))).View)
                adapter.AddButton(Resource.Drawable.pac_31, GetString(Resource.String.modulo_cadastroCliente), new EventHandler(delegate { this.AbreCadastroCliente(); }));
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.DIA_VISITA))).View)
                adapter.AddButton(Resource.Drawable.pac_37, this.GetString(Resource.String.modulo_diaVisita), new EventHandler(delegate { this.AbreDiasVisita(); }));
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.LEVANTAR_ESTOQUE))).View)
                adapter.AddButton(Resource.Drawable.pac_39, this.GetString(Resource.String.modulo_LevantarEstoque), new EventHandler(delegate { this.AbreLevantarEstoque(); }));
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.PESQUISA_PRECOS))).View)
                adapter.AddButton(Resource.Drawable.pac_34, this.GetString(Resource.String.modulo_tabelaPreco), new EventHandler(delegate { this.AbrePesquisaPrecos(); }));
            // Price and stock lookup also requires the profile's price-table type to be "0".
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONSULTAR_PRECO_ESTOQUE))).View && MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "0")
                adapter.AddButton(Resource.Drawable.pac_33, this.GetString(Resource.String.modulo_consult_preco_estoque), new EventHandler(delegate { this.AbreConsultaPrecoEstoque(); }));
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_CONTATOS))).View)
                adapter.AddButton(Resource.Drawable.pac_35, this.GetString(Resource.String.modulo_cadastroContatos), new EventHandler(delegate { this.AbreContatos(); }));
            // The address list needs the global address-table flag in addition to the module
            // right.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabEndereco && (new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_ENDERECO))).View)
                adapter.AddButton(Resource.Drawable.pac_32, this.GetString(Resource.String.modulo_enderecos_cliente), new EventHandler(delegate { this.AbreEnderecos(); }));
            // The survey button also needs the global survey flag. Its handler checks the sample
            // and the route before opening anything.
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.PESQUISA_SURVEY))).View && MDN_GlobalVars.ParametrosGlobais.IdfPesquisa)
                adapter.AddButton(Resource.Drawable.pac_pesquisa, this.GetString(Resource.String.modulo_pesquisa), new EventHandler(btn_pesquisar_Click));
            if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.HISTORICO_EVENTO_CLIENTE))).View)
                adapter.AddButton(Resource.Drawable.pac_38, this.GetString(Resource.String.btn_historicoEvento), new EventHandler(btn_historicoEvento_Click));

            gdv_botoes.Adapter = adapter;
        }

        /// <summary>
        /// Shows how many orders the client has in maintenance. It runs at start, after a finished
        /// order returns, and after the maintenance list is cancelled.
        /// </summary>
        private void AtualizaQtdePedido()
        {
            this.GetTextView(Resource.Id.tv_qtdePedido).Text = _cliente.QtdePedidosManutencao().ToString();
        }
        #endregion

        #region Inicia Pedido/Manutenção

        /// <summary>
        /// First gate of the chain. While the startup product listing is still running (a global
        /// flag), ordering is refused with an alert and nothing else happens, so the user must tap
        /// again later.
        /// </summary>
        private void ValidaSelecaoProdutosInicializacao()
        {
            if (MD_GlobalVars.IdfSelecionandoProdutosInicializacao)
            {
                Ldx_AlertDialog.Alerta("A execução inicial de listagem de produtos está em andamento!\n Aguarde alguns segundos para iniciar o pedido.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            ValidaBackupAbertura();
        }

        /// <summary>
        /// A backup directory is required because the first validation pass backs up the database.
        /// A blank setting and a missing directory both offer the backup setup screen. Declining
        /// shows a toast and ends the chain.
        /// </summary>
        private void ValidaBackupAbertura()
        {
            string dirBackup = MDN_Diretorios.DirBackupBD;
            if (dirBackup.Trim().Length <= 0)
            {
                Ldx_AlertDialog.Confirmar("Não é possível abrir pedido sem diretório de backup configurado!\n\nDeseja configurar o diretório de backup agora?", this, delegate(object sender, System.EventArgs e) { AbreConfigurarBackup(); }, delegate(object sender, System.EventArgs e) { ShowToast("Abertura cancelada!", ToastLength.Short); }, false);
                return;
            }

            if (!Ldx_Diretorio.Existe(dirBackup.Trim()))
            {
                Ldx_AlertDialog.Confirmar("O diretório para o backup de dados não existe.\n\nDeseja criá-lo?", this, delegate(object sender, System.EventArgs e) { AbreConfigurarBackup(); }, delegate(object sender, System.EventArgs e) { ShowToast("Abertura cancelada!", ToastLength.Short); }, false);
                return;
            }

            IniciaAberturaPedido();
        }

        /// <summary>
        /// An Ok result restarts the chain at IniciaAberturaPedido, which skips the directory
        /// checks here. Any other result shows a cancellation toast.
        /// </summary>
        private void AbreConfigurarBackup()
        {
            StartActivityForResult(typeof(ACN_Backup), (int)EN_RequestCode.CONFIG_BACKUP);
        }

        /// <summary>
        /// Shows the shared progress dialog before the checks run.
        /// </summary>
        private void IniciaAberturaPedido()
        {
            dialog = new ProgressDialog(this);
            this.dialog.SetCancelable(false);
            this.dialog.SetMessage("Aguarde...");
            this.dialog.Show();

            // The date/time and load-validity check comes from the base class. On failure the
            // dialog is closed and the chain ends here.
            if (!ValidaDataHoraAlteradaValidadeCarga())
            {
                if (dialog != null)
                {
                    dialog.Dismiss();
                    dialog = null;
                }
                return;
            }

            // A no-sale reason that has not been uploaded blocks the order. Yes deletes it and
            // continues. The negative callback is null, so declining ends the chain.
            MD_MotivoNaoVenda _motivoNaoVenda = new MD_MotivoNaoVenda((_cliente.MotivoNaoVendaNaoDescarregado()));
            if (!_motivoNaoVenda.IsEmpty)
            {
                Ldx_AlertDialog.Confirmar("Cliente com motivo de não venda registrado!\n\nDeseja excluir o motivo de não venda?", this, delegate(object sender, System.EventArgs e) { AberturaPedido_ExcluiMotivoNaoVenda(); }, null, true);
                if (dialog != null)
                {
                    dialog.Dismiss();
                    dialog = null;
                }
                return;
            }
            AberturaPedido_ValidaGPSAtivo();
        }

        /// <summary>
        /// Applies only when the profile blocks orders while GPS is off. It starts location updates
        /// so the manager exists, then checks the GPS provider. If GPS is off, the user may open
        /// location settings under INICIA_GPS_IDGPS. That return releases the manager and calls
        /// this method again, which repeats until GPS is on or the user declines.
        /// </summary>
        private void AberturaPedido_ValidaGPSAtivo()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfBloqPedGPSDesativado)
            {
                IniciaControleGPS();
                if (!MD_GlobalVars.LocalizacaoGPS.IsProviderEnabled(LocationManager.GpsProvider))
                {
                    Ldx_AlertDialog.Confirmar("A leitura GPS requer que o GPS esteja ligado. Deseja ativar o GPS?", this, delegate(object sender, System.EventArgs e) { this.AtivaGPS(EN_RequestCode.INICIA_GPS_IDGPS); }, null, false);
                    if (dialog != null)
                    {
                        dialog.Dismiss();
                        dialog = null;
                    }
                    return;
                }
                AberturaPedido_ValidaClienteAlterado();
            }
            else
            {
                AberturaPedido_ValidaClienteAlterado();
            }
        }

        /// <summary>
        /// Callback for the no-sale question. After the deletion it resumes at the client-changed
        /// check, so the GPS-on check in AberturaPedido_ValidaGPSAtivo is not run on this path.
        /// </summary>
        private void AberturaPedido_ExcluiMotivoNaoVenda()
        {
            // Delete must affect at least one row; otherwise the opening stops with an error. The
            // reason deleted is the one not yet uploaded that the question above was about.
            if (new MD_MotivoNaoVenda(_cliente.MotivoNaoVendaNaoDescarregado()).Delete() <= 0)
            {
                Ldx_AlertDialog.Erro("Não foi possível excluir o motivo de não venda!", this, null, true);
                return;
            }
            AberturaPedido_ValidaClienteAlterado();
        }

        /// <summary>
        /// Blocks a first order when the client record carries the changed flag "A" and the profile
        /// does not allow ordering for changed clients. A client that already has an order passes.
        /// The alert has no callback, so a blocked chain ends.
        /// </summary>
        private void AberturaPedido_ValidaClienteAlterado()
        {
            if (!_cliente.PossuiPedido(false) && !MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoCliAlterado && _cliente.IdfIAE == "A")
            {
                Ldx_AlertDialog.Alerta("Cliente com dados cadastrais alterados no PDA!\n\nNão é permitido fazer pedido.", this, null, false, ENN_TipoAlerta.NENHUM);
                if (dialog != null)
                {
                    dialog.Dismiss();
                    dialog = null;
                }
                return;
            }
            AberturaPedido_ValidaEmailCliente();
        }

        /// <summary>
        /// Checks the general, financial and electronic-invoice e-mails. Parameter "1" only warns
        /// and then continues with the message-sync step. Parameter "2" sends the user to the
        /// client edit screen under CADASTRO_CLIENTE, whose result does not resume the chain. Any
        /// other value skips the check.
        /// </summary>
        private void AberturaPedido_ValidaEmailCliente()
        {
            if (MDN_GlobalVars.ParametrosPerfil.idfPreencheEmailEmBranco == "1")
            {
                // One field being null or blank is enough to trigger the alert. For example, a
                // financial e-mail made only of spaces trims to length 0.
                if ((_cliente.Email == null || _cliente.Email.Trim().Length == 0) ||
                    (_cliente.EmailFinanceiro == null || _cliente.EmailFinanceiro.Trim().Length == 0) ||
                    (_cliente.EmailNotaFiscalEletronica == null || _cliente.EmailNotaFiscalEletronica.Trim().Length == 0))
                {
                    Ldx_AlertDialog.Alerta("Alguns e-mails do cliente estão vazios. Favor atualizá-los.", this, (sender, e) => { AberturaPedido_ValidaSincMsg(); }, false, ENN_TipoAlerta.NENHUM);
                    if (dialog != null)
                    {
                        dialog.Dismiss();
                        dialog = null;
                    }
                    return;
                }
            }
            else if (MDN_GlobalVars.ParametrosPerfil.idfPreencheEmailEmBranco == "2")
            {
                if ((_cliente.Email == null || _cliente.Email.Trim().Length == 0) ||
                    (_cliente.EmailFinanceiro == null || _cliente.EmailFinanceiro.Trim().Length == 0) ||
                    (_cliente.EmailNotaFiscalEletronica == null || _cliente.EmailNotaFiscalEletronica.Trim().Length == 0))
                {
                    Ldx_AlertDialog.Alerta("Alguns e-mails do cliente estão vazios. Favor atualizá-los neste momento para a realização do pedido.", this, (sender, e) => { AbreCadastroClienteEdicao(EN_RequestCode.CADASTRO_CLIENTE); }, false, ENN_TipoAlerta.NENHUM);
                    if (dialog != null)
                    {
                        dialog.Dismiss();
                        dialog = null;
                    }
                    return;
                }
            }
            AberturaPedido_ValidaSincMsg();
        }

        /// <summary>
        /// When the profile syncs messages on order opening, an information dialog starts
        /// SincMensagens on OK. From there the chain resumes only through the SINC_MSG completion
        /// handler, which moves on to the mandatory-survey step.
        /// </summary>
        private void AberturaPedido_ValidaSincMsg()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfSincMsgAbPed)
            {
                Ldx_AlertDialog.Informacao("O Sistema irá sincronizar as mensagens.", this, (sender, e) => { SincMensagens(); }, false);
                if (dialog != null)
                {
                    dialog.Dismiss();
                    dialog = null;
                }
                return;
            }
            AberturaPedido_ValidaPesquisaObrigatoria();
        }

        /// <summary>
        /// Both early exits end the order chain, because only the task's completion continues it.
        /// </summary>
        private void SincMensagens()
        {
            // The base class's date/time check. If it fails, no sync runs and the opening stops
            // here.
            if (!ValidaDataHoraAlterada())
                return;

            MDN_Conexao conexao = new MDN_Conexao();
            if (!conexao.ConfiguradaSemRede())
            {
                Ldx_AlertDialog.Alerta("Configuração da transmissão não foi realizada.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // Sends and receives (AMBOS). The task reports back under SINC_MSG with its summary
            // text.
            AST_SyncronizaMensagens executeSincMensagem = new AST_SyncronizaMensagens(conexao, this);
            executeSincMensagem.ID = (int)EN_IdAsyncTask.SINC_MSG;
            executeSincMensagem.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            executeSincMensagem.Execute(new ENN_TipoSyncMsg[] { ENN_TipoSyncMsg.AMBOS });
        }

        /// <summary>
        /// Applies only when the profile demands a survey at order opening, the user has survey
        /// rights, and surveys are enabled globally. If the client's sample has a survey for the
        /// team's survey route, the survey screen opens under PESQUISA_PEDIDO. The chain then
        /// resumes at the first validation pass only when that screen returns Ok.
        /// </summary>
        private void AberturaPedido_ValidaPesquisaObrigatoria()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfExecPesquisaAberturaPed && new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.PESQUISA_SURVEY)).View && MDN_GlobalVars.ParametrosGlobais.IdfPesquisa)
            {
                MDS_PesquisaAmostra amostra = new MDS_PesquisaAmostra(_cliente.CodAmostraPesquisa());
                if (amostra.PossuiPesquisa(MDN_GlobalVars.Usuario.Equipe.CodRoteiroPesquisa(), true))
                {
                    Ldx_AlertDialog.Informacao("O Sistema irá abrir a tela de Pesquisa.", this, (sender, e) => { AbrePesquisar(EN_RequestCode.PESQUISA_PEDIDO); }, false);
                    if (dialog != null)
                    {
                        dialog.Dismiss();
                        dialog = null;
                    }
                    return;
                }
                AberturaPedido_ValidaAberturaParte1();
            }
            else
            {
                AberturaPedido_ValidaAberturaParte1();
            }
        }

        /// <summary>
        /// Runs the first validation pass in the background with ID 0. The base class's
        /// ProgressDialogShow supplies the task's own dialog. The parameter array always has the
        /// order client, activity dialog, route, which RunInBackground reads by position.
        /// </summary>
        private void AberturaPedido_ValidaAberturaParte1()
        {
            AST_ValidaAberturaPedido execute = new AST_ValidaAberturaPedido(this, ProgressDialogShow("Aguarde..."));
            execute.ID = (int)EN_IdAsyncTask.VALIDA_ABERTURA_SERIE1;
            execute.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            execute.Execute(new object[] { _cliente, dialog, codRoteiro });
        }

        /// <summary>
        /// A client with orders and no copied fiscal number goes to the maintenance list, whose Ok
        /// result later starts the second pass under the maintenance ID. Otherwise the second pass
        /// runs now for a new order. This step is reached from a SUCESSO first pass and from the
        /// return of the group pendency screen.
        /// </summary>
        private void AberturaPedido_ContinuaAberturaAposValidacoesParte1()
        {
            if (_cliente.PossuiPedido(false) && string.IsNullOrEmpty(_numNotaFiscal))
            {
                AbreManuntencaoPedidos();
            }
            else
            {
                AberturaPedido_ValidaAberturaParte2(EN_IdAsyncTask.VALIDA_ABERTURA_SERIE2_PAC);
            }
        }

        /// <summary>
        /// Result handling: Ok starts a new order through the second pass, Canceled refreshes the
        /// order count, and FirstUser closes this panel returning Ok with the client code.
        /// </summary>
        private void AbreManuntencaoPedidos()
        {
            Intent iAc = new Intent(this, typeof(AC_ManutencaoPedidosMD1));
            iAc.PutExtra(AC_ManutencaoPedidosMD1.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            StartActivityForResult(iAc, (int)EN_RequestCode.MANUTENCAO_PEDIDOS);
        }

        /// <summary>
        /// Checks automatic transmission before the second pass. It applies only when a positive
        /// threshold is set and the transmission type is "1". With a threshold of 5, five unsent
        /// orders trigger it (5 &gt;= 5) and four do not.
        /// </summary>
        private void AberturaPedido_ValidaAberturaParte2(EN_IdAsyncTask idChamanda)
        {
            if ((MDN_GlobalVars.ParametrosPerfil.NumPedTransmissaoAutomatica > 0) && (MDN_GlobalVars.ParametrosPerfil.IdfTipoTransmissaoAutomatica == "1"))
            {
                int pendentes = MDN_GlobalVars.Usuario.Equipe.NumaPedidosNaoTransmitidosTransmissaoAutomatica();
                if (pendentes >= MDN_GlobalVars.ParametrosPerfil.NumPedTransmissaoAutomatica)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteTransmAutoObrigatoria)
                    {
                        // Mandatory mode leaves for the upload screens. Their results do not call
                        // the second pass again, so the user starts the order afresh afterwards.
                        IniciaDescarregar(idChamanda);
                        return;
                    }
                    else
                    {
                        // Optional mode: yes goes to the upload flow, and no runs the second pass
                        // as if nothing were pending.
                        Ldx_AlertDialog.Confirmar("Existe(m) " + pendentes.ToString() + " pedido(s)/cliente(s) pendente(s) para envio.\nDeseja realizar o envio de descarga?", this, delegate(object sender, System.EventArgs e) { IniciaDescarregar(idChamanda); }, delegate(object sender, System.EventArgs e) { Executa_ValidaAberturaParte2(idChamanda); }, false);
                        return;
                    }
                }
            }
            Executa_ValidaAberturaParte2(idChamanda);
        }

        /// <summary>
        /// idChamanda is either SERIE2_PAC or SERIE2_MANUTENCAO. Any non-zero ID makes the task run
        /// its second pass, and the ID then decides which header flow the completion handler
        /// continues with.
        /// </summary>
        private void Executa_ValidaAberturaParte2(EN_IdAsyncTask idChamanda)
        {
            AST_ValidaAberturaPedido execute = new AST_ValidaAberturaPedido(this, ProgressDialogShow("Aguarde..."));
            execute.ID = (int)idChamanda;
            execute.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            execute.Execute(new object[] { _cliente, dialog, codRoteiro });
        }

        /// <summary>
        /// Survey collections pass exibeProgress false, so the task gets a null dialog and skips
        /// showing and dismissing it. The task needs no parameters because it reads only global GPS
        /// state.
        /// </summary>
        private void Executa_ColetaGPS(EN_IdAsyncTask idChamada, bool exibeProgress)
        {
            AST_ColetaGPS execute;
            if (exibeProgress)
            {
                execute = new AST_ColetaGPS(this, ProgressDialogShow("Coletando coordenadas GPS..."));
            }
            else
            {
                execute = new AST_ColetaGPS(this, null);
            }

            execute.ID = (int)idChamada;
            execute.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            execute.Execute(null);
        }

        /// <summary>
        /// Reached after the second pass succeeds, either directly or after GPS collection.
        /// requestCode is CABECALHO_PAC or CABECALHO_MANUTENCAO and is forwarded so that the client
        /// edit or the header reports back under the right code.
        /// </summary>
        private void AberturaPedido_ContinuaAberturaAposValidacoesParte2(EN_RequestCode requestCode)
        {
            if (dialog == null)
            {
                dialog = new ProgressDialog(this);
                this.dialog.SetCancelable(false);
                this.dialog.SetMessage("Aguarde...");
                this.dialog.Show();
            }
            // When the profile asks about updating the client, yes opens the edit under the
            // *_PEDIDO_PAC or *_PEDIDO_MNT code, whose return opens the header. No opens the
            // header now.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeMsgAtualizaCliente)
            {
                Ldx_AlertDialog.Confirmar("Deseja atualizar o cadastro do cliente?", this, delegate(object sender, System.EventArgs e) { AbreCadastroClienteEdicao(requestCode); }, delegate(object sender, System.EventArgs e) { AberturaPedido_AberturaCabecalho(requestCode); }, false);
                if (dialog != null)
                {
                    dialog.Dismiss();
                    dialog = null;
                }
                return;
            }
            AberturaPedido_AberturaCabecalho(requestCode);
        }

        /// <summary>
        /// Opens the header for a new order: order code "-1", new flag true, plus the route and any
        /// copied fiscal number. The progress dialog only covers the launch and is dismissed right
        /// after it. An Ok result carries the created order code and opens the order screen. A
        /// Canceled maintenance header reopens the maintenance list.
        /// </summary>
        private void AberturaPedido_AberturaCabecalho(EN_RequestCode requestCode)
        {
            if (dialog == null)
            {
                dialog = new ProgressDialog(this);
                this.dialog.SetCancelable(false);
                this.dialog.SetMessage("Aguarde...");
                this.dialog.Show();
            }
            Intent iAc = new Intent(this, typeof(AC_PedidoCabecalhoMD1));
            iAc.PutExtra(AC_PedidoCabecalhoMD1.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            iAc.PutExtra(AC_PedidoCabecalhoMD1.INTENT_ES_COD_PEDIDO, "-1");
            iAc.PutExtra(AC_PedidoCabecalhoMD1.INTENT_E_IDF_NOVO, true);
            iAc.PutExtra(AC_PedidoCabecalhoMD1.INTENT_E_ROTEIRO, this.codRoteiro);
            iAc.PutExtra(AC_PedidoCabecalhoMD1.INTENT_E_NRO_FISCAL, _numNotaFiscal);
            StartActivityForResult(iAc, (int)requestCode);
            if (dialog != null)
            {
                dialog.Dismiss();
                dialog = null;
            }
        }

        /// <summary>
        /// An Ok result closes this panel returning the client code. It also requests a list reload
        /// when no daily upload records remain pending.
        /// </summary>
        private void AbrePedido(string codPedido)
        {
            Intent iAc = new Intent(this, typeof(AC_PedidoMD1));
            iAc.PutExtra(AC_PedidoMD1.INTENT_E_COD_PEDIDO, codPedido);
            StartActivityForResult(iAc, (int)EN_RequestCode.PEDIDO);
        }

        /// <summary>
        /// An Ok result returns a fiscal number. It is stored in _numNotaFiscal and the chain
        /// restarts from the first gate, so the header receives the number and the maintenance
        /// detour is skipped.
        /// </summary>
        private void AbreCopiarPedido()
        {
            Intent iAc = new Intent(this, typeof(AC_CopiarPedidos));
            iAc.PutExtra(AC_CopiarPedidos.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            StartActivityForResult(iAc, (int)EN_RequestCode.COPIAR_PEDIDO);
        }

        /// <summary>
        /// A pending upload file with the fixed name in the export directory is offered first.
        /// Sending it opens the upload screen under DESCARGA_DSC_PENDENTE; declining runs the
        /// second pass. Without that file, ValidaPreDescarga prepares the upload.
        /// </summary>
        private void IniciaDescarregar(EN_IdAsyncTask idChamanda)
        {
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + "87654321.zfx"))
            {
                Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado.\n\nDeseja enviá-lo agora?", this, delegate(object sender, System.EventArgs e) { AbreDescarregar(EN_RequestCode.DESCARGA_DSC_PENDENTE); }, delegate(object sender, System.EventArgs e) { Executa_ValidaAberturaParte2(idChamanda); }, false);
                return;
            }
            ValidaPreDescarga();
        }

        /// <summary>
        /// When no upload exists yet but orders are waiting, their status is updated and
        /// ValidaDescarga runs after an alert. With nothing waiting, the chain stops with an alert.
        /// When an upload exists, it is validated and the upload screen opens under
        /// DESCARGA_DSC_GERAR, whose return only marks the list for reload.
        /// </summary>
        private void ValidaPreDescarga()
        {
            if (!MD_Pedido.ExisteDescarga())
            {
                if (MDN_GlobalVars.Usuario.Equipe.QuantidadePedidoDescarga(false, true) > 0)
                {
                    // The status update is applied before the alert appears, so it takes effect
                    // even before the user presses OK.
                    MD_Pedido.UpdateStatusPedidoDescFech();
                    Ldx_AlertDialog.Alerta("O arquivo de descarga foi apagado, será gerado novamente e descarregado!", this, (sender, e) => { ValidaDescarga(); }, false, ENN_TipoAlerta.NENHUM);
                }
                else
                {
                    Ldx_AlertDialog.Alerta("Não existem novas informações para geração de descarga!", this, null, true, ENN_TipoAlerta.NENHUM);
                }
                return;
            }
            string msgTemp = "";
            // On failure, ValidaDescarga puts the reason into msgTemp, and the alert shows it as
            // is.
            if (!MD_DescargaDiaria.ValidaDescarga(ref msgTemp))
            {
                Ldx_AlertDialog.Alerta(msgTemp, this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            AbreDescarregar(EN_RequestCode.DESCARGA_DSC_GERAR);
        }

        private void AbreDescarregar(EN_RequestCode code)
        {
            StartActivityForResult(typeof(ACN_Descarregar), (int)code);
        }

        /// <summary>
        /// The client check puts the reason into msgTemp when a no-sale reason cannot be recorded.
        /// ColetaGPS then picks the flow: "0" opens the screen, "1" asks whether to read GPS first,
        /// "2" always reads it, and any other value does nothing.
        /// </summary>
        private void AbreMotivoNaoVenda()
        {
            string msgTemp = "";
            if (!_cliente.ValidaAberturaMotivoNaoVenda(ref msgTemp, codRoteiro))
            {
                Ldx_AlertDialog.Alerta(msgTemp, this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            // After a GPS read, the completion handler opens the screen whether or not coordinates
            // were found.
            if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "0")
            {
                AbreTelaMotivoNaoVenda();
            }
            else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "1")
            {
                Ldx_AlertDialog.Confirmar("Deseja realizar a leitura das coordenadas GPS?", this, delegate(object sender, System.EventArgs e) { VerificaGPSAtivo(EN_RequestCode.INICIA_GPS_MOTIVO_N_VENDA, true); }, delegate(object sender, System.EventArgs e) { AbreTelaMotivoNaoVenda(); }, false);
            }
            else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "2")
            {
                VerificaGPSAtivo(EN_RequestCode.INICIA_GPS_MOTIVO_N_VENDA, true);
            }
        }

        /// <summary>
        /// An Ok result closes the panel and returns the client code to the caller.
        /// </summary>
        private void AbreTelaMotivoNaoVenda()
        {
            Intent iAc = new Intent(this, typeof(AC_MotivoNaoVenda));
            iAc.PutExtra(AC_MotivoNaoVenda.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            StartActivityForResult(iAc, (int)EN_RequestCode.MOTIVO_N_VENDA);
        }

        /// <summary>
        /// Opened without a result, so nothing here reacts when it closes.
        /// </summary>
        private void AbreSituacaoCliente()
        {
            Intent iAc = new Intent(this, typeof(AC_SituacaoCliente));
            iAc.PutExtra(AC_SituacaoCliente.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            this.StartActivity(iAc);
        }

        private void AbreDiasVisita()
        {
            Intent iAc = new Intent(this, typeof(AC_DiasVisita));
            iAc.PutExtra(AC_DiasVisita.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            this.StartActivity(iAc);
        }

        /// <summary>
        /// Opens the client record with action 1 from the grid button, while edits from the order
        /// chain use action 4. Results come back under CADASTRO_CLIENTE.
        /// </summary>
        private void AbreCadastroCliente()
        {
            Intent iAc = new Intent(this, typeof(AC_CadastroCliente));
            iAc.PutExtra(AC_CadastroCliente.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            iAc.PutExtra(AC_CadastroCliente.INTENT_E_IDF_ACAO, 1);
            StartActivityForResult(iAc, (int)EN_RequestCode.CADASTRO_CLIENTE);
        }

        /// <summary>
        /// Maps the flow's header code to the edit request code: CABECALHO_PAC gives
        /// CADASTRO_CLIENTE_PEDIDO_PAC, and CABECALHO_MANUTENCAO gives CADASTRO_CLIENTE_PEDIDO_MNT.
        /// Anything else, such as the CADASTRO_CLIENTE passed by the e-mail check, gives
        /// CADASTRO_CLIENTE, which does not open a header afterwards.
        /// </summary>
        private void AbreCadastroClienteEdicao(EN_RequestCode requestCode)
        {
            Intent iAc = new Intent(this, typeof(AC_CadastroCliente));
            iAc.PutExtra(AC_CadastroCliente.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            iAc.PutExtra(AC_CadastroCliente.INTENT_E_IDF_ACAO, 4);
            if (requestCode == EN_RequestCode.CABECALHO_PAC)
            {
                StartActivityForResult(iAc, (int)EN_RequestCode.CADASTRO_CLIENTE_PEDIDO_PAC);
            }
            else if (requestCode == EN_RequestCode.CABECALHO_MANUTENCAO)
            {
                StartActivityForResult(iAc, (int)EN_RequestCode.CADASTRO_CLIENTE_PEDIDO_MNT);
            }
            else
            {
                StartActivityForResult(iAc, (int)EN_RequestCode.CADASTRO_CLIENTE);
            }
        }

        /// <summary>
        /// Uses the same ColetaGPS switch as the no-sale reason: "0" direct, "1" ask, "2" always
        /// read. The screen opens after the read whatever its outcome.
        /// </summary>
        private void AbreLevantarEstoque()
        {
            if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "0")
            {
                AbreTelaLevantarEstoque();
            }
            else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "1")
            {
                Ldx_AlertDialog.Confirmar("Deseja realizar a leitura das coordenadas GPS?", this, delegate(object sender, System.EventArgs e) { VerificaGPSAtivo(EN_RequestCode.INICIA_GPS_LEV_ESTOQUE, true); }, delegate(object sender, System.EventArgs e) { AbreTelaLevantarEstoque(); }, false);
            }
            else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "2")
            {
                VerificaGPSAtivo(EN_RequestCode.INICIA_GPS_LEV_ESTOQUE, true);
            }
        }

        private void AbreTelaLevantarEstoque()
        {
            Intent iAc = new Intent(this, typeof(AC_LevantamentoEstoque));
            iAc.PutExtra(AC_LevantamentoEstoque.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            this.StartActivity(iAc);
        }

        /// <summary>
        /// Same three-way ColetaGPS switch. The price screen opens after any GPS read, whether or
        /// not it succeeded.
        /// </summary>
        private void AbrePesquisaPrecos()
        {
            if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "0")
            {
                AbreTelaPesquisaPrecos();
            }
            else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "1")
            {
                Ldx_AlertDialog.Confirmar("Deseja realizar a leitura das coordenadas GPS?", this, delegate(object sender, System.EventArgs e) { VerificaGPSAtivo(EN_RequestCode.INICIA_GPS_PESQ_PRECO, true); }, delegate(object sender, System.EventArgs e) { AbreTelaPesquisaPrecos(); }, false);
            }
            else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "2")
            {
                VerificaGPSAtivo(EN_RequestCode.INICIA_GPS_PESQ_PRECO, true);
            }
        }

        private void AbreTelaPesquisaPrecos()
        {
            Intent iAc = new Intent(this, typeof(AC_PesquisaPrecos));
            iAc.PutExtra(AC_PesquisaPrecos.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            this.StartActivity(iAc);
        }

        /// <summary>
        /// Opens the price and stock lookup for this client (type COSTUMER) without expecting a
        /// result.
        /// </summary>
        private void AbreConsultaPrecoEstoque()
        {
            Intent iAc = new Intent(this, typeof(AC_ConsultaPrecoEstoque));
            iAc.PutExtra(AC_ConsultaPrecoEstoque.INTENT_I_TYPE_CONSULT, (int)EN_TypeConsultPriceStock.COSTUMER);
            iAc.PutExtra(AC_ConsultaPrecoEstoque.INTENT_I_COD_COSTUMER, _cliente.Codigo);
            this.StartActivity(iAc);
        }

        /// <summary>
        /// The extra key is a literal string rather than a constant, so it must match exactly the
        /// key the list screen reads.
        /// </summary>
        private void AbreContatos()
        {
            Intent iAc = new Intent(this, typeof(AC_ListaContatos));
            iAc.PutExtra("AC_ListaContatos_EXTRA_CODIGO_CLIENTE", this._cliente.Codigo);
            this.StartActivity(iAc);
        }

        private void AbreEnderecos()
        {
            Intent iAc = new Intent(this, typeof(AC_ListaClienteEnderecos));
            iAc.PutExtra("AC_ListaClienteEnderecos_EXTRA_CODIGO_CLIENTE", this._cliente.Codigo);
            this.StartActivity(iAc);
        }
        #endregion

        #region Eventos AsyncTask

        /// <summary>
        /// Single completion handler for every task. The type of result depends on the ID:
        /// EN_ResultAsyncTask for the validation passes, string for the sync, object[] for GPS. A
        /// progress dialog is ensured at the start, and whatever the field holds at the end is
        /// dismissed, so no dialog outlives this call.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            if (dialog == null)
            {
                dialog = new ProgressDialog(this);
                this.dialog.SetCancelable(false);
                this.dialog.SetMessage("Aguarde...");
                this.dialog.Show();
            }

            // The first pass stopped the background GPS collector. It is resumed here, whatever
            // the outcome, before the result is acted on.
            if (idAsyncTask == (int)EN_IdAsyncTask.VALIDA_ABERTURA_SERIE1)
            {
                if (MD_GlobalVars.coletaGPS != null)
                {
                    MD_GlobalVars.coletaGPS.ContinuarControle();
                }

                // A CANCELA result matches none of these branches, so the chain ends once the
                // dialog is dismissed.
                if ((EN_ResultAsyncTask)result == EN_ResultAsyncTask.SUCESSO)
                {
                    AberturaPedido_ContinuaAberturaAposValidacoesParte1();
                }
                else if ((EN_ResultAsyncTask)result == EN_ResultAsyncTask.ABRE_PENDENCIA_BLOQUEIO)
                {
                    Intent iAc = new Intent(this, typeof(AC_PendenciasGrupoCliente));
                    iAc.PutExtra(AC_PendenciasGrupoCliente.INTENT_E_COD_CLIENTE, _cliente.Codigo);
                    // Pendency kind 1 shows blocked clients and kind 2 shows overdue titles. When
                    // the screen returns, the post-first-pass step runs unless the group pendency
                    // parameter is "2".
                    iAc.PutExtra(AC_PendenciasGrupoCliente.INTENT_E_IDF_PENDENCIA, 1);
                    StartActivityForResult(iAc, (int)EN_RequestCode.PENDENCIA_GRUPO);
                }
                else if ((EN_ResultAsyncTask)result == EN_ResultAsyncTask.ABRE_PENDENCIA_TITULOS)
                {
                    Intent iAc = new Intent(this, typeof(AC_PendenciasGrupoCliente));
                    iAc.PutExtra(AC_PendenciasGrupoCliente.INTENT_E_COD_CLIENTE, _cliente.Codigo);
                    iAc.PutExtra(AC_PendenciasGrupoCliente.INTENT_E_IDF_PENDENCIA, 2);
                    StartActivityForResult(iAc, (int)EN_RequestCode.PENDENCIA_GRUPO);
                }
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.VALIDA_ABERTURA_SERIE2_PAC)
            {

                // Second pass for a new order: ColetaGPS "0" continues, "1" asks, and "2" always
                // reads. Unknown values and non-SUCESSO results stop the chain here.
                if ((EN_ResultAsyncTask)result == EN_ResultAsyncTask.SUCESSO)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "0")
                    {
                        AberturaPedido_ContinuaAberturaAposValidacoesParte2(EN_RequestCode.CABECALHO_PAC);
                    }
                    else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "1")
                    {
                        Ldx_AlertDialog.Confirmar("Deseja realizar a leitura das coordenadas GPS?", this, delegate(object sender, System.EventArgs e) { VerificaGPSAtivo(EN_RequestCode.CABECALHO_PAC, true); }, delegate(object sender, System.EventArgs e) { AberturaPedido_ContinuaAberturaAposValidacoesParte2(EN_RequestCode.CABECALHO_PAC); }, false);
                    }
                    else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "2")
                    {
                        VerificaGPSAtivo(EN_RequestCode.CABECALHO_PAC, true);
                    }
                }
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.VALIDA_ABERTURA_SERIE2_MANUTENCAO)
            {
                // Same switch for an order started from maintenance. It uses the maintenance
                // header code, so the client edit and the header report back under the maintenance
                // codes.
                if ((EN_ResultAsyncTask)result == EN_ResultAsyncTask.SUCESSO)
                {
                    if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "0")
                    {
                        AberturaPedido_ContinuaAberturaAposValidacoesParte2(EN_RequestCode.CABECALHO_MANUTENCAO);
                    }
                    else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "1")
                    {
                        Ldx_AlertDialog.Confirmar("Deseja realizar a leitura das coordenadas GPS?", this, delegate(object sender, System.EventArgs e) { VerificaGPSAtivo(EN_RequestCode.CABECALHO_MANUTENCAO, true); }, delegate(object sender, System.EventArgs e) { AberturaPedido_ContinuaAberturaAposValidacoesParte2(EN_RequestCode.CABECALHO_MANUTENCAO); }, false);
                    }
                    else if (MDN_GlobalVars.ParametrosPerfil.ColetaGPS == "2")
                    {
                        VerificaGPSAtivo(EN_RequestCode.CABECALHO_MANUTENCAO, true);
                    }
                }
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.SINC_MSG)
            {
                // The sync summary is shown whatever it says, including a connection error, and OK
                // always continues with the mandatory-survey step. The GPS collector is resumed
                // right after the dialog is shown.
                Ldx_AlertDialog.Informacao(result.ToString(), this, (sender, e) => { AberturaPedido_ValidaPesquisaObrigatoria(); }, false);

                if (MD_GlobalVars.coletaGPS != null)
                {
                    MD_GlobalVars.coletaGPS.ContinuarControle();
                }
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_CABECALHO_PAC
                     || idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_CABECALHO_MANUTENCAO
                     || idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_MOTIVO_N_VENDA
                     || idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_LEV_ESTOQUE
                     || idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_PESQ_PRECO)
            {
                // GPS updates are released before reporting, so the next collection starts with a
                // new manager.
                FinalizaControleGPS();

                string msgRetorno = "Coordenadas coletadas com sucesso!";
                // The task returns object[] { ok }. A false value only changes the message; the
                // flow continues the same way.
                if (!(bool)((object[])result)[0])
                {
                    msgRetorno = "Não foi possível coletar as coordenadas.";
                }

                if (idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_CABECALHO_PAC)
                {
                    Ldx_AlertDialog.Informacao(msgRetorno, this, (sender, e) => { AberturaPedido_ContinuaAberturaAposValidacoesParte2(AC_PAC.EN_RequestCode.CABECALHO_PAC); }, false);
                }
                else if (idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_CABECALHO_MANUTENCAO)
                {
                    Ldx_AlertDialog.Informacao(msgRetorno, this, (sender, e) => { AberturaPedido_ContinuaAberturaAposValidacoesParte2(AC_PAC.EN_RequestCode.CABECALHO_MANUTENCAO); }, false);
                }
                else if (idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_MOTIVO_N_VENDA)
                {
                    Ldx_AlertDialog.Informacao(msgRetorno, this, (sender, e) => { AbreTelaMotivoNaoVenda(); }, false);
                }
                else if (idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_LEV_ESTOQUE)
                {
                    Ldx_AlertDialog.Informacao(msgRetorno, this, (sender, e) => { AbreTelaLevantarEstoque(); }, false);
                }
                else if (idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_PESQ_PRECO)
                {
                    Ldx_AlertDialog.Informacao(msgRetorno, this, (sender, e) => { AbreTelaPesquisaPrecos(); }, false);
                }
            }
            else if (idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_PESQ_PAC
                || idAsyncTask == (int)EN_IdAsyncTask.COLETA_GPS_PESQ_PEDIDO)
            {
                // Survey reads continue nothing, because the survey screen was already opened by
                // AbrePesquisar. They only release GPS updates.
                FinalizaControleGPS();
            }

            // Whatever dialog the field holds is closed. Steps launched above that need one have
            // already created their own through ProgressDialogShow.
            if (dialog != null)
            {
                dialog.Dismiss();
                dialog = null;
            }
        }

        #region private Classes

        /// <summary>
        /// Runs one of two validation passes off the UI thread, chosen by the task ID: 0 for the
        /// first, anything else for the second. Each failed or doubtful check calls ExibeMensagem,
        /// and the user's answer in the resulting dialog continues or cancels the work. The
        /// returned EN_ResultAsyncTask tells the activity what to open next.
        /// </summary>
        private class AST_ValidaAberturaPedido : Ldx_AsyncTask<object, object[], EN_ResultAsyncTask>
        {
            private MD_Cliente _clienteControle;
            /// <summary>
            /// Reset to SUCESSO at the start of each run. It is set to a pendency value just before
            /// the pendency question, and ValidaTipoPendendcia may change it. OnProgressUpdate
            /// reads it to choose which question dialog to show.
            /// </summary>
            private EN_ResultAsyncTask result;
            private ProgressDialog dialog;
            /// <summary>
            /// Dialog passed in by the activity. It is hidden while a message waits for the user
            /// and shown again when the work resumes.
            /// </summary>
            private Android.App.Dialog _progressDialog;
            private Context _context;

            string codRoteiro = "";

            public AST_ValidaAberturaPedido(Context context, Android.App.Dialog progressDialog)
            {
                _context = context;
                _progressDialog = progressDialog;
            }

            /// <summary>
            /// Shows the task's dialog before the work starts. The first and second passes both
            /// dismiss it at the end of RunInBackground.
            /// </summary>
            protected override void OnPreExecute()
            {
                _progressDialog.Show();
            }

            /// <summary>
            /// Parameters arrive by position as { client, activity progress dialog, route code },
            /// in the order both launcher methods build them.
            /// </summary>
            protected override EN_ResultAsyncTask RunInBackground(params object[] param)
            {
                this.result = EN_ResultAsyncTask.SUCESSO;
                this._clienteControle = (MD_Cliente)param[0];
                this.dialog = (param[1] as ProgressDialog);

                this.codRoteiro = param[2].ToString();

                // ID 0 corresponds to EN_IdAsyncTask.VALIDA_ABERTURA_SERIE1.
                if (base.ID == 0)
                {
                    //backup db
                    //valid bloq cliente fora rota
                    //valid tipo cliente novo
                    if (MD_GlobalVars.coletaGPS != null)
                    {
                        // The global GPS collector is stopped before the database backup: it
                        // requests a pause, polls once a second until paused, finalizes it, and
                        // waits two more seconds. The activity resumes it in the completion
                        // handler.
                        if (!MD_GlobalVars.coletaGPS.EstaPausado())
                        {
                            ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO, "Pausando a coleta GPS");
                            MD_GlobalVars.coletaGPS.PausarControle();
                            while (!MD_GlobalVars.coletaGPS.EstaPausado())
                            {
                                Thread.Sleep(1000);
                            }
                            MD_GlobalVars.coletaGPS.FinalizaControleGPS();
                            Thread.Sleep(2000);
                        }
                    }
                    // The backup runs only in the first pass, after the collector has stopped.
                    ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO, "Aguarde, gerando backup do banco...");
                    string msgTemp = "";
                    // A failed backup is reported as an error, which stops the opening.
                    if (!GeraBackup(ref msgTemp))
                    {
                        ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, msgTemp);
                    }

                    ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO, "Aguarde...");

                    // Any setting other than NAO_BLOQUEIA enforces visit order. If earlier clients
                    // on the route are unattended, qtdeAnterior carries their count into the
                    // error; a count of 2 reads "Existe(m) 2 cliente(s)...".
                    if (MDN_GlobalVars.ParametrosPerfil.IdfBloqCliForaSeq != EN_BloqueiaAtendimentoSequencia.NAO_BLOQUEIA)
                    {
                        int qtdeAnterior = 0;
                        if (this._clienteControle.ExistemCliAnterioresNaoAtendidos(out qtdeAnterior, codRoteiro))
                        {
                            ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, "Venda não permitida! Cliente não está na sequência de visita!\n\n" + "Existe(m) "
                                + qtdeAnterior.ToString()
                                + " cliente(s) que deve(m) ser atendido(s) antes do cliente '"
                                + this._clienteControle.RazaoSocial
                                + "'.");
                        }
                    }

                    // Flag "I" is an error only while new-client orders are disabled, and flag "E"
                    // is always an error. The messages call these clients new and deleted.
                    if (this._clienteControle.IdfIAE == "I" && MDN_GlobalVars.ParametrosPerfil.IdfPedidoClienteNovo == false)
                    {
                        ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, "Não é permitida a venda para clientes novos!\n\nA venda para este cliente será liberada na próxima carga.");
                    }

                    if (this._clienteControle.IdfIAE == "E")
                    {
                        ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, "Não é permitida a venda para clientes excluídos!");
                    }

                    msgTemp = "";
                    // The out-of-route check applies only to a client's first order. The check
                    // writes its reason into msgTemp.
                    if (!this._clienteControle.PossuiPedido(false) && !this._clienteControle.ValidaAberturaPedidoForaRota(ref msgTemp, false))
                    {
                        ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, msgTemp);
                    }

                    // Group pendencies are checked unless the parameter is "0". The question text
                    // gets "não" only under "2", which is the setting where declining cancels.
                    // result is set before the message so that OnProgressUpdate picks the pendency
                    // dialog.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfBloqPendenciaGrupoCliente != "0")
                    {
                        EN_PendenciaGrupo retorno = this._clienteControle.VerificaPendenciasGrupo();

                        if (retorno == EN_PendenciaGrupo.TITULO_VENCIDO)
                        {
                            this.result = EN_ResultAsyncTask.ABRE_PENDENCIA_TITULOS;
                            ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO_MSG_OPCAO, "Venda " + (MDN_GlobalVars.ParametrosPerfil.IdfBloqPendenciaGrupoCliente == "2" ? "não" : "") + " permitida!\nExiste(m) cliente(s) no grupo que possui(em) título(s) vencido(s).\n\nDeseja visualizá-los?");
                        }
                        else if (retorno == EN_PendenciaGrupo.CLIENTE_BLOQUEADO)
                        {
                            this.result = EN_ResultAsyncTask.ABRE_PENDENCIA_BLOQUEIO;
                            ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO_MSG_OPCAO, "Venda " + (MDN_GlobalVars.ParametrosPerfil.IdfBloqPendenciaGrupoCliente == "2" ? "não" : "") + " permitida!\nExiste(m) cliente(s) no grupo que está(ão) bloqueado(s).\n\nDeseja visualizá-los?");
                        }
                    }
                }
                else
                {
                    // Second pass. The block, overdue-title and credit checks run when the
                    // payment-condition parameter is "0", or when it is "2" while the global
                    // order-type display is off. Any other value skips straight to the mandatory
                    // observation.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfVerifCondPagInicioPed == "0"
                        || (MDN_GlobalVars.ParametrosPerfil.IdfVerifCondPagInicioPed == "2" && !MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido))
                    {
                        // A blocked client becomes a yes/no question when the profile allows
                        // orders for blocked clients, and an error otherwise. The reason comes
                        // from the blocking table or from the client's own description, depending
                        // on the global flag. It is shown only when the restrictions flag is set
                        // and the reason is non-empty.
                        if (this._clienteControle.Bloqueado())
                        {
                            string motivoBloq = "";
                            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
                            {
                                motivoBloq = this._clienteControle.MotivoBloqueio.Descricao;
                            }
                            else
                            {
                                motivoBloq = this._clienteControle.DescricaoMotivoBloqueio();
                            }
                            string msg = "";

                            if (MDN_GlobalVars.ParametrosPerfil.IdfPedidoClienteBloqueado)
                            {
                                msg = "O cliente se encontra bloqueado!\n\n";
                                if (MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli && motivoBloq != "")
                                    msg += "Motivo: " + motivoBloq + "\n\n";
                                msg += "Deseja continuar?";
                                ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO_MSG_OPCAO, msg);
                            }
                            else
                            {
                                msg = "Cliente bloqueado!\n\n";
                                if (MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli && motivoBloq != "")
                                    msg += "Motivo: " + motivoBloq + "\n\n";
                                msg += "É proibida a venda para clientes bloqueados!";
                                ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, msg);
                            }
                        }

                        // Without the restrictions flag, overdue titles are counted here, and
                        // maxVencimentos receives the day limit used in the message. With the
                        // flag, the client's precomputed IdfTitulosVencidos "1" is used instead.
                        // In both cases the profile decides between a question and an error.
                        if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
                        {
                            int maxVencimentos;
                            int qtdeTitVenc = this._clienteControle.QtdeTitulosVencidos(out maxVencimentos);
                            if (qtdeTitVenc > 0)
                            {
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPedInadimplenciaVencida)
                                {
                                    ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO_MSG_OPCAO, "Cliente possui " + qtdeTitVenc + " título(s) vencido(s) há mais de " + maxVencimentos.ToString() + " dia(s).\nDeseja continuar?");
                                }
                                else
                                {
                                    ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, "Proibido realizar pedido para clientes com títulos vencidos a mais de " + maxVencimentos.ToString() + " dia(s) de inadimplência!");
                                }
                            }
                        }
                        else if (this._clienteControle.IdfTitulosVencidos == "1")
                        {
                            if (MDN_GlobalVars.ParametrosPerfil.IdfPedInadimplenciaVencida)
                            {
                                ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO_MSG_OPCAO, "Cliente possui título(s) vencido(s).\nDeseja continuar?");
                            }
                            else
                            {
                                ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, "Proibido realizar pedido para clientes com títulos vencidos!");
                            }
                        }

                        // Lists titles that are overdue but still within the tolerance period, one
                        // line per row. The do/while runs only after First() finds a row, so an
                        // empty result shows nothing.
                        if (MDN_GlobalVars.ParametrosPerfil.IdfExibeMsgTitDiasInadimplencia)
                        {
                            var temp = _clienteControle.BuscaTitVencPeriodoInadimplencia();
                            if (temp.First())
                            {
                                var msg = "O cliente possui o(s) seguinte(s) título(s) vencido(s), porém ainda no período de inadimplência: \n\n";

                                do
                                {
                                    msg = msg + "Título " + temp.FieldByName("NUTIT").AsString + ", vencido a " + temp.FieldByName("NUMDIASVENCIMENTO").AsInteger + " dia(s)\n";
                                }
                                while (temp.Next());

                                ExibeMensagem((int)EN_TipoMensagemProgress.MSG_OBSERVACAO, msg);
                            }
                        }

                        // A negative LimiteCredito means the limit is exceeded. When the profile
                        // allows it, the breakdown (credit, open titles, orders, balance,
                        // formatted with the global decimal places) is an observation that
                        // continues after OK. When it does not, the same breakdown is an error.
                        if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
                        {
                            decimal credito = this._clienteControle.LimiteCredito();

                            if (credito < 0)
                            {
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                                {
                                    ExibeMensagem((int)EN_TipoMensagemProgress.MSG_OBSERVACAO, "Cliente com limite de crédito excedido, mas a venda é permitida!" +
                                                                                               "\n\nValor do Crédito: " + new Ldx_Object(this._clienteControle.VlrCredito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                                                               "\nTítulos em Aberto: " + new Ldx_Object(this._clienteControle.ValorTitulosAbertos()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                                                               "\nTotal de Pedidos: " + new Ldx_Object(this._clienteControle.ValorPedidosVenda()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                                                               "\nSaldo: " + new Ldx_Object(credito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString);
                                }
                                else
                                {
                                    ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, "Proibido realizar pedido com limite de crédito do cliente excedido!" +
                                                                                         "\n\nValor do Crédito: " + new Ldx_Object(this._clienteControle.VlrCredito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                                                         "\nTítulos em Aberto: " + new Ldx_Object(this._clienteControle.ValorTitulosAbertos()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                                                         "\nTotal de Pedidos: " + new Ldx_Object(this._clienteControle.ValorPedidosVenda()).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString +
                                                                                         "\nSaldo: " + new Ldx_Object(credito).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString);
                                }
                            }
                        }
                        else if (this._clienteControle.IdfLimiteCreditoEstourado == "1")
                        {
                            // With the restrictions flag set, the client's precomputed over-limit
                            // flag "1" replaces the computed balance, and the profile chooses
                            // between a question and an error.
                            if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                            {
                                ExibeMensagem((int)EN_TipoMensagemProgress.MSG_SUCESSO_MSG_OPCAO, "Cliente com limite de crédito excedido.\nDeseja continuar?");
                            }
                            else
                            {
                                ExibeMensagem((int)EN_TipoMensagemProgress.MSG_ERRO, "Proibido realizar pedido com limite de crédito do cliente excedido!");
                            }
                        }
                    }

                    // Runs on every second pass, even when the payment-condition parameter skipped
                    // the checks above. The observation pauses the work until the user presses OK.
                    if (!string.IsNullOrEmpty(_clienteControle.ObservacaoObrigatoria))
                    {
                        ExibeMensagem((int)EN_TipoMensagemProgress.MSG_OBSERVACAO, "Observação:\n\n" + _clienteControle.ObservacaoObrigatoria);
                    }
                }

                _progressDialog.Dismiss();
                return result;
            }

            /// <summary>
            /// Backs up to the configured directory. It returns false with a user-facing message
            /// when the backup reports failure or throws. After an exception, the shared database
            /// connection is reopened if it was left closed, so that later steps can still query.
            /// </summary>
            private bool GeraBackup(ref string msgTemp)
            {
                try
                {
                    if (!MDN_GlobalVars.RealizaBackupBancoDados(MDN_Diretorios.DirBackupBD))
                    {
                        msgTemp = "Erro ao realizar backup!\nO disco pode estar cheio ou o arquivo está em uso por outro aplicativo.";
                        return false;
                    }
                }
                catch (Exception)
                {
                    if (!Persistencia.Conexao.Connection.IsOpen)
                    {
                        Persistencia.Conexao.Connection.Open();
                    }
                    msgTemp = "Erro ao realizar backup da base de dados!\nO disco pode estar cheio ou não foi possível acessar o diretório configurado para salvar o backup.";
                    return false;
                }
                return true;
            }

            /// <summary>
            /// MSG_SUCESSO changes the progress text, MSG_ERRO shows an error whose OK cancels,
            /// MSG_SUCESSO_MSG_OPCAO asks yes or no, and MSG_OBSERVACAO informs and continues.
            /// </summary>
            private enum EN_TipoMensagemProgress { MSG_SUCESSO, MSG_ERRO, MSG_SUCESSO_MSG_OPCAO, MSG_OBSERVACAO }

            /// <summary>
            /// MSG_SUCESSO só troca o texto do progresso; as demais mostram a mensagem na thread da
            /// tela e param a tarefa até a resposta do usuário.
            /// </summary>
            private void ExibeMensagem(int tipo, string msg)
            {
                // Sends the type and text as an object pair to OnProgressUpdate.
                PublishProgress(new object[] { tipo, msg });
                // Every type except plain progress text waits for a dialog callback to call
                // Continue or Cancel.
                if (tipo != (int)EN_TipoMensagemProgress.MSG_SUCESSO)
                {
                    Pause();
                }
            }

            /// <summary>
            /// Except for MSG_SUCESSO, every type hides the progress dialog and shows a dialog
            /// whose buttons resume or cancel the paused work. For questions, the current result
            /// decides between the pendency question and a plain continue/cancel question.
            /// </summary>
            protected override void OnProgressUpdate(object[] values)
            {
                EN_TipoMensagemProgress tipo = (EN_TipoMensagemProgress)(int)values[0];
                string msg = values[1].ToString();

                if (tipo == EN_TipoMensagemProgress.MSG_SUCESSO)
                {
                    ((ProgressDialog)_progressDialog).SetMessage(msg);
                    return;
                }

                _progressDialog.Dismiss();
                if (tipo == EN_TipoMensagemProgress.MSG_ERRO)
                {
                    Ldx_AlertDialog.Erro(msg, _context, (sender, e) => { CancelaExecucao(); }, false);
                }
                else if (tipo == EN_TipoMensagemProgress.MSG_OBSERVACAO)
                {
                    Ldx_AlertDialog.Informacao(msg, _context, (sender, e) => { ContinuaExecucao(); }, false);
                }
                else if (result == EN_ResultAsyncTask.ABRE_PENDENCIA_TITULOS || result == EN_ResultAsyncTask.ABRE_PENDENCIA_BLOQUEIO)
                {
                    // Both answers to a pendency question go through ValidaTipoPendendcia, so
                    // declining never cancels the task; it only changes the result.
                    Ldx_AlertDialog.Confirmar(msg, _context, (sender, e) => { ValidaTipoPendendcia(true); }, (sender, e) => { ValidaTipoPendendcia(false); }, false);
                }
                else
                {
                    Ldx_AlertDialog.Confirmar(msg, _context, (sender, e) => { ContinuaExecucao(); }, (sender, e) => { CancelaExecucao(); }, false);
                }
            }

            /// <summary>
            /// Yes keeps the pendency result, so the pendency screen opens. No under parameter "2"
            /// turns the result into CANCELA and the opening ends. No under any other value sets
            /// SUCESSO and the opening proceeds. The work continues in every case.
            /// </summary>
            private void ValidaTipoPendendcia(bool exibe)
            {
                if (!exibe && MDN_GlobalVars.ParametrosPerfil.IdfBloqPendenciaGrupoCliente == "2")
                {
                    result = EN_ResultAsyncTask.CANCELA;
                }
                else if (!exibe)
                {
                    result = EN_ResultAsyncTask.SUCESSO;
                }

                ContinuaExecucao();
            }

            /// <summary>
            /// Hides the dialog and cancels the paused task through the base class.
            /// </summary>
            private void CancelaExecucao()
            {
                _progressDialog.Dismiss();
                base.Cancel();
            }

            /// <summary>
            /// Shows the dialog again, since OnProgressUpdate hid it, then resumes the paused work.
            /// </summary>
            private void ContinuaExecucao()
            {
                _progressDialog.Show();
                base.Continue();
            }
        }

        /// <summary>
        /// Sends and receives message envelopes through a transmission gauge dialog and returns a
        /// readable summary, or the connection error text. The gauge is created in OnPreExecute and
        /// does the network work, while progress strings update its status line.
        /// </summary>
        private class AST_SyncronizaMensagens : Ldx_AsyncTask<ENN_TipoSyncMsg, string, string>
        {
            private DIN_GaugeTransmissao _processamento;
            private MDN_Conexao _conexao;
            private AC_PAC _contexto;

            public AST_SyncronizaMensagens(MDN_Conexao conexao, AC_PAC contexto)
            {
                _conexao = conexao;
                _contexto = contexto;
            }

            protected override void OnPreExecute()
            {
                // The gauge must exist before RunInBackground runs, because all network calls go
                // through it.
                _processamento = new DIN_GaugeTransmissao(_contexto, _conexao, "Sincronizar Mensagens");
                _processamento.Show();
            }

            protected override void OnProgressUpdate(string valor)
            {
                _processamento.SetTextStatus(valor);
            }

            protected override string RunInBackground(params ENN_TipoSyncMsg[] @params)
            {
                ENN_TipoSyncMsg _operacao = @params[0];

                #region Pausar GPS
                // Same collector shutdown as the first validation pass: pause, poll each second,
                // finalize, then wait two seconds. The SINC_MSG completion handler resumes it.
                if (MD_GlobalVars.coletaGPS != null)
                {
                    if (!MD_GlobalVars.coletaGPS.EstaPausado())
                    {
                        base.PublishProgress("Pausando a coleta GPS");
                        MD_GlobalVars.coletaGPS.PausarControle();
                        while (!MD_GlobalVars.coletaGPS.EstaPausado())
                        {

                            Thread.Sleep(1000);
                        }
                        MD_GlobalVars.coletaGPS.FinalizaControleGPS();
                        Thread.Sleep(2000);
                    }
                }
                #endregion

                string retornoErro = "";

                base.PublishProgress("Conectando ao LMMS");
                // A failed connect and login returns the error text as the task result. The
                // completion handler shows that text and still continues with the survey step.
                if (!_processamento.ConectarLogarLMMS(ref retornoErro))
                {
                    base.PublishProgress(retornoErro);
                    _processamento.Dismiss();
                    return retornoErro;
                }

                int qtdeEnvelopesRecebidos = 0;
                int qtdeEnvelopesParaEnviar = 0;
                int qtdeEnvelopesEnviados = 0;

                string mensagemRetorno = "";
                // For AMBOS, the summary is the send section, a blank line, then the receive
                // section. A successful send with nothing queued says so.
                if (_operacao == ENN_TipoSyncMsg.AMBOS
                    || _operacao == ENN_TipoSyncMsg.ENVIAR)
                {
                    base.PublishProgress("Enviando mensagens...");
                    mensagemRetorno += "[Envio de mensagens]:\n";

                    if (enviaEnvelopesPOBOX(ref retornoErro, ref qtdeEnvelopesEnviados, ref qtdeEnvelopesParaEnviar))
                    {
                        if (qtdeEnvelopesParaEnviar > 0)
                        {
                            mensagemRetorno += "Mensagens enviadas com sucesso.";
                        }
                        else
                        {
                            mensagemRetorno += "Não haviam mensagens para serem enviadas.";
                        }

                        if (_operacao == ENN_TipoSyncMsg.AMBOS)
                        {
                            mensagemRetorno += "\n\n";
                        }
                    }
                    else
                    {
                        mensagemRetorno += "Houve falha ao enviar as mensagens" + ((qtdeEnvelopesParaEnviar > 0) ? ", porém foram enviadas " + qtdeEnvelopesParaEnviar.ToString() + "/" + qtdeEnvelopesEnviados.ToString() + " com sucesso." : ".") + "\n\n";
                    }
                }
                if (_operacao == ENN_TipoSyncMsg.AMBOS
                    || _operacao == ENN_TipoSyncMsg.RECEBER)
                {
                    base.PublishProgress("Recebendo mensagens...");
                    mensagemRetorno += "[Recebimento de mensagens]:\n";
                    // On failure, the receive section includes retornoErro, and also how many
                    // envelopes arrived when at least one did.
                    if (recebeEnvelopesPOBOX(ref retornoErro, ref qtdeEnvelopesRecebidos))
                    {
                        if (qtdeEnvelopesRecebidos > 0)
                        {
                            mensagemRetorno += "Os envelopes foram recebidos com sucesso.";
                        }
                        else
                        {
                            mensagemRetorno += "Não haviam mensagens para seu usuário. ";
                        }
                    }
                    else
                    {
                        mensagemRetorno += "Houve falha no recebimento dos envelopes" + ((qtdeEnvelopesRecebidos > 0) ? ", porém foram recebidos " + qtdeEnvelopesRecebidos.ToString() + " corretamente. " : ".") + "\n " + retornoErro;
                    }
                }

                // The session ends before the import. The import itself reads headers from
                // MDN_Diretorios.DirEnviados into the database.
                _processamento.DesconectarDeslogarLMMS();

                if (qtdeEnvelopesRecebidos > 0)
                {
                    base.PublishProgress("Importando envelopes recebidos...");

                    if (!Modelo.MDN_Envelope.CarregarCabecalhosParaBanco(Modelo.MDN_Diretorios.DirEnviados))
                    {
                        // An import failure is reported only as progress text. The returned
                        // summary still describes the transfer itself.
                        base.PublishProgress("Não foi possível importar todos os envelopes recebidos.");
                    }
                }

                this._processamento.Dismiss();
                return mensagemRetorno;
            }

            /// <summary>
            /// Thin wrapper over the gauge's download call. totalEnvelopesBaixados receives the
            /// count that the summary and the import check use.
            /// </summary>
            private bool recebeEnvelopesPOBOX(ref string retornoErro, ref int totalEnvelopesBaixados)
            {
                return _processamento.BaixarEnvelopesLMMS(ref retornoErro, ref totalEnvelopesBaixados);
            }

            private bool enviaEnvelopesPOBOX(ref string retornoErro, ref int totalEnvelopesParaEnviar, ref int totalEnvelopesEnviados)
            {
                return _processamento.EnviarEnvelopesLMMS(ref retornoErro, ref totalEnvelopesParaEnviar, ref totalEnvelopesEnviados);
            }
        }

        /// <summary>
        /// Polls the global location manager for a recent GPS position and stores it in
        /// MD_GlobalVars.latitude and longitude, returning object[] { ok }. Both globals are
        /// cleared first, so a failed read leaves them empty instead of holding an old position.
        /// </summary>
        private class AST_ColetaGPS : Ldx_AsyncTask<object, string, object[]>
        {
            private Android.App.Dialog _progressDialog;
            private Context _context;

            public AST_ColetaGPS(Context context, Android.App.Dialog progressDialog)
            {
                _context = context;
                _progressDialog = progressDialog;
            }

            protected override void OnPreExecute()
            {
                if (_progressDialog != null)
                {
                    _progressDialog.Show();
                }
            }

            protected override object[] RunInBackground(params object[] parametros)
            {
                // Start time in milliseconds, used for the wait limit below.
                long tstart = JavaSystem.CurrentTimeMillis();
                MD_GlobalVars.latitude = "";
                MD_GlobalVars.longitude = "";
                bool ok = false;
                if (MD_GlobalVars.LocalizacaoGPS != null)
                {
                    // Loops until a recent position appears or the elapsed whole seconds exceed
                    // TempoAguardadoPColeta. With a value of 10, integer division keeps the loop
                    // running until 11000 ms have passed.
                    do
                    {
                        // Checked again on each turn because FinalizaControleGPS can set the
                        // global to null.
                        if (MD_GlobalVars.LocalizacaoGPS == null)
                            break;

                        Location location = MD_GlobalVars.LocalizacaoGPS.GetLastKnownLocation(LocationManager.GpsProvider);
                        // Accepts only a position no older than 180000 ms (3 minutes) by the
                        // device clock. A position taken 200 seconds ago is rejected and polling
                        // continues.
                        if (location != null && JavaSystem.CurrentTimeMillis() - location.Time <= 180000)
                        {
                            MD_GlobalVars.latitude = location.Latitude.ToString();
                            MD_GlobalVars.longitude = location.Longitude.ToString();
                            // The position time is converted from milliseconds to whole seconds
                            // for the global conversion helper.
                            MD_GlobalVars.ConvertUnixTimestampToDateTime(((int)(location.Time / 1000)).ToString());
                            ok = true;
                            break;
                        }
                    }
                    while ((((JavaSystem.CurrentTimeMillis() - tstart) / 1000)) <= MDN_GlobalVars.ParametrosPerfil.TempoAguardadoPColeta);
                    if (_progressDialog != null)
                    {
                        _progressDialog.Dismiss();
                    }
                }

                // ok is false when the manager was null at the start or when no recent position
                // arrived in time.
                return new object[] { ok };
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Three stages run in order for every result. First comes request-specific handling that
        /// ignores the result code, then Ok, Canceled and FirstUser handling, then the GPS settings
        /// retries. Only PENDENCIA_GRUPO returns early.
        /// </summary>
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == (int)EN_RequestCode.CONFIG_BACKUP)
            {
                if (resultCode == Android.App.Result.Ok)
                {
                    // Backup configured: the chain restarts at IniciaAberturaPedido, skipping the
                    // directory checks.
                    IniciaAberturaPedido();
                }
                else
                {
                    ShowToast("Abertura cancelada!", ToastLength.Short);
                }
            }
            else if (requestCode == (int)EN_RequestCode.PENDENCIA_GRUPO)
            {
                // Under parameter "2" the pendency screen only informs. Otherwise the opening
                // continues with the step after the first pass.
                if (MDN_GlobalVars.ParametrosPerfil.IdfBloqPendenciaGrupoCliente != "2")
                {
                    AberturaPedido_ContinuaAberturaAposValidacoesParte1();
                }
                return;
            }
            else if (requestCode == (int)EN_RequestCode.DESCARGA_DSC_PENDENTE)
            {
                if (resultCode == Android.App.Result.Ok)
                {
                    ValidaPreDescarga();
                }
            }
            else if (requestCode == (int)EN_RequestCode.DESCARGA_DSC_GERAR)
            {
                // Any result from the generated-upload screen marks the list for reload. The order
                // opening is not resumed.
                _idfRecarregaListaCliente = true;
            }
            else if (requestCode == (int)EN_RequestCode.CADASTRO_CLIENTE_PEDIDO_PAC)
            {
                // The header opens whatever result code the edit screen returned.
                AberturaPedido_AberturaCabecalho(EN_RequestCode.CABECALHO_PAC);
            }
            else if (requestCode == (int)EN_RequestCode.CADASTRO_CLIENTE_PEDIDO_MNT)
            {
                AberturaPedido_AberturaCabecalho(EN_RequestCode.CABECALHO_MANUTENCAO);
            }

            // Second stage: the result code decides. Each branch also sets _idfAtualizaMsg, which
            // controls the message refresh in the OnResume that follows.
            if (resultCode == Android.App.Result.Ok)
            {
                if (requestCode == (int)EN_RequestCode.CABECALHO_PAC || requestCode == (int)EN_RequestCode.CABECALHO_MANUTENCAO)
                {
                    this._idfAtualizaMsg = false;
                    this._numNotaFiscal = string.Empty;

                    // Clears the copied fiscal number so the next opening starts plain, then opens
                    // the order screen with the code the header returned.
                    AbrePedido(data.GetStringExtra(AC_PedidoCabecalhoMD1.INTENT_ES_COD_PEDIDO));
                }
                else if (requestCode == (int)EN_RequestCode.COPIAR_PEDIDO)
                {
                    this._idfAtualizaMsg = false;
                    // Stores the copied order's fiscal number and restarts the chain from its
                    // first gate.
                    this._numNotaFiscal = data.GetStringExtra(AC_CopiarPedidos.INTENT_S_NRO_FISCAL);

                    ValidaSelecaoProdutosInicializacao();
                }
                else if (requestCode == (int)EN_RequestCode.MANUTENCAO_PEDIDOS)
                {
                    this._idfAtualizaMsg = false;
                    // New order started from the maintenance list. The second pass runs under the
                    // maintenance ID, so its GPS read and header use the maintenance codes.
                    AberturaPedido_ValidaAberturaParte2(EN_IdAsyncTask.VALIDA_ABERTURA_SERIE2_MANUTENCAO);
                }
                else if (requestCode == (int)EN_RequestCode.CADASTRO_CLIENTE)
                {
                    this._idfAtualizaMsg = true;
                    // Defaults to true, so a missing flag is treated as a deletion and closes the
                    // panel with a reload request. Otherwise the client is reloaded from its code
                    // and the title refreshed.
                    if (data.GetBooleanExtra(AC_CadastroCliente.INTENT_S_IDF_EXCLUIDO, true))
                    {
                        Intent retorno = new Intent();
                        retorno.PutExtra(AC_PAC.INTENT_S_IDF_LISTA, true);
                        this.SetResult(Android.App.Result.Ok, retorno);
                        this.Finish();
                    }
                    else
                    {
                        this._idfRecarregaListaCliente = true;
                        _cliente = new MD_Cliente(_cliente.Codigo);
                        this.GetTextView(Resource.Id.tv_titulo).Text = _cliente.RazaoSocial;
                    }
                }
                else if (requestCode == (int)EN_RequestCode.MOTIVO_N_VENDA)
                {
                    this._idfAtualizaMsg = true;
                    Intent iRetorno = new Intent();
                    iRetorno.PutExtra(AC_PAC.INTENT_ES_COD_CLIENTE, _cliente.Codigo);
                    this.SetResult(Android.App.Result.Ok, iRetorno);
                    this.Finish();
                }
                else if (requestCode == (int)EN_RequestCode.PEDIDO)
                {
                    this._idfAtualizaMsg = true;
                    this.AtualizaQtdePedido();
                    Intent iRetorno = new Intent();
                    iRetorno.PutExtra(AC_PAC.INTENT_ES_COD_CLIENTE, _cliente.Codigo);
                    // A list reload is requested only when no daily upload records remain pending.
                    if (!MD_DescargaDiaria.VerificaRegistrosPendentes())
                    {
                        iRetorno.PutExtra(AC_PAC.INTENT_S_IDF_LISTA, true);
                    }
                    this.SetResult(Android.App.Result.Ok, iRetorno);
                    this.Finish();
                }
                else if (requestCode == (int)EN_RequestCode.PESQUISA_PEDIDO)
                {
                    this._idfAtualizaMsg = false;
                    // Survey finished during order opening: the chain resumes at the first
                    // validation pass.
                    AberturaPedido_ValidaAberturaParte1();
                }
            }
            else
            {
                if (resultCode == Android.App.Result.Canceled)
                {
                    this._idfAtualizaMsg = true;
                    // Cancelling the header of an order started from maintenance returns the user
                    // to the maintenance list.
                    if (requestCode == (int)EN_RequestCode.CABECALHO_MANUTENCAO)
                    {
                        this.AbreManuntencaoPedidos();
                    }
                    if (requestCode == (int)EN_RequestCode.MANUTENCAO_PEDIDOS)
                    {
                        this.AtualizaQtdePedido();
                    }
                }
                else if (resultCode == Android.App.Result.FirstUser)
                {
                    // FirstUser from maintenance closes this panel as well, returning Ok and the
                    // client code.
                    this._idfAtualizaMsg = true;
                    if (requestCode == (int)EN_RequestCode.MANUTENCAO_PEDIDOS)
                    {
                        Intent iRetorno = new Intent();
                        iRetorno.PutExtra(AC_PAC.INTENT_ES_COD_CLIENTE, _cliente.Codigo);
                        this.SetResult(Android.App.Result.Ok, iRetorno);
                        this.Finish();
                    }
                }
            }

            // A return from location settings under one of these codes retries collection for the
            // same flow. The int is cast back to the enum, and VerificaGPSAtivo's switch maps it
            // (INICIA_GPS_CABECALHO_PAC goes through the default case).
            if (requestCode == (int)EN_RequestCode.INICIA_GPS_CABECALHO_PAC
                || requestCode == (int)EN_RequestCode.INICIA_GPS_CABECALHO_MANUTENCAO
                || requestCode == (int)EN_RequestCode.INICIA_GPS_MOTIVO_N_VENDA
                || requestCode == (int)EN_RequestCode.INICIA_GPS_LEV_ESTOQUE
                || requestCode == (int)EN_RequestCode.INICIA_GPS_PESQ_PRECO)
            {
                this._idfAtualizaMsg = false;
                VerificaGPSAtivo((EN_RequestCode)requestCode, true);
            }
            else if (requestCode == (int)EN_RequestCode.INICIA_GPS_IDGPS)
            {
                // Releases the manager so that IniciaControleGPS builds a new one, then repeats
                // the GPS-on check.
                FinalizaControleGPS();
                AberturaPedido_ValidaGPSAtivo();
            }
        }

        /// <summary>
        /// Validates the daily upload and opens the upload screen under DESCARGA_DSC_GERAR. It runs
        /// after the order-status update in ValidaPreDescarga.
        /// </summary>
        public void ValidaDescarga()
        {
            string msgTemp = "";
            if (!MD_DescargaDiaria.ValidaDescarga(ref msgTemp))
            {
                Ldx_AlertDialog.Alerta(msgTemp, this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            AbreDescarregar(EN_RequestCode.DESCARGA_DSC_GERAR);
        }

        #region Pesquisar
        /// <summary>
        /// Requires a survey sample for the client and a survey for the team's survey route. If any
        /// of the sample's surveys needs GPS, collection starts without a progress dialog. The
        /// survey screen opens in the same call rather than after the read; the read's completion
        /// only releases GPS updates.
        /// </summary>
        private void AbrePesquisar(EN_RequestCode requestCode)
        {
            MDS_PesquisaAmostra amostra = new MDS_PesquisaAmostra(_cliente.CodAmostraPesquisa());
            if (amostra.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Este cliente não possui cadastro de pesquisa!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            string codRoteiro = MDN_GlobalVars.Usuario.Equipe.CodRoteiroPesquisa();
            if (!amostra.PossuiPesquisa(codRoteiro, true))
            {
                Ldx_AlertDialog.Alerta("Não existe pesquisa para este cliente!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            if (ValidaGPSPesquisa(amostra))
            {
                if (requestCode == EN_RequestCode.PESQUISA_PAC)
                {
                    VerificaGPSAtivo(EN_RequestCode.INICIA_GPS_PESQUISA_PAC, false);
                }
                else if (requestCode == EN_RequestCode.PESQUISA_PEDIDO)
                {
                    VerificaGPSAtivo(EN_RequestCode.INICIA_GPS_PESQUISA_PEDIDO, false);
                }
            }

            AbreTelaPesquisa(requestCode);
        }

        /// <summary>
        /// requestCode is PESQUISA_PAC or PESQUISA_PEDIDO. Only an Ok result under PESQUISA_PEDIDO
        /// resumes the order chain.
        /// </summary>
        private void AbreTelaPesquisa(EN_RequestCode requestCode)
        {
            Intent iAc = new Intent(this, typeof(ACS_PesquisasAmostra));
            iAc.PutExtra(ACS_PesquisasAmostra.INTENT_E_COD_AMOSTRA, _cliente.CodAmostraPesquisa());
            iAc.PutExtra(ACS_PesquisasAmostra.INTENT_E_COD_ROTEIRO, MDN_GlobalVars.Usuario.Equipe.CodRoteiroPesquisa());
            StartActivityForResult(iAc, (int)requestCode);
        }
        #endregion

        /// <summary>
        /// Blocked when the base class's date/time check fails. The history screen is opened
        /// without a result.
        /// </summary>
        private void AbreHistoricoEventos()
        {
            if (!ValidaDataHoraAlterada())
                return;

            Intent iAc = new Intent(this, typeof(AC_ListaHistoricoEventosCliente));
            iAc.PutExtra(AC_ListaHistoricoEventosCliente.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            this.StartActivity(iAc);
        }

        /// <summary>
        /// Returns true when the sample's surveys for the team's survey route include a row that
        /// matches "IDCGPS = 1" in the table search. The using block disposes the table in both
        /// cases.
        /// </summary>
        public bool ValidaGPSPesquisa(MDS_PesquisaAmostra amostra)
        {
            using (System.Landix.Ldx_DbDataTable tabPesquisa = amostra.SelecionaPesquisas(MDN_GlobalVars.Usuario.Equipe.CodRoteiroPesquisa()))
            {
                if (tabPesquisa.Search("IDCGPS = 1"))
                    return true;
            }

            return false;
        }

        #region Controle GPS
        /// <summary>
        /// Creates and registers the global manager only when none exists, so repeated calls add no
        /// second registration. It asks for updates at least every 1000 ms with no minimum
        /// distance, using the best enabled provider for fine accuracy and high power.
        /// </summary>
        protected void IniciaControleGPS()
        {
            if (MD_GlobalVars.LocalizacaoGPS == null)
            {
                MD_GlobalVars.LocalizacaoGPS = (LocationManager)GetSystemService(LocationService);
                Criteria crit = new Criteria();
                crit.Accuracy = Accuracy.Fine;
                crit.PowerRequirement = Power.High;
                try
                {
                    MD_GlobalVars.LocalizacaoGPS.RequestLocationUpdates(MD_GlobalVars.LocalizacaoGPS.GetBestProvider(crit, true), 1000, 0, this);
                }
                catch (Exception)
                {
                    // If the registration throws, the manager is released and created again, and
                    // the GPS provider is requested by name.
                    FinalizaControleGPS();
                    MD_GlobalVars.LocalizacaoGPS = (LocationManager)GetSystemService(LocationService);
                    MD_GlobalVars.LocalizacaoGPS.RequestLocationUpdates(LocationManager.GpsProvider, 1000, 0, this);
                }
            }
        }

        /// <summary>
        /// Maps the flow's code to a settings request code and a task ID. For example,
        /// CABECALHO_PAC gives INICIA_GPS_CABECALHO_PAC and COLETA_GPS_CABECALHO_PAC.
        /// INICIA_GPS_CABECALHO_PAC itself falls to the default case with the same pair, so a retry
        /// after the settings screen behaves like the first attempt.
        /// </summary>
        private void VerificaGPSAtivo(AC_PAC.EN_RequestCode requestCode, bool exibeProgress)
        {
            AC_PAC.EN_RequestCode requestCodeGPS;
            IniciaControleGPS();

            EN_IdAsyncTask idAsync;

            switch (requestCode)
            {
                case EN_RequestCode.CABECALHO_PAC:
                    requestCodeGPS = EN_RequestCode.INICIA_GPS_CABECALHO_PAC;
                    idAsync = EN_IdAsyncTask.COLETA_GPS_CABECALHO_PAC;
                    break;
                case EN_RequestCode.CABECALHO_MANUTENCAO:
                case EN_RequestCode.INICIA_GPS_CABECALHO_MANUTENCAO:
                    requestCodeGPS = EN_RequestCode.INICIA_GPS_CABECALHO_MANUTENCAO;
                    idAsync = EN_IdAsyncTask.COLETA_GPS_CABECALHO_MANUTENCAO;
                    break;
                case EN_RequestCode.INICIA_GPS_MOTIVO_N_VENDA:
                    requestCodeGPS = EN_RequestCode.INICIA_GPS_MOTIVO_N_VENDA;
                    idAsync = EN_IdAsyncTask.COLETA_GPS_MOTIVO_N_VENDA;
                    break;
                case EN_RequestCode.INICIA_GPS_LEV_ESTOQUE:
                    requestCodeGPS = EN_RequestCode.INICIA_GPS_LEV_ESTOQUE;
                    idAsync = EN_IdAsyncTask.COLETA_GPS_LEV_ESTOQUE;
                    break;
                case EN_RequestCode.INICIA_GPS_PESQ_PRECO:
                    requestCodeGPS = EN_RequestCode.INICIA_GPS_PESQ_PRECO;
                    idAsync = EN_IdAsyncTask.COLETA_GPS_PESQ_PRECO;
                    break;
                case EN_RequestCode.INICIA_GPS_PESQUISA_PAC:
                    requestCodeGPS = EN_RequestCode.INICIA_GPS_PESQUISA_PAC;
                    idAsync = EN_IdAsyncTask.COLETA_GPS_PESQ_PAC;
                    break;
                case EN_RequestCode.INICIA_GPS_PESQUISA_PEDIDO:
                    requestCodeGPS = EN_RequestCode.INICIA_GPS_PESQUISA_PEDIDO;
                    idAsync = EN_IdAsyncTask.COLETA_GPS_PESQ_PEDIDO;
                    break;
                default:
                    requestCodeGPS = EN_RequestCode.INICIA_GPS_CABECALHO_PAC;
                    idAsync = EN_IdAsyncTask.COLETA_GPS_CABECALHO_PAC;
                    break;
            }

            // GPS off: the alert's OK opens location settings under the mapped code, and
            // ProcessaActivityResult retries from there. No collection runs now.
            if (!MD_GlobalVars.LocalizacaoGPS.IsProviderEnabled(LocationManager.GpsProvider))
            {
                Ldx_AlertDialog.Alerta("A leitura GPS requer que o GPS esteja ligado. Por favor, ative o seu GPS!", this, delegate(object sender, System.EventArgs e) { this.AtivaGPS(requestCodeGPS); }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            Executa_ColetaGPS(idAsync, exibeProgress);
        }


        /// <summary>
        /// Opens the system location settings. The return arrives under requestCode, which
        /// ProcessaActivityResult uses to choose the retry.
        /// </summary>
        private void AtivaGPS(EN_RequestCode requestCode)
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            StartActivityForResult(intent, (int)requestCode);
        }

        /// <summary>
        /// Unregisters this listener, then disposes and clears the global manager. It does nothing
        /// when the manager is already null, so any later GPS step must call IniciaControleGPS
        /// first.
        /// </summary>
        private void FinalizaControleGPS()
        {
            if (MD_GlobalVars.LocalizacaoGPS != null)
            {
                MD_GlobalVars.LocalizacaoGPS.RemoveUpdates(this);
                MD_GlobalVars.LocalizacaoGPS.Dispose();
                MD_GlobalVars.LocalizacaoGPS = null;
            }
        }

        /// <summary>
        /// Updates are not handled here; AST_ColetaGPS reads the last known position instead.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
        }

        public void OnProviderDisabled(string provider)
        {
        }

        /// <summary>
        /// Registers for updates once a provider is enabled, but only if no manager exists yet.
        /// </summary>
        public void OnProviderEnabled(string provider)
        {
            IniciaControleGPS();
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
        }
        #endregion
    }
}
