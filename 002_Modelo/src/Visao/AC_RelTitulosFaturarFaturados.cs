/*
 * Drives one filter screen shared by five report kinds: title portfolio, orders to invoice,
 * invoiced orders, and two order-critique views. The kind is read from an integer Intent extra
 * into tipoRelatorio, and every later step branches on it. Setup lays out the view, wires
 * handlers, shows or hides filters per kind, and fills the spinners from model queries; the city
 * table and a quoted list of supervised team codes are kept as shared state. The view and print
 * buttons both go through GeraConsulta, which validates the dates and picks, turns them into
 * quoted filter strings, and runs GeraResumo or GeraMapa through an AST_Generica task.
 * OnPosPostExecuteAsyncTask then opens the generated HTML file or the map screen, while the
 * "complete order" checkbox instead passes dates and seller to a separate activity.
 */
using System;
using System.Data;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Modelo;
using System.Landix;
using Android.Media;
using Android.Text;
using Android.Graphics;
using DORTATIX;


namespace Visao
{
    /// <summary>
    /// Listing orientation and screen-size changes in ConfigurationChanges keeps Android from
    /// recreating the activity on those changes, so OnCreate and the += handler wiring inside it
    /// run once per instance and the chosen filters are kept.
    /// </summary>
    [Activity(Label = "Relatórios", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustPan,
    ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]

    public class AC_RelTitulosFaturarFaturados : ACN_Base
    {
        #region Atributos

        /// <summary>
        /// Variável utilizada para receber o tipo de relatório no intent.
        /// </summary>
        public const string INTENT_E_TIPO_RELATORIO = "com.landix.AC_RelTitulosFaturarFaturados.TIPO_RELATORIO";

        /// <summary>
        /// Atributo utilizado para armazenar o tipo de relatório.
        /// </summary>
        private Modelo.EN_TipoRelatorio tipoRelatorio;
        /// <summary>
        /// Atributo de onde serão armazenadas as cidades que os vendedores atendem (lista atrelada ao filtro das cidades na tela!).
        /// </summary>
        private Ldx_DbDataTable _DTCIDADE;
        /// <summary>
        /// Códigos das equipes supervisionadas, entre aspas e separados por vírgula.
        /// </summary>
        private string _codEquipesSupervisor = "";

        /// <summary>
        /// Identificadores das tarefas assíncronas da tela.
        /// </summary>
        private enum EN_IdAsyncTask
        {
            /// <summary>
            /// RELATORIO selects GeraResumo and, on completion, the HTML viewer; the value travels
            /// as AST_Generica.ID and comes back as idAsyncTask in OnPosPostExecuteAsyncTask.
            /// </summary>
            RELATORIO = 0,
            /// <summary>
            /// MAPA selects GeraMapa and the map screen; only the print button requests it, and
            /// IniciaActivity wires that button just for the two critique kinds.
            /// </summary>
            MAPA = 1,
        }

        #endregion
        #region Elementos da tela

        /// <summary>
        /// Spinner com a lista de vendedores que o vendedor atende.
        /// </summary>
        private COB_Spinner spn_vendedores;
        /// <summary>
        /// Spinner com a lista de cidades que o vendedor atende.
        /// </summary>
        private COB_Spinner spn_cidades;
        /// <summary>
        /// Spinner com a lista de grupos de clientes que o vendedor atende.
        /// </summary>
        private COB_Spinner spn_grupoClientes;
        /// <summary>
        /// Spinner com a lista de clientes que o vendedor atende.
        /// </summary>
        private COB_Spinner spn_clientes;
        /// <summary>
        /// Spinner com a lista de tipos de operação.
        /// </summary>
        private COB_Spinner spn_tipoOperacao;
        /// <summary>
        /// CheckBox para exibir os títulos do cliente.
        /// </summary>
        private CheckBox ckb_titulosCliente;
        /// <summary>
        /// CheckBox para exibir o pedido completo.
        /// </summary>
        private CheckBox ckb_pedCompleto;
        /// <summary>
        /// Botão para informar o Início da Data.
        /// </summary>
        private Button btn_dataInicial;
        /// <summary>
        /// Botão para informar o Fim da Data.
        /// </summary>
        private Button btn_dataFinal;
        #endregion
        #region Métodos

        /// <summary>
        /// Método chamado na criação da activity.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // All setup, including reading the report kind from the Intent, happens here once per
            // instance.
            IniciaActivity();
        }

        /// <summary>
        /// Método chamado quando a data for clicada.
        /// </summary>
        private void btn_dataInicial_Click(object sender, EventArgs e)
        {
            // Rebuilds the picker's start date from the button text in dd/MM/yyyy form: characters
            // 6-9 give the year, 3-4 the month and 0-1 the day. The month is lowered by one
            // because DatePickerDialog counts months from zero. The text must keep that exact
            // layout, or Substring or int.Parse throws.
            new DatePickerDialog(this, dtp_dataInicial_TimePickerCallback, int.Parse(((Button)btn_dataInicial).Text.Substring(6, 4)), int.Parse(((Button)btn_dataInicial).Text.Substring(3, 2)) - 1, int.Parse(((Button)btn_dataInicial).Text.Substring(0, 2))).Show();
        }

        /// <summary>
        /// Método chamado quando a data for clicada.
        /// </summary>
        private void btn_dataFinal_Click(object sender, EventArgs e)
        {
            // Same parsing as the start-date button; the picked date is written back as text by
            // dtp_dataFinal_TimePickerCallback, so the button text is the only place the chosen
            // date is kept.
            new DatePickerDialog(this, dtp_dataFinal_TimePickerCallback, int.Parse(((Button)btn_dataFinal).Text.Substring(6, 4)), int.Parse(((Button)btn_dataFinal).Text.Substring(3, 2)) - 1, int.Parse(((Button)btn_dataFinal).Text.Substring(0, 2))).Show();
        }

        /// <summary>
        /// Método que ocorrerá quando a data for alterada (inicial).
        /// </summary>
        void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            ((Button)btn_dataInicial).Text = e.Date.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Método que ocorrerá quando a data for alterada (final).
        /// </summary>
        void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            ((Button)btn_dataFinal).Text = e.Date.ToString("dd/MM/yyyy");
        }

