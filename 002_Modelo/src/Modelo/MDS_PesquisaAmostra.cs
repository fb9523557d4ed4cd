/*
 * Represents one sample record of table TPAMOSTRA and answers questions about the surveys linked
 * to it for a given route. The constructor registers each private field against its column, and
 * every property setter raises that field's IncField flag in that mapping. The string constructor
 * sets the key and then calls Load. The query methods build SQL from Codigo plus a route code,
 * escape quotes through TrataValorSql and run it on the shared Conexao.Connection.
 * SelecionaPesquisas returns the current survey list with a computed response status, and
 * PossuiPesquisaObrigatoriaNaoFinalizada filters that list in memory.
 */
using System;
using System.Landix;
using Persistencia;
using System.Linq;

namespace Modelo
{
    public class MDS_PesquisaAmostra : ModelBase
    {

        #region Atributos

        private string _codigo = "";
        private string _descricao = "-";
        /// <summary>
        /// Kept as the text "1" or "0"; the default "1" makes a new instance report IdfAtivo as
        /// true.
        /// </summary>
        private string _idfAtivo = "1";
        private string _codExterno = "";
        private string _idfExterno = "";

        #endregion

        #region Propriedades

        public string Codigo
        {
            get
            {
                return _codigo;
            }
            set
            {
                _codigo = value;
                // The Find predicate must match the attribute name registered in the constructor
                // exactly; every setter below follows the same pattern.
                MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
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
                MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }
        }
        public bool IdfAtivo
        {
            get
            {
                // True only for exactly "1"; any other stored text reads as false.
                return (_idfAtivo == "1");
            }
            set
            {

                _idfAtivo = (value ? "1" : "0");
                MappingTable.Fields.Find(p => p.Atributo == "_idfAtivo").IncField = true;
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
                MappingTable.Fields.Find(p => p.Atributo == "_codExterno").IncField = true;
            }
        }
        public string IdfExterno
        {
            get
            {
                return _idfExterno;
            }
            set
            {
                _idfExterno = value;
                MappingTable.Fields.Find(p => p.Atributo == "_idfExterno").IncField = true;
            }
        }

        #endregion

        #region Construtores

        public MDS_PesquisaAmostra() : base(Conexao.Connection)
        {
            // MappingTable must be created here before any property setter runs, since every
            // setter looks up its field in it.
            this.MappingTable             = new MappingTable("TPAMOSTRA");
            this.MappingTable.AddField ("CDAMOS", "_codigo", true, true);
            this.MappingTable.AddField ("DSAMOS", "_descricao", false, true);
            this.MappingTable.AddField ("IDATIV", "_idfAtivo", false, true);
            this.MappingTable.AddField ("CDEXT", "_codExterno", false, false);
            this.MappingTable.AddField ("IDEXT", "_idfExterno", false, false);
        }
        public MDS_PesquisaAmostra(string codigo) : this()
        {
            // The key is assigned through the setter, so its field is flagged, before Load is
            // called.
            this.Codigo = codigo;
            this.Load();
        }

        #endregion

        #region Metodos

        // Metodo utilizado para duplicar as aspas simples dos valores usados nos comandos SQL
        private static string TrataValorSql(string valor)
        {
            // Null becomes an empty string, so a null code produces the literal '' in the query;
            // for example ab'c becomes ab''c.
            return (valor == null ? "" : valor.Replace("'", "''"));
        }//Fim TrataValorSql
        
