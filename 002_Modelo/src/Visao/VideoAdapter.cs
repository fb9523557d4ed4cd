/*
 * Feeds a Gallery with one VideoView per file in a folder that matches a name prefix. Each view is
 * built from its path and starts playing the first time its position is requested. Views are
 * cached by path and returned again on later requests, ignoring convertView, and all of them are
 * disposed with the adapter. A failure yields an uncached, empty VideoView.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;

namespace Visao
{
	public class VideoAdapter : BaseAdapter
	{
		#region var_instancia
		private Context _context;
		public string[] _videos;
		#endregion var_instancia

		public override int Count { get { return this._videos.Length; } }

        private List<VideoView> _listaVideoView = new List<VideoView>();
        /// <summary>
        /// Parallel lists: the view at index k plays the path at index k here.
        /// </summary>
        private List<string> _listaNomesVideoView = new List<string>();

		public VideoAdapter(Context context, string diretorioImagens, string mascara)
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
                    VideoView v = new VideoView(this._context);
                    v.SetVideoURI(Android.Net.Uri.Parse(this._videos[position].ToString()));
                    v.LayoutParameters = new Gallery.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);
                    // Playback starts when the view is first built; a cached view returned later
                    // is not restarted.
                    v.Start();

                    v.Tag = v;

                    _listaVideoView.Add(v);
                    _listaNomesVideoView.Add(this._videos[position].ToString());

                    return v;
                }
			}
			catch
			{
				// An out-of-range position or a failed URI lands here and shows an empty player.
				return new VideoView(this._context);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
                foreach (VideoView item in _listaVideoView)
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
