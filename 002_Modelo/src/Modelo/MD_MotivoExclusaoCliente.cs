/*
 * Maps a client-exclusion reason record in TMVSMECL, holding client, team and reason as plain
 * string codes rather than loaded objects. Each setter flags its mapped field by the attribute
 * name registered in the constructor, and the int constructor sets the key through its property
 * before Load. Rows with IDSTS '0' are pending: ExisteDescarga tests for them and the Descarregar
 * overloads export them. RemoveALL empties the table, and CriaTabela creates or upgrades it with
 * the mapping's columns.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_MotivoExclusaoCliente : ModelBase
    {
        #region ATRIBUTOS

        /// <summary>
        /// Key mapped to CDINC, the only field registered with the key flag.
        /// </summary>
        private int _codIncremental;
        private string _codCliente = "0";
        private string _codEquipe = "0";
        private string _codMotivo = "0";
        /// <summary>
        /// Has no initializer, so a new record holds DateTime.MinValue until DataMotivo is set,
        /// whereas the other survey models start at DateTime.Now.
        /// </summary>
        private DateTime _dataMotivo;
        /// <summary>
        /// IDSTS value; "0" marks the row as pending export for ExisteDescarga and Descarregar.
        /// </summary>
        private string _idfStatus = "0";
        #endregion

        #region PROPRIEDADES

        public int CodIncremental
        {
            get { return _codIncremental; }
            set
            {
                _codIncremental = value;
                // Flags the CDINC key field. Any change here changes what
                // Load and save receive.
                MappingTable.Fields.Find(p => p.Atributo == "_codIncremental").IncField = true;
            }
        }
        public string CodCliente
        {
            get { return _codCliente; }
            set
            {
                _codCliente = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
        }
        public string CodEquipe
        {
            get { return _codEquipe; }
            set
            {
                _codEquipe = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }
        public string CodMotivo
        {
            get { return _codMotivo; }
            set
            {
                _codMotivo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codMotivo").IncField = true;
            }
        }
        public DateTime DataMotivo
        {
            get { return _dataMotivo; }
            set
            {
                _dataMotivo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataMotivo").IncField = true;
            }
        }
        public string IdfStatus
        {
            get { return _idfStatus; }
            set
            {
                _idfStatus = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfStatus").IncField = true;
            }
        }
        #endregion

        #region CONSTRUTORES

        /// <summary>
        /// All six columns are registered with the fourth argument true, matching the fifth
        /// Ldx_Field argument true for every column in CriaTabela.
        /// </summary>
        public MD_MotivoExclusaoCliente()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVSMECL");

            MappingTable.AddField("CDINC", "_codIncremental", true, true);
            MappingTable.AddField("CDCL", "_codCliente", false, true);
            MappingTable.AddField("CDEQP", "_codEquipe", false, true);
            MappingTable.AddField("CDMOT", "_codMotivo", false, true);
            MappingTable.AddField("DTMEXC", "_dataMotivo", false, true);
            MappingTable.AddField("IDSTS", "_idfStatus", false, true);
        }

        /// <summary>
        /// Construtor que carrega o objeto pelo codigo
        /// </summary>
        /// <param name="codincremental">Chave primária</param>
        public MD_MotivoExclusaoCliente(int codincremental)
            : this()
        {
            // Uses the property so CDINC is flagged before Load runs.
            CodIncremental = codincremental;
            Load();
        }
        #endregion
        /// <summary>
        /// Se tiver registros pendentes de descarga, retorna true
        /// </summary>
        public static bool ExisteDescarga()
        {
            // True when at least one row still has IDSTS '0'.
            return Conexao.Connection.Select("SELECT CDCL FROM TMVSMECL WHERE IDSTS = '0'");
        }

        /// <summary>
        /// Envia para PDA somente os registros não exportados
        /// </summary>
        public static bool Descarregar()
        {
            Ldx_PckEd pck = new Ldx_PckEd(Conexao.Connection);
            return pck.ExpAnexarTabela("TMVSMECL", "WHERE IDSTS = '0'");
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            return descarga.Export_Attach_Table("TMVSMECL", "WHERE IDSTS = '0'", "LDXED");
        }

        public static bool RemoveALL()
        {
            // Deletes every row regardless of IDSTS, including rows still pending export. Because
            // the test is >= 0, an empty table returns true.
            return Conexao.Connection.Execute("DELETE FROM TMVSMECL") >= 0;
        }

        public static bool CriaTabela(out string nome_tabela)
        {
            // nome_tabela is set inside the constructor call, so the caller gets "TMVSMECL" even
            // when the upgrade fails.
            Ldx_EngineTable et = new Ldx_EngineTable(Conexao.Connection, nome_tabela =  "TMVSMECL");

            et.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", true, false));
            et.AddField(new Ldx_Field("CDCL", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("CDMOT", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("DTMEXC", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));

            // The engine table is disposed on both paths; false only when OpenUpgradeTable fails.
            if (!et.OpenUpgradeTable())
            {
                et.Dispose();
                return false;
            }
            et.Dispose();

            return true;
        }
    }

}
