/*
 * Runs the end-of-day unload. It checks preconditions, then records control and statistics data in
 * one transaction and closes the database. It writes each table into a ZFX export file in the
 * export folder, reopens the database and, in a second transaction, clears or re-flags what was
 * exported before taking a backup. Each step reports through a bool, with errors in a ref message
 * string, and Gerar stops at the first false. Shared state is Persistencia.Conexao.Connection and
 * the user, team and parameters in MDN_GlobalVars. A separate routine purges old order and related
 * rows by configured day counts.
 */
namespace Modelo
{
	public class MD_DescargaDiaria
	{
		// Arquivo da descarga gerada e ainda não enviada, na pasta de exportação
		public const string s_NomeArquivoDescargaPendente = "87654321.zfx";

		/// <summary>
		/// Clears the tables already uploaded and moves the remaining records to their unloaded
		/// status, with closed orders becoming DESCARREGADO. The || chain short-circuits, so the
		/// first step that returns false skips all later steps. Steps that ran before it are not
		/// reversed here; Gerar runs this inside a transaction and rolls it back on false.
		/// </summary>
		public static bool RemoveFechamentoDia()
		{
			if ((!MD_DiaVisita.RemoveALL() || !MD_VendedorVsCliente.RemoveALL()) || (!MD_LevantamentoEstoque.RemoveALL() || !MD_Cliente.RemoveALL() || !MD_ClienteEnderecos.RemoveALL() || !MD_MotivoExclusaoCliente.RemoveALL() || !MD_EstatisticaEquipe.RemoveALL() || !MD_ClientesNaoCompraram.RemoveAll() || !MD_ItemPesquisaPrecos.RemoveALL() || !MDN_Log.RemoveALL() || !MD_Contato.RemoveALL() || !MD_ClienteProspeccao.RemoveALL() || !MDS_PesquisaMotivoNaoPesquisa.RemoveAll() || !MDS_GPSPesquisa.RemoveAll() || !MDS_PesquisaResposta.ExcluirRespPesqERelPesAmos() || !MD_HistoricoEventoCliente.RemoveALL()) || (!MD_Pedido.UpdateStatusPedido(ENN_StatusPedido.FECHADO, ENN_StatusPedido.DESCARREGADO) || !MD_MotivoNaoVenda.UpdateStatusDescarregado() || !MD_CoordenadasGeograficas.UpdateStatusDescarregado()))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true as soon as any of the fifteen checked tables reports records awaiting
		/// unload. The &amp;&amp; chain stops at the first table that has some, and the last
		/// table's answer is returned only when all fourteen before it have none.
		/// </summary>
		public static bool VerificaRegistrosPendentes()
		{
			if (!MD_Cliente.ExisteDescarga() && !MD_ClienteEnderecos.ExisteDescarga() && !MD_DiaVisita.ExisteDescarga() && !MD_MotivoNaoVenda.ExisteDescarga() && !MD_MotivoExclusaoCliente.ExisteDescarga() && !MD_LevantamentoEstoque.ExisteDescarga() && !MD_CoordenadasGeograficas.ExisteDescarga() && !MD_ItemPesquisaPrecos.ExisteDescarga() && !MD_Pedido.ExisteDescarga() && !MD_Contato.ExisteDescarga() && !MDS_PesquisaMotivoNaoPesquisa.ExisteDescarga() && !MDS_GPSPesquisa.ExisteDescarga() && !MD_ClienteProspeccao.ExisteDescarga() && !MDS_PesquisaResposta.ExisteDescarga())
			{
				return MD_HistoricoEventoCliente.ExisteDescarga();
			}
			return true;
		}

		/// <summary>
		/// Builds one control record for this unload from the current team's counts and the current
		/// time. Module-specific balance consolidation runs before the record is written, so a
		/// failed consolidation means no record is saved.
		/// </summary>
		private static bool GeraGravaStatusDescarga(ref string msgErro)
		{
			MDN_Descarga mDN_Descarga = new MDN_Descarga();
			mDN_Descarga.NumVersao = MDN_AssemblyInformation.Version;
			mDN_Descarga.Equipe = MDN_GlobalVars.Usuario.Equipe;
			mDN_Descarga.DatProcessamento = System.DateTime.Now;
			mDN_Descarga.QtdPedidos = MDN_GlobalVars.Usuario.Equipe.QuantidadePedidoDescarga(false, true);
			mDN_Descarga.QtdCliNovo = MDN_GlobalVars.Usuario.Equipe.QuantidadeClientes(ENN_StatusRegistro.INCLUIDO);
			mDN_Descarga.QtdCliAlt = MDN_GlobalVars.Usuario.Equipe.QuantidadeClientes(ENN_StatusRegistro.ALTERADO);
			mDN_Descarga.QtdCliExc = MDN_GlobalVars.Usuario.Equipe.QuantidadeClientes(ENN_StatusRegistro.EXCLUIDO);
			mDN_Descarga.QtdPedCliNovo = MDN_GlobalVars.Usuario.Equipe.QuantidadePedidosCliente(ENN_StatusRegistro.INCLUIDO);
			mDN_Descarga.QtdMotNaoVenda = MDN_GlobalVars.Usuario.Equipe.QuantidadeMotivosNaoVenda();
			mDN_Descarga.QtdPesquisas = MDN_GlobalVars.Usuario.Equipe.QuantidadePesquisaDescarga();
			mDN_Descarga.SessaoLMMS = "";
			mDN_Descarga.Acao = "DF";
			// Only MODULO_1 consolidates debit/credit and only MODULO_2 consolidates spot orders;
			// any other module goes straight to writing the record.
			if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1)
			{
				if (!mDN_Descarga.Equipe.ConsolidaSaldoDebitoCredito())
				{
					msgErro = "Não foi possível consolidar o saldo de débito/crédito!";
					return false;
				}
			}
			else if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_2 && !mDN_Descarga.Equipe.ConsolidaSaldoPedidosSpot())
			{
				msgErro = "Não foi possível consolidar o saldo de pedidos spot!";
				return false;
			}
			// When Gravar fails, msgErro is left as it was. Gerar overwrites msgErro with its own
			// text on any false from this method, including the consolidation messages set above.
			if (!mDN_Descarga.Gravar())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a non-empty export file was produced and the local data was
		/// updated; on every false return msgErro holds the reason. Control data is committed
		/// before the file is built, and exported rows are cleared only after the file passes its
		/// checks.
		/// </summary>
		public static bool Gerar(string pathArqDescarga, ref string msgErro)
		{
			// The control record, statistics and non-buyer information are written together; any
			// of the three failing rolls all of them back.
			Persistencia.Conexao.Connection.StartInicaTransaction();
			if (!GeraGravaStatusDescarga(ref msgErro))
			{
				Persistencia.Conexao.Connection.Rollback();
				msgErro = "Não foi possível gravar os dados de controle de descarga!";
				return false;
			}
			if (!MD_EstatisticaEquipe.GeraEstatisticaDescarga())
			{
				Persistencia.Conexao.Connection.Rollback();
				msgErro = "Não foi possível gerar os dados do controle de estatística!";
				return false;
			}
			if (!MD_ClientesNaoCompraram.GeraInformacoes())
			{
				Persistencia.Conexao.Connection.Rollback();
				msgErro = "Não foi possível gerar os dados do controle de clientes que não compraram!";
				return false;
			}
			Persistencia.Conexao.Connection.Commit();
			// The database is committed and closed before the export file is built, and it stays
			// closed until it is reopened after the file has been checked.
			if (!Persistencia.Conexao.Connection.Close())
			{
				msgErro = "Não foi possível fechar a conexão com a base de dados!";
				return false;
			}
			// Removes any earlier pending file so the export starts from an empty file.
			System.Landix.Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
			MDN_LdxZFX mDN_LdxZFX = new MDN_LdxZFX();
			// The export reads from pckdb.db3 in the data folder and writes to the pending file in
			// the export folder.
			if (!mDN_LdxZFX.Export_Open(MDN_Diretorios.DirExportacao + "87654321.zfx", MDN_Diretorios.DirDados + "pckdb.db3"))
			{
				msgErro = "Não foi possível criar o arquivo de descarga!";
				return false;
			}
			// The first table that fails sets its message, and the else-if chain skips every later
			// table. Control then falls through to close the export and delete the partial file,
			// so a failed unload leaves no file behind.
			if (!MDN_Descarga.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de controle de descarga [TMVSDESCARGA]!";
			}
			else if (!MD_Equipe.Descarregar(ref mDN_LdxZFX, MDN_GlobalVars.Usuario.Equipe.Codigo))
			{
				msgErro = "Não foi possível gerar a descarga da tabela de equipe [TMVSEQP]";
			}
			else if (!MDN_Log.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de logs [TMVSLOG]!";
			}
			else if (!MD_Cliente.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de clientes [TMVOCLI]!";
			}
			else if (!MD_ClienteEnderecos.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de endereços dos clientes [TMVOENDCLI]!";
			}
			else if (!MD_Pedido.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar as tabelas de pedido [TMVSCAB/TMVSITE/TMVSPRAZOS/TMVSCOMBPROMPED]!";
			}
			else if (!MD_MotivoNaoVenda.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de motivos de não venda [TMVSMNVCL]!";
			}
			else if (!MD_LevantamentoEstoque.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de levantamento de estoque [TMVSLVCL]!";
			}
			else if (!MD_CoordenadasGeograficas.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de coordenadas geográficas coletadas das equipes de venda [TMVSEQPGPS]!";
			}
			else if (!MD_MotivoExclusaoCliente.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de motivos de exclusão de clientes [TMVSMECL]!";
			}
			else if (!MD_DiaVisita.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de dias de visita [TMVOVIS]!";
			}
			else if (!MD_EstatisticaEquipe.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de estatistica da equipe [TMVSESTATISTICA]!";
			}
			else if (!MD_ClientesNaoCompraram.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de clientes que não compraram [TMVSCLNCP]!";
			}
			else if (!MD_ItemPesquisaPrecos.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de clientes que não compraram [TMVSCLPESQ]!";
			}
			else if (!MD_SaldoSpot.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de saldo de pedidos spot [TMVSSALDOSPOT]!";
			}
			else if (!MD_Contato.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de contatos [TMVOCONTATO]!";
			}
			else if (!MDS_PesquisaResposta.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Não foi possível gerar a descarga da tabela de respostas de pesquisa [TPRESPPERG]";
			}
			else if (!MDS_PesquisaMotivoNaoPesquisa.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Não foi possível gerar a descarga da tabela de motivos de não pesquisa [TPMNPPESQ]";
			}
			else if (!MDS_GPSPesquisa.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Não foi possível gerar a descarga da tabela de coleta GPS da pesquisa [TPGPSPESQ]";
			}
			else if (!MD_ClienteProspeccao.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de clientes em prospecção [TMVOPROSPEC]!";
			}
			else if (!MD_HistoricoEventoCliente.Descarregar(ref mDN_LdxZFX))
			{
				msgErro = "Erro ao descarregar a tabela de histórico de relacionamento com o cliente [TMVOHERC]!";
			}
			else
			{
				// The export is closed before the size and ZFX identification are read, so both
				// checks see the finished file.
				mDN_LdxZFX.Export_Close();
				System.IO.FileInfo fileInfo = new System.IO.FileInfo(MDN_Diretorios.DirExportacao + "87654321.zfx");
				// Because || short-circuits, the length is read only when Identify accepts the
				// file. A file that fails identification or has zero bytes is treated as having no
				// data.
				if (!lmmcwrp.LandixZFX.Identify(MDN_Diretorios.DirExportacao + "87654321.zfx") || fileInfo.Length == 0)
				{
					System.Landix.Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
					msgErro = "Não existem informações na descarga!\n\nO arquivo foi removido!";
				}
				else
				{
					// Reopening is needed because the connection was closed before the export.
					if (!Persistencia.Conexao.Connection.Open())
					{
						msgErro = "Não foi possível abrir a conexão com a base de dados após a geração do arquivo de descarga!";
					}
					else
					{
						// Runs before the empty-file check below, and its result is not checked.
						MD_Pedido.AtualizarCotasPesos();
						if (DeletaArquivoDescargaVazio())
						{
							msgErro = "Não existem informações na descarga!\n\nO arquivo foi removido!";
						}
						else
						{
							// The clean-up transaction starts only once a valid file exists. On
							// rollback the file is deleted below, so the records stay pending for
							// the next unload.
							Persistencia.Conexao.Connection.StartInicaTransaction();
							if (!RemoveFechamentoDia())
							{
								Persistencia.Conexao.Connection.Rollback();
								msgErro = "Erro ao atualizar os dados descarregados!";
							}
							else
							{
								Persistencia.Conexao.Connection.Commit();
								// The backup runs only after the clean-up has been committed.
								MDN_Backup.Gerar();
								return true;
							}
						}
					}
				}
				// Every failure inside this branch ends here and removes the pending file.
				System.Landix.Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
				return false;
			}
			mDN_LdxZFX.Export_Close();
			System.Landix.Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
			return false;
		}

