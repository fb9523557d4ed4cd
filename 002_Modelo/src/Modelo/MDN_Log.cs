/*
 * Maps one row of table TMVSLOG, which holds an action log entry tied to a user and a module. Each
 * public setter stores its value and sets IncField on the MappingTable entry registered under that
 * field's name. The GravaLog methods fill a new code from the INC_TMVSLOG generator, the action, a
 * description and the current time, then insert the row. They do this only when the global log
 * parameter and the assigned module's IdfLog are both on. Static helpers create or upgrade the
 * table, export it, check for rows and delete all rows.
 */
using System;
using System.Landix;

using Persistencia;


namespace Modelo
{
	/// <summary>
	/// Column-to-field mapping is registered in the parameterless constructor, which the other
	/// constructors chain to before setting fields and calling Load.
	/// </summary>
	public class MDN_Log : ModelBase
	{
		private string			_codigo;
        private string          _cod_usuario;
		private MDN_Usuario		_usuario;
        private string          _cod_modulo;
        private MDN_Modulo      _modulo;
        private DateTime        _dat_log;
        private string          _acao;
        private string          _des_log;
        public string Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                // The attribute string must match the name given to AddField in the constructor,
                // or the lookup will not find the entry.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        /// <summary>
        /// The getter builds an MDN_Usuario from the stored code on first access. The setter reads
        /// value.Codigo, so it needs a non-null user.
        /// </summary>
        public MDN_Usuario Usuario
        {
            get
            {
                if (_usuario == null)
                    _usuario = new MDN_Usuario(this._cod_usuario);
                return _usuario;
            }
            set
            {
                _usuario = value;
                _cod_usuario = _usuario.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_cod_usuario").IncField = true;
            }
        }
        /// <summary>
        /// Works the same way as Usuario: the module is loaded lazily from _cod_modulo, and a
        /// non-null value is needed when setting.
        /// </summary>
        public MDN_Modulo Modulo
        {
            get
            {
                if (_modulo == null)
                    _modulo = new MDN_Modulo(this._cod_modulo);
                return _modulo;
            }
            set
            {
                _modulo = value;
                _cod_modulo = _modulo.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_cod_modulo").IncField = true;
            }
        }
        public DateTime DatLog
        {
            get
            {
                return _dat_log;
            }
            set
            {
                _dat_log = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dat_log").IncField = true;
            }
        }
        /// <summary>
        /// Write-only; stores the enum member name as text in the DSACAO column.
        /// </summary>
        public ENN_AcaoDireito Acao
        {
            set
            {
                this._acao = value.ToString();
                MappingTable.Fields.Find(p => p.Atributo == "_acao").IncField = true;
            }
        }
        public string DesLog
        {
            get
            {
                return _des_log;
            }
            set
            {
                _des_log = value;
                MappingTable.Fields.Find(p => p.Atributo == "_des_log").IncField = true;
            }
        }

        /// <summary>
        /// Reads the _modulo field directly, not the lazy Modulo property. It is false unless a
        /// module object was assigned, as the (modulo, usuario) constructor does.
        /// </summary>
        private bool GeraLogMod
        {
            get
            {
                if (_modulo == null)
                    return false;
                else
                    return _modulo.IdfLog;
            }
        }
        private bool GeraLog
        {
            get
            {
                return MDN_GlobalVars.ParametrosGlobais.GeraLog;
            }
        }

		
		
		public MDN_Log() : base(Persistencia.Conexao.Connection)
		{
			MappingTable	        = new MappingTable("TMVSLOG");
			MappingTable.AddField   ("CDRGLG", "_codigo"    , true,  true);
			MappingTable.AddField   ("CDUSU",  "_cod_usuario", false, true);
			MappingTable.AddField   ("CDMODL", "_cod_modulo", false, true);
            MappingTable.AddField   ("DTHRLG", "_dat_log"   , false, true);
			MappingTable.AddField   ("DSACAO", "_acao"      , false, false);
			MappingTable.AddField   ("DSMSLG", "_des_log"   , false, false);	
		}

		/// <summary>
		/// Codigo is set before Load, so the key field is already flagged when the row is loaded.
		/// </summary>
		public MDN_Log(string codigo) : this()
		{
            this.Codigo = codigo;
            Load();
		}

        public MDN_Log(MDN_Modulo modulo, MDN_Usuario usuario)
            : this()
        {
            this.Modulo = modulo;
            this.Usuario = usuario;
            Load();
        }

		#region Estaticos


