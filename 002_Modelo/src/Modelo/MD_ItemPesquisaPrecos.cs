/*
 * Maps one price-survey entry of table TMVSCLPESQ, creates that table and exports its pending
 * rows. Each property setter flags its mapping entry through IncField, and the convenience
 * constructors assign client, item or derivation before calling LoadSemChave. IDSTS holds the
 * exported flag as "0" or "1", and ExisteDescarga and both Descarregar overloads pick the rows
 * still at "0". ValorPesquisadoProduto either sums survey values in the database or returns the
 * loaded value, depending on a global parameter. CriaTabela is the step
 * MD_Inicializacao.CriaTabelasFixas calls to create the table and its index.
 */
using Persistencia;
using System;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Classe que representa a Tabela TMVSCLPESQ
    /// </summary>
    public class MD_ItemPesquisaPrecos : ModelBase
    {
        private int _codigo;
        private string _codEquipe = "0";
        private string _codCliente = "0";
        private string _codItem = "0";
        private string _codDerivacaoItem = "0";
        /// <summary>
        /// Defaults to the moment the object is constructed, so an entry whose DataPesquisa is
        /// never set holds its creation time.
        /// </summary>
        private DateTime _dataPesquisa = DateTime.Now;
        private decimal _vlrItem;
        private decimal _vlrComp;
        private string _codMarcaItem = "0";
        private string _latitude = "";
        private string _longitude = "";
        /// <summary>
        /// Stored as text in IDSTS; IdfDescarregado converts it to and from bool.
        /// </summary>
        private string _idfDescarregado = "0";

        public int Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string CodEquipe
        {
            get { return _codEquipe; }
            set
            {
                _codEquipe = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }

        public string CodCliente
        {
            get { return _codCliente; }
            set
            {
                _codCliente = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }
        }

        public string CodItem
        {
            get { return _codItem; }
            set
            {
                _codItem = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_codItem").IncField = true;
            }
        }

        public string CodDerivacaoItem
        {
            get { return _codDerivacaoItem; }
            set
            {
                _codDerivacaoItem = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_codDerivacaoItem").IncField = true;
            }
        }

        public DateTime DataPesquisa
        {
            get { return _dataPesquisa; }
            set
            {
                _dataPesquisa = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_dataPesquisa").IncField = true;
            }
        }

        public decimal VlrItem
        {
            get { return _vlrItem; }
            set
            {
                _vlrItem = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_vlrItem").IncField = true;
            }
        }

        public decimal VlrComp
        {
            get { return _vlrComp; }
            set
            {
                _vlrComp = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_vlrComp").IncField = true;
            }
        }

        public string CodMarcaItem
        {
            get { return _codMarcaItem; }
            set
            {
                _codMarcaItem = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_codMarcaItem").IncField = true;
            }
        }

        public String Latitude
        {
            get { return _latitude; }
            set
            {
                _latitude = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_latitude").IncField = true;
            }
        }

        public String Longitude
        {
            get { return _longitude; }
            set
            {
                _longitude = value;
                base.MappingTable.Fields.Find(p => p.Atributo == "_longitude").IncField = true;
            }
        }

        public bool IdfDescarregado
        {
            // Only "1" reads as true; "0", empty or any other text reads as false. Setting false
            // writes "0", the value the export queries select.
            get { return (_idfDescarregado == "1"); }
            set 
            {
                _idfDescarregado = ((value) ? "1" : "0");
                base.MappingTable.Fields.Find(p => p.Atributo == "_idfDescarregado").IncField = true;
            }
        }

        public MD_ItemPesquisaPrecos()
            : base(Conexao.Connection)
        {
            base.MappingTable = new MappingTable("TMVSCLPESQ");
            // VLLAT and VLLONG are the only columns with false as the last argument, matching the
            // two columns CriaTabela declares with false in the fifth Ldx_Field argument and an
            // empty default.
            base.MappingTable.AddField("CDINC", "_codigo", true, true);
            base.MappingTable.AddField("CDEQP", "_codEquipe", false, true);
            base.MappingTable.AddField("CDCL", "_codCliente", false, true);
            base.MappingTable.AddField("CDITE", "_codItem", false, true);
            base.MappingTable.AddField("CDDRIT", "_codDerivacaoItem", false, true);
            base.MappingTable.AddField("DTPESQ", "_dataPesquisa", false, true);
            base.MappingTable.AddField("VLITE", "_vlrItem", false, true);
            base.MappingTable.AddField("IDSTS", "_idfDescarregado", false, true);
            base.MappingTable.AddField("VLCOMP", "_vlrComp", false, true);
            base.MappingTable.AddField("CDMARC", "_codMarcaItem", false, true);
            base.MappingTable.AddField("VLLAT", "_latitude", false, false);
            base.MappingTable.AddField("VLLONG", "_longitude", false, false);
        }

        public MD_ItemPesquisaPrecos(string codCliente) : this() 
        {
            // Only CodCliente is assigned, so it is the only field this constructor flags before
            // LoadSemChave runs.
            this.CodCliente = codCliente;
            base.LoadSemChave();
        }

        public MD_ItemPesquisaPrecos(string codCliente, string codProduto) : this()                   
        {
            this.CodCliente = codCliente;
            this.CodItem = codProduto;

            base.LoadSemChave();
        }

        /// <summary>
        /// Assigns client, item and derivation, flagging those three fields before LoadSemChave.
        /// </summary>
        public MD_ItemPesquisaPrecos(string codCliente, string codProduto, string codDerivacao) : this()
        {
            this.CodCliente = codCliente;
            this.CodItem = codProduto;
            this.CodDerivacaoItem = codDerivacao;

            base.LoadSemChave();
        }

        /// <summary>
        /// Doubles single quotes for the quoted SQL literals below, so A'B becomes A''B; null stays
        /// null and concatenates as ''.
        /// </summary>
        private static string EscapaTexto(string valor)
        {
            return (valor == null) ? valor : valor.Replace("'", "''");
        }

        public decimal ValorPesquisadoProduto()
        {
            decimal vlrRetorno;

            vlrRetorno = 0;

            // With derivations in use, the result sums VLITE over every row for this client and
            // item, across all derivations and brands; for example, rows of 10.50 and 4.25 give
            // 14.75. Without them, the value already loaded into VlrItem is returned and no query
            // runs.
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaDerivacao)
            {
                String sql = " SELECT SUM(VLITE) AS TOTAL " +
                             " FROM TMVSCLPESQ " + 
                             " WHERE CDCL   = '" + EscapaTexto(this.CodCliente) + "' " +
                             "   AND CDITE  = '" + EscapaTexto(this.CodItem) + "' ";

                Ldx_DbDataReader dr = Conexao.Connection.SelectReader(sql);

                if (!dr.IsEmpty)
                {
                    vlrRetorno = dr.FieldByName("TOTAL").AsDecimal;
                }

                // The reader is closed and disposed whether or not a row came back.
                dr.Close();
                dr.Dispose();
            }
            else
            {
                vlrRetorno = this.VlrItem;
            }

            return vlrRetorno;
        }

        public static bool ExisteDescarga()
        {
            // Uses the IDSTS = '0' filter, the same one both Descarregar overloads export.
            return Conexao.Connection.Select("SELECT CDINC FROM TMVSCLPESQ WHERE IDSTS = '0'");
        }

        public static bool Descarregar()
        {
            Ldx_PckEd pckDescarga;

            pckDescarga = new Ldx_PckEd(Conexao.Connection);

            // Builds its own Ldx_PckEd on the shared connection; the overload below appends to the
            // caller's MDN_LdxZFX instead, with the same filter.
            return pckDescarga.ExpAnexarTabela("TMVSCLPESQ", "WHERE IDSTS = '0'");
        }

		public static bool Descarregar(ref MDN_LdxZFX descarga)
		{
			return descarga.Export_Attach_Table("TMVSCLPESQ", "WHERE IDSTS = '0'", "LDXED");
		}

        public static bool RemoveALL()
        {
            string sql = "DELETE " +
                         "FROM TMVSCLPESQ";

            // Deletes every row whatever its IDSTS, and treats any non-negative result from
            // Execute as success.
            return (Conexao.Connection.Execute(sql) >= 0);
        }

        public static bool CriaTabela(out String nomeTabela)
        {
            // nomeTabela is assigned inside the argument, so the caller sees TMVSCLPESQ even if
            // OpenUpgradeTable fails.
            Ldx_EngineTable eg = new Ldx_EngineTable(Conexao.Connection, nomeTabela = "TMVSCLPESQ");

            eg.AddField(new Ldx_Field("CDINC", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", true, false));
            eg.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            eg.AddField(new Ldx_Field("CDCL", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            eg.AddField(new Ldx_Field("CDITE", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            eg.AddField(new Ldx_Field("CDDRIT", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            eg.AddField(new Ldx_Field("DTPESQ", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            eg.AddField(new Ldx_Field("VLITE", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            eg.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            eg.AddField(new Ldx_Field("CDMARC", Ldx_Enum.DataTypes.String, 25, 0, true, "0", false, false));
            eg.AddField(new Ldx_Field("VLCOMP", Ldx_Enum.DataTypes.Decimal, 15, 4, true, "0", false, false));
            eg.AddField(new Ldx_Field("VLLAT", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            eg.AddField(new Ldx_Field("VLLONG", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));

            // eg is disposed on both paths, before returning or moving on to the index step.
            if (!eg.OpenUpgradeTable())
            {
                eg.Dispose();
                return false;
            }

            eg.Dispose();

            // The index leads with CDCL and CDITE, the two columns ValorPesquisadoProduto filters
            // on.
            string sql = " CREATE INDEX IF NOT EXISTS IDX_TMVSCLPESQ_CDCLCDITECDDRITCDMARC" +
                         " ON TMVSCLPESQ (CDCL, CDITE, CDDRIT, CDMARC)";

            // IF NOT EXISTS and the ExistIndex check both guard against re-creation; once the
            // table step has succeeded, the index step's outcome does not change the true that is
            // returned.
            if (!Conexao.Connection.ExistIndex("IDX_TMVSCLPESQ_CDCLCDITECDDRITCDMARC"))
            {
                Conexao.Connection.Execute(sql);
            }

            return true;
        }
    }
}