        /// <summary>
        /// Método aguarda o clique no checkBox de "Exibir títulos do cliente"
        /// </summary>
        private void Ckb_titulosCliente_Click(object sender, EventArgs e)
        {
            // The two checkboxes are mutually exclusive. Setting ckb_pedCompleto.Checked in code
            // does not raise its Click, so this handler itself re-enables the city and client
            // spinners that Ckb_pedCompleto_Click disabled. Unchecking this box changes nothing
            // else.
            if (ckb_titulosCliente.Checked)
            {
                ckb_pedCompleto.Checked = false;
                spn_cidades.Enabled = true;
                spn_clientes.Enabled = true;
            }
        }

        /// <summary>
        /// Método aguarda o clique no checkBox de "Exibir pedido completo"
        /// </summary>
        private void Ckb_pedCompleto_Click(object sender, EventArgs e)
        {
            // Checking "complete order" clears the title checkbox, reloads the city and client
            // spinners from their queries (which also replaces _DTCIDADE), then locks them.
            // AbrePedidosFaturadosCompletos sends fixed city and client values anyway, so only
            // seller and dates matter on that path.
            if (ckb_pedCompleto.Checked)
            {
                ckb_titulosCliente.Checked = false;
                PopulaSpinnerCidades();
                PopulaSpinnerClientes();
                spn_cidades.Enabled = false;
                spn_clientes.Enabled = false;
            }
            else
            {
                spn_cidades.Enabled = true;
                spn_clientes.Enabled = true;
            }
        }

