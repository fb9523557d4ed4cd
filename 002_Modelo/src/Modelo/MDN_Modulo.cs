/*
 * Maps system modules in table TMVSMOD: code CDMODL, description, technical description, flag
 * IDMWPD and log flag IDLOG. The constructors that take a code or an EN_Modulos value set Codigo
 * and then call Load. That order needs the mapping to exist first, which the chained parameterless
 * constructor provides. Each setter stores its value and sets IncField on the matching mapped
 * field. Instance methods query help entries in TMVSHELP for the current code, and the static
 * ListaModulos returns the module list, optionally with a generic entry.
 */
using System;
using System.Data;
using System.Landix;
using System.Linq;
using Persistencia;

namespace Modelo
{
    /// <summary>
    /// 
    /// Classe para módulos do sistema
    /// (TMVSMOD)
    /// 
    /// </summary>
    public class MDN_Modulo : ModelBase
    {
        #region Atributos
        /// <summary>
        /// These names are referenced as strings by the mapping and the property setters, so they
        /// must match the second AddField argument exactly.
        /// </summary>
        string _codigo;
        string _descricao;
        string _descricao_tecnica;
        string _idf_MW_SSM;
        string _idf_log;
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

        public string DescricaoTecnica
        {
            get { return _descricao_tecnica; }
            set
            {
                _descricao_tecnica = value;
                MappingTable.Fields.Find(p => p.Atributo == "_descricao_tecnica").IncField = true;

            }
        }

        public string IdfMWSSM
        {
            get { return _idf_MW_SSM; }
            set
            {
                _idf_MW_SSM = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idf_MW_SSM").IncField = true;

            }
        }

        public bool IdfLog
        {
            // Only the string "1" reads as true; "0", null or any other stored value reads as
            // false.
            get { return _idf_log == "1"; }
            set
            {
                // Stored as "1" or "0" in the one-character IDLOG column.
                _idf_log = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idf_log").IncField = true;

            }
        }
        #endregion

        #region Construtores
        public MDN_Modulo()
            : base(Persistencia.Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSMOD");
            MappingTable.AddField("CDMODL", "_codigo", true, true);
            MappingTable.AddField("DSMODL", "_descricao", false, false);
            MappingTable.AddField("DSTECN", "_descricao_tecnica", false, false);
            MappingTable.AddField("IDMWPD", "_idf_MW_SSM", false, false);
            MappingTable.AddField("IDLOG", "_idf_log", false, false);
        }

        public MDN_Modulo(string codigo)
            : this()
        {
            this.Codigo = codigo;

            Load();
        }

        public MDN_Modulo(EN_Modulos modulo)
            : this()
        {
            // The enum's numeric value becomes the code, e.g. a member with value 3 gives Codigo
            // "3".
            this.Codigo = ((int)modulo).ToString();

            Load();
        }

        #endregion

        #region Metodos estaticos
        /// <summary>
        /// 
        /// Método para criação da tabela 
        /// 
        /// </summary>
        public static bool CriaTabela()
        {

            Ldx_EngineTable tabela = new Ldx_EngineTable(Persistencia.Conexao.Connection, "TMVSMOD");

            tabela.AddField(new Ldx_Field("CDMODL", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
            tabela.AddField(new Ldx_Field("DSMODL", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("DSTECN", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            tabela.AddField(new Ldx_Field("IDMWPD", Ldx_Enum.DataTypes.String, 1, 0, false, "P", false, false));
            tabela.AddField(new Ldx_Field("IDLOG", Ldx_Enum.DataTypes.String, 1, 0, false, "0", false, false));

            // The engine table is disposed on both branches before the result is returned.
            if (tabela.OpenUpgradeTable())
            {
                tabela.Dispose();
                return true;
            }
            else
            {
                tabela.Dispose();
                return false;
            }

        }

        #endregion

        #region Metodos particulares
        /// <summary>
        /// Usado na classe MDN_Modulo. Metodo para verificar se existe Help do modulo selecionado
        /// </summary>
        public bool ExisteHelp()
        {
            // A null code is treated as empty and single quotes are doubled, so the value stays
            // inside the SQL string literal.
            string strSQL = "SELECT CDMODL " +
                            "FROM TMVSHELP " +
                            "WHERE CDMODL = '" + (this._codigo ?? "").Replace("'", "''") + "'";

            // Returns the boolean given by Connection.Select for this query of help rows matching
            // the current module code.
            return Persistencia.Conexao.Connection.Select(strSQL);
        }

        /// <summary>
        /// Usado na classe MDN_Modulo. Metodo para selecionar um Help do modulo selecionado
        /// </summary>
        public Ldx_DbDataTable SelecionaHelp()
        {
            string strSQL = "SELECT CDMODL, DSNOME, CDFILE " +
                            "FROM TMVSHELP " +
                            "WHERE CDMODL = '" + (this._codigo ?? "").Replace("'", "''") + "' " +
                            "ORDER BY DSNOME";

            return Persistencia.Conexao.Connection.SelectTable(strSQL, "TMVSHELP");
        }

        /// <summary>
        /// Método para selecionar a lista de módulos 
        /// </summary>
        public static Ldx_DbDataTable ListaModulos(Boolean cmpGenerico)
        {
            // Only modules whose IDMWPD is 'P' are listed.
            string strSQL = "SELECT " +
                            "  CDMODL, " +
                            "  DSMODL " +
                            "FROM " +
                            "  TMVSMOD " +
                            "WHERE " +
                            "  IDMWPD = 'P' ";

            if (cmpGenerico)
            {
                strSQL += "UNION " +
                          "SELECT '-1' as CDMODL, " +
                          "  ' <Todos>' as DSMODL " +
                          "FROM " +
                          "  TMVSMOD ";
            }

            // ORDER BY 2 sorts by the second column, DSMODL, across both parts of the UNION.
            strSQL += "ORDER BY 2";

            return Persistencia.Conexao.Connection.SelectTable(strSQL, "TMVSMOD");
        }
        #endregion
    }
}
