using System;
using System.Data;
using Persistencia;
using System.Landix;

namespace Modelo
{
	public class MD_CadOrganizacaoVendas : ModelBase
	{
		private string _codigo = "0";
		public string Codigo
		{
			get { return _codigo; }
			// Setting the code flags nothing; the queries below read it directly as the
			// organization filter.
			set { _codigo = value; }
		}

		private string _descricao = "";
		public string Descricao
		{
			get { return _descricao; }
			set 
			{
				_descricao = value; 
				this.MappingTable.Fields.Find(p=> p.Atributo =="_descricao").IncField=true;
			}
		}

		public MD_CadOrganizacaoVendas() : base(Conexao.Connection)
		{
			this.MappingTable = new MappingTable("TMVOOV");
			this.MappingTable.AddField("CDORVE","_codigo",true,true);
			this.MappingTable.AddField("DSORVE","_descricao",false, false);
		}

		public MD_CadOrganizacaoVendas (string codigo) : this()
		{
			Codigo = codigo;
			Load();
		}

		/// <summary>
		/// Prepara um valor texto para uso entre aspas simples no SQL
		/// </summary>
		private static string TextoSql(string valor)
		{
			// Doubles single quotes so the value cannot close the SQL literal, for example O'Neil
			// becomes O''Neil; null becomes an empty literal that matches nothing real.
			return valor == null ? "" : valor.Replace("'", "''");
		}

		/// <summary>
		/// Selecina as organizações de venda associadas ao código do Cliente informado
		/// </summary>
		/// <param name="codCliente">Filtra pelo código do Cliente informado</param>
		/// <returns>DataTable com os códigos e descrições concatenados as organizações de venda associadas ao cliente informado</returns>
		public Ldx_DbDataTable SelecionaOrganizacoesVendas(string codCliente)
		{
			// Filters by the client and by the logged-in user's team, so each organization appears
			// once even with several associations.
			string q = " SELECT ORG.CDORVE AS CDORVE, " +
										"        (ORG.CDORVE || ' - ' || ORG.DSORVE) AS DSORVE " +
										"   FROM TMVOOV ORG " +
										"       INNER JOIN TMVOCV ASS " +
										"          ON (ASS.CDORVE = ORG.CDORVE AND " +
										"              ASS.CDCL  = '" + TextoSql(codCliente) + "' AND " +
										"              ASS.CDEQP = '" + TextoSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "') " +
										"  GROUP BY ORG.CDORVE " +
										"  ORDER BY ORG.CDORVE ";
			return Conexao.Connection.SelectTable(q);
		}

		/// <summary>
		/// Retorna listagem com as formas de envio
		/// </summary>
		/// <returns></returns>
		public Ldx_DbDataTable SelecionaFretes()
		{
			// Organization code "1000" limits the list to the FOB incoterm only; any other code
			// returns every incoterm.
			string q = " SELECT CDINCO, " +
						"        DSINCO" +
						"   FROM TMVOINCOTERM " +
						(_codigo == "1000" ? " WHERE CDINCO = 'FOB' " : "") +
						"  ORDER BY DSINCO ";
			return Conexao.Connection.SelectTable(q);
		}

		/// <summary>
		/// Seleciona os Centros de Distribuição disponíveis na associação pra pra venda do cliente informado! Padrão, não traz subseções.
		/// </summary>
		/// <param name="codCliente">Cliente onde será pesquisado as associações de venda</param>
		/// <param name="codCanal">Canal do cliente para refinar o resultado das associações de venda</param>
		/// <returns>Ldx_DbDataTable com a lista de CDs atrelados ao Setor/Canal/Cliente informado.</returns>
		public Ldx_DbDataTable SelecionaCentrosDistribuicao(string codCliente, string codCanal)
		{
			// Filters on this organization, the channel, the client and the current team; GROUP BY
			// removes repeated centres.
			string q = " SELECT CNT.CDCEN AS CDCEN, " +
										"        (CNT.CDCEN || ' - ' || CNT.DSCEN) AS DSCEN " +
										"   FROM TMVOCENTRO CNT " +
										"       INNER JOIN TMVOCV CV " +
										"          ON (CV.CDCEN  = CNT.CDCEN AND " +
										"              CV.CDORVE = '" + TextoSql(Codigo) + "' AND " +
										"              CV.CDCANA = '" + TextoSql(codCanal) + "' AND " +
										"              CV.CDCL   = '" + TextoSql(codCliente) + "' AND " +
										"              CV.CDEQP  = '" + TextoSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "') " +
										"  GROUP BY CNT.CDCEN " +
										"  ORDER BY CNT.CDCEN ";
			return Conexao.Connection.SelectTable(q);
		}

