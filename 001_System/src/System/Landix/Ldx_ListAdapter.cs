/*
 * Adapts a data table to an Android list where each list position is the data table row with the
 * same index. It draws in two modes: a simple mode showing one display column in one TextView, and
 * a composed mode that fills several TextViews from the fields added with AddCampoLista. Every
 * read moves the data table's Position, so the table acts as a cursor shared by drawing,
 * GetColumnValue and the Customize callback. The adapter owns the table: replacing it through
 * DataTable or disposing the adapter disposes the old table.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;

using System.Landix;
using Android.Runtime;
using Android.Database;

namespace System.Landix {
	public class Ldx_ListAdapter: BaseAdapter, IListAdapter, IDisposable
    {
        /// <summary>
        /// Optional callback run after each row is drawn, with the data table already moved to that
        /// row.
        /// </summary>
        public DEB_Customize Customize; 

		#region Class Members
		private LayoutInflater _inflater;
		
        private bool    _disposed;
		private string  _columnDisplayName;
		private int     _textViewId;
        private int     _resourceId;
        /// <summary>
        /// True selects composed drawing; set when both ids given at creation are 0 or when a field
        /// is added, cleared by ClearFieldsView.
        /// </summary>
        private bool    _idfComposedResource;
		/// <summary>
		/// Positions marked disabled; null until the first one is disabled.
		/// </summary>
		private List<int> _disabledItems;
        private Ldx_DbDataTable _dataTable;
        private List<Ldx_ListAdapterField> _fieldsView=new List<Ldx_ListAdapterField>();
		#endregion
		
        public Ldx_DbDataTable DataTable { 
            get { return _dataTable; }
            set {
                // Setting the same instance again does not dispose it; a different one disposes
                // the old table first.
                if (_dataTable != null && !object.ReferenceEquals(_dataTable, value))
                {
                    _dataTable.Dispose();
                }

                _dataTable = value;

                if (_dataTable != null)
                {
                    // A new table asks the list to redraw; null instead marks the data invalid,
                    // and Count then returns 0.
                    NotifyDataSetChanged();
                }
                else
                {
                    NotifyDataSetInvalidated();
                }
            }
        }
        public override int Count {
            get 
            {
                if (_dataTable != null)
                {
                    return _dataTable.RecordCount;
                }

                return 0; 
            }
		}
        public override bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Constructor used by the Android runtime to wrap an existing Java object; it leaves the
        /// fields unset.
        /// </summary>
        public Ldx_ListAdapter(IntPtr i, JniHandleOwnership h)
            : base(i, h)
        {
        }

        public Ldx_ListAdapter(Context context, int resourceId, Ldx_DbDataTable dataTable)
		{
            IniciaAdapter(context, resourceId, 0, dataTable);
        }
		
		public Ldx_ListAdapter(Context context, int resourceId, int textViewId, Ldx_DbDataTable dataTable)
		{
            IniciaAdapter(context, resourceId, textViewId, dataTable);
        }

        public void IniciaAdapter(Context context, int resourceId, int textViewId, Ldx_DbDataTable dataTable)
        {
            if (dataTable == null)
            {
                throw new Java.Lang.IllegalArgumentException("O DataTable não pode ser nulo");
            }

            // When both ids are 0 the adapter starts in composed mode and _resourceId stays 0
            // until SetItemResourceId sets the layout.
            _idfComposedResource = (resourceId == 0 && textViewId == 0);

            if (!_idfComposedResource)
            {
                _resourceId = resourceId;
                _textViewId = textViewId;
            }

            _inflater = (LayoutInflater)context.GetSystemService("layout_inflater");

            _dataTable = dataTable;
            // Simple mode reads the column named by _columnDisplayName, which stays empty until
            // SetDisplayColumn.
            _columnDisplayName = "";
        }

		public override bool AreAllItemsEnabled()
		{
			// All items count as enabled while no position has been disabled.
			return _disabledItems == null || _disabledItems.Count == 0;
		}
		
		public override bool IsEnabled(int position)
		{
			if (AreAllItemsEnabled())
			{
				return true;
			}
			
			return !_disabledItems.Contains(position);
		}
		
		/// <summary>
		/// Disabling appends the position each time, so disabling it twice adds two entries and one
		/// enable removes only one of them.
		/// </summary>
		public void SetEnabledState(int position, bool enabled)
		{
			if (!enabled)
			{
				if (_disabledItems == null)
				{
					_disabledItems = new List<int>();
				}
				_disabledItems.Add(position);
			}
			else
			{
				// The IsEnabled check also skips Remove while the list was never created.
				if (!IsEnabled(position))
				{
					_disabledItems.Remove(position);
				}
			}
		}

        #region SetDisplayColumn
        public void SetDisplayColumn(int columnIndex)
        {
            // Resolves the index to a name at call time; the name, not the index, is used when
            // drawing.
            _columnDisplayName = _dataTable.ObtemNomeColuna(columnIndex);
        }

        public void SetDisplayColumn(string columnName)
        {
            _columnDisplayName = columnName;
        }
        #endregion

        #region SetItemResourceId
        public void SetItemResourceId(int resourceId)
        {
            _resourceId = resourceId;
        }
        #endregion

        #region AddCampoLista
        public void AddCampoLista(string columnName, int textViewid)
        {
            AddCampoLista(columnName, textViewid, "", Ldx_ListAdapterField.ENB_Format.NONE, 0);
        }

        public void AddCampoLista(string columnName, int textViewid, string nullValue)
        {
            AddCampoLista(columnName, textViewid, nullValue, Ldx_ListAdapterField.ENB_Format.NONE, 0);
        }

        public void AddCampoLista(string columnName, int textViewid, string nullValue, Ldx_ListAdapterField.ENB_Format format, int qtdCasasDecimais = 0)
        {
           _fieldsView.Add(new Ldx_ListAdapterField(textViewid, columnName, nullValue, format, qtdCasasDecimais));
           // Adding any field switches the adapter to composed drawing.
           _idfComposedResource = true;
        }

        /// <summary>
        /// As telas passam um bool depois do campo, sempre false; o campo é ligado como nas demais sobrecargas.
        /// </summary>
        public void AddCampoLista(string columnName, int textViewid, bool idf)
        {
            AddCampoLista(columnName, textViewid);
        }

        public void AddCampoLista(string columnName, int textViewid, string nullValue, Ldx_ListAdapterField.ENB_Format format, int qtdCasasDecimais, bool idf)
        {
            AddCampoLista(columnName, textViewid, nullValue, format, qtdCasasDecimais);
        }

        public void ClearFieldsView()
        {
            _fieldsView.Clear();
            _idfComposedResource = false;
        }
        #endregion

        #region InflateView
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
            if (_idfComposedResource)
            {
                convertView = GetComposedView(position, convertView, parent);
            }
            else
            {
                convertView = GetSimpleView(position, convertView, parent);
            }

           // Runs in both modes after the text is set, so Customize can change what the fields
           // wrote.
           CallBuildViewListener(convertView, position);

           return convertView;
        }

        private View GetComposedView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                // Passing parent with false gives the row the parent's layout parameters without
                // attaching it.
                convertView = _inflater.Inflate(_resourceId, parent, false);
            }

            try
            {
                if (_fieldsView.Count > 0)
                {
                    TextView tv = null;

                    foreach (Ldx_ListAdapterField lap in _fieldsView)
                    {
                        // Each field's ResourceID must name a TextView inside the row layout;
                        // another view type ends as an IllegalStateException.
                        tv = (TextView)convertView.FindViewById(lap.ResourceID);
                        tv.SetText(lap.FormataValor(GetColumnValue(position, lap.ColumnName)), TextView.BufferType.Spannable);
                    }
                }
            }
            catch (Java.Lang.ClassCastException e)
            {
                throw new Java.Lang.IllegalStateException("É necessário que o recurso passado seja um TextView.", e);
            }
            catch (Android.Net.ParseException e)
            {
                throw new Java.Lang.IllegalStateException("Erro ao converter valor da coluna para padrão definido", e);
            }

            return convertView;
        }

        private View GetSimpleView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = _inflater.Inflate(_resourceId, parent, false);
            }

            TextView tv;

            try
            {
                // With no TextView id the whole row layout is taken as the TextView.
                if (_textViewId == 0)
                {
                    //  Expected ViewId, so the resource should be one TextView.
                    tv = (TextView)convertView;
                }
                else
                {
                    //  Otherwise, find the TextView field within the layout.
                    tv = (TextView)convertView.FindViewById(_textViewId);
                }
            }
            catch (Java.Lang.ClassCastException e)
            {
                throw new Java.Lang.IllegalStateException("É necessário que o recurso passado seja um TextView.", e);
            }

            tv.SetText(GetColumnValue(position, _columnDisplayName), TextView.BufferType.Spannable);

            return convertView;
        }

        public string GetColumnValue(int position, string columnName)
        {
            if (_dataTable != null)
            {
                try
                {
                    // Moves the shared cursor; in this adapter the list position is the data table
                    // row.
                    _dataTable.Position = position;
                    return _dataTable.FieldByName(columnName).AsString;
                }
                catch (Android.Database.CursorIndexOutOfBoundsException e)
                {
                    // Rethrown as a new exception carrying only the message.
                    throw new Android.Database.CursorIndexOutOfBoundsException(e.Message);
                }
            }

            return "";
        }

        private void CallBuildViewListener(View view, int aPosition)
        {
            if (Customize != null)
            {
                _dataTable.Position = aPosition;
                Customize.Invoke(view, _dataTable, aPosition);
            }
        }
        #endregion

		public override long GetItemId(int position)
		{
			return position;
		}

        public override Java.Lang.Object GetItem(int position)
        {
            // Items are read through GetColumnValue and the data table, not as objects.
            throw new NotImplementedException();
        }
		
		protected override void Dispose (bool disposing)
		{
			// Disposes the owned data table once; _disposed stops a second call from repeating it.
			if (disposing && !_disposed)
			{
				if (_dataTable != null)
				{
                    _dataTable.Dispose();
				}
				
				_disposed = true;
			}
			
			base.Dispose (disposing);
		}
	}
}
