// Stand-in for the Android host (Mono.Android): Android.Content.Res.ColorStateList, colours for sets of view states.
namespace Android.Content.Res
{
    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[][] _estados;
        private readonly int[] _cores;

        public ColorStateList(int[][] states, int[] colors)
        {
            _estados = states;
            _cores = colors;
        }

        // One colour for every state.
        public static ColorStateList ValueOf(int color) { return new ColorStateList(new[] { new int[0] }, new[] { color }); }
    }
}
