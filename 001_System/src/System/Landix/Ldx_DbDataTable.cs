/*
 * Wraps a System.Data.DataTable with a record cursor, a set of per-column value buffers and a
 * separate list of search matches. Position indexes the table's DefaultView, so Sort and Filter
 * change both which row a position means and how many records there are. Setting Position loads
 * that view row as the current row. The buffers run parallel to the columns by ordinal: Append and
 * Edit fill them, FieldByName loads the current value into one and returns it, and Post writes
 * them back into the row. Search and the Search* methods walk the matches of the last Locate
 * without moving Position.
 */
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
/// <summary>
/// Class que fornece os objetos TDataTable e TDataset, semelhante ao ADO
/// </summary>

namespace System.Landix
{
    public class Ldx_DbDataTable: IDisposable
    {
        private bool disposed = false;
        #region Variaveis setadas por códigos Java de uso próprio
        public string SelectExecutado = "";
        #endregion

        #region variáveis de uso interno do componente
        /// <summary>
        /// Holds one Ldx_Object per column at the index equal to the column ordinal.
        /// CarregaListaColunasDataTable, AddCollumn and ResetFieldsObject keep the counts equal,
        /// and Edit, Post and FieldByName rely on that.
        /// </summary>
        private ArrayList _colunasDataTable = new ArrayList();
        /// <summary>
        /// The row that FieldByName, Post, Cancel and Delete act on; after Append it is the new
        /// row, not the row at Position.
        /// </summary>
        private System.Data.DataRowView _linhaAtual;
        /// <summary>
        /// Matches of the last Locate, in the sort order given there. The Search* methods index
        /// into it through _posicaoAtualRegistrosFiltrados, where -1 means no current match.
        /// </summary>
        private System.Data.DataRow[] _linhasFilradas;
        /// <summary>
        /// Only temporary: Locate and Compute set it back to null before returning.
        /// </summary>
        private System.Data.DataTable _dtFiltro;
        private System.Data.DataTable _dtFonteDados; 

        private int _posicaoAtualRegistrosFiltrados = -1;
        private int _posicaoAtual = -1;
        /// <summary>
        /// Um Next sem próximo registro liga; mudar a posição (First, Last, Next) desliga.
        /// </summary>
        private bool _fimRegistros = false;
        #endregion

        #region Propriedades
        /// <summary>
        /// Replacing the table here does not rebuild the column buffers, so ResetFieldsObject must
        /// follow to size them for the new columns.
        /// </summary>
        public System.Data.DataTable DataSource
        {
            get { return _dtFonteDados; }
            set { _dtFonteDados = value; }
        }
        public Boolean IsEmpty
        {
            get { return (RecordCount <= 0); }
        }

        public Int32 RecordCount
        {
            get
            {
                if (_dtFonteDados != null)
                    return _dtFonteDados.DefaultView.Count;
                else
                    return 0;
                
            }
        }
        public Int32 Position
        {
            get { return _posicaoAtual; }
            // A negative value loads nothing, so the current row stays whatever was loaded before.
            // First and Last set -1 this way to clear the end flag before moving.
            set
            {
                _fimRegistros = false;
                _posicaoAtual = value;
                if (_posicaoAtual >= 0)
                    CarregaLinhaAtual();
            }
        }
        /// <summary>
        /// Sem registros, ou um Next já passou do último.
        /// </summary>
        public Boolean Eof
        {
            get { return IsEmpty || _fimRegistros; }
        }
        public string TableName
        {
            get { return _dtFonteDados.TableName; }
            set { _dtFonteDados.TableName = value; }
        }
        public string Filtro
        {
            get { return _dtFonteDados.DefaultView.RowFilter; }
        }
        #endregion

