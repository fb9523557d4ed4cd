/*
 * Lists the addresses of the client whose code arrives in EXTRA_CODIGO_CLIENTE and opens
 * AC_CadastroClienteEndereco to add a new address or edit a tapped one. Any OK result from that
 * editor reloads the list. The back button is guarded. With no addresses, a user who has the right
 * to create addresses is kept on the screen, while one without it is warned and allowed out. A
 * legal-entity client with a real IE number must first pass a round trip through AC_ValidarIE. The
 * flag validouIE carries the outcome of that round trip between back presses.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Endereços do Cliente", WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class AC_ListaClienteEnderecos : ACN_Base
    {
        public const String EXTRA_CODIGO_CLIENTE = "AC_ListaClienteEnderecos_EXTRA_CODIGO_CLIENTE";

        /// <summary>
        /// Request code for the address editor. OnActivityResult treats any OK result whose code is
        /// not the IE request as an address change.
        /// </summary>
        private const int CODIGO_REQUISICAO_CAD_ENDERECO = 1;

        private ListView _lsv_enderecos;
        private TextView _txv_lista_vazia;
        private MD_Cliente _cliente;

        Ldx_DbDataTable _dtEnderecos;

        /// <summary>
        /// ABRE_VALIDAR_IE has the value 0, distinct from CODIGO_REQUISICAO_CAD_ENDERECO (1), so
        /// the two activity results can be told apart.
        /// </summary>
        enum EN_RequestCode
        {
            ABRE_VALIDAR_IE
        }
        /// <summary>
        /// Set once the IE validation has returned OK, or when no validation is needed. Nothing
        /// resets it to false.
        /// </summary>
        private bool validouIE = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.AC_ListaClienteEnderecos);
            IniciaActivity();
        }

        protected override void OnResume()
        {
            base.OnResume();
            AtualizaStatusMensagensNaoLidas(EN_Modulos.CADASTRO_ENDERECO, _cliente.Codigo);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Results that are not OK are ignored. A cancelled editor leaves the list as it is. A
            // cancelled IE validation leaves validouIE false, so the next back press opens the
            // validation again.
            if (resultCode == Result.Ok)
            {
                if (requestCode == (int)EN_RequestCode.ABRE_VALIDAR_IE)
                {
                    validouIE = true;
                }
                else
                {
                    CarregaListaEnderecos();
                }
            };
        }

        private void _lsv_enderecos_ItemClick(Object sender, AdapterView.ItemClickEventArgs e)
        {
            // Moves the table cursor to the tapped row so that FieldByName reads that row's CDEND.
            _dtEnderecos.Position = e.Position;

            Intent intent = new Intent(this, typeof(AC_CadastroClienteEndereco));
            intent.PutExtra(AC_CadastroClienteEndereco.EXTRA_ACAO, (int)ENN_AcaoDireito.EDITAR);
            intent.PutExtra(AC_CadastroClienteEndereco.EXTRA_CODIGO_ENDERECO, _dtEnderecos.FieldByName("CDEND").AsString);
            StartActivityForResult(intent, CODIGO_REQUISICAO_CAD_ENDERECO);
        }

        public override void OnBackPressed()
        {
            // When this is false, leaving is handled by the warning alert's callback, which sets
            // OK and calls the base back handler itself.
            bool permiteBloquear = true;

            // The list counts as empty if it was never loaded or if the loaded table has no rows.
            if (_dtEnderecos == null || _dtEnderecos.IsEmpty)
            {
                // A user without the right to create addresses cannot fix the empty list, so they
                // are only warned and may leave once the alert is dismissed.
                if (!new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_ENDERECO)).New)
                {
                    permiteBloquear = false;

                    Ldx_AlertDialog.Alerta("Cliente será cadastrado sem endereço!", this, delegate
                    {
                        SetResult(Result.Ok);
                        base.OnBackPressed();
                    }, true);
                }
                else
                {
                    // A user who can create addresses must add at least one address. The return
                    // keeps the activity open.
                    Ldx_AlertDialog.Alerta("O cadastro de pelo menos um endereço para o cliente é obrigatório!", this, null, true);
                    return;
                }
            }


            // Example: IdfTipoPessoa "J" with NumIE " 123 " trims to "123", which is neither blank
            // nor "ISENTO". With validouIE still false, AC_ValidarIE opens and the screen stays.
            // After an OK result sets the flag, the next back press exits.
            if (_cliente.IdfTipoPessoa == "J" && (_cliente.NumIE.Trim() != "" && _cliente.NumIE.Trim() != "ISENTO")
                && !validouIE)
            {
                AbreValidarIE();
            }
            else
            {
                validouIE = true;

                // The back handler only returns here when permiteBloquear is false, and in that
                // case the alert's callback performs the exit.
                if (permiteBloquear)
                {
                    SetResult(Result.Ok);
                    base.OnBackPressed();
                };
            }
        }

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();
            // If the extras are rejected, the title, the message button handler and the list are
            // not set up, and the alert finishes the activity.
            if (CarregaExtras())
            {
                GetTextView(Resource.Id.txv_toptitulo1).Text = "Endereços do Cliente";
                GetTextView(Resource.Id.txv_toptitulo2).Text = _cliente.RazaoSocial;
                GetImageButton(Resource.Id.ibt_topbtnmsg).Click += delegate { AbreModuloMensagens(EN_Modulos.CADASTRO_ENDERECO, _cliente.Codigo); };

                CarregaListaEnderecos();
            }
        }

        private void CarregaComponentesVisuais()
        {
            _lsv_enderecos = FindViewById<ListView>(Resource.Id.lsv_listaclienteenderecos_enderecos);
            _lsv_enderecos.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(_lsv_enderecos_ItemClick);
            _txv_lista_vazia = FindViewById<TextView>(Resource.Id.txv_listaclienteenderecos_listavazia);
            GetFrameLayout(Resource.Id.flm_topbtnmsg).Visibility = ViewStates.Visible;

            // The New right on the address module decides whether the add button gets a click
            // handler or is hidden.
            if (new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CADASTRO_ENDERECO)).New)
            {
                GetImageButton(Resource.Id.ibt_listaclienteenderecos_novoendereco).Click += delegate { AbreNovoEndereco(); };
            }

            else
            {
                GetImageButton(Resource.Id.ibt_listaclienteenderecos_novoendereco).Visibility = ViewStates.Gone;
            }

            AddDisposable(_lsv_enderecos);
            AddDisposable(_txv_lista_vazia);
        }

        private void AbreNovoEndereco()
        {
            Intent intent = new Intent(this, typeof(AC_CadastroClienteEndereco));
            intent.PutExtra(AC_CadastroClienteEndereco.EXTRA_ACAO, (int)ENN_AcaoDireito.INCLUIR);
            intent.PutExtra(AC_CadastroClienteEndereco.EXTRA_CODIGO_CLIENTE, _cliente.Codigo);
            StartActivityForResult(intent, CODIGO_REQUISICAO_CAD_ENDERECO);
        }

        private bool CarregaExtras()
        {
            String codigoCliente = Intent.GetStringExtra(EXTRA_CODIGO_CLIENTE);
            // An empty client code stops the setup. The activity finishes when the alert is
            // dismissed.
            if (codigoCliente.Length == 0)
            {
                Ldx_AlertDialog.Alerta("É obrigatório informar um cliente.", this, delegate { Finish(); });
                return false;
            }

            _cliente = new MD_Cliente(codigoCliente);
            if (_cliente.IsEmpty)
            {
                Ldx_AlertDialog.Alerta("Não foi possível carregar os dados do cliente código " + codigoCliente, this, delegate { Finish(); });
                return false;
            }

            return true;
        }

        private void CarregaListaEnderecos()
        {
            // Reloads only after a client has been loaded.
            if (_cliente != null)
            {
                // The table field is replaced on each reload, so item clicks and back presses read
                // the latest rows.
                _dtEnderecos = MD_ClienteEnderecos.BuscarEnderecos(_cliente.Codigo);

                Ldx_ListAdapter lsaEnderecos = new Ldx_ListAdapter(this, Resource.Layout.lila_listaclienteenderecos, _dtEnderecos);
                lsaEnderecos.AddCampoLista("CDEND", Resource.Id.txv_listaclienteenderecos_codigo, false);
                lsaEnderecos.AddCampoLista("DSEND", Resource.Id.txv_listaclienteenderecos_endereco, false);
                _lsv_enderecos.Adapter = lsaEnderecos;

                // The empty-list label is shown only when the query returns zero rows.
                if (_dtEnderecos.RecordCount == 0)
                {
                    _txv_lista_vazia.Visibility = ViewStates.Visible;
                }
                else
                {
                    _txv_lista_vazia.Visibility = ViewStates.Gone;
                }
            }
        }

        private void AbreValidarIE()
        {
            Intent intent = new Intent(this, typeof(AC_ValidarIE));
            intent.PutExtra(AC_ValidarIE.INTENT_E_COD_CLIENTE, _cliente.Codigo);
            StartActivityForResult(intent, (int)EN_RequestCode.ABRE_VALIDAR_IE);
        }
    }
}
