/*
 * Maps one survey row of table TPPESQUISA onto private fields through a MappingTable, and adds the
 * SQL queries and commands around that survey: its questions, routes, samples, non-survey reasons,
 * answers and GPS records. Each property setter marks its mapped field as changed. The constructor
 * that takes a code sets Codigo, loads the row and caches the first question's code. All SQL is
 * built by concatenation, with string values passed through EscapaSql and wrapped in quotes.
 * Answering moves through CodProximaPergunta and CodPerguntaAnterior, which branch on the survey
 * type, and GeraResumoPesquisa builds an HTML summary through the Rel helpers.
 */
using Persistencia;
using System;
using System.Text;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Survey entity on ModelBase. Every instance, and every query here, runs on the shared
    /// Conexao.Connection.
    /// </summary>
    public class MDS_Pesquisa: ModelBase
    {
        #region "Campos"
        	/// <summary>
        	/// Backing fields. Their names are also used as plain strings in the constructor's
        	/// AddField calls and in each setter's Find. Renaming a field means changing all three
        	/// places.
        	/// </summary>
        	private string _codigo = "";
            private string _codModelo = "";
            /// <summary>
            /// The description fields start as "-" rather than empty, so a new, unloaded survey
            /// shows a dash.
            /// </summary>
            private string _descricao = "-";
            private string _objetivo = "";
            private DateTime _dataInicio = DateTime.Now;
            private DateTime _dataFinal = DateTime.Now;
            private string _descricaoModelo = "-";
            private DateTime _dataCriacao = DateTime.Now;
            private string _codExterno = "";
            /// <summary>
            /// Yes/no flags are stored as the strings "0" and "1", matching the text values written
            /// to the IDATIV, IDOBR and IDCGPS columns. They start as "0", which reads as false.
            /// </summary>
            private string _idfAtiva = "0";
            private string _idfObrigatoria = "0";
            /// <summary>
            /// Holds the EN_TipoPesquisa value as an int for the IDTPMP column. The default 0 reads
            /// back as whichever enum member has value 0.
            /// </summary>
            private int _idfTipoModeloPesquisa = 0;
            private string _idfColetaGps = "0";
		#endregion
		#region "Propriedade Pone a Pone"
		public string Codigo
		{
			get
			{
				return _codigo;
			}
			set
			{
				_codigo = value;
				// The lambda's string must equal the second AddField argument used for this field
				// in the constructor, or no field is flagged. Setting IncField marks the column as
				// assigned for the base class.
				this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
			}
		}
		public string CodModelo
		{
			get
			{
				return _codModelo;
			}
			set
			{
				_codModelo = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_codModelo").IncField = true;
			}
		}
		public string Descricao
		{
			get
			{
				return _descricao;
			}
			set
			{
				_descricao = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
			}
		}
		public string Objetivo
		{
			get
			{
				return _objetivo;
			}
			set
			{
				_objetivo = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_objetivo").IncField = true;
			}
		}
		public DateTime DataInicio
		{
			get
			{
				return _dataInicio;
			}
			set
			{
				_dataInicio = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_dataInicio").IncField = true;
			}
		}
		public DateTime DataFinal
		{
			get
			{
				return _dataFinal;
			}
			set
			{
				_dataFinal = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_dataFinal").IncField = true;
			}
		}
		public string DescricaoModelo
		{
			get
			{
				return _descricaoModelo;
			}
			set
			{
				_descricaoModelo = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_descricaoModelo").IncField = true;
			}
		}
		public DateTime DataCriacao
		{
			get
			{
				return _dataCriacao;
			}
			set
			{
				_dataCriacao = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_dataCriacao").IncField = true;
			}
		}
		public string CodExterno
		{
			get
			{
				return _codExterno;
			}
			set
			{
				_codExterno = value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_codExterno").IncField = true;
			}
		}
		/// <summary>
		/// Reads as true only for exactly "1". Any other stored text, including null or "S", reads
		/// as false. The setter writes back only "1" or "0".
		/// </summary>
		public Boolean IdfAtiva
		{
			get
			{
				return _idfAtiva == "1";
			}
			set
			{
				_idfAtiva = value ? "1" : "0";
				this.MappingTable.Fields.Find(p => p.Atributo == "_idfAtiva").IncField = true;
			}
		}
		public Boolean IdfObrigatoria
		{
			get
			{
				return _idfObrigatoria == "1";
			}
			set
			{
				_idfObrigatoria = value ? "1" : "0";
				this.MappingTable.Fields.Find(p => p.Atributo == "_idfObrigatoria").IncField = true;
			}
		}
		/// <summary>
		/// A plain cast with no range check, so an int from the database that matches no enum
		/// member still comes back as that number.
		/// </summary>
		public EN_TipoPesquisa IdfTipoModeloPesquisa
		{
			get
			{
				return (EN_TipoPesquisa)_idfTipoModeloPesquisa;
			}
			set
			{
				_idfTipoModeloPesquisa = (int)value;
				this.MappingTable.Fields.Find(p => p.Atributo == "_idfTipoModeloPesquisa").IncField = true;
			}
		}
		public Boolean IdfColetaGps
		{
			get
			{
				return _idfColetaGps == "1";
			}
			set
			{
				_idfColetaGps = value ? "1" : "0";
				this.MappingTable.Fields.Find(p => p.Atributo == "_idfColetaGps").IncField = true;
			}
		}
		#endregion
		
		/// <summary>
		/// Not mapped to any column. Only the code-taking constructor fills it. After the
		/// parameterless constructor it stays "".
		/// </summary>
		public string CodPrimeiraPergunta = "";

        /// <summary>
        /// Builds the column map. Each AddField pairs a TPPESQUISA column with the backing field's
        /// name. The third argument is true only for CDPESQ, the column behind Codigo.
        /// </summary>
        public MDS_Pesquisa()
            : base(Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TPPESQUISA");
                this.MappingTable.AddField("CDPESQ", "_codigo", true, true);
                this.MappingTable.AddField("CDMODP", "_codModelo", false, true);
                this.MappingTable.AddField("DSPESQ", "_descricao", false, true);
                this.MappingTable.AddField("DSOBJ", "_objetivo", false, true);
                this.MappingTable.AddField("DTINIC", "_dataInicio", false, true);
                this.MappingTable.AddField("DTFIM", "_dataFinal", false, true);
                this.MappingTable.AddField("CDEXT", "_codExterno", false, true);
                this.MappingTable.AddField("DSMODP", "_descricaoModelo", false, true);
                this.MappingTable.AddField("DTCRPQ", "_dataCriacao", false, true);
                this.MappingTable.AddField("IDATIV", "_idfAtiva", false, true);
                this.MappingTable.AddField("IDOBR", "_idfObrigatoria", false, true);
                this.MappingTable.AddField("IDTPMP", "_idfTipoModeloPesquisa", false, true);
                this.MappingTable.AddField("IDCGPS", "_idfColetaGps", false, true);
        }

        /// <summary>
        /// Codigo is set first because both Load and RecuperaCodPrimeiraPergunta run after it, and
        /// the latter filters its query on this.Codigo.
        /// </summary>
        public MDS_Pesquisa(string codigo)
            : this()
        {
            this.Codigo = codigo;
            this.Load();
            this.CodPrimeiraPergunta = RecuperaCodPrimeiraPergunta();
        }

        /// <summary>
        /// Doubles each single quote so the value stays one literal inside the '...' the callers
        /// add. For example, D'Agua becomes D''Agua. A null input returns null, and concatenating
        /// null adds nothing, so the query compares against ''.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Removes the survey's dependent rows before the survey row itself. The five DELETEs go to
        /// Execute as one semicolon-separated text. A negative result returns -1 and skips
        /// base.Delete, so the TPPESQUISA row is kept.
        /// </summary>
        public override int Delete()
        {
            // TPFLUXOCOND is cleared first because its subquery finds the flows through
            // TPPERGPESQ. Once the questions are deleted, their flows can no longer be matched.
            string strSql = " DELETE FROM TPFLUXOCOND " +
                            " WHERE CDPER IN (SELECT CDPER " +
		                                     " FROM TPPERGPESQ " +
		                                     " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "'); " +
                            " DELETE FROM TPPERGPESQ " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "'; " +
                            " DELETE FROM TPASSPESQROTAMOS " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "'; " +
                            " DELETE FROM TPASSPESQMNPESQ " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "'; " +
                            " DELETE FROM TPGPSPESQ " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "';";

            if (Conexao.Connection.Execute(strSql) < 0)
                return -1;

            return base.Delete();
        }

        /// <summary>
        /// Sets the finished flag IDFIN on every answer of this survey for one route and sample.
        /// When the survey collects GPS and is being finished, it first replaces the position
        /// record. The result is true whenever Execute is not negative, so matching zero answers
        /// still returns true.
        /// </summary>
        public bool AtualizaStatusFinalizada(bool ifdFinalizada, string codRoteiro, string codAmostra)
        {
            if (this.IdfColetaGps && ifdFinalizada)
            {
                //Insere no GPS quando finalizar uma pesquisa
                MDS_GPSPesquisa gps = new MDS_GPSPesquisa(this.Codigo, codAmostra);
                // Any earlier record for this survey and sample is deleted first, so finishing
                // again leaves one record with the latest position rather than piling up rows.
                if (!gps.IsEmpty)
                    gps.Delete();

                // The coordinates come from the shared MD_GlobalVars strings. An empty or null
                // string stores 0, and text that Decimal.Parse cannot read throws before the
                // insert.
                new MDS_GPSPesquisa
                {
                    CodigoAmostra = codAmostra,
                    CodigoPesq = this.Codigo,
                    Latitude = String.IsNullOrEmpty(MD_GlobalVars.latitude) ? 0 : Decimal.Parse(MD_GlobalVars.latitude),
                    Longitude = String.IsNullOrEmpty(MD_GlobalVars.longitude) ? 0 : Decimal.Parse(MD_GlobalVars.longitude),
                    DataRegistro = DateTime.Now,
                    IdfTransmitido = false
                }.Insert();
            }

            // The GPS record above is keyed by survey and sample only, while this update also
            // filters by route.
            string strSql = " UPDATE TPRESPPERG" +
                            " SET IDFIN = '" + (ifdFinalizada ? "1" : "0") + "' " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            " AND CDAMOS = '" + EscapaSql(codAmostra) + "' " +
                            " AND CDROTE = '" + EscapaSql(codRoteiro) + "'";
            
            return Conexao.Connection.Execute(strSql) >= 0;
        }

        /// <summary>
        /// Builds the state list in memory without a query. It holds five fixed rows in this order:
        /// finished, started, non-survey reason, pending, obligatory. IDOBR is 1 only on the
        /// obligatory row.
        /// </summary>
        public static Ldx_DbDataTable SelecionaEstadosPesquisa()
        {
            Ldx_DbDataTable tb = new Ldx_DbDataTable();
            tb.AddCollumn("CDEST", Ldx_Enum.DataTypes.Integer, 0);
            tb.AddCollumn("DSEST", Ldx_Enum.DataTypes.String, "");
            tb.AddCollumn("IDOBR", Ldx_Enum.DataTypes.Integer, 0);

            // Each row follows Append, then field assignments, then Post. A field set without a
            // following Post is not committed to the table.
            tb.Append();
            tb.FieldByName("CDEST").AsInteger = (int)EN_EstadoPesquisas.PESQUISA_FINALIZADA;
            tb.FieldByName("DSEST").AsString = "Pesquisa Finalizada";
            tb.FieldByName("IDOBR").AsInteger = 0;
            tb.Post();

            tb.Append();
            tb.FieldByName("CDEST").AsInteger = (int)EN_EstadoPesquisas.PESQUISA_INICIADA;
            tb.FieldByName("DSEST").AsString = "Pesquisa Iniciada";
            tb.FieldByName("IDOBR").AsInteger = 0;
            tb.Post();

            tb.Append();
            tb.FieldByName("CDEST").AsInteger = (int)EN_EstadoPesquisas.PESQUISA_MOTIVO_NAO_PESQUISA;
            tb.FieldByName("DSEST").AsString = "Motivo de Não Pesquisa";
            tb.FieldByName("IDOBR").AsInteger = 0;
            tb.Post();

            tb.Append();
            tb.FieldByName("CDEST").AsInteger = (int)EN_EstadoPesquisas.PESQUISA_PENDENTE;
            tb.FieldByName("DSEST").AsString = "Pesquisa Pendente";
            tb.FieldByName("IDOBR").AsInteger = 0;
            tb.Post();

            tb.Append();
            tb.FieldByName("CDEST").AsInteger = (int)EN_EstadoPesquisas.PESQUISA_OBRIGATORIA;
            tb.FieldByName("DSEST").AsString = "Pesquisa Obrigatória";
            tb.FieldByName("IDOBR").AsInteger = 1;
            tb.Post();

            return tb;
        }

        /// <summary>
        /// Returns one row per question of this survey in NUORD order, with the label in DSPER. For
        /// example, a required question "Idade" with at least one flow comes back as "Idade + *";
        /// without flows and not required it stays "Idade".
        /// </summary>
        public Ldx_DbDataTable SelecionaEstruturaPerguntas()
        {
            string subSql = "";
            // SQLite and the other databases use different concatenation syntax. The other branch
            // keeps a %$CONCAT% placeholder, which has to be replaced before the query runs. A "+"
            // marks a question that has conditional flows, and a "*" marks a required one.
            if (Persistencia.Conexao.IdfBanco == Ldx_Enum.BANCO.SQLITE)
                subSql = "            ((CASE " +
	                    "                  WHEN ((SELECT COUNT(CDPER) FROM TPFLUXOCOND WHERE CDPER = PER.CDPER) > 0) THEN (PER.DSPER || ' +') " +
	                    "                 ELSE PER.DSPER" +
                        "               END) || " +
                    "                   (CASE " +
	                "                 WHEN PER.IDOBG = '1' THEN ' *' ELSE ''" +
                    "              END)) AS DSPER ";
            else
                subSql = "            ((CASE " +
	                    "                  WHEN ((SELECT COUNT(CDPER) FROM TPFLUXOCOND WHERE CDPER = PER.CDPER) > 0) THEN (PER.DSPER %$CONCAT% ' +') " +
	                    "                 ELSE PER.DSPER" +
                        "               END) %$CONCAT% " +
                    "                   (CASE " +
	                "                 WHEN PER.IDOBG = '1' THEN ' *' ELSE ''" +
                    "               END)) AS DSPER ";

            // The selected subSql supplies the DSPER column, so only the concatenation syntax
            // changes between databases.
            string strSql = "   SELECT PER.CDPER  AS CDPER, " +
                            "       PER.CDPERP AS CDPERP, " +
                            "       PER.CDTPDD AS CDTPDD, " +
                            subSql +
	                        "   FROM TPPERGPESQ PER " +
	                        "   WHERE PER.CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            " ORDER BY PER.NUORD ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Lists this survey's questions for one route and sample. IDFRESP is 1 when a matching
        /// answer row exists in the LEFT JOIN, else 0. GROUP BY folds several answers to the same
        /// question into one row. DSPER only gets the " +" flow mark; required status is returned
        /// separately in IDOBG.
        /// </summary>
        public Ldx_DbDataTable SelecionaListaPerguntas(string codAmostra, string codRoteiro)
        {
            string strSql = " SELECT PER.CDPER  AS CDPER, " +
                            "      PER.CDPERP AS CDPERP, " +
                            "      PER.CDTPDD AS CDTPDD, " +
                            "      PER.IDOBG AS IDOBG, " +
                            "      (CASE" +
                            "        WHEN RES.CDRESP IS NULL THEN 0" +
                            "        ELSE 1" +
                            "      END) IDFRESP," +
                            "      (CASE" +
                            "        WHEN ((SELECT COUNT(CDPER)" +
	                        "               FROM TPFLUXOCOND" +
	                        "               WHERE CDPER = PER.CDPER) > 0) THEN (PER.DSPER || ' +') " +
                           	"       ELSE PER.DSPER" +
                            "      END) AS DSPER" +
                            " FROM TPPERGPESQ PER" +
                            " LEFT JOIN" +
                            "      TPRESPPERG RES ON (PER.CDPESQ = RES.CDPESQ AND PER.CDPER = RES.CDPER" +
                            "                    AND RES.CDROTE = '" + EscapaSql(codRoteiro) + "'" +
                            "                    AND RES.CDAMOS = '" + EscapaSql(codAmostra) + "')" +
                            " WHERE PER.CDPESQ = '" + EscapaSql(this.Codigo) + "'" +
                            "  GROUP BY PER.CDPER, PER.CDPERP, PER.CDTPDD, PER.IDOBG" +
                            "  ORDER BY PER.NUORD";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Lists only the non-survey reasons linked to this survey through TPASSPESQMNPESQ, sorted
        /// by description ignoring case. IDATIV comes back as the display text 'Sim' or 'Não', not
        /// the stored flag.
        /// </summary>
        public Ldx_DbDataTable SelecionaMotivosNaoPesquisa()
        {
            string strSql = " SELECT MOT.CDMNPE AS CDMNPE, " +
                            "        MOT.DSMNPE AS DSMNPE, " +
                            "        MOT.CDEXT AS CDEXT," +
                            "       (CASE WHEN MOT.IDATIV = '1' THEN 'Sim' ELSE 'Não' END) AS IDATIV" +
                            "  FROM TSMNPESQ MOT" +
                            "       INNER JOIN TPASSPESQMNPESQ MOD" +
                            "          ON (MOD.CDMNPE = MOT.CDMNPE AND" +
                            "              MOD.CDPESQ = '" + EscapaSql(this.Codigo) + "')" +
                            "  ORDER BY UPPER(MOT.DSMNPE) ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// TPASSPESQROTAMOS holds one row per survey, route and sample. Without GROUP BY, a route
        /// with three samples would be listed three times.
        /// </summary>
        public Ldx_DbDataTable SelecionaRoteiros()
        {
            string strSql = " SELECT ROT.CDROTE AS CDROTE," +
                            "        ROT.DSROTE AS DSROTE" +
                            "  FROM TSROTEIRO ROT" +
                            "       INNER JOIN TPASSPESQROTAMOS ASS" +
                            "          ON (ASS.CDROTE = ROT.CDROTE AND" +
                            "              ASS.CDPESQ = '" + EscapaSql(this.Codigo) + "')" +
                            "  GROUP BY ROT.CDROTE, ROT.DSROTE" +
                            "  ORDER BY UPPER(ROT.DSROTE) ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Samples linked to this survey on the given route. As in the reasons list, IDATIV is
        /// turned into 'Sim' or 'Não' text.
        /// </summary>
        public Ldx_DbDataTable SelecionaAmostrasRoteiro(string codRoteiro)
        {
            string strSql = " SELECT AMO.CDAMOS AS CDAMOS," +
                            "        AMO.DSAMOS AS DSAMOS," +
                            "       (CASE WHEN AMO.IDATIV = '1' THEN 'Sim' ELSE 'Não' END) AS IDATIV," +
                            "        AMO.CDEXT AS CDEXT" +
                            "  FROM TPAMOSTRA AMO" +
                            "       INNER JOIN TPASSPESQROTAMOS ASS" +
                            "          ON (ASS.CDAMOS = AMO.CDAMOS AND" +
                            "              ASS.CDPESQ = '" + EscapaSql(this.Codigo) + "' AND" +
                            "              ASS.CDROTE = '" + EscapaSql(codRoteiro) + "')" +
                            "  ORDER BY UPPER(AMO.DSAMOS) ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Lists every route in TSROTEIRO, not filtered by this survey. SelecionaRoteiros gives
        /// only the linked ones.
        /// </summary>
        public Ldx_DbDataTable SelecionaListaRoteiros()
        {
            string strSql = " SELECT CDROTE, DSROTE" +
                            "  FROM TSROTEIRO" +
                            "  ORDER BY UPPER(DSROTE) ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Every sample group, with no ORDER BY, so row order is whatever the database returns.
        /// </summary>
        public Ldx_DbDataTable SelecionaListaGrupoAmostras()
        {
            string strSql = " SELECT CDAMOG, DSAMOG" +
                            "  FROM TPAMOSTRAGRUPO ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Builds the sample query from the flags. vazio replaces all other filters with a match on
        /// one fixed code. A non-empty codGrupo joins to that group. idfTodas false keeps only
        /// samples already linked to this survey and route. descAdicionadas excludes linked ones.
        /// Active-only filtering applies only when idfTodas is true. For example, idfTodas true,
        /// descAdicionadas true and codGrupo "" give active samples not yet on the route.
        /// </summary>
        public Ldx_DbDataTable SelecionaAmostras(bool idfTodas, bool descAdicionadas, string codGrupo, string codRoteiro, bool vazio)
        {
            // IDFMARCA is always '0'. It is a constant column that comes back on every row, not
            // read from a table.
            string strSql = " SELECT AMO.CDAMOS AS CDAMOS," +
                            "        AMO.DSAMOS AS DSAMOS," +
                            "        AMO.CDEXT  AS CDEXT," +
                            "        AMO.IDEXT  AS IDEXT," +
                            "        '0'        AS IDFMARCA" +
                            "  FROM TPAMOSTRA AMO " +
                            (vazio ? " WHERE AMO.CDAMOS = '-999' " : 
                                    (codGrupo == "" ? "" :
                            "      INNER JOIN TPASSAMOSTRAGRUPO ASS" +
                            "          ON (ASS.CDAMOS = AMO.CDAMOS AND" +
                            "              ASS.CDAMOG = '" + EscapaSql(codGrupo) + "') ") +
                                    (idfTodas ? "" :
                            "      INNER JOIN TPASSPESQROTAMOS GRU" +
                            "          ON (GRU.CDAMOS = AMO.CDAMOS AND" +
                            "              GRU.CDPESQ = '" + EscapaSql(this.Codigo) + "' AND" +
                            "              GRU.CDROTE = '" + EscapaSql(codRoteiro) + "') " )+
                                    (descAdicionadas ?
                            (" WHERE AMO.CDAMOS NOT IN (SELECT CDAMOS " +
                                                      " FROM TPASSPESQROTAMOS " +
                                                      " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                                                      " AND CDROTE = '" + EscapaSql(codRoteiro) + "') " +
                                ((idfTodas) ? " AND AMO.IDATIV = '1' " : "")) :
                            (idfTodas ? " WHERE AMO.IDATIV = '1' " : "")))+
                            " ORDER BY UPPER(DSAMOS) ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Links one sample on one route to this survey. It returns true only when the insert
        /// reports at least one affected row.
        /// </summary>
        public bool AdicionarAmostraRoteiro(string codAmostra, string codRoteiro)
        {
            string strSql = "INSERT INTO TPASSPESQROTAMOS " +
                            "(CDPESQ, CDROTE, CDAMOS) " +
                            "VALUES ('" + EscapaSql(this.Codigo) + "', '" + EscapaSql(codRoteiro) + "', '" + EscapaSql(codAmostra) + "')";

            return Conexao.Connection.Execute(strSql) > 0;
        }

        /// <summary>
        /// Unlinks one sample from one route. It returns false when no row matched, for example
        /// when the sample was not linked.
        /// </summary>
        public bool RemoverAmostraRoteiro(string codAmostra, string codRoteiro)
        {
            string strSql = "DELETE FROM TPASSPESQROTAMOS " +
                            "WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            " AND CDROTE = '" + EscapaSql(codRoteiro) + "' " +
                            " AND CDAMOS = '" + EscapaSql(codAmostra) + "' ";

            return Conexao.Connection.Execute(strSql) > 0;
        }

        /// <summary>
        /// Unlinks every sample of the route from this survey in one statement, which also removes
        /// the route from SelecionaRoteiros.
        /// </summary>
        public bool RemoverRoteiro(string codRoteiro)
        {
            string strSql = "DELETE FROM TPASSPESQROTAMOS " +
                            "WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            " AND CDROTE = '" + EscapaSql(codRoteiro) + "' ";

            return Conexao.Connection.Execute(strSql) > 0;
        }

        /// <summary>
        /// Reads only the first row of the NUORD-ordered list, which is the question with the
        /// lowest order number. It returns "" when the survey has no questions. Used by the
        /// code-taking constructor.
        /// </summary>
        private string RecuperaCodPrimeiraPergunta()
        {
            string codPergunta = "";

            string strSql = " SELECT CDPER " +
                            " FROM TPPERGPESQ " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            " ORDER BY NUORD ";

            Ldx_DbDataTable tb = Conexao.Connection.SelectTable(strSql);

            if (!tb.IsEmpty)
                codPergunta = tb.FieldByName("CDPER").AsString;

            tb.Dispose();

            return codPergunta;
        }

        /// <summary>
        /// Returns the code of the question before the current one, or an empty string when none is
        /// found. seqAtual is an answer sequence or a question order number, depending on the
        /// survey type. It is an int, so it is added to the SQL without quotes.
        /// </summary>
        public string CodPerguntaAnterior(int seqAtual, string codRoteiro, string codAmostra)
        {
            string codPergunta = string.Empty;

            string strSql = string.Empty;
            if (this.IdfTipoModeloPesquisa == EN_TipoPesquisa.FLUXO_CONDICIONAL)    
            {
                // A form goes back through the answer sequence rather than the question order,
                // because conditional flows can skip questions. The highest NUSQRS below seqAtual
                // is the answer given just before the current one, in this route and sample,
                // whose sequence numbers start again at 1.
                strSql = " SELECT CDPER " +
                            " FROM TPRESPPERG " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            "   AND CDROTE = '" + EscapaSql(codRoteiro) + "' " +
                            "   AND CDAMOS = '" + EscapaSql(codAmostra) + "' " +
                            " AND NUSQRS < " + seqAtual + " " +
                            " ORDER BY NUSQRS DESC ";
            }
            else if (this.IdfTipoModeloPesquisa == EN_TipoPesquisa.LISTA_PERGUNTAS)
            {
                // A question list moves strictly by order number, so the previous question is the
                // one with the highest order number below seqAtual. With seqAtual 0 this finds
                // nothing and returns an empty string.
                strSql = " SELECT CDPER " +
                            " FROM TPPERGPESQ " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            " AND NUORD < " + seqAtual + " " +
                            " ORDER BY NUORD DESC ";
            }

            // In both branches the wanted row comes first because of the DESC ordering, so only
            // the first row is read.
            Ldx_DbDataTable tb = Conexao.Connection.SelectTable(strSql);

            if (!tb.IsEmpty)
                codPergunta = tb.FieldByName("CDPER").AsString;

            tb.Dispose();

            return codPergunta;
        }

        /// <summary>
        /// Returns the next question's code, or "-1" to mean the survey ends. For conditional-flow
        /// surveys, the current question's flows are checked in table order and the first valid one
        /// decides. Otherwise, or when no flow is valid, the next question is the one with the
        /// lowest NUORD above the current one. For example, current NumOrdem 3 with questions at 0
        /// to 5 gives the one at 4, and the last question gives "-1".
        /// </summary>
        public string CodProximaPergunta(MDS_PesquisaResposta respAtual)
        {
            string codPergunta = "-1";

            if (this.IdfTipoModeloPesquisa == EN_TipoPesquisa.FLUXO_CONDICIONAL)
            {
                Ldx_DbDataTable tbFluxo = respAtual.Pergunta.SelecionaFluxosCondicionais();

                if (!tbFluxo.IsEmpty)
                {
                    // The do/while relies on a non-empty table starting on its first row. Next
                    // moves forward and returns false after the last flow.
                    do
                    {
                        MDS_PesquisaFluxoCondicional fluxo = new MDS_PesquisaFluxoCondicional(tbFluxo.FieldByName("CDFLUX").AsString);
                        if (fluxo.ValidaFluxoCondicional(respAtual))
                        {
                            // A valid flow marked as ending the survey returns "-1" at once, even
                            // when later questions exist.
                            if (fluxo.IdfFimPesquisa)
                            {
                                // The table is disposed before each early return, because the
                                // Dispose after the loop is skipped on those paths.
                                tbFluxo.Dispose();
                                return "-1";
                            }
                            else
                            {
                                tbFluxo.Dispose();
                                return fluxo.CodProximaPergunta;
                            }
                        }
                    } while (tbFluxo.Next());
                }
                tbFluxo.Dispose();
            }

            // Used for list surveys and as the fallback when no flow matches. NumOrdem is a
            // number, so it is added without quotes.
            string strSql = " SELECT CDPER " +
                            " FROM TPPERGPESQ " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            " AND NUORD > " + respAtual.Pergunta.NumOrdem + " " +
                            " ORDER BY NUORD ";

            Ldx_DbDataTable tb = Conexao.Connection.SelectTable(strSql);

            if (!tb.IsEmpty)
                codPergunta = tb.FieldByName("CDPER").AsString;

            tb.Dispose();

            return codPergunta;
        }

        /// <summary>
        /// Discards a survey in progress for one route and sample. It deletes the GPS record when
        /// the survey collects GPS, then all answers. It returns true unless Execute reports a
        /// negative result. The SQL is the same as in ExcluirRespostas.
        /// </summary>
        public bool Cancelar(string codRoteiro, string codAmostra)
        {
            if (IdfColetaGps)
            {
                ExcluirGPS(codAmostra);
            }

            string strSql = " DELETE FROM TPRESPPERG " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            "   AND CDROTE = '" + EscapaSql(codRoteiro) + "' " +
                            "   AND CDAMOS = '" + EscapaSql(codAmostra) + "' ";

            return Conexao.Connection.Execute(strSql) >= 0;
        }

        /// <summary>
        /// Keeps the answers up to seqAtual and deletes the later ones. For example, seqAtual 3
        /// keeps 1 to 3 and deletes 4 onward. The GPS record, which AtualizaStatusFinalizada writes
        /// on finishing, is removed as a whole.
        /// </summary>
        public bool ExcluirRespostasSequentes(int seqAtual,string codRoteiro, string codAmostra)
        {
            if (IdfColetaGps)
            {
                ExcluirGPS(codAmostra);
            }
            
            string strSql = " DELETE FROM TPRESPPERG " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            "   AND CDROTE = '" + EscapaSql(codRoteiro) + "' " +
                            "   AND CDAMOS = '" + EscapaSql(codAmostra) + "' " +
                            "   AND NUSQRS > " + seqAtual;

            return Conexao.Connection.Execute(strSql) >= 0;
        }

        /// <summary>
        /// Deletes all answers of this survey for the route and sample. The result is not affected
        /// by how many rows matched.
        /// </summary>
        public bool ExcluirRespostas(string codRoteiro, string codAmostra)
        {
            if (IdfColetaGps)
            {
                ExcluirGPS(codAmostra);
            }

            string strSql = " DELETE FROM TPRESPPERG " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            "   AND CDROTE = '" + EscapaSql(codRoteiro) + "' " +
                            "   AND CDAMOS = '" + EscapaSql(codAmostra) + "' ";
            
            return Conexao.Connection.Execute(strSql) >= 0;
        }

        /// <summary>
        /// Finds the record by survey and sample, not by route, so every route's record for that
        /// sample is affected. It returns true only when Delete reports at least one row removed.
        /// </summary>
        public bool ExcluirGPS(string codAmostra)
        {
            MDS_GPSPesquisa gps = new MDS_GPSPesquisa(this.Codigo, codAmostra);
            return gps.Delete() > 0;
        }

        /// <summary>
        /// GROUP BY CDPER gives one row per answered question, ordered by answer sequence. The
        /// summary loads each answer from its CDRESP.
        /// </summary>
        public Ldx_DbDataTable SelecionaPerguntasRespondidas(string codRoteiro, string codAmostra)
        {
            string strSql = " SELECT CDRESP " +
                            " FROM TPRESPPERG " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            "   AND CDROTE = '" + EscapaSql(codRoteiro) + "' " +
                            "   AND CDAMOS = '" + EscapaSql(codAmostra) + "'" +
                            " GROUP BY CDPER " +
                            " ORDER BY NUSQRS ";

            return Conexao.Connection.SelectTable(strSql);
        }

        /// <summary>
        /// Returns the result of Connection.Select for a query on any answer of this survey in the
        /// route and sample.
        /// </summary>
        public bool ExistePerguntaRespondida(string codRoteiro, string codAmostra)
        {
            string strSql = " SELECT CDRESP " +
                            " FROM TPRESPPERG " +
                            " WHERE CDPESQ = '" + EscapaSql(this.Codigo) + "' " +
                            "   AND CDROTE = '" + EscapaSql(codRoteiro) + "' " +
                            "   AND CDAMOS = '" + EscapaSql(codAmostra) + "'";

            return Conexao.Connection.Select(strSql);
        }

        /// <summary>
        /// Creates the builder and a zero IntPtr and passes both by reference to every writer call.
        /// The returned string is whatever those calls added to the builder.
        /// </summary>
        public String GeraResumoPesquisa(string codRoteiro, string codAmostra)
        {
            StringBuilder builderResumo = new StringBuilder();
            IntPtr handle = new IntPtr();
            RelGeraResumo(ref builderResumo, ref handle, codRoteiro, codAmostra);
            return builderResumo.ToString();
        }

        /// <summary>
        /// Writes the document in this order: opening tags, header, body, closing tags. The body is
        /// the reason section when a non-survey reason is recorded for this survey, route and
        /// sample, otherwise the answered questions.
        /// </summary>
        private void RelGeraResumo(ref StringBuilder builderResumo, ref IntPtr handle, string codRoteiro, string codAmostra)
        {

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?> <HTML>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  <BODY>");

            RelGeraCabecalho(ref builderResumo, ref handle);

            MDS_PesquisaMotivoNaoPesquisa motivo = new MDS_PesquisaMotivoNaoPesquisa(this.Codigo, codRoteiro, codAmostra);
            if (motivo.IsEmpty)
            {
                RelGeraPerguntas(ref builderResumo, ref handle, codRoteiro, codAmostra);
            }
            else
            {
                RelGeraMotivo(ref builderResumo, ref handle, motivo);
            }

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "  </BODY>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "</HTML>");

        }

        /// <summary>
        /// Writes three tables: the title bar, the survey description, and a block with objective,
        /// validity period and, only when IdfObrigatoria is true, a red obligatory line. Both dates
        /// use the dd/MM/yyyy format.
        /// </summary>
        private void RelGeraCabecalho(ref StringBuilder builderResumo, ref IntPtr handle)
        {

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #004e72; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.FonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"font-weight:bold; width:100%;\">Resumo da Pesquisa</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #FFFFFF; color: #004e72; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.FonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"font-weight:bold; width:100%;\">" + this.Descricao + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #FFFFFF; border-left:2px solid #606060; color: #606060; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.FonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:100%;\">Objetivo</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:100%;\">&nbsp;" + this.Objetivo + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:100%;\">Vigência</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:100%;\">&nbsp;" + this.DataInicio.ToString("dd/MM/yyyy") + " - " + this.DataFinal.ToString("dd/MM/yyyy") + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            if (this.IdfObrigatoria)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; color: #C10000; width:100%;\">Pesquisa Obrigatória</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            }
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
        }

        /// <summary>
        /// Writes one table per answered question, numbered and followed by its answer. When
        /// nothing was answered, it writes a single notice table instead.
        /// </summary>
        private void RelGeraPerguntas(ref StringBuilder builderResumo, ref IntPtr handle, string codRoteiro, string codAmostra)
        {
            Ldx_DbDataTable tbPerguntas = SelecionaPerguntasRespondidas(codRoteiro, codAmostra);

            if (!tbPerguntas.IsEmpty)
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0075a8; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.FonteSizeHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"font-weight:bold; width:100%;\">Perguntas Respondidas</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

                string bgcolor = "#FFFFFF";

                do
                {
                    // Alternates row shading by record position: even positions are white and odd
                    // ones light grey. So the first question, at position 0, is white.
                    if (tbPerguntas.Position % 2 == 0)
                    {
                        bgcolor = "#FFFFFF";
                    }
                    else bgcolor = "#f3f3f4";

                    MDS_PesquisaResposta resposta = new MDS_PesquisaResposta(tbPerguntas.FieldByName("CDRESP").AsString);

                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: " + bgcolor + "; padding-left: 2px; padding-top: 3px; padding-bottom: 3px; color: #606060; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.FonteSizeHTML + ";\">");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                    // Conditional-flow surveys number by answer sequence, because questions may be
                    // skipped. List surveys show NumOrdem + 1, so order number 0 appears as 1.
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:100%;\">" + (this.IdfTipoModeloPesquisa == EN_TipoPesquisa.FLUXO_CONDICIONAL ? resposta.NumSequencia : resposta.Pergunta.NumOrdem + 1) + " - " + resposta.Pergunta.Descricao + "</td>");
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                    // List answers take one of two paths. When more than one item may be chosen,
                    // every selected item is written on its own line. Otherwise the single chosen
                    // item's description is written.
                    if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.LISTA)
                    {
                        if (resposta.Pergunta.NumMaxItens > 1)
                        {
                            Ldx_DbDataTable tbItensLista = resposta.SelecionaItensListaRespostas(true);

                            if (!tbItensLista.IsEmpty)
                            {
                                do
                                {
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <tr>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <td style=\"width:100%;\">&nbsp;- " + tbItensLista.FieldByName("DSITLS").AsString + "</td>");
                                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </tr>");
                                } while (tbItensLista.Next());
                            }
                            // Disposed whether or not any items were found, since the table is
                            // created before the emptiness check.
                            tbItensLista.Dispose();
                        }
                        else
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"width:100%;\">&nbsp;- " + resposta.VlrRespostaLista.Descricao + "</td>");
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                        }
                    }
                    else
                    {
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <tr>");
                        // Each data type is formatted on its own. Decimals are shown with
                        // PrecisaoResposta places, and dates and times as dd/MM/yyyy and HH:mm. A
                        // type not listed here leaves an empty row between the tr tags.
                        if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DECIMAL)
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <td style=\"width:100%;\">&nbsp;- " + new Ldx_Object(resposta.VlrRespostaNumerica).DecimalFormat(resposta.Pergunta.PrecisaoResposta).AsString + "</td>");
                        }
                        else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.INTEIRO)
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <td style=\"width:100%;\">&nbsp;- " + resposta.VlrRespostaNumerica.ToString() + "</td>");
                        }
                        else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.TEXTO)
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <td style=\"width:100%;\">&nbsp;- " + resposta.VlrRespostaTexto + "</td>");
                        }
                        else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.DATA)
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <td style=\"width:100%;\">&nbsp;- " + resposta.VlrRespostaDataHora.ToString("dd/MM/yyyy") + "</td>");
                        }
                        else if (resposta.Pergunta.TipoDado == EN_TipoDadoPergunta.HORA)
                        {
                            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <td style=\"width:100%;\">&nbsp;- " + resposta.VlrRespostaDataHora.ToString("HH:mm") + "</td>");
                        }
                        MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </tr>");
                    }
                    MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
                } while (tbPerguntas.Next());

                // The line break is written once after the last question, not after each one.
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <br>");
            }
            else
            {
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0075a8; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.FonteSizeHTML + ";\">");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"font-weight:bold; width:100%;\">Nenhuma pergunta foi respondida!</td>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
                MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            }
        }

        /// <summary>
        /// Writes a section header, then the reason's description. The description is loaded from
        /// MDS_MotivoNaoPesquisa using the code stored on the recorded reason.
        /// </summary>
        private void RelGeraMotivo(ref StringBuilder builderResumo, ref IntPtr handle, MDS_PesquisaMotivoNaoPesquisa motivo)
        {
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color: #0075a8; color: #FFFFFF; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.FonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td align=\"center\" style=\"font-weight:bold; width:100%;\">Motivo de não Pesquisa</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");

            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " <table style=\"background-color:#FFFFFF; color: #606060; width:100%; font-family:Tahoma; font-size:" + MDN_GlobalVars.FonteSizeHTML + ";\">");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      <tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "          <td style=\"font-weight:bold; width:100%;\">" + new MDS_MotivoNaoPesquisa(motivo.CodMotivo).Descricao + "</td>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, "      </tr>");
            MDN_GlobalVars.WriteLineHTML(ref builderResumo, ref handle, " </table>");
        }
    }
}
