/*
 * Runs the Android screen that fetches a data-load package from a remote server and imports it
 * into the local database. On start it looks for a pending package in the import folder. It then
 * either asks the user what to do with that package or starts a download. AST_BuscarCarga does the
 * download and AST_ExtrairCarga does the import, and both report back through
 * OnPosPostExecuteAsyncTask, which picks the next step from the task id and the outcome code. Each
 * task returns an object array whose first item is an EN_ResultAsyncTask and whose second is a
 * message, and the download also returns the package name it used. The package path, retry counter
 * and busy lock are fields shared across these steps, so a download must finish before an import
 * reads the path it stored.
 */
namespace Visao
{   
	using System;
	using Android.App;
	using Android.Content;
	using Android.Views;
	using Android.Widget;
	using Android.OS;
	using System.IO;
	using System.Landix;
	using Android.Content.PM;
	using DORTATIX;
			
		/// <summary>
		/// Portrait-only screen whose soft keyboard starts hidden and pans the layout instead of
		/// resizing it. Callers start it with the module and team extras below and can read the
		/// elapsed-time extra from an Ok result.
		/// </summary>
		[Activity(Label = "Carga", WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait )]			
		internal class ACN_Carga : ACN_Base
		{
			/// <summary>
			/// Intent extra holding the EN_Modulos value as an int; when it is absent the screen
			/// runs a complete load.
			/// </summary>
			public const string INTENT_E_MODULO = "com.landix.flex.ACN_Carga.INTENT_E_MODULO";
			/// <summary>
			/// Intent extra with the team code, used to build package names such as "p" + code +
			/// ".zfx" while the system is not yet loaded.
			/// </summary>
			public const string INTENT_E_COD_EQUIPE = "com.landix.flex.ACN_Carga.INTENT_E_COD_EQUIPE";	
			/// <summary>
			/// Intent extra forwarded to the download task as its delete flag; it defaults to true
			/// when the caller omits it.
			/// </summary>
			public const string INTENT_E_IDF_DELETA = "com.landix.flex.ACN_Carga.INTENT_E_IDF_DELETA";	
			
			/// <summary>
			/// Result extra carrying the elapsed import time as an "HH:mm:ss" string, set only when
			/// the import succeeds.
			/// </summary>
			public const string INTENT_S_TEMPO_DECORRIDO = "com.landix.flex.ACN_Carga.INTENT_S_TEMPO_DECORRIDO";	
			
					
			/// <summary>
			/// Module being loaded; it decides the title, the package name on a loaded system and
			/// whether the complete-load-only steps run.
			/// </summary>
			private	Modelo.EN_Modulos							_modulo = Modelo.EN_Modulos.CARGA_COMPLETA;
			private string												_codEquipe = "";
			/// <summary>
			/// Full local path of the package to import; VerificaArquivoCarga sets it on start and
			/// the download callback replaces it with the name the server actually served.
			/// </summary>
			private string												_nomeArquivoCarga = "";
			/// <summary>
			/// Toggled by a long press on the extract button; when true the import is given a log
			/// file path in the temp folder.
			/// </summary>
			private bool													_geraLog;
			/// <summary>
			/// Stays true until start-up finds an already loaded system; while true the download
			/// task may fall back to the "e" package name.
			/// </summary>
			private bool													_cargaInicial = true;		
			/// <summary>
			/// Set from the IDCGAU parameter; when true a downloaded or pending package is imported
			/// without waiting for the confirm button.
			/// </summary>
			private	bool													_iniciaCargaAuto;	
			/// <summary>
			/// Counts download launches on this screen; the download callback uses it to cap
			/// automatic retries.
			/// </summary>
			private	int														contDownLoadFatia;
			
			#region Métodos de Eventos da Activity
			
			protected override void OnCreate (Bundle bundle)
			{
				base.OnCreate (bundle);
				IniciaActivity();
			}
				
			protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data) 
			{  
					// Only the connection-settings request is handled; see ProcessaActivityResult.
					ProcessaActivityResult(requestCode, resultCode, data);
			}
		
			public override bool	OnSearchRequested()
			{
				// Returning false suppresses the platform search UI on this screen.
				return false;
			}
			
			/// <summary>
			/// Single busy flag shared by back navigation and the import: once either sets it,
			/// later back presses and import requests return at once, so an import cannot start
			/// twice and back is ignored while one runs.
			/// </summary>
			private bool _lockChange = false;
			
			public override void OnBackPressed()
			{
				if (_lockChange)
					return;
				_lockChange = true;
				base.OnBackPressed();
				this.Finish();
			}
				
				
			#endregion
			
			#region Métodos Privados de representação visual

