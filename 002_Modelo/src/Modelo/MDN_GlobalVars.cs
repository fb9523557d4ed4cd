using System;
using System.IO;
using System.IO.Compression;
using System.Landix;
using System.Text;
using Persistencia;
using Android.OS;

namespace Modelo
{
	public class MDN_GlobalVars
	{
		//--> Eventos
		//--> Metodos
		//--> Propriedades
		public const string NOME_ARQUIVO_ESTADO_BANCO = "EstadoBancoDados.txt";
		public static string NomeArqUpgrade
		{
			get
			{
				// Databases that have the per-team version column name the upgrade file after the
				// DSTPVD of the logged-in user's team version, for example "pksalenet_A.upg".
				// Databases without it use the plain name.
				if (Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM"))
				{
					// "A" is used when no version row matches the user's team.
					var TPVDpad = "A";

					string select = " SELECT DSTPVD " +
									" FROM TMVSVERSOES " +
									" WHERE DSVSSM = (SELECT EQP.DSVSSM " +
										"             FROM TMVSEQP EQP, TMVSUSU USU " +
										"            WHERE EQP.CDEQP =  USU.CDEQP " +
										"              AND USU.CDUSU = '" + TrataAspasSimples(Usuario.Codigo + "") + "') ";

					Ldx_DbDataReader readerDB = Conexao.Connection.SelectReader(select);

					if (!readerDB.IsEmpty)
					{
						TPVDpad = readerDB.FieldByName("DSTPVD").AsString;
					}

					readerDB.Close();
					readerDB.Dispose();

					// Platforms other than WHANDHELD and WINDOWS have no upgrade file and get "".
					if (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD)
					{
						return "pksalenet_" + TPVDpad + ".upg";
					}
					else if (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WINDOWS)
					{
						return "ntsale_" + TPVDpad + ".upg";
					}
					else
					{
						return "";
					}
				}
			    else
			    {
                    if (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD)
                    {
                        return "pksalenet.upg";
                    }
                    else if (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WINDOWS)
                    {
                        return "ntsale.upg";
                    }
                    else
                    {
                        return "";
                    }				        
			    }

            }
		}

		public static string NomeEnvelopeSplash
		{
			get
			{
				return "splimgset.lme";
			}
		}
		public static string NomeArqSplashLogin
		{
			get
			{
				if (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD)
				{
					return "login_whh.png";
				}
				else
				{
					return "";
				}
			}
		}
		public static string NomeArqSplash
		{
			get
			{
				if (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WHANDHELD)
				{
					return "splash_whh.png";
				}
				else if (MDN_GlobalVars.IdfPlataforma == ENN_IdfPlataforma.WINDOWS)
				{
					return "splash_win.png";
				}
				else
				{
					return "";
				}
			}
		}

        public static string NomeArqSplashPequeno
        {
            get
            {
                return "splash_and_s.png";
            }
        }

        public static string NomeArqSplashNormal
        {
            get
            {
                return "splash_and_n.png";
            }
        }

        public static string NomeArqSplashGrande
        {
            get
            {
                return "splash_and_l.png";
            }
        }

        public static string NomeArqSplashExtraGrande
        {
            get
            {
                return "splash_and_x.png";
            }
        }

        //--> Campos
        public const string NomeDataBase = "pckdb.db3";
        //--> Construtor
        //--> Eventos
        //--> Metodos
        public static void GravaLog(string arquivo, string mensagem)
        {
            // Opens in append mode on every call, so each line is added to the end of the file,
            // and the file is closed again right away.
            StreamWriter SW = new StreamWriter(arquivo, true); //concatena no final
            SW.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + mensagem + "");
            SW.Close();
        }
        //--> Propriedades
        public const string NomeArqDescarga = "87654321.zfx";
        public const string NomeArqRetorno = "retorno.zfx";
        public const string NomeArqSyncCarga = "synccarga.zfx";
        public const string NomeArqSyncValidaEdita = "syncEditar.zfx";
        public const string NomeArqSyncValidaExcluir = "syncExcluir.zfx";
        public const string NomeArqSyncQtdPedido = "syncqtdpedido.zfx";
        public const string NameArqSincCond = "synccond.zfx";
        public const string NomeArqDirBackup = "dirBackup.dat";
        public const string NameArqRetornoCond = "retornocond.zfx";
        public const string NameArqRetornoQtdPedido = "retornoqtdpedido.zfx";
        public const string NomeArqDescargaCopia = "descarga_copia.zfx";

        public const string NomeComandoEnvelopesGenericos = "envproc";

        public const string SenhaCompactaDescompactaArquivo = "<ARCHIVE_PASSWORD>";
        public const string NomeArqNaoExibirImgGaleria = ".nomedia";

        public static string SizeFonteHTML
        {
            get
            {
                if (IdfPlataforma == ENN_IdfPlataforma.WHANDHELD)
                {
                    return "6";
                }
                else
                {
                    return "12";
                }
            }
        }

        public static string SizeFonteHTML_Pixels
        {
            get
            {
                if (IdfPlataforma == ENN_IdfPlataforma.WHANDHELD)
                {
                    return "10";
                }
                else
                {
                    return "11";
                }
            }
        }

