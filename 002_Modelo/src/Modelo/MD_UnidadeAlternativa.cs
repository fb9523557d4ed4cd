/*
 * Read-only model of a TMVOUNDALT row, identified by product, derivation and unit, with a
 * conversion-type flag, a conversion factor and a percentage. No property has a setter. The
 * three-argument constructor writes the key fields directly and then calls Load, which fills the
 * rest. ExisteCadastroUnidadeAlternativa queries the table for those same three values.
 */
using Persistencia;
using System.Landix;
namespace Modelo
{    
    /// <summary>    
    /// Model da tabela TMVOUNDALT, extende a classe ModelBase    
    /// </summary>    
    public class MD_UnidadeAlternativa: ModelBase
    {        
        /// <summary>        
        /// Campo CDPROD - CHAR(8)       
        /// </summary>        
        public string CodProduto 
        {            
            // Getter only. Unlike the other models, this class never flags a mapping entry when a
            // value changes.
            get { return _codProduto; }        
        }        
        /// <summary>        
        /// Campo CDDRV - CHAR(3)       
        /// </summary>        
        public string CodDerivacao 
        {            
            get { return _codDerivacao; }        
        }        
        /// <summary>        
        /// Campo DSUNID - CHAR(3)       
        /// </summary>        
        public string DesUnidade 
        {            
            get { return _desUnidade; }        
        }        
        /// <summary>        
        /// Campo IDTPCV - CHAR(1)       
        /// </summary>        
        public string IdfFatorConversao 
        {            
            get { return _idfFatorConversao; }        
            
        }        
        /// <summary>        
        /// Campo VLFTCV - FLOAT       
        /// </summary>        
        decimal _vlrFatorConversao = 0;
        
        /// <summary>
        /// Conversion factor, 0 until Load fills it.
        /// </summary>
        public decimal VlrFatorConversao 
        {            
            get { return _vlrFatorConversao;}        
            
        }        
        /// <summary>        
        /// Campo PCUNAL - FLOAT       
        /// </summary>        
        decimal _percEncargo = 0;
        
        public decimal PercEncargo 
        {            
            get { return _percEncargo; }        
        }
        
        /// <summary>
        /// Product and derivation start as "0" and the unit starts empty, so the parameterless
        /// constructor leaves a key that is not filled in.
        /// </summary>
        string _codProduto = "0";        string _codDerivacao = "0";        string _desUnidade = "";
        
        string _idfFatorConversao = "0";                        
        
        #region Construtor
        
        /// <summary>
        /// Construtor básico para o Model TMVOUNDALT
        /// </summary>
        public MD_UnidadeAlternativa() : 
            base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOUNDALT");
            // Only the three key columns set by the constructor have the first flag true; the
            // other three columns have both flags false.
            MappingTable.AddField("CDPROD", "_codProduto", true, true);
            MappingTable.AddField("CDDRV", "_codDerivacao", true, true);
            MappingTable.AddField("DSUNID", "_desUnidade", true, true);
            MappingTable.AddField("IDTPCV", "_idfFatorConversao", false, false);
            MappingTable.AddField("VLFTCV", "_vlrFatorConversao", false, false);
            MappingTable.AddField("PCUNAL", "_percEncargo", false, false);
        }
        
        /// <summary>
        /// Construtor básico para o Model TMVOUNDALT com todos os parametros
        /// </summary>
        public MD_UnidadeAlternativa(string codProduto, string codDerivacao, string desUnidade): this()
        {
            // The backing fields are assigned directly because there are no setters, so no mapping
            // entry is flagged before Load.
            this._codProduto = codProduto; 
            this._codDerivacao = codDerivacao; 
            this._desUnidade = desUnidade; 
            
            Load();        
        }
        #endregion
        
        #region SQL
        public bool ExisteCadastroUnidadeAlternativa()
        {
            bool retorno = false;
            // Matches on all three key values, each with null turned into empty and apostrophes
            // doubled before being placed in the quoted literal.
            string exec =
                " SELECT DSUNID " +
                "   FROM TMVOUNDALT " +
                "  WHERE CDPROD = '" + (CodProduto ?? "").Replace("'", "''") + "' " +
                "    AND CDDRV  = '" + (CodDerivacao ?? "").Replace("'", "''") + "' " +
                "    AND DSUNID = '" + (DesUnidade ?? "").Replace("'", "''") + "'";
            // The result is true only when the reader is not empty; the reader is closed and
            // disposed before the method returns.
            Ldx_DbDataReader dt = Conexao.Connection.SelectReader(exec);
            if (!dt.IsEmpty) retorno = true;
            dt.Close();
            dt.Dispose();
            return retorno;
        }
        #endregion
    }
}
