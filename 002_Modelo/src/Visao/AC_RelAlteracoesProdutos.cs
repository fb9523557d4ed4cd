/*
 * Shows a report of products changed for the user's team. OnCreate sets up the layout, logs the
 * visit and starts an AST_Generica task that runs SelecionaProdutos with a progress dialog. The
 * task hands the table to OnPosPostExecuteAsyncTask. An empty table shows an alert that cancels
 * opening, and otherwise the table is bound to an Ldx_ListAdapter. Customize then fills each row's
 * product text and, only when their parameters are on, the derivation and product image.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Landix;
using Modelo;
using DORTATIX;


namespace Visao
{
    [Activity(Label = "Alterações nos Produtos", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden)]
    public class AC_RelAlteracoesProdutos : ACN_Base
    {
        /// <summary>
        /// Holds the adapter whose DataTable Customize reads for each row.
        /// </summary>
        ListView ltv_produtos;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity(bundle);
        }


        #region "Métodos Sobreescritos"
        /** Método que atualiza visao com mensagens nao Lidas */
        protected override void OnResume()
        {
            base.OnResume();
            // The report is not tied to a client, so no client code is passed.
            this.AtualizaStatusMensagensNaoLidas(EN_Modulos.REL_ALTERACOES_PRODUTOS, null);
        }


        #endregion

        #region "Métodos Privados"
        /** Método que inicializa os componentes da activity */
        private void IniciaActivity(Bundle bundle)
        {
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.tvw_titulo).Text = "Alterações nos Produtos";

            //Grava Log de Visualização do Módulo
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.REL_ALTERACOES_PRODUTOS, ENN_AcaoDireito.VISUALIZAR, "");

            //Carregamento dos Itens
            IniciaSelecaoProdutos();

            //Exibe mensagem se existir
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.REL_ALTERACOES_PRODUTOS, "", this);
        }

        /** Método que carrega os componentes visuais da activity */
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACN_RelAlteracoesProdutos);

            ltv_produtos = GetListView(Resource.Id.ltv_produtos);

            GetFrameLayout(Resource.Id.fly_toolbar).Visibility = ViewStates.Visible;

            GetImageButton(Resource.Id.ibt_mensagens).Click += (sender, e) =>
            {
                AbreModuloMensagens(EN_Modulos.REL_ALTERACOES_PRODUTOS, null);
            };
            AddDisposable(ltv_produtos);
        }

        /** Método que inicia a busca de produtos */
        private void IniciaSelecaoProdutos()
        {
            // The query runs through AST_Generica with a progress dialog, and its result reaches
            // OnPosPostExecuteAsyncTask.
            new AST_Generica()
            {
                OnPosPostExecute = OnPosPostExecuteAsyncTask,
                MetodoExecucao = SelecionaProdutos,
                Context = this,
                ExibeProgressDialog = true
            }.Execute(null);
        }

        /** Método que popula a listView de produtos */
        private void CarregaListaProdutos(Ldx_DbDataTable DT)
        {
            // Fields that map straight to a column are bound here, VLPREC formatted as a decimal
            // with NumCasasDecimais places. Combined texts and images are handled by Customize.
            ltv_produtos.Adapter = new Ldx_ListAdapter(this, Resource.Layout.LD_ProdutoRelAlteracao, DT);

            ((Ldx_ListAdapter)ltv_produtos.Adapter).Customize = Customize;
            ((Ldx_ListAdapter)ltv_produtos.Adapter).AddCampoLista("DSUNID", Resource.Id.tvw_descricao, false);
            ((Ldx_ListAdapter)ltv_produtos.Adapter).AddCampoLista("IDTACP", Resource.Id.tvw_status, false);
            ((Ldx_ListAdapter)ltv_produtos.Adapter).AddCampoLista("VLPREC", Resource.Id.tvw_vlrUnit, "0", Ldx_ListAdapterField.ENB_Format.DECIMAL, MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais, false);
        }

        /** Método que busca os produtos */
        private Ldx_DbDataTable SelecionaProdutos(object[] param)
        {
            // The task's parameters are not used, since the query depends only on the logged-in
            // user's team.
            return MDN_GlobalVars.Usuario.Equipe.SelecionaAlteracaoProdutos();
        }

        /** Método que customiza a listView de produtos */
        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            ((Ldx_ListAdapter)ltv_produtos.Adapter).DataTable.Position = position;
            
            // Customize first moves the adapter table's cursor to this row, so each FieldByName
            // below reads the row being drawn.
            TextView produtos = (TextView)view.FindViewById(Resource.Id.tvw_produtos),
                     derivacao = (TextView)view.FindViewById(Resource.Id.tvw_derivacao);

            // Joins code and description, for example CDPROD 10 and DSPROD "X" give "10 - X".
            produtos.Text = ((Ldx_ListAdapter)ltv_produtos.Adapter).DataTable.FieldByName("CDPROD").AsString + " - " +
                                   ((Ldx_ListAdapter)ltv_produtos.Adapter).DataTable.FieldByName("DSPROD").AsString;

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                derivacao.Text = ((Ldx_ListAdapter)ltv_produtos.Adapter).DataTable.FieldByName("CDDRV").AsString + " - "+
                                          ((Ldx_ListAdapter)ltv_produtos.Adapter).DataTable.FieldByName("DSDRV").AsString;
            else
            {
                // Without derivations the derivation line is hidden instead of showing " - ".
                derivacao.Visibility = ViewStates.Gone;
            }

            ImageView imgProduto = view.FindViewById<ImageView>(Resource.Id.ivw_icone);
            String codigoItem = dataTable.FieldByName("CDPROD").AsString;
            String codigoDerivacao = dataTable.FieldByName("CDDRV").AsString;
            String descricao = dataTable.FieldByName("DSPROD").AsString;
            String codigoSKU = dataTable.FieldByName("CDSKU").AsString;

            // Images appear only when the profile parameter is on. Each call passes a list-size
            // mask and an image-panel mask, with the derivation code only when derivations are
            // used.
            if (MDN_GlobalVars.ParametrosPerfil.idfExibeImagensAlteracaoProduto)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                    ControlaExibicaoImagemProduto(imgProduto, MD_GlobalVars.ObtemMascaraImagem(codigoItem, codigoDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, codigoSKU),
                        MD_GlobalVars.ObtemMascaraImagem(codigoItem, codigoDerivacao, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, codigoSKU), descricao, true);
                else
                    ControlaExibicaoImagemProduto(imgProduto, MD_GlobalVars.ObtemMascaraImagem(codigoItem, MD_GlobalVars.EN_TipoMascaraImagem.LISTA, codigoSKU),
                        MD_GlobalVars.ObtemMascaraImagem(codigoItem, MD_GlobalVars.EN_TipoMascaraImagem.PAINEL_IMAGENS, codigoSKU), descricao, true);
            } else {
                imgProduto.Visibility = ViewStates.Gone;
            }
        }
        #endregion

        #region "Métodos de AsyncTask"

        /** Método que carrega a lista de produtos se não houve erro */
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // The task result is cast to a table, and a count of zero or less leaves the report
            // nothing to show. The alert's callback then cancels opening the screen.
            if (((Ldx_DbDataTable)result).RecordCount <= 0)
            {
                Ldx_AlertDialog.Alerta("Não existem dados para gerar o relatório!", this, (DialogSender, DialogEvent) =>
                {
                    CancelaAbertura();
                }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            CarregaListaProdutos((Ldx_DbDataTable)result);
        }
        #endregion
    }
}
