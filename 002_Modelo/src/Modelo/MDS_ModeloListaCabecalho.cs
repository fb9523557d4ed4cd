/*
 * Maps one answer-list header to table TMCABLISTARESP and queries the items in TMITELISTARESP that
 * share its CDCBLS code. The parameterless constructor registers the column-to-field mapping that
 * every property setter relies on, so the mapping must exist before any setter runs. The string
 * constructor sets Codigo and then calls Load. Every query embeds Codigo as a quoted literal after
 * passing it through Aspas.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MDS_ModeloListaCabecalho : ModelBase
    {
        #region Campo

        private string _codigo = "";
        private string _descricao = "";
        private string _codExterno = "";

        #endregion Campo

        #region Propriedades

        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                // Each setter stores the value and sets IncField on the mapping entry whose
                // Atributo names the backing field. List.Find returns null for a name not
                // registered in the constructor, so the names here must match the AddField calls
                // exactly.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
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

        public string CodExterno
        {
            get { return _codExterno; }
            set
            {
                _codExterno = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codExterno").IncField = true;
            }
        }

        #endregion Propriedades

        #region Construtor

        public MDS_ModeloListaCabecalho()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMCABLISTARESP");
            MappingTable.AddField("CDCBLS",   "_codigo",    true,  true);
            MappingTable.AddField("DSCBLS",   "_descricao", false, true);
            MappingTable.AddField("CDEXT",    "_codExterno",false, false);
        }

        public MDS_ModeloListaCabecalho(string codigo)
            : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        #endregion Construtor

        #region Métodos

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. d'agua
        /// becomes d''agua. Null passes through, and concatenating null into the command yields the
        /// empty literal ''.
        /// </summary>
        private static string Aspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Removes the list's items first, then the header row through the base class. A negative
        /// result from the item delete returns -1 before the header is touched; zero deleted items
        /// still proceeds.
        /// </summary>
        public override int Delete()
        {
            int result = Persistencia.Conexao.Connection.Execute
                ("DELETE FROM TMITELISTARESP WHERE CDCBLS = '" + Aspas(this.Codigo) + "' ");

            if (result < 0)
                return -1;
            else
                return base.Delete();
        }

        public Ldx_DbDataTable SelecionaItens()
        {
            string sCmd = " SELECT CDITLS, "
                        + "        CDCBLS, "
                        + "        DSITLS, "
                        + "        NUIDFC, "
                        + "        NUORD,  "
                        + "        CDEXT "
                        + "   FROM TMITELISTARESP "
                        + "  WHERE CDCBLS = '" + Aspas(this.Codigo) + "' "
                        + "  ORDER BY NUORD ";

            return Persistencia.Conexao.Connection.SelectTable(sCmd);
        }

        /// <summary>
        /// True when some question in TMPERGPESQ points at this list through CDCBLS; Delete does
        /// not consult it.
        /// </summary>
        public bool PossuiPerguntaRelacionada()
        {
            return Persistencia.Conexao.Connection.Select
                ("SELECT 1 FROM TMPERGPESQ WHERE CDCBLS = '" + Aspas(this.Codigo) + "' ");
        }

        /// <summary>
        /// Returns one row with the next NUIDFC and NUORD for a new item: for items with NUORD 1, 2
        /// and 4, the NUORD column is 5. With no items, MAX yields NULL and so does NULL + 1.
        /// </summary>
        public Ldx_DbDataTable SelecionaProximoNumeroIdfFluxo()
        {
            string sCmd = "SELECT MAX(NUIDFC) + 1 AS NUIDFC, "
                        + "       MAX(NUORD)  + 1 AS NUORD  "
                        + "  FROM TMITELISTARESP "
                        + " WHERE CDCBLS = '" + Aspas(this.Codigo) + "' ";

            return Persistencia.Conexao.Connection.SelectTable(sCmd);
        }

        #endregion Métodos
    }
}
