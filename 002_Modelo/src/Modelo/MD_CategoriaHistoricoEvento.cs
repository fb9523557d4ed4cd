/*
 * Models one category of history events stored in TMVOCTEHRC. Each setter flags its mapping field.
 * The code constructor loads a row by CDCHRC, and a static query lists every category.
 */
using Persistencia;
using System.Landix;


namespace Modelo
{
    public class MD_CategoriaHistoricoEvento: ModelBase
    {
        private string _codigo;
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        private string _descricao;
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public MD_CategoriaHistoricoEvento()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOCTEHRC");
            MappingTable.AddField("CDCHRC", "_codigo", true, true);
            MappingTable.AddField("DSCHRC", "_descricao", false, false);
        }

        /// <summary>
        /// Sets the key through the property, so the mapping field is flagged before Load runs.
        /// </summary>
        public MD_CategoriaHistoricoEvento(string codigo) : this()
        {
            Codigo = codigo;
            Load();
        }

        /// <summary>
        /// Returns the code and description of every category, sorted by description. The caller
        /// owns the returned table.
        /// </summary>
        public static Ldx_DbDataTable SelecionaCategorias()
        {
            var sql = "   SELECT CDCHRC, " +
                      "          DSCHRC " +
                      "     FROM TMVOCTEHRC " +
                      " ORDER BY DSCHRC";

            return Conexao.Connection.SelectTable(sql);
        }
    }
}
