/*
 * Shows the question list of one survey sample and lets the user open a question, filter the list
 * by a colour legend, finish the survey or cancel it. OnCreate checks that the survey and sample
 * codes from the intent load, builds the layout, then starts an AST_Generica task whose worker
 * re-reads the questions and optionally filters them. The task's callback stores the table in
 * _DTPER and rebuilds the adapter, and Customize colours each card from that same table. Every
 * return from a child activity reloads the list. Finishing or cancelling writes the survey status
 * first and only then returns the survey code to the caller.
 */
using System;
using System.Landix;

using Android.Runtime;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Modelo;
using Persistencia;
using Android.Database;
using DORTATIX;

namespace DORTATIX.Visao
{
    [Activity(Label = "Perguntas", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class ACS_PerguntasPesquisa : global::Visao.ACN_Base
    {
        //Intents
        public const string INTENT_E_COD_AMOSTRA    = "com.landix.flex.ACS_PesquisaExecucao.INTENT_E_COD_AMOSTRA";
        public const string INTENT_E_COD_ROTEIRO    = "com.landix.flex.ACS_PesquisaExecucao.INTENT_E_COD_ROTEIRO";
        public const string INTENT_ES_COD_PESQUISA  = "com.landix.flex.ACS_PesquisaExecucao.INTENT_ES_COD_PESQUISA";
        public const string INTENT_ES_COD_PERGUNTA  = "com.landix.flex.ACS_PesquisaExecucao.INTENT_ES_COD_PERGUNTA";

        //Constantes
        private enum EN_IdAsyncTask
        {
            BUSCA_PERGUNTAS,
            FILTRO_PERGUNTAS
        }

        /// <summary>
        /// LEGENDA_CORES is 1, so it differs from the request code 0 used for questions, and
        /// ProcessaActivityResult can tell the two returns apart.
        /// </summary>
        private enum EN_RequestCode
        {
            LEGENDA_CORES=1
        }

        private ListView ltv_perguntas;
        private TextView txv_listaVazia;

        MDS_Pesquisa _pesquisa;
        MDS_PesquisaAmostra _amostraControle;

        string _codRoteiro;

        /// <summary>
        /// Table last produced by the task, shared by the adapter and Customize; with a filter
        /// active it holds only the filtered rows.
        /// </summary>
        Ldx_DbDataTable _DTPER;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        /// <summary>
        /// Takes the CDPER value of the tapped row from the adapter and opens that question.
        /// </summary>
        public void ltv_perguntas_Click(object sender, AdapterView.ItemClickEventArgs args)
        {
            AbrePergunta(((Ldx_ListAdapter)ltv_perguntas.Adapter).GetColumnValue(args.Position, "CDPER"));
        }

        /// <summary>
        /// The back key opens the options panel instead of finishing, so the user leaves only
        /// through the executed or cancel menu items.
        /// </summary>
        public override void OnBackPressed()
        {
            Window.OpenPanel(0, null);
        }

        /// <summary>
        /// Inflates only when the menu is still empty, because the popup path inflates the same
        /// resource and then calls this method on the popup menu; without the check its items would
        /// be added twice.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (!menu.HasVisibleItems)
            {
                MenuInflater.Inflate(Resource.Menu.menu_b_executar_fim, menu);
            }
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            MenuCliqueItem(item.ItemId);
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Both loads must succeed before any view exists. On failure the alert's callback returns
        /// Canceled, and the method stops before the layout is set. Building the layout has to come
        /// before looking up the legend button and the toolbar title, because those views come from
        /// that layout.
        /// </summary>
        private void IniciaActivity()
        {
            this._pesquisa = new MDS_Pesquisa(Intent.GetStringExtra(INTENT_ES_COD_PESQUISA));
            if (this._pesquisa.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados da pesquisa!", this, delegate { FinalizaPesquisaCancel(); }, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            this._amostraControle = new MDS_PesquisaAmostra(Intent.GetStringExtra(INTENT_E_COD_AMOSTRA));
            if (this._amostraControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados da amostra!", this, delegate { FinalizaPesquisaCancel(); }, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            this._codRoteiro = Intent.GetStringExtra(INTENT_E_COD_ROTEIRO);

            CarregaComponentesVisuais();

            GetImageButton(Resource.Id.imb_legenda).Visibility = ViewStates.Visible;
            
            GetTextView(Resource.Id.txv_tituloToolBar).Text = "Perguntas Pesquisa";
            SelecionaPerguntas(0, 0);
        }

        /// <summary>
        /// Builds a new task on each call, with the worker overload below and
        /// OnPosPostExecuteAsyncTask as its callback, and passes { _pesquisa, state }.
        /// BUSCA_PERGUNTAS always sends state 0 (no filter). FILTRO_PERGUNTAS sends the legend
        /// option. Any other id builds the task but never executes it.
        /// </summary>
        private void SelecionaPerguntas(int idAsyncTask, int codEstado)
        {
            var asyncTask = new AST_Generica();
            asyncTask.Context = this;
            asyncTask.ExibeProgressDialog = true;
            asyncTask.MetodoExecucao = SelecionaPerguntas;
            asyncTask.OnPosPostExecute = OnPosPostExecuteAsyncTask;

            if (idAsyncTask == (int)EN_IdAsyncTask.BUSCA_PERGUNTAS)
            {
                asyncTask.Execute(new object[] { _pesquisa, 0 });
                return;
            }

            if (idAsyncTask == (int)EN_IdAsyncTask.FILTRO_PERGUNTAS)
            {
                asyncTask.Execute(new object[] { _pesquisa, codEstado });
                return;
            }
        }

        /// <summary>
        /// The state arrives as an object and is parsed from its text. The full list is read with
        /// the sample and route codes taken from the intent again, not from the fields. Example:
        /// state 2 keeps only rows with IDFRESP 0. States 1 and 3 filter on IDFRESP 1 and IDOBG 1.
        /// Any other value, including 0, leaves the list unfiltered.
        /// </summary>
        private object SelecionaPerguntas(object[] param)
        {
            var codEstado = int.Parse(param[1].ToString());
            Ldx_DbDataTable DTPER = ((MDS_Pesquisa)param[0]).SelecionaListaPerguntas(this.Intent.GetStringExtra(INTENT_E_COD_AMOSTRA), this.Intent.GetStringExtra(INTENT_E_COD_ROTEIRO));

            if (codEstado == 1)
            {
                DTPER.Filter("IDFRESP = 1");
            }
            else if (codEstado == 2)
            {
                DTPER.Filter("IDFRESP = 0");
            }
            else if (codEstado == 3)
            {
                DTPER.Filter("IDOBG = 1");
            }
            return DTPER;
        }

        private void MenuCliqueItem(int itemId)
        {

            // Handles both the options panel and the popup menu; item ids other than the two below
            // are ignored.
            switch (itemId)
            {
                case Resource.Id.mni_executado:
                    FinalizaPesquisaSucesso();
                    break;

                case Resource.Id.mni_cancelar:
                    CancelaPesquisa();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Replaces _DTPER with the result. With a filter active, the table holds only the filtered
        /// rows; ValidaFinalizarPesquisa reads the full list itself.
        /// </summary>
        public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result)
        {
            _DTPER = (Ldx_DbDataTable)result;
            CarregaListaPerguntas();
        }

        /// <summary>
        /// A new adapter is made on each load, bound to _DTPER. Only DSPER is mapped to a view, and
        /// the rest of each card comes from Customize. The empty-list text is shown when the table
        /// has zero records.
        /// </summary>
        private void CarregaListaPerguntas()
        {
            this.ltv_perguntas.Adapter = new Ldx_ListAdapter(this, Resource.Layout.layout_card_pesquisa_perguntas, this._DTPER);
            ((Ldx_ListAdapter)this.ltv_perguntas.Adapter).AddCampoLista("DSPER", Resource.Id.txv_textoPergunta, false);
            ((Ldx_ListAdapter)this.ltv_perguntas.Adapter).Customize = Customize;

            ExibeOcultaListaVazia(this.ltv_perguntas, this.txv_listaVazia, this._DTPER.RecordCount <= 0);
        }


        //Parâmetro para verificar se a pergunta foi respondida e alterar a cor
        public void Customize(View view, Ldx_DbDataTable dataTable, int position)
        {
            // Moves _DTPER's cursor to the row being drawn, so the FieldByName reads below are for
            // that card.
            this._DTPER.Position = position;

            bool blnRespValida = this._DTPER.FieldByName("IDFRESP").AsString == "1";
            bool blnRespInvalida = this._DTPER.FieldByName("IDFRESP").AsString == "0";

            bool blnIdfObrigatorio = this._DTPER.FieldByName("IDOBG").AsString == "1";

            // IDFRESP "1" paints the side bar green and "0" paints it red; any other value leaves
            // the bar's colour as it is.
            if (blnRespValida)
            {
                Color corCartao = Color.Rgb(00, 113, 00);//Verde
                view.FindViewById<View>(Resource.Id.vie_barraLateral).SetBackgroundColor(corCartao);
            }
            else if (blnRespInvalida)
            {
                Color corCartao = Color.Rgb(193, 00, 00);//Vermelho
                view.FindViewById<View>(Resource.Id.vie_barraLateral).SetBackgroundColor(corCartao);
            }

            // The mandatory icon is shown only for IDOBG "1" and removed from the layout (Gone)
            // otherwise.
            if (blnIdfObrigatorio)
            {
                view.FindViewById<ImageView>(Resource.Id.imv_obrigatoria).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.imv_obrigatoria).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Sets the layout, then finds and wires the list, the legend button and the menu button,
        /// and stores the list and the empty-list text in fields for later loads.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.layout_perguntas_pesquisa);

            this.ltv_perguntas = this.GetListView(Resource.Id.ltv_listaPerguntas);
            this.ltv_perguntas.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(this.ltv_perguntas_Click);

            this.GetImageButton(Resource.Id.imb_legenda).Click += delegate
            {
                AbreLegenda();
            };

            this.txv_listaVazia = this.GetTextView(Resource.Id.txv_listaVazia);

            this.GetImageButton(Resource.Id.imb_menuItem).Visibility = ViewStates.Visible;
            this.GetImageButton(Resource.Id.imb_menuItem).Click += delegate
            {
                // On newer SDKs a popup menu anchored to the button is used. Its clicks go through
                // MenuCliqueItem, the same path as the options menu.
                if ((int)Build.VERSION.SdkInt >= 11) //HONEYCOMB
                {
                    PopupMenu popup = new PopupMenu(this, this.GetImageButton(Resource.Id.imb_menuItem));
                    popup.MenuInflater.Inflate(Resource.Menu.menu_b_executar_fim, popup.Menu);
                    this.OnCreateOptionsMenu(popup.Menu);
                    popup.MenuItemClick += delegate(object s1, PopupMenu.MenuItemClickEventArgs arg1)
                    {
                        MenuCliqueItem(arg1.Item.ItemId);
                    };
                    popup.Show();
                }
                else
                {
                    Window.OpenPanel(0, null);
                }
            };

            // Registers the two views with the base class's disposable list.
            this.AddDisposable(this.ltv_perguntas);
            this.AddDisposable(this.txv_listaVazia);   
        }

        /// <summary>
        /// Opens the legend for a result. The integer option it returns, under INTENT_S_IDF_OPCAO,
        /// becomes the filter state in ProcessaActivityResult.
        /// </summary>
        private void AbreLegenda()
        {
            var activity = new Intent(this, typeof(global::Visao.ACS_PesquisaLegenda));
            activity.PutExtra("com.landix.flex.ACS_PesquisaLegenda.INTENT_S_IDF_ESTADO", 2);
            this.StartActivityForResult(activity, (int)EN_RequestCode.LEGENDA_CORES);
        }

        /// <summary>
        /// Forwards the three codes this activity received plus the chosen question code. Request
        /// code 0 means the list reloads unfiltered when the question screen returns.
        /// </summary>
        private void AbrePergunta(string codPergunta)
        {
            var activity = new Intent(this, typeof(global::Visao.ACS_PesquisaExecucao));
            activity.PutExtra(ACS_PerguntasPesquisa.INTENT_E_COD_AMOSTRA, this.Intent.GetStringExtra(ACS_PerguntasPesquisa.INTENT_E_COD_AMOSTRA));
            activity.PutExtra(ACS_PerguntasPesquisa.INTENT_E_COD_ROTEIRO, this.Intent.GetStringExtra(ACS_PerguntasPesquisa.INTENT_E_COD_ROTEIRO));
            activity.PutExtra(ACS_PerguntasPesquisa.INTENT_ES_COD_PESQUISA, this.Intent.GetStringExtra(ACS_PerguntasPesquisa.INTENT_ES_COD_PESQUISA));
            activity.PutExtra(ACS_PerguntasPesquisa.INTENT_ES_COD_PERGUNTA, codPergunta);
            this.StartActivityForResult(activity, 0);
        }

        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // A legend return that was not cancelled reloads with the chosen option as filter.
            // Every other return, including a cancelled legend, reloads the full list and drops
            // any active filter.
            if (requestCode == (int)EN_RequestCode.LEGENDA_CORES && resultCode != Result.Canceled)
            {
                SelecionaPerguntas((int)EN_IdAsyncTask.FILTRO_PERGUNTAS, data.GetIntExtra("com.landix.flex.ACS_PesquisaLegenda.INTENT_S_IDF_OPCAO", 0));
                return;
            }

           SelecionaPerguntas((int)EN_IdAsyncTask.BUSCA_PERGUNTAS, 0);
        }

        /// <summary>
        /// When the cancel write fails, the user stays on the list with a cancelable alert; the
        /// activity finishes only after a successful cancel.
        /// </summary>
        private void CancelaPesquisa()
        {
            if (!_pesquisa.Cancelar(this._codRoteiro, this._amostraControle.Codigo))
            {
                Ldx_AlertDialog.Alerta("Não foi possível cancelar a pesquisa!", this, null, true, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            FinalizaPesquisaCancel();
        }

        /// <summary>
        /// Returns the survey code with Canceled. It is also used when the survey or sample failed
        /// to load.
        /// </summary>
        private void FinalizaPesquisaCancel()
        {
            Intent returnIntent = new Intent();
            returnIntent.PutExtra(INTENT_ES_COD_PESQUISA, this._pesquisa.Codigo);
            this.SetResult(Result.Canceled, returnIntent);

            this.Finish();
        }

        /// <summary>
        /// Order matters here: mandatory answers are checked before the finished status is written,
        /// and Ok is set only after that write succeeds. Either failure shows an alert and keeps
        /// the activity open.
        /// </summary>
        private void FinalizaPesquisaSucesso()
        {
            if(!ValidaFinalizarPesquisa())
            {
                Ldx_AlertDialog.Alerta("Existem perguntas obrigatórias não respondidas!", this, null, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            if (!_pesquisa.AtualizaStatusFinalizada(true, this._codRoteiro, this._amostraControle.Codigo))
            {
                Ldx_AlertDialog.Alerta("Não foi possível atualizar o status de finalização da pesquisa!", this, null, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            Intent returnIntent = new Intent();
            returnIntent.PutExtra(INTENT_ES_COD_PESQUISA, this._pesquisa.Codigo);
            this.SetResult(Result.Ok, returnIntent);

            this.Finish();
        }

        private bool ValidaFinalizarPesquisa()
        {
            // False when at least one question of the survey is mandatory and has IDFRESP 0.
            Ldx_DbDataTable DTPER = _pesquisa.SelecionaListaPerguntas(this.Intent.GetStringExtra(INTENT_E_COD_AMOSTRA), this.Intent.GetStringExtra(INTENT_E_COD_ROTEIRO));
            // The check runs on a fresh full list, so a filter applied to _DTPER does not hide
            // unanswered mandatory questions.
            if (DTPER.Search("IDOBG = 1 AND IDFRESP = 0"))
                return false;

            return true;
        }
    }
}
