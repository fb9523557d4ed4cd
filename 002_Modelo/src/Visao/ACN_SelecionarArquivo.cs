/*
 * Lets the user browse folders under the memory card root and pick one file, returning its full
 * path to the calling activity with Result.Ok. Each folder load replaces the list adapter with a
 * filtered listing. Folders and names without a dot are kept. Other files are kept only if their
 * extension is allowed: by the TMVSTIPFILE table when the caller passed "ACN_ManterAudioVideo",
 * and by a fixed list otherwise. Tapping a name records it in posicaoAtual, the open icon descends
 * into a folder, and Back climbs one level. The confirm button or the folder context menu ends the
 * activity with the chosen path.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Modelo;
using Persistencia;
using System.Collections.Generic;
using System.IO;
using System.Landix;
using DORTATIX;

namespace Visao
{
	[Activity(
		Label = "Selecione um arquivo",
		WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden,
		ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation,
		ScreenOrientation = ScreenOrientation.Portrait)]
	public class ACN_SelecionarArquivo : ACN_Base
	{
		#region contantes
		/// <summary>
		/// Extra key under which EncerraActivity hands the chosen path back to the caller.
		/// </summary>
		public const string INTENT_S_PATH_ARQUIVO = "com.landix.flex.ACN_SelecionarArquivo.INTENT_S_PATH_ARQUIVO";
		/// <summary>
		/// Extra key read from the starting intent; the value "ACN_ManterAudioVideo" switches the
		/// extension filter to the database table.
		/// </summary>
		public const string INTENT_E_ACTIVITY = "com.landix.flex.ACN_SelecionarArquivo.INTENT_E_ACTIVITY";
		#endregion contantes
		#region var_visuais
		private TextView txv_diretorioAtual;
		private ListView lsv_diretorios;
        private Button btn_confirmar;
		#endregion var_visuais
		#region var_instancia
		/// <summary>
		/// Folder currently listed. It is set only after the path is confirmed to be a folder, and
		/// VoltaDiretorio compares it with the card root to decide whether Back can climb.
		/// </summary>
		private string _diretorioAtual;
		/// <summary>
		/// Index in the current adapter of the row the user tapped, or -1 for none. It is reset
		/// whenever another folder is loaded, so an old index never points into a new list.
		/// </summary>
		private int posicaoAtual = -1;
		#endregion var_instancia

		#region events
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			this.IniciaActivity();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			this.DisposeAdapter(this.lsv_diretorios);
		}

		public override void OnBackPressed()
		{
			// Back first climbs one folder level; only at the card root does it fall through to
			// the normal back behaviour.
			if (!this.VoltaDiretorio())
				base.OnBackPressed();
		}

		public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
			AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)menuInfo;

			AST_DiretoriosArrayAdapter diretorios = (AST_DiretoriosArrayAdapter)this.lsv_diretorios.Adapter;

			// Only folders get a menu entry, so a long press on a file shows an empty menu.
			if (Ldx_File.VerificaSeDiretorio(diretorios.GetItem(info.Position)))
			{
				menu.SetHeaderTitle("Pasta " + diretorios.NomeDoArquivo(info.Position));
				menu.Add(0, 0, 0, Resource.String.cnt6);
			}

			base.OnCreateContextMenu(menu, v, menuInfo);
		}

		public override bool OnContextItemSelected(IMenuItem item)
		{
			AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;

			AST_DiretoriosArrayAdapter diretorios = (AST_DiretoriosArrayAdapter)this.lsv_diretorios.Adapter;

			// The long-pressed entry is returned as the result; only folders receive a selectable
			// entry, so this is always a folder path.
			this.EncerraActivity(diretorios.GetItem(info.Position));

			return base.OnContextItemSelected(item);
		}
		#endregion events

		#region metodos
		private void IniciaActivity()
		{
			// Without a memory card there is nothing to browse, so the activity is cancelled
			// before any layout is set.
			if (!MDN_Diretorios.VerificaDirCartaoSD())
			{
				this.ShowToast("Cartão de memória não encontrado!", ToastLength.Short);
				this.CancelaAbertura();
				return;
			}

			this.CarregaComponentesVisuais();

            this.GetTextView(Resource.Id.ctv_Titulo).Text = "Selecione um arquivo";

			// Browsing starts at the card root, which is also the level VoltaDiretorio refuses to
			// climb past.
			this.CarregaListaDiretoriosArquivos(MDN_Diretorios.DirCartaoSD);
		}

		private void CarregaComponentesVisuais()
		{
			this.SetContentView(Resource.Layout.cn_selecionar_arquivo);

			this.lsv_diretorios = this.FindViewById<ListView>(Resource.Id.lsv_diretorios);
			this.txv_diretorioAtual = this.FindViewById<TextView>(Resource.Id.txv_diretorioAtual);
            this.btn_confirmar = this.FindViewById<Button>(Resource.Id.btn_confirmar);
            // Unsubscribing first keeps the handler attached exactly once if this setup runs
            // again.
            this.btn_confirmar.Click -= new EventHandler(btn_confirmar_Click);
			this.btn_confirmar.Click += new EventHandler(btn_confirmar_Click);

			// A long press on a list row opens the folder menu built in OnCreateContextMenu.
			this.RegisterForContextMenu(this.lsv_diretorios);

			this.AddDisposable(this.txv_diretorioAtual);
            this.AddDisposable(this.btn_confirmar);
		}

        private void btn_confirmar_Click(object sender, EventArgs e)
        {
            // Confirms only when a row has been tapped and it is not a folder. For example,
            // posicaoAtual -1 or a tapped folder shows the warning instead.
            if (posicaoAtual >= 0 && !Ldx_File.VerificaSeDiretorio(this.lsv_diretorios.Adapter.GetItem(posicaoAtual).ToString()))
            {
                string path = this.lsv_diretorios.Adapter.GetItem(posicaoAtual).ToString();
                AST_DiretoriosArrayAdapter diretorios = (AST_DiretoriosArrayAdapter)this.lsv_diretorios.Adapter;
                this.EncerraActivity(diretorios.GetItem(posicaoAtual));
            }
            else
            {
                this.ShowToast("Selecione um arquivo!", ToastLength.Short);
            }
        }

		private bool VoltaDiretorio()
		{
			if (MDN_Diretorios.DirCartaoSD != this._diretorioAtual)
			{
				this.posicaoAtual = -1;
				// Cuts the path at its last slash to get the parent, e.g. "/a/b/c" becomes "/a/b".
				// The root comparison above stops the climb at the card root.
				this.CarregaListaDiretoriosArquivos(this._diretorioAtual.Substring(0, this._diretorioAtual.LastIndexOf("/")));
				return true;
			}
			return false;
		}

		private void EncerraActivity(string path)
		{
			Intent intent = new Intent();
			intent.PutExtra(INTENT_S_PATH_ARQUIVO, path);
			// Hands the path back under INTENT_S_PATH_ARQUIVO with Result.Ok before closing.
			this.SetResult(Result.Ok, intent);
			this.Finish();
		}

		private void AbreDiretorio(int position)
		{
			// Clears the selection because positions refer to the old list; an unreadable folder
			// keeps the current listing but loses the selection.
			posicaoAtual = -1;

			string path = this.lsv_diretorios.Adapter.GetItem(position).ToString();

			// Unreadable entries are refused with a warning; a readable entry that is not a folder
			// is ignored without a message.
			if (new Java.IO.File(path).CanRead())
			{
				if(Ldx_File.VerificaSeDiretorio(path))
                    this.CarregaListaDiretoriosArquivos(path);
			}
			else
			{
				this.ShowToast("Você não pode utilizar esse diretório!", ToastLength.Short);
			}
		}

		private void CarregaListaDiretoriosArquivos(string pathPasta)
		{
			// A non-folder path leaves everything untouched, including _diretorioAtual and the
			// list.
			if (!Ldx_File.VerificaSeDiretorio(pathPasta))
				return;

			this._diretorioAtual = pathPasta;
			this.txv_diretorioAtual.Text = pathPasta;

			string[] pathsArquivosEDiretorios = Ldx_File.GetArquivosPastas(pathPasta);

			string activity = this.Intent.GetStringExtra(INTENT_E_ACTIVITY);

			// The table is queried again on every folder change. Its DSEXT values are compared
			// below with a dot prefixed.
			Ldx_DbDataTable ldx_query = Conexao.Connection.SelectTable("SELECT DSEXT FROM TMVSTIPFILE");

			if (pathsArquivosEDiretorios.Length != 0)
			{
				// Works on a copy, so entries can be removed while the loop still indexes the
				// original array.
				List<string> files = new List<string>(pathsArquivosEDiretorios);

				for (int i = 0; i < pathsArquivosEDiretorios.Length; i++)
				{
					// The extension is the text from the last dot on, e.g. "/x/foto.JPG" gives
					// ".JPG", and it is compared case-sensitively.
					if (!Ldx_File.VerificaSeDiretorio(pathsArquivosEDiretorios[i]) && pathsArquivosEDiretorios[i].LastIndexOf(".") >= 0)
					{
						string extencao = pathsArquivosEDiretorios[i].Substring(pathsArquivosEDiretorios[i].LastIndexOf("."));

                        if(activity == "ACN_ManterAudioVideo")
                        {
                            // Rewinds to the first row for each file and scans every row; the file
                            // is dropped when no DSEXT matches.
                            ldx_query.First();
                            int achou = 0;
                            do
                            {
                                if (extencao == "." + (string)ldx_query.FieldByName("DSEXT").AsString)
                                    achou++;
                            } while (ldx_query.Next());

                            if (achou <= 0)
                                files.Remove(pathsArquivosEDiretorios[i]);
                        }
                        else
                        {
                            // Any other caller gets a fixed list of document, image and text
                            // extensions; e.g. a ".mp3" file is removed here.
                            if(extencao != ".pdf"
                                && extencao != ".doc"
                                && extencao != ".docx"
                                && extencao != ".jpg"
                                && extencao != ".png"
                                && extencao != ".csv"
                                && extencao != ".txt")
                            files.Remove(pathsArquivosEDiretorios[i]);
                        }
						
					}
				}

				// The adapter is swapped only when something remains, and the old one is disposed
				// only after the list points at its replacement.
				if (files.Count > 0)
				{
					IListAdapter adapter = this.lsv_diretorios.Adapter;

					this.lsv_diretorios.Adapter = new AST_DiretoriosArrayAdapter(this, files);

					if (adapter != null)
						adapter.Dispose();

					this.lsv_diretorios.Visibility = ViewStates.Visible;
					this.GetTextView(Resource.Id.txv_aviso).Visibility = ViewStates.Gone;
				}
				else
				{
					// A folder with nothing left after filtering hides the list and shows the
					// notice, leaving the previous adapter attached.
					this.lsv_diretorios.Visibility = ViewStates.Gone;
					this.GetTextView(Resource.Id.txv_aviso).Visibility = ViewStates.Visible;
				}

			}
			else
			{
				this.lsv_diretorios.Visibility = ViewStates.Gone;
				this.GetTextView(Resource.Id.txv_aviso).Visibility = ViewStates.Visible;
			}
		}
		#endregion metodos

		#region subclasses
		/// <summary>
		/// Holds full paths but shows only the last path segment. A tap on a row selects it, and
		/// for folders an open icon descends into it; both report back through the owning
		/// activity's members.
		/// </summary>
		class AST_DiretoriosArrayAdapter : ArrayAdapter<string>
		{
			#region var_instancia
			private ACN_SelecionarArquivo _atividade;
			#endregion var_instancia

			public AST_DiretoriosArrayAdapter(ACN_SelecionarArquivo atividade, List<string> pathArquivos)
				: base(atividade, 1, pathArquivos)
			{
				this._atividade = atividade;
			}

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				View view = convertView;
				if (view == null)
					view = this._atividade.LayoutInflater.Inflate(Resource.Layout.cn_selecionar_arquivo_item, null);

				TextView ctv_diretorios = view.FindViewById<TextView>(Resource.Id.ctv_diretorio);
				ctv_diretorios.Text = this.NomeDoArquivo(position);
				// The position travels in Tag so the shared click handlers know which row fired.
				ctv_diretorios.Tag = position;
				// Removing before adding stops a recycled row from stacking handlers.
				ctv_diretorios.Click -= new EventHandler(ibt_selecionar_Click);
				ctv_diretorios.Click += new EventHandler(ibt_selecionar_Click);

				View ibt_abrir = view.FindViewById<ImageView>(Resource.Id.ibt_abrir);

				if (Ldx_File.VerificaSeDiretorio(this.GetItem(position)))
				{
					ibt_abrir.Visibility = ViewStates.Visible;
					ibt_abrir.Tag = position;
					ibt_abrir.Click -= new EventHandler(ibt_abrir_Click);
					ibt_abrir.Click += new EventHandler(ibt_abrir_Click);
				}
				else
				{
					ibt_abrir.Visibility = ViewStates.Gone;
					// File rows get the selected icon when their position equals posicaoAtual; the
					// tap handler's InvalidateViews redraws the rows so the mark moves.
					if (position == this._atividade.posicaoAtual)
						ctv_diretorios.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_pasta_selecionado, 0, 0, 0);
					else
						ctv_diretorios.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_pasta, 0, 0, 0);
				
				}

				return view;
			}


			void ibt_selecionar_Click(object sender, EventArgs e)
			{
				View selected = (View)sender;

				selected.Selected = true;

				// Records the tapped row, file or folder, for the confirm button, which rejects
				// folders.
				this._atividade.posicaoAtual = Convert.ToInt32(selected.Tag);
				this._atividade.lsv_diretorios.InvalidateViews();
			}

			void ibt_abrir_Click(object sender, EventArgs e)
			{
				this._atividade.AbreDiretorio(Convert.ToInt32((sender as View).Tag));
			}

			public string NomeDoArquivo(int position)
			{
				string name = this.GetItem(position);

				// Returns the text after the last slash, e.g. "/a/b/file.txt" gives "file.txt". A
				// name that ends in a slash, or has none, is returned whole.
				if (name.Contains("/"))
				{
					int i = name.LastIndexOf("/");

					if (i + 1 < name.Length)
						return name.Substring(i + 1);
				}

				return name;
			}

			protected override void Dispose(bool disposing)
			{
				// Drops the back reference so the disposed adapter no longer keeps the activity
				// reachable.
				this._atividade = null;
				base.Dispose(disposing);
			}
		}
		#endregion subclasses
	}
}
