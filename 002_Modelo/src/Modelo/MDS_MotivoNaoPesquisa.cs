/*
 * Maps one no-survey reason to a row of TSMNPESQ, keyed by CDMNPE; survey models link to these
 * rows through TMASSMODMNPESQ. The parameterless constructor registers the mappings that each
 * setter looks up by backing-field name. The string constructor sets Codigo and then loads the
 * row.
 */
using Persistencia;

namespace Modelo
{
    public class MDS_MotivoNaoPesquisa : ModelBase
    {
        #region Campos

        private string _codigo = "";
        /// <summary>
        /// New reasons start active, with the description "-" and an empty external code.
        /// </summary>
        private string _descricao = "-";
        private string _idfAtivo = "1";
        private string _codExterno = "";

        #endregion Campos

        #region Propriedades

        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public bool IdfAtivo
        {
            // Only the exact string "1" reads as active; the setter always writes "1" or "0".
            get { return _idfAtivo == "1"; }
            set
            {
                _idfAtivo = (value) ? "1" : "0";
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_idfAtivo").IncField = true;
            }
        }

        public string CodExterno
        {
            get { return _codExterno; }
            set
            {
                _codExterno = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codExterno").IncField = true;
            }
        }

        #endregion Propriedades

        #region Construtores

        public MDS_MotivoNaoPesquisa()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TSMNPESQ");
            MappingTable.AddField("CDMNPE", "_codigo",    true,  true);
            MappingTable.AddField("DSMNPE", "_descricao", false, true);
            MappingTable.AddField("IDATIV", "_idfAtivo",  false, true);
            MappingTable.AddField("CDEXT",  "_codExterno",false, false);
        }

        public MDS_MotivoNaoPesquisa(string codigo)
            : this()
        {
            // Codigo must be set before Load, since it is the key the row is read by.
            this.Codigo = codigo;
            this.Load();
        }

        #endregion Construtores
    }
}
