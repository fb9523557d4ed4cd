/*
 * Feeds a list of buttons, each with an icon and a caption, into an Android adapter view.
 * AddButton wraps each icon, caption, click handler and set of layout ids in an Ldx_ButtonAdapter
 * and appends it to the underlying ArrayAdapter. GetView then inflates that item's layout, fills
 * its text and image, hooks up its click handler, optionally sets its view Id, and finally hands
 * the view to the Customize callback.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.App;
using Java.Lang;

namespace System.Landix
{
    /// <summary>
    /// Classe adaptadora que deve ser utilizada na implementação dos botões da página principal
    /// </summary>
    public class Ldx_ButtonsAdapter : ArrayAdapter<Ldx_ButtonAdapter>
    {
        LayoutInflater _inflater;
        int _idLayout;
        int _idTextView;
        int _idImageView;

        /// <summary>
        /// Chamado para cada botão montado, com a view (cujo Id é o idView dado em AddButton) e a posição
        /// </summary>
        public delegate void DEB_Customize(View view, int position);
        public DEB_Customize Customize;

        /// <summary>
        /// Leaves the three layout ids at zero, so buttons added after this constructor need the
        /// six-argument AddButton, which carries its own ids.
        /// </summary>
        public Ldx_ButtonsAdapter(Context context)
            : base(context, 0)
        {
            _inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        }

        /// <summary>
        /// These ids are the defaults copied into each button by the first two AddButton overloads.
        /// </summary>
        public Ldx_ButtonsAdapter(Context context, int idLayout, int idTextView, int idImageView)
            : base(context, 0)
        {
            _inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            _idLayout = idLayout;
            _idTextView = idTextView;
            _idImageView = idImageView;
        }

        public void AddButton(int icone, string descricao, EventHandler click)
        {
            var addView = new Ldx_ButtonAdapter(icone, descricao, click, _idLayout, _idTextView, _idImageView);
            base.Add(addView);
        }

        /// <summary>
        /// Botão cuja view leva o Id idView (na tela, o módulo do botão), para o Customize reconhecê-lo
        /// </summary>
        public void AddButton(int icone, string descricao, EventHandler click, int idView)
        {
            var addView = new Ldx_ButtonAdapter(icone, descricao, click, _idLayout, _idTextView, _idImageView);
            // IdView is set after construction because the item constructor takes no value for it;
            // 0 means no Id.
            addView.IdView = idView;
            base.Add(addView);
        }

        public void AddButton(int icone, string descricao, EventHandler click, int idLayout, int idTextView, int idImageView)
        {
            var addView = new Ldx_ButtonAdapter(icone, descricao, click, idLayout, idTextView, idImageView);
            base.Add(addView);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = GetItem(position);

            if (convertView != null)
                convertView = null;
            // A fresh view is inflated on every call and any recycled convertView is dropped, so
            // each view gets exactly one Click subscription, the one from its own item.
            convertView = _inflater.Inflate(item.IdLayout, parent, false);

            var vTextView = (TextView)convertView.FindViewById(item.IdTextView);
            var vImageView = (ImageView)convertView.FindViewById(item.IdImageView);
            vTextView.SetText(item.Descicao, TextView.BufferType.Spannable);
            vImageView.SetBackgroundResource(item.IdIcone);
            // The image copies the pressed and focused state of the whole button, so a state-list
            // background reacts to a tap anywhere on it.
            vImageView.DuplicateParentStateEnabled = true;
            convertView.Click += item.Click;
            // Zero counts as unset, so the inflated root keeps the Id from its layout.
            if (item.IdView != 0)
                convertView.Id = item.IdView;
            // Customize runs last, after the Id is set, so it can tell buttons apart by view.Id.
            if (Customize != null)
                Customize(convertView, position);

            return convertView;
        }
    }

    /// <summary>
    /// Complemento da classe acima que implementa os campos de cada botão
    /// </summary>
    public class Ldx_ButtonAdapter
    {
        public string Descicao;
        public EventHandler Click;
        public int IdIcone;
        public int IdLayout;
        public int IdTextView;
        public int IdImageView;
        public int IdView;

        /// <summary>
        /// IdView is not a constructor argument and stays 0 unless it is set afterwards.
        /// </summary>
        public Ldx_ButtonAdapter(int icone, string descricao, EventHandler click, int idLayout, int idTextView, int idImageView)
        {
            this.IdIcone = icone;
            this.Descicao = descricao;
            this.Click = click;
            this.IdLayout = idLayout;
            this.IdTextView = idTextView;
            this.IdImageView = idImageView;
        }
    }
}
