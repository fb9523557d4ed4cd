/*
 * Feeds a Gallery with one WebView per file in a folder that matches a name prefix, rendering each
 * file's text as HTML the first time its position is requested. Views are cached by path and
 * returned again instead of convertView, and every cached view is disposed with the adapter. A
 * failure, such as a read error, yields an uncached, empty WebView.
 */
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;

namespace Visao
{
	public class WebAdapter : BaseAdapter
	{
		#region var_instancia
		private Context _context;
		public string[] _videos;
		#endregion var_instancia

		public override int Count { get { return this._videos.Length; } }

		private List<WebView> _listaVideoView = new List<WebView>();
		/// <summary>
		/// Parallel lists: the WebView at index k renders the path at index k here.
		/// </summary>
		private List<string> _listaNomesVideoView = new List<string>();

		public WebAdapter(Context context, string diretorioImagens, string mascara)
		{
			this._context = context;
			this._videos = Directory.GetFiles(diretorioImagens, mascara + "*.*");
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			try
			{
				if (_listaNomesVideoView.Contains(this._videos[position].ToString()))
				{
					return _listaVideoView[_listaNomesVideoView.IndexOf(this._videos[position].ToString())];
				}
				else
				{
					WebView v = new WebView(this._context);
                    // The whole file is read as text and loaded with a null base URL, so relative
                    // references in the page are not resolved against the file's folder.
                    v.LoadDataWithBaseURL(null, File.ReadAllText(this._videos[position].ToString()), "text/html", "UTF-8", null);
                                  
                    v.LayoutParameters = new Gallery.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);

					v.Tag = v;

					_listaVideoView.Add(v);
					_listaNomesVideoView.Add(this._videos[position].ToString());

					return v;
				}
			}
			catch
			{
				return new WebView(this._context);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				foreach (WebView item in _listaVideoView)
				{
					item.Dispose();
				}
			}
		}

		#region metodos
		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return 0;
		}
		#endregion metodos
	}
}
