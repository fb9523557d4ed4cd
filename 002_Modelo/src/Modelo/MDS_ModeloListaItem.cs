/*
 * Maps one item of an answer list to a row of TMITELISTARESP, keyed by CDITLS and tied to its list
 * header through CDCBLS. The parameterless constructor registers the column mappings that each
 * property setter looks up by backing-field name. The string constructor sets Codigo and loads the
 * row. NUIDFC and NUORD are plain integers here; the header class computes the next values for
 * them from the existing items.
 */
using Persistencia;

namespace Modelo
{
    public class MDS_ModeloListaItem : ModelBase
    {
        #region Campos

        private string _codigo = "";
        /// <summary>
        /// Defaults to the list code "0", the same code that the survey model's list query leaves
        /// out.
        /// </summary>
        private string _codLista = "0";
        private string _descricao = "";
        private int _numIdentificadorFluxo = 0;
        private int _numOrdem = 0;
        private string _codExterno = "";

        #endregion Campos

        #region Propriedades

        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                // Setting any property runs a Find over the mapping by Atributo and sets IncField
                // on the match. Each name here must therefore match one passed to AddField in the
                // constructor, or Find returns null and the assignment throws.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string CodLista
        {
            get { return _codLista; }
            set
            {
                _codLista = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codLista").IncField = true;
            }
        }

        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public int NumIdentificadorFluxo
        {
            get { return _numIdentificadorFluxo; }
            set
            {
                _numIdentificadorFluxo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_numIdentificadorFluxo").IncField = true;
            }
        }

        public int NumOrdem
        {
            get { return _numOrdem; }
            set
            {
                _numOrdem = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_numOrdem").IncField = true;
            }
        }

        public string CodExterno
        {
            get { return _codExterno; }
            set
            {
                _codExterno = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codExterno").IncField = true;
            }
        }

        #endregion  Propriedades

        #region Construtores

        public MDS_ModeloListaItem()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMITELISTARESP");
            MappingTable.AddField("CDITLS",  "_codigo",                true,  true);
            MappingTable.AddField("CDCBLS",  "_codLista",              false, true);
            MappingTable.AddField("DSITLS",  "_descricao",             false, true);
            MappingTable.AddField("NUIDFC",  "_numIdentificadorFluxo", false, true);
            MappingTable.AddField("NUORD",   "_numOrdem",              false, true);
            MappingTable.AddField("CDEXT",   "_codExterno",            false, false);
        }

        public MDS_ModeloListaItem(string codigo)
            : this()
        {
            // Codigo must be set before Load, since it is the only value the new instance carries
            // into the load.
            this.Codigo = codigo;
            this.Load();
        }

        #endregion Construtores
    }
}
