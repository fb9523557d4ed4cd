/*
 * Maps one tax-substitution rule of TMVOTRIBUT. Each rule is identified by state, tax code,
 * substitution group, distribution-center state and origin state, and carries IVA, ICMS,
 * reduction, tariff and tax percentages plus three flags. Each property stores its value and flags
 * the mapping entry with the same backing-field name. The two parameterised constructors fill
 * different key columns before loading. The one taking EN_TipoSubstituicao loads with
 * LoadSemChave. When it gets no origin value and ExistemVariasTributacoes finds more than one row
 * for the state and tax code, it sets every percentage and amount to zero and IdfPercIVA to "0".
 */
using Persistencia;
using System.Landix;
namespace Modelo
{    
    /// <summary>    
    /// Model da tabela TMVOTRIBUT, extende a classe ModelBase    
    /// </summary>   
    public class MD_SubstituicaoTributaria: ModelBase
    {        
        /// <summary>        
        /// Campo CDUF - CHAR(2)       
        /// </summary>        
        public string CodEstado 
        {            
            get { return _codEstado; }
            // The string passed to Find must match the attribute registered in the constructor;
            // every setter below repeats this pattern.
            set { _codEstado = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codEstado").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo CDTFPR - INTEGER       
        /// </summary>        
        public string CodTributacaoFiscal 
        {            
            // The column comment says INTEGER, but the value is held as a string and is quoted as
            // a string literal in ExistemVariasTributacoes.
            get { return _codTributacaoFiscal;
            }            
            set { _codTributacaoFiscal = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codTributacaoFiscal").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo CDGRSF - INTEGER       
        /// </summary>        
        public string CodGrupoSubst 
        {            
            get { return _codGrupoSubst;
            }            
            set { _codGrupoSubst = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codGrupoSubst").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo DSUFCE - CHAR(2)       
        /// </summary>        
        public string EstadoCentroDist 
        {            
            get { return _estadoCentroDist;
            }            
            set { _estadoCentroDist = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_estadoCentroDist").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo PCIVA - FLOAT       
        /// </summary>        
        public decimal PercIVA 
        {            
            get { return _percIVA;
            }            
            set { _percIVA = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_percIVA").IncField = true;
            }        
            
        }        
        /// <summary>        
        /// Campo VLPAUT - FLOAT       
        /// </summary>        
        public decimal VlrPauta 
        {            
            get { return _vlrPauta;
            }            
            set { _vlrPauta = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_vlrPauta").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo PCAQIV - FLOAT       
        /// </summary>        
        public decimal PercAliquotaIVA 
        {            
            get { return _percAliquotaIVA;
            }            
            set { _percAliquotaIVA = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_percAliquotaIVA").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo PCALIQ - FLOAT       
        /// </summary>        
        public decimal PercAliquota 
        {            
            get { return _percAliquota;
            }            
            set { _percAliquota = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_percAliquota").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo PCREDU - FLOAT       
        /// </summary>        
        public decimal PercReducao 
        {            
            get { return _percReducao;
            }            
            set { _percReducao = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_percReducao").IncField = true;
            }        
            
        }        
        /// <summary>        
        /// Campo PCICIN - FLOAT       
        /// </summary>        
        public decimal PercICMS 
        {            
            get { return _percICMS;
            }            
            set { _percICMS = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_percICMS").IncField = true;
            }        
            
        }        
        /// <summary>        
        /// Campo IDIVA - CHAR(1)       
        /// </summary>        
        public string IdfPercIVA 
        {            
            get { return _idfPercIVA;
            }            
            set { _idfPercIVA = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_idfPercIVA").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo PCALQI - FLOAT       
        /// </summary>        
        public decimal PercICMSImportado 
        {            
            get { return _percICMSImportado;
            }            
            set { _percICMSImportado = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_percICMSImportado").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo PCIVAI - FLOAT       
        /// </summary>        
        public decimal PercIVAImportado 
        {            
            get { return _percIVAImportado;
            }            
            set { _percIVAImportado = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_percIVAImportado").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo PCTRIB - FLOAT       
        /// </summary>        
        public decimal PercTributacao 
        {            
            get { return _percTributacao;
            }            
            set { _percTributacao = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_percTributacao").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// CAMPO CDUFO Estado Origem       
        /// </summary>        
        public string CodEstadoOrigem 
        {            
            get { return _codEstadoOrigem; }                   
            set { _codEstadoOrigem = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codEstadoOrigem").IncField = true;
                  
                  
            }        
        }        
        /// <summary>        
        /// CAMPO IDCST com substituicao        
        /// </summary>        
        public bool IdfCest 
        {            
            // Stored as "1" or "0"; any other stored value reads as false.
            get { return _idfCest == "1"; }            
            set { _idfCest = value?"1":"0";
                  MappingTable.Fields.Find(p => p.Atributo == "_idfCest").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// CAMPO IDDIF Considera DIFAL        
        /// </summary>        
        public bool IdfConsideraDIFAL 
        {            
            // Stored as "1" or "0"; only "1" reads as true.
            get { return _idfConsideraDIFAL == "1"; }
            set { _idfConsideraDIFAL = value ? "1" : "0";
                  MappingTable.Fields.Find(p => p.Atributo == "_idfConsideraDIFAL").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// CAMPO CDGRTR Grupo de Tributação        
        /// </summary>        
        public string CodGrupoTributst 
        {            
            get { return _codGrupoTributst; }            
            set { _codGrupoTributst = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codGrupoTributst").IncField = true;
                  
            }        
        }        

        
        /// <summary>
        /// Code fields start as "0", the distribution-center state as a single space, and every
        /// percentage and amount as 0.
        /// </summary>
        string _codEstado = "0";        
        string _codTributacaoFiscal = "0";        
        string _codGrupoSubst = "0";        
        string _estadoCentroDist = " ";        
        decimal _percIVA = 0;        
        decimal _vlrPauta = 0;        
        decimal _percAliquotaIVA = 0;        
        decimal _percAliquota = 0;        
        decimal _percReducao = 0;        
        decimal _percICMS = 0;        
        string _idfPercIVA = "0";        
        decimal _percICMSImportado = 0;        
        decimal _percIVAImportado = 0;        
        decimal _percTributacao = 0;        
        string _codEstadoOrigem = "0";        
        string _idfCest = "0";        
        string _idfConsideraDIFAL = "0";        
        string _codGrupoTributst = "0";      
        
        #region Construtor
        /// <summary>
        /// Construtor básico para o Model TMVOTRIBUT
        /// </summary>
        public MD_SubstituicaoTributaria() : 
            base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMVOTRIBUT");
            // The first flag is true only for CDUF, CDTFPR, CDGRSF, DSUFCE and CDUFO. The last
            // flag is false only for PCREDU, PCICIN and PCTRIB.
            MappingTable.AddField("CDUF", "_codEstado", true, true);
            MappingTable.AddField("CDTFPR", "_codTributacaoFiscal", true, true);
            MappingTable.AddField("CDGRSF", "_codGrupoSubst", true, true);
            MappingTable.AddField("DSUFCE", "_estadoCentroDist", true, true);
            MappingTable.AddField("PCIVA", "_percIVA", false, true);
            MappingTable.AddField("VLPAUT", "_vlrPauta", false, true);
            MappingTable.AddField("PCAQIV", "_percAliquotaIVA", false, true);
            MappingTable.AddField("PCALIQ", "_percAliquota", false, true);
            MappingTable.AddField("PCREDU", "_percReducao", false, false);
            MappingTable.AddField("PCICIN", "_percICMS", false, false);
            MappingTable.AddField("IDIVA", "_idfPercIVA", false, true);
            MappingTable.AddField("PCALQI", "_percICMSImportado", false, true);
            MappingTable.AddField("PCIVAI", "_percIVAImportado", false, true);
            MappingTable.AddField("PCTRIB", "_percTributacao", false, false);            
            MappingTable.AddField("CDUFO", "_codEstadoOrigem", true, true);
            MappingTable.AddField("IDCST", "_idfCest", false, true);
            MappingTable.AddField("IDDIF", "_idfConsideraDIFAL", false, true);
            MappingTable.AddField("CDGRTR", "_codGrupoTributst", false, true);         
        }                      
        /// <summary>
        /// Construtor básico para o Model TMVOTRIBUT com todos os parametros
        /// </summary>
        public MD_SubstituicaoTributaria(string codEstado, string codTributacaoFiscal, 
                                         string codEstadoOrigem, EN_TipoSubstituicao tipo): this()
        {
            // Both values go through the properties, so their mapping entries are flagged before
            // the load.
            this.CodEstado = codEstado; this.CodTributacaoFiscal = codTributacaoFiscal;
            // With an empty third argument, neither the origin state nor the tax group is set, and
            // both keep their default "0".
            if (codEstadoOrigem != string.Empty)
            {
                // The same argument fills a different column depending on the type: the origin
                // state for ESTADO_ORIGEM, the tax group for every other type.
                switch (tipo)
                {
                    case EN_TipoSubstituicao.ESTADO_ORIGEM: CodEstadoOrigem = codEstadoOrigem; break;
                    default: CodGrupoTributst = codEstadoOrigem; break;
                }                
            }
            // This constructor loads with LoadSemChave, while the other one calls Load.
            LoadSemChave();
            // The check runs only when no origin value was given. For example, with arguments
            // ("UF1", "10", "", any type) and two rows for UF1/10, every rate listed below becomes
            // zero. With a single matching row, the loaded values are kept.
            if (codEstadoOrigem == string.Empty && ExistemVariasTributacoes())
            {
                // Each assignment goes through its property, so every zeroed column is also
                // flagged in the mapping.
                PercIVA = 0.0M;
                VlrPauta = 0.0M;
                PercAliquotaIVA = 0.0M;
                PercAliquota = 0.0M;
                PercReducao = 0.0M;
                PercICMS = 0.0M;
                PercICMSImportado = 0.0M;
                PercIVAImportado = 0.0M;
                PercTributacao = 0.0M;
                IdfPercIVA = "0";
            }
        }
        /// <summary>
        /// Construtor básico para o Model TMVOTRIBUT com todos os parametros
        /// </summary>
        public MD_SubstituicaoTributaria(string codEstado, string codTributacaoFiscal, 
                                         string codGrupoSubst, string estadoCentroDist): this()
        {
            // The third argument is stored in CodGrupoTributst (CDGRTR), not in CodGrupoSubst, so
            // CodGrupoSubst and CodEstadoOrigem keep "0" before Load.
            this.CodEstado = codEstado; this.CodTributacaoFiscal = codTributacaoFiscal;
            this.CodGrupoTributst = codGrupoSubst; this.EstadoCentroDist = estadoCentroDist; Load();
        }
        #endregion
        /// <summary>
        /// Verifica se existem mais de uma tributacao para a seguinte chave 
        /// ESTADO ORIGEM TRIBUTACAO FISCAL
        /// </summary>
        /// <returns></returns>
        public bool ExistemVariasTributacoes() {
            string exec = "";
            bool retorno = false;
            // Counts rows for the current state and tax code, with each value quoted like the
            // other models: null becomes empty and apostrophes are doubled.
            exec = " SELECT COUNT(1) AS TOTAL " +
                   "  FROM TMVOTRIBUT TRIBUT " +
                   " WHERE TRIBUT.CDUF = '" + (CodEstado ?? "").Replace("'", "''") +  "' " + 
                   "  AND TRIBUT.CDTFPR = '" + (CodTributacaoFiscal ?? "").Replace("'", "''") + "' ";
                   // The tax-group filter is added only when the global IdfCalculaST parameter
                   // equals SIM_ICMS_ST; otherwise rows from every tax group are counted together.
                   if (MDN_GlobalVars.ParametrosGlobais.IdfCalculaST == EN_Calculo_Sub_Tribu.SIM_ICMS_ST)
                         exec += " AND TRIBUT.CDGRTR = '" + (CodGrupoTributst ?? "").Replace("'", "''") + "'";
            // An empty result leaves the return value false. A TOTAL of 2 gives true, and a TOTAL
            // of 0 or 1 gives false.
            Ldx_DbDataTable dt = Conexao.Connection.SelectTable(exec);
            if (!dt.IsEmpty)
                retorno = dt.FieldByName("TOTAL").AsInteger > 1;
            dt.Dispose();
        return retorno;}     
    }
}