			/// <summary>
			/// Builds the screen and decides the first step. The auto-start flag and the intent
			/// extras are read before VerificaArquivoCarga, because that method builds the package
			/// path from _modulo and _codEquipe.
			/// </summary>
			private void	IniciaActivity ()
			{					
				CarregaComponentesVisuais();
				
				// The auto-start parameter is read only when the IDCGAU column exists, so
				// databases without it keep manual confirmation; only the exact text "1" turns it
				// on.
				if((Persistencia.Conexao.Connection.ExisteField("TMVSPARAMGL","IDCGAU"))){
						string sql2 = " SELECT IDCGAU " +
												" FROM TMVSPARAMGL ";
						
						System.Landix.Ldx_DbDataReader dtr2 = Persistencia.Conexao.Connection.SelectReader(sql2);
							
							if(!dtr2.IsEmpty){
							
								if(dtr2.FieldByName("IDCGAU").AsString == "1")
									this._iniciaCargaAuto = true;
								
							}
						
						// The reader is closed and disposed before any other database work runs.
						dtr2.Close();
						dtr2.Dispose();
				}
				
				// A missing extra falls back to CARGA_COMPLETA.
				_modulo				= (Modelo.EN_Modulos)Intent.GetIntExtra(INTENT_E_MODULO, (int)Modelo.EN_Modulos.CARGA_COMPLETA);
				_codEquipe		= Intent.GetStringExtra(INTENT_E_COD_EQUIPE);
				this.contDownLoadFatia  = 0;
				
				// With the action bar, the custom title shows the module name and hides the
				// subtitle; without it, the custom title bar is hidden and only the window title
				// below is set.
				if(Modelo.MD_GlobalVars.IdfUtilizaActionBar){			
					GetTextView(Resource.Id.ACN_Base_TextViewTitle).Text = (_modulo == Modelo.EN_Modulos.CARGA_COMPLETA ? "Carga Completa" : "Carga Parcial");
					GetTextView(Resource.Id.ACN_Base_TextViewSubTitle).Visibility = Android.Views.ViewStates.Gone;
				}
				else{
					GetLinearLayout( Resource.Id.ActBase_LinearLayoutTitle).Visibility = Android.Views.ViewStates.Gone;
				}
				
				base.Title					= (_modulo == Modelo.EN_Modulos.CARGA_COMPLETA ? "Carga Completa" : "Carga Parcial");			

				// A loaded system means this is not the first load, so the download will not try
				// the "e" name; the run is also logged against the module.
				if(Modelo.MDN_GlobalVars.SistemaCarregado()){
					_cargaInicial = false;
					Modelo.MDN_GlobalVars.GravaLogModulo(_modulo,Modelo.ENN_AcaoDireito.EXECUTAR,"");
				}
				
				// A package already on disk from an earlier download is offered first. Both
				// dialogs share the "No" path, which deletes the pending file and downloads a new
				// one. "Yes" either imports at once when auto-start is on, or shows the confirm
				// message and button so the user starts the import.
				if(VerificaArquivoCarga()){			
					if( _iniciaCargaAuto ){
					Modelo.Ldx_AlertDialog.Confirmar("Existe uma carga pendente.\n\nDeseja carregar o sistema agora?",this
					                                 , new System.EventHandler ( delegate (object b, EventArgs c) {	ExecutaExtrairCarga(); } )
					                                 , new System.EventHandler ( delegate (object b, EventArgs c) {	System.Landix.Ldx_File.Deleta(_nomeArquivoCarga);	ExecutaBuscarCarga();}),false);					
					}else{ 					
					Modelo.Ldx_AlertDialog.Confirmar("Existe uma carga pendente.\n\nDeseja carregar o sistema agora?",this 
					                                 , new System.EventHandler ( delegate (object b, EventArgs c) {	PreparaParaCarregar();} )
					                                 , new System.EventHandler ( delegate (object b, EventArgs c) {	System.Landix.Ldx_File.Deleta(_nomeArquivoCarga);	ExecutaBuscarCarga();}),false);					
					}
					
				}else{
					// With no pending file, the global complete-load flag is set from the module
					// before the download starts.
					if(_modulo == Modelo.EN_Modulos.CARGA_COMPLETA){
						Modelo.MD_GlobalVars.IdfCargaCompleta = true;
					}else{
						Modelo.MD_GlobalVars.IdfCargaCompleta = false;
					}
					
					Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.IniciaActivity", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
					ExecutaBuscarCarga();
				}
			}
		
			/// <summary>
			/// Looks for a package already in the import folder and stores its path in
			/// _nomeArquivoCarga as a side effect, even when the file is missing. On a loaded
			/// system the name comes from the user and module. Otherwise the "p" name is tried
			/// before the "e" name: for team "12" it checks p12.zfx and then e12.zfx, and leaves
			/// the path at e12.zfx when neither exists.
			/// </summary>
			public bool VerificaArquivoCarga()
			{
				if (Modelo.MDN_GlobalVars.SistemaCarregado()){
				
					this._nomeArquivoCarga	= Modelo.MDN_Diretorios.DirImportacao + Modelo.MDN_GlobalVars.Usuario.NomeArquivoCarga(_modulo);
				
					if (System.Landix.Ldx_File.Existe(this._nomeArquivoCarga)){
						return true;
					}else{
						return false;
					}
				}else{
					this._nomeArquivoCarga	= Modelo.MDN_Diretorios.DirImportacao + "p" + _codEquipe + ".zfx";
				
					if (System.Landix.Ldx_File.Existe(this._nomeArquivoCarga)){
						return true;
					}else{
						this._nomeArquivoCarga	= Modelo.MDN_Diretorios.DirImportacao + "e" + _codEquipe + ".zfx";
						
						if (System.Landix.Ldx_File.Existe(this._nomeArquivoCarga)){
							return true;
						}else{
							return false;
						}
					}
				}
			}
			
			private void CarregaComponentesVisuais ()
			{			
				
				// The layout must be set before the button lookups below.
				SetContentView (Resource.Layout.ACN_Carga);
				
				// A tap starts the import and a long press toggles import logging;
				// PreparaParaCarregar is what makes this button visible.
				GetButton(Resource.Id.ACN_Carga_ButtonExtrair).Click += delegate {ExecutaExtrairCarga();};
				GetButton(Resource.Id.ACN_Carga_ButtonExtrair).LongClick += delegate {LigaDesligaDebug();};
				
				
			}
			
			/// <summary>
			/// Name requested from the server: the module-specific name on a loaded system,
			/// otherwise only the "p" name. During an initial load the download task itself tries
			/// the "e" name when this one is missing on the server.
			/// </summary>
			private string NomeArquivoCarga()
			{
				if (Modelo.MDN_GlobalVars.SistemaCarregado())
					return Modelo.MDN_GlobalVars.Usuario.NomeArquivoCarga(_modulo);
				else
					return "p" + _codEquipe + ".zfx";
			}
			
			/// <summary>
			/// Affects only imports started after the toggle, because the flag is passed in when
			/// the import task is launched.
			/// </summary>
			private void		LigaDesligaDebug()
			{
				if (_geraLog)
				{
					_geraLog = false;
					ShowToast("Log desligado", ToastLength.Short);
				}
				else
				{
					_geraLog = true;
					ShowToast("Log ligado", ToastLength.Short);
				}
			}
			
			
			
			#endregion
				
			#region Métodos privados de Servico
			
			/// <summary>
			/// Opens the connection settings screen; its result comes back through OnActivityResult
			/// with CONFIG_CONEXAO.
			/// </summary>
			private void	AbreConfiguraCanexao ()
			{
				StartActivityForResult(typeof(ACN_Conexao),(int)EN_RequestCode.CONFIG_CONEXAO);
			}
			
