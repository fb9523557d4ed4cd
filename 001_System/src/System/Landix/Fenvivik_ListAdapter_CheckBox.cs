/*
 * Shows a data table as an Android list of checkboxes, one per row. Each is labelled from a
 * description column and keyed by a value column whose strings are kept in a list of ticked codes.
 * The adapter draws from a copy of the source table that can carry a row filter. Change events on
 * the source rebuild that copy and keep the filter. GetView reuses row views and moves the copy to
 * the row's position. It fills the checkbox and sets its ticked state from the code list while a
 * flag mutes the change handler; user ticks then add or remove the code. An optional callback can
 * adjust each row.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Android.Content;
using Android.Widget;
using Android.Views;
using Java.Lang;
using Android.Util;

namespace System.Landix
{
    public class Ldx_ListAdapter_CheckBox : BaseAdapter
    {
        /// <summary>
        /// Called at the end of GetView with the row's checkbox, the filtered table positioned at
        /// that row, the row index and whether the view was recycled.
        /// </summary>
        public delegate void DEB_Customizar(View viewParaCustomizar, Ldx_DbDataTable dtDadosAtuais, int posicaoAtual, bool reaproveitado);

        /// <summary>
        /// Boxes a .NET value in a Java.Lang.Object so GetItem can return a DataRow through the
        /// Java-typed adapter API.
        /// </summary>
        public class Wrapper_DotNetParaJava<TipoDotNet> : Java.Lang.Object
        {
            private TipoDotNet _objetoEmDotNet;
            public TipoDotNet ObjetmEmDotNet { get { return _objetoEmDotNet; } }
            public Wrapper_DotNetParaJava(TipoDotNet value)
            {
                _objetoEmDotNet = value;
                return;
            }
        }

        //Classe CheckBox Customizada, para não onerar o GetView
        internal class CheckBox_Customizado : CheckBox
        {
            /// <summary>
            /// The row's value-column string, read by the change handler to know which code to add
            /// or remove.
            /// </summary>
            private string _codigo;

            public string Codigo
            {
                set { _codigo = value; }
                get { return _codigo; }
            }

            public CheckBox_Customizado(Context contexto)
                : base(contexto)
            {
            }

            public CheckBox_Customizado(Context contexto, IAttributeSet atributos)
                : base(contexto, atributos)
            {
            }

            /// <summary>
            /// Constructor taking a JNI handle, used when the runtime builds the managed peer for
            /// an existing Java object.
            /// </summary>
            public CheckBox_Customizado(IntPtr referenciaJava, Android.Runtime.JniHandleOwnership transfer)
                : base(referenciaJava, transfer)
            {
            }

            public CheckBox_Customizado(Context contexto, IAttributeSet atributos, int defStyle) :
                base(contexto, atributos, defStyle)
            {
            }
        }

        private Ldx_DbDataTable _dtbDadosFiltrados;
        private Ldx_DbDataTable _dtbDados;
        private Context _contexto;
        private LayoutInflater _layoutInflater;
        /// <summary>
        /// -1 means no layout: GetView builds a LinearLayout holding a checkbox created in code.
        /// </summary>
        private int _layoutId = -1;
        /// <summary>
        /// Id given to checkboxes created in code; the layout constructor replaces it with the id
        /// from the layout.
        /// </summary>
        private int _checkBoxId = 18936745;
        private string _nomeCampoValor;
        private string _nomeCampoDescricao;
        private bool _disposed = false;
        /// <summary>
        /// Ticked codes as strings from the value column. It may be a list the caller passed in and
        /// still holds.
        /// </summary>
        private List<string> _listaCodigosMarcados = new List<string>();
        private DEB_Customizar _customizar;
        /// <summary>
        /// True while GetView sets Checked, so that programmatic change is not taken as a user
        /// tick.
        /// </summary>
        private bool _bloqueiaEventos;

        public Ldx_DbDataTable DataSet { get { return _dtbDados; } }
        public Context Contexto { get { return _contexto; } }
        public int IdLayout { get { return _layoutId; } }
        public int IdCheckBox { get { return _checkBoxId; } }
        public string NomeCampoValor { set { _nomeCampoValor = value; } get { return _nomeCampoValor; } }
        public string NomeCampoDescricao { set { _nomeCampoDescricao = value; } get { return _nomeCampoDescricao; } }
        public List<string> ListaCodigosMarcados { get { return _listaCodigosMarcados; } }
        /// <summary>
        /// Compares the row count of the unfiltered source table with the number of ticked codes.
        /// </summary>
        public bool TodosItensMarcados { get { return _dtbDados.RecordCount == _listaCodigosMarcados.Count; } }

        public DEB_Customizar Customizar
        {
            get
            {
                return _customizar;
            }
            set
            {
                _customizar = value;
            }
        }


        //Construtores
        public Ldx_ListAdapter_CheckBox(Context contexto, Ldx_DbDataTable dtbDados)
        {
            // Null arguments raise NullReferenceException, not ArgumentNullException.
            if (contexto == null)
            {
                throw new NullReferenceException("O Contexto não pode ser nulo");
            }

            _contexto = contexto;

            if (dtbDados == null)
            {
                throw new NullReferenceException("A fonte de dados não pode ser nula");
            }

            _dtbDados = dtbDados;

            // Subscribes to the original table only. Each change to it copies it again into the
            // filtered table, so the list shows the change.
            SetaEventosMudancaDataSet();

            // Filtering works on this copy, so the row filter never touches the caller's table.
            _dtbDadosFiltrados = new Ldx_DbDataTable(_dtbDados.DataSource.Copy());
            _layoutInflater = LayoutInflater.From(_contexto);
            return;
        }

        public Ldx_ListAdapter_CheckBox(Context contexto, Ldx_DbDataTable dtbDados, string nomeCampoValor, string nomeCampoDescricao)
            : this(contexto, dtbDados)
        {
            // With these constructors both field names must exist. The two-argument constructor
            // leaves them null, and GetView then returns convertView, or an empty view, until they are set.
            if (!_dtbDados.DataSource.Columns.Contains(nomeCampoValor))
            {
                throw new ArgumentException("O nome do campo de valor não existe na fonte de dados");
            }

            if (!_dtbDados.DataSource.Columns.Contains(nomeCampoDescricao))
            {
                throw new ArgumentException("O nome do campo de descrição não existe na fonte de dados");
            }

            _nomeCampoValor = nomeCampoValor;
            _nomeCampoDescricao = nomeCampoDescricao;
            return;
        }

        public Ldx_ListAdapter_CheckBox(Context contexto, Ldx_DbDataTable dtbDados, string nomeCampoValor, string nomeCampoDescricao, List<string> listaCodigosMarcados)
            : this(contexto, dtbDados, nomeCampoValor, nomeCampoDescricao)
        {
            // Keeps the caller's list instance, so later ticks change that list directly.
            if (listaCodigosMarcados == null)
            {
                throw new NullReferenceException("A lista de códigos para marcar não pode ser nula");
            }
            _listaCodigosMarcados = listaCodigosMarcados;
            return;
        }

        public Ldx_ListAdapter_CheckBox(Context contexto, Ldx_DbDataTable dtbDados, string nomeCampoValor, string nomeCampoDescricao, int layoutId, int checkBoxId)
            : this(contexto, dtbDados, nomeCampoValor, nomeCampoDescricao)
        {
            View vRes;

            try
            {
                // Any exception from inflation is reported as an invalid layout id.
                vRes = _layoutInflater.Inflate(layoutId, null);
            }
            catch
            {
                throw new ArgumentException("O ID do layout informado é inválido");
            }

            View vRes2 = vRes.FindViewById(checkBoxId);
            if (vRes2 == null)
            {
                throw new ArgumentException("O ID do CheckBox informado é inválido para esse layout");
            }

            // Exact type match, so a subclass of CheckBox is refused here.
            if (vRes2.GetType() != typeof(CheckBox))
            {
                throw new ArgumentException("O ID do CheckBox não corresponde a um componente do tipo CheckBox");
            }

            _layoutId = layoutId;
            _checkBoxId = checkBoxId;
            return;
        }

        public Ldx_ListAdapter_CheckBox(Context contexto, Ldx_DbDataTable dtbDados, string nomeCampoValor, string nomeCampoDescricao, int layoutId, int checkBoxId, List<string> listaCodigosMarcados)
            : this(contexto, dtbDados, nomeCampoValor, nomeCampoDescricao, layoutId, checkBoxId) 
        {
            if (listaCodigosMarcados == null)
            {
                throw new NullReferenceException("A lista de códigos para marcar não pode ser nula");
            }
            _listaCodigosMarcados = listaCodigosMarcados;
            return;
        }

        private void SetaEventosMudancaDataSet()
        {
            // Any change to the source table copies it again and redraws the list. These handlers
            // are never removed.
            _dtbDados.DataSource.ColumnChanged += delegate(object e, DataColumnChangeEventArgs h)
            {
                AtualizaDadosFiltrados();
                return;
            };
            _dtbDados.DataSource.RowChanged += delegate(object e, DataRowChangeEventArgs h)
            {
                AtualizaDadosFiltrados();
                return;
            };
            _dtbDados.DataSource.RowDeleted += delegate(object e, DataRowChangeEventArgs h)
            {
                AtualizaDadosFiltrados();
                return;
            };
            _dtbDados.DataSource.TableCleared += delegate(object e, DataTableClearEventArgs h)
            {
                AtualizaDadosFiltrados();
                return;
            };
            _dtbDados.DataSource.TableNewRow += delegate(object e, DataTableNewRowEventArgs h)
            {
                AtualizaDadosFiltrados();
                return;
            };

        }

        //Copia de novo a tabela original, mantendo o filtro atual, e atualiza a lista
        private void AtualizaDadosFiltrados()
        {
            // The filter is read before the old copy is disposed, since only that copy holds it.
            string filtro = _dtbDadosFiltrados.Filtro;
            _dtbDadosFiltrados.Dispose();
            _dtbDadosFiltrados = new Ldx_DbDataTable(_dtbDados.DataSource.Copy());
            _dtbDadosFiltrados.DataSource.DefaultView.RowFilter = filtro;
            NotifyDataSetChanged();
            return;
        }

        //Seleciona todos os itens da lista de dados
        public void MarcarTodos()
        {
            // Walks the source table, not the filtered copy, so rows hidden by the filter are
            // ticked too. When First returns false the code list is left as it was, uncleared.
            if ((_dtbDados != null) && (_dtbDados.First()))
            {
                ListaCodigosMarcados.Clear();
                do
                {
                    _listaCodigosMarcados.Add(_dtbDados.FieldByName(_nomeCampoValor).AsString);
                }
                while (_dtbDados.Next());

                NotifyDataSetChanged();
            }
            return;
        }

        //Deseleciona todos os itens marcados da lista
        public void DesmarcarTodos()
        {
            _listaCodigosMarcados.Clear();
            NotifyDataSetChanged();
            return;
        }

        //Seta a lista de itens marcados, a partir de uma lista
        public void SetarMarcados(List<string> codigosParaMarcar)
        {
            // Replaces the list instance. The old list keeps its contents. Later ticks go into the
            // passed list.
            _listaCodigosMarcados = codigosParaMarcar;
            NotifyDataSetChanged();
            return;
        }

        //Adiciona um código à lista de marcados
        private void AdicionaCodigoMarcado(string codigoMarcado)
        {
            // Skips codes already present, so this path holds each code at most once.
            if (!_listaCodigosMarcados.Contains(codigoMarcado))
            {
                _listaCodigosMarcados.Add(codigoMarcado);
            }
            return;
        }

        //Remove um código da lista de marcados
        private void RemoveCodigoDesmarcado(string codigoDesmarcado)
        {
            // List.Remove drops only the first match and does nothing if the code is absent.
            _listaCodigosMarcados.Remove(codigoDesmarcado);
            return;
        }

        public void Filtrar(string filtro)
        {
            // The filter stays in force after source changes, because AtualizaDadosFiltrados reads
            // it back from the copy.
            _dtbDadosFiltrados.Filter(filtro);
            NotifyDataSetChanged();
            return;
        }

        private void AtualizaCodigoLista(CheckBox checkBox)
        {
            string codigo = ((CheckBox_Customizado)checkBox).Codigo;

            if (checkBox.Checked)
            {
                AdicionaCodigoMarcado(codigo);
            }
            else
            {
                RemoveCodigoDesmarcado(codigo);
            }
            return;
        }

        private void checkBox_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            // Ignored while GetView is setting Checked for a bound row.
            if (_bloqueiaEventos)
            {
                return;
            }
            AtualizaCodigoLista((CheckBox)sender);
            return;
        }

        //Sobreescritas
        public override int Count
        {
            get
            {
                // Rows in the filtered copy; zero once Dispose has cleared the copy.
                return (_dtbDadosFiltrados != null ? _dtbDadosFiltrados.RecordCount : 0);
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Indexes DataSource.Rows of the copy; positions at or past RecordCount give null.
            return _dtbDadosFiltrados == null || position >= _dtbDadosFiltrados.RecordCount ? 
                null : new Wrapper_DotNetParaJava<DataRow>(_dtbDadosFiltrados.DataSource.Rows[position]);
        }

        public override long GetItemId(int position)
        {
            return -1;
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            bool reaproveitado = false;

            // Both field names are needed to bind a row; without them the recycled view, or a
            // blank one, is returned.
            if (_nomeCampoDescricao == null || _nomeCampoDescricao == "" ||
                _nomeCampoValor == null || _nomeCampoValor == "")
            {
                return convertView ?? new LinearLayout(_contexto);
            }

            CheckBox_Customizado checkBox = null;

            // The change handler is attached only when a view is created, so recycled views keep a
            // single handler instead of stacking more.
            if (convertView == null)
            {
                if (_layoutId != -1)
                {
                    convertView = _layoutInflater.Inflate(_layoutId, null);
                    checkBox = convertView.FindViewById<CheckBox_Customizado>(_checkBoxId);
                }
                else
                {
                    LinearLayout layout = new LinearLayout(_contexto);

                    checkBox = new CheckBox_Customizado(_contexto);
                    // Set so that recycled views can find the checkbox again by _checkBoxId.
                    checkBox.Id = _checkBoxId;                        

                    layout.AddView(checkBox);
                    convertView = layout;
                    
                }
               
                checkBox.CheckedChange += delegate(object sender, CheckBox.CheckedChangeEventArgs e)
                {
                    checkBox_CheckedChange(sender, e);
                };

            }
            else
            {
                reaproveitado = true;
                checkBox = convertView.FindViewById<CheckBox_Customizado>(_checkBoxId);
            }

            // Moves the copy's cursor, which FieldByName reads below and the callback receives at
            // this row.
            _dtbDadosFiltrados.Position = position;

            checkBox.Text = _dtbDadosFiltrados.FieldByName(_nomeCampoDescricao).AsString;
            string vCodigo = _dtbDadosFiltrados.FieldByName(_nomeCampoValor).AsString;
            checkBox.Codigo = vCodigo;

            //Faz o check apenas se ele não tiver no meio do processamento de checagem
            _bloqueiaEventos = true;
            // The ticked state comes only from the code list, so a recycled view shows its new
            // row's state, not its old one.
            checkBox.Checked = ListaCodigosMarcados.Contains(vCodigo);
            _bloqueiaEventos = false;

            if (_customizar != null)
            {
                _customizar(checkBox, _dtbDadosFiltrados, position, reaproveitado);
            }

            return convertView;
        }

        public override bool AreAllItemsEnabled()
        {
            return true;
        }

        public override bool IsEnabled(int position)
        {
            return true;
        }

        /// <summary>
        /// Disposes the inflater and both tables, including the table the caller passed in. Clear
        /// runs on the list in place, so a list supplied by the caller is emptied too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _layoutInflater.Dispose();
                _layoutInflater = null;

                _dtbDados.Dispose();
                _dtbDados = null;

                _dtbDadosFiltrados.Dispose();
                _dtbDadosFiltrados = null;

                _listaCodigosMarcados.Clear();
                _listaCodigosMarcados = null;

                _customizar = null;

                _checkBoxId = 0;
                _layoutId = 0;
                _contexto = null;
                _nomeCampoDescricao = null;
                _nomeCampoValor = null;

                base.Dispose(disposing);

                _disposed = true;
            }
            return;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        /// <summary>
        /// Empty when the filtered copy has no rows.
        /// </summary>
        public override bool IsEmpty
        {
            get { return Count == 0; }
        }

    }
}
