/*
 * Creates or edits a sales order header on an Android screen. It fills a chain of dependent
 * spinners (seller, order type, branch, price table, payment condition and form, priority,
 * address, freight), checks the header in a background task and saves it. The spinner loaders
 * share the LockChange guard, so selection events raised while one list is rebuilt do not start
 * nested reloads. Confirming runs AST_ValidaCabecalho, which fills the _...Temp fields.
 * OnPosPostExecuteAsyncTask then copies those values into _pedidoControle and inserts a new order,
 * or updates a stored one inside a transaction that the recalculation result commits or rolls
 * back. New orders may then import items from a CSV file.
 */
using System;
using System.Linq;
using System.Data;

using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Database;
using Android.Graphics;
using Android.Content;
using Android.Runtime;

using Modelo;
using Persistencia;
using System.Landix;
using System.Text.RegularExpressions;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Portrait only. Because Orientation and ScreenSize are listed in ConfigurationChanges,
    /// Android does not recreate the activity on those changes, so the loaded order, the parcel
    /// table and any running task keep their state. The soft keyboard starts hidden, and the window
    /// pans instead of resizing when the keyboard opens.
    /// </summary>
    [Activity(Label = "Cabeçalho do Pedido", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_PedidoCabecalhoMD1 : ACN_Base
    {
        #region Atributos
        //Classes AsyncTask
        #region AsyncTask
        private class AST_ValidaCabecalho : Ldx_AsyncTask<object, object[], bool>
        {
            /// <summary>
            /// Owning screen. Every check reads its widgets and its _pedidoControle order through
            /// this reference. The checks also write the _condicaoTemp, _formaTemp, _filialTemp,
            /// _equipeTemp, _tipoPedidoTemp and _dataFaturamentoTemp fields, which
            /// AtualizaGravaDadosPedido saves later.
            /// </summary>
            private AC_PedidoCabecalhoMD1 _acCabecalho;
            /// <summary>
            /// Progress dialog created in OnPreExecute. OnProgressUpdate hides it while a message
            /// waits for the user and ContinuaExecucao shows it again. CancelaExecucao or the end
            /// of RunInBackground dismisses it for good.
            /// </summary>
            private Android.App.Dialog _progressDialog;

            public AST_ValidaCabecalho(AC_PedidoCabecalhoMD1 acCabecalho)
            {
                this._acCabecalho = acCabecalho;
            }

            #region Métodos sobrescritos da classe Ldx_AsyncTask
            /// <summary>
            /// Runs on the UI thread before the background checks. Besides showing the progress
            /// dialog, it rewrites the three observation fields so that each run of characters
            /// outside U+0000 to U+00FF becomes one space. For example, a text ending in two emoji
            /// (four UTF-16 units, all outside the range) ends in a single space. The observations
            /// saved later therefore hold only Latin-1 characters.
            /// </summary>
            protected override void OnPreExecute()
            {
                this._progressDialog = this._acCabecalho.ProgressDialogShow("Aguarde...");
                this._progressDialog.Show();
                this._acCabecalho.edt_obsInterna.Text = System.Text.RegularExpressions.Regex.Replace(this._acCabecalho.edt_obsInterna.Text, @"[^\u0000-\u00FF]+", " ");
                this._acCabecalho.edt_obsInterna2.Text = System.Text.RegularExpressions.Regex.Replace(this._acCabecalho.edt_obsInterna2.Text, @"[^\u0000-\u00FF]+", " ");
                this._acCabecalho.edt_obsNota.Text = System.Text.RegularExpressions.Regex.Replace(this._acCabecalho.edt_obsNota.Text, @"[^\u0000-\u00FF]+", " ");
            }

            /// <summary>
            /// Runs the header checks in a fixed order. A check that finds a problem calls
            /// ExibeMensagem, which publishes the message and pauses. After an error the user can
            /// jump to the field, and then the task is cancelled. A confirmation either lets the
            /// checks go on or cancels them. Reaching the last line therefore means every check
            /// passed or every warning was accepted, and the true result lets
            /// OnPosPostExecuteAsyncTask save the header.
            /// </summary>
            protected override bool RunInBackground(params object[] @params)
            {
                // Built first because ValidaCamposObrigatorios (through IdfSuprimeFormaPag),
                // ValidaPrazosPedido, the payment checks and the parcel saving below all read this
                // condition's flags and IdfTipo.
                this._acCabecalho._condicaoTemp = new MD_CondicaoPagamento(this._acCabecalho.spn_condPag.GetSelectedValue());

                ValidaCamposObrigatorios(this._acCabecalho._condicaoTemp);

                ValidaPedidoForaVisita();

                ValidaOrdemCompraCliente();

                // Reads _acCabecalho._condicaoTemp, so it has to run after that field is assigned
                // above.
                ValidaPrazosPedido();

                ValidaCondicaoAbertura(this._acCabecalho._condicaoTemp);

                // The order type is read only when types are shown. Otherwise _tipoPedidoTemp
                // keeps whatever it held, and AtualizaGravaDadosPedido stores type and motive "0"
                // instead.
                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
                {
                    this._acCabecalho._tipoPedidoTemp = new MD_CadTipoPedido(this._acCabecalho.spn_tipoPedido.GetSelectedValue());
                    ValidaCondicaoTipoPedido(this._acCabecalho._tipoPedidoTemp);
                }

                ValidaPedidoOrcamento(this._acCabecalho._condicaoTemp);

                ValidaCondicaoPagamento(this._acCabecalho._condicaoTemp);

                // Read even when the condition suppresses the payment form. In that case
                // ValidaFormaPagamento skips its checks and AtualizaGravaDadosPedido saves form
                // "0" rather than this value.
                this._acCabecalho._formaTemp = new MD_FormaPagamento(this._acCabecalho.spn_formaPag.GetSelectedValue());
                ValidaFormaPagamento(this._acCabecalho._formaTemp, this._acCabecalho._condicaoTemp);

                // Besides checking the billing date, this parses it into _dataFaturamentoTemp,
                // which the save step stores on the order.
                ValidaDataFaturamento();

                ValidaTrocaCondicao(this._acCabecalho._condicaoTemp);

                // Profile default branch. It is replaced by the spinner choice only when branches
                // are in use, and ValidaTrocaFilial runs only in that case.
                this._acCabecalho._filialTemp = MDN_GlobalVars.ParametrosPerfil.FilialPadrao;

                if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                {
                    this._acCabecalho._filialTemp = new MD_CadFilial(this._acCabecalho.spn_filial.GetSelectedValue());
                    ValidaTrocaFilial();
                }

                // Supervisors pick the seller in spn_vendedor. Any other user always sells as
                // their own team, whatever the spinner shows.
                if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    this._acCabecalho._equipeTemp = new MD_Equipe(this._acCabecalho.spn_vendedor.GetSelectedValue());
                }
                else
                {
                    this._acCabecalho._equipeTemp = MDN_GlobalVars.Usuario.Equipe;
                }

                ValidaTrocaVendedor(this._acCabecalho._equipeTemp);
                ValidaDescontoCabecalho();

                //Grava as parcelas quando não for um pedido de troca ou bonificação
                if (MDN_GlobalVars.ParametrosPerfil.NumMaxParcelasPedido > 0)
                {
                    if (this._acCabecalho._condicaoTemp.IdfTipo != "B" && this._acCabecalho._condicaoTemp.IdfTipo != "T")
                    {
                        string msgErro = "";

                        // GravaPrazos stores the _DTPRAZOS rows for the order. On failure its
                        // message is shown on the Prazos tab with focus on edt_prazo, and the task
                        // is cancelled before the header is saved.
                        if (!this._acCabecalho._pedidoControle.GravaPrazos(this._acCabecalho._DTPRAZOS, ref msgErro))
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, msgErro, AC_PedidoCabecalhoMD1.TITULO_TAB_PRAZOS, this._acCabecalho.edt_prazo);
                        }
                    }
                }

                // Dismissed here because reaching this line means no message is pending and the
                // background work is over.
                this._progressDialog.Dismiss();
                return true;
            }
            #endregion

            #region Métodos privados
            /// <summary>
            /// Checks the fields that the global and profile parameters make required. Each missing
            /// value is reported with a tab title and a widget, so the error handler in
            /// OnProgressUpdate can switch to that tab and focus the field before cancelling.
            /// </summary>
            private void ValidaCamposObrigatorios(MD_CondicaoPagamento condicaoTemp)
            {
                if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    //Vendedor.
                    if (!this._acCabecalho.spn_vendedor.IsSelected())
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione um vendedor!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_vendedor);
                    }
                }

                //Exibição de Tipo e motivo de pedido. 
                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
                {
                    //Tipo de pedido obrigatório.
                    if (!this._acCabecalho.spn_tipoPedido.IsSelected())
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione um tipo de pedido!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_tipoPedido);
                    }

                    //Motivo de tipo de pedido obrigatório quando o tipo possui motvo.
                    MD_CadTipoPedido tipoPedido = new MD_CadTipoPedido(this._acCabecalho.spn_tipoPedido.GetSelectedValue());
                    if (tipoPedido.IdfTipoPedidoExigeMotivo)
                    {
                        if (!this._acCabecalho.spn_motivoTipoPedido.IsSelected())
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione um motivo para o tipo do pedido!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_motivoTipoPedido);
                        }
                    }

                    //Tabela de preços se o tiupo de pedido possuir tabela de preços.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "2")
                    {
                        if (tipoPedido.IdfPossuiTabelaPreco && !this._acCabecalho.spn_tabelaPrecos.IsSelected())
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione uma tabela de preços!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_tabelaPrecos);
                        }
                    }
                }

                //tabela de preços obrigatório.
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                    {
                        if (!this._acCabecalho.spn_tabelaPrecos.IsSelected())
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione uma tabela de preços!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_tabelaPrecos);
                        }
                    }
                }

                //Filial obrigatório
                if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                {
                    if (!this._acCabecalho.spn_filial.IsSelected())
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione uma filial!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_filial);
                    }
                }

                //Tipo de frete obrigatório
                if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido)
                {
                    // spn_tipoFrete is a plain Spinner, so a missing choice shows as a position
                    // below zero rather than through IsSelected.
                    if (this._acCabecalho.spn_tipoFrete.SelectedItemPosition < 0)
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione um tipo de frete!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_tipoFrete);
                    }
                }

                //Condição de pagamento obrigatório
                if (!this._acCabecalho.spn_condPag.IsSelected())
                {
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione uma condição de pagamento!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                }

                //Forma de pagamento obrigatório
                if (!condicaoTemp.IdfSuprimeFormaPag)
                {
                    if (!this._acCabecalho.spn_formaPag.IsSelected())
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione uma forma de pagamento!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_formaPag);
                    }
                }

                //prioridade de entrega obrigatório
                if (!MDN_GlobalVars.ParametrosGlobais.IdfDesabilitaPrioridadeDeEntrega)
                {
                    if (!this._acCabecalho.spn_priorEntrega.IsSelected())
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Selecione uma prioridade de entrega!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_priorEntrega);
                    }
                }

                //Tranportadora obrigatório
                if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
                {
                    // The carrier code is kept in edt_transportadora.Tag, which
                    // CarregaTransportadoras and the carrier search result set. The text only
                    // shows the description, so the Tag is what decides whether a carrier was
                    // chosen.
                    MD_CadTransportadora transportadora = new MD_CadTransportadora(this._acCabecalho.edt_transportadora.Tag.ToString());
                    if (transportadora.IsEmpty)
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Escolha uma transportadora!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.edt_transportadora);
                    }
                }

                // With freight mode "5", CarregaAbaGeral shows the freight modality spinner, and a
                // modality must be chosen.
                if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "5")
                {
                    if (!this._acCabecalho.spn_tipoFreteModalidade.IsSelected())
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Tipo de frete não escolhido. Escolha um tipo de frete para continuar!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_tipoFreteModalidade);
                    }
                }

                //Observação interna.
                if (MDN_GlobalVars.ParametrosPerfil.IdfObrigObsCab)
                {
                    // Trim makes an entry made only of spaces count as empty.
                    if (this._acCabecalho.edt_obsInterna.Text.Trim() == "") { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "É obrigatório preencher a observação interna do pedido!", AC_PedidoCabecalhoMD1.TITULO_TAB_OBS, this._acCabecalho.edt_obsInterna); }
                }
            }

            /// <summary>
            /// Requires at least one parcel when parcels are enabled and the condition is not B or
            /// T. For example, with NumMaxParcelasPedido 4 and an empty _DTPRAZOS, the error sends
            /// the user to the Prazos tab and focuses the term field.
            /// </summary>
            private void ValidaPrazosPedido()
            {
                if (MDN_GlobalVars.ParametrosPerfil.NumMaxParcelasPedido > 0)
                {
                    if (this._acCabecalho._condicaoTemp.IdfTipo != "B" && this._acCabecalho._condicaoTemp.IdfTipo != "T")
                    {
                        if (this._acCabecalho._DTPRAZOS.RecordCount <= 0)
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "É obrigatória a inserção de pelo menos uma parcela para o pedido!", AC_PedidoCabecalhoMD1.TITULO_TAB_PRAZOS, this._acCabecalho.edt_prazo);
                        }
                    }
                }
            }

            /// <summary>
            /// Two checks on the customer purchase-order number, both skipped when the field is
            /// empty, which also keeps the [0] index from failing on an empty string. The first
            /// letter is compared after ToUpper, so "p123" and "P123" are both refused. The second
            /// check asks the client whether the number has already been used, passing this order's
            /// code.
            /// </summary>
            private void ValidaOrdemCompraCliente()
            {
                if (this._acCabecalho.edt_numOrdemCompra.Text != "")
                {
                    if (this._acCabecalho.edt_numOrdemCompra.Text.ToUpper()[0] == 'P')
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "O número de ordem de compra do cliente não pode ser iniciado com a letra 'P'!", AC_PedidoCabecalhoMD1.TITULO_TAB_OBS, this._acCabecalho.edt_numOrdemCompra);
                    }
                }

                if (this._acCabecalho.edt_numOrdemCompra.Text != "")
                {
                    if (!this._acCabecalho._pedidoControle.Cliente.ValidaNumeroOrdemCompra(this._acCabecalho.edt_numOrdemCompra.Text, this._acCabecalho._pedidoControle.Codigo))
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "O número de ordem de compra já foi utilizado para este cliente!\nPor favor, digite outro número.", AC_PedidoCabecalhoMD1.TITULO_TAB_OBS, this._acCabecalho.edt_numOrdemCompra);
                    }
                }
            }

            /// <summary>
            /// Client checks made when a new order is opened (the order is still empty) and the
            /// profile parameter is "1". Condition type "G" skips them. The checks cover blocking,
            /// then overdue titles, then credit; for each one a profile flag turns the refusal into
            /// a confirmation. These messages carry no tab or widget, so an error only cancels.
            /// </summary>
            private void ValidaCondicaoAbertura(MD_CondicaoPagamento condicaoTemp)
            {
                if (this._acCabecalho._pedidoControle.IsEmpty && MDN_GlobalVars.ParametrosPerfil.IdfVerifCondPagInicioPed == "1")
                {
                    if (condicaoTemp.IdfTipo != "G")
                    {
                        if (this._acCabecalho._pedidoControle.Cliente.Bloqueado())
                        {
                            string motivoBloqueio = "";
                            // The blocking reason comes from the block table when that global flag
                            // is on, and from the client's own description otherwise.
                            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
                            {
                                motivoBloqueio = this._acCabecalho._pedidoControle.Cliente.MotivoBloqueio.Descricao;
                            }
                            else
                            {
                                motivoBloqueio = this._acCabecalho._pedidoControle.Cliente.DescricaoMotivoBloqueio();
                            }

                            string msg = "";
                            // IdfPedidoClienteBloqueado decides between asking whether to continue
                            // and refusing. The reason line is added only when
                            // IdfValidaRestricoesTabCli is on and the reason is not empty. The
                            // confirmation then reads: the blocked notice, a blank line, "Motivo:
                            // ..." with another blank line, and the question.
                            if (MDN_GlobalVars.ParametrosPerfil.IdfPedidoClienteBloqueado)
                            {
                                msg = "O cliente se encontra bloqueado!\n\n";
                                if (MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli && motivoBloqueio != "")
                                {
                                    msg = msg + "Motivo: " + motivoBloqueio + "\n\n";
                                }
                                msg = msg + "Deseja continuar?";
                                ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, msg, null, null);
                            }
                            else
                            {
                                msg = "Cliente bloqueado!\n\n";
                                if (MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli && motivoBloqueio != "")
                                {
                                    msg = msg + "Motivo: " + motivoBloqueio + "\n\n";
                                }
                                msg = msg + "É proibida a venda para clientes bloqueados!";
                                ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, msg, null, null);
                            }
                        }

                        //validação de clientes devedores.
                        if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
                        {
                            var count = 0;
                            var qtdEnable = 0;
                            count = this._acCabecalho._pedidoControle.Cliente.QtdeTitulosVencidos(out qtdEnable);
                            if (count > 0)
                            {
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPedInadimplenciaVencida)
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "Cliente possui " + count + " título(s) vencido(s) há mais de " + qtdEnable + " dia(s).\nDeseja continuar?", null, null);
                                }
                                else
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Proibido realizar pedido para clientes com títulos vencidos a mais de " + qtdEnable + " dia(s) de inadimplência!", null, null);
                                }
                            }
                        }
                        else
                        {
                            if (this._acCabecalho._pedidoControle.Cliente.IdfTitulosVencidos == "1")
                            {
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPedInadimplenciaVencida)
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "Cliente possui título(s) vencido(s).\nDeseja continuar?", null, null);
                                }
                                else
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Proibido realizar pedido para clientes com títulos vencidos!", null, null);
                                }
                            }
                        }

                        //validação de cliente com limite de crédito vencido, limite de crédito
                        if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
                        {
                            var limite = this._acCabecalho._pedidoControle.Cliente.LimiteCredito();
                            if (limite < 0)
                            {
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.PERGUNTA, "Cliente com limite de crédito excedido, mas a venda é permitida!\n" + "\n" +
                                        "Valor do Crédito: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.VlrCredito)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                        "Títulos em Aberto: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.ValorTitulosAbertos())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                        "Total de Pedidos: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.ValorPedidosVenda())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                        "Saldo: " + (new Ldx_Object(limite)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, null, null);
                                }
                                else
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Proibido realizar pedido com limite de crédito do cliente excedido!\n" + "\n" +
                                        "Valor do Crédito: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.VlrCredito)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                        "Títulos em Aberto: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.ValorTitulosAbertos())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                        "Total de Pedidos: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.ValorPedidosVenda())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                        "Saldo: " + (new Ldx_Object(limite)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, null, null);
                                }
                            }
                        }
                        else
                        {
                            if (this._acCabecalho._pedidoControle.Cliente.IdfLimiteCreditoEstourado == "1")
                            {
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "Cliente com limite de crédito excedido.\nDeseja continuar?", null, null);
                                }
                                else
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Proibido realizar pedido com limite de crédito do cliente excedido!", null, null);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Repeats the blocking, overdue and credit checks of ValidaCondicaoAbertura for
            /// profile parameter "2". Here the chosen order type decides instead of the order being
            /// new or the condition type: types flagged IdfTipoPedidoSemRestricao skip the checks.
            /// It runs for both new and stored orders, but only when order types are shown.
            /// </summary>
            private void ValidaCondicaoTipoPedido(MD_CadTipoPedido tipoPedidoTemp)
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfVerifCondPagInicioPed == "2")
                {
                    if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
                    {
                        if (!tipoPedidoTemp.IdfTipoPedidoSemRestricao)
                        {
                            if (this._acCabecalho._pedidoControle.Cliente.Bloqueado())
                            {
                                string motivoBloqueio = "";
                                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabBloqueio)
                                {
                                    motivoBloqueio = this._acCabecalho._pedidoControle.Cliente.MotivoBloqueio.Descricao;
                                }
                                else
                                {
                                    motivoBloqueio = this._acCabecalho._pedidoControle.Cliente.DescricaoMotivoBloqueio();
                                }

                                string msg = "";
                                if (MDN_GlobalVars.ParametrosPerfil.IdfPedidoClienteBloqueado)
                                {
                                    msg = "O cliente se encontra bloqueado!\n\n";
                                    if (MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli && motivoBloqueio != "")
                                    {
                                        msg = msg + "Motivo: " + motivoBloqueio + "\n\n";
                                    }
                                    msg = msg + "Deseja continuar?";
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, msg, null, null);
                                }
                                else
                                {
                                    msg = "Cliente bloqueado!\n\n";
                                    if (MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli && motivoBloqueio != "")
                                    {
                                        msg = msg + "Motivo: " + motivoBloqueio + "\n\n";
                                    }
                                    msg = msg + "É proibida a venda para clientes bloqueados!";
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, msg, null, null);
                                }
                            }

                            //validação de clientes devedores.
                            if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
                            {
                                var count = 0;
                                var qtdEnable = 0;
                                count = this._acCabecalho._pedidoControle.Cliente.QtdeTitulosVencidos(out qtdEnable);
                                if (count > 0)
                                {
                                    if (MDN_GlobalVars.ParametrosPerfil.IdfPedInadimplenciaVencida)
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "Cliente possui " + count + " título(s) vencido(s) há mais de " + qtdEnable + " dia(s).\nDeseja continuar?", null, null);
                                    }
                                    else
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Proibido realizar pedido para clientes com títulos vencidos a mais de " + qtdEnable + " dia(s) de inadimplência!", null, null);
                                    }
                                }
                            }
                            else
                            {
                                if (this._acCabecalho._pedidoControle.Cliente.IdfTitulosVencidos == "1")
                                {
                                    if (MDN_GlobalVars.ParametrosPerfil.IdfPedInadimplenciaVencida)
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "Cliente possui título(s) vencido(s).\nDeseja continuar?", null, null);
                                    }
                                    else
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Proibido realizar pedido para clientes com títulos vencidos!", null, null);
                                    }
                                }
                            }

                            //validação de cliente com limite de crédito vencido, limite de crédito
                            if (!MDN_GlobalVars.ParametrosPerfil.IdfValidaRestricoesTabCli)
                            {
                                var limite = this._acCabecalho._pedidoControle.Cliente.LimiteCredito();
                                if (limite < 0)
                                {
                                    if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.PERGUNTA, "Cliente com limite de crédito excedido, mas a venda é permitida!\n" + "\n" +
                                            "Valor do Crédito: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.VlrCredito)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                            "Títulos em Aberto: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.ValorTitulosAbertos())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                            "Total de Pedidos: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.ValorPedidosVenda())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                            "Saldo: " + (new Ldx_Object(limite)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, null, null);
                                    }
                                    else
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Proibido realizar pedido com limite de crédito do cliente excedido!\n" + "\n" +
                                            "Valor do Crédito: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.VlrCredito)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                            "Títulos em Aberto: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.ValorTitulosAbertos())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                            "Total de Pedidos: " + (new Ldx_Object(this._acCabecalho._pedidoControle.Cliente.ValorPedidosVenda())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "\n" +
                                            "Saldo: " + (new Ldx_Object(limite)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString, null, null);
                                    }
                                }
                            }
                            else
                            {
                                if (this._acCabecalho._pedidoControle.Cliente.IdfLimiteCreditoEstourado == "1")
                                {
                                    if (MDN_GlobalVars.ParametrosPerfil.IdfPedExcedLimCredito)
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.CONFIRMACAO, "Cliente com limite de crédito excedido.\nDeseja continuar?", null, null);
                                    }
                                    else
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Proibido realizar pedido com limite de crédito do cliente excedido!", null, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Quote rules, applied only when the profile allows quotes. A checked quote box needs
            /// a condition of type N, G or C. A stored non-quote order cannot become a quote when
            /// it takes part in a commercial policy (current condition N) or in a discount campaign
            /// (combo rule "3"). The same refusal applies when the client has a T order, or when a
            /// bonus order is tied to this order or exists for the client.
            /// </summary>
            private void ValidaPedidoOrcamento(MD_CondicaoPagamento condicaoTemp)
            {
                //Orçamento.
                if (MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoOrcamento)
                {
                    if (this._acCabecalho.ckb_pedidoOrcamento.Checked)
                    {
                        if (condicaoTemp.IdfTipo != "N" && condicaoTemp.IdfTipo != "G" && condicaoTemp.IdfTipo != "C")
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Não é permitido a realização de pedidos de orçamento com condições de pagamento que não são de venda!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, null);
                        }
                    }

                    // The checks below concern converting a stored order, so a new order skips
                    // them.
                    if (!this._acCabecalho._pedidoControle.IsEmpty)
                    {
                        if (this._acCabecalho._pedidoControle.IdfOrcamento == false && this._acCabecalho.ckb_pedidoOrcamento.Checked)
                        {
                            //Valida política comercial.
                            if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "N")
                            {
                                if (this._acCabecalho._pedidoControle.ExistePoliticaRelacionadaPedido())
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Este pedido participa de política comercial.\n\nNão é possível alterar este pedido para orçamento.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, null);
                                }
                            }

                            if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3")
                            {
                                //Validação de campanha de desconto
                                if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "N" || this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "G" || this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "C")
                                {
                                    if (this._acCabecalho._pedidoControle.ExisteCampanhaRelacionadaPedido())
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Este pedido participa de campanha de desconto.\n\nNão é possível alterar este pedido para orçamento.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, null);
                                    }
                                }
                            }

                            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "1")
                                if (this._acCabecalho._pedidoControle.Cliente.PossuiTipoPedido("'T'", true, ""))
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Este cliente possui um pedido de troca!\n\nNão é permitido alterar este pedido para orçamento.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, null);
                                }

                            // In tied-bonus mode, a bonus tied to this order blocks the change,
                            // and msgErro receives the text inserted into the message. Otherwise
                            // any bonus order of the client blocks it, unless bonus orders without
                            // a sale are allowed.
                            if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda != "0")
                            {
                                string msgErro = "";
                                if (this._acCabecalho._pedidoControle.PossuiBonificacaoAmarrada(ref msgErro))
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "O pedido de bonificação " + msgErro + " está amarrado a este pedido!\n\nNão é permitido alterar este pedido para orçamento.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, null);
                                }
                            }
                            else
                            {
                                if (!MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda)
                                    if (this._acCabecalho._pedidoControle.Cliente.PossuiTipoPedido("'B'", true, this._acCabecalho._pedidoControle.Codigo))
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Este cliente possui um pedido de bonificação!\n\nNão é permitido alterar este pedido para orçamento.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, null);
                                    }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Checks the chosen condition against the client's other orders. A T condition needs a
            /// sale order (types N or G) when IdfTipoTroca is "1", and a second T order for the
            /// client is refused. A B condition in free mode needs a sale order unless
            /// IdfPedBonifSemVenda is set, and a second B order is refused.
            /// </summary>
            private void ValidaCondicaoPagamento(MD_CondicaoPagamento condicaoTemp)
            {
                //Condições de pagamento
                if (condicaoTemp.IsEmpty) { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Não foi possível carregar as informações da condição de pagamento!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag); }
                if (condicaoTemp.IdfTipo == "T")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "1")
                        if (!this._acCabecalho._pedidoControle.Cliente.PossuiTipoPedido("'N', 'G'", false, this._acCabecalho._pedidoControle.Codigo))
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Para fazer pedido de troca é necessário um pedido de venda!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                        }

                    if (this._acCabecalho._pedidoControle.Cliente.PossuiTipoPedido("'T'", true, this._acCabecalho._pedidoControle.Codigo))
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Já existe um pedido de troca para este cliente!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                    }
                }

                if (condicaoTemp.IdfTipo == "B")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda == "0")
                    {
                        if (!this._acCabecalho._pedidoControle.Cliente.PossuiTipoPedido("'N', 'G'", false, this._acCabecalho._pedidoControle.Codigo) && !MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda)
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Para bonificar é necessário um pedido de venda!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                        }

                        if (this._acCabecalho._pedidoControle.Cliente.PossuiTipoPedido("'B'", true, this._acCabecalho._pedidoControle.Codigo))
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Já existe um pedido de bonificação para este cliente!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                        }
                    }
                    else
                    {
                        // In tied mode, a B order not yet tied (CodPedidoOrigem "0") only needs
                        // the client to have at least one order from SelecionaPedidos. The sale
                        // order it ties to is chosen later, through ValidaBonificacaoAmarradaVenda
                        // and AC_PedidosVendaCliente.
                        if (this._acCabecalho._pedidoControle.CodPedidoOrigem == "0")
                            if (this._acCabecalho._pedidoControle.Cliente.SelecionaPedidos(true, true, true).RecordCount <= 0)
                            {
                                ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Para bonificar é necessário um pedido de venda!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                            }
                    }
                }

                //Validação de campanha de desconto
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3")
                {
                    if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "N" || this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "G" || this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "C")
                    {
                        if (this._acCabecalho._pedidoControle.ExisteCampanhaRelacionadaPedido())
                        {
                            if (condicaoTemp.IdfTipo == "T" || condicaoTemp.IdfTipo == "B")
                            {
                                ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Este pedido participa de campanha de desconto.\n\nNão é possível alterar o pedido para Troca ou Bonificação.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Payment form checks, skipped when the condition suppresses the form. The form must
            /// load, and a boleto form needs a condition that accepts boleto; with per-item
            /// conditions ("1"), every negotiated item must accept it too. The condition's average
            /// term must not exceed the form's maximum: 45 against 30 is refused, 30 against 30
            /// passes.
            /// </summary>
            private void ValidaFormaPagamento(MD_FormaPagamento formaTemp, MD_CondicaoPagamento condicaoTemp)
            {
                //Formas de pagamento
                if (!condicaoTemp.IdfSuprimeFormaPag)
                {
                    if (formaTemp.IsEmpty) { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Não foi possível carregar as informações da forma de pagamento!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_formaPag); }
                    if (formaTemp.IdfBoleto && !condicaoTemp.IdfAceitaBoleto) { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "A condição de pagamento selecionada não aceita boleto como forma de pagamento!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_formaPag); }
                    if (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "1")
                    {
                        if (formaTemp.IdfBoleto && this._acCabecalho._pedidoControle.PossuiItemNegociadoQueNaoAceitaBoleto()) { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "A condição de pagamento de algum item negociado não aceita boleto como forma de pagamento!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_formaPag); }
                    }
                    if (condicaoTemp.PrazoMedio > formaTemp.PrazoMedioMax) { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "O prazo médio da condição de pagamento é maior que o prazo máximo da forma de pagamento!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_formaPag); }
                }
            }

            /// <summary>
            /// Parses the button text, which the date picker callback keeps in dd/MM/yyyy form:
            /// characters 0-1 are the day, 3-4 the month and 6-9 the year.
            /// </summary>
            private void ValidaDataFaturamento()
            {
                //data de faturamento
                this._acCabecalho._dataFaturamentoTemp = new DateTime(
                    int.Parse(this._acCabecalho.btn_dataFaturamento.Text.Substring(6, 4)),
                    int.Parse(this._acCabecalho.btn_dataFaturamento.Text.Substring(3, 2)),
                    int.Parse(this._acCabecalho.btn_dataFaturamento.Text.Substring(0, 2)));

                // Without programmable billing, the date must be today. With it, the date must
                // fall from today through today plus NumMaxDiasProgDataFatu days, both ends
                // included. With 7, today+7 passes, while today+8 or yesterday is refused and the
                // message shows both limits.
                if (!MDN_GlobalVars.ParametrosPerfil.IdfProgDataFaturamento)
                {
                    if (this._acCabecalho._dataFaturamentoTemp.Date != DateTime.Now.Date) { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "A data de faturamento não pode ser programada!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.btn_dataFaturamento); }
                }
                else
                {
                    if (this._acCabecalho._dataFaturamentoTemp.Date < DateTime.Now.Date || this._acCabecalho._dataFaturamentoTemp.Date > DateTime.Now.AddDays(MDN_GlobalVars.ParametrosPerfil.NumMaxDiasProgDataFatu).Date)
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "A data de faturamento está fora do período permitido: " + DateTime.Now.Date.ToShortDateString() + " a " + DateTime.Now.AddDays(MDN_GlobalVars.ParametrosPerfil.NumMaxDiasProgDataFatu).Date.ToShortDateString() + "!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.btn_dataFaturamento);
                    }
                }
            }

            /// <summary>
            /// Runs only when a stored order gets a different condition code. With negotiated
            /// items, type changes are limited. N, G or B cannot become T. B to N or G is refused
            /// when internal-consumption products are blocked and present. T must stay T, C must
            /// stay C, and no other type may become C. Policy and product checks follow. The
            /// bonus-tie reset and the average-term list apply whether or not items exist.
            /// </summary>
            private void ValidaTrocaCondicao(MD_CondicaoPagamento condicaoTemp)
            {
                //Verificar se a condição de pagamento foi alterada.
                if (!this._acCabecalho._pedidoControle.CondicaoPagamento.IsEmpty)
                {
                    if (condicaoTemp.Codigo != this._acCabecalho._pedidoControle.CondicaoPagamento.Codigo)
                    {
                        if (this._acCabecalho._pedidoControle.PossuiItemNegociado())
                        {
                            if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "N" || this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "G")
                            {
                                if (condicaoTemp.IdfTipo == "T")
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Não é permitido alterar a condição de pagamento para 'Troca'!\n\nExiste(m) produto(s) negociado(s) no pedido.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                                }
                            }

                            if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "B")
                            {
                                if (condicaoTemp.IdfTipo == "T")
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Não é permitido alterar a condição de pagamento para 'Troca'!\n\nExiste(m) produto(s) negociado(s) no pedido.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                                }

                                if (condicaoTemp.IdfTipo == "N" || condicaoTemp.IdfTipo == "G")
                                {
                                    if (MDN_GlobalVars.ParametrosPerfil.IdfBloqProdConsumoInterno)
                                        if (this._acCabecalho._pedidoControle.PossuiItemNegociadoConsumoInterno())
                                        {
                                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe produto do tipo 'Consumo Interno' negociado neste pedido!\n\nNão é permitido negociar produtos do tipo 'Consumo Interno' em condição de pagamento de venda.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                                        }
                                }
                            }

                            // A T order with negotiated items may only move to another T
                            // condition.
                            if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "T")
                            {
                                if (condicaoTemp.IdfTipo != "T") { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido!\n\nNão é permitido alterar a condição de pagamento do pedido para outra que não seja do tipo 'Troca'.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag); }
                            }
                            // C is locked both ways: a C order stays C here, and the next line
                            // keeps any other type from becoming C.
                            if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "C") { if (condicaoTemp.IdfTipo != "C") { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido!\n\nNão é permitido alterar a condição de pagamento para outra que não seja do tipo 'Consumidor final'.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag); } }
                            if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo != "C") { if (condicaoTemp.IdfTipo == "C") { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido!\n\nNão é permitido alterar a condição de pagamento para o tipo 'Consumidor final'.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag); } }

                            //Valida politica.
                            {
                                // Under combo rule "2", a commercial policy tied to the current
                                // condition blocks the change.
                                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                                    if (this._acCabecalho._pedidoControle.ExistePoliticaRelacionadaCondPgto())
                                    {
                                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido que participa(m) de política comercial.\n\nAlteração da Condição de Pagamento não permitida.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag);
                                    }
                            }

                            //Valida Campanha.
                            {
                                // Both product checks run against the new condition code, and
                                // either failure blocks the change with the same message.
                                if (!this._acCabecalho._pedidoControle.ValidaCondPgtoLibTodosProd(condicaoTemp.Codigo)) { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Os produtos inseridos no pedido não podem ser negociados na condição selecionada!\n\nAlteração da Condição de Pagamento não permitida.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag); }
                                if (!this._acCabecalho._pedidoControle.ValidaTodosProdDispCondPgto(condicaoTemp.Codigo)) { ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Os produtos inseridos no pedido não podem ser negociados na condição selecionada!\n\nAlteração da Condição de Pagamento não permitida.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_condPag); }
                            }
                        }

                        //Parametrização de amarração de bonificação com venda.
                        if (this._acCabecalho._pedidoControle.CondicaoPagamento.IdfTipo == "B" && condicaoTemp.IdfTipo != "B")
                            if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda != "0")
                            {
                                // Leaving type B in tied-bonus mode clears the tie to the sale
                                // order.
                                this._acCabecalho._pedidoControle.CodPedidoOrigem = "0";
                            }

                        //Verificação de prazo médio.
                        if (MDN_GlobalVars.ParametrosPerfil.IdfVerificaPrazoMedioProduto)
                        {
                            var DTPRODUTOS = this._acCabecalho._pedidoControle.SelecionaProdutosValidacaoPrazoMedioCondincao(condicaoTemp.PrazoMedio);
                            if (DTPRODUTOS.RecordCount > 0)
                            {
                                ExibeMensagem(ENB_TipoMsgAsyncTask.MENSAGEM, DTPRODUTOS.SelectExecutado, null, null);
                            }
                            DTPRODUTOS.Dispose();
                        }
                    }
                }
            }

            /// <summary>
            /// With branches in use, the chosen branch must load. A stored order with negotiated
            /// items cannot move to another branch.
            /// </summary>
            private void ValidaTrocaFilial()
            {
                if (this._acCabecalho._filialTemp.IsEmpty)
                {
                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Não foi possível carregar as informações da filial!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_filial);
                }

                //Filial
                if (!this._acCabecalho._pedidoControle.Filial.IsEmpty)
                {
                    if (this._acCabecalho._filialTemp.Codigo != this._acCabecalho._pedidoControle.Filial.Codigo)
                    {
                        if (this._acCabecalho._pedidoControle.PossuiItemNegociado())
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido!\n\nAlteração de filial não permitida!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_filial);
                        }
                    }
                }
            }

            /// <summary>
            /// Applies when a stored order moves to another seller. Products blocked for the new
            /// seller stop the change. For supervisors, the product group filter, the folder filter
            /// and, with branches plus the group filter, any negotiated item also stop it.
            /// equipeTemp.Nome names the new seller in the messages.
            /// </summary>
            private void ValidaTrocaVendedor(MD_Equipe equipeTemp)
            {
                if (!this._acCabecalho._pedidoControle.Equipe.IsEmpty)
                {
                    if (equipeTemp.Codigo != this._acCabecalho._pedidoControle.Equipe.Codigo)
                    {
                        if (this._acCabecalho._pedidoControle.PossuiExcecaoProdutoNegociadoVendedor(equipeTemp.Codigo))
                        {
                            ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido que é(são) bloqueado(s) para o(a) vendedor(a) " + equipeTemp.Nome + "!\n\nAlteração de vendedor(a) não permitida.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_vendedor);
                        }

                        if (MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos)
                            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                                if (this._acCabecalho._pedidoControle.PossuiProdutoNegociadoVendedorAntigo(equipeTemp.Codigo))
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido que não está(ão) disponível(is) para o(a) vendedor(a) " + equipeTemp.Nome + "!\n\nAlteração de vendedor(a) não permitida.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_vendedor);
                                }

                        if (MDN_GlobalVars.ParametrosGlobais.IdfFiltraProdutoPasta)
                            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                                if (this._acCabecalho._pedidoControle.PossuiProdutoNegociadoPastaVendedorAntigo(equipeTemp.Codigo))
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido que não está(ão) disponível(is) para o(a) vendedor(a) " + equipeTemp.Nome + "!\n\nAlteração de vendedor(a) não permitida.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_vendedor);
                                }

                        if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais && MDN_GlobalVars.ParametrosGlobais.IdfFiltroProdutosVendedorGrupos)
                            if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                                if (this._acCabecalho._pedidoControle.PossuiItemNegociado())
                                {
                                    ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Existe(m) produto(s) negociado(s) no pedido!\n\nAlteração de vendedor(a) não permitida.", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.spn_vendedor);
                                }
                    }
                }
            }

            /// <summary>
            /// Applies when a stored quote loses its quote mark. The client decides whether that
            /// change is allowed out of route, and its explanation comes back in msgErro. The
            /// message is shown on the Geral tab with focus on the quote box.
            /// </summary>
            private bool ValidaPedidoForaVisita()
            {
                if (this._acCabecalho._pedidoControle.IdfOrcamento && !this._acCabecalho.ckb_pedidoOrcamento.Checked)
                {
                    string msgErro = "";
                    if (!this._acCabecalho._pedidoControle.Cliente.ValidaAlterarPedidoOrcamentoForaRota(ref msgErro))
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, msgErro, AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.ckb_pedidoOrcamento);
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// A blank field counts as 0. For example, with PercDescMaxCabecalho 10 and 12.5 typed,
            /// the message reports the excess of 2.5, formatted with NumCasasDecimais decimals. A
            /// value of exactly 10 passes.
            /// </summary>
            private void ValidaDescontoCabecalho()
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfPercDescCabecalho)
                {
                    var percentual = decimal.Parse(this._acCabecalho.edt_percDescCabecalho.Text.Trim() == "" ? "0" : this._acCabecalho.edt_percDescCabecalho.Text.Trim());
                    if (percentual > MDN_GlobalVars.ParametrosGlobais.PercDescMaxCabecalho)
                    {
                        ExibeMensagem(ENB_TipoMsgAsyncTask.ERRO, "Percentual de desconto do cabeçalho foi excedido em " + (new Ldx_Object(percentual - MDN_GlobalVars.ParametrosGlobais.PercDescMaxCabecalho)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString + "%!", AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, this._acCabecalho.edt_percDescCabecalho);
                    }
                }
            }

            /// <summary>
            /// Na thread da tela: erro leva à aba e ao campo e cancela; confirmação pergunta;
            /// pergunta só informa e segue; mensagem traz o select dos itens fora do prazo médio.
            /// </summary>
            protected override void OnProgressUpdate(object[] values)
            {
                // The progress dialog is hidden so that the message dialog is visible;
                // ContinuaExecucao shows it again.
                this._progressDialog.Dismiss();
                // values follows the layout built by ExibeMensagem: message kind, text, tab title,
                // widget.
                string msg = (string)values[1];
                switch ((ENB_TipoMsgAsyncTask)values[0])
                {
                    case ENB_TipoMsgAsyncTask.CONFIRMACAO:
                        // A confirmation that cannot be dismissed by back or an outside touch. Yes
                        // resumes the paused checks and no cancels them.
                        Ldx_AlertDialog.Confirmar(msg, this._acCabecalho, (s, e) => ContinuaExecucao(), (s, e) => CancelaExecucao(), false);
                        break;
                    case ENB_TipoMsgAsyncTask.PERGUNTA:
                        // PERGUNTA only informs. Its single button resumes the checks.
                        Ldx_AlertDialog.Alerta(msg, this._acCabecalho, (s, e) => ContinuaExecucao(), false);
                        break;
                    case ENB_TipoMsgAsyncTask.MENSAGEM:
                        // MENSAGEM carries a select text, not a user message. It opens the
                        // out-of-term item list.
                        AbreItensForaPrazoMedio(msg);
                        break;
                    default:
                        // Any other kind, in practice ERRO, shows an error. Its OK button switches
                        // to the given tab and focuses the given widget when they are not null,
                        // then cancels the task.
                        Ldx_AlertDialog.Erro(msg, this._acCabecalho, (s, e) =>
                        {
                            if (values[2] != null) this._acCabecalho.tbh_principal.SetCurrentTabByTag((string)values[2]);
                            if (values[3] != null) ((View)values[3]).RequestFocus();
                            CancelaExecucao();
                        }, false);
                        break;
                }
            }

            /// <summary>
            /// Every check reports through here. The four values go to OnProgressUpdate on the UI
            /// thread, and Pause follows at once so that the background sequence stops at this
            /// check. The dialog callbacks then either resume it with ContinuaExecucao or end it
            /// with CancelaExecucao.
            /// </summary>
            private void ExibeMensagem(ENB_TipoMsgAsyncTask tipo, string msg, string nomeTabFocus, View campoFocus)
            {
                PublishProgress(new object[] { tipo, msg, nomeTabFocus, campoFocus });
                Pause();
            }

            /// <summary>
            /// Opens the list of items outside the condition's average term, passing the select
            /// text. It then cancels validation, so the header stays unsaved.
            /// </summary>
            private void AbreItensForaPrazoMedio(string selectItens)
            {
                Intent intent = new Intent(this._acCabecalho, typeof(AC_ItensForaPrazoMedio));
                intent.PutExtra("com.landix.flex.AC_ItensForaPrazoMedio.INTENT_E_SELECT_ITENS", selectItens);
                this._acCabecalho.StartActivity(intent);
                CancelaExecucao();
            }

            /// <summary>
            /// Used by error dialogs and refused confirmations. It hides the dialog and cancels the
            /// task, so the remaining checks and the save do not run.
            /// </summary>
            private void CancelaExecucao()
            {
                this._progressDialog.Dismiss();
                Cancel();
            }

            /// <summary>
            /// Used by an accepted confirmation or an acknowledged PERGUNTA. It shows the progress
            /// dialog again and lets the paused checks go on.
            /// </summary>
            private void ContinuaExecucao()
            {
                this._progressDialog.Show();
                Continue();
            }
            #endregion
        }

        /// <summary>
        /// Re-evaluates the order items after a header update. It runs AvaliaItens and returns a
        /// three-element array: removed-items table, message and success flag.
        /// OnPosPostExecuteAsyncTask passes that array to ApresentaItensExcluidosRecalculo, which
        /// commits or rolls back the update transaction.
        /// </summary>
        private class AST_RecalculaItens : Ldx_AsyncTask<object, string, object[]>
        {
            private AC_PedidoCabecalhoMD1 _acCabecalho;
            private Android.App.Dialog _progressDialog;

            public AST_RecalculaItens(AC_PedidoCabecalhoMD1 acCabecalho)
            {
                this._acCabecalho = acCabecalho;
            }

            #region Métodos sobrescritos da classe Ldx_AsyncTask
            protected override void OnPreExecute()
            {
                this._progressDialog = this._acCabecalho.ProgressDialogShow("Recalculando itens!\nAguarde...");
                this._progressDialog.Show();
            }

            protected override object[] RunInBackground(params object[] parametros)
            {
                MD_PedidoMD1 pedido = (MD_PedidoMD1)parametros[0];

                // In-memory table that AvaliaItens fills with one row per removed item. DSITEM
                // describes the item and DSMOT the reason; both are listed later in the removal
                // dialog.
                Ldx_DbDataTable DTITENS = new Ldx_DbDataTable(new DataTable());
                DTITENS.AddCollumn("DSITEM", Ldx_Enum.DataTypes.String, "");
                DTITENS.AddCollumn("DSMOT", Ldx_Enum.DataTypes.String, "");

                string msgErro = "";
                bool resultado = false;

                // AvaliaItens writes its message into msgErro and its removals into DTITENS, both
                // by reference. The return value tells whether the evaluation succeeded.
                resultado = pedido.AvaliaItens(ref msgErro, false, false, ref DTITENS);

                this._progressDialog.Dismiss();
                // The element order must match the casts in OnPosPostExecuteAsyncTask for
                // RECALCULO_ITENS: table, message, success.
                return new object[] { DTITENS, msgErro, resultado };
            }
            #endregion
        }

        /// <summary>
        /// Imports items from a CSV file into the order. The parameters are the file path and the
        /// order. The result array holds the error text (empty on success), the count from the
        /// import and whether the item limit was reached; ValidaQuantidadeMaxima uses all three.
        /// </summary>
        private class AST_ImportarArquivo : Ldx_AsyncTask<object, string, object[]>
        {
            private AC_PedidoCabecalhoMD1 _acCabecalho;
            private Android.App.Dialog _progressDialog;

            public AST_ImportarArquivo(AC_PedidoCabecalhoMD1 acCabecalho)
            {
                this._acCabecalho = acCabecalho;
            }

            #region Métodos sobrescritos da classe Ldx_AsyncTask
            protected override void OnPreExecute()
            {
                this._progressDialog = this._acCabecalho.ProgressDialogShow("Aguarde...\n\nImportando CSV...");
                this._progressDialog.Show();
                // The dialog cannot be dismissed by back or an outside touch while the import
                // runs.
                this._progressDialog.SetCancelable(false);
                this._progressDialog.SetCanceledOnTouchOutside(false);
            }

            protected override object[] RunInBackground(params object[] parametros)
            {
                string result = "";
                string msgErro = "";
                int itensImportados = 0;
                bool qtdeMaxExcedida = false;

                // The reader returns false for a file it rejects. It reports through the ref
                // arguments the message, the item count and whether QtdMaxItensPedido was reached.
                if (!MD_GlobalVars.LerArquivoCsvImportaPedido((string)parametros[0], (MD_PedidoMD1)parametros[1], ref msgErro, ref itensImportados, ref qtdeMaxExcedida))
                {
                    // Apostrophes are removed from the reader's message before it is prefixed,
                    // returned for display and logged under the order module.
                    result = "Arquivo Inválido!" + msgErro.Replace("'", "");
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.INCLUIR, result);
                }

                this._progressDialog.Dismiss();
                return new object[] { result, itensImportados, qtdeMaxExcedida };
            }
            #endregion
        }

        /// <summary>
        /// Evaluates the imported items in a transaction of its own. The parameters are the path
        /// and the import error text. The result array holds the path and a table of removed items,
        /// which OnPosPostExecuteAsyncTask reads for VALIDAR_CSV.
        /// </summary>
        private class AST_ValidaImportarCSV : Ldx_AsyncTask<object, string, object[]>
        {
            private AC_PedidoCabecalhoMD1 _acCabecalho;
            private MD_PedidoMD1 _pedido;
            private Android.App.Dialog _progressDialog;

            public AST_ValidaImportarCSV(AC_PedidoCabecalhoMD1 acCabecalho, MD_PedidoMD1 pedido)
            {
                this._acCabecalho = acCabecalho;
                this._pedido = pedido;
            }

            #region Métodos sobrescritos da classe Ldx_AsyncTask
            protected override void OnPreExecute()
            {
                this._progressDialog = this._acCabecalho.ProgressDialogShow("Analisando Itens inseridos!\nAguarde...");
                this._progressDialog.Show();
                this._progressDialog.SetCancelable(false);
                this._progressDialog.SetCanceledOnTouchOutside(false);
            }

            protected override object[] RunInBackground(params object[] parametros)
            {
                // Parameter order follows ValidaImportarCsv: path first, then the import error
                // text.
                string msgErro = (string)parametros[1];
                string path = (string)parametros[0];

                Ldx_DbDataTable DTITENS = new Ldx_DbDataTable(new DataTable());
                DTITENS.AddCollumn("DSITEM", Ldx_Enum.DataTypes.String, "");
                DTITENS.AddCollumn("DSMOT", Ldx_Enum.DataTypes.String, "");

                // A non-empty import error skips the evaluation. The alert's OK closes the screen
                // through ConfirmaSucessoCabecalho(false), and an empty table is returned.
                if (msgErro != "")
                {
                    this._progressDialog.Dismiss();
                    this._acCabecalho.RunOnUiThread(() => { Ldx_AlertDialog.Alerta(msgErro, this._acCabecalho, (object b, EventArgs c) => { _acCabecalho.ConfirmaSucessoCabecalho(false); }, false, ENN_TipoAlerta.NENHUM); });

                    return new object[] { path, DTITENS };
                }

                // Any open transaction is committed first, the same step GravaPedido takes, so the
                // evaluation runs in a fresh transaction.
                if (Conexao.Connection.InTransaction)
                    Conexao.Connection.Commit();

                Conexao.Connection.StartInicaTransaction();

                // On failure the table is disposed, the transaction rolled back and a fresh empty
                // table returned. OnPosPostExecuteAsyncTask then sees zero rows and finishes the
                // screen.
                if (!this._pedido.AvaliaItens(ref msgErro, false, false, ref DTITENS))
                {
                    DTITENS.Dispose();
                    Conexao.Connection.Rollback();
                    this._progressDialog.Dismiss();
                    this._acCabecalho.RunOnUiThread(() => { Ldx_AlertDialog.Alerta(msgErro, this._acCabecalho, null, false, ENN_TipoAlerta.NENHUM); });
                    return new object[] { path, new Ldx_DbDataTable(new DataTable()) };
                }

                this._progressDialog.Dismiss();
                // A successful evaluation may still carry a warning. It is shown without stopping
                // the flow.
                if (msgErro != "")
                {
                    this._acCabecalho.RunOnUiThread(() => { Ldx_AlertDialog.Alerta(msgErro, this._acCabecalho, null, false, ENN_TipoAlerta.NENHUM); });
                }

                return new object[] { path, DTITENS };
            }
            #endregion
        }
        #endregion

        #region Constantes
        /// <summary>
        /// Identifies each task in OnPosPostExecuteAsyncTask, the completion callback that all four
        /// tasks share.
        /// </summary>
        private enum EN_IdAsyncTask
        { CONFIRMA_CABECALHO, RECALCULO_ITENS, IMPORTAR_CSV, VALIDAR_CSV }

        /// <summary>
        /// Request codes for StartActivityForResult; ProcessaActivityResult routes each returned
        /// result by them.
        /// </summary>
        private enum EN_RequestCode
        { BONIF_AMARRADA_VENDA = 0, BUSCA_TRANSPORTADORA = 1, BUSCA_CONDICOES = 2, BUSCA_TABELA = 3, IMPORTAR_CSV = 111254 }

        /// <summary>
        /// Intent extra keys. INTENT_ES_COD_PEDIDO is read when editing, and
        /// ConfirmaSucessoCabecalho also puts it in the result intent it returns.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_PedidoCabecalhoMD1.INTENT_E_COD_CLIENTE";
        public const string INTENT_ES_COD_PEDIDO = "com.landix.flex.AC_PedidoCabecalhoMD1.INTENT_ES_COD_PEDIDO";
        public const string INTENT_E_IDF_NOVO = "com.landix.flex.AC_PedidoCabecalhoMD1.INTENT_E_IDF_NOVO";
        public const string INTENT_E_ROTEIRO = "com.landix.flex.AC_PedidoCabecalhoMD1.INTENT_E_ROTEIRO";
        public const string INTENT_E_NRO_FISCAL = "com.landix.flex.AC_PedidoCabecalhoMD1.INTENT_E_NRO_FISCAL";

        /// <summary>
        /// Tab titles also serve as tab tags. AdicionaAba adds the tabs under them, and the
        /// validation error handler switches to them with SetCurrentTabByTag.
        /// </summary>
        public const string TITULO_TAB_GERAL = "Geral";
        public const string TITULO_TAB_OBS = "Observações";
        public const string TITULO_TAB_CRED = "Crédito";
        public const string TITULO_TAB_PRAZOS = "Prazos";
        #endregion

        #region Controles visuais
        private TabHost tbh_principal;

        private CheckBox ckb_pedidoOrcamento;
        private CheckBox ckb_pedidoComplemento;
        private CheckBox ckb_consumoInterno;

        private COB_Spinner spn_vendedor;
        private COB_Spinner spn_tipoPedido;
        private COB_Spinner spn_motivoTipoPedido;
        private COB_Spinner spn_tabelaPrecos;
        private COB_Spinner spn_filial;
        private COB_Spinner spn_condPag;
        private COB_Spinner spn_condPreco;
        private COB_Spinner spn_formaPag;
        private COB_Spinner spn_priorEntrega;
        private COB_Spinner spn_endEntrega;
        private COB_Spinner spn_tipoFreteModalidade;
        /// <summary>
        /// Plain Spinner whose item position is the freight code. The save stores
        /// SelectedItemPosition as text, and loading parses that text back into a position, so
        /// position 0 means code "0" and position 1 means "1".
        /// </summary>
        private Spinner spn_tipoFrete;
        private Button btn_dataFaturamento;

        private EditText edt_numOrdemCompra;
        private ListView ltv_prazos;
        private EditText edt_prazo;
        private ImageButton ibt_addPrazo;
        /// <summary>
        /// Tag holds the carrier code; Text holds only its description.
        /// </summary>
        private EditText edt_transportadora;

        private EditText edt_obsInterna;
        private EditText edt_obsInterna2;
        private EditText edt_obsNota;
        private EditText edt_percDescCabecalho;
        #endregion

        /// <summary>
        /// True for a new order. VerificaCopiaPedidos sets it to false when the new order is a copy
        /// made from a fiscal number, so later logic treats the copy as a stored order.
        /// </summary>
        private bool _idfNovoPedido;
        /// <summary>
        /// Route code from the intent. It is saved on the order only when route validation is
        /// enabled.
        /// </summary>
        private string codRoteiro = "";
        /// <summary>
        /// The order being edited. IsEmpty stays true until a new order is inserted, and many
        /// loaders use it to tell new orders from stored ones.
        /// </summary>
        private MD_PedidoMD1 _pedidoControle;
        private int QuantidadesAbas;
        private string _numNotaFiscal = "";

        /// <summary>
        /// Parcel list shown in the Prazos tab. It stays null when parcels are disabled; the
        /// validation, saving and clearing steps touch it only when parcels are enabled or after a
        /// null check.
        /// </summary>
        private Ldx_DbDataTable _DTPRAZOS;
        private MD_PrazosPedido prazoTemp;

        private GestureDetector _gestureDetector;

        /// <summary>
        /// Re-entrancy guard shared by the spinner loaders. Each loader returns at once when it is
        /// set, sets it while rebuilding its list and selection, and clears it on every exit. This
        /// keeps selection events raised during a rebuild from starting nested reloads.
        /// </summary>
        private bool LockChange
        {
            get { return this._lockChange; }
            set
            {
                if (value.Equals(true))
                {
                    this._lockChange = value;
                }
                else
                {
                    this._lockChange = value;
                }
            }
        }
        private bool _lockChange;

        /// <summary>
        /// Values read and checked by AST_ValidaCabecalho on the background thread.
        /// AtualizaGravaDadosPedido copies them into the order only after validation returns true.
        /// </summary>
        private MD_CadFilial _filialTemp;
        private MD_CondicaoPagamento _condicaoTemp;
        private MD_FormaPagamento _formaTemp;
        private MD_Equipe _equipeTemp;
        private DateTime _dataFaturamentoTemp;
        private MD_CadTipoPedido _tipoPedidoTemp;

        /// <summary>
        /// Items whose price table is no longer available. AtualizaTabelaPreco fills it, and the
        /// handler for AC_BuscarTabelaPreco consumes it when a replacement table comes back.
        /// </summary>
        private Ldx_DbDataTable DTSEMTABELA;
        #endregion

        #region Eventos
        /// <summary>
        /// Builds the whole screen through IniciaActivity, then forces a garbage collection.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this.IniciaActivity();

            GC.Collect();
        }

        /// <summary>
        /// Refreshes the unread-message status for this client each time the screen comes to the
        /// front.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            AtualizaStatusMensagensNaoLidas(EN_Modulos.CABECALHO_PEDIDO, this._pedidoControle.Cliente.Codigo);
        }

        /// <summary>
        /// A copied order is deleted before leaving, so backing out of a copy leaves no stored
        /// order behind.
        /// </summary>
        public override void OnBackPressed()
        {
            VerificaExcluirPedidoCopiado();
            CancelaAbertura();
        }

        /// <summary>
        /// Touch handler for the parcel list and its rows. The gesture detector is created on the
        /// first touch, using the screen size and tab count, and registered for disposal. Each
        /// event goes to the touched view and then to the detector.
        /// </summary>
        private void AC_PedidoCabecalhoMD1_Touch(object sender, View.TouchEventArgs args)
        {
            if (this._gestureDetector == null)
            {
                TabHostGestureListener gestureListener = new TabHostGestureListener(this.tbh_principal, WindowManager.DefaultDisplay.Width, WindowManager.DefaultDisplay.Height, this.QuantidadesAbas);

                this._gestureDetector = new GestureDetector(this, gestureListener);

                this.AddDisposable(gestureListener);
                this.AddDisposable(this._gestureDetector);
            }

            ((View)sender).OnTouchEvent(args.Event);
            this._gestureDetector.OnTouchEvent(args.Event);
        }

        /// <summary>
        /// Seller change. With branches in use, the branch, payment form, condition and priority
        /// lists are rebuilt in that order. Otherwise the price-table list is rebuilt when tables
        /// are chosen per order in modes "3" or "6".
        /// </summary>
        private void spn_vendedor_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                CarregaSpinnerFiliais();
                CarregaSpinnerFormasPagamento();
                CarregaSpinnerCondicoesPagamento();
                CarregaSpinnerPrioridade();
            }
            else
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                    {
                        CarregaSpinnerTabelaPrecos(false);
                    }
                }
            }

            // && binds tighter than ||, so this reads: (seller-linked conditions and supervisor)
            // or IdfPrazoMedio 4. In average-term mode 4 the condition list always reloads.
            if (MDN_GlobalVars.ParametrosGlobais.IdfCndPgtoRelacionadaVend && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor || MDN_GlobalVars.ParametrosGlobais.IdfPrazoMedio == 4)
            {
                CarregaSpinnerCondicoesPagamento();
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroTipoPedido == EN_FiltroTipoPed.FILTRAR_CLI_VEND)
                {
                    // With the client-and-seller filter, the type list is rebuilt for the new
                    // seller and left without a selection.
                    CarregaSpinnerTipoPedido(true);
                }
            }
        }

        /// <summary>
        /// Order type change. It reloads the motive list and the type's price tables without a
        /// default, and the condition list in average-term mode 4.
        /// </summary>
        private void spn_tipoPedido_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CarregaSpinnerMotivoTipoPedido();
            CarregaSpinnerTabelaPrecos(false);

            if (MDN_GlobalVars.ParametrosGlobais.IdfPrazoMedio == 4)
            {
                CarregaSpinnerCondicoesPagamento();
            }
        }

        /// <summary>
        /// Branch change. It rebuilds the form, condition and priority lists, and in mode "6" the
        /// price tables, which are restricted by branch.
        /// </summary>
        private void spn_filial_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CarregaSpinnerFormasPagamento();
            CarregaSpinnerCondicoesPagamento();
            CarregaSpinnerPrioridade();

            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                {
                    CarregaSpinnerTabelaPrecos(true);
                }
        }

        private void spn_condPag_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            ChangeSpinnerCondicao();
        }

        /// <summary>
        /// In average-term mode 4 the condition list depends on the chosen table, so the list is
        /// reloaded and the condition selection cleared. VerificaTabPreco also alerts the user when
        /// the order is stored.
        /// </summary>
        private void spn_tabelaPrecos_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfPrazoMedio == 4)
            {
                CarregaSpinnerCondicoesPagamento();

                //Se alterou tabela desseleciona condição de pagamento.
                VerificaTabPreco();
                SpnCondPagReset();
            }
        }

        void dtp_dataFaturamento_TimePickerCallback(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Keeps the dd/MM/yyyy form that ValidaDataFaturamento and the click handler parse by
            // character position.
            this.btn_dataFaturamento.Text = e.Date.ToString("dd/MM/yyyy");
        }

        private void btn_dataFaturamento_Click(object sender, EventArgs e)
        {
            // DatePickerDialog months are zero-based, so the parsed month is reduced by one. The
            // callback receives the chosen date back as a DateTime.
            DatePickerDialog dtp_dataFaturamento = new DatePickerDialog(this, this.dtp_dataFaturamento_TimePickerCallback, int.Parse(this.btn_dataFaturamento.Text.Substring(6, 4)), int.Parse(this.btn_dataFaturamento.Text.Substring(3, 2)) - 1, int.Parse(this.btn_dataFaturamento.Text.Substring(0, 2)));
            dtp_dataFaturamento.Show();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            this.ProcessaActivityResult(requestCode, resultCode, data);
        }

        private void spn_tipoFrete_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfPrazoMedio == 4)
            {
                // Stores the freight code on the order right away, because the condition query
                // below passes it to CodigoTabelaPreco in table modes "0" and "1".
                this._pedidoControle.IdfTipoFrete = itemSelectedEventArgs.Position.ToString();
                CarregaSpinnerCondicoesPagamento();

                VerificaTabPreco();
            }
        }

        private void ibt_addPrazo_Click(object sender, EventArgs e)
        {
            this.AddPrazo();
        }

        private void ibt_condicoes_Click(object sender, EventArgs e)
        {
            this.AbreBuscaCondicoes();
        }

        private void ibt_transportadora_Click(object sender, EventArgs e)
        {
            this.AbreBuscaTransportadora();
        }

        private void btn_confirmar_Click(object sender, EventArgs e)
        {
            this.ConfirmaCabecalho();
        }

        /// <summary>
        /// In mode "6" price tables are restricted by payment form, so they are rebuilt, keeping
        /// the order's stored table.
        /// </summary>
        private void spn_formaPag_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs itemSelectedEventArgs)
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                {
                    CarregaSpinnerTabelaPrecos(true);
                }
        }
        #endregion

        #region Métodos
        /// <summary>
        /// Loads the views, then the order. A new order is built for the client code in the intent,
        /// or copied when a fiscal number comes with it; otherwise a stored order is loaded by its
        /// code. Any load failure shows an alert whose OK runs CancelaAbertura and stops setup. The
        /// tabs are then filled in the order Geral, Observações, Prazos, Crédito.
        /// </summary>
        private void IniciaActivity()
        {
            this.CarregaComponentesVisuais();

            this._idfNovoPedido = Intent.GetBooleanExtra(AC_PedidoCabecalhoMD1.INTENT_E_IDF_NOVO, false);
            this.codRoteiro = Intent.GetStringExtra(AC_PedidoCabecalhoMD1.INTENT_E_ROTEIRO);

            if (this._idfNovoPedido)
            {
                this._pedidoControle = new MD_PedidoMD1(new MD_Cliente(Intent.GetStringExtra(AC_PedidoCabecalhoMD1.INTENT_E_COD_CLIENTE)), true);

                this._numNotaFiscal = Intent.GetStringExtra(AC_PedidoCabecalhoMD1.INTENT_E_NRO_FISCAL);

                // VerificaCopiaPedidos reads the fiscal number. A non-empty value makes this order
                // a copy of that one.
                if (!VerificaCopiaPedidos())
                {
                    Ldx_AlertDialog.Alerta("Não foi possível efetuar a cópia do pedido!", this, (object b, EventArgs c) => { this.CancelaAbertura(); }, false, ENN_TipoAlerta.NENHUM);
                    return;
                }

                if (this._pedidoControle.Cliente.IsEmpty)
                {
                    Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente do pedido!", this, (object b, EventArgs c) => { this.CancelaAbertura(); }, false, ENN_TipoAlerta.NENHUM);
                    return;
                }

                MDN_GlobalVars.GravaLogModulo(EN_Modulos.CABECALHO_PEDIDO, ENN_AcaoDireito.INCLUIR, "PEDIDO: " + this._pedidoControle.Codigo);
            }
            else
            {
                // An edited order is loaded from its code in the intent; if nothing loads, IsEmpty
                // stays true and the alert below ends the screen.
                this._pedidoControle = new MD_PedidoMD1(Intent.GetStringExtra(AC_PedidoCabecalhoMD1.INTENT_ES_COD_PEDIDO), "TMVSCAB");
                if (this._pedidoControle.IsEmpty)
                {
                    Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do pedido!", this, (object b, EventArgs c) => { this.CancelaAbertura(); }, false, ENN_TipoAlerta.NENHUM);
                    return;
                }

                MDN_GlobalVars.GravaLogModulo(EN_Modulos.CABECALHO_PEDIDO, ENN_AcaoDireito.EDITAR, "PEDIDO: " + this._pedidoControle.Codigo);
            }

            // The message button opens the messages module for this client.
            GetImageButton(Resource.Id.ibt_cadastroRapidoMsg).Click += (object b, EventArgs c) =>
            {
                AbreModuloMensagens(Modelo.EN_Modulos.CABECALHO_PEDIDO, this._pedidoControle.Cliente.Codigo);
            };
            GetTextView(Resource.Id.tv_subHeader).Text = "Cabeçalho do Pedido";
            GetTextView(Resource.Id.tv_header).Text = this._pedidoControle.Cliente.RazaoSocial;

            this.CarregaAbaGeral();
            this.CarregaAbaObservacoes();
            this.CarregaAbaPrazos();
            this.CarregaAbaCredito();

            // In table mode "3" with team tables, the team's table code is written to the order.
            // This happens when the order's table is "0" and tables are either chosen per item or
            // not shown in the header.
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3")
                if (MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
                    if (MDN_GlobalVars.Usuario.Equipe.CodTabPreco != null && MDN_GlobalVars.Usuario.Equipe.CodTabPreco.Trim().Length > 0)
                    {
                        //Carregar a tabela de preco da equipe caso nao tenha tabela no pedido.
                        if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM ||
                            !this._pedidoControle.ExibeTabelaPrecosCabecalho())
                        {
                            if (this._pedidoControle.CodTabelaPreco.Equals("0"))
                            {
                                this._pedidoControle.AtualizaTabelaPreco(MDN_GlobalVars.Usuario.Equipe.CodTabPreco);
                            }
                        }
                    }

            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.CABECALHO_PEDIDO, this._pedidoControle.Cliente.Codigo, this);
        }

        private void CarregaComponentesVisuais()
        {
            this.SetContentView(Resource.Layout.LO_CabecalhoPedido);

            this.GetFrameLayout(Resource.Id.fl_header).Visibility = ViewStates.Visible;

            this.tbh_principal = FindViewById<TabHost>(Android.Resource.Id.TabHost);

            // Setup must run before tabs are added to a TabHost found by id.
            this.tbh_principal.Setup();

            //Aba prazos
            this.ltv_prazos = FindViewById<ListView>(Resource.Id.ltv_parcelas);

            //Aba geral
            this.ckb_pedidoOrcamento = FindViewById<CheckBox>(Resource.Id.ckb_pedidoOrcamento);
            this.ckb_pedidoComplemento = FindViewById<CheckBox>(Resource.Id.ckb_pedidoComplemento);
            this.ckb_consumoInterno = FindViewById<CheckBox>(Resource.Id.ckb_consumoInterno);
            this.ibt_addPrazo = this.GetImageButton(Resource.Id.imb_addPrazo);

            this.spn_vendedor = this.GetCobSpinner(Resource.Id.cbo_vendedor);
            this.spn_tipoPedido = this.GetCobSpinner(Resource.Id.cbo_tipoPedido);
            this.spn_motivoTipoPedido = this.GetCobSpinner(Resource.Id.cbo_motivoTipoPedido);
            this.spn_tabelaPrecos = this.GetCobSpinner(Resource.Id.cbo_tabelaPrecos);
            this.spn_filial = this.GetCobSpinner(Resource.Id.cbo_filial);
            this.spn_condPag = this.GetCobSpinner(Resource.Id.cbo_condicao);
            this.spn_condPreco = this.GetCobSpinner(Resource.Id.cbo_condPreco);
            this.spn_formaPag = this.GetCobSpinner(Resource.Id.cbo_formaPagamento);
            this.spn_priorEntrega = this.GetCobSpinner(Resource.Id.cbo_prioridadeEntrega);
            this.spn_endEntrega = this.GetCobSpinner(Resource.Id.spn_endEntrega);
            this.spn_tipoFrete = this.GetSpinner(Resource.Id.cbo_tipoFrete);
            this.spn_tipoFreteModalidade = this.GetCobSpinner(Resource.Id.spn_tipoFrete);

            this.edt_obsInterna = this.GetEditText(Resource.Id.edt_observacao1);
            this.edt_obsInterna2 = this.GetEditText(Resource.Id.edt_observacao2);
            this.edt_obsNota = this.GetEditText(Resource.Id.edt_observacao3);
            this.edt_numOrdemCompra = this.GetEditText(Resource.Id.edt_numOrdemCompra);

            this.edt_prazo = this.GetEditText(Resource.Id.edt_prazo);
            this.edt_transportadora = this.GetEditText(Resource.Id.edt_transportadora);

            this.edt_percDescCabecalho = this.GetEditText(Resource.Id.edt_percDescCabecalho);

            // At most nine unsigned digits, so int.Parse in AddPrazo cannot overflow: 999999999 is
            // below Int32.MaxValue. The discount field accepts three integer digits and two
            // decimal digits.
            this.edt_prazo.SetFilters(Ldx_InputFilter.InteiroSemSinal(edt_prazo, 9, ""));
            this.edt_percDescCabecalho.SetFilters(Ldx_InputFilter.DecinalSemSinal(edt_percDescCabecalho, 3, 2, "0"));

            this.btn_dataFaturamento = FindViewById<Button>(Resource.Id.btn_dataFaturamento);

            // The internal observation is upper-cased and capped at 256 characters.
            this.edt_obsInterna.SetFilters(new Android.Text.IInputFilter[] { new Android.Text.InputFilterAllCaps(), new Android.Text.InputFilterLengthFilter(256) });

            // The purchase-order number accepts no whitespace. It allows up to 12 characters, or
            // 25 with the longer size parameter.
            if (MDN_GlobalVars.ParametrosGlobais.IdfTamanhoNumeroOrdemCompra == "0")
            {
                this.GetEditText(Resource.Id.edt_numOrdemCompra).SetFilters(Ldx_InputFilter.Customizado("^[^\\s]{0,12}$", ""));
            }
            else
            {
                this.GetEditText(Resource.Id.edt_numOrdemCompra).SetFilters(Ldx_InputFilter.Customizado("^[^\\s]{0,25}$", ""));
            }

            this.CarregaEventosInterface();

            // Views registered for disposal together with the screen.
            this.AddDisposable(this.tbh_principal);

            this.AddDisposable(this.ckb_pedidoOrcamento);
            this.AddDisposable(this.ckb_pedidoComplemento);

            this.AddDisposable(this.spn_vendedor);
            this.AddDisposable(this.spn_tipoPedido);
            this.AddDisposable(this.spn_motivoTipoPedido);
            this.AddDisposable(this.spn_tabelaPrecos);
            this.AddDisposable(this.spn_filial);
            this.AddDisposable(this.spn_condPag);
            this.AddDisposable(this.spn_condPreco);
            this.AddDisposable(this.spn_formaPag);
            this.AddDisposable(this.spn_priorEntrega);
            this.AddDisposable(this.spn_endEntrega);
            this.AddDisposable(this.spn_tipoFreteModalidade);

            this.AddDisposable(this.btn_dataFaturamento);

            this.AddDisposable(this.spn_tipoFrete);
            this.AddDisposable(this.edt_numOrdemCompra);
            this.AddDisposable(this.edt_prazo);
            this.AddDisposable(this.ltv_prazos);
            this.AddDisposable(this.edt_transportadora);

            this.AddDisposable(this.ckb_consumoInterno);

            this.AddDisposable(this.edt_percDescCabecalho);
        }

        /// <summary>
        /// Attaches the button clicks and spinner ItemSelected handlers; DescarregaEventosInterface
        /// detaches the same ones.
        /// </summary>
        private void CarregaEventosInterface()
        {
            this.GetImageButton(Resource.Id.imb_saveChanges).Click += this.btn_confirmar_Click;
            this.GetImageButton(Resource.Id.imb_transportadora).Click += this.ibt_transportadora_Click;
            this.GetImageButton(Resource.Id.imb_condicoes).Click += this.ibt_condicoes_Click;
            this.ibt_addPrazo.Click += this.ibt_addPrazo_Click;

            this.spn_vendedor.ItemSelected += this.spn_vendedor_ItemSelected;
            this.spn_condPag.ItemSelected += this.spn_condPag_ItemSelected;
            this.spn_formaPag.ItemSelected += this.spn_formaPag_ItemSelected;
            this.spn_filial.ItemSelected += this.spn_filial_ItemSelected;
            this.spn_tipoPedido.ItemSelected += this.spn_tipoPedido_ItemSelected;
            this.spn_tabelaPrecos.ItemSelected += this.spn_tabelaPrecos_ItemSelected;
            this.spn_tipoFrete.ItemSelected += this.spn_tipoFrete_ItemSelected;

            this.btn_dataFaturamento.Click += this.btn_dataFaturamento_Click;
        }

        private void DescarregaEventosInterface()
        {
            this.GetImageButton(Resource.Id.imb_saveChanges).Click -= this.btn_confirmar_Click;
            this.GetImageButton(Resource.Id.imb_transportadora).Click -= this.ibt_transportadora_Click;
            this.GetImageButton(Resource.Id.imb_condicoes).Click -= this.ibt_condicoes_Click;
            this.ibt_addPrazo.Click -= this.ibt_addPrazo_Click;

            //Spinners
            this.spn_vendedor.ItemSelected -= this.spn_vendedor_ItemSelected;
            this.spn_condPag.ItemSelected -= this.spn_condPag_ItemSelected;
            this.spn_formaPag.ItemSelected -= this.spn_formaPag_ItemSelected;
            this.spn_filial.ItemSelected -= this.spn_filial_ItemSelected;
            this.spn_tipoPedido.ItemSelected -= this.spn_tipoPedido_ItemSelected;
            this.spn_tabelaPrecos.ItemSelected -= this.spn_tabelaPrecos_ItemSelected;
            this.spn_tipoFrete.ItemSelected -= this.spn_tipoFrete_ItemSelected;

            this.btn_dataFaturamento.Click -= this.btn_dataFaturamento_Click;
        }

        /// <summary>
        /// Fills the Geral tab, and the order of the loaders matters. The seller comes first,
        /// because the type, branch, condition and table lists read spn_vendedor. The branch comes
        /// before the condition, whose query takes the branch. The condition comes before the
        /// payment form and priority, which read spn_condPag.
        /// </summary>
        private void CarregaAbaGeral()
        {
            //Cabecalho** CHANGES NA ABA GERAL**
            this.AdicionaAba(AC_PedidoCabecalhoMD1.TITULO_TAB_GERAL, Resource.Id.layout_3, true);

            this.GetTextView(Resource.Id.lbl_num_pedido).Text = this._pedidoControle.Codigo;
            this.GetTextView(Resource.Id.lbl_dataHoraAbertura).Text = this._pedidoControle.DataPedido.ToString("dd/MM/yyyy HH:mm");

            if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeCondComercialCabPed)
            {
                this.GetTextView(Resource.Id.lbl_condicaoComercial).Visibility = ViewStates.Gone;
                this.GetTextView(Resource.Id.lbl_condicaoComercialValor).Visibility = ViewStates.Gone;
            }
            else
            {
                this.GetTextView(Resource.Id.lbl_condicaoComercialValor).Text = this._pedidoControle.Cliente.CondicaoComercial.Descricao;
            }

            // The billing button text is kept as dd/MM/yyyy; the picker and the validation both
            // parse it by position.
            this.btn_dataFaturamento.Text = this._pedidoControle.DataFaturamento.ToString("dd/MM/yyyy");

            this.CarregaSpinnerVendedor();
            this.CarregaNomeEquipePreposto();

            this.CarregaSpinnerTipoPedido(false);
            this.CarregaSpinnerMotivoTipoPedido();

            //Condições de pagamento
            this.CarregaSpinnerFiliais();
            this.CarregaSpinnerCondicoesPagamento();

            if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeCondPrecoCabPed)
            {
                this.GetTableRow(Resource.Id.tbr_condPgtoPreco).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_condPgtoPrecoView).Visibility = ViewStates.Gone;
            }

            // The condition spinner and its search button are enabled when conditions are chosen
            // in the header ("0"), for a new order, or while the header is still flagged for
            // update.
            this.GetCobSpinner(Resource.Id.cbo_condicao).Enabled = this.GetImageButton(Resource.Id.imb_condicoes).Enabled = (MDN_GlobalVars.ParametrosPerfil.IdfLocalSelCondPgto == "0") || this._pedidoControle.IsEmpty || this._pedidoControle.IdfAtualizaCabecalhoPedido;

            ControlaFormaPagamento();

            // ControlaFormaPagamento has just shown or hidden the form row for the chosen
            // condition, so the list is loaded only when that row is visible.
            if (this.GetTableRow(Resource.Id.tbr_formaPgto).Visibility == ViewStates.Visible)
            {
                this.CarregaSpinnerFormasPagamento();
            }

            this.CarregaSpinnerPrioridade();

            this.CarregaTransportadoras();

            this.CarregaSpinnerTabelaPrecos(true);

            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido)
            {
                // The lock is held while the stored freight position is set; any loader that runs
                // during that time returns without reloading.
                this.LockChange = true;

                if (!this._idfNovoPedido)
                {
                    // The stored freight code is used as the position, so "1" selects the second
                    // item.
                    this.spn_tipoFrete.SetSelection(int.Parse(this._pedidoControle.IdfTipoFrete));
                }
                else
                {
                    if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
                    {
                        // A new order without carriers starts with the client's freight code. With
                        // carriers, CarregaTransportadoras has already set it through
                        // ControlaFreteTransportadora.
                        this.spn_tipoFrete.SetSelection(int.Parse(this._pedidoControle.Cliente.IdfTipoFreteCli));
                    }
                }

                this.LockChange = false;
            }
            else
            {
                this.GetTableRow(Resource.Id.tb_frete).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tb_frete2).Visibility = ViewStates.Gone;
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfDesabilitaPrioridadeDeEntrega)
            {
                this.GetTableRow(Resource.Id.tbr_prioridadeEntrega).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_prioridadeEntregaView).Visibility = ViewStates.Gone;
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeEndEntregaCabPed)
            {
                this.CarregaSpinnerEnderecoEntrega();
            }
            else
            {
                this.GetTableRow(Resource.Id.tbr_endentrega).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_endentregaView).Visibility = ViewStates.Gone;
            }

            // Freight mode "5" uses the modality spinner instead of the plain freight rows.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "5")
            {
                this.CarregaSpinnerTipoFreteModalidade();
            }
            else
            {
                this.GetTableRow(Resource.Id.tbr_tipoFrete).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_tipoFreteView).Visibility = ViewStates.Gone;
            }

            this.CarregaCampoPedidoOrcamento();
            this.CarregaCampoPedidoComplemento();
            this.CarregaCampoConsumoInterno();
            this.CarregaCampoDescontoCabecalho();
        }

        /// <summary>
        /// Shows the stored internal-consumption mark, and hides its row when the profile does not
        /// show it.
        /// </summary>
        private void CarregaCampoConsumoInterno()
        {
            this.ckb_consumoInterno.Checked = this._pedidoControle.IdfConsumoInterno;

            if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeConsumoInternoPedido)
            {
                this.GetTableRow(Resource.Id.tbr_consumoInterno).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Three states. When quotes are allowed, the box stays editable. When they are not allowed
        /// but the order is already a quote, the box is shown disabled. Otherwise the row is
        /// hidden.
        /// </summary>
        private void CarregaCampoPedidoOrcamento()
        {
            this.ckb_pedidoOrcamento.Checked = this._pedidoControle.IdfOrcamento;

            if (!MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoOrcamento)
            {
                if (this._pedidoControle.IdfOrcamento)
                {
                    this.ckb_pedidoOrcamento.Enabled = false;
                }
                else
                {
                    this.GetTableRow(Resource.Id.tbr_pedidoOrcamento).Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Same three states as the quote box, driven by the complement permission.
        /// </summary>
        private void CarregaCampoPedidoComplemento()
        {
            this.ckb_pedidoComplemento.Checked = this._pedidoControle.IdfComplemento;

            if (!MDN_GlobalVars.ParametrosPerfil.IdfPermitePedidoComplemento)
            {
                if (this._pedidoControle.IdfComplemento)
                {
                    this.ckb_pedidoComplemento.Enabled = false;
                }
                else
                {
                    this.GetTableRow(Resource.Id.tbr_pedidoComplemento).Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Shows the stored discount with the configured decimals, or hides both rows when the
        /// header discount is off.
        /// </summary>
        private void CarregaCampoDescontoCabecalho()
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfPercDescCabecalho)
            {
                this.edt_percDescCabecalho.Text = (new Ldx_Object(this._pedidoControle.PercDescCabecalho)).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }
            else
            {
                this.GetTableRow(Resource.Id.tbr_percDescCabecalho).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_percDescCabecalhoView).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Lists the teams the user supervises, with CDEQP as value and DSNOME as text. It selects
        /// the user's team for a new order or the order's team for a stored one. Only supervisors
        /// can change the choice.
        /// </summary>
        private void CarregaSpinnerVendedor()
        {
            if (this.LockChange) { return; }

            this.LockChange = true;
            this.spn_vendedor.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, MDN_GlobalVars.Usuario.Equipe.SelecionaEquipesSupervisionadas(false));
            this.spn_vendedor.SetDisplayColumn("DSNOME");
            this.spn_vendedor.SetValueColumn("CDEQP");

            if (this._pedidoControle.IsEmpty)
            {
                this.spn_vendedor.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.Codigo);
            }
            else
            {
                this.spn_vendedor.SetSelectedValue(this._pedidoControle.Equipe.Codigo);
            }

            this.spn_vendedor.Enabled = MDN_GlobalVars.Usuario.Equipe.IdfSupervisor;
            this.LockChange = false;
        }

        /// <summary>
        /// With a proxy team, the label shows its name on a new order and the order team's name on
        /// a stored one. Without one, both rows are hidden.
        /// </summary>
        private void CarregaNomeEquipePreposto()
        {
            if (!MDN_GlobalVars.Usuario.EquipePreposto.IsEmpty)
            {
                if (this._pedidoControle.IsEmpty)
                {
                    this.GetTextView(Resource.Id.lbl_equipeValor).Text = MDN_GlobalVars.Usuario.EquipePreposto.Nome.Trim();
                }
                else
                {
                    this.GetTextView(Resource.Id.lbl_equipeValor).Text = this._pedidoControle.Equipe.Nome.Trim();
                }
            }
            else
            {
                this.GetTableRow(Resource.Id.tbr_repreposto).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_equipePrePostoView).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Loads the order types allowed for the client and seller: the chosen seller for
        /// supervisors, the user's team otherwise. When none are found it falls back to every type,
        /// sorted by description. esvaziaTipPed clears the selection; otherwise the order's type or
        /// the first row is selected.
        /// </summary>
        private void CarregaSpinnerTipoPedido(bool esvaziaTipPed)
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
            {
                if (this.LockChange) { return; }
                this.LockChange = true;

                MD_CadTipoPedidoCliente MD_CadTipoPedCli = new MD_CadTipoPedidoCliente(this._pedidoControle.Cliente.Codigo);
                Ldx_DbDataTable DTTIPOS;
                if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    DTTIPOS = MD_CadTipoPedCli.SelecionaTiposPedido(this.spn_vendedor.GetSelectedValue());
                }
                else
                {
                    DTTIPOS = MD_CadTipoPedCli.SelecionaTiposPedido(MDN_GlobalVars.Usuario.Equipe.Codigo);
                }

                if (DTTIPOS.IsEmpty)
                {
                    DTTIPOS = new MD_CadTipoPedido().RetrieveALL("CDTPPD, DSTPPD", "", "ORDER BY DSTPPD");
                }

                this.spn_tipoPedido.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, DTTIPOS);
                this.spn_tipoPedido.SetDisplayColumn("DSTPPD");
                this.spn_tipoPedido.SetValueColumn("CDTPPD");

                if (esvaziaTipPed)
                {
                    SpnTipoPedidoReset();
                }
                else if (!this._pedidoControle.TipoPedido.IsEmpty)
                {
                    this.spn_tipoPedido.SetSelectedValue(this._pedidoControle.TipoPedido.Codigo);
                }
                else if (this.spn_tipoPedido.DataTable.RecordCount > 0)
                {
                    this.spn_tipoPedido.SetSelection(0);
                }

                this.LockChange = false;
            }
            else
            {
                this.GetTableRow(Resource.Id.tbr_tipoPedido).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_tipoPedidoView).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Clears the selection. A row with code -9999 and blank text is appended and selected,
        /// then located and deleted, which leaves the spinner pointing at no real row. The table,
        /// condition, form, address and modality spinners use the same steps.
        /// </summary>
        private void SpnTipoPedidoReset()
        {
            this.spn_tipoPedido.DataTable.Append();
            this.spn_tipoPedido.DataTable.FieldByName("CDTPPD").AsString = "-9999";
            this.spn_tipoPedido.DataTable.FieldByName("DSTPPD").AsString = " ";
            this.spn_tipoPedido.DataTable.Post();
            this.spn_tipoPedido.SetSelectedValue("-9999");
            this.spn_tipoPedido.DataTable.Locate("CDTPPD = '-9999'");
            this.spn_tipoPedido.DataTable.Delete();
            this.spn_tipoPedido.DataTable.Post();
        }

        /// <summary>
        /// The motive row is shown only when types are shown, a type is chosen and that type
        /// requires a motive. Each early exit hides both rows and releases the lock.
        /// </summary>
        private void CarregaSpinnerMotivoTipoPedido()
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
            {
                this.GetTableRow(Resource.Id.tbr_motivoTipoPedido).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_motivoTipoPedidoView).Visibility = ViewStates.Gone;
                this.LockChange = false;
                return;
            }

            if (!this.spn_tipoPedido.IsSelected())
            {
                this.GetTableRow(Resource.Id.tbr_motivoTipoPedido).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_motivoTipoPedidoView).Visibility = ViewStates.Gone;
                this.LockChange = false;
                return;
            }

            MD_CadTipoPedido tipoPedido = new MD_CadTipoPedido(this.spn_tipoPedido.GetSelectedValue());
            if (!tipoPedido.IdfTipoPedidoExigeMotivo)
            {
                this.GetTableRow(Resource.Id.tbr_motivoTipoPedido).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_motivoTipoPedidoView).Visibility = ViewStates.Gone;
                this.LockChange = false;
                return;
            }

            this.spn_motivoTipoPedido.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, (new MD_CadMotivoTipoPedido()).RetrieveALL("CDMTTP, DSMTTP", "", "ORDER BY DSMTTP"));
            this.spn_motivoTipoPedido.SetDisplayColumn("DSMTTP");
            this.spn_motivoTipoPedido.SetValueColumn("CDMTTP");

            // A stored order selects its saved motive. A new order still flagged for header update
            // starts at position -1, with no choice.
            if (!this._pedidoControle.IsEmpty)
            {
                this.spn_motivoTipoPedido.SetSelectedValue(this._pedidoControle.MotivoTipoPedido.Codigo);
            }
            else if (this._pedidoControle.IdfAtualizaCabecalhoPedido)
            {
                this.spn_motivoTipoPedido.SetSelection(-1);
            }

            this.GetTableRow(Resource.Id.tbr_motivoTipoPedido).Visibility = ViewStates.Visible;
            this.GetTableRow(Resource.Id.tbr_motivoTipoPedidoView).Visibility = ViewStates.Visible;

            this.LockChange = false;
        }

        /// <summary>
        /// Loads price tables according to IdfTipoTabelaPrecos. Mode "2" takes them from the chosen
        /// order type, mode "3" by seller and client, mode "6" by seller, condition, form and
        /// branch, using "0" for any missing choice. Other modes keep the list already bound. A
        /// stored order keeps its table, in mode "6" only when idfSelecionaTabelaPadrao. A new
        /// order flagged for update gets none; otherwise it takes the first row, then the team's
        /// table (mode "3") or the client's table when asked.
        /// </summary>
        private void CarregaSpinnerTabelaPrecos(bool idfSelecionaTabelaPadrao)
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            if (!this._pedidoControle.ExibeTabelaPrecosCabecalho())
            {
                this.GetTableRow(Resource.Id.tbr_tabelaPreco).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_tabelaPrecoView).Visibility = ViewStates.Gone;
                this.LockChange = false;
                return;
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "2")
            {
                if (!this.spn_tipoPedido.IsSelected())
                {
                    this.GetTableRow(Resource.Id.tbr_tabelaPreco).Visibility = ViewStates.Gone;
                    this.GetTableRow(Resource.Id.tbr_tabelaPrecoView).Visibility = ViewStates.Gone;
                    this.LockChange = false;
                    return;
                }

                MD_CadTipoPedido tipoPedido = new MD_CadTipoPedido(this.spn_tipoPedido.GetSelectedValue());
                if (!tipoPedido.IdfPossuiTabelaPreco)
                {
                    this.GetTableRow(Resource.Id.tbr_tabelaPreco).Visibility = ViewStates.Gone;
                    this.GetTableRow(Resource.Id.tbr_tabelaPrecoView).Visibility = ViewStates.Gone;
                    this.LockChange = false;
                    return;
                }

                this.spn_tabelaPrecos.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, tipoPedido.SelecionaTabelasPrecos());
                this.spn_tabelaPrecos.SetDisplayColumn("DSTAB");
                this.spn_tabelaPrecos.SetValueColumn("CDTAB");

                this.GetTableRow(Resource.Id.tbr_tabelaPreco).Visibility = ViewStates.Visible;
                this.GetTableRow(Resource.Id.tbr_tabelaPrecoView).Visibility = ViewStates.Visible;
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3")
            {
                // For supervisors nothing is loaded until a seller is chosen.
                if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    if (!this.spn_vendedor.IsSelected())
                    {
                        this.LockChange = false;
                        return;
                    }

                    this.spn_tabelaPrecos.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, MD_CadTabelaPrecos.SelecionaTabelas(this.spn_vendedor.GetSelectedValue(), this._pedidoControle.Cliente.Codigo, null));
                }
                else
                {
                    this.spn_tabelaPrecos.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, MD_CadTabelaPrecos.SelecionaTabelas(MDN_GlobalVars.Usuario.Equipe.Codigo, this._pedidoControle.Cliente.Codigo, null));
                }

                this.spn_tabelaPrecos.SetDisplayColumn("DSTAB");
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
            {
                if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                {
                    if (!this.spn_vendedor.IsSelected())
                    {
                        this.LockChange = false;
                        return;
                    }

                    // The restricted list depends on the current condition, form and branch, which
                    // is why those spinners' handlers reload it in mode "6".
                    spn_tabelaPrecos.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, MD_CadTabelaPrecos.SelecionaTabelasPorRestricao(this._pedidoControle, (this.spn_vendedor.GetSelectedValue() == null ? "0" : this.spn_vendedor.GetSelectedValue()), (this.spn_condPag.GetSelectedValue() == null ? "0" : this.spn_condPag.GetSelectedValue()), (this.spn_formaPag.GetSelectedValue() == null ? "0" : this.spn_formaPag.GetSelectedValue()), (this.spn_filial.GetSelectedValue() == null ? "0" : this.spn_filial.GetSelectedValue()), null));
                }
                else
                {
                    spn_tabelaPrecos.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, MD_CadTabelaPrecos.SelecionaTabelasPorRestricao(this._pedidoControle, MDN_GlobalVars.Usuario.Equipe.Codigo, (this.spn_condPag.GetSelectedValue() == null ? "0" : this.spn_condPag.GetSelectedValue()), (this.spn_formaPag.GetSelectedValue() == null ? "0" : this.spn_formaPag.GetSelectedValue()), (this.spn_filial.GetSelectedValue() == null ? "0" : this.spn_filial.GetSelectedValue()), null));
                }

                this.spn_tabelaPrecos.SetDisplayColumn("DSTAB");
            }

            this.spn_tabelaPrecos.SetValueColumn("CDTAB");

            if (!this._pedidoControle.IsEmpty)
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                {
                    if (idfSelecionaTabelaPadrao)
                    {
                        this.spn_tabelaPrecos.SetSelectedValue(this._pedidoControle.CodTabelaPreco);
                    }
                    else
                    {
                        SpnTabelaPrecoReset();
                    }
                }
                else
                {
                    this.spn_tabelaPrecos.SetSelectedValue(this._pedidoControle.CodTabelaPreco);
                }
            }
            else if (this.spn_tabelaPrecos.DataTable.RecordCount > 0)
            {
                if (this._pedidoControle.IdfAtualizaCabecalhoPedido)
                {
                    SpnTabelaPrecoReset();
                }
                else
                {
                    this.spn_tabelaPrecos.SetSelection(0);
                    if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3")
                    {
                        if (MDN_GlobalVars.ParametrosPerfil.idfUtiTabPrecoEquipe)
                            if (MDN_GlobalVars.Usuario.Equipe.CodTabPreco != null && MDN_GlobalVars.Usuario.Equipe.CodTabPreco.Trim().Length > 0)
                            {
                                this.spn_tabelaPrecos.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.CodTabPreco);
                                // If the team's table is not in the list, the first row is
                                // selected instead.
                                if (!this.spn_tabelaPrecos.IsSelected())
                                {
                                    this.spn_tabelaPrecos.SetSelection(0);
                                }
                            }
                    }
                    else
                    {
                        if (idfSelecionaTabelaPadrao)
                        {
                            // When the client's table is not among the listed tables, the first
                            // row is kept.
                            this.spn_tabelaPrecos.SetSelectedValue(this._pedidoControle.Cliente.CodTabelaPreco);
                            if (!this.spn_tabelaPrecos.IsSelected())
                            {
                                this.spn_tabelaPrecos.SetSelection(0);
                            }
                        }
                        else
                        {
                            SpnTabelaPrecoReset();
                        }
                    }
                }
            }

            this.LockChange = false;
        }

        private void SpnTabelaPrecoReset()
        {
            this.spn_tabelaPrecos.DataTable.Append();
            this.spn_tabelaPrecos.DataTable.FieldByName("CDTAB").AsString = "-9999";
            this.spn_tabelaPrecos.DataTable.FieldByName("DSTAB").AsString = " ";
            this.spn_tabelaPrecos.DataTable.Post();
            this.spn_tabelaPrecos.SetSelectedValue("-9999");
            this.spn_tabelaPrecos.DataTable.Locate("CDTAB = '-9999'");
            this.spn_tabelaPrecos.DataTable.Delete();
            this.spn_tabelaPrecos.DataTable.Post();
        }

        /// <summary>
        /// Lists the branches for the seller and client. With IdfExibeFiliaisCliente "0",
        /// supervisors need a chosen seller first, and the default falls from the team's branch to
        /// the profile's branch. In other cases a new order flagged for update starts unselected.
        /// </summary>
        private void CarregaSpinnerFiliais()
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            if (!MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
            {
                this.GetTableRow(Resource.Id.tbr_filial).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_filialView).Visibility = ViewStates.Gone;
                this.LockChange = false;
                return;
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeFiliaisCliente == "0")
            {
                if (MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) { if (!this.spn_vendedor.IsSelected()) { this.LockChange = false; return; } }
            }

            this.spn_filial.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, MD_CadFilial.SelecionaFiliais((MDN_GlobalVars.Usuario.Equipe.IdfSupervisor ? this.spn_vendedor.GetSelectedValue() : MDN_GlobalVars.Usuario.Equipe.Codigo), this._pedidoControle.Cliente.Codigo));
            this.spn_filial.SetDisplayColumn("DSFILI");
            this.spn_filial.SetValueColumn("CDFILI");

            if (!this._pedidoControle.Filial.IsEmpty)
            {
                this.spn_filial.SetSelectedValue(this._pedidoControle.Filial.Codigo);
            }
            else
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeFiliaisCliente == "0")
                {
                    if (!MDN_GlobalVars.Usuario.Equipe.FilialPadrao.IsEmpty)
                    {
                        this.spn_filial.SetSelectedValue(MDN_GlobalVars.Usuario.Equipe.FilialPadrao.Codigo);
                    }
                    else if (!MDN_GlobalVars.ParametrosPerfil.FilialPadrao.IsEmpty)
                    {
                        this.spn_filial.SetSelectedValue(MDN_GlobalVars.ParametrosPerfil.FilialPadrao.Codigo);
                    }
                    else if (this._pedidoControle.IdfAtualizaCabecalhoPedido) { this.spn_filial.SetSelection(-1); }
                }
                else if (this._pedidoControle.IdfAtualizaCabecalhoPedido) { this.spn_filial.SetSelection(-1); }
            }

            this.LockChange = false;
        }

        /// <summary>
        /// Builds the condition list for client, branch, seller and price table. Modes "0" and "1"
        /// take the table from the client for the branch and freight code; other modes take it from
        /// spn_tabelaPrecos. The stored condition is kept. Otherwise, with IdfSelecCFPgto "0", the
        /// branch default or the client's condition is chosen. With any other IdfSelecCFPgto value
        /// the selection is cleared.
        /// </summary>
        public void CarregaSpinnerCondicoesPagamento()
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            string codTabPreco = "";
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "0" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "1")
            {
                codTabPreco = this._pedidoControle.Cliente.CodigoTabelaPreco(!this.spn_filial.IsSelected() ? "" : this.spn_filial.GetSelectedValue(), this._pedidoControle.IdfTipoFrete, string.Empty);
            }
            else
            {
                codTabPreco = !this.spn_tabelaPrecos.IsSelected() ? "" : this.spn_tabelaPrecos.GetSelectedValue();
            }

            var dtCondPag = this._pedidoControle.Cliente.SelecionaCondicaoPagamento(!this.spn_filial.IsSelected() ? "" : this.spn_filial.GetSelectedValue(), !this.spn_vendedor.IsSelected() ? "" : this.spn_vendedor.GetSelectedValue(), codTabPreco);

            this.spn_condPag.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, dtCondPag);
            this.spn_condPag.SetDisplayColumn("DSCNPG");
            this.spn_condPag.SetValueColumn("CDCNPG");

            if (!this._pedidoControle.CondicaoPagamento.IsEmpty)
            {
                this.spn_condPag.SetSelectedValue(this._pedidoControle.CondicaoPagamento.Codigo);
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfSelecCFPgto == "0")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                {
                    string CodFormaPagamentoPadraoFilial = this._pedidoControle.Cliente.CondicaoPagamentoPadraoFilial(!this.spn_filial.IsSelected() ? "" : this.spn_filial.GetSelectedValue());

                    if (CodFormaPagamentoPadraoFilial != "")
                    {
                        this.spn_condPag.SetSelectedValue(CodFormaPagamentoPadraoFilial);
                    }
                    else
                    {
                        this.spn_condPag.SetSelectedValue(this._pedidoControle.Cliente.CondicaoPagamento.Codigo);
                    }
                }
                else if (!this._pedidoControle.Cliente.CondicaoPagamento.IsEmpty)
                {
                    this.spn_condPag.SetSelectedValue(this._pedidoControle.Cliente.CondicaoPagamento.Codigo);
                }
                else if (this._pedidoControle.IdfAtualizaCabecalhoPedido)
                {
                    SpnCondPagReset();
                }
            }
            else
            {
                SpnCondPagReset();
            }

            // The lock is released before the price condition list is loaded, because
            // CarregaSpinnerCondicoesPreco returns at once while the lock is set.
            this.LockChange = false;

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeCondPrecoCabPed)
            {
                this.CarregaSpinnerCondicoesPreco();
            }
        }

        private void SpnCondPagReset()
        {
            this.spn_condPag.DataTable.Append();
            this.spn_condPag.DataTable.FieldByName("CDCNPG").AsString = "-9999";
            this.spn_condPag.DataTable.FieldByName("DSCNPG").AsString = " ";
            this.spn_condPag.DataTable.Post();
            this.spn_condPag.SetSelectedValue("-9999");
            this.spn_condPag.DataTable.Locate("CDCNPG = '-9999'");
            this.spn_condPag.DataTable.Delete();
            this.spn_condPag.DataTable.Post();
        }

        /// <summary>
        /// Price conditions for the client's commercial condition and the chosen payment condition.
        /// With none, the list falls back to the payment conditions, mirrors spn_condPag and is
        /// disabled. With exactly one it is disabled. With more, the user may choose.
        /// </summary>
        public void CarregaSpinnerCondicoesPreco()
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            var dtCondPreco = MD_CondicaoComercial.SelecionaCondPreco(this._pedidoControle.Cliente.CondicaoComercial.Codigo, !this.spn_condPag.IsSelected() ? "" : this.spn_condPag.GetSelectedValue());

            this.spn_condPreco.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, dtCondPreco);
            this.spn_condPreco.SetDisplayColumn("DSCNPG");
            this.spn_condPreco.SetValueColumn("CDCNPR");

            if (dtCondPreco.RecordCount == 0)
            {
                var dtCondPag = this._pedidoControle.Cliente.SelecionaCondicaoPagamento(!this.spn_filial.IsSelected() ? "" : this.spn_filial.GetSelectedValue(), !this.spn_vendedor.IsSelected() ? "" : this.spn_vendedor.GetSelectedValue(), !this.spn_tabelaPrecos.IsSelected() ? "" : this.spn_tabelaPrecos.GetSelectedValue());

                this.spn_condPreco.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, dtCondPag);
                this.spn_condPreco.SetDisplayColumn("DSCNPG");
                this.spn_condPreco.SetValueColumn("CDCNPG");

                if (this.spn_condPag.IsSelected())
                {
                    this.spn_condPreco.SetSelectedValue(this.spn_condPag.GetSelectedValue());
                }

                this.spn_condPreco.Enabled = false;
            }
            else if (dtCondPreco.RecordCount == 1)
            {
                this.spn_condPreco.Enabled = false;
            }
            else
            {
                this.spn_condPreco.Enabled = true;
            }

            this.LockChange = false;
        }

        /// <summary>
        /// Lists the payment forms for branch and condition and works out formaPagamentoPadrao.
        /// That is the order's stored form; otherwise, with IdfSelecCFPgto "0", the branch default,
        /// then the client's form, and with branches the first row's code. The final step selects
        /// that code only when it loads and is present in the list; otherwise the selection is
        /// cleared.
        /// </summary>
        public void CarregaSpinnerFormasPagamento()
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            string formaPagamentoPadrao = "";
            var dtForma = this._pedidoControle.Cliente.SelecionaFormasPagamento(!this.spn_filial.IsSelected() ? "" : this.spn_filial.GetSelectedValue(), !this.spn_condPag.IsSelected() ? "" : this.spn_condPag.GetSelectedValue());

            this.spn_formaPag.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, dtForma);
            this.spn_formaPag.SetDisplayColumn("DSFRM");
            this.spn_formaPag.SetValueColumn("CDFRM");

            if (!this._pedidoControle.FormaPagamento.IsEmpty)
            {
                formaPagamentoPadrao = this._pedidoControle.FormaPagamento.Codigo;
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfSelecCFPgto == "0")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfUtilizaFiliais)
                {
                    string CodFormaPagamentoPadraoFilial = this._pedidoControle.Cliente.FormaPagamentoPadraoFilial(!this.spn_filial.IsSelected() ? "" : this.spn_filial.GetSelectedValue());

                    if (CodFormaPagamentoPadraoFilial != "")
                    {
                        formaPagamentoPadrao = CodFormaPagamentoPadraoFilial;
                    }
                    else if (!this._pedidoControle.Cliente.FormaPagamento.IsEmpty)
                    {
                        formaPagamentoPadrao = this._pedidoControle.Cliente.FormaPagamento.Codigo;
                    }
                    else if (this.spn_formaPag.Count > 0)
                    {
                        if (this._pedidoControle.IdfAtualizaCabecalhoPedido)
                        {
                            SpnFormaPgtoReset();
                        }
                        else
                        {
                            this.spn_formaPag.SetSelection(0);
                            formaPagamentoPadrao = this.spn_formaPag.GetSelectedValue();
                        }
                    }
                }
                else
                {
                    if (!this._pedidoControle.Cliente.FormaPagamento.IsEmpty)
                    {
                        formaPagamentoPadrao = this._pedidoControle.Cliente.FormaPagamento.Codigo;
                    }
                    else if (this.spn_formaPag.Count > 0)
                    {
                        if (this._pedidoControle.IdfAtualizaCabecalhoPedido)
                        {
                            SpnFormaPgtoReset();
                        }
                        else
                        {
                            this.spn_formaPag.SetSelection(0);
                        }
                    }
                }
            }
            else
            {
                SpnFormaPgtoReset();
            }

            MD_FormaPagamento mD_FormaPagamento = new MD_FormaPagamento(formaPagamentoPadrao);

            // Locate checks that the code is among the forms just listed, so a stored or default
            // form not allowed for the current branch and condition is dropped.
            if (mD_FormaPagamento.IsEmpty || !dtForma.Locate(" CDFRM = '" + formaPagamentoPadrao + "' "))
            {
                SpnFormaPgtoReset();
            }
            else
            {
                this.spn_formaPag.SetSelectedValue(formaPagamentoPadrao);
            }

            this.LockChange = false;
        }

        private void SpnFormaPgtoReset()
        {
            this.spn_formaPag.DataTable.Append();
            this.spn_formaPag.DataTable.FieldByName("CDFRM").AsString = "-9999";
            this.spn_formaPag.DataTable.FieldByName("DSFRM").AsString = " ";
            this.spn_formaPag.DataTable.Post();
            this.spn_formaPag.SetSelectedValue("-9999");
            this.spn_formaPag.DataTable.Locate("CDFRM = '-9999'");
            this.spn_formaPag.DataTable.Delete();
            this.spn_formaPag.DataTable.Post();
        }

        /// <summary>
        /// Priorities depend on the condition's type, so nothing loads until a condition is chosen.
        /// A stored order keeps its priority; a new order flagged for update starts unselected.
        /// </summary>
        public void CarregaSpinnerPrioridade()
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfDesabilitaPrioridadeDeEntrega) { return; }
            if (this.LockChange) { return; }
            this.LockChange = true;

            if (!this.spn_condPag.IsSelected())
            {
                this.LockChange = false;
                return;
            }

            var mD_CondicaoPagamento = new MD_CondicaoPagamento(this.spn_condPag.GetSelectedValue());

            this.spn_priorEntrega.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, this._pedidoControle.Cliente.SelecionaPrioridadesEntrega(mD_CondicaoPagamento.IdfTipo));
            this.spn_priorEntrega.SetDisplayColumn("DESPRI");
            this.spn_priorEntrega.SetValueColumn("CDPRIO");

            if (!this._pedidoControle.IsEmpty)
            {
                this.spn_priorEntrega.SetSelectedValue(this._pedidoControle.CodPrioridadeEntrega);
            }
            else if (this._pedidoControle.IdfAtualizaCabecalhoPedido)
            {
                this.spn_priorEntrega.SetSelection(-1);
            }

            this.LockChange = false;
        }

        /// <summary>
        /// Lists the client's delivery addresses. A stored address other than "0" is selected. A
        /// new order flagged for update is cleared with the same append, select and delete steps,
        /// applied to the list's own table.
        /// </summary>
        public void CarregaSpinnerEnderecoEntrega()
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            var dtEnderecoEntrega = MD_ClienteEnderecos.SelecionaEnderecosEntrega(this._pedidoControle.Cliente.Codigo);

            this.spn_endEntrega.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, dtEnderecoEntrega);
            this.spn_endEntrega.SetDisplayColumn("DSEND");
            this.spn_endEntrega.SetValueColumn("CDEND");

            if (!this._pedidoControle.EndEntrega.IsEmpty && this._pedidoControle.EndEntrega.Codigo != "0")
            {
                this.spn_endEntrega.SetSelectedValue(this._pedidoControle.EndEntrega.Codigo);
            }
            else if (this._pedidoControle.IdfAtualizaCabecalhoPedido)
            {
                dtEnderecoEntrega.Append();
                dtEnderecoEntrega.FieldByName("CDEND").AsString = "-9999";
                dtEnderecoEntrega.FieldByName("DSEND").AsString = " ";
                dtEnderecoEntrega.Post();
                this.spn_endEntrega.SetSelectedValue("-9999");
                dtEnderecoEntrega.Locate("CDEND = '-9999'");
                dtEnderecoEntrega.Delete();
                dtEnderecoEntrega.Post();
            }

            this.LockChange = false;
        }

        /// <summary>
        /// Hides the carrier rows when carriers are off. A new order takes the team's default
        /// carrier. The carrier code goes to the Tag and the description to the text, and the
        /// freight spinner is then set to match.
        /// </summary>
        private void CarregaTransportadoras()
        {
            if (!MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
            {
                this.GetTableRow(Resource.Id.tbr_transportadora).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_transportadoraView).Visibility = ViewStates.Gone;
                return;
            }

            if (this._idfNovoPedido)
            {
                this._pedidoControle.Transportadora = new MD_CadTransportadora(MDN_GlobalVars.Usuario.Equipe.TransportadoraPadrao.Codigo);
            }

            this.edt_transportadora.Tag = this._pedidoControle.Transportadora.Codigo;
            this.edt_transportadora.Text = this._pedidoControle.Transportadora.Descricao;

            ControlaFreteTransportadora();
        }

        /// <summary>
        /// Freight mode "3" locks the spinner and sets it from the carrier. Without a carrier, the
        /// client's freight decides: "0" gives position 0 and anything else position 1. A carrier
        /// whose freight record is missing or not paid by the company gives position 1. When the
        /// company pays, the spinner is set to position 0 and unlocked. Other modes with freight
        /// allowed restore the client's code for a new order, or the stored code.
        /// </summary>
        private void ControlaFreteTransportadora()
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "3" && MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido)
            {
                this.spn_tipoFrete.Enabled = false;

                if (new MD_CadTransportadora(this.edt_transportadora.Tag.ToString()).IsEmpty)
                {
                    this.spn_tipoFrete.SetSelection(this._pedidoControle.Cliente.IdfTipoFreteCli == "0" ? 0 : 1);
                }
                else
                {
                    MD_CadFrete frete = new MD_CadFrete(this.edt_transportadora.Tag.ToString());
                    if (frete.IsEmpty || !frete.IdfFretePorContaEmpresa)
                    {
                        this.spn_tipoFrete.SetSelection(1);
                    }
                    else
                    {
                        if (frete.IdfFretePorContaEmpresa)
                        {
                            this.spn_tipoFrete.SetSelection(0);
                            this.spn_tipoFrete.Enabled = true;
                        }
                        else
                        {
                            this.spn_tipoFrete.SetSelection(this._pedidoControle.Cliente.IdfTipoFreteCli == "0" ? 0 : 1);
                        }
                    }
                }
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido)
            {
                if (this._idfNovoPedido)
                {
                    this.spn_tipoFrete.SetSelection(int.Parse(this._pedidoControle.Cliente.IdfTipoFreteCli));
                }
                else
                {
                    this.spn_tipoFrete.SetSelection(int.Parse(this._pedidoControle.IdfTipoFrete));
                }
            }

            this.LockChange = false;
        }

        /// <summary>
        /// Loads the freight modalities. A stored order selects its saved modality, and a new order
        /// starts with none through the append, select and delete steps.
        /// </summary>
        public void CarregaSpinnerTipoFreteModalidade()
        {
            if (this.LockChange) { return; }
            this.LockChange = true;

            var dtFrete = MD_TipoFrete.SelecionaTiposFrete(false);

            this.spn_tipoFreteModalidade.ConfiguraSpinner(this, Resource.Layout.LO_DropDownSpinner_v2, Resource.Layout.LO_Spinner_v2, dtFrete);
            this.spn_tipoFreteModalidade.SetDisplayColumn("DSMOFR");
            this.spn_tipoFreteModalidade.SetValueColumn("CDMOFR");

            if (!this._pedidoControle.IsEmpty)
            {
                this.spn_tipoFreteModalidade.SetSelectedValue(this._pedidoControle.TipoFreteModalidade.Codigo);
            }
            else
            {
                dtFrete.Append();
                dtFrete.FieldByName("CDMOFR").AsString = "-9999";
                dtFrete.FieldByName("DSMOFR").AsString = " ";
                dtFrete.Post();
                this.spn_tipoFreteModalidade.SetSelectedValue("-9999");
                dtFrete.Locate("CDMOFR = '-9999'");
                dtFrete.Delete();
                dtFrete.Post();
            }

            this.LockChange = false;
        }

        /// <summary>
        /// Opens the generic search over carriers. The chosen CDTRAN comes back to
        /// ProcessaActivityResult under BUSCA_TRANSPORTADORA.
        /// </summary>
        private void AbreBuscaTransportadora()
        {
            Intent intent = new Intent(this, typeof(ACN_BuscaGenerica));
            intent.PutExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_E_TITLE", "Buscar Transportadora");
            intent.PutExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_E_SELECT", "SELECT CDTRAN, (CDTRAN || ' - ' || DSTRAN) AS DSTRAN, DSTRAN AS DSTRAN2 FROM TMVOTRANSP ORDER BY DSTRAN2");
            intent.PutExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_E_CAMPO_BUSCA", "DSTRAN");
            intent.PutExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO", "CDTRAN");
            this.StartActivityForResult(intent, (int)EN_RequestCode.BUSCA_TRANSPORTADORA);
        }

        /// <summary>
        /// Opens the generic search over the same conditions the spinner lists, picking the table
        /// the same way as CarregaSpinnerCondicoesPagamento. On return, the chosen CDCNPG is
        /// selected in spn_condPag, which raises the usual condition change.
        /// </summary>
        private void AbreBuscaCondicoes()
        {
            string codTabPreco = "";
            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "0" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "1")
            {
                codTabPreco = this._pedidoControle.Cliente.CodigoTabelaPreco(!this.spn_filial.IsSelected() ? "" : this.spn_filial.GetSelectedValue(), this._pedidoControle.IdfTipoFrete, string.Empty);
            }
            else
            {
                codTabPreco = !this.spn_tabelaPrecos.IsSelected() ? "" : this.spn_tabelaPrecos.GetSelectedValue();
            }

            Intent intent = new Intent(this, typeof(ACN_BuscaGenerica));
            intent.PutExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_E_TITLE", "Buscar Condição de Pagamento");

            string query = this._pedidoControle.Cliente.SelecionaCondicaoPagamento_MontaSelect(!this.spn_filial.IsSelected() ? "" : this.spn_filial.GetSelectedValue(), !this.spn_vendedor.IsSelected() ? "" : this.spn_vendedor.GetSelectedValue(), codTabPreco);

            intent.PutExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_E_SELECT", query);
            intent.PutExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_E_CAMPO_BUSCA", "CDDSCNPG");
            intent.PutExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO", "CDCNPG");
            this.StartActivityForResult(intent, (int)EN_RequestCode.BUSCA_CONDICOES);
        }

        /// <summary>
        /// The Prazos tab is enabled only when parcels are allowed. Only then is _DTPRAZOS loaded,
        /// sorted by term and bound to the list.
        /// </summary>
        private void CarregaAbaPrazos()
        {
            this.AdicionaAba(AC_PedidoCabecalhoMD1.TITULO_TAB_PRAZOS, Resource.Id.layout_4, ((MDN_GlobalVars.ParametrosPerfil.NumMaxParcelasPedido > 0)));

            if (MDN_GlobalVars.ParametrosPerfil.NumMaxParcelasPedido > 0)
            {
                this._DTPRAZOS = this._pedidoControle.SelecionaPrazos();
                this._DTPRAZOS.Sort("NUPRPC ASC");
                this.ltv_prazos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.ltv_coCabecalhoParcelas, this._DTPRAZOS);
                this.ltv_prazos.Touch += AC_PedidoCabecalhoMD1_Touch;
                ((Ldx_ListAdapter)this.ltv_prazos.Adapter).Customize = CustomizePrazos;
                ((Ldx_ListAdapter)this.ltv_prazos.Adapter).AddCampoLista("NUPRPC", Resource.Id.tv_ltv_coCabecalhoParcelas, false);
            }
        }

        /// <summary>
        /// Adds a term after three checks: not blank, below the parcel limit and not a duplicate.
        /// With a limit of 3 and terms 30, 60 and 90, a fourth term is refused. With 30 and 60
        /// stored, typing 60 finds the row through Locate and is refused. Rows stay sorted
        /// ascending, and the list is refreshed.
        /// </summary>
        private void AddPrazo()
        {
            if (this.edt_prazo.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Prazo", this, null, true);
                this.edt_prazo.RequestFocus();
                return;
            }

            if (this._DTPRAZOS.RecordCount >= MDN_GlobalVars.ParametrosPerfil.NumMaxParcelasPedido)
            {
                Ldx_AlertDialog.Alerta("O número máximo de parcelas para o pedido foi atingido!", this, null, true, ENN_TipoAlerta.NENHUM);
                this.edt_prazo.SelectAll();
                this.edt_prazo.RequestFocus();
                return;
            }

            if (this._DTPRAZOS.Locate("NUPRPC = " + this.edt_prazo.Text.Trim()))
            {
                Ldx_AlertDialog.Alerta("Não é permitido digitar dois prazos iguais!", this, null, true, ENN_TipoAlerta.NENHUM);
                this.edt_prazo.SelectAll();
                this.edt_prazo.RequestFocus();
                return;
            }

            this.prazoTemp = new MD_PrazosPedido(this._pedidoControle.Codigo, int.Parse(this.edt_prazo.Text.Trim()));

            this._DTPRAZOS.Append();
            this._DTPRAZOS.FieldByName("NUPRPC").AsInteger = int.Parse(this.edt_prazo.Text.Trim());
            this._DTPRAZOS.Post();
            this._DTPRAZOS.Sort("NUPRPC ASC");

            ((Ldx_ListAdapter)this.ltv_prazos.Adapter).NotifyDataSetChanged();

            this.edt_prazo.Text = "";
            this.edt_prazo.RequestFocus();
        }

        /// <summary>
        /// Deletes the row at the list position and sorts again. The parcels are written only
        /// later, by GravaPrazos during validation.
        /// </summary>
        private void RemovePrazo(int position)
        {
            this._DTPRAZOS.Position = position;
            this._DTPRAZOS.Delete();
            this._DTPRAZOS.Sort("NUPRPC ASC");
            ((Ldx_ListAdapter)this.ltv_prazos.Adapter).NotifyDataSetChanged();
        }

        /// <summary>
        /// Called for each list row. It forwards touches to the gesture handler and asks before
        /// removing that row's term, using the position captured for the row.
        /// </summary>
        public void CustomizePrazos(View view, Ldx_DbDataTable dataTable, int position)
        {
            view.Touch += AC_PedidoCabecalhoMD1_Touch;

            ((ImageButton)view.FindViewById<ImageButton>(Resource.Id.imb_ltv_coCabecalhoParcelas)).Click += delegate (object b, EventArgs c)
            {
                this._DTPRAZOS.Position = position;
                Ldx_AlertDialog.Confirmar("Deseja realmente remover o prazo " + this._DTPRAZOS.FieldByName("NUPRPC").AsString + "?", this, (object e, EventArgs p) => { RemovePrazo(position); }, null, true);
            };
        }

        /// <summary>
        /// Fills the Observações tab from the order. The second internal observation is shown only
        /// when enabled.
        /// </summary>
        private void CarregaAbaObservacoes()
        {
            //Observações* * CHANGES NA ABA OBSERVAÇÕES**
            this.AdicionaAba(AC_PedidoCabecalhoMD1.TITULO_TAB_OBS, Resource.Id.layout_5, true);
            this.GetEditText(Resource.Id.edt_observacao1).Text = this._pedidoControle.ObsInterna;
            this.GetEditText(Resource.Id.edt_observacao3).Text = this._pedidoControle.ObsNotaFiscal;
            this.edt_numOrdemCompra.Text = this._pedidoControle.NumOrdemCompra;

            if (!MDN_GlobalVars.ParametrosGlobais.IdfExibeObsInterna2)
            {
                this.GetTableRow(Resource.Id.tbr_pedidoObsInterna2).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_pedidoObsInterna2View).Visibility = ViewStates.Gone;
            }
            else
            {
                this.GetEditText(Resource.Id.edt_observacao2).Text = this._pedidoControle.ObsInterna2;
            }
        }

        /// <summary>
        /// Credit tab. It shows the credit value, open titles, order total and the LimiteCredito
        /// balance. The balance is green when zero or more and red when negative, the same negative
        /// test the credit checks use.
        /// </summary>
        private void CarregaAbaCredito()
        {
            //Crédito* * CHANGES NA ABA CRÉDITO**
            this.AdicionaAba(AC_PedidoCabecalhoMD1.TITULO_TAB_CRED, Resource.Id.layout_2, true);

            var limite = this._pedidoControle.Cliente.LimiteCredito();
            this.GetTextView(Resource.Id.lbl_limiteCredito).Text = (new Ldx_Object(this._pedidoControle.Cliente.VlrCredito)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            this.GetTextView(Resource.Id.lbl_titulosAbertos).Text = (new Ldx_Object(this._pedidoControle.Cliente.ValorTitulosAbertos())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            this.GetTextView(Resource.Id.lbl_pedidosCliente).Text = (new Ldx_Object(this._pedidoControle.Cliente.ValorPedidosVenda())).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            var txt_saldo = FindViewById<TextView>(Resource.Id.lbl_saldo);
            txt_saldo.Text = (new Ldx_Object(limite)).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            if (limite >= 0)
                txt_saldo.SetTextColor(Color.DarkGreen);
            else
                txt_saldo.SetTextColor(Color.DarkRed);
        }

        /// <summary>
        /// Condition change. With parcels enabled, types B and T disable term entry and clear the
        /// list, in line with the rule that those types carry no parcels. Then the form row, the
        /// forms, the priorities, the price conditions and, in mode "6", the price tables are
        /// refreshed.
        /// </summary>
        private void ChangeSpinnerCondicao()
        {
            if (!this.spn_condPag.IsSelected()) { return; }

            if (MDN_GlobalVars.ParametrosPerfil.NumMaxParcelasPedido > 0)
            {
                var mD_CondicaoPagamento = new MD_CondicaoPagamento(this.spn_condPag.GetSelectedValue());
                if (mD_CondicaoPagamento.IdfTipo == "B" || mD_CondicaoPagamento.IdfTipo == "T")
                {
                    this.edt_prazo.Enabled = false;
                    this.ibt_addPrazo.Enabled = false;
                    this.edt_prazo.Text = "";
                    if (this._DTPRAZOS != null) { this._DTPRAZOS.DataSource.Clear(); ((Ldx_ListAdapter)this.ltv_prazos.Adapter).NotifyDataSetChanged(); }
                }
                else
                {
                    this.edt_prazo.Enabled = true;
                    this.ibt_addPrazo.Enabled = true;
                }
            }

            ControlaFormaPagamento();

            if (this.GetTableRow(Resource.Id.tbr_formaPgto).Visibility == ViewStates.Visible)
            {
                this.CarregaSpinnerFormasPagamento();
            }

            this.CarregaSpinnerPrioridade();

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeCondPrecoCabPed)
            {
                this.CarregaSpinnerCondicoesPreco();
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                {
                    CarregaSpinnerTabelaPrecos(true);
                }
        }

        /// <summary>
        /// Shows or hides the form rows according to the chosen condition's IdfSuprimeFormaPag.
        /// Nothing changes when no condition is chosen.
        /// </summary>
        private void ControlaFormaPagamento()
        {
            if (!this.spn_condPag.IsSelected()) { return; }

            var mD_CondicaoPagamento = new MD_CondicaoPagamento(this.spn_condPag.GetSelectedValue());
            if (mD_CondicaoPagamento.IdfSuprimeFormaPag)
            {
                this.GetTableRow(Resource.Id.tbr_formaPgto).Visibility = ViewStates.Gone;
                this.GetTableRow(Resource.Id.tbr_formaPgtoView).Visibility = ViewStates.Gone;
            }
            else
            {
                this.GetTableRow(Resource.Id.tbr_formaPgto).Visibility = ViewStates.Visible;
                this.GetTableRow(Resource.Id.tbr_formaPgtoView).Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Starts validation. The result reaches OnPosPostExecuteAsyncTask under
        /// CONFIRMA_CABECALHO.
        /// </summary>
        private void ConfirmaCabecalho()
        {
            //Cria tarefa assíncrona.
            AST_ValidaCabecalho asyncTask = new AST_ValidaCabecalho(this);
            asyncTask.ID = (int)EN_IdAsyncTask.CONFIRMA_CABECALHO;
            asyncTask.OnPosPostExecute = this.OnPosPostExecuteAsyncTask;

            asyncTask.Execute();
        }

        /// <summary>
        /// In tied-bonus mode, a B order not yet tied opens the client's sale orders and returns
        /// false, so saving waits for that screen's result.
        /// </summary>
        private bool ValidaBonificacaoAmarradaVenda()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda != "0")
                if (this._condicaoTemp.IdfTipo == "B")
                    if (this._pedidoControle.CodPedidoOrigem == "0")
                    {
                        this.AbreBonificacaoAmarradaVenda();
                        return false;
                    }

            return true;
        }

        private void AbreBonificacaoAmarradaVenda()
        {
            Intent intent = new Intent(this, typeof(AC_PedidosVendaCliente));
            intent.PutExtra("com.landix.flex.AC_PAC.INTENT_E_COD_CLIENTE", this._pedidoControle.Cliente.Codigo);
            this.StartActivityForResult(intent, (int)EN_RequestCode.BONIF_AMARRADA_VENDA);
        }

        /// <summary>
        /// Copies the screen values and the validated _...Temp values into _pedidoControle, then
        /// saves. The freight value is zeroed when freight is not allowed, in modes "1" and "2"
        /// when the freight code is not "1", and in modes "3" and "4" with carriers when the code
        /// is not "0". Depending on IdfTipoTabelaPrecos, the price table comes from the spinner,
        /// the order type, the client, or "0".
        /// </summary>
        private void AtualizaGravaDadosPedido()
        {
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteFretePedido)
            {
                // For example, position 1 is stored as "1". In mode "1" that keeps the freight
                // value, while position 0 zeroes it.
                this._pedidoControle.IdfTipoFrete = this.spn_tipoFrete.SelectedItemPosition.ToString();

                if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "1" ||
                    MDN_GlobalVars.ParametrosGlobais.IdfFrete == "2")
                {
                    if (this._pedidoControle.IdfTipoFrete != "1")
                    {
                        this._pedidoControle.VlrFrete = 0;
                    }
                }

                if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "3" ||
                    MDN_GlobalVars.ParametrosGlobais.IdfFrete == "4")
                {
                    if (this._pedidoControle.IdfTipoFrete != "0" && MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
                    {
                        this._pedidoControle.VlrFrete = 0;
                    }
                }
            }
            else
            {
                this._pedidoControle.VlrFrete = 0;
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
            {
                this._pedidoControle.TipoPedido = new MD_CadTipoPedido(this.spn_tipoPedido.GetSelectedValue());
                if (this._pedidoControle.TipoPedido.IdfTipoPedidoExigeMotivo)
                {
                    this._pedidoControle.MotivoTipoPedido = new MD_CadMotivoTipoPedido(this.spn_motivoTipoPedido.GetSelectedValue());
                }
                else
                {
                    this._pedidoControle.MotivoTipoPedido = new MD_CadMotivoTipoPedido("0");
                }
            }
            else
            {
                this._pedidoControle.TipoPedido = new MD_CadTipoPedido("0");
                this._pedidoControle.MotivoTipoPedido = new MD_CadMotivoTipoPedido("0");
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "2")
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfExibeTipoPedido)
                {
                    if (this._pedidoControle.TipoPedido.IdfPossuiTabelaPreco)
                    {
                        this._pedidoControle.CodTabelaPreco = this.spn_tabelaPrecos.GetSelectedValue();
                    }
                    else
                    {
                        // When the type carries no table, the client's table for the freight code
                        // is used, falling back to its table for the branch.
                        this._pedidoControle.CodTabelaPreco = this._pedidoControle.Cliente.TabelaPrecoFrete(this._pedidoControle.IdfTipoFrete);
                        if (this._pedidoControle.CodTabelaPreco == "")
                        {
                            this._pedidoControle.CodTabelaPreco = this._pedidoControle.Cliente.CodigoTabelaPreco(this._filialTemp.Codigo, this._pedidoControle.IdfTipoFrete, string.Empty);
                        }
                    }
                }
                else
                {
                    this._pedidoControle.CodTabelaPreco = this._pedidoControle.Cliente.TabelaPrecoFrete(this._pedidoControle.IdfTipoFrete);
                    if (this._pedidoControle.CodTabelaPreco == "")
                    {
                        this._pedidoControle.CodTabelaPreco = this._pedidoControle.Cliente.CodigoTabelaPreco(this._filialTemp.Codigo, this._pedidoControle.IdfTipoFrete, string.Empty);
                    }
                }
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "3" || MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
            {
                if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.PEDIDO)
                {
                    this._pedidoControle.CodTabelaPreco = this.spn_tabelaPrecos.GetSelectedValue();
                }
            }
            else if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "5")
            {
                this._pedidoControle.CodTabelaPreco = "0";
            }
            else
            {
                this._pedidoControle.CodTabelaPreco = this._pedidoControle.Cliente.CodigoTabelaPreco(this._filialTemp.Codigo, this._pedidoControle.IdfTipoFrete, string.Empty);
            }

            // Recomputes the client's VIP discount for the chosen branch, writing straight into
            // the order's fields.
            this._pedidoControle.Cliente.CalculaDescontoVip(this._filialTemp.Codigo, ref this._pedidoControle.PercDescontoVIP, ref this._pedidoControle.IdfClienteVIP);

            this._pedidoControle.IdfOrcamento = this.ckb_pedidoOrcamento.Checked;
            this._pedidoControle.IdfComplemento = this.ckb_pedidoComplemento.Checked;
            this._pedidoControle.IdfConsumoInterno = this.ckb_consumoInterno.Checked;

            #region Atribuição de atributos aos pedidos
            // Cleared before saving; several loaders check this flag when choosing default
            // selections.
            this._pedidoControle.IdfAtualizaCabecalhoPedido = false;

            // A suppressed payment form is saved as "0", whatever the form spinner shows.
            if (this._condicaoTemp.IdfSuprimeFormaPag)
            {
                this._pedidoControle.FormaPagamento = new MD_FormaPagamento("0");
            }
            else
            {
                this._pedidoControle.FormaPagamento = this._formaTemp;
            }

            this._pedidoControle.CondicaoPagamento = this._condicaoTemp;
            this._pedidoControle.Equipe = this._equipeTemp;
            // The proxy team, when present, is saved as the order's proxy; otherwise the seller
            // team is.
            if (!MDN_GlobalVars.Usuario.EquipePreposto.IsEmpty)
            {
                this._pedidoControle.CodEquipePrePosto = MDN_GlobalVars.Usuario.EquipePreposto.Codigo;
            }
            else
            {
                this._pedidoControle.CodEquipePrePosto = this._equipeTemp.Codigo;
            }
            this._pedidoControle.Filial = this._filialTemp;

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeCondPrecoCabPed)
            {
                this._pedidoControle.CondPgtoPreco = new MD_CondicaoPagamento(this.spn_condPreco.GetSelectedValue());
            }
            else
            {
                this._pedidoControle.CondPgtoPreco = new MD_CondicaoPagamento("0");
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfDesabilitaPrioridadeDeEntrega)
            {
                this._pedidoControle.CodPrioridadeEntrega = "0";
            }
            else
            {
                this._pedidoControle.CodPrioridadeEntrega = this.spn_priorEntrega.GetSelectedValue();
            }

            if ((MDN_GlobalVars.ParametrosGlobais.IdfExibeEndEntregaCabPed) && (this.spn_endEntrega.IsSelected()))
            {
                this._pedidoControle.EndEntrega = new MD_ClienteEnderecos(this.spn_endEntrega.GetSelectedValue());
            }
            else
            {
                this._pedidoControle.EndEntrega = new MD_ClienteEnderecos("0");
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfExibeTransportadoraPedido)
            {
                this._pedidoControle.Transportadora = new MD_CadTransportadora(this.edt_transportadora.Tag.ToString());
            }
            else
            {
                this._pedidoControle.Transportadora = new MD_CadTransportadora("0");
            }

            if (MDN_GlobalVars.ParametrosGlobais.IdfPercDescCabecalho)
            {
                this._pedidoControle.PercDescCabecalho = decimal.Parse(this.edt_percDescCabecalho.Text.Trim() == "" ? "0" : edt_percDescCabecalho.Text.Trim());
            }
            else
            {
                //Atualiza percentual de desconto.
                this._pedidoControle.PercDescCabecalho = 0.00m;
            }

            this._pedidoControle.NumOrdemCompra = this.edt_numOrdemCompra.Text.Trim();
            // Line breaks in the internal observations become spaces; the invoice observation
            // keeps them.
            this._pedidoControle.ObsInterna = this.GetEditText(Resource.Id.edt_observacao1).Text.Trim().Replace('\n', ' ').Replace('\r', ' ');
            this._pedidoControle.ObsNotaFiscal = this.GetEditText(Resource.Id.edt_observacao3).Text.Trim();
            // The billing date was parsed and range-checked during validation.
            this._pedidoControle.DataFaturamento = this._dataFaturamentoTemp.Date;

            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeObsInterna2)
            {
                this._pedidoControle.ObsInterna2 = this.GetEditText(Resource.Id.edt_observacao2).Text.Trim().Replace('\n', ' ').Replace('\r', ' ');
            }
            else
            {
                this._pedidoControle.ObsInterna2 = "";
            }

            //Atualiza coluna preço para todos os itens.
            this._pedidoControle.AtualizaColunaPrecos();

            // The coordinates are copied when either one is set; otherwise both are cleared.
            if (Modelo.MD_GlobalVars.latitude != "" || Modelo.MD_GlobalVars.longitude != "")
            {
                this._pedidoControle.Latitude = Modelo.MD_GlobalVars.latitude;
                this._pedidoControle.Longitude = Modelo.MD_GlobalVars.longitude;
            }
            else
            {
                this._pedidoControle.Latitude = "";
                this._pedidoControle.Longitude = "";
            }

            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro)
            {
                this._pedidoControle.Roteiro = new MD_Roteiro(this.codRoteiro);
            }

            // Without freight mode "5" or a chosen modality, modality "0" is saved.
            if (MDN_GlobalVars.ParametrosGlobais.IdfFrete == "5" && this.spn_tipoFreteModalidade.IsSelected())
            {
                this._pedidoControle.TipoFreteModalidade = new MD_TipoFrete(this.spn_tipoFreteModalidade.GetSelectedValue());
            }
            else
            {
                this._pedidoControle.TipoFreteModalidade = new MD_TipoFrete("0");
            }
            #endregion

            GravaPedido();
        }

        /// <summary>
        /// A new order gets its creation data and is inserted, and the screen ends at once,
        /// offering a CSV import when enabled. A stored order is updated inside a fresh
        /// transaction. On success the items are recalculated, after checking item tables first
        /// when tables are per item in mode "6". The recalculation result then commits or rolls
        /// back.
        /// </summary>
        private void GravaPedido()
        {
            // Atualiza ou insere pedido
            if (this._pedidoControle.IsEmpty)
            {
                this._pedidoControle.CriaTabelaAuxiliarFilialProduto();
                this._pedidoControle.DataPedido = DateTime.Now;
                // Each inserted order gets a new GUID string as CodMW.
                this._pedidoControle.CodMW = System.Guid.NewGuid().ToString();
                this._pedidoControle.CodEmpresa = MDN_GlobalVars.ParametrosPerfil.CodEmpresa;
                this._pedidoControle.IdfStatus = ENN_StatusPedido.ABERTO;

                if (this._pedidoControle.Insert() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.CABECALHO_PEDIDO, ENN_AcaoDireito.INCLUIR, "ERRO PEDIDO: " + this._pedidoControle.Codigo);
                    Ldx_AlertDialog.Erro("Não foi possível inserir o novo pedido!", this, null, true);
                }
                else
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.CABECALHO_PEDIDO, ENN_AcaoDireito.INCLUIR, "INCLUIU PEDIDO: " + this._pedidoControle.Codigo);
                    this.ConfirmaSucessoCabecalho(MDN_GlobalVars.ParametrosGlobais.IdfPermiteImpArquivo);
                }
            }
            else
            {
                //Necessário para que não gere lock nas tabelas envolvidas.
                if (Conexao.Connection.InTransaction)
                    Conexao.Connection.Commit();

                //Inicia transação.
                Conexao.Connection.StartInicaTransaction();

                if (this._pedidoControle.Update() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.CABECALHO_PEDIDO, ENN_AcaoDireito.EDITAR, "ERRO PEDIDO: " + this._pedidoControle.Codigo);

                    // The update failed, so its transaction is rolled back at once; no
                    // recalculation runs.
                    Conexao.Connection.Rollback();
                    Ldx_AlertDialog.Erro("Não foi possível editar os dados do pedido!", this, null, true);
                }
                else
                {
                    if (MDN_GlobalVars.ParametrosPerfil.IdfSelecaoTabelaPrecos == EN_IdfSelecaoTabelaPreco.ITEM)
                        if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTabelaPrecos == "6")
                        {
                            AtualizaTabelaPreco();
                        }
                        else
                        {
                            RecalculaItens();
                        }
                    else
                        RecalculaItens();
                }
            }
        }

        /// <summary>
        /// Finds the items whose table is no longer valid. If there are any, an information dialog
        /// opens the table search and the transaction stays open until its result arrives.
        /// Otherwise the items are recalculated.
        /// </summary>
        private void AtualizaTabelaPreco()
        {
            this.DTSEMTABELA = new Ldx_DbDataTable(new DataTable());
            this.DTSEMTABELA.AddCollumn("CDPROD", Ldx_Enum.DataTypes.String, "");
            this.DTSEMTABELA.AddCollumn("CDDRV", Ldx_Enum.DataTypes.String, "");

            if (!this._pedidoControle.VerificaTabelaPrecoItens(ref this.DTSEMTABELA))
            {
                Ldx_AlertDialog.Informacao("ATENÇÃO! O(s) item(ns) do pedido foi(ram) atualizado(s) e houve(ram) item(ns) que foi(ram) negociado(s) em uma tabela de preços que não está disponível.\n\nPor favor selecione a nova tabela de preços que será relacionada a estes itens!", this, (object b, EventArgs c) => { this.AbreBuscaTabelas(); }, false);
                return;
            }
            RecalculaItens();
        }

        /// <summary>
        /// Passes the order's team, code, condition, form and branch to the table search. The
        /// result arrives under BUSCA_TABELA.
        /// </summary>
        private void AbreBuscaTabelas()
        {
            Intent intent = new Intent(this, typeof(AC_BuscarTabelaPreco));

            intent.PutExtra("com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_EQUIPE", this._pedidoControle.Equipe.Codigo);
            intent.PutExtra("com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_PEDIDO", this._pedidoControle.Codigo);
            intent.PutExtra("com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_CNDPGTO", this._pedidoControle.CondicaoPagamento.Codigo);
            intent.PutExtra("com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_FORMAPGTO", this._pedidoControle.FormaPagamento.Codigo);
            intent.PutExtra("com.landix.flex.AC_BuscarTabelaPreco.INTENT_E_COD_FILIAL", this._pedidoControle.Filial.Codigo);

            this.StartActivityForResult(intent, (int)EN_RequestCode.BUSCA_TABELA);
        }

        private void RecalculaItens()
        {
            AST_RecalculaItens asyncTask = new AST_RecalculaItens(this);
            asyncTask.ID = (int)EN_IdAsyncTask.RECALCULO_ITENS;
            asyncTask.OnPosPostExecute = this.OnPosPostExecuteAsyncTask;
            // The order is the single parameter AST_RecalculaItens reads.
            asyncTask.Execute(this._pedidoControle);
        }

        /// <summary>
        /// Ends the update transaction. A failed evaluation rolls back and shows the message.
        /// Otherwise it commits and logs. If items were removed, it lists each item and reason in a
        /// non-cancelable dialog whose OK finishes the screen. Without removals, any message is
        /// shown before finishing.
        /// </summary>
        private void ApresentaItensExcluidosRecalculo(Ldx_DbDataTable DTITENS, string msgErro, bool resultado)
        {
            if (!resultado)
            {
                DTITENS.Dispose();
                Conexao.Connection.Rollback();
                Ldx_AlertDialog.Alerta(msgErro, this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            Conexao.Connection.Commit();

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.CABECALHO_PEDIDO, ENN_AcaoDireito.EDITAR, "ALTEROU PEDIDO: " + this._pedidoControle.Codigo);

            if (DTITENS.RecordCount > 0)
            {
                Ldx_AlertDialog ADG_excluidos = new Ldx_AlertDialog(this);
                ADG_excluidos.SetCancelable(false);
                ADG_excluidos.SetCanceledOnTouchOutside(false);
                ADG_excluidos.PreparaLayoutPropriedadeValor("ATENÇÃO!", 0, (object b, EventArgs c) => { ConfirmaSucessoCabecalho(false); });

                if (msgErro != "")
                {
                    ADG_excluidos.AddPropriedade(msgErro);
                }

                ADG_excluidos.AddPropriedade("O(s) item(ns) do pedido foi(ram) atualizado(s) e houve(ram) " + DTITENS.RecordCount.ToString() + " item(ns) excluído(s) do pedido!\n");

                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                {
                    ADG_excluidos.AddPropriedade("- Produto | Derivação");
                }
                else
                {
                    ADG_excluidos.AddPropriedade("- Produto");
                }

                ADG_excluidos.AddPropriedade("* Motivo");

                // The loop reads the current row before testing Next. RecordCount above zero
                // guarantees that First lands on a row.
                DTITENS.First();
                do
                {
                    ADG_excluidos.AddValor("- " + DTITENS.FieldByName("DSITEM").AsString);
                    ADG_excluidos.AddValor("* " + DTITENS.FieldByName("DSMOT").AsString);
                } while (DTITENS.Next());

                ADG_excluidos.Show();

                DTITENS.Dispose();
            }
            else
            {
                if (msgErro != "")
                {
                    DTITENS.Dispose();
                    Ldx_AlertDialog.Alerta(msgErro, this, (object b, EventArgs c) => { ConfirmaSucessoCabecalho(false); }, false, ENN_TipoAlerta.NENHUM);
                }
                else
                {
                    DTITENS.Dispose();
                    this.ConfirmaSucessoCabecalho(false);
                }
            }
        }

        /// <summary>
        /// For a freshly inserted order with imports enabled, asks whether to import a CSV. Yes
        /// opens the file browser; no comes back here with false. Otherwise it returns the order
        /// code as Result.Ok and closes. &amp; evaluates both operands, which here are plain
        /// booleans.
        /// </summary>
        private void ConfirmaSucessoCabecalho(bool verificaImportacao)
        {
            if (this._idfNovoPedido & verificaImportacao)
                if (MDN_GlobalVars.ParametrosGlobais.IdfPermiteImpArquivo)
                {
                    Ldx_AlertDialog.Confirmar("Deseja selecionar um arquivo para importar os dados dos itens do pedido?", this, (object b, EventArgs c) => { this.AbreNavegadorArquivos(); }, (object b, EventArgs c) => { ConfirmaSucessoCabecalho(false); }, false);
                    return;
                }

            Intent returnIntent = new Intent();
            returnIntent.PutExtra(AC_PedidoCabecalhoMD1.INTENT_ES_COD_PEDIDO, this._pedidoControle.Codigo);
            SetResult(Result.Ok, returnIntent);
            this.Finish();
        }

        /// <summary>
        /// Completion callback for all four tasks, routed by ID. A passed validation saves unless a
        /// bonus tie is still needed; a failed one ends with no action. Recalculation results go to
        /// ApresentaItensExcluidosRecalculo and import results to ValidaQuantidadeMaxima. CSV
        /// evaluation results end the CSV flow.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            if (idAsyncTask == (int)EN_IdAsyncTask.CONFIRMA_CABECALHO)
            {
                if ((bool)result && ValidaBonificacaoAmarradaVenda())
                {
                    this.AtualizaGravaDadosPedido();
                    return;
                }
            }

            if (idAsyncTask == (int)EN_IdAsyncTask.RECALCULO_ITENS)
            {
                // The casts follow the array AST_RecalculaItens returns: table, message, success
                // flag.
                this.ApresentaItensExcluidosRecalculo((Ldx_DbDataTable)((Object[])result)[0], (((Object[])result)[1]).ToString(), (bool)((Object[])result)[2]);
                return;
            }

            string msgErro = "";
            int itensImportados = 0;
            bool qtdeMaxExcedida = false;

            if (idAsyncTask == (int)EN_IdAsyncTask.IMPORTAR_CSV)
            {
                msgErro = (string)((Object[])result)[0];
                itensImportados = (int)((Object[])result)[1];
                qtdeMaxExcedida = (bool)((Object[])result)[2];

                this.ValidaQuantidadeMaxima(msgErro, itensImportados, qtdeMaxExcedida);
                return;
            }

            if (idAsyncTask == (int)EN_IdAsyncTask.VALIDAR_CSV)
            {
                Ldx_DbDataTable DTITENS = (Ldx_DbDataTable)((Object[])result)[1];

                // Commits the transaction that the evaluation task opened and starts another,
                // which the steps below commit.
                if (Conexao.Connection.InTransaction)
                    Conexao.Connection.Commit();

                //Inicia transação.
                Conexao.Connection.StartInicaTransaction();

                if (DTITENS.RecordCount > 0)
                {
                    // msgErro is still empty here, so the success flag is true and the commit path
                    // runs.
                    this.ApresentaItensExcluidosRecalculo(DTITENS, msgErro, msgErro.Equals(""));
                    DTITENS.Dispose();
                }
                else
                {
                    Conexao.Connection.Commit();
                    DTITENS.Dispose();
                    this.ConfirmaSucessoCabecalho(false);
                }
            }
        }

        /// <summary>
        /// Handles results from the screens this one opens. On Ok, a chosen sale order ties the
        /// bonus and saves, a carrier updates the Tag, text and freight, and a condition is
        /// selected. A replacement table is written to each item in DTSEMTABELA before
        /// recalculation, and a file path starts the import. On cancel, a skipped table still
        /// recalculates, and a skipped file brings back the import question.
        /// </summary>
        private void ProcessaActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if ((int)resultCode == (int)Android.App.Result.Ok)
            {
                if (requestCode == (int)EN_RequestCode.BONIF_AMARRADA_VENDA)
                {
                    this._pedidoControle.CodPedidoOrigem = data.GetStringExtra("com.landix.flex.AC_PAC.INTENT_S_COD_PEDIDO");
                    this.AtualizaGravaDadosPedido();
                    return;
                }
                else if (requestCode == (int)EN_RequestCode.BUSCA_TRANSPORTADORA)
                {
                    MD_CadTransportadora mD_CadTransportadora = new MD_CadTransportadora(data.GetStringExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO"));

                    this.edt_transportadora.Tag = mD_CadTransportadora.Codigo;
                    this.edt_transportadora.Text = mD_CadTransportadora.Descricao;

                    this.ControlaFreteTransportadora();
                    return;
                }
                else if (requestCode == (int)EN_RequestCode.BUSCA_CONDICOES)
                {
                    this.spn_condPag.SetSelectedValue(data.GetStringExtra("com.landix.flex.ACN_BuscaGenerica.INTENT_ES_CAMPO_RETORNO"));
                    return;
                }
                else if (requestCode == (int)EN_RequestCode.BUSCA_TABELA)
                {
                    // The do-while reads the first row before testing. DTSEMTABELA has rows here
                    // because the table search opens only after VerificaTabelaPrecoItens reported
                    // items.
                    this.DTSEMTABELA.First();
                    do
                    {
                        // Each value has its apostrophes doubled by EscapaSql before being placed
                        // between quotes. The update runs inside the transaction GravaPedido
                        // opened, which the recalculation result later commits or rolls back.
                        string queryUpdate = "UPDATE TMVSITE SET CDTAB = '" + EscapaSql(data.GetStringExtra("com.landix.flex.AC_BuscarTabelaPreco.INTENT_S_COD_TABPRECO")) + "' WHERE CDPED = '" + EscapaSql(this._pedidoControle.Codigo) + "'  AND CDPROD = '" + EscapaSql(this.DTSEMTABELA.FieldByName("CDPROD").AsString) + "'  AND CDDRV = '" + EscapaSql(this.DTSEMTABELA.FieldByName("CDDRV").AsString) + "' ";
                        Conexao.Connection.Execute(queryUpdate);
                    } while (this.DTSEMTABELA.Next());
                    this.RecalculaItens();
                    return;
                }
                else if (requestCode == (int)EN_RequestCode.IMPORTAR_CSV)
                {
                    // The returned path is kept in the path field, which both import tasks read.
                    this.path = data.GetStringExtra("com.landix.flex.ACN_SelecionarArquivo.INTENT_S_PATH_ARQUIVO");
                    this.ImportarPedido();
                    return;
                }
            }
            else if (resultCode == Android.App.Result.Canceled)
            {
                if (requestCode == (int)EN_RequestCode.BUSCA_TABELA)
                {
                    this.RecalculaItens();
                    return;
                }
                else if (requestCode == (int)EN_RequestCode.IMPORTAR_CSV)
                {
                    this.ConfirmaSucessoCabecalho(true);
                }
            }
        }

        /// <summary>
        /// Doubles every apostrophe and turns null into an empty string, so a'b becomes a''b.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Guarded by LockChange like the loaders. For a stored order, it alerts that the table
        /// changed and clears the condition.
        /// </summary>
        private void VerificaTabPreco()
        {
            if (LockChange) { return; }
            this.LockChange = true;
            if (!this._pedidoControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Tabela de preço alterada! Por favor, selecione a condição de pagamento novamente!", this, null, true, ENN_TipoAlerta.NENHUM);
                SpnCondPagReset();
            }
            this.LockChange = false;
        }

        /// <summary>
        /// A non-empty fiscal number makes the new order a copy of that order. A failed copy
        /// returns false, and IniciaActivity stops. A successful copy marks the screen as editing
        /// an existing order.
        /// </summary>
        private bool VerificaCopiaPedidos()
        {
            this._numNotaFiscal = Intent.GetStringExtra(AC_PedidoCabecalhoMD1.INTENT_E_NRO_FISCAL);

            if (!string.IsNullOrEmpty(this._numNotaFiscal))
            {
                if (!this._pedidoControle.EfetuaCopiaPedido(this._numNotaFiscal))
                {
                    return false;
                }

                this._idfNovoPedido = false;
            }

            return true;
        }

        private void VerificaExcluirPedidoCopiado()
        {
            // Only an order produced by copying is deleted when backing out.
            if (this._pedidoControle.idfPedidoCopiado) { this._pedidoControle.Excluir(); }
        }
        #endregion

        #region Importação de csv metodos
        /// <summary>
        /// CSV path returned by the file selector and passed to both import tasks.
        /// </summary>
        string path = "";

        /// <summary>
        /// Opens the file selector. If starting it throws, a toast reports that no file browser was
        /// found.
        /// </summary>
        private void AbreNavegadorArquivos()
        {
            Intent intent = new Intent(this, typeof(ACN_SelecionarArquivo));
            intent.PutExtra("com.landix.flex.ACN_SelecionarArquivo.INTENT_E_ACTIVITY", "AC_PedidoCabecalhoMD1");

            try
            {
                StartActivityForResult(intent, ((int)EN_RequestCode.IMPORTAR_CSV));
            }
            catch
            {
                ShowToast("Nenhum aplicativo para procurar arquivos foi encontrado!", ToastLength.Long);
            }
        }

        private void ImportarPedido()
        {
            AST_ImportarArquivo asyncTask = new AST_ImportarArquivo(this);
            asyncTask.ID = (int)EN_IdAsyncTask.IMPORTAR_CSV;
            asyncTask.OnPosPostExecute = this.OnPosPostExecuteAsyncTask;
            // Parameters are read in this order by AST_ImportarArquivo: path, then order.
            asyncTask.Execute(path, this._pedidoControle);
        }

        /// <summary>
        /// When the item limit was reached the user is told first. Either way,
        /// ValidaItensInvalidosCSV follows with the same values.
        /// </summary>
        private void ValidaQuantidadeMaxima(string mensagemRetorno, int countItensInvalidos, bool qtdeMaxExcedida)
        {
            if (qtdeMaxExcedida)
            {
                Ldx_AlertDialog.Alerta("A quantidade máxima permitida de " + MDN_GlobalVars.ParametrosGlobais.QtdMaxItensPedido + " itens por pedido foi atingida!\n\nPara inserir novos itens é necessário abrir um novo pedido para o cliente!", this, (object b, EventArgs c) => { ValidaItensInvalidosCSV(mensagemRetorno, countItensInvalidos); }, true, ENN_TipoAlerta.NEGATIVO);
            }
            else
            {
                ValidaItensInvalidosCSV(mensagemRetorno, countItensInvalidos);
            }
        }

        /// <summary>
        /// A count above zero is reported as items to be ignored before the evaluation starts; zero
        /// goes straight on.
        /// </summary>
        private void ValidaItensInvalidosCSV(string mensagemRetorno, int countItensInvalidos)
        {
            if (countItensInvalidos > 0)
            {
                Ldx_AlertDialog.Informacao("Havia(m) " + countItensInvalidos.ToString() + " item(ns) inválidos no arquivo que serão ignorados.", this, (object b, EventArgs c) => { ValidaImportarCsv(mensagemRetorno); }, false);
            }
            else
            {
                ValidaImportarCsv(mensagemRetorno);
            }
        }

        /// <summary>
        /// Runs AST_ValidaImportarCSV with the path and the import error text. An empty text means
        /// the file was read, and the items are evaluated.
        /// </summary>
        private void ValidaImportarCsv(string mensagemRetorno)
        {
            AST_ValidaImportarCSV asyncTask = new AST_ValidaImportarCSV(this, this._pedidoControle);
            asyncTask.ID = (int)EN_IdAsyncTask.VALIDAR_CSV;
            asyncTask.OnPosPostExecute = this.OnPosPostExecuteAsyncTask;
            asyncTask.Execute(path, mensagemRetorno);
        }
        #endregion
    }
}
