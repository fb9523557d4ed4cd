/*
 * Maps one survey question from TPPERGPESQ: its survey, parent question, data type, answer list,
 * text, order, size limits and mandatory flag. It also lists the conditional flows that start at
 * this question. Setters flag their MappingTable entry through IncField, so the parameterless
 * constructor must build that map before any setter runs. SelecionaFluxosCondicionais picks the
 * VLMIN and VLMAX expressions from TipoDado and builds a query over TPFLUXOCOND joined twice to
 * TPPERGPESQ. For date and hour questions it hands the select a callback that adds DateTime
 * columns.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MDS_PesquisaPergunta : ModelBase
    {
        #region Atributos e Propriedades
        string _codigo = "";
        public string Codigo
        {
            get { return _codigo; }
            set { _codigo = value; MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true; }
        }

        string _codPesquisa = "";
        public string CodPesquisa
        {
            get { return _codPesquisa; }
            set { _codPesquisa = value; MappingTable.Fields.Find(p => p.Atributo == "_codPesquisa").IncField = true; }
        }

        string _codPerguntaPai = "";
        public string CodPerguntaPai
        {
            get { return _codPerguntaPai; }
            set { _codPerguntaPai = value; MappingTable.Fields.Find(p => p.Atributo == "_codPerguntaPai").IncField = true; }
        }

        /// <summary>
        /// The data type is stored as its integer enum value and cast back on read, so 0 reads as
        /// whichever EN_TipoDadoPergunta member has that value.
        /// </summary>
        int _codTipoDado = 0;
        public EN_TipoDadoPergunta TipoDado
        {
            get { return (EN_TipoDadoPergunta)_codTipoDado; }
            set { _codTipoDado = (int)value;  MappingTable.Fields.Find(p => p.Atributo == "_codTipoDado").IncField = true; }
        }

        /// <summary>
        /// Starts as "0" rather than empty. MDS_PesquisaResposta.SelecionaItensListaRespostas picks
        /// list items by this code.
        /// </summary>
        string _codListaRespostas = "0";
        public string CodListaRespostas
        {
            get { return _codListaRespostas; }
            set { _codListaRespostas = value; MappingTable.Fields.Find(p => p.Atributo == "_codListaRespostas").IncField = true; }
        }

        string _descricao = "";
        public string Descricao
        {
            get { return _descricao; }
            set { _descricao = value; MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true; }
        }

        int _numOrdem = 0;
        public int NumOrdem
        {
            get { return _numOrdem; }
            set { _numOrdem = value; MappingTable.Fields.Find(p => p.Atributo == "_numOrdem").IncField = true; }
        }

        /// <summary>
        /// A value above zero makes MDS_PesquisaResposta.Delete remove every matching answer row
        /// instead of a single record.
        /// </summary>
        int _numMaxItens = 0;
        public int NumMaxItens
        {
            get { return _numMaxItens; }
            set { _numMaxItens = value; MappingTable.Fields.Find(p => p.Atributo == "_numMaxItens").IncField = true; }
        }

        int _tamanhoResposta = 0;
        public int TamanhoResposta
        {
            get { return _tamanhoResposta; }
            set { _tamanhoResposta = value; MappingTable.Fields.Find(p => p.Atributo == "_tamanhoResposta").IncField = true; }
        }

        int _precisaoResposta = 0;
        public int PrecisaoResposta
        {
            get { return _precisaoResposta; }
            set { _precisaoResposta = value; MappingTable.Fields.Find(p => p.Atributo == "_precisaoResposta").IncField = true; }
        }

        string _codExterno = "";
        public string CodExterno
        {
            get { return _codExterno; }
            set { _codExterno = value; MappingTable.Fields.Find(p => p.Atributo == "_codExterno").IncField = true; }
        }

        /// <summary>
        /// Stored as "1" or "0"; any text other than "1" reads as false.
        /// </summary>
        string _idfPergObrigatoria = "0";
        public bool IdfPergObrigatoria
        {
            get { return _idfPergObrigatoria == "1"; }
            set { _idfPergObrigatoria = value ? "1" : "0"; MappingTable.Fields.Find(p => p.Atributo == "_idfPergObrigatoria").IncField = true; }
        }
        #endregion

        #region Construtores

        public MDS_PesquisaPergunta() : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TPPERGPESQ");
            // CDPER, mapped to Codigo, is the only entry with true in the third argument.
            this.MappingTable.AddField("CDPER", "_codigo", true, true);
            this.MappingTable.AddField("CDPESQ", "_codPesquisa", false, true);
            this.MappingTable.AddField("CDPERP", "_codPerguntaPai", false, true);
            this.MappingTable.AddField("CDTPDD", "_codTipoDado", false, true);
            this.MappingTable.AddField("CDCBLS", "_codListaRespostas", false, false);
            this.MappingTable.AddField("DSPER", "_descricao", false, true);
            this.MappingTable.AddField("NUORD", "_numOrdem", false, true);
            this.MappingTable.AddField("NUMAXR", "_numMaxItens", false, true);
            this.MappingTable.AddField("NUTAM", "_tamanhoResposta", false, true);
            this.MappingTable.AddField("NUPREC", "_precisaoResposta", false, true);
            this.MappingTable.AddField("CDEXT", "_codExterno", false, false);
            this.MappingTable.AddField("IDOBG", "_idfPergObrigatoria", false, true);
        }

        /// <summary>
        /// Construtor que carrega os dados da estrutura usando a chave primária (Codigo)
        /// </summary>
        /// <param name="codigo">Código que representa de forma única a entidade</param>
        public MDS_PesquisaPergunta(string codigo) : this()
        {
            this.Codigo = codigo;
            this.Load();
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example,
        /// d'agua becomes d''agua. Null is passed through and concatenates as empty text.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        public Ldx_DbDataTable SelecionaFluxosCondicionais()
        {
            // Default expressions, used for any data type not matched below: the raw VLCNDD and
            // VLMAX columns.
            string selVlMin = " VLCNDD AS VLMIN, ";
            string selVlMax = " VLMAX  AS VLMAX, ";
            if (TipoDado == EN_TipoDadoPergunta.TEXTO)
            {
                // Text conditions keep their value in VLCNDS and have no upper bound, so VLMAX
                // becomes an empty literal.
                selVlMin = " VLCNDS AS VLMIN, ";
                selVlMax = " ''     AS VLMAX, ";
            }
            else if (TipoDado == EN_TipoDadoPergunta.INTEIRO || TipoDado == EN_TipoDadoPergunta.LISTA)
            {
                // Integer and list conditions cast the stored numbers to INTEGER.
                selVlMin = " CAST(VLCNDD AS INTEGER) AS VLMIN, ";
                selVlMax = " CAST(VLMAX  AS INTEGER) AS VLMAX, ";
            }
            else if (TipoDado == EN_TipoDadoPergunta.DATA || TipoDado == EN_TipoDadoPergunta.HORA)
            {
                // Date and hour conditions read DTINCD and DTFNCD, each wrapped in the
                // connection's DateTimeUnixToDateTime SQL expression.
                selVlMin = Conexao.Connection.DateTimeUnixToDateTime("DTINCD") + " AS VLMIN, ";
                selVlMax = Conexao.Connection.DateTimeUnixToDateTime("DTFNCD") + " AS VLMAX, ";
            }
            
            // Operator codes in DSOPER become Portuguese display labels, and any unknown code
            // becomes ''. The second TPPERGPESQ join (PRO) is an OR. When IDFIPQ is '1', it joins
            // the current question to itself so the row is kept and DSPERS reads 'Final da
            // pesquisa'. Otherwise it joins the target question CDPERS and takes that question's
            // text. Only flows whose CDPER equals this question's Codigo are returned.
            string SQL = " SELECT FLU.CDFLUX AS CDFLUX,         FLU.CDPERS AS CDPERS,         (CASE WHEN FLU.DSOPER = '=' THEN 'Igual'               WHEN FLU.DSOPER = '<' THEN 'Menor'               WHEN FLU.DSOPER = '>' THEN 'Maior'               WHEN FLU.DSOPER = '<=' THEN 'Menor ou igual'               WHEN FLU.DSOPER = '>=' THEN 'Maior ou igual'               WHEN FLU.DSOPER = '!=' THEN 'Diferente'               WHEN FLU.DSOPER = 'between' THEN 'Entre'               ELSE ''          END) AS DSOPER, " + selVlMin + selVlMax + "        (CASE WHEN FLU.IDFIPQ = '1' THEN 'Final da pesquisa' ELSE PRO.DSPER END) AS DSPERS,         PER.DSPER  AS DSPER    FROM TPFLUXOCOND FLU       INNER JOIN TPPERGPESQ PER          ON (PER.CDPER = FLU.CDPER)       INNER JOIN TPPERGPESQ PRO ON " +
            " (  " +
            //Faz esse join apenas para fechar a consulta, pois sem ele a TMVSPERG ficaria sem filtros 
                "( FLU.IDFIPQ = '1' AND PRO.CDPER = PER.CDPER /*Faz esse join apenas para fechar a consulta, pois sem ele a TMVSPERG ficaria sem filtros*/ ) OR " +
                "( FLU.IDFIPQ <> '1' AND PRO.CDPER = FLU.CDPERS ) " +
            ") " + 
            
            " WHERE FLU.CDPER = '" + EscapaSql(this.Codigo) + "'  ORDER BY PER.NUORD ";
            // Date and hour results use the overload that takes a table name and the
            // AfterFillDataSetFluxo delegate; all other types use the plain select.
            if (TipoDado == EN_TipoDadoPergunta.DATA || TipoDado == EN_TipoDadoPergunta.HORA)
            {
                //Esse metodo vai ajustar o DataTable de acordo com o necessário
                return Conexao.Connection.SelectTable(SQL, "TPFLUXOCOND", new Ldx_DbConnection.AfterFillData(this.AfterFillDataSetFluxo));
            }

            return Conexao.Connection.SelectTable(SQL);
        }

        /// <summary>
        /// Método auxiliar que adiciona as colunas VLMIN e VLMAX como data/hora
        /// no DataTable retornado pelo SelectTable
        /// </summary>
        /// <param name="DT">DataTable da nova coluna adicionada</param>
        private void AfterFillDataSetFluxo(Ldx_DbDataTable DT)
        {
            // Both columns are added as DateTime, with DateTime.Now passed to AddCollumn as the
            // default value.
            DT.AddCollumn("VLMIN", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
            DT.AddCollumn("VLMAX", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }
        #endregion
    }
}
