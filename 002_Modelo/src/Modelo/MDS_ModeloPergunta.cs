/*
 * Maps one survey question to TMPERGPESQ and reads or removes its conditional flows in
 * TMFLUXOCOND, where CDPER is the question a flow starts from and CDPERS the question it leads to.
 * A question is either loaded by code, or created for a survey model with a fresh GUID code and
 * the model's code copied into CDMODP. The owning MDS_ModeloPesquisa is loaded lazily from
 * CodModelo the first time Modelo is read. SelecionaFluxosCondicionais picks its value columns
 * from TipoDado, so the question's type must be loaded or set before it is called.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MDS_ModeloPergunta : ModelBase
    {
        #region Campos

        private string _codigo = "";
        private MDS_ModeloPesquisa _modelo = null;
        private string _codModelo = "0";
        /// <summary>
        /// Holds the EN_TipoDadoPergunta value as an int; TipoDado casts in both directions, so an
        /// int with no named member still round-trips unchanged.
        /// </summary>
        private int _codTipoDado = 0;
        private string _codPerguntaPai = "";
        private string _codListaRespostas = "0";
        private string _descricao = "";
        private int _numOrdem = 0;
        private int _numMaxItens = 1;
        private int _tamanhoResposta = 0;
        private int _precisaoResposta = 0;
        private string _codExterno = "";
        /// <summary>
        /// Stored as the string "1" or "0"; IdfPergObrigatoria reads true only for exactly "1", so
        /// any other stored text counts as not required.
        /// </summary>
        private string _idfPergObrigatoria = "0";

        #endregion Campos

        #region Propriedades

        public string Codigo
        {
            get { return _codigo; }
            set
            {
                _codigo = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codigo").IncField = true;
            }
        }

        public string CodModelo
        {
            get { return _codModelo; }
            set
            {
                _codModelo = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codModelo").IncField = true;
            }
        }

        /// <summary>
        /// Loads the model from _codModelo on first read and keeps that instance. Setting CodModelo
        /// afterwards leaves the cached instance as it is, while the setter here replaces it and
        /// copies its Codigo into _codModelo.
        /// </summary>
        public MDS_ModeloPesquisa Modelo
        {
            get
            {
                if (_modelo == null)
                {
                    _modelo = new MDS_ModeloPesquisa(_codModelo);
                }

                return _modelo;
            }

            set
            {
                _modelo = value;
                // Reads Codigo from the model passed in, so that model must already have its code
                // set.
                _codModelo = this._modelo.Codigo;

                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codModelo").IncField = true;
            }
        }

        public EN_TipoDadoPergunta TipoDado
        {
            get { return (EN_TipoDadoPergunta) _codTipoDado;  }
            set
            {
                _codTipoDado = (int) value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codTipoDado").IncField = true;
            }
        }

        public string CodPerguntaPai
        {
            get { return _codPerguntaPai; }
            set
            {
                _codPerguntaPai = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codPerguntaPai").IncField = true;
            }
        }

        public string CodListaRespostas
        {
            get { return _codListaRespostas; }
            set
            {
                _codListaRespostas = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codListaRespostas").IncField = true;
            }
        }

        public string Descricao
        {
            get { return _descricao; }
            set
            {
                _descricao = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_descricao").IncField = true;
            }
        }

        public int NumOrdem
        {
            get { return _numOrdem; }
            set
            {
                _numOrdem = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_numOrdem").IncField = true;
            }
        }

        public int NumMaxItens
        {
            get { return _numMaxItens; }
            set
            {
                _numMaxItens = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_numMaxItens").IncField = true;
            }
        }

        public int TamanhoResposta
        {
            get { return _tamanhoResposta; }
            set
            {
                _tamanhoResposta = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_tamanhoResposta").IncField = true;
            }
        }

        public int PrecisaoResposta
        {
            get { return _precisaoResposta; }
            set
            {
                _precisaoResposta = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_precisaoResposta").IncField = true;
            }
        }

        public string CodExterno
        {
            get { return _codExterno; }
            set
            {
                _codExterno = value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_codExterno").IncField = true;
            }
        }

        public bool IdfPergObrigatoria
        {
            get { return _idfPergObrigatoria == "1"; }

            set
            {
                _idfPergObrigatoria = (value) ? "1" : "0";
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_idfPergObrigatoria").IncField = true;
            }
        }

        #endregion Propriedades

        #region Construtores

        public MDS_ModeloPergunta()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMPERGPESQ");
            MappingTable.AddField("CDPER",   "_codigo",            true, true);
            MappingTable.AddField("CDMODP",  "_codModelo",         false, true);
            MappingTable.AddField("CDTPDD",  "_codTipoDado",       false, true);
            MappingTable.AddField("CDPERP",  "_codPerguntaPai",    false, true);
            MappingTable.AddField("CDCBLS",  "_codListaRespostas", false, false);
            MappingTable.AddField("DSPER",   "_descricao",         false, true);
            MappingTable.AddField("NUORD",   "_numOrdem",          false, true);
            MappingTable.AddField("NUMAXR",  "_numMaxItens",       false, true);
            MappingTable.AddField("NUTAM",   "_tamanhoResposta",   false, true);
            MappingTable.AddField("NUPREC",  "_precisaoResposta",  false, true);
            MappingTable.AddField("CDEXT",   "_codExterno",        false, false);
            MappingTable.AddField("IDOBG",   "_idfPergObrigatoria",false, true);
        }

        public MDS_ModeloPergunta(string codigo)
            : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        /// <summary>
        /// Gives the new question a GUID code and ties it to the model through the Modelo setter,
        /// which also fills CodModelo; nothing is loaded from the database.
        /// </summary>
        public MDS_ModeloPergunta(MDS_ModeloPesquisa modelo)
            : this()
        {
            this.Codigo = System.Guid.NewGuid().ToString();
            this.Modelo = modelo;
        }

        #endregion Construtores

        #region Métodos

        private static string Aspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Deletes every flow in which this question is either the source (CDPER) or the target
        /// (CDPERS), then deletes the question row through the base class. A negative result from
        /// the flow delete returns -1 without touching the question.
        /// </summary>
        public override int Delete()
        {
            int result = Persistencia.Conexao.Connection.Execute
                ("DELETE FROM TMFLUXOCOND WHERE CDPER = '" + Aspas(this.Codigo) + "' OR CDPERS = '" + Aspas(this.Codigo) + "'");

            if (result < 0)
                return -1;
            else
                return base.Delete();
        }

        /// <summary>
        /// Retorna as preposições das resposta para cada tipo de dado.
        /// </summary>
        public Ldx_DbDataTable SelecionaFluxosCondicionais()
        {
            // Defaults for any type not matched below: the numeric VLCNDD and VLMAX columns are
            // returned as stored.
            string vlMin = " VLCNDD AS VLMIN, ";
            string vlMax = " VLMAX  AS VLMAX, ";

            // Text questions compare against VLCNDS and have no upper bound, so VLMAX comes back
            // as an empty string.
            if (TipoDado == EN_TipoDadoPergunta.TEXTO)
            {
                vlMin = " VLCNDS AS VLMIN, ";
                vlMax = " ''     AS VLMAX, ";
            }
            else if (TipoDado == EN_TipoDadoPergunta.INTEIRO || TipoDado == EN_TipoDadoPergunta.LISTA)
            {
                // Whole-number and list questions cast both bounds to INTEGER, so a stored 3.0 is
                // shown as 3.
                vlMin = " CAST(VLCNDD AS INTEGER) AS VLMIN, ";
                vlMax = " CAST(VLMAX  AS INTEGER) AS VLMAX, ";
            }
            else if (TipoDado == EN_TipoDadoPergunta.DATA || TipoDado == EN_TipoDadoPergunta.HORA)
            {
                // Date and time questions read DTINCD and DTFNCD instead, each wrapped in the
                // connection's DateTimeUnixToDateTime expression.
                vlMin = Conexao.Connection.DateTimeUnixToDateTime("DTINCD") + " AS VLMIN, ";
                vlMax = Conexao.Connection.DateTimeUnixToDateTime("DTFNCD") + " AS VLMAX, ";
            }

            // Translates the stored operator symbol into a display label, e.g. '<=' becomes 'Menor
            // ou igual' and an unknown symbol becomes an empty string. DSPERS shows 'Final da
            // pesquisa' for a flow that ends the survey, and otherwise the target question's
            // description.
            string sCmd = " SELECT FLU.CDFLUX AS CDFLUX, "
                        + "        FLU.CDPERS AS CDPERS, "
                        + "        (CASE WHEN FLU.DSOPER = '=' THEN 'Igual' "
                        + "              WHEN FLU.DSOPER = '<' THEN 'Menor' "
                        + "              WHEN FLU.DSOPER = '>' THEN 'Maior' "
                        + "              WHEN FLU.DSOPER = '<=' THEN 'Menor ou igual' "
                        + "              WHEN FLU.DSOPER = '>=' THEN 'Maior ou igual' "
                        + "              WHEN FLU.DSOPER = '!=' THEN 'Diferente' "
                        + "              WHEN FLU.DSOPER = 'between' THEN 'Entre' "
                        + "              ELSE ''  "
                        + "         END) AS DSOPER, "
                        + "" + vlMin
                        + "" + vlMax
                        + "        (CASE WHEN FLU.IDFIPQ = '1' THEN 'Final da pesquisa' "
                        + "              ELSE PRO.DSPER END) AS DSPERS, "
                        + "        PER.DSPER  AS DSPER "
                        + "   FROM TMFLUXOCOND FLU "
                        + "      INNER JOIN TMPERGPESQ PER "
                        + "         ON (PER.CDPER = FLU.CDPER) "
                        + "      INNER JOIN TMPERGPESQ PRO "
                        + "         ON (( FLU.IDFIPQ = '1' AND PRO.CDPER = PER.CDPER /*Faz esse join apenas para fechar a consulta, pois sem ele a TMVSPERG ficaria sem filtros*/ ) OR "
                        + "             ( FLU.IDFIPQ <> '1' AND PRO.CDPER = FLU.CDPERS ) ) "
                        + " WHERE FLU.CDPER = '" + Aspas(this.Codigo) + "' "
                        + " ORDER BY PER.NUORD ";

            // Only date and time questions use the overload that takes a table name and
            // AfterFillDataSetFluxo as a callback; every other type uses the plain query.
            if (TipoDado == EN_TipoDadoPergunta.DATA || TipoDado == EN_TipoDadoPergunta.HORA)
            {
                return Persistencia.Conexao.Connection.SelectTable(sCmd, "TMFLUXOCOND", AfterFillDataSetFluxo);
            }
            else
            {
                return Persistencia.Conexao.Connection.SelectTable(sCmd);
            }
        }

        /// <summary>
        /// Callback passed for the date and time query. It calls AddCollumn for VLMIN and VLMAX
        /// with the DateTime type and DateTime.Now.
        /// </summary>
        private void AfterFillDataSetFluxo(Ldx_DbDataTable DT)
        {
            DT.AddCollumn("VLMIN", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
            DT.AddCollumn("VLMAX", Ldx_Enum.DataTypes.DateTime, DateTime.Now);
        }

        /// <summary>
        /// Lists the other questions of the same model as candidate flow targets, in survey order.
        /// The CDPER &lt;&gt; filter leaves out the question itself, and reading Modelo here loads
        /// the model on first use.
        /// </summary>
        public Ldx_DbDataTable SelecionaProximasPerguntas()
        {
            string sCmd = " SELECT CDPER, "
                        + "        DSPER "
                        + "   FROM TMPERGPESQ "
                        + "  WHERE CDMODP = '" + Aspas(this.Modelo.Codigo) + "' "
                        + "    AND CDPER <> '" + Aspas(this.Codigo) + "' "
                        + "  ORDER BY NUORD ";
            
            return Persistencia.Conexao.Connection.SelectTable(sCmd);
        }

        /// <summary>
        /// True when at least one flow starts at this question.
        /// </summary>
        public bool PossuiFluxoCondicional()
        {
            return Persistencia.Conexao.Connection.Select
                ("SELECT 1 FROM TMFLUXOCOND WHERE CDPER = '" + Aspas(this.Codigo) + "' ");
        }

        /// <summary>
        /// True when at least one flow leads to this question; this is the counterpart of
        /// PossuiFluxoCondicional, which looks at the starting side.
        /// </summary>
        public bool IsFluxoCondicional()
        {
            return Persistencia.Conexao.Connection.Select
                ("SELECT 1 FROM TMFLUXOCOND WHERE CDPERS = '" + Aspas(this.Codigo) + "' ");
        }

        #endregion Métodos
    }
}
