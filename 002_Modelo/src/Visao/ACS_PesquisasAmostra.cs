/*
 * Android screen that lists the surveys of one sample on one route, colours each row by its answer
 * state, and from each row lets the user answer the survey, record a reason for not surveying,
 * view an HTML summary or delete the answers. OnCreate builds the sample and route models from
 * intent extras, sets up the layout and starts a background query; the query result lands in
 * _DTPESQ, which feeds the list adapter and Customize. Child screens report back through
 * OnActivityResult, which patches the IDFRESP state of the matching row in _DTPESQ and refreshes
 * the list without querying again. The colour legend screen instead returns a filter option that
 * re-runs the query. Back navigation is refused while the route still has mandatory surveys that
 * are not finished.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using System.Landix;
using Modelo;
using Android.Content;
using Android.Widget;
using Android.Views;
using System;
using Android.Graphics;
using Android.Content.PM;
using DORTATIX.Visao;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Portrait only, and the activity handles size and orientation changes itself instead of being
    /// recreated, so the loaded table and adapter survive rotation; the keyboard starts hidden and
    /// the layout resizes around it.
    /// </summary>
    [Activity(Label = "Pesquisas", WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden,
    ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ACS_PesquisasAmostra : ACN_Base
    {
        /// <summary>
        /// IDs handed to AST_Generica: BUSCA_PESQUISAS is the first load and always queries with
        /// state 0, while FILTRO_PESQUISAS queries with the option picked in the legend screen.
        /// </summary>
        private enum EN_IdAsyncTask { BUSCA_PESQUISAS, FILTRO_PESQUISAS };
        /// <summary>
        /// Passed as int to StartActivityForResult and matched again in ProcessaActivityResult, so
        /// both places must use the same members.
        /// </summary>
        private enum EN_RequestCode { EXECUCAO, MOTIVO, LISTAPERGUNTA, LEGENDA_CORES };

        /// <summary>
        /// Extras the caller must fill; if either code does not load a sample or a route,
        /// IniciaActivity shows an alert and cancels opening.
        /// </summary>
        public const string INTENT_E_COD_AMOSTRA = "com.landix.flex.ACS_PesquisasAmostra.INTENT_E_COD_AMOSTRA";
        public const string INTENT_E_COD_ROTEIRO = "com.landix.flex.ACS_PesquisasAmostra.INTENT_E_COD_ROTEIRO";

        private ListView ltv_pesquisas;
        private TextView txv_listaVazia;

        private MDS_PesquisaAmostra _amostraControle;
        private MDS_PesquisaRoteiro _roteiroControle;

        /// <summary>
        /// Current survey table shared by the adapter, Customize and AtualizaStatusPesquisa; it is
        /// replaced on every query, and Customize moves its Position while rows are drawn.
        /// </summary>
        private Ldx_DbDataTable _DTPESQ;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Everything is routed through ProcessaActivityResult, which picks a handler by
            // request code.
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        public override void OnBackPressed()
        {
            //não finalizar volta caso falte alguma pesquisa obrigatória a ser finalizada
            if (_amostraControle.PossuiPesquisaObrigatoriaNaoFinalizada(_roteiroControle.Codigo))
            {
                Ldx_AlertDialog.Alerta("Existem pesquisas obrigatórias não finalizadas!", this);
                return;
            }

            // Ok tells the calling screen that the user left normally after the mandatory check
            // passed.
            SetResult(Result.Ok);
            Finish();
        }

        #region Eventos

        private void btn_pesquisar_Click(object sender, EventArgs e)
        {
            // The Tag holds the CDPESQ value that Customize stored on this button for its row.
            ValidaAbrePesquisa(((ImageButton)sender).Tag.ToString());
        }

        private void btn_motivoNaoPesquisa_Click(object sender, EventArgs e)
        {
            // Same Tag scheme as the other row buttons: the survey code of the row that was
            // tapped.
            AbreMotivoNaoPesquisa(((ImageButton)sender).Tag.ToString());
        }

        private void btn_resumo_Click(object sender, EventArgs e)
        {
            // Survey code from the Tag; the summary is built in the background by AbreResumo.
            AbreResumo(((ImageButton)sender).Tag.ToString());
        }

        private void btn_excluir_Click(object sender, EventArgs e)
        {
            // Survey code from the Tag; deletion still asks for confirmation before anything is
            // removed.
            ExcluirPesquisa(((ImageButton)sender).Tag.ToString());
        }

        #endregion

        #region Métodos

        private void IniciaActivity()
        {
            //verifica se parâmetros necessários estão prenchidos
            _amostraControle = new MDS_PesquisaAmostra(Intent.GetStringExtra(INTENT_E_COD_AMOSTRA));
            // IsEmpty means no sample matched the extra; the alert callback closes the screen once
            // dismissed, and the return keeps the rest of the setup from using an empty model.
            if (_amostraControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados da amostra!", this, delegate { CancelaAbertura(); });
                return;
            }

            // The route is checked only after the sample, so a missing sample is reported first.
            _roteiroControle = new MDS_PesquisaRoteiro(Intent.GetStringExtra(INTENT_E_COD_ROTEIRO));
            if (_roteiroControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do roteiro!", this, delegate { CancelaAbertura(); });
                return;
            }

            // The content view must be set here, before the GetImageButton and GetTextView lookups
            // below, because they search the current layout.
            CarregaComponentesVisuais();
            GetImageButton(Resource.Id.imb_legenda).Visibility = ViewStates.Visible;
            GetTextView(Resource.Id.txv_principal).Text = "Pesquisas";
            GetTextView(Resource.Id.txv_secundario).Text = _amostraControle.Descricao;

            // The state argument is ignored for BUSCA_PESQUISAS, which always passes 0.
            SelecionaPesquisas((int)EN_IdAsyncTask.BUSCA_PESQUISAS, 0);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACS_Lista);
            ltv_pesquisas = GetListView(Resource.Id.ltv_lista);
            // The legend button is shown only on this screen, and its result can filter the list.
            GetImageButton(Resource.Id.imb_legenda).Click += delegate { AbreLegenda(); };
            txv_listaVazia = GetTextView(Resource.Id.txv_listaVazia);

            AddDisposable(ltv_pesquisas);
            AddDisposable(txv_listaVazia);
        }

        /// <summary>
        /// Envia para a tela que exibe a legenda das cores aplicadas na lista
        /// </summary>
        private void AbreLegenda()
        {
            Intent i = new Intent(this, typeof(ACS_PesquisaLegenda));
            // Tells the legend screen which legend to show; the option picked there comes back
            // under LEGENDA_CORES.
            i.PutExtra(ACS_PesquisaLegenda.INTENT_E_IDF_LEGENDA, (int)EN_TipoLegendaPesquisa.LEGENDA_PESQUISA);
            StartActivityForResult(i, (int)EN_RequestCode.LEGENDA_CORES);
        }

        /// <summary>
        /// Seleciona as pesquisas da amostra
        /// </summary>
        /// <param name="idAsyncTask">Identificador da busca (busca inicial ou filtro)</param>
        /// <param name="codEstado">Estado das pesquisas a ser selecionada</param>
        private void SelecionaPesquisas(int idAsyncTask, int codEstado)
        {
            // AST_Generica runs MetodoExecucao with the parameter array behind a progress dialog,
            // then calls OnPosPostExecute with the ID and the returned object; the method group
            // here binds to the object[] overload below.
            AST_Generica asyncTask = new AST_Generica()
            {
                Context = this,
                ExibeProgressDialog = true,
                ID = idAsyncTask,
                MetodoExecucao = SelecionaPesquisas,
                OnPosPostExecute = OnPosPostExecuteAsyncTask
            };

            // Both calls pass the same three slots (sample model, route code, state); an ID that
            // matches neither branch starts no query.
            if (idAsyncTask == (int)EN_IdAsyncTask.BUSCA_PESQUISAS)
                asyncTask.Execute(new object[] { _amostraControle, _roteiroControle.Codigo, 0 });
            else if (idAsyncTask == (int)EN_IdAsyncTask.FILTRO_PESQUISAS)
                asyncTask.Execute(new object[] { _amostraControle, _roteiroControle.Codigo, codEstado });
        }

        /// <summary>
        /// Executado em uma Async Task, faz a busca dos PESQUISAS
        /// </summary>
        /// <param name="param">[0] MDS_PesquisaAmostra, [1] Código do roteiro, [2] Estado</param>
        /// <returns>Ldx_DbDataTable</returns>
        private object SelecionaPesquisas(object[] param)
        {
            // Runs in the background task, so it only reads the parameters and touches no views;
            // the state arrives boxed and is read through ToString.
            int idfEstado = int.Parse(param[2].ToString());
            // This local shadows the field of the same name; the table is only returned here and
            // stored into the field later by OnPosPostExecuteAsyncTask.
            Ldx_DbDataTable _DTPESQ = ((MDS_PesquisaAmostra)param[0]).SelecionaPesquisas(param[1].ToString());

            // State to filter: finished keeps IDFRESP 1, started keeps 2, no-survey reason keeps
            // 3, pending keeps 0, mandatory keeps IDOBR 1; any other value returns the table
            // unfiltered. Example: a legend option of PESQUISA_INICIADA leaves only rows with
            // IDFRESP 2.
            if (idfEstado == (int)EN_EstadoPesquisas.PESQUISA_FINALIZADA)
                _DTPESQ.Filter("IDFRESP = 1");
            else if (idfEstado == (int)EN_EstadoPesquisas.PESQUISA_INICIADA)
                _DTPESQ.Filter("IDFRESP = 2");
            else if (idfEstado == (int)EN_EstadoPesquisas.PESQUISA_MOTIVO_NAO_PESQUISA)
                _DTPESQ.Filter("IDFRESP = 3");
            else if (idfEstado == (int)EN_EstadoPesquisas.PESQUISA_PENDENTE)
                _DTPESQ.Filter("IDFRESP = 0");
            else if (idfEstado == (int)EN_EstadoPesquisas.PESQUISA_OBRIGATORIA)
                _DTPESQ.Filter("IDOBR = 1");

            return _DTPESQ;
        }

        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            // Both task IDs are handled the same way, so a filtered result fully replaces the
            // previous list.
            _DTPESQ = (Ldx_DbDataTable)result;
            CarregaListaPesquisas();
        }

        private void CarregaListaPesquisas()
        {
            // A new adapter is created for every load; the four fields bind columns to views, with
            // the two date columns formatted as dates, and Customize handles the per-row state and
            // buttons.
            ltv_pesquisas.Adapter = new Ldx_ListAdapter(this, Resource.Layout.ACS_ItemPesquisa, _DTPESQ);
            ((Ldx_ListAdapter)ltv_pesquisas.Adapter).AddCampoLista("DSPESQ", Resource.Id.txv_principal, false);
            ((Ldx_ListAdapter)ltv_pesquisas.Adapter).AddCampoLista("DSOBJ", Resource.Id.txv_descricao, false);
            ((Ldx_ListAdapter)ltv_pesquisas.Adapter).AddCampoLista("DTINIC", Resource.Id.txv_inicio, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);
            ((Ldx_ListAdapter)ltv_pesquisas.Adapter).AddCampoLista("DTFIM", Resource.Id.txv_fim, "", Ldx_ListAdapterField.ENB_Format.DATE, 0, false);
            ((Ldx_ListAdapter)ltv_pesquisas.Adapter).Customize = Customize;
            // Shows the empty-list message instead of the list when the query or filter returned
            // no rows.
            ExibeOcultaListaVazia(ltv_pesquisas, txv_listaVazia, _DTPESQ.RecordCount <= 0);
        }

        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            // Moves the shared cursor to the row being drawn so the FieldByName reads below return
            // that row's values.
            _DTPESQ.Position = position;

            // IDFRESP "1" paints green, "2" yellow, "3" blue and "0" red; these match the values
            // AtualizaStatusPesquisa writes after the child screens return, whatever the local
            // names say.
            bool pendente = _DTPESQ.FieldByName("IDFRESP").AsString == "1" ? true : false;
            bool concluida = _DTPESQ.FieldByName("IDFRESP").AsString == "2" ? true : false;
            bool naoPesquisada = _DTPESQ.FieldByName("IDFRESP").AsString == "3" ? true : false;
            bool naoRealizada = _DTPESQ.FieldByName("IDFRESP").AsString == "0" ? true : false;
            bool obrigatoria = _DTPESQ.FieldByName("IDOBR").AsString == "1" ? true : false;

            //define a cor do estado da pesquisa (conforme legenda de cores)
            if (pendente)
            {
                Color c = Color.Rgb(0, 113, 0);
                view.FindViewById<View>(Resource.Id.view_imagem).SetBackgroundColor(c);
            }

            else if (concluida)
            {
                Color c = Color.Rgb(223, 202, 27);
                view.FindViewById<View>(Resource.Id.view_imagem).SetBackgroundColor(c);
            }

            else if (naoPesquisada)
            {
                Color c = Color.Rgb(0, 114, 168);
                view.FindViewById<View>(Resource.Id.view_imagem).SetBackgroundColor(c);
            }

            else if (naoRealizada)
            {
                Color c = Color.Rgb(193, 0, 0);
                view.FindViewById<View>(Resource.Id.view_imagem).SetBackgroundColor(c);
            }

            //mostrar/ocultar imagem obrigatório
            if (obrigatoria)
            {
                // The mandatory marker depends only on IDOBR being "1"; any other value hides it
                // and frees its space.
                view.FindViewById<ImageView>(Resource.Id.imv_obrigatorio).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.imv_obrigatorio).Visibility = ViewStates.Gone;
            }

            //responde pesquisa
            ImageButton btn_responderPesquisa = (ImageButton)view.FindViewById(Resource.Id.btn_responderPesquisa);
            // The survey code travels in the Tag so one shared handler serves every row.
            btn_responderPesquisa.Tag = _DTPESQ.FieldByName("CDPESQ").AsString;
            // Delegates of the same method on the same instance compare equal, so removing before
            // adding keeps a reused row view from firing the handler more than once per tap.
            btn_responderPesquisa.Click -= new EventHandler(btn_pesquisar_Click);
            btn_responderPesquisa.Click += new EventHandler(btn_pesquisar_Click);

            //motivo de não pesquisa
            ImageButton btn_motivoNaoPesquisa = (ImageButton)view.FindViewById(Resource.Id.btn_motivoNaoPesquisa);
            btn_motivoNaoPesquisa.Tag = _DTPESQ.FieldByName("CDPESQ").AsString;
            btn_motivoNaoPesquisa.Click -= new EventHandler(btn_motivoNaoPesquisa_Click);
            btn_motivoNaoPesquisa.Click += new EventHandler(btn_motivoNaoPesquisa_Click);

            //ver resumo da Pesquisa
            ImageButton btn_resumo = (ImageButton)view.FindViewById(Resource.Id.btn_resumo);
            btn_resumo.Tag = _DTPESQ.FieldByName("CDPESQ").AsString;
            btn_resumo.Click -= new EventHandler(btn_resumo_Click);
            btn_resumo.Click += new EventHandler(btn_resumo_Click);

            //excluir Pesquisa
            ImageButton btn_excluir = (ImageButton)view.FindViewById(Resource.Id.btn_excluir);
            btn_excluir.Tag = _DTPESQ.FieldByName("CDPESQ").AsString;
            btn_excluir.Click -= new EventHandler(btn_excluir_Click);
            btn_excluir.Click += new EventHandler(btn_excluir_Click);
        }

        //método para valida permissão e abrir pesquisa
        public void ValidaAbrePesquisa(string codPesquisa)
        {
            // A recorded no-survey reason blocks answering; the user can confirm its deletion,
            // which then opens the survey, and declining leaves everything as it was.
            MDS_PesquisaMotivoNaoPesquisa motivo = new MDS_PesquisaMotivoNaoPesquisa(codPesquisa, _roteiroControle.Codigo, _amostraControle.Codigo);
            if (!motivo.IsEmpty)
            {
                Ldx_AlertDialog.Confirmar("Esta pesquisa possui motivo de não pesquisa registrado!" +
                "\nDeseja excluir o motivo de não pesquisa?", this, delegate
                {
                    ExcluiMotivoNaoPesquisa(codPesquisa, motivo.Codigo);
                });

                return;
            }

            MDS_Pesquisa modelo = new MDS_Pesquisa(codPesquisa);
            // The survey type picks the screen: conditional flow opens the execution screen,
            // question list opens the question list; other types open nothing.
            if (modelo.IdfTipoModeloPesquisa == EN_TipoPesquisa.FLUXO_CONDICIONAL)
            {
                AbrePesquisa(codPesquisa);
            }
            else if (modelo.IdfTipoModeloPesquisa == EN_TipoPesquisa.LISTA_PERGUNTAS)
            {
                AbrePerguntas(codPesquisa);
            }

        }

        //método para abrir a tela de lista de perguntas
        private void AbrePerguntas(string codPesquisa)
        {
            Intent i = new Intent(this, typeof(ACS_PerguntasPesquisa));
            // The question list screen receives the execution screen's extra keys, and its result
            // is read back with the same survey-code key.
            i.PutExtra(ACS_PesquisaExecucao.INTENT_E_COD_AMOSTRA, _amostraControle.Codigo);
            i.PutExtra(ACS_PesquisaExecucao.INTENT_E_COD_ROTEIRO, _roteiroControle.Codigo);
            i.PutExtra(ACS_PesquisaExecucao.INTENT_ES_COD_PESQUISA, codPesquisa);
            StartActivityForResult(i, (int)EN_RequestCode.LISTAPERGUNTA);
        }

        //método para abrir a tela de pesquisa na execução
        public void AbrePesquisa(string codPesquisa)
        {
            Intent i = new Intent(this, typeof(ACS_PesquisaExecucao));
            i.PutExtra(ACS_PesquisaExecucao.INTENT_E_COD_AMOSTRA, _amostraControle.Codigo);
            i.PutExtra(ACS_PesquisaExecucao.INTENT_E_COD_ROTEIRO, _roteiroControle.Codigo);
            i.PutExtra(ACS_PesquisaExecucao.INTENT_ES_COD_PESQUISA, codPesquisa);
            StartActivityForResult(i, (int)EN_RequestCode.EXECUCAO);
        }

        //método para excluir motivo de não pesquisa
        private void ExcluiMotivoNaoPesquisa(string codPesquisa, string codMotivo)
        {
            MDS_PesquisaMotivoNaoPesquisa motivo = new MDS_PesquisaMotivoNaoPesquisa(codMotivo);

            // Delete reports the number of rows removed; zero or less counts as failure and the
            // survey is not opened.
            if (motivo.Delete() <= 0)
            {
                Ldx_AlertDialog.Erro("Não foi possível excluir o motivo de não pesquisa!", this, null, true);
                return;
            }

            // After the reason is gone, the same type dispatch as ValidaAbrePesquisa opens the
            // survey.
            MDS_Pesquisa modelo = new MDS_Pesquisa(codPesquisa);
            if (modelo.IdfTipoModeloPesquisa == EN_TipoPesquisa.FLUXO_CONDICIONAL)
            {
                AbrePesquisa(codPesquisa);
            }
            else if (modelo.IdfTipoModeloPesquisa == EN_TipoPesquisa.LISTA_PERGUNTAS)
            {
                AbrePerguntas(codPesquisa);
            }
        }

        public void AbreMotivoNaoPesquisa(string codPesquisa)
        {
            //Impede de salvar o motivo de não pesquisa caso tenha sido marcado como respondida ou cancelada
            if (_amostraControle.VerificaPesquisaExecutada(codPesquisa, _roteiroControle.Codigo))
            {
                // A survey that was started or finished cannot get a reason for not surveying.
                Ldx_AlertDialog.Alerta("Esta pesquisa foi iniciada ou finalizada!\nNão é permitido informar motivo de não pesquisa.", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            Intent i = new Intent(this, typeof(ACS_PesquisaMotivoNaoPesquisa));
            i.PutExtra(ACS_PesquisaMotivoNaoPesquisa.INTENT_E_COD_AMOSTRA, _amostraControle.Codigo);
            i.PutExtra(ACS_PesquisaMotivoNaoPesquisa.INTENT_E_COD_ROTEIRO, _roteiroControle.Codigo);
            i.PutExtra(ACS_PesquisaMotivoNaoPesquisa.INTENT_ES_COD_PESQUISA, codPesquisa);
            StartActivityForResult(i, (int)EN_RequestCode.MOTIVO);
        }

        public void AbreResumo(string codPesquisa)
        {
            // No ID is set, and the result goes to OnPosPostExecuteAsyncTaskResumo; the parameter
            // order (survey, route, sample) is what GeraResumoPesquisa reads.
            new AST_Generica()
            {
                ExibeProgressDialog = true,
                Context = this,
                OnPosPostExecute = OnPosPostExecuteAsyncTaskResumo,
                MetodoExecucao = GeraResumoPesquisa
            }.Execute(new object[] { codPesquisa, _roteiroControle.Codigo, _amostraControle.Codigo });

        }

        private object GeraResumoPesquisa(object[] param)
        {
            // The summary is always written to the same file name in the temp directory.
            string arquivoHtml = MDN_Diretorios.DirTemp + "/pesquisa.html";
            string strHtml = string.Empty;

            strHtml = new MDS_Pesquisa(param[0].ToString()).GeraResumoPesquisa(param[1].ToString(), param[2].ToString());
            // An empty summary or a failed write both return an empty string instead of a path.
            if (string.IsNullOrEmpty(strHtml))
            {
                return string.Empty;
            }

            // The charset meta tag makes the viewer read the file as UTF-8 so accented text
            // displays correctly.
            strHtml = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />" + strHtml;
            if (!Ldx_File.Escreve(arquivoHtml, strHtml, false))
            {
                return string.Empty;
            }

            return arquivoHtml;
        }

        public void OnPosPostExecuteAsyncTaskResumo(int idAsyncTask, object result)
        {
            // Opens the generic HTML screen on the file path returned by GeraResumoPesquisa.
            Intent i = new Intent(this, typeof(ACN_Html));
            i.PutExtra(ACN_Html.INTENT_E_TITULO, "Resumo da Pesquisa");
            i.PutExtra(ACN_Html.INTENT_E_ARQUIVO, result.ToString());
            this.StartActivity(i);
        }

        public void ExcluirPesquisa(string codPesquisa)
        {
            // The survey is loaded only to show its description in the question; nothing is
            // deleted unless the user confirms.
            MDS_Pesquisa pesquisa = new MDS_Pesquisa(codPesquisa);

            Ldx_AlertDialog.Confirmar("Deseja realmente excluir a pesquisa '" + pesquisa.Descricao + "'?", this, delegate
            {
                ExcluirPesquisa(pesquisa);
            });
        }

        public void ExcluirPesquisa(MDS_Pesquisa pesquisa)
        {
            //verifica existencia de resposta de pesquisa nao pesquisada para a pesquisa relacionada
            MDS_PesquisaMotivoNaoPesquisa motivo = new MDS_PesquisaMotivoNaoPesquisa(pesquisa.Codigo, _roteiroControle.Codigo, _amostraControle.Codigo);
            // Checks run in order: a recorded reason blocks deletion, then a survey with no
            // answered question has nothing to delete.
            if (!motivo.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Esta pesquisa possui motivo de não pesquisa!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            //verifica se existem respostas registradas
            if (!(pesquisa.ExistePerguntaRespondida(_roteiroControle.Codigo, _amostraControle.Codigo)))
            {
                Ldx_AlertDialog.Alerta("Esta pesquisa ainda não foi realizada!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            // Conditional flow surveys remove their answers through ExcluirRespostasSequentes
            // starting at 0, question list surveys through ExcluirRespostas; a failure in either
            // keeps the row's state unchanged.
            if (pesquisa.IdfTipoModeloPesquisa == EN_TipoPesquisa.FLUXO_CONDICIONAL &&
                !pesquisa.ExcluirRespostasSequentes(0, _roteiroControle.Codigo, _amostraControle.Codigo))
            {
                Ldx_AlertDialog.Erro("Não foi possível excluir as respostas da pesquisa!", this, null, true);
                return;
            }

            else if (pesquisa.IdfTipoModeloPesquisa == EN_TipoPesquisa.LISTA_PERGUNTAS &&
                !pesquisa.ExcluirRespostas(_roteiroControle.Codigo, _amostraControle.Codigo))
            {
                Ldx_AlertDialog.Erro("Não foi possível excluir as respostas da pesquisa!", this, null, true);
                return;
            }

            // The row is set back to "0" in the loaded table, so it shows red without a new query.
            AtualizaStatusPesquisa("0", pesquisa.Codigo);
            ShowToast("Pesquisa excluída com sucesso!", ToastLength.Short);
        }

        private void AtualizaStatusPesquisa(string status, string codPesquisa)
        {
            // Only rows present in the current table are updated, so a survey hidden by the active
            // filter is not changed; NotifyDataSetChanged redraws the rows through Customize with
            // the new state.
            if (_DTPESQ.Locate("CDPESQ = '" + codPesquisa + "'"))
            {
                _DTPESQ.Edit();
                _DTPESQ.FieldByName("IDFRESP").AsString = status;
                _DTPESQ.Post();
                ((Ldx_ListAdapter)ltv_pesquisas.Adapter).NotifyDataSetChanged();
            }
        }

        #endregion

        #region Processa onActivityResult

        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Request codes not listed here are ignored.
            if (requestCode == (int)EN_RequestCode.EXECUCAO)
                ProcessaOnActivityResultExecucao(resultCode, data);

            else if (requestCode == (int)EN_RequestCode.MOTIVO)
                ProcessaOnActivityResultMotivo(resultCode, data);

            else if (requestCode == (int)EN_RequestCode.LISTAPERGUNTA)
                ProcessaOnActivityResultListaPerguntas(resultCode, data);

            else if (requestCode == (int)EN_RequestCode.LEGENDA_CORES)
                ProcessaOnActivityResultLegenda(resultCode, data);
        }

        private void ProcessaOnActivityResultExecucao(Result resultCode, Intent data)
        {
            // The survey code comes back in the result intent; Ok marks the row "1", any other
            // result, including cancel, marks it "0".
            MDS_Pesquisa modelo = new MDS_Pesquisa(data.GetStringExtra(ACS_PesquisaExecucao.INTENT_ES_COD_PESQUISA));

            if (resultCode == Result.Ok)
                AtualizaStatusPesquisa("1", modelo.Codigo);
            else
                AtualizaStatusPesquisa("0", modelo.Codigo);
        }

        private void ProcessaOnActivityResultListaPerguntas(Result resultCode, Intent data)
        {
            // Same rule as the execution screen: Ok gives "1", anything else "0".
            MDS_Pesquisa modelo = new MDS_Pesquisa(data.GetStringExtra(ACS_PesquisaExecucao.INTENT_ES_COD_PESQUISA));
            if (resultCode == Result.Ok)
                AtualizaStatusPesquisa("1", modelo.Codigo);
            else
                AtualizaStatusPesquisa("0", modelo.Codigo);
        }

        private void ProcessaOnActivityResultMotivo(Result resultCode, Intent data)
        {
            // A cancelled reason screen leaves the row as it was.
            if (resultCode == Result.Canceled)
                return;

            MDS_Pesquisa modelo = new MDS_Pesquisa(data.GetStringExtra(ACS_PesquisaMotivoNaoPesquisa.INTENT_ES_COD_PESQUISA));

            // Ok records the reason as state "3"; FirstUser sets the row back to "0"; any other
            // code changes nothing.
            if (resultCode == Result.Ok)
                AtualizaStatusPesquisa("3", modelo.Codigo);
            else if (resultCode == Result.FirstUser)
                AtualizaStatusPesquisa("0", modelo.Codigo);
        }

        private void ProcessaOnActivityResultLegenda(Result resultCode, Intent data)
        {
            if (resultCode == Result.Canceled)
                return;

            // The legend's chosen option defaults to 0 when the extra is missing and re-runs the
            // query as a filter, replacing the current list.
            int codOpcao = data.GetIntExtra(ACS_PesquisaLegenda.INTENT_S_IDF_OPCAO, 0);
            SelecionaPesquisas((int)EN_IdAsyncTask.FILTRO_PESQUISAS, codOpcao);
        }

        #endregion
    }
}
