/*
 * Maps a branch record to TMVOFILIAL and offers two static queries that list branches as code and
 * description, ordered by description. Which branches appear depends on the global
 * IdfExibeFiliaisCliente parameter read at call time: "0" restricts by team, and the two-argument
 * overload otherwise restricts by team and client.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_CadFilial : ModelBase
    {
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public string IdfNaoCalculaIPI
        {
            get { return _idfNaoCalculaIPI; }
            set
            {
                _idfNaoCalculaIPI = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfNaoCalculaIPI").IncField = true;
            }
        }

        /// <summary>
        /// Stored as the string "1" or "0"; the getter is true only for exactly "1", so any other
        /// stored value reads as false.
        /// </summary>
        public bool IdfRetiraVlrIPI
        {
            get { return _idfRetiraVlrIPI == "1"; }
            set
            {
                _idfRetiraVlrIPI = (value) ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfRetiraVlrIPI").IncField = true;
            }
        }

        public string DescricaoUF
        {
            get { return _descricaoUF; }
            set
            {
                _descricaoUF = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricaoUF").IncField = true;
            }
        }

        private string _codigo = "0";
        private string _descricao = "";
        private string _idfNaoCalculaIPI = "0";
        private string _idfRetiraVlrIPI = "0";
        private string _descricaoUF = "0";

        public MD_CadFilial()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOFILIAL");
            MappingTable.AddField("CDFILI", "_codigo", true, true);
            // DSFILI is the only field here registered with false as its last argument.
            MappingTable.AddField("DSFILI", "_descricao", false, false);
            MappingTable.AddField("IDIPI", "_idfNaoCalculaIPI", false, true);
            MappingTable.AddField("IDVIPI", "_idfRetiraVlrIPI", false, true);
            MappingTable.AddField("DSUFF", "_descricaoUF", false, true);
        }

        public MD_CadFilial(string codigo)
            : this()
        {
            Codigo = codigo;
            Load();
        }

        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// When IdfExibeFiliaisCliente is "0", a comma join to TMVOFILIEQP limits rows to branches
        /// linked to codEquipe; with any other value no WHERE is added, so every branch is returned
        /// and codEquipe is ignored.
        /// </summary>
        public static Ldx_DbDataTable SelecionaFiliais(string codEquipe)
        {
            string sqlFilial = @" SELECT FIL.CDFILI AS CDFILI,
         FIL.DSFILI AS DSFILI
   FROM TMVOFILIAL FIL ";
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeFiliaisCliente == "0")
            {
                sqlFilial += @"
      ,TMVOFILIEQP EQP
  WHERE FIL.CDFILI = EQP.CDFILI
    AND EQP.CDEQP  = '" + EscapaSql(codEquipe) + "' ";
            }
            sqlFilial += @"
 ORDER BY FIL.DSFILI ";

            return Conexao.Connection.SelectTable(sqlFilial, "TMVOFILIAL");
        }

        public static Ldx_DbDataTable SelecionaFiliais(string codEquipe, string codCliente)
        {
            // The FROM list ends in a comma, which each branch of the if completes with a second
            // table, so both SQL shapes are complete.
            string sqlFilial = @" SELECT FIL.CDFILI AS CDFILI,
         FIL.DSFILI AS DSFILI
   FROM TMVOFILIAL FIL, ";
            if (MDN_GlobalVars.ParametrosGlobais.IdfExibeFiliaisCliente == "0")
            {
                sqlFilial += @"
      TMVOFILIEQP EQP
  WHERE FIL.CDFILI = EQP.CDFILI
    AND EQP.CDEQP  = '" + EscapaSql(codEquipe) + "' ";
            }
            else
            {
                // Any value other than "0" filters through TMVOFILICLIEQP by both team and client.
                sqlFilial += @"
      TMVOFILICLIEQP CLI
  WHERE CLI.CDFILI = FIL.CDFILI
    AND CLI.CDEQP  = '" + EscapaSql(codEquipe) + @"'
    AND CLI.CDCL   = '" + EscapaSql(codCliente) + "' "; 
            }
            sqlFilial += @"
 ORDER BY FIL.DSFILI ";

            return Conexao.Connection.SelectTable(sqlFilial, "TMVOFILIAL");
        }
    }
}
