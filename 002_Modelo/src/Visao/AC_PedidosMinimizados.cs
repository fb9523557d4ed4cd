/*
 * Shows the open orders returned by MD_Pedido.SelecionaPedidosAbertosMinimizados in a list with a
 * row count and summed value. Each row has buttons to view a summary, print, resume editing or
 * delete the order. The table is loaded into _DTPED and bound to a list adapter whose Customize
 * hook stores each row's CDPED in the buttons' Tag, and every click handler reads the order code
 * back from there. The summary is built by a background task and written to an HTML file that
 * another activity displays, while editing returns the code to the caller and closes this screen.
 * Deletion runs business checks first and reloads the list afterwards.
 */
using System;
using System.IO;
using Android.App;
using Android.OS;
using Android.Text;
using System.Text;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Runtime;
using System.Data.Common;
using Android.Database.Sqlite;

using System.Landix;
using Modelo;
using DORTATIX;


namespace Visao
{
    [Activity(Label = "Pedidos Minimizados", 
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, 
              ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | 
                                     Android.Content.PM.ConfigChanges.Orientation, 
              WindowSoftInputMode = SoftInput.StateAlwaysHidden | 
                                    SoftInput.AdjustPan)]

    public class AC_PedidosMinimizados : ACN_Base
    {
        /// <summary>
        /// Extra key under which IniciaAlteracaoPedido returns the chosen order code; the caller
        /// must read the same key.
        /// </summary>
        public const String INTENT_S_COD_PEDIDO = "com.landix.flex.AC_PedidosMinimizados.INTENT_S_COD_PEDIDO";
        /// <summary>
        /// Request codes for StartActivityForResult; ABRE_RESUMO_VISUALIZAR is the one used when
        /// opening the HTML summary.
        /// </summary>
        enum EN_RequestCode
        {
            EDITAR_PEDIDO = 0, ABRE_RESUMO_VISUALIZAR = 1
        }

        #region Declaração das Variáveis

        //Componentes Visuais
        private ListView ltv_pedidos;
        /// <summary>
        /// txv_total and txv_qtdTotal receive the summed value and row count from
        /// AtualizaResumoPedidos; txv_listaVazia takes the list's place when the query returns no
        /// rows.
        /// </summary>
        private TextView txv_total, txv_qtdTotal, txv_listaVazia;

        //Variáveis de Manipulação
        Ldx_DbDataTable _DTPED;
        #endregion

        #region Eventos das Activitys
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.IniciaActivity();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null-conditional keeps teardown from throwing if the activity ends before
            // CarregaListaPedidos assigned the table.
            _DTPED?.Dispose();
        }

        private void btn_resumo_Click(Object sender, EventArgs e)
        {
            // The Tag holds the order's CDPED, set on this button by Customize for its row.
            this.AbreResumo(((ImageButton)sender).Tag.ToString());
        }

        private void btn_imprimir_Click(Object sender, EventArgs e)
        {
            // Printing starts only from the confirmation callback, which reads the code from the
            // captured button when the user confirms.
            Ldx_AlertDialog.Confirmar("Deseja realmente imprimir o pedido?", this, (b, c) => Imprimir(((ImageButton)sender).Tag.ToString()), null, false);
        }

        private void btn_alterar_Click(Object sender, EventArgs e)
        {
            this.IniciaAlteracaoPedido(((ImageButton)sender).Tag.ToString());
        }

        private void btn_excluir_Click(Object sender, EventArgs e)
        {
            // The code is shown in the question and read again from the same Tag on confirmation,
            // so the deleted order is the one named in the dialog.
            Ldx_AlertDialog.Confirmar("Deseja realmente excluir o pedido " + ((ImageButton)sender).Tag.ToString() + "?", this, (b, c) => ExcluirPedido(((ImageButton)sender).Tag.ToString()), null, false);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
        #endregion

        #region Funções Auxiliares
        private void IniciaActivity()
        {
            this.CarregaComponentesVisuais();
            //Grava log Acesso Módulo
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.NENHUM, ENN_AcaoDireito.EXECUTAR, "PEDIDOS MINIMIZADOS - AC_PedidosMinimizados");

            this.GetImageButton(Resource.Id.btn_abrirMensagem).Click += delegate { this.AbreModuloMensagens(EN_Modulos.NENHUM, null); };
            this.GetTextView(Resource.Id.txv_nomeModulo).Text = "Pedidos Minimizados";
            this.GetTextView(Resource.Id.txv_informacaoModulo).Text = "Lista de Pedidos Minimizados";
            this.CarregaListaPedidos();
        }

