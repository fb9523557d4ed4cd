/*
 * Lets the user pick or type connection data for the LMMS server and then imports the application
 * database from it in the background. The activity reads the file type from its intent, builds the
 * form, fills it from a spinner backed by stored connection records, validates it, and hands a new
 * MDN_Conexao to AST_ReceberArquivosLMMS. The task shows a non-cancelable gauge dialog and
 * downloads a per-user zip to the SD card. It then unpacks it, closes the open database
 * connection, replaces the app's database file, sets its permissions and deletes the temporary
 * files. Status text reaches the dialog through PublishProgress, and the result travels as a
 * two-element array of success flag and message. A separate map info-window adapter fills a
 * tooltip layout from a marker's title and snippet.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.IO;

using Modelo;
using Persistencia;
using System.Landix;
using DORTATIX;

namespace Visao
{
    /// <summary>
    /// Because orientation and screen-size changes are declared as handled, the activity is not
    /// recreated on them, so the running task keeps its reference to this instance.
    /// </summary>
    [Activity(Label = "Receber arquivos LMMS", WindowSoftInputMode = SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait,
         ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]			
	public class ACN_Manutencao_ReceberArquivos : ACN_Base
	{
        /// <summary>
        /// Has a single member whose value 0 matches the GetIntExtra default in CarregaExtras, so a
        /// caller that sends no extra gets a database import.
        /// </summary>
        public enum EN_TipoArquivo
        {
			BANCO_DADOS = 0
        }
        /// <summary>
        /// Intent extra key; its value is an EN_TipoArquivo passed as an int.
        /// </summary>
        public const string EXTRA_TIPO_ARQUIVO = "ACN_Manutencao_ReceberArquivos.EXTRA_TIPO_ARQUIVO";

        COB_Spinner spn_tipoConexao;
        EditText edt_endConexao;
        EditText edt_porta;
        EditText edt_secret;
        EditText edt_usuario;
        EditText edt_senha;

        /// <summary>
        /// Set from the intent before the screen is built and passed unchanged to the background
        /// task, which switches on it.
        /// </summary>
        EN_TipoArquivo _tipoArquivosEnviar;
        /// <summary>
        /// Built at field initialization with the external storage root path, and shared: the
        /// spinner reads connection records from it and the task receives the same instance.
        /// </summary>
        MDN_Manutencao_Android manutencao = new MDN_Manutencao_Android(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath);
        List<String> _listaArquivosEnviar = new List<String>();

        #region Métodos comuns e reescritos

        protected override void OnCreate(Bundle bundle)
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao_ReceberArquivos.OnCreate(Bundle savedInstanceState)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Extras are read before anything else so the file type is already known when the
            // screen and the task are set up.
            CarregaExtras();
            base.OnCreate(bundle);
            IniciaActivity();	
        }

        #endregion

        #region Eventos da janela
		
		void spn_tipoConexao_ItemSelected (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			ExibeConexaoTela();
		}
		
		#endregion	
		
		#region Métodos de inicialização da tela
		
		void CarregaExtras()
		{
			
			// With no extra present the default 0 casts to BANCO_DADOS.
			_tipoArquivosEnviar = (EN_TipoArquivo)Intent.GetIntExtra(ACN_Manutencao_ReceberArquivos.EXTRA_TIPO_ARQUIVO, 0);
			
		}
		
		void IniciaActivity()
		{
			MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao_ReceberArquivos.IniciaActivity()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
			
			// Views must be looked up first because CarregaSpinnerTipoConexao configures
			// spn_tipoConexao and may hide it.
			CarregaComponentesVisuais();
			CarregaSpinnerTipoConexao();
			

		}
		
		void CarregaComponentesVisuais()
		{
			MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao_ReceberArquivos.CarregaComponentesVisuais()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
			

			// The layout has to be inflated before the Get* lookups below, which search it by id.
			SetContentView(Resource.Layout.AYN_Manutencao_ReceberArquivos);
			
			spn_tipoConexao = GetCobSpinner(Resource.Id.spn_tipoConexao_ManutLMMS_ReceberArquivos);
			edt_endConexao = GetEditText(Resource.Id.edt_enderecoConexao_ManutLMMS_ReceberArquivos);
			edt_porta = GetEditText(Resource.Id.edt_porta_ManutLMMS_ReceberArquivos);
			edt_secret = GetEditText(Resource.Id.edt_secret_ManutLMMS_ReceberArquivos);
			edt_usuario = GetEditText(Resource.Id.edt_usuario_ManutLMMS_ReceberArquivos);
			edt_senha = GetEditText(Resource.Id.edt_senha_ManutLMMS_ReceberArquivos);
            // The confirm button is the only path into Confirmar and thus into the import.
            GetButton(Resource.Id.btn_confirmar_ManutLMMS_ReceberArquivos).Click += (b,c) => { Confirmar(); };
			#region seta um filtro qualquer pra cada campo
			// The port field gets an unsigned-integer input filter; this filter and the blank
			// check in ValidaCamposObrigatorios are the only guards in front of Int32.Parse in
			// Confirmar.
			edt_porta.SetFilters(Ldx_InputFilter.InteiroSemSinal(edt_porta,5, ""));
			#endregion

			#region Eventos de controle
			spn_tipoConexao.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spn_tipoConexao_ItemSelected);
			#endregion
			
			#region liberar as variaveis de instancia
			// The views are registered with the base activity so it can release them with the
			// screen.
			AddDisposable(spn_tipoConexao);
			AddDisposable(edt_endConexao);
			AddDisposable(edt_porta);
			AddDisposable(edt_secret);
			AddDisposable(edt_usuario);
			AddDisposable(edt_senha);
			#endregion
			
			
		}
		
		void CarregaSpinnerTipoConexao()
		{
			MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao_ReceberArquivos.CarregaSpinnerTipoConexao()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
			
            // A null table means there are no stored connections, so the spinner and its label are
            // hidden and the user types every field by hand.
            Ldx_DbDataTable dt = manutencao.BuscaDadosConexaoLMMS();
            
            if (dt != null)
            {
                // The table becomes the spinner's adapter data, which ExibeConexaoTela later reads
                // back through Ldx_Adapter.DataTable.
                spn_tipoConexao.ConfiguraSpinner(this, Resource.Layout.SpinnerItem, Resource.Layout.SpinnerDropdownItem, dt);
                spn_tipoConexao.SetDisplayColumn("DSCNX");
                spn_tipoConexao.SetValueColumn("CDCNX");

                // Preselects the row whose CDCNX equals the Codigo of a freshly built MDN_Conexao;
                // an empty table gets no preselection.
                if (dt.RecordCount > 0)
                {
                    MDN_Conexao conexao = new MDN_Conexao();
                    spn_tipoConexao.SetSelectedValue(conexao.Codigo);
                }
            }
            else
            {
                FindViewById(Resource.Id.lbl_tipoConexao_ManutLMMS_ReceberArquivos).Visibility = ViewStates.Gone;
                // Hiding the spinner also disables the spinner check in ValidaCamposObrigatorios,
                // which only runs while it is visible.
                spn_tipoConexao.Visibility = ViewStates.Gone;
            }
			
		}
		#endregion
		
		#region Métodos para manipulação de dados da tela
		
		void ExibeConexaoTela()
		{
			MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao_ReceberArquivos.ExibeConexaoTela()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
			
			if (spn_tipoConexao.Adapter != null)
			{
				// The adapter's table is moved to the selected index so FieldByName reads that
				// row; picking the third entry sets Position to 2 and copies that row's SERVIDOR,
				// PORTA, SECRET, SENHA and LOGIN into the fields.
				Ldx_DbDataTable dt = ((Ldx_Adapter)spn_tipoConexao.Adapter).DataTable;
				dt.Position = spn_tipoConexao.SelectedItemPosition;
			
				edt_endConexao.Text = dt.FieldByName("SERVIDOR").AsString;
				edt_porta.Text = dt.FieldByName("PORTA").AsString;
				edt_secret.Text = dt.FieldByName("SECRET").AsString;
				edt_senha.Text = dt.FieldByName("SENHA").AsString;
				edt_usuario.Text = dt.FieldByName("LOGIN").AsString;
			}
			
			
		}
		
		void Confirmar()
		{
			MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao_ReceberArquivos.Confirmar()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            // Nothing is parsed or started unless every required field has passed validation.
            if (!ValidaCamposObrigatorios()) return;

            String end = edt_endConexao.Text;
            Int32 porta = Int32.Parse(edt_porta.Text);
            String secret = edt_secret.Text;
            String login = edt_usuario.Text;
            String senha = edt_senha.Text;

            // The connection passed to the task is built from the text fields, not from the
            // spinner row, so values edited by hand are the ones used.
            MDN_Conexao conAtualizada = new MDN_Conexao("-1", false);
            conAtualizada.Servidor = end;
            // The port goes through Int32 and back to text, so a typed "0080" is stored as "80".
            conAtualizada.Porta = porta.ToString();
            conAtualizada.Secret = secret;
            conAtualizada.UsuarioLMMC = login;
            conAtualizada.SenhaLMMC = senha;

            AST_ReceberArquivosLMMS t = new AST_ReceberArquivosLMMS(this, manutencao, conAtualizada, _tipoArquivosEnviar);
            // The task takes its data from its constructor, so the execute parameters are null.
            Object[] parametros = null;
            t.Execute(parametros);
		}
		
		#endregion

		#region Metodos para validar campos

        /// <summary>
        /// Checks the fields in screen order and stops at the first failure, showing an alert and
        /// focusing that field, so at most one message appears per attempt.
        /// </summary>
        Boolean ValidaCamposObrigatorios()
        {
            MDN_GlobalVars.EscreveLogGeral("ACN_Manutencao_ReceberArquivos.ValidaCamposObrigatorios()", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
        
            #region campos
			if (spn_tipoConexao.Visibility == ViewStates.Visible && !spn_tipoConexao.IsSelected())
			{
				Ldx_AlertDialog.Alerta("Selecione um tipo de conexão!", this, null, true, ENN_TipoAlerta.NEGATIVO);
				spn_tipoConexao.RequestFocus();
				return false;
			}
			
			// Trim makes a field holding only spaces count as blank.
			if (edt_endConexao.Text.Trim() == "")
			{
				Ldx_AlertDialog.CampoBranco("Endereço de Conexão", this, null, true);
				edt_endConexao.RequestFocus();
				return false;
			}						
			
			if (edt_porta.Text.Trim() == "")
			{
				Ldx_AlertDialog.CampoBranco("Porta de Acesso", this, null, true);
				edt_porta.RequestFocus();
				return false;
			}			
			if (edt_secret.Text.Trim() == "")
			{
				Ldx_AlertDialog.CampoBranco("Chave Secreta", this, null, true);
				edt_secret.RequestFocus();
				return false;
			}
			
			if (edt_usuario.Text.Trim() == "")
			{
				Ldx_AlertDialog.CampoBranco("Usuário", this, null, true);
				edt_usuario.RequestFocus();
				return false;
			}			
            if (edt_senha.Text.Trim() == "")
			{
				Ldx_AlertDialog.CampoBranco("Senha", this, null, true);
				edt_senha.RequestFocus();
				return false;
			}
				
			#endregion
			
    		return true;
        }
		
		#endregion
	}

	/// <summary>
	/// Progress values are tagged arrays read by OnProgressUpdate, and the result is always read as
	/// { bool success, string message }.
	/// </summary>
	public class AST_ReceberArquivosLMMS : Ldx_AsyncTask<Object, Object[], Object[]>
    {

        #region Classes/Enums
        /// <summary>
        /// Tag placed in the first slot of every progress array to tell OnProgressUpdate how to
        /// read the remaining slots.
        /// </summary>
        private enum EN_TpProgressUpdate
        {
            ATUALIZA_MSG_STATUS = 0,
            ATUALIZA_BARRA_STATUS = 1,
            EXIBE_BARRA_STATUS = 2,
            EXIBE_BARRA_WAIT = 3
        }
        #endregion

        #region Varíaveis

        private ACN_Manutencao_ReceberArquivos _context;
        private MDN_Conexao _conexao;
        private MDN_Manutencao _manutencao;
        private DIN_GaugeTransmissao _gauge;
        private ACN_Manutencao_ReceberArquivos.EN_TipoArquivo _tipoArquivoEnviar;

        #endregion

        #region Construtor
        
        public AST_ReceberArquivosLMMS(ACN_Manutencao_ReceberArquivos context, MDN_Manutencao manutencao, MDN_Conexao conexaoAtualizada, ACN_Manutencao_ReceberArquivos.EN_TipoArquivo tipoArquivoEnviar)
		{
			_context = context;
			_manutencao = manutencao;
			_conexao = conexaoAtualizada;
            _tipoArquivoEnviar = tipoArquivoEnviar;
		}


        #endregion

        #region Métodos
		
		protected override void OnPreExecute()
		{
            // The gauge is created only for BANCO_DADOS, with a message that names the database
            // import.
            switch (_tipoArquivoEnviar)
            {
                case ACN_Manutencao_ReceberArquivos.EN_TipoArquivo.BANCO_DADOS:
                    _gauge = new DIN_GaugeTransmissao(_context, _conexao, "Importando banco de dados do LMMS...");
                    break;
            }

            // The gauge gets this task's AtualizaBarra and AtualizaStatus as callbacks, so its own
            // transfer progress is routed through PublishProgress.
            _gauge.SetMetodoAtualizaBarraStatus(new DEN_AtualizaBarraStatusLMMC(this.AtualizaBarra));
            _gauge.SetMetodoAtualizaMsgStatus(new DEN_AtualizaMsgStatusLMMC(this.AtualizaStatus));
            // The dialog cannot be dismissed by back or outside touch, so it stays until
            // OnPostExecute closes it.
            _gauge.SetCancelable(false);
            _gauge.SetCanceledOnTouchOutside(false);
            _gauge.Show();
		}

        /// <summary>
        /// Returns the gauge's connect-and-login result; on failure mensagemRetorno carries the
        /// gauge's text back to the caller.
        /// </summary>
        private Boolean ConectarLMMS(ref String mensagemRetorno)
        {
            // Conectando ao LMMS
            if (!_gauge.ConectarLogarLMMS(ref mensagemRetorno))
            {
                return false;
            }
            
            return true;
        }

        private Object[] ImportarBancoDadosLMMS()
        {
            // The remote file name embeds the user typed on the form; user "u01" gives
            // "pckdb_u01.zip", which is also the local name on the SD card.
            String nomeArquivoImportar = "pckdb_" + _conexao.UsuarioLMMC + ".zip";
            String mensagemRetorno = "";

            AtualizaStatus("Verificando se o cartão SD está montado");

            // Both the download and the extraction target the SD card, so an unmounted card ends
            // the import before any connection is made.
            if (Android.OS.Environment.ExternalStorageState != Android.OS.Environment.MediaMounted)
            {
                mensagemRetorno = "O Cartão SD não está montado";
                return new Object[] { false, mensagemRetorno };
            }

			AtualizaStatus("Validando os dados de conexão com o servidor LMMS");
			
			AtualizaStatus("Conectando ao servidor: " + _conexao.Servidor + " - Porta: " + _conexao.Porta + 
			               "\nUsuário: " + _conexao.UsuarioLMMC);
			
            if (!ConectarLMMS(ref mensagemRetorno))
            {
                return new Object[] { false, mensagemRetorno };
            }

            AtualizaStatus("Verificando se o arquivo de banco de dados no servidor LMMS");
            // Any message from the lookup is replaced by a fixed text telling the user the import
            // file was not found.
            if (!_gauge.VerificarArquivoExisteLMMS(nomeArquivoImportar, 3, ref mensagemRetorno))
            {
                mensagemRetorno = "Não foi encontrado o arquivo para importação!\nFavor entrar em contato com o responsável pelo sistema.";
                return new Object[] { false, mensagemRetorno };
            }

            AtualizaStatus("Buscando o arquivo de banco de dados no servidor LMMS");

            // Saves the file under the same name in the SD directory; on failure the session is
            // closed before returning.
            if (!_gauge.ReceberArquivoLMMS(nomeArquivoImportar , 3, MDN_Diretorios.DirLandixSD + nomeArquivoImportar, false, ref mensagemRetorno))
            {
                _gauge.DesconectarDeslogarLMMS();
                return new Object[] { false, mensagemRetorno };
            }
            
            AtualizaStatus("Desconectando do servidor LMMS");
            _gauge.DesconectarDeslogarLMMS();

            AtualizaStatus("Descompactando arquivo com o banco de dados recebido");
            // Extracts the pckdb.db3 entry from the zip into the same SD directory, beside the
            // archive.
            if(!Ldx_File.DescompactaArquivoZipComSenha(MDN_Diretorios.DirLandixSD + nomeArquivoImportar, MDN_Diretorios.DirLandixSD, ref mensagemRetorno, "<ZIP_PASSWORD>", "pckdb.db3"))
            {
                return new Object[] { false, mensagemRetorno };
            }

            AtualizaStatus("Desconectando do banco de dados");
            // An open connection to the current database is closed before its file is deleted and
            // overwritten.
            if (Persistencia.Conexao.Connection != null && Persistencia.Conexao.Connection.IsOpen)
            {
                if (!Persistencia.Conexao.Connection.Close())
                {
                    mensagemRetorno = "Não foi possível finalizar a conexão com o banco de dados.";
                    return new Object[] { false, mensagemRetorno };
                }
            }

            AtualizaStatus("Restaurando banco de dados importado do servidor LMMS");

            // dbAntigo is the live database in the data directory and dbNovo the freshly extracted
            // copy on the SD card.
            FileInfo dbAntigo = new FileInfo(MDN_Diretorios.DirDados + "pckdb.db3");
            FileInfo dbNovo = new FileInfo(MDN_Diretorios.DirLandixSD + "pckdb.db3");

            if(!dbNovo.Exists)
            {
                mensagemRetorno = "Não existe banco de dados no cartão SD para importação.";
                return new Object[] { false, mensagemRetorno };
            }
            // An existing old database is deleted first; when none exists, its directory is
            // created so the copy below has a destination.
            if(dbAntigo.Exists)
            {
                try
                {
                    dbAntigo.Delete();
                }
                catch
                {
                    mensagemRetorno = "Não foi possível deletar o banco da pasta de dados da aplicação.";
                    return new Object[] { false, mensagemRetorno };
                }
            }
            else
            {
                dbAntigo.Directory.Create();
            }
            try
            {
                // Copies with overwrite enabled; any exception becomes a failure result instead of
                // escaping the task.
                dbNovo.CopyTo(dbAntigo.FullName, true);
            }
            catch
            {
                mensagemRetorno = "Erro ao copiar banco do cartão SD para a pasta da aplicação.";
                return new Object[] { false, mensagemRetorno };
            }


            // By this point the new database is already in place, so a failed permission change is
            // reported as a partial success with the tool's message appended.
            if(!Ldx_System.ExecutaChmod(dbAntigo, 660, ref mensagemRetorno))
            {
                mensagemRetorno = "O banco de dados foi importado, porém não foi possível aplicar os diretos no mesmo.\n" + mensagemRetorno;
                return new Object[] { false, mensagemRetorno };
            }

            // The zip and the extracted copy on the SD card are removed only on this success path;
            // every earlier return leaves whatever was already written.
            if (System.IO.File.Exists(MDN_Diretorios.DirLandixSD + nomeArquivoImportar))
            {
                System.IO.File.Delete(MDN_Diretorios.DirLandixSD + nomeArquivoImportar);
            }

            if (System.IO.File.Exists(MDN_Diretorios.DirLandixSD + "pckdb.db3"))
            {
                System.IO.File.Delete(MDN_Diretorios.DirLandixSD + "pckdb.db3");
            }

            AtualizaStatus("Banco de dados importado com sucesso!");

            return new Object[] { true, "Banco de dados importado com sucesso!" };
        }
        
		protected override Object[] RunInBackground(params Object[] param)
		{
            // Selects the background job by file type; for BANCO_DADOS the result is the import's
            // { success, message } array.
            switch (_tipoArquivoEnviar)
            {
                case ACN_Manutencao_ReceberArquivos.EN_TipoArquivo.BANCO_DADOS:
                    return ImportarBancoDadosLMMS();
                
                default:
                    return null;
            }
		}
		
		protected override void OnPostExecute (Object[] retorno)
		{
            // Expects the { bool, string } array built by ImportarBancoDadosLMMS.
            bool sucesso = (bool)retorno[0];
            String mensagemRetorno = (String)retorno[1];

            _gauge.Dismiss();
			
            if(sucesso)
            {
                // On success, confirming the alert finishes the activity; on failure the form
                // stays open so the user can correct the data and confirm again.
                Ldx_AlertDialog.Alerta(mensagemRetorno, _context, (b, c) => { _context.Finish(); }, false, ENN_TipoAlerta.POSITIVO);
            }
            else
            {
                Ldx_AlertDialog.Alerta(mensagemRetorno, _context, null, false, ENN_TipoAlerta.NEGATIVO);
            }
		}
        
		protected override void OnProgressUpdate(Object[] values)
		{

            // The first slot is the tag; a message update carries the text in slot 1, and a bar
            // update carries max in slot 1 and progress in slot 2, matching AtualizaBarra.
            EN_TpProgressUpdate tipoProgress = (EN_TpProgressUpdate)values[0];

            if (tipoProgress == EN_TpProgressUpdate.ATUALIZA_MSG_STATUS)
            {
                _gauge.SetTextStatus(values[1].ToString());
            }
            else if (tipoProgress == EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS)
            {
                _gauge.SetProgressBar((int)values[1], (int)values[2]);
            }
            else if (tipoProgress == EN_TpProgressUpdate.EXIBE_BARRA_STATUS)
            {
                // These two tags swap the indeterminate wait indicator for the determinate
                // progress bar and back.
                _gauge.SetVisibilityProgressWait(ViewStates.Gone);
                _gauge.SetVisibilityProgressBarra(ViewStates.Visible);
            }
            else if (tipoProgress == EN_TpProgressUpdate.EXIBE_BARRA_WAIT)
            {
                _gauge.SetVisibilityProgressBarra(ViewStates.Gone);
                _gauge.SetVisibilityProgressWait(ViewStates.Visible);
            }
		}

        /// <summary>
        /// Called from the background import and by the gauge; it wraps the text in a tagged array
        /// and sends it through PublishProgress to OnProgressUpdate.
        /// </summary>
        public void AtualizaStatus(String msg)
        {
            this.PublishProgress(new Object[]{EN_TpProgressUpdate.ATUALIZA_MSG_STATUS, msg});
        }

        /// <summary>
        /// Packs max before progress, the order in which OnProgressUpdate passes them to
        /// SetProgressBar.
        /// </summary>
        public void AtualizaBarra(Int32 max, Int32 progress)
        {
            this.PublishProgress(new Object[] { EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS, max, progress });
        }

        #endregion
    }

    /// <summary>
    /// Custom info window for map markers; returning null from GetInfoWindow makes Google Maps keep
    /// its default frame and ask GetInfoContents for the body.
    /// </summary>
    class  ACN_MarkerPopup  : Java.Lang.Object, Android.Gms.Maps.GoogleMap.IInfoWindowAdapter {
        private Android.Views.LayoutInflater _layoutInflater;

        public ACN_MarkerPopup(Android.Views.LayoutInflater inflater) : base() {
            _layoutInflater= inflater;
        }
        public Android.Views.View GetInfoWindow(Android.Gms.Maps.Model.Marker marker) {
            return null;
        }
        public Android.Views.View GetInfoContents(Android.Gms.Maps.Model.Marker marker) {
            // A new view is inflated on every call, and each label is filled only if the layout
            // contains it.
            Android.Views.View view = _layoutInflater.Inflate(Resource.Layout.AYN_Balanca_Mapa_MarkerTooltip, null);
            Android.Widget.TextView tvClienteFr = view.FindViewById<Android.Widget.TextView>(Resource.Id.AYN_Balanca_Mapa_TVMarkerTooltip_lblCliente);
            if (tvClienteFr != null) {
                tvClienteFr.Text = marker.Title;
            }
            Android.Widget.TextView tvEnderecoFr = view.FindViewById<Android.Widget.TextView>(Resource.Id.AYN_Balanca_Mapa_TVMarkerTooltip_lblEndereco);
            if (tvEnderecoFr != null) {
                tvEnderecoFr.Text = marker.Snippet;
            }

            return view;
        }
    }
}
