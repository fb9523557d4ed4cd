/*
 * Android screen that builds a transmissions report as an HTML file and shows it in ACN_Html. The
 * user picks a date range and, if they are a supervisor, a seller team. GeraConsulta validates the
 * input, then runs GeraResumo in the background through AST_Generica. GeraResumo writes the query
 * result to a temp file and returns its path, or "" when there is nothing to show.
 * OnPosPostExecuteAsyncTask receives that value and either alerts the user or opens the viewer. As
 * in the other filter screens, the dates live only as dd/MM/yyyy text on two buttons.
 */
using System;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Handling orientation and keyboard-hidden changes in the activity keeps Android from
    /// recreating it, so the button date captions persist across rotation.
    /// </summary>
    [Activity(Label = "Transmissões", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.SensorPortrait, ConfigurationChanges = (ConfigChanges.KeyboardHidden | ConfigChanges.Orientation))]
    public class AC_RelTransmissoes : ACN_Base
    {
        private COB_Spinner spn_vendedores;
        private Button btn_dataInicial;
        private Button btn_dataFinal;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        #region Eventos
        private void btn_dataInicial_Click(object sender, System.EventArgs e)
        {
            // Parses the caption by position (year at 6–9, month at 3–4, day at 0–1) and subtracts
            // one from the month for DatePickerDialog's zero-based months.
            new  DatePickerDialog(this,dtp_dataInicial_TimePickerCallback, int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)) - 1, int.Parse(btn_dataInicial.Text.Substring(0, 2))).Show();
        }

        private void btn_dataFinal_Click(object sender, System.EventArgs e)
        {
            new  DatePickerDialog(this,dtp_dataFinal_TimePickerCallback, int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)) - 1, int.Parse(btn_dataFinal.Text.Substring(0, 2))).Show();
        }


        void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Keeps the dd/MM/yyyy format that ValidaCamposObrigatorios and GeraConsulta parse by
            // character position.
            btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
        }

        void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
        }
        #endregion

        #region Eventos Acitvity
        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the unread-message state on each resume, including after returning from
            // the HTML viewer.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.ADMIN_VENDA_TRANMISSOES, null);
        }
        #endregion

        #region Métodos
        private void IniciaActivity()
        {
            // Sets the layout and view fields that every later step in this method relies on.
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_titModulo).Text = "Transmissões";

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.ADMIN_VENDA_TRANMISSOES, ENN_AcaoDireito.EXECUTAR, "");
            
            PopulaSpinnerVendedores();

            // Both dates default to today, so the initial query covers a single day.
            btn_dataInicial.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");
            btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.ADMIN_VENDA_TRANMISSOES, "", this);
        }

        /// <summary>
        /// Carrega os componentes visuais da tela.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_RelTransmissoes);

            GetFrameLayout(Resource.Id.fle_mensagens).Visibility = ViewStates.Visible;

            GetImageButton(Resource.Id.imb_mensagens).Click += delegate
            {
                AbreModuloMensagens(EN_Modulos.ADMIN_VENDA_TRANMISSOES);
            };

            // The spinner is fetched through the base helper, not FindViewById.
            spn_vendedores = GetCobSpinner(Resource.Id.spn_vendedores);

            btn_dataInicial = GetButton(Resource.Id.btn_dataInicial);
            btn_dataFinal = GetButton(Resource.Id.btn_dataFinal);

            this.btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
            this.btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);

            // The consult button only starts the validate-then-query sequence in GeraConsulta.
            GetButton(Resource.Id.btn_relConsultar).Click += delegate
            {
                GeraConsulta();
            };

            AddDisposable(spn_vendedores);
            AddDisposable(btn_dataFinal);
            AddDisposable(btn_dataFinal);
        }

        /// <summary>
        /// Popula spinner de vendedores
        /// </summary>
        private void PopulaSpinnerVendedores()
        {
            // The true argument is passed to the supervised-teams query. DSNOME is shown, CDEQP is
            // the value, and the user's own team is preselected.
            spn_vendedores.ConfiguraSpinner(this, Resource.Layout.COB_SpinnerItemSelected, Resource.Layout.COB_SpinnerItem, MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true));
            spn_vendedores.SetDisplayColumn("DSNOME");
            spn_vendedores.SetValueColumn("CDEQP");
            spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
        }

        /// <summary>
        /// Método que valida se os componentes obrigatórios foram preenchidos.
        /// </summary>
        private bool ValidaCamposObrigatorios()
        {
            // Uses DateTime's 1-based month, so there is no subtraction as in the picker handlers.
            DateTime dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));
            if (dataInicial > dataFinal)
            {
                Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this);
                return false;
            }

            // Only supervisors must have a seller selected; for other users the spinner is ignored
            // and GeraConsulta sends their own team code.
            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !spn_vendedores.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um vendedor!", this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Realiza consulta de acordo com as condições.
        /// </summary>
        private void GeraConsulta()
        {
            if (!ValidaCamposObrigatorios())
                return;

            DateTime dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
            DateTime dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));

            // AST_Generica passes these Execute arguments to GeraResumo as an array, then hands
            // its return value to OnPosPostExecuteAsyncTask. The argument order (start, end, team
            // code) must match the casts at indexes 0, 1 and 2 in GeraResumo.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraResumo,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(dataInicial, dataFinal, (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? spn_vendedores.GetSelectedValue() : MDN_GlobalVars.Usuario.Equipe.Codigo));
        }

        /// <summary>
        /// Gera resumo do relatório.
        /// </summary>
        private object GeraResumo(object[] param)
        {
            // Every run writes to the same path in the temp directory.
            string nomeArquivo = MDN_Diretorios.DirTemp + @"/relTransmissoes.html";
            string conteudoArquivo = string.Empty;
            // Appending to an empty string has the same effect as assigning the query result
            // directly.
            conteudoArquivo += MDN_GlobalVars.Usuario.Equipe.GeraConsultaRelTranmissoes((DateTime)param[0], (DateTime)param[1], param[2].ToString());

            // Returning "" tells the callback there is no data, so no file is written.
            if (string.IsNullOrEmpty(conteudoArquivo))
                return string.Empty;

            // The charset meta tag makes the HTML viewer read the accented text as UTF-8.
            conteudoArquivo = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + conteudoArquivo;
            // A failed write also returns "", so the callback shows the no-data alert in that case
            // too.
            if (!Ldx_File.Escreve(nomeArquivo, conteudoArquivo, false))
                return string.Empty;

            return nomeArquivo;
        }

        /// <summary>
        /// Rotina que será acionada após executar o Asynctask do botão e relResumo
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // The empty-string check comes first; any other value is treated as a file path.
            if (result.ToString() == "")
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false);
                return;
            }

            // Checks that the returned path exists before opening it, and alerts if the file is
            // missing.
            if (!Ldx_File.Existe(result.ToString()))
            {
                Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false);
                return;
            }

            // The viewer gets the title, the file path and the module id as an int.
            Intent intent = new Intent(this, typeof(ACN_Html));
            intent.PutExtra(ACN_Html.INTENT_E_TITULO, "Transmissões");
            intent.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            intent.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.ADMIN_VENDA_TRANMISSOES);
            StartActivity(intent);
        }
        #endregion
    }
}
