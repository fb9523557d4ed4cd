/*
 * Shows one of two lists for a client's group, chosen by the integer passed under
 * INTENT_E_IDF_PENDENCIA: the group's blocked clients, or its overdue titles with a footer total.
 * The client code comes under INTENT_E_COD_CLIENTE, and an unknown client shows an alert that
 * closes the screen. In the titles list, a long press on a row moves the adapter's table to that
 * row and opens a dialog with that title's details.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.OS;
using System.Landix;
using Modelo;
using DORTATIX;

namespace Visao
{
    [Android.App.Activity(Label = "Pendências do Grupo", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan,
         ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges =
         Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class AC_PendenciasGrupoCliente : ACN_Base
    {
        //Intent de entrada
        public const String INTENT_E_COD_CLIENTE = "com.landix.flex.AC_PendenciasGrupoCliente.INTENT_E_COD_CLIENTE";
        /// <summary>
        /// Read with GetIntExtra defaulting to 0, then cast straight to EN_PendenciaGrupo.
        /// </summary>
        public const String INTENT_E_IDF_PENDENCIA = "com.landix.flex.AC_PendenciasGrupoCliente.INTENT_E_IDF_PENDENCIA";

        #region Declaração das Variáveis
        #region Componentes Visuais
        private ListView ltv_pendencias;
        #endregion

        #region Variáveis de Manipulação
        private MD_Cliente _cliente;
        /// <summary>
        /// Decides which list IniciaActivity loads and whether long presses open title details.
        /// </summary>
        private EN_PendenciaGrupo _tipoPendencia;
        #endregion
        #endregion

        #region Eventos das Activitys
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.IniciaActivity();
        }

        /// <summary>
        /// Wired to ItemLongClick; details open only when the screen was opened for TITULO_VENCIDO.
        /// </summary>
        private void ltv_pendencias_ItemClick(object sender, Android.Widget.AdapterView.ItemLongClickEventArgs args)
        {
            if (_tipoPendencia == EN_PendenciaGrupo.TITULO_VENCIDO)
                this.AbreInfosTitutlo(args.Position);
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, _cliente.Codigo);
        }
        #endregion

        #region Funções Auxiliares
        private void IniciaActivity()
        {
            this.CarregaComponentesVisuais();

            _cliente = new MD_Cliente(this.Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            if (_cliente.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente selecionado!", this, (b, c) => CancelaAbertura(), false, ENN_TipoAlerta.NENHUM);
                return;
            }

            this.GetTextView(Resource.Id.txv_nomeModulo).Text = "Pendências do Grupo";
            _tipoPendencia = (EN_PendenciaGrupo)this.Intent.GetIntExtra(INTENT_E_IDF_PENDENCIA, 0);

            //Grava log Acesso Módulo
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "PENDÊNCIA GRUPO: " + _cliente.Codigo + " - " + _tipoPendencia.ToString());

            this.GetImageButton(Resource.Id.btn_abrirMensagem).Click += delegate { this.AbreModuloMensagens(EN_Modulos.NENHUM, _cliente.Codigo); };
            // Any type other than CLIENTE_BLOQUEADO, including the default 0, loads the titles
            // list.
            if (_tipoPendencia == EN_PendenciaGrupo.CLIENTE_BLOQUEADO)
                this.CarregaPendenciaBloqueio();
            else
                this.CarregaPendenciaTitulos();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_PendenciasGrupoCliente);
            GetFrameLayout(Resource.Id.fmc_header).Visibility = ViewStates.Visible;

            ltv_pendencias = FindViewById<ListView>(Resource.Id.ltv_pendencias);
            ltv_pendencias.ItemLongClick += new EventHandler<Android.Widget.AdapterView.ItemLongClickEventArgs>(ltv_pendencias_ItemClick);

            this.AddDisposable(ltv_pendencias);
        }

        private void CarregaPendenciaTitulos()
        {
            this.GetTextView(Resource.Id.txv_informacaoModulo).Text = "Títulos do Grupo";

            ltv_pendencias.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LI_PendenciasGrupoCliente,
                                                         _cliente.SelecionaTitulosVencidosGrupo());
            ((Ldx_ListAdapter)ltv_pendencias.Adapter).AddCampoLista("NUTIT", Resource.Id.txv_codigo, false);
            ((Ldx_ListAdapter)ltv_pendencias.Adapter).AddCampoLista("DSRAZ", Resource.Id.txv_descricao, false);
            ((Ldx_ListAdapter)ltv_pendencias.Adapter).AddCampoLista("VLTIT", Resource.Id.txv_valor, "", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);

            // Sums VALOR only over rows with VENCTO = 1; rows of 100 with VENCTO 1 and 50 with
            // VENCTO 0 give 100. The list itself shows VLTIT.
            Object valor = ((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.Compute("SUM(VALOR)", "VENCTO = 1");
            // With no matching rows the sum's text is empty, so it becomes 0 before
            // Convert.ToDecimal.
            valor = valor.ToString() == "" ? 0D : valor;

            GetTextView(Resource.Id.txv_valorTotal).Text = new Ldx_Object(Convert.ToDecimal(valor)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
        }

        private void CarregaPendenciaBloqueio()
        {
            // The blocked-client list binds only code and name and has no total, so the footer
            // table is hidden.
            GetTableLayout(Resource.Id.tlt_rodape).Visibility = ViewStates.Gone;
            this.GetTextView(Resource.Id.txv_informacaoModulo).Text = "Clientes Bloqueados";
            ltv_pendencias.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LI_PendenciasGrupoCliente, _cliente.SelecionaClientesBloqueadosGrupo());
            ((Ldx_ListAdapter)ltv_pendencias.Adapter).AddCampoLista("CDCL", Resource.Id.txv_codigo, false);
            ((Ldx_ListAdapter)ltv_pendencias.Adapter).AddCampoLista("DSRAZ", Resource.Id.txv_descricao, false);
        }

        private void AbreInfosTitutlo(Int32 position)
        {
            ((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.Position = position;
            // The table must sit on the pressed row before any FieldByName below, since each one
            // reads the current row; the elapsed time runs from DTVENC to now.
            TimeSpan dias = DateTime.Now - ((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.FieldByName("DTVENC").AsDateTime;

            Ldx_AlertDialog alert = new Ldx_AlertDialog(this);
            alert.PreparaLayoutPropriedadeValor("Título: " + ((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.FieldByName("NUTIT").AsString + "   ", 0, (EventHandler)null);
            alert.AddPropriedadeValor("Complemento", ((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.FieldByName("DSCOMP").AsString);
            // A title not yet due gives negative days, shown as 0; TimeSpan.Days truncates, so 3
            // days and 20 hours overdue shows 3.
            alert.AddPropriedadeValor("Número de Dias Vencido", dias.Days < 0 ? "0" : dias.Days.ToString());
            alert.AddPropriedadeValor("Data de Emissão", ((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.FieldByName("DTEMIS").AsDateTime.ToString("dd/MM/yyyy"));
            alert.AddPropriedadeValor("Data de Vencimento", ((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.FieldByName("DTVENC").AsDateTime.ToString("dd/MM/yyyy"));
            // Formatted with the parameterless DecimalFormatCurrency, not with NumCasasDecimais as
            // in the list.
            alert.AddPropriedadeValor("Valor", new Ldx_Object(((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.FieldByName("VLTIT").AsString).DecimalFormatCurrency().AsString);
            alert.AddPropriedadeValor("Tipo de Documento", ((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.FieldByName("DSTPDC").AsString);
            // An empty observation is shown as "-".
            alert.AddPropriedadeValor("Observação", MDN_GlobalVars.SubstituiVazio(((Ldx_ListAdapter)ltv_pendencias.Adapter).DataTable.FieldByName("DSOBS").AsString, "-"));
            alert.Show();
        }
        #endregion
    }
}