        /// <summary>
        /// Método sobrescrito chamado quando a Activity retoma a execução.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the unread-message indicator for the module matching the report kind on
            // every return to the screen, not only on creation.
            if(tipoRelatorio == EN_TipoRelatorio.REL_CARTEIRA_TITULOS)
                AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_CARTEIRA_TITULOS);
            else if(tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR)
                AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_PEDIDOS_A_FATURAR);
            else if (tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_FATURADOS)
                AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_PEDIDOS_FATURADOS);
            else if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG)
                AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_CRTCA_PED_SG);
        }

        /// <summary>
        /// Método que inicia as configurações da activity.
        /// </summary>
        private void IniciaActivity()
        {
            // NENHUM remains the module when the report kind matches none of the branches below,
            // and is then passed to ExibeMensagensSeNecessario.
            EN_Modulos enModulo = EN_Modulos.NENHUM;
            // Must run first, because it assigns every spinner, checkbox and button field that the
            // branches and Popula methods below use.
            CarregaComponentesVisuais();
            ckb_pedCompleto.Visibility = ViewStates.Gone;
            // A missing extra yields 0 cast to EN_TipoRelatorio. The value has to be set before
            // any Popula call, since each of them branches on it.
            tipoRelatorio = (EN_TipoRelatorio)Intent.GetIntExtra(INTENT_E_TIPO_RELATORIO, 0);

            if (tipoRelatorio == EN_TipoRelatorio.REL_CARTEIRA_TITULOS)
            {
                // Each kind wires the messages button, logs the module execution and sets its own
                // title. Handlers are attached with += only once, because IniciaActivity runs only
                // from OnCreate.
                GetImageButton(Resource.Id.ibt_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.REL_CARTEIRA_TITULOS); };
                enModulo = EN_Modulos.REL_CARTEIRA_TITULOS;
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_CARTEIRA_TITULOS, ENN_AcaoDireito.EXECUTAR, "");
                GetTextView(Resource.Id.tv_titulo).Text = "Carteira de Títulos";
                // Only the portfolio report fills and shows the customer-group filter; the other
                // kinds hide it, and GeraConsulta sends an empty group for them.
                PopulaSpinnerGrupoClientes();
                FindViewById<TextView>(Resource.Id.tv_grupoClientes).Visibility = ViewStates.Visible;
                spn_grupoClientes.Visibility = ViewStates.Visible;
                GetButton(Resource.Id.btn_imprimir).Visibility = ViewStates.Gone;
            }
            else if (tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR)
            {
                GetImageButton(Resource.Id.ibt_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.REL_PEDIDOS_A_FATURAR); };
                enModulo = EN_Modulos.REL_PEDIDOS_A_FATURAR;
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_PEDIDOS_A_FATURAR, ENN_AcaoDireito.EXECUTAR, "");
                GetTextView(Resource.Id.tv_titulo).Text = "Pedidos a Faturar";
                FindViewById<TextView>(Resource.Id.tv_grupoClientes).Visibility = ViewStates.Gone;
                spn_grupoClientes.Visibility = ViewStates.Gone;
                GetButton(Resource.Id.btn_imprimir).Visibility = ViewStates.Gone;
            }
            else if (tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_FATURADOS)
            {
                GetImageButton(Resource.Id.ibt_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.REL_PEDIDOS_FATURADOS); };
                enModulo = EN_Modulos.REL_PEDIDOS_FATURADOS;
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_PEDIDOS_FATURADOS, ENN_AcaoDireito.EXECUTAR, "");
                GetTextView(Resource.Id.tv_titulo).Text = "Pedidos Faturados";
                FindViewById<TextView>(Resource.Id.tv_grupoClientes).Visibility = ViewStates.Gone;
                spn_grupoClientes.Visibility = ViewStates.Gone;
                GetButton(Resource.Id.btn_imprimir).Visibility = ViewStates.Gone;

                // The complete-order checkbox, hidden at start, appears only for invoiced orders
                // when the profile flag allows it. On every other kind ckb_pedCompleto cannot be
                // checked, so GeraConsulta takes the async path.
                if (MDN_GlobalVars.ParametrosPerfil.IdfExibePedidoCompletoRelPedFat)
                    ckb_pedCompleto.Visibility = ViewStates.Visible;
            }
            else if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG)
            {
                GetImageButton(Resource.Id.ibt_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_CRTCA_PED_SG); };
                enModulo = EN_Modulos.ADMIN_VENDA_CRTCA_PED_SG;
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_CRTCA_PED_SG, ENN_AcaoDireito.EXECUTAR, "");
                GetTextView(Resource.Id.tv_titulo).Text = "Crítica de Pedidos (Dados do Sistema de Gestão)";
                FindViewById<TextView>(Resource.Id.tv_grupoClientes).Visibility = ViewStates.Gone; // Grupo de Clientes
                spn_grupoClientes.Visibility = ViewStates.Gone;
                FindViewById<TextView>(Resource.Id.tv_tipoOperacao).Visibility = ViewStates.Gone; // Tipo de Operacao
                spn_tipoOperacao.Visibility = ViewStates.Gone;
                // The critique kinds hide the title checkbox, but GeraConsulta sets it to true for
                // them before starting the task, so their queries receive true for that argument.
                ckb_titulosCliente.Visibility = ViewStates.Gone;
                GetButton(Resource.Id.btn_imprimir).Visibility = ViewStates.Visible;
                // Print runs the same validation and filter building as view, but selects
                // GeraMapa, which produces a select for the map screen instead of an HTML file.
                GetButton(Resource.Id.btn_imprimir).Click += delegate { GeraConsulta((int)EN_IdAsyncTask.MAPA); };
            }
            else if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                // The client-positivation kind reuses the SAM critique module for messages and
                // logging, and repeats the SG kind's visibility choices.
                GetImageButton(Resource.Id.ibt_mensagens).Click += delegate { AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_CRTCA_PED_SAM); };
                enModulo = EN_Modulos.ADMIN_VENDA_CRTCA_PED_SAM;
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_CRTCA_PED_SAM, ENN_AcaoDireito.EXECUTAR, "");
                GetTextView(Resource.Id.tv_titulo).Text = "Crítica de Pedidos (Dados do Sistema de Automação Móvel)";
                FindViewById<TextView>(Resource.Id.tv_grupoClientes).Visibility = ViewStates.Gone; // Grupo de Clientes
                spn_grupoClientes.Visibility = ViewStates.Gone;
                FindViewById<TextView>(Resource.Id.tv_tipoOperacao).Visibility = ViewStates.Gone; // Tipo de Operacao
                spn_tipoOperacao.Visibility = ViewStates.Gone;
                ckb_titulosCliente.Visibility = ViewStates.Gone;
                GetButton(Resource.Id.btn_imprimir).Visibility = ViewStates.Visible;
                GetButton(Resource.Id.btn_imprimir).Click += delegate { GeraConsulta((int)EN_IdAsyncTask.MAPA); };
            }

            // Spinners are filled after the kind-specific setup so tipoRelatorio is known.
            // PopulaSpinnerVendedores also builds _codEquipesSupervisor, which GeraConsulta and
            // AbrePedidosFaturadosCompletos read.
            PopulaSpinnerVendedores();
            PopulaSpinnerCidades();
            PopulaSpinnerClientes();
            PopulaSpinnerTipoOperacao();

            // Both dates start at today in the dd/MM/yyyy layout that every date parser in this
            // class expects.
            btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            // Hides the progress overlay made visible in CarregaComponentesVisuais, now that the
            // spinner queries have run.
            GetFrameLayout(Resource.Id.fl_progresso).Visibility = ViewStates.Gone;

            ACN_Mensagem.ExibeMensagensSeNecessario(enModulo, "", this);
        }

        /// <summary>
        /// Método utilizado para montar os componentes visuais da tela.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            // One layout serves all report kinds; per-kind visibility is adjusted afterwards in
            // IniciaActivity.
            SetContentView(Resource.Layout.lyt_relfaturadofaturar);
            // Stays visible while IniciaActivity runs its spinner queries, and is hidden at the
            // end of it.
            GetFrameLayout(Resource.Id.fl_progresso).Visibility = ViewStates.Visible;
            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
            spn_cidades = FindViewById<COB_Spinner>(Resource.Id.spn_cidades);
            spn_grupoClientes = FindViewById<COB_Spinner>(Resource.Id.spn_grupoClientes);
            spn_clientes = FindViewById<COB_Spinner>(Resource.Id.spn_clientes);
            spn_tipoOperacao = FindViewById<COB_Spinner>(Resource.Id.spn_tipoOperacao);
            ckb_titulosCliente = FindViewById<CheckBox>(Resource.Id.ckb_titulosCliente);
            ckb_titulosCliente.Click += Ckb_titulosCliente_Click;
            ckb_pedCompleto = FindViewById<CheckBox>(Resource.Id.ckb_pedCompleto);
            ckb_pedCompleto.Click += Ckb_pedCompleto_Click;
            btn_dataInicial = FindViewById<Button>(Resource.Id.btn_datainicial);
            btn_dataFinal = FindViewById<Button>(Resource.Id.btn_datafinal);
            btn_dataInicial.Click += btn_dataInicial_Click;
            btn_dataFinal.Click += btn_dataFinal_Click;
            // The view button always asks for the HTML report; the map variant is wired separately
            // on the print button.
            GetButton(Resource.Id.btn_visualizar).Click += delegate { GeraConsulta((int)EN_IdAsyncTask.RELATORIO); };

            // Liberação de garbage collection
            AddDisposable(spn_vendedores);
            AddDisposable(spn_cidades);
            AddDisposable(spn_clientes);
            AddDisposable(spn_grupoClientes);
            AddDisposable(spn_tipoOperacao);
            AddDisposable(ckb_titulosCliente);
            AddDisposable(ckb_pedCompleto);
            AddDisposable(btn_dataInicial);
            AddDisposable(btn_dataFinal);

        }

        /// <summary>
        /// Método que popula o spinner dos vendedores.
        /// </summary>
        private void PopulaSpinnerVendedores()
        {
            // The supervised-teams table feeds both the seller spinner and _codEquipesSupervisor,
            // so both reflect the same rows.
            Ldx_DbDataTable ldkdtVendedoresSupervisionados = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);
            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.lyt_spinneritem, Resource.Layout.lyt_spinnerdropdownitem, ldkdtVendedoresSupervisionados);
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            // Preselects the user's own team code in the CDEQP value column, shown by its DSNOME.
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);

            // Non-supervisors are locked to their own team on the portfolio. For the other kinds
            // they may still pick when the profile's previous-orders filter flag is not "0".
            if (tipoRelatorio == EN_TipoRelatorio.REL_CARTEIRA_TITULOS)
            {
                if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                    spn_vendedores.Enabled = false;
            }
            else
            {
                if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && MDN_GlobalVars.ParametrosPerfil.IdfFiltroRelPedidosAnteriores == "0")
                    spn_vendedores.Enabled = false;
            }

            
            // Appends ", 'code'" per row with embedded quotes doubled, then drops the first
            // character, leaving a space-led list: rows A and B give ", 'A', 'B'" and then " 'A',
            // 'B'". The field is never reset, so this must run once per instance, and an empty
            // table would make Substring(1) throw.
            foreach(DataRow dr in ldkdtVendedoresSupervisionados.DataSource.Rows)
            {
                _codEquipesSupervisor = _codEquipesSupervisor + ", '" + EscapaAspas(dr["CDEQP"].ToString()) + "'";
            }

            _codEquipesSupervisor = _codEquipesSupervisor.Substring(1);
        }

        /// <summary>
        /// Método que popula o spinner das cidades.
        /// </summary>
        private void PopulaSpinnerCidades()
        {
            // Each kind draws cities from its own query. The table is kept in _DTCIDADE so
            // GeraConsulta can look the selection back up.
            if (tipoRelatorio == EN_TipoRelatorio.REL_CARTEIRA_TITULOS)
            {
                _DTCIDADE = MD_Cidade.SelecionaCidades(true, true, true, "-1");
            }
            else if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG || tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                _DTCIDADE = MD_Cidade.SelecionaCidadesRelatorioCriticaPedidos(true, true);
            }
            else
            {
                _DTCIDADE = MD_Cidade.SelecionaCidadesTipoRelatorioPedidoFaturadoFaturar(true, true, tipoRelatorio);
            }

            // The spinner's value is CDCIDUF; GeraConsulta resolves it through _DTCIDADE into
            // separate CDCID and DSUF values.
            spn_cidades.ConfiguraSpinner(this, Resource.Layout.lyt_spinneritem, Resource.Layout.lyt_spinnerdropdownitem, _DTCIDADE);
            spn_cidades.SetDisplayColumn("DSCID");
            spn_cidades.SetValueColumn("CDCIDUF");
        }

        /// <summary>
        /// Método que popula o spinner dos grupos de clientes.
        /// </summary>
        private void PopulaSpinnerGrupoClientes()
        {
            Ldx_DbDataTable ldkdtGrupoClientes = null;

            ldkdtGrupoClientes = MD_Cliente.SelecionaGrupoClientes(true, true);

            this.spn_grupoClientes.ConfiguraSpinner(this, Resource.Layout.lyt_spinneritem, Resource.Layout.lyt_spinnerdropdownitem, ldkdtGrupoClientes);
            spn_grupoClientes.SetDisplayColumn("DSGRCL");
            spn_grupoClientes.SetValueColumn("CDGRCL");

            if (spn_grupoClientes.DataTable.RecordCount == 2)
                spn_grupoClientes.Enabled = false;
        }

        /// <summary>
        /// Método que popula o spinner dos clientes.
        /// </summary>
        private void PopulaSpinnerClientes()
        {
            Ldx_DbDataTable ldkdtClientes = null;

            // The portfolio lists all customers, the critique kinds use their own customer query,
            // and the order reports filter customers by tipoRelatorio.
            if (tipoRelatorio == EN_TipoRelatorio.REL_CARTEIRA_TITULOS)
            {
                MD_Cliente mdCliente = new MD_Cliente();
                ldkdtClientes = mdCliente.SelecionaTodosClientes(true, true);
            }
            else if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG || tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                MD_Cliente mdCliente = new MD_Cliente();
                ldkdtClientes = mdCliente.SelecionaClientesRelatorioCriticaPedidos(true, true);
            }
            else
            {
                MD_Cliente mdCliente = new MD_Cliente();
                ldkdtClientes = mdCliente.SelecionaClientesTipoRelatorioPedidoFaturadoFaturar(true, true, tipoRelatorio);
            }

            // The CDCL value column is what GeraConsulta quotes as the client filter.
            this.spn_clientes.ConfiguraSpinner(this, Resource.Layout.lyt_spinneritem, Resource.Layout.lyt_spinnerdropdownitem, ldkdtClientes);
            spn_clientes.SetDisplayColumn("DSRAZ");
            spn_clientes.SetValueColumn("CDCL");
        }

        /// <summary>
        /// Método que popula o spinner dos tipos de operação.
        /// </summary>
        private void PopulaSpinnerTipoOperacao()
        {
            // The operation filter is offered for every kind except the portfolio. GeraConsulta
            // maps positions 1 and 2 of the tiposoperacaonota list to operation codes.
            if (tipoRelatorio != EN_TipoRelatorio.REL_CARTEIRA_TITULOS)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1) // como esse campo pode estar 1 para o gestor, só exibe o campo na tela se este for igual à False
                {
                    ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Resource.Layout.lyt_spinneritem, Resources.GetStringArray(Resource.Array.tiposoperacaonota));
                    adapter.SetDropDownViewResource(Resource.Layout.lyt_spinnerdropdownitem);
                    spn_tipoOperacao.Adapter = adapter;
                }
            }
            else
            {
                spn_tipoOperacao.Visibility = ViewStates.Gone;
                GetTextView(Resource.Id.tv_tipoOperacao).Visibility = ViewStates.Gone;
            }

        }

        /// <summary>
        /// Valida se todos os campos necessários foram preenchidos
        /// </summary>
        private bool ValidaCamposObrigatorios()
        {
            // Dates are rebuilt from the button texts without the month shift, since DateTime
            // counts months from one. Equal dates pass; only a start after the end is rejected.
            DateTime dataInicial = new DateTime(int.Parse(((Button)btn_dataInicial).Text.Substring(6, 4)), int.Parse(((Button)btn_dataInicial).Text.Substring(3, 2)), int.Parse(((Button)btn_dataInicial).Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(int.Parse(((Button)btn_dataFinal).Text.Substring(6, 4)), int.Parse(((Button)btn_dataFinal).Text.Substring(3, 2)), int.Parse(((Button)btn_dataFinal).Text.Substring(0, 2)));
            if (dataInicial > dataFinal)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }

            // Checks run in order and stop at the first failure, so only one alert appears. A
            // client is required with the title checkbox only outside the two critique kinds.
            if (ckb_titulosCliente.Checked)
            {
                if (!spn_clientes.IsSelected() && 
                    tipoRelatorio != EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG &&
                    tipoRelatorio != EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                {
                    Ldx_AlertDialog.Alerta("Para exibir os títulos do cliente é necessário a seleção de um cliente!", this, null, true, ENN_TipoAlerta.NENHUM);
                    return false;
                }
            }

            if (!spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Duplica as aspas simples de um valor que será colocado entre aspas.
        /// </summary>
        private static string EscapaAspas(string valor)
        {
            // Null becomes empty, and each single quote is doubled so the value can sit inside
            // single quotes: a'b becomes a''b.
            return (valor ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Método que gera as demais informações para montar a consulta.
        /// </summary>
        private void GeraConsulta(int asyncID)
        {
            // Nothing is built or launched when validation fails; the alert it showed is the only
            // feedback.
            if (!ValidaCamposObrigatorios())
                return;

            // The "-1" and "" defaults are distinct values passed unchanged to the query builders
            // when no branch overrides them; vendedor is replaced in every branch below.
            string vendedor = "";
            string cidade = "-1";
            string grupoCliente = "-1";
            string cliente = "-1";
            string tipoOperacao = "";
            string uf = "";

            if (!ckb_pedCompleto.Checked)
            {
                //VENDEDOR
                if (tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_FATURADOS ||
                    tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR ||
                    tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG ||
                    tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                {
                    // For the order and critique kinds, a profile flag of "1" with the "-1" item
                    // chosen forwards "-1" itself. Otherwise "-1" expands to the supervised-team
                    // list, and any other pick becomes one quoted code such as 'A'.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroRelPedidosAnteriores == "1" && spn_vendedores.GetSelectedValue() == "-1")
                    {
                        vendedor = "-1";
                    }
                    else if (spn_vendedores.SelectedItemPosition >= 0 && spn_vendedores.GetSelectedValue() == "-1")
                    {
                        vendedor = _codEquipesSupervisor;
                    }
                    else
                    {
                        vendedor = "'" + EscapaAspas(spn_vendedores.GetSelectedValue()) + "'";
                    }
                }
                else
                {
                // The portfolio has no "-1" passthrough: with a valid position, the "-1" item
                // expands to _codEquipesSupervisor.
                if (spn_vendedores.SelectedItemPosition >= 0 && spn_vendedores.GetSelectedValue() == "-1")
                {
                        vendedor = _codEquipesSupervisor;
                }
                else
                {
                    vendedor = "'" + EscapaAspas(spn_vendedores.GetSelectedValue()) + "'";
                    }
                }

                //CIDADE
                if (spn_cidades.SelectedItemPosition > 0 && spn_cidades.GetSelectedValue() != "-1")
                {
                    // A city counts only past position 0 and when its value is not "-1". The
                    // CDCIDUF value is located in _DTCIDADE and split into quoted CDCID and DSUF;
                    // if Locate fails, both keep their defaults of "-1" and "". An empty selected
                    // value sends an empty city instead of "-1".
                    if(_DTCIDADE.Locate("CDCIDUF = '" + EscapaAspas(spn_cidades.GetSelectedValue()) + "'"))
                    {
                        cidade = "'" + EscapaAspas(_DTCIDADE.FieldByName("CDCID").AsString) + "'";
                        uf = "'" + EscapaAspas(_DTCIDADE.FieldByName("DSUF").AsString) + "'";
                    }
                }
                else if (spn_cidades.GetSelectedValue() == "")
                    cidade = "";

                //GRUPO CLIENTES
                if (tipoRelatorio == EN_TipoRelatorio.REL_CARTEIRA_TITULOS)
                {
                    // For the portfolio, the group follows the city rules with the selected CDGRCL
                    // quoted directly; every other kind sends an empty group.
                    if (spn_grupoClientes.SelectedItemPosition > 0 && spn_grupoClientes.GetSelectedValue() != "-1")
                        grupoCliente = "'" + EscapaAspas(spn_grupoClientes.GetSelectedValue()) + "'";
                    else if (spn_grupoClientes.GetSelectedValue() == "")
                        grupoCliente = "";
                }
                else
                    grupoCliente = "";

                // This happens after validation, and the checkbox keeps the true state for later
                // runs on the same screen.
                if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG ||
                    tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                {
                    ckb_titulosCliente.Checked = true;
                }

                //CLIENTE
                if (spn_clientes.SelectedItemPosition > 0 && spn_clientes.GetSelectedValue() != "-1")
                    cliente = "'" + EscapaAspas(spn_clientes.GetSelectedValue()) + "'";
                else if (spn_clientes.GetSelectedValue() == "")
                    cliente = "";

                //TIPO OPERAÇÃO
                if (spn_tipoOperacao.SelectedItemPosition == 1)
                    tipoOperacao = "'G', 'N'";
                else if (spn_tipoOperacao.SelectedItemPosition == 2)
                    tipoOperacao = "'B'";

                // The client filter follows the city rules. For the operation, position 1 sends
                // 'G', 'N', position 2 sends 'B', and any other position sends an empty string.
                // The task reports back through OnPosPostExecuteAsyncTask.
                AST_Generica _AC_RelTitulosFaturarFaturados = new AST_Generica();
                _AC_RelTitulosFaturarFaturados.OnPosPostExecute = OnPosPostExecuteAsyncTask;
                // The explicit delegate construction gives the conditional expression a type,
                // because a bare method group on both sides would have none.
                _AC_RelTitulosFaturarFaturados.MetodoExecucao = asyncID == (int)EN_IdAsyncTask.RELATORIO ? GeraResumo : new AST_Generica.DEN_MetodoExecucao(GeraMapa);
                _AC_RelTitulosFaturarFaturados.ID = asyncID; // Sempre colocar o ID da enum
                _AC_RelTitulosFaturarFaturados.Context = this;
                _AC_RelTitulosFaturarFaturados.ExibeProgressDialog = true;

                // Dates are parsed again from the button texts; validation has already shown they
                // parse and are in order.
                DateTime dataInicial = new DateTime(int.Parse(((Button)btn_dataInicial).Text.Substring(6, 4)), int.Parse(((Button)btn_dataInicial).Text.Substring(3, 2)), int.Parse(((Button)btn_dataInicial).Text.Substring(0, 2)));
                DateTime dataFinal = new DateTime(int.Parse(((Button)btn_dataFinal).Text.Substring(6, 4)), int.Parse(((Button)btn_dataFinal).Text.Substring(3, 2)), int.Parse(((Button)btn_dataFinal).Text.Substring(0, 2)));

                // Argument order fixes the param indices that GeraResumo and GeraMapa read: 0
                // start date, 1 end date, 2 seller, 3 city, 4 state, 5 client, 6 title checkbox, 7
                // operation, 8 group. Changing the order here means changing both readers.
                _AC_RelTitulosFaturarFaturados.Execute(dataInicial, dataFinal, vendedor, cidade, uf, cliente, ckb_titulosCliente.Checked, tipoOperacao, grupoCliente);
            }
            else
                AbrePedidosFaturadosCompletos();
        }

        /// <summary>
        /// Método que realiza a consulta e gera o resumo.
        /// </summary>
        private object GeraResumo(object[] param)
        {
            // The fixed name in the temp directory is the path OnPosPostExecuteAsyncTask checks
            // and hands to the viewer.
            string nomeArquivo = Modelo.MDN_Diretorios.DirTemp + "/resumo_reltitulosfat.html";
            string strHtml = string.Empty;

            bool resultado = false;
            strHtml = MDN_GlobalVars.Usuario.Equipe.GeraConsultaTitulosFaturarFaturados(ref resultado, tipoRelatorio, (DateTime)param[0], (DateTime)param[1], param[2].ToString(), param[3].ToString(),
                param[4].ToString(), param[5].ToString(), (bool)param[6], param[7].ToString(), param[8].ToString());

            // An empty result comes back as an empty string, which OnPosPostExecuteAsyncTask turns
            // into the no-data alert; a failed file write below does the same.
            if (string.IsNullOrEmpty(strHtml))
                return string.Empty;

            // Declares the page as UTF-8 for the HTML viewer.
            strHtml = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + strHtml;

            if (!Ldx_File.Escreve(nomeArquivo, strHtml, false))
                return string.Empty;

            return nomeArquivo;
        }

        /// <summary>
        /// Método que realiza a consulta e gera o mapa.
        /// </summary>
        private object[] GeraMapa(object[] param)
        {
            string selectExecutado = "";
            // The model returns the select text behind the map's customer list. It is trimmed and
            // wrapped in a one-element array, the shape OnPosPostExecuteAsyncTask unpacks for
            // MAPA.
            selectExecutado = MDN_GlobalVars.Usuario.Equipe.GeraConsultaMapaTitulosFaturarFaturados(tipoRelatorio, (DateTime)param[0], (DateTime)param[1], param[2].ToString(), param[3].ToString(),
                param[4].ToString(), param[5].ToString(), (bool)param[6], param[7].ToString(), param[8].ToString());

            return new object[] { selectExecutado.Trim() };
        }

     
        /// <summary>
        /// Método que ocorre após a realização do posPostExecute da classe AST_Generica.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // Both tasks report here, and an empty string means no data or a failed write. A map
            // result is an object[], whose ToString is its type name, so it never equals "" and
            // its element 0 is forwarded as is.
            if (result.ToString() == "")
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
            else
            {
                if (idAsyncTask == (int)EN_IdAsyncTask.RELATORIO)
                {
                    // The path is checked again before the viewer starts. The title extra follows
                    // the report kind, with shorter names for the critique kinds than the screen
                    // header uses.
                    if (!Ldx_File.Existe(result.ToString()))
                    {
                        Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
                        return;
                    }

                    Intent it = new Intent(this, typeof(ACN_Html));
                    if (tipoRelatorio == EN_TipoRelatorio.REL_CARTEIRA_TITULOS)
                        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Carteira de Títulos");
                    else if (tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_A_FATURAR)
                        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Pedidos a Faturar");
                    else if (tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_FATURADOS)
                        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Pedidos Faturados");
                    else if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_CRTCA_PED_SG)
                        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Crítica de Pedidos (SG)");
                    else if (tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Crítica de Pedidos (SAM)");
                    it.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
                    this.StartActivity(it);
                }
                else
                {
                    // The trimmed select from GeraMapa goes to the map screen as its select extra.
                    AbreActivityMapa(((object[])result)[0].ToString());
                }
            }
        }
        
        /// <summary>
        /// Método responsável por instanciar a activity de Mapas.
        /// </summary>
        /// <param name="selectExecutado">Select executado para gerar a lista de clientes do Mapa.</param>
        private void AbreActivityMapa(string selectExecutado)
        {
            Intent it = new Intent(this, typeof(ACN_PosicionamentoMapa));
            it.PutExtra(ACN_PosicionamentoMapa.INTENT_E_SQLEXECUTADO, selectExecutado);
            this.StartActivity(it);
        }

        #endregion

        #region Métodos Pedidos Faturados Completo
        /// <summary>
        /// Abre a tela de pedidos faturados completos
        /// </summary>
        private void AbrePedidosFaturadosCompletos()
        {
            // This path sends the dates as dd/MM/yyyy text and the seller. Everything else is
            // fixed: city and client "-1", empty state and operation, and true for showing orders,
            // matching the city and client spinners that the complete-order checkbox locks.
            string vendedor = "";
            string cidade = "-1";
            string cliente = "-1";
            string tipoOperacao = "";
            string uf = "";

            DateTime dataInicial = new DateTime(int.Parse(((Button)btn_dataInicial).Text.Substring(6, 4)), int.Parse(((Button)btn_dataInicial).Text.Substring(3, 2)), int.Parse(((Button)btn_dataInicial).Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(int.Parse(((Button)btn_dataFinal).Text.Substring(6, 4)), int.Parse(((Button)btn_dataFinal).Text.Substring(3, 2)), int.Parse(((Button)btn_dataFinal).Text.Substring(0, 2)));

            bool bExibeCidade = true;
            // The city-display flag is false only when the selected city value is an empty string.
            if ((spn_cidades.GetSelectedValue()).ToString() == "" && (spn_cidades.GetSelectedValue()).ToString() != "-1")
                bExibeCidade = false;
            
            // The seller uses the same three-way rule as the order kinds in GeraConsulta: "-1"
            // passthrough under the profile flag, the supervised-team list, or one quoted code.
            if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroRelPedidosAnteriores == "1" && spn_vendedores.GetSelectedValue() == "-1")
            {
                vendedor = "-1";
            }
            else if (spn_vendedores.SelectedItemPosition >= 0 && spn_vendedores.GetSelectedValue() == "-1")
            {
                vendedor = _codEquipesSupervisor;
            }
            else
            {
                vendedor = "'" + EscapaAspas(spn_vendedores.GetSelectedValue()) + "'";
            }
            
            Intent it = new Intent(this, typeof(AC_RelPedFaturadoCompleto));
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_DATA_INICIO, ((Button)btn_dataInicial).Text);
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_DATA_FIM, ((Button)btn_dataFinal).Text);
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_EQUIPE, vendedor);
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_CIDADE, cidade);
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_CLIENTE, cliente);
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_OPERACAO, tipoOperacao);
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_EXIBE_PEDIDOS, true);
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_UF, uf);
            it.PutExtra(AC_RelPedFaturadoCompleto.INTENT_E_EXIBE_CIDADE, bExibeCidade);
            this.StartActivity(it);
        }
        #endregion
    }
}
