/*
 * Lets the user browse folders on the memory card and choose one as the backup directory, writing
 * its path to dirBackup.dat under the application directory. IniciaActivity checks the card,
 * builds the screen, shows the stored backup path and lists the card's root folders. In each row
 * of the nested adapter, the name marks that folder as the selection and the icon opens it through
 * AbreDiretorio, which reloads the list via CarregaListaDiretorios. Back climbs one level at a
 * time until the card root. Both the confirm button and the long-press menu save through
 * GravaDiretorioBackup, which closes the screen with Result.Ok when the write succeeds.
 */
using System;
using System.Landix;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.IO;
using Modelo;
using DORTATIX;

namespace Visao
{
	[Activity (Label = "@string/str_moduloCondigurarBackup", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateAlwaysHidden, ScreenOrientation = ScreenOrientation.Portrait)]
	public class ACN_Backup : ACN_Base
	{
		#region Variáveis / Constantes

		/// <summary>
		/// Index in the current list of the folder marked as chosen, where -1 means none. It is
		/// reset whenever another folder is listed, because positions refer to the old list.
		/// </summary>
		int posicaoAtual = -1;

		TextView txv_diretorioAtual;
		TextView txv_diretorioBackup;

		ListView lsv_diretorios;

		Button btn_confirmar;

		/// <summary>
		/// Folder currently listed. VoltaDiretorio compares it to the card root and cuts its last
		/// segment to go up.
		/// </summary>
		string _diretorioAtual;
		#endregion

		#region Métodos (Sobrescrita)

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			IniciaActivity();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			DisposeAdapter(lsv_diretorios);
		}

		/// <summary>
		/// Back first climbs one folder level, and the activity closes only when it is already at
		/// the card root.
		/// </summary>
		public override void OnBackPressed()
		{
			if(!VoltaDiretorio())
				base.OnBackPressed();
		}

		/// <summary>
		/// The confirm option is offered only for directories, and picking it is handled in
		/// OnContextItemSelected.
		/// </summary>
		public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
			var info = (AdapterView.AdapterContextMenuInfo) menuInfo;
			AST_DiretoriosArrayAdapter dirAdapter = (AST_DiretoriosArrayAdapter) lsv_diretorios.Adapter;

			if(Ldx_File.VerificaSeDiretorio(dirAdapter.GetItem(info.Position)))
			{
				menu.SetHeaderTitle("Pasta " + dirAdapter.NomeDoArquivo(info.Position));
				menu.Add(0, 0, 0, Resource.String.str_confirmar);
			}

