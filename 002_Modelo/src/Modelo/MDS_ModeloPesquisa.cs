/*
 * Maps a survey model to TMMODPESQ and manages what hangs off it: its questions in TMPERGPESQ,
 * their conditional flows in TMFLUXOCOND, and its no-survey reasons linked through TMASSMODMNPESQ.
 * Delete and DuplicarModelo each commit any transaction already open on the shared connection,
 * start their own, and end it with Commit or Rollback, so a caller's open transaction does not
 * survive them. Duplication copies the model row, then the questions while recording old-to-new
 * question codes, then the flows rewritten through that map, and finally the reason links. Every
 * query filters on Codigo as a quoted literal escaped by Aspas.
 */
using System;
using System.Linq;
using Persistencia;
using System.Landix;
using System.Data;

namespace Modelo
{
    public class MDS_ModeloPesquisa : ModelBase
    {
        #region Campos

        private string _codigo = "";
        /// <summary>
        /// A new model starts with the description "-", active, as type 0, and with GPS collection
        /// off.
        /// </summary>
        private string _descricao = "-";
        private string _idfAtivo = "1";
        private string _codExterno = "";
        private int _idfTipoModeloPesquisa = 0;
        private string _idfColetaGps = "0";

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

        public bool IdfAtivo
        {
            // Active only when the stored flag is exactly "1"; the setter writes "1" or "0".
            get { return _idfAtivo == "1"; }
            set
            {
                _idfAtivo = (value) ? "1" : "0";
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_idfAtivo").IncField = true;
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

        public EN_TipoPesquisa IdfTipoModeloPesquisa
        {
            // Cast from the stored int, so a value with no named EN_TipoPesquisa member still
            // comes back unchanged.
            get { return (EN_TipoPesquisa) _idfTipoModeloPesquisa; }

            set
            {
                _idfTipoModeloPesquisa = (int) value;
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_idfTipoModeloPesquisa").IncField = true;
            }
        }

        public bool IdfColetaGps
        {
            get { return _idfColetaGps == "1"; }

            set
            {
                _idfColetaGps = (value) ? "1" : "0";
                this.MappingTable.Fields.Find
                    (p => p.Atributo == "_idfColetaGps").IncField = true;
            }
        }

        #endregion Propriedades

        #region Construtores

        public MDS_ModeloPesquisa()
            : base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMMODPESQ");
            MappingTable.AddField("CDMODP", "_codigo",                true, true);
            MappingTable.AddField("DSMODP", "_descricao",             false, true);
            MappingTable.AddField("IDATIV", "_idfAtivo",              false, true);
            MappingTable.AddField("CDEXT",  "_codExterno",            false, false);
            MappingTable.AddField("IDTPMP", "_idfTipoModeloPesquisa", false, true);
            MappingTable.AddField("IDCGPS", "_idfColetaGps",          false, true);
        }

        /// <summary>
        /// Sets Codigo before Load, which reads the row for that code.
        /// </summary>
        public MDS_ModeloPesquisa(string codigo)
            : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        #endregion Construtores

        #region Métodos

        /// <summary>
        /// Doubles single quotes for use inside a quoted SQL literal, e.g. d'agua becomes d''agua.
        /// Null passes through and ends up as an empty literal once concatenated.
        /// </summary>
        private static string Aspas(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Retorna a estrutura das perguntas do modelo.
        /// </summary>
        public Ldx_DbDataTable SelecionaEstruturaPerguntas()
        {
            // Builds one row per question of this model in NUORD order. DSPER is the description
            // with markers appended: a required question 'Idade' that starts a flow reads 'Idade +
            // *', and a plain one reads 'Idade'. DuplicarPerguntas reuses this query only for its
            // CDPER column.
            string sCmd = " SELECT PER.CDPER  AS CDPER, "
                        + "        PER.CDPERP AS CDPERP,"
                        + "        PER.CDTPDD AS CDTPDD, ";
            
            // Compatibilidade multiplataforma de banco de dados
            if (Conexao.IdfBanco == Ldx_Enum.BANCO.SQLITE)
            {
                // SQLite gets the || operator directly; other databases use the %$CONCAT%
                // token. The label adds " +" when the question has flows and " *" when it is
                // required.
                sCmd += "         ((CASE "
                      + "               WHEN ((SELECT COUNT(CDPER) FROM TMFLUXOCOND WHERE CDPER = PER.CDPER) > 0) THEN (PER.DSPER || ' +') "
                      + "              ELSE PER.DSPER "
                      + "           END) || "
                      + "          (CASE "
                      + "             WHEN PER.IDOBG = '1' THEN ' *' ELSE ''"
                      + "          END)) AS DSPER "; 
            }
            else
            {
                sCmd += "         ((CASE "
                      + "               WHEN ((SELECT COUNT(CDPER) FROM TMFLUXOCOND WHERE CDPER = PER.CDPER) > 0) THEN (PER.DSPER %$CONCAT% ' +') "
                      + "              ELSE PER.DSPER "
                      + "           END) %$CONCAT% "
                      + "             (CASE "
                      + "             WHEN PER.IDOBG = '1' THEN ' *' ELSE '' "
                      + "          END)) AS DSPER "; 
            }
            
            sCmd += "         FROM TMPERGPESQ PER "
                  + "         WHERE PER.CDMODP = '" + Aspas(this.Codigo) + "' "
                  + "      ORDER BY PER.NUORD ";          

            return Persistencia.Conexao.Connection.SelectTable(sCmd);
        }

        /// <summary>
        /// Retorna os tipos dado cadastrados.
        /// </summary>
        public Ldx_DbDataTable SelecionaTiposRespostas()
        {
            return Persistencia.Conexao.Connection.SelectTable
                ("SELECT CDTPDD, DSTPDD FROM TSTIPODADO ORDER BY CDTPDD");
        }

        /// <summary>
        /// Retorna as listas das repostas cadastradas.
        /// </summary>
        public Ldx_DbDataTable SelecionaListasRespostas()
        {
            // Leaves out list code '0', the default list code of questions and list items, and
            // sorts case-insensitively by description.
            string sCmd = " SELECT CDCBLS, "
                        + "        DSCBLS "
                        + "   FROM TMCABLISTARESP "
                        + "  WHERE CDCBLS <> '0' "
                        + "  ORDER BY UPPER(DSCBLS) ";

            return Persistencia.Conexao.Connection.SelectTable(sCmd);
        }

        /// <summary>
        /// Faz o reordenamento das perguntas em caso de exclusão do item.
        /// </summary>
        /// <param name="ordemInicial">Primeira ordem a partir da qual deve ser feita a atualização.</param>
        /// <returns>Verdadeiro caso a operação tenha sido bem sucedida.</returns>
        public bool ReordenaPerguntas(int ordemInicial)
        {
            // Moves every later question of this model up one place: with orders 1, 2, 4, 5 and
            // ordemInicial 3, the result is 1, 2, 3, 4. Zero updated rows still counts as success,
            // since only a negative result fails.
            string sCmd = " UPDATE TMPERGPESQ "
                        + "    SET NUORD  = NUORD - 1 "
                        + "  WHERE NUORD >= " + ordemInicial + " "
                        + "    AND CDMODP = '" + Aspas(this.Codigo) + "'";

            return Persistencia.Conexao.Connection.Execute(sCmd) >= 0;
        }

        /// <summary>
        /// Inclui um motito de não pesquisa ao modelo.
        /// </summary>
        /// <param name="codMotivo">Código do motivo de não pesquisa.</param>
        /// <returns>Verdadeiro caso o motivo seja inserido ao modelo de pesquisa com sucesso.</returns>        
        public bool AdicinarMotivoNaoPesquisa(string codMotivo)
        {
            // An existing link counts as success and short-circuits the insert, so adding the same
            // reason twice leaves one row. Otherwise the result is true only when the insert
            // reports at least one row.
            return Persistencia.Conexao.Connection.Select
                   (" SELECT 1 FROM TMASSMODMNPESQ WHERE CDMODP = '" + Aspas(this.Codigo) + "' AND CDMNPE = '" + Aspas(codMotivo) + "' ") || 
                   Persistencia.Conexao.Connection.Execute
                   (" INSERT INTO TMASSMODMNPESQ (CDMODP, CDMNPE) " +
                    "             VALUES ('" + Aspas(this.Codigo) + "', '" + Aspas(codMotivo) + "') ") > 0;
        }

        /// <summary>
        /// Remove um motito de não pesquisa do modelo.
        /// </summary>
        /// <param name="codMotivo">Código do motivo de não pesquisa.</param>
        /// <returns>Verdadeiro caso o motivo seja excluido ao modelo de pesquisa com sucesso.</returns>        
        public bool RemoverMotivoNaoPesquisa(string codMotivo)
        {
            // Returns false when no link existed, because only a positive row count counts as
            // success.
            return Persistencia.Conexao.Connection.Execute
                   (" DELETE FROM TMASSMODMNPESQ WHERE CDMODP = '" + Aspas(this.Codigo) + "' AND CDMNPE = '" + Aspas(codMotivo) + "' ") > 0;
        }

        /// <summary>
        /// Remove todos os fluxos condicionais do modelo.
        /// </summary>
        public bool RemoverFluxoCondicional()
        {
            // Runs the same statement as the first step of Delete, but without a transaction of
            // its own; zero deleted flows still counts as success.
            string sCmd = " DELETE FROM TMFLUXOCOND "
                        + "  WHERE CDPER IN (SELECT CDPER "
                        + "                    FROM TMPERGPESQ "
                        + "                   WHERE CDMODP = '" + Aspas(this.Codigo) + "') ";

            return Persistencia.Conexao.Connection.Execute(sCmd) >= 0;
        }

        public override int Delete()
        {
            // Any work already pending on the shared connection is committed here rather than
            // being rolled back together with this delete.
            if (Persistencia.Conexao.Connection.InTransaction)
                Persistencia.Conexao.Connection.Commit();

            Persistencia.Conexao.Connection.StartInicaTransaction();

            #region Deleta os fluxos condicionais

            // Flows go first because they refer to questions through CDPER and CDPERS. Each step
            // that returns a negative count rolls the whole transaction back and returns -1.
            string sCmd = " DELETE FROM TMFLUXOCOND "
                        + "  WHERE CDPER IN (SELECT CDPER "
                        + "                    FROM TMPERGPESQ "
                        + "                   WHERE CDMODP = '" + Aspas(this.Codigo) + "') ";

            int iRetorno = Persistencia.Conexao.Connection.Execute(sCmd);
            if (iRetorno < 0)
            {
                Persistencia.Conexao.Connection.Rollback();
                return -1;
            }

            #endregion Deleta os fluxos condicionais

            #region Deleta as perguntas do modelo

            // Rewrites each question's CDPERP to its own CDPER, so that while the rows are removed
            // no question of this model names another one as its parent.
            string sCmdUP = " UPDATE TMPERGPESQ "
                          + "    SET CDPERP = CDPER "
                          + "  WHERE CDMODP = '" + Aspas(this.Codigo) + "' ";

            int iRetornoUP = Persistencia.Conexao.Connection.Execute(sCmdUP);
            if (iRetornoUP < 0)
            {
                Persistencia.Conexao.Connection.Rollback();
                return -1;
            }

            string sCmdPERG = " DELETE FROM TMPERGPESQ "
                            + "  WHERE CDMODP = '" + Aspas(this.Codigo) + "' ";
            
            int iRetornoPERG = Persistencia.Conexao.Connection.Execute(sCmdPERG);
            if (iRetornoPERG < 0)
            {
                Persistencia.Conexao.Connection.Rollback();
                return -1;
            }

            #endregion Deleta as perguntas do modelo

            #region Deleta os motivos de naão pesquisa por modelo

            // Removes only the links to no-survey reasons; the reasons themselves in TSMNPESQ
            // stay.
            string sCmdMOT = " DELETE FROM TMASSMODMNPESQ "
                           + "  WHERE CDMODP = '" + Aspas(this.Codigo) + "' ";

            int iRetornoMOT = Persistencia.Conexao.Connection.Execute(sCmdMOT);
            
            if (iRetornoMOT < 0)
            {
                Persistencia.Conexao.Connection.Rollback();
                return -1;
            }

            #endregion Deleta os motivos de naão pesquisa por modelo

            #region Deleta o modelo

            // Returns 1 on success rather than the base row count, and rolls everything back if
            // the base delete affects no row.
            if (base.Delete() > 0)
            {
                Persistencia.Conexao.Connection.Commit();
                return 1;
            }
            else
            {
                Persistencia.Conexao.Connection.Rollback();
                return -1;
            }    

            #endregion Deleta o modelo
        }
                  
        /// <summary>
        /// Returns the new model's GUID code on success. If any step fails, every step is rolled
        /// back and the method returns an empty string.
        /// </summary>
        public string DuplicarModelo()
        {
            if (Persistencia.Conexao.Connection.InTransaction)
                Persistencia.Conexao.Connection.Commit();

            Persistencia.Conexao.Connection.StartInicaTransaction();

            string novoCodigo = System.Guid.NewGuid().ToString();

            // Loads a full copy of this model and only then gives it the new code, so Insert
            // writes the original's description and flags under the new key.
            MDS_ModeloPesquisa novoModelo = new MDS_ModeloPesquisa(this.Codigo);
            novoModelo.Codigo     = novoCodigo;
            // Assigning CodExterno to itself changes no value but runs the setter, which sets
            // IncField for CDEXT on the copy.
            novoModelo.CodExterno = this.CodExterno;

            // The && chain stops at the first false result, so later steps are skipped and the
            // rollback below also covers what the earlier steps wrote.
            if (novoModelo.Insert() > 0 &&
                DuplicarPerguntas(novoCodigo) &&
                DuplicarMotivosNaoPesquisa(novoModelo))
            {
                Persistencia.Conexao.Connection.Commit();
                return novoCodigo;
            }
            else
            {
                Persistencia.Conexao.Connection.Rollback();
                return "";
            }
        }

        private bool DuplicarPerguntas(string novoCodigo)
        {
            // Obtém todas as perguntas do modelo original.
            Ldx_DbDataTable DT = SelecionaEstruturaPerguntas();
            
            // The loop body runs before the first Next call, so the current row is handled first.
            // An empty model inserts no questions and returns true.
            if (!DT.IsEmpty)
            {
                // HashTable que contém a relação da pergunta do modelo original com a nova pergunta criada.
                System.Collections.Hashtable Perguntas = new System.Collections.Hashtable();

                // Faz o loop para inserir as perguntas no novo modelo.
                MDS_ModeloPergunta pergunta;
                do
                {
                    // Each question is loaded by its original code and then re-keyed, so Insert
                    // writes a copy carrying every loaded field.
                    pergunta = new MDS_ModeloPergunta(DT.FieldByName("CDPER").AsString);

                    pergunta.CodModelo         = novoCodigo;
                    pergunta.Codigo            = System.Guid.NewGuid().ToString();
                    pergunta.CodPerguntaPai    = pergunta.Codigo; // Caso o modelo original não tenha pergunta condicional, o novo criado não terá.
                    // Self-assignment keeps the loaded value but runs the setter, which sets
                    // IncField for CDCBLS; the same holds for CodExterno below.
                    pergunta.CodListaRespostas = pergunta.CodListaRespostas;

                    #region Campo criado para correção do erro de atualização para o Sage Data PDA 01.31.59
                    pergunta.CodExterno = pergunta.CodExterno;
                    #endregion Campo criado para correção do erro de atualização para o Sage Data PDA 01.31.59

                    if (pergunta.Insert() <= 0)
                    {
                        DT.Dispose();
                        return false;
                    }

                    // Maps the original question code to the new one; DulicarFluxosCondicionais
                    // later looks up both ends of each flow in this table.
                    Perguntas.Add(DT.FieldByName("CDPER").AsString, pergunta.Codigo);
                }
                while (DT.Next());

                // Insere os fluxos condicionais do modelo original no novo modelo.
                if (!DulicarFluxosCondicionais(Perguntas))
                {
                    DT.Dispose();
                    return false;
                }
            }
            
            DT.Dispose();
            return true;
        }

        /// <summary>
        /// Faz a duplicação dos fluxos condicionais relativos as perguntas do modelo original.
        /// </summary>
        /// <param name="perguntas">HashTable que contém a relação da pergunta do modelo original com a nova pergunta criada.</param>
        private bool DulicarFluxosCondicionais(System.Collections.Hashtable perguntas)
        {
            // Obtém os fluxos condicionais do modelo original.
            Ldx_DbDataTable DT = SelecionaFluxosCondicionaisPerguntas();
            
            // Faz o loop para inserir os fluxos com suas respectivas novas perguntas.
            if (!DT.IsEmpty)
            {
                do
                {
                    MDS_ModeloFluxoCondicional fluxo = new MDS_ModeloFluxoCondicional(DT.FieldByName("CDFLUX").AsString);

                    // Every CDPER returned by the flow query belongs to a question of this model,
                    // so it is a key that DuplicarPerguntas put in the table.
                    fluxo.CodPergunta = perguntas[DT.FieldByName("CDPER").AsString].ToString();

                    // A flow that ends the survey keeps no target question. Any other flow's
                    // target is rewritten to the copied question that has the same original code.
                    if (fluxo.IdfFimPesquisa)
                    {
                        fluxo.CodProximaPergunta = null;
                    }
                    else
                    {
                        fluxo.CodProximaPergunta =
                            perguntas[DT.FieldByName("CDPERS").AsString].ToString();
                    }

                    // The new GUID is set after the loaded fields are rewired, so the copy is
                    // inserted under its own code while the original flow row keeps its code.
                    fluxo.Codigo = System.Guid.NewGuid().ToString();

                    if (fluxo.Insert() <= 0)
                    {
                        DT.Dispose();
                        return false;
                    }
                }
                while (DT.Next());
            }
            
            DT.Dispose();
            return true;
        }

        /// <summary>
        /// Faz a duplicação dos motivos de não pesquisa do modelo original.
        /// </summary>
        /// <param name="novoModelo">Novo modelo criado.</param>
        private bool DuplicarMotivosNaoPesquisa(MDS_ModeloPesquisa novoModelo)
        {
            // Obtém os motivos de não pesquisa do modelo original.
            Ldx_DbDataTable DT = SelecionaMotivosNaoPesquisa();
            
            // Faz o loop para associar os motivos de não pesquisa ao novo modelo.
            if (!DT.IsEmpty)
            {            
                do
                {
                    // Links each reason to the new model; a reason already linked counts as
                    // success, and any failed insert stops the loop and returns false.
                    if (!novoModelo.AdicinarMotivoNaoPesquisa(DT.FieldByName("CDMNPE").AsString))
                    {
                        DT.Dispose();
                        return false;
                    }
                }
                while (DT.Next());
            }
          
            DT.Dispose();
            return true;
        }

        /// <summary>
        /// Seleciona motivos de não pesquisa do modelo
        /// </summary>
        public Ldx_DbDataTable SelecionaMotivosNaoPesquisa()
        {
            // Returns the reasons linked to this model, with IDATIV shown as 'Sim' or 'Não',
            // sorted case-insensitively by description.
            string sCmd = " SELECT MOT.CDMNPE AS CDMNPE, "
                        + "        MOT.DSMNPE AS DSMNPE, "
                        + "        MOT.CDEXT AS CDEXT,"
                        + "       (CASE WHEN MOT.IDATIV = '1' THEN 'Sim' ELSE 'Não' END) AS IDATIV "
                        + "  FROM TSMNPESQ MOT "
                        + "      INNER JOIN TMASSMODMNPESQ MOD "
                        + "         ON (MOD.CDMNPE = MOT.CDMNPE AND "
                        + "             MOD.CDMODP = '" + Aspas(this.Codigo) + "')"
                        + " ORDER BY UPPER(MOT.DSMNPE) ";

            return Persistencia.Conexao.Connection.SelectTable(sCmd);
        }

        /// <summary>
        /// Seleciona relação de fluxo perguntas
        /// </summary>
        public Ldx_DbDataTable SelecionaFluxosCondicionaisPerguntas()
        {
            // Returns the code, source and target of every flow whose source question belongs to
            // this model; DulicarFluxosCondicionais reads these rows to rebuild the flows.
            string sCmd = " SELECT FLU.CDFLUX AS CDFLUX, "
                        + "        FLU.CDPER  AS CDPER, "
                        + "        FLU.CDPERS AS CDPERS "
                        + "   FROM TMFLUXOCOND FLU "
                        + "      INNER JOIN TMPERGPESQ PER "
                        + "         ON (PER.CDPER = FLU.CDPER AND "
                        + "             PER.CDMODP = '" + Aspas(this.Codigo) + "') ";

            return Persistencia.Conexao.Connection.SelectTable(sCmd);
        }

        #endregion Métodos
    }
}
