// Stand-in for the Android host (Mono.Android): Android.Views.ViewGroup, a view holding child views.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public abstract class ViewGroup : View
    {
        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source) { }

            public int TopMargin { get; set; }
        }

        private readonly List<View> _filhos = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual int ChildCount { get { return _filhos.Count; } }

        public virtual View GetChildAt(int index)
        {
            return index >= 0 && index < _filhos.Count ? _filhos[index] : null;
        }

        /// <summary>
        /// Unlike Android, which gives a child without layout parameters the group's default ones
        /// before adding it, this stub leaves the child's parameters as they are.
        /// </summary>
        public virtual void AddView(View child) { AddView(child, -1); }

        // At the index given, or last for -1.
        public virtual void AddView(View child, int index)
        {
            if (child.Pai != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent.");
            child.Pai = this;
            // An index past the end throws ArgumentOutOfRangeException from List.Insert here,
            // where Android throws IndexOutOfBoundsException.
            _filhos.Insert(index < 0 ? _filhos.Count : index, child);
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child);
        }

        public virtual void RemoveView(View view)
        {
            if (_filhos.Remove(view))
                view.Pai = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (View filho in _filhos)
                filho.Pai = null;
            _filhos.Clear();
        }

        // Looks the id up in this view and then depth first in its children.
        public override View FindViewById(int id)
        {
            if (Id == id)
                return this;
            for (int i = 0; i < ChildCount; i++)
            {
                View achado = GetChildAt(i).FindViewById(id);
                if (achado != null)
                    return achado;
            }
            return null;
        }
    }
}
