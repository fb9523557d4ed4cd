/*
 * Lists the clients in prospection and opens the prospect registration screen from it. Tapping a
 * row opens that screen with action 1 and the row's client code. The new button opens it with
 * action 2, and the button is only available when the user's profile has the New right for the
 * prospection module. Any Ok result from that screen reloads the list from the database.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Landix;

using Modelo;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Lista de Clientes em Prospecção", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_ListaClienteProspeccao : ACN_Base
    {
        /// <summary>
        /// Model instance used only to query the prospect list.
        /// </summary>
        MD_ClienteProspeccao _clienteProspec = new MD_ClienteProspeccao();

        /// <summary>
        /// Same request code is used for both opening paths. OnActivityResult does not check it.
        /// </summary>
        private const int CODIGO_REQUISICAO_CAD_CLIENTE = 1;
        private Ldx_DbDataTable _dtCliente;

        private TextView txv_lista_vazia;
        private ListView lsv_clientes;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The layout is set here before IniciaActivity, because CarregaComponentesVisuais
            // looks up views in it.
            SetContentView(Resource.Layout.visao_vendedor_cliente_prospec);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Reloads on any Ok result, whatever the request code.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                CarregaListaClientes();
            }
        }

        void _lsv_clientes_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Moves the table cursor to the tapped row so FieldByName reads that row's CDCLPR.
            // This relies on the list rows being in the same order as the table.
            _dtCliente.Position = e.Position;

            Intent intent = new Intent(this, typeof(AC_CadastroClienteProspeccao));
            // Action 1 is sent for a tapped row, and action 2 from NovoClienteProspeccao.
            intent.PutExtra("AC_CadastroClienteProspeccao_EXTRA_ACAO", 1);
            intent.PutExtra("AC_CadastroClienteProspeccao_EXTRA_CODIGO_CLIENTE", _dtCliente.FieldByName("CDCLPR").AsString);
            StartActivityForResult(intent, CODIGO_REQUISICAO_CAD_CLIENTE);
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            GetTextView(Resource.Id.txv_titulo).Text = "Lista de Clientes em Prospecção";

            CarregaListaClientes();

            // Exibir mensagem de aviso
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.CLIENTES, "", this);
        }

        private void CarregaComponentesVisuais()
        {
            lsv_clientes = FindViewById<ListView>(Resource.Id.ltv_cliente_prospec);
            lsv_clientes.ItemClick += _lsv_clientes_ItemClick;

            txv_lista_vazia = FindViewById<TextView>(Resource.Id.txv_cliente_prospec_lista_vazia);

            // Without the New right, the new-client area is hidden and no click handler is
            // attached.
            if (!new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CLIENTE_PROSPECCAO)).New)
                GetLinearLayout(Resource.Id.llt_cliente_prospec_novo).Visibility = ViewStates.Gone;
            else
                GetImageButton(Resource.Id.ibt_direita).Click += delegate
                {
                    NovoClienteProspeccao();
                };

            GetFrameLayout(Resource.Id.cabecalho).Visibility = ViewStates.Visible;
            GetImageButton(Resource.Id.btn_cabecalho).Click += delegate
            {
                // Opens messages for the prospection module, not for the CLIENTES module used at
                // startup.
                AbreModuloMensagens(EN_Modulos.CLIENTE_PROSPECCAO, "");
            };

            AddDisposable(lsv_clientes);
            AddDisposable(txv_lista_vazia);
        }

        private void NovoClienteProspeccao()
        {
            Intent intent = new Intent(this, typeof(AC_CadastroClienteProspeccao));
            intent.PutExtra("AC_CadastroClienteProspeccao_EXTRA_ACAO", 2);
            StartActivityForResult(intent, CODIGO_REQUISICAO_CAD_CLIENTE);
        }

        /// <summary>
        /// Requeries and builds a new adapter on each call. _dtCliente is replaced, so later row
        /// clicks read the fresh table.
        /// </summary>
        private void CarregaListaClientes()
        {
            _dtCliente = _clienteProspec.SelecionarClientesProspectados();

            Ldx_ListAdapter list = new Ldx_ListAdapter(this, Resource.Layout.visao_vendedor_cliente_prospec_item, _dtCliente);
            list.AddCampoLista("CDCLPR", Resource.Id.txv_cliente_prospec_codigo, false);
            list.AddCampoLista("DSNOME", Resource.Id.txv_cliente_prospec_nome, false);

            lsv_clientes.Adapter = list;

            // The empty-list text is shown only when the query returns no rows.
            if (_dtCliente.RecordCount == 0)
                txv_lista_vazia.Visibility = ViewStates.Visible;
            else
                txv_lista_vazia.Visibility = ViewStates.Gone;
        }
    }
}