        // Metodo utilizado para validar se a amostra possui pesquisas para o roteiro informado
        public bool PossuiPesquisa(string codRoteiro, bool validarDataAtual)
        {
            // Counts association rows in TPASSPESQROTAMOS for this sample and route; each fragment
            // ends with a space so the concatenated parts stay separate tokens.
            string sqlS  = "SELECT  ";
                   sqlS += "COUNT(1) AS TOTAL ";
                   sqlS += "FROM TPASSPESQROTAMOS AMOS ";
            // When validarDataAtual is true, the inner join keeps only associations whose survey
            // period in TPPESQUISA contains the database's current date, so a survey outside its
            // period is not counted; when false no join is added.
            sqlS += (validarDataAtual 
                     ? "INNER JOIN TPPESQUISA PESQ ON (AMOS.CDPESQ = PESQ.CDPESQ AND " + Conexao.Connection.DateNowDataBase() + " BETWEEN PESQ.DTINIC AND PESQ.DTFIM) " 
                     : "");
                   sqlS += "WHERE AMOS.CDAMOS = '" + TrataValorSql(Codigo) + "' ";
                   sqlS += "AND AMOS.CDROTE = '" + TrataValorSql(codRoteiro) + "' ";
                              
            Ldx_DbDataTable DT = Conexao.Connection.SelectTable(sqlS);
            
            // A COUNT without GROUP BY yields one row, so TOTAL is read directly; any count above
            // zero gives true.
            bool retorno = (DT.FieldByName("TOTAL").AsInteger > 0);
            // The table is disposed only after its value has been copied into retorno.
            DT.Dispose();
            return retorno;

        }//Fim PossuiPesquisa

        // Método utilizado para validar se existe alguma pesquisa obrigatoria que ainda não foi finalizada
        public bool PossuiPesquisaObrigatoriaNaoFinalizada(string codRoteiro)
        {
            bool pesquisaPendente = false;

            // Loads the current surveys for the route through SelecionaPesquisas and disposes them
            // after the search; the filter matches mandatory surveys whose IDFRESP is '0' or '2'.
            // Example: a survey with IDOBR 1 and a TPRESPPERG row with IDFIN '0' gets IDFRESP '2',
            // so the result is true.
            using(Ldx_DbDataTable DT = SelecionaPesquisas(codRoteiro))
            {
                // Verifica se existe alguma pesquisa obrigatoria que ainda não foi finalizada
                if (DT.Search("IDFRESP NOT IN ('1', '3') AND IDOBR = 1"))
                    pesquisaPendente = true;
            }
            
            
            return pesquisaPendente;

        }//Fim PossuiPesquisaObrigatoriaNaoFinalizada

                                
        // Metodo utilizado para realizar a verificação se ja foi executada os itens de uma pesquisa
        public bool VerificaPesquisaExecutada (string codPesquisa, string codRoteiro)        
        {

            // The query yields a row only when TPRESPPERG has a response for this sample, route
            // and survey with IDSTS '0'; the bool comes straight from Connection.Select.
            string sqlS = " SELECT 1 " +
                          "FROM TPRESPPERG " +
                          " WHERE CDAMOS = '" + TrataValorSql(Codigo) + "' " +
                          "   AND CDROTE = '" + TrataValorSql(codRoteiro) + "' " +
                          "   AND CDPESQ = '" + TrataValorSql(codPesquisa) + "' " +
                          "   AND IDSTS = '0' ";

            return Conexao.Connection.Select(sqlS);

        }//Fim VerificaPesquisaExecutada


        // Metodo utilizado apenas para retornar os itens de verificação de status das perguntas em geral
        public static Ldx_DbDataTable SelecionaEstadosListaPerguntas()
        {
            // Builds a fixed in-memory table without touching the database: codes 1 to 3 with
            // their labels, and IDOBR 1 only on code 3. Each row needs Append, then the field
            // writes, then Post, in that order.
            Ldx_DbDataTable DT = new Ldx_DbDataTable();
            DT.AddCollumn("CDEST", Ldx_Enum.DataTypes.Integer, 0);
            DT.AddCollumn("DSEST", Ldx_Enum.DataTypes.String, "");
            DT.AddCollumn("IDOBR", Ldx_Enum.DataTypes.Integer, 0);
            
            DT.Append();
            DT.FieldByName("CDEST").AsInteger = 1;
            DT.FieldByName("DSEST").AsString = "Pergunta Respondida";
            DT.FieldByName("IDOBR").AsInteger = 0;
            DT.Post();
            
            DT.Append();
            DT.FieldByName("CDEST").AsInteger = 2;
            DT.FieldByName("DSEST").AsString = "Pergunta Não Respondida";
            DT.FieldByName("IDOBR").AsInteger = 0;
            DT.Post();
            
            DT.Append();
            DT.FieldByName("CDEST").AsInteger = 3;
            DT.FieldByName("DSEST").AsString = "Pergunta Obrigatória";
            DT.FieldByName("IDOBR").AsInteger = 1;
            DT.Post();
            
            return DT;

        }//Fim SelecionaEstadosListaPerguntas
             

