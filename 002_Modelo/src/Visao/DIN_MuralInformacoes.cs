/*
 * Shows a dialog that pages through the messages returned by
 * MDN_MuralDeInformacoes.BuscaInformacoes, one at a time. The constructor builds the layout, sizes
 * the views from the display, loads the messages and shows the first. The previous and next
 * buttons change a shared index, and ExibeMensagemAtual wraps that index and fills the title, body
 * and counter views. Each message is a string array whose element 0 is the title and element 1 the
 * body.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Modelo;
using DORTATIX;

namespace Visao
{
    [Activity (Label = "", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class DIN_MuralInformacoes : DIN_Base
    {
        /// <summary>
        /// Everything is set up in the constructor, so the views and messages are ready before the
        /// dialog is shown.
        /// </summary>
        public DIN_MuralInformacoes(Android.Content.Context context) : base(context, Resource.Style.Base_Theme_Dialog)
        {
            IniciaDialog();
        }

        /// <summary>
        /// The index may go below zero here; ExibeMensagemAtual wraps it before any lookup.
        /// </summary>
        private void ibt_anterior_Click(object sender, EventArgs e)
        {
            _indexMensagemAtual--;
            ExibeMensagemAtual();
        }

        private void ibt_proximo_Click(object sender, EventArgs e)
        {
            _indexMensagemAtual++;
            ExibeMensagemAtual();
        }

        private void IniciaDialog()
        {
            // This must run first, because it sets the content view that the lookups below search.
            // The body is then sized to 85% of the display width.
            CarregaComponentesVisuais();

            (FindViewById<LinearLayout>(Resource.Id.linlay_corpo_tela)).SetMinimumWidth(
                    (int) (Window.WindowManager.DefaultDisplay.Width -
                           (Window.WindowManager.DefaultDisplay.Width*0.15)));

            // Subtracting 65% leaves 35% of the display height, e.g. 1000 px gives a 350 px cap.
            txv_informacao.SetMaxHeight((int) (Window.WindowManager.DefaultDisplay.Height -
                                               (Window.WindowManager.DefaultDisplay.Height*0.65)));

            txv_informacao.SetMaxWidth((int) (Window.WindowManager.DefaultDisplay.Width -
                                              (Window.WindowManager.DefaultDisplay.Width*0.65)));

            _mensagens = MDN_MuralDeInformacoes.BuscaInformacoes();
            _indexMensagemAtual = 0;
            ExibeMensagemAtual();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.DIN_MuralInformacoes);

            txv_indice = FindViewById<TextView>(Resource.Id.txv_indice);

            txv_informacao = FindViewById<TextView>(Resource.Id.txv_informacao);
            txv_titulo = FindViewById<TextView>(Resource.Id.txv_titulo);
            FindViewById<ImageButton>(Resource.Id.ibt_proximo).Click += ibt_proximo_Click;
            FindViewById<ImageButton>(Resource.Id.ibt_anterior).Click += ibt_anterior_Click;
            // Scrolling lets text longer than the height cap still be read.
            txv_informacao.MovementMethod = new ScrollingMovementMethod();
        }

        private void ExibeMensagemAtual()
        {
            int cont = _mensagens.Length;

            // With no messages, the buttons change the index but the views are never filled.
            if (cont == 0)
            {
                return;
            }

            // Wraps at both ends: stepping back from the first message goes to the last one, and
            // stepping past the last goes to the first. An empty array returns above, before any
            // lookup.
            if (_indexMensagemAtual < 0)
            {
                _indexMensagemAtual = cont - 1;
            }

            if (_indexMensagemAtual >= cont)
            {
                _indexMensagemAtual = 0;
            }

            // Hiding the view avoids a blank title row.
            if (_mensagens[_indexMensagemAtual][0] == "")
            {
                txv_titulo.Visibility = ViewStates.Gone;
            }
            else
            {
                txv_titulo.Text = _mensagens[_indexMensagemAtual][0];
                txv_titulo.Visibility = ViewStates.Visible;
            }
            
            txv_informacao.Text = _mensagens[_indexMensagemAtual][1];
            // The counter is 1-based, e.g. index 2 of 5 shows "3 / 5".
            txv_indice.Text = (_indexMensagemAtual + 1) + " / " + cont;
        }

        private int _indexMensagemAtual;
        private String[][] _mensagens;
        
        private TextView txv_titulo;
        private TextView txv_informacao;
        private TextView txv_indice;
    }
}