        /// <summary>
        /// Starts with no columns and no buffers; AddCollumn builds both together.
        /// </summary>
        public Ldx_DbDataTable()
        {
            _dtFonteDados = new System.Data.DataTable();
        }
        /// <summary>
        /// The cursor starts on the first record, or at -1 when there are none.
        /// </summary>
        public Ldx_DbDataTable(System.Data.DataTable Reader)
        {
            _dtFonteDados = Reader;
            CarregaListaColunasDataTable();
            this.First();
        }
        ~Ldx_DbDataTable()
        {
            Dispose(false);
        }

        #region Metodos

        private void CarregaListaColunasDataTable()
        {
            for (int i = 0; i < _dtFonteDados.Columns.Count; i++)
                _colunasDataTable.Add(new Ldx_Object(null));
        }
        private void LimpaListaColunasDataTable()
        {
            foreach (Ldx_Object lo in _colunasDataTable)
                lo.Dispose();
            _colunasDataTable.Clear();
        }
        /// <summary>
        /// Sizes the buffers from the current column count, which is needed after DataSource is
        /// replaced.
        /// </summary>
        public void ResetFieldsObject()
        {
            LimpaListaColunasDataTable();
            for (int i = 0; i < _dtFonteDados.Columns.Count; i++)
                _colunasDataTable.Add(new Ldx_Object(null));
        }

        /// <summary>
        /// At the last record it sets the end flag and stays put, so a do/while loop over Next
        /// stops after handling that record. For example, with 3 records at position 2, Next
        /// returns false and Eof is true. With no records, Position -1 also counts as the end.
        /// </summary>
        public bool Next()
        {
            if (this.Position >= this.RecordCount - 1)
            {
                _fimRegistros = true;
                return false;
            }
            else
            {
                this.Position++;
                return true;
            }
        }
        public bool Prior()
        {
            if (this.Position <= 0)
                return false;
            else
            {
                this.Position--;
                return true;
            }
        }
        public bool Last()
        {
            this.Position = -1;
            if (this.RecordCount <= 0)
                return false;
            else
            {
                this.Position = this.RecordCount-1;
                return true;
            }
        }
		/// <summary>
		/// Returns false on an empty view and leaves Position at -1.
		/// </summary>
		public bool First()
		{
            this.Position = -1;
            if (this.RecordCount <= 0)
                return false;
            else
            {
                this.Position = 0;
                return true;
            }
		}

