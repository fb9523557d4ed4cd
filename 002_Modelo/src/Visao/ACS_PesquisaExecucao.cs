/*
 * Runs one survey for one sample and route as an Android screen. It shows one question at a time
 * with the input widget that fits the question's data type, checks and saves the answer, and moves
 * forward or back. Survey, sample and route are loaded once at start, while the question and
 * answer objects are rebuilt for every question shown. In the conditional-flow model the answer
 * picks the next question, and changing a saved answer that has flows deletes the later answers.
 * In the question-list model, going back offers to save. The caller gets Ok or Canceled back, with
 * the survey code as an extra.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using Android.Text;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled, so the activity is not
    /// recreated on those changes and the state held in the fields below stays as it is. The
    /// keyboard starts hidden and the layout resizes when it opens.
    /// </summary>
    [Android.App.Activity (Label = "Pesquisa", WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize, ConfigurationChanges=Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ACS_PesquisaExecucao : ACN_Base
    {
        #region declaração intents
        /// <summary>
        /// Sample code, read from the starting intent in IniciaActivity.
        /// </summary>
        public const String INTENT_E_COD_AMOSTRA = "com.landix.flex.ACS_PesquisaExecucao.INTENT_E_COD_AMOSTRA";
        /// <summary>
        /// Route code, read at start and passed to every save, cancel and navigation call.
        /// </summary>
        public const String INTENT_E_COD_ROTEIRO = "com.landix.flex.ACS_PesquisaExecucao.INTENT_E_COD_ROTEIRO";
        /// <summary>
        /// Read at start to load the survey, and written back into the result intent by both
        /// finishing methods.
        /// </summary>
        public const String INTENT_ES_COD_PESQUISA = "com.landix.flex.ACS_PesquisaExecucao.INTENT_ES_COD_PESQUISA";
        /// <summary>
        /// Optional question to start on; when blank or missing, the survey's first question is
        /// used.
        /// </summary>
        public const String INTENT_ES_COD_PERGUNTA = "com.landix.flex.ACS_PesquisaExecucao.INTENT_ES_COD_PERGUNTA";
        #endregion

        #region declaração leybus
        /// <summary>
        /// Input containers, one per answer kind; CarregaAmbienteTipoPergunta makes at most one of
        /// them visible for the current question.
        /// </summary>
        private LinearLayout lnl_campoData;
        private LinearLayout lnl_campoHora;
        private LinearLayout lnl_campoDecimal;
        private LinearLayout lnl_campoTexto;
        private LinearLayout lnl_campoLista;
        private LinearLayout lnl_campoSpinner;

        /// <summary>
        /// Set to 24-hour mode in CarregaComponentesVisuais; its hour and minute are compared and
        /// saved as plain integers.
        /// </summary>
        private TimePicker tpc_campoHora;
        private DatePicker dpc_campoData;

        /// <summary>
        /// Shared by DECIMAL and INTEIRO questions; its input filters are replaced every time a
        /// numeric question is loaded.
        /// </summary>
        private EditText edt_campoNumerico;
        private EditText edt_campoTexto;

        private TextView txv_pergunta;
        private TextView txv_listaVazia;

        /// <summary>
        /// Multi-choice list used when a LISTA question allows more than one item; its checked ids
        /// feed _indicesRespostas.
        /// </summary>
        private ListView ltv_listaRespostas;
        /// <summary>
        /// Single-choice list, bound to column CDITLS as value and DSITLS as display text.
        /// </summary>
        private COB_Spinner spn_campoLista;
        #endregion

        #region declaração métodos
        /// <summary>
        /// All setup is done in IniciaActivity, which may end the activity before any layout is
        /// set.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }
        /// <summary>
        /// Chooses between cancelling, saving or just leaving, depending on the survey model and on
        /// whether anything has been answered yet.
        /// </summary>
        public override void OnBackPressed()
        {
            // True when the current question is not the first one, or is the first one but already
            // has a stored answer; only then is there progress worth confirming a cancel for.
            if (_perguntaControle.Codigo != _pesquisaControle.CodPrimeiraPergunta || (_perguntaControle.Codigo == _pesquisaControle.CodPrimeiraPergunta && _respostaControle.IsEmpty == false))
            {
                // Confirming calls CancelaPesquisa; declining passes no handler, so the user stays
                // on the question.
                if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL)
                {
                    Ldx_AlertDialog.Confirmar(
                        "A pesquisa será cancelada!\nDeseja realmente cancelar a pesquisa?",
                        this,
                        delegate(object sender, EventArgs e)
                        {
                            CancelaPesquisa();
                        },
                        null);
                    return;
                }
            }
            // Reached in the list model whatever the position. "Yes" saves through the normal
            // validation path, which ends in the base back handling; "no" leaves without saving.
            if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.LISTA_PERGUNTAS)
            {
                Ldx_AlertDialog.Confirmar(
                    "Deseja salvar esta resposta??",
                    this,
                    delegate(object sender, EventArgs e)
                    {
                        ValidaEdicaoPergunta(true, false);
                    },
                    delegate(object sender1, EventArgs e1) { 
                        base.OnBackPressed();
                    });
                return;
            }
            // For example, a conditional-flow survey still on its first, unanswered question ends
            // as Canceled without calling Cancelar, since nothing was recorded.
            FinalizaPesquisaCancel();
        }
        /// <summary>
        /// _DTLISTA holds the multi-choice items and is owned by this activity, so it is released
        /// here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_DTLISTA != null)
                _DTLISTA.Dispose();
        }
        /// <summary>
        /// Loads the survey, then the sample, then updates the status. Each step depends on the one
        /// before, and any failure shows an alert whose callback finishes the activity as Canceled.
        /// The layout is only built after all three pass.
        /// </summary>
        private void IniciaActivity()
        {
            _pesquisaControle = new MDS_Pesquisa(Intent.GetStringExtra(INTENT_ES_COD_PESQUISA));
            if (_pesquisaControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta(
                    "Não foi possível carregar os dados da pesquisa!",
                    this,
                    delegate(object sender, EventArgs e)
                    {
                        FinalizaPesquisaCancel();
                    },
                    false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            // The sample code is needed by the status update and by every answer query that
            // follows.
            _amostraControle = new MDS_PesquisaAmostra(Intent.GetStringExtra(INTENT_E_COD_AMOSTRA));
            if (_amostraControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta(
                    "Não foi possível carregar os dados da amostra!",
                    this,
                    delegate(object sender, EventArgs e)
                    {
                        FinalizaPesquisaCancel();
                    },
                    false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            _codRoteiro = Intent.GetStringExtra(INTENT_E_COD_ROTEIRO);
            // Calls the status update with false; FinalizaPesquisaSucesso calls the same method
            // with true once a conditional-flow survey reaches its end.
            if (!_pesquisaControle.AtualizaStatusFinalizada(false, _codRoteiro, _amostraControle.Codigo))
            {
                Ldx_AlertDialog.Alerta(
                    "Não foi possível atualizar o status de finalização da pesquisa!",
                    this,
                    delegate(object sender, EventArgs e)
                    {
                        FinalizaPesquisaCancel();
                    },
                    false, ENN_TipoAlerta.NEGATIVO);
                return;
            }

            // Builds the views before CarregaPergunta runs, because loading a question writes into
            // them.
            CarregaComponentesVisuais();
            GetTextView(Resource.Id.txv_contratoFicha).Text = _amostraControle.Descricao;
            GetTextView(Resource.Id.txv_pesquisaDescricao).Text = _pesquisaControle.Descricao;

            // Lets the caller resume at a given question; otherwise the survey starts at its first
            // question.
            String codPergunta = String.IsNullOrWhiteSpace(Intent.GetStringExtra(INTENT_ES_COD_PERGUNTA)) ? _pesquisaControle.CodPrimeiraPergunta : Intent.GetStringExtra(INTENT_ES_COD_PERGUNTA);
            CarregaPergunta(codPergunta);
        }
        /// <summary>
        /// Inflates the layout, caches the views, wires the three buttons and registers the views
        /// with the base class through AddDisposable.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACS_PesquisaExecucao);

            lnl_campoData = GetLinearLayout(Resource.Id.lnl_pesquisaCampoData);
            lnl_campoTexto = GetLinearLayout(Resource.Id.lnl_pesquisaCampoTexto);
            lnl_campoLista = GetLinearLayout(Resource.Id.lnl_pesquisaCampoLista);
            lnl_campoSpinner = GetLinearLayout(Resource.Id.lnl_pesquisaCampoSpinner);
            lnl_campoHora = GetLinearLayout(Resource.Id.lnl_pesquisaCampoHora);
            lnl_campoDecimal = GetLinearLayout(Resource.Id.lnl_pesquisaCampoDecimal);

            spn_campoLista = GetCobSpinner(Resource.Id.cbo_campoLista);
            ltv_listaRespostas = GetListView(Resource.Id.ltv_pesquisaListaRespostas);
            tpc_campoHora = GetTimePicker(Resource.Id.tpc_pesquisaCampoHora);
            tpc_campoHora.SetIs24HourView(Java.Lang.Boolean.True);
            dpc_campoData = GetDatePicker(Resource.Id.dpc_pesquisaCampoData);
            edt_campoNumerico = GetEditText(Resource.Id.edt_pesquisaCampoDecimal);
            edt_campoTexto = GetEditText(Resource.Id.edt_pesquisaCampoTexto);
            txv_pergunta = GetTextView(Resource.Id.txv_campoPergunta);
            txv_listaVazia = GetTextView(Resource.Id.txv_listaVazia);

            // "Forward" always goes through validation, and through the flow-change check when
            // that applies, before the next question is loaded.
            GetImageButton(Resource.Id.ibt_pesquisaAvancar).Click += delegate(object sender, EventArgs e)
            {
                ValidaEdicaoPergunta(false, false);
            };
            // In the conditional-flow model "back" moves to the previous question without saving;
            // in the list model it saves first and then moves back. Other models do nothing.
            GetImageButton(Resource.Id.ibt_pesquisaVoltar).Click += delegate(object sender, EventArgs e)
            {
                if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL)
                    CarregaPerguntaAnterior();
                else if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.LISTA_PERGUNTAS)
                {
                    ValidaEdicaoPergunta(false, true);
                }
            };
            // Builds the summary in the background; see AbreResumo.
            GetImageButton(Resource.Id.ibt_pesquisaResumo).Click += delegate(object sender, EventArgs e)
            {
                AbreResumo();
            };

            AddDisposable(lnl_campoData);
            AddDisposable(lnl_campoTexto);
            AddDisposable(lnl_campoLista);
            AddDisposable(lnl_campoSpinner);
            AddDisposable(lnl_campoHora);
            AddDisposable(lnl_campoDecimal);
            AddDisposable(tpc_campoHora);
            AddDisposable(dpc_campoData);
            AddDisposable(edt_campoNumerico);
            AddDisposable(edt_campoTexto);
            AddDisposable(txv_pergunta);
            AddDisposable(spn_campoLista);
            AddDisposable(txv_listaVazia);
            AddDisposable(spn_campoLista);
        }
        /// <summary>
        /// Replaces the question and answer objects for the given code. The answer object is looked
        /// up by question, survey, sample and route, so a saved answer comes back filled (IsEmpty
        /// false).
        /// </summary>
        private void CarregaPergunta(String codPergunta)
        {
            _perguntaControle = new MDS_PesquisaPergunta(codPergunta);
            _respostaControle = new MDS_PesquisaResposta(codPergunta, _pesquisaControle.Codigo, _amostraControle.Codigo, _codRoteiro);
            // A new conditional-flow answer gets a freshly generated sequence number, while a
            // saved one keeps its stored number. In the list model the sequence is always the
            // question's NumOrdem.
            if (_respostaControle.IsEmpty && _pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL)
                _respostaControle.GeraNumeroSequencia();
            else if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.LISTA_PERGUNTAS)
                _respostaControle.NumSequencia = _respostaControle.Pergunta.NumOrdem;

            CarregaAmbienteTipoPergunta();

            // Label numbering differs by model: conditional flow shows the sequence number as is,
            // while the list model adds one, so NumOrdem 0 shows as "1 - ...".
            if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL)
                txv_pergunta.Text = _respostaControle.NumSequencia + " - " + _perguntaControle.Descricao;
            else
                txv_pergunta.Text = (_respostaControle.NumSequencia + 1) + " - " + _perguntaControle.Descricao;
        }
        /// <summary>
        /// Fills the spinner with this question's list items; the selected value is the CDITLS code
        /// stored in the answer.
        /// </summary>
        private void CarregaSpinnerCampoLista()
        {
            spn_campoLista.ConfiguraSpinner(this, Resource.Layout.cbo_itemSpinner, Resource.Layout.cbo_itemDropDown, _respostaControle.SelecionaItensListaRespostas(false));
            spn_campoLista.SetValueColumn("CDITLS");
            spn_campoLista.SetDisplayColumn("DSITLS");
        }
        /// <summary>
        /// Rebuilds the multi-choice list from a new table. The old table is released first,
        /// because the field holds only one.
        /// </summary>
        private void CarregaListViewCampoLista()
        {
            if (_DTLISTA != null)
                _DTLISTA.Dispose();

            _DTLISTA = _respostaControle.SelecionaItensListaRespostas(false);
            // The adapter is built from _DTLISTA itself, so a row position in the list matches the
            // table's Position. ConfirmarResposta relies on this when it reads CDITLS.
            ltv_listaRespostas.Adapter = new Ldx_ListAdapter(this, Resource.Layout.ltv_listRespostas, _DTLISTA);
            ((Ldx_ListAdapter)ltv_listaRespostas.Adapter).AddCampoLista("DSITLS", Resource.Id.txv_listaResposta, false);
            // Shows the empty-list text instead of the list when the table has no rows.
            ExibeOcultaListaVazia(ltv_listaRespostas, txv_listaVazia, _DTLISTA.RecordCount <= 0);

            // Walks every row and checks those whose IDRESP is "1", so answers saved before appear
            // as already selected.
            if (_DTLISTA.First())
                do
                {
                    if (_DTLISTA.FieldByName("IDRESP").AsString == "1")
                        ltv_listaRespostas.SetItemChecked(_DTLISTA.Position, true);
                } while (_DTLISTA.Next());
        }
        /// <summary>
        /// Shows the container for the question's data type, hides the others and fills the widget
        /// with the saved answer, or with a default when there is none. An unknown type hides every
        /// container.
        /// </summary>
        private void CarregaAmbienteTipoPergunta()
        {
            if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.DATA)
            {
                lnl_campoData.Visibility = ViewStates.Visible;
                lnl_campoTexto.Visibility = ViewStates.Gone;
                lnl_campoLista.Visibility = ViewStates.Gone;
                lnl_campoSpinner.Visibility = ViewStates.Gone;
                lnl_campoHora.Visibility = ViewStates.Gone;
                lnl_campoDecimal.Visibility = ViewStates.Gone;

                // A new date answer defaults to today; a saved one shows only its date part.
                if (_respostaControle.IsEmpty)
                    dpc_campoData.DateTime = DateTime.Now;
                else
                    dpc_campoData.DateTime = _respostaControle.VlrRespostaDataHora.Date;
            }
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.DECIMAL)
            {
                lnl_campoData.Visibility = ViewStates.Gone;
                lnl_campoTexto.Visibility = ViewStates.Gone;
                lnl_campoLista.Visibility = ViewStates.Gone;
                lnl_campoSpinner.Visibility = ViewStates.Gone;
                lnl_campoHora.Visibility = ViewStates.Gone;
                lnl_campoDecimal.Visibility = ViewStates.Visible;
                // Limits input to a signed decimal using the question's TamanhoResposta and
                // PrecisaoResposta.
                edt_campoNumerico.SetFilters(Ldx_InputFilter.DecinalComSinal(edt_campoNumerico, _perguntaControle.TamanhoResposta, _perguntaControle.PrecisaoResposta, "0"));

                if (_respostaControle.IsEmpty)
                    edt_campoNumerico.Text = "";
                else
                    edt_campoNumerico.Text = new Ldx_Object(_respostaControle.VlrRespostaNumerica).DecimalFormat().AsString;
            }
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.HORA)
            {
                lnl_campoData.Visibility = ViewStates.Gone;
                lnl_campoTexto.Visibility = ViewStates.Gone;
                lnl_campoLista.Visibility = ViewStates.Gone;
                lnl_campoSpinner.Visibility = ViewStates.Gone;
                lnl_campoHora.Visibility = ViewStates.Visible;
                lnl_campoDecimal.Visibility = ViewStates.Gone;

                // A new time answer defaults to the current hour and minute.
                if (_respostaControle.IsEmpty)
                {
                    tpc_campoHora.CurrentHour = new Java.Lang.Integer(DateTime.Now.Hour);
                    tpc_campoHora.CurrentMinute = new Java.Lang.Integer(DateTime.Now.Minute);
                }
                else
                {
                    tpc_campoHora.CurrentHour = new Java.Lang.Integer(_respostaControle.VlrRespostaDataHora.Hour);
                    tpc_campoHora.CurrentMinute = new Java.Lang.Integer(_respostaControle.VlrRespostaDataHora.Minute);
                }
            }
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.INTEIRO)
            {
                lnl_campoData.Visibility = ViewStates.Gone;
                lnl_campoTexto.Visibility = ViewStates.Gone;
                lnl_campoLista.Visibility = ViewStates.Gone;
                lnl_campoSpinner.Visibility = ViewStates.Gone;
                lnl_campoHora.Visibility = ViewStates.Gone;
                lnl_campoDecimal.Visibility = ViewStates.Visible;
                // Same field as DECIMAL, but filtered to signed integers, and a saved value is
                // formatted with zero decimals.
                edt_campoNumerico.SetFilters(Ldx_InputFilter.InteiroComSinal(edt_campoNumerico, _perguntaControle.TamanhoResposta, "0"));

                if (_respostaControle.IsEmpty)
                    edt_campoNumerico.Text = "";
                else
                    edt_campoNumerico.Text = new Ldx_Object(_respostaControle.VlrRespostaNumerica).DecimalFormat(0).AsString;
            }
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.LISTA)
            {
                // lnl_campoLista is left out here because the branch below sets both the list and
                // the spinner.
                lnl_campoData.Visibility = ViewStates.Gone;
                lnl_campoTexto.Visibility = ViewStates.Gone;
                lnl_campoSpinner.Visibility = ViewStates.Gone;
                lnl_campoHora.Visibility = ViewStates.Gone;
                lnl_campoDecimal.Visibility = ViewStates.Gone;

                // NumMaxItens above 1 means several items may be picked, so the checkable list is
                // used; 1 or less uses the spinner.
                if (_perguntaControle.NumMaxItens > 1)
                {
                    lnl_campoLista.Visibility = ViewStates.Visible;
                    lnl_campoSpinner.Visibility = ViewStates.Gone;
                    CarregaListViewCampoLista();
                }
                else
                {
                    lnl_campoSpinner.Visibility = ViewStates.Visible;
                    lnl_campoLista.Visibility = ViewStates.Gone;
                    CarregaSpinnerCampoLista();
                    if (_respostaControle.IsEmpty == false)
                        spn_campoLista.SetSelectedValue(_respostaControle.VlrRespostaLista.Codigo);
                }
            }
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.TEXTO)
            {
                lnl_campoData.Visibility = ViewStates.Gone;
                lnl_campoTexto.Visibility = ViewStates.Visible;
                lnl_campoLista.Visibility = ViewStates.Gone;
                lnl_campoSpinner.Visibility = ViewStates.Gone;
                lnl_campoHora.Visibility = ViewStates.Gone;
                lnl_campoDecimal.Visibility = ViewStates.Gone;
                // Caps typed text at the question's TamanhoResposta characters.
                edt_campoTexto.SetFilters(new List<IInputFilter>() { new InputFilterLengthFilter(_perguntaControle.TamanhoResposta) }.ToArray());

                if (_respostaControle.IsEmpty)
                    edt_campoTexto.Text = "";
                else
                    edt_campoTexto.Text = _respostaControle.VlrRespostaTexto;
            }
            else
            {
                lnl_campoData.Visibility = ViewStates.Gone;
                lnl_campoTexto.Visibility = ViewStates.Gone;
                lnl_campoLista.Visibility = ViewStates.Gone;
                lnl_campoSpinner.Visibility = ViewStates.Gone;
                lnl_campoHora.Visibility = ViewStates.Gone;
                lnl_campoDecimal.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Validates the widget for the current type, copying its value into _respostaControle,
        /// then saves and navigates. backPressed and pergAnterior choose where to go afterward.
        /// </summary>
        private void ConfirmarResposta(bool backPressed, bool pergAnterior)
        {
            Boolean confirm = true;
            if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.TEXTO)
                confirm = confirm && ValidaCarregaRespostaTexto();
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.DECIMAL || _perguntaControle.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                confirm = confirm && ValidaCarregaRespostaDecimal();
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.DATA)
                confirm = confirm && ValidaCarregaRespostaData();
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.HORA)
                confirm = confirm && ValidaCarregaRespostaHora();
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.LISTA)
                confirm = confirm && ValidaCarregaRespostaLista();
            // DataRegistro is stamped and IdfTransmitido cleared on every successful save, whether
            // it is an insert or an update.
            if (confirm == true)
            {
                _respostaControle.DataRegistro = DateTime.Now;
                _respostaControle.IdfTransmitido = false;
                // A multi-choice answer is stored as one row per picked item, so all earlier rows
                // are deleted and each checked item is inserted again.
                if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.LISTA && _perguntaControle.NumMaxItens > 1)
                {
                    if (_respostaControle.Delete() < 0)
                    {
                        Ldx_AlertDialog.Alerta(
                            "Não foi possível excluir as respostas anteriormente dadas!",
                            this, null, true, ENN_TipoAlerta.NEGATIVO);
                        return;
                    }
                    // Each checked id is used directly as a row position in _DTLISTA to read that
                    // item's CDITLS. Every inserted row gets its own new Guid.
                    foreach (long indice in _indicesRespostas)
                    {
                        int ind = (int)indice;
                        _DTLISTA.Position = ind;
                        _respostaControle.Codigo = Guid.NewGuid().ToString();
                        _respostaControle.VlrRespostaLista = new MDS_PesquisaListaItem(_DTLISTA.FieldByName("CDITLS").AsString);
                        if (_respostaControle.Insert() <= 0)
                        {
                            Ldx_AlertDialog.Alerta(
                                "Não foi possível salvar a resposta!",
                                this, null, true, ENN_TipoAlerta.NEGATIVO);
                            return;
                        }
                        _respostaControle.IsEmpty = true;
                    }
                }
                else if (_respostaControle.IsEmpty)
                {
                    _respostaControle.Codigo = Guid.NewGuid().ToString();
                    if (_respostaControle.Insert() <= 0)
                    {
                        Ldx_AlertDialog.Alerta(
                            "Não foi possível salvar a resposta!",
                            this, null, true, ENN_TipoAlerta.NEGATIVO);
                        return;
                    }
                }
                else if (_respostaControle.Update() <= 0)
                {
                    Ldx_AlertDialog.Alerta(
                        "Não foi possível salvar a resposta!",
                        this, null, true, ENN_TipoAlerta.NEGATIVO);
                    return;
                }
            }
            else if (confirm == false && _pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL ||
                confirm == false && _perguntaControle.IdfPergObrigatoria)
                return;

            // (false,false) moves forward, (false,true) moves back, and backPressed true hands
            // over to the base back handling.
            if (!backPressed && !pergAnterior)
                CarregaProximaPergunta();
            else if (!backPressed && pergAnterior)
                CarregaPerguntaAnterior();
            else
                base.OnBackPressed();
        }
        /// <summary>
        /// In a conditional-flow survey, checks whether a saved answer to a question with
        /// conditional flows now differs from the widgets. If it does, asks before deleting the
        /// later answers; otherwise saves normally.
        /// </summary>
        private void ValidaEdicaoPergunta(bool backPressed, bool pergAnterior)
        {
            // Numeric check: a saved non-zero value with an empty field counts as changed, and an
            // empty field otherwise compares as 0. For example, saved 5 with "" is changed, while
            // saved 0 with "" is unchanged. Multi-choice lists never count as changed here, and
            // the spinner only counts when something is selected.
            if (_respostaControle.IsEmpty == false &&
                _pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL &&
                _perguntaControle.SelecionaFluxosCondicionais().RecordCount > 0 &&
                ((_perguntaControle.TipoDado == EN_TipoDadoPergunta.DATA && _respostaControle.VlrRespostaDataHora.Date != dpc_campoData.DateTime.Date) ||
                (_perguntaControle.TipoDado == EN_TipoDadoPergunta.HORA &&
                    (_respostaControle.VlrRespostaDataHora.Hour != (int)tpc_campoHora.CurrentHour ||
                    _respostaControle.VlrRespostaDataHora.Minute != (int)tpc_campoHora.CurrentMinute)) ||
                ((_perguntaControle.TipoDado == EN_TipoDadoPergunta.DECIMAL || _perguntaControle.TipoDado == EN_TipoDadoPergunta.INTEIRO) &&
                    (_respostaControle.VlrRespostaNumerica != decimal.Zero && edt_campoNumerico.Text.Trim() == "" ||
                    _respostaControle.VlrRespostaNumerica != decimal.Parse(((edt_campoNumerico.Text.Trim() == "") ? "0" : edt_campoNumerico.Text.Trim())))) ||
                (_perguntaControle.TipoDado == EN_TipoDadoPergunta.TEXTO &&
                    _respostaControle.VlrRespostaTexto != edt_campoTexto.Text.Trim()) ||
                (_perguntaControle.TipoDado == EN_TipoDadoPergunta.LISTA && _perguntaControle.NumMaxItens <= 1 &&
                    spn_campoLista.IsSelected() && _respostaControle.VlrRespostaLista.Codigo != spn_campoLista.GetSelectedValue())))
            {
                Ldx_AlertDialog.Confirmar(
                    "Atenção!\nTodas as resposta sequentes serão canceladas, pois a pergunta possui fluxo condicional e a resposta foi alterada!\nDeseja realmente alterar a resposta?",
                    this,
                    delegate(object sender, EventArgs e)
                    {
                        // Accepting always saves and moves forward, whatever backPressed and
                        // pergAnterior were asked for.
                        ExluirTodasRespostasSequentes();
                    },
                    delegate(object sender1, EventArgs e1)
                    {
                        // Declining puts the saved value back into the widget and leaves the user
                        // on the question.
                        VoltaRespostaAtual();
                    });
            }
            else
                ConfirmarResposta(backPressed, pergAnterior);
        }
        /// <summary>
        /// Deletes the answers after the current sequence number for this route and sample. Only if
        /// that works does it save the current answer and move forward; on failure the user stays.
        /// </summary>
        private void ExluirTodasRespostasSequentes()
        {
            if (!_pesquisaControle.ExcluirRespostasSequentes(_respostaControle.NumSequencia,
                _codRoteiro, _amostraControle.Codigo))
            {
                Ldx_AlertDialog.Erro(
                    "Não foi possível excluir as respostas sequentes!",
                    this, null, true);
                return;
            }
            ConfirmarResposta(false, false);
        }
        /// <summary>
        /// Restores the widget from the saved answer. A numeric value uses the default decimal
        /// format even for INTEIRO questions. Multi-choice lists are not touched.
        /// </summary>
        private void VoltaRespostaAtual()
        {
            if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.DATA)
                dpc_campoData.DateTime = _respostaControle.VlrRespostaDataHora.Date;
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.HORA)
            {
                tpc_campoHora.CurrentHour = new Java.Lang.Integer(_respostaControle.VlrRespostaDataHora.Hour);
                tpc_campoHora.CurrentMinute = new Java.Lang.Integer(_respostaControle.VlrRespostaDataHora.Minute);
            }
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.DECIMAL || _perguntaControle.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                edt_campoNumerico.Text = new Ldx_Object(_respostaControle.VlrRespostaNumerica).DecimalFormat().AsString;
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.TEXTO)
                edt_campoTexto.Text = _respostaControle.VlrRespostaTexto;
            else if (_perguntaControle.TipoDado == EN_TipoDadoPergunta.LISTA && _perguntaControle.NumMaxItens < 2)
                spn_campoLista.SetSelectedValue(_respostaControle.VlrRespostaLista.Codigo);
        }
        /// <summary>
        /// An empty (trimmed) text is rejected every time, but the alert appears only for
        /// conditional flow or mandatory questions; ConfirmarResposta then decides whether to stay.
        /// </summary>
        private Boolean ValidaCarregaRespostaTexto()
        {
            if (edt_campoTexto.Text.Trim() == "")
            {
                if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL || _perguntaControle.IdfPergObrigatoria)
                    Ldx_AlertDialog.Alerta(
                        "Digite a resposta!",
                        this, null, true, ENN_TipoAlerta.NEGATIVO);
                edt_campoTexto.RequestFocus();
                return false;
            }
            else
            {
                _respostaControle.VlrRespostaTexto = edt_campoTexto.Text.Trim();
                // Every non-list validator sets the list answer to the item built from code "-1".
                _respostaControle.VlrRespostaLista = new MDS_PesquisaListaItem("-1");
                return true;
            }
        }
        private Boolean ValidaCarregaRespostaDecimal()
        {
            decimal valorNumerico;
            // Rejects both empty text and text that decimal.TryParse cannot read under the current
            // culture.
            if (edt_campoNumerico.Text.Trim() == "" || !decimal.TryParse(edt_campoNumerico.Text.Trim(), out valorNumerico))
            {
                if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL || _perguntaControle.IdfPergObrigatoria)
                    Ldx_AlertDialog.Alerta(
                        "Digite a resposta!",
                        this, null, true, ENN_TipoAlerta.NEGATIVO);
                edt_campoNumerico.RequestFocus();
                return false;
            }
            else
            {
                _respostaControle.VlrRespostaNumerica = valorNumerico;
                _respostaControle.VlrRespostaLista = new MDS_PesquisaListaItem("-1");
                return true;
            }
        }
        /// <summary>
        /// Cannot fail: the picker always holds a date.
        /// </summary>
        private Boolean ValidaCarregaRespostaData()
        {
            _respostaControle.VlrRespostaDataHora = dpc_campoData.DateTime;
            _respostaControle.VlrRespostaLista = new MDS_PesquisaListaItem("-1");
            return true;
        }
        private Boolean ValidaCarregaRespostaHora()
        {
            // Keeps only the time, on a fixed 1970-01-01 date; for example, 14:30 on the picker
            // becomes 1970-01-01 14:30.
            _respostaControle.VlrRespostaDataHora = new DateTime(1970, 1, 1).AddHours((int)tpc_campoHora.CurrentHour).AddMinutes((int)tpc_campoHora.CurrentMinute);
            _respostaControle.VlrRespostaLista = new MDS_PesquisaListaItem("-1");
            return true;
        }
        /// <summary>
        /// Multi-choice needs between one and NumMaxItens checked items; for example, with
        /// NumMaxItens 3, four checks are rejected. The checked ids are kept for ConfirmarResposta,
        /// which sets the list value per item. Single choice needs a spinner selection and stores
        /// its code.
        /// </summary>
        private Boolean ValidaCarregaRespostaLista()
        {
            if (_perguntaControle.NumMaxItens > 1)
            {
                _indicesRespostas = ltv_listaRespostas.GetCheckItemIds();
                if (_indicesRespostas.Length == 0)
                {
                    Ldx_AlertDialog.Alerta(
                        "Selecione ao menos uma resposta!",
                        this, null, true, ENN_TipoAlerta.NEGATIVO);
                    return false;
                }
                else if (_indicesRespostas.Length > _perguntaControle.NumMaxItens)
                {
                    Ldx_AlertDialog.Alerta(
                        "O número máximo de respostas foi excedido!\n" +
                        "São permitidas no máximo " + _perguntaControle.NumMaxItens + " respostas.",
                        this, null, true, ENN_TipoAlerta.NEGATIVO);
                    return false;
                }
                return true;
            }
            else
            {
                if (spn_campoLista.IsSelected() == false)
                {
                    Ldx_AlertDialog.Alerta(
                        "Selecione uma resposta!",
                        this, null, true, ENN_TipoAlerta.NEGATIVO);
                    return false;
                }
                _respostaControle.VlrRespostaLista = new MDS_PesquisaListaItem(spn_campoLista.GetSelectedValue());

                return true;
            }
        }
        /// <summary>
        /// On failure the alert is shown and the activity stays open; only a successful Cancelar
        /// finishes it as Canceled.
        /// </summary>
        private void CancelaPesquisa()
        {
            if (!_pesquisaControle.Cancelar(_codRoteiro, _amostraControle.Codigo))
            {
                Ldx_AlertDialog.Alerta(
                    "Não foi possível cancelar a pesquisa!",
                    this, null, true, ENN_TipoAlerta.NEGATIVO);
            }
            else
                FinalizaPesquisaCancel();
        }
        /// <summary>
        /// Ends the activity as Canceled, returning the survey code to the caller.
        /// </summary>
        private void FinalizaPesquisaCancel()
        {
            Intent intent = new Intent();
            intent.PutExtra(INTENT_ES_COD_PESQUISA, _pesquisaControle.Codigo);
            SetResult(Result.Canceled, intent);
            Finish();
        }
        /// <summary>
        /// Conditional-flow surveys must first be marked as finished (true); if that fails the
        /// activity stays open. List-model surveys skip that update and return Ok directly.
        /// </summary>
        private void FinalizaPesquisaSucesso()
        {
            if (_pesquisaControle.IdfTipoModeloPesquisa == (EN_TipoPesquisa)EN_TipoPesquisa.FLUXO_CONDICIONAL &&
                !_pesquisaControle.AtualizaStatusFinalizada(true, _codRoteiro, _amostraControle.Codigo))
            {
                Ldx_AlertDialog.Alerta(
                    "Não foi possível atualizar o status de finalização da pesquisa!",
                    this, null, false, ENN_TipoAlerta.NEGATIVO);
            }
            else
            {
                Intent intent = new Intent();
                intent.PutExtra(INTENT_ES_COD_PESQUISA, _pesquisaControle.Codigo);
                SetResult(Result.Ok, intent);
                Finish();
            }
        }
        /// <summary>
        /// Asks the survey for the next question given the current answer. The code treats "-1" as
        /// "no further question" and ends with a success alert whose callback finishes the
        /// activity.
        /// </summary>
        private void CarregaProximaPergunta()
        {
            String proximaPergunta = _pesquisaControle.CodProximaPergunta(_respostaControle);

            if (proximaPergunta == "-1")
                Ldx_AlertDialog.Alerta("Pesquisa realizada com sucesso!", this, delegate(Object sender, EventArgs e)
                {
                    FinalizaPesquisaSucesso();
                }, false, ENN_TipoAlerta.POSITIVO);
            else
                CarregaPergunta(proximaPergunta);
        }
        /// <summary>
        /// Does nothing on the first question; otherwise the survey finds the previous question
        /// from the current sequence number, route and sample.
        /// </summary>
        private void CarregaPerguntaAnterior()
        {
            if (_perguntaControle.Codigo == _pesquisaControle.CodPrimeiraPergunta)
                return;

            CarregaPergunta(_pesquisaControle.CodPerguntaAnterior(_respostaControle.NumSequencia, _codRoteiro, _amostraControle.Codigo));
        }
        #endregion

        #region Eventos
        /// <summary>
        /// Runs GeraResumoPesquisa in a background task with a progress dialog. The order of the
        /// Execute arguments must match the indexes that GeraResumoPesquisa reads.
        /// </summary>
        public void AbreResumo()
        {
            AST_Generica tarefa = new AST_Generica();
            tarefa.ExibeProgressDialog = true;
            tarefa.Context = this;
            tarefa.MetodoExecucao = new AST_Generica.DEN_MetodoExecucao(GeraResumoPesquisa);
            tarefa.OnPosPostExecute = OnPosPostExecuteAsyncTaskResumo;
            tarefa.Execute(_pesquisaControle, _codRoteiro, _amostraControle.Codigo);
        }
        /// <summary>
        /// param[0] is the survey, param[1] the route code and param[2] the sample code, as passed
        /// by AbreResumo.
        /// </summary>
        private Object GeraResumoPesquisa(Object[] param)
        {
            return ((MDS_Pesquisa)param[0]).GeraResumoPesquisa(param[1].ToString(), param[2].ToString());
        }
        /// <summary>
        /// Opens the HTML screen titled "Resumo da Pesquisa", with the generated summary text as
        /// its data.
        /// </summary>
        public void OnPosPostExecuteAsyncTaskResumo(int idAsyncTask, Object result)
        {
            Intent strIntent = new Intent(this, typeof(ACN_Html));
            strIntent.PutExtra("com.landix.flex.ACN_Html.INTENT_E_TITULO", "Resumo da Pesquisa");
            strIntent.PutExtra("com.landix.flex.ACN_Html.INTENT_E_DATA", result.ToString());
            StartActivity(strIntent);
        }
        #endregion

        /// <summary>
        /// Both start as empty instances and are replaced by CarregaPergunta for each question
        /// shown.
        /// </summary>
        private MDS_PesquisaPergunta _perguntaControle = new MDS_PesquisaPergunta();
        private MDS_PesquisaResposta _respostaControle = new MDS_PesquisaResposta();
        /// <summary>
        /// Sample, route and survey are set once in IniciaActivity and stay fixed for the rest of
        /// the activity.
        /// </summary>
        private MDS_PesquisaAmostra _amostraControle;
        private String _codRoteiro;
        private MDS_Pesquisa _pesquisaControle;

        /// <summary>
        /// Table behind the current multi-choice list, released on reload and in OnDestroy.
        /// </summary>
        private Ldx_DbDataTable _DTLISTA;
        /// <summary>
        /// Checked ids taken during the last multi-choice validation and used by ConfirmarResposta
        /// to insert one row per item.
        /// </summary>
        private long[] _indicesRespostas;
    }
}
