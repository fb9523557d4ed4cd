using Modelo;
using System;
using System.Collections.Generic;
using System.Landix;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Android.Util;
using DORTATIX;


namespace Visao
{
    [Activity(Label = "Mensagem Sobre",WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ACN_MensagemSobre : ACN_Base
    {
        public static class Extras
        {
            /// <summary>
            /// The same key is used to read the pre-marked codes from the launching intent and to
            /// return the marked codes in the result intent.
            /// </summary>
            public const String CODIGOS_CLIENTES_MARCAR = "com.landix.nucleo.visao.ACN_MensagemSobre.CODIGOS_CLIENTES_MARCAR";
        }

        ListView _lsvClientes;
        Button _btnConfirmar;
        EditText _edtBusca;
        CheckBox checkTodos;

        Ldx_ListAdapter_CheckBox _adaptador;

        /// <summary>
        /// These codes are handed to the adapter as the initially marked set. The list stays empty
        /// when the caller sends no codes.
        /// </summary>
        private List<string> listaCodigosClientesInicial = new List<string>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            IniciaActivity();
        }

        private void EdtBusca_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            if (_adaptador != null)
            {
                // Builds a prefix filter on DSRAZ and doubles single quotes so they stay inside
                // the literal. For example, typing O'B gives DSRAZ LIKE 'O''B%'. An empty box
                // gives LIKE '%', which matches every row.
                _adaptador.Filtrar("DSRAZ LIKE '" + (_edtBusca.Text ?? string.Empty).Replace("'", "''") + "%'");
            }
        }

        private void LsvClientes_ScrollStateChanged(object sender, Android.Widget.AbsListView.ScrollStateChangedEventArgs e)
        {
            ocultaTeclado();
        }

        private void LsvClientes_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            ocultaTeclado();
        }

        private void EdtBusca_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                // Selecting the existing text means the next keystrokes replace the previous
                // search instead of appending to it.
                _edtBusca.SelectAll();
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            //Coloca itens na mensagem e volta a activity de msgs
            string[] clientes = _adaptador.ListaCodigosMarcados.ToArray();

            Bundle params_ = new Bundle();
            params_.PutStringArray(Extras.CODIGOS_CLIENTES_MARCAR, clientes);

            Intent resultIntent = new Intent();
            resultIntent.PutExtras(params_);
            // The caller receives Result.Ok with the marked codes stored under
            // CODIGOS_CLIENTES_MARCAR.
            SetResult(Result.Ok, resultIntent);

            Finish();
        }

        private void checkTodos_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Skips the event while ControlaOpcaoTodos is setting the header itself. Without this
            // check, unchecking one row would turn the header off and then unmark every row.
            if (!bloqueiaEventos)
            {
                if (e.IsChecked)
                {
                    _adaptador.MarcarTodos();
                }
                else
                {
                    _adaptador.DesmarcarTodos();
                }
            }
        }

        private void ACN_MensagemSobre_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            ControlaOpcaoTodos();
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetTextView(Resource.Id.global_actionbar_titulo).Text = "Sobre";
                GetTextView(Resource.Id.global_actionbar_botao_sair).Visibility = ViewStates.Gone;
            }
            else
            {
                GetLinearLayout(Resource.Id.visao_TTL_botoes).Visibility = ViewStates.Gone;
            }

            // Must run before CarregaListaClientes, because the adapter takes
            // listaCodigosClientesInicial when it is constructed. If the order were swapped, no
            // row would start marked.
            CarregaExtras();

            CarregaListaClientes();

            FindViewById(Resource.Id.ll_criarPainelDeTarefas).RequestFocus();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.Visao_Mensagem_Sobre);

            _lsvClientes = FindViewById<ListView>(Resource.Id.visao_mensagem_sobre_LSV_clientes);
            _lsvClientes.ItemClick += LsvClientes_ItemClick;
            _lsvClientes.ScrollStateChanged += LsvClientes_ScrollStateChanged;

            _btnConfirmar = FindViewById<Button>(Resource.Id.btn_confirmar);
            _btnConfirmar.Click += BtnConfirmar_Click;

            _edtBusca = FindViewById<EditText>(Resource.Id.edt_busca);
            _edtBusca.AfterTextChanged += EdtBusca_AfterTextChanged;
            _edtBusca.FocusChange += EdtBusca_FocusChange;

            FindViewById(Resource.Id.btn_confirmar).RequestFocus();
        }

        private void CarregaListaClientes()
        {
            Ldx_DbDataTable dtClientesCadastrados = MDN_Mensagem.SelecionaClientes();
            
            _adaptador = new Ldx_ListAdapter_CheckBox(this, dtClientesCadastrados, "CDCL", "DSRAZ",listaCodigosClientesInicial);

            if (_lsvClientes.HeaderViewsCount == 0)
            {
                checkTodos = new CheckBox(this);
                checkTodos.Text = "Selecionar Todos";
                checkTodos.CheckedChange += checkTodos_CheckedChange;
                _lsvClientes.AddHeaderView(checkTodos);
                _lsvClientes.SetSelectionAfterHeaderView();
            }

            // The adapter calls this callback for each row view it produces. That is how the row
            // checkboxes get wired to the header logic.
            _adaptador.Customizar = CustomizarCheckBoxes;
            _lsvClientes.Adapter = _adaptador;
        }

        private void CarregaExtras()
        {
            if (Intent.Extras == null)
            {
                // With no extras, listaCodigosClientesInicial keeps its empty default and no
                // client starts marked.
                return;
            }

            string[] codigosClintes = Intent.Extras.GetStringArray(Extras.CODIGOS_CLIENTES_MARCAR);

            if (codigosClintes != null)
            {
                this.listaCodigosClientesInicial = codigosClintes.ToList();
            }
        }

        private void ocultaTeclado()
        {
            InputMethodManager imm = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
            // The keyboard is hidden through the search field's window token, since that field is
            // where it was opened.
            imm.HideSoftInputFromWindow(_edtBusca.WindowToken, HideSoftInputFlags.None);

            // Moves focus away from the search box so the keyboard does not reopen for it.
            _btnConfirmar.RequestFocus();
        }

        bool bloqueiaEventos;
        private void ControlaOpcaoTodos()
        {
            //Seta o checkbox Todos caso todos os itens estejam marcados
            bloqueiaEventos = true;
            // The header ends up checked exactly when the adapter reports that all items are
            // marked. Any unmarked row clears it.
            checkTodos.Checked = _adaptador.TodosItensMarcados;
            bloqueiaEventos = false;
        }

        //Customiza cada linha do listview de clientes
        private void CustomizarCheckBoxes(View v, Ldx_DbDataTable dtClientes, int posicao, bool viewReaproveitada)
        {
            // Only newly inflated views get the handler. A recycled view already has it, and
            // attaching it again would make ControlaOpcaoTodos run several times per click.
            if (!viewReaproveitada)
            {
                CheckBox checkbox = (CheckBox)v.FindViewById<CheckBox>(_adaptador.IdCheckBox);
                checkbox.CheckedChange += ACN_MensagemSobre_CheckedChange;
            }
        }
    }
}
