/*
 * Holds one row of TMVODESCOFERTA: the flags and the maximum discount and surcharge percentages in
 * an offer for a product derivation and a team. The constructor registers each column against a
 * private field name. The Produto and Equipe setters copy the related object's codes into those
 * fields and set IncField on the matching mapping entries. Produto and Equipe are built from the
 * stored codes on first read and then cached. The flag and percentage properties are read-only, so
 * their values only change through the mapping.
 */
using Persistencia;

namespace Modelo
{
    public class MD_DescontoOferta : ModelBase
    {
        #region Atributos

        private MD_Produto _produto;
        private MD_Equipe _equipe;
        private decimal _percDescontoMax = 0;
        private decimal _percAcrescimoMax = 0;

        #endregion Atributos

        #region Propriedades

        /// <summary>
        /// Assigning a product replaces the cached object and copies both its code and its
        /// derivation code; a null value throws when Codigo is read.
        /// </summary>
        public MD_Produto Produto
        {
            get
            {
                if (_produto == null)
                {
                    _produto = new MD_Produto(_codProduto, _codDerivacao);
                }
                return _produto;
            }
            set
            {
                _produto = value;
                _codProduto = _produto.Codigo;
                _codDerivacao = _produto.CodDerivacao;

                // Fields.Find matches on the private field name given to AddField in the
                // constructor, so these strings must stay identical to the field names.
                this.MappingTable.Fields.Find(p => p.Atributo == "_codProduto").IncField = true;
                this.MappingTable.Fields.Find(p => p.Atributo == "_codDerivacao").IncField = true;
            }
        }

        public MD_Equipe Equipe
        {
            get
            {
                if (_equipe == null)
                {
                    _equipe = new MD_Equipe(_codEquipe);
                }
                return _equipe;
            }
            set
            {
                _equipe = value;
                _codEquipe = _equipe.Codigo;

                this.MappingTable.Fields.Find(p => p.Atributo == "_codEquipe").IncField = true;
            }
        }

        /// <summary>
        /// True only when the stored flag is exactly "1"; the default "0", or any other text, reads
        /// as false.
        /// </summary>
        public bool IdfDescProdEmOferta
        {
            get
            {
                return _idfDescProdEmOferta == "1";
            }
        }

        public bool IdfDescCondPrecoPermiteOferta
        {
            get
            {
                return _idfDescCondPrecoPermiteOferta == "1";
            }
        }

        /// <summary>
        /// Read-only and starts at 0; its backing field is registered for column PCDMXO, so the
        /// field name and the mapping string must stay in step.
        /// </summary>
        public decimal PercDescontoMax
        {
            get
            {
                return _percDescontoMax;
            }
        }

        public decimal PercAcrescimoMax
        {
            get
            {
                return _percAcrescimoMax;
            }
        }

        #endregion Propriedades

        #region Variaveis

        private string _codProduto = "0";
        private string _codDerivacao = "0";
        protected string _codEquipe = "0";
        private string _idfDescProdEmOferta = "0";
        private string _idfDescCondPrecoPermiteOferta = "0";

        #endregion Variaveis

        #region Metodos

        public MD_DescontoOferta()
            : base(Persistencia.Conexao.Connection)
        {
            this.MappingTable = new Persistencia.MappingTable("TMVODESCOFERTA");
            this.MappingTable.AddField("CDPROD", "_codProduto", false, true);
            this.MappingTable.AddField("CDDRV", "_codDerivacao", false, true);
            this.MappingTable.AddField("CDEQP", "_codEquipe", false, true);
            this.MappingTable.AddField("IDDPOF", "_idfDescProdEmOferta", false, true);
            this.MappingTable.AddField("IDDPCO", "_idfDescCondPrecoPermiteOferta", false, true);
            this.MappingTable.AddField("PCDMXO", "_percDescontoMax", false, true);
            this.MappingTable.AddField("PCAMXO", "_percAcrescimoMax", false, true);
        }

        #endregion Metodos
    }
}
