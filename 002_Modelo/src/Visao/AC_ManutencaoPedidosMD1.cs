/*
 * Shows one client's orders and lets the user view a summary, print, edit or delete each one, or
 * ask to start a new one. OnCreate builds the views, loads the client from the intent extra and,
 * only if that succeeds, fills the list from _DTPED. Customize binds each row's buttons and stores
 * the row's CDPED in their Tag, so every click handler knows its order. Edit, delete and print
 * each need a confirmation dialog before they run. The summary is built on a background task and
 * written to an HTML file. When an edit returns, this screen closes with FirstUser.
 */
using System;
using System.Landix;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Text;
using System.IO;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Portrait only; because orientation and screen-size changes are declared, Android does not
    /// recreate the activity on rotation, so the loaded table and list survive.
    /// </summary>
    [Activity(Label = "Manutenção de Pedidos", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_ManutencaoPedidosMD1 : ACN_Base
    {
        #region Constantes
        /// <summary>
        /// Código do cliente.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_ManutencaoPedidos.INTENT_E_COD_CLIENTE"; 
        #endregion

        /// <summary>
        /// ProcessaActivityResult acts only on EDITAR_PEDIDO; results from the summary viewer
        /// (ABRE_RESUMO_VISUALIZAR) are ignored.
        /// </summary>
        private enum EN_RequestCode
        {
            EDITAR_PEDIDO = 0,
            ABRE_RESUMO_VISUALIZAR = 1
        }

        #region Variáveis
        private ListView ltv_pedidos;
        private TextView txv_total, txv_qtdTotal, txv_totalCMV;
        private ImageButton btn_novo;
        /// <summary>
        /// Set once in IniciaActivity from the intent extra and read later by OnResume, the
        /// messages button, new-order validation and the CMV total.
        /// </summary>
        private MD_Cliente _cliente;
        /// <summary>
        /// Order table behind the list adapter; Customize moves its Position per row, it is
        /// replaced on every reload, and OnDestroy disposes it.
        /// </summary>
        private Ldx_DbDataTable _DTPED;
        #endregion

        #region Inicialização da Activity

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // _DTPED stays null when IniciaActivity stops early because the client could not be
            // loaded, so the null test is needed here.
            if (_DTPED != null)
            {
                _DTPED.Dispose();
            }
        } 
        #endregion

        #region Métodos de eventos

        /// <summary>
        /// Método executado no clique do botão de resumo.
        /// </summary>
        private void btn_resumo_Click(object sender, EventArgs e)
        {
            // The Tag holds the row's CDPED, which Customize writes each time the row is bound.
            AbreResumo(((ImageButton)sender).Tag.ToString());
        }

        /// <summary>
        /// Método executado no clique do botão de imprimir.
        /// </summary>
        private void btn_imprimir_Click(object sender, EventArgs e)
        {
            // The lambda captures sender, so the code is read from the button's Tag only when the
            // user confirms; declining does nothing.
            Ldx_AlertDialog.Confirmar("Deseja realmente imprimir o pedido?",
                                      this,
                                      new EventHandler(
                                      delegate(object b, EventArgs args) { Imprimir(((ImageButton)sender).Tag.ToString()); }),
                                      null,
                                      false);
        }

        /// <summary>
        /// Método executado no clique do botão de alterar.
        /// </summary>
        private void btn_alterar_Click(object sender, EventArgs e)
        {
            // The order code is shown in the question; editing starts only on confirmation.
            Ldx_AlertDialog.Confirmar("Deseja realmente alterar o pedido " + ((ImageButton)sender).Tag.ToString() + "?",
                                      this,
                                      new EventHandler(
                                      delegate(object b, EventArgs args) { IniciaAlteracaoPedido(((ImageButton)sender).Tag.ToString()); }),
                                      null,
                                      false);
        }

        /// <summary>
        /// Método executado no clique do botão de excluir.
        /// </summary>
        private void btn_excluir_Click(object sender, EventArgs e)
        {
            // Deletion runs only on confirmation, and ExcluirPedido can still refuse it after its
            // own checks.
            Ldx_AlertDialog.Confirmar("Deseja realmente excluir o pedido " + ((ImageButton)sender).Tag.ToString() + "?",
                                      this,
                                      new EventHandler(
                                      delegate(object b, EventArgs args) { ExcluirPedido(((ImageButton)sender).Tag.ToString()); }),
                                      null,
                                      false);
        }

        /// <summary>
        /// Método executado no clique do botão de novo.
        /// </summary>
        private void btn_novo_Click(object sender, EventArgs e)
        {
            // Any validation message is shown inside AbreNovoPedido; this handler only forwards
            // the click.
            AbreNovoPedido();
        }

        #endregion

        protected override void OnResume()
        {
            base.OnResume();
            // _cliente is always a non-null object by now, because IniciaActivity creates it
            // before any check, even when its data is empty.
            AtualizaStatusMensagensNaoLidas(EN_Modulos.MANTER_PEDIDOS, _cliente.Codigo);
        }

        #region Métodos

        /// <summary>
        /// Método que inicializa os componentes da activity.
        /// </summary>
        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            // The client code comes only from the INTENT_E_COD_CLIENTE extra; the caller must
            // supply it.
            _cliente = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            // With no client data the screen cannot work, so an alert is shown and CancelaAbertura
            // runs when it is dismissed. The return skips the list load, which leaves _DTPED null.
            if (_cliente.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente selecionado!",
                                       this,
                                       new EventHandler(
                                       delegate(object b, EventArgs c)
                                       {
                                           CancelaAbertura();
                                       }),
                                       false,
                                       ENN_TipoAlerta.NENHUM);
                return;
            }

            // The messages button is wired only after the client is known, because the handler
            // passes its code.
            GetImageButton(Resource.Id.imbMensagens).Click += delegate(object b, EventArgs c) { AbreModuloMensagens(EN_Modulos.MANTER_PEDIDOS, _cliente.Codigo); };

            // Records that the module ran for this client code.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.MANTER_PEDIDOS, ENN_AcaoDireito.EXECUTAR, "CLIENTE: " + _cliente.Codigo);

            GetTextView(Resource.Id.txvTitulo).Text = "Manutenção de Pedidos";
            GetTextView(Resource.Id.txvDescricaoTitulo).Text = _cliente.RazaoSocial;

            //Carrega lista de pedidos
            CarregaListaPedidos();

            // The CMV total row is shown only when the profile shows CMV and IdfPedBonifSemVenda
            // is off. CarregaListaPedidos, AtualizaResumoPedidos and Customize test the same pair
            // of flags.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCMV && !MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda)
            {
                GetLinearLayout(Resource.Id.llyTotalCMV).Visibility = ViewStates.Visible;
            }
            else
            {
                GetLinearLayout(Resource.Id.llyTotalCMV).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Método que inicializa os componentes visuais.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            // The layout must be set before any FindViewById or Get* lookup below, or those
            // lookups find nothing.
            SetContentView(Resource.Layout.AC_ManutencaoPedidos);

            GetFrameLayout(Resource.Id.frlIndicadorEntregas).Visibility = ViewStates.Visible;

            // Referência aos componentes visuais
            ltv_pedidos = FindViewById<ListView>(Resource.Id.ltv_Pedidos);
            txv_total = FindViewById<TextView>(Resource.Id.txv_TotalPedidos);
            txv_qtdTotal = FindViewById<TextView>(Resource.Id.txv_QtdTotal);

            txv_totalCMV = FindViewById<TextView>(Resource.Id.txv_TotalPedidosCMV);
            btn_novo = GetImageButton(Resource.Id.btnNovoPedido);
            // Only the new-order button is wired here; the row buttons are wired per row in
            // Customize.
            btn_novo.Click += new EventHandler(btn_novo_Click);

            AddDisposable(ltv_pedidos);
            AddDisposable(txv_total);
            AddDisposable(txv_qtdTotal);
            AddDisposable(txv_totalCMV);
            AddDisposable(btn_novo);
        }

        /// <summary>
        /// Método que carrega a lista de pedidos.
        /// </summary>
        private void CarregaListaPedidos()
        {
            // Reloads the whole order table for the client; it runs at startup and again after
            // each successful deletion.
            _DTPED = _cliente.SelecionaPedidos(false, false, false);

            // Each row uses the AC_ManutencaoPedidosDetalhes layout, and the Customize delegate
            // set next runs for every row it binds.
            ltv_pedidos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.AC_ManutencaoPedidosDetalhes, _DTPED);

            ((Ldx_ListAdapter)ltv_pedidos.Adapter).Customize = new DEB_Customize(Customize);

            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("CDPEDORCA", Resource.Id.txv_Codigo, false);
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("DSCNPG", Resource.Id.txv_NomeClienteDescricao, false);
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("VLFINA", Resource.Id.txv_ValorPedido, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("DTPED", Resource.Id.txv_DataPedido, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);

            // The per-row CMV column is mapped only under the same flag pair, formatted with 4
            // decimals and a percent mask.
            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCMV && !MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda)
            {
                ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("VLCMVPED", Resource.Id.txv_TotalCMV, "0.0000%", Ldx_ListAdapterField.ENB_Format.DECIMAL, 4, false);
            }

            // Totals are recomputed after every load, so a deletion also refreshes the count and
            // the sum.
            AtualizaResumoPedidos();
        }

        /// <summary>
        /// Método para atualizar o resumo dos pedidos.
        /// </summary>
        private void AtualizaResumoPedidos()
        {
            // Shown as-is when the table has no rows.
            string vlTotal = "R$0,00";

            // For example, with three rows of VLFINA 100, 50 and 30, where only the third has
            // IDORCA01 = '1', the sum is 150 but the count shown is 3. The count includes every
            // row, while the sum keeps only rows where both IDORCA01 and IDCTPE are '0'.
            if (_DTPED.RecordCount > 0)
            {
                object total;

                //Calcula Total
                total = _DTPED.Compute("SUM(VLFINA)", "IDORCA01 =  '0' AND IDCTPE = '0'");

                // When no row passes the filter, Compute can yield null or DBNull; both are turned
                // into 0 so the currency format gets a number.
                if (total == null || total == DBNull.Value)
                {
                    total = 0;
                }

                // Formatted with the global number of decimal places, the same setting the VLFINA
                // list column uses.
                vlTotal = new Ldx_Object(total).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }

            txv_qtdTotal.Text = _DTPED.RecordCount.ToString();
            txv_total.Text = vlTotal;

            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCMV && !MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda && _DTPED.RecordCount > 0)
            {
                // The CMV percent is computed by the client over its orders, not from this table,
                // and only when there is at least one row.
                txv_totalCMV.Text = _cliente.CalculaCMVPedidoTotal() + "%";
            }
        }

        /// <summary>
        /// Método para fazer a customização dos campos da lista.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="dataTable"></param>
        /// <param name="position"></param>
        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            // Moves the shared table cursor to this row so the FieldByName reads below return this
            // row's values.
            _DTPED.Position = position;

            // Under this promotion rule, the CATEG value is appended to the code the view
            // currently shows.
            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
            {
                TextView txv_CdPedOrca = view.FindViewById<TextView>(Resource.Id.txv_Codigo);
                txv_CdPedOrca.Text = txv_CdPedOrca.Text + " - " + _DTPED.FieldByName("CATEG").AsString;
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeCMV && !MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda)
            {
                view.FindViewById<TextView>(Resource.Id.txv_TotalCMV).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.txv_TotalCMV).Visibility = ViewStates.Gone;
            }
            
            // The buttons carry CDPED, while the code column shown in the row is CDPEDORCA.
            ImageButton btn_Resumo = (ImageButton)view.FindViewById(Resource.Id.btn_Resumo);
            btn_Resumo.Tag = _DTPED.FieldByName("CDPED").AsString;
            // Row views can be recycled by the list, so any earlier handler is removed before it
            // is added to the same button again.
            btn_Resumo.Click -= new EventHandler(btn_resumo_Click);
            // The handler is removed and then added again, so a reused row never ends up with more
            // than one subscription.
            btn_Resumo.Click += new EventHandler(btn_resumo_Click);

            // Printing needs both the profile flag and the global print-module flag; otherwise the
            // button is hidden.
            if (MDN_GlobalVars.ParametrosPerfil.IdfImprimePedido && MDN_GlobalVars.ParametrosGlobais.IdfUtilizaModuloImpressao)
            {
                ImageButton btn_Imprimir = (ImageButton)view.FindViewById(Resource.Id.btn_Imprimir);
                btn_Imprimir.Tag = _DTPED.FieldByName("CDPED").AsString;
                btn_Imprimir.Click -= new EventHandler(btn_imprimir_Click);
                btn_Imprimir.Click += new EventHandler(btn_imprimir_Click);
            }
            else
            {
                ((ImageButton)view.FindViewById(Resource.Id.btn_Imprimir)).Visibility = ViewStates.Gone;
            }

            ImageButton btn_Alterar = (ImageButton)view.FindViewById(Resource.Id.btn_Editar);
            // Same Tag and re-subscribe pattern as the summary button, so the edit handler reads
            // the right order.
            btn_Alterar.Tag = _DTPED.FieldByName("CDPED").AsString;
            btn_Alterar.Click -= new EventHandler(btn_alterar_Click);
            btn_Alterar.Click += new EventHandler(btn_alterar_Click);

            ImageButton btn_Excluir = (ImageButton)view.FindViewById(Resource.Id.btn_Excluir);
            // Same pattern for delete; the code in the Tag is what ExcluirPedido loads.
            btn_Excluir.Tag = _DTPED.FieldByName("CDPED").AsString;
            btn_Excluir.Click -= new EventHandler(btn_excluir_Click);
            btn_Excluir.Click += new EventHandler(btn_excluir_Click);
        }

        /// <summary>
        /// Método para abrir um novo pedido para o cliente.
        /// </summary>
        private void AbreNovoPedido()
        {
            // A client whose data was changed on the device (IdfIAE "A") cannot get a new order
            // unless the profile allows it.
            if (_cliente.IdfIAE == "A" && !MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoCliAlterado)
            {//Verifica se o cliente possui dados cadastrais alterados no PDA
                Ldx_AlertDialog.Alerta("Cliente com dados cadastrais alterados no PDA!\n\nNão é permitido fazer pedido.", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // When this check fails, the method stops without closing the screen.
            if (!ValidaDataHoraAlteradaValidadeCarga())
            {
                return;
            }

            string mensagem = "";
            // The out-of-route check fills mensagem through ref. On failure the alert is shown,
            // and the screen still closes with Ok once it is dismissed.
            if (!_cliente.ValidaAberturaPedidoForaRota(ref mensagem, false))
            {
                Ldx_AlertDialog.Alerta(mensagem, this, delegate(object b, EventArgs c)
                {
                    SetResult(Result.Ok);
                    this.Finish();
                }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // No order is opened here; the screen returns Ok to its caller and closes.
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Método para abrir a página de resumo HTML do pedido informado.
        /// </summary>
        /// <param name="codPed">Código do pedido que será gerado o resumo.</param>
        private void AbreResumo(string codPed)
        {
            string nargenPngSemImagem = ""; 
            // Writes the "no image" drawable to DirTemp. GeraResumo reads that same path, so a
            // failed extraction stops the summary before the task starts.
            if (!Ldx_File.ExtrairDrawableResource(Resources, Resource.Drawable.png_sem_imagem, MDN_Diretorios.DirTemp + "png_sem_imagem.png", Android.Graphics.Bitmap.CompressFormat.Png, ref nargenPngSemImagem))
            {
                Ldx_AlertDialog.Alerta("Não foi possível extrair a imagem padrão para produtos sem imagem.\nNão será possível gerar o resumo do pedido.", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // ID 0 is what OnPosPostExecuteAsyncTask switches on. GeraResumo runs as the task
            // body, with a progress dialog shown while it works.
            AST_Generica asyncTask = new AST_Generica()
            {
                ID = 0,
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = new AST_Generica.DEN_MetodoExecucao(GeraResumo),
                Context = this,
                ExibeProgressDialog = true
            };

            // The order code becomes param[0] for GeraResumo.
            asyncTask.Execute(new object[] { codPed });
        }

        /// <summary>
        /// Método para gerar o resumo HTML do pedido.
        /// </summary>
        /// <param name="param">Parâmetros enviados para o método.</param>
        /// <returns>Resumo HTML do pedido.</returns>
        private object GeraResumo(object[] param)
        {
            MD_PedidoMD1 cPedido = new MD_PedidoMD1(param[0].ToString(), "TMVSCAB");
            // Returns the HTML text; OnPosPostExecuteAsyncTask writes it to a file.
            return cPedido.GeraResumoHTML(MDN_Diretorios.DirTemp + "png_sem_imagem.png");
        }

        /// <summary>
        /// Método que inicializa a alteração do pedido.
        /// </summary>
        /// <param name="codPed"></param>
        private void IniciaAlteracaoPedido(string codPed)
        {
            // Editing needs the same date/time and load-validity check as a new order.
            if (!ValidaDataHoraAlteradaValidadeCarga())
            {
                return;
            }

            MD_PedidoMD1 cPedido = new MD_PedidoMD1(codPed, "TMVSCAB");

            // Gift orders are refused before any other rule is checked.
            if (cPedido.IdfCategoria == EN_CategoriaPedido.BRINDE)
            {
                Ldx_AlertDialog.Alerta("Não é possível alterar pedido de brinde.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // For an orçamento, ExecutaManutencaoOrcamento receives a continuation delegate. When
            // it returns false, this method stops here, and the delegate remains its way to
            // continue.
            if (cPedido.IdfOrcamento)
            {
                if (!AC_Home.ExecutaManutencaoOrcamento(cPedido, this, delegate { ContinuaAlteracaoPedido(cPedido); }))
                {
                    return;
                }
            }

            ContinuaAlteracaoPedido(cPedido);
        }

        /// <summary>
        /// Método para continuar a alteração do pedido.
        /// </summary>
        /// <param name="cPedido">Pedido que será alterado</param>
        private void ContinuaAlteracaoPedido(MD_PedidoMD1 cPedido)
        {
            // The bonus and exchange rules below apply only when the payment condition type is "N"
            // or "G"; other types go straight to editing.
            if (cPedido.CondicaoPagamento.IdfTipo == "N" ||
                cPedido.CondicaoPagamento.IdfTipo == "G")
            {
                // Mode "1" blocks editing when a linked bonus order exists, and names that order's
                // code in the message.
                if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda == "1")
                {//Bonificação amarrada à venda
                    string codPedido = "";
                    if (cPedido.PossuiBonificacaoAmarrada(ref codPedido))
                    {
                        Ldx_AlertDialog.Alerta("O pedido de bonificação " + codPedido + " está amarrado ao pedido selecionado!\n\nAlteração não permitida.", this, null, true, ENN_TipoAlerta.NENHUM);
                        return;
                    }
                }
                else if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda == "0" && !MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda)
                {//Não permite bonificação com compra
                    // The order's own code is passed so it is excluded from the search for another
                    // 'B' order.
                    if (cPedido.Cliente.PossuiTipoPedido("'B'", true, cPedido.Codigo)) //Procura pedido que não seja o que está sendo alterado
                    {
                        Ldx_AlertDialog.Alerta("Este cliente possui um pedido de bonificação!\n\nNão é permitido alterar o pedido de venda.", this, null, true, ENN_TipoAlerta.NENHUM);
                        return;
                    }
                }

                // An existing exchange order blocks editing, except for an orçamento; an empty
                // code excludes no order from the search.
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "1" && cPedido.Cliente.PossuiTipoPedido("'T'", true, "") && !cPedido.IdfOrcamento)
                {
                    Ldx_AlertDialog.Alerta("Este cliente possui um pedido de troca!\n\nNão é permitido alterar o pedido de venda.", this, null, true, ENN_TipoAlerta.NENHUM);
                    return;
                }
            }

            // Editing opens only if AbrePedidoEdicao succeeds; its result comes back as
            // EDITAR_PEDIDO, which closes this screen.
            if (cPedido.AbrePedidoEdicao())
            {
                Intent it = new Intent(this, typeof(AC_PedidoMD1));
                it.PutExtra("com.landix.flex.AC_PedidoMD1.INTENT_E_COD_PEDIDO", cPedido.Codigo);

                StartActivityForResult(it, (int)EN_RequestCode.EDITAR_PEDIDO);
            }
            else
            {
                Ldx_AlertDialog.Erro("Não foi possível abrir o pedido para a edição!", this, null, true);
            }
        }

        /// <summary>
        /// Método para excluir o pedido informado.
        /// </summary>
        /// <param name="codPed">Código do pedido que será excluído.</param>
        private void ExcluirPedido(string codPed)
        {
            MD_PedidoMD1 cPedido = new MD_PedidoMD1(codPed, "TMVSCAB");

            // The code comes from a row Tag, but the load can still come back empty, so that case
            // is handled.
            if (cPedido.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível recuperar as informações do pedido!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            #region Verifica se pedido selecionado é de brinde
            // Gift orders cannot be deleted here.
            if (cPedido.IdfCategoria == EN_CategoriaPedido.BRINDE)
            {
                Ldx_AlertDialog.Alerta("Não é possível excluir pedido de brinde.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            #endregion

            #region Exclui pedido amarrados

            // An orçamento skips every exchange and bonus rule and is deleted directly.
            if (!cPedido.IdfOrcamento)
            {
                if (cPedido.CondicaoPagamento.IdfTipo == "N" ||
                    cPedido.CondicaoPagamento.IdfTipo == "G")
                {
                    // Unlike editing, the exchange check here does not depend on the payment type
                    // beyond the enclosing N/G test.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "1" && cPedido.Cliente.PossuiTipoPedido("'T'", true, ""))
                    {
                        Ldx_AlertDialog.Alerta("Este cliente possui um pedido de troca!\n\nNão é permitido excluir o pedido de venda.", this, null, true, ENN_TipoAlerta.NENHUM);
                        return;
                    }

                    // Any mode other than "0" (not only "1") deletes a linked bonus order together
                    // with this one, after asking.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda != "0")
                    {
                        string codPedidoBonificacao = "";
                        if (cPedido.PossuiBonificacaoAmarrada(ref codPedidoBonificacao))
                        {
                            // The return ends this call. The linked deletion and the main deletion
                            // happen later in ExcluiPedidoAmarrado, and only if the user confirms.
                            Ldx_AlertDialog.Confirmar("O pedido de bonificação " + codPedidoBonificacao + " amarrado a este pedido também será excluído!\n\nDeseja realmente excluir este pedido?",
                                                    this,
                                                    delegate { ExcluiPedidoAmarrado(cPedido, codPedidoBonificacao); },
                                                    null,
                                                    true);
                            return;
                        }
                    }
                    else if (!MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda)
                    {
                        // The order's own code is excluded, so only another bonus order blocks the
                        // deletion.
                        if (cPedido.Cliente.PossuiTipoPedido("'B'", true, cPedido.Codigo)) //Procura pedido que não seja o que está sendo excluído
                        {
                            Ldx_AlertDialog.Alerta("Este cliente possui um pedido de bonificação!\n\nNão é permitido excluir o pedido de venda.", this, null, true, ENN_TipoAlerta.NENHUM);
                            return;
                        }
                    }
                }
            }
            #endregion

            // Reached only when no rule blocked the deletion or asked for confirmation.
            ExcluiPedido(cPedido);
        }

        /// <summary>
        /// Método que cancela o pedido amarrado e exclui o pedido.
        /// </summary>
        /// <param name="pedido">Pedido que será excluído.</param>
        /// <param name="codPedidoBonificacao">Código do pedido amarrado.</param>
        private void ExcluiPedidoAmarrado(MD_PedidoMD1 pedido, string codPedidoBonificacao)
        {
            // The linked order is deleted first; if that fails, the failure is logged and the main
            // order is left untouched.
            if (!pedido.ExcluiPedidosAmarrados())
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "ERRO PEDIDO AMARRADO: " + codPedidoBonificacao);
                Ldx_AlertDialog.Erro("Não foi possível excluir o pedido amarrado a este pedido!", this, null, true);
                return;
            }

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "PEDIDO AMARRADO: " + codPedidoBonificacao);

            // Continues with the same steps as an order with no link: gift removal, deletion and
            // reload.
            ExcluiPedido(pedido);
        }

        /// <summary>
        /// Método que exclui o pedido.
        /// </summary>
        /// <param name="pedido">Pedido que será excluído.</param>
        private void ExcluiPedido(MD_PedidoMD1 pedido)
        {
            #region Exclui brinde relacionado

            // The linked gift is removed only after every check and confirmation has passed.
            if (!pedido.RemovePedidoBrinde())
            {
                // A failed gift removal stops before the order itself is deleted.
                Ldx_AlertDialog.Alerta("Não foi possível excluir o pedido de brinde relacionado à este pedido!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            #endregion

            // On failure the error is logged and the list is not reloaded.
            if (!pedido.Excluir())
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "ERRO PEDIDO: " + pedido.Codigo);
                Ldx_AlertDialog.Erro("Não foi possível excluir o pedido!", this, null, true);
                return;
            }

            // The reload after this log rebuilds _DTPED and the totals without the deleted order.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "PEDIDO: " + pedido.Codigo);

            //Recarrega
            CarregaListaPedidos();
        }

        /// <summary>
        /// Método para abrir a activity para imprimir.
        /// </summary>
        /// <param name="codigoPedido">Código do pedido.</param>
        private void Imprimir(string codigoPedido)
        {
            // The order code and a window title are passed as extras; the print screen is started
            // without waiting for a result.
            Intent it = new Intent();
            it.SetClass(this, typeof(ACN_Imprimir));

            it.PutExtra("CODIGO_PEDIDO", codigoPedido);
            it.PutExtra("EXTRA_TITULO_ACTIVITY", "Resumo do Pedido " + codigoPedido);

            StartActivity(it);
        }

        #endregion

        #region Eventos Assyncronos
        /// <summary>
        /// Método executado ao término da task assincrona.
        /// </summary>
        /// <param name="idAsyncTask">ID da task executada.</param>
        /// <param name="result">Resultado da task.</param>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // Only ID 0, the HTML summary task, is handled; other IDs do nothing.
            switch (idAsyncTask)
            {
                case 0: //Resumo HTML
                    Intent intent = new Intent(this, typeof(ACN_Html));

                    // Grava o resumo em Arquivo HTML
                    FileStream fileStream = new FileStream(MDN_Diretorios.DirTemp + "resumo.html", System.IO.FileMode.Create);

                    // The HTML text is encoded with Encoding.Default and written to DirTemp, and
                    // FileMode.Create overwrites any earlier resumo.html.
                    byte[] arquivoBytes = Encoding.Default.GetBytes(result.ToString());

                    fileStream.Write(arquivoBytes, 0, arquivoBytes.Length);
                    fileStream.Close();

                    intent.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO", "Resumo do Pedido");
                    intent.PutExtra("com.landix.flex.ACN_Html.INTENT_E_ARQUIVO", MDN_Diretorios.DirTemp + "resumo.html");
                    intent.PutExtra("com.landix.flex.ACN_Html.INTENT_E_EN_MODULO", 1029);

                    // Started for a result, but ProcessaActivityResult ignores this request code.
                    StartActivityForResult(intent, (int)EN_RequestCode.ABRE_RESUMO_VISUALIZAR);
                    break;
            }
        }
        #endregion

        #region Processa Retorno

        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Whatever the edit screen returned, this screen passes FirstUser to its caller and
            // closes, so its list is never reloaded after an edit.
            if (requestCode == (int)EN_RequestCode.EDITAR_PEDIDO)
            {// Edição de pedidos
                SetResult(Result.FirstUser);
                Finish();
            }
        }

        #endregion
    }
}
