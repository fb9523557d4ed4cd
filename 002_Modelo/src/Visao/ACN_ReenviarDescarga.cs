/*
 * Lists the backed-up discharge (.zfx) files found in the backup directory, newest first, and lets
 * the user pick one and resend it to the LMMS server. A chosen file is copied to a fixed name in
 * the export directory, and the background task AST_ReenviaDescarga sends that copy. The task
 * pauses GPS collection, validates the copy, connects, runs the command, downloads envelopes and
 * imports the return file. It reports one EN_ResultAsyncTask code, which OnPosPostExecuteAsyncTask
 * turns into an alert, the connection or return-error screen, one automatic retry, or finishing.
 * OnDestroy always deletes the export copy.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Persistencia;
using Modelo;
using lmmcwrp;
using System.Threading;
using System.Landix;
using System.IO;
using DORTATIX;

namespace Visao {
	[Activity(WindowSoftInputMode = SoftInput.StateAlwaysHidden | SoftInput.AdjustResize, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Label = "Reenviar Descarga")]			
	public class ACN_ReenviarDescarga : ACN_Base {

		#region enun

		/// <summary>
		/// Identify which child activity is returning, so ProcessaActivityResult can branch on the
		/// request code.
		/// </summary>
		private enum EN_RequestCode {
			CONFIG_CONEXAO = 0,
			RETORNO_ERRO = 1
		}

		/// <summary>
		/// Codes returned by ExecutaReenvio as element 0 of the task result and dispatched by
		/// OnPosPostExecuteAsyncTask.
		/// </summary>
		private enum EN_ResultAsyncTask {
			SUCESSO = 0,
			ALERTA_FINISH = 1,
			ABRE_CONEXAO_ALERTA = 2,
			ABRE_RETORNO = 3,
			REENVIA_DESCARGA = 4,
		}

		#endregion

		#region componentes visuais

		private RadioGroup rdg_descargas;
		/// <summary>
		/// Filled by CarregaListaDescargas. Each button's Tag holds the full backup path, and all
		/// of them are disposed in OnDestroy.
		/// </summary>
		private List<RadioButton> _listaDescargas = new List<RadioButton>();
		/// <summary>
		/// Attempt counter passed to the task before it is incremented, so the first send runs as
		/// attempt 0 and the automatic retry as attempt 1.
		/// </summary>
		private int _countDescarregar;

		#endregion

		#region override activity

		protected override void OnCreate(Bundle bundle) {
			base.OnCreate(bundle);
			IniciaActivity(bundle);
		}

		protected override void OnDestroy() {
			foreach (RadioButton rdb in _listaDescargas) {
				rdb.Dispose();
			}

			MDN_GlobalVars.EscreveLogGeral("ACN_ReenviarDescarga.OnDestroy DELETANDO DESCARGA ", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
			MDN_GlobalVars.EscreveLogGeral("[MONITORA_ARQ_DESCARGA][95] Deletou o arquivo:" + MDN_Diretorios.DirExportacao + "87654321.zfx", Ldx_Log.EN_NiveisLog.DETALHADO);
			// Removes the export copy on every destroy, whatever the outcome. The backup originals
			// in DirBackup are left alone.
			Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
			base.OnDestroy();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
			ProcessaActivityResult(requestCode, resultCode, data);
		}

		protected override void OnResume() {
			base.OnResume();
			AtualizaStatusMensagensNaoLidas(EN_Modulos.REENVIAR_DESCARGA);
		}

		#endregion

		#region metodos da activity

		private void IniciaActivity(Bundle bundle) {
			CarregaComponentesVisuais();
			
			if (MD_GlobalVars.IdfUtilizaActionBar) {
				GetTextView(Resource.Id.tv_tituloActionBar).Text = "Reenviar Descarga";
				GetTextView(Resource.Id.tv_tituloActivity).Visibility = ViewStates.Gone;
			} else {
				GetLinearLayout(Resource.Id.ll_activityHeader).Visibility = ViewStates.Gone;
			}
			
			_countDescarregar = 0;

			// With no backup file, the alert's handler closes the screen, and the return skips the
			// module log and the list build.
			if(!ExisteDescarga()) {
				Ldx_AlertDialog.Alerta ("Não existe backup de descarga para reenvio!", this, (b, c) => { 
					CancelaAbertura();
				}, false);
				return;
			}

			MDN_GlobalVars.GravaLogModulo(EN_Modulos.REENVIAR_DESCARGA, ENN_AcaoDireito.EXECUTAR);
			CarregaListaDescargas();
		}

		private void CarregaComponentesVisuais() {
			SetContentView(Resource.Layout.ACN_ReenviarDescarga);

			/*views header*/
			GetFrameLayout(Resource.Id.fl_searchQuery).Visibility = ViewStates.Visible;
			GetImageButton(Resource.Id.ib_busca).Click += (b, c) => {
				AbreModuloMensagens(EN_Modulos.REENVIAR_DESCARGA);
			};

			rdg_descargas = (RadioGroup)FindViewById(Resource.Id.rdg_descargas);
			GetButton(Resource.Id.btn_confirmarReenvio).Click += (b, c) => {
				ConfirmaReenvio();
			};
			AddDisposable(rdg_descargas);
		}

		private void CarregaListaDescargas() {
			// Sorted in reverse, case-insensitively. The paths share one directory and the names
			// are timestamps, so the most recent file comes first.
			string[] arquivos = Directory.GetFiles(MDN_Diretorios.DirBackup, "*.zfx");
			ArrayList listaArquivos = new ArrayList(arquivos);
			listaArquivos.Sort(0, arquivos.Length, new LstReverserClass());

			if (listaArquivos.Count > 0) {
				RadioButton rdb_descarga;
				// One LayoutParams instance is shared by every button created below.
				RadioGroup.LayoutParams layout = new RadioGroup.LayoutParams(ViewGroup.LayoutParams.FillParent, ViewGroup.LayoutParams.WrapContent);
				foreach (string arquivo in listaArquivos) {
					rdb_descarga = new RadioButton(this);
					rdb_descarga.Text = RecuperaDataNome(Path.GetFileName(arquivo));
					rdb_descarga.Tag = arquivo;
					rdb_descarga.LayoutParameters = layout;
					rdb_descarga.SetTextSize(Android.Util.ComplexUnitType.Px, this.Resources.GetDimension(Resource.Dimension.sp20));
					rdb_descarga.SetTextColor(this.Resources.GetColor(Resource.Color.preto));
					rdg_descargas.AddView(rdb_descarga);
					_listaDescargas.Add(rdb_descarga);
				}
			}
		}


		private string RecuperaDataNome(string nome) {
			// An 18-character name "YYYYMMDDHHMMSS.zfx" becomes "DD/MM/YYYY HH:MM:SS", taking day
			// from index 6, month from 4 and year from 0. Any other length shows "-".
			if (nome.Length == 18) {//YYYYMMDDHHMMSS.zfx
				return nome.Substring(6, 2) + "/" + nome.Substring(4, 2) + "/" + nome.Substring(0, 4) 
					+ " " + nome.Substring(8, 2) + ":" + nome.Substring(10, 2) + ":" + nome.Substring(12, 2);
			}	
			return "-";
		}

		private void ConfirmaReenvio() {
			// The RadioGroup allows only one checked button. After the confirmation is shown, the
			// return prevents the "select one" alert from also appearing.
			foreach (RadioButton rdb in _listaDescargas) {
				if (rdb.Checked) {
				    Ldx_AlertDialog.Confirmar ("Deseja realmente reenviar a descarga '" + rdb.Text + "'?", this, (b, c) => { 
                        // The lambda uses the captured button's Tag, so the confirmed path is the
                        // one that was checked when the dialog opened.
                        ReenviarArquivo(rdb.Tag.ToString());
				    });
					return;
				}
			}
			Ldx_AlertDialog.Alerta ("Selecione uma descarga!", this);
		}

		private void ReenviarArquivo(string arquivo) {
			// Overwrites any earlier copy. If the copy fails, no task is started and the counter
			// is unchanged.
			if (!Ldx_File.Copia(arquivo, MDN_Diretorios.DirExportacao + "87654321.zfx", true)) {
				Ldx_AlertDialog.Alerta ("Não foi possível copiar o arquivo de descarga para o diretório de exportação!", this);
				return;
			}
			// Because the counter is read first, the user's initial send carries 0.
			new AST_ReenviaDescarga(this) { OnPosPostExecute = OnPosPostExecuteAsyncTask }.Execute(_countDescarregar);
			_countDescarregar++;
		}

		/// <summary>
		/// Retry overload: the export copy is still in place on the REENVIA_DESCARGA path, so it
		/// sends again without copying.
		/// </summary>
		private void ReenviarArquivo() {
			new AST_ReenviaDescarga(this) { OnPosPostExecute = OnPosPostExecuteAsyncTask }.Execute(_countDescarregar);
			_countDescarregar++;
		}

		private void AbreConfigurarCanexao() {
			StartActivityForResult(typeof(ACN_Conexao), (int)EN_RequestCode.CONFIG_CONEXAO);
		}

		private void AbreRetorno() {
            // The error screen opens only when the return table exists and the return code is "0".
            // Otherwise nothing happens and this screen stays open.
            if (Conexao.Connection.ExistTable("TMVSSTSRETORNO") && MDN_Retorno.IdentificaRetorno() == "0") {
                Intent i = new Intent(this, typeof(ACN_RetornoErro));
                i.PutExtra(ACN_RetornoErro.INTENT_E_COD_RETORNO, MDN_Retorno.IdentificaRetorno());
                i.PutExtra(ACN_RetornoErro.INTENT_E_MSG_RETORNO, MDN_Retorno.ObterMensagemRetorno());
                StartActivityForResult(i, (int)EN_RequestCode.RETORNO_ERRO);
            }
		}

		#endregion

		#region AsyncTask

		/// <summary>
		/// result is the two-element array built in RunInBackground: the EN_ResultAsyncTask code,
		/// then the message text.
		/// </summary>
		public void OnPosPostExecuteAsyncTask(int idAsyncTask, object result) {
			EN_ResultAsyncTask ret = (EN_ResultAsyncTask)((object[])result)[0];
			string msg = ((object[])result)[1].ToString();
			if (ret == EN_ResultAsyncTask.ALERTA_FINISH) {
				Ldx_AlertDialog.Alerta(msg, this, (b, c) => { 
					ShowToast("Reenvio cancelado!");
					CancelaAbertura();
				}, false);
			} else if (ret == EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA) {
				Ldx_AlertDialog.Alerta(msg, this, (b, c) => { 
					AbreConfigurarCanexao();
				}, false);
			} else if (ret == EN_ResultAsyncTask.ABRE_RETORNO) {
				Ldx_AlertDialog.Alerta(msg, this, (b, c) => { 
					AbreRetorno();
				}, false);
			} else if (ret == EN_ResultAsyncTask.REENVIA_DESCARGA) {
				ReenviarArquivo();
			} else if (ret == EN_ResultAsyncTask.SUCESSO) {
				ShowToast(msg);
				Finish();
			}	
		}

		/// <summary>
		/// The gauge dialog is created on the UI thread in OnPreExecute and then used from the
		/// background step to connect and transfer. It is dismissed there once ExecutaReenvio
		/// returns.
		/// </summary>
		public class AST_ReenviaDescarga : Ldx_AsyncTask<object, object, object[]> {

			private Context _context;
			private DIN_GaugeTransmissao _gauge;
			private MDN_Conexao _conexao = new MDN_Conexao();

			public AST_ReenviaDescarga(Context context) {
				_context = context;
			}

			protected override void OnPreExecute() {
				_gauge = new DIN_GaugeTransmissao(_context, _conexao, "Reenviar Descarga");
				_gauge.SetCancelable(false);
				_gauge.SetCanceledOnTouchOutside(false);
				_gauge.Show();
			}

			protected override void OnProgressUpdate(object values) {
				_gauge.SetTextStatus(values.ToString());
			}

			protected override object[] RunInBackground(object[] param) {
				string strMsg = "";
				int tentativa = 1;
				if (param[0] != null) {
					// The attempt number defaults to 1 when no parameter is given, which rules out
					// the automatic retry.
					tentativa = (int)param[0];	
				}

				EN_ResultAsyncTask ret = ExecutaReenvio(tentativa, ref strMsg);

				_gauge.Dismiss();
				return new object[] { ret, strMsg };
			}

			private EN_ResultAsyncTask ExecutaReenvio(int tentativa, ref string strMsg) {
				// Polls once a second until collection reports paused, then finalizes it and waits
				// two more seconds. ProcessaActivityResult is where collection is resumed.
				if (MD_GlobalVars.coletaGPS != null && !MD_GlobalVars.coletaGPS.EstaPausado()) {
					PublishProgress("Pausando a coleta GPS");
					MD_GlobalVars.coletaGPS.PausarControle();
					while (!MD_GlobalVars.coletaGPS.EstaPausado()) {
						Thread.Sleep(1000);
					}
					MD_GlobalVars.coletaGPS.FinalizaControleGPS();
					Thread.Sleep(2000);
				}

				PublishProgress("Validando descarga vazia");
				MDN_GlobalVars.EscreveLogGeral("[MONITORA_ARQ_DESCARGA][69] Verifica se existe o arquivo:" + MDN_Diretorios.DirExportacao + "87654321.zfx", Ldx_Log.EN_NiveisLog.DETALHADO);
				if(Ldx_File.Existe(MDN_Diretorios.DirExportacao + "87654321.zfx")) {
					FileInfo fileZfx = new FileInfo(MDN_Diretorios.DirExportacao + "87654321.zfx");
					// A copy that is not a recognized ZFX, or that has zero length, is deleted and
					// ends the flow.
					if (!lmmcwrp.LandixZFX.Identify(MDN_Diretorios.DirExportacao + "87654321.zfx") || fileZfx.Length == 0) {
						MDN_GlobalVars.EscreveLogGeral("ACN_ReenviarDescarga.AST_ReenviarDescarga 2 DELETANDO DESCARGA ", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
						MDN_GlobalVars.EscreveLogGeral("[MONITORA_ARQ_DESCARGA][96] Deletou o arquivo:" + MDN_Diretorios.DirExportacao + "87654321.zfx", Ldx_Log.EN_NiveisLog.DETALHADO);
						Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
						strMsg = "Não existem informações na descarga para reenvio!\n\nO arquivo foi removido!";
						return EN_ResultAsyncTask.ALERTA_FINISH;
					}			
				} else {
					strMsg = "Não foi possível encontrar o arquivo de descarga para reenvio!";
					return EN_ResultAsyncTask.ALERTA_FINISH;
				}

				PublishProgress("Validando os dados de conexão com o servidor LMMS");
				// A failure here leads to the connection screen. Its OK result calls
				// ConfirmaReenvio again, which asks about the still-checked button.
				if(!_conexao.ConfiguradaSemRede()) {
					strMsg = "A configuração dos dados de conexão com o servidor LMMS não foi realizada!";
					return EN_ResultAsyncTask.ABRE_CONEXAO_ALERTA;
				}

				PublishProgress("Conectando ao servidor: " + _conexao.Servidor + " - Porta: " + _conexao.Porta + "\nUsuário: " + _conexao.UsuarioLMMC);
				if(!_gauge.ConectarLogarLMMS(ref strMsg)) {
					return EN_ResultAsyncTask.ALERTA_FINISH;
				}
					
				PublishProgress("Reenviando o arquivo de descarga ao servidor LMMS");
				// The command defaults to "descarga". When TMVSEQP has column DSVSSM, the name
				// comes from the LdxProc setting or from the version table row for the team
				// version. Single quotes in that version are doubled before being placed in the
				// WHERE text.
				int tabela = 21;
				string comando = "descarga";
                if (Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM")) {
                    if (MD_GlobalVars.IdfUtilizaComandosPadraoLdxProc) {
                        comando = MDN_Versao.NomeComandoLdxProc();
                    } else {
                        comando = new MDN_Versao().RetrieveALL("DSCDSG", "WHERE DSVSSM = '" + (MDN_GlobalVars.Usuario.Equipe.Versao ?? "").Replace("'", "''") + "' ")
                            .FieldByName("DSCDSG").AsString;
                    }
                }
				// On failure the session is closed and the export copy is deleted, so a new
				// attempt needs ReenviarArquivo(string) to copy the file again.
				if(!_gauge.ExecutaComandoLMMS(tabela, comando, MDN_Diretorios.DirExportacao + "87654321.zfx", MDN_Diretorios.DirImportacao + "retorno.zfx", ref strMsg)) {  
					_gauge.DesconectarDeslogarLMMS();
					MDN_GlobalVars.EscreveLogGeral("ACN_ReenviarDescarga.AST_ReenviarDescarga 1 DELETANDO DESCARGA ", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
					MDN_GlobalVars.EscreveLogGeral("[MONITORA_ARQ_DESCARGA][97] Deletou o arquivo:" + MDN_Diretorios.DirExportacao + "87654321.zfx", Ldx_Log.EN_NiveisLog.DETALHADO);
					Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
					strMsg = "Erro ao enviar ou processar descarga na retaguarda.\n\nEnvie o arquivo novamente!";
					return EN_ResultAsyncTask.ALERTA_FINISH;
				}

			    PublishProgress("Baixando envelopes do LMMS");
				int qtdEnvelopes = 0;
				_gauge.BaixarEnvelopesLMMS(ref strMsg, ref qtdEnvelopes);
				PublishProgress("Desconectando do servidor LMMS");
				_gauge.DesconectarDeslogarLMMS();
				
				MDN_Envelope.CarregarCabecalhosParaBanco(MDN_Diretorios.DirEnviados);
				
				// The return file is imported into pckdb.db3 and then deleted. If the import
				// fails, the flow ends early and retorno.zfx stays on disk.
				if (Ldx_File.Existe(MDN_Diretorios.DirImportacao + "retorno.zfx")) {
					MDN_GlobalVars.EscreveLogGeral("ACN_ReenviarDescarga. Existe arquivo de retorno", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
					PublishProgress("Aguarde...\n\nO sistema está processando o arquivo de retorno");
					if(!_gauge.ImportaZFX(MDN_Diretorios.DirDados + "pckdb.db3", MDN_Diretorios.DirImportacao + "retorno.zfx", "", ref strMsg)) {
						return EN_ResultAsyncTask.ALERTA_FINISH;
					}
					
					PublishProgress("Deletando o arquivo de retorno");
					MDN_GlobalVars.EscreveLogGeral("ACN_ReenviarDescarga.AST_ReenviarDescarga DELETANDO RETORNO ", Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);
					Ldx_File.Deleta(MDN_Diretorios.DirImportacao + "retorno.zfx");
				}
			
				PublishProgress("Validando status do retorno");
				if (MDN_Retorno.IsSucesso()) {
					PublishProgress("A descarga foi reenviada com sucesso");
					strMsg = "A descarga foi reenviada com sucesso!";
					return EN_ResultAsyncTask.SUCESSO;
				}

				PublishProgress("Verificando status do retorno");
				//Retorno da versão do equipamento é diferente retorno é 3 e a primeira tentativa de reenvio
				if (MDN_Retorno.IdentificaRetorno() == "3" && tentativa == 0) {
					PublishProgress("Versão da equipe diferente da versão do LdxProc, será efetuado nova tentativa de descarga");
					MDN_Retorno.AtualizarTabelaVersoes();
					PublishProgress("Atualizou os dados da tabela de versões para nova tentativa de descarga");
					return EN_ResultAsyncTask.REENVIA_DESCARGA;
				}

				// Every remaining status is reported as a failure and offers the return-error
				// screen.
				PublishProgress("Houve falha na transmissão dos dados");
				strMsg = "Houve falha na transmissão dos dados!";
				return EN_ResultAsyncTask.ABRE_RETORNO;
			}
		}

		#endregion

		#region metodos da classe

		public class LstReverserClass : IComparer {
	        /// <summary>
	        /// Swapping x and y reverses the case-insensitive order, giving a descending sort.
	        /// </summary>
	        int IComparer.Compare(Object x, Object y) {
	            return (new CaseInsensitiveComparer()).Compare(y, x);
	        }
		}

		/// <summary>
		/// An OK from the connection screen retries confirmation, and any other result cancels.
		/// Returning from the error screen always closes this screen.
		/// </summary>
		private void ProcessaActivityResult(int requestCode, Result resultCode, Intent data) {
			if(requestCode == (int)EN_RequestCode.CONFIG_CONEXAO) {
				if (resultCode == Result.Ok) {
    				ConfirmaReenvio();
				} else {
					ShowToast("Reenvio cancelado!");
					CancelaAbertura();
				}
    		} else if(requestCode == (int)EN_RequestCode.RETORNO_ERRO) {
        		CancelaAbertura();
    		}

            //Coleta GPS
            if (MD_GlobalVars.coletaGPS != null) {
                MD_GlobalVars.coletaGPS.ContinuarControle();
            }
		}

		private bool ExisteDescarga() {
			// Uses the same directory and pattern as CarregaListaDescargas, so the list built
			// later is not empty unless files change in between.
			return (Directory.GetFiles(MDN_Diretorios.DirBackup, "*.zfx").Length != 0);
		}

		#endregion
	}
}
