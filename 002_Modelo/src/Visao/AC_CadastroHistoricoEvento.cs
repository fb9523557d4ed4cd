/*
 * Android screen for creating or editing a client's event history record. On creation it builds
 * the layout and reads the client code, event code and action from the Intent. It then loads the
 * client and history models; if either fails to load, it shows an alert whose callback calls
 * CancelaAbertura, and setup stops. When loading succeeds, it fills the category and contact
 * spinners, and for actions other than inclusion it also fills the form from the loaded record.
 * Confirmar validates the form, copies its values into the shared _histEventoCliente, then inserts
 * or updates depending on _acaoCadastro, logs the result and finishes with Result.Ok.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using Persistencia;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Cadastro do Histórico de Eventos"
            , WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden
            , ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait
            , ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]			
    public class AC_CadastroHistoricoEvento : ACN_Base
    {
        #region VARIABLES

        /// <summary>
        /// Intent extra keys the caller sets to pass the client code, the event code and the
        /// action; a missing action extra means inclusion.
        /// </summary>
        public const string INTENT_E_COD_CLIENTE = "com.landix.flex.AC_CadastroHistoricoEvento.INTENT_E_COD_CLIENTE";
        public const string INTENT_E_COD_EVENTO = "com.landix.flex.AC_CadastroHistoricoEvento.INTENT_E_COD_EVENTO";
        public const string INTENT_E_IDF_ACAO = "com.landix.flex.AC_CadastroHistoricoEvento.INTENT_E_IDF_ACAO";

        private COB_Spinner spn_categoria, spn_contato;
        private EditText edt_descricao;
        /// <summary>
        /// Starts as VISUALIZAR but is always overwritten in IniciaActivity from the Intent.
        /// </summary>
        private ENN_AcaoDireito _acaoCadastro = ENN_AcaoDireito.VISUALIZAR;

        private MD_Cliente _clienteControle;
        private MD_HistoricoEventoCliente _histEventoCliente;

        #endregion

        #region METHODS

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            IniciaActivity();
        }

        /// <summary>
        /// Only EDITAR and INCLUIR ask for confirmation; the return skips base.OnBackPressed, so
        /// the screen closes only through the dialog callback. Any other action leaves immediately.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_acaoCadastro == ENN_AcaoDireito.EDITAR)
            {
                Ldx_AlertDialog.Confirmar("Deseja realmente cancelar a alteração do histórico de evento?", this, delegate
                {
                    CancelaAbertura();

                }, null, false);
                return;
            }
            else if (_acaoCadastro == ENN_AcaoDireito.INCLUIR)
            {
                Ldx_AlertDialog.Confirmar("Deseja realmente cancelar a inclusão do histórico de evento?", this, delegate
                {
                    CancelaAbertura();

                }, null, false);
                return;
            }

            base.OnBackPressed();
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.activityTitle).Text = "Cadastro do Histórico de Eventos";

            // With no action extra the screen opens in INCLUIR mode, e.g. a caller that passes
            // only the client code gets a blank form for a new record.
            _acaoCadastro = (ENN_AcaoDireito)Intent.GetIntExtra(INTENT_E_IDF_ACAO, (int)ENN_AcaoDireito.INCLUIR);

			_clienteControle = new MD_Cliente(Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
			if (_clienteControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente!", this, delegate
                {
                    CancelaAbertura();

                }, false, ENN_TipoAlerta.NEGATIVO);
                return;
            }
            GetTextView(Resource.Id.txt_razSoc).Text = _clienteControle.RazaoSocial;

			// The history model is built in every mode, but in INCLUIR mode an empty record is
			// expected, so the load check below applies only to the other actions.
			_histEventoCliente = new MD_HistoricoEventoCliente(Intent.GetStringExtra(INTENT_E_COD_EVENTO), _clienteControle, MDN_GlobalVars.Usuario.Equipe);
			if ((_acaoCadastro != ENN_AcaoDireito.INCLUIR) && (_histEventoCliente.IsEmpty))
			{
				Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do histórico de evento!", this, delegate
				{
					CancelaAbertura();

				}, false, ENN_TipoAlerta.NEGATIVO);
				return;
			}

            // The contact list is queried by the client code, so the spinners must be loaded after
            // the client is validated and before CarregaInfosHistoricoEvento selects values in
            // them.
            CarregaSpinnerCategoria();
            CarregaSpinnerContatos();

            if (_acaoCadastro != ENN_AcaoDireito.INCLUIR)
            {
                CarregaInfosHistoricoEvento();
            }

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.HISTORICO_EVENTO_CLIENTE, _acaoCadastro
                , "CLIENTE: " + _clienteControle.Codigo + " - EVENTO: " + _histEventoCliente.Codigo);
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.AC_CadastroHistoricoEvento);

            spn_categoria = GetCobSpinner(Resource.Id.spn_categoria);
            spn_contato = GetCobSpinner(Resource.Id.spn_contato);
            edt_descricao = FindViewById<EditText>(Resource.Id.edt_descricao);

            // Handlers are attached before any data loads, so they rely on IniciaActivity having
            // finished successfully by the time the user taps.
            GetButton(Resource.Id.btn_confirmar).Click += delegate
            {
                Confirmar();
            };

            GetFrameLayout(Resource.Id.frm_razSoc).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.btn_mensagens).Click += delegate
            {
                // Takes the client code straight from the Intent rather than from
                // _clienteControle.
                AbreModuloMensagens(EN_Modulos.NENHUM, Intent.GetStringExtra(INTENT_E_COD_CLIENTE));
            };

            // The spinners and the text field are handed to the base class through AddDisposable.
            AddDisposable(spn_categoria);
            AddDisposable(spn_contato);
            AddDisposable(edt_descricao);
        }

        private void CarregaSpinnerCategoria()
        {
            spn_categoria.ConfiguraSpinner(this, Resource.Layout.spinner_item_light, Resource.Layout.spinner_dropdown_item_light, MD_CategoriaHistoricoEvento.SelecionaCategorias());
            // Rows show the DSCHRC column, and the CDCHRC column is the value read back on save.
            spn_categoria.SetDisplayColumn("DSCHRC");
            spn_categoria.SetValueColumn("CDCHRC");
        }

        private void CarregaSpinnerContatos()
        {
            spn_contato.ConfiguraSpinner(this, Resource.Layout.spinner_item_light, Resource.Layout.spinner_dropdown_item_light,
                MD_Contato.BuscarContatos(_clienteControle.Codigo));
            spn_contato.SetDisplayColumn("DSCONT");
            spn_contato.SetValueColumn("CDCONT");
        }

        private void CarregaInfosHistoricoEvento()
        {
            spn_categoria.SetSelectedValue(_histEventoCliente.Categoria.Codigo);
            spn_contato.SetSelectedValue(_histEventoCliente.CodContato);
            // The stored description is trimmed before being shown, matching the trimming done on
            // save.
            edt_descricao.Text = _histEventoCliente.DesHistoricoEvento.Trim();
        }

        private void Confirmar()
        {
            if (!ValidaCamposObrigatorios())
                return;

            // The form values are copied into the model before either branch runs, so insert and
            // update persist the same fields.
            AtualizaHistoricoEvento();

            if (_acaoCadastro == ENN_AcaoDireito.INCLUIR)
            {
                // New records get a code built from the TMVOHERC generator; for example, NextVal
                // returning 42 gives "INC_42".
                MDN_Generator gen = new MDN_Generator("TMVOHERC");
                _histEventoCliente.Codigo = "INC_" + gen.NextVal().ToString();

                // A result of zero or less counts as failure: the error is logged and shown, and
                // the screen stays open with the user's input intact.
                if (_histEventoCliente.Insert() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.HISTORICO_EVENTO_CLIENTE, _acaoCadastro,
                        "ERRO CLIENTE: " + _clienteControle.Codigo + " - NOVO HISTÓRICO");
                    Ldx_AlertDialog.Erro("Não foi possível inserir o novo histórico de evento!", this);
                    return;
                }
            }
            else if (_acaoCadastro == ENN_AcaoDireito.EDITAR)
            {
                if (_histEventoCliente.Update() <= 0)
                {
                    MDN_GlobalVars.GravaLogModulo(EN_Modulos.HISTORICO_EVENTO_CLIENTE, _acaoCadastro,
                        "ERRO CLIENTE: " + _clienteControle.Codigo + " - EVENTO: " + _histEventoCliente.Codigo);
                    Ldx_AlertDialog.Erro("Não foi possível alterar o histórico de evento!", this);
                    return;
                }
            }

            // Reached after a successful insert or update, and also when the action is neither
            // one.
            MDN_GlobalVars.GravaLogModulo(EN_Modulos.HISTORICO_EVENTO_CLIENTE, _acaoCadastro,
            "SUCESSO CLIENTE: " + _clienteControle.Codigo + " - NOVO HISTÓRICO CADASTRADO");

            // The toast wording follows the action: INCLUIR gives "incluído", EDITAR gives
            // "alterado", and any other action gives "excluído".
            ShowToast("Histórico de evento " + (_acaoCadastro == ENN_AcaoDireito.INCLUIR ? "incluído" : _acaoCadastro == ENN_AcaoDireito.EDITAR ? 
				"alterado" : "excluído") + " com sucesso!", ToastLength.Short);


            // Result.Ok with an empty Intent tells the activity that started this one that the
            // save completed.
            Intent it = new Intent();
            SetResult(Result.Ok, it);
            Finish();
        }

        private bool ValidaCamposObrigatorios()
        {
            // Only the category and the description are required; the contact may be left
            // unselected.
            if (!spn_categoria.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Categoria do histórico do evento do cliente deve ser informada!", this);
                return false;
            }

            // The text is trimmed first, so a description made only of spaces is rejected.
            if (string.IsNullOrEmpty(edt_descricao.Text.Trim()))
            {
                Ldx_AlertDialog.Alerta("Descrição do histórico do evento do cliente deve ser informada!", this);
                return false;
            }

            return true;
        }

        private void AtualizaHistoricoEvento()
        {
            // The date comes from the connection's current time on every save, so editing a record
            // also replaces its date.
            _histEventoCliente.DataHistoricoEvento = Conexao.Connection.GetDateTimeNow();
            _histEventoCliente.Categoria = new MD_CategoriaHistoricoEvento(spn_categoria.GetSelectedValue());
            _histEventoCliente.CodContato = spn_contato.GetSelectedValue();
            _histEventoCliente.DesHistoricoEvento = edt_descricao.Text.Trim();
            // Every saved record, whether new or edited, gets this flag set to "1".
            _histEventoCliente.IdfEventoIncluidoSSM = "1";
        }

        #endregion
    }
}
