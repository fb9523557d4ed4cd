/*
 * Maps a no-sale reason record in TMVSMNVCL for a client, team and reason, with coordinates and an
 * observation. The Cliente, Equipe and Motivo getters build their object from the stored code on
 * first read and keep it, while the setters copy the object's code into the mapped field and flag
 * it. IDSTS is exposed as a bool. The static helpers test, export, mark or delete rows and create
 * the table. Rows stay pending with IDSTS '0' until UpdateStatusDescarregado sets every row to
 * '1'.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MD_MotivoNaoVenda : ModelBase
    {
        #region ATRIBUTOS

        private int _codigo;
        private string _codCliente = "0";
        private string _codEquipe = "0";
        private string _codMotivo = "0";
        /// <summary>
        /// Cached objects, not mapped; only the code fields are in the MappingTable.
        /// </summary>
        private MD_Cliente _cliente;
        private MD_Equipe _equipe;
        private MD_CadMotivoNaoVenda _motivo;
        private DateTime _dataMotivo = DateTime.Now;
        /// <summary>
        /// Stored as "1" or "0" but read and written through the bool IdfDescarregado property.
        /// </summary>
        private string _idfDescarregado = "0";
        private string _latitude = "";
        private string _longitude = "";
        private string _observacao = "";
        #endregion

        #region PROPRIEDADES

        public int Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }
        public MD_Cliente Cliente
        {
            get
            {
                // Em casos onde não tenha passado o código do cliente,
                // esse campo estaria nulo por isso um controle foi feito
                if (_cliente == null)
                {
                    // Built from whatever _codCliente holds at the first read, "0" if nothing set
                    // it. The object is cached, so a later change to _codCliente alone does not
                    // rebuild it.
                    _cliente = new MD_Cliente(_codCliente);
                }
                return _cliente;
            }
            set
            {
                _cliente = value;
                // value is dereferenced here, so null throws. The new object also replaces any one
                // the getter cached.
                _codCliente = _cliente.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
        }
        public MD_Equipe Equipe
        {
            get
            {
                // Em casos onde não tenha passado o código da equipe,
                // esse campo estaria nulo por isso um controle foi feito
                if (_equipe == null)
                {
                    _equipe = new MD_Equipe(_codEquipe);
                }

                return _equipe;
            }
            set
            {
                _equipe = value;
                _codEquipe = _equipe.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }
        public MD_CadMotivoNaoVenda Motivo
        {
            get
            {
                if (_motivo == null)
                {
                    // Same lazy pattern as Cliente, built from _codMotivo on the first read.
                    _motivo = new MD_CadMotivoNaoVenda(_codMotivo);
                }
                return _motivo;
            }
            set
            {
                _motivo = value;
                _codMotivo = _motivo.Codigo;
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
        public bool IdfDescarregado
        {
            // Any stored value other than "1" reads as false.
            get { return (_idfDescarregado == "1"); }
            set
            {
                // Normalizes to "1" or "0"; "0" is the value ExisteDescarga and Descarregar
                // select.
                _idfDescarregado = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfDescarregado").IncField = true;
            }
        }
        public String Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
                MappingTable.Fields.Find(p => p.Atributo == "_latitude").IncField = true;
            }
        }

        public String Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
                MappingTable.Fields.Find(p => p.Atributo == "_longitude").IncField = true;
            }
        }

        public String Observacao
        {
            get { return _observacao; }
            set
            {
                _observacao = value;
                MappingTable.Fields.Find(p => p.Atributo == "_observacao").IncField = true;
            }
        }
        #endregion
        #region CONSTRUTORES

        public MD_MotivoNaoVenda()
            : base(Conexao.Connection)
        {
            // DSOBS, VLLAT and VLLONG are the only columns registered with the fourth argument
            // false.
            MappingTable = new MappingTable("TMVSMNVCL");

            MappingTable.AddField("CDINC", "_codigo", true, true);
            MappingTable.AddField("CDCL", "_codCliente", false, true);
            MappingTable.AddField("CDEQP", "_codEquipe", false, true);
            MappingTable.AddField("CDMOT", "_codMotivo", false, true);
            MappingTable.AddField("DTMNV", "_dataMotivo", false, true);
            MappingTable.AddField("IDSTS", "_idfDescarregado", false, true);
            MappingTable.AddField("VLLAT", "_latitude", false, false);
            MappingTable.AddField("VLLONG", "_longitude", false, false);
            MappingTable.AddField("DSOBS", "_observacao", false, false);
        }

        /// <summary>
        /// Construtor que carrega o objeto pelo codigo
        /// </summary>
        /// <param name="codigo">Chave primária</param>
        public MD_MotivoNaoVenda(int codigo)
            : this()
        {
            // Writes the field directly, so unlike MD_MotivoExclusaoCliente's int constructor,
            // CDINC is not flagged before Load.
            _codigo = codigo;
            Load();
        }
        /// <summary>
        /// Construtor que carrega o objeto pelo cliente
        /// </summary>
        /// <param name="cliente">Cliente em questão</param>
        public MD_MotivoNaoVenda(MD_Cliente cliente)
            : this()
        {
            // Uses the setter so _codCliente is filled and flagged before LoadSemChave; a null
            // client throws.
            Cliente = cliente;
            LoadSemChave();
        }
        #endregion


        /// <summary>
        /// Se tiver registros pendentes de descarga, retorna true
        /// </summary>
        public static bool ExisteDescarga()
        {
            // True when at least one row still has IDSTS '0'.
            return Conexao.Connection.Select("SELECT CDCL FROM TMVSMNVCL WHERE IDSTS = '0'");
        }
        /// <summary>
        /// Envia para PDA somente os registros não exportados
        /// </summary>
        public static bool Descarregar()
        {
            Ldx_PckEd pck = new Ldx_PckEd(Conexao.Connection);
            // Exports only rows still marked '0'; it does not change their status itself.
            return pck.ExpAnexarTabela("TMVSMNVCL", "WHERE IDSTS = '0'");
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            return descarga.Export_Attach_Table("TMVSMNVCL", "WHERE IDSTS = '0'", "LDXED");
        }

        public static bool RemoveALL()
        {
            return Conexao.Connection.Execute("DELETE FROM TMVSMNVCL") >= 0;
        }

        public static bool UpdateStatusDescarregado()
        {
            // There is no WHERE, so every row, exported or not, is set to '1'. Afterwards
            // ExisteDescarga returns false and Descarregar selects no rows. Returns true even on
            // an empty table.
            string sql = " UPDATE TMVSMNVCL "
                       + " SET IDSTS = '1' ";

            return Conexao.Connection.Execute(sql) >= 0;
        }


        public static bool CriaTabela(out string nomeTabela)
        {
            // nomeTabela is assigned inside the constructor call, so the caller receives
            // "TMVSMNVCL" whatever the outcome.
            Ldx_EngineTable et = new Ldx_EngineTable(Conexao.Connection, nomeTabela =  "TMVSMNVCL");
            et.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", true, false));
            et.AddField(new Ldx_Field("CDCL", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("CDMOT", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("DTMNV", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("VLLAT", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            et.AddField(new Ldx_Field("VLLONG", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            // DSOBS takes up to 128 characters. VLLAT, VLLONG and DSOBS alone have the fifth
            // argument false with default "", matching their mapping flags.
            et.AddField(new Ldx_Field("DSOBS", Ldx_Enum.DataTypes.String, 128, 0, false, "", false, false));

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
