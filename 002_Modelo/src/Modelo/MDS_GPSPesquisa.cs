using Persistencia;
using System.Landix;
using System;
namespace Modelo
{
    /// <summary>
    /// Model da tabela TPGPSPESQ, extende a classe ModelBase
    /// </summary>
    public class MDS_GPSPesquisa : ModelBase
    {
        /// <summary>
        /// Campo CDPESQ - CHAR(36)
        /// </summary>
        public string CodigoPesq
        {
            get { return _codigoPesq; }

            set
            {
                _codigoPesq = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigoPesq").IncField = true;
            }

        }
        /// <summary>
        /// Campo CDAMOS - CHAR(36)
        /// </summary>
        public string CodigoAmostra
        {
            get { return _codigoAmos; }
            set
            {
                _codigoAmos = value;
                MappingTable.Fields.Find(p => p.Atributo == "_codigoAmos").IncField = true;
            }

        }
        /// <summary>
        /// Campo VLLAT - FLOAT
        /// </summary>
        public decimal Latitude
        {
            get { return _latitude; }

            set
            {
                _latitude = value;
                MappingTable.Fields.Find(p => p.Atributo == "_latitude").IncField = true;
            }

        }
        /// <summary>
        /// Campo VLLONG - FLOAT
        /// </summary>
        public decimal Longitude
        {
            get { return _longitude; }

            set
            {
                _longitude = value;
                MappingTable.Fields.Find(p => p.Atributo == "_longitude").IncField = true;
            }

        }

        /// <summary>
        /// Campo DTCGPS - DATE
        /// </summary>
        public DateTime DataRegistro
        {
            get { return _dataRegistro; }

            set
            {
                _dataRegistro = value;
                MappingTable.Fields.Find(p => p.Atributo == "_dataRegistro").IncField = true;
            }

        }
        /// <summary>
        /// Campo IDSTS - CHAR(1)
        /// </summary>
        public bool IdfTransmitido
        {
            get { return _idfTransmitido == "1"; }

            set
            {
                _idfTransmitido = value ? "1" : "0";
                MappingTable.Fields.Find(p => p.Atributo == "_idfTransmitido").IncField = true;
            }

        }


        string _codigoPesq = "";
        string _codigoAmos = "";
        decimal _latitude = 0;
        decimal _longitude = 0;
        /// <summary>
        /// The default timestamp is taken when the object is built, not when it is saved.
        /// </summary>
        DateTime _dataRegistro = DateTime.Now;
        string _idfTransmitido = "0";

        #region Construtor
        /// <summary>
        /// Construtor básico para o Model TPGPSPESQ
        /// </summary>
        public MDS_GPSPesquisa() :
            base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TPGPSPESQ");
            // Survey and sample codes together form the key; both are 36-character strings.
            MappingTable.AddField("CDPESQ", "_codigoPesq", true, true);
            MappingTable.AddField("CDAMOS", "_codigoAmos", true, true);
            MappingTable.AddField("VLLAT", "_latitude", false, false);
            MappingTable.AddField("VLLONG", "_longitude", false, false);
            MappingTable.AddField("DTCGPS", "_dataRegistro", false, true);
            MappingTable.AddField("IDSTS", "_idfTransmitido", false, true);
        }
        /// <summary>
        /// Construtor básico para o Model TPGPSPESQ com todos os parametros
        /// </summary>
        public MDS_GPSPesquisa(String codigoPesq, String codigoAmos) : this()
        {
            this.CodigoPesq = codigoPesq;
            this.CodigoAmostra = codigoAmos;
            Load();
        }
        #endregion
        /// <summary>
        /// Verifica se existe algum GPS de pesquisa que ainda não Sincronizado
        /// </summary>
        /// <returns></returns>
        public static bool ExisteDescarga()
        {
            bool retorno = false;
            using (
            Ldx_DbDataTable dt =
                    Conexao.Connection.SelectTable("SELECT COUNT(1) AS TOTAL FROM TPGPSPESQ WHERE IDSTS = '0'"))
            {
                // Rows with IDSTS '0' are the ones not yet transmitted; any count above zero means
                // data is pending.
                retorno = dt.FieldByName("TOTAL").AsInteger > 0;
            }
            return retorno;
        }
        /// <summary>
        /// Remove todos os registro de GPS de pesquisa
        /// </summary>
        /// <returns></returns>
        public static bool RemoveAll()
        {
            // Deletes every GPS row, transmitted or not; an empty table still returns true.
            return Conexao.Connection.Execute("DELETE FROM TPGPSPESQ") >= 0;
        }
        /// <summary>
        /// Exporta a tabela de GPS de pesquisa para a descarga
        /// </summary>
        /// <param name="descarga"></param>
        /// <returns></returns>
        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // The empty filter exports the whole table, not only untransmitted rows.
            return descarga.Export_Attach_Table("TPGPSPESQ", "", "LDXED");
        }
        /// <summary>
        /// Cria a tabela de GPS de pesquisa atribuindo o nome da tabela
        /// </summary>
        /// <param name="nomeTabela"></param>
        /// <returns></returns>
        public static bool CriaTabela(out string nomeTabela)
        {
            // The out parameter is assigned inline, so the caller receives the table name even
            // when creation fails.
            Ldx_EngineTable engtb = new Ldx_EngineTable(Conexao.Connection, nomeTabela = "TPGPSPESQ");
            engtb.AddField(new Ldx_Field("CDPESQ", Ldx_Enum.DataTypes.String, 36, 0, true, "", true, false));
            engtb.AddField(new Ldx_Field("CDAMOS", Ldx_Enum.DataTypes.String, 36, 0, true, "", true, false));
            // Latitude and longitude are stored with 15 digits and 4 decimals, so finer coordinate
            // precision is lost on save.
            engtb.AddField(new Ldx_Field("VLLAT", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            engtb.AddField(new Ldx_Field("VLLONG", Ldx_Enum.DataTypes.Decimal, 15, 4, false, "0", false, false));
            engtb.AddField(new Ldx_Field("DTCGPS", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            engtb.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            // The engine is disposed on both paths; a false return means the table could not be
            // opened or upgraded.
            if(!engtb.OpenUpgradeTable()){ engtb.Dispose(); return false;}
            engtb.Dispose();
         return true; }   
    }
}
