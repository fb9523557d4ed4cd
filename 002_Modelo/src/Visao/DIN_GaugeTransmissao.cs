/*
 * Non-cancellable progress dialog that also owns a session with the LMMS file server through
 * _lmmc, plus a ZFX importer through _zfx. Callers build it with connection data and call
 * ConectarLogarLMMS. They then run transfers (listing files, downloading envelopes or image
 * updates, sending envelopes, executing commands), update the status texts and bars through the
 * Set* methods, and finish with DesconectarDeslogarLMMS. The _idfConectado and _idfLogado flags
 * track the session. Most remote operations check those flags through VerificaConectadoLogado
 * first and report failure as a false result plus a ref message string. Saving the dialog state
 * closes the session.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Modelo;
using System.Collections.Generic;
using System.IO;
using System;
using System.Landix;
using Android.Content.PM;
using DORTATIX;
using Android.Graphics;
using Android.Views;
using Android.Net;

namespace Visao
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden)]
    class DIN_GaugeTransmissao : DIN_Base
    {
        #region Variaveis
        private LinearLayout lnl_principal;
        private LinearLayout lnl_callback;
        private TextView txv_titulo;
        private TextView txv_status;
        private TextView txv_callbackTabela;
        private TextView txv_callbackRegistro;
        private ProgressBar pgb_barra;
        private ProgressBar pgb_wait;
        /// <summary>
        /// Remote-server client, set only by the constructor that takes a connection; the other
        /// constructor leaves it null.
        /// </summary>
        private MDN_LdxMMC _lmmc;
        /// <summary>
        /// ZFX importer, created for every instance; it holds the table and record callbacks set
        /// below.
        /// </summary>
        private MDN_LdxZFX _zfx = new MDN_LdxZFX();
        /// <summary>
        /// Session flags: connected after Connect succeeds, logged in after Login succeeds.
        /// DesconectarDeslogarLMMS clears each flag as it undoes that step.
        /// </summary>
        private bool _idfConectado = false;
        private bool _idfLogado = false;
        private MDN_Conexao _conexao;
        #endregion

        #region Construtor
        /// <summary>
        /// Used for server work. IniciaDialog must run first so the title TextView exists before
        /// its text is set.
        /// </summary>
        public DIN_GaugeTransmissao(Context context, Modelo.MDN_Conexao conexao, string titulo)
            : base(context,Resource.Style.Generica_Dialog)
        {
            IniciaDialog();
            _lmmc = new MDN_LdxMMC();
            _conexao = conexao;
            txv_titulo.Text = titulo;
            SetCancelable(false);
        }
        /// <summary>
        /// Display-only form: _lmmc and _conexao stay null, so methods that touch them need the
        /// other constructor.
        /// </summary>
        public DIN_GaugeTransmissao(Context context, string titulo)
            : base(context, Resource.Style.Generica_Dialog)
        {
            IniciaDialog();
            txv_titulo.Text = titulo;
            SetCancelable(false);
        }

        #endregion

        #region Metodos
        /// <summary>
        /// The back key does nothing. Together with SetCancelable(false), this means the dialog
        /// closes only when code dismisses it.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        /// <summary>
        /// Closes the server session before the state is saved, so the session does not outlive a
        /// state save.
        /// </summary>
        public override Bundle OnSaveInstanceState()
        {
            DesconectarDeslogarLMMS();
            return base.OnSaveInstanceState();
        }

        /// <summary>
        /// Returning false keeps the search key from opening a search UI over the dialog.
        /// </summary>
        public override bool OnSearchRequested()
        {
            return false;
        }

        private void IniciaDialog()
        {
            CarregaComponentesVisuais();
            // The text width limit is 80% of the display width, truncated, e.g. 1080 px gives 1080
            // - 216 = 864.
            int largura = Window.WindowManager.DefaultDisplay.Width - (int)((decimal)Window.WindowManager.DefaultDisplay.Width * 0.2M);

            // The main layout's minimum size is 85% of the display in each direction, e.g. a 1920
            // px height gives 1920 - 288 = 1632.
            lnl_principal.SetMinimumHeight(Window.WindowManager.DefaultDisplay.Height - (int)((decimal)Window.WindowManager.DefaultDisplay.Height * 0.15M));
            lnl_principal.SetMinimumWidth(Window.WindowManager.DefaultDisplay.Width - (int)((decimal)Window.WindowManager.DefaultDisplay.Width * 0.15M));
            txv_status.SetMaxWidth(largura);
            txv_titulo.SetMaxWidth(largura);
            txv_callbackRegistro.SetMaxWidth(largura);
            txv_callbackTabela.SetMaxWidth(largura);
        }
        private void CarregaComponentesVisuais()
        {
            // The FindViewById lookups below depend on this layout having been set first.
            SetContentView(Resource.Layout.DIN_GaugeTransmissao);
            lnl_principal = (LinearLayout)FindViewById(Resource.Id.din_gauge_lnl_principal);
            lnl_callback = (LinearLayout)FindViewById(Resource.Id.din_gauge_lnl_callback);
            txv_titulo = (TextView)FindViewById(Resource.Id.din_gauge_txv_titulo);
            txv_callbackTabela = (TextView)FindViewById(Resource.Id.din_gauge_txv_callbackTabela);
            txv_callbackRegistro = (TextView)FindViewById(Resource.Id.din_gauge_txv_callbackRegistro);
            txv_status = (TextView)FindViewById(Resource.Id.din_gauge_txv_status);
            pgb_barra = (ProgressBar)FindViewById(Resource.Id.din_gauge_pgb_barra);
            pgb_wait = (ProgressBar)FindViewById(Resource.Id.din_gauge_pgb_wait);
        }
        /// <summary>
        /// Succeeds as soon as any network is both available and connected. Otherwise msgTemp gets
        /// a no-connection text, and an exception while querying sets a distinct error text.
        /// </summary>
        private bool VerificaConexaoInternet(ref string msgTemp)
        {
            try
            {
                ConnectivityManager connectivity = (ConnectivityManager)Context.GetSystemService(Context.ConnectivityService);
                foreach (NetworkInfo ni in connectivity.GetAllNetworkInfo())
                {
                    if (ni.IsAvailable && ni.IsConnected)
                    {
                        return true;
                    }
                }
                msgTemp = "O sistema não obteve êxito na conexão com a Internet para realizar a transmissão de dados!";
                return false;
            }
            catch
            {
                msgTemp = "ERRO: Não foi possível validar a conexão com a Internet para realizar a transmissão de dados!";
                return false;
            }
        }
        /// <summary>
        /// Same scan, but only a connected Wi-Fi network counts, so a device on mobile data alone
        /// fails with the mobile-network message.
        /// </summary>
        public bool VerificaConexaoWIFI(ref string msgTemp)
        {
            try
            {
                ConnectivityManager connectivity = (ConnectivityManager)Context.GetSystemService(Context.ConnectivityService);
                foreach (NetworkInfo ni in connectivity.GetAllNetworkInfo())
                {
                    if (ni.IsAvailable && ni.IsConnected && ni.Type== ConnectivityType.Wifi)
                    {
                        return true;
                    }
                }
                msgTemp = "Não é possível atualizar as imagens em redes móveis!";
                return false;
            }
            catch
            {
                msgTemp = "ERRO: Não foi possível validar a conexão com a Internet para realizar a transmissão de dados!";
                return false;
            }
        }

        /// <summary>
        /// Collects every remote name in directory code diretorio that matches mascara. A FindFirst
        /// or FindNext result of 0 means a name is available, and FindClose ends the search after
        /// the loop. When not logged in, the detail message from VerificaConectadoLogado is
        /// overwritten with a general one. No matches yields true with an empty list.
        /// </summary>
        public bool ListaArquivosLMMS(string mascara, out List<string> listaArquivos,int diretorio,ref string mensagemRetorno)
        {
            listaArquivos = new List<string>();
            if (!VerificaConectadoLogado(ref mensagemRetorno))
            {
                mensagemRetorno = "Você não está conectado/Logado no LMMS. ";
                return false;
            }
            int findFirst = _lmmc.FindFirst(diretorio, mascara);
            while (findFirst == 0)
            {
                listaArquivos.Add(_lmmc.FindFilename());
                findFirst = _lmmc.FindNext();
            }
            _lmmc.FindClose();
            return true;
        }
        public void SetTextCallbackTabela(string tabela)
        {
            txv_callbackTabela.Text = tabela;
        }
        public void SetTextCallbackRegistro(string quantidade)
        {
            txv_callbackRegistro.Text = quantidade;
        }
        public void SetTextStatus(string msgStatus)
        {
            txv_status.Text = msgStatus;
        }
        /// <summary>
        /// Switches the bar to determinate mode on every call, e.g. max 200 and progress 50 shows a
        /// quarter filled.
        /// </summary>
        public void SetProgressBar(int max, int progress)
        {
            pgb_barra.Indeterminate = false;
            pgb_barra.Max = max;
            pgb_barra.Progress = progress;
        }
        /// <summary>
        /// These setters only store the delegates on _zfx or _lmmc. The two _lmmc setters need the
        /// connection constructor, since _lmmc is null otherwise.
        /// </summary>
        public void SetMetodoAtualizaMetodoCallbackTabela(DEN_AtualizaCallbackTabela metodo)
        {
            _zfx.AtualizaCallbackTabela = metodo;
        }

        public void SetMetodoAtualizaMetodoCallbackRegistro(DEN_AtualizaCallbackRegistro metodo)
        {
            _zfx.AtualizaCallbackRegistro = metodo;
        }

        public void SetMetodoAtualizaBarraStatus(DEN_AtualizaBarraStatusLMMC metodo)
        {
            _lmmc.AtualizaBarraStatus = metodo;
        }

        public void SetMetodoAtualizaMsgStatus(DEN_AtualizaMsgStatusLMMC metodo)
        {
            _lmmc.AtualizaMsgStatus = metodo;
        }

        public void SetVisibilityProgressBarra(ViewStates visibility)
        {
            pgb_barra.Visibility = visibility;
        }

        public void SetVisibilityProgressWait(ViewStates visibility)
        {
            pgb_wait.Visibility = visibility;
        }

        public void SetVisibityCallback(ViewStates state)
        {
            lnl_callback.Visibility = state;
        }

        /// <summary>
        /// The order matters: network check, then Connect, then Login. Both flags are reset first,
        /// so a failed attempt leaves no earlier state behind. A rejected login undoes the
        /// connection before the user name is reported; only Disconnect runs, because _idfLogado is
        /// still false.
        /// </summary>
        public bool ConectarLogarLMMS(ref string msgTemp)
        {
            _idfConectado = false;
            _idfLogado = false;
            if (!VerificaConexaoInternet(ref msgTemp)) //Checa a conexão com a internet
            {
                return false;
            }
            if (!_lmmc.Connect(_conexao.Servidor, _conexao.Porta, _conexao.Secret)) //Verifica conexão com server
            {
                msgTemp = "Não foi possível conectar ao servidor " + _conexao.Servidor + " na porta " + _conexao.Porta + "!";
                return false;
            }
            _idfConectado = true;
            if (!_lmmc.Login(_conexao.UsuarioLMMC, _conexao.SenhaLMMC)) //Verifica login e senha
            {
                DesconectarDeslogarLMMS();
                msgTemp = "Usuário '" + _conexao.UsuarioLMMC + "' negado!";
                return false;
            }
            _idfLogado = true;
            return true;
        }

        /// <summary>
        /// Each step runs only if its flag is set, so a second call, or one after a failed login,
        /// skips the steps already undone.
        /// </summary>
        public void DesconectarDeslogarLMMS()
        {
            if (_idfLogado)
            {
                _lmmc.Quit();
                _idfLogado = false;
            }
            if (_idfConectado)
            {
                _lmmc.Disconnect();
                _idfConectado = false;
            }
        }

        /// <summary>
        /// Accepts only a bare file name: non-empty, not "." or "..", and with no slash, backslash
        /// or invalid file-name character. Server names pass through this before being joined to a
        /// local directory, so the result stays a direct child of it; e.g. "AND01.eim" passes and
        /// "../x.eim" is rejected.
        /// </summary>
        private static bool NomeArquivoSimples(string nome)
        {
            return !string.IsNullOrEmpty(nome) && nome != "." && nome != ".."
                && nome.IndexOfAny(new[] { '/', '\\' }) < 0
                && nome.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// The connection is checked before the login, so a dropped connection reports the
        /// connection text even when the login flag is also false.
        /// </summary>
        private bool VerificaConectadoLogado(ref string msgTemp)
        {
            if (!_idfConectado)
            {
                msgTemp = "Não existe conexão com o servidor LMMS";
                return false;
            }
            if (!_idfLogado)
            {
                msgTemp = "O usuário não está logado no servidor LMMS";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Faz Download de um arquivo do gerenciador
        /// </summary>
        public bool ReceberArquivoLMMS(string nomeArquivoRemoto, int codDiretorioRemoto, string diretorioLocal, bool deletaArquivo, ref string msgTemp)
        {
            if (!VerificaConectadoLogado(ref msgTemp))
            {
                return false;
            }
             // Downloads into the local path. With deletaArquivo, the remote copy is then removed;
             // a failed delete only sets msgTemp while the method still returns true, so callers
             // can see success with a non-empty message.
             if(_lmmc.GetFile(codDiretorioRemoto, nomeArquivoRemoto, diretorioLocal)) //Faz o download do arquivo
             {
                 if (deletaArquivo)//Apaga envelope do gerenciador
                 {
                     if (!_lmmc.FileDelete(codDiretorioRemoto, nomeArquivoRemoto))
                     {
                         msgTemp = "Não foi possível excluir o arquivo " + nomeArquivoRemoto + " do servidor LMMS";                         
                     }
                 }
                 return true;
            }
            else
            {
                msgTemp = "Não foi possível buscar o arquivo " + nomeArquivoRemoto + " no servidor LMMS";
                return false;
            }
        }

        /// <summary>
        /// Faz Download de um arquivo do gerenciador
        /// </summary>
        public bool ReceberArquivoFatiaLMMS(string nomeArquivoRemoto, int codDiretorioRemoto, string diretorioSlice, bool deletaArquivo,
            string diretorioLocal, ref string msgTemp)
        {
            if (!VerificaConectadoLogado(ref msgTemp))
            {
                return false;
            }
            // SliceDownload signals success with 0. The file lands at diretorioSlice and is moved
            // to diretorioLocal only after the optional remote delete. As in ReceberArquivoLMMS, a
            // failed delete sets msgTemp without failing the call.
            if (_lmmc.SliceDownload(codDiretorioRemoto, nomeArquivoRemoto, diretorioSlice) == 0) //Faz o download do arquivo em fatias
            {
                if (deletaArquivo)//Apaga envelope do gerenciador
                {
                    if (!_lmmc.FileDelete(codDiretorioRemoto, nomeArquivoRemoto))
                    {
                        msgTemp = "Não foi possível excluir o arquivo " + nomeArquivoRemoto + " do servidor LMMS";
                    }
                }
                Ldx_File.Move(diretorioSlice, diretorioLocal);
                return true;
            }
            else
            {
                msgTemp = "Não foi possível buscar o arquivo " + nomeArquivoRemoto + " em fatias no servidor LMMS";
                return false;
            }
        }
        /// <summary>
        /// Retorna se o arquivo existe no servidor.
        /// </summary>
        public bool VerificarArquivoExisteLMMS(string nomeArquivoRemoto, int codDiretorioRemoto, ref string msgTemp)
        {
            if (!VerificaConectadoLogado(ref msgTemp))
            {
                return false;
            }
            // False covers both a missing session (msgTemp set) and a file that is not there
            // (msgTemp untouched), so msgTemp tells the two cases apart.
            if (_lmmc.FileExists(codDiretorioRemoto, nomeArquivoRemoto))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public bool ExecutaComandoLMMS(int flag, string comando, string nomeArquivoInput, string nomeArquivoOutput, ref string msgTemp)
        {
            if (!VerificaConectadoLogado(ref msgTemp))
            {
                return false;
            }
            // The result comes straight from Exec; msgTemp is set only by the session check.
            return _lmmc.Exec(flag, comando,nomeArquivoInput,nomeArquivoOutput);
        }
        public bool EnviarArquivoLMMS( string caminhoArquivoLocal, int codDiretorioRemoto, string nomeArquivoSaida, ref string msgTemp)
        {
            if (!VerificaConectadoLogado(ref msgTemp))
            {
                return false;
            }

            // Returns SendFile's result; no message is set when the send fails.
            return _lmmc.SendFile(caminhoArquivoLocal, codDiretorioRemoto, nomeArquivoSaida); //Envia o arquivo ao LMMS
        }
        public void DeletaSeExisteLMMS(int codigoDiretorioRemoto, string nomeArquivoRemoto)
        {
            // There is no session check here, and the FileDelete result is not returned.
            if (_lmmc.FileExists(codigoDiretorioRemoto, nomeArquivoRemoto)) //Verifica se já existe o arquivo
            {
                _lmmc.FileDelete(codigoDiretorioRemoto, nomeArquivoRemoto); //Apaga o arquivo do Server
            }
        }
        /// <summary>
        /// Faz baixa de envelopes do LMMS 
        /// </summary>
        public bool BaixarEnvelopesLMMS(ref string mensagemErro, ref int totalEnvelopesRecebidos)
        {
            long diferenca;
            string caminhoArquivoLocal;
            totalEnvelopesRecebidos = 0;

            if (!VerificaConectadoLogado(ref mensagemErro))
            {
                mensagemErro = "Você não está conectado/Logado no LMMS. ";
                return false;
            }
            // The local media folders are emptied before any download starts, even if no envelope
            // turns out to be available.
            Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Html);
            Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirMidia_Temp);
            // Remaining byte budget, reduced by each file's size as it is received. Example:
            // budget 1000 with files of 400 and 700 bytes: the first leaves 600, the second gives
            // -100 and stops the run with the quota message, and the first file is kept.
            long cotaDisponivelByte = MDN_Mensagem.ObtemCotaDisponivel();

            // Remote directory code 6 holds the envelopes. Only names passing NomeArquivoSimples
            // are downloaded; others are skipped without being counted.
            int findFirst = _lmmc.FindFirst(6, "*.LME");//Verifica todos os arquivos LME
            while (findFirst == 0)
            {
                string nomeArquivo = _lmmc.FindFilename();
                if (nomeArquivo.Length > 0 && NomeArquivoSimples(nomeArquivo))
                {
                    long atualSize = _lmmc.FindFilesize();
                    diferenca = cotaDisponivelByte - atualSize;
                    if (diferenca < 0)
                    {
                        mensagemErro = "Não foi possível baixar todos os envelopes, pois a cota de mídia foi estourada.";
                        return false;
                    }
                    caminhoArquivoLocal = MDN_Diretorios.DirEnviados + "/" + nomeArquivo;

                    // Each received envelope is deleted from the server because deletaArquivo is
                    // true. A failed download closes the search and returns false with the
                    // download message.
                    if (!ReceberArquivoLMMS(nomeArquivo, 6, caminhoArquivoLocal, true, ref mensagemErro))
                    {
                        _lmmc.FindClose();
                        return false;
                    }
                    cotaDisponivelByte = cotaDisponivelByte - atualSize;
                    totalEnvelopesRecebidos++;
                }
                findFirst = _lmmc.FindNext();
            }
            _lmmc.FindClose();
            return true;
        }

        /// <summary>
        /// Método para enviar mensagens para o LMMS
        /// </summary>
        public bool EnviarEnvelopesLMMS(ref string mensagemErro, ref int totalMensagensEnviar, ref int totalMensagensEnviadas)
        {
            totalMensagensEnviadas = 0;
            totalMensagensEnviar = 0;

            // Opens a session if none is active; the session is left open when the method returns.
            if (!VerificaConectadoLogado(ref mensagemErro))//Verifica se tem que logar no LMMS
            {
                if(!ConectarLogarLMMS(ref mensagemErro))
                {
                   mensagemErro = "Não será possível enviar as mensagens para o LMMS. Não foi possível logar no LMMS.";
                 return false;
                }
            }

            List<MDN_Mensagem> listaMensagens = MDN_Mensagem.MensagensHaEnviar(); //Lista de mensagens que ainda não foram enviadas 
            totalMensagensEnviar = listaMensagens.Count;
            // No pending messages counts as success, with mensagemErro carrying an informational
            // text.
            if (listaMensagens.Count == 0)
            {
                mensagemErro = "Não existem mensagens para serem enviadas ao LMMS.";
                return true;
            }
            else
            {
                foreach (MDN_Mensagem msg in listaMensagens)//Percorre cada mensagem
                {
                    // One message can span several local envelope files, and all of them must go
                    // through before the message counts as sent.
                    string[] _listaCaminhoDestinoEnvelopes = MDN_Mensagem.ObtemListaTodosEnvelopes(msg.Codigo);
                    
                    foreach (string str in _listaCaminhoDestinoEnvelopes) //Percorre as fatias  
                    {
                        // For each envelope: run the envproc command on it, send it to remote
                        // directory 4 under its file name, then delete the local copy. A failure
                        // stops the whole run; envelopes already sent stay deleted and the current
                        // message is not excluded.
                        if (!_lmmc.Exec(1, "envproc", str, ""))//Chama o comando envproc
                        {
                           return false;
                        }                                          
                        if (!EnviarArquivoLMMS(str, 4, Path.GetFileName(str), ref mensagemErro)) //Envia o envelope ao LMMS 
                        {
                            mensagemErro = "Não foi possível enviar todos os envelopes para o LMMS.";
                            return false;
                        }
                        Ldx_File.Deleta(str);
                    }
                    totalMensagensEnviadas++;
                    // The message is removed only after every one of its envelopes went through.
                    msg.ExcluirMensagem();                     
                }
            }
            return true;
        }

        public bool EnviaEnvelopesGenericos(ref string mensagemErro, ref int totalArquivosParaEnviar, ref int totalArquivosEnviados)
        {
            // Opens a session if needed. Every return after the file scan below closes the
            // session, whether or not there was work.
            if (!VerificaConectadoLogado(ref mensagemErro))
            {
                mensagemErro = "";
                if(!ConectarLogarLMMS(ref mensagemErro))
                {
                    mensagemErro = "Não será possível enviar os envelopes para o LMMS.\n" + mensagemErro;
                    return false;
                }
            }

            string[] _arquivosEnvProc = Directory.GetFiles(MDN_Diretorios.DirMidia_Envproc, "*.lme"); //Busca todos os envelopes
            totalArquivosParaEnviar = _arquivosEnvProc.Length;
            totalArquivosEnviados = 0;
            // An empty folder returns false, unlike the empty case in EnviarEnvelopesLMMS.
            if (_arquivosEnvProc.Length == 0)
            {
                DesconectarDeslogarLMMS();
                mensagemErro = "Não existem envelopes para serem enviados.";
                return false;
            }
            foreach (string caminho in _arquivosEnvProc)
            {
                // A file whose envproc fails is neither deleted nor counted and stays for a later
                // run. The loop goes on with the rest, and the method returns true either way.
                if (_lmmc.Exec(1, "envproc", caminho, ""))
                {
                    Ldx_File.Deleta(caminho);
                    totalArquivosEnviados++;
                }
            }
            DesconectarDeslogarLMMS();
            return true;
        }

        /// <summary>
        /// Importa envelope zfx
        /// </summary>
        public bool ImportaZFX(string dirNomeBanco, string dirNomeZFX, string dirNomeLog, ref string msgRetorno)
        {
            // Import_Close runs after a successful open, on both the success path and the
            // import-failure path; a failed open returns without it.
            if (!_zfx.Import_Open(dirNomeBanco, dirNomeLog))
            {
                msgRetorno = "Não foi possível abrir conexão com o banco de dados";
                return false;
            }
            if (!_zfx.Import(dirNomeZFX))
            {
                msgRetorno = "Não foi possível extrair os dados do arquivo";
                _zfx.Import_Close();
                return false;
            }
            _zfx.Import_Close();
            return true;
        }

        /// <summary>
        /// Faz download das atualizações de imagens disponíveis no Gerenciador
        /// </summary>
        public bool BaixarAtualizacaoImagens(out List<string> listaArquivosBaixadosComSucesso, ref string mensagemRetorno)
        {
            // When the slice flag is off, ExisteParametroDownLoadFatia is called before the flag
            // is read again in the download loop below.
            if(!MDN_GlobalVars.IdfEfetuaDownloadFatia)
            {
                 MDN_GlobalVars.ExisteParametroDownLoadFatia();
            }
            // DirTemp is cleared on every call, before the session check, so earlier downloads
            // there are gone even when this method returns false.
            Ldx_Diretorio.DeletaFiles(MDN_Diretorios.DirTemp);
            listaArquivosBaixadosComSucesso = new List<string>();               
            if (!VerificaConectadoLogado(ref mensagemRetorno))
            {
                mensagemRetorno = "Você não está conectado/Logado no LMMS. ";
                return false;
            }
            List<string> listaArquivos;
            string tipoGerenciador="";
            // Platform prefix for the remote file mask; e.g. ANDROID gives "AND*.eim" in remote
            // directory 3. Any other platform leaves the prefix empty, so the mask becomes
            // "*.eim".
            switch (MDN_GlobalVars.IdfPlataforma)
            {
                case ENN_IdfPlataforma.ANDROID:
                     tipoGerenciador = "AND";
                    break;
                case ENN_IdfPlataforma.WINDOWS:
                     tipoGerenciador = "WIN";
                    break;
                case ENN_IdfPlataforma.WHANDHELD:
                     tipoGerenciador = "WHH";
                    break;               
            }
            if (!ListaArquivosLMMS(tipoGerenciador+"*.eim", out listaArquivos, 3, ref mensagemRetorno))
            {
                mensagemRetorno = "Não foi possível obter a lista de arquivos do LMMS";
                return false;
            }
                       
            listaArquivos = MDN_Imagens.ObtemListaEnvelopesBaixar(listaArquivos); //O método retorna somente arquivos não já baixados.
            // Names failing NomeArquivoSimples are skipped. Each file goes to DirTemp under its
            // own name, either through a slice path (DirSlice plus the name) or directly, and the
            // server copy is kept.
            foreach (string arquivo in listaArquivos)
            {
                if (!NomeArquivoSimples(arquivo))
                {
                    continue;
                }
                string caminho = Path.Combine(MDN_Diretorios.DirTemp, arquivo);
                if (MDN_GlobalVars.IdfEfetuaDownloadFatia)
                {
                    if (!ReceberArquivoFatiaLMMS(arquivo, 3, MDN_Diretorios.DirSlice + arquivo , false, caminho, ref mensagemRetorno))
                    {
                        // A failed download ends the loop, but the method still returns true.
                        // mensagemRetorno holds the failure text, and the list holds only the
                        // files received before it.
                        break;
                    }
                    listaArquivosBaixadosComSucesso.Add(caminho);
                }
                else
                {
                    if (!ReceberArquivoLMMS(arquivo, 3, caminho, false, ref mensagemRetorno))
                    {
                        break;
                    }
                    listaArquivosBaixadosComSucesso.Add(caminho);
                }
            }           
            return true;
        }
        #endregion
    }
}
