/*
 * Generates one of several unfiltered HTML reports chosen by an EN_TipoRelatorio value sent in the
 * launching intent, then shows it in ACN_Html. IniciaActivity reads that type into _tipoRelatorio,
 * logs the matching module and starts an AST_Generica task at once. The task's GeraResumo and the
 * completion callback both branch on that field, so it must be set before GeraConsulta runs. When
 * the viewer returns, OnActivityResult passes control to CancelaAbertura.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;

using System.Landix;
using Modelo;
using Android.Content.PM;

namespace Visao
{
  [Activity(Label = "Relatório", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
  public class AC_RelatoriosHtmlSemFiltros : ACN_Base
  {
    /// <summary>
    /// Intent extra key; the launcher stores the report type as an int, and a missing extra reads
    /// as 0 cast to the enum.
    /// </summary>
    public const string INTENT_E_TIPO_RELATORIO = "com.landix.AC_RelatoriosHtmlSemFiltros.TIPO_RELATORIO";
    private EN_TipoRelatorio _tipoRelatorio;

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);

      IniciaActivity();
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
      ProcessaActivityResult(requestCode, resultCode, data);
    }

    #region FUNÇÔES

    private void IniciaActivity()
    {
      _tipoRelatorio = (EN_TipoRelatorio)this.Intent.GetIntExtra(INTENT_E_TIPO_RELATORIO, 0);

      // Only these four types write a module log entry; any other value skips logging.
      if (_tipoRelatorio == EN_TipoRelatorio.REL_DESEMPENHO_DIARIO)
      {
        MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_DESEMPENHO_DIARIO, ENN_AcaoDireito.EXECUTAR, "");
      }
      else if (_tipoRelatorio == EN_TipoRelatorio.REL_DESEMPENHO_SEMANAL)
      {
        MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_DESEMPENHO_SEMANAL, ENN_AcaoDireito.EXECUTAR, "");
      }
      else if (_tipoRelatorio == EN_TipoRelatorio.REL_DESEMPENHO_HIERARQUIA)
      {
        MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_DESEMPENHO_HIERARQUIA, ENN_AcaoDireito.EXECUTAR, "");
      }
      else if (_tipoRelatorio == EN_TipoRelatorio.REL_TITULOS_VENDEDOR)
      {
        MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_CARTEIRA_TITULOS_VEND, ENN_AcaoDireito.EXECUTAR, "");
      } 

      GeraConsulta();
    }

    private void GeraConsulta()
    {
      // No arguments are passed; GeraResumo ignores its param array and relies on _tipoRelatorio.
      new AST_Generica()
      {
        OnPosPostExecute = OnPosPostExecuteAsyncTask,
        MetodoExecucao = GeraResumo,
        Context = this,
        ExibeProgressDialog = true
      }.Execute((object[])null);
    }

    private Object GeraResumo(object[] param)
    {
      // Every report type writes to this same temp file name.
      String arquivo = MDN_Diretorios.DirTemp + "/resumo_reltitulosfat.html";
      String resumo = String.Empty;

      if (_tipoRelatorio == EN_TipoRelatorio.REL_DESEMPENHO_DIARIO)
      {
        resumo += MDN_GlobalVars.Usuario.Equipe.GeraDesempenhoDiarioHTML();
      }
      else if (_tipoRelatorio == EN_TipoRelatorio.REL_DESEMPENHO_SEMANAL)
      {
        resumo += MDN_GlobalVars.Usuario.Equipe.GeraDesempenhoSemanalHTML();
      }
      else if (_tipoRelatorio == EN_TipoRelatorio.REL_TITULOS_VENDEDOR)
      {
        resumo += MDN_GlobalVars.Usuario.Equipe.GeraRelCarteiraTitulosVendedorHTML();
      }
      else
      {
        resumo += MDN_GlobalVars.Usuario.Equipe.GeraDesempenhoHierarquiaHTML();
      }

      if (String.IsNullOrEmpty(resumo))
      {
        return String.Empty;
      }

      resumo = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + resumo; //Obrigatorio pois o charset do html padrao do sistema é ISO-8859-1

      if (!Ldx_File.Escreve(arquivo, resumo, false))
      {
        return String.Empty;
      }

      return arquivo;
    }

    public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
    {
      // An empty result is the String.Empty that GeraResumo returns when there is no content or
      // the write fails.
      if (result.ToString() == "")
      {
        Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
        return;
      }

      if (!Ldx_File.Existe(result.ToString()))
      {
        Ldx_AlertDialog.Alerta("Não foi possível gerar o arquivo com o relatório!", this, null, false, ENN_TipoAlerta.NENHUM);
        return;
      }

      // The title and module id are set per type; a type matching no branch gets only the file
      // path.
      var it = new Intent(this, typeof(ACN_Html));

      if (_tipoRelatorio == EN_TipoRelatorio.REL_DESEMPENHO_DIARIO)
      {
        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Desempenho de Visitas Diário");
        it.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_DESEMPENHO_DIARIO);
      }
      else if (_tipoRelatorio == EN_TipoRelatorio.REL_DESEMPENHO_SEMANAL)
      {
        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Desempenho de Visitas Semanal");
        it.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_DESEMPENHO_SEMANAL);
      }
      else if (_tipoRelatorio == EN_TipoRelatorio.REL_DESEMPENHO_HIERARQUIA)
      {
        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Desempenho Hierarquia");
        it.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_DESEMPENHO_HIERARQUIA);
      }
      else if (_tipoRelatorio == EN_TipoRelatorio.REL_TITULOS_VENDEDOR)
      {
        it.PutExtra(ACN_Html.INTENT_E_TITULO, "Carteira de Títulos do Vendedor");
        it.PutExtra(ACN_Html.INTENT_E_EN_MODULO, (int)EN_Modulos.REL_CARTEIRA_TITULOS_VEND);
      }

      it.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());

      // Started for a result so that closing the viewer triggers OnActivityResult here.
      StartActivityForResult(it, 0);
    }

    private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
    {
      // Every return from the viewer reaches this call, whatever the request or result code.
      CancelaAbertura();
    }


    #endregion
  }
}
