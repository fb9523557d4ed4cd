/*
 * Serves as the home screen of the app. It builds a grid of action buttons from a table of buttons
 * for the user's profile, keeping only modules the profile may view, shows client visit counts and
 * runs maintenance when the screen is created. Most buttons confirm with the user and then start
 * another activity; many are started for a result, and ProcessaActivityResult uses the
 * EN_RequestCode value to continue a chain, for example send a pending discharge first and then
 * fetch the load. Unfinished orders and client registrations are kept as code queues and reopened
 * one at a time, each reopening fired by the return of the previous one. Leaving and restarting
 * both finish with an Ok result whose INTENT_S_IDF_RESTART extra tells the caller which one
 * happened.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;

using Android.OS;
using Android.Net; 
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Content.PM;
using Persistencia;
using Modelo;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Locked to portrait. Because orientation and screen size are listed in ConfigurationChanges,
    /// Android does not recreate the activity on those changes, so OnCreate and the recovery flow
    /// in IniciaActivity do not run again on rotation.
    /// </summary>
    [Activity(Label = "Home", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = Android.Views.SoftInput.AdjustPan | Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.StateUnchanged, ConfigurationChanges = (Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize))]
    public class AC_Home : ACN_Base
    {
        #region Atributos

        /// <summary>
        /// Grid that holds the home buttons. It is filled by CarregaBotoes each time the screen is
        /// created or resumed.
        /// </summary>
        private GridView gdv_botoes;

        /// <summary>
        /// Request codes passed to StartActivityForResult and matched in ProcessaActivityResult.
        /// The names ending in _DSC_PENDENTE mark flows where a pending discharge file must be sent
        /// first, and the original action continues only when that activity returns Ok.
        /// </summary>
        private enum EN_RequestCode
        {
            CARGA = 0,
            DESCARGA_DSC_PENDENTE = 1,
            DESCARGA_DSC_GERAR = 2,
            CARGA_PAR_DSC_PENDENTE = 3,
            CARGA_COM_DSC_PENDENTE = 4,
            REENVIO_DSC_PENDENTE = 5,
            ATUALIZACAO = 6,
            ATUALIZAR_DSC_PENDENTE = 7,
            REABRIR_PEDIDO = 8,
            CLIENTES = 9,
            SOLICITAR_CARGA_COMPLETA = 10,
            SOLICITAR_CARGA_PARCIAL = 11,
            CADASTRO_CLIENTE = 12
        }

        /// <summary>
        /// Queue of codes of orders found still open at startup. Mensagem_ExibePedidoParaEdicao
        /// takes them from the front one at a time, and each return with REABRIR_PEDIDO takes the
        /// next.
        /// </summary>
        private List<string> _codigosPedidosEmAberto = new List<string>();
        /// <summary>
        /// Queue of codes of clients whose registration was left unfinished. It is drained like the
        /// order queue, each return with CADASTRO_CLIENTE taking the next code.
        /// </summary>
        private List<string> _codigosClientesComCadastroNaoFinalizado = new List<string>();

        private Modelo.ASTN_RemontaBancoDados _astRemontaBancoDados;

        /// <summary>
        /// Extra key of the result Intent. It is true when the caller should restart the app
        /// (ReiniciaApp) and false when the user chose to leave (btn_confirmaSair_Click).
        /// </summary>
        public const string INTENT_S_IDF_RESTART = "com.landix.flex.AC_Home.INTENT_S_IDF_RESTART";
        /// <summary>
        /// Static flag read when the clients screen returns; when true the home screen restarts the
        /// app instead of refreshing counts. It is reset to false in IniciaActivity on every
        /// creation.
        /// </summary>
        public static bool idfReiniciarAppAposBuscarCarga = false;
        /// <summary>
        /// Remembers, during one grid build, whether the clients check still passes. CarregaBotoes
        /// sets it to true, and Customize turns it false on the first failed check so the check is
        /// not repeated.
        /// </summary>
        private bool _realizaVerifica = true;

        /// <summary>
        /// Actions that need a password before they run. The chosen action is stored in
        /// _acaoSolicitada before the dialog opens, because ConfirmarSenha only receives the typed
        /// text.
        /// </summary>
        private enum EN_AcaoSolicitada
        {
            NENHUMA = -1,
            TROCAR_ROTA = 0
        }

        /// <summary>
        /// Set by TrocarRota_ValidaSenha and read by ExecutaAcaoSolicitada once the password is
        /// accepted. NENHUMA makes the switch do nothing.
        /// </summary>
        private EN_AcaoSolicitada _acaoSolicitada = EN_AcaoSolicitada.NENHUMA;

        #endregion

        #region Eventos

        /// <summary>
        /// The bundle is passed on so IniciaActivity can tell a fresh start (null) from a
        /// recreation.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IniciaActivity(bundle);
        }

        /// <summary>
        /// Hands every returned result to ProcessaActivityResult, which matches on the request
        /// code.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            ProcessaActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Replaces the default back behaviour: the screen closes only if the user confirms the
        /// exit dialog, through btn_confirmaSair_Click.
        /// </summary>
        public override void OnBackPressed()
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente sair do sistema?", this, btn_confirmaSair_Click, null, false);
        }

        /// <summary>
        /// Runs after OnCreate and again on each return from another screen, so the buttons and
        /// their icon states are rebuilt every time the home screen becomes visible.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // The unread message status is only refreshed when the load version matches the
            // installed version. With a mismatch most of the data layer is not used.
            if (!MDN_GlobalVars.VersaoCargaDiferente)
                AtualizaStatusMensagensNaoLidas(EN_Modulos.HOME, null);

            // Rebuilt here so that states changed in other screens show up in the button icons,
            // such as a blocked clients button or pending discharge records.
            CarregaBotoes();
        }

        /// <summary>
        /// Confirmed exit. It marks the system as not started, cancels the product listing task if
        /// it is still running, and returns Ok with the restart extra set to false.
        /// </summary>
        private void btn_confirmaSair_Click(object sender, EventArgs e)
        {
            MDN_GlobalVars.sistemaIniciado = ENN_Sistema.Nenhum;
            // The startup product listing may still be in progress; it is cancelled so it does not
            // keep running after the home screen closes.
            if (MD_GlobalVars.IdfSelecionandoProdutosInicializacao)
            {
                ACN_Inicializacao.CancelAsyncTaskSelecionaProdutos();
            }

            // Returns through SetResult so the caller can tell an exit from a restart; ReiniciaApp
            // builds the same Intent with true.
            var retorno = new Intent();
            retorno.PutExtra(INTENT_S_IDF_RESTART, false);
            SetResult(Result.Ok, retorno);
            Finish();
        }

        /// <summary>
        /// Opens backup setup directly, without a confirmation.
        /// </summary>
        private void btn_configurarBackup_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(ACN_Backup));
        }

        /// <summary>
        /// Asks for confirmation and then opens the returns update screen as a plain activity, so
        /// no result comes back here.
        /// </summary>
        private void btn_atualizarRetornos_Click(object sender, EventArgs e)
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente atualizar os retornos?", this, (b, d) =>
            {
                StartActivity(typeof(ACN_AtualizarRetornos));
            }, null, true);
        }

        /// <summary>
        /// All access checks for the clients list are done inside AbreClientes.
        /// </summary>
        private void btn_clientes_Click(object sender, EventArgs e) 
        {
            AbreClientes();
        }

        /// <summary>
        /// After confirmation, IniciaCarga decides whether a pending discharge file must be sent
        /// before the full load.
        /// </summary>
        private void btn_cargaCompelta_Click(object sender, EventArgs e) 
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente buscar uma nova carga?", this, (b, d) =>
            {
                IniciaCarga(EN_Modulos.CARGA_COMPLETA);
            }, null, true);
        }

        /// <summary>
        /// Same flow as the full load, but it passes CARGA_PARCIAL, which picks the partial request
        /// codes in IniciaCarga.
        /// </summary>
        private void btn_cargaParcial_Click(object sender, EventArgs e) 
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente buscar uma carga parcial?", this, (b, d) =>
            {
                IniciaCarga(EN_Modulos.CARGA_PARCIAL);
            }, null, true);
        }

        /// <summary>
        /// AbreRetorno chooses between the error screen and the totals screen.
        /// </summary>
        private void btn_retornos_Click(object sender, EventArgs e) 
        {
            AbreRetorno();
        }

        private void btn_configuraConexao_Click(object sender, EventArgs e) 
        {
            StartActivity(typeof(ACN_Conexao));
        }

        /// <summary>
        /// After confirmation, IniciaDescarregar first makes sure no orders or client registrations
        /// are left unfinished.
        /// </summary>
        private void btn_descarregar_Click(object sender, EventArgs e) 
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente realizar novo envio de registros?", this, (b, d) =>
            {
                IniciaDescarregar();
            }, null, true);
        }

        /// <summary>
        /// Starts the multi-step route change chain, which ends with all local data being deleted
        /// and the app restarted.
        /// </summary>
        private void btn_trocarRota_Click(object sender, EventArgs e)
        {
            TrocarRota_IniciaTrocarRota();
        }

        /// <summary>
        /// After confirmation, a pending discharge file is sent first when one exists; otherwise
        /// the resend screen opens.
        /// </summary>
        private void btn_reenviarDescarga_Click(object sender, EventArgs e) 
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente reenviar descarga?", this, (b, d) =>
            {
                IniciaReenvioDescarga();
            }, null, true);
        }

        /// <summary>
        /// IniciaAtualizarSistema checks the version state and any pending discharge before opening
        /// the update screen.
        /// </summary>
        private void btn_atualizarSistema_Click(object sender, EventArgs e) 
        {
            Ldx_AlertDialog.Confirmar("Deseja realmente buscar a atualização do sistema?", this, (b, d) =>
            {
                IniciaAtualizarSistema();
            }, null, true);
        }

        /// <summary>
        /// Logs the call, then asks for confirmation before requesting that a full load be
        /// generated.
        /// </summary>
        private void btn_solicitarCargaCompelta_Click(object sender, EventArgs e) 
        {
            MDN_GlobalVars.EscreveLogGeral(String.Format("AC_Home.btn_solicitarCargaCompelta_Click(object sender, EventArgs e)"), Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            Ldx_AlertDialog.Confirmar("Deseja realmente solicitar a geração de carga completa?", this, (b, d) =>
            {
                AbreSolicitarCarga(EN_TipoSolicitacaoCarga.COMPLETA);
            }, null, true);
        }

        /// <summary>
        /// Same as the full load request, with type PARCIAL.
        /// </summary>
        private void btn_solicitarCargaParcial_Click(object sender, EventArgs e)
        {
            MDN_GlobalVars.EscreveLogGeral(String.Format("AC_Home.btn_solicitarCargaParcial_Click(object sender, EventArgs e)"), Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            Ldx_AlertDialog.Confirmar("Deseja realmente solicitar a geração de carga parcial?", this, (b, d) =>
            {
                AbreSolicitarCarga(EN_TipoSolicitacaoCarga.PARCIAL);
            }, null, true);
        }

        /// <summary>
        /// The administration screen opens only if the team's platform type passes the pre-sales
        /// platform check; otherwise the message filled in by the check is shown.
        /// </summary>
        private void btn_supervisor_Click(object sender, EventArgs e)
        {
            string mensagem = "";
            if (!MDN_TipoPlataforma.VerificaPlataformaCarga(MDN_GlobalVars.Usuario.Equipe.CodigoTipoPlataforma, ENN_TipoSistema.PRE_VENDA, ref mensagem, MDN_GlobalVars.ParametrosGlobais.IdfValidaPlataforma))
            {
                Ldx_AlertDialog.Alerta(mensagem, this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
           
            StartActivity(typeof(AC_AdministracaoVenda));
        }

        /// <summary>
        /// No check here, because CarregaBotoes only adds this button when the approval rules are
        /// met.
        /// </summary>
        private void btn_aprovacaoPedidos_Click(object sender, EventArgs e) 
        {
            StartActivity(typeof(AC_AprovacaoPedidos));
        }

        /// <summary>
        /// Opens the price and stock lookup and passes 1 in its INTENT_I_TYPE_CONSULT extra.
        /// </summary>
        private void btn_consultPriceStock_Click(object sender, EventArgs e)
        {
            var it = new Intent(this, typeof(AC_ConsultaPrecoEstoque));
            it.PutExtra(AC_ConsultaPrecoEstoque.INTENT_I_TYPE_CONSULT, 1);
            StartActivity(it);
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Setup done on creation. The layout and buttons are always loaded. The maintenance,
        /// recovery and warning steps run only when the load version matches the installed one;
        /// with a mismatch the user only gets a warning to update the system.
        /// </summary>
        private void IniciaActivity(Bundle bundle)
        {
            // Cleared on each creation so a value left from an earlier clients session does not
            // force a restart.
            idfReiniciarAppAposBuscarCarga = false;
            CarregaComponentesVisuais();
            // Header shows today's date in the long format of the device culture, plus the app
            // version.
            GetTextView(Resource.Id.tv_home_data).Text = DateTime.Now.ToLongDateString();
            string aux_version = "Orbis Mobile - Versão " + MDN_AssemblyInformation.Version;
            GetTextView(Resource.Id.tv_home_version).Text = aux_version;
            // Stores the screen size in dp in MD_GlobalVars before the buttons are built, so later
            // code can read it.
            SelecionaTamanhoTela();
            CarregaBotoes();
            if (!MDN_GlobalVars.VersaoCargaDiferente)
            {
                // Starts the client visit count refresh; the text views are filled in when it
                // completes in OnPosStatusClientes.
                ExecutaAtualizaStatusClientes();
                MDN_GlobalVars.GravaLogModulo(EN_Modulos.HOME, ENN_AcaoDireito.EXECUTAR, "");
                MD_DescargaDiaria.ExecutaManutencaoTabelasFixas();
                // IdfRegraPromocaoCombo picks the promotion engine: "2" refreshes rights for
                // commercial policies, "3" for discount campaigns, and any other value skips both.
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                {
                    MD_PoliticaComercial.ExecutaAtualizacaoDireitosParametros();
                }
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3")
                {
                    MD_CampanhaDesconto.ExecutaAtualizacaoDireitosParametros();
                }

                // A file named .nomedia tells Android media scanners to skip a folder. It is
                // created when the profile may view product images but must not expose them in the
                // gallery, and only if it is not already there.
                if (MDN_Direitos.PossuiDireitoModulo(EN_Modulos.VIS_IMAGENS_PRODUTO) && !MDN_GlobalVars.ParametrosPerfil.IdfExibeImagensGaleria &&
                    !Ldx_File.Existe(MDN_Diretorios.DirArquivosImagens + ".nomedia"))
                {
                    File.Create(MDN_Diretorios.DirArquivosImagens + ".nomedia").Close();

                }
                // When gallery display is enabled, the marker is removed so the product images
                // become visible to gallery apps.
                if (MDN_GlobalVars.ParametrosPerfil.IdfExibeImagensGaleria && Ldx_File.Existe(MDN_Diretorios.DirArquivosImagens + ".nomedia"))
                {
                    File.Delete(MDN_Diretorios.DirArquivosImagens + ".nomedia");

                }

                //Exibicao automatica do mural deve acontecer apenas se for o onCreate.
                if (bundle == null)
                {
                    // bundle is null on a fresh start and not null when Android rebuilds the
                    // activity from saved state, so the notice board does not pop up again after a
                    // rebuild.
                    ValidaMuralDeInformacoes();
                }

                // Starts the recovery of orders and client registrations left unfinished. When
                // nothing is pending it ends by showing the home messages.
                ValidaAbrePedidosAbertos();
                // A beta build is logged at error level so it stands out in the logs, and a
                // warning is shown every time the screen is created.
                if (MDN_GlobalVars.VersaoBeta.Idf_beta.Equals("1"))
                {
                    MDN_GlobalVars.EscreveLogGeral("[[[[[ Aplicativo VERSÃO BETA! ]]]]]", Ldx_Log.EN_NiveisLog.ERRO);
                    Ldx_AlertDialog.Alerta("ATENÇÃO!\nA aplicação instalada encontra-se em fase de desenvolvimento e testes (Versão Beta).", this, null, false, ENN_TipoAlerta.NEGATIVO);
                }
            }
            else 
            {
                // With mismatched versions nothing else is loaded; CarregaBotoes offers only load,
                // update and connection buttons in this state.
                Ldx_AlertDialog.Alerta("A versão do Sistema instalada no aparelho está diferente da versão da carga!\nAtualize o Sistema!", this, null, true, ENN_TipoAlerta.NENHUM);
            }
        }

        /// <summary>
        /// Inflates the layout, keeps a reference to the grid, shows the message area and wires the
        /// message button. It must run before CarregaBotoes, which uses gdv_botoes.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.act___home);

            gdv_botoes = FindViewById<GridView>(Resource.Id.gdv_botoes);

            //Exibe mensagens da central
            GetFrameLayout(Resource.Id.fl_mensagem).Visibility = ViewStates.Visible;

            // Opens the messages module for HOME every time it is tapped.
            GetImageButton(Resource.Id.imgb_mensagem).Click += (sender, e) =>
            {
                AbreModuloMensagens(EN_Modulos.HOME, null);
            };

            // With IdfContadorIrrestrito the counter label reads as a client quantity instead of
            // the default label from the layout.
            if (!MDN_GlobalVars.VersaoCargaDiferente && MDN_GlobalVars.ParametrosGlobais.IdfContadorIrrestrito)
            {
                GetTextView(Resource.Id.tv_home_clientes).Text = "QUANTIDADE\nDE CLIENTES";
            }

            // Registers the grid with the base class's AddDisposable.
            AddDisposable(gdv_botoes);
        }

        /// <summary>
        /// Builds a new adapter on every call and assigns it to the grid. The buttons either come
        /// from a fixed set of three (version mismatch) or from the profile's button table filtered
        /// by access rights.
        /// </summary>
        private void CarregaBotoes()
        {
            // Reset so Customize runs the clients check again for this build.
            _realizaVerifica = true;
            // ScreenLayout is masked with SizeMask to get the size class. Small and normal screens
            // get 3 columns; large and xlarge keep the column count set in the layout.
            if ((Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) ==
                Android.Content.Res.ScreenLayout.SizeSmall ||
                (Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) ==
                Android.Content.Res.ScreenLayout.SizeNormal)
                gdv_botoes.SetNumColumns(3);
            // Each button uses the grd_botao_home_3 layout; the adapter is given the text and icon
            // view ids inside it.
            Ldx_ButtonsAdapter adapter = new Ldx_ButtonsAdapter(this, Resource.Layout.grd_botao_home_3, Resource.Id.tv_grd_botao_home, Resource.Id.ico_grd_botao_home);

            // With mismatched versions only these three buttons appear, whatever the profile's
            // table says, so the user can still fetch a load, update or fix the connection.
            if (MDN_GlobalVars.VersaoCargaDiferente)
            {
                adapter.AddButton(Resource.Drawable.Icone_CargaCompleta,
                    GetString(Resource.String.Home_Btn_BuscarCompleta),
                    btn_cargaCompelta_Click);

                adapter.AddButton(Resource.Drawable.Icone_AtualizacaoSistema,
                    GetString(Resource.String.Home_Btn_AtualizarSistema),
                    btn_atualizarSistema_Click);

                adapter.AddButton(Resource.Drawable.Icone_ConfigurarConexao,
                    GetString(Resource.String.Home_Btn_ConfigurarConexao),
                    btn_configuraConexao_Click);

                gdv_botoes.Adapter = adapter;
            }
            else
            {
                // Lists the button keys set up for this profile on the HOME module, in display
                // order NUOREX. Single quotes in the profile code are doubled so the value stays
                // inside its SQL string literal.
                Ldx_DbDataTable dtbBotoes = MDN_GlobalVars.ExecutaSelectDataTable(
                        " SELECT BOT.DSCHVE AS DSCHVE" +
                        "  FROM TMVSBOTOES BOT" +
                        "       INNER JOIN TMVSBOTOESEXIB EXB" +
                        "          ON (EXB.CDMODL = BOT.CDMODL AND" +
                        "              EXB.DSCHVE = BOT.DSCHVE AND" +
                        "              EXB.CDPRFL = '" + Convert.ToString(MDN_GlobalVars.Usuario.Perfil.Codigo).Replace("'", "''") + "')" +
                        "  WHERE BOT.CDMODL = '" + (int)EN_Modulos.HOME + "'" +
                        "  ORDER BY EXB.NUOREX ");

                // With no rows the adapter is never assigned and the grid keeps whatever adapter
                // it had before.
                if (!dtbBotoes.IsEmpty)
                {
                    do
                    {
                        // DSCHVE holds a module code. Each known code adds its button only if the
                        // profile has the View right for that module; codes not listed in the
                        // switch add nothing.
                        switch (dtbBotoes.FieldByName("DSCHVE").AsInteger)
                        {
                            // Clients and Send data are the only buttons added with a module code
                            // as the fourth argument. Customize compares view.Id with these same
                            // codes to change their icons.
                            case (int)EN_Modulos.CLIENTES:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CLIENTES)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_Clientes,
                                        GetString(Resource.String.Home_Btn_Clientes),
                                        btn_clientes_Click, (int)EN_Modulos.CLIENTES);
                                }
                                break;
                            case (int)EN_Modulos.CARGA_COMPLETA:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CARGA_COMPLETA)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_CargaCompleta,
                                        GetString(Resource.String.Home_Btn_BuscarCompleta),
                                        btn_cargaCompelta_Click);
                                }
                                break;
                            case (int)EN_Modulos.CARGA_PARCIAL:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CARGA_PARCIAL)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_CargaParcial,
                                        GetString(Resource.String.Home_Btn_BuscarParcial),
                                        btn_cargaParcial_Click);
                                }
                                break;
                            case (int)EN_Modulos.DESCARREGAR:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.DESCARREGAR)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_EnviarDados,
                                        GetString(Resource.String.Home_Btn_EnviarDados),
                                        btn_descarregar_Click, (int)EN_Modulos.DESCARREGAR);
                                }
                                break;
                            case (int)EN_Modulos.ATUALIZAR_SISTEMA:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.ATUALIZAR_SISTEMA)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_AtualizacaoSistema,
                                        GetString(Resource.String.Home_Btn_AtualizarSistema),
                                        btn_atualizarSistema_Click);
                                }
                                break;
                            case (int)EN_Modulos.CONFIGURAR_CONEXAO:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONFIGURAR_CONEXAO)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_ConfigurarConexao,
                                        GetString(Resource.String.Home_Btn_ConfigurarConexao),
                                        btn_configuraConexao_Click);
                                }
                                break;
                            case (int)EN_Modulos.REENVIAR_DESCARGA:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.REENVIAR_DESCARGA)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_ReenviarDescarga,
                                        GetString(Resource.String.Home_Btn_ReenviarDescarga),
                                        btn_reenviarDescarga_Click);
                                }
                                break;
                            case (int)EN_Modulos.RETORNOS:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.RETORNOS)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_ExportarDados,
                                        GetString(Resource.String.Home_Btn_Retornos),
                                        btn_retornos_Click);
                                }
                                break;
                            case (int)EN_Modulos.TROCAR_ROTA:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.TROCAR_ROTA)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_TrocarVendedor,
                                        GetString(Resource.String.Home_Btn_TrocarVendedor),
                                        btn_trocarRota_Click);
                                }
                                break;
                            case (int)EN_Modulos.CONFIGURAR_BACKUP:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONFIGURAR_BACKUP)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_ConfiguraBackup,
                                        GetString(Resource.String.home_btn_configurar_backup),
                                        btn_configurarBackup_Click);
                                }
                                break;
                            case (int)EN_Modulos.ATUALIZAR_RETORNOS:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.ATUALIZAR_RETORNOS)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_AtualizarRetornos,
                                        GetString(Resource.String.home_btn_atualizar_retornos),
                                        btn_atualizarRetornos_Click);
                                }
                                break;
                            case (int)EN_Modulos.SOLICITA_CARGA_COMPLETA:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.SOLICITA_CARGA_COMPLETA)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_SolicitaCarga,
                                        GetString(Resource.String.Home_Btn_SolicitarCarga),
                                        btn_solicitarCargaCompelta_Click);
                                }
                                break;
                            case (int)EN_Modulos.SOLICITA_CARGA_PARCIAL:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.SOLICITA_CARGA_PARCIAL)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_SolicitaCargaParcial,
                                        GetString(Resource.String.Home_Btn_SolicitarCargaParcial),
                                        btn_solicitarCargaParcial_Click);
                                }
                                break;
                            case (int)EN_Modulos.ADMINISTRACAO_VENDAS:
                                // Besides the View right, administration needs the global module
                                // switch turned on and the user's team marked as supervisor.
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.ADMINISTRACAO_VENDAS)).View) && MDN_GlobalVars.ParametrosGlobais.IdfHabilitaModuloAdminVenda && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor)
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_AdministracaoVendas,
                                        GetString(Resource.String.act_home_btn_acesso_administracao_venda),
                                        btn_supervisor_Click);
                                }
                                break;
                            case (int)EN_Modulos.APROVACAO_PEDIDOS:
                                // Approval is shown to commercial approvers, or to supervisor
                                // approvers only when the team is also a supervisor team. For
                                // example, APROVADOR_SUPERVISOR with IdfSupervisor false gets no
                                // button.
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.APROVACAO_PEDIDOS)).View) && ((MDN_GlobalVars.Usuario.Equipe.TipoUsuarioAprovaPedido == EN_TipoUsuarioAprovacao.APROVADOR_SUPERVISOR && MDN_GlobalVars.Usuario.Equipe.IdfSupervisor) ||
                                MDN_GlobalVars.Usuario.Equipe.TipoUsuarioAprovaPedido == EN_TipoUsuarioAprovacao.APROVADOR_COMERCIAL))
                                {
                                    adapter.AddButton(Resource.Drawable.Icone_AprovacaoPedidos,
                                        GetString(Resource.String.home_btn_aprovacao_pedidos),
                                        btn_aprovacaoPedidos_Click);
                                }
                                break;
                            case (int)EN_Modulos.CONSULTAR_PRECO_ESTOQUE:
                                if ((new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.CONSULTAR_PRECO_ESTOQUE)).View))
                                {
                                    adapter.AddButton(Resource.Drawable.icone_consult_price_stock,
                                        GetString(Resource.String.act_home_btn_consult_price_stock),
                                        btn_consultPriceStock_Click);
                                }
                                break;

                        }
                    } while (dtbBotoes.Next());

                    // Customize is set after the adapter is assigned, so it is called for each
                    // button view the adapter produces.
                    gdv_botoes.Adapter = adapter;
                    ((Ldx_ButtonsAdapter)gdv_botoes.Adapter).Customize = Customize;
                    dtbBotoes.Dispose();
                }
            }
        }

        /// <summary>
        /// Called for each button view. It swaps icons to show state: a blocked clients icon when
        /// the access check fails, and send icons that show pending records or a pending file.
        /// </summary>
        void Customize(View view, int position)
        {
            // The check runs only while _realizaVerifica is true. For example, if the first call
            // for the clients view fails, the flag becomes false and later calls skip straight to
            // the blocked icon. While the check passes, it runs again on each call.
            if (view.Id == (int)EN_Modulos.CLIENTES && _realizaVerifica && !VerificaLiberacaoClientes())
                _realizaVerifica = false;


            // Once the flag is false, the clients icon stays blocked for the rest of this build.
            if (view.Id == (int)EN_Modulos.CLIENTES && !_realizaVerifica)
                view.FindViewById<ImageView>(Resource.Id.ico_grd_botao_home).SetBackgroundResource(Resource.Drawable.Icone_ClientesBloqueado);

            // Pending records give the blocked send icon.
            if (view.Id == (int)EN_Modulos.DESCARREGAR && MD_DescargaDiaria.VerificaRegistrosPendentes())
                view.FindViewById<ImageView>(Resource.Id.ico_grd_botao_home).SetBackgroundResource(Resource.Drawable.Icone_EnviarDadosBloqueado);

            // Runs after the records check, so when a pending discharge file exists its icon
            // replaces the one set just above.
            if (view.Id == (int)EN_Modulos.DESCARREGAR &&
                Ldx_File.Existe(MDN_Diretorios.DirExportacao + MD_DescargaDiaria.s_NomeArquivoDescargaPendente))
                view.FindViewById<ImageView>(Resource.Id.ico_grd_botao_home).SetBackgroundResource(Resource.Drawable.Icone_EnviarDadosDispavel);

        }

        /// <summary>
        /// Verifica se deve exibir o mural de informações ao usuário
        /// </summary>
        private bool ValidaMuralDeInformacoes()
        {
            // Shows the notice board dialog only when the profile may view it and the global
            // IdfMuralEntrada option is on. Returns true only when the dialog was shown.
            MDN_Direitos direitos = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.MURAL_DE_INFORMACOES));
            if (direitos.View)
            {
                if (MDN_GlobalVars.ParametrosGlobais.IdfMuralEntrada)
                {
                    new DIN_MuralInformacoes(this).Show();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Valida Mensagens que precisam ser exibidas na home.
        /// </summary>
        private bool ValidaMensagemHome()
        {
            // Delegates to ACN_Mensagem, which decides whether home messages need to be shown, and
            // always returns true.
            ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.HOME, "", this);
            return true;
        }

        /// <summary>
        /// Runs the two team counting calls on the current thread, then hands
        /// AtualizaStatusClientes to AST_Generica with OnPosStatusClientes as the post-execute
        /// step.
        /// </summary>
        private void ExecutaAtualizaStatusClientes()
        {
            MDN_GlobalVars.Usuario.Equipe.QuantidadeClientesDiaVisita();
            decimal quantidadeMotivosNaoVenda = (decimal)MDN_GlobalVars.Usuario.Equipe.QuantidadeMotivosNaoVenda();

            new AST_Generica
            {
                MetodoExecucao = AtualizaStatusClientes,
                OnPosPostExecute = OnPosStatusClientes
            }.Execute(null);
        }

        /// <summary>
        /// Gets the three counters from the team through ref arguments and returns them as an array
        /// in a fixed order: visited, not visited, out of route.
        /// </summary>
        private object AtualizaStatusClientes(object[] param)
        {
            Int32 AComVisita = 0;
            Int32 SemVisita = 0;
            Int32 ForaDeRota = 0;

            MDN_GlobalVars.Usuario.Equipe.StatusClientesVisita(ref AComVisita, ref SemVisita, ref ForaDeRota);

            // OnPosStatusClientes reads these values by index 0, 1 and 2, so the order must stay
            // as it is.
            return new object[] { AComVisita, SemVisita, ForaDeRota };
        }

        /// <summary>
        /// Writes the counters into the header. The out-of-route value and its label are shown only
        /// when the profile may view the no-sale reasons module; otherwise both are hidden.
        /// </summary>
        public void OnPosStatusClientes(int idAsyncTask, Object result)
        {
            GetTextView(Resource.Id.tv_home_cli_atend).Text = (((Object[])result)[0]).ToString();
            GetTextView(Resource.Id.tv_home_cli_n_atend).Text = (((Object[])result)[1]).ToString();

            if (new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(EN_Modulos.MOTIVO_NAO_VENDA)).View)
            {
                GetTextView(Resource.Id.tv_home_cli_fora_rot).Text = (((Object[])result)[2]).ToString();
            }
            else
            {
                GetTextView(Resource.Id.tv_home_cli_fora_rot).Visibility = ViewStates.Gone;
                GetTextView(Resource.Id.tv_label_fora_rota).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Verifica se o acesso aos clientes está liberado
        /// </summary>
        private bool VerificaLiberacaoClientes()
        {
            // Runs the same checks as AbreClientes, but returns false on the first failure instead
            // of showing a message. It does not check the device IMEI or MAC. Customize uses it
            // only to pick the icon.
            if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido != EN_ModuloPedido.MODULO_1)
            {
                return false;
            }

            // A false return from the date, time and load validity check also makes the clients
            // icon show as blocked.
            if (!ValidaDataHoraAlteradaValidadeCarga()) { return false; }

            int Versao = 0;
            // A result of 0 or 1 means the installed version is lower or higher than the team's
            // version (see the messages in AbreClientes); both block access.
            Versao = MDN_GlobalVars.ValidaVersaoSistema();

            if (Versao == 0)
            {
                return false;
            }
            else if (Versao == 1)
            {
                return false;
            }

            string mensagem = "";
            if (!MDN_TipoPlataforma.VerificaPlataformaCarga(MDN_GlobalVars.Usuario.Equipe.CodigoTipoPlataforma, ENN_TipoSistema.PRE_VENDA, ref mensagem, MDN_GlobalVars.ParametrosGlobais.IdfValidaPlataforma))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the open order queue. If any order is open, it starts the recovery flow and
        /// returns false. Otherwise it moves on to unfinished client registrations and returns that
        /// result, so true means nothing is pending at all.
        /// </summary>
        private bool ValidaAbrePedidosAbertos()
        {
            // Cleared first so a second call, for example from IniciaDescarregar, does not queue
            // codes twice.
            _codigosPedidosEmAberto.Clear();
            Ldx_DbDataTable dtb_pedidosEmAberto = MDN_GlobalVars.Usuario.Equipe.SelecionaPedidosAbertos();
            // First() is called before the do/while because the loop reads the current row before
            // moving on; the RecordCount check keeps the loop from reading an empty table.
            if (dtb_pedidosEmAberto.RecordCount > 0)
            {
                dtb_pedidosEmAberto.First();
                do
                {
                    _codigosPedidosEmAberto.Add(dtb_pedidosEmAberto.FieldByName("CDPED").AsString);
                } while (dtb_pedidosEmAberto.Next());
            }
            dtb_pedidosEmAberto.Dispose();

            // The recovery alert goes first; after the user accepts, the database rebuild runs.
            if (_codigosPedidosEmAberto.Count > 0)
            {
                ExibeMensagemAntesRemontarBanco();

                // With IdfRegraPromocaoCombo "2" the first order is also reopened right away,
                // without waiting for the rebuild.
                if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                {
                    Mensagem_ExibePedidoParaEdicao();
                }

                // False tells callers such as IniciaDescarregar to stop, because the user now has
                // to go through the recovery screens.
                return false;
            }

            // Only reached when no order is open, so client registrations are reopened after all
            // orders are done.
            return ValidaAbreClientesComCadastroNaoFinalizado();
        }

        /// <summary>
        /// Tells the user this order will be reopened. After the alert, quotes first go through
        /// ExecutaManutencaoOrcamento; when that returns false, the order is only continued through
        /// the eOk callback of the removed-products dialog.
        /// </summary>
        private void Mensagem_ExibePedidoParaEdicao(MD_PedidoMD1 pedido)
        {
            Ldx_AlertDialog.Alerta("O pedido " + pedido.Codigo + " não foi encerrado corretamente e será reaberto para finalização!", this, (s, e) =>
            {
                if (pedido.IdfOrcamento)
                {
                    // A false result means either an error was shown (the callback never fires) or
                    // the removed products dialog is on screen and will call
                    // ContinuaAlteracaoPedido when closed. The return avoids opening the order
                    // twice.
                    if (!ExecutaManutencaoOrcamento(pedido, this, (s1, e1) => { ContinuaAlteracaoPedido(pedido); }))
                        return;
                }
                ContinuaAlteracaoPedido(pedido);
            }, false, ENN_TipoAlerta.NENHUM);
        }

        /// <summary>
        /// Takes the next open order from the queue, or starts on unfinished client registrations
        /// once the queue is empty. Called at startup and again each time a reopened order returns.
        /// </summary>
        private void Mensagem_ExibePedidoParaEdicao()
        {
            if (_codigosPedidosEmAberto.Count > 0)
            {
                // Only MODULO_1 orders are rebuilt; with any other module the method does nothing
                // and the queue is left as it is.
                if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
                {
                    var pedido = new MD_PedidoMD1(_codigosPedidosEmAberto[0], "TMVSCAB");
                    // Any open promotion is removed before reopening, by the active engine: "2"
                    // drops the open policy and the gift order, "3" drops the open campaign.
                    if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "2")
                    {
                        pedido.RemovePoliticaAberta();
                        pedido.RemovePedidoBrinde();
                    }
                    else if (MDN_GlobalVars.ParametrosPerfil.IdfRegraPromocaoCombo == "3")
                    {
                        pedido.RemoveCampanhaAberta();
                    }

                    // Removed before the dialog so the next call takes the next code. With codes A
                    // and B, this call opens A leaving [B], the return opens B leaving [], and the
                    // next return goes on to clients.
                    _codigosPedidosEmAberto.RemoveAt(0);
                    Mensagem_ExibePedidoParaEdicao(pedido);
                }
            }
            else
            {
                // Reached when the queue is empty, usually after the last reopened order returns
                // with REABRIR_PEDIDO.
                ValidaAbreClientesComCadastroNaoFinalizado();
            }
        }

        /// <summary>
        /// Puts the order into edit mode and opens the order screen for result. If that fails, it
        /// shows an error and the chain stops for this order, since REABRIR_PEDIDO will not come
        /// back.
        /// </summary>
        private void ContinuaAlteracaoPedido(MD_PedidoMD1 pedido)
        {
            if (pedido.AbrePedidoEdicao())
            {
                Intent IntAux = new Intent(this, typeof(AC_PedidoMD1));
                IntAux.PutExtra(AC_PedidoMD1.INTENT_E_COD_PEDIDO, pedido.Codigo);
                StartActivityForResult(IntAux, (int)EN_RequestCode.REABRIR_PEDIDO);
            }
            else
            {
                Ldx_AlertDialog.Erro("Não foi possível abrir o pedido para a edição!", this, null, true);
            }
        }

        /// <summary>
        /// Checks a quote against the current load before it is reopened. Returns true only when
        /// the check passes and no product was removed. On a check failure it shows the error and
        /// returns false. When products were removed it lists them and returns false, leaving eOk
        /// to continue once the user closes the dialog.
        /// </summary>
        public static bool ExecutaManutencaoOrcamento(MD_PedidoMD1 pedido, Context context, EventHandler eOk)
        {
            var dtbProdutosRemovidos = new Ldx_DbDataTable(new DataTable());
            string mensagem = "";
            // The check fills dtbProdutosRemovidos and mensagem through ref arguments.
            if (!pedido.ValidaExecutaManutencaoOrcamento(ref dtbProdutosRemovidos, ref mensagem))
            {
                dtbProdutosRemovidos.Dispose();
                Ldx_AlertDialog.Erro(mensagem, context, null, true);

                return false;
            }

            // Any removed product counts as "do not continue now": the dialog's eOk callback takes
            // over.
            if (dtbProdutosRemovidos.RecordCount > 0)
            {
                var Alerta = new Ldx_AlertDialog(context);
                // eOk is attached as the OK action, which lets the caller resume after the user
                // has read the list.
                Alerta.PreparaLayoutPropriedadeValor(null, 0, eOk);
                Alerta.AddPropriedade("A carga foi atualizada e " + dtbProdutosRemovidos.RecordCount + " produto(s) foi(ram) excluído(s) do pedido por falta de informações essenciais à negociação!");

                // The header row matches what each value line holds: item description, with
                // derivation when derivations are in use, followed by the reason.
                if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
                {
                    Alerta.AddPropriedade("- Produto | Derivação");
                }
                else
                {
                    Alerta.AddPropriedade("- Produto");
                }

                Alerta.AddPropriedade("* " + "Motivo");

                // Each removed product adds two value lines: DSITEM with a "- " prefix and DSMOT
                // with a "* " prefix, matching the two header rows.
                dtbProdutosRemovidos.First();
                do
                {
                    Alerta.AddValor("- " + dtbProdutosRemovidos.FieldByName("DSITEM").AsString);
                    Alerta.AddValor("* " + dtbProdutosRemovidos.FieldByName("DSMOT").AsString);
                } while (dtbProdutosRemovidos.Next());

                Alerta.Show();

                dtbProdutosRemovidos.Dispose();

                return false;
            }

            // Nothing was removed, so the caller may reopen the quote right away.
            return true;
        }

        /// <summary>
        /// Fills the queue of clients with unfinished registration. If any exist it reopens the
        /// first and returns false; otherwise it shows the home messages and returns true.
        /// </summary>
        private bool ValidaAbreClientesComCadastroNaoFinalizado()
        {
            _codigosClientesComCadastroNaoFinalizado.Clear();

            Ldx_DbDataTable dtb_pedidosEmAberto = MD_Cliente.SelecionaClientesComCadastroNaoFinalizado();
            if (dtb_pedidosEmAberto.RecordCount > 0)
            {
                dtb_pedidosEmAberto.First();
                do
                {
                    _codigosClientesComCadastroNaoFinalizado.Add(dtb_pedidosEmAberto.FieldByName("CDCL").AsString);
                } while (dtb_pedidosEmAberto.Next());
            }
            dtb_pedidosEmAberto.Dispose();

            // Home messages wait until every client in the queue has been handled;
            // Mensagem_ExibeClienteParaEdicao shows them once the queue is empty.
            if (_codigosClientesComCadastroNaoFinalizado.Count > 0)
            {
                Mensagem_ExibeClienteParaEdicao();
                return false;
            }
            else
            {
                // The end of the startup recovery chain when nothing is pending.
                ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.HOME, "", this);
                return true;
            }
        }

        /// <summary>
        /// Takes the next client from the queue, or shows home messages once it is empty. Called at
        /// the start and on each CADASTRO_CLIENTE return.
        /// </summary>
        private void Mensagem_ExibeClienteParaEdicao()
        {
            if (_codigosClientesComCadastroNaoFinalizado.Count > 0)
            {
                var cliente = new MD_Cliente(_codigosClientesComCadastroNaoFinalizado[0]);
                _codigosClientesComCadastroNaoFinalizado.RemoveAt(0);
                Mensagem_ExibeClienteParaEdicao(cliente);
            }
            else
            {
                ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.HOME, "", this);
            }
        }

        /// <summary>
        /// Warns that the registration will be reopened and opens the registration screen after the
        /// alert is closed.
        /// </summary>
        private void Mensagem_ExibeClienteParaEdicao(MD_Cliente cliente)
        {
            Ldx_AlertDialog.Alerta("O cadastro do cliente " + cliente.Codigo + " não foi encerrado corretamente e será reaberto para finalização!", this, (s, e) =>
            {
                ContinuaAlteracaoCliente(cliente);
            }, false, ENN_TipoAlerta.NENHUM);
        }

        /// <summary>
        /// Opens the registration in edit mode for result, so the CADASTRO_CLIENTE return moves the
        /// queue along.
        /// </summary>
        private void ContinuaAlteracaoCliente(MD_Cliente cliente)
        {
            Intent IntAux = new Intent(this, typeof(AC_CadastroCliente));
            IntAux.PutExtra(AC_CadastroCliente.INTENT_E_COD_CLIENTE, cliente.Codigo);
            IntAux.PutExtra(AC_CadastroCliente.INTENT_E_IDF_ACAO, (int)ENN_AcaoDireito.EDITAR);
            StartActivityForResult(IntAux, (int)EN_RequestCode.CADASTRO_CLIENTE);
        }

        /// <summary>
        /// Checks run in order, each one showing its own message and stopping: order module, date
        /// and load validity, system version, platform type, and the IMEI or MAC bound to the team.
        /// The list opens for result only after all pass.
        /// </summary>
        private void AbreClientes()
        {
            if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido != EN_ModuloPedido.MODULO_1)
            {
                Ldx_AlertDialog.Alerta("O módulo de pedido não é válido!" + "\n\n" + "Entre em contato com a central.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // ValidaDataHoraAlteradaValidadeCarga returns false when access must stop; the method
            // itself decides what to show.
            if (!ValidaDataHoraAlteradaValidadeCarga()) { return; }

            // 0 means the installed version is lower than the team's and 1 means it is higher;
            // either way the user is told to change the team version and fetch a new load.
            if (MDN_GlobalVars.ValidaVersaoSistema() == 0)
            {
                Ldx_AlertDialog.Alerta("Sistema desatualizado: a versão instalada do sistema é menor que a versão configurada no cadastro da equipe!" + "\n" +
                                       "Altere a versão da equipe e gere uma carga completa ou busque a atualização do sistema" + "\n" +
                                       "A nova versão " + MDN_GlobalVars.Usuario.Equipe.Versao + " já está disponível!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            else if (MDN_GlobalVars.ValidaVersaoSistema() == 1)
            {
                Ldx_AlertDialog.Alerta("Sistema desatualizado: a versão instalada do sistema é maior que a versão configurada no cadastro da equipe!" + "\n" +
                                       "Altere a versão da equipe e gere uma carga completa ou busque a atualização do sistema.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            string mensagem = "";
            if (!MDN_TipoPlataforma.VerificaPlataformaCarga(MDN_GlobalVars.Usuario.Equipe.CodigoTipoPlataforma, ENN_TipoSistema.PRE_VENDA, ref mensagem, MDN_GlobalVars.ParametrosGlobais.IdfValidaPlataforma))
            {
                Ldx_AlertDialog.Alerta(mensagem, this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // The device's IMEI and MAC must match those configured for the team, otherwise the
            // list is refused.
            if (!MDN_GlobalVars.Usuario.Equipe.ValidaImeiMac(MD_GlobalVars.ObtemImeiEquipamento(), MD_GlobalVars.ObtemMacEquipamento()))
            {
                Ldx_AlertDialog.Alerta("Esse equipamento não é o que foi configurado para sua equipe." + "\n\n" +
                                       "Não será possível acessar a lista de clientes.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // The CLIENTES return either restarts the app or refreshes the counters; see
            // ProcessaActivityResult.
            StartActivityForResult(typeof(AC_Clientes), (int)EN_RequestCode.CLIENTES);
        }

        /// <summary>
        /// When the versions match and a pending discharge file exists, the user is asked to send
        /// it first; the load then continues from ProcessaActivityResult once the discharge returns
        /// Ok. Declining does nothing. With no pending file the load opens right away.
        /// </summary>
        private void IniciaCarga(EN_Modulos modulo)
        {
            // With mismatched versions the pending file is ignored and the load opens directly.
            if (!MDN_GlobalVars.VersaoCargaDiferente && Ldx_File.Existe(MDN_Diretorios.DirExportacao + MD_DescargaDiaria.s_NomeArquivoDescargaPendente))
            {
                if (modulo == EN_Modulos.CARGA_COMPLETA)
                {
                    Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado." + "\n\n" + "Deseja enviá-lo agora?", this, (b, d) =>
                    {
                        AbreDescarregar(EN_RequestCode.CARGA_COM_DSC_PENDENTE);
                    }, null, false);
                }
                else
                {
                    Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado." + "\n\n" + "Deseja enviá-lo agora?", this, (b, d) =>
                    {
                        AbreDescarregar(EN_RequestCode.CARGA_PAR_DSC_PENDENTE);
                    }, null, false);
                }
            }
            else
            {
                AbreCarga(modulo);
            }
        }

        /// <summary>
        /// Opens the load screen for result. When versions match, it first refuses if records are
        /// still waiting to be sent, then clears unused media before the load.
        /// </summary>
        private void AbreCarga(EN_Modulos modulo)
        {
            if (!MDN_GlobalVars.VersaoCargaDiferente)
            {
                // Unsent records would be lost to the load, so the load is refused here instead of
                // asking.
                if (MD_DescargaDiaria.VerificaRegistrosPendentes())
                {
                    Ldx_AlertDialog.Alerta("Existe(m) registro(s) pendente(s) para ser(em) descarregado(s)!" + "\n\n" + "Busca de carga não permitida.", this, null, true, ENN_TipoAlerta.NENHUM);
                    return;
                }

                // Runs only on the path that goes on to the load.
                MD_GlobalVars.RemoveMidiasNaoUtilizadas(true);
            }

            Intent IntAux = new Intent(this, typeof(ACN_Carga));
            IntAux.PutExtra(ACN_Carga.INTENT_E_MODULO, (int)modulo);
            // Uses the preposto team when one is set, otherwise the user's own team. IDF_DELETA is
            // always true from this screen.
            IntAux.PutExtra(ACN_Carga.INTENT_E_COD_EQUIPE, (!MDN_GlobalVars.Usuario.EquipePreposto.IsEmpty) ? MDN_GlobalVars.Usuario.EquipePreposto.Codigo : MDN_GlobalVars.Usuario.Equipe.Codigo);
            IntAux.PutExtra(ACN_Carga.INTENT_E_IDF_DELETA, true);

            StartActivityForResult(IntAux, (int)EN_RequestCode.CARGA);
        }

        /// <summary>
        /// Sending data needs no unfinished orders or client registrations; otherwise the recovery
        /// flow starts and the send is abandoned. Then a pending file is offered for sending first,
        /// or the new discharge is validated.
        /// </summary>
        private void IniciaDescarregar()
        {
            // A false return means recovery screens were started, so the send stops here.
            if (!ValidaAbrePedidosAbertos()) {return;}

            // On an Ok return, the DESCARGA_DSC_PENDENTE code goes on to ValidaPreDescarga, so the
            // new discharge is still generated after the old file is sent.
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + MD_DescargaDiaria.s_NomeArquivoDescargaPendente))
            {
                Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado." + "\n\n" + "Deseja enviá-lo agora?", this, (b, d) =>
                {
                    AbreDescarregar(EN_RequestCode.DESCARGA_DSC_PENDENTE);

                }, null, false);
            }
            else
            {
                ValidaPreDescarga();
            }
        }

        /// <summary>
        /// Generates a discharge only when there are pending records and
        /// MD_DescargaDiaria.ValidaDescarga accepts them; otherwise it shows the reason and stops.
        /// </summary>
        private void ValidaPreDescarga()
        {
            if (!MD_DescargaDiaria.VerificaRegistrosPendentes())
            {
                Ldx_AlertDialog.Alerta("Não existem novas informações para geração de descarga!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            else
            {
                string sMensagem = "";

                if (!MD_DescargaDiaria.ValidaDescarga(ref sMensagem))
                {
                    Ldx_AlertDialog.Alerta(sMensagem, this, null, true, ENN_TipoAlerta.NENHUM);
                    return;
                }
                else
                {
                    AbreDescarregar(EN_RequestCode.DESCARGA_DSC_GERAR);
                }
            }
        }

        /// <summary>
        /// Every send goes through the same screen; only the request code differs, and
        /// ProcessaActivityResult uses it to decide what follows.
        /// </summary>
        private void AbreDescarregar(EN_RequestCode code)
        {
            StartActivityForResult(typeof(ACN_Descarregar), (int)code);
        }

        /// <summary>
        /// When the return status table exists and its code is "0", the error screen opens with
        /// that code and message; in every other case the totals path decides.
        /// </summary>
        private void AbreRetorno()
        {
            if (Conexao.Connection.ExistTable(MDN_Retorno.s_TABELA_RETORNO_STATUS) && MDN_Retorno.IdentificaRetorno() == "0")
            {
                Intent IntAux = new Intent(this, typeof(ACN_RetornoErro));
                IntAux.PutExtra(ACN_RetornoErro.INTENT_E_COD_RETORNO, MDN_Retorno.IdentificaRetorno());
                IntAux.PutExtra(ACN_RetornoErro.INTENT_E_MSG_RETORNO, MDN_Retorno.ObterMensagemRetorno());
                StartActivity(IntAux);
            }
            else
            {
                AbreRetornoTotalizacoes();
            }
        }

        /// <summary>
        /// Opens the totals screen when the fixed status table exists. Otherwise it refuses when
        /// there is neither status nor fixed return data, or when the status is success but there
        /// are no fixed items or headers. Any other mix opens the plain return screen with the
        /// status flag.
        /// </summary>
        private void AbreRetornoTotalizacoes()
        {
            if (Conexao.Connection.ExistTable(MDN_Retorno.s_TABELA_RETORNO_FIXO_STATUS))
            {
                StartActivity(typeof(ACN_RetornoTotalizacoes));
            }
            else if (MDN_Retorno.ExisteStatusRetorno() == false && MDN_Retorno.ExisteItensRetornoFix() == false && MDN_Retorno.ExisteCabRetornoFix() == false)
            {
                Ldx_AlertDialog.Alerta("Não existem dados para visualizar o retorno!", this, null, true, ENN_TipoAlerta.NENHUM);
            }
            else if (MDN_Retorno.ExisteStatusRetornoSucesso() == true && MDN_Retorno.ExisteItensRetornoFix() == false && MDN_Retorno.ExisteCabRetornoFix() == false)
            {
                Ldx_AlertDialog.Alerta("Não existem dados para visualizar o retorno!", this, null, true, ENN_TipoAlerta.NENHUM);
            }
            else
            {
                Intent IntAux = new Intent(this, typeof(ACN_Retorno));
                IntAux.PutExtra(ACN_Retorno.INTENT_E_IDF_STATUS, true);
                StartActivity(IntAux);
            }
        }

        /// <summary>
        /// Refuses while the startup product listing is running. It removes an empty discharge file
        /// so it does not trigger the warning, then warns about a real pending file before going
        /// on.
        /// </summary>
        private void TrocarRota_IniciaTrocarRota()
        {
            if (MD_GlobalVars.IdfSelecionandoProdutosInicializacao)
            {
                Ldx_AlertDialog.Alerta("A execução inicial de listagem de produtos está em andamento!" + "\n" + " Aguarde alguns segundos para trocar rota.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // Only an empty discharge file is removed here, so a file with data still triggers the
            // warning below.
            MD_DescargaDiaria.DeletaArquivoDescargaVazio();

            // A pending file adds one more confirmation; declining stops the chain.
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + MD_DescargaDiaria.s_NomeArquivoDescargaPendente))
            {
                Ldx_AlertDialog.Confirmar("ATENÇÃO!" + "\n\n" + "Existe descarga pendente para ser enviada." + "\n\n" + "A troca de usuário do sistema apagará todos os registros do usuário atualmente registrado." + "\n\n" + "Deseja realmente trocar o usuário atual?", this, (b, d) =>
                {
                    TrocarRota_ValidaDadosPendentes();
                }, null, false);
            }
            else
            {
                TrocarRota_ValidaDadosPendentes();
            }
        }

        /// <summary>
        /// Asks again, with a stronger warning when unsent records exist, because changing the
        /// route deletes every record of the current user.
        /// </summary>
        private void TrocarRota_ValidaDadosPendentes()
        {
            if (MD_DescargaDiaria.VerificaRegistrosPendentes())
            {
                Ldx_AlertDialog.Confirmar("ATENÇÃO!" + "\n\n" + "Existem registros de descarga para serem enviados." + "\n\n" + "A troca de usuário do sistema apagará todos os registros do usuário atualmente registrado." + "\n\n" + "Deseja realmente trocar o usuário atual?", this, (b, d) =>
                {
                    TrocarRota_ValidaSenha();
                }, null, false);
            }
            else
            {
                Ldx_AlertDialog.Confirmar("ATENÇÃO!" + "\n\n" + "A troca de usuário do sistema apagará todos os registros do usuário atualmente registrado." + "\n\n" + "Deseja realmente trocar o usuário atual?", this, (b, d) =>
                {
                    TrocarRota_ValidaSenha();
                }, null, false);
            }
        }

        /// <summary>
        /// Logs the step, then asks for a password when the profile requires one; otherwise it
        /// deletes the data right away.
        /// </summary>
        private void TrocarRota_ValidaSenha()
        {
            MDN_GlobalVars.EscreveLogGeral(String.Format("AC_Home.TrocarRota_ValidaSenha()"), Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            if (MDN_GlobalVars.ParametrosPerfil.IdfSenhaTrocarRota)
            {
                // Stored so ExecutaAcaoSolicitada knows what to run after the password dialog
                // accepts.
                _acaoSolicitada = EN_AcaoSolicitada.TROCAR_ROTA;
                AbreSenhaConfirmaSolicitacao();
            }
            else
            {
                TrocarRota_RemoveDadosRota();
            }
        }

        /// <summary>
        /// Deletes all local data of the route and asks to restart. The database files are deleted
        /// only after the open connection has been closed and disposed; if the connection is not
        /// open or Close returns false, nothing more happens and no alert is shown.
        /// </summary>
        private void TrocarRota_RemoveDadosRota()
        {
            // The route directories are cleared before the connection check, so this step runs
            // even when the rest is skipped.
            MDN_Diretorios.LimpaDiretoriosTrocaRota();
            if (Conexao.Connection.IsOpen && Conexao.Connection.Close())
            {
                Conexao.Connection.Dispose();
                Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirDados);

                Ldx_AlertDialog.Alerta("Todos os registros foram apagados com sucesso!" + "\n\n" + "O sistema será reinicializado para o cadastro do novo usuário.", this, (b, d) =>
                {
                    ReiniciaApp();
                }, false, ENN_TipoAlerta.NENHUM);
            }
        }

        /// <summary>
        /// The dialog passes the typed text to ConfirmarSenha.
        /// </summary>
        private void AbreSenhaConfirmaSolicitacao()
        {
            new Ldx_InputDialog(this, ConfirmarSenha, null, "Senha", "", null, true, 4).Show();
        }

        /// <summary>
        /// Checks the password against a key built from the letter C, today's date as yyyyMMdd, the
        /// license tag and the team code, so a valid password only works on the day it was made
        /// for. Returns false on empty or invalid input, and true after running the requested
        /// action.
        /// </summary>
        private bool ConfirmarSenha(String senha)
        {
            if (senha == "")
            {
                Ldx_AlertDialog.Alerta("Digite a senha!", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }

            String key = "C" + DateTime.Now.ToString("yyyyMMdd") + MDN_GlobalVars.ParametrosGlobais.TagLicenca + MDN_GlobalVars.Usuario.Equipe.Codigo;

            if (!MDN_GlobalVars.ValidaSenhaCRC32(senha, key))
            {
                Ldx_AlertDialog.Alerta("A senha informada é inválida!" + "\n" + "Favor entrar em contato com o responsável pelo sistema.", this, null, true, ENN_TipoAlerta.NENHUM);
                return false;
            }
            else
            {
                ExecutaAcaoSolicitada();
                return true;
            }
        }

        /// <summary>
        /// Runs the action stored before the password was asked; only TROCAR_ROTA is handled.
        /// </summary>
        private void ExecutaAcaoSolicitada()
        {
            switch (_acaoSolicitada)
            {
                case EN_AcaoSolicitada.TROCAR_ROTA:
                    TrocarRota_RemoveDadosRota();
                    break;
            }
        }

        /// <summary>
        /// A pending discharge file is sent first with REENVIO_DSC_PENDENTE, and an Ok return opens
        /// the resend screen. Without a file the resend screen opens directly.
        /// </summary>
        private void IniciaReenvioDescarga()
        {
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + MD_DescargaDiaria.s_NomeArquivoDescargaPendente))
            {
                Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado." + "\n\n" + "Deseja enviá-lo agora?", this, (b, d) =>
                {
                    AbreDescarregar(EN_RequestCode.REENVIO_DSC_PENDENTE);
                }, null, false);
            }
            else
            {
                AbreReenviarDescarga();
            }
        }

        private void AbreReenviarDescarga()
        {
            StartActivity(typeof(ACN_ReenviarDescarga));
        }

        /// <summary>
        /// With mismatched versions the update opens at once, since updating is the way out of that
        /// state. Otherwise it stops when ValidaVersaoSistema returns 2, meaning no update is
        /// needed, and asks to send any pending discharge first.
        /// </summary>
        private void IniciaAtualizarSistema()
        {
            if (MDN_GlobalVars.VersaoCargaDiferente)
            {
                AbreAtualizarSistema();
                return;
            }

            if (MDN_GlobalVars.ValidaVersaoSistema() == 2)
            {
                Ldx_AlertDialog.Alerta("Não há necessidade de atualização do sistema de vendas!", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }

            // On an Ok return, ATUALIZAR_DSC_PENDENTE calls AbreAtualizarSistema again, which
            // still checks for pending records.
            if (Ldx_File.Existe(MDN_Diretorios.DirExportacao + MD_DescargaDiaria.s_NomeArquivoDescargaPendente))
            {
                Ldx_AlertDialog.Confirmar("Existe um arquivo de descarga para ser processado." + "\n\n" + "Deseja enviá-lo agora?", this, (b, d) =>
                {
                    AbreDescarregar(EN_RequestCode.ATUALIZAR_DSC_PENDENTE);
                }, null, false);
            }
            else
            {
                AbreAtualizarSistema();
            }
        }

        /// <summary>
        /// Refuses while records are waiting to be sent, unless versions differ. Then it opens the
        /// update screen for result with the upgrade file name from MD_GlobalVars.
        /// </summary>
        private void AbreAtualizarSistema()
        {
            if (!MDN_GlobalVars.VersaoCargaDiferente && MD_DescargaDiaria.VerificaRegistrosPendentes())
            {
                Ldx_AlertDialog.Alerta("Existe(m) registro(s) pendente(s) para ser(em) descarregado(s)!" + "\n\n" + "Atualização do sistema não permitida.", this, null, true, ENN_TipoAlerta.NENHUM);
                return;
            }
            Intent IntAux = new Intent(this, typeof(ACN_AtualizarSistema));
            IntAux.PutExtra(ACN_AtualizarSistema.INTENT_E_FILE, MD_GlobalVars.NomeArqUpgAndroid);
            StartActivityForResult(IntAux, (int)EN_RequestCode.ATUALIZACAO);
        }

        /// <summary>
        /// Finishes with an Ok result and the restart extra set to true, so the caller restarts the
        /// app. Used after a load, after a route change, and after a load started from the clients
        /// screen.
        /// </summary>
        private void ReiniciaApp()
        {
            var retorno = new Intent();
            retorno.PutExtra(INTENT_S_IDF_RESTART, true);
            SetResult(Result.Ok, retorno);
            Finish();
        }

        /// <summary>
        /// Continues the flows started for result. Most follow-up steps need Result.Ok; order
        /// reopening and client registration move on whatever the result.
        /// </summary>
        private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                // Returning from the clients list either restarts or only refreshes the counters.
                case (int)EN_RequestCode.CLIENTES:

                    // Verifica se foi iniciada carga. O valor eh definido por AC_Clientes.btn_carga_Click()
                    if (idfReiniciarAppAposBuscarCarga)
                    {
                        ReiniciaApp();
                    }
                    else
                    {
                        ExecutaAtualizaStatusClientes();
                    }
                    break;
                // After a new discharge the counters are refreshed. On success
                // IdfBuscaCargaAposDescarga picks the next step: "1" fetches a full load, "2" a
                // partial one, and any other value stops.
                case (int)EN_RequestCode.DESCARGA_DSC_GERAR:
                    ExecutaAtualizaStatusClientes();

                    if (resultCode == Result.Ok)
                    {
                        switch (MDN_GlobalVars.ParametrosGlobais.IdfBuscaCargaAposDescarga)
                        {
                            case "1":
                                AbreCarga(EN_Modulos.CARGA_COMPLETA);
                                break;
                            case "2":
                                AbreCarga(EN_Modulos.CARGA_PARCIAL);
                                break;
                        }
                    }
                    break;
                // A successful load clears the team's request flag for the matching type (full
                // when IdfCargaCompleta is set, partial otherwise), shows the elapsed time
                // reported by the load screen, and restarts the app when the alert is closed.
                case (int)EN_RequestCode.CARGA:
                    if (resultCode == Result.Ok)
                    {
                        if (MD_GlobalVars.IdfCargaCompleta)
                        {
                            MD_Equipe.AtualizaStatusSolicitacaoCargaEquipe(EN_TipoSolicitacaoCarga.COMPLETA, false);
                        }
                        else
                        {
                            MD_Equipe.AtualizaStatusSolicitacaoCargaEquipe(EN_TipoSolicitacaoCarga.PARCIAL, false);
                        }

                        Ldx_AlertDialog.Alerta("Carga realizada com sucesso!" + "\n" +
                                               "Tempo gasto: " + data.GetStringExtra(ACN_Carga.INTENT_S_TEMPO_DECORRIDO) + "." + "\n\n" +
                                               "O sistema será reinicializado.",
                                               this, (b, d) =>
                                               {
                                                   ReiniciaApp();
                                               }, false, ENN_TipoAlerta.NENHUM);
                    }
                    break;
                // These codes come from IniciaCarga: once the pending discharge is sent, the load
                // the user first asked for continues.
                case (int)EN_RequestCode.CARGA_COM_DSC_PENDENTE:
                    if (resultCode == Result.Ok)
                        AbreCarga(EN_Modulos.CARGA_COMPLETA);
                    break;
                case (int)EN_RequestCode.CARGA_PAR_DSC_PENDENTE:
                    if (resultCode == Result.Ok)
                        AbreCarga(EN_Modulos.CARGA_PARCIAL);
                    break;
                case (int)EN_RequestCode.DESCARGA_DSC_PENDENTE:
                    if (resultCode == Result.Ok)
                        ValidaPreDescarga();
                    break;
                case (int)EN_RequestCode.REENVIO_DSC_PENDENTE:
                    if (resultCode == Result.Ok)
                        AbreReenviarDescarga();
                    break;
                // A successful update closes the home screen without setting a result.
                case (int)EN_RequestCode.ATUALIZACAO:
                    if (resultCode == Result.Ok)
                        Finish();
                    break;
                case (int)EN_RequestCode.ATUALIZAR_DSC_PENDENTE:
                    if (resultCode == Result.Ok)
                        AbreAtualizarSistema();
                    break;
                // Moves the open order queue along whatever the result; when the queue is empty
                // this goes on to client registrations.
                case (int)EN_RequestCode.REABRIR_PEDIDO:
                    Mensagem_ExibePedidoParaEdicao();
                    break;
                case (int)EN_RequestCode.CADASTRO_CLIENTE:
                    Mensagem_ExibeClienteParaEdicao();
                    break;
                // AbreSolicitarCarga marks the request as made before opening the screen, so a
                // cancelled or failed return clears the flag again.
                case (int)EN_RequestCode.SOLICITAR_CARGA_COMPLETA:
                    if (resultCode != Result.Ok)
                    {
                        MD_Equipe.AtualizaStatusSolicitacaoCargaEquipe(EN_TipoSolicitacaoCarga.COMPLETA, false);
                    }
                    break;
                case (int)EN_RequestCode.SOLICITAR_CARGA_PARCIAL:
                    if (resultCode != Result.Ok)
                    {
                        MD_Equipe.AtualizaStatusSolicitacaoCargaEquipe(EN_TipoSolicitacaoCarga.PARCIAL, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts the rebuild task with this activity and Mensagem_ExibePedidoParaEdicao as its
        /// callback.
        /// </summary>
        private void RemontaBancoDados(MD_Pedido pedidoEmAberto)
        {
            var ast = new ASTN_RemontaBancoDados(this, Mensagem_ExibePedidoParaEdicao);
            ast.Execute(pedidoEmAberto);
        }

        /// <summary>
        /// Alert shown before the rebuild; the rebuild starts only after the user closes it, with
        /// no specific order passed.
        /// </summary>
        private void ExibeMensagemAntesRemontarBanco()
        {
            Ldx_AlertDialog.Alerta("Ocorreu algum tipo de erro durante a execução do sistema ou o mesmo foi finalizado indevidamente." +
                "\n" + "O sistema tentará recuperar a base de dados.", this, (b, d) =>
                {
                    RemontaBancoDados(null);
                }, false, ENN_TipoAlerta.NENHUM);
        }

        /// <summary>
        /// Requests load generation only once per type: if the team has already asked, it shows the
        /// last fixed return message for that type and stops. Otherwise it marks the request and
        /// opens the request screen with a request code that matches the type.
        /// </summary>
        private void AbreSolicitarCarga(EN_TipoSolicitacaoCarga tipoSolicitacaoCarga) 
        {
            MDN_GlobalVars.EscreveLogGeral(String.Format("AC_Home.AbreSolicitarCarga(EN_TipoSolicitacaoCarga tipoSolicitacaoCarga)"), Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            if(tipoSolicitacaoCarga == EN_TipoSolicitacaoCarga.COMPLETA)
            {
                // The flag set here stays on until a successful load or a non-Ok return from the
                // request screen clears it in ProcessaActivityResult.
                if(MD_Equipe.VerificaEquipeSolicitouCarga(EN_TipoSolicitacaoCarga.COMPLETA))
                {
                    Ldx_AlertDialog.Alerta("A geração da carga completa já foi solicitada!" + "\n\n" + MDN_Retorno.ObterUltimaMensagemRetornoFixa("4"), this, null, true, ENN_TipoAlerta.NENHUM);
                    return;
                }
                else
                {
                    MD_Equipe.AtualizaStatusSolicitacaoCargaEquipe(EN_TipoSolicitacaoCarga.COMPLETA, true);
                }
            }
            else
            {
                if (MD_Equipe.VerificaEquipeSolicitouCarga(EN_TipoSolicitacaoCarga.PARCIAL))
                {
                    Ldx_AlertDialog.Alerta("A geração da carga parcial já foi solicitada!" + "\n\n" + MDN_Retorno.ObterUltimaMensagemRetornoFixa("5"), this, null, true, ENN_TipoAlerta.NENHUM);
                    return;
                }
                else
                {
                    MD_Equipe.AtualizaStatusSolicitacaoCargaEquipe(EN_TipoSolicitacaoCarga.PARCIAL, true);
                }
            }

            // The request type goes to the screen as its int value.
            Intent IntAux = new Intent(this, typeof(AC_SolicitarCarga));
            IntAux.PutExtra(AC_SolicitarCarga.INTENT_E_TIPO_SOLICITACAO_CARGA, (int) tipoSolicitacaoCarga);
            
            if (tipoSolicitacaoCarga == EN_TipoSolicitacaoCarga.COMPLETA)
            {
                StartActivityForResult(IntAux, (int)EN_RequestCode.SOLICITAR_CARGA_COMPLETA);
            }
            else 
            {
                StartActivityForResult(IntAux, (int)EN_RequestCode.SOLICITAR_CARGA_PARCIAL);
            }
        }

        /// <summary>
        /// Stores the screen width and height in dp in MD_GlobalVars for use by other screens.
        /// </summary>
        private void SelecionaTamanhoTela()
        {
            var metrics = Resources.DisplayMetrics;

            MD_GlobalVars.WidthInDp = ConvertPixelsToDp(metrics.WidthPixels);

            MD_GlobalVars.HeightInDp = ConvertPixelsToDp(metrics.HeightPixels);
        }

        /// <summary>
        /// Converts by dividing by the density when it is above 1 and multiplying by it otherwise,
        /// then truncates to an int. For example, 1080 px at density 2.0 gives 540, 1081 px gives
        /// 540 as well, and 480 px at density 0.75 gives 360.
        /// </summary>
        private int ConvertPixelsToDp(float pixelValue)
        {
            int dp = 0;
            // At density exactly 1.0 both branches return the pixel value unchanged.
            if (Resources.DisplayMetrics.Density > 1.0f)
            {
                dp = (int)(pixelValue / Resources.DisplayMetrics.Density);
            }
            else
            {
                dp = (int)(pixelValue * Resources.DisplayMetrics.Density);
            }
            return dp;
        }

        #endregion
    }

}