        public static ENN_Sistema sistemaIniciado { get; set; }

        public static MD_ParametrosGlobais ParametrosGlobais;
        public static MD_Parametros ParametrosPerfil = new MD_Parametros();
        public static MDN_Usuario Usuario;
        public static MDN_VersaoBeta VersaoBeta;
		public static ENN_IdfPlataforma IdfPlataforma = ENN_IdfPlataforma.NENHUM;
        public static readonly string FonteSizeHTML = IdfPlataforma == ENN_IdfPlataforma.WHANDHELD ? "xx-small" : "12";
        /// <summary>
        /// Retorna as data convertida ara Unix Timestamp
        /// </summary>
        /// <param name="date">Data para ser convertida</param>
        /// <returns>Unix Timestamp</returns>
        public static double ConvertDateTimeToUnixTimestamp(DateTime date) 
        {
            DateTime MinDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Rounds down to whole seconds. Dates before 1970 give negative values. DateTime.Kind
            // is ignored, so the caller decides which clock the date is in.
            double unix = Math.Floor((date - MinDate).TotalSeconds);

            return unix;
        }
        /// <summary>
        /// Conversor de timestamp do unix para DateTime
        /// </summary>
        /// <param name="timestamp">timestamp unix</param>
        /// <returns>Datetime no formato correto</returns>
        public static DateTime ConvertUnixTimestampToDateTime(string timestamp)
        {
            DateTime dt = new DateTime();

            if ((timestamp == null) || (timestamp == ""))
            {
                return dt;
            }

            int ts;

			// Null, empty, non-numeric text and values outside the int range all return
			// default(DateTime), which is 0001-01-01.
			if (!int.TryParse(timestamp, out ts))
			{
				return dt;
			}

            DateTime MinDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // For example, "86400" gives 1970-01-02 00:00:00.
            MinDate = MinDate.AddSeconds(ts);

            dt = MinDate;
            return dt;
        }
        /// <summary>
        /// Realiza o backup do Banco de dados descompactando o banco <br/>
        /// e copiando para a pasta <b>dbback</b>
        /// </summary>
        /// <returns>Encapsula resultado da operação em um valor booleano do type <b>bool</b></returns>
		public static bool RealizaBackupBancoDados(string _path)
        {
            EscreveLogGeral("MDN_GlobalVars.RealizaBackupBancoDados(string _path)",Ldx_Log.EN_NiveisLog.SEQUENCIA_METODOS);

            GravaStatusBancoLog();

            GravaQuantidadeDadosDescarregarLog();

            // Order matters in the rotation below: the oldest copy is dropped first, then each
            // copy moves up one slot, and only then is the live database copied into bk1. With
            // NumQtdBackup 3: bk3 is deleted, bk2 becomes bk3, bk1 becomes bk2, and the new copy
            // becomes bk1, so three generations are kept.
            string DirBack = _path + "/dbback/";
            Ldx_Diretorio.Cria_Se_Nao_Existe(DirBack);

            // With 1 or 2, bk3 is removed. With 1, bk2 is removed too, so only the new bk1 is left
            // after the copy.
            if ((ParametrosGlobais.NumQtdBackup == 2) || (ParametrosGlobais.NumQtdBackup == 1))
            {
                if (Ldx_File.Existe(DirBack + "pckdb.bk3"))
                {
                    Ldx_File.Deleta(DirBack + "pckdb.bk3");
                }

                if ((ParametrosGlobais.NumQtdBackup == 1) && (Ldx_File.Existe(DirBack + "pckdb.bk2")))
                {
                    Ldx_File.Deleta(DirBack + "pckdb.bk2");
                }
            }

            // This branch runs only for 3. It moves bk2 into bk3 before the block below moves bk1
            // into bk2, so no generation is overwritten.
            if (ParametrosGlobais.NumQtdBackup == 3)
            {
                if (Ldx_File.Existe(DirBack + "pckdb.bk3"))
                {
                    Ldx_File.Deleta(DirBack + "pckdb.bk3");
                }
                if (Ldx_File.Existe(DirBack + "pckdb.bk2"))
                {
                    File.Move(DirBack + "pckdb.bk2", DirBack + "pckdb.bk3");
                }
            }

            // With 2, the old bk2 is deleted and bk1 moves into it. With 3, bk2 was already moved
            // away, so the delete does nothing. Any value other than 1, 2 or 3 skips every
            // rotation step: only bk1 is replaced, and any bk2 or bk3 stays as it was.
            if ((ParametrosGlobais.NumQtdBackup == 3) || (ParametrosGlobais.NumQtdBackup == 2))
            {
                if (Ldx_File.Existe(DirBack + "pckdb.bk2"))
                {
                    Ldx_File.Deleta(DirBack + "pckdb.bk2");
                }
                if (Ldx_File.Existe(DirBack + "pckdb.bk1"))
                {
                    File.Move(DirBack + "pckdb.bk1", DirBack + "pckdb.bk2");
                }

            }

            if (Ldx_File.Existe(DirBack + "pckdb.bk1"))
            {
                Ldx_File.Deleta(DirBack + "pckdb.bk1");
            }

            // The connection is closed before copying so the database file is not being written
            // while it is copied.
            if (Conexao.Connection.IsOpen)
            {
                EscreveLogGeral("Desconecta do banco de dados para fazer backup do mesmo",Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                Conexao.Connection.Close();
                GravaStatusBancoLog();
            }
            // If the copy fails, the method returns false here and the connection stays closed.
            // The caller has to reopen it.
            if (!Ldx_File.Copia(MDN_Diretorios.DirDados + NomeDataBase, DirBack + "pckdb.bk1", true))
            {
                EscreveLogGeral("Falha ao realizar backup do banco de dados", Ldx_Log.EN_NiveisLog.ERRO);
                GravaStatusBancoLog();
                return false;
            }

            // The method reopens the connection it closed above and passes back the result of
            // Open().
            if (!Conexao.Connection.IsOpen)
            {
                EscreveLogGeral("Tentará novamente abrir uma conexão ao banco de dados", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
                bool retorno = Conexao.Connection.Open();
                GravaStatusBancoLog();
                return retorno;
            }

            GravaStatusBancoLog();
            return true;
        }

        /// <summary>
        /// Verifica se o banco de dados esta carregado <br/>
        /// comparando se a <b>Connection.ExisteTable</b> possui a
        /// tabela <b>TMVOCLI</b> como referência
        /// </summary>
        /// <returns>Encapsula o resultado em um valor booleano do type <b>bool</b></returns>
        public static bool SistemaCarregado()
        {
            // The presence of the TMVOCLI table is taken to mean that a data load has been
            // applied.
            return Conexao.Connection.ExistTable("TMVOCLI");
        }
        /// <summary>Verifica se efetua o download do banco inteligente</summary>
        /// <returns>Encapsula o resultado em um valor booleano</returns>
        public static bool ExisteParametroDownLoadFatia()
        {
            // The return value only says whether the IDDWFT column exists. The actual setting goes
            // into IdfEfetuaDownloadFatia. If the table has no rows, the flag keeps its previous
            // value.
            if (Conexao.Connection.ExisteField("TMVSPARAMGL", "IDDWFT"))
            {
                string select = " SELECT IDDWFT FROM TMVSPARAMGL ";
				
				Ldx_DbDataReader readerDB = Conexao.Connection.SelectReader(select);
				if (!readerDB.IsEmpty)
				{
                    if (readerDB.FieldByName("IDDWFT").AsString == "1")
					{
						// Only the exact string "1" enables sliced download.
						IdfEfetuaDownloadFatia = true;
					}
					else
					{
						IdfEfetuaDownloadFatia = false;
					}
				}
				readerDB.Close();
				readerDB.Dispose();

                return true;
            }
			else
			{
				IdfEfetuaDownloadFatia = false;
				return false;
			}
        }

        public static bool IdfEfetuaDownloadFatia = false;

        /// <summary>
        /// Verifica se o parâmetro de download de redes moveis esta configurado para permitir que o sistema <br/>
        /// na hora da carga realize o download de arquivos maiores que 30 mb.
        /// </summary>
        /// <returns>Encapsula o resultado em um valor booleano do type <b>bool</b></returns>
		public static bool ExisteParametroDownLoadRedeMovel()
		{
            if (Conexao.Connection.ExisteField("TMVSPARAM", "IDDWRM"))
			{
                // The setting comes from the logged-in user's profile. Returns false when the
                // column is missing, no row matches or the value is anything other than "1".
                string select = " SELECT IDDWRM FROM TMVSPARAM WHERE CDPRFL = (SELECT CDPRFL FROM TMVSUSU WHERE CDUSU = '" + TrataAspasSimples(MDN_GlobalVars.Usuario.Codigo + "") + "') ";
				Ldx_DbDataReader readerDB = Conexao.Connection.SelectReader(select);
				if (!readerDB.IsEmpty)
				{
					if (readerDB.FieldByName("IDDWRM").AsString == "1")
					{
						readerDB.Close();
						readerDB.Dispose();
						return true;
					}
					else
					{
                        readerDB.Close();
						readerDB.Dispose();
						return false;
					}
				}

				readerDB.Close();
				readerDB.Dispose();
				return false;
			}
			else
			{
				return false;
			}
		}		       


        /// <summary>
        /// Valida os dias em que o sistema considerará viável sem 
        /// a necessidade de realizar uma carga de dados.<br/>
        /// Caso a carga esteja vencida deverao carregar uma carregar o sistema novamente do servidor
        /// </summary>
        /// <returns>Retorna um valor booleano</returns>
        public static bool ValidaCargaSistema()
        {
            bool retorno = true;
            // When the validity routine is enabled, only the absolute DataCargaValidade is
            // checked, including the time of day. The per-profile day count is ignored.
            if(ParametrosGlobais.IdfRotValCarga == "1") //Valida a rotina de validade de carga
            {
                if(ParametrosGlobais.DataCargaValidade < DateTime.Now)
                {
                    retorno = false;
                }
            }
            else if (ParametrosGlobais.DataCarga.AddDays(ParametrosPerfil.NumValCarga - 1) < DateTime.Today)
            {
                retorno = false;
            }

            return retorno;
        }

        /// <summary>
        /// Valida se a versão do aplicativo em execução é validada no servidor
        /// </summary>
        /// <returns>Retorna o enum correspondente a validação <br/> - <b>INVALIDA (0)</b><br/>- <b>MAIOR (1)</b> <br/>- <b>VALIDA (2)</b></returns>
        public static int ValidaVersaoSistema()
        {
            // Compares against the logged-in user's team version when that column exists, and
            // otherwise against the global version. Returns 0 when the app is older, 1 when it is
            // newer and 2 when they are equal.
            if (Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM"))
            {
                if (MDN_AssemblyInformation.Version.CompareTo(Usuario.Equipe.Versao) < 0)
                {
                    return 0;
                }
                else if (MDN_AssemblyInformation.Version.CompareTo(Usuario.Equipe.Versao) > 0)
                {
                    return 1;
                }
            }
            else
            {
                if (MDN_AssemblyInformation.Version.CompareTo(ParametrosGlobais.Versao) < 0)
                {
                    return 0;
                }
                else if (MDN_AssemblyInformation.Version.CompareTo(ParametrosGlobais.Versao) > 0)
                {
                    return 1;
                }
            }

            return 2;
        }

        /// <summary>
        /// Valida se a versão do aplicativo em execução é validada no servidor
        /// </summary>
        /// <param name="utilizaUsuarioLogado">Parametrizar como falso, para buscar as informações da equipe de carga</param>
        /// <returns>Retorna o enum correspondente a validação <br/> - <b>INVALIDA (0)</b><br/>- <b>MAIOR (1)</b> <br/>- <b>VALIDA (2)</b></returns>
        public static int ValidaVersaoSistema(bool utilizaUsuarioLogado)
        {
            // true uses the logged-in user's team. false uses the team recorded in TMVSEQPCARGA.
            if(utilizaUsuarioLogado)
            {
                return ValidaVersaoSistema();
            }

            if (Conexao.Connection.ExisteField("TMVSEQP", "DSVSSM"))
            {
                // Returns "" when TMVSEQPCARGA is empty, which then matches no team and leads to
                // 3.
                string codigoEquipeCarga = CodigoEquipeCarga();
                string select = "SELECT DSVSSM FROM TMVSEQP WHERE CDEQP = '" + TrataAspasSimples(codigoEquipeCarga + "") + "'";

                Ldx_DbDataTable tableDB = Conexao.Connection.SelectTable(select);

                // 3 is returned only by this overload, when the load team has no row in TMVSEQP.
                if (tableDB.RecordCount == 0)
                {
                    return 3; //-> Versão da equipe não informada, o que quer dizer, que a equipe está em seus cadastros nos servidores
                }

                string versaoPadraoEquipe = tableDB.FieldByName("DSVSSM").AsString;
                if (MDN_AssemblyInformation.Version.CompareTo(versaoPadraoEquipe) < 0)
                {
                    return 0;
                }
                else if (MDN_AssemblyInformation.Version.CompareTo(versaoPadraoEquipe) > 0)
                {
                    return 1;
                }
            }
            else
            {
                if (MDN_AssemblyInformation.Version.CompareTo(ParametrosGlobais.Versao) < 0)
                {
                    return 0;
                }
                else if (MDN_AssemblyInformation.Version.CompareTo(ParametrosGlobais.Versao) > 0)
                {
                    return 1;
                }
            }

            return 2;
        }

        /// <summary>
        /// Recupera o código do enum <b>System.DayOfWeek</b>
        /// </summary>
        /// <param name="data">Data a ser utilizada na conversão</param>
        /// <returns>Retorna um valor inteiro com a informação retornada</returns>
        public static int DiaSemanaData(DateTime data)
        {
            // The numbers match the DayOfWeek values, with Sunday as 0 and Saturday as 6.
            switch (data.DayOfWeek)
            {
                case DayOfWeek.Sunday: //dia da semana => Domingo
                    return 0;
                case DayOfWeek.Monday: //dia da semana => Segunda
                    return 1;
                case DayOfWeek.Tuesday: //dia da semana => Terça
                    return 2;
                case DayOfWeek.Wednesday: //dia da semana => Quarta
                    return 3;
                case DayOfWeek.Thursday: //dia da semana => Quinta
                    return 4;
                case DayOfWeek.Friday: //dia da semana => Sexta
                    return 5;
                case DayOfWeek.Saturday: //dia da semana => Sábado
                    return 6;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Recupera o código do enum <b>System.DayOfWeek</b>
        /// passando para a versão em portugues.
        /// </summary>
        /// <param name="data">Data a ser utilizada na conversão</param>
        /// <returns>Retorna uma string com a informação retornada</returns>
        public static string DiaSemanaDataDescricao(DateTime data)
        {
            switch (data.DayOfWeek)
            {
                case DayOfWeek.Sunday: //dia da semana => Domingo
                    return "Domingo";
                case DayOfWeek.Monday: //dia da semana => Segunda
                    return "Segunda";
                case DayOfWeek.Tuesday: //dia da semana => Terça
                    return "Terça";
                case DayOfWeek.Wednesday: //dia da semana => Quarta
                    return "Quarta";
                case DayOfWeek.Thursday: //dia da semana => Quinta
                    return "Quinta";
                case DayOfWeek.Friday: //dia da semana => Sexta
                    return "Sexta";
                case DayOfWeek.Saturday: //dia da semana => Sábado
                    return "Sábado";
                default:
                    return "";
            }
        }

        public static string MesData(DateTime data, bool abreviada)
        {
            switch (data.Month)
            {
                // abreviada selects the three-letter form with a trailing dot, for example "Jan.".
                case 1: //mês => Janeiro
                    if (!abreviada) { return "Janeiro"; } else { return "Jan."; }
                case 2: //mês => Fevereiro
                    if (!abreviada) { return "Fevereiro"; } else { return "Fev."; }
                case 3: //mês => Março
                    if (!abreviada) { return "Março"; } else { return "Mar."; }
                case 4: //mês => Abril
                    if (!abreviada) { return "Abril"; } else { return "Abr."; }
                case 5: //mês => Maio
                    if (!abreviada) { return "Maio"; } else { return "Mai."; }
                case 6: //mês => Junho
                    if (!abreviada) { return "Junho"; } else { return "Jun."; }
                case 7: //mês => Julho
                    if (!abreviada) { return "Julho"; } else { return "Jul."; }
                case 8: //mês => Agosto
                    if (!abreviada) { return "Agosto"; } else { return "Ago."; }
                case 9: //mês => Setembro
                    if (!abreviada) { return "Setembro"; } else { return "Set."; }
                case 10: //mês => Outubro
                    if (!abreviada) { return "Outubro"; } else { return "Out."; }
                case 11: //mês => Novembro
                    if (!abreviada) { return "Novembro"; } else { return "Nov."; }
                case 12: //mês => Dezembro
                    if (!abreviada) { return "Dezembro"; } else { return "Dez."; }
                default:
                    return "";
            }
        }
        /// <summary>
        /// Grava o log realizado no módulo de acordo com os parâmetros enviados ao método.
        /// </summary>
        /// <param name="modulo">Parametriza o módulo que esta sendo utilizado no momento</param>
        /// <param name="acao">Descreve a ação que esta sendo realizada no sistema no momento</param>
        /// <param name="mensagem">Efetua a descrição da ação que é realizada no momento</param>
        public static void GravaLogModulo(EN_Modulos modulo, ENN_AcaoDireito acao, string mensagem = "")
        {
            var log = new MDN_Log(new MDN_Modulo(modulo), MDN_GlobalVars.Usuario);

            // An empty message records only the action.
            if (mensagem != "")
            {
                log.GravaLog(acao, mensagem);
            }
            else
            {
                log.GravaLog(acao);
            }
        }
        /// <summary>
        /// Realiza uma busca no banco de dados relacionando em um 
        /// valor retornado
        /// </summary>
        /// <param name="sentenca">Valor passado como parâmetro para a pesquisa</param>
        /// <returns>Retorna um <b>Ldx_DbDataTable</b> com os valores encontrados</returns>
		public static Ldx_DbDataTable ExecutaSelectDataTable(string sentenca)
		{
			return Conexao.Connection.SelectTable(sentenca);
		}
        /// <summary>
        /// Valida se a string passada como parâmetro esta vazia
        /// Caso esteja vazia devolve o valor do parâmetro textoSub
        /// </summary>
        /// <param name="texto">Texto que deverá ser validado</param>
        /// <param name="textoSub">Texto que substituirá caso o texto seja nulo ou vazio</param>
        /// <returns>Retorna um valor do tipo <b>string</b></returns>
		public static string SubstituiVazio(string texto, string textoSub)
		{
            // Whitespace-only text is treated as empty and replaced.
            if ((texto == null) || (texto.Trim() == ""))
			{
				return textoSub;
			}
			else
			{
				return texto;
			}
		}
        /// <summary>
        /// Adiciona um acao a um arquivo html no caso o texto passado como parâmetro
        /// </summary>
        /// <param name="builderResumo">valor a ser utilizado para adicionar o texto passado como parâmetro</param>
        /// <param name="handle">Handle para ser adicionado relacionando com o builderResumo</param>
        /// <param name="texto">Texto a ser adiconado no builderResumo</param>
        public static void WriteLineHTML(ref StringBuilder builderResumo, ref IntPtr handle, string texto)
        {
            builderResumo.Append(texto);
        }
        /// <summary>
        /// Recupera a informação se o banco de dados esta ok
        /// </summary>
        /// <returns>Retorna um valor logico visando as funcionalidades do sistema depende de um banco estável para funcionar</returns>
        public static bool BancoEstaOK()
        {
            // A missing state file counts as OK. An empty file counts as not OK. Otherwise only
            // the first character matters: '1' means OK.
            if (!File.Exists(MDN_Diretorios.DirDados + NOME_ARQUIVO_ESTADO_BANCO))
            {
                return true;
            }

            var conteudoArquivo = File.ReadAllText(MDN_Diretorios.DirDados + NOME_ARQUIVO_ESTADO_BANCO);

            if (conteudoArquivo.Length == 0)
            {
                return false;
            }

            return conteudoArquivo[0] == '1';
        }
        /// <summary>
        /// Cria um arquivo de texto que recupera o banco de dados para trabalhar de forma continua
        /// visando a persistência dos dados entre uma versão e outra
        /// </summary>
        /// <param name="estado">Valor logico que verifica se o estado do banco esta de acordo</param>
        public static void SetaEstadoBanco(bool estado)
        {
            // Writes a single character, "1" or "0", which BancoEstaOK reads back as its first
            // character.
            File.WriteAllText(MDN_Diretorios.DirDados + NOME_ARQUIVO_ESTADO_BANCO, estado ? "1" : "0");
        }

        /// <summary>
        /// Recupera o código da equipe que esta sendo carregada no momento
        /// </summary>
        /// <returns>Retorna o código do enum de equipe como uma <b>string</b></returns>
        public static string CodigoEquipeCarga()
        {
            string retorno = "";

            string select = " SELECT CDEQP FROM TMVSEQPCARGA ";

            Ldx_DbDataReader readerDB = Conexao.Connection.SelectReader(select);

            if (!readerDB.IsEmpty)
            {
                retorno = readerDB.FieldByName("CDEQP").AsString;
            }

            readerDB.Close();
            readerDB.Dispose();

            return retorno;
        }

        public static string SelecionaTagLicenca()
        {
            string TAG = "";
            // Returns "" when the column is missing or the table has no rows.
            if (Conexao.Connection.ExisteField("TMVSPARAMGL", "DSTAG"))
            {
                string select = " SELECT DSTAG FROM TMVSPARAMGL ";
                Ldx_DbDataReader readerDB = Conexao.Connection.SelectReader(select);
                if (!readerDB.IsEmpty)
                {
                    TAG = readerDB.FieldByName("DSTAG").AsString;
                }
                readerDB.Close();
                readerDB.Dispose();
            }
            return TAG;
        }

        public const string NOME_ARQUIVO_LOG = "log_landix.log";
        private static Ldx_Log.EN_NiveisLog _nivelLogSolicitado = Ldx_Log.EN_NiveisLog.DETALHADO; //Nível de log geral para gravar no log do arquivo (configurar aqui para atualizar em todos os locais do sistema)
        public static Ldx_Log _logGeral = null;
        /// <summary>
        /// Escreve o log geral para identificação de erros no sistema
        /// </summary>
        /// <param name="textoParaEscrever">Descrição do log a ser realizado</param>
        /// <param name="nivel">Valor do nivél de log realizado</param>
        public static void EscreveLogGeral(string textoParaEscrever, Ldx_Log.EN_NiveisLog nivel)
        {
            //--> Inicializa no primeiro uso caso não tenha nada instanciado ainda, exita em memória o objeto com ele mesmo já que é estático
            if (MDN_GlobalVars._logGeral == null)
            {
                // The log is created lazily on first use. SetaNivelLogDesejado sets it back to
                // null so the next write rebuilds it with the new level. This construction is
                // outside the try below, so it can still throw.
                MDN_GlobalVars._logGeral = new Ldx_Log(MDN_Diretorios.DirLog + NOME_ARQUIVO_LOG, 20, 1024, _nivelLogSolicitado, Encoding.Default);
                MDN_GlobalVars._logGeral.EscreveLog("Instanciou o componente de log", Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
            }
            //--> Escreve o log apenas com try / catch para garantir que nunca irá quebrar os fluxos de negócio por estar escrevendo log
            try
            {
                _logGeral.EscreveLog(textoParaEscrever, nivel);
            }
            catch
            {
            }
        }

        public static bool TesteBase64(string s)
        {
            s = s.Trim();
            // The length must be a multiple of 4, and up to three '=' are allowed at the end. An
            // empty or all-whitespace string passes.
            return (s.Length % 4 == 0) && System.Text.RegularExpressions.Regex.IsMatch(s, @"^[a-zA-Z0-9\+/]*={0,3}$", System.Text.RegularExpressions.RegexOptions.None);
        }
        public delegate void DEN_VoidSemParametros();

        /// <summary>
        /// Records the connection state around database operations, such as before and after the
        /// backup, so log entries show whether the database was open or in a transaction.
        /// </summary>
        public static void GravaStatusBancoLog()
        {
            string conexao = "";
            if (Conexao.Connection == null)
            {
                conexao = "Persistencia.Conexao.Connection == null";
            }
            else
            {
                conexao = "IdfBanco=" + Conexao.IdfBanco.ToString() +
                            "; DiretorioBanco=" + Conexao.DiretorioBanco +
                            "; IsOpen=" + Conexao.Connection.IsOpen.ToString() +
                            "; InTransaction=" + Conexao.Connection.InTransaction.ToString() +
                            "; DataBaseType=" + Conexao.Connection.DataBaseType.ToString() +
                            "; MDN_Diretorios.DirDados" + MDN_Diretorios.DirDados;
            }
            EscreveLogGeral("Status Banco Dados: " + conexao, Ldx_Log.EN_NiveisLog.DINAMICA_DE_USO);
        }

        public static MDN_GlobalVars.DEN_VoidSemParametros _GravaTotaisDadosBanco = null;

        /// <summary>
        /// Does nothing unless a handler was assigned to _GravaTotaisDadosBanco.
        /// </summary>
        public static void GravaQuantidadeDadosDescarregarLog()
        {
            if (_GravaTotaisDadosBanco != null)
            {
                _GravaTotaisDadosBanco();
            }
        }


        public static string RecuperaDiretorioPrimeiraImagem(string mascara)
        {
            string localDir = ""; //--> No web não possui o diretório estático, devendo efetuar o download em tempo de execução
            // The subfolder is derived from the mask itself, so each mask is looked up in its own
            // folder.
            localDir = MDN_Diretorios.DirArquivosImagens + Ldx_OtimizaArmazenamentoArquivos.ObtemDiretorio(mascara);

            if (!Directory.Exists(localDir))
            {
                return "";
            }

            try
            {
                // Only the first file matching the mask is returned, in whatever order the file
                // system lists them. A missing folder, no match or an I/O error all give "".
                string[] arquivosImagens = Directory.GetFiles(localDir, mascara + "*.*");
                if (arquivosImagens.Length > 0)
                {
                    return arquivosImagens[0]; //--> Pega simplesmente a primeira imagem que encontrou
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static bool EstaIniciando = false;
        public static bool EstaEntrandoEmPausa = false;

        public static void SetaNivelLogDesejado(Ldx_Log.EN_NiveisLog nivelDesejado)
        {
            _nivelLogSolicitado = nivelDesejado;
            // Dropping the instance makes the next EscreveLogGeral call recreate the log with
            // nivelDesejado.
            _logGeral = null;
        }

        public static Ldx_Log.EN_NiveisLog GetNivelLogDesejado()
        {
            return _nivelLogSolicitado;
        }

        public static string TrataAspasSimples(string texto)
        {
            return Ldx_Object.TrataAspasSimples(texto);
        }

        public static string RemoveCaracteresFilter(string textoBusca)
        {
            return textoBusca.Replace("%", "").Replace("*", "");
        }

        public static string TrataFilterLike(string filtro, string campo)
        {
            // Quotes are escaped after the '*' removal and before the split, so the quotes added
            // by the split are not doubled.
            filtro = filtro.Replace("*", ""); //--> Asteriscos ficam por conta da busca que faz q som somente SQL
            filtro = TrataAspasSimples(filtro); //--> Filtro que adiciona duas aspas simples para escapar da busca
            if (filtro.IndexOf("%") >= 0)
            {
                // Each '%' splits the filter into an extra LIKE condition on the same field. For
                // example, "ab%cd" with campo X becomes "ab%' AND X LIKE '%cd". The caller must
                // wrap the result in its own opening and closing quote.
                return filtro.Replace("%", "%' AND " + campo + " LIKE '%");
            }
            return filtro;
        }

        public static bool IdfExisteEquipeTreinamento = false;

        public static string latitude = "";
        public static string longitude = "";
        public static string ConvertASCIItoUTF8(string str)
        {
            var ascii = Encoding.ASCII;
            var utf8 = Encoding.UTF8;

            // The string is encoded as UTF-8 and then decoded as ASCII. Every byte above 127 turns
            // into '?', so only 7-bit characters survive.
            var asciiBytes = utf8.GetBytes(str);

            var utfBytes = Encoding.Convert(ascii, utf8, asciiBytes);

            var utfChars = new char[utf8.GetCharCount(utfBytes, 0, utfBytes.Length)];

            utf8.GetChars(utfBytes, 0, utfBytes.Length, utfChars, 0);

            return new string(utfChars);
        }

        public static bool IdfModuloMensagem
		{
			get
			{
				// "-1" marks "not yet computed". The right is looked up once and then cached as
				// "1" or "0" for the rest of the process, because the shown code never resets it.
				if (_idfModuloMensagem == "-1")
				{
					_idfModuloMensagem = new MDN_Direitos(ParametrosPerfil.Perfil, new MDN_Modulo(EN_Modulos.MENSAGENS)).View ? "1" : "0";
				}
				return _idfModuloMensagem == "1";
			}
		}

		private static string _idfModuloMensagem = "-1";

		/// <summary>
		/// Verifica se documento enviado está correto de acordo com o CRC
		/// </summary>
		public static bool ValidaSenhaCRC32(string senha, string str)
		{
			// The CRC is reduced to 0..9999 and compared as an unpadded decimal string. So a CRC
			// ending in 0042 matches "42", not "0042".
			uint crc = (new lmmcwrp.Ldx_LandixUtil().StrCRC32(str) % 10000);

			return senha.Equals(crc.ToString());
		}

        public static bool VersaoCargaDiferente = false;

        public static int BuscaCasasDecimais()
        {
            int decimais = 2;
            if (Conexao.Connection.ExisteField("TMVSPARAMGL", "NUARVP"))
            {
                // NUARVP is read from the first row. When the column does not exist, 2 decimal
                // places are used.
                Ldx_DbDataReader parametrosGDB = Conexao.Connection.SelectReader("SELECT NUARVP FROM TMVSPARAMGL");
                decimais = parametrosGDB.FieldByName("NUARVP").AsInteger;
                parametrosGDB.Close();
                parametrosGDB.Dispose();
            }
            return decimais;
        }

        public static void AtualizaInformacoesAparelhoEquipe()
        {
            // Device details are stored only when the team table has the device columns. Any
            // failure while reading or saving is caught, so login and load continue.
            if (Conexao.Connection.ExisteField("TMVSEQP", "DSMAAP"))
            {
                try
                {
                    Usuario.Equipe.DesMarcaAparelho = Android.OS.Build.Manufacturer.ToUpper();
                    Usuario.Equipe.DesModeloAparelho = Android.OS.Build.Model.ToUpper();
                    // Bytes divided twice by 1024 gives megabytes, rounded down.
                    Usuario.Equipe.QtdMemoriaAparelho = getTotalInternalMemorySize() / 1024 / 1024;

                    Usuario.Equipe.DesSOAparelho = "ANDROID";
                    Usuario.Equipe.VersaoSOAparelho = Android.OS.Build.VERSION.Release;

                    Usuario.Equipe.Update();
                }
                catch (Exception ex)
                {
                    String msg = ex.Message;
                }
            }
        }

        public static long getTotalInternalMemorySize()
        {
            StatFs stat = new StatFs(global::Android.OS.Environment.DataDirectory.Path);
            long blockSize = stat.BlockSize;
            // BlockSize is held in a long before multiplying, so the product is computed in 64
            // bits. The result is in bytes.
            return stat.BlockCount * blockSize;
        }

        private static string EscapaTextoJavaScript(string texto)
        {
            return texto.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        }

        public static void CreateJavaScript(Ldx_DbDataTable DTGEO, ref string msg)
        {
            try
            {
                //Testando se já  existi o JavaScript criado
                if (Ldx_File.Existe(MDN_Diretorios.DirMidia_Geolocalizacao + "posicao.js"))
                {
                    Ldx_File.Deleta(MDN_Diretorios.DirMidia_Geolocalizacao + "posicao.js");
                }

                StreamWriter SW = new StreamWriter(MDN_Diretorios.DirMidia_Geolocalizacao + "posicao.js");

                // The map centre is taken from the row the table is currently positioned on,
                // before First() is called.
                SW.WriteLine("var VLLAT  = " + DTGEO.FieldByName("VLLAT").DecimalFormat(6).Coma2Point().AsString + ";");
                SW.WriteLine("var VLLONG = " + DTGEO.FieldByName("VLLONG").DecimalFormat(6).Coma2Point().AsString + ";");
                SW.WriteLine("var GEOJSON = ");
                SW.WriteLine("{ ");
                SW.WriteLine("   type: 'FeatureCollection', ");
                SW.WriteLine("          'features': ");
                SW.WriteLine("   [ ");

                // When the table is empty, the features array is written empty.
                if (DTGEO.First())
                {
                    do
                    {
                        SW.WriteLine("      { ");
                        SW.WriteLine("         'type': 'Feature', ");
                        // The point is written as longitude first, then latitude, which is the
                        // GeoJSON coordinate order. Values are fixed to 6 decimals with a dot
                        // separator so they are valid JavaScript numbers.
                        SW.WriteLine("         'geometry': {'type': 'Point', 'coordinates': [" + DTGEO.FieldByName("VLLONG").DecimalFormat(6).Coma2Point().AsString + "," + DTGEO.FieldByName("VLLAT").DecimalFormat(6).Coma2Point().AsString + "]}, ");
                        SW.WriteLine("         'properties': ");
                        SW.WriteLine("             { ");
                        // '&' is removed and line breaks in the description become <br>, so the
                        // text stays on one line inside the quoted string.
                        SW.WriteLine("                'Title': '" + EscapaTextoJavaScript(DTGEO.FieldByName("TITULO").RemoveChars(new char[] { '&' }).AsString) + "', ");
                        SW.WriteLine("                'Description': '" + EscapaTextoJavaScript(DTGEO.FieldByName("DESCRICAO").RemoveChars(new char[] { '&' }).AsString.Replace("\n", "<br>")) + "' "); //--> Para ?nao quebrar o xml do mapa
                        SW.WriteLine("             }");
                        SW.WriteLine("      },");
                    } while (DTGEO.Next());
                }

                SW.WriteLine("   ] ");
                SW.WriteLine("} ");
                SW.Close();
            }
            catch
            {
                Ldx_File.Deleta(MDN_Diretorios.DirMidia_Geolocalizacao + "posicao.js");
                msg = "Não foi possível montar o arquivo com as coordenadas para geoposicionamento!";
            }
        }
	}
}
