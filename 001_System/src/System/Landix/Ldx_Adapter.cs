/*
 * Binds the rows of an Ldx_DbDataTable to Android list and spinner views, showing one chosen
 * column as the text of a TextView per row. Every read goes through the table's single shared
 * cursor. GetView, GetColumnValue and the lookup methods set Position or walk it with First and
 * Next, so the cursor stays wherever the last call left it. The display and value columns are held
 * as column indexes into the table's DataSource and start at -1, which yields empty text or "not
 * found". The adapter disposes the table it holds when a new one is assigned or when
 * DisposeDataTable is called.
 */
using System;
using System.Data;
using Android.Widget;
using Java.Lang;
using Android.Database;
using Android.Content;
using Android.Views;
using Android.Content.Res;
using Android.Util;

namespace System.Landix
{
    public class Ldx_Adapter : Android.Widget.BaseAdapter
    {


        #region Variaveis internas
        /// <summary>
        /// Owned by the adapter: both the DataTable setter and DisposeDataTable dispose it.
        /// </summary>
        private Ldx_DbDataTable _dataTable;
        /// <summary>
        /// Only DisposeDataTable reads this flag; the DataTable setter notifies regardless of it.
        /// </summary>
        private bool _notifyOnChange = true;
        private Context _context;
        /// <summary>
        /// Layout for GetView; _idDropDownResource is the layout for GetDropDownView, and both
        /// start as the same id.
        /// </summary>
        private int _resource;
        private int _idDropDownResource;
        /// <summary>
        /// 0 means the inflated root itself is the TextView; any other value is the id of a
        /// TextView inside the inflated layout.
        /// </summary>
        private int _idTextViewInfladoView;
        private LayoutInflater _inflater;
        #endregion

        #region Propriedades

        /// <summary>
        /// Pega ou seta o DataSource que será utilizado pelo Adapter.
        /// </summary>
        public Ldx_DbDataTable DataTable
        {
            get { return _dataTable; }
            // The old table is disposed before the new one is stored, so a table handed to the
            // adapter must not be used after it is replaced. Assigning null also resets the key
            // column index, while the display and value indexes keep their old numbers.
            set
            {
                if (_dataTable != null)
                    _dataTable.Dispose();
                _dataTable = value;
                if (_dataTable != null)
                    NotifyDataSetChanged();
                else
                {
                    _idKeyColumn = -1;
                    NotifyDataSetInvalidated();
                }
            }
        }

        /// <summary>
        /// Indica a quantidade de registros que o DataSource possui.
        /// </summary>
        public override int Count
        {
            // RecordCount counts the table's DefaultView, so rows hidden by the table's Filter are
            // not listed.
            get
            {
                if (_dataTable != null)
                    return _dataTable.RecordCount;
                return 0;
            }
        }

        /// <summary>
        /// Informa se o DataSource está ou não vazio.
        /// </summary>
        public override bool IsEmpty
        {
            get { return _dataTable == null ? true : _dataTable.IsEmpty; }
        }

        /// <summary>
        /// Pega o Context do Adapter
        /// </summary>
        public Android.Content.Context Context
        {
            get { return this._context; }
        }

        /// <summary>
        /// Permite que o Adapter dispare eventos quando o DataSource for modificado.
        /// </summary>
        public bool NotifyOnChange
        {
            set { _notifyOnChange = value; }
        } 
        #endregion

        #region Construtores
        /// <summary>
        /// The single id is used as the layout and the text view id is 0, so that layout's root
        /// must be a TextView.
        /// </summary>
        public Ldx_Adapter(Android.Content.Context context, int textViewResourceId, Ldx_DbDataTable dataTable)
            : base()
        {
            IniciaAdapter(context, textViewResourceId, 0, dataTable);
        }
        public Ldx_Adapter(Android.Content.Context context, int resource, int textViewResourceId, Ldx_DbDataTable dataTable)
            : base()
        {
            IniciaAdapter(context, resource, textViewResourceId, dataTable);
        }
        private void IniciaAdapter(Android.Content.Context context, int resource, int textViewResourceId, Ldx_DbDataTable dataTable)
        {
            _context = context;
            _notifyOnChange = true;
            _idTextViewInfladoView = textViewResourceId;
            _dataTable = dataTable;
            _inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Both layouts start equal; SetDropDownViewResource changes only the drop-down one.
            _resource = _idDropDownResource = resource;
            _idKeyColumn = -1;
            _idDisplayColumn = -1;
            _idValueColumn = -1;
        } 
        #endregion