		/// <summary>
		/// Looks up the column's buffer by name, resets it, and fills it from the current row
		/// unless the field is null, in which case AsObject stays null. The same object comes back
		/// for every call on a column, so during an edit a read overwrites any value assigned to it
		/// earlier; read a field before assigning it.
		/// </summary>
		public Ldx_Object FieldByName(string field)
		{
            Ldx_Object lo = (Ldx_Object)_colunasDataTable[_dtFonteDados.Columns[field].Ordinal];
            lo.AsObject = null;
            if (!_linhaAtual.Row.IsNull(field))
                lo.AsObject = _linhaAtual[field];

			return lo;
		}
        private void CarregaLinhaAtual()
	    {
            // Checks both the raw row count and the view count, so a position past either one
            // leaves the previously loaded row in place.
            if (_dtFonteDados.Rows.Count > this.Position && _dtFonteDados.DefaultView.Count > this.Position)
            {
                _linhaAtual = _dtFonteDados.DefaultView[this.Position];
            }
	    }
	    #region Edição
        /// <summary>
        /// AddNew adds a new row in edit mode to the view without moving Position. Each buffer gets
        /// its column's default, so Post writes a value for every column. Returns false only if
        /// AddNew yields null.
        /// </summary>
        public bool Append()
        {
            _linhaAtual = _dtFonteDados.DefaultView.AddNew();
            if (_linhaAtual != null)
                SetaValoresPadrao();
            return (_linhaAtual != null);
        }
        /// <summary>
        /// Fails when Position is outside the view. Otherwise the row is opened for editing and
        /// every buffer is copied from it by ordinal, so columns not assigned afterwards are
        /// written back unchanged by Post.
        /// </summary>
        public bool Edit()
        {
            this._linhaAtual = null;
            if (this.Position < 0 || this.Position >= this.RecordCount)
                return false;
            CarregaLinhaAtual();
            _linhaAtual.BeginEdit();
            int i = 0;
            foreach(Ldx_Object lo in _colunasDataTable)
            {
                lo.AsObject = _linhaAtual[i];
                i++;
            }
            return true;
        }
        public bool Cancel()
        {
            // Cancelling an appended row leaves it Detached, and it is dropped; an edited row is
            // restored and the current row is reloaded from Position. Requires a current row.
            _linhaAtual.CancelEdit();
            if (_linhaAtual.Row.RowState == DataRowState.Detached)
                _linhaAtual = null;
            else
                CarregaLinhaAtual();

            return true;
        }
        public bool Post()
        {
            // After Delete no row is being appended or edited, and the current row is the one
            // that moved into the position, so a Post made after Delete writes nothing.
            if (_linhaAtual == null || !(_linhaAtual.IsNew || _linhaAtual.IsEdit))
                return false;
            int i = 0;
            foreach(Ldx_Object lo in _colunasDataTable)
            {
                // Buffers are written back by ordinal, in the same order Edit read them.
                _linhaAtual[i] = lo.AsObject;
                i++;
            }
            _linhaAtual.EndEdit();
            return true;
        }
        public bool Delete()
        {
            // Only rows still in the table are removed; a current row that is Deleted or Detached
            // makes this return false. Requires a current row.
            if (_linhaAtual.Row.RowState == DataRowState.Added ||
                _linhaAtual.Row.RowState == DataRowState.Unchanged ||
                _linhaAtual.Row.RowState == DataRowState.Modified)
            {
                bool naPosicao = _posicaoAtual >= 0 && _posicaoAtual < this.RecordCount &&
                    _dtFonteDados.DefaultView[_posicaoAtual].Row == _linhaAtual.Row;
                _dtFonteDados.Rows.Remove(_linhaAtual.Row);
                _linhaAtual = null;
                if (naPosicao)
                {
                    // The row that moved into this position becomes current, and the cursor steps
                    // back so that Next lands on it.
                    if (_posicaoAtual < this.RecordCount)
                        _linhaAtual = _dtFonteDados.DefaultView[_posicaoAtual];
                    // Example: view A, B, C with Position 1 on B. After Remove, C sits at index 1
                    // and becomes current, Position becomes 0, and Next moves to 1, which is C.
                    _posicaoAtual--;
                    if (_linhaAtual == null && _posicaoAtual >= 0)
                        CarregaLinhaAtual();
                }
                else if (_posicaoAtual >= 0)
                    CarregaLinhaAtual();
                return true;
            }
            else
                return false;
        }

	    #endregion

        #region Métodos de Pesquisa
	  
        public bool Locate(string sentenca)
        {
            return Locate(sentenca, "");
        }
        public bool Locate(string sentenca, string sort)
        {
            // Clears the position first, so a failed Locate leaves Position at -1.
            this.Position = -1;
            _dtFiltro = _dtFonteDados;
            // Select filters all rows of the table by the expression, independent of the view's
            // RowFilter, and returns them in the given sort order. The array is kept for the
            // Search* methods even when none of its rows is in the view.
            _linhasFilradas = _dtFiltro.Select(sentenca, sort);
            _dtFiltro = null;
            if (_linhasFilradas == null || _linhasFilradas.Length <= 0)
                return false;
            // Position indexes the view, so the first match that appears in the view is used.
            Dictionary<DataRow, int> indicesView = new Dictionary<DataRow, int>();
            for (int i = 0; i < _dtFonteDados.DefaultView.Count; i++)
                indicesView[_dtFonteDados.DefaultView[i].Row] = i;
            int indice = -1;
            foreach (DataRow linha in _linhasFilradas)
            {
                int encontrado;
                if (indicesView.TryGetValue(linha, out encontrado))
                {
                    indice = encontrado;
                    break;
                }
            }
            this.Position = indice;
            return (this.Position >= 0);
        }

