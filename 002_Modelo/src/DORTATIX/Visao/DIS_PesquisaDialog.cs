/*
 * Builds a full-screen confirmation dialog from a fixed layout and shows it through the static
 * Confirmar. Each button runs the caller's handler and then closes the dialog.
 */
using System;

using Android.Runtime;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using Android.Graphics;

using Modelo;


namespace DORTATIX.Visao
{
    /// <summary>
    /// All views are looked up in the constructor, so Confirmar can set them right after creating
    /// the dialog.
    /// </summary>
    class DIS_PesquisaDialog : Dialog
    {
        private LayoutInflater _inflater;
        private Context _context;

        private TextView txv_titulo;
        private TextView txv_corpo;
        private Button btn_fechar;
        private Button btn_cancelar;
        private ImageView imv_icone;
        private LinearLayout lnl_corpo;
        private LinearLayout lnl_principal;
        private LinearLayout.LayoutParams _param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent,
                                                                                 LinearLayout.LayoutParams.WrapContent);

        public DIS_PesquisaDialog(Context context)
            : base(context, Resource.Style.Dialog_Fullscreen)
        {
            _context = context;
            CarregaComponentesVisuais();
        }

        /// <summary>
        /// Returning false keeps the search key from starting a search while this dialog is open.
        /// </summary>
        public override bool OnSearchRequested()
        {
            //Precisa sobrescrever esse método para o SearchManager não invoucar a busca global em todos os Dialogs
            return false;
        }

        private void CarregaComponentesVisuais()
        {
            _inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);

            this.SetContentView(Resource.Layout.layout_alert_dialog_pesquisa);
            this.imv_icone = (ImageView)FindViewById(Resource.Id.imv_iconeHeaderDialog);
            this.txv_titulo = (TextView)FindViewById(Resource.Id.txv_tituloDialog);
            this.txv_corpo = (TextView)FindViewById(Resource.Id.txv_corpoDialog);
            this.lnl_corpo = (LinearLayout)FindViewById(Resource.Id.lnl_layoutCorpoDialog);
            this.lnl_principal = (LinearLayout)FindViewById(Resource.Id.lnl_layoutBackgroundDialog);
            this.btn_fechar = (Button)FindViewById(Resource.Id.btn_fecharDialog);
            this.btn_cancelar = (Button)FindViewById(Resource.Id.btn_cancelarDialog);
        }

        private void SetIcone(int id)
        {
            this.imv_icone.SetBackgroundResource(id);
        }

        /// <summary>
        /// The caller's handler for each button is subscribed before the one that dismisses the
        /// dialog. Either button, or a back press when cancelable is true, closes it. The title is
        /// fixed, and only the body text comes from the caller.
        /// </summary>
        public static void Confirmar(string msgConfirmar, Context context, EventHandler leftButtonEvent, EventHandler rightButtonEvent, bool cancelable)
        {
            var dialog = new DIS_PesquisaDialog(context);
            dialog.txv_titulo.Text = "Confirma ...";
            dialog.txv_corpo.Text = msgConfirmar;
            dialog.btn_fechar.Click += leftButtonEvent;
            dialog.btn_fechar.Click += delegate
            {
                dialog.Dismiss();
            };
            dialog.btn_cancelar.Click += rightButtonEvent;
            dialog.btn_cancelar.Click += delegate
            {
                dialog.Dismiss();
            };
            dialog.SetCancelable(cancelable);
            dialog.Show();
        }
    }
}
