/*
 * Maps system profiles in table TMVSPERFIL: code CDPRFL, description DSPRFL and IDREST. The code
 * constructor sets Codigo and calls Load, and each mapped setter sets IncField on its field.
 * Static SelecionaPerfil lists profiles joined with TMVSPARAM by profile type.
 * SelecionaUsuariosRecebemMsg lists the users of this profile who receive messages, according to
 * the profile's IDPERF setting and each user's status.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// 
    /// Classe para perfils do sistema
    /// 
    /// </summary>
    public class MDN_Perfil : ModelBase
    {
        #region Atributos
        private string _codigo;
        private string _descricao;
        private string _idf_rest;
        private MD_Parametros _parametros;

        #endregion

        #region Propriedades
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

        public string IdfRest
        {
            get { return _idf_rest; }
            set
            {
                _idf_rest = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idf_rest").IncField = true;

            }
        }

        /// <summary>
        /// Not added to the MappingTable, and its setter sets no IncField flag, so no table column
        /// is mapped to this value.
        /// </summary>
        public MD_Parametros Parametros
        {
            get { return _parametros; }

            set
            {
                _parametros = value;
            } 
        }
        #endregion

        #region Contrutores
        /// <summary>
        /// 
        /// Construtor default da clase
        /// 
        /// </summary>
        public MDN_Perfil()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSPERFIL");
            MappingTable.AddField("CDPRFL", "_codigo", true, true);
            MappingTable.AddField("DSPRFL", "_descricao", false, true);
            MappingTable.AddField("IDREST", "_idf_rest", false, false);
        }
        /// <summary>
        /// 
        /// Construtor da classe para Update, Load e Delete
        /// 
        /// </summary>
        public MDN_Perfil(string codigo)
            : this()
        {
            this.Codigo = codigo;

            Load();
        }
        #endregion


        #region Metodos estaticos
        /// <summary>
        /// 
        /// Método para selecionar o perfil de sistema 
        /// 
        /// </summary>
        public static Ldx_DbDataTable SelecionaPerfil(EN_IdfTipoPerfil _tpsystem)
        {
            // The enum's integer value is compared as a string with PR.IDPERF, e.g. a value of 2
            // gives IDPERF = '2'; a profile with several matching TMVSPARAM rows appears once per
            // row.
            string strSQL = "SELECT PF.CDPRFL, DSPRFL FROM TMVSPERFIL PF " +
                           " INNER JOIN TMVSPARAM PR ON ( PF.CDPRFL = PR.CDPRFL) WHERE PR.IDPERF = '" + (int)_tpsystem + "'" +
                           " ORDER BY DSPRFL";

            return Persistencia.Conexao.Connection.SelectTable(strSQL, "TMVSPERFIL");
        }

        /// <summary>
        /// Método para selecionar todos os usuários que recebem a mensagem
        /// </summary>
        public Ldx_DbDataTable SelecionaUsuariosRecebemMsg()
        {
            // Joins users and parameters by profile in the WHERE clause and keeps users of the
            // current profile. When IDPERF is '0' or '2', only users with IDSTAT '1' qualify; when
            // it is '1' or '3', every user of the profile is returned regardless of status; any
            // other IDPERF value returns none.
            string strSQL = " SELECT USU.CDEQP, USU.CDPRFL, USU.CDUSU, USU.DSEML, USU.DSLOGN, USU.DSNOME, USU.DSSENH " +
                            "   FROM TMVSUSU USU, TMVSPARAM PARAM " +
                            "  WHERE PARAM.CDPRFL = USU.CDPRFL " +
                            "   AND USU.CDPRFL = '" + (_codigo ?? "").Replace("'", "''") + "' " +
                            "   AND ((USU.IDSTAT = '1' AND (PARAM.IDPERF = '0' OR PARAM.IDPERF = '2')) OR ( PARAM.IDPERF = '1') OR ( PARAM.IDPERF = '3')) " +
                            "    ORDER BY USU.DSNOME ";

            return Persistencia.Conexao.Connection.SelectTable(strSQL);
        }


        /// <summary>
        /// 
        /// Método para criar a tabela
        /// 
        /// </summary>
        public static bool CreateTable()
        {
            Ldx_EngineTable tb = new Ldx_EngineTable(Persistencia.Conexao.Connection, "TMVSPERFIL");

            tb.AddField(new Ldx_Field("CDPRFL", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));
            tb.AddField(new Ldx_Field("DSPRFL", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));

            // The table object is disposed on both branches and the upgrade result is returned as
            // is.
            if (tb.OpenUpgradeTable())
            {
                tb.Dispose();
                return true;
            }
            else
            {
                tb.Dispose();
                return false;
            }
        }

        #endregion
    }
}
