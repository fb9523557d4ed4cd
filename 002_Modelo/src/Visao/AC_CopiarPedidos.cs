/*
 * Shows an Android screen listing a client's invoiced orders, lets the user inspect an invoice or
 * its items, and returns the chosen invoice code to the caller. OnCreate runs IniciaActivity,
 * which inflates the views, loads the client from the intent extra and fills the invoice list from
 * _DTFATURADOS. The adapter calls Customize for each row, storing the row position as a string in
 * the view Tag and wiring the click handlers. Each handler parses that Tag and moves the table
 * Position before reading fields. A ViewFlipper switches between the invoice list and the item
 * list of one invoice, and a plain tap ends the screen with the invoice code as the result.
 */
using System;
using System.Data;
using System.Landix;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Webkit;
using DORTATIX;

namespace Visao
{
  /// <summary>
  /// Implementação da tela de copiar pedidos anteriores
  /// </summary>
  [Activity(Label = "Copiar Pedidos", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
  public class AC_CopiarPedidos : ACN_Base
  {
    #region Constantes
    /// <summary>
    /// Str - Codigo do cliente
    /// </summary>
    public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_CopiarPedidos.INTENT_E_COD_CLIENTE";
    /// <summary>
    /// Str - Numero fiscal do nota selecionada
    /// </summary>
    public const string INTENT_S_NRO_FISCAL = "com.landix.flex.AC_CopiarPedidos.INTENT_S_NRO_FISCAL";
    #endregion

    #region Variaveis
    private ListView ltv_pedidosFaturados;
    private ListView ltv_pedidosItensFaturados;
    private ViewFlipper vwf_faturados;
    private MD_Cliente _clienteControle;
    /// <summary>
    /// Invoice table shared by the list adapter and every handler; it acts as a cursor, so each
    /// reader must set Position before calling FieldByName. It stays null when the client fails to
    /// load.
    /// </summary>
    private Ldx_DbDataTable _DTFATURADOS;
    #endregion

    #region Eventos
    /// <summary>
    /// Método chamado para criar a tela.
    /// </summary>
    /// <param name="bundle">Objeto bundle.</param>
    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
      IniciaActivity();
      GC.Collect();
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      // The table is null when IniciaActivity returned early for an empty client, so disposal is
      // guarded.
      if (_DTFATURADOS != null)
      {
        _DTFATURADOS.Dispose();
      }
      GC.Collect();
    }

    /// <summary>
    /// Chamado quando o botão [Voltar] de hardware é pressionado.
    /// </summary>
    public override void OnBackPressed()
    {
      // The hardware back button takes the same exit path as a failed client load, so no result
      // extra is set.
      CancelaAbertura();
    }

    /// <summary>
    /// Evento responsável por exibir os detalhes do pedido(faturado).
    /// </summary>
    private void ltv_faturados_LongClick(object sender, EventArgs e)
    {
      // Tag holds the row position as text, written by Customize; long-press opens the detail
      // dialog without leaving the screen.
      ExibeInfosFaturados(Int32.Parse(((View)sender).Tag.ToString()));
    }

    /// <summary>
    /// Evento responsável por selecionar o pedido(faturado) e retornar por parametro o numero fiscal.
    /// </summary>
    private void ltv_faturados_Click(object sender, EventArgs e)
    {
      // A short tap picks the invoice and closes the screen with it as the result.
      SelecionaNotaFiscalParaCopiarPedidoCliente(Int32.Parse(((View)sender).Tag.ToString()));
    }

    /// <summary>
    /// Evento responsável por selecionar itens do faturados.
    /// </summary>
    private void btn_itens_Click(object sender, EventArgs e)
    {
      // The items button carries the position of its invoice row, not an item position.
      ExibeItensFaturados(Int32.Parse(((View)sender).Tag.ToString()));
    }

    /// <summary>
    /// Evento responsável por exibir os detalhes do item faturado.
    /// </summary>
    private void ltv_itensFaturados_LongClick(object sender, EventArgs e)
    {
      // Here the Tag is an item position in the item adapter's table, set in the TMVOITNFS branch
      // of Customize.
      ExibeInfosItensFaturados(Int32.Parse(((View)sender).Tag.ToString()));
    }

    /// <summary>
    /// Evento responsável por controlar botão voltar em faturados.
    /// </summary>
    private void ibt_voltar_Faturados_click(object sender, EventArgs e)
    {
      // The back button in the item panel flips the ViewFlipper to its other child.
      AlteraExibicaoFlipperFaturados();
    }

    protected override void OnResume()
    {
      base.OnResume();
    }
    #endregion

    #region Metodos
    /// <summary>
    /// Método que carrega os itens necessários e inicia a tela.
    /// </summary>
    private void IniciaActivity()
    {
      // Views must be bound before the early return below, because the alert and later steps rely
      // on the inflated layout.
      CarregaComponentesVisuais();

      // The client code comes from the INTENT_E_COD_CLIENTE extra supplied by the caller.
      _clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
      if (_clienteControle.IsEmpty)
      {        
        // The alert callback runs CancelaAbertura when dismissed; returning here leaves the list
        // empty and _DTFATURADOS null.
        Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this, delegate { CancelaAbertura(); }, false, ENN_TipoAlerta.NENHUM);
        return;
      }
      GetTextView(Resource.Id.label).Text = "Copiar Pedidos";
      GetTextView(Resource.Id.labelSubTitulo).Text = _clienteControle.RazaoSocial;

      // The list is loaded only after the client is known, since the query is run through
      // _clienteControle.
      CarregaPedidosFaturados();

      // The modules button opens the messages module scoped to this client code.
      GetImageButton(Resource.Id.ibt_menu_modulos).Click += delegate { AbreModuloMensagens(EN_Modulos.NENHUM, _clienteControle.Codigo); };
      // Records a VISUALIZAR log entry naming the client.
      MDN_GlobalVars.GravaLogModulo(EN_Modulos.NENHUM, ENN_AcaoDireito.VISUALIZAR, "CLIENTE: " + _clienteControle.Codigo);
    }

    /// <summary>
    /// Método responsável por criar componentes em tela por código.
    /// </summary>
    private void CarregaComponentesVisuais()
    {
      // The layout must be set before any FindViewById below, or every lookup returns null.
      SetContentView(Resource.Layout.LC_CopiarPedidos);
      GetFrameLayout(Resource.Id.AC_Motivo_fly_msg).Visibility = ViewStates.Visible;
      ltv_pedidosFaturados = FindViewById<ListView>(Resource.Id.ltv_pedidosFaturados);
      ltv_pedidosItensFaturados = FindViewById<ListView>(Resource.Id.ltv_pedidosItensFaturados);
      vwf_faturados = FindViewById<ViewFlipper>(Resource.Id.vwf_faturados);

      // The three views are registered with the base class through AddDisposable.
      AddDisposable(ltv_pedidosFaturados);
      AddDisposable(ltv_pedidosItensFaturados);
      AddDisposable(vwf_faturados);
    }

    /// <summary>
    /// Método responsável por carregar a lista de pedidos faturados.
    /// </summary>
    private void CarregaPedidosFaturados()
    {
      // Removing before adding keeps exactly one back handler attached even if the list is
      // reloaded.
      FindViewById<ImageButton>(Resource.Id.ibt_voltar_faturados).Click -= ibt_voltar_Faturados_click;
      FindViewById<ImageButton>(Resource.Id.ibt_voltar_faturados).Click += ibt_voltar_Faturados_click;
      // The query result replaces the field; the previous table, if any, is not disposed here.
      _DTFATURADOS = _clienteControle.SelecionaPedidosFaturados();
      ltv_pedidosFaturados.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LI_Pedidos_Faturados, _DTFATURADOS);
      ((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).Customize = Customize;
      // With no rows, the AC_Titulo label is shown and the list hidden; column bindings are only
      // added when there is data.
      if (((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).DataTable.RecordCount <= 0)
      {
        GetTextView(Resource.Id.AC_Titulo).Visibility = ViewStates.Visible;
        ltv_pedidosFaturados.Visibility = ViewStates.Gone;
      }
      else
      {
        ((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("CDNF", Resource.Id.labelInd, false);
        ((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("DTEMIS", Resource.Id.labelPsqRef, "0", Ldx_ListAdapterField.ENB_Format.DATE, 0);
        ((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("VLNF", Resource.Id.labelPsqCodDer, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);
        // MODULO_1 adds two extra text columns, which Customize also makes visible on each row.
        if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
        {
          ((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("DSMOTO", Resource.Id.tv_AC_DadosPedidosFaturados_desc_desembarque, false);
          ((Ldx_ListAdapter)ltv_pedidosFaturados.Adapter).AddCampoLista("DSTLMT", Resource.Id.tv_AC_DadosPedidosFaturados_tab_limpa, false);
        }
      }

      // Compute sums VLNF over all rows with an empty filter; with no rows the result's text is
      // empty, so it is replaced by 0. Example: rows of 100.50 and 20 give 120.50.
      object vlTotal = _DTFATURADOS.Compute("SUM(VLNF)", "");
      vlTotal = vlTotal.ToString().Trim() == "" ? (object)0 : vlTotal;

      // The total is shown as currency with the configured number of decimal places, and the count
      // is the raw row count.
      GetTextView(Resource.Id.tv_AC_PedidosFaturados_v_total).Text = new Ldx_Object(Convert.ToDecimal(vlTotal)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
      GetTextView(Resource.Id.tv_AC_PedidosFaturados_q_tota).Text = _DTFATURADOS.RecordCount.ToString();
    }

    /// <summary>
    /// Método responsável por mostrar na tela detalhes do pedido faturado.
    /// </summary>
    /// <param name="position"></param>
    private void ExibeInfosFaturados(int position)
    {
      // Moves the shared cursor to the tapped row so every FieldByName below reads that invoice.
      _DTFATURADOS.Position = position;
      Ldx_AlertDialog alert = new Ldx_AlertDialog(this);
      alert.PreparaLayoutPropriedadeValor("Nota: " + _DTFATURADOS.FieldByName("CDNF").AsString + "   ");
      alert.AddPropriedadeValor("Número", _DTFATURADOS.FieldByName("NRNF").AsString);
      // SubstituiVazio is given "-" as the text for an empty series.
      alert.AddPropriedadeValor("Série", MDN_GlobalVars.SubstituiVazio(_DTFATURADOS.FieldByName("NRSRIE").AsString, "-"));
      alert.AddPropriedadeValor("Data de Emissão", _DTFATURADOS.FieldByName("DTEMIS").AsDateTime.ToString("dd/MM/yyyy"));
      if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
      {
        // Dates are formatted as day/month/year.
        alert.AddPropriedadeValor("Data de Negociação", _DTFATURADOS.FieldByName("DTNEG").AsDateTime.ToString("dd/MM/yyyy"));
      }
      alert.AddPropriedadeValor("Valor da Nota", _DTFATURADOS.FieldByName("VLNF").DecimalFormatCurrency().AsString);

      if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
      {
        alert.AddPropriedadeValor("Valor de Desconto", _DTFATURADOS.FieldByName("VLDSAC").DecimalFormatCurrency().AsString);
      }
      alert.AddPropriedadeValor("Código do Pedido", MDN_GlobalVars.SubstituiVazio(_DTFATURADOS.FieldByName("CDPED").AsString, "-"));
      alert.AddPropriedadeValor("Condição de Pagamento", _DTFATURADOS.FieldByName("DSCNPG").AsString);
      // MODULO_2 shows the receiving client, MODULO_1 shows payment form and observation, and any
      // other module shows neither.
      if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_2)
      {
        alert.AddPropriedadeValor("Cliente Recebedor", _DTFATURADOS.FieldByName("DSRAZ").AsString);
      }
      else if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
      {
        alert.AddPropriedadeValor("Forma de Pagamento", MDN_GlobalVars.SubstituiVazio(_DTFATURADOS.FieldByName("DSFRM").AsString, "-"));
        alert.AddPropriedadeValor("Observação", MDN_GlobalVars.SubstituiVazio(_DTFATURADOS.FieldByName("DSOBS").AsString, "-"));
      }
      // The order situation appears only when it is not blank after trimming.
      if (_DTFATURADOS.FieldByName("DSSITU").AsString.Trim() != string.Empty)
      {
        alert.AddPropriedadeValor("Situação Pedido", _DTFATURADOS.FieldByName("DSSITU").AsString);
      }
      // Only the exact text "0" hides the average price, so any other rendering of zero would
      // still be shown.
      if (_DTFATURADOS.FieldByName("VLPRMD").AsString.Trim() != "0")
      {
        alert.AddPropriedadeValor("Preço Médio", _DTFATURADOS.FieldByName("VLPRMD").DecimalFormatCurrency().AsString);
      }
      alert.Show();
    }

    /// <summary>
    /// Método responsável por mostrar na tela detalhes do item.
    /// </summary>
    /// <param name="position"></param>
    private void ExibeInfosItensFaturados(int position)
    {
      ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.Position = position;
      // The cursor of the item adapter's table is moved first so the fields below belong to the
      // long-pressed item.
      Ldx_AlertDialog alert = new Ldx_AlertDialog(this);
      alert.PreparaLayoutPropriedadeValor("Produto: " + ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("CDPRODINT").AsString + "   ");
      alert.AddPropriedadeValor("Descrição", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSITEM").AsString);
      // Derivation code and description appear only when derivations are enabled globally.
      if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
      {
        alert.AddPropriedadeValor("Código da Derivação", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("CDDRV").AsString);
        alert.AddPropriedadeValor("Descrição da Derivação", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSDRV").AsString);
      }
      if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
      {
        // The item sequence number is shown only in MODULO_1.
        alert.AddPropriedadeValor("Número de Sequência", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("NRSQIT").AsString);
      }
      alert.AddPropriedadeValor("Quantidade Pedida", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("QTPED").AsString);
      alert.AddPropriedadeValor("Quantidade Entregue", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("QTENTR").AsString);
      alert.AddPropriedadeValor("Valor Unitário", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("VLUNIT").DecimalFormatCurrency().AsString);
      alert.AddPropriedadeValor("Valor Total", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("VLTOT").DecimalFormatCurrency().AsString);
      // The discount percentage uses the configured decimals and gets a "%" suffix.
      alert.AddPropriedadeValor("Desconto", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("PCDSAC").DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%");
      alert.AddPropriedadeValor("Valor do Desconto", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("VLDSAC").DecimalFormatCurrency().AsString);
      // Unlike the invoice situation, the observation is not trimmed, so whitespace-only text is
      // still shown.
      if (((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSOBIT").AsString != string.Empty)
      {
        alert.AddPropriedadeValor("Observação", ((Ldx_ListAdapter)this.ltv_pedidosItensFaturados.Adapter).DataTable.FieldByName("DSOBIT").AsString);
      }
      alert.Show();
    }

    /// <summary>
    /// Método responsável por carregar a lista de itens do pedido selecionado na lista de pedidos faturados.
    /// </summary>
    /// <param name="position"></param>
    private void ExibeItensFaturados(int position)
    {
      // Points the cursor at the chosen invoice so CDNF and VLNF below refer to it.
      _DTFATURADOS.Position = position;

      // A new adapter is built on each call, holding the items queried by the invoice code CDNF.
      ltv_pedidosItensFaturados.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LI_Pedidos_ItensFaturados, _clienteControle.SelecionaItensPedidoFaturado(_DTFATURADOS.FieldByName("CDNF").AsString));
      ((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).Customize = Customize;
      ((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).AddCampoLista("DSPRDR", Resource.Id.tv_item_faturado_descricao, false);
      ((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).AddCampoLista("QTPED", Resource.Id.tv_item_faturado_quantidade, false);
      ((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).AddCampoLista("VLTOT", Resource.Id.tv_item_faturado_valor, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais);

      // The item count comes from the item table, while the value shown is the invoice total VLNF,
      // not a sum of items.
      GetTextView(Resource.Id.tv_AC_PedidosFaturados_items_total).Text = ((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.RecordCount.ToString();
      GetTextView(Resource.Id.tv_AC_PedidosFaturados_items_valor).Text = _DTFATURADOS.FieldByName("VLNF").DecimalFormatCurrency().AsString;

      var layoutPrincipal = FindViewById<TableRow>(Resource.Id.tb_AC_PedidosFaturados_items_valor);
      // A negative invoice value paints the row red; the else branch restores the grey drawable so
      // a previous red invoice does not carry over.
      if (_DTFATURADOS.FieldByName("VLNF").AsDecimal < 0)
      {
        layoutPrincipal.SetBackgroundColor(Color.Red);
      }
      else
      {
        layoutPrincipal.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.bkg_painel_cinza_escuro));
      }
      
      // Flips to the item panel only after it is filled, so it appears complete.
      AlteraExibicaoFlipperFaturados();
    }

    /// <summary>
    /// Método que controla a exibição do flipper de faturados.
    /// </summary>
    private void AlteraExibicaoFlipperFaturados()
    {
      // Child 0 is the invoice list: from it the panel slides left to the items, otherwise it
      // slides right back.
      if (vwf_faturados.DisplayedChild == 0)
      {
        vwf_faturados.SetOutAnimation(this, Resource.Animation.push_left_out);
        vwf_faturados.SetInAnimation(this, Resource.Animation.push_left_in);
        vwf_faturados.ShowNext();
      }
      else
      {
        vwf_faturados.SetOutAnimation(this, Resource.Animation.push_right_out);
        vwf_faturados.SetInAnimation(this, Resource.Animation.push_right_in);
        vwf_faturados.ShowPrevious();
      }
    }
    #endregion

    /// <summary>
    /// Adapter callback for each rendered row; the table name tells invoice rows from item rows. A
    /// null table, or any other name, leaves the view untouched.
    /// </summary>
    public void Customize(View view, Ldx_DbDataTable dataTable, int position)
    {
      if (dataTable != null)
      {
        if (dataTable.TableName == "TMVOCNFS")
        {
          // This moves the shared cursor too, so after rendering it rests on the last drawn row;
          // this is why the handlers set Position again.
          _DTFATURADOS.Position = position;
          view.Clickable = true;
          view.Tag = position.ToString();
          // Row views can be reused, so handlers are removed before being added to keep one per
          // view, and the Tag is rewritten with the current position.
          view.Click -= this.ltv_faturados_Click;
          view.Click += this.ltv_faturados_Click;
          view.LongClick -= ltv_faturados_LongClick;
          view.LongClick += ltv_faturados_LongClick;
          // The items button inside the row gets the same position so ExibeItensFaturados can find
          // its invoice.
          var btn = (Button)view.FindViewById(Resource.Id.tv_AC_DadosPedidosFaturados_itens);
          btn.Tag = position.ToString();
          btn.Click -= btn_itens_Click;
          btn.Click += btn_itens_Click;

          if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
            {
              // These text views are only made visible in MODULO_1, matching the columns bound for
              // that module.
              view.FindViewById<TextView>(Resource.Id.tv_AC_DadosPedidosFaturados_desc_desembarque).Visibility = ViewStates.Visible;
              view.FindViewById<TextView>(Resource.Id.tv_AC_DadosPedidosFaturados_tab_limpa).Visibility = ViewStates.Visible;
            }
        }
        else if (dataTable.TableName == "TMVOITNFS")
        {
          ((Ldx_ListAdapter)ltv_pedidosItensFaturados.Adapter).DataTable.Position = position;
          // Item rows take only a long-press, which opens the item detail dialog; they have no tap
          // action.
          view.Clickable = true;
          view.Tag = position.ToString();
          view.LongClick -= ltv_itensFaturados_LongClick;
          view.LongClick += ltv_itensFaturados_LongClick;

          //Configurando imagem do produto para ser exibido.
          var tvItemPedidoCaption = view.FindViewById<ImageView>(Resource.Id.tv_item_faturado_desc_desembarque);
          // Fields are read from the table passed in, whose Position was just set to this row.
          var CDPROD = dataTable.FieldByName("CDPROD").AsString;
          var CDDRV = dataTable.FieldByName("CDDRV").AsString;
          var DSITEM = dataTable.FieldByName("DSITEM").AsString;
          string cdRes = dataTable.FieldByName("CDSKU").AsString;

          // The product image is shown only when the profile flag is on; otherwise the image view
          // is removed from the layout.
          if (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensPedidosFaturar)
          {
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
              // With derivations on, the derivation code is part of both image masks, the list one
              // and the image panel one.
              ControlaExibicaoImagemProduto(tvItemPedidoCaption, MD_GlobalVars.ObtemMascaraImagem(CDPROD, CDDRV, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdRes), MD_GlobalVars.ObtemMascaraImagem(CDPROD, CDDRV, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdRes), DSITEM, true);
            }
            else
            {
              ControlaExibicaoImagemProduto(tvItemPedidoCaption, MD_GlobalVars.ObtemMascaraImagem(CDPROD, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, cdRes), MD_GlobalVars.ObtemMascaraImagem(CDPROD, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, cdRes), DSITEM, true);
            }
          }
          else
          {
            tvItemPedidoCaption.Visibility = ViewStates.Gone;
          }
        }
      }
    }

    /// <summary>
    /// Seleciona a nota fiscal e a devolve como resultado da tela.
    /// </summary>
    /// <param name="position"></param>
    private void SelecionaNotaFiscalParaCopiarPedidoCliente(int position)
    {
      _DTFATURADOS.Position = position;
      // The result Intent carries only the invoice code CDNF under INTENT_S_NRO_FISCAL.
      Intent it = new Intent();
      it.PutExtra(INTENT_S_NRO_FISCAL, _DTFATURADOS.FieldByName("CDNF").AsString);
      // The result must be set before Finish so the caller receives Ok with this data.
      SetResult(Result.Ok, it);
      Finish();
    }
  }
}
