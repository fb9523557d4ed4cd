/*
 * Maps a unit row of TMVSUNID to an object holding a code and a description. It is built on
 * ModelBase with the shared connection, and its setters flag changed fields in the mapping table.
 */
using Persistencia;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Classe do objeto de negócio MDN_Unidade
    /// </summary>
    public class MDN_Unidade : ModelBase
    {
        /// <summary>
        /// Each instance gets its own mapping. The setters look their attributes up in it by the
        /// names registered here.
        /// </summary>
        public MDN_Unidade()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVSUNID");
            
            this.MappingTable.AddField("CDUNID", "_codigo",true, true);     // Chave da Tabela
            this.MappingTable.AddField("DSNOME", "_descricao", false, false);
        }
        
        /// <summary>
        /// The key is assigned through the Codigo setter, which flags the key field, before Load
        /// reads the row for that code.
        /// </summary>
        public MDN_Unidade(string codigo)
            : this()
        {
            this.Codigo = codigo;
            
            this.Load();
        }


        #region Propriedades

        private string _codigo;
        /// <summary>
        /// Código da Unidade
        /// </summary>
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                
                // Find must locate _codigo among the fields registered in the constructor, or
                // reading IncField on its result would throw.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        private string _descricao;
        /// <summary>
        /// Descricao da Unidade
        /// </summary>
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }
        
        #endregion
    }
}
