// Stand-in for the Android host (Mono.Android): Android.Content.Context, the app's environment and its services.
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService:
                    return new Android.Views.LayoutInflater(this);
            }
            return null;
        }
    }
}