        private void CarregaComponentesVisuais()
        {
            // SetContentView must run before the FindViewById lookups below, or they find no
            // views.
            SetContentView(Resource.Layout.AC_PedidosMinimizados);
            GetFrameLayout(Resource.Id.fmc_header).Visibility = ViewStates.Visible;

            ltv_pedidos = FindViewById<ListView>(Resource.Id.ltv_previaPedido);
            txv_listaVazia = FindViewById<TextView>(Resource.Id.txv_listaVazia);
            txv_total = FindViewById<TextView>(Resource.Id.txv_total);
            txv_qtdTotal = FindViewById<TextView>(Resource.Id.txv_qtdTotal);

            this.AddDisposable(ltv_pedidos);
            this.AddDisposable(txv_listaVazia);
            this.AddDisposable(txv_total);
            this.AddDisposable(txv_qtdTotal);
        }

        private void CarregaListaPedidos()
        {
            // Each call replaces _DTPED with a fresh query result, so after a deletion the list,
            // count and total match the database again.
            _DTPED = MD_Pedido.SelecionaPedidosAbertosMinimizados();
            // The adapter is built over _DTPED itself, which lets Customize position _DTPED on the
            // row being drawn; VLFINA is shown as currency with NumCasasDecimais places and DTPED
            // as a date.
            ltv_pedidos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LI_PedidosMinimizados, _DTPED);
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).Customize = this.Customize;
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("CDPED", Resource.Id.txv_codigo, false);
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("DSRAZ", Resource.Id.txv_nomeCliente, false);
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("VLFINA", Resource.Id.txv_valorPedido, "0", Ldx_ListAdapterField.ENB_Format.CURRENCY, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
            ((Ldx_ListAdapter)ltv_pedidos.Adapter).AddCampoLista("DTPED", Resource.Id.txv_dataPedido, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);

            AtualizaResumoPedidos();

            // Exactly one of the list and the empty-state text is visible: the list is hidden at
            // zero rows, and the text is hidden otherwise.
            if (_DTPED.RecordCount == 0)
            {
                ltv_pedidos.Visibility = ViewStates.Gone;
                txv_listaVazia.Visibility = ViewStates.Visible;
            }
            else
            {
                ltv_pedidos.Visibility = ViewStates.Visible;
                txv_listaVazia.Visibility = ViewStates.Gone;
            }
        }

        private void AtualizaResumoPedidos()
        {
            // Fixed text used when there are no rows, so Compute is only run on a non-empty table.
            String vlTotal = "R$0,00";

            if (_DTPED.RecordCount > 0)
            {
                // Sums VLFINA over all rows (empty filter); two orders of 10,50 and 4,50 give 15,
                // then formatted with NumCasasDecimais places.
                Object valor = _DTPED.Compute("SUM(VLFINA)", "");
                // A null or DBNull sum is turned into 0 so the currency formatter always receives
                // a number.
                if (valor == null || valor == DBNull.Value)
                    valor = 0;
                vlTotal = new Ldx_Object(valor).DecimalFormatCurrency(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsString;
            }

            txv_qtdTotal.Text = _DTPED.RecordCount.ToString();
            txv_total.Text = vlTotal;
        }

        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            // Moves _DTPED to the row being drawn, so each FieldByName below reads that row's
            // CDPED.
            _DTPED.Position = position;

            ImageButton btn_resumo = (ImageButton)view.FindViewById(Resource.Id.btn_resumo);
            btn_resumo.Tag = _DTPED.FieldByName("CDPED").AsString;
            btn_resumo.Click += this.btn_resumo_Click;

            // Printing is offered only when the profile allows printing orders and the print
            // module is enabled; otherwise the button is hidden and gets no handler.
            if (MDN_GlobalVars.ParametrosPerfil.IdfImprimePedido && MDN_GlobalVars.ParametrosGlobais.IdfUtilizaModuloImpressao)
            {
                ImageButton btn_imprimir = (ImageButton)view.FindViewById(Resource.Id.btn_imprimir);
                btn_imprimir.Tag = _DTPED.FieldByName("CDPED").AsString;
                btn_imprimir.Click += this.btn_imprimir_Click;
            }
            else
            {
                ImageButton btn_imprimir = (ImageButton)view.FindViewById(Resource.Id.btn_imprimir);
                btn_imprimir.Visibility = ViewStates.Gone;
            }

            ImageButton btn_alterar = (ImageButton)view.FindViewById(Resource.Id.btn_alterar);
            btn_alterar.Tag = _DTPED.FieldByName("CDPED").AsString;
            btn_alterar.Click += this.btn_alterar_Click;

            ImageButton btn_excluir = (ImageButton)view.FindViewById(Resource.Id.btn_excluir);
            btn_excluir.Tag = _DTPED.FieldByName("CDPED").AsString;
            btn_excluir.Click += this.btn_excluir_Click;
        }

        private void AbreResumo(String codPed)
        {
            String PathImagemSemImagem = "";

            MD_PedidoMD1 pedido = new MD_PedidoMD1(codPed, "TMVSCAB");
            // A summary needs at least one negotiated item; with zero the user is told and no
            // background task starts.
            if (pedido.QtdItensNegociados() <= 0)
            {
                Ldx_AlertDialog.Alerta($"Pedido sem itens negociados.\nNão será possível gerar o resumo do pedido.", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // The placeholder image is written to DirTemp as png_sem_imagem.png, the same path
            // GeraResumo hands to GeraResumoHTML, so both file names must stay equal.
            if (!Ldx_File.ExtrairDrawableResource(this.Resources, Resource.Drawable.png_sem_imagem, MDN_Diretorios.DirTemp + "png_sem_imagem.png", Bitmap.CompressFormat.Png, ref PathImagemSemImagem))
            {
                Ldx_AlertDialog.Alerta($"Não foi possível extrair a imagem padrão para produtos sem imagem.\nNão será possível gerar o resumo do pedido.", this, null, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            // ID 0 is how OnPosPostExecuteAsyncTask recognises this task; GeraResumo is the task
            // body and codPed, passed to Execute, becomes its param[0].
            AST_Generica execute = new AST_Generica
            {
                ID = 0,
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = GeraResumo,
                Context = this,
                ExibeProgressDialog = true,
            };
            execute.Execute(codPed);
        }
            
        private Object GeraResumo(Object[] param)
        {
            // Reloads the order from the code and returns the HTML text, which reaches
            // OnPosPostExecuteAsyncTask as result.
            return new MD_PedidoMD1(param[0].ToString(), "TMVSCAB").GeraResumoHTML(MDN_Diretorios.DirTemp + "png_sem_imagem.png");

         }

        //Envia o pedido selecionado de volta para a activity DAC (Dados do Cliente)
        private void IniciaAlteracaoPedido(String codPedido)
        {
            // The code goes back under INTENT_S_COD_PEDIDO with Result.Ok, and Finish closes this
            // screen so the caller receives it.
            Intent retorno = new Intent();
            retorno.PutExtra(INTENT_S_COD_PEDIDO, codPedido);
            this.SetResult(Result.Ok, retorno);
            this.Finish();
        }

        private void ExcluirPedido(String codPed)
        {
            MD_PedidoMD1 pedido = new MD_PedidoMD1(codPed, "TMVSCAB");
            // An order that could not be loaded stops here, before any check reads its fields.
            if (pedido.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível recuperar as informações do pedido!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // Orders flagged IdfOrcamento skip every check; for the others the checks apply only
            // when the payment condition type is N or G.
            if (!pedido.IdfOrcamento)
            {
                if (pedido.CondicaoPagamento.IdfTipo == "N" || pedido.CondicaoPagamento.IdfTipo == "G")
                {
                    // With IdfTipoTroca set to "1", a client holding a 'T' order blocks deleting
                    // the sales order.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfTipoTroca == "1" && pedido.Cliente.PossuiTipoPedido("'T'", true, ""))
                    {
                        Ldx_AlertDialog.Alerta("Este cliente possui um pedido de troca!\n\nNão é permitido excluir o pedido de venda.", this, null, true, ENN_TipoAlerta.NENHUM);
                        return;
                    }

                    // With tied bonuses enabled (any value but "0") and a tied bonus found, the
                    // user confirms deleting both and the flow moves to ExcluiPedidoAmarrado; with
                    // none found it falls through to plain deletion.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfBonificacaoAmarradaVenda != "0")
                    {
                        String codPedidoBonificacao = "";
                        if (pedido.PossuiBonificacaoAmarrada(ref codPedidoBonificacao))
                        {
                            Ldx_AlertDialog.Confirmar("O pedido de bonificação " + codPedidoBonificacao + " amarrado a este pedido também será excluído!\n\nDeseja realmente excluir este pedido?", this, (b, c) => this.ExcluiPedidoAmarrado(pedido, codPedidoBonificacao), null, true);
                            return;
                        }
                    }
                    else if (!MDN_GlobalVars.ParametrosPerfil.IdfPedBonifSemVenda && pedido.Cliente.PossuiTipoPedido("'B'", true, pedido.Codigo))
                    {
                        // Reached only when tied bonuses are off: unless the profile allows bonus
                        // orders without a sale, a client holding a 'B' order blocks the deletion.
                        Ldx_AlertDialog.Alerta("Este cliente possui um pedido de bonificação!\n\nNão é permitido excluir o pedido de venda.", this, null, true, ENN_TipoAlerta.NENHUM);
                        return;
                    }
                }
            }

            this.ExcluiPedido(pedido);
        }

        private void ExcluiPedidoAmarrado(MD_PedidoMD1 pedido, String codPedidoBonificacao)
        {
            // Tied orders are removed first; on failure the main order is kept and the failure is
            // logged with the bonus order code.
            if (!pedido.ExcluiPedidosAmarrados())
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "PEDIDOS MINIMIZADOS. ERRO PEDIDO AMARRADO: " + codPedidoBonificacao);
                Ldx_AlertDialog.Erro("Não foi possível excluir o pedido amarrado a este pedido!", this, null, true);
                return;
            }
            else
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "PEDIDOS MINIMIZADOS. PEDIDO AMARRADO: " + codPedidoBonificacao);
            }

            this.ExcluiPedido(pedido);
        }

        private void ExcluiPedido(MD_PedidoMD1 pedido)
        {
            // The gift order is removed only after every check and confirmation has passed.
            if (!pedido.RemovePedidoBrinde())
            {
                // If the gift order cannot be removed, the main order is not deleted and nothing
                // is logged.
                Ldx_AlertDialog.Alerta("Não foi possível excluir o pedido de brinde relacionado à este pedido!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // Both the failed and the successful deletion are logged with the order code under
            // EXCLUIR for the PEDIDO module.
            if (!pedido.Excluir())
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "PEDIDOS MINIMIZADOS. ERRO PEDIDO: " + pedido.Codigo);
                Ldx_AlertDialog.Erro("Não foi possível excluir o pedido!", this, null, true);
                return;
            }
            else
            {
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXCLUIR, "PEDIDOS MINIMIZADOS. PEDIDO: " + pedido.Codigo);
            }

            // Reloading refreshes the list, count, total and empty state, and happens only after a
            // successful deletion.
            this.CarregaListaPedidos();
        }

        private void Imprimir(String codigoPedido)
        {
            Intent intent = new Intent();
            intent.SetClass(this, typeof(ACN_Imprimir));
            intent.PutExtra("CODIGO_PEDIDO", codigoPedido);
            intent.PutExtra("EXTRA_TITULO_ACTIVITY", "Resumo do Pedido " + codigoPedido);
            this.StartActivity(intent);
        }

        public void OnPosPostExecuteAsyncTask(int idAsyncTask, Object result)
        {
            // Only the summary task with ID 0 is handled; other IDs produce no action.
            if (idAsyncTask == 0)
            {
                Intent it = new Intent(this, typeof(ACN_Html));       
                // FileMode.Create overwrites any earlier resumo.html; the text is encoded with
                // Encoding.Default before writing.
                FileStream sw = new FileStream(MDN_Diretorios.DirTemp + "resumo.html", FileMode.Create);
                byte[] mybyte = Encoding.Default.GetBytes(result.ToString());
                sw.Write(mybyte, 0, mybyte.Length);
                sw.Close();

                it.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO", "Resumo do Pedido");
                it.PutExtra("com.landix.flex.ACN_Html.INTENT_E_ARQUIVO", MDN_Diretorios.DirTemp + "resumo.html");
                it.PutExtra("com.landix.flex.ACN_Html.INTENT_E_EN_MODULO", (Int32)EN_Modulos.PEDIDO);

                this.StartActivityForResult(it, (int)EN_RequestCode.ABRE_RESUMO_VISUALIZAR);
            }
        }
        #endregion
    }
}
