/*
 * Shows a returns query screen where the user picks a date range and, as a supervisor, a team,
 * then builds an HTML report and opens it in ACN_Html. Each date lives only as dd/MM/yyyy text on
 * its button; the picker callbacks write that text and the validation and query code parse it
 * back. The prosseguir button runs GeraConsulta, which validates and then starts an AST_Generica
 * task. That task runs GeraResumo to write the HTML to a temp file, and OnPosPostExecuteAsyncTask
 * then checks the returned path and opens the viewer.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;

using Android.Content.PM;

using System.Landix;
using Modelo;
using DORTATIX;

namespace Visao
{
  [Activity(Label = "Consulta de Devoluções", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
  public class AC_RelDevolucoes : ACN_Base
  {
    /// <summary>
    /// Team chooser, used only when the logged-in team is a supervisor; its value column is CDEQP,
    /// so GetSelectedValue returns a team code.
    /// </summary>
    private COB_Spinner spn_vendedores;
    /// <summary>
    /// The date buttons hold state in their Text, always as dd/MM/yyyy; every reader slices it at
    /// fixed offsets (0,2 day; 3,2 month; 6,4 year), so any other format breaks the parsing.
    /// </summary>
    private Button btn_dataInicial;
    private Button btn_dataFinal;

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      IniciaActivity();
    }

    private void btn_dataInicial_Click(object sender, EventArgs e)
    {
      // DatePickerDialog expects a zero-based month, hence the -1: a text month of "03" opens the
      // picker on month index 2.
      new DatePickerDialog(this, dtp_dataInicial_TimePickerCallback, int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)) - 1, int.Parse(btn_dataInicial.Text.Substring(0, 2))).Show();
    }

    private void btn_dataFinal_Click(object sender, EventArgs e)
    {
      new DatePickerDialog(this, dtp_dataFinal_TimePickerCallback, int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)) - 1, int.Parse(btn_dataFinal.Text.Substring(0, 2))).Show();
    }

    private void dtp_dataInicial_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
    {
      // e.Date carries a normal 1-based month, so formatting it writes back exactly the layout the
      // click handlers and validation slice.
      btn_dataInicial.Text = e.Date.ToString("dd/MM/yyyy");
    }

    private void dtp_dataFinal_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
    {
      btn_dataFinal.Text = e.Date.ToString("dd/MM/yyyy");
    }

    protected override void OnResume()
    {
      base.OnResume();

      // Refreshes the unread-messages indicator for this module each time the screen comes back to
      // the foreground.
      AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_DEVOLUCOES, null);
    }

    #region FUNÇÕES
    private void IniciaActivity()
    {
      CarregaComponentesVisuais();
      // Must follow CarregaComponentesVisuais, since SetContentView there inflates the layout that
      // holds this title view.
      GetTextView(Resource.Id.ltvTituloAplicacao).Text = "Consulta de Devoluções";

      MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_DEVOLUCOES, ENN_AcaoDireito.EXECUTAR, "");

      // Non-supervisors cannot choose a team: the spinner and its label are hidden, and
      // GeraConsulta sends the logged-in team code instead.
      if (!MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
      {
        this.spn_vendedores.Visibility = ViewStates.Gone;
        this.GetTextView(Resource.Id.lblVendedores).Visibility = ViewStates.Gone;
      }
      else
      {
        PopulaSpinnerVendedores();
      }

      // Defaults to the first day of the current month: on day 17, AddDays(1 - 17) moves back 16
      // days to day 1; the final date defaults to today.
      btn_dataInicial.Text = DateTime.Now.Date.AddDays(1 - DateTime.Now.Date.Day).ToString("dd/MM/yyyy");
      btn_dataFinal.Text = DateTime.Now.Date.ToString("dd/MM/yyyy");

      ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.REL_DEVOLUCOES, "", this);
    }

    private void CarregaComponentesVisuais()
    {
      SetContentView(Resource.Layout.AC_RelDevolucoes);

      GetFrameLayout(Resource.Id.flyMensagens).Visibility = ViewStates.Visible;
      GetImageButton(Resource.Id.ibtAbrirMensagem).Click += delegate (object send, EventArgs e) { AbreModuloMensagens(EN_Modulos.REL_DEVOLUCOES, null); };

      this.spn_vendedores = GetCobSpinner(Resource.Id.spn_vendedores);
      this.btn_dataInicial = FindViewById<Button>(Resource.Id.btn_dataInicial);
      this.btn_dataFinal = FindViewById<Button>(Resource.Id.btn_dataFinal);

      this.btn_dataInicial.Click += new EventHandler(btn_dataInicial_Click);
      this.btn_dataFinal.Click += new EventHandler(btn_dataFinal_Click);

      GetButton(Resource.Id.btn_prosseguir).Click += delegate (object sender, EventArgs e)
      {
        GeraConsulta();
      };

      AddDisposable(this.spn_vendedores);
      AddDisposable(this.btn_dataFinal);
      AddDisposable(this.btn_dataFinal);
    }

    private void PopulaSpinnerVendedores()
    {
      // Fills the spinner with the supervised teams, using a multi-line row layout and a "select"
      // placeholder layout.
      this.spn_vendedores.ConfiguraSpinner(this, Resource.Layout.L_SpinnerMultiLinha, Resource.Layout.L_SpinnerSelecione, MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(true));
      this.spn_vendedores.SetDisplayColumn("DSNOME");
      this.spn_vendedores.SetValueColumn("CDEQP");

      this.spn_vendedores.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);    //Seta o vendedor logado

    }

    private bool ValidaCamposObrigatorios()
    {
      // The DateTime constructor takes a 1-based month, so unlike the picker calls no -1 is
      // applied here.
      DateTime dtpi = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
      DateTime dtpf = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));

      // Equal dates pass, so a single-day range is allowed.
      if (dtpi > dtpf)
      {
        Ldx_AlertDialog.Alerta("A data inicial está maior do que a data final!", this, null, true, ENN_TipoAlerta.NENHUM);
        return false;
      }

      if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor && !this.spn_vendedores.IsSelected())
      {
        Ldx_AlertDialog.Alerta("Selecione um vendedor!", this, null, true, ENN_TipoAlerta.NENHUM);
        return false;
      }

      return true;
    }

    private void GeraConsulta()
    {
      if (!ValidaCamposObrigatorios())
      {
        return;
      }

      // Dates are parsed again here because validation does not return them.
      DateTime dataInicial = new DateTime(int.Parse(btn_dataInicial.Text.Substring(6, 4)), int.Parse(btn_dataInicial.Text.Substring(3, 2)), int.Parse(btn_dataInicial.Text.Substring(0, 2)));
      DateTime dataFinal = new DateTime(int.Parse(btn_dataFinal.Text.Substring(6, 4)), int.Parse(btn_dataFinal.Text.Substring(3, 2)), int.Parse(btn_dataFinal.Text.Substring(0, 2)));

      // The argument order is a contract with GeraResumo: [0] team code, [1] start date, [2] end
      // date, read back by position and cast.
      new AST_Generica()
      {
        OnPosPostExecute = OnPosPostExecuteAsyncTask,
        MetodoExecucao = GeraResumo,
        Context = this,
        ExibeProgressDialog = true
      }.Execute(MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? spn_vendedores.GetSelectedValue() : MDN_GlobalVars.Usuario.Equipe.Codigo, dataInicial, dataFinal);
    }

    private Object GeraResumo(object[] param)
    {
      String arquivo = MDN_Diretorios.DirTemp + "/resumo_reldevolucoes.html";
      String resumo = String.Empty;

      resumo += MDN_GlobalVars.Usuario.Equipe.GeraConsultaDevolucoes(param[0].ToString(), (DateTime)param[1], (DateTime)param[2]);

      // An empty string is the "no data" signal that OnPosPostExecuteAsyncTask tests for.
      if (String.IsNullOrEmpty(resumo))
      {
        return String.Empty;
      }

      resumo = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + resumo; //Obrigatorio pois o charset do html padrao do sistema é ISO-8859-1

      // A failed write also returns empty, so the user sees the same no-data alert.
      if (!Ldx_File.Escreve(arquivo, resumo, false))
      {
        return String.Empty;
      }

      return arquivo;
    }

    public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
    {
      if (result.ToString() == "")
      {
        Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
        return;
      }

      // Confirms the file is present before handing its path to the viewer.
      if (!Ldx_File.Existe(result.ToString()))
      {
        Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
        return;
      }

      // ACN_Html receives the title, the file path and the module id as an int.
      Intent it = new Intent(this, typeof(ACN_Html));
      it.PutExtra(ACN_Html.INTENT_E_TITULO, "Consulta de Devoluções");
      it.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
      it.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_DEVOLUCOES);

      StartActivity(it);
    }
    #endregion
  }
}
