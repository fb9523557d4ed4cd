/*
 * Represents one list header of table TPCABLISTARESP, whose options live in TPITELISTARESP under
 * the same CDCBLS code. Setters flag changed fields in the mapping built by the constructor, and
 * the string constructor sets the key and then loads. Delete removes the header's options with raw
 * SQL before deleting the header itself. The query methods read the options or check whether any
 * question in TPPERGPESQ points to the list.
 */
using System;
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MDS_PesquisaListaCabecalho : ModelBase
    {

        #region Atributos

        private string _codigo = "";
        private string _descricao = "";
        private string _codExterno = "";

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

        #endregion

        #region Construtores

        public MDS_PesquisaListaCabecalho() : base(Conexao.Connection)
        {
            // Created before any setter runs, since each setter looks up its field here; CDCBLS is
            // also the column the option and question queries below filter on.
            this.MappingTable             = new MappingTable("TPCABLISTARESP");
            this.MappingTable.AddField ("CDCBLS", "_codigo", true, true);
            this.MappingTable.AddField ("DSCBLS", "_descricao", false, true);
            this.MappingTable.AddField ("CDEXT", "_codExterno", false, false);
        }
        public MDS_PesquisaListaCabecalho(string codigo) : this()
        {
            this.Codigo = codigo;
            this.Load();
        }

        #endregion

        #region Metodos

        // Metodo utilizado para duplicar as aspas simples dos valores usados nos comandos SQL
        private static string TrataValorSql(string valor)
        {
            // Null becomes an empty string and each single quote is doubled, so ab'c is sent as
            // ab''c.
            return (valor == null ? "" : valor.Replace("'", "''"));
        }//Fim TrataValorSql

        // Sobrescrita do metodo delete, para imetido o banco e realizar o delete do item da lsita
        public override int Delete()
        {
            // The options are removed first, matched by this header's code.
            string sqlS =  "DELETE FROM TPITELISTARESP " +
                           "WHERE CDCBLS = '" + TrataValorSql(Codigo) + "' ";
           
           // A negative result from Execute stops here with -1 and leaves the header row in place;
           // a header with no options deletes zero rows and still continues to base.Delete.
           if (Conexao.Connection.Execute(sqlS) < 0)
               return -1;

            return base.Delete();
        }//Fim Delete

        
        // Metodo utilizado para trazer as opções da lista
        public Ldx_DbDataTable SelecionaItens ()
        {
            
            // Returns the options sorted by NUORD, so callers receive them in their configured
            // sequence.
            string sqlS =  " SELECT CDITLS, " +
                           "        DSITLS, " +
                           "        NUIDFC, " +
                           "        NUORD,  " +
                           "        CDEXT " +
                           "   FROM TPITELISTARESP " +
                           " WHERE CDCBLS = '" + TrataValorSql(Codigo) + "' " +
                           " ORDER BY NUORD ";

            return Conexao.Connection.SelectTable(sqlS);
        }//Fim SelecionaItens
        
        // Metodo utilizado para realizar a verificação se a lista possui alguma pergunta relacionada a ela.
        public bool PossuiPerguntaRelacionada ()
        {
            // Returns Select's answer for whether any TPPERGPESQ row references this list code.
            return Conexao.Connection.Select("SELECT 1 FROM TPPERGPESQ WHERE CDCBLS = '" + TrataValorSql(Codigo) + "' ");
        }//Fim PossuiPerguntaRelacionada
  
        #endregion

    }
}
