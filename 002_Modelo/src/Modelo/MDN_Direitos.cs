/*
 * Maps rows of table TMVSDIR, one per profile and module pair, that record which actions that
 * profile may perform in that module. Each right is stored as the text "X" when granted or an
 * empty string when not, and the bool properties convert in both directions. DireitosAcoes packs
 * the five rights into a bit mask (view 1, new 2, edit 4, delete 8, execute 16), which
 * PossuiDireito and PossuiDireitoMenu test against an ENN_AcaoDireito cast to int.
 * PossuiDireitoModulo loads the current user's row for a module and reports its view right.
 */
using System;
using Persistencia;

namespace Modelo
{

    /// <summary>
    /// Classe responsável pela permissão dos usuários  
    /// </summary>
    public class MDN_Direitos : ModelBase
    {
        #region CAMPOS DA TABELA

        private string _cod_perfil;
        private MDN_Perfil _perfil;
        private string _cod_modulo;
        private MDN_Modulo _modulo;
        /// <summary>
        /// Flags start as empty strings, so any right that is never set or loaded reads as false.
        /// </summary>
        private string _view = "";
        private string _new = "";
        private string _edit = "";
        private string _del = "";
        private string _exec = "";



        /// <summary>
        /// CAMPO DA BASE CDPRFL - CÓDIGO DO PERFIL
        /// </summary>
        public MDN_Perfil Perfil
        {
            // Lazy load: builds the profile from _cod_perfil on first read, which is null until a
            // profile is assigned or loaded.
            get {
                if (_perfil == null)
                    _perfil = new MDN_Perfil(_cod_perfil);
                return _perfil; 
            }
            set 
            { 
                _perfil = value;
                // Copies the code into the mapped field; assigning null throws here.
                _cod_perfil = _perfil.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_cod_perfil").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE CDMODL - CÓDIGO DO MÓDULO
        /// </summary>
        public MDN_Modulo Modulo
        {
            get {
                if (_modulo == null)
                    _modulo = new MDN_Modulo(_cod_modulo);
                return _modulo; 
            }
            set 
            { 
                _modulo = value;
                _cod_modulo = _modulo.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_cod_modulo").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE IDVIEW - IDENTIFICADOR DE VISUALIZAÇÃO
        /// </summary>
        public bool View
        {
            // Only the exact text "X" is true; any other stored value, including lower-case "x",
            // reads as false.
            get { return _view == "X"; }
            set 
            {
                _view = value ? "X" : "";
                MappingTable.Fields.Find(p => p.Atributo == "_view").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE IDNEW - IDENTIFICADOR DE NOVO
        /// </summary>
        public bool New
        {
            get { return _new == "X"; }
            set 
            {
                _new = value ? "X" : "";
                MappingTable.Fields.Find(p => p.Atributo == "_new").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE IDEDIT - IDENTIFICADOR DE EDIÇÃO
        /// </summary>
        public bool Edit
        {
            get { return _edit == "X"; }
            set 
            {
                _edit = value ? "X" : "";
                MappingTable.Fields.Find(p => p.Atributo == "_edit").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE IDDEL - IDENTIFICADOR DE EXCLUSÃO
        /// </summary>
        public bool Del
        {
            get { return _del == "X"; }
            set 
            {
                _del = value ? "X" : "";
                MappingTable.Fields.Find(p => p.Atributo == "_del").IncField = true;
            }
        }
        /// <summary>
        /// CAMPO DA BASE IDEXEC - IDENTIFICADOR DE EXECUÇÃO
        /// </summary>
        public bool Exec
        {
            get { return _exec == "X"; }
            set 
            {
                _exec = value ? "X" : "";
                MappingTable.Fields.Find(p => p.Atributo == "_exec").IncField = true;
            }
        }
        #endregion
        /// <summary>
        /// Start Construtor
        /// </summary>
        public MDN_Direitos() : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVSDIR");
            this.MappingTable.AddField("CDPRFL", "_cod_perfil", true, true);
            this.MappingTable.AddField("CDMODL", "_cod_modulo", true, true);
            this.MappingTable.AddField("IDVIEW", "_view", false, false);
            this.MappingTable.AddField("IDNEW", "_new", false, false);
            this.MappingTable.AddField("IDEDIT", "_edit", false, false);
            this.MappingTable.AddField("IDDEL", "_del", false, false);
            this.MappingTable.AddField("IDEXEC", "_exec", false, false);
        }

        /// <summary>
        /// Overload create
        /// </summary>
        /// <param name="perfil">Perfil do direito</param>
        public MDN_Direitos(MDN_Perfil perfil) : this()
        {
            // Sets only the profile and does not load, so the rights stay at their defaults until
            // a module is set and Load is called.
            this.Perfil = perfil;
        }

        /// <summary>
        /// Overload create + load
        /// </summary>
        /// <param name="perfil">Perfil do direito</param>
        /// <param name="modulo">Modulo do direito</param>
        public MDN_Direitos(MDN_Perfil perfil, MDN_Modulo modulo) : this()
        {
            // Both codes are set before Load, so both mapped fields hold their values when the row
            // is read.
            this.Perfil = perfil;
            this.Modulo = modulo;
            this.Load();
        }

        public int DireitosAcoes()
        {
            // An empty instance, such as one with no matching row, yields 0, meaning no rights.
            int qtd = 0;

            if (this.IsEmpty)
                return qtd;

            // Example: view and edit granted gives 1 + 4 = 5.
            if(this._view == "X") qtd++;
            if(this._new == "X") qtd += 2;
            if(this._edit == "X") qtd += 4;
            if(this._del == "X") qtd += 8;
            if(this._exec == "X") qtd += 16;

            return qtd;
        }

        public bool PossuiDireito(ENN_AcaoDireito _acao)
        {
            // Every bit of the action must be present. With a mask of 5, an action value of 5
            // passes and a value of 3 fails; an action value of 0 always passes.
            return ((int)_acao & this.DireitosAcoes()) == (int)_acao;
        }

        public bool PossuiDireitoMenu(ENN_AcaoDireito _acao) {
            // Holding the new right (bit 2) grants every menu action, whatever its value.
            if ((2 & this.DireitosAcoes()) == 2)
                return true;            
            return ((int)_acao & this.DireitosAcoes()) == (int)_acao;
        }

        public static bool CreateTable()
        {
            // Every column is a string, and the rights columns are one character wide to hold "X"
            // or nothing; no index is created here.
            System.Landix.Ldx_EngineTable dbetabela = new System.Landix.Ldx_EngineTable(Persistencia.Conexao.Connection, "TMVSDIR");
            {
                dbetabela.AddField(new System.Landix.Ldx_Field("CDMODL", System.Landix.Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
                dbetabela.AddField(new System.Landix.Ldx_Field("CDPRFL", System.Landix.Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
                dbetabela.AddField(new System.Landix.Ldx_Field("IDDEL", System.Landix.Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));
                dbetabela.AddField(new System.Landix.Ldx_Field("IDEDIT", System.Landix.Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));
                dbetabela.AddField(new System.Landix.Ldx_Field("IDEXEC", System.Landix.Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));
                dbetabela.AddField(new System.Landix.Ldx_Field("IDNEW", System.Landix.Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));
                dbetabela.AddField(new System.Landix.Ldx_Field("IDVIEW", System.Landix.Ldx_Enum.DataTypes.String, 1, 0, false, "", false, false));
            }

            if (!dbetabela.OpenUpgradeTable())
            {
                dbetabela.Dispose();
                return false;
            }
            dbetabela.Dispose();

            return true;
        }


        public bool ValidaAcaoModulo(ENN_AcaoDireito tpacao)
        {
            // Same result as PossuiDireito for the given action.
            if(!this.PossuiDireito(tpacao))
                return false;

            return true;
        }

        public bool ValidaAcaoModulo()
        {
            // True when at least one of new, edit or delete is granted; view and execute are not
            // considered.
            if (this._new != "X" && this._edit != "X" && this._del != "X")
                return false;

            return true;
        }

        public static bool PossuiDireitoModulo(EN_Modulos idfModulo) { 
            // Each call builds a module and loads a row from the database, and needs
            // MDN_GlobalVars.Usuario and its Perfil to be set. Only the view flag is returned.
            MDN_Direitos direito = new MDN_Direitos(MDN_GlobalVars.Usuario.Perfil, new MDN_Modulo(idfModulo));
            return direito.View;
        }

    }
}
