/*
 * Maps one conditional-flow rule of TMFLUXOCOND. Each rule holds a question, an operator, a text
 * value, numeric and date comparison values, the next question, and a flag marking the end of the
 * survey. Each setter stores its value and flags the mapping entry whose name matches the backing
 * field. The one-argument constructor sets the code and then calls Load. Insert and Update are
 * overridden so that, when the end flag is set, the next-question value is adjusted for the active
 * database before the base class writes the row.
 */
using Persistencia;
using System.Landix;
using System;
namespace Modelo
{    
    /// <summary>    
    /// Model da tabela TMFLUXOCOND, extende a classe ModelBase    
    /// </summary>    
    public class MDS_ModeloFluxoCondicional: ModelBase
    {        
        /// <summary>        
        /// Campo CDFLUX - CHAR(36)       
        /// </summary>        
        public string Codigo 
        {            
            get { return _codigo; }            
            set { _codigo = value;
                  // The string passed to Find must match the attribute name registered in the
                  // constructor; every setter in this class follows the same pattern.
                  MappingTable.Fields.Find(p => p.Atributo == "_codigo").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo CDPER - CHAR(36)       
        /// </summary>        
        public string CodPergunta 
        {            
            get { return _codPergunta;
            }            
            set { _codPergunta = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_codPergunta").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo CDPERS - CHAR(36)       
        /// </summary>        
        public string CodProximaPergunta 
        {            
            get { return _codProximaPergunta;
            }            
            set { _codProximaPergunta = value;
                  // This setter is also called by ControlaProximaPerguntaOuFim, so clearing the
                  // next question at write time flags this column as well.
                  MappingTable.Fields.Find(p => p.Atributo == "_codProximaPergunta").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo DSOPER - CHAR(2)       
        /// </summary>        
        public string Operador 
        {            
            get { return _operador;
            }            
            set { _operador = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_operador").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo VLCNDS - CHAR(30)       
        /// </summary>        
        public string ValorTexto 
        {            
            get { return _valorTexto;
            }            
            set { _valorTexto = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_valorTexto").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo VLCNDD - FLOAT       
        /// </summary>        
        decimal _valorNumerico = 0;
        
        /// <summary>
        /// Numeric comparison value; it starts at 0 until set or loaded.
        /// </summary>
        public decimal ValorNumerico 
        {            
            get { return _valorNumerico;
            }            
            set { _valorNumerico = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_valorNumerico").IncField = true;
            }        
        }        
        /// <summary>        
        /// Campo VLMAX - FLOAT       
        /// </summary>        
        decimal _valorMaximo = 0;
        
        /// <summary>
        /// Upper numeric bound of the condition; it starts at 0 until set or loaded.
        /// </summary>
        public decimal ValorMaximo 
        {            
            get { return _valorMaximo;
            }            
            set { _valorMaximo = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_valorMaximo").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo DTINCD - DATE       
        /// </summary>        
        DateTime _dataInicial = new DateTime(1970, 1, 1);
        
        /// <summary>
        /// Both date fields start at 1 January 1970 rather than DateTime.MinValue.
        /// </summary>
        public DateTime DataInicial 
        {            
            get { return _dataInicial;
            }            
            set { _dataInicial = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_dataInicial").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// Campo DTFNCD - DATE       
        /// </summary>        
        DateTime _dataFinal = new DateTime(1970, 1, 1);
        
        public DateTime DataFinal 
        {            
            get { return _dataFinal;
            }            
            set { _dataFinal = value;
                  MappingTable.Fields.Find(p => p.Atributo == "_dataFinal").IncField = true;
                  
            }        
        }        
        /// <summary>        
        /// CAMPO IDFIPQ        
        /// </summary>       
        public bool IdfFimPesquisa 
        {            
            // The value is stored as "1" or "0". The getter treats any other stored value,
            // including one read from the table, as false.
            get { return _idfFimPesquisa == "1"; }            
            set { _idfFimPesquisa = value?"1":"0";
                  MappingTable.Fields.Find(p => p.Atributo == "_idfFimPesquisa").IncField = true;
                  
            }        
        }        
        
        string _codigo = "";        
        string _codPergunta = "";        
        string _codProximaPergunta = "";        
        string _operador = "";        
        /// <summary>
        /// The text value starts as "-", while the other string fields start empty.
        /// </summary>
        string _valorTexto = "-";                
        string _idfFimPesquisa = "0";
        
        
        #region Construtor
            
        /// <summary>
        /// Construtor básico para o Model TMFLUXOCOND
        /// </summary>
        public MDS_ModeloFluxoCondicional() : 
            base(Conexao.Connection)
        {
            MappingTable = new MappingTable("TMFLUXOCOND");
            MappingTable.AddField("CDFLUX", "_codigo", true, true);
            MappingTable.AddField("CDPER", "_codPergunta", false, true);
            // CDPERS is the only column here registered with the last flag false, and it is the
            // column that can be set to null or empty when the survey ends.
            MappingTable.AddField("CDPERS", "_codProximaPergunta", false, false);
            MappingTable.AddField("DSOPER", "_operador", false, true);
            MappingTable.AddField("VLCNDS", "_valorTexto", false, true);
            MappingTable.AddField("VLCNDD", "_valorNumerico", false, true);
            MappingTable.AddField("VLMAX", "_valorMaximo", false, true);
            MappingTable.AddField("DTINCD", "_dataInicial", false, true);
            MappingTable.AddField("DTFNCD", "_dataFinal", false, true);
            MappingTable.AddField("IDFIPQ", "_idfFimPesquisa", false, true);            
        }
        
        /// <summary>
        /// Construtor básico para o Model TMFLUXOCOND com todos os parametros
        /// </summary>
        public MDS_ModeloFluxoCondicional(string codigo): this()
        {
            this.Codigo = codigo; Load();        
        }
        
        #endregion
        
        /// <summary>
        /// Does nothing unless IdfFimPesquisa is true. Then, on PostgreSQL or MySQL, the next
        /// question is set to null, and on Firebird it is set to an empty string. For example, with
        /// the end flag true, CodProximaPergunta "X" and a PostgreSQL connection, the row is
        /// written with a null next question. The assignment goes through the property, so the
        /// mapping entry is flagged too.
        /// </summary>
        private void ControlaProximaPerguntaOuFim()
        {
            if (IdfFimPesquisa)
            {
                switch (Conexao.IdfBanco)
                {
                    case Ldx_Enum.BANCO.POSTGRESQL:
                    case Ldx_Enum.BANCO.MYSQL:
                        {
                            CodProximaPergunta = null;
                        }break;
                    case Ldx_Enum.BANCO.FIREBIRD:
                        {
                            // Firebird receives an empty string instead of null; any other
                            // database keeps the value unchanged.
                            CodProximaPergunta = "";
                        }break;
                }
            }
        }

        /// <summary>
        /// The adjustment must run before base.Insert so that the changed value is part of the row
        /// being written; the base result is returned as is.
        /// </summary>
        public override int Insert()
        {
            ControlaProximaPerguntaOuFim();
            return base.Insert();
        }

        /// <summary>
        /// Same order as Insert: adjust the next question first, then let the base update write the
        /// row and return its result.
        /// </summary>
        public override int Update()
        {
            ControlaProximaPerguntaOuFim();
            return base.Update();
        }
    }
}
