/*
 * An Android activity edits the stored connection settings: connection type, server address, port,
 * secret, user and password, plus an optional slice-download flag. Choosing a type in the spinner
 * reloads an MDN_Conexao for that code and refills every text field, so edits not yet saved are
 * lost. Confirm checks the required fields in a fixed order, copies the text into _conexao and
 * saves it. On success it marks that code as the default, saves the checkbox if its row is
 * visible, and finishes with Result.Ok. The message button and the unread-message status are used
 * only when MDN_GlobalVars.VersaoCargaDiferente is false.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Modelo;
using Android.Graphics;
using Android.Content;
using System.Landix;
using DORTATIX;

namespace Visao
{
    [Activity(Label = "Configurar Conexão", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ACN_Conexao : ACN_Base

    {
        COB_Spinner spn_tipoConexao;
        EditText edt_endConexao;
        EditText edt_porta;
        EditText edt_secret;

        EditText edt_usuario;
        EditText edt_senha;
        CheckBox ckb_downLoadFatia;
        /// <summary>
        /// The default-constructed instance only supplies the Codigo that preselects the spinner.
        /// CarregaConexao then replaces it with one built for the selected code.
        /// </summary>
        private MDN_Conexao _conexao = new MDN_Conexao();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            IniciaActivity();
        }


        /// <summary>
        /// Reloads from storage, overwriting whatever the user typed in the fields.
        /// </summary>
        private void spn_tipoConexao_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CarregaConexao();
        }


        protected override void OnResume()
        {
            base.OnResume();

            // Refreshes the unread-message status on every resume, not only on first start, unless
            // the load-version flag is set.
            if (!MDN_GlobalVars.VersaoCargaDiferente)
                AtualizaStatusMensagensNaoLidas(EN_Modulos.CONFIGURAR_CONEXAO, null);
        }


        #region MÉTODOS

        private void IniciaActivity()
        {
            CarregaComponentesVisuais();

            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                GetTextView(Resource.Id.txt_actTitulo).Text = "Configurar Conexão";
                GetTextView(Resource.Id.txt_actCodigo).Visibility = ViewStates.Gone;
            }
            else
                GetLinearLayout(Resource.Id.preCadastro_linearHeader).Visibility = ViewStates.Gone;

            // The spinner must be filled and preselected before CarregaConexao, which reads its
            // selected value.
            CarregaSpinnerTipoConexao();
            CarregaConexao();
            CarregaCampoDownLoadFatia();
        }

        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.Conexao);
            GetFrameLayout(Resource.Id.fln_mensagem).Visibility = ViewStates.Visible;

            // When VersaoCargaDiferente is true, the message button is hidden and gets no click
            // handler.
            if (!MDN_GlobalVars.VersaoCargaDiferente)
                GetImageButton(Resource.Id.img_abrirMensagem).Click += (s, e) =>
                {
                    AbreModuloMensagens(EN_Modulos.CONFIGURAR_CONEXAO, null);
                };
            else
                GetImageButton(Resource.Id.img_abrirMensagem).Visibility = ViewStates.Gone;

            spn_tipoConexao = GetCobSpinner(Resource.Id.spn_tipoConexao);
            edt_endConexao = GetEditText(Resource.Id.edt_endConexao);
            edt_porta = GetEditText(Resource.Id.edt_porta);
            edt_secret = GetEditText(Resource.Id.edt_secret);

            edt_usuario = GetEditText(Resource.Id.edt_usuario);
            edt_senha = GetEditText(Resource.Id.edt_senha);
            ckb_downLoadFatia = FindViewById<CheckBox>(Resource.Id.ckb_downLoadFatia);

            GetButton(Resource.Id.btn_confirmar).Click += (s, e) =>
            {
                Confirmar();
            };

            edt_porta.SetFilters(Ldx_InputFilter.InteiroSemSinal(edt_porta, 5, ""));

            spn_tipoConexao.ItemSelected += spn_tipoConexao_ItemSelected;

            // Registers these views with AddDisposable. The confirm button and the message button
            // are not registered.
            AddDisposable(spn_tipoConexao);
            AddDisposable(edt_endConexao);
            AddDisposable(edt_porta);
            AddDisposable(edt_secret);

            AddDisposable(edt_usuario);
            AddDisposable(edt_senha);
            AddDisposable(ckb_downLoadFatia);

        }

        private void CarregaSpinnerTipoConexao()
        {
            spn_tipoConexao.ConfiguraSpinner(this, Resource.Layout.ItemSpinnerCobranca, Resource.Layout.ItemSpinnerCobrancaDrop, _conexao.SelecionaConexoes());
            spn_tipoConexao.SetDisplayColumn("DSCNX");
            spn_tipoConexao.SetValueColumn("CDCNX");

            // Preselects the code held by the default-constructed _conexao.
            spn_tipoConexao.SetSelectedValue(_conexao.Codigo);
        }

        private void CarregaConexao()
        {
            // Builds a fresh instance for the selected code, so Confirmar saves to that code's
            // record.
            _conexao = new MDN_Conexao(spn_tipoConexao.GetSelectedValue());

            edt_endConexao.Text = _conexao.Servidor;
            edt_porta.Text = _conexao.Porta;
            edt_secret.Text = _conexao.Secret;

            edt_senha.Text = _conexao.SenhaLMMC;
            edt_usuario.Text = _conexao.UsuarioLMMC;
        }

        private void CarregaCampoDownLoadFatia()
        {
            // Hiding the row also tells Confirmar not to store the checkbox, because it checks
            // this row's visibility.
            if (MDN_GlobalVars.ExisteParametroDownLoadFatia())
                ckb_downLoadFatia.Checked = MDN_GlobalVars.IdfEfetuaDownloadFatia;
            else
                GetTableRow(Resource.Id.tbr_chb_downloadFatia).Visibility = ViewStates.Gone;
        }

        private void Confirmar()
        {
            if (!ValidaCamposObrigatorios())
                return;

            // Fields are copied untrimmed, although validation trims them.
            _conexao.Servidor = edt_endConexao.Text;
            _conexao.Porta = edt_porta.Text;
            _conexao.Secret = edt_secret.Text;
            _conexao.UsuarioLMMC = edt_usuario.Text;
            _conexao.SenhaLMMC = edt_senha.Text;

            // If Gravar returns false, an alert is shown and the activity stays open, so nothing
            // else is updated.
            if (_conexao.Gravar())
            {
                // The saved code becomes the default connection code.
                _conexao.AtualizaCodigoConexaoPardao(_conexao.Codigo);

                if (GetTableRow(Resource.Id.tbr_chb_downloadFatia).Visibility == ViewStates.Visible)
                {
                    if (ckb_downLoadFatia.Checked)
                    {
                        // The stored "1" or "0" and the global flag are set together, so the
                        // in-memory value matches what was saved.
                        _conexao.AtualizaDownLoadFatia("1");
                        MDN_GlobalVars.IdfEfetuaDownloadFatia = true;
                    }
                    else
                    {
                        _conexao.AtualizaDownLoadFatia("0");
                        MDN_GlobalVars.IdfEfetuaDownloadFatia = false;
                    }
                }

                ShowToast("Dados de conexão confirmados com sucesso!", ToastLength.Short);

                SetResult(Result.Ok);
                Finish();
            }
            else
                Ldx_AlertDialog.Alerta("Não foi possível confirmar os dados da conexão!", this, null, true, ENN_TipoAlerta.NEGATIVO);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which alerts and focuses that field.
        /// Text made only of spaces counts as blank.
        /// </summary>
        private bool ValidaCamposObrigatorios()
        {
            if (!spn_tipoConexao.IsSelected())
            {
                Ldx_AlertDialog.Alerta("Selecione um tipo de conexão!", this, null, true, ENN_TipoAlerta.NEGATIVO);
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
    }
}
