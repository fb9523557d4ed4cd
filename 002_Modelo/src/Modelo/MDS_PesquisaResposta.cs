/*
 * Maps one answer row of TPRESPPERG. The row links a question, survey, route and sample to a list
 * item, number, text or date-time value, and also holds a registration date, sequence number,
 * transmitted flag and finished flag. The question and the list item are each held as a mapped
 * code field plus a cached object built lazily from that code. Instance methods query and delete
 * answers by the question/survey/route/sample tuple, passing every spliced value through
 * EscapaSql, and number answers within a survey, route and sample. Static methods handle the whole
 * table for export and purging.
 */
using System;
using Persistencia;
using System.Landix;

namespace Modelo
{
    public class MDS_PesquisaResposta : ModelBase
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

        /// <summary>
        /// Cached question object; only _codPergunta is mapped to a column.
        /// </summary>
        MDS_PesquisaPergunta _pergunta;
        string _codPergunta = "";
        public MDS_PesquisaPergunta Pergunta
        {
            // On first read, builds MDS_PesquisaPergunta from the stored code through that class's
            // Codigo constructor, which calls Load. This getter does not set IncField.
            get
            {
                if (_pergunta == null)
                    _pergunta = new MDS_PesquisaPergunta(_codPergunta);

                return _pergunta;
            }
            // Keeps object and code in step: the code is copied from the assigned question's
            // Codigo and the CDPER field is flagged.
            set
            {
                _pergunta = value;
                _codPergunta = _pergunta.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_codPergunta").IncField = true;
            }
        }

        string _codRoteiro = "";
        public string CodRoteiro
        {
            get { return _codRoteiro; }
            set { _codRoteiro = value; MappingTable.Fields.Find(p => p.Atributo == "_codRoteiro").IncField = true; }
        }

        string _codAmostra = "";
        public string CodAmostra
        {
            get { return _codAmostra; }
            set { _codAmostra = value; MappingTable.Fields.Find(p => p.Atributo == "_codAmostra").IncField = true; }
        }

        /// <summary>
        /// Cached list item, built on demand from _vlrRespostaLista, which is the field mapped to
        /// CDITLS.
        /// </summary>
        MDS_PesquisaListaItem _itemLista;
        string _vlrRespostaLista = "";
        public MDS_PesquisaListaItem VlrRespostaLista
        {
            get
            {
                if (_itemLista == null)
                    _itemLista = new MDS_PesquisaListaItem(_vlrRespostaLista);

                return _itemLista;
            }
            // Copies the item's Codigo into the mapped code field and flags it.
            set
            {
                _itemLista = value;
                _vlrRespostaLista = _itemLista.Codigo;
                MappingTable.Fields.Find(p => p.Atributo == "_vlrRespostaLista").IncField = true;
            }
        }

        decimal _vlrRespostaNumerica = 0;
        public decimal VlrRespostaNumerica
        {
            get { return _vlrRespostaNumerica; }
            set { _vlrRespostaNumerica = value; MappingTable.Fields.Find(p => p.Atributo == "_vlrRespostaNumerica").IncField = true; }
        }

        string _vlrRespostaTexto = "";
        public string VlrRespostaTexto
        {
            get { return _vlrRespostaTexto; }
            set { _vlrRespostaTexto = value; MappingTable.Fields.Find(p => p.Atributo == "_vlrRespostaTexto").IncField = true; }
        }

        /// <summary>
        /// Defaults to construction time, like DataRegistro.
        /// </summary>
        DateTime _vlrRespostaDataHora = DateTime.Now;
        public DateTime VlrRespostaDataHora
        {
            get { return _vlrRespostaDataHora; }
            set { _vlrRespostaDataHora = value; MappingTable.Fields.Find(p => p.Atributo == "_vlrRespostaDataHora").IncField = true; }
        }

        DateTime _dataRegistro = DateTime.Now;
        public DateTime DataRegistro
        {
            get { return _dataRegistro; }
            set { _dataRegistro = value; MappingTable.Fields.Find(p => p.Atributo == "_dataRegistro").IncField = true; }
        }

