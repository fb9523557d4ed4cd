/*
 * Shows a form for a server address, port, secret key, login and password, and sends the database
 * file with those values. The form can be prefilled from stored connection rows. OnCreate inflates
 * the layout, wires the controls and then fills the spinner from BuscaDadosConexaoLMMS. Each
 * spinner selection copies the matching row into the text boxes. Confirmar checks the required
 * fields, builds an MDN_Conexao from what was typed and starts AST_EnviarBancoLMMS for the
 * database file type.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Telephony;
using Android.Views;
using Android.Widget;

using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Enviar banco de dados ao LMMS", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.StateUnspecified | SoftInput.AdjustPan)]
    public class ACN_Manutencao_EnviarBanco : ACN_Base
    {
        #region "Variáveis"
        COB_Spinner spn_tipoConexao;
        EditText edt_endConexao;
        EditText edt_porta;
        EditText edt_secret;
        EditText edt_usuario;
        EditText edt_senha;
        
        /// <summary>
        /// Built with the external storage root path, and used here only to read the stored
        /// connection rows.
        /// </summary>
        MDN_Manutencao_Android manutencao = new MDN_Manutencao_Android(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath);
        
        public struct DadosLMMS
        {
            public string EnderecoServidor;
            public int Porta;
            public string ChaveSecreta;
            public string Login;
            public string Senha;
        }

        #endregion

        #region "Métodos"

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            IniciaActivity();
        }

        /// <summary>
        /// Runs on every selection change and rewrites all five text boxes, so anything typed by
        /// hand is replaced by the selected row.
        /// </summary>
        void spn_tipoConexao_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            ExibeConexaoTela();
        }

        #region "Métodos da Activity"
        /// <summary>
        /// The views must be looked up first, because CarregaSpinnerTipoConexao configures
        /// spn_tipoConexao and its handler writes to the text boxes.
        /// </summary>
        void IniciaActivity()
        {
            CarregaComponentesVisuais();

            CarregaSpinnerTipoConexao();
        }

        void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACN_Manutencao_EnviarBanco);

            spn_tipoConexao = GetCobSpinner(Resource.Id.spn_manutEnvBanco_tipoConexao);
            edt_endConexao = GetEditText(Resource.Id.edt_manutEnvBanco_EndConexao);
            edt_porta = GetEditText(Resource.Id.edt_manutEnvBanco_Porta);
            edt_secret = GetEditText(Resource.Id.edt_manutEnvBanco_SecretKey);
            edt_usuario = GetEditText(Resource.Id.edt_manutEnvBanco_Login);
            edt_senha = GetEditText(Resource.Id.edt_manutEnvBanco_Pass);

            GetButton(Resource.Id.btn_manutEnvBanco_Confirmar).Click += (b, c) =>
            {
                Confirmar();
            };

            // Definindo filtros
            edt_porta.SetFilters(Ldx_InputFilter.InteiroSemSinal(edt_porta, 5, ""));

            // Subscribed only after the text boxes are assigned, since the handler writes to them.
            spn_tipoConexao.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_tipoConexao_ItemSelected);

            // adicionando componenetes ao gerenciador de lembrança
            AddDisposable(spn_tipoConexao);
            AddDisposable(edt_endConexao);
            AddDisposable(edt_porta);
            AddDisposable(edt_secret);
            AddDisposable(edt_usuario);
            AddDisposable(edt_senha);
        }

        void CarregaSpinnerTipoConexao()
        {
            // A null table means there is no connection data, and the whole spinner row is hidden.
            Ldx_DbDataTable table = manutencao.BuscaDadosConexaoLMMS();

            if (table != null)
            {
                spn_tipoConexao.ConfiguraSpinner(this, Resource.Layout.ACS_Simple_Spinner_Item, Resource.Layout.ACS_Simple_Spinner, table);
                spn_tipoConexao.SetDisplayColumn("DSCNX");
                spn_tipoConexao.SetValueColumn("CDCNX");

                // With at least one row, the spinner preselects the code held by a default
                // MDN_Conexao.
                if (table.RecordCount > 0)
                {
                    MDN_Conexao cx = new MDN_Conexao();
                    spn_tipoConexao.SetSelectedValue(cx.Codigo);
                }
            }
            else
            {
                // Hiding the spinner also removes it from validation, because
                // ValidaCamposObrigatorios only checks the spinner while it is Visible.
                FindViewById(Resource.Id.ll_manutEnvBanco_tipoConexao).Visibility = ViewStates.Gone;
                spn_tipoConexao.Visibility = ViewStates.Gone; 
            }
        }

        void ExibeConexaoTela()
        {
            if (spn_tipoConexao.Adapter != null)
            {
                // The adapter's own table is reused, and moving Position to the selected index
                // makes FieldByName read that row. For example, selecting the third item sets
                // Position to 2.
                Ldx_DbDataTable table = ((Ldx_Adapter)(spn_tipoConexao.Adapter)).DataTable;
                table.Position = spn_tipoConexao.SelectedItemPosition;

                edt_endConexao.Text = table.FieldByName("SERVIDOR").AsString;
                edt_porta.Text = table.FieldByName("PORTA").AsString;
                edt_secret.Text = table.FieldByName("SECRET").AsString;
                edt_senha.Text = table.FieldByName("SENHA").AsString;
                edt_usuario.Text = table.FieldByName("LOGIN").AsString;
            }
        }

        void Confirmar()
        {
            // Verificando se todos os dados foram preenchidos
            if (ValidaCamposObrigatorios() == false) return;

            string EnderecoConexao = edt_endConexao.Text;
            // Validation has already rejected a blank port, and the box is filtered as an unsigned
            // integer with a length argument of 5. The value is turned back into a string below,
            // so "08080" would be stored as "8080".
            int Porta = int.Parse(edt_porta.Text);
            string Secret = edt_secret.Text;
            string Usuario = edt_usuario.Text;
            string Senha = edt_senha.Text;

            // Code "-1" is used instead of a stored connection code, so the connection carries
            // only the values typed on screen.
            MDN_Conexao conexaoexterna = new MDN_Conexao("-1", false);
            conexaoexterna.Servidor = EnderecoConexao;
            conexaoexterna.Porta = Porta.ToString();
            conexaoexterna.Secret = Secret;
            conexaoexterna.UsuarioLMMC = Usuario;
            conexaoexterna.SenhaLMMC = Senha;

            AST_EnviarBancoLMMS EnviarBanco = new AST_EnviarBancoLMMS(this, conexaoexterna, ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BANCO_DADOS);
            // The upload is started as a task and Confirmar returns at once, without waiting for
            // it to finish.
            EnviarBanco.Execute(null);
        }

        /// <summary>
        /// Checks the fields in screen order and stops at the first failure, showing an alert and
        /// focusing that field. Text that is only whitespace counts as blank.
        /// </summary>
        bool ValidaCamposObrigatorios()
        {
            // Only a visible spinner must have a selection; when no connection rows exist, the
            // typed fields are enough.
            if (spn_tipoConexao.Visibility == ViewStates.Visible && !spn_tipoConexao.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um tipo de conexão!", this, null, true);

                spn_tipoConexao.RequestFocus();

                return false;
            }
            else if (edt_endConexao.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Endereço de Conexão", this, null, true);

                edt_endConexao.RequestFocus();

                return false;
            }
            else if (edt_porta.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Porta de Acesso", this, null, true);

                edt_porta.RequestFocus();

                return false;
            }
            else if (edt_secret.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Chave Secreta", this, null, true);

                edt_secret.RequestFocus();

                return false;
            }
            else if (edt_usuario.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Usuário", this, null, true);

                edt_usuario.RequestFocus();

                return false;
            }
            else if (edt_senha.Text.Trim() == "")
            {
                Ldx_AlertDialog.CampoBranco("Senha", this, null, true);

                edt_senha.RequestFocus();

                return false;
            }

            return true;
        }
        #endregion

        #endregion
    }
}