		/// <summary>
		/// Returns true only when the pending file existed and was deleted for failing ZFX
		/// identification or having zero length. It returns false when the file is absent or looks
		/// valid.
		/// </summary>
		public static bool DeletaArquivoDescargaVazio()
		{
			if (System.Landix.Ldx_File.Existe(MDN_Diretorios.DirExportacao + "87654321.zfx"))
			{
				System.IO.FileInfo fileInfo = new System.IO.FileInfo(MDN_Diretorios.DirExportacao + "87654321.zfx");
				if (!lmmcwrp.LandixZFX.Identify(MDN_Diretorios.DirExportacao + "87654321.zfx") || fileInfo.Length == 0)
				{
					System.Landix.Ldx_File.Deleta(MDN_Diretorios.DirExportacao + "87654321.zfx");
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only MODULO_1 has unload checks; for every other module this returns true. On false,
		/// msgAlerta holds the text to show.
		/// </summary>
		public static bool ValidaDescarga(ref string msgAlerta)
		{
			if (MDN_GlobalVars.ParametrosGlobais.IdfModuloPedido == EN_ModuloPedido.MODULO_1 && !ValidaDescargaPedidoMD1(ref msgAlerta))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Blocks the unload in two cases. The first is when filtering by visit day is on,
		/// unloading with unvisited clients is not allowed, and the team still has an unvisited
		/// client. The second is when debit/credit is kept per seller, negative balances are not
		/// allowed, and a team with orders has a negative balance.
		/// </summary>
		private static bool ValidaDescargaPedidoMD1(ref string msgAlerta)
		{
			if (MDN_GlobalVars.ParametrosPerfil.IdfFiltroDiaVisita && !MDN_GlobalVars.ParametrosPerfil.IdfDescargaClienteNaoVisitado && MDN_GlobalVars.Usuario.Equipe.PossuiClienteNaoVisitado())
			{
				msgAlerta = "Existe(m) cliente(s) que ainda não foi(ram) visitado(s) no dia!\n\nNão será possível gerar o arquivo de descarga.";
				return false;
			}
			if (MDN_GlobalVars.ParametrosPerfil.IdfMantemSaldoDebitoCredito == EN_TipoDebitoCredito.CALCULA_POR_VENDEDOR && !MDN_GlobalVars.ParametrosPerfil.IdfPermiteDescargaSaldoNeg)
			{
				MD_Equipe mD_Equipe = new MD_Equipe();
				// Selects only the teams that have at least one row in TMVSCAB; if there are none,
				// the balance check passes.
				string query = "SELECT EQP.CDEQP AS CDEQP   FROM TMVSEQP EQP  WHERE EQP.CDEQP IN(SELECT CDEQP FROM TMVSCAB)";
				using (System.Landix.Ldx_DbDataTable ldx_DbDataTable = Persistencia.Conexao.Connection.SelectTable(query))
				{
					if (ldx_DbDataTable.RecordCount > 0)
					{
						ldx_DbDataTable.First();
						// Walks the rows from First until Next returns false and stops at the
						// first team whose balance is negative.
						while (true)
						{
							if (!mD_Equipe.SaldoDebitoCreditoNegativo(ldx_DbDataTable.FieldByName("CDEQP").AsString))
							{
								if (!ldx_DbDataTable.Next())
								{
									break;
								}
								continue;
							}
							msgAlerta = "O saldo de débito/crédito está negativo!\n\nNão será possível gerar o arquivo de descarga.";
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Purges rows older than NumDiasManutencao days. It then runs the IDORCA '1' purge, which
		/// uses its own day count.
		/// </summary>
		public static void ExecutaManutencaoTabelasFixas()
		{
			// The negative day count turns AddDays into a cutoff in the past. For example, 30
			// gives midnight 30 days before today, and only rows dated strictly before that are
			// deleted. A value of 0 puts the cutoff at midnight today.
			int num = MDN_GlobalVars.ParametrosGlobais.NumDiasManutencao * -1;
			string text = "";
			// Child rows are deleted before TMVSCAB, because these subqueries find their orders
			// through TMVSCAB; deleting the headers first would leave the children behind.
			text = " DELETE FROM TMVSITE  WHERE CDPED IN (  SELECT CDPED  FROM TMVSCAB  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "   AND IDSTS IN('" + 2 + "', '" + 9 + "')    AND IDORCA = '0')";
			Persistencia.Conexao.Connection.Execute(text);
			text = " DELETE FROM TMVSPRAZOS  WHERE CDPED IN (  SELECT CDPED  FROM TMVSCAB  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "   AND IDSTS IN('" + 2 + "', '" + 9 + "')    AND IDORCA = '0')";
			Persistencia.Conexao.Connection.Execute(text);
			text = " DELETE FROM TMVSCOMBPROMPED  WHERE CDPED IN (  SELECT CDPED  FROM TMVSCAB  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "   AND IDSTS IN('" + 2 + "', '" + 9 + "')    AND IDORCA = '0')";
			Persistencia.Conexao.Connection.Execute(text);
			text = " DELETE FROM TMVSITEDESEJO  WHERE CDPED IN (  SELECT CDPED  FROM TMVSCAB  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "   AND IDSTS IN('" + 2 + "', '" + 9 + "')    AND IDORCA = '0')";
			Persistencia.Conexao.Connection.Execute(text);
			// The headers go last, using the same date, IDSTS and IDORCA filters as their
			// children.
			text = " DELETE FROM TMVSCAB  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "   AND IDSTS IN('" + 2 + "', '" + 9 + "')    AND IDORCA = '0' ";
			Persistencia.Conexao.Connection.Execute(text);
			// Items are removed before their TMVSCBPEDRETORNOFIX headers, for the same subquery
			// reason.
			text = " DELETE FROM TMVSITPEDRETORNOFIX  WHERE CDPED IN (  SELECT CDPED FROM TMVSCBPEDRETORNOFIX  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + " ) ";
			Persistencia.Conexao.Connection.Execute(text);
			text = " DELETE FROM TMVSCBPEDRETORNOFIX  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num));
			Persistencia.Conexao.Connection.Execute(text);
			text = " DELETE FROM TMVSSTSRETORNOFIX  WHERE DTPROC < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num));
			Persistencia.Conexao.Connection.Execute(text);
			// These two tables lose only rows with IDSTS '1' that are older than the cutoff.
			text = " DELETE FROM TMVSMNVCL  WHERE DTMNV < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "   AND IDSTS = '1' ";
			Persistencia.Conexao.Connection.Execute(text);
			text = " DELETE FROM TMVSEQPGPS  WHERE DTCLTA < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "   AND IDSTS = '1' ";
			Persistencia.Conexao.Connection.Execute(text);
			ExecutaManutencaoOrcamentos();
		}

		private static void ExecutaManutencaoOrcamentos()
		{
			// A day count of zero turns this purge off.
			if (MDN_GlobalVars.ParametrosGlobais.NumDiasManutencaoOrcamentos != 0)
			{
				int num = MDN_GlobalVars.ParametrosGlobais.NumDiasManutencaoOrcamentos * -1;
				string text = "";
				// Items are deleted before their headers, because the subquery selects the orders
				// from TMVSCAB.
				text = " DELETE FROM TMVSITE  WHERE CDPED IN (SELECT CDPED                  FROM TMVSCAB                  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "                   AND IDORCA = '1'                 )";
				Persistencia.Conexao.Connection.Execute(text);
				text = " DELETE FROM TMVSCAB  WHERE DTPED < " + Persistencia.Conexao.Connection.DateTimeToDateTimeUnix(System.DateTime.Now.Date.AddDays(num)) + "   AND IDORCA = '1' ";
				Persistencia.Conexao.Connection.Execute(text);
			}
		}
	}
}