		/// <summary>
		/// Pesquisa e retorna os grupos de preços associados ao cliente informado
		/// </summary>
		/// <param name="codCliente">Cliente onde será pesquisado as associações de venda</param>
		/// <returns>Ldx_DbDataTable com a lista de grupos de preços associados ao cliente informado.</returns>
		public Ldx_DbDataTable SelecionaGruposPrecos(string codCliente)
		{
			// Unlike the other lookups, this does not filter by team or channel.
			string q = " SELECT GPR.CDGRPC AS CDGRPC, " +
									"        GPR.DSGRPC AS DSGRPC " +
									"   FROM TMVOGP GPR " +
									"       INNER JOIN TMVOCV CV " +
									"          ON (CV.CDORVE = '" + TextoSql(Codigo) + "' AND " +
									"              CV.CDCL   = '" + TextoSql(codCliente) + "' AND " +
									"              CV.CDGRPC = GPR.CDGRPC) " +
									"  GROUP BY GPR.CDGRPC " +
									"  ORDER BY GPR.DSGRPC ";
			return Conexao.Connection.SelectTable(q);
		}

		/// <summary>
		/// Pesquisa e retorna o código do Setor de Mercado associado ao cliente/canal informados
		/// </summary>
		/// <param name="codCliente">Cliente onde será pesquisado o Codigo do Setor de Mercado</param>
		/// <param name="codCanal">Canal do cliente para refinar o resultado da pesquisa</param>
		/// <returns>Código do Setor de Mercado associado</returns>
		public string CodigoSetor (string codCliente, string codCanal)
		{
			// An empty string means no association was found.
			string cod = "";
			// If several sectors match, only the first row read is returned.
			string q = " SELECT CDSET " + 
						"   FROM TMVOCV " + 
						"  WHERE CDORVE = '" + TextoSql(Codigo) + "' " +
						"    AND CDCL   = '" + TextoSql(codCliente) +"' " + 
						"    AND CDEQP  = '" + TextoSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "' " +
						"    AND CDCANA = '" + TextoSql(codCanal) + "' " +
						"  GROUP BY CDSET ";
			Ldx_DbDataReader dr = Conexao.Connection.SelectReader(q);
			// Only the first row is read; any further rows are ignored.
			if (!dr.IsEmpty)
			{
				cod = dr.FieldByName("CDSET").AsString;
			}
			// Closed and disposed on every path except when the query or field read throws.
			dr.Close();
			dr.Dispose();
			return cod;
		}

        /// <summary>
        /// retorna o código da lista de preço informada
        /// </summary>
        public string CodigoListaPreco (string codCliente, string codCanal)
        {
            // An empty string means no association was found; with several price lists, only the
            // first row read is used.
            string cod = "";
            string q = " SELECT CDLIST " + 
                        "   FROM TMVOCV " + 
                        "  WHERE CDORVE = '" + TextoSql(Codigo) + "' " +
                        "    AND CDCL   = '" + TextoSql(codCliente) +"' " + 
                        "    AND CDEQP  = '" + TextoSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "' " +
                        "    AND CDCANA = '" + TextoSql(codCanal) + "' " +
                        "  GROUP BY CDLIST ";
            Ldx_DbDataReader dr = Conexao.Connection.SelectReader(q);
            if (!dr.IsEmpty)
            {
                cod = dr.FieldByName("CDLIST").AsString;
            }
            dr.Close();
            dr.Dispose();
            return cod;
        }
		/// <summary>
		/// Pesquisa e retorna o código do Tipo de Documento associado a organização de vendas/canal/setor informados
		/// </summary>
		/// <param name="codCanal">Canal para refinar o resultado da pesquisa</param>
		/// <param name="codSetor">Setor de Mercado para refinar o resultado da pesquisa</param>
		/// <returns>Código do Tipo de Documento associado</returns>
		public string CodigoTipoDocumento (string codCanal, string codSetor)
		{
			// Needs the sector code, usually taken from CodigoSetor; an empty sector matches
			// nothing unless stored that way.
			string cod = "";
			string q = " SELECT CDTPDO " +
						"   FROM TMVOOD " +
						"  WHERE CDORVE = '" + TextoSql(Codigo) + "' " +
						"    AND CDCANA = '" + TextoSql(codCanal) + "' " +
						"    AND CDSET  = '" + TextoSql(codSetor) + "' ";
			Ldx_DbDataReader dr = Conexao.Connection.SelectReader(q);
			if (!dr.IsEmpty)
			{
				cod = dr.FieldByName("CDTPDO").AsString;
			}
			dr.Close();
			dr.Dispose();
			return cod;
		}

