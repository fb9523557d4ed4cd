/*
 * Builds positivation reports for clients or products, chosen by an int extra that is read on
 * creation. The screen sets its title, log entry and message module from that type, and fills a
 * team spinner from the supervised teams. It hides filters that do not apply and sets the date
 * range by default to the first of the current month up to today. The summary and chart buttons
 * both go through GeraConsulta, which validates, packs the filters into a positional argument
 * array and runs GeraResumo or GeraGrafico in an AST_Generica task. OnPosPostExecuteAsyncTask then
 * writes the returned HTML to a file and opens it in ACN_Html, or passes the three totals to
 * AC_RelPositivacaoGrafico.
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
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Relatórios", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, WindowSoftInputMode = Android.Views.SoftInput.StateAlwaysHidden | Android.Views.SoftInput.AdjustResize)]
    public class AC_RelPositivacao : ACN_Base
    {
        /// <summary>
        /// Intent extra key carrying an EN_TipoRelatorio value; when it is absent the report type
        /// is the enum value 0.
        /// </summary>
        public const string INTENT_E_TIPO_RELATORIO = "com.landix.AC_RelPositivacao.TIPO_RELATORIO";

        EN_TipoRelatorio _tipoRelatorio;
        COB_Spinner spn_vendedores;
        CheckBox ckb_pedidosNaoFaturados;
        CheckBox ckb_desconsiderarBonificacaoTroca;
        CheckBox ckb_exibirQtdVendas;
        TextView txv_tipoRelatorio;
        RadioButton rbt_produtosPositivados;
        RadioButton rbt_produtosNaoPositivados;
        Button btn_dataInicial;
        Button btn_dataFinal;
        /// <summary>
        /// Quoted, comma-separated codes of every team in the spinner, built in
        /// PopulaSpinnerVendedores and sent as the seller filter when "-1" (all sellers) is
        /// selected.
        /// </summary>
        private String _codEquipesSupervisor = "";

        /// <summary>
        /// Task IDs. Each one is stored in AST_Generica.ID and comes back as idAsyncTask, which
        /// tells the callback whether the result is HTML text or chart totals.
        /// </summary>
        private static class EN_IdAsyncTask
        {
            public const int RELATORIO = 0;
            public const int GRAFICO = 1;
        }

        /// <summary>
        /// Chamado quando a tela é criada
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Runs once per creation, so click handlers and the team list are built only once.
            IniciaActivity();
        }

        private void btn_dataInicial_Click(object sender, EventArgs e)
        {
            // The button text is always dd/MM/yyyy, so fixed substrings give year (6,4), month
            // (3,2) and day (0,2). The month is reduced by 1 because DatePickerDialog months are
            // zero-based, so text month 03 opens the picker on 2.
            new DatePickerDialog(this, new EventHandler<DatePickerDialog.DateSetEventArgs>(dtp_dataInicial_TimePickerCallback), Convert.ToInt32(btn_dataInicial.Text.Substring(6, 4)), Convert.ToInt32(btn_dataInicial.Text.Substring(3, 2)) - 1, Convert.ToInt32(btn_dataInicial.Text.Substring(0, 2))).Show();
        }

        private void btn_dataFinal_Click(object sender, EventArgs e)
        {
            new DatePickerDialog(this, new EventHandler<DatePickerDialog.DateSetEventArgs>(dtp_dataFinal_TimePickerCallback), Convert.ToInt32(btn_dataFinal.Text.Substring(6, 4)), Convert.ToInt32(btn_dataFinal.Text.Substring(3, 2)) - 1, Convert.ToInt32(btn_dataFinal.Text.Substring(0, 2))).Show();
        }

        private void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Writes back in the same dd/MM/yyyy layout that the fixed-position parsing in the
            // click handlers, validation and GeraConsulta depends on.
            btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
        }

        private void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Maps the report type to its message module. Any type not listed, including
            // ADMIN_VENDA_POSITIVACAO_PRODUTOS, falls to the default product-admin module.
            switch (_tipoRelatorio)
            {
                case EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES:
                    AtualizaStatusMensagensNaoLidas(Modelo.EN_Modulos.ADMIN_VENDA_POSIT_CLIENTE, null);
                    break;
                default:
                    AtualizaStatusMensagensNaoLidas(Modelo.EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO, null);
                    break;
                case EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES:
                    AtualizaStatusMensagensNaoLidas(Modelo.EN_Modulos.REL_POSITIVACAO_CLIENTES, null);
                    break;
                case EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS:
                    AtualizaStatusMensagensNaoLidas(Modelo.EN_Modulos.REL_POSITIVACAO_PRODUTOS, null);
                    break;
            }
        }

        /// <summary>
        /// Inicia os componentes visuais, o título da tela, os filtros e as datas do período
        /// </summary>
        private void IniciaActivity()
        {
            // Read before CarregaComponentesVisuais, which checks _tipoRelatorio to decide whether
            // the chart button is wired or hidden.
            _tipoRelatorio = (EN_TipoRelatorio)Intent.GetIntExtra(INTENT_E_TIPO_RELATORIO, 0);
            CarregaComponentesVisuais();
            EN_Modulos enumModulo = EN_Modulos.NENHUM;
            // Both client types share the title. The inner test then picks the message module,
            // click target and log entry for the plain report or the admin variant.
            if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                (GetTextView(Resource.Id.txv_tituloTela)).Text = "Positivação de Clientes";

                if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES)
                {
                    enumModulo = EN_Modulos.REL_POSITIVACAO_CLIENTES;
                    (GetImageButton(Resource.Id.imb_mensagem)).Click += ((object b, EventArgs c) => AbreModuloMensagens(EN_Modulos.REL_POSITIVACAO_CLIENTES, null));
                    // Logs the module with the EXECUTAR action for this report type.
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_POSITIVACAO_CLIENTES, ENN_AcaoDireito.EXECUTAR, "");
                }
                else
                {
                    enumModulo = EN_Modulos.ADMIN_VENDA_POSIT_CLIENTE;
                    (GetImageButton(Resource.Id.imb_mensagem)).Click += ((object b, EventArgs c) => AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_POSIT_CLIENTE, null));
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_POSIT_CLIENTE, ENN_AcaoDireito.EXECUTAR, "");
                }
            }
            else
            {
                (GetTextView(Resource.Id.txv_tituloTela)).Text = "Positivação de Produtos";
                if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS)
                {
                    enumModulo = EN_Modulos.REL_POSITIVACAO_PRODUTOS;
                    (GetImageButton(Resource.Id.imb_mensagem)).Click += ((object b, EventArgs c) => AbreModuloMensagens(EN_Modulos.REL_POSITIVACAO_PRODUTOS, null));
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_POSITIVACAO_PRODUTOS, ENN_AcaoDireito.EXECUTAR, "");
                }
                else
                {
                    enumModulo = EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO;
                    (GetImageButton(Resource.Id.imb_mensagem)).Click += ((object b, EventArgs c) => AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO, null));
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_POSIT_PRODUTO, ENN_AcaoDireito.EXECUTAR, "");
                }
            }
            // The spinner is filled before filter and date setup. It also builds
            // _codEquipesSupervisor, which GeraConsulta needs.
            PopulaSpinnerVendedores();
            AjustaFiltros();
            // Builds "01" plus the current month and year, so the default range runs from the
            // first of this month to today.
            btn_dataInicial.Text = "01" + DateTime.Now.Date.ToString("/MM") + DateTime.Now.Date.ToString("/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            ACN_Mensagem.ExibeMensagensSeNecessario(enumModulo, "", this);
        }

        /// <summary>
        /// Relaiza todas as chamadas que carregam os componentes visuais
        /// e adiciona os itens de Dispose ao método de mesmo nome
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.L_RelPositivacao);
            (GetFrameLayout(Resource.Id.frl_mensagens)).Visibility = ViewStates.Visible;
            // COB_Spinner supplies ConfiguraSpinner, display and value columns, and selected-value
            // access, all used by PopulaSpinnerVendedores and GeraConsulta.
            spn_vendedores = FindViewById<COB_Spinner>(Resource.Id.spn_vendedores);
            ckb_pedidosNaoFaturados = FindViewById<CheckBox>(Resource.Id.ckb_pedidosNaoFaturados);
            ckb_desconsiderarBonificacaoTroca = FindViewById<CheckBox>(Resource.Id.ckb_desconsiderarBonificacaoTroca);
            ckb_exibirQtdVendas = FindViewById<CheckBox>(Resource.Id.ckb_exibirQtdVendas);
            txv_tipoRelatorio = (TextView)FindViewById(Resource.Id.txv_tipoRelatorio);
            rbt_produtosPositivados = FindViewById<RadioButton>(Resource.Id.rbt_produtosPositivados);
            rbt_produtosNaoPositivados = FindViewById<RadioButton>(Resource.Id.rbt_produtosNaoPositivados);
            btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
            btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);
            btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
            btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);
            (GetButton(Resource.Id.btn_resumo)).Click += ((object b, EventArgs c) => GeraConsulta(EN_IdAsyncTask.RELATORIO));
            // Only the two admin types get a working chart button; for the others it is removed
            // from the layout entirely (Gone).
            if (_tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_PRODUTOS || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                (GetButton(Resource.Id.btn_grafico)).Click += ((object b, EventArgs c) => GeraConsulta(EN_IdAsyncTask.GRAFICO));
            }
            else
            {
                (GetButton(Resource.Id.btn_grafico)).Visibility = ViewStates.Gone;
            }

            // Registers the bound controls with the base class's disposable list.
            AddDisposable(spn_vendedores);
            AddDisposable(ckb_pedidosNaoFaturados);
            AddDisposable(ckb_exibirQtdVendas);
            AddDisposable(rbt_produtosPositivados);
            AddDisposable(rbt_produtosNaoPositivados);
            AddDisposable(btn_dataFinal);
            AddDisposable(btn_dataFinal);
        }

        /// <summary>
        /// Popula o spinner de vendedores com as equipes supervisionadas pelo usuário;
        /// somente o supervisor pode alterar o vendedor selecionado
        /// </summary>
        private void PopulaSpinnerVendedores()
        {
            System.Landix.Ldx_DbDataTable DT = null;
            // Only REL_POSITIVACAO_PRODUTOS passes false to SelecionaEquipesSupervisionadas; every
            // other type passes true.
            if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS)
            {
                DT = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(false);
            }
            else
            {
                DT = MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true);
            }
            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.L_spn_drop_down_item, Resource.Layout.L_spn_item, DT);
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            // Preselects the user's own team. Non-supervisors get the spinner disabled, so they
            // can only report on themselves.
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
            if (!(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor))
            {
                spn_vendedores.Enabled = false;
            }            
            // Appends ", 'code'" for each row. Rows A and B give ", 'A', 'B'", and Substring(1)
            // then drops the leading comma to leave " 'A', 'B'".
            foreach (System.Data.DataRow row in DT.DataSource.Rows)
            {
                _codEquipesSupervisor += ", '" + row["CDEQP"].ToString() + "'";
            }
            _codEquipesSupervisor = _codEquipesSupervisor.Substring(1);
        }

        /// <summary>
        /// Ajusta os filtros de acordo com o tipo do relatório que for gerado
        /// </summary>
        private void AjustaFiltros()
        {
            // Client reports hide the positivated / not-positivated choice, and product reports
            // hide the three order checkboxes, since each task packs only its own filters.
            if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                txv_tipoRelatorio.Visibility = ViewStates.Gone;
                rbt_produtosPositivados.Visibility = ViewStates.Gone;
                rbt_produtosNaoPositivados.Visibility = ViewStates.Gone;
            }
            else
            {
                ckb_pedidosNaoFaturados.Visibility = ViewStates.Gone;
                ckb_exibirQtdVendas.Visibility = ViewStates.Gone;
                ckb_desconsiderarBonificacaoTroca.Visibility = ViewStates.Gone;
            }
        }

        private bool ValidaCamposObrigatorios(int asyncID)
        {
            // Dates are parsed from the button text with the same fixed positions used by the
            // pickers.
            DateTime dataInicio = new DateTime(Convert.ToInt32(btn_dataInicial.Text.Substring(6, 4)), Convert.ToInt32(btn_dataInicial.Text.Substring(3, 2)), Convert.ToInt32(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(Convert.ToInt32(btn_dataFinal.Text.Substring(6, 4)), Convert.ToInt32(btn_dataFinal.Text.Substring(3, 2)), Convert.ToInt32(btn_dataFinal.Text.Substring(0, 2)));
            // An inverted range is rejected before any task starts.
            if (dataInicio > dataFinal)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }
            if (!spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }
            // "-1" is the spinner's all-sellers value. It is refused only for the chart on client
            // reports; product charts and summaries accept all sellers.
            if (spn_vendedores.GetSelectedValue() == "-1" && asyncID == EN_IdAsyncTask.GRAFICO)
            {
                if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                {
                    Ldx_AlertDialog.Alerta("Não é possível gerar o gráfico de positivação para todos os vendedores ao mesmo tempo!", this, null, true, ENN_TipoAlerta.NENHUM);
                    return false;
                }
            }
            return true;
        }

        private void GeraConsulta(int asyncID)
        {
            if (!ValidaCamposObrigatorios(asyncID))
            {
                return;
            }
            // By default the filter is the user's own team code in quotes, under the user's own
            // name.
            String nomeSupervisor = MDN_GlobalVars.Usuario.Equipe.Nome;
            String codigoVendedor = "'" + MDN_GlobalVars.Usuario.Equipe.Codigo + "'";
            // All sellers sends the full quoted list. A specific choice is honoured only for
            // supervisors, who also get the chosen team's name. Non-supervisors keep their own
            // code.
            if (spn_vendedores.GetSelectedValue() == "-1")
            {
                codigoVendedor = _codEquipesSupervisor;
            }
            else if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
            {
                codigoVendedor = "'" + spn_vendedores.GetSelectedValue() + "'";
                nomeSupervisor = spn_vendedores.GetSelectedDisplay();
            }
            // Reparsed here because validation does not return the dates it built.
            DateTime dataInicio = new DateTime(Convert.ToInt32(btn_dataInicial.Text.Substring(6, 4)), Convert.ToInt32(btn_dataInicial.Text.Substring(3, 2)), Convert.ToInt32(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(Convert.ToInt32(btn_dataFinal.Text.Substring(6, 4)), Convert.ToInt32(btn_dataFinal.Text.Substring(3, 2)), Convert.ToInt32(btn_dataFinal.Text.Substring(0, 2)));
            AST_Generica asyncTask = new AST_Generica();
            asyncTask.OnPosPostExecute = OnPosPostExecuteAsyncTask;
            if (asyncID == EN_IdAsyncTask.RELATORIO)
            {
                // The summary returns HTML text and the chart returns an Object[] of totals;
                // OnPosPostExecuteAsyncTask tells them apart by ID.
                asyncTask.MetodoExecucao = GeraResumo;
            }
            else
            {
                asyncTask.MetodoExecucao = GeraGrafico;
            }
            asyncTask.ID = asyncID;
            asyncTask.Context = this;
            asyncTask.ExibeProgressDialog = true;
            // The argument layout differs by report type, and GeraResumo and GeraGrafico read it
            // back by position, so any reordering here must be mirrored in both.
            if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_PRODUTOS)
            {
                // Index 0 is 1 for positivated products and 2 for not positivated; index 4 is the
                // display name passed to the product summary.
                asyncTask.Execute(rbt_produtosPositivados.Checked ? 1 : 2,
                                  codigoVendedor,
                                  dataInicio,
                                  dataFinal,
                                  nomeSupervisor);
            }
            else if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                // Client layout: 0 seller codes, 1 unbilled orders, 2–3 range, 4 show sale
                // quantities, 5 ignore bonus/exchange.
                asyncTask.Execute(codigoVendedor,
                                  ckb_pedidosNaoFaturados.Checked,
                                  dataInicio,
                                  dataFinal,
                                  ckb_exibirQtdVendas.Checked,
                                  ckb_desconsiderarBonificacaoTroca.Checked);
            }
        }

        /// <summary>
        /// Unpacks the positional arguments from GeraConsulta for the active report type; any other
        /// type yields null.
        /// </summary>
        private Object GeraResumo(Object[] param)
        {
            if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_PRODUTOS)
            {
                return MDN_GlobalVars.Usuario.Equipe.GeraConsultaPositivacaoProdutos(Convert.ToInt32(param[0]), param[1].ToString(), (DateTime)param[2], (DateTime)param[3], param[4].ToString());
            }
            else if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                return MDN_GlobalVars.Usuario.Equipe.GeraConsultaPositivacaoClientes(param[0].ToString(), (Boolean)param[1], (DateTime)param[2], (DateTime)param[3], (Boolean)param[4], (Boolean)param[5]);
            }
            return null;
        }

        private Object[] GeraGrafico(Object[] param)
        {
            // The three totals are filled through ref parameters by the team calculation methods.
            decimal totCadastrado = 0;
            decimal totPositivados = 0;
            decimal totNaoPositivados = 0;
            // The chart is only reachable for admin types, so the else branch serves
            // ADMIN_VENDA_POSITIVACAO_PRODUTOS. The client call reads index 1 before 0 and skips
            // index 4, the quantity flag.
            if (_tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                MDN_GlobalVars.Usuario.Equipe.CalculaPositicacaoClientesGrafico(ref totCadastrado, ref totPositivados, ref totNaoPositivados, (Boolean)param[1], param[0].ToString(), (DateTime)param[2], (DateTime)param[3], (Boolean)param[5]);
            }
            else
            {
                MDN_GlobalVars.Usuario.Equipe.CalculaPositivacaoProdutosGrafico(ref totCadastrado, ref totPositivados, ref totNaoPositivados, param[1].ToString(), (DateTime)param[2], (DateTime)param[3]);
            }
            // Decimal totals are cast to int, which drops any fractional part, and are returned in
            // the order cadastrado, positivados, não positivados that AbreActivityGrafico expects.
            return new Object[] { (int)totCadastrado, (int)totPositivados, (int)totNaoPositivados };
        }

        /// <summary>
        /// O metodo OnPosPostExecuteAsyncTask é responsável por manipular os objetos do banco na thread principal.
        /// </summary>
        /// <param name="idAsyncTask">ID</param>
        /// <param name="result">Resultado que o método no campo MetodoExecucao retornou</param>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // An empty string means there is no data. A chart result is an Object[], whose
            // ToString is its type name, so this test only applies to summary HTML.
            if (result.ToString() == "")
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
            }
            else
            {
                if (idAsyncTask == EN_IdAsyncTask.RELATORIO)
                {
                    // The title extra follows the report type and, for products, the radio choice
                    // at the time the result arrives.
                    Intent i = new Intent(this, typeof(ACN_Html));
                    if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_PRODUTOS)
                    {
                        if (rbt_produtosPositivados.Checked)
                        {
                            i.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO", "Produtos Positivados");
                        }
                        else
                        {
                            i.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO", "Produtos Não Positivados");
                        }
                    }
                    else if (_tipoRelatorio == EN_TipoRelatorio.REL_POSITIVACAO_CLIENTES || _tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
                    {
                        i.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO", "Positivação de Clientes");
                    }
                    // Any previous report file is removed before the new one is written to the
                    // same fixed path.
                    if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Html + "relatorio.html"))
                    {
                        Ldx_File.Deleta(MDN_Diretorios.DirMidia_Html + "relatorio.html");
                    }
                    string html = result.ToString();
                    // Accented letters are replaced with named HTML entities before the text is
                    // written and then opened by ACN_Html.
                    html = html.Replace("Ã", "&Atilde;");
                    html = html.Replace("ã", "&atilde;");
                    html = html.Replace("Â", "&Acirc;");
                    html = html.Replace("â", "&acirc;");
                    html = html.Replace("Ê", "&Ecirc;");
                    html = html.Replace("ê", "&ecirc;");
                    html = html.Replace("Ç", "&Ccedil;");
                    html = html.Replace("ç", "&ccedil;");
                    Ldx_File.Escreve(MDN_Diretorios.DirMidia_Html + "relatorio.html", html, false);
                    i.PutExtra("com.landix.flex.ACN_Html.INTENT_E_ARQUIVO", MDN_Diretorios.DirMidia_Html + "relatorio.html");
                    // ACN_Html gets only the file path and title, not the HTML text itself.
                    this.StartActivity(i);
                }
                else
                {
                    // Unpacks the three int totals in the order GeraGrafico produced them.
                    AbreActivityGrafico((int)((object[])result)[0], (int)((object[])result)[1], (int)((object[])result)[2]);
                }
            }
        }

        private void AbreActivityGrafico(int totCadastrado, int totPositivado, int totNaoPositivado)
        {
            Intent i = new Intent(this, typeof(AC_RelPositivacaoGrafico));
            // The chart screen receives ADMIN_VENDA_POSITIVACAO_CLIENTES for client charts and
            // REL_POSITIVACAO_PRODUTOS for every other call.
            if (_tipoRelatorio == EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES)
            {
                i.PutExtra("com.landix.AC_RelPositivacaoGrafico.TIPO_RELATORIO", (int)EN_TipoRelatorio.ADMIN_VENDA_POSITIVACAO_CLIENTES);
            }
            else
            {
                i.PutExtra("com.landix.AC_RelPositivacaoGrafico.TIPO_RELATORIO", (int)EN_TipoRelatorio.REL_POSITIVACAO_PRODUTOS);
            }
            // The totals travel as separate int extras under the chart activity's keys.
            i.PutExtra("com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_CADASTRADOS", totCadastrado);
            i.PutExtra("com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_POSITIVADOS", totPositivado);
            i.PutExtra("com.landix.AC_RelPositivacaoGrafico.INTENT_E_TOT_NAO_POSITIVADOS", totNaoPositivado);
            this.StartActivity(i);
        }
    }
}
