/*
 * Dialog where an approver types a message for an order. Confirming passes the order code, the
 * approval status given to the constructor, and the typed text to the DE_GravaMensagem callback.
 * The callback's return value decides whether the dialog closes, so a false result leaves it open
 * with the text kept.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Graphics;
using Android.Runtime;
using Android.Views.InputMethods;
using Android.Graphics.Drawables;
using Visao;

using Modelo;
using System.Resources;
using DORTATIX;

namespace Visao
{
    public class DI_MensagemAprovador : DIN_Base
    {
        #region Atributos
        private EditText edt_mensagem;
        private ImageButton ibt_confirmarMensagem;
        private DE_GravaMensagem _confirmar;
        private string _codPedido;
        private EN_StatusAprovacaoSuperior _status;
        #endregion

        #region Contrutros
        /// <summary>
        /// Back dismisses the dialog before the base back handling runs.
        /// </summary>
        public override void OnBackPressed()
        {
            Dismiss();
            base.OnBackPressed();
        }

        #region Declaração do evento
        /// <summary>
        /// Returns true when the message was handled; only then does Confirmar dismiss the dialog.
        /// </summary>
        public delegate Boolean DE_GravaMensagem(string codPedido, EN_StatusAprovacaoSuperior status, string mensagem);
        #endregion

        public DI_MensagemAprovador(Context context,DE_GravaMensagem de_gravarMensagem, EN_StatusAprovacaoSuperior status,string codPedido) 
            : base(context, Resource.Style.AppTheme_Dialog)
        {
            _confirmar = de_gravarMensagem;
            _codPedido = codPedido;
            _status = status;

            if (_confirmar == null)
                this.Dismiss();

            CarregaComponentesVisuais();
        }
        #endregion

        #region Métodos

        private void CarregaComponentesVisuais()
        {
            this.SetContentView(Resource.Layout.lay_mensagem_aprovador);
            edt_mensagem = this.FindViewById<EditText>(Resource.Id.edt_mensagem);
            ibt_confirmarMensagem = this.FindViewById<ImageButton>(Resource.Id.ibt_confirmarMensagem);
            ibt_confirmarMensagem.Click += delegate { Confirmar(); };
        }

        private void Confirmar()
        {
            // The text is passed as typed, together with the order code and status fixed at
            // construction.
            string mensagem = edt_mensagem.Text;

            if (_confirmar(_codPedido,_status,mensagem))
                this.Dismiss();
        }
        #endregion
    }
}