			/// <summary>
			/// Launches the download with name, team code, delete flag and initial-load flag, in
			/// the order AST_BuscarCarga.RunInBackground reads param[0] to param[3].
			/// </summary>
			private void	ExecutaBuscarCarga ()
			{
				Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.ExecutaBuscarCarga", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
				ACN_Carga.AST_BuscarCarga BuscarCarga = new AST_BuscarCarga(this,_modulo);
				BuscarCarga.ID = (int)EN_IdAsyncTask.BUSCA_CARGA;
				BuscarCarga.OnPosPostExecute = OnPosPostExecuteAsyncTask;
				BuscarCarga.Execute(NomeArquivoCarga(),_codEquipe,Intent.GetBooleanExtra(INTENT_E_IDF_DELETA, true),_cargaInicial);
				// Increments on every launch, including retries and relaunches after the settings
				// screen. In slice mode, the first launch sets it to 1 and failures at counts 1, 2
				// and 3 each relaunch, so the failure at count 4 shows the alert, which allows up
				// to four attempts.
				this.contDownLoadFatia++;
			}
			
			/// <summary>
			/// Starts importing _nomeArquivoCarga with the log flag, path and loaded-system flag,
			/// in the order AST_ExtrairCarga reads param[0] to param[2]. The busy lock is taken
			/// first so repeated taps or a back press are ignored while it runs.
			/// </summary>
			private void ExecutaExtrairCarga()
			{
				if(_lockChange)
					return;
				_lockChange = true;
				Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.ExecutaExtrairCarga", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
				ACN_Carga.AST_ExtrairCarga asyExtrairCarga = new AST_ExtrairCarga(this,_modulo);
				asyExtrairCarga.ID = (int)EN_IdAsyncTask.EXTRAI_CARGA;
				asyExtrairCarga.OnPosPostExecute = OnPosPostExecuteAsyncTask;
				asyExtrairCarga.Execute(_geraLog, _nomeArquivoCarga, Modelo.MDN_GlobalVars.SistemaCarregado());
			}
			
			/// <summary>
			/// Shows the instruction text and the extract button so the user starts the import;
			/// used when auto-start is off.
			/// </summary>
			private void	PreparaParaCarregar()
			{
				GetTextView(Resource.Id.ACN_Carga_TextViewMsgConfirma).Text = "Pressione o botão\n'Confirmar'\npara iniciar a carga do sistema...";
				GetTextView(Resource.Id.ACN_Carga_TextViewMsgConfirma).Visibility = Android.Views.ViewStates.Visible;
				GetButton(Resource.Id.ACN_Carga_ButtonExtrair).Visibility = Android.Views.ViewStates.Visible;
			}
			
			#endregion
			
			#region Métodos Publicos de Eventos de callback
			
