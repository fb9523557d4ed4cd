/*
 * Lets the user either compose a new message or view an existing one, choosing the mode by whether
 * the incoming message-code extra is empty. OnCreate runs IniciaActivity, which binds the views,
 * reads the extra to set _acao (starting a background load in view mode) and then wires or hides
 * buttons to match that mode. In compose mode, child screens pick recipients, clients and
 * attachments; their results come back through OnActivityResult keyed by request code and update
 * the shared _mensagem. Saving validates the fields, writes the message in a background task and
 * finishes with Result.Ok. Attachment buttons open a context menu to view or delete the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Text;
using Android.Net;
using Android.Provider;
using Modelo;
using Visao;
using System.IO;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Portrait only, and orientation or screen-size changes are handled in place instead of
    /// recreating the activity, so the loaded message and the async tasks that hold this instance
    /// stay valid; the keyboard starts hidden and the window pans over it.
    /// </summary>
    [Activity(Label = "Mensagem Visualizar", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = (ConfigChanges.Orientation | ConfigChanges.ScreenSize), WindowSoftInputMode = (SoftInput.StateAlwaysHidden | SoftInput.AdjustPan))]
    public class ACN_MensagemVisualizar : ACN_Base
    {
        #region Constantes

        /// <summary>
        /// Request codes passed to StartActivityForResult and cast back in OnActivityResult to tell
        /// which child screen answered.
        /// </summary>
        private enum ENN_IdfsAtividadesFilhas
        {
            MensagemPara = 1,
            MensagemSobreCliente = 2,
            MensagemManterAnexos = 4
        }

        /// <summary>
        /// Item ids of the attachment context menu; OnContextItemSelected casts IMenuItem.ItemId
        /// back to this enum.
        /// </summary>
        private enum ENN_MenuContextoArquivos
        {
            Visualizar = 5,
            Excluir = 10
        }

        /// <summary>
        /// Screen mode, set once in ObtemExtras and read by ConfiguraTela, the context menu and the
        /// loader task.
        /// </summary>
        private enum Acao
        {
            NovaMensagem, VisualizarMensagem
        }

        #endregion

        #region Place holder

        private EditText   _edt_para;
        private EditText _edt_mensagem;
        private EditText   _edt_assunto;
        private EditText    _edt_sobre;

        private Button _btn_para;
        private Button _btn_sobre;
        private Button _btn_novoAnexo;
        private Button _btn_detalhar;
        private Button _btn_incluirMsg;

        private LinearLayout _lnl_anexos;
        /// <summary>
        /// Attachment button whose context menu was last opened; its Tag holds the file name that
        /// VisualizarAnexo and ExcluirAnexo act on.
        /// </summary>
        private Button _botaoAnexoClicado;

        private TextView _txv_anexos;
        
        /// <summary>
        /// Message being composed or shown, shared by every handler and async task; in view mode it
        /// stays null until the loader's background step assigns it.
        /// </summary>
        private MDN_Mensagem _mensagem;
        private ACN_MensagemVisualizar.Acao _acao;

        /// <summary>
        /// Set while the quote filter rewrites a field, because assigning Text raises TextChanged
        /// again.
        /// </summary>
        private bool _lockText = false;

        #endregion

        public class Extras
        {
            /// <summary>
            /// The same key is read from this screen's own Intent and written into the Intent for
            /// ACN_MensagemDetalhe.
            /// </summary>
            public const string PARAMETRO_MENSAGEM_CODIGO = "com.landix.nucleo.visao.ACN_MensagemVisualizar.PARAMETRO_MENSAGEM_CODIGO";
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.IniciaActivity();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // A cancelled or failed child screen leaves the message untouched.
            if (resultCode != Result.Ok)
            {
                return;
            }

            // Request codes not listed in the enum fall through the switch and are ignored.
            switch ((ENN_IdfsAtividadesFilhas)requestCode)
            {
                case ENN_IdfsAtividadesFilhas.MensagemPara:

                    // Selected recipient codes come back under the same key used to send the
                    // current ones in LancaSelecaoDestinatarios.
                    string[] usuariosMarcados = data.Extras.GetStringArray("com.landix.nucleo.visao.ACN_MensagemPara.RETORNO_MENSAGEM_PARA");
                    this.ProcessaRetornoDestinatarios(usuariosMarcados);

                    break;
                case ENN_IdfsAtividadesFilhas.MensagemSobreCliente:

                    string[] clientesMarcados = data.Extras.GetStringArray("com.landix.nucleo.visao.ACN_MensagemSobre.CODIGOS_CLIENTES_MARCAR");

                    // Client codes are applied off the UI thread behind a progress dialog; the
                    // string returned by ProcessaRetornoClientesSobre is handed to
                    // OnPosPostExecuteAsyncTaskClientesSobre for display.
                    new AST_Generica()
                    {
                        Context = this,
                        ExibeProgressDialog = true,
                        MsgProgressDialog = "Aguarde...",
                        MetodoExecucao = ProcessaRetornoClientesSobre,
                        OnPosPostExecute = OnPosPostExecuteAsyncTaskClientesSobre
                    }.Execute(new object[] { clientesMarcados });

                    break;
                case ENN_IdfsAtividadesFilhas.MensagemManterAnexos:

                    this.ProcessaRetornoAnexos(data);

                    break;
            }
        }

        /// <summary>
        /// Replaces the message's client list with the returned codes and returns text for the
        /// "about" field: the client summary, or an error text as soon as one add fails, in which
        /// case later codes are not added. An empty array leaves the list empty and returns the
        /// summary of an empty list.
        /// </summary>
        private object ProcessaRetornoClientesSobre(params object[] param)
        {
            string[] clientesMarcados = (string[])param[0];

            this._mensagem.LimpaListaClientes();

            if (clientesMarcados.Length > 0)
            {
                string saida = "";
                foreach (string cliente in clientesMarcados)
                {
                    if (!this._mensagem.AdicionarCliente(cliente, ref saida))
                    {
                        return "Não foi possível adicionar todos os clientes à mensagem!";
                    }
                }
            }

            return this._mensagem.ListaClientesSobre(false);
        }

        /// <summary>
        /// Whatever the background step returned, summary or error text, replaces the "about"
        /// field.
        /// </summary>
        public void OnPosPostExecuteAsyncTaskClientesSobre(int idAsyncTask, object result)
        {
            this._edt_sobre.Text = result.ToString();
        }

        #region Menu de Contexto

        /// <summary>
        /// Reached for attachment buttons, registered in AdicionaBotaoAnexo; the file name in Tag
        /// becomes the header. Delete is offered only while composing, so a received message's
        /// attachments can only be viewed.
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            _botaoAnexoClicado = (Button)v;
            string titulo = _botaoAnexoClicado.Tag.ToString();

            menu.SetHeaderTitle(titulo);

            menu.Add(0, (int)ENN_MenuContextoArquivos.Visualizar, 0, "Visualizar");

            if (this._acao == Acao.NovaMensagem)
            {
                menu.Add(0, (int)ENN_MenuContextoArquivos.Excluir, 1, "Excluir");
            }

            base.OnCreateContextMenu(menu, v, menuInfo);
        }

        /// <summary>
        /// Dispatches on the item id, then returns the base class result.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {
            switch ((ENN_MenuContextoArquivos)item.ItemId)
            {
                case ENN_MenuContextoArquivos.Visualizar:

                    this.VisualizarAnexo();

                    break;
                case ENN_MenuContextoArquivos.Excluir:

                    this.ExcluirAnexo();

                    break;
            }

            return base.OnContextItemSelected(item);
        }

        #endregion

        /// <summary>
        /// Empties the temporary media directory before the normal back navigation.
        /// </summary>
        public override void OnBackPressed()
        {
            this.LimpaDiretorioTemp();
            base.OnBackPressed();
        }

        /// <summary>
        /// A short tap opens the same context menu that a long press would.
        /// </summary>
        public void BtnAnexo_Click(object sender, EventArgs e)
        {
            this.OpenContextMenu((Button)sender);
        }

        /// <summary>
        /// Validation shows its own toast on failure, so nothing more is needed here.
        /// </summary>
        void BtnIncluirMsg_Click(object sender, EventArgs e)
        {
            if (this.validaCamposObrigatorios())
            {
                this.GravarMensagem();
            }
        }

        /// <summary>
        /// The loader assigns _mensagem in the background, so until it has done so a tap only shows
        /// a wait toast instead of opening the detail screen.
        /// </summary>
        void BtnDetalhar_Click(object sender, EventArgs e)
        {
            if (this._mensagem != null)
            {
                Intent mensagemDetalhe = new Intent(this, typeof(ACN_MensagemDetalhe));
                mensagemDetalhe.PutExtra(ACN_MensagemVisualizar.Extras.PARAMETRO_MENSAGEM_CODIGO, _mensagem.Codigo);
                this.StartActivity(mensagemDetalhe);
                return;
            }

            this.ShowToast("Aguarde o completo carregamento da mensagem!", ToastLength.Short);
        }

        /// <summary>
        /// Removes single quotes from subject and body as they are typed. The cursor moves back by
        /// the quotes removed before it. Disabled fields (view mode) keep the stored text.
        /// </summary>
        void edt_RemoveAspas_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            //Evitar loop no evento
            if (_lockText)
            {
                // Skips the nested TextChanged raised by the assignment below.
                return;
            }

            if (((EditText)sender).Enabled && ((EditText)sender).Text.Contains("'"))
            {
                // The lock must be set before Text is assigned, or the rewrite would re-enter this
                // handler.
                _lockText = true;
                int pos = ((EditText)sender).SelectionEnd; //Pega posição atual do cursor
                // Clamps the cursor into [0, length] before it is used as a Substring length.
                pos = Math.Max(0, Math.Min(pos, ((EditText)sender).Text.Length));
                // Counts the quotes left of the cursor. Example: "ab'c'd" with the cursor at 4
                // (after "ab'c") has one quote before it, so the text becomes "abcd" and the
                // cursor goes to 3, still right after "c".
                int aspasAntes = ((EditText)sender).Text.Substring(0, pos).Count(c => c == '\'');
                ((EditText)sender).Text = ((EditText)sender).Text.Replace("'", "");
                ((EditText)sender).SetSelection(Math.Min(pos - aspasAntes, ((EditText)sender).Text.Length)); //Reposiciona cursor removendo os caracteres
                _lockText = false;
            }
        }
    
        /// <summary>
        /// Must run before anything touches a field: it inflates the layout and fills every view
        /// field used elsewhere.
        /// </summary>
        private void CarregaComponentesVisuais()
        {
            SetContentView(Resource.Layout.ACN_MensagemVisualizar);

            this._btn_para        = FindViewById<Button>(Resource.Id.btn_para);
            this._btn_sobre       = FindViewById<Button>(Resource.Id.btn_mensagem_sobre);
            this._btn_novoAnexo   = FindViewById<Button>(Resource.Id.btn_novoanexo);
            this._btn_detalhar    = FindViewById<Button>(Resource.Id.btn_detalhar);
            this._btn_incluirMsg  = FindViewById<Button>(Resource.Id.btn_incluirmsg);
            
            this._txv_anexos      = FindViewById<TextView>(Resource.Id.textViewAnexos);

            this._edt_para        = FindViewById<EditText>(Resource.Id.edt_para);
            this._edt_sobre       = FindViewById<EditText>(Resource.Id.edt_sobre);
            this._edt_assunto     = FindViewById<EditText>(Resource.Id.edt_assunto);
            this._edt_mensagem    = FindViewById<EditText>(Resource.Id.edt_mensagem);

            // Only subject and body are filtered; the "to" and "about" fields are filled by code.
            this._edt_assunto.TextChanged += edt_RemoveAspas_TextChanged;
            this._edt_mensagem.TextChanged += edt_RemoveAspas_TextChanged;
            
            this._lnl_anexos      = FindViewById<LinearLayout>(Resource.Id.linearLayoutListaAnexos);
        }

        /// <summary>
        /// Opens the chosen attachment by name from the message temp media directory through
        /// MDN_File.ShellExecute; on failure, the error text it fills is shown in an alert.
        /// </summary>
        private void VisualizarAnexo()
        {
            string nome = this._botaoAnexoClicado.Tag.ToString();
            MDN_File arquivo = new MDN_File(MDN_Diretorios.DirMidia_MsgTemp + nome);
            string erro = "";

            if (!arquivo.ShellExecute(this, ref erro))
            {
                this.ExibeDialogAlerta(erro, true);
            }
        }

        /// <summary>
        /// Removes the file from the message first and drops its button only on success, so the
        /// screen and the model keep the same attachments.
        /// </summary>
        private void ExcluirAnexo()
        {
            string nome = this._botaoAnexoClicado.Tag.ToString();
            string erro = "";

            if (this._mensagem.RemoverArquivo(nome, ref erro))
            {
                this._lnl_anexos.RemoveView(_botaoAnexoClicado);
                this.ShowToast("Anexo removido com sucesso!", ToastLength.Short);
                return;
            }

            this.ShowToast("Não foi possível remover o anexo.\n" + erro, ToastLength.Short);
        }

        /// <summary>
        /// Reads the path returned by ACN_ManterAudioVideo and attaches it in the background with
        /// AST_AnexarArquivo.
        /// </summary>
        private void ProcessaRetornoAnexos(Intent data)
        {
            string caminhoAnexo = data.GetStringExtra("com.landix.nucleog2.visao.ACN_ManterAudioVideo.ExtraCaminhoAnexo");

            new AST_AnexarArquivo(this).Execute(caminhoAnexo);
        }

        /// <summary>
        /// One button per attachment: Tag carries the file name for the context actions, and the
        /// button is disabled when the file does not exist on disk. Inserting at index 0 puts each
        /// new button on top, so the list shows attachments in reverse order of addition.
        /// </summary>
        private void AdicionaBotaoAnexo(FileInfo anexo)
        {
            Button botaoAnexo = new Button(this);
            botaoAnexo.Text = anexo.Name;
            botaoAnexo.Tag = anexo.Name;
            botaoAnexo.Click += BtnAnexo_Click;
            botaoAnexo.Enabled = anexo.Exists;
            botaoAnexo.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            this.RegisterForContextMenu(botaoAnexo);
            this._lnl_anexos.AddView(botaoAnexo, 0);
        }
        
        /// <summary>
        /// Método utilizado para inicializar componentes de tela, únicos para esta Activity.
        /// </summary>
        private void IniciaActivity()
        {
            // Must come before SetContentView in CarregaComponentesVisuais; it enables the
            // title-bar spinner that the attach and save tasks turn on and off.
            this.RequestWindowFeature(WindowFeatures.IndeterminateProgress);
            
            this.CarregaComponentesVisuais();

            // With the action bar, the in-layout title shows "Mensagem" and its separator is
            // hidden; without it, the whole title block is hidden.
            if (MD_GlobalVars.IdfUtilizaActionBar)
            {
                this.GetTextView(Resource.Id.tvw_titulo_tela).Text = "Mensagem";
                this.GetTextView(Resource.Id.tvw_separador_titulo_tela).Visibility = ViewStates.Gone;
            }
            else
            {
                this.GetLinearLayout(Resource.Id.lnl_titulo).Visibility = ViewStates.Gone;
            }

            // Must run before ConfiguraTela, which branches on the _acao set here.
            this.ObtemExtras();

            this.ConfiguraTela();
        }

        private void ObtemExtras()
        {
            string codigoMsg = Intent.GetStringExtra(ACN_MensagemVisualizar.Extras.PARAMETRO_MENSAGEM_CODIGO);
            
            // A non-empty code means view mode and starts the loader; an empty code starts a blank
            // message to compose.
            if(codigoMsg.Length > 0)
            {
                this._acao = Acao.VisualizarMensagem;

                new AST_CarregaMensagemNaTela(this).Execute(codigoMsg);
            }
            else
            {
                this._acao = Acao.NovaMensagem;
                this._mensagem = new MDN_Mensagem();
            }
        }

        /// <summary>
        /// View mode makes subject and body read-only, hides every editing button and wires only
        /// Detalhar; compose mode wires the editing buttons and hides Detalhar.
        /// </summary>
        private void ConfiguraTela()
        {
            if (this._acao == Acao.VisualizarMensagem)
            {
                //Ocultar Campos
                this._edt_assunto.Enabled = false;
                this._edt_assunto.Focusable = false;

                this._edt_mensagem.Enabled = false;
                this._edt_mensagem.Focusable = false;

                this._btn_para.Visibility = ViewStates.Gone;
                this._btn_sobre.Visibility = ViewStates.Gone;
                this._btn_incluirMsg.Visibility = ViewStates.Gone;
                this._btn_novoAnexo.Visibility = ViewStates.Gone;

                this._btn_detalhar.Click += BtnDetalhar_Click;
            }
            else
            {
                this._btn_para.Click += (o, c) => { this.LancaSelecaoDestinatarios(); };
                this._btn_sobre.Click += (o, c) => { this.LancaSelecaoClientes(); };
                this._btn_incluirMsg.Click += BtnIncluirMsg_Click;
                this._btn_novoAnexo.Click += (o, c) => { this.LancaSelecaoAnexos(); };

                this._btn_detalhar.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Sends the codes of the current recipients so the child screen can show them already
        /// checked.
        /// </summary>
        private void LancaSelecaoDestinatarios()
        {
            Intent usuarios = new Intent(this, typeof(ACN_MensagemPara));
            List<MDN_MensagemUsuario> destinatariosAtuais = this._mensagem.ListaUsuarios;
            List<string> destinatariosMarcados = new List<string>();

            if (destinatariosAtuais.Count > 0)
            {
                foreach (MDN_MensagemUsuario destinatario in destinatariosAtuais)
                {
                    destinatariosMarcados.Add(destinatario.Usuario.Codigo);
                }
            }

            usuarios.PutExtra("com.landix.nucleo.visao.ACN_MensagemPara.RETORNO_MENSAGEM_PARA",  destinatariosMarcados.ToArray());

            //Indica qual atividade esta chamando
            this.StartActivityForResult(usuarios, (int)ENN_IdfsAtividadesFilhas.MensagemPara);
        }
        
        /// <summary>
        /// ACN_ManterAudioVideo returns the chosen file path, handled by ProcessaRetornoAnexos.
        /// </summary>
        private void LancaSelecaoAnexos()
        {
            Intent anexos = new Intent(this, typeof(ACN_ManterAudioVideo));

            //Indica qual atividade esta chamando
            this.StartActivityForResult(anexos, (int)ENN_IdfsAtividadesFilhas.MensagemManterAnexos);
        }

        /// <summary>
        /// The list of codes to pre-check is sent only when the message already has clients;
        /// otherwise the child screen receives no array.
        /// </summary>
        private void LancaSelecaoClientes()
        {
            Intent anexos = new Intent(this, typeof(ACN_MensagemSobre));

            List<MDN_MensagemCliente> clientes = this._mensagem.ListaClientes;

            if (clientes.Count > 0)
            {
                List<string> codClientes = new List<string>();

                foreach (MDN_MensagemCliente cliente in clientes)
                {
                    codClientes.Add(cliente.Cliente.Codigo);
                }

                Bundle param = new Bundle();
                param.PutStringArray("com.landix.nucleo.visao.ACN_MensagemSobre.CODIGOS_CLIENTES_MARCAR", codClientes.ToArray());

                anexos.PutExtras(param);
            }

            //Indica qual atividade esta chamando
            this.StartActivityForResult(anexos, (int)ENN_IdfsAtividadesFilhas.MensagemSobreCliente);
        }

        /// <summary>
        /// Rebuilds the recipient list from the returned codes. A failed add shows an alert, but
        /// the loop goes on with the next code.
        /// </summary>
        private void ProcessaRetornoDestinatarios(string[] usuariosDestinatarios)
        {
            this._mensagem.LimpaListaUsuarios();

            foreach (string usuarioDestinatario in usuariosDestinatarios)
            {
                string saida = "";
                if (!this._mensagem.AdicionaUsuarioDestinatario(usuarioDestinatario, ref saida))
                {
                    this.ExibeDialogAlerta("Não foi possível adicionar todos os usuários.\n" + saida, false);
                }
            }

            //Verifica se este eh o usuario dono da mensagem
            if (this._mensagem.Usuario.Codigo == null)
            {
                this._edt_para.Text = this._mensagem.ListaUsuariosDestinatarios(false);
            }
            else
            {
                this._edt_para.Text = (this._mensagem.Usuario.Codigo == MDN_GlobalVars.Usuario.Codigo) ? this._mensagem.ListaUsuariosDestinatarios(false) : this._mensagem.Usuario.Nome;
            }
        }

        /// <summary>
        /// Copies subject and body into the model, makes the logged-in user the owner, marks the
        /// message as not sent, stamps creation and validity with the current time, then saves in
        /// the background.
        /// </summary>
        private void GravarMensagem()
        {
            this._mensagem.Assunto = this._edt_assunto.Text;
            this._mensagem.Descricao = this._edt_mensagem.Text;
            this._mensagem.Usuario = MDN_GlobalVars.Usuario;
            this._mensagem.IdfEnviada = false;
            this._mensagem.DatCriMsg = DateTime.Now;
            this._mensagem.DatVigencia = DateTime.Now;

            new AST_GravaMensagem(this).Execute(this._mensagem);
        }

        /// <summary>
        /// Checks in order: at least one recipient, a subject and a body. The first failure shows a
        /// toast and returns false; TrimEnd makes whitespace-only text count as blank.
        /// </summary>
        private bool validaCamposObrigatorios()
        {
            if (this._mensagem.ListaUsuarios.Count <= 0)
            {
                this.ShowToast("Selecione pelo menos um usuário destinatário.", ToastLength.Short);
                return false;
            }

            if (this._edt_assunto.Text.TrimEnd().Length <= 0)
            {
                this.ShowToast("O assunto não pode ficar em branco.", ToastLength.Short);
                return false;
            }

            if (this._edt_mensagem.Text.TrimEnd().Length <= 0)
            {
                this.ShowToast("O corpo da mensagem não pode ficar em branco!", ToastLength.Short);
                return false;
            }

            return true;
        }                

        /// <summary>
        /// Finaliza a Atividade e Retorna Sucesso para a tela que chamou esta atividade
        /// </summary>
        private void finalizaAtividadeComSucesso()
        {
            SetResult(Result.Ok);
            Finish();
        }

        /// <summary>
        /// Loads a message by code in the background. Views can't be changed from that thread, so
        /// each screen change is sent as an object array through PublishProgress and applied in
        /// OnProgressUpdate.
        /// </summary>
        private class AST_CarregaMensagemNaTela : Ldx_AsyncTask<string, object[], MDN_Mensagem>
        {
            private enum ENN_TiposProgresso
            {
                /// <summary>
                /// Value in values[0] selecting the update: TextView needs a view and text,
                /// AlteracaoVisibilidade a view and a ViewStates value, AdicionarAnexoTela a
                /// FileInfo, and MensagemErro and MensagemToast a text.
                /// </summary>
                TextView = 111, AlteracaoVisibilidade = 222, MensagemErro = 333, AdicionarAnexoTela = 444, MensagemToast = 555
            }
            
            private ACN_MensagemVisualizar contexto;
            
            public AST_CarregaMensagemNaTela(ACN_MensagemVisualizar contexto) : base()
            {
                this.contexto = contexto;
            }

            protected override void OnProgressUpdate(params object[] values)
            {
                // Once the task is cancelled, queued updates are dropped.
                if (base.Cancelada)
                {
                    return;
                }

                ENN_TiposProgresso tipo = (ENN_TiposProgresso) ((int)values[0]);

                if (tipo == ENN_TiposProgresso.TextView)
                {
                    // A null value leaves the field's current text.
                    if (values[2] != null)
                    {
                        ((TextView)values[1]).Text = values[2].ToString();
                    }
                }
                else if (tipo == ENN_TiposProgresso.AlteracaoVisibilidade)
                {
                    ((View)values[1]).Visibility = (ViewStates)((int)values[2]);
                }
                else if (tipo == ENN_TiposProgresso.MensagemErro)
                {
                    // Shows the given text in an error alert tied to the activity.
                    Ldx_AlertDialog.Erro(values[1].ToString(), this.contexto, null, false);
                }
                else if (tipo == ENN_TiposProgresso.AdicionarAnexoTela)
                {
                    FileInfo anexo = (FileInfo)values[1];
                    this.contexto.AdicionaBotaoAnexo(anexo);
                }
                else if (tipo == ENN_TiposProgresso.MensagemToast)
                {
                    this.contexto.ShowToast(values[1].ToString(), ToastLength.Short);
                }
            }

            protected override void OnPreExecute()
            {
                // The dialog opened here is closed in OnPostExecute.
                this.contexto.ProgressDialogShow("Aguarde...").Show();
            }

            protected override void OnPostExecute(MDN_Mensagem result)
            {
                string tituloQuem;
                // Shows "De" when the loaded message belongs to another user and "Para" when it is
                // the user's own or empty; for example, owner code "X" with logged-in user "Y"
                // gives "De".
                if (!this.contexto._mensagem.IsEmpty && this.contexto._mensagem.Usuario.Codigo != MDN_GlobalVars.Usuario.Codigo)
                {
                    tituloQuem = "De";
                }
                else
                {
                    tituloQuem = "Para";
                }

                ((TextView)this.contexto.FindViewById(Resource.Id.tvw_msg_quem)).Text = tituloQuem;

                this.contexto.ProgressDialogHide();
            }

            protected override MDN_Mensagem RunInBackground(params string[] @params)
            {
                // Replaces the shared message with the one built from the code; when it IsEmpty
                // nothing is published and the fields stay blank.
                this.contexto._mensagem = new MDN_Mensagem(@params[0]);
                MDN_Mensagem msg = this.contexto._mensagem;

                if (!msg.IsEmpty)
                {
                    msg.AtualizaUltimaVisualizacao(MDN_GlobalVars.Usuario);

                    // The owner sees the full recipient list; any other reader sees the owner's
                    // name.
                    this.PublishProgress(ENN_TiposProgresso.TextView, this.contexto._edt_para, (msg.Usuario.Codigo == MDN_GlobalVars.Usuario.Codigo) ? msg.ListaUsuariosDestinatarios(true) : msg.Usuario.Nome);

                    this.PublishProgress(ENN_TiposProgresso.TextView, this.contexto._edt_sobre,      msg.ListaClientesSobre(true));
                    this.PublishProgress(ENN_TiposProgresso.TextView, this.contexto._edt_assunto,    msg.Assunto);
                    this.PublishProgress(ENN_TiposProgresso.TextView, this.contexto._edt_mensagem,   msg.Descricao);

                    if (msg.PossuiAnexo)
                    {
                        this.PublishProgress(ENN_TiposProgresso.MensagemToast, "Carregando lista de anexos!");

                        foreach (MDN_MensagemFile anexo in msg.ListaArquivos)
                        {
                            // Each attachment becomes a button through AdicionaBotaoAnexo; a file
                            // absent at its full path gets a disabled button.
                            this.PublishProgress(ENN_TiposProgresso.AdicionarAnexoTela, new FileInfo(anexo.Arquivo.CaminhoCompleto));
                        }
 
                        this.PublishProgress(ENN_TiposProgresso.MensagemToast, "Anexo(s) descompactados!");
                    }
                    else
                    {
                        // With no attachments, the "attachments" label is hidden.
                        this.PublishProgress(ENN_TiposProgresso.AlteracaoVisibilidade, this.contexto._txv_anexos, ViewStates.Gone);
                    }

                    if (this.contexto._acao == Acao.VisualizarMensagem)
                    {
                        msg.AtualizaUltimaVisualizacao(MDN_GlobalVars.Usuario);
                    }
                }

                return msg;
            }
        }

        /// <summary>
        /// Attaches one file path in the background while the title-bar spinner runs. The result is
        /// the FileInfo to show, or null when the path is empty or the add failed.
        /// </summary>
        private class AST_AnexarArquivo : Ldx_AsyncTask<string, string, FileInfo>
        {
            private ACN_MensagemVisualizar contexto;

            public AST_AnexarArquivo(ACN_MensagemVisualizar contexto)
                : base()
            {
                this.contexto = contexto;
            }

            protected override void OnPreExecute()
            {
                this.contexto.SetProgressBarIndeterminateVisibility(true);
                this.contexto.ShowToast("Anexando Arquivo!", ToastLength.Short);
            }

            protected override void OnPostExecute(FileInfo result)
            {
                // The spinner stops whether or not a file was added.
                this.contexto.SetProgressBarIndeterminateVisibility(false);

                if (result == null)
                {
                    return;
                }

                this.contexto.AdicionaBotaoAnexo(result);

                this.contexto.ShowToast("Anexo inserido na mensagem!", ToastLength.Short);
            }

            protected override void OnProgressUpdate(string values)
            {
                // Error text published by the background step is shown on the UI thread.
                Ldx_AlertDialog.Erro(values, this.contexto, null, false);
            }

            protected override FileInfo RunInBackground(params string[] parametros)
            {
                string anexo = parametros[0];
                
                // An empty path, such as one from a child screen that returned no file, yields
                // null without any error.
                if (anexo.Length > 0)
                {
                    string erro = "";

                    // On failure, the error text filled by AdicionaArquivo is published for the
                    // alert and no button is added.
                    if (!this.contexto._mensagem.AdicionaArquivo(anexo, true, ref erro))
                    {
                        this.PublishProgress(erro);
                        return null;
                    }

                    return new FileInfo(anexo);
                }

                return null;
            }
        }

        /// <summary>
        /// Saves the shared message in the background; true finishes the screen with Result.Ok,
        /// false leaves it open.
        /// </summary>
        private class AST_GravaMensagem : Ldx_AsyncTask<MDN_Mensagem, string, bool>
        {
            private ACN_MensagemVisualizar contexto;

            public AST_GravaMensagem(ACN_MensagemVisualizar contexto)
                : base()
            {
                this.contexto = contexto;
            }

            protected override void OnPreExecute()
            {
                this.contexto.SetProgressBarIndeterminateVisibility(true);
                this.contexto.ShowToast("Gravando mensagem. Aguarde!", ToastLength.Short);
            }

            protected override void OnPostExecute(bool result)
            {
                this.contexto.SetProgressBarIndeterminateVisibility(false);

                if (!result)
                {
                    return;
                }

                // Sets Result.Ok and finishes before the success toast is shown.
                this.contexto.finalizaAtividadeComSucesso();

                this.contexto.ShowToast("Mensagem gravada com sucesso!", ToastLength.Long);
            }

            protected override void OnProgressUpdate(string values)
            {
                Ldx_AlertDialog.Erro(values, this.contexto, null, false);
            }

            protected override bool RunInBackground(params MDN_Mensagem[] @params)
            {
                string saida = "";

                // On failure, an alert is published and false keeps the screen open.
                if (!contexto._mensagem.Incluir(true))
                {
                    this.PublishProgress(saida);
                    return false;
                }

                return true;
            }
        }

        private void LimpaDiretorioTemp()
        {
            // Clears the MDN_Diretorios.DirMidia_Temp directory.
            MDN_Diretorios.LimpaDiretorio(MDN_Diretorios.DirMidia_Temp);
        }
    }
}
