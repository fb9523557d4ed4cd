// Stand-in for the Android host (Mono.Android): Android.Widget.ImageView, a view holding the image it was given
// (a drawable, a bitmap, or the resource id or address of one) and its scale type.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        public ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public enum ScaleType
        {
            Matrix = 0,
            FitXy = 1,
            FitStart = 2,
            FitCenter = 3,
            FitEnd = 4,
            Center = 5,
            CenterCrop = 6,
            CenterInside = 7
        }

        public ScaleType Escala { get; private set; }

        public void SetScaleType(ScaleType scaleType) { Escala = scaleType; }

        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public int RecursoImagem { get; private set; }

        public Android.Net.Uri UriImagem { get; private set; }

        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable)
        {
            Drawable = drawable;
            RecursoImagem = 0;
            UriImagem = null;
        }

        public void SetImageResource(int resId)
        {
            // Only the id is kept, so Drawable stays null here, unlike Android, which loads the
            // resource's drawable at once.
            SetImageDrawable(null);
            RecursoImagem = resId;
        }

        public void SetImageURI(Android.Net.Uri uri)
        {
            // Likewise only the address is kept and Drawable stays null, where Android loads the
            // image.
            SetImageDrawable(null);
            UriImagem = uri;
        }

        public void SetImageBitmap(Android.Graphics.Bitmap bm) { SetImageDrawable(new Android.Graphics.Drawables.BitmapDrawable(bm)); }
    }
}
