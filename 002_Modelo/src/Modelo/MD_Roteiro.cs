/*
 * Maps a route row of TMVOROTEIRO, whose code and description are read-only from outside, and
 * lists the routes visited by the current user's team.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_Roteiro : ModelBase
    {
        #region Atributos

        /// <summary>
        /// Stays "-1" until a code is given to the keyed constructor.
        /// </summary>
        private string _codigo = "-1";
        private string _descricao = "";

        #endregion Atributos

        #region Propriedades

        public string Codigo
        {
            get
            {
                return _codigo;
            }
        }

        public string Descricao
        {
            get
            {
                return _descricao;
            }
        }

        #endregion Propriedades

        #region Metodos

        public MD_Roteiro()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new Persistencia.MappingTable("TMVOROTEIRO");
            this.MappingTable.AddField("CDROT", "_codigo", true, true);
            this.MappingTable.AddField("DSROT", "_descricao", false, false);
        }

        public MD_Roteiro(string codigo)
            : this()
        {
            // Writes the field directly because Codigo has no setter, so IncField is not set on
            // the key entry before Load, unlike the models that assign keys through properties.
            _codigo = codigo;

            this.Load();
        }

        public static Ldx_DbDataTable SelecionaRoteiros()
        {
            string sqlComando = "";

            // The inner join keeps only routes with at least one TMVOVIS row for the team. GROUP
            // BY ROT.CDROT collapses a route with several such rows to one row, and the result is
            // sorted by description.
            sqlComando = " SELECT ROT.CDROT AS CDROT, " +
                         "        ROT.DSROT AS DSROT " +
                         "  FROM TMVOROTEIRO ROT " +
                         "   INNER JOIN TMVOVIS VIS" +
                         "  ON (ROT.CDROT = VIS.CDROT AND VIS.CDEQP = '" + (MDN_GlobalVars.Usuario.Equipe.Codigo ?? "").Replace("'", "''") + "') " +
                         "  GROUP BY ROT.CDROT " +
                         "  ORDER BY ROT.DSROT ASC ";
            return Conexao.Connection.SelectTable(sqlComando);
        }

        #endregion Metodos
    }
}
