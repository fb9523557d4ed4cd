using System.Data;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Database;
using System.Landix;

namespace Android.Widget
{
    /// <summary>
    /// Descrição resumida de SpinnerBase
    /// </summary>
    public class COB_Spinner : Spinner
    {
        #region Construtor

        public COB_Spinner(Context context) : base(context) { }
        public COB_Spinner(Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs) { }
        public COB_Spinner(Context context, Android.Util.IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle) { } 

        #endregion

        #region propriedades para uso interno

        // Apontamos para o datatable interno
        public Ldx_DbDataTable DataTable
        {
            get
            {
                // Valid only after ConfiguraSpinner has installed a Ldx_Adapter; otherwise
                // the cast or null access throws.
                return ((Ldx_Adapter)base.Adapter).DataTable;
            }
            
        }
       
        #endregion
              
        #region Métodos 
        /// <summary>
        /// Métodos para para a configuração inicial do componente
        /// </summary>
        /// <param name="context">contexto de execuação, para notificação do componente</param>
        /// <param name="textViewResourceId">ID do layout a ser utilizado pelo componente, caso passar (-1) ele usará o layout padrão de lista spinner</param>
        /// <param name="dataTable">DataTable com valores que devem ser exibidos no componente</param>
        public void ConfiguraSpinner(Context context, int textViewResourceId, Ldx_DbDataTable dataTable)
        {
            // Replaces any previous adapter, so value and display columns set earlier must be set
            // again afterwards.
            base.Adapter = new Ldx_Adapter(context, textViewResourceId, dataTable);
        }


        /// <summary>
        /// Métodos para para a configuração inicial do componente. Configuração do layout dropdown.
        /// </summary>
        /// <param name="context">contexto de execuação, para notificação do componente</param>
        /// <param name="resource">ID do layout simples a ser utilizado pelo componente, cada item na lista é um textView</param>
        /// <param name="dropDownViewResource">ID do layout a ser utilizado pelo componente, caso passar (-1) ele usará o layout padrão de lista dropdown.</param>
        /// <param name="dataTable">DataTable com valores que devem ser exibidos no componente</param>
        public void ConfiguraSpinner(Context context, int resource, int dropDownViewResource, Ldx_DbDataTable dataTable)
        {
            Ldx_Adapter adapter =  new Ldx_Adapter(context, resource, dataTable);
            // The dropdown resource is set before the adapter is attached, so the spinner uses it
            // from the first display.
            adapter.SetDropDownViewResource(dropDownViewResource);
            base.Adapter = adapter;
        }

        //Notificando as alterações no DataSet.
        public void NotifyDataSetChanged()
        {
            ((Ldx_Adapter)base.Adapter).NotifyDataSetChanged();
        }

        /// <summary>
        /// Definimos a coluna que possui o "valor" para ser retornado via métodos de propriedades
        /// </summary>
        /// <param name="columnName">Nome da coluna</param>
        public void SetValueColumn(string columnName)
        {
            ((Ldx_Adapter)base.Adapter).SetValueColumn(columnName);
        }

        /// <summary>
        /// Definimos a coluna que possui o "display" para ser retornado via métodos de propriedades
        /// </summary>
        /// <param name="columnName">Nome da coluna</param>
        public void SetDisplayColumn(string columnName)
        {
            ((Ldx_Adapter)base.Adapter).SetDisplayColumn(columnName);
        }

        /// <summary>
        /// Devolve o valor do item selecionado
        /// </summary>
        /// <returns></returns>
        public string GetSelectedValue()
        {
            // Returns an empty string when there is no adapter or no selection; IsSelected relies
            // on this.
            if (base.Adapter == null || this.SelectedItemPosition == -1)
                return "";

            return ((Ldx_Adapter)base.Adapter).GetValueColumn(this.SelectedItemPosition);
        }

        public bool SetSelectedValue(string value)
        {
            // Requires a configured adapter; a value that is not found yields -1 and leaves the
            // selection unchanged.
            int position = ((Ldx_Adapter)base.Adapter).GetPositionValue(value);

            if (position != -1)
            {
                base.SetSelection(position, true);   
                base.RefreshDrawableState(); 
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Devolve o display do item selecionado
        /// </summary>
        /// <returns></returns>
        public string GetSelectedDisplay()
        {
            if (base.Adapter == null)
                return "";

            // Unlike GetSelectedValue, a selection of -1 is passed on to the adapter as is.
            return ((Ldx_Adapter)base.Adapter).GetDisplayColumn(this.SelectedItemPosition);
        }

        public bool SetSelectedDisplay(string value)
        {
            int position = ((Ldx_Adapter)base.Adapter).GetPositionDisplay(value);

            if (position != -1)
            {
                base.SetSelection(position, true);
                base.RefreshDrawableState();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// A selected row whose value column is empty also reports false.
        /// </summary>
        public bool IsSelected()
        {
            return GetSelectedValue() != "";
        }

        #endregion
    }
}
