/*
 * Represents one option of a response list, stored in TPITELISTARESP and tied to its header
 * through CDCBLS. The constructor maps each private field to a column, and every setter flags its
 * own field as changed in that mapping. The string constructor sets the key before calling Load.
 * The class declares no methods of its own beyond its constructors.
 */
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MDS_PesquisaListaItem : ModelBase
    {

        #region Atributos

        private string _codigo = "";
        /// <summary>
        /// Starts as "0" rather than empty, so an item whose list was never assigned carries the
        /// list code "0".
        /// </summary>
        private string _codLista = "0";
        private string _descricao = "";
        /// <summary>
        /// Plain integer mapped to NUIDFC; it defaults to 0, like NumOrdem.
        /// </summary>
        private int _numIdentificadorFluxo = 0;
        private int _numOrdem = 0;
        private string _codExterno = ""; 

        #endregion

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
                // The Find predicate uses the attribute name given in the constructor, so renaming
                // a field means changing both places.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public string CodLista
        {
            get
            {
                return _codLista;
            }
            set
            {
                _codLista = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codLista").IncField = true;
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
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }
        public int NumIdentificadorFluxo
        {
            get
            {
                return _numIdentificadorFluxo;
            }
            set
            {
                _numIdentificadorFluxo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_numIdentificadorFluxo").IncField = true;
            }
        }
        public int NumOrdem
        {
            get
            {
                return _numOrdem;
            }
            set
            {
                _numOrdem = value;
                MappingTable.Fields.Find(p => p.Atributo == "_numOrdem").IncField = true;
            }
        }       
        public string CodExterno
        {
            get
            {
                return _codExterno;
            }
            set
            {
                _codExterno = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codExterno").IncField = true;
            }
        }

        #endregion

        #region Construtores

        public MDS_PesquisaListaItem() : base(Conexao.Connection)
        {
            this.MappingTable             = new MappingTable("TPITELISTARESP");
            this.MappingTable.AddField ("CDITLS",  "_codigo", true, true);
            this.MappingTable.AddField ("CDCBLS",  "_codLista", false, true);
            this.MappingTable.AddField ("DSITLS",  "_descricao", false, true);
            this.MappingTable.AddField ("NUIDFC",  "_numIdentificadorFluxo", false, true);
            // NUORD is the column that MDS_PesquisaListaCabecalho.SelecionaItens sorts the options
            // by.
            this.MappingTable.AddField ("NUORD",   "_numOrdem", false, true);
            this.MappingTable.AddField ("CDEXT",   "_codExterno", false, false);
        }
        public MDS_PesquisaListaItem(string codigo) : this()
        {
            // Codigo is set through its setter, which flags the key field, before Load runs.
            this.Codigo = codigo;
            this.Load();
        }

        #endregion

    }
}