		/// <summary>
		/// Encontra o Codigo ou a Descrição do Grupo de Preço do Produto associado a esta Organização de Venda
		/// </summary>
		/// <param name="codCliente">Codigo do Cliente</param>
		/// <param name="idf_desc">Trazer código ou descrição do grupo de preço?</param>
		/// <returns></returns>
		public string CodigoDescGrupoPreco (string codCliente, bool idf_desc)
		{
			string cod = "";
			// With idf_desc the left join can give a null description when the group has no entry
			// in TMVOGP.
			string q = " SELECT " + (idf_desc ? "DSGRPC" : "CDGRPC")+
						"   FROM TMVOCV" +
                        (idf_desc ? " LEFT JOIN TMVOGP ON (TMVOGP.CDGRPC = TMVOCV.CDGRPC) " : "") +
						"  WHERE CDORVE = '" + TextoSql(Codigo) + "' " +
						"    AND CDCL   = '" + TextoSql(codCliente) + "'";
			// Only the first matching association is used, and no team or channel filter applies.
			Ldx_DbDataReader dr = Conexao.Connection.SelectReader(q);
			if (!dr.IsEmpty)
			{
				cod = idf_desc ? dr.FieldByName("DSGRPC").AsString : dr.FieldByName("CDGRPC").AsString;
			}
			dr.Close();
			dr.Dispose();
			return cod;
		}

		/// <summary>
		/// Verifica a data limite de faturamento e retorna se a mesma foi excedida ou não.
		/// </summary>
		/// <param name="codCliente">Codigo do Cliente do pedido</param>
		/// <param name="codCanal">>Codigo do Canal do pedido</param>
		/// <param name="dataLimite">Data Limite de Faturamento - retorna a data mínima dentre as organizações</param>
		/// <returns>Return true se data limite excedida, false caso contrário</returns>
		public bool DataLimiteFaturamentoExcedida(string codCliente, string codCanal, ref DateTime dataLimite)
		{
			// Returns true only when the stored limit is earlier than the dataLimite passed in.
			bool status = false;

			// The date is stored as Unix time and converted in SQL so it reads as a DateTime.
			string q = " SELECT " + Conexao.Connection.DateTimeUnixToDateTime("DMF.DTLIMI") + " AS DTLIMI " +
						"   FROM TMVODMF DMF " +
						"       INNER JOIN TMVOCV CV " +
						"          ON (CV.CDORVE = DMF.CDORVE AND " +
						"              CV.CDCL   = '" + TextoSql(codCliente) + "' AND " +
						"              CV.CDEQP  = '" + TextoSql(MDN_GlobalVars.Usuario.Equipe.Codigo) + "' AND " +
						"              CV.CDCANA = '" + TextoSql(codCanal) + "') " +
						"       INNER JOIN TMVOOD OOD " +
						"          ON (OOD.CDORVE = CV.CDORVE AND " + 
						"              OOD.CDCANA = CV.CDCANA AND " + 
						"              OOD.CDSET  = CV.CDSET) " +
						"  WHERE DMF.CDORVE = '" + TextoSql(Codigo) + "' " +
						"    AND DMF.CDTPDO = OOD.CDTPDO ";
			Ldx_DbDataReader dr = Conexao.Connection.SelectReader(q);
			if (!dr.IsEmpty)
			{
				DateTime dtLimite = dr.FieldByName("DTLIMI").AsDateTime;
				// Lowers dataLimite to the smaller date, so repeated calls across organizations
				// leave the earliest limit. Example: passing 10th with a stored 5th sets 5th and
				// returns true; passing 3rd leaves 3rd and returns false.
				if (dataLimite > dtLimite)
				{
					dataLimite = dtLimite;
					status = true;
				}
			}
			dr.Close();
			dr.Dispose();

			return status;
		}
	}
}
