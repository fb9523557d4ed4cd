/*
 * Maps rows of TMVSESTATISTICA onto private fields through MappingTable. Each property setter
 * stores its value and sets IncField on the matching mapping entry, so the entry is flagged before
 * Insert or Load from ModelBase. GeraEstatisticaDescarga fills a new instance from the current
 * team's counts for the visit day. It then derives the service index, takes the key from a
 * generator and inserts the row. The parameterless Descarregar runs that step and exports the
 * table only if the insert succeeded. CriaTabela defines the schema whose column names the
 * constructor's AddField calls refer to.
 */
using Persistencia;
using System;
using System.Landix;

namespace Modelo
{
    public class MD_EstatisticaEquipe : ModelBase
    {
        private int _codIncremental;
        private string _codEquipe = "0";
        private DateTime _dataVisita;
        private int _qtdClientesDia;
        private int _qtdPedidosDia;
        private int _qtdClientesNaoCompraram;
        private decimal _indiceAtendimento;
        private string _idfStatus = "0";

        /// <summary>
        /// Every setter finds its mapping entry by the attribute name string. That string must
        /// equal one given to AddField, or Find returns null and setting IncField throws.
        /// </summary>
        public int CodIncremental
        {
            get { return this._codIncremental; }
            set
            {
                this._codIncremental = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codIncremental").IncField = true;
            }
        }
        public string CodEquipe
        {
            get { return this._codEquipe; }
            set
            {
                this._codEquipe = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }
        public DateTime DataVisita
        {
            get { return this._dataVisita; }
            set
            {
                this._dataVisita = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_dataVisita").IncField = true;
            }
        }
        public int QtdClientesDia
        {
            get { return this._qtdClientesDia; }
            set
            {
                this._qtdClientesDia = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdClientesDia").IncField = true;
            }
        }
        public int QtdPedidosDia
        {
            get { return this._qtdPedidosDia; }
            set
            {
                this._qtdPedidosDia = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdPedidosDia").IncField = true;
            }
        }
        public int QtdClientesNaoCompraram
        {
            get { return this._qtdClientesNaoCompraram; }
            set
            {
                this._qtdClientesNaoCompraram = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_qtdClientesNaoCompraram").IncField = true;
            }
        }
        public decimal IndiceAtendimento
        {
            get { return this._indiceAtendimento; }
            set
            {
                this._indiceAtendimento = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_indiceAtendimento").IncField = true;
            }
        }
        public string IdfStatus
        {
            get { return this._idfStatus; }
            set
            {
                this._idfStatus = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfStatus").IncField = true;
            }
        }

        public MD_EstatisticaEquipe()
            : base(Conexao.Connection)
        {
            // The column names here must match those created in CriaTabela. Only CDINC receives
            // true as the third AddField argument.
            this.MappingTable = new MappingTable("TMVSESTATISTICA");
            this.MappingTable.AddField("CDINC", "_codIncremental", true, true);
            this.MappingTable.AddField("CDEQP", "_codEquipe", false, true);
            this.MappingTable.AddField("DTVIS", "_dataVisita", false, true);
            this.MappingTable.AddField("QTDCL", "_qtdClientesDia", false, true);
            this.MappingTable.AddField("QTDPED", "_qtdPedidosDia", false, true);
            this.MappingTable.AddField("QTDCNV", "_qtdClientesNaoCompraram", false, true);
            this.MappingTable.AddField("INATEN", "_indiceAtendimento", false, true);
            this.MappingTable.AddField("IDSTS", "_idfStatus", false, true);
        }

        public MD_EstatisticaEquipe(int codIncremental)
            : this()
        {
            // The key is set through the property, which flags CDINC, and only then is Load called
            // to fill the other fields.
            this.CodIncremental = codIncremental;
            this.Load();
        }

        public static bool GeraEstatisticaDescarga()
        {
            MD_EstatisticaEquipe estatistica = new MD_EstatisticaEquipe();
            estatistica.CodEquipe = MDN_GlobalVars.Usuario.Equipe.Codigo;
            estatistica.DataVisita = MD_GlobalVars.DataDiaVisita;
            estatistica.QtdClientesDia = (int)MDN_GlobalVars.Usuario.Equipe.QuantidadeClientesDiaVisita();
            estatistica.QtdClientesNaoCompraram = (int)MDN_GlobalVars.Usuario.Equipe.QuantidadeClientesDiaVisitaNaoCompraram();
            estatistica.QtdPedidosDia = MDN_GlobalVars.Usuario.Equipe.QuantidadePedidoDescarga(true, false);

            if (MDN_GlobalVars.ParametrosGlobais.IdfModoArredondamento == EN_ModoArredondamento.TODOS_CALCULOS)
            {
                estatistica.IndiceAtendimento = estatistica.QtdClientesDia == 0 ? 100 : new Ldx_Object((decimal)estatistica.QtdPedidosDia / (decimal)estatistica.QtdClientesDia * 100).DecimalFormat(MDN_GlobalVars.ParametrosGlobais.NumCasasDecimais).AsDecimal;
            }
            else
            {
                estatistica.IndiceAtendimento = estatistica.QtdClientesDia == 0 ? 100 : (decimal)estatistica.QtdPedidosDia / (decimal)estatistica.QtdClientesDia * 100;
            }

            // The key is taken from the INC_TMVSESTATISTICA generator just before the insert.
            estatistica.CodIncremental = new MDN_Generator(EN_Generator.INC_TMVSESTATISTICA.ToString()).NextVal();

            return estatistica.Insert() > 0;
        }

        public static bool Descarregar()
        {
            // Every call inserts a new statistics row before exporting. A failed insert skips the
            // export and returns false.
            if (GeraEstatisticaDescarga())
            {
                Ldx_PckEd engine = new Ldx_PckEd(Conexao.Connection);

                return engine.ExpAnexarTabela("TMVSESTATISTICA");
            }
            else return false;
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // The empty filter exports every row in the table, and no new statistics row is
            // generated first.
            return descarga.Export_Attach_Table("TMVSESTATISTICA", "", "LDXED");
        }

        public static bool RemoveALL()
        {
            // The check is >= 0, so deleting from an already empty table still returns true.
            return Conexao.Connection.Execute("DELETE FROM TMVSESTATISTICA") >= 0;            
        }

        public static bool CriaTabela(out string nome_tabela)
        {
            // The out parameter is assigned inside the constructor argument, so callers receive
            // the table name even when the upgrade fails.
            Ldx_EngineTable table = new Ldx_EngineTable(Conexao.Connection, nome_tabela = "TMVSESTATISTICA");

            table.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 0, 0, true, "0", true, false));
            table.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("DTVIS", Ldx_Enum.DataTypes.DateTime, 0, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("QTDCL", Ldx_Enum.DataTypes.Integer, 0, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("QTDPED", Ldx_Enum.DataTypes.Integer, 0, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("QTDCNV", Ldx_Enum.DataTypes.Integer, 0, 0, true, "0", false, false));
            table.AddField(new Ldx_Field("INATEN", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            table.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));

            if (!table.OpenUpgradeTable())
            {
                table.Dispose();
                return false;
            }

            table.Dispose();
            return true;
        }
    }
}