        /// <summary>
        /// Starts the match walk at index 0, the first match in sort order, which may differ from
        /// the row Locate placed Position on.
        /// </summary>
        public bool Search(string sentenca)
        {
            bool locate = Locate(sentenca);
            if (locate)
                _posicaoAtualRegistrosFiltrados = 0;
            else
                _posicaoAtualRegistrosFiltrados = -1;
            return locate;
        }
        public bool Search(string sentenca, string sort)
        {
            bool locate = Locate(sentenca, sort);
            if (locate)
                _posicaoAtualRegistrosFiltrados = 0;
            else
                _posicaoAtualRegistrosFiltrados = -1;
            return locate;
        }
        /// <summary>
        /// Moves through the matches only. Stepping past the last one resets the index to -1 and
        /// returns false, after which SearchFieldByName gives a null value.
        /// </summary>
        public bool SearchNext()
        {
            if (_linhasFilradas == null)
            {
                _posicaoAtualRegistrosFiltrados = -1;
                return false;
            }
            if (_posicaoAtualRegistrosFiltrados >= _linhasFilradas.Length - 1)
            {
                _posicaoAtualRegistrosFiltrados = -1;
                return false;
            }
            _posicaoAtualRegistrosFiltrados++;
            return true;
        }
        public bool SearchPrior()
        {
            if (_linhasFilradas == null)
            {
                _posicaoAtualRegistrosFiltrados = -1;
                return false;
            }
            if (_posicaoAtualRegistrosFiltrados <= 0)
            {
                _posicaoAtualRegistrosFiltrados = -1;
                return false;
            }
            _posicaoAtualRegistrosFiltrados--;
            return true;
        }
        public bool SearchFirst()
        {
            if (_linhasFilradas == null || _linhasFilradas.Length == 0)
            {
                _posicaoAtualRegistrosFiltrados = -1;
                return false;
            }
            // Only reached when there is at least one match.
            _posicaoAtualRegistrosFiltrados = 0;
            return true;
        }
        public bool SearchLast()
        {
            if (_linhasFilradas == null)
            {
                _posicaoAtualRegistrosFiltrados = -1;
                return false;
            }
            // An empty match array gives index -1 here.
            _posicaoAtualRegistrosFiltrados = _linhasFilradas.Length - 1;
            return true;
        }
        /// <summary>
        /// Returns a new object on each call, read from the current match by column name; with no
        /// current match, AsObject stays null.
        /// </summary>
        public Ldx_Object SearchFieldByName(string nomeCampo)
        {
            Ldx_Object lo = new Ldx_Object(null);
            if(_posicaoAtualRegistrosFiltrados >= 0)
                lo.AsObject = _linhasFilradas[_posicaoAtualRegistrosFiltrados][nomeCampo];
            return lo;
        }
        #endregion

