/*
 * Lets the user send one kind of file set to an LMMS server. The launching Intent says which kind
 * and, for the list-based kinds, which file paths. Saved connections load into a spinner, and
 * picking one copies its server, port, secret, login and password into editable fields. On
 * confirm, the fields are validated and packed into a new MDN_Conexao, which is handed with the
 * kind to AST_EnviarArquivosLMMS. That task does the transfer and closes this screen on success.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Modelo;
using System.Landix;
using Android.Telephony;
using DORTATIX;

namespace Visao
{
	[Activity (Label = "Enviar arquivos LMMS", WindowSoftInputMode = SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation|ConfigChanges.ScreenSize)]			
	public class ACN_Manutencao_EnviarArquivos : ACN_Base
	{
		#region Variáveis

		/// <summary>
		/// Intent extra keys callers must use: an int holding an EN_TipoArquivo value, and a string
		/// ArrayList of file paths that is read only for the list-based kinds.
		/// </summary>
		public const string EXTRA_TIPO_ARQUIVO = "ACN_Manutencao_EnviarBanco.EXTRA_TIPO_ARQUIVO";
		public const string EXTRA_LISTA_ARQUIVOS_ENVIAR = "ACN_Manutencao_EnviarBanco.EXTRA_LISTA_ARQUIVOS_ENVIAR";

		COB_Spinner 		spn_tipoConexao;
		EditText 			edt_endConexao;
		EditText 			edt_porta;
		EditText 			edt_secret;
		EditText 			edt_usuario;
		EditText 			edt_senha;
		/// <summary>
		/// Built at field initialization with the external storage root; it is used here only to
		/// read the saved connection table.
		/// </summary>
		MDN_Manutencao_Android		manutencao = new MDN_Manutencao_Android(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath);
		/// <summary>
		/// Stays empty for BANCO_DADOS and DESCARGA, whose files AST_EnviarArquivosLMMS finds by
		/// itself.
		/// </summary>
		List<string> _listaArquivosEnviar = new List<string>();
		ACN_Manutencao_EnviarArquivos.EN_TipoArquivo _tipoArquivosEnviar;

		/// <summary>
		/// The Intent carries the numeric value, so member order matters; a missing extra reads as
		/// 0, which is BANCO_DADOS.
		/// </summary>
		public enum EN_TipoArquivo
		{
			BANCO_DADOS,
			LOGS,
			BACKUP_BANCO_DADOS,
			DESCARGA,
			BACKUP_DESCARGA,
			LOGS_ANDROID
		}

		#endregion

		#region Eventos Activity

		protected override void OnCreate (Bundle bundle)
		{
			// Extras are read first so the kind and file list are set before the screen is built
			// and before any confirm click can start a send.
			CarregaExtras ();
			base.OnCreate (bundle);
			IniciaActivity ();
		}

		void spn_tipoConexao_ItemSelected (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			ExibeConexaoTela ();
		}

		#endregion

		#region Procedimentos

		private void CarregaExtras ()
		{
			_tipoArquivosEnviar = (EN_TipoArquivo)Intent.GetIntExtra (EXTRA_TIPO_ARQUIVO, 0);
			switch (_tipoArquivosEnviar) {
			case EN_TipoArquivo.BANCO_DADOS:
				break;
			// The four list-based kinds copy the string ArrayList into a List<string>. Confirmar
			// later passes that same list as the task's first parameter.
			case EN_TipoArquivo.LOGS:
				_listaArquivosEnviar = Intent.GetStringArrayListExtra(EXTRA_LISTA_ARQUIVOS_ENVIAR).ToList();
				break;
			case EN_TipoArquivo.LOGS_ANDROID:
				_listaArquivosEnviar = Intent.GetStringArrayListExtra(EXTRA_LISTA_ARQUIVOS_ENVIAR).ToList();
				break;
			case EN_TipoArquivo.BACKUP_BANCO_DADOS:
				_listaArquivosEnviar = Intent.GetStringArrayListExtra(EXTRA_LISTA_ARQUIVOS_ENVIAR).ToList();
				break;
			case EN_TipoArquivo.DESCARGA:
				break;
			case EN_TipoArquivo.BACKUP_DESCARGA:
				_listaArquivosEnviar = Intent.GetStringArrayListExtra(EXTRA_LISTA_ARQUIVOS_ENVIAR).ToList();
				break;
			default:
				break;
			}
		}

		private void IniciaActivity()
		{
			CarregaComponentesVisuais ();
			CarregaSpinnerTipoConexao ();
		}

		private void CarregaComponentesVisuais()
		{
			// The layout must be set before the lookups below, which find the views in it by id.
			SetContentView (Resource.Layout.pck_manutencao_enviar_arquivos);
			spn_tipoConexao			= GetCobSpinner (Resource.Id.spn_tipoConexao);
			edt_endConexao			= GetEditText (Resource.Id.edt_endConexao);
			edt_porta				= GetEditText (Resource.Id.edt_porta);
			edt_secret				= GetEditText (Resource.Id.edt_secret);
			edt_usuario				= GetEditText (Resource.Id.edt_usuario);
			edt_senha				= GetEditText (Resource.Id.edt_senha);
			GetButton (Resource.Id.btn_confirmar).Click += delegate {
				Confirmar();
			};
			// The port field gets an unsigned-integer filter with a limit argument of 5. Confirmar
			// relies on this filter, because it runs Int32.Parse on the text, and that call throws
			// on non-numeric input.
			edt_porta.SetFilters (Ldx_InputFilter.InteiroSemSinal (edt_porta, 5, ""));
			// Each spinner selection copies the chosen connection's fields into the edit boxes
			// through ExibeConexaoTela.
			spn_tipoConexao.ItemSelected += spn_tipoConexao_ItemSelected;
			AddDisposable(spn_tipoConexao);
			AddDisposable(edt_endConexao);
			AddDisposable(edt_porta);
			AddDisposable(edt_secret);
			AddDisposable(edt_usuario);
			AddDisposable(edt_senha);
		}

		private void CarregaSpinnerTipoConexao()
		{
			// When a connection table comes back, the spinner shows column DSCNX and carries CDCNX
			// as its value. With at least one row, it preselects the Codigo of a fresh
			// MDN_Conexao.
			var dtCxCarga			= manutencao.BuscaDadosConexaoLMMS();
			if (dtCxCarga != null)
			{
				spn_tipoConexao.ConfiguraSpinner(this, Resource.Layout.item_descricao, Resource.Layout.subitem_descricao, dtCxCarga);
				spn_tipoConexao.SetDisplayColumn("DSCNX");
				spn_tipoConexao.SetValueColumn("CDCNX");
				if (dtCxCarga.RecordCount>0)
				{
					var conexao = new MDN_Conexao();
					spn_tipoConexao.SetSelectedValue(conexao.Codigo);
				}
				return;
			}
			// With no table, the spinner and its container are hidden. ValidaCamposObrigatorios
			// then skips the spinner check, and every field is typed by hand.
			FindViewById(Resource.Id.LinearCondIncl).Visibility = ViewStates.Gone;
			spn_tipoConexao.Visibility = ViewStates.Gone;
		}

		private void ExibeConexaoTela()
		{
			// Adapter is null when no table was bound, and the fields are then left as typed.
			if (spn_tipoConexao.Adapter != null)
			{
				var dtvConexao			= ((Ldx_Adapter)spn_tipoConexao.Adapter).DataTable;
				// Moves the table cursor to the selected row so that FieldByName reads that row's
				// columns.
				dtvConexao.Position 	= spn_tipoConexao.SelectedItemPosition;
				edt_endConexao.Text		= dtvConexao.FieldByName("SERVIDOR").AsString;
				edt_porta.Text			= dtvConexao.FieldByName("PORTA").AsString;
				edt_secret.Text			= dtvConexao.FieldByName("SECRET").AsString;
				edt_senha.Text			= dtvConexao.FieldByName("SENHA").AsString;
				edt_usuario.Text		= dtvConexao.FieldByName("LOGIN").AsString;
			}
		}

		private void Confirmar()
		{
			//-----------------------------
			// VALIDA CAMPOS OBRIGATÓRIOS
			//-----------------------------
			if (!ValidaCamposObrigatorios ())
				return;
			
			//-----------------
			// DADOS CONEXAO
			//-----------------
			var urlServidor			= edt_endConexao.Text;
			// Passing the port through Int32 normalizes its text, so "0080" becomes "80" in Porta.
			var porta				= Int32.Parse(edt_porta.Text);
			var secret				= edt_secret.Text;
			var usuario				= edt_usuario.Text;
			var senha				= edt_senha.Text;
			var conexaoAtualizada	= new MDN_Conexao ("-1", false);
			conexaoAtualizada.Servidor	= urlServidor;
			conexaoAtualizada.Porta		= porta.ToString();
			conexaoAtualizada.Secret	= secret;
			conexaoAtualizada.UsuarioLMMC		= usuario;
			conexaoAtualizada.SenhaLMMC			= senha;
			// Only the list-based kinds pass a parameter array, and its first element is the file
			// list that RunInBackground casts back to List<string>. BANCO_DADOS and DESCARGA
			// execute with null.
			var asyncBancoDados		= new AST_EnviarArquivosLMMS (this, conexaoAtualizada, _tipoArquivosEnviar);
			object[] param			= null;
			switch (_tipoArquivosEnviar) {
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BANCO_DADOS:
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS:
				param = new object[]{_listaArquivosEnviar};			
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.LOGS_ANDROID:
				param = new object[]{_listaArquivosEnviar};			
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BACKUP_BANCO_DADOS:
				param = new object[]{_listaArquivosEnviar};			
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.DESCARGA:
				break;
			case ACN_Manutencao_EnviarArquivos.EN_TipoArquivo.BACKUP_DESCARGA:
				param = new object[]{_listaArquivosEnviar};	
				break;
			default:
				break;
			}
			asyncBancoDados.Execute (param);
			return;
		}

		private bool ValidaCamposObrigatorios()
		{
			// Checks run in screen order and stop at the first failure, which alerts and focuses
			// that field. Whitespace-only text counts as blank. The spinner is checked only when
			// it is visible, that is, when a connection table was loaded.
			if (spn_tipoConexao.Visibility == ViewStates.Visible && !spn_tipoConexao.IsSelected ()) 
			{
				Ldx_AlertDialog.Alerta ("Selecione um tipo de conexão!", this, null, true, ENN_TipoAlerta.NEGATIVO);
				spn_tipoConexao.RequestFocus ();
				return false;
			}
			if (edt_endConexao.Text.Trim () == "") 
			{
				Ldx_AlertDialog.CampoBranco ("Endereço de Conexão", this, null, true);
				edt_endConexao.RequestFocus ();
				return false;
			}
			if (edt_porta.Text.Trim () == "") 
			{
				Ldx_AlertDialog.CampoBranco ("Porta de Acesso", this, null, true);
				edt_porta.RequestFocus ();
				return false;
			}
			if (edt_secret.Text.Trim () == "") 
			{
				Ldx_AlertDialog.CampoBranco ("Chave Secreta", this, null, true);
				edt_secret.RequestFocus ();
				return false;
			}
			if (edt_usuario.Text.Trim () == "") 
			{
				Ldx_AlertDialog.CampoBranco ("Usuário", this, null, true);
				edt_usuario.RequestFocus ();
				return false;
			}
			if (edt_senha.Text.Trim () == "") 
			{
				Ldx_AlertDialog.CampoBranco ("Senha", this, null, true);
				edt_senha.RequestFocus ();
				return false;
			}
			return true;
		}

		#endregion
	}
}
