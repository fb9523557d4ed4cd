/*
 * Maps one precalculated value, VlrSTPreCalc, from TMVOSUBTRIB, keyed by product code, derivation,
 * state code and regime type. Each setter stores its value and sets IncField on its mapping entry.
 * The keyed constructor chains to the parameterless one so the mapping exists, sets all four keys
 * through those setters, and then loads the row.
 */
using System.Landix;
using Persistencia;

namespace Modelo
{
    public class MD_STPreCalculado : ModelBase
    {
        #region Atributos

        private string _codProduto = "0";
        private string _codDerivacao = "0";
        private string _codEstado = "0";
        /// <summary>
        /// All four key fields start as "0", so an instance built with the parameterless
        /// constructor carries those values until they are set.
        /// </summary>
        private string _idfTipoRegime = "0";
        private decimal _vlrSTPreCalc = 0;

        #endregion Atributos

        #region Propriedades

        public string CodProduto
        {
            get
            {
                return _codProduto;
            }
            set
            {
                _codProduto = value;
                // The string must equal the field name registered with AddField, or Find returns
                // no entry to flag.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codProduto").IncField = true;
            }
        }

        public string CodDerivacao
        {
            get
            {
                return _codDerivacao;
            }
            set
            {
                _codDerivacao = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codDerivacao").IncField = true;
            }
        }

        public string CodEstado
        {
            get
            {
                return _codEstado;
            }
            set
            {
                _codEstado = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codEstado").IncField = true;
            }
        }

        public string IdfTipoRegime
        {
            get
            {
                return _idfTipoRegime;
            }
            set
            {
                _idfTipoRegime = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_idfTipoRegime").IncField = true;
            }
        }

        public decimal VlrSTPreCalc
        {
            get
            {
                return _vlrSTPreCalc;
            }
            set
            {
                _vlrSTPreCalc = value;
                this.MappingTable.Fields.Find(p => p.Atributo == "_vlrSTPreCalc").IncField = true;
            }
        }

        #endregion Propriedades

        #region Metodos

        public MD_STPreCalculado()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new Persistencia.MappingTable("TMVOSUBTRIB");
            this.MappingTable.AddField("CDPROD", "_codProduto", true, true);
            this.MappingTable.AddField("CDDRV", "_codDerivacao", true, true);
            this.MappingTable.AddField("CDUF", "_codEstado", true, true);
            this.MappingTable.AddField("IDTREG", "_idfTipoRegime", true, true);
            this.MappingTable.AddField("VLSTPC", "_vlrSTPreCalc", false, true);
        }

        /// <summary>
        /// The four arguments match the four key columns CDPROD, CDDRV, CDUF and IDTREG in the same
        /// order; tipoRegime fills IdfTipoRegime.
        /// </summary>
        public MD_STPreCalculado(string codProduto, string codDerivacao, string codEstado, string tipoRegime)
            : this()
        {
            this.CodProduto = codProduto;
            this.CodDerivacao = codDerivacao;
            this.CodEstado = codEstado;
            this.IdfTipoRegime = tipoRegime;

            // Load comes last, so every key is set and flagged before the row is read.
            this.Load();
        }

        #endregion Metodos
    }
}