        #region Formata DataTable
	    /// <summary>
	    /// Types other than the four listed become string columns. Columns reject nulls and take
	    /// _defaultvalue as their default, and the added buffer keeps the buffer list parallel to
	    /// the columns.
	    /// </summary>
	    public void AddCollumn(string _collumnname, Ldx_Enum.DataTypes _type,object _defaultvalue)
        {
            System.Data.DataColumn coluna;
            Type t = Type.GetType("System.String");
            switch (_type)
            {
                case Ldx_Enum.DataTypes.Integer:
                    t = Type.GetType("System.Int32");
                    break;
                case Ldx_Enum.DataTypes.Decimal:
                    t = Type.GetType("System.Decimal");
                    break;
                case Ldx_Enum.DataTypes.DateTime:
                    t = Type.GetType("System.DateTime");
                    break;
                case Ldx_Enum.DataTypes.Boolean:
                    t = Type.GetType("System.Boolean");
                    break;
            }

            coluna = new System.Data.DataColumn(_collumnname, t, "");
            coluna.AllowDBNull = false;
            coluna.DefaultValue = _defaultvalue;
            _dtFonteDados.Columns.Add(coluna);
            _colunasDataTable.Add(new Ldx_Object(null));
        }
        /// <summary>
        /// Called by Append so that each buffer starts from the column's default or from a
        /// type-based fallback.
        /// </summary>
        private void SetaValoresPadrao()
        {
            Ldx_Object lo;
            foreach (DataColumn dc in _dtFonteDados.Columns)
            {
                lo = (Ldx_Object)_colunasDataTable[dc.Ordinal];
                // Type.GetType("System.Int8") resolves to null, so only Int64, Int32, Int16 and
                // Byte match here. The ?? fallbacks apply when a column that disallows nulls has
                // no default, which DataColumn reports as DBNull.
                object padrao = (Convert.IsDBNull(dc.DefaultValue) && !dc.AllowDBNull) ? null : dc.DefaultValue;
                if (dc.DataType == Type.GetType("System.Int64") || 
                    dc.DataType == Type.GetType("System.Int32") ||
                    dc.DataType == Type.GetType("System.Int16") || 
                    dc.DataType == Type.GetType("System.Int8") ||
                    dc.DataType == Type.GetType("System.Byte"))
                    lo.AsObject = padrao ?? 0;
                else if (dc.DataType == Type.GetType("System.Decimal") ||
                    dc.DataType == Type.GetType("System.Double"))
                    lo.AsObject = padrao ?? 0.0;
                else if (dc.DataType == Type.GetType("System.DateTime"))
                    lo.AsObject = padrao ?? DateTime.Parse("01/01/1970 00:00:00", new System.Globalization.CultureInfo(1046, true));
                else
                    lo.AsObject = padrao ?? "";
            }
        }

        #endregion

        public object Compute(string expressao, string filtro)
        {
            // The view is copied, so Compute sees only rows visible under the current Filter,
            // further narrowed by filtro. For example, Compute("Sum(Valor)", "Qtd > 0") sums Valor
            // over the visible rows whose Qtd is above 0.
            _dtFiltro = _dtFonteDados.DefaultView.ToTable();
            Object obj = _dtFiltro.Compute(expressao, filtro);
            _dtFiltro.Dispose();
            _dtFiltro = null;
            return obj;
        }

        /// <summary>
        /// Does not reset Position, so the same index may now point to a different row; call First
        /// after sorting or filtering.
        /// </summary>
        public void Sort(string sort)
        {
            _dtFonteDados.DefaultView.Sort = sort;
        }
        public void Filter(string filtro)
        {
            // Strips the sequences "-%(" and "_%(" and every backslash before the filter is
            // applied to the view.
            filtro = filtro.Replace("-%(", "");
            filtro = filtro.Replace("_%(", "");
            filtro = filtro.Replace("\\", ""); 

            _dtFonteDados.DefaultView.RowFilter = filtro;
        }
         
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Only the explicit Dispose path releases the buffers and tables; the finalizer path just
        /// marks the object disposed. After disposal DataSource is null, so RecordCount is 0.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Free any other managed objects here.
                    if (_colunasDataTable != null)
                        LimpaListaColunasDataTable();
                    if (_dtFiltro != null)
                        _dtFiltro.Dispose();
                    if (_dtFonteDados != null)
                    {
                        _dtFonteDados.Clear();
                        _dtFonteDados.Dispose();
                        _dtFonteDados = null;
                    }
                }
            }
            disposed = true;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Obtenção de informações acerca do DataTable
        public int ObtemIndiceColuna(string nomeColuna)
        {
            return _dtFonteDados.Columns.IndexOf(nomeColuna);
        }
        public string ObtemNomeColuna(int indiceColuna)
        {
            // Only the upper bound is checked.
            if (indiceColuna > _dtFonteDados.Columns.Count - 1)
                return "";
            return _dtFonteDados.Columns[indiceColuna].ColumnName;
        }
        #endregion

    }
}