        /// <summary>
        /// Declares the column layout for TMVSLOG: 25-character key and code columns, a date
        /// column, a 50-character action and a 256-character message. The engine table is disposed
        /// on both the success and failure paths.
        /// </summary>
        public static bool CriaTabela()
        {
            Ldx_EngineTable table = new Ldx_EngineTable(Persistencia.Conexao.Connection, "TMVSLOG");
            table.AddField(new Ldx_Field("CDRGLG", Ldx_Enum.DataTypes.String, 25, 0, true, "", true, false));
			table.AddField(new Ldx_Field("CDUSU", Ldx_Enum.DataTypes.String, 25, 0, true, "", false, false));
			table.AddField(new Ldx_Field("CDMODL", Ldx_Enum.DataTypes.String, 25, 0, true, "", false, false));
			table.AddField(new Ldx_Field("DTHRLG", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
			table.AddField(new Ldx_Field("DSACAO", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
			table.AddField(new Ldx_Field("DSMSLG", Ldx_Enum.DataTypes.String, 256, 0, false, "", false, false));
            if (!table.OpenUpgradeTable())
            {
                table.Dispose();
                return false;
            }

            table.Dispose();
            return true;
        }

        public static bool Descarregar()
        {
            Ldx_PckEd export = new Ldx_PckEd(Persistencia.Conexao.Connection);
            return export.ExpAnexarTabela("TMVSLOG");
        }

        /// <summary>
        /// Attaches the table to an export package the caller already holds, instead of creating a
        /// new Ldx_PckEd.
        /// </summary>
        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            return descarga.Export_Attach_Table("TMVSLOG", "", "LDXED");
        }
        
        /// <summary>
        /// Returns whatever Select reports for a query over the module column, which the name uses
        /// to tell whether there is data to export.
        /// </summary>
        public static bool ExisteDescarga()
        {
            string sCmd = " SELECT CDMODL FROM TMVSLOG";
            return Persistencia.Conexao.Connection.Select(sCmd);
        }
		
        /// <summary>
        /// The description reads this._usuario.Login directly, so a user must have been assigned.
        /// The checks return false before any insert when the load version differs or logging is
        /// off globally or for the module.
        /// </summary>
        public bool GravaLog(ENN_AcaoDireito acao)
        {
            if (MDN_GlobalVars.VersaoCargaDiferente)
                return false;

            if (!GeraLog)
                return false;

            if (!GeraLogMod)
                return false;

            // Takes a fresh code on every call, so one instance can insert several distinct rows.
            Codigo = new MDN_Generator(ENN_Generator.INC_TMVSLOG.ToString()).NextVal().ToString();
            this.Acao = acao;
            DesLog = "DATA:[" + DateTime.Now.Date.ToString(Ldx_System.DateFormat) + "], HORA:[" + DateTime.Now.ToString(Ldx_System.TimeFormat) + "], USUARIO:[" + this._usuario.Login + "]";
            DatLog = DateTime.Now;
            // Counts as success only when Insert reports at least one row.
            return Insert() > 0;
        }
        
        /// <summary>
        /// Same gating as the first overload, but the caller's message is stored verbatim as the
        /// description.
        /// </summary>
        public bool GravaLog(ENN_AcaoDireito acao, string mensagemlog)
        {

            if (MDN_GlobalVars.VersaoCargaDiferente)
                return false;

            if (!GeraLog)
                return false;

            if (!GeraLogMod)
                return false;

            Codigo = new MDN_Generator(ENN_Generator.INC_TMVSLOG.ToString()).NextVal().ToString();
            this.Acao = acao;
            DesLog = mensagemlog;
            DatLog = DateTime.Now;
            return Insert() > 0;
        }
		
        /// <summary>
        /// Unlike the two GravaLog overloads, this one does not check VersaoCargaDiferente. It
        /// appends the complement after the standard date, time and user text.
        /// </summary>
        public bool GravaLogComplementar(ENN_AcaoDireito acao, string complemento)
        {
            if (!GeraLog)
                return false;

            if (!GeraLogMod)
                return false;

            Codigo = new MDN_Generator(ENN_Generator.INC_TMVSLOG.ToString()).NextVal().ToString();
            this.Acao = acao;
            DesLog = "DATA:[" + DateTime.Now.Date.ToString(Ldx_System.DateFormat) + "], HORA:[" + DateTime.Now.ToString(Ldx_System.TimeFormat) + "], USUARIO:[" + this._usuario.Login + "] " + complemento;
            DatLog = DateTime.Now;
            return Insert() > 0;
        }

        public static bool RemoveALL()
        {
            // Any non-negative result counts as success, so a table with no rows still returns
            // true.
            return Persistencia.Conexao.Connection.Execute("DELETE FROM TMVSLOG") >= 0;
        }
        #endregion

    }
}
