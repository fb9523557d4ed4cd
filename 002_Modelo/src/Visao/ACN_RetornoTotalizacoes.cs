/*
 * Lists the rows returned by MDN_Retorno.ListarRetornos for a date range held on two buttons, and
 * lets the user inspect one row, see totals for the whole range, or open ACN_Retorno. The button
 * texts, in dd/MM/yyyy form, are the only store of the range. The date pickers write them, and
 * SelecionaListaRetornos parses and validates them before running the query through AST_Generica.
 * The resulting table lands in _DTRETORNOS via OnPosPostExecuteAsyncTask, which rebuilds the list
 * and clears _lockChange. The detail and totals dialogs read that same table. Picking a date does
 * not requery; only opening the screen and the filter button do.
 */
using System;
using System.Landix;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Database;
using Modelo;
using System.Data;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Resumo de Retornos", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_RetornoTotalizacoes : ACN_Base
    {
        #region Constantes

        /// <summary>
        /// Bundle keys under which OnSaveInstanceState stores the two button texts and
        /// IniciaActivity reads them back.
        /// </summary>
        private const string BUNDLE_DATA_INICIAL = "com.landix.flex.ACN_RetornoTotalizacoes.BUNDLE_DATA_INICIAL";
        private const string BUNDLE_DATA_FINAL = "com.landix.flex.ACN_RetornoTotalizacoes.BUNDLE_DATA_FINAL";

        #endregion

        #region Campos

        private ListView ltv_retornos;
        private Button btn_dataInicial;
        private Button btn_dataFinal;
        private TextView txv_listaVazia;

        /// <summary>
        /// Result of the last completed query. It is null until the first query finishes, is
        /// replaced by each later one, and is disposed in OnDestroy. AbreInfosRetorno moves its row
        /// position.
        /// </summary>
        private Ldx_DbDataTable _DTRETORNOS = null;
        /// <summary>
        /// True from the moment a query starts until OnPosPostExecuteAsyncTask receives its result.
        /// While it is set, SelecionaListaRetornos returns at once, so repeated filter taps cannot
        /// start overlapping queries.
        /// </summary>
        private bool _lockChange = false;

        #endregion

        #region Ciclo de vida da Activity

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity(bundle);
        }

        protected override void OnDestroy()
        {
            // The table only exists once a query has completed, so the null check covers leaving
            // the screen before that.
            if (_DTRETORNOS != null)
                _DTRETORNOS.Dispose();

            base.OnDestroy();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Saving the button texts lets a recreated activity restore the chosen range instead
            // of falling back to today.
            outState.PutString(BUNDLE_DATA_INICIAL, btn_dataInicial.Text);
            outState.PutString(BUNDLE_DATA_FINAL, btn_dataFinal.Text);
        }

        #endregion

        #region Eventos de controle

        /// <summary>
        /// Wired to ItemLongClick, so a long press on a row opens its details; args.Position is the
        /// row index used in _DTRETORNOS.
        /// </summary>
        private void ltv_retornos_ItemClick(object sender, AdapterView.ItemLongClickEventArgs args)
        {
            AbreInfosRetorno(args.Position);
        }

        private void btn_dataInicial_Click(object sender, EventArgs e)
        {
            // The button text is in dd/MM/yyyy form: Substring(0,2) is the day, (3,2) the month
            // and (6,4) the year. The month is reduced by one because DatePickerDialog takes a
            // zero-based month, so a text month of 03 opens the picker on index 2.
            DatePickerDialog _datePicker = new DatePickerDialog(this, dtp_dataInicial_TimePickerCallback, int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)) - 1, int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            _datePicker.Show();
        }

        private void btn_dataFinal_Click(object sender, EventArgs e)
        {
            DatePickerDialog _datePicker = new DatePickerDialog(this, dtp_dataFinal_TimePickerCallback, int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)) - 1, int.Parse(btn_dataFinal.Text.Substring(0, 2)));
            _datePicker.Show();
        }

        private void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Only updates the button; the list is not requeried until the filter button is
            // pressed.
            btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
        }

        private void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
        }

        #endregion

        #region Voids

        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.RETORNOS);
        }

        private void IniciaActivity(Bundle bundle)
        {
            //Monta interface visual
            CarregaComponentesVisuais();

                        // With the action bar, the title is set and the cadastro label hidden;
                        // without it, the whole top layout is hidden.
                        if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetTextView(Resource.Id.txv_TituloTela).Text = "Resumo de Retornos";
                GetTextView(Resource.Id.txv_cadastro).Visibility = ViewStates.Gone;
            }
            else
            {
                GetLinearLayout(Resource.Id.ln_top).Visibility = ViewStates.Gone;
            }

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.RETORNOS, ENN_AcaoDireito.EXECUTAR, "TOTALIZAÇÕES");

            // A fresh start defaults both ends of the range to today; a restored instance takes
            // the texts saved in OnSaveInstanceState.
            if (bundle == null)
            {
                btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
                btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            }
            else
            {
                btn_dataInicial.Text = bundle.GetString(BUNDLE_DATA_INICIAL);
                btn_dataFinal.Text = bundle.GetString(BUNDLE_DATA_FINAL);
            }

            // Runs after the button texts are set, because the query parses its range from them.
            SelecionaListaRetornos();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACN_RetornoTotalizacoes);

            GetFrameLayout(Resource.Id.fr_iconMensagem).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.btn_iconeMensagem).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.RETORNOS);
            };

            ltv_retornos = (ListView)FindViewById(Resource.Id.ltv_retornos);
            // The handler is attached to the long-click event, not the plain click.
            ltv_retornos.ItemLongClick += new EventHandler<AdapterView.ItemLongClickEventArgs>(ltv_retornos_ItemClick);

            btn_dataFinal = GetButton(Resource.Id.btn_dataFinal);
            btn_dataInicial = GetButton(Resource.Id.btn_dataInicial);
            btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
            btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);

            txv_listaVazia = GetTextView(Resource.Id.txv_listaVazia);

            GetButton(Resource.Id.btn_abrir).Click += delegate
            {
                AbreRetorno();
            };

            GetButton(Resource.Id.btn_totalizacoes).Click += delegate
            {
                ShowTotalizacoes();
            };

            // Besides opening the screen, this is the only way to requery after changing dates.
            GetImageButton(Resource.Id.btn_filtrar).Click += delegate
            {
                SelecionaListaRetornos();
            };

            AddDisposable(ltv_retornos);
            AddDisposable(btn_dataFinal);
            AddDisposable(btn_dataInicial);
            AddDisposable(txv_listaVazia);
        }

        /// <summary>
        /// Parses both button texts into dates, validates them and starts the query. Nothing
        /// happens while another query is pending or when validation fails.
        /// </summary>
        private void SelecionaListaRetornos()
        {
            if (_lockChange)
                return;

            // Same dd/MM/yyyy slicing as the pickers, but here the month is used as is because
            // DateTime takes 1 to 12.
            DateTime _dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime _dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));

            if (!ValidarDatas(_dataInicial, _dataFinal))
                return;

            // Set only after validation passes, so a rejected range never leaves the lock stuck.
            _lockChange = true;

            // The two dates are passed in this order and arrive in SelecionaRetornos as param[0]
            // and param[1]; the returned table is delivered to OnPosPostExecuteAsyncTask.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = SelecionaRetornos,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(_dataInicial, _dataFinal);
        }
        /// <summary>
        /// Returns the table as object; OnPosPostExecuteAsyncTask casts it back to Ldx_DbDataTable.
        /// </summary>
        private object SelecionaRetornos(params object[] param)
        {
            return MDN_Retorno.ListarRetornos((DateTime)param[0], (DateTime)param[1]);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so only one alert appears. A future
        /// start or end date is reset to today on its button before alerting. A start after the end
        /// is only reported, leaving both texts unchanged for the user to fix. Equal dates pass.
        /// </summary>
        private bool ValidarDatas(DateTime dataInicial, DateTime dataFinal)
        {
            if (dataInicial.Date > DateTime.Now.Date)
            {
                btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
                Ldx_AlertDialog.Alerta("A data inicial não pode ser maior que a data atual!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return false;
            }
            else if (dataFinal.Date > DateTime.Now.Date)
            {
                btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
                Ldx_AlertDialog.Alerta("A data final não pode ser maior que a data atual!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return false;
            }
            else if (dataInicial.Date > dataFinal.Date)
            {
                Ldx_AlertDialog.Alerta("A data inicial não pode ser maior que a data final!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return false;
            }

            return true;
        }

        private void MontaListaRetornos()
        {
            // A new adapter is bound on every query, even an empty one, so rows from the previous
            // range are replaced.
            ltv_retornos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.ACN_LTF_RetornoTotalizacoes, _DTRETORNOS);
            // Display fields are registered only when there are rows; otherwise the empty-list
            // message takes the list's place.
            if (_DTRETORNOS.RecordCount > 0)
            {
                txv_listaVazia.Visibility = ViewStates.Gone;
                ltv_retornos.Visibility = ViewStates.Visible;

                ((Ldx_ListAdapter)ltv_retornos.Adapter).AddCampoLista("DTPROC", Resource.Id.txv_data, "", Ldx_ListAdapterField.ENB_Format.DATE_TIME, 0);
                ((Ldx_ListAdapter)ltv_retornos.Adapter).AddCampoLista("STATUS", Resource.Id.txv_status);
            }
            else
            {
                txv_listaVazia.Visibility = ViewStates.Visible;
                ltv_retornos.Visibility = ViewStates.Gone;
            }
        }

        private void AbreInfosRetorno(int position)
        {
            // Moving the table cursor to the pressed row makes every FieldByName below read that
            // row.
            _DTRETORNOS.Position = position;

            Ldx_AlertDialog _alert = new Ldx_AlertDialog(this);

            _alert.PreparaLayoutPropriedadeValor("Retorno: " + _DTRETORNOS.FieldByName("DTPROC").AsDateTime.ToString("dd/MM/yyyy HH:mm:ss") + " ");
            _alert.AddPropriedadeValor("Total de Pedidos", _DTRETORNOS.FieldByName("QTPED").AsString);
            _alert.AddPropriedadeValor("Total de Pedidos para Clientes Novos", _DTRETORNOS.FieldByName("QTPECN").AsString);
            _alert.AddPropriedadeValor("Total de Motivos de Não Venda", _DTRETORNOS.FieldByName("QTMNV").AsString);
            _alert.AddPropriedadeValor("Total de Clientes Novos", _DTRETORNOS.FieldByName("QTCLNV").AsString);
            _alert.AddPropriedadeValor("Total de Clientes Alterados", _DTRETORNOS.FieldByName("QTCLAL").AsString);
            _alert.AddPropriedadeValor("Total de Clientes Excluídos", _DTRETORNOS.FieldByName("QTCLEX").AsString);
            _alert.AddPropriedadeValor("Total de Pesquisas", _DTRETORNOS.FieldByName("QTPESQ").AsString);
            _alert.AddPropriedadeValor("Mensagem do Retorno", MDN_GlobalVars.SubstituiVazio(_DTRETORNOS.FieldByName("DSMSG").AsString, "-"));

            _alert.Show();
        }

        /// <summary>
        /// Sums each count column over all rows of the current range and shows the results in one
        /// dialog. With no table yet or no rows, every total stays 0.
        /// </summary>
        private void ShowTotalizacoes()
        {
            int qtdpeds = 0;
            int qtdmncli = 0;
            int qtdclnv = 0;
            int qtdclal = 0;
            int qtdclex = 0;
            int qtdpecn = 0;
            int qwdpesq = 0;

            if (_DTRETORNOS != null && _DTRETORNOS.RecordCount > 0)
            {
                var objSum = _DTRETORNOS.Compute("SUM(QTPED)", "");
                // A null sum, or one whose text is empty, counts as 0; otherwise the text is
                // converted to int. For two rows with QTPED 2 and 3 the total is 5.
                qtdpeds = objSum == null ? 0 : objSum.ToString().Length > 0 ? Convert.ToInt32(objSum.ToString()) : 0;

                objSum = _DTRETORNOS.Compute("SUM(QTMNV)", "");
                qtdmncli = objSum == null ? 0 : objSum.ToString().Length > 0 ? Convert.ToInt32(objSum.ToString()) : 0;

                objSum = _DTRETORNOS.Compute("SUM(QTCLNV)", "");
                qtdclnv = objSum == null ? 0 : objSum.ToString().Length > 0 ? Convert.ToInt32(objSum.ToString()) : 0;

                objSum = _DTRETORNOS.Compute("SUM(QTCLAL)", "");
                qtdclal = objSum == null ? 0 : objSum.ToString().Length > 0 ? Convert.ToInt32(objSum.ToString()) : 0;

                objSum = _DTRETORNOS.Compute("SUM(QTCLEX)", "");
                qtdclex = objSum == null ? 0 : objSum.ToString().Length > 0 ? Convert.ToInt32(objSum.ToString()) : 0;

                objSum = _DTRETORNOS.Compute("SUM(QTPECN)", "");
                qtdpecn = objSum == null ? 0 : objSum.ToString().Length > 0 ? Convert.ToInt32(objSum.ToString()) : 0;

                objSum = _DTRETORNOS.Compute("SUM(QTPESQ)", "");
                qwdpesq = objSum == null ? 0 : objSum.ToString().Length > 0 ? Convert.ToInt32(objSum.ToString()) : 0;
            }

            Ldx_AlertDialog _alert = new Ldx_AlertDialog(this);
            _alert.PreparaLayoutPropriedadeValor("Totalizações do Intervalo de Datas ");
            _alert.AddPropriedadeValor("Total de Pedidos", qtdpeds.ToString());
            _alert.AddPropriedadeValor("Total de Pedidos Para Clientes Novos", qtdpecn.ToString());
            _alert.AddPropriedadeValor("Total de Motivos de Não Venda", qtdmncli.ToString());
            _alert.AddPropriedadeValor("Total de Clientes Novos", qtdclnv.ToString());
            _alert.AddPropriedadeValor("Total de Clientes Alterados", qtdclal.ToString());
            _alert.AddPropriedadeValor("Total de Clientes Excluídos", qtdclex.ToString());
            _alert.AddPropriedadeValor("Total de Pesquisas", qwdpesq.ToString());

            _alert.Show();
        }

        /// <summary>
        /// Opens ACN_Retorno only when there is something to show. It is blocked when no status,
        /// item or header data exists, and also when a successful status exists but neither items
        /// nor header do; in both cases an alert is shown instead.
        /// </summary>
        private void AbreRetorno()
        {
            if (!MDN_Retorno.ExisteStatusRetorno() && !MDN_Retorno.ExisteItensRetornoFix() && !MDN_Retorno.ExisteCabRetornoFix())
            {
                Ldx_AlertDialog.Alerta("Não existem dados para visualizar o retorno!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            else if (MDN_Retorno.ExisteStatusRetornoSucesso() && !MDN_Retorno.ExisteItensRetornoFix() && !MDN_Retorno.ExisteCabRetornoFix())
            {
                Ldx_AlertDialog.Alerta("Não existem dados para visualizar o retorno!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            Intent intent = new Intent(this, typeof(ACN_Retorno));
            intent.PutExtra("com.landix.flex.ACN_Retorno.INTENT_E_IDF_STATUS", true);
            StartActivity(intent);
        }

        #endregion

        #region Funções auxiliares

        /// <summary>
        /// Stores the table, rebuilds the list and only then releases _lockChange so the filter
        /// button works again.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            _DTRETORNOS = (Ldx_DbDataTable)result;
            MontaListaRetornos();
            _lockChange = false;
        }

        #endregion

    }
}
