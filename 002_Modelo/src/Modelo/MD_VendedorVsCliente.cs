/*
 * Maps the link between a team and a client in TMVOVDCL, with an IDIAE status letter per row. The
 * static methods handle pending changes: ExisteDescarga checks for rows marked I, A or E, and
 * Descarregar exports those rows. RemoveALL then deletes removed links and clears the status of
 * the rows that remain.
 */
using Persistencia;
using System.Landix;
namespace Modelo
{    
    /// <summary>    
    /// Model da tabela TMVOVDCL, extende a classe ModelBase    
    /// </summary>    
    public class MD_VendedorVsCliente: ModelBase
    {        
        /// <summary>        
        /// Campo CDEQP - CHAR(4)       
        /// </summary>        
        public string CodEquipe 
        {            
            get { return _codEquipe; }            
            set { _codEquipe = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo CDCL - INTEGER       
        /// </summary>        
        public string CodCliente 
        {            
            get { return _codCliente;
            }            
            set { _codCliente = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codCliente").IncField = true;
            }        
        }        

        /// <summary>        
        /// Campo IDIAE - CHAR(1)       
        /// </summary>        
        public string IdfIAE 
        {            
            get { return _idfIAE;
            }            
            set { _idfIAE = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_idfIAE").IncField = true;
                  
            }        
        }        
        
        string _codEquipe = "0";        
        string _codCliente = "0";        
        /// <summary>
        /// New links start with status "I", while both codes start as "0".
        /// </summary>
        string _idfIAE = "I";                

        #region Construtor
            
        /// <summary>
        /// Construtor básico para o Model TMVOVDCL
        /// </summary>
        public MD_VendedorVsCliente() : 
            base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOVDCL");
            MappingTable.AddField("CDEQP", "_codEquipe", true, true);
            MappingTable.AddField("CDCL", "_codCliente", true, true);
            // Here IDIAE is registered with the first flag true and the last flag false, unlike
            // the two code columns.
            MappingTable.AddField("IDIAE", "_idfIAE", true, false);            
        }
        
        /// <summary>
        /// Construtor básico para o Model TMVOVDCL com todos os parametros
        /// </summary>
        public MD_VendedorVsCliente(string codEquipe, string codCliente): this()
        {
            this.CodEquipe = codEquipe; this.CodCliente = codCliente; Load();        
        }
        #endregion

        public static bool ExisteDescarga()
        {
            // Returns whatever Select reports for the query over rows with status I, A or E.
            return Conexao.Connection.Select("SELECT CDCL FROM TMVOVDCL WHERE IDIAE IN ('I', 'A', 'E')");
        }

        public static bool Descarregar()
        {
            Ldx_PckEd eDescarga = new Ldx_PckEd(Conexao.Connection);
            // The export uses the same status filter as ExisteDescarga, so it covers exactly the
            // rows that method looks for.
            return eDescarga.ExpAnexarTabela("TMVOVDCL", "WHERE IDIAE IN ('I', 'A', 'E')");
        }

        public static bool RemoveALL()
        {
            string exec;
            exec = " DELETE FROM TMVOVDCL " +
                   "  WHERE CDCL IN (SELECT CDCL FROM TMVOCLI WHERE IDIAE IN ('I', 'E')) " +
                   "    OR IDIAE = 'E'";
            if (Conexao.Connection.Execute(exec) >= 0) 
            {
                // Runs only if the delete returned 0 or more. It blanks IDIAE on every remaining
                // row, so ExisteDescarga no longer matches them afterwards.
                exec = " UPDATE TMVOVDCL SET IDIAE = '' ";
                return Conexao.Connection.Execute(exec) >= 0;
            }
            return false;
        }
    }
}
