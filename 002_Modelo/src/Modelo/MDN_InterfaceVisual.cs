/*
 * Builds a two-state gradient background for views, flipping the gradient's direction while the
 * view is pressed or selected.
 */
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Modelo {
	internal class MDN_InterfaceVisual {
		public static StateListDrawable StateListDrawable(int colGradient, Color backColor) {
    		StateListDrawable states = new StateListDrawable();
    		GradientDrawable gradientBack = new GradientDrawable(GradientDrawable.Orientation.TopBottom, new int[] { colGradient, backColor });
    		GradientDrawable gradientPressed = new GradientDrawable(GradientDrawable.Orientation.BottomTop, new int[] { colGradient, backColor });
    		// StateListDrawable uses the first entry whose states all match. The empty array
    		// matches everything, so it must stay last as the default. The two entries above it
    		// need window focus and enabled, plus selected or pressed.
    		states.AddState(new int[] { Android.Resource.Attribute.StateWindowFocused, Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StateSelected }, gradientPressed);
    		states.AddState(new int[] { Android.Resource.Attribute.StateWindowFocused, Android.Resource.Attribute.StateEnabled, Android.Resource.Attribute.StatePressed }, gradientPressed);
    		states.AddState(new int[] {}, gradientBack);
    		return states;
		}
	}
}