        #region Métodos Internos
        /// <summary>
        /// Libera o DataTable passado para o Adapter.
        /// </summary>
        public void DisposeDataTable()
        {
            // Notifies only when NotifyOnChange is on. The reference is kept, but a disposed table
            // has no DataSource and reports RecordCount 0, so Count becomes 0.
            if (_dataTable != null)
            {
                _dataTable.Dispose();
                if (_notifyOnChange)
                    NotifyDataSetChanged();
            }
        } 

        #endregion

        #region Métodos Inflados do Adapter
        
        public void SetDropDownViewResource(int idXml)
        {
            _idDropDownResource = idXml;
        }
        
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return CreateViewFromResource(position, convertView, parent, _idDropDownResource);
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return CreateViewFromResource(position, convertView, parent, _resource);
        }

        /// <summary>
        /// A recycled convertView is reused as it is, and only a null one is inflated. The text
        /// comes from the display column at this position, which also moves the table's cursor to
        /// that row. With no display column set, the text is empty.
        /// </summary>
        private View CreateViewFromResource(int position, View convertView, ViewGroup parent, int resource)
        {
            if(convertView == null)
                convertView = _inflater.Inflate(resource, parent, false);
            TextView v;
            try{
                if (_idTextViewInfladoView == 0)
                    v = (TextView)convertView;
                else
                {
                    v = (TextView)convertView.FindViewById(_idTextViewInfladoView);
                }
            }catch(ClassCastException e){
                throw new Java.Lang.IllegalStateException("É necessário que o recurso seja um TextView.", e);
            }
            v.Text = GetColumnValue(position, _idDisplayColumn);
            return convertView;
        }



        /// <summary>
        /// Column -1 returns "" without touching the cursor. Otherwise the cursor moves to
        /// position, and the value is read through FieldByName using that column's name.
        /// </summary>
        public string GetColumnValue(int position, int columnIndex)
        {
            if (columnIndex == -1)
                return "";

            if (_dataTable != null)
            {
                try
                {
                    _dataTable.Position = position;
                    return _dataTable.FieldByName((_dataTable.DataSource.Columns[columnIndex].ColumnName)).AsString;
                }
                catch (CursorIndexOutOfBoundsException e)
                {
                    throw new CursorIndexOutOfBoundsException(e.Message);
                }

            }
            else
                return "";
        }
        /// <summary>
        /// Works like the index overload but by column name, with no -1 shortcut, so an unknown
        /// name fails inside FieldByName.
        /// </summary>
        public string GetColumnValue(int position, string columnName)
        {
            if (_dataTable != null)
            {
                try
                {
                    _dataTable.Position = position;
                    return _dataTable.FieldByName(columnName).AsString;
                }
                catch (CursorIndexOutOfBoundsException e)
                {
                    throw new CursorIndexOutOfBoundsException(e.Message);
                }

            }
            else
                return "";
        }
        #endregion


        /// <summary>
        /// Returns "" when there is no table, no value column, or a position past the last record.
        /// For example, with 3 records, position 3 gives "" and position 2 reads the third row.
        /// </summary>
        public string GetValueColumn(int position)
        {
            if (_dataTable == null || position > _dataTable.RecordCount - 1 || _idValueColumn == -1)
                return "";
            _dataTable.Position = position;
            return _dataTable.FieldByName(_dataTable.DataSource.Columns[_idValueColumn].ColumnName).AsString;
        }
        public string GetDisplayColumn(int position)
        {
            if (_dataTable == null || position > _dataTable.RecordCount - 1 || _idDisplayColumn == -1)
                return "";
            _dataTable.Position = position;
            return _dataTable.FieldByName(_dataTable.DataSource.Columns[_idDisplayColumn].ColumnName).AsString;
        }