        string _idfTransmitido = "0";
        public bool IdfTransmitido
        {
            get { return _idfTransmitido == "1"; }
            set { _idfTransmitido = value ? "1" : "0"; MappingTable.Fields.Find(p => p.Atributo == "_idfTransmitido").IncField = true; }
        }

        int _numSequencia = 0;
        public int NumSequencia
        {
            get { return _numSequencia; }
            set { _numSequencia = value; MappingTable.Fields.Find(p => p.Atributo == "_numSequencia").IncField = true; }
        }

        /// <summary>
        /// Kept as raw text. The static export methods select rows whose IDFIN is '1'.
        /// </summary>
        string _idfPesquisaFinalizada = "0";
        public string IdfPesquisaFinalizada
        {
            get { return _idfPesquisaFinalizada; }
            set { _idfPesquisaFinalizada = value; MappingTable.Fields.Find(p => p.Atributo == "_idfPesquisaFinalizada").IncField = true; }
        }

        #endregion

        #region Construtores

        public MDS_PesquisaResposta() : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new MappingTable("TPRESPPERG");
            // CDRESP is the only entry with true in the third argument. The four answer-value
            // columns (CDITLS, VLRESP, DSRESP, DTRESP) are the only ones with false in the fourth
            // argument, and they are also the columns CriaTabela creates with false in its fifth.
            this.MappingTable.AddField("CDRESP", "_codigo", true, true);
            this.MappingTable.AddField("CDPESQ", "_codPesquisa", false, true);
            this.MappingTable.AddField("CDPER", "_codPergunta", false, true);
            this.MappingTable.AddField("CDROTE", "_codRoteiro", false, true);
            this.MappingTable.AddField("CDAMOS", "_codAmostra", false, true);
            this.MappingTable.AddField("CDITLS", "_vlrRespostaLista", false, false);
            this.MappingTable.AddField("VLRESP", "_vlrRespostaNumerica", false, false);
            this.MappingTable.AddField("DSRESP", "_vlrRespostaTexto", false, false);
            this.MappingTable.AddField("DTRESP", "_vlrRespostaDataHora", false, false);
            this.MappingTable.AddField("DTGRRP", "_dataRegistro", false, true);
            this.MappingTable.AddField("IDSTS", "_idfTransmitido", false, true);
            this.MappingTable.AddField("NUSQRS", "_numSequencia", false, true);
            this.MappingTable.AddField("IDFIN", "_idfPesquisaFinalizada", false, true);
        }

        /// <summary>
        /// Construtor que carrega os dados da estrutura usando a chave primária (Codigo)
        /// </summary>
        /// <param name="codigo">Código que representa de forma única a entidade</param>
        public MDS_PesquisaResposta(string codigo) : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        public MDS_PesquisaResposta(string codPergunta, string codPesquisa, string codAmostra, string codRoteiro)
            : this()
        {
            // Building the question runs its Codigo constructor, which calls Load. The setter then
            // copies the code and flags CDPER, before LoadSemChave runs with the four flagged
            // codes.
            this.Pergunta = new MDS_PesquisaPergunta(codPergunta);
            this.CodPesquisa = codPesquisa;
            this.CodAmostra = codAmostra;
            this.CodRoteiro = codRoteiro;
            this.LoadSemChave();
        }

        public MDS_PesquisaResposta(int numSequencia)
            : this()
        {
            // Only NumSequencia is flagged before LoadSemChave, and Codigo stays empty.
            this.NumSequencia = numSequencia;
            this.LoadSemChave();
        }
        #endregion

        /// <summary>
        /// Same quote doubling as MDS_PesquisaPergunta.EscapaSql; null comes back as null and
        /// concatenates as empty text.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        public override int Delete()
        {
            // Reading Pergunta may load the question at this point. For questions allowing several
            // items, each chosen item is a row matched by item code, so one statement deletes
            // every row for this question, survey, route and sample. Otherwise the inherited
            // single-record delete runs.
            if (Pergunta.NumMaxItens > 0)
                //multipla escolha , delete com todas amostras que tem no roteiro
                return Conexao.Connection.Execute("DELETE FROM TPRESPPERG WHERE CDPER = '" + EscapaSql(Pergunta.Codigo) + "' AND CDPESQ = '"+ EscapaSql(CodPesquisa) +"' AND CDROTE = '"+EscapaSql(CodRoteiro)+"' AND CDAMOS = '"+ EscapaSql(CodAmostra) +"'");
            else
                return base.Delete();
        }

        #region Métodos
        public Ldx_DbDataTable SelecionaItensListaRespostas(bool apenasRespondidos)
        {
            // INNER keeps only the list items this answer tuple has chosen. LEFT keeps every item
            // of the list, with IDRESP '0' for items that have no matching answer row.
            string eJoin = apenasRespondidos ? " INNER " : " LEFT ";
            // Answer rows are matched on this object's question, survey, route and sample plus the
            // item code, and items come from the question's CodListaRespostas. GROUP BY CDITLS
            // folds duplicate answer rows for one item into a single line, and results are ordered
            // by the item's NUORD.
            string SQL = " SELECT LIS.CDITLS AS CDITLS,         LIS.DSITLS AS DSITLS,         (CASE WHEN PER.CDITLS IS NULL THEN '0' ELSE '1' END) AS IDRESP  FROM TPITELISTARESP LIS " + eJoin + "        JOIN TPRESPPERG PER         ON (PER.CDPER  = '" + EscapaSql(Pergunta.Codigo) + "' AND             PER.CDPESQ = '" + EscapaSql(this.CodPesquisa) + "' AND             PER.CDROTE = '" + EscapaSql(this.CodRoteiro) + "' AND             PER.CDAMOS = '" + EscapaSql(this.CodAmostra) + "' AND             PER.CDITLS = LIS.CDITLS)  WHERE LIS.CDCBLS = '" + EscapaSql(this.Pergunta.CodListaRespostas) + "'  GROUP BY LIS.CDITLS  ORDER BY LIS.NUORD ";
            return Conexao.Connection.SelectTable(SQL);
        }

        ///<summary>
        ///Gera o número da sequencia baseado na pesquisa/roteiro/amostra
        ///</summary>
        public void GeraNumeroSequencia()
        {
            // Starts at 1 and adds the count of distinct answer codes already stored for this
            // survey, sample and route, across all questions. With 3 such rows the result is 4;
            // with none it stays 1. If this row is already saved, it is counted too.
            this.NumSequencia = 1;
            string SQL = " SELECT COUNT(DISTINCT CDRESP) AS QTD "+
                         " FROM TPRESPPERG "+
                         " WHERE CDPESQ = '" + EscapaSql(this.CodPesquisa) + "' "+
                         "   AND CDAMOS = '" + EscapaSql(this.CodAmostra)+ "' "+
                         "   AND CDROTE = '" + EscapaSql(this.CodRoteiro)+ "' ";
            Ldx_DbDataTable DT = Conexao.Connection.SelectTable(SQL);
            // An empty result table leaves the value at 1.
            if (!DT.IsEmpty)
            {
                this.NumSequencia += DT.FieldByName("QTD").AsInteger;
            }
        }
        #endregion

        #region Métodos Static onde passa algum codigo

        public static bool ExisteDescarga()
        {
            // Counts rows that are both untransmitted (IDSTS '0') and marked with IDFIN '1'. This
            // is the same filter Descarregar exports and RemoveAll updates.
            Ldx_DbDataTable DT = Conexao.Connection.SelectTable("SELECT COUNT(1) AS TOTAL FROM TPRESPPERG WHERE IDSTS = '0' AND IDFIN = '1'");
            bool retorno = (DT.FieldByName("TOTAL").AsInteger > 0);
            DT.Dispose();

            return retorno;
        }

        public static bool RemoveAll()
        {
            // Rows are not deleted. Pending rows with IDFIN '1' get IDSTS '1', so they drop out of
            // ExisteDescarga and of the next export. Rows with any other IDFIN are untouched.
            return Conexao.Connection.Execute("UPDATE TPRESPPERG SET IDSTS = '1' WHERE IDSTS = '0' AND IDFIN = '1'") >= 0;
        }

        public static bool ExcluirRespPesqERelPesAmos()
        {
            bool retorno = false;
            // Must run before the answers are deleted: it removes TPASSPESQROTAMOS links whose
            // sample and survey still have at least one answer row, and the next statement erases
            // those rows.
            string SQL = "DELETE FROM TPASSPESQROTAMOS WHERE EXISTS( SELECT 1 FROM TPRESPPERG PER WHERE PER.CDAMOS = TPASSPESQROTAMOS.CDAMOS AND PER.CDPESQ = TPASSPESQROTAMOS.CDPESQ )";
            // Any exception ends the method with false. If this first step fails, the answers are
            // left in place.
            try
            {
                Conexao.Connection.Execute(SQL);
            }
            catch { return retorno; }
            
            // Deletes every answer row, finished or not, transmitted or not. The counts returned
            // by both Execute calls are ignored, so true only means neither statement threw.
            SQL = "DELETE FROM TPRESPPERG ";
            try
            {
                Conexao.Connection.Execute(SQL);
            }
            catch { return retorno; }
            
            retorno = true;
            return retorno;
        }

        public static bool Descarregar(ref MDN_LdxZFX descarga)
        {
            // Exports only pending rows with IDFIN '1', matching the rows ExisteDescarga counts.
            return descarga.Export_Attach_Table("TPRESPPERG", "WHERE IDSTS = '0' AND IDFIN = '1'", "LDXED");
        }

        public static bool CriaTabela(out String nomeTabela)
        {
            // The name is set first so it reaches the caller even when false is returned.
            nomeTabela = "TPRESPPERG";
            
            Ldx_EngineTable et = new Ldx_EngineTable(Persistencia.Conexao.Connection, nomeTabela);
            et.AddField(new Ldx_Field("CDRESP", Ldx_Enum.DataTypes.String, 36, 0, true, "", true, false));
            et.AddField(new Ldx_Field("CDPESQ", Ldx_Enum.DataTypes.String, 36, 0, true, "", false, false));
            et.AddField(new Ldx_Field("CDPER", Ldx_Enum.DataTypes.String, 36, 0, true, "", false, false));
            et.AddField(new Ldx_Field("CDROTE", Ldx_Enum.DataTypes.String, 36, 0, true, "", false, false));
            et.AddField(new Ldx_Field("CDAMOS", Ldx_Enum.DataTypes.String, 36, 0, true, "", false, false));
            et.AddField(new Ldx_Field("CDITLS", Ldx_Enum.DataTypes.String, 36, 0, false, "", false, false));
            // Numeric answers get 25 digits, 10 of them decimal places.
            et.AddField(new Ldx_Field("VLRESP", Ldx_Enum.DataTypes.Decimal, 25, 10, false, "0", false, false));
            et.AddField(new Ldx_Field("DSRESP", Ldx_Enum.DataTypes.String, 256, 0, false, "", false, false));
            et.AddField(new Ldx_Field("DTRESP", Ldx_Enum.DataTypes.DateTime, 10, 0, false, "", false, false));
            et.AddField(new Ldx_Field("DTGRRP", Ldx_Enum.DataTypes.DateTime, 10, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("IDSTS", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("NUSQRS", Ldx_Enum.DataTypes.Integer, 10, 0, true, "0", false, false));
            et.AddField(new Ldx_Field("IDFIN", Ldx_Enum.DataTypes.String, 1, 0, true, "0", false, false));
            // The engine table is disposed on both paths.
            if (!et.OpenUpgradeTable())
            {
                et.Dispose();
                return false;
            }
            et.Dispose();

            return true;
        }
        #endregion
    }
}
