/*
 * Lets callers walk a DbDataReader row by row with Next and read columns by name, with null
 * standing in for DBNull. FieldByName refills and returns the same object for a column on every
 * call, so a value held from an earlier row changes when that column is read again.
 */
using System;
using System.Collections;
using System.Data.Common;

namespace System.Landix
{
	/// <summary>
	/// Cursor-style wrapper over a DbDataReader. It hands out one reusable Ldx_Object per
	/// column.
	/// </summary>
	public class Ldx_DbDataReader : IDisposable
	{
		private bool disposed = false;
		private ArrayList _fenvivik_object;
		private DbDataReader _reader;
		internal bool _isempty = true;

		public bool IsEmpty
		{
			get { return _isempty; }
		}

		public int FieldCount
		{
			get { return _reader.FieldCount; }
		}

		public DbDataReader DataSource
		{
			get { return _reader; }
		}

		public Ldx_DbDataReader(DbDataReader Reader)
		{
			_reader = Reader;
			_fenvivik_object = new ArrayList();
			// One slot per column ordinal, so FieldByName can index the list with GetOrdinal.
			for (int i = 0; i < _reader.FieldCount; i++)
			{
				_fenvivik_object.Add(new Ldx_Object(null));
			}
		}

		~Ldx_DbDataReader()
		{
			Dispose(false);
		}

		private void ClearFieldsObject()
		{
			foreach (object obj in _fenvivik_object)
			{
				Ldx_Object objCnt = (Ldx_Object) obj;
				objCnt.Dispose();
			}
		}

		public bool Next()
		{
			if (_reader == null)
			{
				return false;
			}
			// Must be called before the first FieldByName, since a DbDataReader starts before its
			// first row.
			return _reader.Read();
		}

		public Ldx_Object FieldByName(String field)
		{
			int pos = _reader.GetOrdinal(field);
			Ldx_Object obj = (Ldx_Object) _fenvivik_object[pos];
			obj.AsObject = null;
			
			// DBNull becomes null, so the Ldx_Object getters return their empty defaults ("",
			// 0, 1900-01-01).
			if (!_reader.IsDBNull(pos)) 
			{
				obj.AsObject = _reader.GetValue(pos);
			}
			return obj;
		}

		public void Close()
		{
			if ((_reader != null) && (!_reader.IsClosed))
			{
				_reader.Close();
			}
		}

		/// <summary>
		/// The finalizer passes false, which leaves the reader alone; only an explicit Dispose or
		/// Close closes it.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if ((disposing) && (_reader != null))
				{
					if (!_reader.IsClosed)
					{
						_reader.Close();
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
	}
}
