/*
 * Models a distribution channel mapped to TMVOCN, with a code and a description. It also lists the
 * channels linked through TMVOCV to an organization, a client and the logged-in user's team.
 */
using System;
using Persistencia;        

using System.Landix;

namespace Modelo
{
    public class MD_CadCanalDistribuicao : ModelBase
    {
        //Atributos de controle interno
        private string _codigo = "0";
        private string _descricao = "";

        //Propriedades
        public string Codigo
        {
            get { return this._codigo; }
            set
            {
                this._codigo = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string Descricao
        {
            get { return this._descricao; }
            set
            {
                this._descricao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public MD_CadCanalDistribuicao()
            : base(Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVOCN");
            this.MappingTable.AddField("CDCANA", "_codigo", true, true);
            this.MappingTable.AddField("DSCANA", "_descricao", false, false);
        }

        /// <summary>
        /// Goes through the Codigo setter, which flags the field, before Load reads the row.
        /// </summary>
        public MD_CadCanalDistribuicao(string codigo)
            : this()
        {
            this.Codigo = codigo;
            Load();
        }

        //Métodos
        public Ldx_DbDataTable SelecionaCanaisDistribuicao(string codOrganizacao, string codCliente)
        {
            string sql = " SELECT CND.CDCANA AS CDCANA,         (CND.CDCANA || ' - ' || CND.DSCANA) AS DSCANA   FROM TMVOCN CND       INNER JOIN TMVOCV ASS          ON (ASS.CDCANA = CND.CDCANA AND              ASS.CDORVE = '" + EscapaSql(codOrganizacao) + "' AND              ASS.CDCL   = '" + EscapaSql(codCliente) + "' AND              ASS.CDEQP  = '" + EscapaSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "')  GROUP BY CND.CDCANA  ORDER BY CND.CDCANA ";

            return Conexao.Connection.SelectTable(sql);
        }

        /// <summary>
        /// Same escaping as the other models: single quotes are doubled and null becomes an empty
        /// string.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }
    }
}
