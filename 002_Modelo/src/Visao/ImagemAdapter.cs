/*
 * Feeds a Gallery with one ImageView per file in a folder that matches a name prefix, loading each
 * image from its path the first time its position is requested. Created views are cached by path
 * and handed back on later requests in place of the recycled convertView, so each file keeps one
 * view for the adapter's life. Disposing the adapter disposes every cached view. A failure yields
 * a blank ImageView that is not cached.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;

namespace Visao
{
	public class ImagemAdapter : BaseAdapter
	{
		#region var_instancia
		private Context _context;
		/// <summary>
		/// Full paths from Directory.GetFiles; Count is its length, so an empty folder gives an
		/// empty gallery.
		/// </summary>
		public string[] _images;
		#endregion var_instancia

		public override int Count { get { return this._images.Length; } }

        /// <summary>
        /// Parallel lists: the view at index k was built for the path at index k of
        /// _listaNomesImageView.
        /// </summary>
        private List<ImageView> _listaImageView = new List<ImageView>();
        private List<string> _listaNomesImageView = new List<string>();

		public ImagemAdapter(Context context, string diretorioImagens, string mascara)
		{
			this._context = context;
			this._images = Directory.GetFiles(diretorioImagens, mascara + "*.*");
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			try
			{
                if (_listaNomesImageView.Contains(this._images[position].ToString()))
                {
                    return _listaImageView[_listaNomesImageView.IndexOf(this._images[position].ToString())];
                }
                else
                {
                    ImageView i = new ImageView(this._context);
                    i.SetImageURI(Android.Net.Uri.Parse(this._images[position].ToString()));
                    i.LayoutParameters = new Gallery.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
                    i.SetScaleType(ImageView.ScaleType.FitCenter);

                    i.Tag = i;

                    _listaImageView.Add(i);
                    _listaNomesImageView.Add(this._images[position].ToString());

                    return i;
                }
			}
			catch
			{
				ImageView i = new ImageView(this._context);
				return i;
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
                foreach (ImageView item in _listaImageView)
                {
                    item.Dispose();
                }
			}
		}

		#region metodos
		/// <summary>
		/// Items and ids carry no data; the content comes from Count and GetView.
		/// </summary>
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