			/// <summary>
			/// Single completion handler for both tasks, told apart by idAsyncTask. In result, item
			/// 0 is the outcome and item 1 is a message, which is the elapsed time after a
			/// successful import. For downloads, item 2 is the package name used.
			/// </summary>
			public void OnPosPostExecuteAsyncTask(int idAsyncTask,object result)
			{	
				Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.OnPosPostExecuteAsyncTask(int idAsyncTask, object result)", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
				Modelo.MDN_GlobalVars.EscreveLogGeral("idAsyncTask: " + ((EN_ResultAsyncTask)idAsyncTask).ToString(), Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

				EN_ResultAsyncTask erat = (EN_ResultAsyncTask)((object[])result)[0];
				string msg = ((object[])result)[1].ToString();
				
				if (idAsyncTask == (int)EN_IdAsyncTask.BUSCA_CARGA){

						// GPS collection paused by the download is resumed whatever the outcome.
						if( Modelo.MD_GlobalVars.coletaGPS != null ){
							Modelo.MD_GlobalVars.coletaGPS.ContinuarControle();
						}
					
						// The path is rebuilt from the name the task actually used, so a fallback
						// to the "e" name is what a later import reads.
						_nomeArquivoCarga = System.IO.Path.Combine(Modelo.MDN_Diretorios.DirImportacao, ((object[])result)[2].ToString());
							
						// Missing connection settings lead to an alert whose button opens the
						// settings screen, and an Ok result there restarts the download.
						if (erat == EN_ResultAsyncTask.SUCESSO)
						{
							Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.OnPosPostExecuteAsyncTask BUSCA_CARGA", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
							ShowToast("Arquivo de carga recebido com sucesso!", ToastLength.Short);
							
							// After a successful download the message item is not shown;
							// auto-start imports at once, otherwise the user is asked to confirm.
							if(this._iniciaCargaAuto)
								ExecutaExtrairCarga();
							else
								PreparaParaCarregar();
						}
						
						else if (erat == EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA)
							Modelo.Ldx_AlertDialog.Alerta(msg,this,new System.EventHandler(delegate(object b, EventArgs c){ AbreConfiguraCanexao(); }), false,Modelo.ENN_TipoAlerta.NEGATIVO);

						else if (erat == EN_ResultAsyncTask.ALERTA_FINISH)
						{
							// A failure is retried automatically only in slice mode and while the
							// launch counter is at most 3; otherwise the alert's button calls
							// CancelaAbertura.
							if( Modelo.MDN_GlobalVars.IdfEfetuaDownloadFatia && this.contDownLoadFatia <= 3){
								Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.OnPosPostExecuteAsyncTask BUSCA_CARGA EN_ResultAsyncTask.ALERTA_FINISH", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
								Modelo.MDN_GlobalVars.EscreveLogGeral("DownLoad em Fatias sem sucesso. Tentativa: " + this.contDownLoadFatia, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
								this.ExecutaBuscarCarga();							
							}else{
								Modelo.Ldx_AlertDialog.Alerta(msg,this,new System.EventHandler(delegate(object b, EventArgs c){  CancelaAbertura(); }), false,Modelo.ENN_TipoAlerta.NEGATIVO);
							}
						}
						else if (erat == EN_ResultAsyncTask.ALERTA_FINISH_DELETE)
						{
							// Same retry rule for failed transfers. Once retries run out, the file
							// at the reported path is deleted before the alert, so the next start
							// does not find it as a pending load.
							if( Modelo.MDN_GlobalVars.IdfEfetuaDownloadFatia && this.contDownLoadFatia <= 3){
								Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.OnPosPostExecuteAsyncTask BUSCA_CARGA EN_ResultAsyncTask.ALERTA_FINISH_DELETE", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
								Modelo.MDN_GlobalVars.EscreveLogGeral("DownLoad em Fatias sem sucesso. Tentativa: " + this.contDownLoadFatia, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
								this.ExecutaBuscarCarga();								
							}else{
								System.Landix.Ldx_File.Deleta(_nomeArquivoCarga);
								Modelo.Ldx_AlertDialog.Alerta(msg,this,new System.EventHandler(delegate(object b, EventArgs c){  CancelaAbertura(); }), false,Modelo.ENN_TipoAlerta.NEGATIVO);
							}
						}	
						
				}else if (idAsyncTask == (int)EN_IdAsyncTask.EXTRAI_CARGA){
				
						// A missing package or a failed import shows an alert whose button calls
						// CancelaAbertura.
						if (erat == EN_ResultAsyncTask.ALERTA_FINISH)
							Modelo.Ldx_AlertDialog.Alerta(msg,this,new System.EventHandler(delegate(object b, EventArgs c){ CancelaAbertura(); }), false,Modelo.ENN_TipoAlerta.NEGATIVO);
							
						else if (erat == EN_ResultAsyncTask.SUCESSO)
						{
							Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.OnPosPostExecuteAsyncTask EXTRAI_CARGA", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
							ShowToast("Carga processada com sucesso!",ToastLength.Short);
							// Success returns Ok with the elapsed time, e.g. "00:03:12", and
							// closes the screen.
							Intent	returnIntent = new Intent();
							returnIntent.PutExtra(INTENT_S_TEMPO_DECORRIDO, msg);
							SetResult(Result.Ok,returnIntent);
							Finish();
						}					
				}
				
			}

			/// <summary>
			/// After the settings screen, Ok retries the download; any other result cancels this
			/// screen with a Canceled result.
			/// </summary>
			private void	ProcessaActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data) 
			{
				if (requestCode == (int)EN_RequestCode.CONFIG_CONEXAO)
				{
				    if (resultCode == Result.Ok)
				    	ExecutaBuscarCarga();							
					else
					{
						ShowToast("Busca de carga cancelada!",ToastLength.Short);
						SetResult(Result.Canceled);
						Finish();
					}
				}	
			}

			#endregion
			
		#region Tasks
		
	/// <summary>
	/// Background import of a downloaded package into the local database, shown in a non-cancelable
	/// progress dialog. Its parameters are [log flag, package path, loaded-system flag] and its
	/// result is [outcome, message].
	/// </summary>
	public class AST_ExtrairCarga : System.Landix.Ldx_AsyncTask<object,object[],object[]>
		{
		
			/// <summary>
			/// Progress kinds sent through PublishProgress; each update is the kind followed by its
			/// payload, and OnProgressUpdate applies it to the dialog.
			/// </summary>
			private enum EN_TpProgressUpdate {ATUALIZA_TABELA,ATUALIZA_REGISTRO,ATUALIZA_MSG_STATUS,EXIBE_OCULTA_CALLBACK}
			
			private Android.Content.Context _context;
			private DIN_GaugeTransmissao _gauge;
			private Modelo.EN_Modulos _modulo;
			
			
			public AST_ExtrairCarga(Android.Content.Context context,Modelo.EN_Modulos modulo)
			{
				_context = context;
				_modulo = modulo;
			}
			
			/// <summary>
			/// Runs before the background work, so the dialog and its table and record callbacks
			/// exist before ImportaZFX starts reporting.
			/// </summary>
			protected override void OnPreExecute()
			{
				_gauge = new DIN_GaugeTransmissao(_context, (_modulo == Modelo.EN_Modulos.CARGA_COMPLETA ? "Carga Completa" : "Carga Parcial")); 
				_gauge.SetMetodoAtualizaMetodoCallbackTabela(AtualizaTabela);
				_gauge.SetMetodoAtualizaMetodoCallbackRegistro(AtualizaRegistro);
				_gauge.SetCancelable(false);
				_gauge.SetCanceledOnTouchOutside(false);
				_gauge.Show();
			}
			
			/// <summary>
			/// Called by the dialog while importing; it routes the table name through
			/// PublishProgress so the dialog text is changed in OnProgressUpdate.
			/// </summary>
			public void AtualizaTabela(string tabela)
			{
				this.PublishProgress(EN_TpProgressUpdate.ATUALIZA_TABELA, tabela);
			}

			public void AtualizaRegistro(string quantidade)
			{
				this.PublishProgress(EN_TpProgressUpdate.ATUALIZA_REGISTRO, quantidade);
			}
			
			public void AtualizaStatus(string msg)
			{
				this.PublishProgress(EN_TpProgressUpdate.ATUALIZA_MSG_STATUS, msg);
			}
			
			protected override object[] RunInBackground(object[] param)
			{
				string msgTemp = "";
				string nomeArquivoCarga = param[1].ToString();
				// Empty when logging is off, and the check below then skips deleting an old log.
				string _nomeArquivoLog	= (bool)param[0] ? Modelo.MDN_Diretorios.DirTemp + "/carga.log" : "";
				bool idfSistemaCarregado = (bool)param[2];
				
				EN_ResultAsyncTask erat = EN_ResultAsyncTask.SUCESSO;
				
				AtualizaStatus("Verificando se o arquivo de carga existe");
				
				// A package removed since the download ends the task here with ALERTA_FINISH.
				if ( !Ldx_File.Existe(nomeArquivoCarga) )
				{
					msgTemp = "O arquivo de carga não foi encontrado!\n\nBusque uma nova carga.";
					erat = EN_ResultAsyncTask.ALERTA_FINISH;
				}
				else
				{	
		
					if( _nomeArquivoLog != "" && System.Landix.Ldx_File.Existe(_nomeArquivoLog) )
					{
						AtualizaStatus("Deletando o arquivo de log");
						System.Landix.Ldx_File.Deleta(_nomeArquivoLog);
					}
					
					// The table and record lines are shown only during the import itself and are
					// hidden again after it succeeds.
					this.PublishProgress(EN_TpProgressUpdate.EXIBE_OCULTA_CALLBACK,ViewStates.Visible);
					
					AtualizaStatus("Aguarde...\n\nO sistema está em processo de carga");
					// Start time for the elapsed-time message.
					DateTime tempo = System.DateTime.Now;
					
					// Database status is logged before and after the close so both states are
					// recorded.
					Modelo.MDN_GlobalVars.GravaStatusBancoLog();
					
					// Fechando a conexão com o banco
					if(Persistencia.Conexao.Connection.IsOpen){
						
						// The shared connection is closed before the import writes to pckdb.db3,
						// and it is reopened on both the failure and success paths. A failed close
						// is only logged and the import still runs.
						Modelo.MDN_GlobalVars.EscreveLogGeral(" Conexão com o banco de dados ativa! A conexão com o banco de dados será encerrada e após a importação dos dados será reativada. - Extração da carga", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
						
					    AtualizaStatus("Aguarde...\n\nFechando conexão com o banco de dados!");
					    
						if(!Persistencia.Conexao.Connection.Close()){
							Modelo.MDN_GlobalVars.EscreveLogGeral(" Falha ao fechar a conexão antes de importar os dados da carga. - Extração da carga", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
						}
					}
				
					Modelo.MDN_GlobalVars.GravaStatusBancoLog();
					
					AtualizaStatus("Aguarde...\nImportando Dados!");
					
					// msgTemp is passed by ref, so whatever the import writes there becomes the
					// alert text the activity shows.
					if ( !_gauge.ImportaZFX( Modelo.MDN_Diretorios.DirDados + "pckdb.db3", nomeArquivoCarga, _nomeArquivoLog, ref msgTemp ) )
					{
						erat = EN_ResultAsyncTask.ALERTA_FINISH;
						
						// Abrindo a conexão com o banco
						Persistencia.Conexao.Connection.Open();
					}else{
						
						// Abrindo a conexão com o banco
						Persistencia.Conexao.Connection.Open();
						
						// Later steps run in order and each is announced on the dialog: the
						// package is deleted, records are cleared or updated, media is removed,
						// and the post-load routines run.
						this.PublishProgress(EN_TpProgressUpdate.EXIBE_OCULTA_CALLBACK,ViewStates.Gone);

						AtualizaStatus("Deletando o arquivo de carga");
						// The package is deleted only after a successful import, so a failed one
						// stays on disk and is offered as pending on the next start.
						System.Landix.Ldx_File.Deleta(nomeArquivoCarga);

						// On a loaded system the MDN_Descarga records are removed and the
						// connection data is updated with the flag; a first load only updates the
						// connection data.
						if(idfSistemaCarregado){
							AtualizaStatus("Removendo o registro de descarga");
							Modelo.MDN_Descarga.RemoveALL();
							AtualizaStatus("Atualizando dados de conexão com o servidor LMMS");	
							Modelo.MDN_Conexao.AtualizaConexaoCargaLMMC(idfSistemaCarregado);	
						}else{
							AtualizaStatus("Atualizando dados de conexão com o servidor LMMS");	
							Modelo.MDN_Conexao.AtualizaConexaoCargaLMMC();
						}
						
						AtualizaStatus("Removendo arquivos gerados pelo sistema");
						
						Modelo.MD_GlobalVars.RemoveMidiasNaoUtilizadas(idfSistemaCarregado);
						
						AtualizaStatus("Executando rotina pós carga");
						
						Modelo.MD_GlobalVars.ExecutaRotinasPosCarga();
						
						// The quantity-per-team file comes from the download task's second server
						// command for complete loads. Here it is imported right after the main
						// package and then deleted, and its own result is not checked.
						if (_modulo == Modelo.EN_Modulos.CARGA_COMPLETA)
						{
							if (Modelo.MDN_GlobalVars.IdfExisteEquipeTreinamento && System.Landix.Ldx_File.Existe(Modelo.MDN_Diretorios.DirImportacao + "retornoqtdpedido.zfx"))
							{
								_gauge.ImportaZFX( Modelo.MDN_Diretorios.DirDados + "pckdb.db3", Modelo.MDN_Diretorios.DirImportacao + "retornoqtdpedido.zfx", _nomeArquivoLog, ref msgTemp );
								System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirImportacao + "retornoqtdpedido.zfx");
							}
						}
						
						// Elapsed time formatted as a time of day, e.g. 3 minutes 12 seconds gives
						// "00:03:12"; only hours, minutes and seconds are shown.
						msgTemp = new DateTime(System.DateTime.Now.Subtract(tempo).Ticks).ToString("HH:mm:ss");
						AtualizaStatus("Carga realizada com sucesso\nTempo decorrido: " + msgTemp);
					}
				}
				
				// The dialog is closed on both outcomes before the result is returned.
				_gauge.Dismiss();

				return new object[] { erat, msgTemp };
			}
			
			/// <summary>
			/// values[0] is cast back to the progress kind; values[1] is the text, or a ViewStates
			/// value for EXIBE_OCULTA_CALLBACK.
			/// </summary>
			protected override void OnProgressUpdate(object[] values) 
			{
				if ((EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.ATUALIZA_TABELA)
				{	
					_gauge.SetTextCallbackTabela(values[1].ToString());
				}
				else if ((EN_TpProgressUpdate)((EN_TpProgressUpdate)values[0]) == EN_TpProgressUpdate.ATUALIZA_REGISTRO)
				{	
					_gauge.SetTextCallbackRegistro(values[1].ToString());
				}
				else if ((EN_TpProgressUpdate)((EN_TpProgressUpdate)values[0]) == EN_TpProgressUpdate.ATUALIZA_MSG_STATUS)
				{	
					_gauge.SetTextStatus((string)values[1].ToString());
				}
				else if ((EN_TpProgressUpdate)((EN_TpProgressUpdate)values[0]) == EN_TpProgressUpdate.EXIBE_OCULTA_CALLBACK)
				{	
					_gauge.SetVisibityCallback((ViewStates)values[1]);
				}
			}
			
	  }
	    
	   /// <summary>
	   /// Background download, run in stages. It pauses GPS, checks the settings and opens the
	   /// server session, then finds and receives the package. It may also fetch splash images and,
	   /// on a loaded system, send a sync file, and then it fetches envelopes and the team quantity
	   /// exchange. Its parameters are [package name, team code, delete flag, initial-load flag]
	   /// and its result is [outcome, message, package name used].
	   /// </summary>
	   public class AST_BuscarCarga : System.Landix.Ldx_AsyncTask<object,object[],object[]>
		{
			
			private enum EN_TpProgressUpdate {ATUALIZA_MSG_STATUS,ATUALIZA_BARRA_STATUS,EXIBE_BARRA_STATUS,EXIBE_BARRA_WAIT}
		
			private Android.Content.Context _context;
			private DIN_GaugeTransmissao _gauge;
			private Modelo.EN_Modulos _modulo;
			/// <summary>
			/// Connection settings object shared with the dialog, which performs the connect, login
			/// and transfer calls.
			/// </summary>
			private Modelo.MDN_Conexao _conexao = new Modelo.MDN_Conexao();
			
			public AST_BuscarCarga(Android.Content.Context context,Modelo.EN_Modulos modulo)
			{
				_context = context;
				_modulo = modulo;
			}
			
			protected override void OnPreExecute()
			{
				// The dialog receives the connection object and this task's bar and status
				// callbacks so transfers can report progress.
				_gauge = new DIN_GaugeTransmissao(_context, _conexao, (_modulo == Modelo.EN_Modulos.CARGA_COMPLETA ? "Carga Completa" : "Carga Parcial"));
				_gauge.SetMetodoAtualizaBarraStatus(AtualizaBarra);
				_gauge.SetMetodoAtualizaMsgStatus(AtualizaStatus);	
				_gauge.SetCancelable(false);
				_gauge.SetCanceledOnTouchOutside(false);
				_gauge.Show();
			}
			
			protected override object[] RunInBackground(object[] param)
			{
					Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga.RunInBackground(object[] param)", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
				
					string msgTemp = "";
					
					string nomeArquivoCarga = param[0].ToString();
					string codEquipe = param[1].ToString();
					bool idfDeleta = (bool)param[2];
					bool cargaInicial = (bool) param[3];
					
					EN_ResultAsyncTask erat = EN_ResultAsyncTask.SUCESSO;

					// A running GPS collector is paused and polled once a second until paused,
					// then finalized with a further two-second wait before any network work. The
					// activity resumes it in its callback, and an already paused collector is left
					// alone.
					if (Modelo.MD_GlobalVars.coletaGPS != null)
					{
						if( !Modelo.MD_GlobalVars.coletaGPS.EstaPausado() )
						{
							AtualizaStatus("Pausando a coleta GPS");
							Modelo.MD_GlobalVars.coletaGPS.PausarControle();
							while( !Modelo.MD_GlobalVars.coletaGPS.EstaPausado () )
								System.Threading.Thread.Sleep(1000);
							Modelo.MD_GlobalVars.coletaGPS.FinalizaControleGPS();
							System.Threading.Thread.Sleep(2000);
						}
					}

					AtualizaStatus("Validando os dados de conexão com o servidor LMMS");
					
					// Missing settings return ABRE_CONEXAO_ALERTA without touching the network, so
					// the activity can open the settings screen.
					if( !_conexao.ConfiguradaSemRede() )
					{
						Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga !_conexao.ConfiguradaSemRede()", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
						msgTemp = "A configuração dos dados de conexão com o servidor LMMS não foi realizada!";
						erat = EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA;
					}
					else
					{
						// The status line shows server, port and user only.
						AtualizaStatus("Conectando ao servidor...\n\nIP: " + _conexao.Servidor + "\nPorta: " + _conexao.Porta + "\nUsuário: " + _conexao.UsuarioLMMC);
						
						// A login failure sets ALERTA_FINISH with the reason in msgTemp; the
						// disconnect at the end still runs.
						if( !_gauge.ConectarLogarLMMS( ref msgTemp ) )
						{
							Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga !_gauge.ConectarLogarLMMS(ref msgTemp)", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
							erat = EN_ResultAsyncTask.ALERTA_FINISH;
						}	
						else
						{
							AtualizaStatus("Verificando se o arquivo de carga existe no servidor LMMS");
							
							// When the requested name is missing on the server, an initial load
							// retries with the team's "e" name, e.g. p12.zfx then e12.zfx. The
							// variable keeps the fallback name so it is returned to the activity.
							if (!_gauge.VerificarArquivoExisteLMMS(nomeArquivoCarga, 3, ref msgTemp) )
							{
							    if(cargaInicial){
								    nomeArquivoCarga = "e" + codEquipe + ".zfx";
								    if (!_gauge.VerificarArquivoExisteLMMS(nomeArquivoCarga, 3, ref msgTemp) )
								    {
									    msgTemp = "O arquivo de carga não foi encontrado no servidor LMMS!";
									    erat = EN_ResultAsyncTask.ALERTA_FINISH;
								    }
							    }else{
							        msgTemp = "O arquivo de carga não foi encontrado no servidor LMMS!";
									erat = EN_ResultAsyncTask.ALERTA_FINISH;
							    }
							}
							
							// Each later stage runs only while the outcome is still SUCESSO, so
							// the first failure skips the rest.
							if (erat == EN_ResultAsyncTask.SUCESSO)
							{
								AtualizaStatus("Buscando o arquivo de carga no servidor LMMS");
								
								// Switches the dialog from the wait indicator to the progress bar
								// for the transfer.
								this.PublishProgress(EN_TpProgressUpdate.EXIBE_BARRA_STATUS);
								
								// When slice mode is off, ExisteParametroDownLoadFatia is called
								// and the flag is read again, so the branch below uses its value
								// after that call.
								if( !Modelo.MDN_GlobalVars.IdfEfetuaDownloadFatia){
									Modelo.MDN_GlobalVars.ExisteParametroDownLoadFatia();
								}

								if( Modelo.MDN_GlobalVars.IdfEfetuaDownloadFatia){
									
									// Slice mode is given both the slice folder path and the final
									// import folder path. Either transfer failing returns
									// ALERTA_FINISH_DELETE, which the activity retries in slice
									// mode.
									if( !_gauge.ReceberArquivoFatiaLMMS(nomeArquivoCarga, 3, Modelo.MDN_Diretorios.DirSlice + nomeArquivoCarga, idfDeleta, Modelo.MDN_Diretorios.DirImportacao + nomeArquivoCarga, ref msgTemp))
									{
										Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga !_gauge.ReceberArquivoFatiaLMMS", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
										msgTemp = "Não foi possível buscar o arquivo de carga em fatias no servidor LMMS!";
										erat = EN_ResultAsyncTask.ALERTA_FINISH_DELETE;
									}
									
								}else{
									if( !_gauge.ReceberArquivoLMMS(nomeArquivoCarga, 3, Modelo.MDN_Diretorios.DirImportacao + nomeArquivoCarga, idfDeleta, ref msgTemp) )
									{
										Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga !_gauge.ReceberArquivoLMMS", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
										msgTemp = "Não foi possível buscar o arquivo de carga no servidor LMMS!";
										erat = EN_ResultAsyncTask.ALERTA_FINISH_DELETE;
									}
								}
							}
														
							if (erat == EN_ResultAsyncTask.SUCESSO)
							{
								// Splash images are fetched only for a complete load with
								// own-splash on and no .png in the layout folder. msgTemp is
								// blanked first, and a failed fetch leaves the outcome unchanged.
								if ( Modelo.MD_GlobalVars.IdfSplashProprio && _modulo == Modelo.EN_Modulos.CARGA_COMPLETA && !Ldx_Diretorio.ExisteFiles(Modelo.MDN_Diretorios.DirMidia_Layout, "*.png"))
								{
										Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga (!System.Landix.Ldx_Diretorio.ExisteFiles(MDN_Diretorios.DirMidia_Layout, *.png", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
										
										msgTemp = " ";
										if (_gauge.ReceberArquivoLMMS( Modelo.MDN_GlobalVars.NomeEnvelopeSplash, 3, Modelo.MDN_Diretorios.DirMidia_Layout + Modelo.MDN_GlobalVars.NomeEnvelopeSplash, false, ref msgTemp) )
										{											
											Modelo.MDN_Envelope.ExtraiSplashesEnvelope(Modelo.MDN_Diretorios.DirMidia_Layout + Modelo.MDN_GlobalVars.NomeEnvelopeSplash);
										}
								}
								
								// Back to the wait indicator for the steps that report no byte
								// progress.
								this.PublishProgress(EN_TpProgressUpdate.EXIBE_BARRA_WAIT);
								
								// Only a loaded system sends the load sync file; a first load
								// skips it.
								if (Modelo.MDN_GlobalVars.SistemaCarregado()){
									
									AtualizaStatus("Criando arquivo de sincronização de carga");
								
									if( !CriaArquivoSincronizacao(codEquipe, ref msgTemp) ){
											Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga !CriaArquivoSincronizacao", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);	
											erat = EN_ResultAsyncTask.ALERTA_FINISH;
									}
									else{
										AtualizaStatus("Enviando o arquivo de sincronização de carga ao servidor LMMS");
										
										string comando = "carga";
										
										// The command name comes from the version helper only when
										// the team table has the DSVSSM column and the
										// standard-command flag is on; otherwise "carga" is sent.
										if(Persistencia.Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM") && Modelo.MD_GlobalVars.IdfUtilizaComandosPadraoLdxProc){
											comando = Modelo.MDN_Versao.NomeComandoLdxProc();
										}
										
										// The sync file is deleted on both outcomes; a failure
										// here fails the whole download.
										if( !_gauge.ExecutaComandoLMMS(1, comando, Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx", Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx", ref msgTemp) ){

											Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga !_gauge.ExecutaComandoLMMS", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);	
											System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx");
											msgTemp = "Não foi possível enviar o arquivo de sincronização de carga ao servidor LMMS!";
											erat = EN_ResultAsyncTask.ALERTA_FINISH;
										}
										else
										{
											AtualizaStatus("Deletando o arquivo de sincronização de carga");
											System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx");
										}	
									}
								}
							}
							
							if (erat == EN_ResultAsyncTask.SUCESSO)
							{
							    // Envelopes are downloaded only when the load version is not
							    // different, and the result of that call is ignored.
							    if(!Modelo.MDN_GlobalVars.VersaoCargaDiferente){
									AtualizaStatus("Baixando envelopes do LMMS");
									int qtdEnv = 0;
									this._gauge.BaixarEnvelopesLMMS(ref msgTemp,ref qtdEnv);
								}
								
								// Envia um arquivo no formato LdxProc p/ atualizar os itens da equipe de treinamento
							    if (_modulo == Modelo.EN_Modulos.CARGA_COMPLETA)
							    {
								    // Quantity exchange for training teams. A failure to build or
								    // send only logs and sets msgTemp, and the outcome stays
								    // SUCESSO. The answer file lands in the import folder, where
								    // AST_ExtrairCarga picks it up.
								    if(Modelo.MDN_Descarga.ExisteTabelaQuantidadePedidoEquipeTreinamento()){
								    
									    if (Modelo.MDN_GlobalVars.IdfExisteEquipeTreinamento)
									    {
										    if (!CriaArquivoLdxProcQuantidadePedidoEquipe(codEquipe, ref msgTemp))
										    {
											    Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga !CriaArquivoLdxProcQuantidadePedidoEquipe", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);	
										    }
										    else
										    {
											    string comando = Modelo.MDN_Versao.NomeComandoLdxProc();
											
											    if (!_gauge.ExecutaComandoLMMS(1, comando, Modelo.MDN_Diretorios.DirExportacao + "syncqtdpedido.zfx", Modelo.MDN_Diretorios.DirImportacao + "retornoqtdpedido.zfx", ref msgTemp))
											    {
												    Modelo.MDN_GlobalVars.EscreveLogGeral("ACN_Carga.AST_BuscarCarga !_gauge.ExecutaComandoLMMS", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);	
												    System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "syncqtdpedido.zfx");
												    msgTemp = "Não foi possível enviar o arquivo de sincronização de quantidade de pedidos por equipe ao servidor LMMS!";
											    }
											    else
											    {
												    AtualizaStatus("Deletando o arquivo de sincronização de quantidade de pedidos por equipe");
												    System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "syncqtdpedido.zfx");
											    }	
										    }
									    }
								    }
								}
							}
						}
					}
				
				// These closing steps run on every outcome: disconnect, load headers of sent
				// envelopes into the database, and close the dialog.
				AtualizaStatus("Desconectando do servidor LMMS");
				_gauge.DesconectarDeslogarLMMS();
				
				Modelo.MDN_Envelope.CarregarCabecalhosParaBanco(Modelo.MDN_Diretorios.DirEnviados);
				
				AtualizaStatus("Arquivo de carga buscado com sucesso");
				
				_gauge.Dismiss();
				
				// The name returned is the fallback when one was tried, otherwise the name
				// originally requested.
				return new object[]{erat,msgTemp,nomeArquivoCarga};
			}

			/// <summary>
			/// Builds synccarga.zfx in the export folder against pckdb.db3. It writes the team
			/// data, then saves a new MDN_Descarga record with action "CR" for the user's team,
			/// then exports the records through MDN_Descarga.Descarregar. A stale file is deleted
			/// first. After a successful open, each failure closes the export, deletes the partial
			/// file and sets msgTemp before returning false.
			/// </summary>
			private bool	CriaArquivoSincronizacao(string codEquipe, ref string msgTemp)
			{
				System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx");
				
				Modelo.MDN_LdxZFX _zfx = new Modelo.MDN_LdxZFX();
				if( !_zfx.Export_Open( Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx", Modelo.MDN_Diretorios.DirDados + "pckdb.db3" ) )
				{
					msgTemp = "Não foi possível criar o arquivo de sincronização de carga!";
					return false;
				}

				if (!Modelo.MD_Equipe.Descarregar(ref _zfx, codEquipe))
				{
					_zfx.Export_Close();
					System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx");
					msgTemp = "Não foi possível carregar as infromações do arquivo de sincronização de carga!";
					return false;
				}

				Modelo.MDN_Descarga descarga = new Modelo.MDN_Descarga();

                descarga.Acao = "CR";
                descarga.Equipe = Modelo.MDN_GlobalVars.Usuario.Equipe;

				Modelo.MDN_GlobalVars.EscreveLogGeral("[MONITORA_ACAO_DESCARGA][17] Ação:" + descarga.Acao, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

				if (!descarga.Gravar())
				{
					_zfx.Export_Close();
					System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx");
					msgTemp = "Não foi possível gravar as informações no arquivo de sincronização de carga!";
					return false;
				}

				if (!Modelo.MDN_Descarga.Descarregar(ref _zfx))
				{
					_zfx.Export_Close();
					System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "synccarga.zfx");
					msgTemp = "Não foi possível gravar as informações no arquivo de sincronização de carga!";
					return false;
				}						

				_zfx.Export_Close();

				return true;
			}

			/// <summary>
			/// Same sequence as CriaArquivoSincronizacao, but it writes syncqtdpedido.zfx with
			/// action "QP". The caller sends it with the versioned command and names
			/// retornoqtdpedido.zfx as the answer file, and the error texts are shared with the
			/// load sync file.
			/// </summary>
			private bool	CriaArquivoLdxProcQuantidadePedidoEquipe(string codEquipe, ref string msgTemp)
			{
				System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "syncqtdpedido.zfx");
				
				Modelo.MDN_LdxZFX _zfx = new Modelo.MDN_LdxZFX();
				if( !_zfx.Export_Open( Modelo.MDN_Diretorios.DirExportacao + "syncqtdpedido.zfx", Modelo.MDN_Diretorios.DirDados + "pckdb.db3" ) )
				{
					msgTemp = "Não foi possível criar o arquivo de sincronização de carga!";
					return false;
				}

				if (!Modelo.MD_Equipe.Descarregar(ref _zfx, codEquipe))
				{
					_zfx.Export_Close();
					System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "syncqtdpedido.zfx");
					msgTemp = "Não foi possível carregar as infromações do arquivo de sincronização de carga!";
					return false;
				}

				Modelo.MDN_Descarga descarga = new Modelo.MDN_Descarga();

                descarga.Acao = "QP";
                descarga.Equipe = Modelo.MDN_GlobalVars.Usuario.Equipe;

				Modelo.MDN_GlobalVars.EscreveLogGeral("[MONITORA_ACAO_DESCARGA][18] Ação:" + descarga.Acao, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);

				if (!descarga.Gravar())
				{
					_zfx.Export_Close();
					System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "syncqtdpedido.zfx");
					msgTemp = "Não foi possível gravar as informações no arquivo de sincronização de carga!";
					return false;
				}

				if (!Modelo.MDN_Descarga.Descarregar(ref _zfx))
				{
					_zfx.Export_Close();
					System.Landix.Ldx_File.Deleta(Modelo.MDN_Diretorios.DirExportacao + "syncqtdpedido.zfx");
					msgTemp = "Não foi possível gravar as informações no arquivo de sincronização de carga!";
					return false;
				}						

				_zfx.Export_Close();

				return true;
			}
			
			/// <summary>
			/// values[0] is the kind. ATUALIZA_BARRA_STATUS carries max then progress, and the two
			/// EXIBE kinds swap which indicator is visible.
			/// </summary>
			protected override void OnProgressUpdate(object[] values) 
			{
				if ((EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.ATUALIZA_MSG_STATUS)
				{	
					_gauge.SetTextStatus(values[1].ToString());
				}
				else if ((EN_TpProgressUpdate)(EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS)
				{
					_gauge.SetProgressBar((int)values[1], (int)values[2]);
				}
				else if ((EN_TpProgressUpdate)(EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.EXIBE_BARRA_STATUS)
				{
					_gauge.SetVisibilityProgressWait(ViewStates.Gone);
					_gauge.SetVisibilityProgressBarra(ViewStates.Visible);
				}
				else if ((EN_TpProgressUpdate)values[0] == EN_TpProgressUpdate.EXIBE_BARRA_WAIT)
				{
					_gauge.SetVisibilityProgressBarra(ViewStates.Gone);
					_gauge.SetVisibilityProgressWait(ViewStates.Visible);
				}
			}
			
			/// <summary>
			/// Called from the worker and passed to the dialog as its status callback; routing
			/// through PublishProgress means the dialog text changes in OnProgressUpdate.
			/// </summary>
			public void AtualizaStatus(string msg)
			{
				this.PublishProgress(EN_TpProgressUpdate.ATUALIZA_MSG_STATUS, msg);
			}
			
			/// <summary>
			/// Passed to the dialog as its bar callback; a call with (100, 40) is published as
			/// [ATUALIZA_BARRA_STATUS, 100, 40].
			/// </summary>
			public void AtualizaBarra(int max, int progress)
			{
				this.PublishProgress(EN_TpProgressUpdate.ATUALIZA_BARRA_STATUS, max, progress);
			}
		}
		
		#endregion
		
		/// <summary>
		/// Task ids passed back to OnPosPostExecuteAsyncTask to tell a download completion from an
		/// import completion.
		/// </summary>
		private enum EN_IdAsyncTask
		{
			BUSCA_CARGA	,
			EXTRAI_CARGA,
		}
		
		private enum EN_RequestCode
		{
			/// <summary>
			/// Request code for the connection settings screen, matched in ProcessaActivityResult.
			/// </summary>
			CONFIG_CONEXAO = 0,
		}
		
			/// <summary>
			/// Outcomes carried in item 0 of each task result. SUCESSO continues and ALERTA_FINISH
			/// alerts then calls CancelaAbertura. ALERTA_FINISH_DELETE may retry or delete the
			/// local package, and ABRE_CONEXAO_ALERTA offers the settings screen.
			/// </summary>
			private enum EN_ResultAsyncTask
		{
			SUCESSO	,
			ALERTA_FINISH,
			ALERTA_FINISH_DELETE,
			ABRE_CONEXAO_ALERTA,
		}
	}
}
