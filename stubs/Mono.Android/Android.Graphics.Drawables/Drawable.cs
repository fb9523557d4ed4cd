// Stand-in for the Android host (Mono.Android): Android.Graphics.Drawables: Drawable, ColorDrawable, GradientDrawable
// StateListDrawable and BitmapDrawable, each holding the colours or states it was made with (nothing is drawn here).
using System.Collections.Generic;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        // A drawable file of xml (shape, selector ...), known by its name.
        internal class DoArquivo : Drawable
        {
            internal DoArquivo(string nome) { Nome = nome; }

            internal string Nome { get; private set; }
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }

        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

        // An image file: its bytes, in the format its name gives.
        public BitmapDrawable(string filepath)
        {
            if (System.IO.File.Exists(filepath))
                Bitmap = new Bitmap(System.IO.File.ReadAllBytes(filepath), System.IO.Path.GetExtension(filepath).ToLowerInvariant());
        }

        public Bitmap Bitmap { get; private set; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; private set; }
    }

    public class GradientDrawable : Drawable
    {
        public sealed class Orientation : Java.Lang.Object
        {
            public static readonly Orientation TopBottom = new Orientation();
            public static readonly Orientation BottomTop = new Orientation();

            private Orientation() { }
        }

        private readonly Orientation _orientacao;
        private readonly int[] _cores;

        public GradientDrawable(Orientation orientation, int[] colors)
        {
            _orientacao = orientation;
            _cores = colors;
        }
    }

    public class StateListDrawable : Drawable
    {
        private readonly List<KeyValuePair<int[], Drawable>> _estados = new List<KeyValuePair<int[], Drawable>>();

        public void AddState(int[] stateSet, Drawable drawable)
        {
            _estados.Add(new KeyValuePair<int[], Drawable>(stateSet, drawable));
        }
    }
}