			base.OnCreateContextMenu(menu, v, menuInfo);
		}

		public override bool OnContextItemSelected(IMenuItem item)
		{
			var info = (AdapterView.AdapterContextMenuInfo) item.MenuInfo;
			AST_DiretoriosArrayAdapter dirAdapter = (AST_DiretoriosArrayAdapter) lsv_diretorios.Adapter;

			// Saves the long-pressed entry as the backup folder.
			GravaDiretorioBackup(dirAdapter.GetItem(info.Position));

			return base.OnContextItemSelected(item);
		}
		#endregion

		#region Métodos (Apoio)

		void IniciaActivity()
		{
			// Without the memory card there is nothing to browse, so opening is cancelled before
			// any view is loaded.
			if(!MDN_Diretorios.VerificaDirCartaoSD())
			{
				ShowToast("Cartão de memória não encontrado!", ToastLength.Short);
				CancelaAbertura();
				return;
			}

			CarregaComponentesVisuais();

			if(MD_GlobalVars.IdfUtilizaActionBar)
			{
				GetTextView(Resource.Id.txv_tituloCnt_ActionBar).Text = "Configurar Backup";
				GetTextView(Resource.Id.txv_tituloLayout).Visibility = ViewStates.Gone;
			}
			else
				GetLinearLayout(Resource.Id.llyt_tituloForaLayout).Visibility = ViewStates.Gone;

			MDN_GlobalVars.GravaLogModulo(EN_Modulos.CONFIGURAR_BACKUP, ENN_AcaoDireito.EXECUTAR, "");

			//Carrega diretório de backup configurado
			string dirBackup = " - ";
			MDN_Diretorios.RecuperaDiretorioBackup(ref dirBackup);

			txv_diretorioBackup.Text = dirBackup;
			
			CarregaListaDiretorios(MDN_Diretorios.DirCartaoSD);
			ACN_Mensagem.ExibeMensagensSeNecessario(EN_Modulos.CONFIGURAR_BACKUP, "", this);
		}

		void CarregaComponentesVisuais()
		{
			SetContentView(Resource.Layout.ACL_ConfigurarBackup);

			lsv_diretorios = FindViewById<ListView>(Resource.Id.lsv_ACL_configBackup_diretorios);
			txv_diretorioAtual = FindViewById<TextView>(Resource.Id.txv_ACL_configBackup_diretorioAtual);
			txv_diretorioBackup = FindViewById<TextView>(Resource.Id.txv_ACL_configBackup_diretorioBackup);
			btn_confirmar = FindViewById<Button>(Resource.Id.btn_ACL_configBackup_confirmar);

			// Removing the handler before adding it keeps a single subscription if this method
			// runs again.
			btn_confirmar.Click -= btn_confirmar_Click;
			btn_confirmar.Click += btn_confirmar_Click;

			RegisterForContextMenu(lsv_diretorios);

			// Hands these views to the base class for later disposal, while the list's adapter is
			// disposed separately in OnDestroy.
			AddDisposable(txv_diretorioBackup);
			AddDisposable(txv_diretorioAtual);
			AddDisposable(btn_confirmar);
		}

		void btn_confirmar_Click(object sender, EventArgs e)
		{
			if(posicaoAtual < 0)
			{
				ShowToast("Selecione o diretório para armazenar o backup!", ToastLength.Short);
				return;
			}

			// The selected folder must be writable before it is stored.
			string path = lsv_diretorios.Adapter.GetItem(posicaoAtual).ToString();

			if(!new File(path).CanWrite())
			{
				ShowToast("Você não pode utilizar esse diretório!", ToastLength.Short);
				return;
			}

			AST_DiretoriosArrayAdapter dirAdapter = (AST_DiretoriosArrayAdapter) lsv_diretorios.Adapter;
			string newPath = dirAdapter.GetItem(posicaoAtual);

			GravaDiretorioBackup(newPath);
		}

		bool VoltaDiretorio()
		{
			if(MDN_Diretorios.DirCartaoSD != _diretorioAtual)
			{
				posicaoAtual = -1;
				// Drops the last "/" segment, so "/a/b/c" becomes "/a/b". The selection is cleared
				// because the old positions no longer apply.
				CarregaListaDiretorios(_diretorioAtual.Substring(0, _diretorioAtual.LastIndexOf("/")));
				return true;
			}

			return false;
		}

		void GravaDiretorioBackup(string path)
		{
			// On a successful write, Ok is returned to the caller and the screen closes. On
			// failure the user stays here and can try again.
			if(Ldx_File.Escreve(MDN_Diretorios.DirAplicacao + @"dirBackup.dat", path, false))
			{
				SetResult(Result.Ok);
				Finish();
				ShowToast("Diretório de backup configurado!", ToastLength.Short);
				return;
			}

			ShowToast("Erro ao configurar diretório para backup!", ToastLength.Short);
		}

		void AbreDiretorio(int position)
		{
			posicaoAtual = -1;
			string path = lsv_diretorios.Adapter.GetItem(position).ToString();

			// Only writable entries can be opened, and writable entries that are not directories
			// are ignored without a message.
			if(new File(path).CanWrite())
			{
				if(Ldx_File.VerificaSeDiretorio(path))
					CarregaListaDiretorios(path);
			}
			else
				ShowToast("Você não pode utilizar esse diretório!", ToastLength.Short);
		}

		void CarregaListaDiretorios(string pathPasta)
		{
			// A path that is not a directory leaves the current list and _diretorioAtual
			// unchanged.
			if(!Ldx_File.VerificaSeDiretorio(pathPasta))
				return;

			_diretorioAtual = pathPasta;
			txv_diretorioAtual.Text = pathPasta;

			string[] pathsDir = Ldx_File.GetPastas(pathPasta);

			if(pathsDir.Length > 0)
			{
				// The old adapter is set aside and disposed only after the new one is attached, so
				// the list never holds a disposed adapter.
				var adapter = lsv_diretorios.Adapter;
				lsv_diretorios.Adapter = new AST_DiretoriosArrayAdapter(this, pathsDir);
				
				if(adapter != null)
					adapter.Dispose();
				
				lsv_diretorios.Visibility = ViewStates.Visible;
				GetTextView(Resource.Id.txv_ACL_configBackup_textoAuxiliar).Visibility = ViewStates.Gone;
			}
			else
			{
				// With no subfolders the list is hidden and the helper text is shown. The previous
				// adapter stays attached but hidden.
				lsv_diretorios.Visibility = ViewStates.Gone;
				GetTextView(Resource.Id.txv_ACL_configBackup_textoAuxiliar).Visibility = ViewStates.Visible;
			}
		}

		#endregion

		#region AST_DiretoriosArrayAdapter

		/// <summary>
		/// Lists folder paths, showing only the last name of each, and passes row taps back to the
		/// owning activity.
		/// </summary>
		class AST_DiretoriosArrayAdapter : ArrayAdapter<string>
		{
			ACN_Backup _atividade;

			#region Método Contrutor

			public AST_DiretoriosArrayAdapter(ACN_Backup atividade, string[] pathArquivos) : base(atividade, 1, pathArquivos)
			{
				_atividade = atividade;
			}
			#endregion

			#region Overrides

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				View view = convertView;

				if(view == null) // no view to re-use, create new
					view = _atividade.LayoutInflater.Inflate(Resource.Layout.LinhaArquivoBackup, null);

				#region LinhaArquivoBackup.axml

				TextView txv_nomeDiretorio = view.FindViewById<TextView>(Resource.Id.txv_LAB_nomeDiretorio);
				txv_nomeDiretorio.Text = NomeDoArquivo(position);

				// The row position stored in Tag lets the shared click handlers know which row was
				// tapped.
				txv_nomeDiretorio.Tag = position;

				txv_nomeDiretorio.Click -= ibt_selecionar_Click;
				txv_nomeDiretorio.Click += ibt_selecionar_Click;

				// The check icon marks the row that matches posicaoAtual. InvalidateViews after a
				// tap redraws every row, so the previous mark is cleared.
				if(position == _atividade.posicaoAtual)
					txv_nomeDiretorio.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.bola_check, 0, 0, 0);
				else
					txv_nomeDiretorio.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.bola_uncheck, 0, 0, 0);

				#endregion

				#region LinhaArquivo.axml

				ImageView ibt_abrir = view.FindViewById<ImageView>(Resource.Id.ibt_LAB_abrirDiretorio);

				ibt_abrir.Tag = position;

				ibt_abrir.Click -= ibt_abrir_Click;
				ibt_abrir.Click += ibt_abrir_Click;

				#endregion

				return view;
			}

			void ibt_selecionar_Click(object sender, EventArgs e)
			{
				var txv = (View) sender;
				txv.Selected = true;

				// Stores the tapped row as the selection that the confirm button reads.
				_atividade.posicaoAtual = Convert.ToInt32(txv.Tag);

				_atividade.lsv_diretorios.InvalidateViews();
			}

			void ibt_abrir_Click(object sender, EventArgs e)
			{
				var imgbtn = (View) sender;

				_atividade.AbreDiretorio(Convert.ToInt32(imgbtn.Tag));
			}
			#endregion

			#region Métodos

			/// <summary>
			/// Returns the text after the last "/", so "/a/b" gives "b". A path that ends in "/" or
			/// has no "/" is returned whole.
			/// </summary>
			public string NomeDoArquivo(int position)
			{
				string path = this.GetItem(position);

				if(path.Contains("/"))
				{
					int posAux = path.LastIndexOf("/");

					if((posAux + 1) < path.Length)
						return path.Substring(posAux + 1);
				}

				return path;
			}
			#endregion

			#region Dispose

			protected override void Dispose(bool disposing)
			{
				// Drops the activity reference so the adapter no longer holds it after disposal.
				_atividade = null;

				base.Dispose(disposing);
			}
			#endregion
		}
		#endregion
	}
}
