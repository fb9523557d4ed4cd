/*
 * Android screen where the user confirms the e-mail address for an order, or for a quote when the
 * type extra is "orcamento". On start it loads the order from the code passed in the intent and
 * prefills the field, either from the e-mail already saved on the order or from the client's data.
 * While the user types, apostrophes are removed from the field. On confirmation the address is
 * validated, written into the matching order field and saved. The activity then finishes with Ok
 * or Canceled.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;


namespace Visao
{
    /// <summary>
    /// Because orientation and screen-size changes are declared as handled, the activity is not
    /// recreated on them, so the loaded order and flags survive rotation.
    /// </summary>
    [Activity(Label = "E-mail do Pedido", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class AC_EmailPedido : ACN_Base
    {
        /// <summary>
        /// Intent extra keys: callers pass the order code under the first key and the e-mail type
        /// under the second.
        /// </summary>
        public const String INTENT_E_COD_PEDIDO = "com.landix.flex.AC_EmailPedido.INTENT_E_COD_PEDIDO";
        public const String INTENT_E_TIPO_EMAIL = "com.landix.flex.AC_EmailPedido.INTENT_E_TIPO_EMAIL";

        private EditText edt_emailPedido;
        MD_PedidoMD1 _pedidoControle;
        /// <summary>
        /// Set from the type extra; it picks which order field is read and saved and which titles
        /// are shown, and it disables the back key.
        /// </summary>
        bool _confirmaEmailOrcamento = false;
        /// <summary>
        /// Raised while code assigns the field's text, so the TextChanged handler leaves that text
        /// untouched.
        /// </summary>
        bool _lockChange;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.NENHUM, null);
        }

        public override void OnBackPressed()
        {
            // In the "orcamento" mode the back key is ignored, so the screen is left through
            // confirmation rather than skipped.
            if (_confirmaEmailOrcamento) return;
            base.OnBackPressed();
        }

        /// <summary>
        /// Example: text "a'b" with the caret at 3 gives the prefix "ab" of length 2, the new text
        /// "ab" and the caret at 2.
        /// </summary>
        void edt_email_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_lockChange) return;
            if (((EditText)sender).Text.Contains("'"))
            {
                // Assigning Text below raises TextChanged again, and the lock makes that nested
                // call return at once.
                _lockChange = true;
                // The caret index is read before the text is replaced and reduced by the
                // apostrophes that precede it, so the restore below keeps it inside the new text.
                int pos = ((EditText)sender).Text.Substring(0, ((EditText)sender).SelectionEnd).Replace("'", "").Length;
                ((EditText)sender).Text = ((EditText)sender).Text.Replace("'", "");
                ((EditText)sender).SetSelection(pos);
                _lockChange = false;
            }
        }

        #region Metodos

        void IniciaActivity()
        {
            // Must run first: it inflates the layout and binds edt_emailPedido, which the rest of
            // this method writes to.
            CarregaComponentesVisuais();

            String codPedido = Intent.GetStringExtra(AC_EmailPedido.INTENT_E_COD_PEDIDO);
            _pedidoControle = new MD_PedidoMD1(codPedido, "TMVSCAB");
            String TipoEmail = Intent.GetStringExtra(AC_EmailPedido.INTENT_E_TIPO_EMAIL);
            _confirmaEmailOrcamento = (TipoEmail.ToString() == "orcamento");

            // When the order could not be loaded, the alert's callback closes the screen, and the
            // return skips filling views from an empty model.
            if (_pedidoControle.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do pedido!", this, (b, c) => { CancelaAbertura(); }, false, ENN_TipoAlerta.NENHUM);
                return;
            }

            MDN_GlobalVars.GravaLogModulo(EN_Modulos.PEDIDO, ENN_AcaoDireito.EXECUTAR, "PEDIDO: " + _pedidoControle.Codigo + " - CLIENTE: " + _pedidoControle.Cliente.Codigo);

            GetTextView(Resource.Id.txt_aviso_titulo).Text = _confirmaEmailOrcamento ? "Confirme o e-mail para envio do orçamento" : "Confirme o e-mail para envio da proposta do pedido";
            GetTextView(Resource.Id.lbl_email).Text = _confirmaEmailOrcamento ? "E-mail do Orçamento" : "E-mail do Pedido";
            GetTextView(Resource.Id.txt_emailPedido_nomeCliente).Text = _pedidoControle.Cliente.RazaoSocial;

            // Because of the lock, an apostrophe in the prefilled address is kept until the user
            // edits the field.
            _lockChange = true;
            String emailView;
            // A saved address that is blank after trimming falls back to the client's e-mail. When
            // the parameter equals "2", the addresses from EmailsDoEstado are also appended after
            // a ";". For example, "a@x" and "b@y" give "a@x;b@y", and an empty client e-mail adds
            // no leading ";".
            if (String.IsNullOrEmpty(_confirmaEmailOrcamento ? _pedidoControle.DsEmailOrcamento.Trim() : _pedidoControle.DsEmailPedido.Trim()))
            {
                emailView = new Ldx_Object(_pedidoControle.Cliente.Email).AsString.Trim();
                if (MDN_GlobalVars.ParametrosGlobais.IdfSolicitaConfirmacaoEmail.Equals("2"))
                {
                    if (emailView != "") emailView += ";";
                    emailView += MD_Cliente.EmailsDoEstado(_pedidoControle.Cliente.Codigo);
                }
                edt_emailPedido.Text = emailView.Trim();
            }
            else
            {
                emailView = new Ldx_Object(_confirmaEmailOrcamento ? _pedidoControle.DsEmailOrcamento : _pedidoControle.DsEmailPedido).AsString.Trim();
                edt_emailPedido.Text = emailView.Trim();
            }
            _lockChange = false;
        }

        void CarregaComponentesVisuais()
        {
            // The layout must be set before any Get* lookup below can find its views.
            SetContentView(Resource.Layout.activity_emailpedido);

            GetFrameLayout(Resource.Id.FL_Activity_EmailPedido).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.ibtn_mensagens).Click += (b, c) => { AbreModuloMensagens(EN_Modulos.NENHUM, null); };

            edt_emailPedido = GetEditText(Resource.Id.edt_emailPedido);
            edt_emailPedido.TextChanged += edt_email_TextChanged;
            GetImageButton(Resource.Id.ibtn_confirmarEmail).Click += (b, c) => { ConfirmaInclusaoEmail(); };
            AddDisposable(edt_emailPedido);
        }

        void ConfirmaInclusaoEmail()
        {
            // An invalid address keeps the screen open with the text selected for correction, and
            // nothing is saved.
            if (!_pedidoControle.Cliente.ValidarEmail(edt_emailPedido.Text.Trim()))
            {
                Ldx_AlertDialog.Alerta("E-mail informado não é válido!\nE-mail não incluído.", this, null, true, ENN_TipoAlerta.NENHUM);
                edt_emailPedido.SelectAll();
                edt_emailPedido.RequestFocus();
                return;
            }

            if (_confirmaEmailOrcamento)
            {
                _pedidoControle.DsEmailOrcamento = edt_emailPedido.Text.Trim();
            }
            else
            {
                _pedidoControle.DsEmailPedido = edt_emailPedido.Text.Trim();
            }

            // A return of zero or less is treated as a failed save, so the caller gets Canceled.
            // The activity finishes in both cases.
            if (_pedidoControle.Update() <= 0)
            {
                Ldx_AlertDialog.Erro("Não foi possível incluir o e-mail!", this, null, true);
                this.SetResult(Result.Canceled);
            }
            else
            {
                this.SetResult(Result.Ok);
            }
            this.Finish();
        }
        #endregion
    }
}
