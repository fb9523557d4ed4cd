/*
 * Builds and loads city records mapped to TMVOCIDADE, and produces city lists for selection
 * screens and reports as SQL text run through Conexao.Connection.SelectTable. Property setters
 * flag their mapped field in MappingTable, so the instance constructor must build that table
 * before any property is assigned. The static queries read global and profile parameters to choose
 * between the city table and the city and state columns stored on clients. Each query can append a
 * blank row and an "all cities" row with code -1, and is ordered by DSCID.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo { public class MD_Cidade : Persistencia.ModelBase {
		// Colunas das consultas de cidades.
		public const string DEFINE_CDCID = "CDCID";
		/// <summary>
		/// These names match the aliases every static query returns. CDCIDUF is the only one
		/// missing from the state-filtered SelecionaCidades overload, and none of them names the
		/// DSPAIS column.
		/// </summary>
		public const string DEFINE_DSCID = "DSCID";
		public const string DEFINE_DSUF = "DSUF";
		public const string DEFINE_CDCIDUF = "CDCIDUF";

/// <summary>
/// Each setter stores the value and then sets IncField on the MappingTable entry whose Atributo
/// equals the backing field's name. List.Find returns null when no entry matches, so that string
/// must stay identical to the second argument in the constructor's AddField call.
/// </summary>
public string Codigo {
			get { return _codigo; }
			set {
				_codigo = value;
				MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
			}
		}

		public string Descricao {
			get { return _descricao; }
			set {
				_descricao = value;
				MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
			}
		}

		public string UF {
			get { return _UF; }
			set {
				_UF = value;
				MappingTable.Fields.Find(p => p.Atributo == "_UF").IncField = true;
			}
		}

		public string Pais {
			get { return _pais; }
			set {
				_pais = value;
				MappingTable.Fields.Find(p => p.Atributo == "_pais").IncField = true;
			}
		}

		/// <summary>
		/// The field initializers run before the constructor body and do not touch IncField. A new
		/// instance therefore holds code "0" and empty strings until a setter runs.
		/// </summary>
		private string _codigo = "0";
		private string _descricao = "";
		private string _UF = "";
		private string _pais = "";

		/// <summary>
		/// Maps the four backing fields to columns of TMVOCIDADE. CDCID and DSUF are passed true in
		/// both boolean arguments, while the other two columns are passed false.
		/// </summary>
		public MD_Cidade() : base(Conexao.Connection){
			MappingTable = new MappingTable("TMVOCIDADE");
			MappingTable.AddField("CDCID", "_codigo", true, true);
			MappingTable.AddField("DSCID", "_descricao", false, false);
			MappingTable.AddField("DSUF", "_UF", true, true);
			MappingTable.AddField("DSPAIS", "_pais", false, false);
		}

		/// <summary>
		/// this() runs first so MappingTable exists before the Codigo and UF setters look up their
		/// fields. Load then runs with both key values already set.
		/// </summary>
		public MD_Cidade(string codCidade, string uf) : this() {
			Codigo = codCidade;  
			UF = uf;
			Load();
		}
		
		/// <summary>
        /// Rotina para selecionar Cidades dos clientes 
        /// </summary>
        /// <param name="addRegistroBranco">Indicar se inclui uma linha com registro em branco</param>
        /// <param name="addRegistroTodas">Indicar se inclui uma linha com registro todas as cidades com código -1</param>
        /// <param name="apenasComClientes">Indica se cidade está associada a algum cliente</param>
        /// <param name="codRoteiro">Indica se filtra com base em roteiro</param>
        /// <returns>Pdatatable contendo resultado da consulta</returns>
		public static Ldx_DbDataTable SelecionaCidades(bool addRegistroBranco, bool addRegistroTodas, bool apenasComClientes, string codRoteiro = "-1")
		{
            // Builds a list of cities, either from TMVOCIDADE or grouped from client addresses,
            // according to IdfUtilizaTabCidade. The roteiro filter applies only when the profile
            // permits it and codRoteiro is not the default "-1".
            string sql = "";
            string consultaRoteiro = "";

            // Filtra por roteiro se parametro estiver set -> bem como a variavel codRoteiro contém um código de roteiro especificado
            if (MDN_GlobalVars.ParametrosPerfil.IdfPermiteConsultaValidaRoteiro && codRoteiro != "-1")
            {
                // The roteiro join refers to the CLI alias. In the city-table branch the client
                // join is added whenever this filter is set, so the alias is always declared.
                consultaRoteiro = " INNER JOIN TMVOVIS VIS    ON (VIS.CDCL = CLI.CDCL AND VIS.CDROT = '" + (codRoteiro ?? "").Replace("'", "''") + "') ";
            }
		    
            // Se parametro global estiver setado para utilizar a tabela de cidades
            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                // Client rows are joined only when apenasComClientes is true or a roteiro filter
                // was built. CDCIDUF concatenates code and state, so code "123" with state "SP"
                // yields "123SP".
                sql += " SELECT CID.DSCID AS DSCID,         CID.CDCID AS CDCID,         CID.DSUF  AS DSUF,          (CID.CDCID || CID.DSUF) AS CDCIDUF  FROM TMVOCIDADE CID " +
                       (apenasComClientes || consultaRoteiro != "" ? "      INNER JOIN TMVOCLI CLI          ON (CLI.CDCIDP = CID.CDCID AND " +
                       "                                      CLI.DSUFP  = CID.DSUF) " : "")
                       + consultaRoteiro;
            }
            else
            {
                // With no city table, the city name stands in as both DSCID and CDCID, so CDCIDUF
                // becomes the name plus state, for example "CampinasSP". The roteiro join is
                // placed before GROUP BY because SQL requires joins ahead of grouping.
                sql +=
                    " SELECT DSCIDP AS DSCID,          DSCIDP AS CDCID,          DSUFP  AS DSUF,           (DSCIDP || DSUFP) AS CDCIDUF"
                    + " FROM TMVOCLI CLI"
                    + consultaRoteiro
                    + " GROUP BY DSCIDP, DSUFP ";
            }
		    // The blank row reads constants from TMVSPARAMGL. UNION drops duplicate rows from the
		    // whole combined result, so identical constant rows collapse into one.
		    if (addRegistroBranco)
			{
				sql += " UNION" +
				       " SELECT ' ' AS DSCID,          ''  AS CDCID,          ''  AS DSUF,           ''  AS CDCIDUF" +
				       " FROM TMVSPARAMGL ";
			}
			
			// Code "-1" marks the "all cities" choice, the same value the roteiro parameter uses
			// as its default. The leading space in both synthetic DSCID values places them before
			// names that start with letters when ORDER BY compares character codes.
			if (addRegistroTodas)
			{
				sql += " UNION" +
				       " SELECT ' <Todas as Cidades>' AS DSCID, " +
				       "        '-1' AS CDCID, " +
				       "        ''   AS DSUF, " +
				       "        '-1' AS CDCIDUF" +
				       " FROM TMVSPARAMGL ";
			}
			
			// ORDER BY comes last so it applies to the whole UNION rather than to one branch.
			sql += " ORDER BY DSCID ";

            return Conexao.Connection.SelectTable(sql);
		}

        /// <summary>
        /// Lists the cities of one state from TMVOCIDADE only, ignoring IdfUtilizaTabCidade, and
        /// returns no CDCIDUF column. A null argument becomes an empty string, and single quotes
        /// are doubled inside the literal, so "O'X" is written as 'O''X'.
        /// </summary>
        public static Ldx_DbDataTable SelecionaCidades(string descricaoUF)
        {
            string sql = "";

            sql = " SELECT" +
                  "    CID.DSCID AS DSCID," +
                  "    CID.CDCID AS CDCID," +
                  "    CID.DSUF  AS DSUF" +
                  "   FROM" +
                  "    TMVOCIDADE CID" +
                  " WHERE" +
                  "    CID.DSUF = '" + (descricaoUF ?? "").Replace("'", "''") + "'" +
                  " ORDER BY" +
                  "    DSCID "; 


            return Conexao.Connection.SelectTable(sql);
        }

		  /// <summary>
        /// Rotina para selecionar Cidades dos clientes 
        /// </summary>
        /// <param name="addRegistroBranco">Indicar se inclui uma linha com registro em branco</param>
        /// <param name="addRegistroTodas">Indicar se inclui uma linha com registro todas as cidades com código -1</param>
        /// <returns>Pdatatable contendo resultado da consulta</returns>
		public static Ldx_DbDataTable SelecionaCidadesTipoRelatorioPedidoFaturadoFaturar(bool addRegistroBranco, bool addRegistroTodas, EN_TipoRelatorio tipoRelatorio)
		{
            // Any report type other than REL_PEDIDOS_FATURADOS falls through to the
            // REL_PEDIDOS_A_FATURAR module.
            if (tipoRelatorio == EN_TipoRelatorio.REL_PEDIDOS_FATURADOS)
                return SelecionaCidadesRelatorioPedidoFaturadoFaturar(addRegistroBranco, addRegistroTodas, EN_Modulos.REL_PEDIDOS_FATURADOS);
            else
                return SelecionaCidadesRelatorioPedidoFaturadoFaturar(addRegistroBranco, addRegistroTodas, EN_Modulos.REL_PEDIDOS_A_FATURAR);
		}
		
		
		/// <summary>
		/// Rotina para selecionar Cidades dos clientes 
        /// </summary>
        /// <param name="addRegistroBranco">Indicar se inclui uma linha com registro em branco</param>
        /// <param name="addRegistroTodas">Indicar se inclui uma linha com registro todas as cidades com código -1</param>
        /// <param name="_modulo">Modulo indica a qual estância desta função estou utilizando (pq em faturado - tabela TMVOCNFS, em pedido - TMVOCBHISTPED)</param>
        /// <returns>Pdatatable contendo resultado da consulta</returns>
		public static Ldx_DbDataTable SelecionaCidadesRelatorioPedidoFaturadoFaturar(bool addRegistroBranco, bool addRegistroTodas, EN_Modulos _modulo)
		{
			// Restricts cities to those of clients who have rows in an invoice or order-history
			// table, each joined to TMVSEQP by equipment code. The city source again follows
			// IdfUtilizaTabCidade.
			string sql = "";

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                sql += " SELECT CID.DSCID AS DSCID," +
                       "        CID.CDCID AS CDCID," +
                       "        CID.DSUF  AS DSUF," +
                       "        (CID.CDCID || CID.DSUF) AS CDCIDUF" +
                       "   FROM TMVOCIDADE CID" +
                       "  INNER JOIN " +
                       "           TMVOCLI CLI" +
                       "        ON (CLI.CDCIDP = CID.CDCID" +
                       "        AND CLI.DSUFP = CID.DSUF)";

                // REL_PEDIDOS_FATURADOS joins TMVOCNFS. Every other module value joins
                // TMVOCBHISTPED.
                if (_modulo == EN_Modulos.REL_PEDIDOS_FATURADOS)
                {
                    sql += " INNER JOIN " +
                                          " TMVOCNFS CNF" +
                                        " ON CLI.CDCL = CNF.CDCL " +
                                          " INNER JOIN " +
                                          " TMVSEQP EQP" +
                                        " ON (EQP.CDEQP = CNF.CDEQP)";
                }
                else
                {
                    sql += " INNER JOIN " +
                                          " TMVOCBHISTPED CBH" +
                                        " ON CLI.CDCL = CBH.CDCL " +
                                          " INNER JOIN " +
                                          " TMVSEQP EQP" +
                                        " ON (EQP.CDEQP = CBH.CDEQP)";
                }
            }
            else
            {
                // In the client-address branch, GROUP BY on name and state turns the many matching
                // invoice or order rows into one row per city and state pair.
                sql += " SELECT CLI.DSCIDP AS DSCID," +
                       "        CLI.DSCIDP AS CDCID," +
                       "        CLI.DSUFP  AS DSUF," +
                        "       (CLI.DSCIDP || CLI.DSUFP) AS CDCIDUF" +
                       "   FROM TMVOCLI CLI";

                // These two joins repeat the ones in the city-table branch but follow the FROM
                // TMVOCLI CLI clause.
                if (_modulo == EN_Modulos.REL_PEDIDOS_FATURADOS)
                {
                    sql += " INNER JOIN " +
                                          " TMVOCNFS CNF" +
                                        " ON CLI.CDCL = CNF.CDCL " +
                                          " INNER JOIN " +
                                          " TMVSEQP EQP" +
                                        " ON (EQP.CDEQP = CNF.CDEQP)";
                }
                else
                {
                    sql += " INNER JOIN " +
                                          " TMVOCBHISTPED CBH" +
                                        " ON CLI.CDCL = CBH.CDCL " +
                                          " INNER JOIN " +
                                          " TMVSEQP EQP" +
                                        " ON (EQP.CDEQP = CBH.CDEQP)";
                }

                // Grouping is added after the joins because SQL requires GROUP BY after the FROM
                // and JOIN clauses.
                sql += " GROUP BY CLI.DSCIDP, CLI.DSUFP ";
            }
            
			// The synthetic rows are added the same way as in SelecionaCidades, and the same UNION
			// rule applies.
			if (addRegistroBranco)
			{
				sql += " UNION" +
				       " SELECT ' ' AS DSCID,          ''  AS CDCID,          ''  AS DSUF,           ''  AS CDCIDUF" +
				       " FROM TMVSPARAMGL ";
			}
			
			if (addRegistroTodas)
			{
				sql += " UNION" +
				       " SELECT ' <Todas as Cidades>' AS DSCID, " +
				       "        '-1' AS CDCID, " +
				       "        ''   AS DSUF, " +
				       "        '-1' AS CDCIDUF" +
				       " FROM TMVSPARAMGL ";
			}
			
			sql += " ORDER BY DSCID ";

            return Conexao.Connection.SelectTable(sql);
		}
		
		/// <summary>
        /// Rotina para selecionar Cidades observando os pedidos (faturados e não faturados)
        /// </summary>
        /// <param name="addRegistroBranco">Indicar se inclui uma linha com registro em branco</param>
        /// <param name="addRegistroTodas">Indicar se inclui uma linha com registro todas as cidades com código -1</param>
        /// <returns>Pdatatable contendo resultado da consulta</returns>
		public static Ldx_DbDataTable SelecionaCidadesRelatorioCriticaPedidos(bool addRegistroBranco, bool addRegistroTodas)
		{
			// Combines cities reached through invoices (TMVOCNFS) with cities reached through
			// order history (TMVOCBHISTPED) into one list. Both halves must return the same four
			// columns in the same order for the UNION to be valid.
			string sql = "";

            if (MDN_GlobalVars.ParametrosGlobais.IdfUtilizaTabCidade)
            {
                // Both halves link client and city on both city code and state, so two cities with
                // the same code in different states stay distinct.
                sql = " SELECT CID.DSCID AS DSCID," +
                      "        CID.CDCID AS CDCID," +
                      "        CID.DSUF  AS DSUF," +
                      "        (CID.CDCID || CID.DSUF) AS CDCIDUF" +
                      "   FROM TMVOCIDADE CID" +
                      "  INNER JOIN " +
                      "           TMVOCLI    CLI" +
                      "        ON (CLI.CDCIDP = CID.CDCID" +
                      "        AND CLI.DSUFP = CID.DSUF)" +
                      "  INNER JOIN " +
                      "           TMVOCNFS   CNF" +
                      "        ON (CLI.CDCL   = CNF.CDCL)" +
                      "  INNER JOIN " +
                      "           TMVSEQP    EQP" +
                      "        ON (EQP.CDEQP  = CNF.CDEQP)";


                // This UNION also merges cities found in both sources into a single row.
                sql += " UNION ";
                
                sql += " SELECT CID.DSCID AS DSCID," +
                       "        CID.CDCID AS CDCID," +
                       "        CID.DSUF  AS DSUF," +
                       "        (CID.CDCID || CID.DSUF) AS CDCIDUF" +
                       "   FROM TMVOCIDADE    CID" +
                       "  INNER JOIN " +
                       "           TMVOCLI       CLI" +
                       "        ON (CLI.CDCIDP = CID.CDCID" +
                       "        AND CLI.DSUFP = CID.DSUF)" +
                       "  INNER JOIN " +
                       "           TMVOCBHISTPED CBH" +
                       "        ON (CLI.CDCL   = CBH.CDCL)" +
                       "  INNER JOIN " +
                       "           TMVSEQP       EQP" +
                       "        ON (EQP.CDEQP  = CBH.CDEQP)";
            }
            else
            {
                // The client-address halves group only by CLI.DSCIDP while also selecting
                // CLI.DSUFP.
                sql = " SELECT CLI.DSCIDP AS DSCID," +
                      "        CLI.DSCIDP AS CDCID," +
                      "        CLI.DSUFP  AS DSUF," +
                      "       (CLI.DSCIDP || CLI.DSUFP) AS CDCIDUF" +
                      "   FROM TMVOCLI  CLI" +
                      "  INNER JOIN " +
                      "           TMVOCNFS CNF" +
                      "        ON (CLI.CDCL  = CNF.CDCL)" +
                      "  INNER JOIN " +
                      "           TMVSEQP  EQP" +
                      "        ON (EQP.CDEQP = CNF.CDEQP)" + 
                      " GROUP BY CLI.DSCIDP";


                // The second half mirrors the first, with TMVOCBHISTPED in place of TMVOCNFS.
                sql += " UNION ";

                sql +=" SELECT CLI.DSCIDP AS DSCID," +
                      "        CLI.DSCIDP AS CDCID," +
                      "        CLI.DSUFP  AS DSUF," +
                      "       (CLI.DSCIDP || CLI.DSUFP) AS CDCIDUF" +
                      "   FROM TMVOCLI       CLI" +
                      "  INNER JOIN " +
                      "           TMVOCBHISTPED CBH" +
                      "        ON (CLI.CDCL  = CBH.CDCL)" +
                      "  INNER JOIN " +
                      "           TMVSEQP       EQP" +
                      "        ON (EQP.CDEQP = CBH.CDEQP)" + 
                      " GROUP BY CLI.DSCIDP";
            }

			// The blank and "all cities" rows are appended after the two halves are merged.
			if (addRegistroBranco)
			{
				sql += " UNION" +
				       " SELECT ' ' AS DSCID,          ''  AS CDCID,          ''  AS DSUF,           ''  AS CDCIDUF" +
				       " FROM TMVSPARAMGL ";
			}
			
			if (addRegistroTodas)
			{
				sql += " UNION" +
				       " SELECT ' <Todas as Cidades>' AS DSCID, " +
				       "        '-1' AS CDCID, " +
				       "        ''   AS DSUF, " +
				       "        '-1' AS CDCIDUF" +
				       " FROM TMVSPARAMGL ";
			}
			
			// The single trailing ORDER BY sorts every UNION branch together by DSCID.
			sql += " ORDER BY DSCID ";

			return Conexao.Connection.SelectTable(sql);
		}
	}
}