        // Metodo utilizado para selecionar as pesquisas relacionadas com uma amostra
        public Ldx_DbDataTable SelecionaPesquisas (string codRoteiro  )        
        {
            // Lists surveys linked to this sample and route whose period contains the database's
            // current date. IDFRESP is '1' when a TPRESPPERG row exists with IDFIN '1', '2' when
            // one exists with IDFIN '0', '3' when neither matched but a TPMNPPESQ row exists, and
            // '0' otherwise. The CASE branches are checked in that order, and both dates pass
            // through DateTimeUnixToDate.
            string sqlS = " SELECT PES.CDPESQ AS CDPESQ, " +
            "        PES.DSPESQ AS DSPESQ, " +
            "        PES.DSOBJ  AS DSOBJ, " +  
            "        PES.IDOBR  AS IDOBR, " +
            "        PES.IDCGPS AS IDCGPS, " +
            "        (CASE WHEN RES.CDPESQ IS NOT NULL AND IDFIN = '1' THEN '1' " +
            "              WHEN RES.CDPESQ IS NOT NULL AND IDFIN = '0' THEN '2' " +
            "              WHEN MNP.CDPESQ IS NOT NULL THEN '3' " +
            "              ELSE '0' END) AS IDFRESP, " +
            Conexao.Connection.DateTimeUnixToDate("PES.DTINIC") + " AS DTINIC, " +
            Conexao.Connection.DateTimeUnixToDate("PES.DTFIM") + " AS DTFIM " +
            " FROM TPPESQUISA PES " +
            "      INNER JOIN TPASSPESQROTAMOS ASS " +
            "         ON (ASS.CDPESQ = PES.CDPESQ AND " +
            "             ASS.CDAMOS = '" + TrataValorSql(Codigo) + "' AND " +
            "             ASS.CDROTE = '" + TrataValorSql(codRoteiro) + "') " +
            "      LEFT JOIN TPRESPPERG RES " +
            "        ON (RES.CDPESQ = ASS.CDPESQ AND " +
            "            RES.CDAMOS = ASS.CDAMOS AND " +
            "            RES.CDROTE = ASS.CDROTE) " +
            "      LEFT JOIN TPMNPPESQ MNP " +
            "        ON (MNP.CDPESQ = ASS.CDPESQ AND " +
            "            MNP.CDAMOS = ASS.CDAMOS AND " +
            "            MNP.CDROTE = ASS.CDROTE) " +
            " WHERE " + Conexao.Connection.DateNowDataBase() + " BETWEEN PES.DTINIC AND PES.DTFIM " +
            " GROUP BY PES.CDPESQ " +
            " ORDER BY PES.DTINIC, PES.DTFIM, PES.DSPESQ ";

            // The result table is named TPPESQUISA, and AjustaDatasPesquisa is handed to
            // SelectTable together with the query.
            return Conexao.Connection.SelectTable(sqlS, "TPPESQUISA", AjustaDatasPesquisa);
                    
        }//Fim SelecionaPesquisas
        
        /// <summary>
        /// Declares DTINIC and DTFIM as DateTime columns with DateTime.Now as their default; it is
        /// static so SelecionaPesquisas can pass it as a method group.
        /// </summary>
        public static void AjustaDatasPesquisa(Ldx_DbDataTable DT)
        {
            DT.AddCollumn ("DTINIC", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
            DT.AddCollumn ("DTFIM", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }//Fim AjustaDatasPesquisa

        #endregion

    }
}