        /// <summary>
        /// IndexOf returns -1 for an unknown name, which is turned into an exception. A null table
        /// surfaces as a NullReferenceException and is rewrapped. The table must therefore be
        /// assigned before the column is set by name.
        /// </summary>
        public void SetValueColumn(string columnName)
        {
            try
            {
                _idValueColumn = _dataTable.DataSource.Columns.IndexOf(columnName);
            }
            catch (NullReferenceException e)
            {
                throw new Android.Util.AndroidRuntimeException("Definindo DisplayColumn em data table nulo.\n\nErro:" + e.Message);
            }
            if (_idValueColumn == -1)
                throw new Android.Util.AndroidRuntimeException("A coluna " + columnName + " não existe no data table.");
        }
        /// <summary>
        /// No range check: later reads use the index exactly as given.
        /// </summary>
        public void SetValueColumn(int columnIndex)
        {
            _idValueColumn = columnIndex;
        }
        public void SetDisplayColumn(string columnName)
        {
            try
            {
                _idDisplayColumn = _dataTable.DataSource.Columns.IndexOf(columnName);
            }
            catch (NullReferenceException e)
            {
                throw new Android.Util.AndroidRuntimeException("Definindo DisplayColumn em data table nulo.\n\nErro:" + e.Message);
            }
            if(_idDisplayColumn == -1)
                throw new Android.Util.AndroidRuntimeException("A coluna " + columnName + " não existe no data table.");
        }
        public void SetDisplayColumn(int columnIndex)
        {
            _idDisplayColumn = columnIndex;
        }


        int _idKeyColumn;
        int _idDisplayColumn;
        int _idValueColumn;

        /// <summary>
        /// The key index is set only when the table has at least one record, and First also moves
        /// the cursor to row 0. An unknown name still stores IndexOf's -1.
        /// </summary>
        public void SetIdKeyColumn(string columnName)
        {
            if (_dataTable != null && _dataTable.First())
            {
                _idKeyColumn = _dataTable.DataSource.Columns.IndexOf(columnName);
            }
            else
                _idKeyColumn = -1;
        }
        public void SetIdKeyColumn(int columnIndex)
        {
            _idKeyColumn = columnIndex;
        }
        /// <summary>
        /// Scans linearly from the first row, comparing each value-column string with value using
        /// case-sensitive Equals. It returns the view position of the first match and leaves the
        /// cursor there, or returns -1 with the cursor on the last row. For example, values "10",
        /// "20", "30" and value "20" return 1.
        /// </summary>
        public int GetPositionValue(string value)
        {
            if (_dataTable != null && _dataTable.RecordCount > 0 && _idValueColumn != -1)
                if (_dataTable.First())
                    do
                    {
                        if (_dataTable.FieldByName(_dataTable.DataSource.Columns[_idValueColumn].ColumnName).AsString.Equals(value))
                            return _dataTable.Position;
                    } while (_dataTable.Next());
            return -1;
        }
        /// <summary>
        /// Performs the same scan over the display column.
        /// </summary>
        public int GetPositionDisplay(string value)
        {
            if (_dataTable != null && _dataTable.RecordCount > 0 && _idDisplayColumn != -1)
                if (_dataTable.First())
                    do
                    {
                        if (_dataTable.FieldByName(_dataTable.DataSource.Columns[_idDisplayColumn].ColumnName).AsString.Equals(value))
                            return _dataTable.Position;

                    } while (_dataTable.Next());
            return -1;
        }


        #region Body Members

        /// <summary>
        /// The position doubles as the id, so a row's id changes when the table is sorted or
        /// filtered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }
            #endregion
    }
}
