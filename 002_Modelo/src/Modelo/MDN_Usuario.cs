/*
 * Maps a user row of TMVSUSU and groups the user's queries: login checks, message boxes, and the
 * names of load and backup files built from team codes. The constructor registers the mapped
 * columns. The key and team constructors then load one row, while the login methods write the user
 * code straight into its field and call Load. Related profile, unit and team objects are built
 * lazily from stored codes on first read. Queries are assembled as SQL text, with string values
 * passed through EscapaSql, and run on the shared connection.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;

namespace Modelo
{
    /// <summary>
    /// Classe do objeto de negócio MDN_Usuario
    /// </summary>
    public class MDN_Usuario : ModelBase
    {
        /// <summary>
        /// Registers seven TMVSUSU columns against their backing fields. The setters look these
        /// attribute names up later, so renaming a backing field means changing its entry here too.
        /// </summary>
        public MDN_Usuario()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TMVSUSU");

            this.MappingTable.AddField("CDUSU", "_codigo", true, true);        // Chave
            this.MappingTable.AddField("CDPRFL", "_cod_perfil", false, true);
            this.MappingTable.AddField("CDEQP", "_cod_equipe", false, false);
            this.MappingTable.AddField("DSNOME", "_nome", false, true);
            this.MappingTable.AddField("DSLOGN", "_login", false, true);
            this.MappingTable.AddField("DSSENH", "_senha", false, true);
            this.MappingTable.AddField("DSEML", "_email", false, false);
        }

        /// <summary>
        /// Constroi usuários por chave
        /// </summary>
        /// <param name="codigo"></param>
        public MDN_Usuario(string codigo)
            : this()
        {
            // Goes through the property so the key field is flagged before Load reads the row for
            // that code.
            this.Codigo = codigo;
            this.Load();
        }

        /// <summary>
        /// Builds a user from a team instead of a key. The Equipe setter stores the team code and
        /// flags CDEQP, then LoadSemChave loads without a user code. UsuarioPreposto relies on this
        /// constructor.
        /// </summary>
        public MDN_Usuario(MD_Equipe equipe)
            : this()
        {
            this.Equipe = equipe;
            this.LoadSemChave();
        }

        #region Métodos Privados

        /// <summary>
        /// Adiciona Data Atual nos campos DTMSG e DTVIGE
        /// </summary>
        /// <param name="_DT"></param>
        void AfterFillDataSetMSG(Ldx_DbDataTable _DT)
        {
            // Passed as the callback of SelectTable in SelecionaMensagens, so it works on the
            // table that query fills. Both columns receive DateTime.Now as their value argument.
            _DT.AddCollumn("DTMSG", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
            _DT.AddCollumn("DTVIGE", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Duplica as aspas simples de um valor a ser usado em comandos SQL
        /// </summary>
        /// <param name="valor"></param>
        /// <returns></returns>
        private static string EscapaSql(string valor)
        {
            // Doubles each single quote so the value stays inside its quoted SQL literal: d'agua
            // becomes d''agua. Null stays null, and concatenating null into the SQL yields an
            // empty literal such as CDUSU = ''.
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Marca o campo mapeado como alterado, quando existir no mapeamento
        /// </summary>
        /// <param name="atributo"></param>
        private void MarcaCampoAlterado(string atributo)
        {
            // Unlike setters that call Find directly, this ignores an attribute that is not
            // mapped. _cod_unidade, _idf_rec_msg_pda and _idfDesativado are not among the mapped
            // fields, so their setters flag nothing.
            var campo = this.MappingTable.Fields.Find(p => p.Atributo == atributo);
            if (campo != null)
                campo.IncField = true;
        }

        #endregion

        /// <summary>
        /// Verifica se existe mensagens não lidas
        /// </summary>
        /// <param name="modulo"></param>
        /// <param name="cliente"></param>
        /// <returns></returns>
        public bool ExisteMensagemNLidas(MDN_Modulo modulo, MD_Cliente cliente)
        {
            //seleciona as mensagens que o usuário não leu
                  
            string SQL = @"SELECT     MSG.CDMSG 
                           FROM      TMVSMSG MSG
                              INNER JOIN TMVSASSMSGUSU USU ON (MSG.CDMSG = USU.CDMSG AND 
                                         USU.CDUSU = '" + EscapaSql(this.Codigo) + @"' AND 
                                         USU.DTPLMS <= " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(new DateTime(1970,1,1)) + @"
                                       ) " + 
                                       (modulo != null? "       LEFT JOIN TMVSASSMSGMOD MSMOD ON (MSG.CDMSG = MSMOD.CDMSG) " : "");  

            // The base query keeps messages whose assignment to this user has DTPLMS at or before
            // the converted 1970-01-01 value, the same test the inbox uses for LIDA '0'. With
            // neither filter given, no WHERE clause is added.
            if(modulo != null || cliente != null)
            {
                SQL += "WHERE ";
                
                if (modulo != null)
                {
                    // A message passes when it is linked to this module or to no module at all.
                    // The LEFT JOIN added above gives a null CDMODL for the second kind.
                    SQL += "     (          MSMOD.CDMODL = '" + EscapaSql(modulo.Codigo) + @"'
                          OR           MSMOD.CDMODL IS NULL
                      ) AND ";
                }

                if (cliente != null)
                {
                    SQL += @" MSG.CDMSG IN (SELECT 
                                    CDMSG
                                FROM 
                                    TMVSASSMSGCLI
                                WHERE CDCL = '" + EscapaSql(cliente.Codigo) + @"'
                ) AND ";
            }
            else 
            {
                // Without a client, only messages linked to no client are counted. This branch
                // runs only when a module was given, because the outer test needs at least one of
                // the two.
                SQL += @" MSG.CDMSG NOT IN (SELECT 
                                        CDMSG
                                    FROM 
                                        TMVSASSMSGCLI
                                    ) AND ";
            } 

                // retira o operador AND|OR da ultima posição
                SQL = SQL.Substring(0, SQL.Length - 4);

            }

            // The trim above works because each appended clause ends in "AND ", exactly four
            // characters. The outcome of Select for the finished query is returned unchanged.
            return Persistencia.Conexao.Connection.Select(SQL);
        }
              
        /// <summary>
        /// Verifica se existe usuário cadastrado
        /// </summary>
        /// <returns></returns>
        public static bool ExisteUsuarioCadastrado()
        {
            // ExistTable is tested first, and && skips the SELECT when the table is missing.
            return Persistencia.Conexao.Connection.ExistTable("TMVSUSU") && Persistencia.Conexao.Connection.Select("SELECT CDUSU FROM TMVSUSU");
        }

        /// <summary>
        /// Seleciona as mensagens filtradas pelo tipo ENN_IdfCaixaMsg
        /// </summary>
        /// <param name="modulo"></param>
        /// <param name="cliente"></param>
        /// <param name="_ftcaixa"></param>
        /// <returns>DataTable</returns>
        public Ldx_DbDataTable SelecionaMensagens(MDN_Modulo modulo, MD_Cliente cliente, ENN_IdfCaixaMsg _ftcaixa)
        {
            #region sql caixa saida

            // Chooses one of three queries by box type. SAIDA lists messages this user wrote,
            // ENTRADA lists messages assigned to this user, and any other value lists this user's
            // messages flagged IDENV = '1'. All three run through SelectTable at the end.
            string SQL = "";

            if (_ftcaixa == ENN_IdfCaixaMsg.SAIDA)
            {
                // PARA joins the recipients' names with GROUP_CONCAT_SEP and falls back to a fixed
                // text when the list is null. LIDA is always '0', and ANEXO is '1' when any
                // attachment row exists.
                SQL = @" SELECT MSG.CDMSG, 
                            DSASST,
                            DSMSG, "
                            + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTMSG") + " AS DTMSG, " 
                            + Persistencia.Conexao.Connection.DateTimeUnixToDateTime("DTVIGE") + @" AS DTVIGE, 
                            (CASE WHEN 
                            ( SELECT 
                                GROUP_CONCAT_SEP(DSNOME, ';')
                              FROM 
                                TMVSUSU
                              WHERE CDUSU IN 
                                (SELECT CDUSU
                               FROM 
                                TMVSASSMSGUSU
                               WHERE CDMSG = MSG.CDMSG
                              )
                            ) IS NOT NULL
                            THEN 
                            ( 
                              SELECT 
                                GROUP_CONCAT_SEP(DSNOME, ';')
                              FROM 
                                TMVSUSU
                              WHERE CDUSU IN 
                                                (SELECT CDUSU
                                                   FROM 
                                                    TMVSASSMSGUSU
                                                   WHERE CDMSG = MSG.CDMSG)
                            ) 
                            ELSE 
                            'Usuário(s) não encontrado(s)' END) AS PARA, 
                             '0' AS LIDA,
                            (CASE WHEN (SELECT COUNT(CDFILE)
                                        FROM TMVSASSMSGARQ 
                                        WHERE CDMSG = MSG.CDMSG) > 0 THEN '1' ELSE '0' END) AS ANEXO

                         FROM 
                            TMVSMSG MSG
                        WHERE
                            MSG.CDUSU = '" + EscapaSql(Codigo) + @"'
                        ORDER BY 
                            DTMSG DESC ";
            }
            #endregion

            #region sql caixa de entrada
            else if (_ftcaixa == ENN_IdfCaixaMsg.ENTRADA)
            {
                // CDMSGLIMIT is the set of message codes the inbox may show. It starts as every
                // message assigned to this user, and the filters below narrow or extend it.
                string CDMSGLIMIT = " SELECT CDMSG  FROM TMVSASSMSGUSU  WHERE CDUSU = '" + EscapaSql(Codigo) + "' ";

                if (modulo != null)
                {
                    CDMSGLIMIT += @" AND CDMSG IN (SELECT CDMSG
                	            FROM TMVSASSMSGMOD
                	            WHERE CDMODL = '" + EscapaSql(modulo.Codigo) + "')";
                
                }

                if (cliente != null)
                {
                    // With a module as well, the OR starts a second branch. Since AND binds
                    // tighter than OR, the set becomes user-and-module OR user-and-client; for
                    // module M and client C it holds the user's messages linked to M or to C.
                    // Without a module, the client test simply narrows the base set.
                    CDMSGLIMIT += (modulo != null ? " OR CDUSU = '" + EscapaSql(Codigo) + "' AND " : " AND ") 
                                + @" CDMSG IN (SELECT CDMSG
            	                FROM TMVSASSMSGCLI
            	                WHERE CDCL = '" + EscapaSql(cliente.Codigo) + "')";
                }

                if (modulo != null || cliente != null)
                {
                    // The UNION adds the user's messages with no link of the filtered kind. With
                    // module M and client C, a message linked to no module and no client is also
                    // shown.
                    CDMSGLIMIT += " UNION  " 
                                + " SELECT CDMSG  " 
                                + " FROM TMVSASSMSGUSU  " 
                                + " WHERE CDUSU = '" + EscapaSql(Codigo) + "' ";

                    if (modulo != null)
                    {
                        CDMSGLIMIT += " AND CDMSG NOT IN (SELECT CDMSG FROM TMVSASSMSGMOD) ";
                    }

                    if (cliente != null)
                    {
                        CDMSGLIMIT += " AND CDMSG NOT IN (SELECT CDMSG FROM TMVSASSMSGCLI) ";
                    }
                
                }

                // Keeps rows whose DTVIGE is today or later and sorts unread ('0') before read,
                // newest first within each group. DE falls back to a fixed text when the sender is
                // not in TMVSUSU. The dates here use DateTimeUnixToDate, while the sent box uses
                // DateTimeUnixToDateTime.
                SQL = @" SELECT MSG.CDMSG, 
                             DSASST, 
                            DSMSG,
                         MSG.CDUSU,
                            (CASE WHEN 
                                ( SELECT 
                                    DSNOME
                                  FROM 
                                    TMVSUSU
                                  WHERE CDUSU = MSG.CDUSU
                                ) IS NOT NULL
                                THEN 
                                ( 
                                  SELECT 
                                    DSNOME
                                  FROM 
                                    TMVSUSU
                                  WHERE CDUSU = MSG.CDUSU
                                ) 
                                ELSE 
                                'Usuário(s) não encontrado(s)' END) AS DE, "
                           + Persistencia.Conexao.Connection.DateTimeUnixToDate("DTMSG") + " AS DTMSG, "
                           + Persistencia.Conexao.Connection.DateTimeUnixToDate("DTVIGE") + @" AS DTVIGE,
                            (CASE WHEN USU.DTPLMS > " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(new DateTime(1970,1,1)) + @" THEN '1' ELSE '0' END) AS LIDA,
                            (CASE WHEN (SELECT COUNT(CDFILE)
                                        FROM TMVSASSMSGARQ 
                                        WHERE CDMSG = MSG.CDMSG) > 0 THEN '1' ELSE '0' END) AS ANEXO
                         FROM 
                            TMVSMSG MSG , TMVSASSMSGUSU USU
                        WHERE
                            MSG.CDMSG = USU.CDMSG
                            AND USU.CDUSU = '" + EscapaSql(Codigo) + @"'
                            AND MSG.CDMSG IN (" + CDMSGLIMIT + @")
                            AND MSG.DTVIGE >= " + Persistencia.Conexao.Connection.DateNowDataBase() + @"
                        ORDER BY 
                            LIDA ASC, DTMSG DESC ";
            }
            #endregion

            #region sql mensagens em envio
            else
            {
                 // The send-queue query fixes LIDA '1', STATUS '2' and TIPO '1'. ANEXO here is an
                 // attachment count, not a '0'/'1' flag.
                 SQL = " SELECT MSG.CDMSG, " 
                    + "                    '1' AS LIDA, "
                    + "                    '2' AS STATUS, " 
                    + "                  (SELECT COUNT(*) FROM TMVSASSMSGARQ ARQ WHERE ARQ.CDMSG = MSG.CDMSG) AS ANEXO, "
                    + "          MSG.CDUSU   AS CDDE, " 
                    + "                ";

                // Builds the PARA recipient list in the dialect of IdfBanco. For any value not
                // listed below, no PARA column is added and the query continues without it.
                switch(Persistencia.Conexao.IdfBanco)
                {
                    #region Firebird
                
                    case Ldx_Enum.BANCO.FIREBIRD: 
                        SQL += " ( SELECT LIST ( USU.DSNOME , '; '  ) " 
                            + "    FROM TMVSASSMSGUSU MSGUSU INNER JOIN TMVSUSU USU ON (USU.CDUSU = MSGUSU.CDUSU) "
                            + "    WHERE MSGUSU.CDMSG = MSG.CDMSG ) AS PARA, ";

                    break;
                    #endregion

                    #region Oracle
                    
                    case Ldx_Enum.BANCO.ORACLE:
                        // XMLAgg wraps each name as <x>name</x>. Removing <x> and turning </x>
                        // into '; ' gives 'A; B; ', and RTRIM plus the final SUBSTR cut that back
                        // to 'A; B'.
                        SQL += " ( SELECT SUBSTR( RTRIM(REPLACE(REPLACE(XMLAgg(XMLElement(\"x\", USU.DSNOME) ), '<x>'), '</x>', '; ')), 0, "
                            + " length(RTRIM(REPLACE(REPLACE(XMLAgg(XMLElement(\"x\", USU.DSNOME) ), '<x>'), '</x>', '; '))) - 1) " 
                            + "      FROM TMVSASSMSGUSU MSGUSU INNER JOIN TMVSUSU USU ON (USU.CDUSU = MSGUSU.CDUSU) " 
                            + "     WHERE MSGUSU.CDMSG = MSG.CDMSG ) AS PARA, ";
                    
                    break;
                    #endregion

                    #region SQL Server
                
                    case Ldx_Enum.BANCO.SQL_SERVER:
                        // FOR XML PATH concatenates the names into '; A; B', and STUFF deletes its
                        // first character, leaving ' A; B'.
                        SQL += " (SELECT STUFF( " 
                            + "    (SELECT '; ' + USU.DSNOME " 
                            + "     FROM TMVSASSMSGUSU MSGUSU INNER JOIN TMVSUSU USU ON (USU.CDUSU = MSGUSU.CDUSU) " 
                            + "     WHERE MSGUSU.CDMSG = MSG.CDMSG " 
                            + "    FOR XML PATH (''))  , 1, 1, '') ) AS PARA, ";
                    break;
	                #endregion
                }

                // Unlike the other boxes, the dates come back unconverted, and DTPLMS repeats
                // DTMSG. Rows are ordered oldest first.
                SQL += @"	   MSG.DSASST,  
					  	   MSG.DSMSG, 
					  	   MSG.DTMSG  AS DTMSG,
			               MSG.DTVIGE AS DTVIGE, 
			               MSG.DTMSG  AS DTPLMS,
			               MSG.IDENV, 
					       '1' AS TIPO 
				        FROM TMVSMSG MSG 
				        WHERE MSG.CDUSU  = '" + EscapaSql(Codigo) + @"' AND 
				              MSG.IDENV = '1' 
				        ORDER BY MSG.DTMSG ASC 
				        ";
            }
            #endregion

                #region execução da busca

            // The result table is named TMVSMSG whichever query was built.
            return Persistencia.Conexao.Connection.SelectTable(SQL, "TMVSMSG", AfterFillDataSetMSG);

            #endregion
        }

        /// <summary>
        /// Valida o login do usuário
        /// </summary>
        /// <param name="login"></param>
        /// <returns></returns>
        public bool ValidaLogin(string login)
        {
            // Sets the code only when the login matches a user whose team has a TMVSEQPCARGA row.
            // Otherwise the result is false.
            string SQL = "";

            // _login and, below, _codigo are written to their fields directly, so neither mapped
            // field is flagged as changed.
            _login = login;

            SQL = @" SELECT USU.CDUSU AS CDUSU
                     FROM TMVSUSU USU
                        INNER JOIN TMVSEQP EQP ON(USU.CDEQP = EQP.CDEQP)
                        INNER JOIN TMVSEQPCARGA EQPC ON(EQP.CDEQP = EQPC.CDEQP)
                     WHERE DSLOGN = '" + EscapaSql(_login) + "' ";

            Ldx_DbDataReader _reader = Persistencia.Conexao.Connection.SelectReader(SQL);
            // Only the code on the reader's current row is taken, even when several rows match the
            // login.
            bool _encontrado = !_reader.IsEmpty;
            if (_encontrado)
            {
                _codigo = _reader.FieldByName("CDUSU").AsString;
            }
            _reader.Close();
            _reader.Dispose();

            // && skips Load when no row matched, so a failed login returns false and leaves
            // _codigo as it was. Otherwise the result is whatever Load reports.
            return _encontrado && this.Load();
        }

        /// <summary>
        /// Resolves a login to two users. The self-joined TMVSUSU PAI finds a user of the login's
        /// parent team (EQP.CDPAI). This object becomes that parent user, while the login's own
        /// team code is kept in _cod_equipePreposto. A login whose team has no parent, or whose
        /// parent team has no user, matches no row and returns false.
        /// </summary>
        public bool ValidaLoginPrePosto(string login)
        {
            // Preposto ou simples vendedor no modo mãe

            string SQL = "";

            _login = login;

            SQL = @" SELECT USU.CDUSU AS CDUSUPRE,
                         EQP.CDEQP AS CDEQPPRE,
                         PAI.CDUSU AS CDUSUPAI,
                         EQP.CDPAI AS CDEQPPAI
                     FROM TMVSUSU USU INNER JOIN
                         TMVSEQP EQP ON (USU.CDEQP = EQP.CDEQP) INNER JOIN
                         TMVSUSU PAI ON (PAI.CDEQP = EQP.CDPAI)
                   WHERE USU.DSLOGN = '" + EscapaSql(_login) + "' ";

            Ldx_DbDataReader _reader = Persistencia.Conexao.Connection.SelectReader(SQL);
            bool _encontrado = !_reader.IsEmpty;
            if (_encontrado)
            {
                // _codigo takes the parent's code, so Load fills this object with the parent user,
                // not the user who logged in.
                _codigo = _reader.FieldByName("CDUSUPAI").AsString;
                _cod_equipePreposto = _reader.FieldByName("CDEQPPRE").AsString;
            }
            _reader.Close();
            _reader.Dispose();

            return _encontrado && this.Load();
        }

        /// <summary>
        /// Returns the trimmed name from the reader's current row for that team, or an empty string
        /// when the team has no user. The local _nome hides the field of the same name.
        /// </summary>
        public string SelecionaUsuarioPorEquipe(string codEquipe)
        {
            string SQL = string.Empty;
            string _nome = string.Empty;

            SQL = @" SELECT DSNOME AS DSNOME
                     FROM TMVSUSU
                     WHERE CDEQP = '" + EscapaSql(codEquipe) + "' ";


            Ldx_DbDataReader _reader = Persistencia.Conexao.Connection.SelectReader(SQL);
            if (!_reader.IsEmpty)
            {
                _nome = _reader.FieldByName("DSNOME").AsString.Trim();
            }
            _reader.Close();
            _reader.Dispose();

            return _nome;
        }

        /// <summary>
        /// Returns the outcome of Select for the login's user on a team whose IDPREP is '1'. Unlike
        /// ValidaLoginPrePosto, it loads nothing and changes no field.
        /// </summary>
        public bool ValidaEquipePrePosto(string login)
        {
            // Verifia se usuário é preposto do LMMS

            string SQL = @" SELECT USU.CDUSU AS CDUSU
                            FROM TMVSUSU USU INNER JOIN
                                TMVSEQP EQP ON (USU.CDEQP = EQP.CDEQP)
                          WHERE DSLOGN     = '" + EscapaSql(login) + @"'
                            AND EQP.IDPREP = '1'";
            return Persistencia.Conexao.Connection.Select(SQL);
        }

        /// <summary>
        /// Método Who Cares para criar a tabela TMVSUSU
        /// </summary>
        /// <returns></returns>
        public static bool CreateTable()
        {
            // Declares nine columns, including DSSNSA and IDSTAT, which the constructor does not
            // map, and passes them to OpenUpgradeTable. The table object is disposed on both the
            // failure and success paths.
            Ldx_EngineTable table = new Ldx_EngineTable(Persistencia.Conexao.Connection, "TMVSUSU");
            table.AddField(new Ldx_Field("CDUSU", Ldx_Enum.DataTypes.String, 25, 0, false, "", true, false));
            table.AddField(new Ldx_Field("CDEQP", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            table.AddField(new Ldx_Field("DSNOME", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            table.AddField(new Ldx_Field("DSLOGN", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            table.AddField(new Ldx_Field("DSSENH", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            table.AddField(new Ldx_Field("DSEML", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            table.AddField(new Ldx_Field("CDPRFL", Ldx_Enum.DataTypes.String, 25, 0, false, "", false, false));
            table.AddField(new Ldx_Field("DSSNSA", Ldx_Enum.DataTypes.String, 50, 0, false, "", false, false));
            table.AddField(new Ldx_Field("IDSTAT", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
           
            if (!table.OpenUpgradeTable())
            {
                table.Dispose();
                return false;
            }

            table.Dispose();
            return true;
        }

        /// <summary>
        /// Verifica se existe um campo na tabela
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public bool VerificaCampoExiste(string tabela, string field)
        {
            return Persistencia.Conexao.Connection.ExisteField(tabela, field);
        }

        /// <summary>
        /// The deputy check reads MDN_GlobalVars.Usuario, the global user, while the returned name
        /// comes from this instance. For CARGA_PARCIAL with a deputy team on the global user, the
        /// result is 'a' plus this instance's deputy team code. Any module value other than
        /// CARGA_PARCIAL gets a full-load name.
        /// </summary>
        public string NomeArquivoCarga(EN_Modulos modulo)
        {
            if (modulo == EN_Modulos.CARGA_PARCIAL)
            {
                if (!MDN_GlobalVars.Usuario.EquipePreposto.IsEmpty)
                    return this.NomeCargaParcialPreposto;

                return this.NomeCargaParcial;
            }

            if (!MDN_GlobalVars.Usuario.EquipePreposto.IsEmpty)
                return this.NomeCargaCompletaPreposto;

            return this.NomeCargaCompleta;
           
        }


        #region Propriedades

        private string _codigo;
        /// <summary>
        /// Código do Usuário
        /// </summary>
        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
             
                // Find must locate the attribute among the fields registered in the constructor. A
                // missing entry would throw here, unlike in MarcaCampoAlterado.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }
        }

        private string _cod_perfil;
        private MDN_Perfil _perfil;
        /// <summary>
        /// Objeto do Perfil do Usuário
        /// </summary>
        public MDN_Perfil Perfil
        {
            get 
            {
                // Built from the mapped _cod_perfil on first read and cached afterwards. A later
                // change to _cod_perfil does not replace the cached object.
                if(_perfil == null)
                    _perfil = new MDN_Perfil(_cod_perfil); 

                return _perfil;
            }
            set
            {
                
                // value must not be null, because its Codigo is read at once.
                _perfil = value;
                _cod_perfil = _perfil.Codigo;
                
                this.MappingTable.Fields.Find(p => p.Atributo == "_cod_perfil").IncField = true;
            }
        }


        private string _cod_unidade;
        private MDN_Unidade _unidade;
        /// <summary>
        /// Unidade do vendedor
        /// </summary>
        public MDN_Unidade Unidade
        {
            get 
            {
                // _cod_unidade is not a mapped field and is written only by the setter below.
                // Until that setter runs, the unit is built from a null code.
                if(_unidade == null)
                    _unidade = new MDN_Unidade(_cod_unidade);
                
                return _unidade;
            }
            set
            {
                
                _unidade = value;
                _cod_unidade = _unidade.Codigo;
                            
                MarcaCampoAlterado("_cod_unidade");
            }
        }


        private string _cod_equipe;
        private MD_Equipe _equipe;
        /// <summary>
        /// Equipe do vendedor
        /// </summary>
        public MD_Equipe Equipe
        {
            get 
            {
                // Built from the mapped CDEQP value in _cod_equipe and cached. The file-name
                // properties read the team through this getter.
                if(_equipe == null)
                    _equipe = new MD_Equipe(_cod_equipe);
                return _equipe;
            }
            set
            {
                
                _equipe = value;
                _cod_equipe = _equipe.Codigo;
                
                this.MappingTable.Fields.Find(p => p.Atributo == "_cod_equipe").IncField = true;
            }
        }

        private string _nome;
        /// <summary>
        /// Nome do Usuário
        /// </summary>
        public string Nome
        {
            get { return _nome; }
            set
            {
                _nome = value;
                
                this.MappingTable.Fields.Find(p => p.Atributo == "_nome").IncField = true;
            }
        }

        private string _login;
        /// <summary>
        /// Login do Usuário
        /// </summary>
        public string Login
        {
            get { return _login; }
            set
            {
                _login = value;
                
                this.MappingTable.Fields.Find(p => p.Atributo == "_login").IncField = true;
            }
        }

        private string _senha;
        /// <summary>
        /// Senha do usuário
        /// </summary>
        public string Senha
        {
            get { return _senha; }
            set
            {
                _senha = value;
                
                this.MappingTable.Fields.Find(p => p.Atributo == "_senha").IncField = true;
            }
        }

        private string _email;
        /// <summary>
        /// Email do Usuário
        /// </summary>
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                
                this.MappingTable.Fields.Find(p => p.Atributo == "_email").IncField = true;
            }
        }

        //Nome do arquivo de carga

        /// <summary>
        /// Nome do arquivo de carga a ser gerado e enviado para os vendedores
        /// </summary>
        public string NomeCargaCompleta
        {
            get
            {
                // Apenas vendedores das plataformas principais ( sigla 'P'), ou preposto (sigla 'E') 
                // geram a carga para vendedores portáteis, com sigla diferente de 'E' ou 'P'.
                if ( this.Equipe.CodigoTipoPlataforma == "1" || this.Equipe.CodigoTipoPlataforma == "3" || this.Equipe.CodigoTipoPlataforma == "5" || this.Equipe.CodigoTipoPlataforma == "7" )
                {
                    // Uses the property, so the team is loaded when needed.
                    return "p" + this.Equipe.Codigo + ".zfx";
                }

                // Team types "1", "3", "5" and "7" give the 'p' prefix, and every other type gives
                // 'e'. For team code 123 of type "2", the name is e123.zfx.
                return "e" + this.Equipe.Codigo + ".zfx";
            }
        }

        // Carga completa para o preposto, ou caso sua equipe pai do preposto esteja no bloqueio de carga
        public string NomeCargaCompletaPreposto
        {
            get
            {
                // Reads _equipePreposto directly, so EquipePreposto must have been read or set
                // first. ValidaLoginPrePosto alone fills only _cod_equipePreposto.
                return "p" + _equipePreposto.Codigo + ".zfx";
            }
        }

        // Carga parcial para o preposto
        public string NomeCargaParcialPreposto
        {
            get
            {
                // Same precondition as the full deputy name. For deputy team 45, the name is
                // a45.zfx.
                return "a" + _equipePreposto.Codigo + ".zfx";
            }
        }


        /// <summary>
        /// Nome do arquivo de carga a ser gerado e enviado para os vendedores
        /// </summary>
        public string NomeCargaParcial
        {
            get
            {
                // For team code 123 the partial load is a123.zfx, the same prefix the deputy
                // variant uses with its own team.
                return "a" + this.Equipe.Codigo + ".zfx";
            }
        }

        /// <summary>
        /// Nome do arquivo de backup a ser enviado para a estacao portatil
        /// foi criado em 30/04/2008 para atender alguns problemas de variáveis null que ocorriam
        /// o parâmetro estava sendo apagado quando não existia os outros arquivos.
        /// Obs : neste arquivo irá exportar somente os registros para o banco e retirar os registros
        /// que não vrao aproveitaveis, como: clientes, valores venda, etc.
        /// </summary>
        public string NomeArqBackupPE
        {
            get
            {
                // Both backup names use this user's team code: team 123 gives b123.zfx here and
                // bf123.zfx below.
                return "b" + this.Equipe.Codigo + ".zfx";
            }
        }

        /// <summary>
        /// Nome do arquivo de backup final a ser enviado para a estacao portatil
        /// arquivo este que deve conter todas as exportações já feitas anteriormente 
        /// ai si vai restaurar o BD.
        /// </summary>
        public string NomeArqBackupFinalPE
        {
            get
            {
                return "bf" + this.Equipe.Codigo + ".zfx";
            }
        }




        private bool _logon;
        public bool Logon
        {
            get { return _logon; }
            set { _logon = value; }
        }

        private string _cod_equipePreposto;
        private MD_Equipe _equipePreposto;
        public MD_Equipe EquipePreposto
        {
            get
            {
                // Built lazily from _cod_equipePreposto, which ValidaLoginPrePosto or the
                // UsuarioPreposto setter fills.
                if (_equipePreposto == null)
                    _equipePreposto = new MD_Equipe(_cod_equipePreposto);
                return _equipePreposto;
            }
            set
            {

                // Caches the team and copies its code, so value must not be null. No mapped field
                // is flagged.
                _equipePreposto = value;
                _cod_equipePreposto = _equipePreposto.Codigo;
               
            }
        }

        private MDN_Usuario _usuarioPreposto;
        public MDN_Usuario UsuarioPreposto
        {
            get
            {
                // Builds the user of the deputy team. The setter stores a
                // user code in the deputy team field.
                if (_usuarioPreposto == null)
                    _usuarioPreposto = new MDN_Usuario(this.EquipePreposto);
                return _usuarioPreposto;
            }
            set
            {

                _usuarioPreposto = value;
                _cod_equipePreposto = _usuarioPreposto.Codigo;

            }
        }

        private string _idf_rec_msg_pda;
        /// <summary>
        /// Informa se o vendedor está autorizado recber mensagens da BH
        /// </summary>
        public string IdfRecMsgPDA
        {
            get { return _idf_rec_msg_pda; }
            set { _idf_rec_msg_pda = value; MarcaCampoAlterado("_idf_rec_msg_pda"); }
        }

        private string _idfDesativado = "0";
        public bool IdfDesativado
        {
            // Stored as the text "1" or "0", starting at "0". Any other stored text reads as
            // false.
            get { return _idfDesativado == "1"; }
            set
            {
                _idfDesativado = value ? "1" : "0";
                MarcaCampoAlterado("_idfDesativado");
            }
        }

        #endregion
    }
}
