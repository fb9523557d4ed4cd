/*
 * Maps a freight-type row in TMVOTIPFRETE, holding a key code, a description and a flag for
 * automatic freight calculation, to an object loaded by its code. It also lists all freight types,
 * ordered by description, for selection.
 */
using Persistencia;

namespace Modelo
{
    public class MD_TipoFrete : ModelBase
    {
        string _codigo = "0";
        string _descricao = "";
        string _idfCalculaFrete = "0";

        /// <summary>
        /// Código do Tipo de Frete
        /// Chave: Sim  PreenchimentoManual
        /// </summary>
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        /// <summary>
        /// Descrição do Tipo de Frete
        /// Chave: Não  PreenchimentoManual
        /// </summary>
        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        /// <summary>
        /// Calcula Frete Automático
        /// Chave: Não  PreenchimentoManual
        /// </summary>
        public bool IdfCalculaFrete
        {
            // The stored text must be exactly "1" for this to be true. The default "0", or any
            // other value, reads as false, and with no setter it changes only through loading.
            get { return _idfCalculaFrete == "1"; }
        }

        /// <summary>
        /// Construtor da Classe.
        /// </summary>
        public MD_TipoFrete()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOTIPFRETE");
            MappingTable.AddField("CDMOFR", "_codigo", true);
            MappingTable.AddField("DSMOFR", "_descricao");
            MappingTable.AddField("IDCLFR", "_idfCalculaFrete");
        }

        public MD_TipoFrete(string codigo)
            : this()
        {
            // The chained this() creates the mapping that the Codigo setter looks up, and Load
            // then fills the other fields by that key.
            Codigo = codigo;
            Load();
        }

        public static System.Landix.Ldx_DbDataTable SelecionaTiposFrete()
        {
            // The default overload includes the blank first line.
            return SelecionaTiposFrete(true);
        }

        public static System.Landix.Ldx_DbDataTable SelecionaTiposFrete(bool firstLineBlank)
        {
            // With firstLineBlank, a row with an empty code and description is joined by UNION.
            // ORDER BY DSMOFR then sorts the combined result, and the empty description sorts
            // before any non-empty one, so the blank row comes first. UNION also drops duplicate
            // code and description pairs.
            string sql = (firstLineBlank ? " SELECT '' AS CDMOFR, '' AS DSMOFR " +
                                        " UNION " : " ") + " SELECT CDMOFR, DSMOFR FROM TMVOTIPFRETE ORDER BY DSMOFR ";

            return Conexao.Connection.SelectTable(sql);
        }
    }
}
