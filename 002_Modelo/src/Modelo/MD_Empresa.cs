/*
 * Maps one company row of TMVOEMP with its code, description and accessory expense value. The
 * keyed constructor chains to the parameterless one so the mapping table exists. It then sets
 * Codigo through its setter, so the key entry is flagged, and loads the row.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_Empresa : ModelBase
    {
        #region Atributos

        private string _codigo = "0";
        private string _descricao = "";
        /// <summary>
        /// No initializer, so it is 0 until it is set or loaded.
        /// </summary>
        private decimal _vlrDespAcessoria;

        #endregion Atributos

        #region Propriedades

        public string Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                // The lookup string must equal the field name passed to AddField, or Find returns
                // no entry to flag.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string Descricao
        {
            get
            {
                return _descricao;
            }
            set
            {
                _descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public decimal VlrDespAcessoria
        {
            get { return _vlrDespAcessoria; }
            set
            {
                _vlrDespAcessoria = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrDespAcessoria").IncField = true;
            }
        }

        #endregion Propriedades

        #region Metodos

        public MD_Empresa()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new Persistencia.MappingTable("TMVOEMP");
            this.MappingTable.AddField("CDEMPR", "_codigo", true, false);
            this.MappingTable.AddField("DSEMPR", "_descricao", false, true);
            this.MappingTable.AddField("VLDPAC", "_vlrDespAcessoria", false, false);
        }

        public MD_Empresa(string codigo)
            : this()
        {
            // Set through the property rather than the field, so its mapping entry is flagged
            // before Load.
            this.Codigo = codigo;

            this.Load();
        }

        #endregion Metodos
    }
}
