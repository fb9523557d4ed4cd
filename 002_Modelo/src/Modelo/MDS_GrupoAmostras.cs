/*
 * Maps one sample-group row of TPAMOSTRAGRUPO and manages which samples belong to it through link
 * rows in TPASSAMOSTRAGRUPO. The constructor registers each column against a backing-field name,
 * and each property setter stores its value and then flags the mapping entry found by that same
 * name. The one-argument constructor sets Codigo before calling Load. The listing, add and remove
 * methods all build their SQL from the current Codigo, so it has to be set before any of them is
 * called.
 */
using Persistencia;
using System.Landix;
using System;
namespace Modelo
{    
    /// <summary>    
    /// Model da tabela TPAMOSTRAGRUPO, extende a classe ModelBase    
    /// </summary>    
    public class MDS_GrupoAmostras: ModelBase
    {        
        /// <summary>        
        /// Campo CDAMOG - CHAR(36)       
        /// </summary>        
        public string Codigo 
        {            
            get { return _codigo; }            
            // The lookup uses the exact string given to AddField in the constructor, so renaming
            // the backing field means changing both strings together.
            set { _codigo = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo DSAMOG - CHAR(100)       
        /// </summary>        
        public string Descricao 
        {            
            get { return _descricao;
            }            
            set { _descricao = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_descricao").IncField = true;
            }        
        }        
        
        string _codigo = "";        
        /// <summary>
        /// The description starts as "-" rather than empty, unlike the code.
        /// </summary>
        string _descricao = "-";                
        #region Construtor
            
        /// <summary>
        /// Construtor básico para o Model TPAMOSTRAGRUPO
        /// </summary>
        public MDS_GrupoAmostras() : 
            base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TPAMOSTRAGRUPO");
            // CDAMOG is the only column registered with the first flag true, and it is the value
            // the one-argument constructor fills before Load.
            MappingTable.AddField("CDAMOG", "_codigo", true, true);
            MappingTable.AddField("DSAMOG", "_descricao", false, true);
        }
        
        /// <summary>
        /// Construtor básico para o Model TPAMOSTRAGRUPO com todos os parametros
        /// </summary>
        public MDS_GrupoAmostras(string codigo): this()
        {
            this.Codigo = codigo; Load();        
        }
        #endregion
        /// <summary>
        /// Retorna uma lista de amostras conforme os parametros
        /// </summary>
        /// <param name="idfTodas">Retorna TODAS as amostras porem com IDFMARCA</param>
        /// <returns></returns>
        public Ldx_DbDataTable SelecionaAmostras(bool idfTodas, bool descAdicionadas)
        {
            // A null code becomes empty, and each apostrophe is doubled so the value stays inside
            // the quoted SQL literal; for example A'B becomes A''B.
            string codigo = (Codigo ?? "").Replace("'", "''");
            // With idfTodas true the join is left out and every sample is listed; with it false,
            // only samples linked to this group remain. With descAdicionadas true, a filter drops
            // samples already linked to the group, so (true, true) lists the samples that can
            // still be added. IDFMARCA is always '0', and IDATIV is shown as Sim or Não.
            string exec =
                " SELECT AMO.CDAMOS AS CDAMOS, " +
                "        AMO.DSAMOS AS DSAMOS, " +
                "        AMO.CDEXT  AS CDEXT,  " +
                "        AMO.IDEXT  AS IDEXT,  " +
                "        '0' AS IDFMARCA, "+
                "        (CASE WHEN AMO.IDATIV = '1' THEN 'Sim' ELSE 'Não' END) AS IDATIV " +
                "  FROM TPAMOSTRA AMO " + (idfTodas ? "" :
                "      INNER JOIN TPASSAMOSTRAGRUPO GRU " + 
                "         ON (GRU.CDAMOS = AMO.CDAMOS AND " + 
                "              GRU.CDAMOG = '" + codigo + "') ") + (!descAdicionadas ? "" : " WHERE AMO.CDAMOS NOT IN (SELECT CDAMOS FROM TPASSAMOSTRAGRUPO WHERE CDAMOG = '" + codigo + "') ") +
                " ORDER BY UPPER(DSAMOS) ";
            return Conexao.Connection.SelectTable(exec);
        }
        public bool AdicionarAmostra(string codAmostra)
        {
            // Both values are quoted the same way as in the listing; the result is true only when
            // Execute returns a count greater than zero.
            return 
            Conexao.Connection.Execute("INSERT INTO TPASSAMOSTRAGRUPO (CDAMOS, CDAMOG) VALUES ('" + (codAmostra ?? "").Replace("'", "''") + "', '" + (Codigo ?? "").Replace("'", "''") + "')") > 0;
        }

        public bool RemoverAmostra(string codAmostra)
        {
            // Deletes only the link that matches both this sample and this group code; the result
            // is true only for a positive count from Execute.
            return
            Conexao.Connection.Execute("DELETE FROM TPASSAMOSTRAGRUPO WHERE CDAMOS = '" + (codAmostra ?? "").Replace("'", "''") + "' AND CDAMOG = '" + (Codigo ?? "").Replace("'", "''") + "'") > 0;
        }
   }
}
