/*
 * Maps one route from TSROTEIRO with its code, description, active flag and external code. Setters
 * flag their MappingTable entry, so the parameterless constructor that builds the map must run
 * before any of them. The codigo constructor chains to it, then sets Codigo and calls Load.
 */
using Persistencia;

namespace Modelo
{
    public class MDS_PesquisaRoteiro : ModelBase
    {
        #region Atributos e Propriedades

        string _codigo = "";
        public string Codigo
        {
            get { return _codigo; }
            set { _codigo = value; MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true; }
        }
        /// <summary>
        /// A new route starts with the description "-" rather than empty text.
        /// </summary>
        string _descricao = "-";
        public string Descricao
        {
            get { return _descricao; }
            set { _descricao = value; MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true; }
        }

        /// <summary>
        /// Stored as "1" or "0" and starts as "1", so a new route is active; any text other than
        /// "1" reads as false.
        /// </summary>
        string _idfAtivo = "1";
        public bool IdfAtivo
        {
            get { return _idfAtivo == "1"; }
            set { _idfAtivo = value ? "1" : "0"; MappingTable.Fields.Find(p => p.Atributo == "_idfAtivo").IncField = true; }
        }

        string _codExterno = "";
        public string CodExterno
        {
            get { return _codExterno; }
            set { _codExterno = value; MappingTable.Fields.Find(p => p.Atributo == "_codExterno").IncField = true; }
        }
        #endregion

        #region Construtores

        public MDS_PesquisaRoteiro() : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TSROTEIRO");
            // CDROTE, mapped to Codigo, is the only entry with true in the third argument.
            this.MappingTable.AddField("CDROTE", "_codigo", true, true);
            this.MappingTable.AddField("DSROTE", "_descricao", false, true);
            this.MappingTable.AddField("IDATIV", "_idfAtivo", false, true);
            this.MappingTable.AddField("CDEXT", "_codExterno", false, false);
        }

        /// <summary>
        /// Construtor que carrega os dados da estrutura usando a chave primária (Codigo)
        /// </summary>
        /// <param name="codigo">Código que representa de forma única a entidade</param>
        public MDS_PesquisaRoteiro(string codigo) : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        #endregion
    }
}
