/*
 * Lists the contacts of one client and opens the contact registration screen from it. The client
 * code comes from EXTRA_CODIGO_CLIENTE. If it is missing or unknown, an alert is shown and closing
 * it finishes the screen. Tapping a row opens AC_CadastroContatos with action 1 and the contact
 * code. The new button opens it with action 2 and the client code, and only when the profile has
 * the New right. Any Ok result reloads the list.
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
    [Activity(Label = "Lista de contatos", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_ListaContatos : ACN_Base
    {
        /// <summary>
        /// Key under which callers must put the client code.
        /// </summary>
        public const string EXTRA_CODIGO_CLIENTE = "AC_ListaContatos_EXTRA_CODIGO_CLIENTE";

        /// <summary>
        /// One request code serves both the edit and new paths.
        /// </summary>
        private const int CODIGO_REQUISICAO_CAD_CONTATO = 1;
        /// <summary>
        /// Stays null when the extra is missing. OnResume and CarregaListaContatos check for null
        /// before using it.
        /// </summary>
        private MD_Cliente _cliente;
        private Ldx_DbDataTable _dtContatos;

        private TextView txv_lista_vazia;
        private ListView lsv_contatos;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.visao_vendedor_cliente_contatos);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Skipped when no client was loaded, for example while the alert that finishes the
            // screen is showing.
            if (_cliente != null)
                AtualizaStatusMensagensNaoLidas(EN_Modulos.CADASTRO_CONTATOS, _cliente.Codigo);
        }

        /// <summary>
        /// Reloads on any Ok result. This does nothing when no client was loaded.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                CarregaListaContatos();
            }
        }

        void _lsv_contatos_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Moves the table cursor to the tapped row so CDCONT is read from it.
            _dtContatos.Position = e.Position;

            Intent intent = new Intent(this, typeof(AC_CadastroContatos));
            intent.PutExtra("AC_CadastroContatos_EXTRA_ACAO", 1);
            intent.PutExtra("AC_CadastroContatos_EXTRA_CODIGO_CONTATO", _dtContatos.FieldByName("CDCONT").AsString);
            StartActivityForResult(intent, CODIGO_REQUISICAO_CAD_CONTATO);
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            // Title, header button and list are set up only for a valid client. Views are already
            // bound either way.
            if (CarregaExtras())
            {
                GetTextView(Resource.Id.txv_titulo).Text = "Lista de Contatos";
                GetTextView(Resource.Id.txv_subtitulo).Text = _cliente.RazaoSocial;

                GetImageButton(Resource.Id.btn_cabecalho).Click += delegate
                {
                    AbreModuloMensagens(EN_Modulos.CADASTRO_CONTATOS, _cliente.Codigo);
                };

                CarregaListaContatos();
            }
        }

        private void CarregaComponentesVisuais()
        {
            lsv_contatos = FindViewById<ListView>(Resource.Id.ltv_contatos);
            lsv_contatos.ItemClick += _lsv_contatos_ItemClick;

            txv_lista_vazia = FindViewById<TextView>(Resource.Id.txv_contatos_lista_vazia);

            // Without the New right, the new-contact area is hidden and NovoContato cannot be
            // reached.
            if (!new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_CONTATOS)).New)
                GetLinearLayout(Resource.Id.llt_contatos_novo).Visibility = ViewStates.Gone;
            else
                GetImageButton(Resource.Id.ibt_direita).Click += delegate
                {
                    NovoContato();
                };

            GetFrameLayout(Resource.Id.cabecalho).Visibility = ViewStates.Visible;

            AddDisposable(lsv_contatos);
            AddDisposable(txv_lista_vazia);
        }

        private void NovoContato()
        {
            Intent intent = new Intent(this, typeof(AC_CadastroContatos));
            intent.PutExtra("AC_CadastroContatos_EXTRA_ACAO", 2);
            // A new contact is given the current client's code.
            intent.PutExtra("AC_CadastroContatos_EXTRA_CODIGO_CLIENTE", _cliente.Codigo);
            StartActivityForResult(intent, CODIGO_REQUISICAO_CAD_CONTATO);
        }

        /// <summary>
        /// Returns true only when the extra holds a non-empty code that loads a client. Otherwise
        /// it shows an alert that finishes the screen. The second alert includes the code that
        /// failed to load.
        /// </summary>
        private bool CarregaExtras()
        {
            string codCliente = Intent.GetStringExtra(EXTRA_CODIGO_CLIENTE);

            if (string.IsNullOrEmpty(codCliente))
            {
                Ldx_AlertDialog.Alerta("É obrigatório informar um cliente.", this, delegate { Finish(); }, false, ENN_TipoAlerta.NENHUM);
                return false;
            }

            _cliente = new MD_Cliente(codCliente);

            if (_cliente.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente código " + codCliente, this, delegate { Finish(); }, false, ENN_TipoAlerta.NENHUM);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requeries the client's contacts and builds a new adapter on each call, then shows the
        /// empty-list text when there are no rows.
        /// </summary>
        private void CarregaListaContatos()
        {
            if (_cliente != null)
            {
                _dtContatos = MD_Contato.BuscarContatos(_cliente.Codigo);

                Ldx_ListAdapter list = new Ldx_ListAdapter(this, Resource.Layout.visao_vendedor_cliente_contatos_item, _dtContatos);
                list.AddCampoLista("DSCONT", Resource.Id.txv_contato_nome, false);
                list.AddCampoLista("DSCARG", Resource.Id.txv_contato_cargo, false);

                lsv_contatos.Adapter = list;

                if (_dtContatos.RecordCount == 0)
                    txv_lista_vazia.Visibility = ViewStates.Visible;
                else
                    txv_lista_vazia.Visibility = ViewStates.Gone;
            }
        }
    }
}
